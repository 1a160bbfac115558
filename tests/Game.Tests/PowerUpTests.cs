/*
 * Plays the pickups end to end through GameSceneHarness. Each test starts the first forest level
 * with a setup callback that runs for every level built and adds the floor and the pickup's
 * objects. The player is steered by simulated touches on the on-screen right arrow. Clip events
 * are sent by hand to the player's Model child, and the level's power methods are called directly.
 * Results are read from the player's state machine, the cached configuration and save, the level,
 * and the UI. The game field holds the running harness, which both helpers depend on. Each test
 * ends by asserting that no errors were logged.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using Xunit;

/// <summary>
/// The pickups in a level of the game scene: the lantern, the super-jump pendant and the gem
/// fragments, with the animation events and the timeline signals that the clips would send.
/// </summary>
public class PowerUpTests : EngineTest
{
    /// <summary>
    /// Set by each test from GameSceneHarness.Start; PlayerState and Animation read the player
    /// through it, so they work only after Start.
    /// </summary>
    private GameSceneHarness game;


    private string PlayerState()
    {
        // Returns the type name of the player's current state; tests compare it with StartsWith,
        // so only the start of the name has to match.
        return game.Player.GetStateMachine().CurrentState.GetType().Name;
    }

    private void Animation(string animationEvent)
    {
        // Model must be a direct child of the player. SendMessage calls OnAnimationEvent on every
        // component of Model, as the animation clip's event would.
        game.Player.transform.Find("Model").gameObject.SendMessage("OnAnimationEvent", animationEvent);
    }

    [Fact]
    public void ThePlayerRunsIntoTheLanternTakesItAndMayMoveTowers()
    {
        GameObject lantern = null;
        PlayableDirector itemScreen = null;
        game = GameSceneHarness.Start(Ambient.FRUITFUL_FOREST, 0, level =>
        {
            GameSceneHarness.Floor(level, -4, 4);
            // The setup runs for each level built. Only FF_Lv_01 gets the lantern, and its
            // LevelManager starts with lantern use off.
            if (level.name == "FF_Lv_01")
            {
                level.GetComponent<LevelManager>().canUseLantern = false;
                lantern = GameSceneHarness.Child(level, "Lantern", new Vector3(1f, 0.8f, 0f)); // its trigger clear of the floor
                // The Rigidbody2D lets the test check that taking the lantern makes it kinematic.
                lantern.AddComponent<Rigidbody2D>();
                GameObject trigger = GameSceneHarness.Child(lantern, "PickUp", lantern.transform.position);
                trigger.AddComponent<BoxCollider2D>().isTrigger = true;
                itemScreen = trigger.AddComponent<PlayableDirector>();
                // An empty timeline is enough because the test only checks the director's play
                // state.
                itemScreen.playableAsset = ScriptableObject.CreateInstance<TimelineAsset>();
                trigger.AddComponent<LanternTrigger>();
            }
        });
        game.Events.Listen(DialogueEvents.TAKE_LANTERN_START, PowerUpEvent.UPDATE_POWERUP_STATE);
        // The configuration must start without the lantern, or the later true check would prove
        // nothing.
        Assert.False(ScriptableObjectsCache.CONFIG.lantern);

        // Holding the right arrow walks the player into the trigger. RunUntil waits at most 3 s
        // for the dialogue to start.
        EngineHost.SetTouches(GameSceneHarness.Finger(1, game.ScreenOf(game.ArrowRight)));
        GameSceneHarness.RunUntil(() => game.Events.Count(DialogueEvents.TAKE_LANTERN_START) > 0, 3f);
        EngineHost.SetTouches();
        // Touches are released, then two frames let the state machine move into the taking-lantern
        // state.
        EngineHost.Frames(2);
        Assert.StartsWith("PlayerTakingLanternState", PlayerState());
        Assert.True(game.Player.GetAnimator().GetBool("TakeLantern"));
        // TAKING_LANTERN_START starts the pickup sound, and ANIMATION_ENDED lets the player return
        // to idle while the item screen plays.
        Animation(AnimationEventName.TAKING_LANTERN_START);
        Assert.True(AudioManager.Instance.IsPlaying(TetragonConstants.FMODEventsPath.eventPaths[SoundEffectName.PLAYER_TAKING_LANTERN]));
        Animation(AnimationEventName.ANIMATION_ENDED);
        EngineHost.RunFor(1.2f);
        Assert.StartsWith("PlayerIdleState", PlayerState());
        Assert.Equal(PlayState.Playing, itemScreen.state);
        EngineHost.RunFor(3.5f);
        // After a further 3.5 s the lantern is expected at (100, -100) and made kinematic.
        Assert.Equal(new Vector3(100f, -100f, 0f), lantern.transform.position);
        Assert.True(lantern.GetComponent<Rigidbody2D>().isKinematic);

        // The item screen's timeline gives the power through the level's UnityEvent.
        game.Level.GetLanternPower();
        Assert.True(ScriptableObjectsCache.CONFIG.lantern);
        Assert.True(ScriptableObjectsCache.SAVE.saveStructure.GetLantern());
        Assert.True(game.Level.canUseLantern);
        // hasLantern is a private flag on the UI, read by reflection.
        Assert.True(Get<bool>(game.UI, "hasLantern"));
        Assert.Empty(errors);
    }

    [Fact]
    public void ThePendantGivesTheSuperJumpItsCueAtATallWallAndTheSwipe()
    {
        // Counts, per level name, how often that level's controller reports the power as already
        // owned.
        Dictionary<string, int> alreadyEnabled = new Dictionary<string, int>();
        Dictionary<string, GameObject> cues = new Dictionary<string, GameObject>();
        game = GameSceneHarness.Start(Ambient.FRUITFUL_FOREST, 0, level =>
        {
            GameSceneHarness.Floor(level, -4, 4);
            GameSceneHarness.Tower(level, 1, 1, 5);
            GameObject feedbackObject = GameSceneHarness.Child(level, "SuperJumpFeedback", Vector3.zero);
            SuperJumpFeedback feedback = feedbackObject.AddComponent<SuperJumpFeedback>();
            cues[level.name] = GameSceneHarness.Child(feedbackObject, "Cue", Vector3.zero);
            // The cue starts hidden so the test can see SuperJumpFeedback switch it on.
            cues[level.name].SetActive(false);
            // feedback and jumpBurstParticle are private fields, set by reflection.
            Set(feedback, "feedback", cues[level.name]);
            Set(feedback, "jumpBurstParticle", GameSceneHarness.Child(feedbackObject, "Burst", Vector3.zero));
            SuperJumpController controller = GameSceneHarness.Child(level, "SuperJump", Vector3.zero).AddComponent<SuperJumpController>();
            controller.OnSuperJumpAlreadyEnabled = new UnityEvent();
            // Each listener counts under the level it was built in, so FF_Lv_01 and FF_Lv_02 keep
            // separate totals.
            string name = level.name;
            alreadyEnabled[name] = 0;
            controller.OnSuperJumpAlreadyEnabled.AddListener(() => alreadyEnabled[name]++);
            // The controller is added to the LevelManager's actors; the later check on FF_Lv_02
            // depends on that level reaching it.
            level.GetComponent<LevelManager>().levelActors.Add(controller);
        });
        game.Events.Listen(PlayerEvent.PLAYER_ON_SUPER_JUMP_AREA);
        GameObject cue = cues["FF_Lv_01"];
        EngineHost.RunFor(0.5f);
        // Without the power, neither the cue nor the left swipe control is shown.
        Assert.False(cue.activeSelf);
        Assert.False(game.SwipeLeft.gameObject.activeSelf);

        // After GetSuperJumpPower the configuration and save should hold the power, the level
        // should allow it, and both the swipe control and the wall cue should be shown.
        game.Level.GetSuperJumpPower();
        EngineHost.RunFor(0.5f);
        Assert.True(ScriptableObjectsCache.CONFIG.superJump);
        Assert.True(ScriptableObjectsCache.SAVE.saveStructure.GetSuperJump());
        Assert.True(game.Level.canSuperJump);
        Assert.True(game.SwipeLeft.gameObject.activeSelf);
        Assert.True(cue.activeSelf);
        // PLAYER_ON_SUPER_JUMP_AREA is expected exactly once.
        Assert.Equal(1, game.Events.Count(PlayerEvent.PLAYER_ON_SUPER_JUMP_AREA));

        // The next level starts with the power already owned.
        Assert.Equal(0, alreadyEnabled["FF_Lv_01"]);
        // The caller dispatches the level change. The test waits up to 10 s for FF_Lv_02 to be
        // current and for its exit transition to be sent.
        new GameObject("Caller").AddComponent<LevelTransitionCaller>().DispatchLevelTransitionEvent();
        GameSceneHarness.RunUntil(() => game.CurrentScene.name == "FF_Lv_02" && game.Events.Count(GameEvent.EXIT_TRANSITION) > 0, 10f);
        // FF_Lv_02 starts with the power owned, so its controller raises OnSuperJumpAlreadyEnabled
        // once, while FF_Lv_01's count stayed 0.
        Assert.Equal(1, alreadyEnabled["FF_Lv_02"]);
        Assert.Empty(errors);
    }

    [Fact]
    public void AGemFragmentIsCollectedIntoTheSaveAndCountedOnTheHud()
    {
        GameObject gem = null;
        game = GameSceneHarness.Start(Ambient.FRUITFUL_FOREST, 0, level =>
        {
            GameSceneHarness.Floor(level, -4, 4);
            if (level.name == "FF_Lv_01")
            {
                // The gem's area exists only in the first level; it is activated once
                // GemFragmentArea is on it.
                gem = DialogueTests.Zone(level, "GemFragment", 3);
                gem.AddComponent<GemFragmentArea>();
                gem.SetActive(true);
            }
        });
        GameObject hud = GameSceneHarness.Child(game.UI.gameObject, "GemHud", Vector3.zero);
        // The HUD is built inactive and its private fields are filled by reflection before
        // activation, so the counter finds them all when it starts.
        hud.SetActive(false);
        UIGemFragmentController counter = hud.AddComponent<UIGemFragmentController>();
        Set(counter, "gameConfiguration", ScriptableObjectsCache.CONFIG);
        Set(counter, "HUD", GameSceneHarness.Child(hud, "Panel", Vector3.zero));
        TextMeshProUGUI text = GameSceneHarness.Child(hud, "Count", Vector3.zero).AddComponent<TextMeshProUGUI>();
        Set(counter, "text", text);
        Set(counter, "gemFragmentIcon", GameSceneHarness.Child(hud, "Icon", new Vector3(3f, 3f, 0f)));
        GameObject fragment = GameSceneHarness.Child(hud, "Fragment", Vector3.zero);
        // The fragment starts hidden and is expected hidden again once the pickup is over.
        fragment.SetActive(false);
        Set(counter, "gemFragment", fragment);
        hud.SetActive(true);
        // Before the pickup the counter reads 0 out of the configured total.
        Assert.Equal("0/" + ScriptableObjectsCache.CONFIG.totalGems, text.text);

        // The player walks into the gem's area and stands there.
        EngineHost.SetTouches(GameSceneHarness.Finger(1, game.ScreenOf(game.ArrowRight)));
        // 0.6 s of walking right brings the player toward the gem. After the touch is released,
        // RunUntil waits up to 3 s for the collect state.
        EngineHost.RunFor(0.6f);
        EngineHost.SetTouches();
        GameSceneHarness.RunUntil(() => PlayerState().StartsWith("PlayerCollectGemState"), 3f);
        EngineHost.RunFor(1f);
        Assert.False(gem.activeSelf);
        // The player is expected to stand at x 1.5 while collecting.
        Assert.Equal(1.5f, game.Player.GetPosition().x, 2);
        // The save lists collected fragments by the name of the level they were in.
        Assert.Equal(new[] { "FF_Lv_01" }, ScriptableObjectsCache.SAVE.saveStructure.GetCollectedGemFragments());
        Assert.True(AudioManager.Instance.IsPlaying(TetragonConstants.FMODEventsPath.eventPaths[SoundEffectName.ITEM_PICKUP]));
        Assert.Equal("1/" + ScriptableObjectsCache.CONFIG.totalGems, text.text);
        // Ending the collect animation returns the player to idle, and within 4 s the fragment is
        // hidden again.
        Animation(AnimationEventName.ANIMATION_ENDED);
        EngineHost.RunFor(4f);
        Assert.StartsWith("PlayerIdleState", PlayerState());
        Assert.False(fragment.activeSelf);
        Assert.Empty(errors);
    }
}
