/// <summary>
/// Plays the TakeLantern trigger and then reacts only to messages. ANIMATION_ENDED returns to idle,
/// USE_POWER_INFINITE moves to the infinite power state and TAKING_LANTERN_START plays the lantern
/// sound.
/// </summary>
public class PlayerTakingLanternState<T> : TetragonState<T> where T : IPlayer
{
    public override void OnEnter(T t)
    {
        base.OnEnter(t);
        target.GetAnimator().SetTrigger("TakeLantern");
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
            case TetragonMessageType.ANIMATION_ENDED:
                OnChangeState(new PlayerIdleState<T>());
                return true;
            case TetragonMessageType.USE_POWER_INFINITE:
                OnChangeState(new PlayerUsingPowerInfiniteState<T>());
                return true;
            // Consumed with no effect, so it is reported as handled and changes nothing.
            case TetragonMessageType.TOUCHED_LANTERN:
                return true;
            case TetragonMessageType.TAKING_LANTERN_START:
                AudioManager.Instance.PlaySoundEffect(TetragonConstants.FMODEventsPath.eventPaths[SoundEffectName.PLAYER_TAKING_LANTERN], false);
                return true;
        }
        return false;
    }
}
