/*
 * Holds the game until the player presses a button or touches the screen, then dispatches
 * ANY_INPUT and returns to idle. On entry it saves the target's current input filter and installs
 * an empty one; on exit it puts the saved filter back, so the empty filter lasts exactly as long
 * as this state.
 */
using System;
using UnityEngine;

public class GameWaitingForAnyInputState<T> : TetragonState<T>, IGameEventListener where T : IGame
{
    /// <summary>
    /// The filter in force before entry. OnExit restores it on every exit, including exits to pause
    /// or to a transition.
    /// </summary>
    private InputCommand[] filter;
    private Enum[] eventsToRegister = new Enum[]{GameEvent.ENTER_TRANSITION};

    public override void OnEnter(T t)
    {
        base.OnEnter(t);
        filter = t.GetFilter();
        
        // An empty array replaces whatever filter was set while this state is active.
        target.SetFilter(new InputCommand[]{});

        Register();
    }

    public override void OnFixedUpdate() {}

    public override void OnExit()
    {
        target.SetFilter(filter);
        Unregister();
    }
    

    public override void OnInputEvent(object[] argument, bool fakeInput = false)
    {
        var command = (InputCommand)argument[0];
        switch(command)
        {
            case InputCommand.BUTTON_DOWN:
                OnAnyInput();
                break;

            case InputCommand.TOUCH_MOUSE_DOWN:
                OnAnyInput();
                break;
            
            case InputCommand.ON_PAUSE:
                OnChangeState(new GamePauseState<T>(typeof(GameWaitingForAnyInputState<T>)));
                GameEventManager.Instance.DispatchEvent(InputEvent.ON_PAUSE, null);
                break;
        }
    }

    public void OnAnyInput()
    {
        // ANY_INPUT is dispatched before the change to idle is requested.
        GameEventManager.Instance.DispatchEvent(InputEvent.ANY_INPUT, null);
        OnChangeState(new GameIdleState<T>());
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
            OnChangeState(new GameTransitionState<T>());
        }
    }
}
