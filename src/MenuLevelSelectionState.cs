/*
 * Menu state for the level-selection screen. On entry it registers for CHANGE_TO_NEWGAME and
 * starts the level-selection transition. On exit it unregisters and hides that panel.
 * CHANGE_TO_NEWGAME is its only way out and switches to a new MenuNewGameState.
 */
using System;
using UnityEngine;

public class MenuLevelSelectionState<T> : TetragonState<T>, IGameEventListener where T : IMenu
{
    Enum[] eventsToRegister = new Enum[]{
        MainMenuEvent.CHANGE_TO_NEWGAME
    };

    public MenuLevelSelectionState() {}

    public override void OnEnter(T t)
    {
        base.OnEnter(t);

        Register();

        target.StartToLevelSelectionTransition();
    }

    public override void OnFixedUpdate()
    {
    }

    /// <summary>
    /// Unregistering here means later menu events no longer reach this state once it has left.
    /// </summary>
    public override void OnExit()
    {
        base.OnExit();

        Unregister();

        target.PanelFadeOutLevelSelection();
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
