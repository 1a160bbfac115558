/*
 * Base for the states of a state machine whose owner of type T is stored on entry. Entry also
 * records the state's type name and the elapsed real time to debug tools for player or game
 * owners. A state asks for a transition by calling OnChangeState, which raises onChangeState, and
 * OnExit drops all subscribers to that event.
 */
using System;
using UnityEngine;

public abstract class TetragonState<T> {

	public event Action<TetragonState<T>> onChangeState;

    protected T target;
	
    public virtual void OnEnter(T t) {

        target = t;
        if (target is IPlayer) 
		{
			TetragonDebugTools.AddPlayerState(GetType().ToString (),TimeSpan.FromSeconds(Time.realtimeSinceStartup) );
		}
		else if(target is IGame)
		{
			TetragonDebugTools.AddGameState(GetType().ToString (), TimeSpan.FromSeconds(Time.realtimeSinceStartup));
		}

    }

	public virtual void OnUpdate() {
    }

	public abstract void OnFixedUpdate();

    public virtual void OnExit() {
        ClearReferences();
    }

    public virtual void OnAnimatorMove() {
    }
	
    protected virtual void OnChangeState (TetragonState<T> nextState)
    {
        if (onChangeState != null)
        {
            onChangeState(nextState);
        }
    }

    protected void ClearReferences ()
    {
        onChangeState = null;
    }

    public virtual bool OnMessage(TetragonMessage message) {
        return false;
    }

    public virtual void OnInputEvent(object [] argument, bool fakeInput = false)
    {
    }
}
