/*
 * Runs while the player character is moving, climbing or otherwise acting. It returns to idle only
 * when two conditions both hold: movement input has been released and the player has reported
 * being idle. Input commands set playerfinishMove, player idle events set playerOnIdle, and
 * whichever arrives second triggers the switch. Cinematics, dialogue and portals interrupt the
 * action; for cinematics and dialogue, the held movement input is also cleared and the player is
 * told to stop.
 */
using System;
using UnityEngine;

public class GamePlayerActingState<T> : TetragonState<T>, IGameEventListener where T : IGame
{
    /// <summary>
    /// Both start false on each new instance. PLAYER_IDLE_START or PLAYER_ALREADY_ON_IDLE sets
    /// playerOnIdle and PLAYER_IDLE_STOP clears it. A move start clears playerfinishMove; a move
    /// finish sets it, and so does an idle report that arrives while no movement input is held.
    /// </summary>
    private bool playerOnIdle, playerfinishMove;
    
    /// <summary>
    /// These events drive OnEvent; Register and Unregister pass the same array.
    /// </summary>
    private Enum[] eventsToRegister = new Enum[]{PlayerEvent.PLAYER_FINISH_ACTING, PlayerEvent.PLAYER_IDLE_START, PlayerEvent.PLAYER_IDLE_STOP, PlayerEvent.PLAYER_ALREADY_ON_IDLE, CinematicEvent.START_CINEMATIC, DialogueEvents.DIALOGUE_START, GameEvent.ENTER_PAUSE, PortalEvent.READY_TO_INTERACT};
    
    public override void OnEnter(T t)
    {
        base.OnEnter(t);
        Register();
    }

    public override void OnFixedUpdate() {}

    public override void OnExit()
    {
        base.OnExit();
        Unregister();
    }

    public override void OnInputEvent(object[] argument, bool fakeInput = false)
    {
        var command = (InputCommand)argument[0];
        Direction direction = Direction.NONE;

        switch(command)
        {
            case InputCommand.MOVE_START_PLAYER:
                // The direction comes from the nested payload array, and the same element is cast
                // again for TetragonInput.
                direction = (Direction)((object[])argument[1])[0];
                TetragonInput.Instance.SetMovingInputDown(true);
                TetragonInput.Instance.SetMovingInputDirection((Direction)((object[])argument[1])[0]);
                target.GetPlayerReference().OnMessage(TetragonMessage.CreateMessage(TetragonMessageType.ON_START_MOVING_PLAYER, direction));
                // A new move cancels any earlier release, so an idle report alone cannot end the
                // state while the key is held.
                playerfinishMove = false;
                GameEventManager.Instance.DispatchEvent(InputEvent.PLAYER_MOVE_START, direction);
                break;
            
            case InputCommand.MOVE_FINISH_PLAYER:
                TetragonInput.Instance.SetMovingInputDown(false);
                TetragonInput.Instance.SetMovingInputDirection(Direction.NONE);
                // The flag is set and then both flags are tested, so the switch happens here only
                // if idle was already reported. Example: PLAYER_IDLE_START arrives while input is
                // held (playerOnIdle true, playerfinishMove false); the later MOVE_FINISH_PLAYER
                // then switches to idle.
                playerfinishMove = true;

                if (playerfinishMove && playerOnIdle)
                {
                    OnChangeState(new GameIdleState<T>());
                }

                
               // The finish event and the stop message are sent whether or not the state just
               // changed.
               GameEventManager.Instance.DispatchEvent(InputEvent.PLAYER_MOVE_FINISH, null);
               target.GetPlayerReference().OnMessage(TetragonMessage.CreateMessage(TetragonMessageType.ON_FINISH_MOVING_PLAYER, null));
                break;
            
            // Forwards a direction change to the player and broadcasts the new direction; the
            // flags and the state stay as they are.
            case InputCommand.MOVE_CHANGE_DIRECTION_PLAYER:
                
                direction = (Direction)((object[])argument[1])[0];

                target.GetPlayerReference().OnMessage(TetragonMessage.CreateMessage(TetragonMessageType.ON_CHANGE_DIRECTION));
                GameEventManager.Instance.DispatchEvent(InputEvent.PLAYER_CHANGE_DIRECTION, direction);
                break;
            
            // Forwards a climb to the player and broadcasts its direction without changing state.
            case InputCommand.CLIMB_START_PLAYER:
                
                direction = (Direction)((object[])argument[1])[0];
                target.GetPlayerReference().OnMessage(TetragonMessage.CreateMessage(TetragonMessageType.ON_CLIMB_EDGE));
                GameEventManager.Instance.DispatchEvent(InputEvent.PLAYER_CLIMB_EDGE, direction);
                break;
            
            case InputCommand.ON_PAUSE:
                OnChangeState(new GamePauseState<T>(typeof(GamePlayerActingState<T>)));
                GameEventManager.Instance.DispatchEvent(InputEvent.ON_PAUSE, null);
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
        // With no movement input held, the idle report also counts as finished movement, so it can
        // switch to idle by itself. Example: the player lands with no key down, both flags become
        // true, and the state changes to GameIdleState.
        if (EnumUtils.IsEquals(gameEvent, PlayerEvent.PLAYER_IDLE_START))
        {
            playerOnIdle = true;
            if (!TetragonInput.Instance.GetMovingInputDown())
            {
                playerfinishMove = true;
            }
            
            if (playerfinishMove && playerOnIdle)
            {
                OnChangeState(new GameIdleState<T>());
            }

        }
        else if (EnumUtils.IsEquals(gameEvent, PlayerEvent.PLAYER_ALREADY_ON_IDLE))
        {
            // Handled exactly like PLAYER_IDLE_START.
            playerOnIdle = true;
            if (!TetragonInput.Instance.GetMovingInputDown())
            {
                playerfinishMove = true;
            }
            
            if (playerfinishMove && playerOnIdle)
            {
                OnChangeState(new GameIdleState<T>());
            }
        }
        else if (EnumUtils.IsEquals(gameEvent, PlayerEvent.PLAYER_IDLE_STOP))
        {
            // Only clears the idle flag; a release that was already recorded stays recorded.
            playerOnIdle = false;
        }
        else if (EnumUtils.IsEquals(gameEvent, CinematicEvent.START_CINEMATIC))
        {
            var playableDirector = (UnityEngine.Playables.PlayableDirector)(infoObject as object[])[0];
            var autoShowBlackBar = (bool)(infoObject as object[])[1];
            var enableBounds = (bool)(infoObject as object[])[2];
            var skipEnabled = (bool) (infoObject as object[])[3];

            
            OnChangeState(new GameCinematicState<T>(playableDirector, autoShowBlackBar, enableBounds, skipEnabled));

            // Movement input is cleared and the player is told to stop, so no held movement
            // continues into the cinematic.
            TetragonInput.Instance.SetMovingInputDown(false);
            TetragonInput.Instance.SetMovingInputDirection(Direction.NONE);
            target.GetPlayerReference().OnMessage(TetragonMessage.CreateMessage(TetragonMessageType.ON_FINISH_MOVING_PLAYER, null));
        }
        else if (EnumUtils.IsEquals(gameEvent, DialogueEvents.DIALOGUE_START))
        {
            OnChangeState(new GameDialogueState<T>());
            TetragonInput.Instance.SetMovingInputDown(false);
            TetragonInput.Instance.SetMovingInputDirection(Direction.NONE);
            target.GetPlayerReference().OnMessage(TetragonMessage.CreateMessage(TetragonMessageType.ON_FINISH_MOVING_PLAYER, null));
        }
        else if (EnumUtils.IsEquals(gameEvent, PortalEvent.READY_TO_INTERACT))
        {
            // Broadcasts the portal start, then waits in GameNoInputState until the portal
            // animation finishes.
            GameEventManager.Instance.DispatchEvent(PlayerEvent.ENTER_PORTAL_START, null);
            OnChangeState(new GameNoInputState<T>());
        }
    }
}
