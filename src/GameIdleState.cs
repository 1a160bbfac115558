/*
 * Acts as the resting game state. It waits for player, tower, pause, dialogue or rotation input
 * and for game events, and on each one picks the next state. OnEnter subscribes to the events in
 * eventsToRegister and OnExit unsubscribes the same array, so the subscription lasts only while
 * this state is active. Input arrives as an object[]: its first element is an InputCommand and,
 * for directional commands, its second is an object[] whose first element is a Direction. Several
 * branches both change state and dispatch an event, and the order of those two calls differs from
 * branch to branch.
 */
using System;
using UnityEngine;

public class GameIdleState<T> : TetragonState<T>, IGameEventListener where T : IGame 
{
    /// <summary>
    /// Tracks portal readiness: READY_TO_INTERACT sets it and UNREADY_TO_INTERACT clears it.
    /// </summary>
    private bool readyToInteractWithPortal;
    
    /// <summary>
    /// Register and Unregister pass this same array, so an event added here is subscribed and
    /// unsubscribed together, and it needs a matching branch in OnEvent to have any effect.
    /// </summary>
    private Enum[] eventsToRegister = new Enum[]{PlayerEvent.ENTER_FALLING, GameEvent.ENTER_TRANSITION, DialogueEvents.DIALOGUE_START, GameEvent.WAIT_FOR_ANY_INPUT, PlayerEvent.USING_POWER_INFINITE, GameEvent.ENTER_PAUSE, RotationEvent.READY_TO_ROTATE, PortalEvent.READY_TO_INTERACT, PortalEvent.UNREADY_TO_INTERACT, CinematicEvent.START_CINEMATIC, PlayerEvent.ENTER_PORTAL_START};
    
    public override void OnEnter(T t)
    {
        base.OnEnter(t);
        // Subscribes only after base.OnEnter, so the listener becomes live once the state has its
        // target; IsListening reads target.
        Register();
    }

    public override void OnFixedUpdate() {}

    public override void OnExit()
    {
        Unregister();
    }

    public override void OnInputEvent(object[] argument, bool fakeInput = false)
    {
        // argument[0] must be an InputCommand; commands not listed in the switch are ignored.
        var command = (InputCommand)argument[0];
        Direction direction = Direction.NONE;

        switch(command)
        {
            // Stores the held direction in TetragonInput before switching to the acting state,
            // which reads the moving-input flag, then tells the player to start moving and
            // broadcasts PLAYER_MOVE_START. Example: argument {MOVE_START_PLAYER,
            // {Direction.LEFT}} marks movement held toward LEFT.
            case InputCommand.MOVE_START_PLAYER:
                TetragonInput.Instance.SetMovingInputDown(true);
                direction = (Direction)((object[])argument[1])[0];
                TetragonInput.Instance.SetMovingInputDirection(direction);
                OnChangeState(new GamePlayerActingState<T>());
                
                target.GetPlayerReference().OnMessage(TetragonMessage.CreateMessage(TetragonMessageType.ON_START_MOVING_PLAYER,direction));
                GameEventManager.Instance.DispatchEvent(InputEvent.PLAYER_MOVE_START, direction);
                break;
            case InputCommand.CLIMB_START_PLAYER:
                direction = (Direction)((object[])argument[1])[0];
                
                // If the target refuses the climb, nothing happens: no message, no event and no
                // state change. The direction has already been read, so a malformed payload throws
                // even then.
                if(!target.CanClimbPlayer()) return;
                
                target.GetPlayerReference().OnMessage(TetragonMessage.CreateMessage(TetragonMessageType.ON_CLIMB_EDGE));
                GameEventManager.Instance.DispatchEvent(InputEvent.PLAYER_CLIMB_EDGE, direction);
                OnChangeState(new GamePlayerActingState<T>());
                
                break;
            // Only switches state; the MOVE_START_TOWER handling in GameTowerMovingState applies
            // to the tower commands that arrive after the switch.
            case InputCommand.MOVE_START_TOWER:
                OnChangeState(new GameTowerMovingState<T>());
                break;
            // Releasing movement while idle only broadcasts the finish; the state does not change.
            case InputCommand.MOVE_FINISH_PLAYER:
                GameEventManager.Instance.DispatchEvent(InputEvent.PLAYER_MOVE_FINISH, null);
                break;
            case InputCommand.ON_PAUSE:
                // The pause state receives this type so that, when the pause ends, it can build a
                // new idle state through the parameterless constructor.
                OnChangeState(new GamePauseState<T>(typeof(GameIdleState<T>)));
                GameEventManager.Instance.DispatchEvent(InputEvent.ON_PAUSE, null);
                break;
            case InputCommand.PLAYER_PRESSED:
                GameEventManager.Instance.DispatchEvent(SpeechBubbleEvent.START_DIALOGUE, null);
                break;
            case InputCommand.WORLD_ROTATION_SLIDER_GRAB:
                OnChangeState(new GameWorldRotatingState<T>());
                GameEventManager.Instance.DispatchEvent(InputEvent.WORLD_ROTATION_SLIDER_GRAB, null);
                // Grabbing the slider also requests a rotation check, with LEFT as the payload.
                GameEventManager.Instance.DispatchEvent(RotationEvent.CHECK_WORLD_ROTATION, Direction.LEFT);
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
        // Each branch tests the event with EnumUtils.IsEquals, so at most one branch runs per
        // event; an event that matches none is ignored.
        if(EnumUtils.IsEquals(gameEvent, PlayerEvent.ENTER_FALLING))
        {
            OnChangeState(new GamePlayerActingState<T>());
        }
        else if (EnumUtils.IsEquals(gameEvent, DialogueEvents.DIALOGUE_START))
        {
            OnChangeState(new GameDialogueState<T>());
        }
        else if (EnumUtils.IsEquals(gameEvent, CinematicEvent.START_CINEMATIC))
        {
            // START_CINEMATIC payload is object[] {PlayableDirector, autoShowBlackBar,
            // enableBounds, skipEnabled}; a different shape throws here.
            var playableDirector = (UnityEngine.Playables.PlayableDirector)(infoObject as object[])[0];
            var autoShowBlackBar = (bool)(infoObject as object[])[1];
            var enableBounds = (bool)(infoObject as object[])[2];
            var skipEnabled = (bool) (infoObject as object[])[3];

            OnChangeState(new GameCinematicState<T>(playableDirector, autoShowBlackBar, enableBounds, skipEnabled));
        }
        else if (EnumUtils.IsEquals(gameEvent, GameEvent.WAIT_FOR_ANY_INPUT))
        {
            OnChangeState(new GameWaitingForAnyInputState<T>());
        }
        else if (EnumUtils.IsEquals(gameEvent, PlayerEvent.USING_POWER_INFINITE))
        {
            OnChangeState(new GameTowerMovingState<T>());
        }
        else if (EnumUtils.IsEquals(gameEvent, RotationEvent.READY_TO_ROTATE))
        {
            OnChangeState(new GameWorldRotatingState<T>());   
        }
        else if (EnumUtils.IsEquals(gameEvent, GameEvent.ENTER_TRANSITION))
        {
            OnChangeState(new GameTransitionState<T>());
        }
        else if (EnumUtils.IsEquals(gameEvent, PortalEvent.READY_TO_INTERACT))
        {
            // Broadcasts the portal start and then moves to the no-input state, which returns to
            // idle once the portal animation finishes.
            GameEventManager.Instance.DispatchEvent(PlayerEvent.ENTER_PORTAL_START, null);
            OnChangeState(new GameNoInputState<T>());
            readyToInteractWithPortal = true;
            // The listener of ADD_TO_INPUT_FILTER receives an InputCommand[] holding
            // MOVE_START_TOWER.
            GameEventManager.Instance.DispatchEvent(InputEvent.ADD_TO_INPUT_FILTER, new []{InputCommand.MOVE_START_TOWER});
            
        }
        else if (EnumUtils.IsEquals(gameEvent, PortalEvent.UNREADY_TO_INTERACT))
        {
           readyToInteractWithPortal = false;
        }
    }
}
