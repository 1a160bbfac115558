/*
 * Each 2D trigger callback invokes its matching Collider2DEvent with the collider, so Inspector
 * listeners receive the object that entered, stayed or exited.
 */
using UnityEngine;

public class TriggerListener2D : MonoBehaviour {

    public Collider2DEvent OnTriggerEnter2DEvent;
    public Collider2DEvent OnTriggerStay2DEvent;
    public Collider2DEvent OnTriggerExit2DEvent;

    private void OnTriggerEnter2D(Collider2D other) {
        OnTriggerEnter2DEvent.Invoke(other);
    }

    private void OnTriggerExit2D(Collider2D other) {
        OnTriggerExit2DEvent.Invoke(other);
    }

    private void OnTriggerStay2D(Collider2D other) {
        OnTriggerStay2DEvent.Invoke(other);
    }

}
