/// <summary>
/// Runs the player each physics step while running. The order is fixed: wind tunnel entry first,
/// then an input-delayed turn, then the fall and edge checks that pick a drop step, drop block,
/// fall or idle. After that the player moves, or, when running is disabled and the limit is
/// reached, climbs, bumps or idles. A deadly steam tower check comes last. OnEnter and OnExit pair
/// up the running animation, start and stop events, the looping step sound, death feedback, focus
/// and the can-rotate flag. OnMessage maps each message to the next player state.
/// </summary>
public class PlayerRunningState<T> : TetragonState<T> where T : IPlayer
{
	/// <summary>
	/// Counts fixed-step time from entry. Turning is blocked until it passes INPUT_WAIT_TIME, and
	/// it is reset only in OnEnter.
	/// </summary>
	private float inputTime = 0f;

	private const float INPUT_WAIT_TIME = .3f;

	public override void OnEnter(T t)
	{
		base.OnEnter(t);

		inputTime = 0f;

		target.GetAnimator ().ResetTrigger ("Idle");
		target.GetAnimator ().ResetTrigger ("Landing");

		// When the previous state is a PlayerTurningSideState<IPlayer>, the animation played is
		// the one that follows a turn. Any other previous state gets the plain Running loop.
		if (target.GetStateMachine ().PreviousState is PlayerTurningSideState<IPlayer> ) {
			target.PlayAnimation ("RunningAfterTurning", true);
		} else {
			target.PlayAnimation ("Running", true);
		}

		t.SetShowDeathFeedback (true);
        GameEventManager.Instance.DispatchEvent(PlayerEvent.PLAYER_START_RUNNING, target.GetCurrentFacingDirection());
		// The step sound loop started here is stopped in OnExit with the same surface query.
		AudioManager.Instance.ProcessLoopingDynamicSoundEffect (DynamicAudioType.PLAYER_STEPS, true, target.GetCurrentSurface());
        target.SetCanRotate(true);
        target.ApplyFocus();
	}

	public override void OnFixedUpdate()
	{
        // The wind tunnel check comes before everything else and ends the step.
        if (target.GetInsideWindTunnel())
        {
            OnChangeState(new PlayerWindTunnelState<T>());
            return;
        }

        target.CheckStandingOnDropTower();

		//smooth turning
		if ( TetragonInput.Instance.GetMovingInputDown () && inputTime > INPUT_WAIT_TIME ) {
			// A turn starts only when the input points away from the current facing. Holding the
			// same direction keeps running.
			if (target.GetCurrentFacingDirection () != TetragonInput.Instance.GetMovingInputDirection ()) {
				OnMessage (TetragonMessage.CreateMessage (TetragonMessageType.TURN_SIDE));
				return;
			}
		} else {
			inputTime += UnityEngine.Time.fixedDeltaTime;
		}

        // Validate player falling
        target.UpdateFallingCollisions();
        // Both collision sets are refreshed here, before GetFalling and the edge query below read
        // them.
        target.UpdateIdleCollisions();

        //Checks for falling with extra ground below
        UnityEngine.Vector2 edgePosition;
        bool fallingFromAnEdge = target.WillFallFromAnEdge(out edgePosition);
        bool validEdgeFall = target.ValidEdgeFall();

        if (target.GetRunningEnabled())
        {
            if ((target.GetFalling() || fallingFromAnEdge) && validEdgeFall)
            {
                // The edge height picks the drop: y in (0, 0.6] is a step, and y in (0.6, 1.1] is
                // a block. Anything else, including y <= 0, is a plain fall. For example, y = 0.8
                // sends DROP_BLOCK.
                if (edgePosition.y > 0 && edgePosition.y <= 0.6f)
                {
                    OnMessage(TetragonMessage.CreateMessage(TetragonMessageType.DROP_STEP));
                }
                else if (edgePosition.y > 0 && edgePosition.y <= 1.1f)
                {
                    OnMessage(TetragonMessage.CreateMessage(TetragonMessageType.DROP_BLOCK));
                }
                else
                {

                    OnMessage(TetragonMessage.CreateMessage(TetragonMessageType.FALLING));
                }
                return;
            }
            else if (fallingFromAnEdge && !validEdgeFall)
            {
                OnMessage(TetragonMessage.CreateMessage(TetragonMessageType.IDLE));
                return;
            }
        }

        if (target.GetRunningEnabled())
        {
            target.CalculateAndApplyMovement(1f);
        }
        else
        {
            // When running is disabled, movement continues only while the next position stays
            // short of the limit. For example, a limit 0.5 away and a next step of 0.1 keep
            // moving; a limit 0.05 away takes the blocked branch.
            UnityEngine.Vector2 distanceLimit = target.GetLimitPosition() - target.GetPosition();
            UnityEngine.Vector2 distanceNext = target.GetNextPosition() - target.GetPosition();

            if(distanceLimit.magnitude > distanceNext.magnitude)
            {
                target.CalculateAndApplyMovement(1f);
            }
            else
            {
                // Blocked options are tried in order: step climb, block climb, edge climb up to
                // height 4, and finally a wall bump or idle.
                if (target.GetClimbStepEnabled())
                {
                    target.MoveToLimitPosition();
                    OnMessage(TetragonMessage.CreateMessage(TetragonMessageType.ON_CLIMB_STEP));
                }
                else if  (target.GetClimbBlockEnabled())
                {
                    target.MoveToLimitPosition();
                    OnMessage(TetragonMessage.CreateMessage(TetragonMessageType.ON_CLIMB_BLOCK));

                }
                else if(target.GetClimbEdgeEnabled() && target.GetClimbEdgeHeight() <= 4)
                {
                    // Unlike the other branches, the edge climb sends its message before any snap
                    // to the limit.
                    OnMessage(TetragonMessage.CreateMessage(TetragonMessageType.ON_CLIMB_EDGE));
                }
                else
                {
					target.MoveToLimitPosition ();
                    OnMessage(TetragonMessage.CreateMessage(target.CanBump() ? TetragonMessageType.WALL_BUMP : TetragonMessageType.IDLE));
                }
                // This runs after every blocked branch, so the step, block and fallback cases snap
                // to the limit twice, and the edge case snaps once here.
                target.MoveToLimitPosition();
            }

        }
        // No return precedes this check on the movement paths, so it can run after a state change
        // was already requested in the same step.
        if (target.StandingOnDeadlySteamTower())
        {
            OnChangeState(new PlayerDeathState<T>(0f));
        }
    }

    public override void OnUpdate()
	{
    }

	public override void OnExit()
	{
		// Both running triggers are cleared so a pending one cannot fire after the state has
		// changed.
		target.GetAnimator ().ResetTrigger ("RunningAfterTurning");
		target.GetAnimator ().ResetTrigger ("Running");
        GameEventManager.Instance.DispatchEvent(PlayerEvent.PLAYER_STOP_RUNNING, target.GetCurrentFacingDirection());
        AudioManager.Instance.ProcessLoopingDynamicSoundEffect (DynamicAudioType.PLAYER_STEPS, false, target.GetCurrentSurface());
		target.SetShowDeathFeedback (false);
        target.RemoveFocus();
        target.SetCanRotate(false);
    }

	public override bool OnMessage(TetragonMessage message)
	{
		switch (message.Message)
		{
            case TetragonMessageType.ON_FINISH_MOVING_PLAYER:
                OnChangeState(new PlayerIdleState<T>());
                return true;
            case TetragonMessageType.ON_CLIMB_EDGE:
                // An enabled edge with no deadly steam tower leads to the edge climb; otherwise
                // the player jumps.
                if (target.GetClimbEdgeEnabled() && !target.InteractingWithDeadlySteamTower())
                {
                    OnChangeState(new PlayerClimbEdgeState<T>());

                    // Burst feedback needs a super jump and an edge height above 4. When the
                    // message comes from OnFixedUpdate the height is at most 4, so the flag is
                    // false on that path.
                    bool showBurstFeedback = target.CanSuperJump() && target.GetClimbEdgeEnabled() && target.GetClimbEdgeHeight() > 4;

                    target.SetShowBurstFeedback(showBurstFeedback);
                }
                else
                {
                    OnChangeState(new PlayerJumpingState<T>());
                }
                return true;
            case TetragonMessageType.ON_CLIMB_STEP:
                if (target.InteractingWithDeadlySteamTower())
                {
                    OnChangeState(new PlayerIdleState<T>());
                }
                else
                {
                    OnChangeState(new PlayerClimbStepState<T>());
                }
                return true;
            case TetragonMessageType.ON_CLIMB_BLOCK:
                if (target.InteractingWithDeadlySteamTower())
                {
                    OnChangeState(new PlayerIdleState<T>());
                }
                else
                {
                    OnChangeState(new PlayerClimbBlockState<T>());
                }
                return true;
			case TetragonMessageType.IDLE:
				OnChangeState(new PlayerIdleState<T>());
				return true;
			case TetragonMessageType.FALLING:
				OnChangeState(new PlayerFallingState<T>());
				return true;
            case TetragonMessageType.DROP_STEP:
                OnChangeState(new PlayerDropStepState<T>());
                return true;
            case TetragonMessageType.DROP_BLOCK:
                OnChangeState(new PlayerDropBlockState<T>());
                return true;
            case TetragonMessageType.SIDE_COLLISION:

                // The collision is handled without leaving running. ExtraInfo must be a
                // GameObject.
                target.OnSideCollisionWithUnclimbableTower((UnityEngine.GameObject)message.ExtraInfo);
                return true;
            case TetragonMessageType.WALL_BUMP:
                if (target.InteractingWithDeadlySteamTower())
                {
                    OnChangeState(new PlayerDeathState<T>(0f));
                }
                else
                {
                    OnChangeState(new PlayerWallBumpState<T>());
                }
                return true;
            case TetragonMessageType.START_POWER:
				OnChangeState(new PlayerUsingPowerState<T>());
				return true;
		    // A turn requested by input and ON_CHANGE_DIRECTION both lead to the turning state.
		    case TetragonMessageType.TURN_SIDE:
            case TetragonMessageType.ON_CHANGE_DIRECTION:
                OnChangeState(new PlayerTurningSideState<T>());
				return true;
            case TetragonMessageType.ON_TAKE_LANTERN:
                OnChangeState(new PlayerTakingLanternState<T>());
                return true;

            case TetragonMessageType.LOOKING_FOR:
                OnChangeState(new PlayerLookingForState<T>());
                return true;
            case TetragonMessageType.PLAYER_CRUSHED:
                OnChangeState(new PlayerDeathState<T>(0f));
                // This case and ON_TOUCH_SPIKE use break, so OnMessage returns false even though
                // the state changed.
                break;
            case TetragonMessageType.ON_TOUCH_SPIKE:
                OnChangeState(new PlayerDeathState<T>(0f));
                break;
		}
		return false;
	}
}
