/*
 * Holds the game while the player goes through a portal. It ignores all input except the release
 * of movement, and it ends either when the portal animation finishes, returning to idle, or when a
 * transition starts. OnEnter subscribes to two events and at once dispatches a fake move-finish
 * event. OnExit resets Time.timeScale to 1 and unsubscribes.
 */
using System;
using UnityEngine;

public class GameNoInputState<T>: TetragonState<T>, IGameEventListener where T : IGame
{
    /// <summary>
    /// Set when a transition is chosen, so a portal-animation-finished event that arrives
    /// afterwards cannot also request the idle state.
    /// </summary>
    private bool exitingState;
    Enum[] eventsToRegister = new Enum[]{PlayerEvent.ENTER_PORTAL_ANIMATION_FINISHED, GameEvent.ENTER_TRANSITION};
    
    public override void OnEnter(T t)
    {
        base.OnEnter(t);
        Register();
        
        GameEventManager.Instance.DispatchEvent(GameEvent.FAKE_INPUT_PLAYER_MOVE_FINISH, null);
    }

    public override void OnFixedUpdate() {}

    public override void OnExit()
    {
        // The time scale is reset on exit, whichever event caused the exit.
        Time.timeScale = 1;
        Unregister();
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
        if(EnumUtils.IsEquals(gameEvent, GameEvent.ENTER_TRANSITION))      
        {
            exitingState = true;
            OnChangeState(new GameTransitionState<T>());
        }
        else if (EnumUtils.IsEquals(gameEvent, PlayerEvent.ENTER_PORTAL_ANIMATION_FINISHED) && !exitingState)
        {
            OnChangeState(new GameIdleState<T>());
        }
    }

    public override void OnInputEvent(object[] argument, bool fakeInput = false)
    {
        var command = (InputCommand)argument[0];
        
        
        switch (command)
        {
            // Clears the held-movement flag and the direction in TetragonInput, so a state entered
            // later does not see movement as still held.
            case InputCommand.MOVE_FINISH_PLAYER:
                TetragonInput.Instance.SetMovingInputDown(false);
                TetragonInput.Instance.SetMovingInputDirection(Direction.NONE);
                GameEventManager.Instance.DispatchEvent(InputEvent.PLAYER_MOVE_FINISH, null);
                break;
        }
    }

}
