/*
 * Freezes the game by setting Time.timeScale to 0 while paused and restores it to 1 on exit,
 * listening for EXIT_PAUSE to resume. The state to return to is stored as a Type and rebuilt with
 * Activator. The resumed state is therefore a fresh instance, and no field values from the state
 * that was paused carry over.
 */
using System;

public class GamePauseState<T> : TetragonState<T>, IGameEventListener where T : IGame
{
    private Enum[] eventsToRegister = new Enum[]{GameEvent.ENTER_PAUSE, GameEvent.EXIT_PAUSE};
    /// <summary>
    /// Type of the state that requested the pause; it is used only when EXIT_PAUSE arrives.
    /// </summary>
    private Type previousState;


    /// <summary>
    /// previousStateType must be a type with a public parameterless constructor that derives from
    /// TetragonState&lt;T&gt;, or unpausing fails.
    /// </summary>
    public GamePauseState(Type previousStateType)
    {
        previousState = previousStateType;
    }

    public override void OnEnter(T t)
    {
        base.OnEnter(t);
        
        UnityEngine.Time.timeScale = 0;
        Register();
    }

    public override void OnFixedUpdate() {}


    public override void OnExit()
    {
        UnityEngine.Time.timeScale = 1;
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
        if (EnumUtils.IsEquals(gameEvent, GameEvent.EXIT_PAUSE))
        {
            // Activator.CreateInstance throws if the type has no public parameterless constructor,
            // and the as cast yields null for a type that does not derive from TetragonState<T>.
            TetragonState<T> newState = Activator.CreateInstance(previousState) as TetragonState<T>;
            OnChangeState(newState);
        }
    }  
}
