/// <summary>
/// Handles the player while the world rotates. OnEnter stops running, turns off gravity and input,
/// tweens the player a set distance along its up vector and filters the tower and player move-start
/// commands; OnExit undoes each of these. Messages drive the rotation: ON_ROTATE_WORLD applies a
/// rotation step or stops the rotation if it cannot be validated. FINISH_WORLD_ROTATION and
/// CANCEL_WORLD_ROTATION pass a direction and an integer to the player. STOP_WORLD_ROTATION leaves
/// for the falling or idle state.
/// </summary>
public class PlayerRotatingWorldState<T> : TetragonState<T> where T : IPlayer
{

    public override void OnEnter(T t)
    {
        base.OnEnter(t);
        target.SetRunningVelocity(UnityEngine.Vector2.zero);
        target.SetApplyGravity(false);
        target.SetInputEnabled(false);
        target.SetRotatingWorld(false);
        target.PlayAnimation("UsingPowerFloating", false);

        target.GetPotaTween().Clear();
        target.GetPotaTween().SetEaseEquation(Ease.Equation.IN_OUT_CIRC);
        // The tween runs from the current position to that position plus up times the vertical
        // offset. For example, with up (0,1) and offset 0.5, it goes from (2,3) to (2,3.5).
        target.GetPotaTween().SetPosition(target.GetPosition(), target.GetPosition() + target.GetTransformUp() * target.GetRotateWorldVerticalPositionOffset());
        target.GetPotaTween().SetDuration(target.GetEnterRotateWorldAnimationDuration());
        target.GetPotaTween().Play();

        //Filter movement input
        InputCommand[] inputFilter = InputCommandUtils.GetFilter(new InputCommand[] {
            InputCommand.MOVE_START_TOWER,
            InputCommand.MOVE_START_PLAYER
        });
        // This filter is removed in OnExit with the same two commands, so the two lists must stay
        // identical or movement input stays filtered after the state ends.
        GameEventManager.Instance.DispatchEvent(InputEvent.ADD_TO_INPUT_FILTER, inputFilter);
    }

    public override void OnUpdate()
    {
    }

    public override void OnFixedUpdate()
    {
    }

    public override void OnExit()
    {
        // If the rise is still playing, the player is snapped to the tween's end point, so exiting
        // never leaves them partway up. Stop is called only after that position has been read.
        if (target.GetPotaTween().IsPlaying)
        {
            target.SetPosition(target.GetPotaTween().Position.To);
        }

        target.SetInputEnabled(true);
        target.SetApplyGravity(true);
        target.SetRotatingWorldOutsidePlayerStatePipeline(false);
        target.GetPotaTween().Stop();

        //Stop filtering movement input
        InputCommand[] inputFilter = InputCommandUtils.GetFilter(new InputCommand[] {
            InputCommand.MOVE_START_TOWER,
            InputCommand.MOVE_START_PLAYER
        });
        GameEventManager.Instance.DispatchEvent(InputEvent.REMOVE_FROM_INPUT_FILTER, inputFilter);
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
            case TetragonMessageType.STOP_WORLD_ROTATION:
                target.UpdateFallingCollisions();
                if (target.GetFalling())
                {
                    OnChangeState(new PlayerFallingState<T>());
                    return true;
                }
                OnChangeState(new PlayerIdleState<T>());
                return true;
            case TetragonMessageType.ON_ROTATE_WORLD:

                // Validation is tried only while the rotation is not yet valid. If it is still
                // invalid afterwards, the rotation is stopped instead of applied.
                if (!target.GetValidWorldRotation())
                {
                    target.ValidateWorldRotation();
                }

                if (target.GetValidWorldRotation())
                {
                    // ExtraInfo must be a boxed float; unboxing any other type, a double included,
                    // throws InvalidCastException.
                    float rotationOffset = (float)message.ExtraInfo;
                    target.UpdateRotation(rotationOffset);
                }
                else
                {
                    target.OnStopWorldRotation();
                }
                return true;
            case TetragonMessageType.FINISH_WORLD_ROTATION:
                {
                    // ExtraInfo is expected as an object array holding a Direction at index 0 and
                    // an int at index 1.
                    object[] arg = (object[])message.ExtraInfo;
                    target.OnFinishWorldRotation((Direction)arg[0], (int)arg[1]);
                    return true;
                }
            case TetragonMessageType.CANCEL_WORLD_ROTATION:
                {
                    // This uses the same array layout as FINISH_WORLD_ROTATION.
                    object[] arg = (object[])message.ExtraInfo;
                    target.OnCancelWorldRotation((Direction)arg[0], (int)arg[1]);
                    return true;
                }
        }
        // Messages not listed here are reported as unhandled.
        return false;
    }
}
