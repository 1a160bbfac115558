/// <summary>
/// Runs the player's climb over a single step, with the same message table as the climb-edge state
/// but step-specific hooks on the target. There is no entry override, so only the base entry runs
/// when the state starts. Per-frame and animator-driven movement go to the target's climb-step
/// methods. On exit the target finishes the step, and then focus is removed.
/// </summary>
public class PlayerClimbStepState<T> : TetragonState<T> where T : IPlayer
{
    public PlayerClimbStepState()
    {

    }
    /* ************************************************** */
    /// <summary>
    /// Do necessary running actions
    /// </summary>
    public override void OnUpdate()
    {
        target.OnUpdateClimbStep();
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
        // OnExitClimbStep runs before RemoveFocus. Exit here neither snaps to the grid nor enables
        // input; the ENABLE_INPUT message below is where this state does both.
        target.OnExitClimbStep();
        target.RemoveFocus();
    }

    /* ************************************************** */
    public override void OnAnimatorMove()
    {
        target.OnClimbStepAnimatorMove();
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
            // Movement notifications are swallowed with no action, including
            // ON_START_MOVING_PLAYER, so they count as handled while stepping.
            case TetragonMessageType.ON_FINISH_MOVING_PLAYER:
            {
                return true;
            }
            case TetragonMessageType.ON_CHANGE_DIRECTION:
            {
                return true;
            }
            case TetragonMessageType.ON_START_MOVING_PLAYER:
            {
                return true;
            }
            case TetragonMessageType.ANIMATION_ENDED:
            {
                // The target decides what follows the end of the step animation.
                target.OnClimbStepAnimationEnded();
                return true;
            }
            case TetragonMessageType.IDLE:
            {
                OnChangeState(new PlayerIdleState<T>());
                return true;
            }
            case TetragonMessageType.RUNNING:
            {
                OnChangeState(new PlayerRunningState<T>());
                return true;
            }
            case TetragonMessageType.ENABLE_INPUT:
            {
                // Only the vertical snap is applied before input returns, matching the climb-edge
                // state.
                target.SnapToGridVertically();
                target.SetInputEnabled(true);
                return true;
            }
            case TetragonMessageType.TURN_SIDE:
            {
                OnChangeState(new PlayerTurningSideState<T>());
                return true;
            }
            case TetragonMessageType.APPLY_HORIZONTAL_SPEED:
            {
                target.SetPotaTweenMoveToFacingEdge();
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
