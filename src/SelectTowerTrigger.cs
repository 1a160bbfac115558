/*
 * Invokes onReleaseToweOnTrigger when a tower move finishes while a collider is inside this
 * trigger. Enter and exit callbacks keep the hasTriggered flag, and the FINISHED_TOWER_MOVE event
 * registered in Start reads it.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public class SelectTowerTrigger : MonoBehaviour, IGameEventListener
{
    [SerializeField]
    UnityEvent onReleaseToweOnTrigger;
    bool hasTriggered;

    readonly Enum[] eventsToRegister = {TowerEvent.FINISHED_TOWER_MOVE};

    void Start()
    {
        Register();
    }

    void Update()
    {
        
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        // Any collider sets the flag, not only towers; Unity's bool conversion is false for a
        // destroyed object.
        if (collision.gameObject)
        {
            hasTriggered = true;
        }
    }

    void OnTriggerExit2D(Collider2D collision)
    {
        
        // The flag is a single boolean rather than a count, so one exit clears it even while
        // another collider is still inside.
        hasTriggered = false;
    }
  

    public bool IsListening()
    {
        return gameObject.activeInHierarchy;
    }

    public void OnEvent(Enum gameEvent, object infoObject = null)
    {
        if (TowerEvent.FINISHED_TOWER_MOVE.IsEquals(gameEvent))
        {
            if(hasTriggered && onReleaseToweOnTrigger != null)
            {
                onReleaseToweOnTrigger.Invoke();
            }
        }
    }

    public void Register()
    {
        GameEventManager.Instance.RegisterListener(eventsToRegister, this);
    }

    void OnDestroy()
    {
        Unregister();
    }

    public void Unregister()
    {
        GameEventManager.Unregister(eventsToRegister, this);
    }
}
