/*
 * Generic state machine that forwards Unity callbacks, messages and input to its current state and
 * switches states when a state raises onChangeState. StartMachine must be called once to enter the
 * initial state.
 */
using UnityEngine;

public class TetragonStateMachine<T>
{
	T target;
	TetragonState<T> currentState;
	TetragonState<T> previousState;

	public TetragonStateMachine(T target, TetragonState<T> initialState)
	{
		this.target = target;
		this.currentState = initialState;
		this.currentState.onChangeState += OnChangeState;
	}

	public TetragonState<T> CurrentState { get { return currentState; } }
	public TetragonState<T> PreviousState { get { return previousState; } }

	public void StartMachine()
	{
		// Before the first change, PreviousState is the initial state rather than null.
		previousState = currentState;
		currentState.OnEnter(target);
	}

	public void Update()
	{
		currentState.OnUpdate();
	}

	public void FixedUpdate()
	{
		currentState.OnFixedUpdate();
	}

	public void OnAnimatorMove()
	{
		currentState.OnAnimatorMove();
	}

	public bool OnMessage(TetragonMessage message)
	{
		return currentState.OnMessage(message);
	}

	public void OnChangeState(TetragonState<T> nextState)
	{
		previousState = currentState;
		currentState.OnExit();
		currentState = nextState;
		// Subscribes before OnEnter, so a state that asks for a change while entering is already
		// heard.
		currentState.onChangeState += OnChangeState;
		currentState.OnEnter(target);
	}

	public void OnInputEvent(object[] arguments, bool fakeInput = false)
	{
		currentState.OnInputEvent(arguments, fakeInput);
	}

	public void FinishMachine()
	{
		currentState.OnExit();
	}
}
