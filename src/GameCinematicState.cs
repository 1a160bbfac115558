/*
 * Drives a Timeline cinematic through a PlayableDirector while reacting to cinematic, dialogue,
 * player and game events. On enter it registers, sets the input filter and starts the cinematic at
 * once if the game has started; otherwise START_GAME starts it later. Pausing, resuming and
 * waiting for input all work by setting the root playable's speed to 0 or 1, with onDialogue,
 * waitingAnyInput and skipped deciding whether a pause applies. Skipping becomes possible after 2
 * seconds of fixed time. END_CINEMATIC or END_PAUSE_CINEMATIC hides the black bars if they were
 * shown and switches to GameIdleState. Fake inputs are replayed into the input singleton, the
 * player and the event system.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

public class GameCinematicState<T> : TetragonState<T>, IGameEventListener where T : IGame
{
    #region Parameters

    /// <summary>
    /// OnEvent handles these events; they are registered in OnEnter and removed in OnExit.
    /// </summary>
    private System.Enum[] eventsToRegister = new System.Enum[]
    {
        CinematicEvent.DIALOGUE_FINISH,
        PlayerEvent.PLAYER_IDLE_START,
        CinematicEvent.END_CINEMATIC,
        CinematicEvent.END_PAUSE_CINEMATIC,
        CinematicEvent.PAUSE_CINEMATIC,
        CinematicEvent.PAUSE_CINEMATIC_IN_DIALOGUE,
        CinematicEvent.DIALOGUE_START,
        GameEvent.WAIT_FOR_ANY_INPUT,
        GameEvent.START_GAME,
        CinematicEvent.SHOW_BLACK_BAR
    };
    #endregion
    #region Variables
    private PlayableDirector mainDirector;

    bool onDialogue;
    bool waitingAnyInput;

    float musicVolumeOnStart;

    /// <summary>
    /// autoShowBlackBar also becomes true on SHOW_BLACK_BAR, so FinishCinematic knows to hide the
    /// bars.
    /// </summary>
    private bool autoShowBlackBar = false;
    private bool skipEnabled = true;

    private bool canSkip = false;
    private bool countingTime = false;
    private float cinematicTime = 0;
    private float skipActivateTime = 2f;

    private bool skipped = false;

    private bool enableBounds = true;

    private static Action cs = null;

    public GameCinematicState(PlayableDirector director, bool autoShowBlackBar, bool enableBounds, bool skipEnabled) : base()
    {
        mainDirector = director;
        this.autoShowBlackBar = autoShowBlackBar;
        this.enableBounds = enableBounds;
        this.skipEnabled = skipEnabled;
    }
    #endregion
    #region Core

    public override void OnEnter(T t)
    {
        base.OnEnter(t);
        Register();
        target.SetFilter();
        if (target.GameStarted())
        {
            StartCinematic();
            // The music is scaled only when the cinematic starts here; OnExit sets the scale back
            // to 1 in either case.
            AudioManager.Instance.ScaleMusicVolume(TetragonConstants.Constants.MUSIC_SCALE_DURING_CINEMATICS);
        }
        if (!enableBounds)
        {
            // Only the black-bar path of FinishCinematic dispatches ENABLE_BOUNDS again.
            GameEventManager.Instance.DispatchEvent(CinematicEvent.DISABLE_BOUNDS);
        }
    }

    private void StartCinematic()
    {
        countingTime = true;
        if (!skipEnabled)
            target.HideSkipButton();
        if (autoShowBlackBar)
            target.ShowCinematicBlackBars(OnBlackBarsReady);
        else
            OnBlackBarsReady();
    }

    private void OnBlackBarsReady()
    {
        mainDirector.Play();
    }

    public override void OnFixedUpdate()
    {
        if (countingTime)
        {
            cinematicTime += Time.fixedDeltaTime;
            // Fixed time is counted only after StartCinematic; for example, at 2 seconds of
            // skipActivateTime, skipping unlocks on the first step past 2 seconds.
            if (cinematicTime > skipActivateTime)
            {
                countingTime = false;
                canSkip = true;
            }
        }
    }
    public override void OnExit()
    {
        Unregister();
        target.ShowSkipButton();
        AudioManager.Instance.ScaleMusicVolume(1);
    }

    public override void OnInputEvent(object[] argument, bool fakeInput = false)
    {
        // argument[0] is always the command; fake commands carry their payload as an object[] in
        // argument[1].
        InputCommand command = (InputCommand)argument[0];

        if (fakeInput)
            ProcessFakeInput(command, argument);
        else
            ProcessNormalInput(command);
    }

    private void ProcessNormalInput(InputCommand command)
    {
        switch (command)
        {
            case InputCommand.SKIP_PRESSED:
                // skipped allows a single skip, and once it is set the pause events no longer stop
                // playback.
                if (canSkip && !skipped && skipEnabled)
                {
                    skipped = true;
                    SkipCinematic();
                    GameEventManager.Instance.DispatchEvent(CinematicEvent.DIALOGUE_SKIP);
                    // This state also listens for END_CINEMATIC, so dispatching it leads into
                    // FinishCinematic.
                    GameEventManager.Instance.DispatchEvent(CinematicEvent.END_CINEMATIC);
                }
                break;
            case InputCommand.TOUCH_MOUSE_DOWN:
                OnInput();
                break;
            case InputCommand.BUTTON_DOWN:
                OnInput();
                break;
        }
    }

    private void ProcessFakeInput(InputCommand command, object[] argument)
    {
        switch (command)
        {
            case InputCommand.MOVE_START_PLAYER:
                {
                    TetragonInput.Instance.SetMovingInputDown(true);
                    // The direction is the first element of the payload array.
                    Direction dir = (Direction)((object[])argument[1])[0];
                    TetragonInput.Instance.SetMovingInputDirection(dir);
                    target.GetPlayerReference().OnMessage(TetragonMessage.CreateMessage(TetragonMessageType.ON_START_MOVING_PLAYER, dir));
                    GameEventManager.Instance.DispatchEvent(InputEvent.PLAYER_MOVE_START, dir);
                }
                break;
            case InputCommand.CLIMB_START_PLAYER:
                {
                    Direction dir = (Direction)((object[])argument[1])[0];
                    target.GetPlayerReference().OnMessage(TetragonMessage.CreateMessage(TetragonMessageType.ON_CLIMB_EDGE));
                    GameEventManager.Instance.DispatchEvent(InputEvent.PLAYER_CLIMB_EDGE, dir);
                }
                break;
            case InputCommand.MOVE_FINISH_PLAYER:
                {
                    // This undoes MOVE_START_PLAYER: the moving input is released and the
                    // direction is reset to NONE.
                    TetragonInput.Instance.SetMovingInputDown(false);
                    TetragonInput.Instance.SetMovingInputDirection(Direction.NONE);
                    GameEventManager.Instance.DispatchEvent(InputEvent.PLAYER_MOVE_FINISH, null);
                    target.GetPlayerReference().OnMessage(TetragonMessage.CreateMessage(TetragonMessageType.ON_FINISH_MOVING_PLAYER, null));
                }
                break;
            case InputCommand.WORLD_ROTATION_SLIDER_GRAB:
                {
                    GameEventManager.Instance.DispatchEvent(InputEvent.WORLD_ROTATION_SLIDER_GRAB);
                    // CHECK_WORLD_ROTATION is always sent with LEFT.
                    GameEventManager.Instance.DispatchEvent(RotationEvent.CHECK_WORLD_ROTATION, Direction.LEFT);
                    break;
                }
        }
    }

    private void SkipCinematic()
    {
        var timeline = mainDirector.playableAsset as TimelineAsset;
        IEnumerable<TrackAsset> trackAssets = timeline.GetOutputTracks();
        foreach (var track in trackAssets)
        {
            if (track is CinematicControlTrack)
            {
                // Every Skip clip on a CinematicControlTrack sets the time in turn, so the last
                // one found decides where playback lands.
                foreach (var c in track.GetClips())
                {
                    if (c.asset is Skip)
                    {
                        // The time is set 0.01 before the clip start so playback enters the clip
                        // instead of landing past its start; the speed is set to 1 in case the
                        // graph was paused.
                        mainDirector.time = c.start - .01f;
                        mainDirector.playableGraph.GetRootPlayable(0).SetSpeed(1);
                    }
                }
            }
        }
    }

    #endregion
    #region Control

    public void OnInput()
    {
        // Only a pending WAIT_FOR_ANY_INPUT resumes playback, but every input still dispatches
        // DIALOGUE_ADVANCE.
        if (waitingAnyInput)
        {
            mainDirector.playableGraph.GetRootPlayable(0).SetSpeed(1);
            waitingAnyInput = false;
        }
        GameEventManager.Instance.DispatchEvent(CinematicEvent.DIALOGUE_ADVANCE);
    }
    #endregion
    #region EventHandling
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
        // Whether events are delivered is decided by the target game.
        return target.GetIslistening();
    }
    #endregion

    private void FinishCinematic()
    {
        GameEventManager.Instance.DispatchEvent(SceneRenderEvent.RESET_FOCUS);

        if (autoShowBlackBar)
            target.HideCinematicBlackBars(() =>
            {
                if (!enableBounds)
                {
                    GameEventManager.Instance.DispatchEvent(CinematicEvent.ENABLE_BOUNDS);
                }
                OnChangeState(new GameIdleState<T>());
            });
        else
            OnChangeState(new GameIdleState<T>());
    }

    public void OnEvent(System.Enum gameEvent, object infoObject = null)
    {
        if (CinematicEvent.END_CINEMATIC.IsEquals(gameEvent))
        {
            FinishCinematic();
            return;
        }

        if (CinematicEvent.SHOW_BLACK_BAR.IsEquals(gameEvent))
        {
            // The ready callback does nothing; this path only shows the bars and marks them for
            // hiding at the end.
            target.ShowCinematicBlackBars(
                () =>
                {
                    return;
                });
            autoShowBlackBar = true;
            return;
        }

        if (CinematicEvent.END_PAUSE_CINEMATIC.IsEquals(gameEvent))
        {
            // END_PAUSE_CINEMATIC freezes the timeline before finishing, unlike END_CINEMATIC.
            mainDirector.playableGraph.GetRootPlayable(0).SetSpeed(0);
            FinishCinematic();
            return;
        }

        if (CinematicEvent.DIALOGUE_FINISH.IsEquals(gameEvent))
        {
            onDialogue = false;
            // DIALOGUE_FINISH resumes playback even after a skip.
            mainDirector.playableGraph.GetRootPlayable(0).SetSpeed(1);
            return;
        }

        if (CinematicEvent.PAUSE_CINEMATIC.IsEquals(gameEvent))
        {
            if (!skipped)
                mainDirector.playableGraph.GetRootPlayable(0).SetSpeed(0);
            return;
        }

        if (CinematicEvent.PAUSE_CINEMATIC_IN_DIALOGUE.IsEquals(gameEvent))
        {
            // This pause applies only between DIALOGUE_START and DIALOGUE_FINISH.
            if (onDialogue && !skipped)
                mainDirector.playableGraph.GetRootPlayable(0).SetSpeed(0);
            return;
        }

        if (GameEvent.WAIT_FOR_ANY_INPUT.IsEquals(gameEvent))
        {
            waitingAnyInput = true;
            return;
        }

        if (CinematicEvent.DIALOGUE_START.IsEquals(gameEvent))
        {
            onDialogue = true;
            return;
        }

        if (PlayerEvent.PLAYER_IDLE_START.IsEquals(gameEvent))
        {
            GameEventManager.Instance.DispatchEvent(PlayerEvent.PLAYER_SHOULD_LOOK_UP);
            return;
        }
        if (GameEvent.START_GAME.IsEquals(gameEvent))
        {
            StartCinematic();
            return;
        }
    }
}
