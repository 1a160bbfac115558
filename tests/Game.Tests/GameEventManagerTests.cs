/*
 * Checks GameEventManager's delivery rules using a listener that records every argument it
 * receives and can refuse events through IsListening. One test registers the same listener twice
 * plus a non-listening one, then dispatches a matching and a non-matching event. The other
 * registers for an InputCommand and dispatches a GameEvent with the same integer value, showing
 * that events are keyed by enum type as well as value.
 */
using System;
using System.Collections.Generic;
using Xunit;

public class GameEventManagerTests : EngineTest
{
    private class Listener : IGameEventListener
    {
        /// <summary>
        /// IsListening returns this flag; when it is false, the dispatch must skip the listener.
        /// </summary>
        public bool listening = true;
        public readonly List<object> received = new List<object>();

        public void Register()
        {
        }

        public void Unregister()
        {
        }

        public bool IsListening()
        {
            return listening;
        }

        /// <summary>
        /// Only the argument is stored, since each test registers for the events it expects.
        /// </summary>
        public void OnEvent(Enum gameEvent, object argument = null)
        {
            received.Add(argument);
        }
    }

    [Fact]
    public void DispatchReachesListeningRegisteredListenersOnce()
    {
        Listener listener = new Listener();
        Listener deaf = new Listener { listening = false };
        GameEventManager.Instance.RegisterListener(GameEvent.START_GAME, listener);
        // Registered twice on purpose; the assertion below expects a single delivery.
        GameEventManager.Instance.RegisterListener(GameEvent.START_GAME, listener);
        GameEventManager.Instance.RegisterListener(GameEvent.START_GAME, deaf);

        GameEventManager.Instance.DispatchEvent(GameEvent.START_GAME, 7);
        // Nothing is registered for START_GAME_LOAD, so its argument 8 must not appear.
        GameEventManager.Instance.DispatchEvent(GameEvent.START_GAME_LOAD, 8);

        Assert.Equal(new object[] { 7 }, listener.received);
        Assert.Empty(deaf.received);
    }

    [Fact]
    public void EventsOfOtherEnumsWithTheSameValueStayApart()
    {
        Listener listener = new Listener();
        GameEventManager.Instance.RegisterListener(InputCommand.TOUCH_MOUSE_DOWN, listener);

        // The cast gives a GameEvent with TOUCH_MOUSE_DOWN's integer value, and it must not reach
        // a listener registered for the InputCommand.
        GameEventManager.Instance.DispatchEvent((GameEvent)(int)InputCommand.TOUCH_MOUSE_DOWN);

        Assert.Empty(listener.received);
        Assert.True(InputCommand.SKIP_PRESSED.IsEquals(InputCommand.SKIP_PRESSED));
        // IsEquals compares the enum type as well as the value: the same number in two different
        // enum types is not equal.
        Assert.False(EnumUtils.IsEquals(InputCommand.TOUCH_MOUSE_DOWN, (GameEvent)(int)InputCommand.TOUCH_MOUSE_DOWN));
    }
}
