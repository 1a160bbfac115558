/*
 * Starts the waking-up cutscene through a START_CINEMATIC event. While its GameObject is active,
 * it answers every ANY_INPUT event by dispatching DIALOGUE_FINISH. It registers for events in
 * Awake and unregisters in OnDestroy.
 */
using System;
using UnityEngine;
using UnityEngine.Playables; 

public class TimelineControllerWokeUp : LevelActor, IGameEventListener
{
    [SerializeField] string cutsceneName = "Lucios_Waking_Up";

    System.Enum[] eventsToRegister = new System.Enum[]{
        InputEvent.ANY_INPUT
    };

    void Awake()
    {
        Register();
    }

    void OnDestroy()
    {
        Unregister();
    }

    public override void BeginLevelAction()
    {

        // Passes this object's PlayableDirector plus three true flags as an object array; the
        // receiver of START_CINEMATIC reads them.
        GameEventManager.Instance.DispatchEvent(
            CinematicEvent.START_CINEMATIC, new object[] { GetComponent<PlayableDirector>(), true, true, true }
        );
    }

    #region IGameEventListener implements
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

    public void OnEvent(System.Enum gameEvent, object infoObject = null)
    {
        // An inactive object ignores events even while it is still registered.
        if (!gameObject.activeInHierarchy)
        {
            return;
        }
        if (gameEvent.IsEquals(InputEvent.ANY_INPUT))
        {
            OnContinueStartingCinematic();
        }
    }

    #endregion

    void OnContinueStartingCinematic()
    {
        GameEventManager.Instance.DispatchEvent(CinematicEvent.DIALOGUE_FINISH);
    }
}
