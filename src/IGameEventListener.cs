using System;

/// <summary>
/// Receiver of game events; events arrive as any Enum so one listener can handle several event
/// families.
/// </summary>
public interface IGameEventListener
{
    /// <summary>
    /// All scripts that extends this interface must call this method to register itself as listener.
    /// </summary>
    void Register();

    /// <summary>
    /// All scripts that extends this interface must call this method to unregister itself from the listeners.
    /// </summary>
    void Unregister();

    bool IsListening();

    /// <summary>
    /// infoObject is optional and defaults to null, so handlers must cope with events that carry no
    /// data.
    /// </summary>
    void OnEvent(Enum gameEvent, System.Object infoObject = null);
}
