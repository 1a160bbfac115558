/*
 * Menu state for the options screen. On entry it registers for CHANGE_TO_NEWGAME and starts the
 * options transition; on exit it unregisters and hides the options panel. That event, its only
 * exit, switches to a new MenuNewGameState.
 */
using System;
using UnityEngine;

public class MenuOptionsState<T> : TetragonState<T>, IGameEventListener where T : IMenu
{
    Enum[] eventsToRegister = new Enum[]{
        MainMenuEvent.CHANGE_TO_NEWGAME
    };
    
    public MenuOptionsState() {}

    /// <summary>
    /// The base call comes first; target is read only after it.
    /// </summary>
    public override void OnEnter(T t)
    {
        base.OnEnter(t);

        Register();

        target.StartToOptionsTransition();
    }

    public override void OnFixedUpdate()
    {
    }

    public override void OnExit()
    {
        base.OnExit();

        Unregister();

        target.PanelFadeOutOptions();
    }

    public void Register() {
        GameEventManager.Instance.RegisterListener(eventsToRegister, this);
    }

    public void Unregister() {
        GameEventManager.Unregister(eventsToRegister, this);
    }

    public bool IsListening()
    {
        return target.IsListening();
    }

    public void OnEvent(Enum gameEvent, object infoObject = null)
    {
        if (gameEvent.IsEquals(MainMenuEvent.CHANGE_TO_NEWGAME)) {
            OnChangeState(new MenuNewGameState<T>());
        }
    }
}
