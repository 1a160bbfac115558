/// <summary>
/// Hands the player's entry, update, fixed update and exit to its wall-bump hooks, and picks a bump
/// sound by surface. It returns to idle only when the ending animation is the wall bump.
/// </summary>
public class PlayerWallBumpState<T> : TetragonState<T> where T : IPlayer
{
    public override void OnEnter(T t)
    {
        base.OnEnter(t);

        target.OnEnterWallBump();
        // WOOD gets the wood sound; every other surface type, NONE included, gets the stone sound.
        if (target.GetInteractingSurfaceType() == SurfaceType.WOOD)
        {
            AudioManager.Instance.PlaySoundEffect(TetragonConstants.FMODEventsPath.eventPaths[SoundEffectName.PLAYER_WALL_BUMP], false);
        }
        else
        {
            AudioManager.Instance.PlaySoundEffect(TetragonConstants.FMODEventsPath.eventPaths[SoundEffectName.PLAYER_WALL_BUMP_STONE], false);
        }
    }

    public override void OnUpdate() {

        target.OnUpdateWallBump();
    }

    public override void OnFixedUpdate()
    {
        target.OnFixedUpdateWallBump();
    }

    public override void OnExit()
    {
        target.OnExitWallBump();
    }

    public override bool OnMessage(TetragonMessage message)
    {
        switch (message.Message)
        {
            case TetragonMessageType.ANIMATION_ENDED:
                // ExtraInfo must be a string. Other animations ending are still reported as
                // handled but keep the bump state.
                string animation = (string)message.ExtraInfo;
                if (animation == AnimationEventParameter.WALL_BUMP)
                {
                    OnChangeState(new PlayerIdleState<T>());
                }
                return true;
            // Input is re-enabled in place; RUNNING and TURN_SIDE then leave the bump.
            case TetragonMessageType.ENABLE_INPUT:
                target.SetInputEnabled(true);
                return true;
            case TetragonMessageType.RUNNING:
                OnChangeState(new PlayerRunningState<T>());
                return true;
            case TetragonMessageType.TURN_SIDE:
                OnChangeState(new PlayerTurningSideState<T>());
                return true;
        }
        return false;
    }
}
