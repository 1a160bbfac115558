/*
 * Drives dialogue through the MAIN scene that GameSceneHarness builds. A DialogueTrigger or
 * TriggerSpeechBubble zone is placed two cells right of the player, WalkRight holds the on-screen
 * arrow until the player enters it, and Tap sends one-finger touches at screen points. Shown lines
 * are checked against StringTable's TESTING_DIALOGUE entries, the game state by the class name of
 * the state machine's current state, and events by the harness recorder. Dispose restores English,
 * so a language switch in one test never reaches the next.
 */
using System.Linq;
using GameAnalyticsSDK;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using Xunit;

/// <summary>
/// Dialogue in the MAIN game scene (the harness's DialogueManager): lines read from StringTable,
/// started by a trigger the player walks into or a tap on the player, advanced and skipped by touches.
/// </summary>
public class DialogueTests : EngineTest
{
    public const string DIALOGUE = "TESTING_DIALOGUE";

    public override void Dispose()
    {
        // The language is not among the statics EngineTest resets, so English is restored here
        // before the base teardown.
        StringTable.SetLanguage(Languages.ENGLISH, false);
        base.Dispose();
    }

    public static string GameState(GameSceneHarness game)
    {
        // Reads the private state machine by reflection and returns the current state's type name;
        // callers match it by prefix.
        return Get<TetragonStateMachine<IGame>>(game.GameManager, "stateMachine").CurrentState.GetType().Name;
    }

    /// <summary>A new finger at a screen point, lifted a frame later.</summary>
    public static void Tap(Vector2 screen, int finger)
    {
        // The touch is present for one frame in the Began phase, then cleared; three more frames
        // let input and dialogue react before the caller asserts. Callers pass a new finger id
        // each time.
        EngineHost.SetTouches(GameSceneHarness.Finger(finger, screen));
        EngineHost.Frame();
        EngineHost.SetTouches();
        EngineHost.Frames(3);
    }

    /// <summary>An empty spot of the level, above the floor: a touch there is only TOUCH_MOUSE_DOWN.</summary>
    public static Vector2 Empty(GameSceneHarness game)
    {
        // World point (-1.5, 3) lies three cells left of the player's column and far above the
        // floor's top row at y = 0, so a touch there hits neither the player nor a tower.
        return game.ScreenOfWorld(new Vector3(-1.5f, 3f, 0f));
    }

    /// <summary>Holds the right arrow until the player has walked into what stands two cells to the right.</summary>
    public static void WalkRight(GameSceneHarness game)
    {
        // 0.6 s of holding the right arrow carries the player into the zone at column 2; the extra
        // second after release lets the zone's effects settle.
        EngineHost.SetTouches(GameSceneHarness.Finger(1, game.ScreenOf(game.ArrowRight)));
        EngineHost.RunFor(0.6f);
        EngineHost.SetTouches();
        EngineHost.RunFor(1f);
    }

    /// <summary>A trigger zone at grid (col, 1) in the level, built inactive so its fields are set before Awake.</summary>
    public static GameObject Zone(GameObject level, string name, int col)
    {
        GameObject zone = new GameObject(name);
        zone.transform.SetParent(level.transform, false);
        // Row 1 puts the zone at world y = 0.5, the player's own height, so walking right enters
        // it.
        zone.transform.position = new Vector3(col * GameSceneHarness.TILE, GameSceneHarness.TILE, 0f);
        zone.AddComponent<BoxCollider2D>().isTrigger = true;
        // Left inactive so the caller can add and configure components before their Awake runs;
        // the caller activates it.
        zone.SetActive(false);
        return zone;
    }

    private static void LegacyTrigger(GameObject level, bool waitToFinish)
    {
        // A caller's builder replaces the default floor, so ground is laid here reaching past the
        // zone at column 2.
        GameSceneHarness.Floor(level, -4, 6);
        GameObject zone = Zone(level, "DialogueZone", 2);
        DialogueTrigger trigger = zone.AddComponent<DialogueTrigger>();
        trigger.DialogueName = DIALOGUE;
        DialogueConfiguration configuration = ScriptableObject.CreateInstance<DialogueConfiguration>();
        // Yellow lets the test confirm that the trigger's configuration reaches the shown text's
        // color.
        configuration.textColor = Color.yellow;
        Set(trigger, "dialogueType", configuration);
        // With waitToFinish true, the dialogue holds after its last line until
        // DIALOGUE_LATE_FINISH arrives, as WaitToFinishHoldsAfterTheLastLineUntilALateFinish
        // shows.
        Set(trigger, "waitToFinishDialogue", waitToFinish);
        // The tests add listeners to these two events, so each gets a fresh UnityEvent.
        trigger.onDialogueFinish = new UnityEvent();
        trigger.onDialoguePreFinish = new UnityEvent();
        zone.SetActive(true);
    }

    private static string Text(GameSceneHarness game)
    {
        return game.Dialogue.textObject.GetComponent<TextMeshProUGUI>().text;
    }

    [Fact]
    public void WalkingIntoATriggerStartsTheDialogueTouchesAdvanceItAndAnalyticsRecordIt()
    {
        GameSceneHarness game = GameSceneHarness.Start(Ambient.FRUITFUL_FOREST, 0, level => LegacyTrigger(level, false));
        DialogueTrigger trigger = game.Level.GetComponentInChildren<DialogueTrigger>();
        int finished = 0;
        trigger.onDialogueFinish.AddListener(() => finished++);
        // Cleared so that only events recorded during this dialogue are compared below.
        GameAnalytics.ClearRecordedEvents();

        WalkRight(game);
        Assert.StartsWith("GameDialogueState", GameState(game));
        Assert.Equal("Hello, traveler.", Text(game));
        Assert.Equal(Color.yellow, game.Dialogue.textObject.GetComponent<TextMeshProUGUI>().color);
        // A tap right after the dialogue starts does not advance it (see the skip test), so game
        // time is run before the first tap.
        EngineHost.RunFor(2.1f);
        // Each tap shows the next line, and the third one ends the three-line dialogue.
        Tap(Empty(game), 2);
        Assert.Equal("The towers move when you push them.", Text(game));
        Tap(Empty(game), 3);
        Assert.Equal("Good luck.", Text(game));
        Tap(Empty(game), 4);
        EngineHost.RunFor(0.2f);

        // After the last tap, 0.2 s let the game return to the idle state and onDialogueFinish
        // fire exactly once.
        Assert.StartsWith("GameIdleState", GameState(game));
        Assert.Equal(1, finished);
        // Only analytics events mentioning dialogue are compared: exactly one start and one
        // finish, in that order.
        Assert.Equal(new[] { "design:Ambient_1:Level_01:dialogue_start:TESTING_DIALOGUE=0", "design:Ambient_1:Level_01:dialogue_finish:TESTING_DIALOGUE=0" },
            GameAnalytics.RecordedEvents.Where(e => e.Contains("dialogue")).ToArray());
        Assert.Empty(errors);
    }

    [Fact]
    public void LinesComeFromTheCurrentLanguageAndAMissingNameShowsAPlaceholder()
    {
        GameSceneHarness game = GameSceneHarness.Start(Ambient.FRUITFUL_FOREST, 0);
        // The language is switched after Start, so the text chosen when the dialogue starts must
        // come from Portuguese.
        StringTable.SetLanguage(Languages.PORTUGUESE, false);
        // DIALOGUE_START is dispatched directly, with no trigger involved; the argument array
        // carries the dialogue name, a text color and a flag.
        GameEventManager.Instance.DispatchEvent(DialogueEvents.DIALOGUE_START, new object[] { DIALOGUE, Color.white, false });
        Assert.Equal(StringTable.GetText(DIALOGUE + "_1", Languages.PORTUGUESE), Text(game));
        Assert.StartsWith("Olá", Text(game));
        // All three lines are loaded into the private list as soon as the dialogue starts.
        Assert.Equal(3, Get<System.Collections.Generic.List<string>>(game.Dialogue, "dialogueTexts").Count);

        // An unknown name shows the placeholder, and nothing is logged as an error.
        GameEventManager.Instance.DispatchEvent(DialogueEvents.DIALOGUE_START, new object[] { "NO_SUCH_DIALOGUE", Color.white, false });
        Assert.Equal("No Dialogue Found", Text(game));
        Assert.Empty(errors);
    }

    [Fact]
    public void TouchesWaitThreeSecondsAndTheSkipAreaEndsTheDialogue()
    {
        GameSceneHarness game = GameSceneHarness.Start(Ambient.FRUITFUL_FOREST, 0, level => LegacyTrigger(level, false));
        WalkRight(game);
        // A tap straight after the dialogue starts leaves the first line in place.
        Tap(Empty(game), 2);
        Assert.Equal("Hello, traveler.", Text(game));

        // After the wait, a tap on the skip area ends the dialogue without showing the later
        // lines: the text keeps the first line and the game returns to idle.
        EngineHost.RunFor(2.1f);
        Tap(game.ScreenOf(game.Skip), 3);
        EngineHost.RunFor(0.2f);
        Assert.Equal("Hello, traveler.", Text(game));
        Assert.StartsWith("GameIdleState", GameState(game));
        Assert.Empty(errors);
    }

    [Fact]
    public void WaitToFinishHoldsAfterTheLastLineUntilALateFinish()
    {
        GameSceneHarness game = GameSceneHarness.Start(Ambient.FRUITFUL_FOREST, 0, level => LegacyTrigger(level, true));
        DialogueTrigger trigger = game.Level.GetComponentInChildren<DialogueTrigger>();
        int preFinished = 0;
        int finished = 0;
        trigger.onDialoguePreFinish.AddListener(() => preFinished++);
        trigger.onDialogueFinish.AddListener(() => finished++);
        WalkRight(game);
        EngineHost.RunFor(2.1f);
        // More taps than there are lines, so the extra taps check that touches alone do not finish
        // a held dialogue.
        for (int finger = 2; finger <= 6; finger++)
        {
            Tap(Empty(game), finger);
        }
        EngineHost.RunFor(0.2f);
        Assert.Equal(1, preFinished);
        Assert.Equal(0, finished);
        Assert.StartsWith("GameDialogueState", GameState(game));

        // The late finish completes the held dialogue: onDialogueFinish fires once and the game
        // goes back to idle.
        GameEventManager.Instance.DispatchEvent(DialogueEvents.DIALOGUE_LATE_FINISH);
        EngineHost.RunFor(0.2f);
        Assert.Equal(1, finished);
        Assert.StartsWith("GameIdleState", GameState(game));
        Assert.Empty(errors);
    }

    [Fact]
    public void BlackBarsSkipButtonAndPowerUpScreensShowAsTold()
    {
        GameSceneHarness game = GameSceneHarness.Start(Ambient.FRUITFUL_FOREST, 0);
        // The recorder also listens for the lantern screen event, so the show and hide calls below
        // can be counted.
        game.Events.Listen(PowerUpEvent.SHOW_GET_LANTERN_SCREEN);
        DialogueManager dialogue = game.Dialogue;
        RectTransform top = (RectTransform)dialogue.blackBarTop.transform;
        RectTransform bottom = (RectTransform)dialogue.blackBarBottom.transform;
        // Start put the bars 200 above (and below) where the scene laid them out.
        Assert.Equal(203f, top.localPosition.y, 3);
        Assert.Equal(-203f, bottom.localPosition.y, 3);

        bool moved = false;
        // After 1.1 s the callback must have run and the bars must be back at ±3.
        dialogue.BlackBarMoveIn(() => moved = true);
        EngineHost.RunFor(1.1f);
        Assert.True(moved);
        Assert.Equal(3f, top.localPosition.y, 3);
        Assert.Equal(-3f, bottom.localPosition.y, 3);
        // Moving out returns the top bar to 203.
        dialogue.BlackBarMoveOut();
        EngineHost.RunFor(1.1f);
        Assert.Equal(203f, top.localPosition.y, 3);

        dialogue.HideSkipButton();
        Assert.False(dialogue.skipButton.activeSelf);
        dialogue.ShowSkipButton();
        Assert.True(dialogue.skipButton.activeSelf);

        dialogue.SetGetLanternScreen(true);
        Assert.True(dialogue.GetLanternScreen.activeSelf);
        dialogue.SetGetLanternScreen(false);
        Assert.False(dialogue.GetLanternScreen.activeSelf);
        // Showing and then hiding the lantern screen dispatches the event exactly once.
        Assert.Equal(1, game.Events.Count(PowerUpEvent.SHOW_GET_LANTERN_SCREEN));
        dialogue.SetGetPendantScreen(true);
        Assert.True(dialogue.GetPendantScreen.activeSelf);
        Assert.Empty(errors);
    }

    private static void SpeechBubble(GameObject level)
    {
        GameSceneHarness.Floor(level, -4, 6);
        GameObject zone = Zone(level, "BubbleZone", 2);
        TriggerSpeechBubble bubbleTrigger = zone.AddComponent<TriggerSpeechBubble>();
        bubbleTrigger.dialogueName = DIALOGUE;
        // The bubble type is a private field, so it is set by reflection.
        Set(bubbleTrigger, "speechBubbleType", SpeechBubbleType.DOTS);
        bubbleTrigger.OnTriggerEnterAction = new UnityEvent();
        bubbleTrigger.OnTriggerExitAction = new UnityEvent();
        bubbleTrigger.OnTriggerStayAction = new UnityEvent();
        zone.SetActive(true);

        // The bubble's timeline: a callback clip whose PlayableCallBack calls StartDialogue.
        GameObject bubble = new GameObject("SpeechBubble");
        bubble.transform.SetParent(level.transform, false);
        bubble.AddComponent<Animator>();
        SpeechBubbleController controller = bubble.AddComponent<SpeechBubbleController>();
        controller.dialogueType = ScriptableObject.CreateInstance<DialogueConfiguration>();
        controller.dialogueType.textColor = Color.cyan;
        PlayableDirector director = bubble.AddComponent<PlayableDirector>();
        TimelineAsset timeline = ScriptableObject.CreateInstance<TimelineAsset>();
        // A timeline with one callback clip on a CallBackTrack.
        TimelineClip clip = timeline.CreateTrack<CallBackTrack>("Callbacks").CreateClip<CallBackPlayableAsset>();
        PlayableCallBack callBack = bubble.AddComponent<PlayableCallBack>();
        callBack.unityEvent = new UnityEvent();
        callBack.unityEvent.AddListener(controller.StartDialogue);
        // The clip's exposed reference is named startDialogue, and the director maps that name to
        // callBack, so playing the clip invokes controller.StartDialogue.
        TimelineClipTests.Expose(clip.asset, "callBackExposedReference", "startDialogue");
        director.SetReferenceValue("startDialogue", callBack);
        director.playableAsset = timeline;
    }

    [Fact]
    public void ASpeechBubbleShowsOnEnterAndATapOnThePlayerPlaysItsDialogue()
    {
        GameSceneHarness game = GameSceneHarness.Start(Ambient.FRUITFUL_FOREST, 0, SpeechBubble);
        PlayableDirector director = game.Level.GetComponentInChildren<PlayableDirector>();
        Animator bubble = director.GetComponent<Animator>();
        game.Events.Listen(CinematicEvent.DIALOGUE_FINISH);

        // A tap on the player with no bubble shown starts nothing.
        Tap(game.ScreenOfWorld(game.Player.transform.position + new Vector3(0f, 0.5f, 0f)), 9);
        Assert.StartsWith("GameIdleState", GameState(game));

        WalkRight(game);
        // Entering the zone must set the bubble animator's Cicle_02 bool and start the bubble-in
        // sound.
        Assert.True(bubble.GetBool("Cicle_02"));
        Assert.True(AudioManager.Instance.IsPlaying(TetragonConstants.FMODEventsPath.eventPaths[SoundEffectName.SPEECH_BUBBLE_IN]));
        // A tap on the player while the bubble shows switches to the cinematic state, starts the
        // director and deactivates the zone.
        Tap(game.ScreenOfWorld(game.Player.transform.position + new Vector3(0f, 0.5f, 0f)), 2);
        Assert.StartsWith("GameCinematicState", GameState(game));
        Assert.Equal(PlayState.Playing, director.state);
        Assert.False(game.Level.transform.Find("BubbleZone").gameObject.activeSelf);

        // Plays the timeline's first clip by hand; through the exposed reference it calls
        // StartDialogue.
        CinematicTests.PlayClip<CallBackBehaviour>(director, ((TimelineAsset)director.playableAsset).GetOutputTrack(0).GetClips().First());
        TextMeshProUGUI text = game.Dialogue.textObject.GetComponent<TextMeshProUGUI>();
        Assert.Equal("Hello, traveler.", text.text);
        // Speech-bubble dialogue must be shown in italic.
        Assert.Equal(FontStyles.Italic, text.fontStyle);
        Tap(Empty(game), 3);
        Assert.Equal("The towers move when you push them.", text.text);
        // Two more taps pass the last line, and a single CinematicEvent.DIALOGUE_FINISH is then
        // recorded.
        Tap(Empty(game), 4);
        Tap(Empty(game), 5);
        Assert.Equal(1, game.Events.Count(CinematicEvent.DIALOGUE_FINISH));
        Assert.Empty(errors);
    }
}
