/*
 * Holds the player at a lever. Entry stops any tween and running, refreshes collisions and starts
 * the enter animation, whose callback announces readiness to interact unless the state has already
 * been left. Physics steps watch for a fall and update the super jump feedback. Once movement
 * input has been held off long enough, they allow running forward or turning, as in the idle
 * state. Leaving through running, edge climbing, power, rotation or falling first starts the lever
 * exit animation. Exit raises an unready event and marks the state inactive.
 */
using UnityEngine;
public class PlayerLeverInteractState<T> : TetragonState<T> where T : IPlayer
{
    /// <summary>
    /// This is the number of seconds inputTime must exceed before movement input is acted on.
    /// </summary>
    const float INPUT_WAIT_TIME = 0.5f;
    /// <summary>
    /// This total grows by the fixed time step on every physics step where the input branch is not
    /// taken.
    /// </summary>
    float inputTime = 0;
    /// <summary>
    /// Exit sets this flag, so a late enter-animation callback does not announce readiness after
    /// the state is gone.
    /// </summary>
    private bool inactiveState;
    public PlayerLeverInteractState()
    {

    }

    /* ************************************************** */
    /// <summary>
    /// Handle when state enters, do necessary actions
    /// </summary>
    public override void OnEnter(T t)
    {
        base.OnEnter(t);
        // The flag is cleared on entry, so readiness is announced only while this instance is
        // current.
        inactiveState = false;
        PotaTween potaTween = t.GetPotaTween();
        if (potaTween)
        {
            potaTween.Stop();
            potaTween.Clear();
        }
        t.SetRunningVelocity(Vector2.zero);
        t.UpdateIdleCollisions();
        t.StartLeverInteractEnterAnimation(OnFinishRotationTween);
    }
    /* ************************************************** */
    /// <summary>
    /// Do necessary running actions
    /// </summary>
    public override void OnUpdate()
    {
    }

    /* ************************************************** */
    /// <summary>
    /// Do necessary running actions
    /// </summary>
    public override void OnFixedUpdate()
    {
        target.UpdateFallingCollisions();
        if (target.GetFalling())
        {
            // A fall starts the exit animation first, so the lever pose is left before the falling
            // state takes over.
            target.StartLeverInteractExitAnimation();
            OnChangeState(new PlayerFallingState<T>());
            return;
        }

        bool showSuperFeedback = target.CanSuperJump() && target.GetClimbEdgeEnabled() && target.GetClimbEdgeHeight() > 4;
        target.SetShowSuperJumpFeedback(showSuperFeedback);

        // The timer advances whenever this test fails, whether input is up or held too early. With
        // 0.02 s steps it passes 0.5 after about 26 steps, and then any press enters the branch.
        if (TetragonInput.Instance.GetMovingInputDown() && inputTime > INPUT_WAIT_TIME)
        {
            target.UpdateIdleCollisions();
            Vector2 newEdgePosition = Vector2.zero;
            bool willFallFromAnEdge = target.WillFallFromAnEdge(out newEdgePosition);
            bool validEdgeFall = target.ValidEdgeFall();

            // This is the same edge and forward-movement rule as the idle state: (edge ahead and
            // valid) or no edge ahead.
            if (willFallFromAnEdge && validEdgeFall || !willFallFromAnEdge)
            {
                if (target.GetRunningEnabled()
                    || target.GetClimbStepEnabled()
                    || target.GetClimbBlockEnabled()
                    || (target.GetClimbEdgeEnabled() && target.GetClimbEdgeHeight() <= 4))
                {
                    if (TetragonInput.Instance.GetMovingInputDown()
                        && TetragonInput.Instance.GetMovingInputDirection() == target.GetCurrentFacingDirection())
                    {
                        OnMessage(TetragonMessage.CreateMessage(TetragonMessageType.RUNNING));
                        return;
                    }
                }
            }

            if (TetragonInput.Instance.GetMovingInputDown()
                && TetragonInput.Instance.GetMovingInputDirection() != target.GetCurrentFacingDirection())
            {
                OnMessage(TetragonMessage.CreateMessage(TetragonMessageType.TURN_SIDE));
                return;
            }
        }
        else
        {
            inputTime += Time.fixedDeltaTime;
        }

    }

    /* ************************************************** */
    /// <summary>
    /// Handle when state goes offline, do cleanning
    /// </summary>
    public override void OnExit()
    {
        GameEventManager.Instance.DispatchEvent(PlayerEvent.UNREADY_TO_INTERACT);
        inactiveState = true;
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
            // Turning is the one way out that does not start the lever exit animation.
            case TetragonMessageType.TURN_SIDE:
                {
                    OnChangeState(new PlayerTurningSideState<T>());
                    return true;
                }
            case TetragonMessageType.RUNNING:
                {
                    target.StartLeverInteractExitAnimation();
                    OnChangeState(new PlayerRunningState<T>());
                    return true;
                }
            case TetragonMessageType.ON_CLIMB_EDGE:
                {
                    target.StartLeverInteractExitAnimation();
                    // Unlike the idle state, there is no height check here, so any enabled edge
                    // climb not blocked by a steam tower is climbed.
                    if (target.GetClimbEdgeEnabled() && !target.InteractingWithDeadlySteamTower())
                    {
                        OnChangeState(new PlayerClimbEdgeState<T>());
                    }
                    else
                    {
                        OnChangeState(new PlayerJumpingState<T>());
                    }
                    return true;
                }
            case TetragonMessageType.START_POWER:
                {
                    target.StartLeverInteractExitAnimation();
                    OnChangeState(new PlayerUsingPowerState<T>());
                    break;
                }
            case TetragonMessageType.ON_ENTER_PORTAL:
            {
                OnChangeState(new PlayerPortalEnterState<T>());
                return true;
            }
            case TetragonMessageType.START_WORLD_ROTATION:
            {
                target.StartLeverInteractExitAnimation();
                target.SetStartWorldRotationCallback(message.ExtraAction);
                OnChangeState(new PlayerRotatingWorldState<T>());
                return true;
            }
            case TetragonMessageType.ON_FINISH_MOVING_PLAYER:
                // Finishing a move while at the lever reports the player as already idle, with no
                // state change.
                GameEventManager.Instance.DispatchEvent(PlayerEvent.PLAYER_ALREADY_ON_IDLE);
                break;
        }
        return false;
    }

    public void OnFinishRotationTween(GameObject argument)
    {
        // The callback can arrive after the state was left, so it is ignored once OnExit has run.
        if (!inactiveState)
        {
            GameEventManager.Instance.DispatchEvent(PlayerEvent.READY_TO_INTERACT);
        }
    }
}
