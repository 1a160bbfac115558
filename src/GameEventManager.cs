/*
 * Keeps one shared registry, created on first use of Instance, that maps each enum event value to
 * its listeners. Registering adds a listener at most once per event. Dispatching passes the event
 * and an optional argument to each registered listener that is non-null and reports that it is
 * listening.
 */
using System.Collections.Generic;
using System;

public class GameEventManager
{
    private static GameEventManager instance = null;

    public static GameEventManager Instance
    {
        get
        {
            if(instance == null)
            {
                instance = new GameEventManager();
            }
            return instance;
        }
    }

    private Dictionary<Enum, List<IGameEventListener>> listeners = new Dictionary<Enum, List<IGameEventListener>>();

    public void DispatchEvent(Enum gameEvent, object argument = null)
    {
        if (!listeners.ContainsKey(gameEvent)) return;

        // Copies the list first, so listeners that register or unregister inside OnEvent do not
        // change the sequence being walked.
        IGameEventListener[] eventListeners = listeners[gameEvent].ToArray();

        for (int i = 0; i < eventListeners.Length; i++)
        {
            IGameEventListener eventListener = eventListeners[i];
            if (eventListener != null && eventListener.IsListening())
            {
                eventListener.OnEvent(gameEvent, argument);
            }
        }
    }

    private void UnregisterSingle(Enum gameEvent, IGameEventListener listener)
    {
        if (!listeners.ContainsKey(gameEvent)) return;
        if (listeners[gameEvent] == null) listeners[gameEvent] = new List<IGameEventListener>();
        if (listeners[gameEvent].Contains(listener))
        {
            listeners[gameEvent].Remove(listener);
        }
    }

    private void UnregisterGroup(Enum[] gameEvents, IGameEventListener listener)
    {
        for (int i = 0; i < gameEvents.Length; i++)
        {
            UnregisterSingle(gameEvents[i], listener);
        }
    }

    public void RegisterListener(Enum gameEvent, IGameEventListener listener)
    {
        if (!listeners.ContainsKey(gameEvent))
        {
            listeners[gameEvent] = new List<IGameEventListener>();
        }

        // Duplicate registrations are ignored, so a listener receives each dispatch of an event
        // only once.
        if (!listeners[gameEvent].Contains(listener))
        {
            listeners[gameEvent].Add(listener);
        }
    }

    public void RegisterListener(Enum[] gameEvents, IGameEventListener listener)
    {
        for (int i = 0; i < gameEvents.Length; i++)
        {
            RegisterListener(gameEvents[i], listener);
        }
    }

    /// <summary>
    /// Checks the field rather than Instance, so unregistering never creates the manager; with none
    /// created there is nothing to remove.
    /// </summary>
    public static void Unregister(Enum[] gameEvents, IGameEventListener listener)
    {
        if(instance != null)
        {
            instance.UnregisterGroup(gameEvents, listener);
        }
    }

    public static void Unregister(Enum gameEvents, IGameEventListener listener)
    {
        if (instance != null)
        {
            instance.UnregisterSingle(gameEvents, listener);
        }
    }

    /// <summary>
    /// Counts event keys, not listeners; a key stays after its last listener is removed.
    /// </summary>
    public int GetListenersAmount()
    {
        return listeners.Keys.Count;
    }
}
