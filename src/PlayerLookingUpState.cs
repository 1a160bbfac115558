/// <summary>
/// Look-up pose. It stays until an IDLE message arrives, and Idle's OnExit clears the trigger.
/// </summary>
public class PlayerLookingUpState<T> : TetragonState<T> where T : IPlayer
{
    public PlayerLookingUpState()
    {

    }

    /* ************************************************** */
    /// <summary>
    /// Handle when state enters, do necessary actions
    /// </summary>
    public override void OnEnter(T t)
    {
        base.OnEnter(t);
        // Only the trigger is set here. Nothing in this state resets it.
        target.GetAnimator().SetTrigger("IdleLookUp");
    }


    /* ************************************************** */
    /// <summary>
    /// Do necessary running actions
    /// </summary>
    public override void OnFixedUpdate()
    {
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
            case TetragonMessageType.IDLE:
            {
                OnChangeState(new PlayerIdleState<T>());
                return true;
            }
        }

        return false;
    }
}
