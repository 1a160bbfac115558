/// <summary>
/// State for dropping down a block. Each frame it checks whether the player is on a drop tower or a
/// deadly steam tower.
/// </summary>
public class PlayerDropBlockState<T> : TetragonState<T> where T : IPlayer
{
    public PlayerDropBlockState()
    {

    }

    /* ************************************************** */
    /// <summary>
    /// Handle when state enters, do necessary actions
    /// </summary>
    public override void OnEnter(T t)
    {
        base.OnEnter(t);

        target.OnEnterDropBlock();

        target.ApplyFocus();
        // Clears the flag that OnExit reads to choose how much to snap.
        target.SetEarlyTransition(false);
    }

    /* ************************************************** */
    /// <summary>
    /// Do necessary running actions
    /// </summary>
    public override void OnUpdate()
    {
        // Standing on a drop tower is refreshed before the drop update, so the update sees the
        // current frame.
        target.CheckStandingOnDropTower();
        target.OnUpdateDropBlock();
    }

    /* ************************************************** */
    /// <summary>
    /// Do necessary running actions
    /// </summary>
    public override void OnFixedUpdate()
    {
        // A steam tower that becomes deadly kills the player mid-drop.
        if (target.StandingOnDeadlySteamTower())
        {
            OnChangeState(new PlayerDeathState<T>());
        }
    }

    /* ************************************************** */
    /// <summary>
    /// Handle when state goes offline, do cleanning
    /// </summary>
    public override void OnExit()
    {

        // An early transition keeps the horizontal position and snaps only vertically. A full drop
        // snaps both axes.
        if (target.GetEarlyTransition())
        {
            target.SnapToGridVertically();
        }
        else
        {
            target.SnapToGrid();
        }
        target.SetInputEnabled(true);
        target.RemoveFocus();

    }

    /* ************************************************** */
    public override void OnAnimatorMove()
    {
        target.OnDropBlockAnimatorMove();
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
                target.OnDropBlockAnimationEnded();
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
            // Input can return before the animation ends. Snapping is vertical only, to keep
            // horizontal progress.
            case TetragonMessageType.ENABLE_INPUT:
            {
                target.SnapToGridVertically();
                target.SetInputEnabled(true);
                return true;
            }
            case TetragonMessageType.TURN_SIDE:
            {
                OnChangeState(new PlayerTurningSideState<T>());
                return true;
            }
            // Changes state but returns false to the caller.
            case TetragonMessageType.ON_TOUCH_SPIKE:
            {
                OnChangeState(new PlayerDeathState<T>());
                break;
            }
        }
        return false;
    }
}
