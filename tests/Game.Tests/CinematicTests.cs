/*
 * Tests cinematic flow in the MAIN scene through its events: a trigger zone starting a cinematic,
 * pausing and resuming by dialogue and input, skipping, the callback library that timelines call,
 * the intro video, and the controllers that chain the intro's timelines. Each director comes from
 * Director, a fresh TimelineAsset with one control track whose Skip clip starts at 4 s. Whether a
 * timeline is paused is read from the speed of its graph's root playable: 0 when paused, 1 when
 * running. GameSceneHarness.Build without Load lets a test act before the game starts.
 */
using System.Linq;
using GameAnalyticsSDK;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;

/// <summary>
/// Cinematics in the MAIN game scene: START_CINEMATIC puts the game in GameCinematicState, which
/// plays the director. The timeline is not evaluated: a test calls a clip's behaviour as the engine
/// does when the playhead reaches the clip.
/// </summary>
public class CinematicTests : EngineTest
{
    /// <summary>The engine's part when the playhead enters a clip: OnBehaviourPlay on the clip's playable.</summary>
    public static T PlayClip<T>(PlayableDirector director, TimelineClip clip) where T : PlayableBehaviour, new()
    {
        // Finds the clip's playable by its track's place among the output tracks and its own place
        // on the track, relying on a graph whose root has one input per track and each track one
        // input per clip; the director's graph must already be built.
        TimelineAsset timeline = (TimelineAsset)director.playableAsset;
        int track = timeline.GetOutputTracks().ToList().IndexOf(clip.parentTrack);
        int index = clip.parentTrack.GetClips().ToList().IndexOf(clip);
        Playable playable = director.playableGraph.GetRootPlayable(0).GetInput(track).GetInput(index);
        // The director time moves to the clip's start first, so the behaviour sees the playhead
        // where the engine would have it.
        director.time = clip.start;
        T behaviour = ((ScriptPlayable<T>)playable).GetBehaviour();
        behaviour.OnBehaviourPlay(playable, new FrameData());
        return behaviour;
    }

    /// <summary>A director whose timeline has a CinematicControlTrack with its Skip clip at 4 s.</summary>
    private static PlayableDirector Director(GameObject parent)
    {
        GameObject owner = new GameObject("Cutscene");
        // Parented without keeping world position, so the director lives under the given level or
        // root.
        owner.transform.SetParent(parent.transform, false);
        PlayableDirector director = owner.AddComponent<PlayableDirector>();
        TimelineAsset timeline = ScriptableObject.CreateInstance<TimelineAsset>();
        // A skip jumps to just before this start.
        timeline.CreateTrack<CinematicControlTrack>("Control").CreateClip<Skip>().start = 4.0;
        director.playableAsset = timeline;
        return director;
    }

    private static double Speed(PlayableDirector director)
    {
        return director.playableGraph.GetRootPlayable(0).GetSpeed();
    }

    private static float MusicScale()
    {
        // A private field read by reflection; it is 0.5 during a cinematic and 1 after it.
        return Get<float>(AudioManager.Instance, "musicVolumeScale");
    }

    [Fact]
    public void ATriggerPlaysItsCinematicBehindBlackBarsAndSkipJumpsToTheSkipClip()
    {
        GameSceneHarness game = GameSceneHarness.Start(Ambient.FRUITFUL_FOREST, 0, level =>
        {
            GameSceneHarness.Floor(level, -4, 6);
            GameObject zone = DialogueTests.Zone(level, "CinematicZone", 2);
            CinematicTrigger trigger = zone.AddComponent<CinematicTrigger>();
            // The director is set by reflection and the finish event is created before the zone is
            // activated, so the trigger wakes with both.
            Set(trigger, "timelineDirector", Director(level));
            trigger.onCinematicFinish = new UnityEvent();
            zone.SetActive(true);
        });
        PlayableDirector director = game.Level.GetComponentInChildren<PlayableDirector>();
        int finished = 0;
        // Counts calls of the trigger's finish event: once for the skip, and not for another
        // cinematic's end.
        game.Level.GetComponentInChildren<CinematicTrigger>().onCinematicFinish.AddListener(() => finished++);
        game.Events.Listen(CinematicEvent.DIALOGUE_SKIP, CinematicEvent.END_CINEMATIC);

        DialogueTests.WalkRight(game);
        Assert.StartsWith("GameCinematicState", DialogueTests.GameState(game));
        Assert.Equal(0.5f, MusicScale());
        Assert.Equal(PlayState.Playing, director.state);
        // Black bars in place put the top bar at y = 3; out of view it sits 200 higher, at 203.
        Assert.Equal(3f, game.Dialogue.blackBarTop.transform.localPosition.y, 3);

        // Skip is possible only after 2 s.
        DialogueTests.Tap(game.ScreenOf(game.Skip), 2);
        Assert.Equal(0, game.Events.Count(CinematicEvent.END_CINEMATIC));
        EngineHost.RunFor(1f);
        DialogueTests.Tap(game.ScreenOf(game.Skip), 3);
        // The skip lands 0.01 s before the Skip clip at 4.0 and leaves the timeline running at
        // speed 1.
        Assert.Equal(3.99, director.time, 3);
        Assert.Equal(1.0, Speed(director));
        Assert.Equal(1, game.Events.Count(CinematicEvent.DIALOGUE_SKIP));
        Assert.Equal(1, finished);
        EngineHost.RunFor(1.1f);
        Assert.Equal(203f, game.Dialogue.blackBarTop.transform.localPosition.y, 3);
        Assert.StartsWith("GameIdleState", DialogueTests.GameState(game));
        Assert.Equal(1f, MusicScale());

        // Another cinematic's end is not this trigger's.
        GameEventManager.Instance.DispatchEvent(CinematicEvent.START_CINEMATIC, new object[] { Director(game.Level.gameObject), false, false, true });
        GameEventManager.Instance.DispatchEvent(CinematicEvent.END_CINEMATIC);
        Assert.Equal(1, finished);
        Assert.Empty(errors);
    }

    [Fact]
    public void PauseDialogueAndWaitingEventsSetTheTimelineSpeed()
    {
        GameSceneHarness game = GameSceneHarness.Build(Ambient.FRUITFUL_FOREST, 0);
        PlayableDirector director = Director(game.Root);
        game.Events.Listen(CinematicEvent.DIALOGUE_ADVANCE, CinematicEvent.END_CINEMATIC);
        // Before START_GAME the cinematic waits for it; no bars, no bounds, no skip.
        GameEventManager.Instance.DispatchEvent(CinematicEvent.START_CINEMATIC, new object[] { director, false, false, false });
        Assert.StartsWith("GameCinematicState", DialogueTests.GameState(game));
        // Nothing plays and camera bounds are off until Load runs.
        Assert.NotEqual(PlayState.Playing, director.state);
        Assert.False(Get<bool>(Object.FindObjectOfType<SceneRenderer>(), "considerCameraBounds"));
        game.Load();
        Assert.Equal(PlayState.Playing, director.state);
        Assert.False(game.Dialogue.skipButton.activeSelf);

        GameEventManager.Instance.DispatchEvent(CinematicEvent.PAUSE_CINEMATIC);
        Assert.Equal(0.0, Speed(director));
        GameEventManager.Instance.DispatchEvent(CinematicEvent.DIALOGUE_FINISH);
        // A dialogue finishing resumes the timeline at speed 1.
        Assert.Equal(1.0, Speed(director));
        GameEventManager.Instance.DispatchEvent(CinematicEvent.PAUSE_CINEMATIC_IN_DIALOGUE);
        // PAUSE_CINEMATIC_IN_DIALOGUE does nothing while no dialogue is open; after DIALOGUE_START
        // it pauses.
        Assert.Equal(1.0, Speed(director));
        GameEventManager.Instance.DispatchEvent(CinematicEvent.DIALOGUE_START, new object[] { DialogueTests.DIALOGUE, Color.white, false, string.Empty, null, false });
        GameEventManager.Instance.DispatchEvent(CinematicEvent.PAUSE_CINEMATIC_IN_DIALOGUE);
        Assert.Equal(0.0, Speed(director));
        GameEventManager.Instance.DispatchEvent(GameEvent.WAIT_FOR_ANY_INPUT);
        DialogueTests.Tap(DialogueTests.Empty(game), 2);
        // While the game waits for any input, a tap on an empty spot resumes the timeline and
        // sends one DIALOGUE_ADVANCE.
        Assert.Equal(1.0, Speed(director));
        Assert.Equal(1, game.Events.Count(CinematicEvent.DIALOGUE_ADVANCE));

        // A cinematic that may not be skipped ignores the skip area, even after 2 s.
        EngineHost.RunFor(2.1f);
        DialogueTests.Tap(game.ScreenOf(game.Skip), 3);
        Assert.Equal(0, game.Events.Count(CinematicEvent.END_CINEMATIC));
        GameEventManager.Instance.DispatchEvent(CinematicEvent.END_PAUSE_CINEMATIC);
        // END_PAUSE_CINEMATIC leaves the timeline at speed 0, but the game is back in idle and the
        // skip button is shown again.
        Assert.Equal(0.0, Speed(director));
        Assert.StartsWith("GameIdleState", DialogueTests.GameState(game));
        Assert.True(game.Dialogue.skipButton.activeSelf);
        Assert.Empty(errors);
    }

    [Fact]
    public void TheCallbackLibraryActsOnInputScreenFramesBarsAndCamera()
    {
        GameSceneHarness game = GameSceneHarness.Build(Ambient.FRUITFUL_FOREST, 0);
        GameObject ui = game.UI.gameObject;
        // The tutorial black screen starts with its Image disabled, the state the fade-in has to
        // change.
        DialogueTests.Zone(ui, "BlackScreen_Tutorial", 0).AddComponent<Image>().enabled = false;
        ui.transform.Find("BlackScreen_Tutorial").gameObject.SetActive(true);
        // The frames and the arrow get the UI_Frame and UI_Arrow tags before the library wakes.
        ui.transform.Find("FrameLeft").gameObject.tag = "UI_Frame";
        ui.transform.Find("FrameRight").gameObject.tag = "UI_Frame";
        GameObject arrow = new GameObject("TutorialArrow");
        arrow.transform.SetParent(ui.transform, false);
        arrow.tag = "UI_Arrow";
        arrow.AddComponent<Image>();
        arrow.AddComponent<Animator>();
        TweenAlphaBehaviour arrowAlpha = arrow.AddComponent<TweenAlphaBehaviour>();
        Set(arrowAlpha, "showCallback", new UnityEvent());
        Set(arrowAlpha, "hideCallback", new UnityEvent());
        PlayableDirector director = Director(game.Root);
        // Added while the director is inactive, so the library's Awake runs only on the SetActive
        // below, after the tagged UI exists.
        director.gameObject.SetActive(false);
        CinematicCallbackLibrary library = director.gameObject.AddComponent<CinematicCallbackLibrary>();
        director.gameObject.SetActive(true);
        game.Load();
        // Set after Load, once the player exists.
        Set(library, "playerPositionReference", game.Player.transform);
        game.Events.Listen(DialogueEvents.DIALOGUE_LATE_FINISH);
        SceneRenderer renderer = Object.FindObjectOfType<SceneRenderer>();

        library.SetInputClimbOnly();
        // The filter holds the commands kept out: climb-only blocks moving but leaves climbing and
        // pause, not-climb blocks only the climb start, and restore empties it.
        InputCommand[] filter = game.GameManager.GetFilter();
        Assert.DoesNotContain(InputCommand.CLIMB_START_PLAYER, filter);
        Assert.DoesNotContain(InputCommand.ON_PAUSE, filter);
        Assert.Contains(InputCommand.MOVE_START_PLAYER, filter);
        library.SetInputNotClimb();
        Assert.Equal(new[] { InputCommand.CLIMB_START_PLAYER }, game.GameManager.GetFilter());
        library.RestoreInput();
        Assert.Empty(game.GameManager.GetFilter());

        // The graph is built on the first pause, before the director ever played.
        library.PauseTimeline();
        Assert.Equal(0.0, Speed(director));
        library.ResumeTimeline();
        Assert.Equal(1.0, Speed(director));

        Image blackScreen = ui.transform.Find("BlackScreen_Tutorial").GetComponent<Image>();
        Transform left = Get<GameObject>(library, "leftFrameReference").transform;
        float leftX = left.localPosition.x;
        library.BlackScreenFadeIn();
        library.FramesFadeOut();
        EngineHost.RunFor(1.1f);
        Assert.True(blackScreen.enabled);
        Assert.Equal(1f, blackScreen.color.a, 3);
        // Fading the frames out moves the left frame 500 to the left; fading them in brings it
        // back.
        Assert.Equal(leftX - 500f, left.localPosition.x, 3);
        library.BlackScreenFadeOut();
        library.FramesFadeIn();
        EngineHost.RunFor(1.1f);
        Assert.False(blackScreen.enabled);
        // After fading out, the image is disabled and its colour is opaque black again.
        Assert.Equal(Color.black, blackScreen.color);
        Assert.Equal(leftX, left.localPosition.x, 3);

        library.BlackBarsPositionIn();
        // Bars move at once, without frames: the bottom bar sits at -3 in view and -203 out of it.
        Assert.Equal(-3f, game.Dialogue.blackBarBottom.transform.localPosition.y, 3);
        library.BlackBarsPositionOut();
        Assert.Equal(-203f, game.Dialogue.blackBarBottom.transform.localPosition.y, 3);

        library.ZoomInToLucius();
        Vector3 player = game.Player.transform.position;
        // The zoom aims at the player's x and y with z = -6.5.
        Assert.Equal(new Vector3(player.x, player.y, -6.5f), Get<Vector3>(renderer, "toPosition"));
        library.ScreenShake(2f);
        Assert.Equal(2f, Get<float>(renderer, "shakeTime"));
        // A camera turn started while the last one runs still turns by its whole angle.
        game.Events.Listen(RotationEvent.ON_ROTATE_WORLD);
        // Sums every ON_ROTATE_WORLD step so far; each step's data is a float angle.
        System.Func<float> turned = () => game.Events.Received.Where(e => e.Key.IsEquals(RotationEvent.ON_ROTATE_WORLD)).Sum(e => (float)e.Value);
        library.RotationCamera(18f);
        EngineHost.Frame();
        float first = turned();
        library.RotationCamera(18f);
        EngineHost.RunFor(0.3f);
        // The first turn adds only its first-frame step, so the total is that step plus the whole
        // 18° of the second turn.
        Assert.Equal(first + 18f, turned(), 3);
        library.SetArrowsActive(true);
        Assert.True(arrow.GetComponent<Animator>().GetBool("IsMoving"));

        library.GetLantern();
        // GetLantern sets the lantern flag in the shared config object.
        Assert.True(ScriptableObjectsCache.CONFIG.lantern);
        library.SetGetLanternScreen(true);
        Assert.True(game.Dialogue.GetLanternScreen.activeSelf);
        library.LateFinishDialogue();
        Assert.Equal(1, game.Events.Count(DialogueEvents.DIALOGUE_LATE_FINISH));
        Assert.Empty(errors);
    }

    [Fact]
    public void TheIntroVideoReportsHowMuchWasWatched()
    {
        GameObject parent = new GameObject("IntroPanel");
        GameObject intro = new GameObject("Intro");
        intro.transform.SetParent(parent.transform, false);
        intro.SetActive(false);
        VideoPlayer video = intro.AddComponent<VideoPlayer>();
        IntroController controller = intro.AddComponent<IntroController>();
        // Fields are set while Intro is inactive, so the controller wakes with them.
        Set(controller, "videoPlayer", video);
        int finished = 0;
        UnityEvent callback = new UnityEvent();
        callback.AddListener(() => finished++);
        Set(controller, "videoFinishedCallback", callback);
        intro.SetActive(true);
        // frameCount has no public setter, so it is set to 600 by reflection.
        typeof(VideoPlayer).GetProperty("frameCount").SetValue(video, 600UL);
        GameAnalytics.ClearRecordedEvents();

        video.frame = 150;
        // Skipping at frame 150 of 600 reports 150 / 600 = 25 percent and hides the parent panel.
        controller.SkipCinematic();
        Assert.False(parent.activeSelf);
        parent.SetActive(true);
        // Raises the video's loop point as reaching the end would: this records video_finished,
        // calls the callback a second time and hides the panel again.
        typeof(VideoPlayer).GetMethod("HostReachLoopPoint", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(video, null);
        Assert.Equal(new[] { "design:Menu:Intro:video_skipped=25", "design:Menu:Intro:video_finished" }, GameAnalytics.RecordedEvents.ToArray());
        Assert.Equal(2, finished);
        Assert.False(parent.activeSelf);
        Assert.Empty(errors);
    }
    [Fact]
    public void TheIntroAndWakeUpControllersStartAndResumeTheirTimelines()
    {
        GameEventRecorder events = new GameEventRecorder();
        events.Listen(CinematicEvent.START_CINEMATIC, CinematicEvent.DIALOGUE_FINISH);
        GameObject level = new GameObject("Level");
        level.SetActive(false);
        TimelinesControllerIntro intro = level.AddComponent<TimelinesControllerIntro>();
        PlayableDirector[] directors = new PlayableDirector[4];
        string[] fields = { "startCinematic", "firstLeverInteractCinematic", "firstClimbCinematic", "firstTowerMoveCinematic" };
        for (int i = 0; i < 4; i++)
        {
            directors[i] = Director(level);
            directors[i].gameObject.AddComponent<CinematicCallbackLibrary>();
            Set(intro, fields[i], directors[i]);
        }
        // The wake-up controller sits on the start cinematic's director.
        TimelineControllerWokeUp wokeUp = directors[0].gameObject.AddComponent<TimelineControllerWokeUp>();
        level.SetActive(true);

        intro.BeginLevelAction();
        Assert.Equal(PlayState.Playing, directors[0].state);
        // Paused through the library as the timeline itself would pause; any input then resumes
        // it, plays the lever guide and finishes one dialogue.
        directors[0].GetComponent<CinematicCallbackLibrary>().PauseTimeline();
        GameEventManager.Instance.DispatchEvent(InputEvent.ANY_INPUT);
        Assert.Equal(1.0, Speed(directors[0]));
        Assert.Equal(PlayState.Playing, directors[1].state);
        Assert.Equal(1, events.Count(CinematicEvent.DIALOGUE_FINISH));
        // The lever guide plays once: a later input leaves it be (an unplayed director stands in for the ended guide).
        PlayableDirector ended = Director(level);
        Set(intro, "firstLeverInteractCinematic", ended);
        GameEventManager.Instance.DispatchEvent(InputEvent.ANY_INPUT);
        // A director that has never played reads Paused, so this shows the input left it alone.
        Assert.Equal(PlayState.Paused, ended.state);

        // Climb enabled plays the climb guide, climb start resumes it once paused, and taking the
        // lantern plays the tower-move guide.
        GameEventManager.Instance.DispatchEvent(PlayerEvent.PLAYER_CLIMB_ENABLED);
        Assert.Equal(PlayState.Playing, directors[2].state);
        directors[2].GetComponent<CinematicCallbackLibrary>().PauseTimeline();
        GameEventManager.Instance.DispatchEvent(PlayerEvent.PLAYER_CLIMB_START);
        Assert.Equal(1.0, Speed(directors[2]));
        GameEventManager.Instance.DispatchEvent(PlayerEvent.TAKE_LANTERN);
        Assert.Equal(PlayState.Playing, directors[3].state);

        wokeUp.BeginLevelAction();
        // Single also proves the intro controller played its directors without sending
        // START_CINEMATIC; only the wake-up controller sends it, with all three flags true.
        object[] cinematic = (object[])events.Received.Single(e => e.Key.IsEquals(CinematicEvent.START_CINEMATIC)).Value;
        Assert.Equal(new object[] { directors[0], true, true, true }, cinematic);
        Assert.Empty(errors);
    }
}
