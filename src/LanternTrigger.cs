/*
 * Runs the lantern pickup once, when a 2D collider enters the trigger. It dispatches the start
 * event and sends an input filter built from the climb and move commands. It then schedules a
 * tween: after delay seconds the playable director starts, and 3.4 seconds later the parent
 * rigidbody is frozen and moved far away. Any input event then resumes the cinematic timeline.
 */
using System;
using UnityEngine;

public class LanternTrigger : MonoBehaviour, IGameEventListener
{
    private PotaTween potaTween;

    private bool interactionStarted;

    [SerializeField]
    private float delay = 1;

    private Enum[] eventsToRegister = new Enum[]{ DialogueEvents.DIALOGUE_FINISH, InputEvent.ANY_INPUT };

    void Start()
    {
        potaTween = PotaTween.Create(gameObject, 0);
        Register();
    }

    void OnDestroy()
    {
        Unregister();
    }

    protected void OnTriggerEnter2D(Collider2D other)
    {
        // This flag keeps later collider entries from restarting the sequence.
        if (interactionStarted)
        {
            return;
        }

        GameEventManager.Instance.DispatchEvent(DialogueEvents.TAKE_LANTERN_START);

        Timer(delay);
        interactionStarted = true;

        InputCommand[] filter = InputCommandUtils.GetFilter(new InputCommand[2] { InputCommand.CLIMB_START_PLAYER, InputCommand.MOVE_START_PLAYER }, false);

        GameEventManager.Instance.DispatchEvent(InputEvent.SET_INPUT_FILTER, filter);

    }

    private void Timer(float seconds)
    {
        potaTween.Clear();
        // With delay 1, the callbacks fire at 1 and 4.4 seconds and the tween lasts 6.4 seconds,
        // so it outlives the last callback.
        potaTween.SetDuration(seconds + 3.4f + 2);
        potaTween.TimedCallback( () => { DisplayItemScreen(); }, seconds);
        // The body is made kinematic and put to sleep before it is moved, so physics does not pull
        // the parked lantern back.
        potaTween.TimedCallback( () => { gameObject.transform.parent.GetComponent<Rigidbody2D>().isKinematic = true; gameObject.transform.parent.GetComponent<Rigidbody2D>().Sleep(); gameObject.transform.parent.position = new Vector3(100, -100); }, seconds + 3.4f);
        potaTween.Play();
    }

    private void DisplayItemScreen()
    {
        GetComponent<UnityEngine.Playables.PlayableDirector>().Play();
    }

    #region IGameEventListener implementation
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
        return gameObject.activeInHierarchy;
    }

    public void OnEvent(Enum gameEvent, object infoObject = null)
    {
        if (EnumUtils.IsEquals(gameEvent, InputEvent.ANY_INPUT))
        {
            GetComponent<CinematicCallbackLibrary>().ResumeTimeline();
        }

    }
    #endregion
}
