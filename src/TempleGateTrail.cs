/*
 * Registers with the game event manager for the temple drag on and drag off events when awakened,
 * and unregisters when destroyed. On these events it only writes to the debug log, printing the
 * info object for drag on.
 */
using System;
using UnityEngine;

public class TempleGateTrail : MonoBehaviour, IGameEventListener
{
    Enum[] eventsToRegister = new Enum[]
    {
        TempleEvents.TEMPLE_DRAG_ON,
        TempleEvents.TEMPLE_DRAG_OFF
    };

    private void Awake()
    {
        Register();
    }

    private void OnDestroy()
    {
        Unregister();
    }

    /// <summary>
    /// Reports that it is listening unconditionally.
    /// </summary>
    public bool IsListening()
    {
        return true;
    }

    public void OnEvent(Enum gameEvent, object infoObject = null)
    {
        if (EnumUtils.IsEquals(gameEvent, TempleEvents.TEMPLE_DRAG_ON))
        {
            Debug.Log(infoObject);
        }
        else if (EnumUtils.IsEquals(gameEvent, TempleEvents.TEMPLE_DRAG_OFF))
        {
            Debug.Log("Heree2");
        }
    }

    public void Register()
    {
        GameEventManager.Instance.RegisterListener(eventsToRegister, this);
    }

    public void Unregister()
    {
        GameEventManager.Unregister(eventsToRegister, this);
    }
}
