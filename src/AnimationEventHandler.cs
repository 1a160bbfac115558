/*
 * Forwards animation events raised on this object to another GameObject through SendMessage.
 * Normal and reversed animations use separate method names, and the event name string goes along
 * as the argument.
 */
using UnityEngine;

public class AnimationEventHandler : MonoBehaviour {
    [SerializeField]
    private GameObject callbackTarget;

    [SerializeField]
    private string callback;

    [SerializeField]
    private string callbackReversedAnimations;

    /// <summary>
    /// Sets only the normal callback; the reversed-animation method name keeps its serialized
    /// value.
    /// </summary>
    public void Setup(GameObject callbackTarget, string callback) {
        this.callbackTarget = callbackTarget;
        this.callback = callback;
    }

    private void OnAnimationEvent(string eventName) {
        if (callbackTarget != null) {
            callbackTarget.SendMessage(callback, eventName, SendMessageOptions.DontRequireReceiver);
        }
    }

    private void OnAnimationReversedEvent(string eventName)
    {
        if (callbackTarget != null)
        {
            callbackTarget.SendMessage(callbackReversedAnimations, eventName, SendMessageOptions.DontRequireReceiver);
        }
    }
}
