/*
 * Moves the player while inside a wind tunnel and switches to falling as soon as they leave it.
 * Each fixed step first checks for a turn, which needs movement input held longer than
 * INPUT_WAIT_TIME. It then refreshes idle collisions, applies slow running or zero velocity, and
 * always applies floating movement. A turn is done in place through TURN_SIDE: the facing flips
 * and the model rotation tween plays at once, without changing state. All other messages go to the
 * base handler.
 */
using UnityEngine;

public class PlayerWindTunnelState<T> : TetragonState<T> where T : IPlayer
{
    /// <summary>
    /// Unlike running, this timer grows only while input is held and resets to 0 on release. With
    /// 0.02 s steps, about 16 held steps are needed before a turn.
    /// </summary>
    private float inputTime = 0f;

    private const float INPUT_WAIT_TIME = .3f;

    public override void OnEnter(T t)
	{
		base.OnEnter(t);
        target.GetAnimator().SetTrigger("WindTunnel");
        inputTime = 0f;
        // Velocity carried in from the previous state is cleared on entry.
        target.SetRunningVelocity(Vector2.zero);
    }

    public override void OnFixedUpdate()
    {
        if (!target.GetInsideWindTunnel())
        {
            // Leaving the tunnel always means falling, checked before any input or movement.
            OnChangeState(new PlayerFallingState<T>());
            return;
        }

        //smooth turning
        if (TetragonInput.Instance.GetMovingInputDown() && inputTime > INPUT_WAIT_TIME)
        {
            if (target.GetCurrentFacingDirection() != TetragonInput.Instance.GetMovingInputDirection())
            {
                OnMessage(TetragonMessage.CreateMessage(TetragonMessageType.TURN_SIDE));
                return;
            }
        }
        else if (TetragonInput.Instance.GetMovingInputDown())
        {
            inputTime += Time.fixedDeltaTime;
        }
        else
        {
            inputTime = 0f;
        }

        target.UpdateIdleCollisions();

        if (target.GetRunningEnabled())
        {
            // The speed factor is 0.01 here, against 1 in the running state, so horizontal drift
            // in the tunnel is slight.
            target.CalculateAndApplyMovement(0.01f);
        }
        else
        {
            target.SetRunningVelocity(Vector2.zero);
        }
        // Floating movement is applied every step, whether or not running is enabled.
        target.CalculateAndApplyMovementFloating();
    }

    public override void OnExit()
	{
		base.OnExit ();

    }

	public override bool OnMessage(TetragonMessage message)
	{
		switch (message.Message)
		{
			// Uses the same yaw table as PlayerTurningSideState, but always takes the running
			// duration and curve. It does not disable input.
			case TetragonMessageType.TURN_SIDE:
				target.UpdateTurnOnIdlePosition();
				target.GetAnimator().SetBool("FacingRight", target.GetCurrentFacingDirection() == Direction.RIGHT);

                float duration = target.GetTurnSideRunningAnimationDuration();
                AnimationCurve curve = target.GetTurnSideRunningAnimationCurve();

                //Flip Player
                float turnAngle;
                if (target.GetCurrentFacingDirection() == Direction.RIGHT)
                {
                    target.SetCurrentFacingDirection(Direction.LEFT);

                    if (target.GetPlayerModel().transform.eulerAngles.y != 0)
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

                target.GetModelPotaTween().Clear();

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
                // The tween is played and marked started right away, unlike the turning state,
                // which leaves playing to a later message.
                target.GetModelPotaTween().Play();
                target.SetTurnTweenStarted(true);
                target.FlipRaycasters();

                return true;
        }
		// Any message other than TURN_SIDE falls through to the base handler.
		return base.OnMessage (message);
	}
}
