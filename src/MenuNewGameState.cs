/*
 * Hub state of the menu: on entry it registers for three events and starts the new-game
 * transition, on exit it unregisters and hides the new-game panel. Each event leads to a different
 * state (level selection, options or credits), and each of those states only leads back here.
 */
using System;
using UnityEngine;

public class MenuNewGameState<T> : TetragonState<T>, IGameEventListener where T : IMenu
{
    Enum[] eventsToRegister = new Enum[]{
        MainMenuEvent.CHANGE_TO_LEVELSELECTION, MainMenuEvent.CHANGE_TO_OPTIONS, MainMenuEvent.CHANGE_TO_CREDITS
    };

    public MenuNewGameState() {}

    public override void OnEnter(T t)
    {
        base.OnEnter(t);

        Register();

        target.StartToNewGameTransition();
    }

    public override void OnFixedUpdate()
    {
    }

    public override void OnExit()
    {
        base.OnExit();

        Unregister();

        target.PanelFadeOutNewGame();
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

    /// <summary>
    /// Every change builds a fresh state object; any event other than these three is ignored.
    /// </summary>
    public void OnEvent(Enum gameEvent, object infoObject = null)
    {
        if (gameEvent.IsEquals(MainMenuEvent.CHANGE_TO_LEVELSELECTION)) {
            OnChangeState(new MenuLevelSelectionState<T>());
        } else if (gameEvent.IsEquals(MainMenuEvent.CHANGE_TO_OPTIONS)) {
            OnChangeState(new MenuOptionsState<T>());
        } else if (gameEvent.IsEquals(MainMenuEvent.CHANGE_TO_CREDITS)) {
            OnChangeState(new MenuCreditsState<T>());
        }
    }
}
