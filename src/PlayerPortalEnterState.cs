/*
 * Waits while the player enters a portal and reacts only to messages. STARTED_ENTERING_PORTAL
 * starts the target's fading routine, FINISHED_ENTERING_PORTAL announces that the animation
 * finished, and ON_EXIT_PORTAL is accepted with no action. Entry, exit and physics steps add
 * nothing beyond the base entry. No message here changes state.
 */
using UnityEngine;

public class PlayerPortalEnterState<T> : TetragonState<T> where T : IPlayer
{

    public PlayerPortalEnterState()
    {
        
    }

    public override void OnEnter(T t)
    {
        base.OnEnter(t);
    }

    public override void OnFixedUpdate()
    {
        
    }
    
    public override void OnExit()
    {

    }
    

    public override bool OnMessage(TetragonMessage message)
    {
        switch (message.Message)
        {
            case TetragonMessageType.ON_EXIT_PORTAL:
            {
                return true;
            }
            case TetragonMessageType.STARTED_ENTERING_PORTAL:
            {
                target.StartEnterPortalFadingRoutine();
                return true;
            }
            case TetragonMessageType.FINISHED_ENTERING_PORTAL:
            {
                GameEventManager.Instance.DispatchEvent(PlayerEvent.ENTER_PORTAL_ANIMATION_FINISHED);
                return true;
            }
        }

        return false;
    }
}
