/*
 * Plays the landing after a fall, then hands off to idle, running or turning. Entry plays Landing,
 * stops running, turns input off, snaps vertically and plays the touch-ground sound. Exit snaps on
 * both axes and calls the target's landing exit hook. Each frame the state returns to falling if
 * ground is lost. Once input is enabled or a premature landing is allowed, movement input runs
 * forward or turns. Otherwise the end of the animation leads to idle.
 */
using UnityEngine;
public class PlayerLandingState<T> : TetragonState<T> where T : IPlayer
{
    public PlayerLandingState()
    {

    }

    /* ************************************************** */
    /// <summary>
    /// Handle when state enters, do necessary actions
    /// </summary>
    public override void OnEnter(T t)
    {
        base.OnEnter(t);

        target.PlayAnimation("Landing", true);
        target.SetRunningVelocity(Vector2.zero);
        // Input stays off until ENABLE_INPUT or ON_START_MOVING_PLAYER turns it on, unless a
        // premature landing is enabled.
        target.SetInputEnabled(false);
        target.SnapToGridVertically();
        AudioManager.Instance.ProcessDynamicSoundEffect(DynamicAudioType.PLAYER_TOUCHGROUND, true, SurfaceType.NONE);
    }

    /* ************************************************** */
    /// <summary>
    /// Do necessary running actions
    /// </summary>
    public override void OnUpdate()
    {
        target.UpdateFallingCollisions();
        // Losing ground is checked before input, so a landing that slides off an edge falls again
        // whatever is pressed.
        if (target.GetFalling())
        {
            OnChangeState(new PlayerFallingState<T>());
            return;
        }

        if (target.GetInputEnabled() || target.GetPrematureLandingEnable())
        {
            bool movementInputDown = TetragonInput.Instance.GetMovingInputDown();
            // MovementPressed follows the input every frame once input is accepted, including
            // false when the input is released.
            target.GetAnimator().SetBool("MovementPressed", movementInputDown);
            if (movementInputDown)
            {
                // The same direction as facing runs; any other direction turns.
                if (TetragonInput.Instance.GetMovingInputDirection() == target.GetCurrentFacingDirection())
                {
                    OnMessage(TetragonMessage.CreateMessage(TetragonMessageType.RUNNING));
                }
                else
                {
                    OnMessage(TetragonMessage.CreateMessage(TetragonMessageType.TURN_SIDE));
                }
            }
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
        // The full snap on exit completes the vertical-only snap done on entry.
        target.SnapToGrid();
        target.OnExitLanding();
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
            case TetragonMessageType.ON_FINISH_MOVING_PLAYER:
            {
                return true;
            }
            case TetragonMessageType.ON_CHANGE_DIRECTION:
            {
                return true;
            }
            // Both messages share one case. They only enable input and do not change state.
            case TetragonMessageType.ENABLE_INPUT:
            case TetragonMessageType.ON_START_MOVING_PLAYER:
                target.SetInputEnabled(true);
                return true;
            case TetragonMessageType.ANIMATION_ENDED: //Fin de animacion
            {  
                OnChangeState(new PlayerIdleState<T>());
                return true;
            }
            case TetragonMessageType.RUNNING:
            {
                OnChangeState(new PlayerRunningState<T>());
                return true;
            }
            case TetragonMessageType.TURN_SIDE:
            {
                OnChangeState(new PlayerTurningSideState<T>());
                return true;
            }
            case TetragonMessageType.ON_TOUCH_SPIKE:
            {
                OnChangeState(new PlayerDeathState<T>());
                break;
            }
        }
        return false;
    }
}
