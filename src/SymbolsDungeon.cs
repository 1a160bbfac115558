/*
 * Tracks whether this symbol overlaps its paired matchSymbol, for DungeonLevelControl to count
 * through IsConnected. The recheck and reset events work as in SymbolCastle, but there is no glow:
 * Select does nothing and Deselect only clears the flag. IsListening always returns true, so this
 * component reports itself listening even while its object is inactive. A dispatching instance
 * also logs each connect it sends.
 */
using System;
using UnityEngine;

public class SymbolsDungeon : MonoBehaviour, IGameEventListener
{
    [SerializeField] private SymbolsDungeon matchSymbol;
    [SerializeField] private bool dispatchEvent;
    
    private bool symbolsInSamePlace;
    private bool interactingWithSlider;
    public bool gateOpen;
    
    /// <summary>
    /// Compared against the planar distance between the pair. For example, 0.4 apart connects and
    /// 0.41 does not.
    /// </summary>
    private float matchingDistanceThreshold = 0.4f;
    
    readonly Enum[] eventsToListen = { TowerEvent.FINISHED_TOWER_SNAP_ANIMATION, 
        RotationEvent.FINISHED_POSITIONING_OBJECTS, 
        RotationEvent.READY_TO_ROTATE,
        RotationEvent.UNREADY_TO_ROTATE, 
        InputEvent.WORLD_ROTATION_SLIDER_GRAB, 
        InputEvent.WORLD_ROTATION_SLIDER_RELEASE };

    public bool IsConnected {
        get { return symbolsInSamePlace; }
    }
    
    void Start()
    {
        Register();
    }

    void OnDestroy()
    {
        Unregister();
    }

    public void Select()
    {
    }

    public void Deselect()
    {
        // Clearing this makes DungeonLevelControl's count drop until the next CheckConnection.
        symbolsInSamePlace = false;
    }

    public void CheckConnection()
    {
        var distance = ((Vector2)matchSymbol.transform.position - (Vector2)transform.position).magnitude;
        if (distance <= matchingDistanceThreshold)
        {
   
            symbolsInSamePlace = true;
            // Only instances with dispatchEvent send CONNECT_SYMBOL or DISCONNECT_SYMBOL; others
            // update IsConnected silently.
            if (dispatchEvent)
            {
                Select();
                GameEventManager.Instance.DispatchEvent(SymbolEvents.CONNECT_SYMBOL);
                Debug.Log("DispatchEvent");

            }
        }
        else
        {
            symbolsInSamePlace = false;
            if (dispatchEvent)
            {
                Deselect();
                GameEventManager.Instance.DispatchEvent(SymbolEvents.DISCONNECT_SYMBOL);
            }
        }
            
    }

    public void Register()
    {
        GameEventManager.Instance.RegisterListener(eventsToListen, this);
    }

    public void Unregister()
    {
        GameEventManager.Unregister(eventsToListen, this);
    }

    public bool IsListening()
    {
        return true;
    }

    public void OnEvent(Enum gameEvent, object infoObject = null)
    {
        if (TowerEvent.FINISHED_TOWER_SNAP_ANIMATION.IsEquals(gameEvent))
        {
            if (!gateOpen)
            {
                CheckConnection();
            }
        }
        else if (RotationEvent.FINISHED_POSITIONING_OBJECTS.IsEquals(gameEvent))
        {
            if (!gateOpen)
            {
                CheckConnection();
            }
        }
        else if (RotationEvent.READY_TO_ROTATE.IsEquals(gameEvent))
        {
            if (!gateOpen)
            {
                Deselect();
            }
        }
        else if (RotationEvent.UNREADY_TO_ROTATE.IsEquals(gameEvent))
        {
            // A slider drag in progress suppresses this recheck; positioning and snap events still
            // recheck.
            if (!interactingWithSlider && !gateOpen)
            {
                CheckConnection();
            }
        }
        else if (InputEvent.WORLD_ROTATION_SLIDER_GRAB.IsEquals(gameEvent))
        {
            interactingWithSlider = true;
        }
        else if (InputEvent.WORLD_ROTATION_SLIDER_RELEASE.IsEquals(gameEvent))
        {
            interactingWithSlider = false;
        }
    }
}
