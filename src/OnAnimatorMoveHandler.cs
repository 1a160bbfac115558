/*
 * Relays each OnAnimatorMove callback to a named method on the target through SendMessage, which
 * requires a receiver.
 */
using UnityEngine;

public class OnAnimatorMoveHandler : MonoBehaviour
{
    [SerializeField]
    private GameObject target;

    [SerializeField]
    private string method;

    private void OnAnimatorMove() {
        if (target) {
            target.SendMessage(method);
        }
    }
}
