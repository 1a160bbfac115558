/*
 * Keeps the player standing and decides from input and surroundings what happens next. Entry stops
 * any tween, zeroes running speed, refreshes collisions and idle animations, allows rotation and
 * announces idle start. Exit resets the look-up trigger, hides both feedbacks, blocks rotation and
 * announces climb disabled and idle stop. Each physics step checks, in order, wind tunnel, drop
 * tower, super jump feedback, cinematic, falling, running, turning, special interactables and gem
 * fragments, and the first that leads to a transition ends the step. Those transitions go through
 * this state's own OnMessage.
 */
using UnityEngine;
public class PlayerIdleState<T> : TetragonState<T> where T : IPlayer
{
    public PlayerIdleState()
    {

    }

    /* ************************************************** */
    /// <summary>
    /// Handle when state enters, do necessary actions
    /// </summary>
    public override void OnEnter(T t)
    {
        base.OnEnter(t);

        // Any tween left from the previous state is stopped and cleared so it cannot keep moving
        // the idle player.
        if (target.GetPotaTween())
        {
            target.GetPotaTween().Stop();
            target.GetPotaTween().Clear();
        }

        target.UpdateTurnOnIdlePosition();
        target.ResetIdleAnimationVariationTime();
        target.SetRunningVelocity(Vector2.zero);
        target.UpdateIdleCollisions();
        target.UpdateIdleAnimations(true);

        // Death feedback is shown only when an edge climb is not available here, and OnExit clears
        // it again.
        if (!t.GetClimbEdgeEnabled())
        {
            t.SetShowDeathFeedback(true);
        }

        GameEventManager.Instance.DispatchEvent(PlayerEvent.PLAYER_IDLE_START);

        target.SetCanRotate(true);
    }

    /* ************************************************** */
    /// <summary>
    /// Do necessary running actions
    /// </summary>
    public override void OnUpdate()
    {
        target.UpdateIdleCollisions();
        target.UpdateIdleAnimations();
    }

    /* ************************************************** */
    /// <summary>
    /// Do necessary running actions
    /// </summary>
    public override void OnFixedUpdate()
    {
        if (target.GetInsideWindTunnel())
        {
            OnChangeState(new PlayerWindTunnelState<T>());
            return;
        }

        target.CheckStandingOnDropTower();

        // Super jump feedback needs all three conditions: super jump allowed, an edge climb
        // enabled and a height above 4. Height 4 shows nothing.
        bool showSuperFeedback = target.CanSuperJump() && target.GetClimbEdgeEnabled() && target.GetClimbEdgeHeight() > 4;
        target.SetShowSuperJumpFeedback(showSuperFeedback);

        // The cinematic check comes after the feedback update and before any fall or input
        // handling, so a cinematic overrides movement.
        if (target.IsOnCinematic())
        {
            OnChangeState(new PlayerCinematicState<T>());
            return;
        }

        target.UpdateFallingCollisions();
        // A fall is routed as a FALLING message through OnMessage, which switches to the falling
        // state.
        if (target.GetFalling())
        {
            OnMessage(TetragonMessage.CreateMessage(TetragonMessageType.FALLING));
        }
        else
        {
            target.UpdateIdleCollisions();
            Vector2 newEdgePosition = Vector2.zero;
            bool willFallFromAnEdge = target.WillFallFromAnEdge(out newEdgePosition);
            bool validEdgeFall = target.ValidEdgeFall();

            // The && binds tighter than ||, so this reads (edge ahead and valid edge fall) or no
            // edge ahead.
            if (willFallFromAnEdge && validEdgeFall || !willFallFromAnEdge)
            {
                // Moving forward needs at least one way on: plain running, a step or block climb,
                // or an edge climb of height 4 or less. Higher edges are left to ON_CLIMB_EDGE.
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

            // Input against the facing direction turns the player whether or not running was
            // allowed above.
            if (TetragonInput.Instance.GetMovingInputDown()
                && TetragonInput.Instance.GetMovingInputDirection() != target.GetCurrentFacingDirection())
            {
                OnMessage(TetragonMessage.CreateMessage(TetragonMessageType.TURN_SIDE));
                return;
            }

            if (target.GetInsideSpecialInteractableObject())
            {
                // Only an event is raised here. This state changes only if an INTERACT_LEVER
                // message arrives, and returning here skips the gem check.
                GameEventManager.Instance.DispatchEvent(PlayerEvent.ON_PLAYER_CHANGE_TO_INTERACT_LEVER_STATE);
                return;
            }

            if (target.GetInsideGemFragmentArea())
            {
                OnMessage(TetragonMessage.CreateMessage(TetragonMessageType.COLLECT_GEM));
            }
        }
    }

    /* ************************************************** */
    /// <summary>
    /// Handle when state goes offline, do cleanning
    /// </summary>
    public override void OnExit()
    {
        target.GetAnimator().ResetTrigger("IdleLookUp");
        GameEventManager.Instance.DispatchEvent(PlayerEvent.PLAYER_CLIMB_DISABLED);
        GameEventManager.Instance.DispatchEvent(PlayerEvent.PLAYER_IDLE_STOP);

        target.SetShowDeathFeedback(false);
        target.SetShowSuperJumpFeedback(false);

        target.SetCanRotate(false);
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
            case TetragonMessageType.START_WORLD_ROTATION:
            {
                // The callback is stored on the target before the change, so it is in place when
                // the rotation state starts.
                target.SetStartWorldRotationCallback(message.ExtraAction);
                OnChangeState(new PlayerRotatingWorldState<T>());
                return true;
            }
            case TetragonMessageType.TURN_SIDE:
            {
                OnChangeState(new PlayerTurningSideState<T>());
                return true;
            }
            case TetragonMessageType.RUNNING:
            {
                OnChangeState(new PlayerRunningState<T>());
                return true;
            }
            case TetragonMessageType.ON_CLIMB_EDGE:
            {
                // An edge climb needs climbing enabled, no deadly steam tower interaction and a
                // height above 4. Anything else, such as height 3, becomes a jump.
                if (target.GetClimbEdgeEnabled() 
                    && !target.InteractingWithDeadlySteamTower() && target.GetClimbEdgeHeight() > 4)
                {
                    OnChangeState(new PlayerClimbEdgeState<T>());
                }
                else
                {
                    OnChangeState(new PlayerJumpingState<T>());
                }
                return true;
            }
            case TetragonMessageType.FALLING:
            {
                OnChangeState(new PlayerFallingState<T>());
                return true;
            }
            case TetragonMessageType.START_POWER:
            {
                OnChangeState(new PlayerUsingPowerState<T>());
                return true;
            }
            case TetragonMessageType.INTERACT_LEVER:
            {
                OnChangeState(new PlayerLeverInteractState<T>());
                return true;
            }
            case TetragonMessageType.COLLECT_GEM:
            {
                OnChangeState(new PlayerCollectGemState<T>());
                return true;
            }
            case TetragonMessageType.USE_POWER_INFINITE:
            {
                OnChangeState(new PlayerUsingPowerInfiniteState<T>());
                return true;
            }
            case TetragonMessageType.ON_START_MOVING_PLAYER:
            {
                // A move request while already idle is answered with an event, not a state change.
                GameEventManager.Instance.DispatchEvent(PlayerEvent.PLAYER_ALREADY_ON_IDLE);
                break;
            }
            case TetragonMessageType.LOOK_UP:
                OnChangeState(new PlayerLookingUpState<T>());
                break;
            case TetragonMessageType.STEAM_TOWER_WARMED_UP:
                {
                    // A warmed-up tower kills only if the player is standing on it.
                    if (target.StandingOnDeadlySteamTower())
                    {
                        OnChangeState(new PlayerDeathState<T>());
                    }
                    break;
                }
            case TetragonMessageType.PLAYER_CRUSHED:
                OnChangeState(new PlayerDeathState<T>());
                break;
            case TetragonMessageType.ON_TOUCH_SPIKE:
                OnChangeState(new PlayerDeathState<T>());
                break;
        }
        return false;
    }
}
