using UnityEngine;
/// <summary>
/// Start-of-level state. It plays an optional special animation, then goes to falling or idle
/// depending on the ground.
/// </summary>
public class PlayerEnterLevelState<T> : TetragonState<T> where T : IPlayer
{
    public PlayerEnterLevelState()
    {

    }

    /* ************************************************** */
    /// <summary>
    /// Handle when state enters, do necessary actions
    /// </summary>
    public override void OnEnter(T t)
    {
        base.OnEnter(t);

        string specialAnimationName = target.GetSpecialAnimationName();

        // An empty name means no special animation, and the animator keeps its default state.
        if (specialAnimationName != string.Empty)
        {
            target.GetAnimator().Play(specialAnimationName);
        }
        
    }


    /* ************************************************** */
    /// <summary>
    /// Do necessary running actions
    /// </summary>
    public override void OnFixedUpdate()
    {
    }

    /* ************************************************** */
    /// <summary>
    /// Handle when state goes offline, do cleanning
    /// </summary>
    public override void OnExit()
    {

    }

    /* ************************************************** */
    /// <summary>
    /// Use this function to send a message to this state, result means that
    /// the message has been processed (data type should be modified)
    /// </summary>
    public override bool OnMessage(TetragonMessage message)
    {
        switch (message.Message)
        {
            // Collisions are refreshed before the check, so a player spawned in the air falls
            // instead of idling.
            case TetragonMessageType.ANIMATION_ENDED: //Fin de animacion
            {
                target.UpdateFallingCollisions();
                if (target.GetFalling())
                {
                    OnChangeState(new PlayerFallingState<T>());
                }
                else
                {
                    OnChangeState(new PlayerIdleState<T>());
                }
                // Every message here returns false, even the ones it handles.
                break;
            }
            case TetragonMessageType.WAKE_UP_FROM_SLEEP:
                {
                    // Wake-up messages only drive animator triggers. The state changes only when
                    // the animation ends.
                    target.GetAnimator().SetTrigger("WakingUp_StopSleep");
                    AudioManager.Instance.PlaySoundEffect(TetragonConstants.FMODEventsPath.eventPaths[SoundEffectName.PLAYER_WAKING_UP]);
                    break;
                }
            case TetragonMessageType.STAND_UP:
                {
                    target.GetAnimator().SetTrigger("WakingUp_StandUp");
                    break;
                }
        }
        return false;
    }
}
