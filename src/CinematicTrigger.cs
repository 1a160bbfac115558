/*
 * Starts a timeline cinematic when a 2D trigger fires by dispatching a start event that carries
 * its director and display options, and raises onCinematicFinish when an end event arrives. It
 * registers for both end events at Start and unregisters on destroy. alreadyFiredDialogue limits
 * playback to the first entry unless repeatableAction is set.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Playables;


[RequireComponent(typeof(TriggerRotationFilter), typeof(BoxCollider2D))]
public class CinematicTrigger : MonoBehaviour, IGameEventListener
{
    [SerializeField]
    private bool repeatableAction;

    [SerializeField]
    private bool useBlackBar = true;

    [SerializeField]
    private bool useCameraBounds = true;

    [SerializeField]
    private bool canSkip = true;

    [SerializeField]
    private PlayableDirector timelineDirector;

    private bool alreadyFiredDialogue;

    private bool playingCinematic;

    [SerializeField]
    public UnityEvent onCinematicFinish;

    protected Enum[] eventsToRegister = { CinematicEvent.END_CINEMATIC, CinematicEvent.END_PAUSE_CINEMATIC}; 

    private void Start()
    {
        Register();

        if (GetComponent<TriggerRotationFilter>() == null)
        {
            gameObject.AddComponent<TriggerRotationFilter>();
        }

        // Trigger entry arrives through the filter's event, not through an OnTriggerEnter2D method
        // on this class.
        GetComponent<TriggerRotationFilter>().OnTriggerEnter2DEvent.AddListener(TriggerEnter2DRoutine);
    }

    private void OnDestroy()
    {
        Unregister();
    }

    private void TriggerEnter2DRoutine(Collider2D other)
    {
        // With repeatableAction false only the first entry plays; with it true every entry calls
        // StartCinematic again, even while one is playing.
        if (!alreadyFiredDialogue || repeatableAction)
        {
            StartCinematic();
        }
    }
    
    public void FinishCinematic() 
    {
        GameEventManager.Instance.DispatchEvent(CinematicEvent.END_CINEMATIC, null);
    }

    public void StartCinematic() 
    {
        // The array order (director, black bar, camera bounds, skip) is what any START_CINEMATIC
        // handler receives.
        GameEventManager.Instance.DispatchEvent(
            CinematicEvent.START_CINEMATIC,
            new object[] {
                timelineDirector,
                useBlackBar,
                useCameraBounds,
                canSkip
            }
        );

        alreadyFiredDialogue = true;
        playingCinematic = true;
    }

    public void FinishDialogueRoutine()
    {
        onCinematicFinish.Invoke();
    }

    public virtual void Register()
    {
        GameEventManager.Instance.RegisterListener(eventsToRegister, this);
    }

    public virtual void Unregister()
    {
        GameEventManager.Unregister(eventsToRegister, this);
    }

    public bool IsListening()
    {
        return gameObject.activeInHierarchy;
    }

    public virtual void OnEvent(Enum gameEvent, object infoObject = null)
    {
        if (EnumUtils.IsEquals(gameEvent, CinematicEvent.END_CINEMATIC) || EnumUtils.IsEquals(gameEvent, CinematicEvent.END_PAUSE_CINEMATIC))
        {
            // Both end events reach every registered trigger, so this one raises onCinematicFinish
            // only when the cinematic that ends is the one it started.
            if (playingCinematic)
            {
                // Cleared before invoking listeners, so an end event dispatched from a handler
                // cannot raise onCinematicFinish again.
                playingCinematic = false;
                FinishDialogueRoutine();
            }
        }
    }
}
