/*
 * Checks the debug tooling inside a level run by GameSceneHarness: the overlay scene loaded
 * alongside the level, its stats text and buttons, FPSDisplay and TestObjectController switched by
 * the configured build type, DebugSceneRenderer's key shortcuts and LevelSnapshot's runtime
 * render. Time and input advance only through EngineHost calls, so each assertion follows the
 * frames that the step before it needs. Besides EngineTest's reset, the constructor and Dispose
 * both clear the static TetragonDebugTools.active flag, so an overlay enabled by one test never
 * carries into the next.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The debug tools: the overlay scene over a running level, the FPS display and test objects by
/// build type, the scene renderer's keys and the level snapshot's runtime render.
/// </summary>
public class DebugToolsTests : EngineTest
{
    public DebugToolsTests()
    {
        // The flag is static and outlives each test instance; clearing it first means only a test
        // that sets it gets the overlay scene.
        TetragonDebugTools.active = false;
    }

    public override void Dispose()
    {
        // Cleared even when a test fails before OnDeactivate is reached, and before base.Dispose
        // resets the engine.
        TetragonDebugTools.active = false;
        base.Dispose();
    }

    /// <summary>What the debug scene holds: the overlay with its resume and full screens.</summary>
    private static void BuildDebugScene()
    {
        // Builds the registered debug scene's content: one TetragonDebugTools with resume and
        // full-screen roots and a TextMeshProUGUI for each text field it writes, so the test can
        // read what it displays.
        GameObject root = new GameObject("DebugTools");
        TetragonDebugTools tools = root.AddComponent<TetragonDebugTools>();
        tools.resumeScreen = new GameObject("Resume", typeof(RectTransform));
        tools.fullScreen = new GameObject("Full", typeof(RectTransform));
        foreach (string field in new[] { "fpsResumeDisplayText", "memoryResumeDisplayText", "gameEventListenersResumeDisplayText", "timeSinceStartResumeDisplayText",
            "worldRotationResumeDisplayText", "playerStateResumeText", "gameStateResumeText", "fpsFullscreenDisplayText", "memoryFullscreenDisplayText",
            "gameEventListenersFullscreenDisplayText", "timeSinceStartFullscreenDisplayText", "playerStateDisplayText", "gameStateDisplayText" })
        {
            // Each field is set by name through EngineTest.Set. If a name matches no field on
            // TetragonDebugTools, GetField returns null and the call throws a
            // NullReferenceException.
            Set(tools, field, new GameObject(field, typeof(RectTransform)).AddComponent<TextMeshProUGUI>());
        }
        tools.unlockTowersImage = new GameObject("Towers").AddComponent<Image>();
        tools.unlockPowersImage = new GameObject("Powers").AddComponent<Image>();
    }

    [Fact]
    public void OverlayOverARunningLevelShowsItsStatsAndItsButtonsAct()
    {
        // Registered before Build loads MAIN, so the debug scene can be found when
        // GameManager.Start asks for it.
        EngineHost.RegisterScene(TetragonConstants.TextConstants.DEBUG_SCENE, BuildDebugScene);
        // Set before Build, because the debug scene is loaded during MAIN's start-up.
        TetragonDebugTools.active = true;
        // GameManager.Start loads the debug scene; it is in before the loading timeline ends.
        GameSceneHarness game = GameSceneHarness.Build(Ambient.FRUITFUL_FOREST, 0);
        // Two frames after Build give the debug scene's load time to complete before Load plays
        // the loading timeline's part.
        EngineHost.Frames(2);
        game.Load();
        // Looked up by type because the tools live under the debug scene's own root, not among the
        // harness's fields.
        TetragonDebugTools tools = Object.FindObjectOfType<TetragonDebugTools>();
        Assert.True(SceneManager.GetSceneByName(TetragonConstants.TextConstants.DEBUG_SCENE).isLoaded);

        // FPS and memory are checked by prefix only, because their numbers vary from run to run.
        // The listener count is compared exactly against the live count from
        // GameEventManager.Instance.
        Assert.StartsWith("FPS: ", tools.fpsResumeDisplayText.text);
        Assert.StartsWith("Memory: ", tools.memoryResumeDisplayText.text);
        Assert.Equal("GE Listeners: " + GameEventManager.Instance.GetListenersAmount(), tools.gameEventListenersResumeDisplayText.text);
        Assert.StartsWith("Player", tools.playerStateResumeText.text);
        Assert.StartsWith("Game", tools.gameStateResumeText.text);
        Assert.True(tools.resumeScreen.activeSelf);

        // Opening the full screen must dispatch ON_PAUSE once, as the harness recorder counts it,
        // and swap which screen object is active.
        tools.DisplayFullScreen();
        Assert.Equal(1, game.Events.Count(InputEvent.ON_PAUSE));
        Assert.True(tools.fullScreen.activeSelf);
        Assert.False(tools.resumeScreen.activeSelf);
        // Going back dispatches EXIT_PAUSE exactly once and reactivates the resume screen.
        tools.DisplayResumeScreen();
        Assert.Equal(1, game.Events.Count(GameEvent.EXIT_PAUSE));
        Assert.True(tools.resumeScreen.activeSelf);

        // Every TowerBehaviour in the loaded level must have edit mode turned on after the toggle.
        tools.ToggleUnlockTowers();
        Assert.All(Object.FindObjectsOfType<TowerBehaviour>(), tower => Assert.True(tower.editModeEnabled));
        // In a level without the lantern, towers move once the powers are unlocked.
        game.Level.canUseLantern = false;
        // After the toggle, the test expects both config flags and the level's canSuperJump to be
        // set, and CanMoveTower to return true.
        tools.ToggleUnlockPowers();
        Assert.True(ScriptableObjectsCache.CONFIG.superJump && ScriptableObjectsCache.CONFIG.lantern);
        Assert.True(game.Level.canSuperJump);
        Assert.True(game.GameManager.CanMoveTower());

        // Checked through the save: after the call, the level named FF_Lv_02 must be unlocked.
        tools.LoadNextLevel();
        Assert.True(ScriptableObjectsCache.SAVE.IsUnlocked("FF_Lv_02"));

        // Deactivation must clear the static flag and unload the debug scene; two frames let the
        // unload and the destruction of its objects finish.
        tools.OnDeactivate();
        EngineHost.Frames(2);
        Assert.False(TetragonDebugTools.active);
        Assert.False(SceneManager.GetSceneByName(TetragonConstants.TextConstants.DEBUG_SCENE).isLoaded);
        // Unity's overloaded == reports a destroyed component as null, so this passes once the
        // overlay is gone. Assert.Null would still see the live managed reference.
        Assert.True(tools == null);
    }

    [Fact]
    public void FpsDisplayRunsOnlyInDevelopAndTestObjectsHideInProduction()
    {
        // One FPSDisplay and one TestObjectController sharing CONFIG; the scene is loaded once
        // under each build type.
        EngineHost.RegisterScene("Tools", () =>
        {
            new GameObject("FPS").AddComponent<FPSDisplay>();
            GameObject test = new GameObject("TestObject");
            Set(test.AddComponent<TestObjectController>(), "gameConfiguration", ScriptableObjectsCache.CONFIG);
        });

        // The build type is set before each LoadScene, so the freshly built components see it when
        // they start.
        ScriptableObjectsCache.CONFIG.buildType = BuildType.DEVELOP;
        EngineHost.LoadScene("Tools");
        // Sixty frames run before the private deltaTime is read by reflection, so the checked
        // value comes from many frames rather than the first one.
        EngineHost.Frames(60);
        FPSDisplay fps = Object.FindObjectOfType<FPSDisplay>();
        Assert.True(fps.enabled);
        Assert.InRange(Get<float>(fps, "deltaTime"), 0.015f, 0.0175f);
        Assert.NotNull(GameObject.Find("TestObject"));

        // Reloading under PRODUCTION rebuilds both objects. The display must come up disabled with
        // deltaTime still at its default of 0.
        ScriptableObjectsCache.CONFIG.buildType = BuildType.PRODUCTION;
        EngineHost.LoadScene("Tools");
        EngineHost.Frames(10);
        fps = GameObject.Find("FPS").GetComponent<FPSDisplay>();
        Assert.False(fps.enabled);
        Assert.Equal(0f, Get<float>(fps, "deltaTime"));
        // GameObject.Find skips inactive objects, so this passes whether the test object was
        // deactivated or destroyed.
        Assert.Null(GameObject.Find("TestObject"));
    }

    /// <summary>
    /// Press and release across two frames, so the key reads as down on one frame and as up on the
    /// next.
    /// </summary>
    private static void Tap(KeyCode key)
    {
        EngineHost.SetKey(key, true);
        EngineHost.Frame();
        EngineHost.SetKey(key, false);
        EngineHost.Frame();
    }

    [Fact]
    public void SceneRendererKeysTurnGravityAndFadeTheSnapshot()
    {
        // Start loads a level completely, so the loader's private levelSnapshot already holds the
        // MAIN scene's snapshot renderers.
        GameSceneHarness game = GameSceneHarness.Start(Ambient.FRUITFUL_FOREST, 0);
        DebugSceneRenderer renderer = new GameObject("DebugSceneRenderer").AddComponent<DebugSceneRenderer>();
        LevelSnapshot snapshot = Get<LevelSnapshot>(game.Loader, "levelSnapshot");
        renderer.levelSnapshot = snapshot;
        // Reading .material gives the first renderer its own material instance, and the test keeps
        // that same instance to sample _Opacity. The enabled checks cover all renderers.
        Material material = snapshot.BackgroundRenderers[0].material;

        Tap(KeyCode.I);
        EngineHost.RunFor(2.1f);
        Assert.Equal(1f, material.GetFloat("_Opacity"));
        Assert.All(snapshot.BackgroundRenderers, r => Assert.True(r.enabled));
        // O fades it out, and at the end every snapshot renderer must be disabled.
        Tap(KeyCode.O);
        EngineHost.RunFor(2.1f);
        Assert.Equal(0f, material.GetFloat("_Opacity"));
        Assert.All(snapshot.BackgroundRenderers, r => Assert.False(r.enabled));

        // Q turns the player's gravity a quarter clockwise, once the rotation starts.
        Tap(KeyCode.Q);
        // One second lets the rotation begin. Starting from DOWN, the quarter turn is expected to
        // leave the player's gravity pointing LEFT.
        EngineHost.RunFor(1f);
        Assert.Equal(Direction.LEFT, game.Player.GetGravityDirection());
        // errors collects every logged error and exception through EngineTest.OnLog; an empty list
        // means none of the key handlers logged one.
        Assert.Empty(errors);
    }

    [Fact]
    public void RuntimeRenderShowsTheSnapshotAndKeepsOnlyTheTwoNewest()
    {
        // The object stays inactive while its fields are assigned, so LevelSnapshot's Awake runs
        // on SetActive(true) with the camera and renderers already in place.
        GameObject root = new GameObject("LevelSnapshot");
        root.SetActive(false);
        LevelSnapshot snapshot = root.AddComponent<LevelSnapshot>();
        snapshot.backgroundCamera = new GameObject("Camera").AddComponent<Camera>();
        snapshot.BackgroundRenderers = new Renderer[] { new GameObject("A").AddComponent<MeshRenderer>(), new GameObject("B").AddComponent<MeshRenderer>() };
        // The produced texture's width is expected to equal this resolution.
        snapshot.DisplayResolution = 64;
        root.SetActive(true);
        // Counts callback calls across all three renders.
        int rendered = 0;

        // The camera must switch on at once and be off again after the render; the callback runs
        // once within the next ten frames.
        snapshot.RuntimeRender(() => rendered++, 1);
        Assert.True(snapshot.backgroundCamera.enabled);
        EngineHost.Frames(10);
        Assert.Equal(1, rendered);
        // The first texture lands on the second renderer and is kept, so the test can check later
        // that it gets destroyed.
        Texture first = snapshot.BackgroundRenderers[1].material.mainTexture;
        Assert.Equal(64, first.width);
        Assert.False(snapshot.backgroundCamera.enabled);

        // Two more renders bring the count to three. With only the two newest textures kept, the
        // first is destroyed, which Unity's == reports as null.
        snapshot.RuntimeRender(() => rendered++, 0);
        EngineHost.Frames(10);
        snapshot.RuntimeRender(() => rendered++, 0);
        EngineHost.Frames(10);
        Assert.Equal(3, rendered);
        Assert.True(first == null);
        // The first renderer still holds a texture after the later renders.
        Assert.NotNull(snapshot.BackgroundRenderers[0].material.mainTexture);
    }
}
