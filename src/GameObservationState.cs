/*
 * Puts the game into observation mode. Entering turns observable objects on and dispatches
 * OBSERVER_MODE_START; exiting dispatches OBSERVER_MODE_END and turns them off. The state
 * subscribes to no events and is left through input: a button or touch press arms it, and any
 * other command after that returns to idle. A pause passes this state's type so the state can be
 * rebuilt on resume.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;

public class GameObservationState<T>: TetragonState<T>, IGameEventListener where T : IGame
{ 
    /// <summary>
    /// Empty, so no game event is subscribed.
    /// </summary>
    private readonly Enum[] eventsToRegister = new Enum[] {};
    
    /// <summary>
    /// False on entry. A press sets it, and the next command not listed in the switch ends
    /// observation. Example: TOUCH_MOUSE_DOWN followed by MOVE_FINISH_PLAYER switches to
    /// GameIdleState, while MOVE_FINISH_PLAYER alone does nothing.
    /// </summary>
    private bool readyToChangeState;
    private InputCommand[] filter;

    public override void OnEnter(T t)
    {
        base.OnEnter(t);
        Register();
        target.SetObservableObjects(true);
        GameEventManager.Instance.DispatchEvent(GameEvent.OBSERVER_MODE_START, null);
        
        filter = t.GetFilter();
    }

    public override void OnFixedUpdate() {}

    public override void OnExit()
    {
        Unregister();
        // The end event is dispatched before observable objects are switched off, the reverse of
        // the order used in OnEnter.
        GameEventManager.Instance.DispatchEvent(GameEvent.OBSERVER_MODE_END, null);
        target.SetObservableObjects(false);
    }

    public override void OnInputEvent(object[] argument, bool fakeInput = false)
    {
        var command = (InputCommand)argument[0];
        switch (command)
        {
            case InputCommand.ON_PAUSE:
                OnChangeState(new GamePauseState<T>(typeof(GameObservationState<T>)));
                GameEventManager.Instance.DispatchEvent(InputEvent.ON_PAUSE, null);
                break;
            case InputCommand.BUTTON_DOWN:
                readyToChangeState = true;
                break;
            case InputCommand.TOUCH_MOUSE_DOWN:
                readyToChangeState = true;
                break;
            default:
                if (readyToChangeState)
                {
                    OnChangeState(new GameIdleState<T>());
                }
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

    public void OnEvent(Enum gameEvent, object infoObject = null){ }
}
