/*
 * Each 2D trigger callback invokes its matching UnityEvent without passing on the collider. The
 * handlers are virtual, so subclasses can add behaviour after calling base.
 */
using UnityEngine;
using UnityEngine.Events;

public class TriggerGeneric : MonoBehaviour
{
    public UnityEvent OnTriggerEnterAction;
    public UnityEvent OnTriggerExitAction;
    public UnityEvent OnTriggerStayAction;
    public virtual void OnTriggerEnter2D(Collider2D other) {
        OnTriggerEnterAction.Invoke();
    }

    public virtual void OnTriggerExit2D(Collider2D other) {
        OnTriggerExitAction.Invoke();
    }

    public virtual void OnTriggerStay2D(Collider2D other){
        OnTriggerStayAction.Invoke();
    }

}
