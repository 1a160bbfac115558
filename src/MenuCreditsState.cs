/*
 * Menu state for the credits screen. On entry it registers for CHANGE_TO_NEWGAME and starts the
 * credits transition; on exit it unregisters and hides the credits panel. CHANGE_TO_NEWGAME, its
 * only exit, switches to a new MenuNewGameState.
 */
using System;
using UnityEngine;

public class MenuCreditsState<T> : TetragonState<T>, IGameEventListener where T : IMenu
{
    Enum[] eventsToRegister = new Enum[]{
        MainMenuEvent.CHANGE_TO_NEWGAME
    };

    public MenuCreditsState() {}

    public override void OnEnter(T t)
    {
        base.OnEnter(t);

        Register();

        target.StartToCreditsTransition();
    }

    public override void OnFixedUpdate()
    {
    }

    public override void OnExit()
    {
        base.OnExit();

        Unregister();

        target.PanelFadeOutCredits();
    }

    public void Register() {
        GameEventManager.Instance.RegisterListener(eventsToRegister, this);
    }

    public void Unregister() {
        GameEventManager.Unregister(eventsToRegister, this);
    }

    /// <summary>
    /// Defers to the menu, so this state counts as listening only while the menu's GameObject is
    /// active in the hierarchy.
    /// </summary>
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
