/// <summary>
/// Keeps the player using a power. Entry refreshes falling collisions before calling the player's
/// power entry hook, turns on death feedback and plays the power sound. Each fixed step runs both
/// power update hooks in order. Exit runs the exit hook, hides death feedback and clears the
/// floating trigger.
/// </summary>
public class PlayerUsingPowerState<T> : TetragonState<T> where T : IPlayer
{
	public override void OnEnter(T t)
	{
        base.OnEnter(t);

        t.UpdateFallingCollisions();
        t.OnEnterUsingPower();
        t.SetShowDeathFeedback(true);
        AudioManager.Instance.PlaySoundEffect(TetragonConstants.FMODEventsPath.eventPaths[SoundEffectName.PLAYER_USINGPOWER], false);
    }

	public override void OnUpdate()
	{
    }

	public override void OnFixedUpdate()
	{
        target.OnUpdateUsingPower();
        target.OnFixedUpdateUsingPower();
    }

	public override void OnExit()
	{
        target.OnExitUsingPower();
        target.SetShowDeathFeedback(false);
        target.GetAnimator().ResetTrigger("UsingPowerFloating");
    }

	public override bool OnMessage(TetragonMessage message)
	{
		switch (message.Message)
		{
			case TetragonMessageType.ENABLE_INPUT:
				target.SetInputEnabled(true);
				return true;
            case TetragonMessageType.APPLY_GRAVITY:
                target.SetApplyGravity(true);
                return true;
            case TetragonMessageType.STOP_POWER:
                // Ends the power but stays in this state until another message changes it.
                target.OnStopUsingPower();
                return true;
		    case TetragonMessageType.ANIMATION_ENDED:
            case TetragonMessageType.IDLE:
                OnChangeState(new PlayerIdleState<T>());
				return true;
			case TetragonMessageType.RUNNING:
				OnChangeState(new PlayerRunningState<T>());
				return true;
		    case TetragonMessageType.FALLING:
			
				OnChangeState(new PlayerFallingState<T>());
				return true;
            case TetragonMessageType.TURN_SIDE:
                OnChangeState(new PlayerTurningSideState<T>());
                return true;
            // This message leads to the turning state, the same as TURN_SIDE.
            case TetragonMessageType.LOOKING_FOR:
                OnChangeState(new PlayerTurningSideState<T>());
                return true;
            case TetragonMessageType.ON_TOUCH_SPIKE:
                OnChangeState(new PlayerDeathState<T>(0f));
                // Returns false even though the state changed to death.
                break;
        }
		return false;
	}
}
