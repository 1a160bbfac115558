/*
 * Tracks whether this symbol sits on top of its paired matchSymbol and drives a glow on both. The
 * connection is rechecked when a tower snap or object positioning finishes, and when rotation
 * readiness ends outside a slider drag. Readiness to rotate clears it. Only instances with
 * dispatchEvent set light the pair and announce CONNECT_SYMBOL or DISCONNECT_SYMBOL, which the
 * castle then counts through IsConnected. Once gateOpen is set, all rechecks and resets stop.
 */
using System;
using UnityEngine;

public class SymbolCastle : MonoBehaviour, IGameEventListener
{
    [SerializeField] private SymbolCastle matchSymbol;
    [SerializeField] private GameObject glowFeedback;
    [SerializeField] private bool dispatchEvent;
    
    private bool symbolsInSamePlace;
    private bool interactingWithSlider;
    /// <summary>
    /// Public so the castle's gate routine can freeze this symbol; nothing in this class clears it.
    /// </summary>
    public bool gateOpen;
    
    /// <summary>
    /// Distance in world units. A pair 0.3 apart connects; a pair 0.5 apart does not.
    /// </summary>
    private float matchingDistanceThreshold = 0.4f;
    
    private readonly Enum[] eventsToListen = { TowerEvent.FINISHED_TOWER_SNAP_ANIMATION, 
                                                RotationEvent.FINISHED_POSITIONING_OBJECTS, 
                                                RotationEvent.READY_TO_ROTATE,
                                                RotationEvent.UNREADY_TO_ROTATE, 
                                                InputEvent.WORLD_ROTATION_SLIDER_GRAB, 
                                                InputEvent.WORLD_ROTATION_SLIDER_RELEASE };

    public bool IsConnected {
        get { return symbolsInSamePlace; }
    }
    
    private void Start()
    {
        Register();
        glowFeedback.SetActive(false);
    }

    private void OnDestroy()
    {
        Unregister();
    }

    public void Select()
    {
        ShowFeedback();
        matchSymbol.ShowFeedback();
    }

    public void Deselect()
    {
        // Deselect also drops the connection, so after READY_TO_ROTATE, IsConnected stays false
        // until the next check.
        symbolsInSamePlace = false;
        HideFeedback();
        matchSymbol.HideFeedback();
    }
    
    public void ShowFeedback()
    {
        glowFeedback.SetActive(true);
    }

    public void HideFeedback()
    {
        glowFeedback.SetActive(false);
    }

    public void CheckConnection()
    {
        // The Vector2 casts ignore z, so only the planar offset counts.
        var distance = ((Vector2)matchSymbol.transform.position - (Vector2)transform.position).magnitude;
        if (distance <= matchingDistanceThreshold)
        {
            symbolsInSamePlace = true;
            // Without dispatchEvent, IsConnected still updates, but no glow shows and no event is
            // sent.
            if (dispatchEvent)
            {
                Select();
                GameEventManager.Instance.DispatchEvent(SymbolEvents.CONNECT_SYMBOL);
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
        return gameObject.activeInHierarchy;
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
            // While the slider is grabbed, UNREADY_TO_ROTATE skips the check;
            // FINISHED_POSITIONING_OBJECTS still performs it.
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
