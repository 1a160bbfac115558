/// <summary>
/// Handles the player dropping down one step, with the target doing the movement in its drop-step
/// hooks. Entry starts looping step audio for the current surface and applies focus. Exit runs the
/// target's exit hook, stops that same loop and removes focus, so the start and stop calls are
/// paired. Every frame checks for a drop tower. Every physics step sends the player to death if it
/// is standing on a deadly steam tower.
/// </summary>
public class PlayerDropStepState<T> : TetragonState<T> where T : IPlayer
{
    public PlayerDropStepState()
    {

    }

    /* ************************************************** */
    /// <summary>
    /// Handle when state enters, do necessary actions
    /// </summary>
    public override void OnEnter(T t)
    {
        base.OnEnter(t);
        t.OnEnterDropStep();
        // The loop starts here with true and is stopped in OnExit with false, using the surface
        // the target reports at exit time.
        AudioManager.Instance.ProcessLoopingDynamicSoundEffect(DynamicAudioType.PLAYER_STEPS, true, target.GetCurrentSurface());
        target.ApplyFocus();
    }

    /* ************************************************** */
    /// <summary>
    /// Do necessary running actions
    /// </summary>
    public override void OnUpdate()
    {
        target.CheckStandingOnDropTower();
        target.OnUpdateDropStep();
    }

    /* ************************************************** */
    /// <summary>
    /// Do necessary running actions
    /// </summary>
    public override void OnFixedUpdate()
    {
        if (target.StandingOnDeadlySteamTower())
        {
            // The deadly steam tower check runs in the physics step, not in OnUpdate, and it is
            // the only way this state leaves without a message.
            OnChangeState(new PlayerDeathState<T>());
        }
    }

    /* ************************************************** */
    /// <summary>
    /// Handle when state goes offline, do cleanning
    /// </summary>
    public override void OnExit()
    {
        target.OnExitDropStep();
        AudioManager.Instance.ProcessLoopingDynamicSoundEffect(DynamicAudioType.PLAYER_STEPS, false, target.GetCurrentSurface());
        target.RemoveFocus();
    }

    /* ************************************************** */
    public override void OnAnimatorMove()
    {
        target.OnDropStepAnimatorMove();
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
            case TetragonMessageType.ANIMATION_ENDED:
                {
                    string strParameters = (string)message.ExtraInfo;
                    target.OnDropStepAnimationEnded();
                    return true;
                }
            case TetragonMessageType.IDLE:
                {
                    OnChangeState(new PlayerIdleState<T>());
                    return true;
                }
            case TetragonMessageType.RUNNING:
                {
                    OnChangeState(new PlayerRunningState<T>());
                    return true;
                }
            case TetragonMessageType.ENABLE_INPUT:
                {
                    // Unlike the climb states, input is turned back on here without a vertical
                    // snap.
                    target.SetInputEnabled(true);
                    return true;
                }
            case TetragonMessageType.TURN_SIDE:
                {
                    OnChangeState(new PlayerTurningSideState<T>());
                    return true;
                }
            case TetragonMessageType.ON_TOUCH_SPIKE:
                {
                    OnChangeState(new PlayerDeathState<T>());
                    break;
                }
        }
        return false;
    }
}
