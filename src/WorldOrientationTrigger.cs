/*
 * Fires onOrientationEnter while the world direction equals orientation, and onOrientationExit on
 * leaving it. Awake registers for WORLD_ROTATION_MATRIX_UPDATED, and the direction is evaluated on
 * every enable and every matrix update.
 */
using System;
    using UnityEngine;
using UnityEngine.Events;

public class WorldOrientationTrigger : MonoBehaviour, IGameEventListener
{
    [SerializeField] private Direction orientation;

    [SerializeField] public UnityEvent onOrientationEnter;
    [SerializeField] public UnityEvent onOrientationExit;
    /// <summary>
    /// Starting true means that a first evaluation in a non-matching direction fires
    /// onOrientationExit.
    /// </summary>
    private bool isOnOrientation = true;

    public Direction Orientation { get => orientation; set => orientation = value; }


    private void Awake()
    {
        Register();
    }

    void OnEnable()
    {
        OnWorldOrientationUpdate();
    }
    
    void OnDestroy()
    {
        Unregister();
    }
    
    public void Register()
    {
        GameEventManager.Instance.RegisterListener(RotationEvent.WORLD_ROTATION_MATRIX_UPDATED, this);
    }

    public void Unregister()
    {
        GameEventManager.Unregister(RotationEvent.WORLD_ROTATION_MATRIX_UPDATED, this);
    }

    public bool IsListening()
    {
        // Reports the component's enabled flag; OnEvent separately ignores events while the object
        // is inactive in the hierarchy.
        return enabled;
    }

    public void OnEvent(Enum gameEvent, object infoObject=null)
    {
        if (!gameObject.activeInHierarchy)
            return;

        if (RotationEvent.WORLD_ROTATION_MATRIX_UPDATED.IsEquals(gameEvent))
        {
            OnWorldOrientationUpdate();
        }
    }

    private void OnWorldOrientationUpdate()
    {
        // Enter fires on every matching update, not only on a change; exit fires only on a
        // transition away from a match.
        if (DirectionOperations.WorldDirection().Equals(orientation))
        {
            isOnOrientation = true;
            onOrientationEnter.Invoke();
        } else if (isOnOrientation)
        {
            isOnOrientation = false;
            onOrientationExit.Invoke();
        }
    }
}
