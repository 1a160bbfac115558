/*
 * Turns the player around. OnEnter picks the running or idle turn from the horizontal speed and
 * stops movement. It flips the facing direction, works out the target yaw and prepares the model
 * tween without playing it, disables input and flips the raycasters. A TURN_SIDE message hands the
 * rotation to the player, and ANIMATION_ENDED returns to idle only once the player reports the
 * turn tween as started. Input stays off until ENABLE_INPUT arrives; from then on, held movement
 * switches to running, and each fixed step switches to falling if the ground is gone.
 */
using UnityEngine;

public class PlayerTurningSideState<T> : TetragonState<T> where T : IPlayer
{
	public override void OnEnter(T t)
	{
		base.OnEnter(t);

        target.ResetIdleAnimationVariationTime();

        target.UpdateTurnOnIdlePosition();
        target.GetAnimator().SetBool("FacingRight", target.GetCurrentFacingDirection() == Direction.RIGHT);

        // Scale multiplies each component, keeping only the velocity along the right axis. For
        // example, (3,0,0) times (1,0,0) gives magnitude 3, a running turn, while zero velocity
        // gives an idle turn.
        Vector3 movingVector = target.GetRunningVelocity();
        movingVector.Scale(target.GetTransformRight());

        target.GetAnimator().ResetTrigger("RunningAfterTurning");
        target.GetAnimator().ResetTrigger("Running");

        float duration;
        AnimationCurve curve;

        if (movingVector.magnitude > 0)
        {
            duration = target.GetTurnSideRunningAnimationDuration();
            curve = target.GetTurnSideRunningAnimationCurve();
            target.PlayAnimation("TurningRunning", false);
        }
        else
        {
            duration = target.GetTurnSideIdleAnimationDuration();
            curve = target.GetTurnSideIdleAnimationCurve();
            target.GetAnimator().ResetTrigger("Idle");
            target.PlayAnimation("TurningIdle", false);
        }

        //Stop movement
        target.SetRunningVelocity(UnityEngine.Vector2.zero);

        //Flip Player
        float turnAngle;
        // Target yaw by case. Turning right to left gives 270 if the model yaw is nonzero and
        // gravity is not UP, and -90 otherwise. Turning left to right gives 90 in either case,
        // except -270 when the yaw is nonzero and gravity is UP.
        if (target.GetCurrentFacingDirection() == Direction.RIGHT)
        {
            target.SetCurrentFacingDirection(Direction.LEFT);

            if (target.GetPlayerModel().transform.eulerAngles.y != 0 )
            {
                if (target.GetGravityDirection() != Direction.UP)
                {
                    turnAngle = 270;
                }
                else
                {
                    turnAngle = -90;
                }
            }
            else
            {
                turnAngle = -90;
            }
        }
        else
        {
            target.SetCurrentFacingDirection(Direction.RIGHT);

            if (target.GetPlayerModel().transform.eulerAngles.y != 0)
            {
                if (target.GetGravityDirection() != Direction.UP)
                {
                    turnAngle = 90;
                }
                else
                {
                    turnAngle = -270;
                }
            }
            else
            {
                turnAngle = 90;
            }
        }

        target.SetInputEnabled(false);
        target.GetModelPotaTween().Clear();

        // With gravity UP the start angle is negated, which matches the negative targets chosen
        // above.
        if (target.GetGravityDirection() != Direction.UP)
        {
            target.GetModelPotaTween().SetRotation(TweenAxis.Y, target.GetPlayerModel().transform.eulerAngles.y, turnAngle, true, false);
        }
        else
        {
            target.GetModelPotaTween().SetRotation(TweenAxis.Y, -target.GetPlayerModel().transform.eulerAngles.y, turnAngle, true, false);
        }
        
		target.GetModelPotaTween().Duration = duration;
		target.GetModelPotaTween().SetCurve(curve);
        // The tween is only configured here, not played. The flag stays false until the player
        // marks the tween started, and ANIMATION_ENDED is ignored until then.
        target.SetTurnTweenStarted(false);
        
        target.FlipRaycasters();
    }

	public override void OnUpdate()
	{

		// Input was disabled in OnEnter, so nothing happens here until an ENABLE_INPUT message
		// arrives.
		if ( target.GetInputEnabled() )
		{
			//Process Player Running animation
			bool inputRunning = TetragonInput.Instance.GetMovingInputDown();
			target.GetAnimator().SetBool("MovementPressed", inputRunning);

			if(inputRunning)
            {
				OnMessage( TetragonMessage.CreateMessage(TetragonMessageType.RUNNING) );
			}
		}
	}

    public override void OnFixedUpdate()
    {
        // Falling is checked every fixed step, so the turn can be interrupted by a fall.
        target.UpdateFallingCollisions();
        if (target.GetFalling())
        {
            OnMessage(TetragonMessage.CreateMessage(TetragonMessageType.FALLING));
        }
    }

    public override void OnExit()
    {
    }

	public override bool OnMessage(TetragonMessage message)
	{
		switch (message.Message)
		{
			case TetragonMessageType.TURN_SIDE:
				// Rotation of the model is delegated to the player here rather than played from
				// OnEnter.
				target.SetPotaTweenRotateToTurnSide();
				return true;
				case TetragonMessageType.ENABLE_INPUT:
				target.SetInputEnabled(true);
				return true;
			case TetragonMessageType.ANIMATION_ENDED:
				//Animation is Finished, Returning to Idle
                if (target.GetTurnTweenStarted())
                {
                    OnChangeState(new PlayerIdleState<T>());
                }
				return true;
			case TetragonMessageType.IDLE:
				OnChangeState(new PlayerIdleState<T>());
				return true;
			case TetragonMessageType.RUNNING:
				OnChangeState(new PlayerRunningState<T>());
				return true;
            case TetragonMessageType.FALLING:
                OnChangeState(new PlayerFallingState<T>());
                return true;
        }
		return false;
	}
}
