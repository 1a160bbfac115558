/*
 * Waits out a transition: it subscribes to EXIT_TRANSITION and returns to the idle state when that
 * event arrives. It ignores all input, and on exit it resets Time.timeScale to 1 before
 * unsubscribing.
 */
using System;
using UnityEngine;

public class GameTransitionState<T> : TetragonState<T>, IGameEventListener where T : IGame
{
    private Enum[] eventsToRegister = new Enum[]{GameEvent.EXIT_TRANSITION};
    
    public override void OnEnter(T t)
    {
        base.OnEnter(t);
        Register();

   
    }

    public override void OnFixedUpdate() {}

    public override void OnExit()
    {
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
        if (EnumUtils.IsEquals(gameEvent, GameEvent.EXIT_TRANSITION))
        {
            OnChangeState(new GameIdleState<T>());
        }
    }
}
