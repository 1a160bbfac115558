/*
 * Runs the full game scene harness with a floor in every level and portals built by hand where a
 * level needs one, then walks the player into them and checks where the game goes. The outcomes
 * are the next level, the main menu with the next ambient unlocked, the demo end cinematic, a
 * hidden level and back, or game over. Portal assembles the object tree a portal reads and fills
 * its part fields by reflection. EnterPortal waits for the player's enter state and then sends the
 * clip's two events. Level times are checked by moving the level's start time back on the wall
 * clock.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Portals and the level exit: the player stands in a portal's trigger in a level of the game
/// scene; the animation events that the enter-portal clip would send come from the test.
/// </summary>
public class PortalTests : EngineTest
{
    /// <summary>
    /// Set by each test when it starts the scene; Animation and EnterPortal read the player through
    /// it.
    /// </summary>
    private GameSceneHarness game;


    /// <summary>A portal as the scene holds it (trigger circle, door frame, mask, gate, particles, anchor), above grid cell (col, 1).</summary>
    private static T Portal<T>(GameObject level, int col) where T : TriggerObject
    {
        Vector3 position = new Vector3(col * GameSceneHarness.TILE, 1.25f, 0f);
        GameObject portalObject = GameSceneHarness.Child(level, typeof(T).Name, position);
        // Inactive while the component and its parts are added, so the portal's startup sees its
        // fields filled.
        portalObject.SetActive(false);
        T portal = portalObject.AddComponent<T>();
        // The collider is taken from the object once T has been added, then made a trigger with
        // radius 0.7.
        CircleCollider2D circle = portalObject.GetComponent<CircleCollider2D>();
        circle.isTrigger = true;
        circle.radius = 0.7f;
        portal.playerInteractingAnchorPosition = GameSceneHarness.Child(portalObject, "Anchor", position).transform;
        // A portal that derives from PortalBehavior holds these parts in its base class.
        Type owner = typeof(PortalBehavior).IsAssignableFrom(typeof(T)) ? typeof(PortalBehavior) : typeof(T);
        foreach (string part in new[] { "doorFrame", "mask", "gate" })
        {
            // Each part is a child named after its field, holding one Part child of its own; when
            // the owner type has no such field, GetField returns null and ?. skips the assignment.
            GameSceneHarness.Child(GameSceneHarness.Child(portalObject, part, position), "Part", position);
            owner.GetField(part, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)?.SetValue(portal, portalObject.transform.Find(part).gameObject);
        }
        // The particle system goes on its own child, and the same null skip applies.
        owner.GetField("particle", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)?.SetValue(portal, GameSceneHarness.Child(portalObject, "Particles", position).AddComponent<ParticleSystem>());
        portalObject.SetActive(true);
        return portal;
    }

    private void Animation(string animationEvent)
    {
        game.Player.transform.Find("Model").gameObject.SendMessage("OnAnimationEvent", animationEvent);
    }

    /// <summary>Runs until the player, drawn into the focused portal, plays its enter animation; then the clip's events.</summary>
    private void EnterPortal()
    {
        // Waits up to 5 s while the focused portal draws the player in, until its enter state
        // starts; the two enter events then follow, two frames apart.
        GameSceneHarness.RunUntil(() => game.Player.GetStateMachine().CurrentState.GetType().Name.StartsWith("PlayerPortalEnterState"), 5f);
        EngineHost.Frames(2);
        Animation(AnimationEventName.START_ENTERING_PORTAL);
        EngineHost.Frames(2);
        Animation(AnimationEventName.FINISHED_ENTERING_PORTAL);
    }

    [Fact]
    public void ThePlayerEntersThePortalAndTheNextLevelLoadsWithTheTimeRecorded()
    {
        // Every forest level gets a floor, and only the first level, FF_Lv_01, gets a portal at
        // column 1.
        game = GameSceneHarness.Start(Ambient.FRUITFUL_FOREST, 0, level =>
        {
            GameSceneHarness.Floor(level, -4, 4);
            if (level.name == "FF_Lv_01")
            {
                Portal<PortalBehavior>(level, 1);
            }
        });
        // The level clock is the wall clock: the player has been in the level for 5 s.
        Set(game.Level, "levelStartTime", DateTime.Now.AddSeconds(-5));
        EnterPortal();
        // The handover is finished once an exit transition event has been seen, waiting at most 10
        // s.
        GameSceneHarness.RunUntil(() => game.Events.Count(GameEvent.EXIT_TRANSITION) > 0, 10f);

        // From index 0 the portal leads to FF_Lv_02 at index 1: it unlocks that level, records a
        // best time of at least the 5 s set above, and plays the forest portal sound.
        Assert.Equal("FF_Lv_02", game.CurrentScene.name);
        Assert.Equal(1, ScriptableObjectsCache.CONFIG.levelIndex);
        Assert.True(ScriptableObjectsCache.SAVE.IsUnlocked("FF_Lv_02"));
        Assert.True(ScriptableObjectsCache.SAVE.GetBestTimeInSeconds(Ambient.FRUITFUL_FOREST, 0) >= 5);
        Assert.True(AudioManager.Instance.IsPlaying(TetragonConstants.FMODEventsPath.eventPaths[SoundEffectName.FF_PORTAL_IN]));
        Assert.Empty(errors);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void AFocusedPortalTurnsFromItsOwnAngleToThePlayers(bool ambient)
    {
        Transform frame = null;
        game = GameSceneHarness.Start(Ambient.FRUITFUL_FOREST, 0, level =>
        {
            GameSceneHarness.Floor(level, -4, 4);
            if (level.name == "FF_Lv_01")
            {
                TriggerObject portal = ambient ? Portal<AmbientPortalBehavior>(level, 1) : Portal<PortalBehavior>(level, 1);
                frame = portal.transform.Find("doorFrame");
                // The door frame starts turned to 90 degrees so that its turn toward the player's
                // angle can be followed.
                frame.rotation = Quaternion.Euler(0f, 0f, 90f);
            }
        });
        // The player hears of the entry after the portal (as when the portal wakes first), so the
        // open portal stays open. Its frame spins on from 90° until the player is ready, then turns
        // to the player's 0° without a jump.
        game.Player.Unregister();
        game.Player.Register();
        // 90 frames of 1/30 s each, 3 s in all; on every frame the frame's angle must change by
        // less than 20 degrees, and it must end at 0.
        for (int i = 0; i < 90; i++)
        {
            float last = frame.eulerAngles.z;
            EngineHost.Frame(1f / 30f);
            Assert.True(Mathf.Abs(Mathf.DeltaAngle(last, frame.eulerAngles.z)) < 20f, last + " jumped to " + frame.eulerAngles.z);
        }
        Assert.Equal(0f, Mathf.DeltaAngle(0f, frame.eulerAngles.z), 1);
    }

    /// <summary>The last level of the forest, with the ambient portal beside the player.</summary>
    private void StartAtTheAmbientPortal(bool premium)
    {
        // Index 3 is FF_Lv_03 because the hidden level takes index 2; the ambient portal sits at
        // column 1.
        game = GameSceneHarness.Start(Ambient.FRUITFUL_FOREST, 3, level =>
        {
            GameSceneHarness.Floor(level, -4, 4);
            if (level.name == "FF_Lv_03")
            {
                Portal<AmbientPortalBehavior>(level, 1);
            }
        });
        // The last level has no next one to hand over to: only the ambient portal leads on.
        Assert.Throws<IndexOutOfRangeException>(() => GameEventManager.Instance.DispatchEvent(SceneEvent.START_LEVEL_TRANSITION));
        if (premium)
        {
            // Premium is set and saved before the portal is entered, so the end of the ambient
            // sees it.
            ScriptableObjectsCache.SAVE.SetPremium();
            ScriptableObjectsCache.SAVE.SaveDataToMemory();
        }
        EnterPortal();
        // 3 s covers the transition to whichever scene comes next.
        EngineHost.RunFor(3f);
    }

    [Fact]
    public void APremiumPlayerLeavesTheAmbientForTheMenuWithTheNextAmbientUnlocked()
    {
        StartAtTheAmbientPortal(true);

        // With premium the player reaches the main menu set to the castle ambient at level 0 on
        // the ambient-unlocked screen, with both the castle and its GC_Lv_OctopusGarden level
        // unlocked.
        Assert.Equal(SceneNames.MAIN_MENU, SceneManager.GetActiveScene().name);
        Assert.Equal(Ambient.GNIK_CASTLE, ScriptableObjectsCache.CONFIG.ambient);
        Assert.Equal(0, ScriptableObjectsCache.CONFIG.levelIndex);
        Assert.Equal(MainMenuScreenType.AMBIENT_UNLOCKED, ScriptableObjectsCache.CONFIG.initialScreenType);
        Assert.True(ScriptableObjectsCache.SAVE.IsUnlocked(Ambient.GNIK_CASTLE));
        Assert.True(ScriptableObjectsCache.SAVE.IsUnlocked("GC_Lv_OctopusGarden"));
        Assert.Empty(errors);
    }

    [Fact]
    public void ADemoPlayerEndsAtTheDemoEndCinematic()
    {
        StartAtTheAmbientPortal(false);

        // Without premium the run ends in the demo end cinematic, the menu is set to open on the
        // buy screen, and premium stays false.
        Assert.Equal(SceneNames.DEMO_END_CINEMATIC, SceneManager.GetActiveScene().name);
        Assert.Equal(MainMenuScreenType.BUY_GAME, ScriptableObjectsCache.CONFIG.initialScreenType);
        Assert.False(ScriptableObjectsCache.SAVE.saveStructure.GetPremiumVersion());
        Assert.Empty(errors);
    }

    [Fact]
    public void AHiddenLevelIsEnteredBehindABlackFadeAndLeftThroughItsReturnPortal()
    {
        HiddenLevelPortalBehaviour way = null, back = null;
        game = GameSceneHarness.Start(Ambient.FRUITFUL_FOREST, 1, level =>
        {
            GameSceneHarness.Floor(level, -4, 4);
            if (level.name == "FF_Lv_02")
            {
                // The way into the hidden level, in FF_Lv_02 at column 1.
                way = Portal<HiddenLevelPortalBehaviour>(level, 1);
            }
            else if (level.name == "FF_Lv_Hidden")
            {
                back = Portal<HiddenLevelPortalBehaviour>(level, 1);
                // The return portal is told not to go to the hidden level, so it leads back.
                Set(back, "goToHiddenLevel", false);
            }
        });
        // The hidden level is already loaded, but its root stays inactive until it is entered.
        Assert.False(SceneManager.GetSceneByName("FF_Lv_Hidden").GetRootGameObjects()[0].activeSelf);
        EnterPortal();
        // After 1 s the black fade covers the screen while FF_Lv_02 is still current; 2.5 s later
        // the hidden level is current at index 2 and unlocked, and the fade is gone.
        EngineHost.RunFor(1f);
        Assert.True(game.BlackScreen.activeSelf);
        Assert.Equal("FF_Lv_02", game.CurrentScene.name);
        EngineHost.RunFor(2.5f);

        Assert.Equal("FF_Lv_Hidden", game.CurrentScene.name);
        Assert.Equal(2, ScriptableObjectsCache.CONFIG.levelIndex);
        Assert.True(ScriptableObjectsCache.SAVE.IsUnlocked("FF_Lv_Hidden"));
        Assert.False(game.BlackScreen.activeSelf);

        EnterPortal();
        // Through the return portal the player comes back to FF_Lv_02 at index 1.
        EngineHost.RunFor(3.5f);
        Assert.Equal("FF_Lv_02", game.CurrentScene.name);
        Assert.Equal(1, ScriptableObjectsCache.CONFIG.levelIndex);
        // The way in is used once: back beside it, it takes no focus again.
        EngineHost.RunFor(1f);
        Assert.False(Get<bool>(way, "hasFocus"));
        Assert.False(game.BlackScreen.activeSelf);
        Assert.StartsWith("PlayerIdleState", game.Player.GetStateMachine().CurrentState.GetType().Name);

        // The next transition skips the hidden level.
        new GameObject("Caller").AddComponent<LevelTransitionCaller>().DispatchLevelTransitionEvent();
        GameSceneHarness.RunUntil(() => game.CurrentScene.name == "FF_Lv_03", 5f);
        Assert.Equal(3, ScriptableObjectsCache.CONFIG.levelIndex);
        Assert.True(ScriptableObjectsCache.SAVE.IsUnlocked("FF_Lv_03"));
        Assert.False(SceneManager.GetSceneByName("FF_Lv_Hidden").IsValid());
        Assert.Empty(errors);
    }

    [Fact]
    public void TheEndOfLevelTriggerRecordsTheTimeWithoutLeavingTheLevel()
    {
        game = GameSceneHarness.Start(Ambient.FRUITFUL_FOREST, 0, level =>
        {
            GameSceneHarness.Floor(level, -4, 4);
            if (level.name == "FF_Lv_01")
            {
                // The end trigger sits at (3, 1), apart from where the player starts, so no time
                // is recorded until the player is moved into it.
                GameObject end = GameSceneHarness.Child(level, "EndLevel", new Vector3(3f, 1f, 0f));
                end.AddComponent<BoxCollider2D>().isTrigger = true;
                end.AddComponent<EndLevelDetector>();
            }
        });
        // The level clock is set 7 s back, and for the first three frames the best time stays 0.
        Set(game.Level, "levelStartTime", DateTime.Now.AddSeconds(-7));
        EngineHost.Frames(3);
        Assert.Equal(0, ScriptableObjectsCache.SAVE.GetBestTimeInSeconds(Ambient.FRUITFUL_FOREST, 0));

        // Placed inside the trigger, the player records exactly 7 s, while the current level and
        // the index stay unchanged.
        game.Player.transform.position = new Vector3(3f, 0.5f, 0f);
        EngineHost.Frames(3);
        Assert.Equal(7, ScriptableObjectsCache.SAVE.GetBestTimeInSeconds(Ambient.FRUITFUL_FOREST, 0));
        Assert.Equal("FF_Lv_01", game.CurrentScene.name);
        Assert.Equal(0, ScriptableObjectsCache.CONFIG.levelIndex);
    }

    [Fact]
    public void GameOverPortalLoadsGameOverWhenThePlayerHasEnteredIt()
    {
        GameOverPortal portal = null;
        game = GameSceneHarness.Start(Ambient.FRUITFUL_FOREST, 0, level =>
        {
            GameSceneHarness.Floor(level, -4, 4);
            if (level.name == "FF_Lv_01")
            {
                // A game over portal at column 3, apart from the player; the test focuses it and
                // sends the finished event itself.
                portal = Portal<GameOverPortal>(level, 3);
            }
        });

        portal.OnFocus();
        GameEventManager.Instance.DispatchEvent(PlayerEvent.ENTER_PORTAL_ANIMATION_FINISHED);
        // 1.6 s after the event the game over scene is active.
        EngineHost.RunFor(1.6f);

        Assert.Equal(SceneNames.GAME_OVER, SceneManager.GetActiveScene().name);
        Assert.True(errors.Count == 0, string.Join("\n", errors));
    }
}
