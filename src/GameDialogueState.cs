/*
 * Handles a dialogue outside a cinematic. On enter it registers for the dialogue-finish and
 * player-idle events, saves the current input filter and applies SetFilter() without arguments. On
 * exit it restores the saved filter and unregisters. Skip input dispatches DIALOGUE_SKIP, touch
 * and button presses dispatch DIALOGUE_ADVANCE, and DIALOGUE_FINISH switches to GameIdleState.
 */
using System;
using UnityEngine;

public class GameDialogueState<T> : TetragonState<T>, IGameEventListener where T : IGame
{
    #region Varibles
    private System.Enum[] eventsToRegister = new System.Enum[]
    {
        DialogueEvents.DIALOGUE_FINISH,
        PlayerEvent.PLAYER_IDLE_START
    };

    InputCommand[] filter;
    #endregion
    #region Core

    public override void OnEnter(T t)
    {
        base.OnEnter(t);
        Register();

        // The filter is saved before SetFilter replaces it, so OnExit can restore it.
        filter = t.GetFilter();

        target.SetFilter();
    }

    public override void OnFixedUpdate()
    {

    }

    public override void OnExit()
    {
        target.SetFilter(filter);
        Unregister();
    }

    #endregion
    #region Control
    public override void OnInputEvent(object[] argument, bool fakeInput = false)
    {
        // Fake and real inputs take the same path here; fakeInput is not read.
        InputCommand command = (InputCommand)argument[0];
        switch (command)
        {
            case InputCommand.SKIP_PRESSED:
                GameEventManager.Instance.DispatchEvent(DialogueEvents.DIALOGUE_SKIP);
                break;
            case InputCommand.TOUCH_MOUSE_DOWN:
                GameEventManager.Instance.DispatchEvent(DialogueEvents.DIALOGUE_ADVANCE);
                break;
            case InputCommand.BUTTON_DOWN:
                GameEventManager.Instance.DispatchEvent(DialogueEvents.DIALOGUE_ADVANCE);
                break;
        }
    }
    #endregion
    #region EventHandling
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
        // Whether events are delivered is decided by the target game.
        return target.GetIslistening();
    }

    public void OnEvent(Enum gameEvent, object infoObject = null)
    {
        if (DialogueEvents.DIALOGUE_FINISH.IsEquals(gameEvent))
        {
            OnChangeState(new GameIdleState<T>());
            return;
        }
        if(PlayerEvent.PLAYER_IDLE_START.IsEquals(gameEvent))
        {
            // A player going idle during dialogue is told to look up.
            GameEventManager.Instance.DispatchEvent(PlayerEvent.PLAYER_SHOULD_LOOK_UP);
        }
    }
    #endregion
}
