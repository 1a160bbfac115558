/*
 * Moves the player through a fall and decides how it ends. Entry snaps to the grid, stops running
 * and records the start position. It then chooses, by previous state, between gravity at once with
 * FallNoJump or no gravity with Falling; in the second case the fall waits for an APPLY_GRAVITY
 * message. Once gravity is on, each physics step refreshes collisions and either applies fall
 * movement or lands. On landing, the distance from the start position helps choose between death,
 * soft landing and normal landing. A wind tunnel takes over at any time.
 */
using UnityEngine;

public class PlayerFallingState<T> : TetragonState<T> where T : IPlayer
{

    /// <summary>
    /// This is the start point for measuring fall distance. A teleport resets it, so the jump in
    /// position is not counted as falling.
    /// </summary>
    private Vector2 originalPosition;
    
    private bool exiting;

    public PlayerFallingState()
    {

    }

    /* ************************************************** */
    /// <summary>
    /// Handle when state enters, do necessary actions
    /// </summary>
    public override void OnEnter(T t)
    {
        base.OnEnter(t);
        target.SnapToGrid();
        target.SetRunningVelocity(Vector2.zero);

        // The type tests use IPlayer as the type argument, so they match only states built as
        // PlayerXState<IPlayer>. A previous state built with another T does not match and takes
        // the gravity-off branch.
        if (target.GetStateMachine().PreviousState is PlayerUsingPowerState<IPlayer> ||
            target.GetStateMachine().PreviousState is PlayerRotatingWorldState<IPlayer> ||
            target.GetStateMachine().PreviousState is PlayerEnterLevelState<IPlayer> ||
            target.GetStateMachine().PreviousState is PlayerLandingState<IPlayer> ||
            target.GetStateMachine().PreviousState is PlayerWindTunnelState<IPlayer> ||
            target.GetStateMachine().PreviousState is PlayerTurningSideState<IPlayer> ||
            target.GetStateMachine().PreviousState is PlayerLeverInteractState<IPlayer> ||
            target.GetStateMachine().PreviousState is PlayerIdleState<IPlayer> ||
            target.GetStateMachine().PreviousState is PlayerSoftFallingTunnelState<IPlayer>)
        {
            target.SetApplyGravity(true);
            target.PlayAnimation("FallNoJump", false);
        }
        else
        {
            // Without gravity, OnFixedUpdate does nothing but the wind tunnel check until
            // APPLY_GRAVITY arrives.
            target.SetApplyGravity(false);
            target.PlayAnimation("Falling", false);
        }

        originalPosition = target.GetPosition();
        AudioManager.Instance.PlaySoundEffect(TetragonConstants.FMODEventsPath.eventPaths[SoundEffectName.PLAYER_FALL]);
        GameEventManager.Instance.DispatchEvent(PlayerEvent.ENTER_FALLING, this);
    }

    /* ************************************************** */
    public override void OnAnimatorMove()
    {
        target.OnFallingAnimatorMove();
    }

    /* ************************************************** */
    /// <summary>
    /// Do necessary running actions
    /// </summary>
    public override void OnFixedUpdate()
    {
        // The wind tunnel check comes before the gravity test, so it works even while gravity is
        // off.
        if (target.GetInsideWindTunnel())
        {
            OnChangeState(new PlayerWindTunnelState<T>());
            return;
        }

        if (target.GetApplyGravity())
        {
            target.UpdateFallingCollisions();
            // Landing starts when the target reports being in landing range or when the refreshed
            // collisions show it is no longer falling.
            if (target.GetInLandingRange() || !target.GetFalling())
            {
                OnGround();
            }
            else
            {
                target.CalculateAndApplyMovementFalling();
            }
        }

    }

    /* ************************************************** */
    /// <summary>
    /// Handle when state goes offline, do cleanning
    /// </summary>
    public override void OnExit()
    {
        // Falling velocity is cleared on every way out, including messages that change state
        // mid-fall.
        target.SetFallingVelocity(Vector2.zero);
    }

    private void OnGround()
    {
        target.CheckStandingOnDropTower();
        target.SetFallingVelocity(Vector2.zero);
        target.GetAnimator().ResetTrigger("FallNoJump");
        // The checks run in order. A too-long fall kills unless the player is inside a soft fall
        // area. Next, a deadly steam tower kills. Then a soft fall area gives a soft landing, and
        // anything else is a normal landing. For example, a long fall into a soft fall area lands
        // softly unless it ends on a deadly tower.
        if (CheckDeath() && !target.GetInsideSoftFallArea())
        {
            OnChangeState(new PlayerDeathState<T>());
        }
        else if (target.StandingOnDeadlySteamTower())
        {
            OnChangeState(new PlayerDeathState<T>());
        }
        else if (target.GetInsideSoftFallArea())
        {
            OnChangeState(new PlayerSoftLandingState<T>());
        }
        else
        {
            OnChangeState(new PlayerLandingState<T>());
        }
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
            case TetragonMessageType.APPLY_GRAVITY:
                {
                    target.SetApplyGravity(true);
                    return true;
                }
            case TetragonMessageType.TURN_SIDE:
                {
                    OnChangeState(new PlayerTurningSideState<T>());
                    return true;
                }
            case TetragonMessageType.IDLE:
                {
                    OnChangeState(new PlayerIdleState<T>());
                    return true;
                }

            case TetragonMessageType.ON_TOUCH_SPIKE:
                {
                    OnChangeState(new PlayerDeathState<T>());
                    break;
                }
            case TetragonMessageType.ON_TELEPORT:
                {
                    // Moving the start point to the new position keeps the teleport distance out
                    // of CheckDeath.
                    originalPosition = target.GetPosition();
                    return true;
                }
            case TetragonMessageType.ON_ENTER_SOFTFALLING_TUNNEL:
                {
                    OnChangeState(new PlayerSoftFallingTunnelState<T>());
                    return true;
                }
        }
        return false;
    }

    private bool CheckDeath()
    {
        // This is straight-line distance, so any axis counts. A start at (0,10) and a landing at
        // (0,2) give 8, which kills only if the limit is below 8.
        return Vector2.Distance(originalPosition, target.GetPosition()) > TetragonConstants.Constants.PLAYER_HEIGHT_FALL_LIMIT;
    }
}
