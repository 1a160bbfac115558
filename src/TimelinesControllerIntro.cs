/*
 * Drives the intro's cutscenes from game events. The start cinematic plays when the level action
 * begins, and later events play or resume other directors. Paused directors are resumed through
 * the CinematicCallbackLibrary on their GameObject. The lever cinematic plays only on the first
 * ANY_INPUT. The first climb cinematic plays on each PLAYER_CLIMB_ENABLED until a
 * PLAYER_CLIMB_START sets firstClimbDone. Events are handled only while the GameObject is active.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;
public class TimelinesControllerIntro : LevelActor, IGameEventListener
{
    [SerializeField] PlayableDirector startCinematic;
    [SerializeField] PlayableDirector firstLeverInteractCinematic;
    [SerializeField] PlayableDirector firstClimbCinematic;
    [SerializeField] PlayableDirector firstTowerMoveCinematic;
    [SerializeField] PotaTween moveStoneTowerText;
    [SerializeField] PlayableCallBack lanternGuideDisable;

    bool firstClimbDone = false;
    bool firstMoveTowerDone = false;
    bool lanternTaken = false;
    bool firstLeverGuideStarted = false;

    System.Enum[] eventsToRegister = new System.Enum[]{
        PlayerEvent.PLAYER_CLIMB_ENABLED,
        PlayerEvent.PLAYER_CLIMB_START,
        PlayerEvent.TAKE_LANTERN,
        InputEvent.ANY_INPUT,
        TowerEvent.FINISHED_TOWER_MOVE,
        FocusableEvent.ON_FOCUS,
        DialogueEvents.TAKE_LANTERN_START
    };

    void Awake()
    {
        Register();
    }

    public override void BeginLevelAction()
    {
        startCinematic.Play();
    }

    void OnDestroy()
    {
        Unregister();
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
        if (!gameObject.activeInHierarchy)
        {
            return;
        }
        if (gameEvent.IsEquals(PlayerEvent.PLAYER_CLIMB_ENABLED))
        {
            OnFirstClimbDetected();
        }
        else if (gameEvent.IsEquals(PlayerEvent.PLAYER_CLIMB_START))
        {
            OnFirstClimbFinished();
        }
        else if (gameEvent.IsEquals(PlayerEvent.TAKE_LANTERN))
        {
            OnForceMoveTowers();
        }
        else if (gameEvent.IsEquals(TowerEvent.FINISHED_TOWER_MOVE))
        {
            OnForceMoveTowersFinished();
        }
        else if (gameEvent.IsEquals(InputEvent.ANY_INPUT))
        {
            // Any input resumes the start cinematic; the first one also starts the lever guide.
            OnContinueStartingCinematic();
            OnEnableFirstLeverGuiding();
        }
        else if (gameEvent.IsEquals(FocusableEvent.ON_FOCUS))
        {
            OnFinishFirstLeverGuiding();
        }
        else if (gameEvent.IsEquals(DialogueEvents.TAKE_LANTERN_START))
        {
            // Runs the UnityEvent of the assigned PlayableCallBack directly from code.
            lanternGuideDisable.unityEvent.Invoke();
        }
    }

    #endregion

    void OnFinishFirstLeverGuiding()
    {
        // ON_FOCUS resumes the lever cinematic even before it has played, because ResumeTimeline
        // rebuilds an invalid graph.
        firstLeverInteractCinematic.GetComponent<CinematicCallbackLibrary>().ResumeTimeline();
    }

    void OnEnableFirstLeverGuiding()
    {
        if (firstLeverGuideStarted)
        {
            return;
        }
        firstLeverGuideStarted = true;
        firstLeverInteractCinematic.Play();
    }

    void OnContinueStartingCinematic()
    {
        // Resumes the start cinematic on every ANY_INPUT, not only the first.
        startCinematic.GetComponent<CinematicCallbackLibrary>().ResumeTimeline();
    }

    void OnForceMoveTowers()
    {

        if (firstMoveTowerDone)
        {
            return;
        }

        // Each TAKE_LANTERN replays the tower move cinematic while firstMoveTowerDone is false.
        lanternTaken = true;
        firstTowerMoveCinematic.Play();
    }

    void OnForceMoveTowersFinished()
    {

        if (firstMoveTowerDone || ! lanternTaken)
        {
            return;
        }
    }

    void OnFirstClimbDetected()
    {
        if (firstClimbDone)
        {
            return;
        }
        firstClimbCinematic.Play();
    }

    void OnFirstClimbFinished()
    {
        if (firstClimbDone)
        {
            return;
        }
        // Set before resuming, so later climb events neither replay nor resume this cinematic.
        firstClimbDone = true;
        firstClimbCinematic.GetComponent<CinematicCallbackLibrary>().ResumeTimeline();
    }
}
