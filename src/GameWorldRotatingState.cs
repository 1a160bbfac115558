/*
 * Active while the world is being rotated with the slider. Slider grab and release inputs are
 * rebroadcast as events, and rotation events decide when to return to idle. An invalid rotation
 * returns at once. A finished or cancelled rotation first waits a fixed animation time through
 * PlayTimedCallback and then dispatches FINISHED_POSITIONING_OBJECTS. FINISHED_WORLD_ROTATION
 * carries the final direction and a transition tag, which are handed to the target before the
 * return to idle.
 */
using System;
using UnityEngine;

public class GameWorldRotatingState<T>: TetragonState<T>, IGameEventListener where T : IGame
{
    private Enum[] eventsToRegister = new Enum[]{RotationEvent.VALID_ROTATION, RotationEvent.INVALID_ROTATION, RotationEvent.UNREADY_TO_ROTATE, RotationEvent.FINISH_WORLD_ROTATION, RotationEvent.CANCEL_WORLD_ROTATION, RotationEvent.FINISHED_WORLD_ROTATION};

    public override void OnEnter(T t)
    {
        base.OnEnter(t);
        Register();
    }

    public override void OnFixedUpdate() {}

    public override void OnExit()
    {
        Unregister();
    }
        

    public override void OnInputEvent(object[] argument, bool fakeInput = false)
    {

        var command = (InputCommand)argument[0];

        switch(command)
        {
            case InputCommand.MOVE_START_PLAYER:
                // Stores the held direction and tells the player to move before switching to the
                // acting state; no PLAYER_MOVE_START event is dispatched here.
                TetragonInput.Instance.SetMovingInputDown(true);
                TetragonInput.Instance.SetMovingInputDirection((Direction)((object[])argument[1])[0]);
                target.GetPlayerReference().OnMessage(TetragonMessage.CreateMessage(TetragonMessageType.ON_START_MOVING_PLAYER,((object[])argument[1])[0]));
                OnChangeState(new GamePlayerActingState<T>());
                break;

            case InputCommand.CLIMB_START_PLAYER:
                target.GetPlayerReference().OnMessage(TetragonMessage.CreateMessage(TetragonMessageType.ON_CLIMB_EDGE));
                OnChangeState(new GamePlayerActingState<T>());
                break;

            case InputCommand.MOVE_START_TOWER:
                OnChangeState(new GameTowerMovingState<T>());
                break;
            case InputCommand.ON_PAUSE:
                OnChangeState(new GamePauseState<T>(typeof(GameWorldRotatingState<T>)));
                GameEventManager.Instance.DispatchEvent(InputEvent.ON_PAUSE, null);
                break;
           // A repeated grab re-sends the grab event and a new rotation check with LEFT as its
           // payload, without changing state.
           case InputCommand.WORLD_ROTATION_SLIDER_GRAB:
                GameEventManager.Instance.DispatchEvent(InputEvent.WORLD_ROTATION_SLIDER_GRAB, null);
                GameEventManager.Instance.DispatchEvent(RotationEvent.CHECK_WORLD_ROTATION, Direction.LEFT);
                break;
           
           case InputCommand.WORLD_ROTATION_SLIDER_RELEASE:
               // The release is only broadcast; the state stays until a rotation event decides the
               // outcome.
               GameEventManager.Instance.DispatchEvent(InputEvent.WORLD_ROTATION_SLIDER_RELEASE, null);
               break;
        }
    }

    public void Register()
    {
        GameEventManager.Instance.RegisterListener(eventsToRegister, this);
    }

    public void Unregister()
    {
        GameEventManager.Unregister(eventsToRegister, this);
    }

    public bool IsListening()
    {
        return target.GetIslistening();
    }

    public void OnEvent(Enum gameEvent, object infoObject = null)
    {
        if (EnumUtils.IsEquals(gameEvent, RotationEvent.INVALID_ROTATION))
        {
            OnChangeState(new GameIdleState<T>());
        }
        else if(EnumUtils.IsEquals(gameEvent, RotationEvent.FINISHED_WORLD_ROTATION))
        {
            // The payload is object[] {Direction, float, int}, and these unboxing casts need those
            // exact types. Example: {RIGHT, 90f, 2} calls UpdateWorldRotation(RIGHT, 2).
            var worldDir = (Direction)(infoObject as object[])[0];
            var angle = (float)(infoObject as object[])[1];
            var transitionTag = (int)(infoObject as object[])[2];

            target.UpdateWorldRotation(worldDir, transitionTag);
            OnChangeState(new GameIdleState<T>());
        }
        else if (EnumUtils.IsEquals(gameEvent, RotationEvent.FINISH_WORLD_ROTATION))
        {
            // The finish event only starts a timed wait: FINISHED_POSITIONING_OBJECTS is
            // dispatched after the finish animation duration. Leaving the state is left to
            // FINISHED_WORLD_ROTATION or INVALID_ROTATION.
            target.PlayTimedCallback(TetragonConstants.Constants.WORLD_ROTATION_FINISH_ANIMATION_DURATION, () => GameEventManager.Instance.DispatchEvent(RotationEvent.FINISHED_POSITIONING_OBJECTS, null));
        }
        else if (EnumUtils.IsEquals(gameEvent, RotationEvent.CANCEL_WORLD_ROTATION))
        {
            // A cancel uses the same timed dispatch, with the cancel animation duration.
            target.PlayTimedCallback(TetragonConstants.Constants.WORLD_ROTATION_CANCEL_ANIMATION_DURATION, () => GameEventManager.Instance.DispatchEvent(RotationEvent.FINISHED_POSITIONING_OBJECTS, null));
        }

    }

  
}
