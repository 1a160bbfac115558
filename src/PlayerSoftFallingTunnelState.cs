/// <summary>
/// Plays the floating trigger and starts the player's soft-fall tunnel behaviour on entry. After
/// that it does nothing per step and leaves only on FALLING; every other message returns false.
/// </summary>
public class PlayerSoftFallingTunnelState<T> : TetragonState<T> where T : IPlayer{

    public override void OnEnter(T t)
    {
        base.OnEnter(t);
        target.GetAnimator().SetTrigger("UsingPowerFloating");
        target.StartSoftFallingTunnelBehaviour();
    }

    public override void  OnFixedUpdate()
    {
    }

    public override void OnExit()
    {
        base.OnExit();
    }

    public override bool OnMessage(TetragonMessage message)
    {
        switch (message.Message)
        {
            case TetragonMessageType.FALLING:
                OnChangeState(new PlayerFallingState<T>());
                return true;
        }

        return false;
    }
}
