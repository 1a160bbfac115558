/// <summary>
/// Plays the infinite-power trigger and waits for FINISHED_MOVING_TOWER. That message restores
/// gravity, ends the power and returns to idle; every other message goes to the base handler.
/// </summary>
public class PlayerUsingPowerInfiniteState<T> : TetragonState<T> where T : IPlayer
{
    public override void OnEnter(T t)
    {
		base.OnEnter(t);

        target.GetAnimator().SetTrigger("InfiniteUsingPower");
    }

	public override void OnFixedUpdate()
	{
    }

	public override void OnExit()
	{
    }

    public override bool OnMessage(TetragonMessage message)
    {
        switch (message.Message)
        {
            case TetragonMessageType.FINISHED_MOVING_TOWER:
                target.SetApplyGravity(true);
                target.OnStopUsingPower();
                OnChangeState(new PlayerIdleState<T>());
                return true;
            default:
                return base.OnMessage(message);
        }


    }
}
