/// <summary>
/// Jump state. All the work is done by the target's jump methods, and the jump ends on
/// ANIMATION_ENDED or IDLE.
/// </summary>
public class PlayerJumpingState<T> : TetragonState<T> where T : IPlayer
{
    public PlayerJumpingState()
    {

    }

    /* ************************************************** */
    /// <summary>
    /// Handle when state enters, do necessary actions
    /// </summary>
    public override void OnEnter(T t)
    {
        base.OnEnter(t);
        t.OnEnterJumping();
    }

    /* ************************************************** */
    /// <summary>
    /// Do necessary running actions
    /// </summary>
    public override void OnUpdate()
    {
        target.OnUpdateJumping();
    }

    /* ************************************************** */
    /// <summary>
    /// Do necessary running actions
    /// </summary>
    public override void OnFixedUpdate()
    {
        target.OnFixedUpdateJumping();
    }

    /* ************************************************** */
    /// <summary>
    /// Handle when state goes offline, do cleanning
    /// </summary>
    public override void OnExit()
    {
        target.OnExitJumping();
    }

    /* ************************************************** */
    /// <summary>
    /// Use this function to send a message to this state, result means that
    /// the message has been processed (data type should be modified)
    /// </summary>
    public override bool OnMessage(TetragonMessage message)
    {
        switch(message.Message)
        {
            case TetragonMessageType.ENABLE_INPUT:
            {
                target.SetInputEnabled(true);
                return true;
            }
            // Both messages share the same path to idle.
            case TetragonMessageType.ANIMATION_ENDED:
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
        }
        return false;
    }
}
