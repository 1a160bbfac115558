using UnityEngine;
/// <summary>
/// Looking-for state. It waits for its animation to end or for a cinematic to start.
/// </summary>
public class PlayerLookingForState<T> : TetragonState<T> where T : IPlayer
{
    public PlayerLookingForState()
    {

    }

    /* ************************************************** */
    /// <summary>
    /// Handle when state enters, do necessary actions
    /// </summary>
    public override void OnEnter(T t)
    {
        base.OnEnter(t);
        t.OnEnterLookingFor();
    }

    /* ************************************************** */
    /// <summary>
    /// Do necessary running actions
    /// </summary>
    public override void OnFixedUpdate()
    {
        // A cinematic takes over before the animation ends.
        if (target.IsOnCinematic())
        {
            OnChangeState(new PlayerCinematicState<T>());
            return;
        }
    }

    /* ************************************************** */
    /// <summary>
    /// Handle when state goes offline, do cleanning
    /// </summary>
    public override void OnExit()
    {
        // Input comes back on any exit, including a switch to a cinematic.
        target.SetInputEnabled(true);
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
                OnChangeState(new PlayerIdleState<T>());
                return true;
            }
        }

        return false;
    }
}
