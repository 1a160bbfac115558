/*
 * A lever that acts when the player is ready to interact while it has focus. It acts the first
 * time, or every time if repeatable. It calls the registered trigger actors, plays its Open
 * animation and invokes interactEvents. It does not call the base OnEvent, so the base readiness
 * and idle tracking stay unchanged.
 */
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(CircleCollider2D), typeof(Rigidbody2D))]
public class TriggerLever : TriggerObject
{
    [Header("Lever Fields")]
    [SerializeField]
    bool repeatableAction;
    [Tooltip("Only reference here Scripts that inherit from 'ITriggerActor'")]
    [SerializeField]
    System.Collections.Generic.List<Behaviour> registeredActors;

    [Header("Lever Animator")]
    [SerializeField]
    Animator triggerLeverAnimator;

    [SerializeField]
    public UnityEvent interactEvents;

    bool animationStateActive;

    bool alreadyInvoked;

    #region Virtual Inherit Methods

    public override void OnEvent(System.Enum gameEvent, object sender = null)
    {
        if (gameEvent.IsEquals(PlayerEvent.READY_TO_INTERACT) && hasFocus)
        {

            if (!alreadyInvoked || repeatableAction)
            {
                InvokeTriggerActor();
                triggerLeverAnimator.SetTrigger("Open");
                alreadyInvoked = true;

                interactEvents.Invoke();

                if (!repeatableAction) {
                    // Disabling the collider stops a one-shot lever from gaining focus again.
                    GetComponent<Collider2D>().enabled = false;
                }
            }
        }
    }

    #endregion

    #region Private Methods

    void InvokeTriggerActor()
    {
        for(int i = 0; i < registeredActors.Count; i++)
        {
            // Stops at the first entry that is not an ITriggerActor, null included. In [door,
            // light, door2] where light is not an actor, only door is triggered.
            if (registeredActors[i] as ITriggerActor == null)
            {
                break;
            }

            (registeredActors[i] as ITriggerActor).OnTriggerAction();
        }
    }

    #endregion
}
