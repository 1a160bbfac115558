// GameSceneHarness: builds what the MAIN game scene holds (scene files are not written) and
// registers the ambient's level scenes, so a test can run a level the way the game does.
//
//   var game = GameSceneHarness.Start(Ambient.FRUITFUL_FOREST, 0, level =>
//   {
//       GameSceneHarness.Floor(level, -4, 4);             // towers on the 0.5 grid
//       GameSceneHarness.Tower(level, 3, 1, 2);
//   });
//   // the level that CONFIG names is loaded, START_GAME was sent, the player stands in it:
//   game.Player, game.Level, game.CurrentScene, game.GameManager, game.Loader, game.UI,
//   game.Dialogue, game.PauseMenu, game.Progress, game.DeathScreen, game.Events (recorder) ...
//
// Start = Build (MAIN scene loaded, Awake/Start run) + Load (LoadScreenReady as the loading
// timeline calls it, frames until RESUME_LOADING, then START_GAME as the timeline's end sends it).
// The callback builds every level scene of the ambient (switch on level.name to tell them apart);
// each already has a LevelManager on its root, a TowerManager, a DeathFeedback and a player at
// grid (0, 1) (move it in the callback). Without a callback a level is a floor from column -4
// to 4. desktopInput: true puts a DesktopInputManager in MAIN (keyboard axes via SetAxis).
// Screen points for touches/mouse: ScreenOf(rect) for UI areas (ArrowLeft, SwipeRight,
// PauseButton, Skip, ...), ScreenOfWorld(position) for things in the level; Finger(id, point).
// game.Events.Listen(...) records more events. Use it from a test deriving from EngineTest.
using System;
using System.Collections.Generic;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;
using UnityEngine.Timeline;
using UnityEngine.UI;

/// <summary>
/// Holds a reference to every object BuildMain creates, so tests reach them without searching the
/// scene. BuildMain is a bound method registered with EngineHost, so these fields fill in when MAIN
/// loads, not when the harness is constructed.
/// </summary>
public sealed class GameSceneHarness
{
    /// <summary>
    /// Grid cell size in world units: cell (col, row) sits at (col * 0.5, row * 0.5), as AddPlayer,
    /// Tower and DialogueTests.Zone compute.
    /// </summary>
    public const float TILE = 0.5f;

    public GameObject Root;
    public GameManager GameManager;
    public SceneLoadManager Loader;
    public LoadingScreenController Loading;
    public PlayableDirector LoadingDirector;
    public UIManager UI;
    public Camera SceneCamera;
    public Camera UICamera;
    public GameObject PauseMenuObject;
    public UIPauseMenuOption PauseMenu;
    public LevelProgressController Progress;
    public DeathScreen DeathScreen;
    public DialogueManager Dialogue;
    public GameObject BlackScreen;
    public RectTransform ArrowLeft, ArrowRight, SwipeLeft, SwipeRight, PauseButton, Skip, NoWorldLeft, NoWorldRight;
    public Slider RotationSlider;
    public WorldRotationSliderHandler SliderHandler;
    /// <summary>
    /// Created along with the harness, but it only joins GameEventManager in BuildMain's Listen
    /// call, after EngineTest has reset the event bus.
    /// </summary>
    public readonly GameEventRecorder Events = new GameEventRecorder();
    /// <summary>
    /// Read by BuildMain when MAIN loads, so Build sets it before LoadScene.
    /// </summary>
    private bool desktopInput;

    /// <summary>
    /// These read through the loader on every access, so after a level change they return the new
    /// level's objects.
    /// </summary>
    public GameObject CurrentScene => Loader.CurrentScene;
    public LevelManager Level => Loader.CurrentScene.GetComponent<LevelManager>();
    public PlayerController Player => Loader.CurrentScenePlayerController;

    public static GameSceneHarness Start(Ambient ambient, int levelIndex, Action<GameObject> buildLevel = null, bool desktopInput = false)
    {
        GameSceneHarness game = Build(ambient, levelIndex, buildLevel, desktopInput);
        game.Load();
        return game;
    }

    /// <summary>
    /// Sets CONFIG, initializes the save (the boot chain did), registers the scenes and loads MAIN;
    /// desktopInput places a DesktopInputManager in MAIN (keyboard axes) instead of the mobile one.
    /// </summary>
    public static GameSceneHarness Build(Ambient ambient, int levelIndex, Action<GameObject> buildLevel = null, bool desktopInput = false)
    {
        // The ambient and level index in CONFIG tell the loaded game which level to open, so they
        // are written before MAIN is built.
        ScriptableObjectsCache.CONFIG.ambient = ambient;
        ScriptableObjectsCache.CONFIG.levelIndex = levelIndex;
        ScriptableObjectsCache.SAVE.InitializeData();
        GameSceneHarness game = new GameSceneHarness();
        game.desktopInput = desktopInput;
        // Each lambda captures its own scene name and the caller's builder; a level is built only
        // when EngineHost loads that scene.
        foreach (AmbientSceneData scene in AmbientsDataUtils.LoadAmbientsData(ambient).scenes)
        {
            string name = scene.name;
            EngineHost.RegisterScene(name, () => BuildLevel(name, buildLevel));
        }
        // The scenes the game can switch to when leaving a level are registered as bare roots, so
        // a load of any of them finds a registration.
        foreach (string name in new[] { SceneNames.MAIN_MENU, SceneNames.GAME_OVER, SceneNames.DEMO_END_CINEMATIC, SceneNames.FINAL_SCENE })
        {
            EngineHost.RegisterScene(name, () => new GameObject(name));
        }
        // Registered as a bound method, so BuildMain writes into this harness instance.
        EngineHost.RegisterScene(SceneNames.MAIN, game.BuildMain);
        EngineHost.LoadScene(SceneNames.MAIN);
        EngineHost.Frame();
        return game;
    }

    /// <summary>
    /// Registers the ambient's level scenes as Build does, and a scene (e.g. the "RenderSolution"
    /// editing scene) holding a T object, added first so it starts first, then what MAIN holds;
    /// wire links T to MAIN's parts before Awake. Loads nothing.
    /// </summary>
    public static GameSceneHarness RegisterMainAs<T>(string sceneName, Ambient ambient, Action<GameSceneHarness, T> wire) where T : Component
    {
        // Unlike Build, CONFIG is left untouched and nothing is loaded; the caller loads sceneName
        // itself.
        ScriptableObjectsCache.SAVE.InitializeData();
        GameSceneHarness game = new GameSceneHarness();
        foreach (AmbientSceneData scene in AmbientsDataUtils.LoadAmbientsData(ambient).scenes)
        {
            string name = scene.name;
            EngineHost.RegisterScene(name, () => BuildLevel(name, null));
        }
        EngineHost.RegisterScene(sceneName, () =>
        {
            T own = new GameObject(sceneName).AddComponent<T>();
            game.BuildMain();
            // wire runs after BuildMain, so every harness field it reads is already filled in.
            wire(game, own);
        });
        return game;
    }

    /// <summary>The loading timeline's part: LoadScreenReady, then START_GAME once RESUME_LOADING came.</summary>
    public void Load()
    {
        Loading.LoadScreenReady();
        // The recorder counts RESUME_LOADING because BuildMain registered it. If it does not
        // arrive within 10 s of game time, RunUntil throws a TimeoutException.
        RunUntil(() => Events.Count(GameEvent.RESUME_LOADING) > 0, 10f);
        // The loading director plays an empty timeline that sends nothing, so START_GAME is
        // dispatched by hand; three frames let the game react.
        GameEventManager.Instance.DispatchEvent(GameEvent.START_GAME);
        EngineHost.Frames(3);
    }

    /// <summary>Runs frames until the condition holds; fails after the given game time.</summary>
    public static void RunUntil(Func<bool> condition, float seconds, float deltaTime = 1f / 30f)
    {
        // t counts game time in deltaTime steps, and the condition is checked before every frame,
        // so a condition that already holds runs no frame. For example, 10 s at 1/30 s allow a
        // little over 300 frames, and the exception comes once t passes 10.
        for (float t = 0f; !condition(); t += deltaTime)
        {
            if (t > seconds)
            {
                throw new TimeoutException("condition not reached within " + seconds + " s");
            }
            EngineHost.Frame(deltaTime);
        }
    }

    public Vector2 ScreenOf(RectTransform rect)
    {
        // UI areas are projected through the UI camera, which faces the canvas placed at x = 100.
        return UICamera.WorldToScreenPoint(rect.position);
    }

    public Vector2 ScreenOfWorld(Vector3 position)
    {
        // Level positions go through the orthographic scene camera at z = -13.
        return SceneCamera.WorldToScreenPoint(position);
    }

    public static Touch Finger(int id, Vector2 position)
    {
        // Always the Began phase; callers send a finger for a single frame and then clear touches,
        // so every touch reads as a fresh press.
        return new Touch { fingerId = id, position = position, phase = TouchPhase.Began };
    }

    // ---- level scenes ----

    private static void BuildLevel(string name, Action<GameObject> buildLevel)
    {
        GameObject root = new GameObject(name);
        LevelManager levelManager = root.AddComponent<LevelManager>();
        GameObject towersObject = Child(root, "TowerManager");
        TowerManager towers = towersObject.AddComponent<TowerManager>();
        // The feedback template stays inactive and is handed to the TowerManager through its
        // field.
        GameObject feedback = Child(towersObject, "TowerFeedbackPrefab");
        feedback.SetActive(false);
        Set(towers, "feedbackPrefab", feedback.AddComponent<TowerFeedback>());
        GameObject deathFeedback = Child(root, "DeathFeedback");
        // DeathFeedback's feedback field points at a child object named Marker.
        Set(deathFeedback.AddComponent<DeathFeedback>(), "feedback", Child(deathFeedback, "Marker"));
        // Grid (0, 1) is world (0, 0.5), just above the default floor, whose top row is 0.
        PlayerController player = AddPlayer(root, 0, 1);
        // The level's actors are exactly the TowerManager and the player.
        levelManager.levelActors = new List<LevelActor> { towers, player };
        // A caller's builder replaces the default floor completely, so it must lay its own ground.
        if (buildLevel != null)
        {
            buildLevel(root);
        }
        else
        {
            Floor(root, -4, 4);
        }
    }

    /// <summary>A player (body collider and Rigidbody2D for triggers and taps, PlayerController, Model child with Animator and AnimationEventHandler) at a grid cell.</summary>
    public static PlayerController AddPlayer(GameObject level, int col, int row)
    {
        GameObject body = Child(level, "Player");
        body.tag = "Player";
        body.layer = LayerMask.NameToLayer("Player");
        body.transform.position = new Vector3(col * TILE, row * TILE, 0f);
        BoxCollider2D bodyCollider = body.AddComponent<BoxCollider2D>();
        // 0.4 wide and 0.9 tall, centred 0.25 above the pivot: the collider spans local y -0.2 to
        // 0.7, which is why a tap 0.5 above the player lands on it.
        bodyCollider.size = new Vector2(0.4f, 0.9f);
        bodyCollider.offset = new Vector2(0f, 0.25f);
        body.AddComponent<Rigidbody2D>();
        GameObject model = Child(body, "Model");
        model.AddComponent<Animator>();
        model.AddComponent<AnimationEventHandler>();
        PlayerController player = body.AddComponent<PlayerController>();
        Set(player, "playerModel", model);
        return player;
    }

    /// <summary>A box-collider tower column at grid column col filling rows r0 to r1 (world y = row * 0.5).</summary>
    public static TowerBehaviour Tower(GameObject level, int col, int r0, int r1)
    {
        GameObject tower = Child(level, "Tower" + col + "_" + r0);
        tower.layer = LayerMask.NameToLayer("Tower");
        // Centred between the two rows, with a height covering both ends. For example, rows -4 to
        // 0 give centre y = (-4 + 0) * 0.5 / 2 = -1 and height 5 * 0.5 = 2.5, so the column spans
        // -2.25 to 0.25.
        tower.transform.position = new Vector3(col * TILE, (r0 + r1) * TILE / 2f, 0f);
        tower.AddComponent<BoxCollider2D>().size = new Vector2(TILE, (r1 - r0 + 1) * TILE);
        Child(tower, "Sprite").AddComponent<SpriteRenderer>();
        return tower.AddComponent<TowerBehaviour>();
    }

    /// <summary>Towers from column c0 to c1, rows -4 to 0: the player stands on row 1.</summary>
    public static void Floor(GameObject level, int c0, int c1)
    {
        // Inclusive at both ends: Floor(level, -4, 4) lays nine columns.
        for (int c = c0; c <= c1; c++)
        {
            Tower(level, c, -4, 0);
        }
    }

    // ---- MAIN scene ----

    private void BuildMain()
    {
        // The harness adds an input manager only when desktopInput is set.
        if (desktopInput)
        {
            new GameObject("InputManager").AddComponent<DesktopInputManager>();
        }
        Root = new GameObject("GameManager");
        GameObject prefabs = Child(Root, "Prefabs");
        // Prefabs is inactive, so the particle and knob templates placed under it stay inert.
        prefabs.SetActive(false);
        GameObject particles = Child(prefabs, "FrameParticles");
        particles.AddComponent<ParticleSystem>();

        // Cameras: the scene camera (MainCamera) looks at the level plane; the UI camera at a canvas
        // placed away from the level.
        SceneRenderer sceneRenderer = Child(Root, "SceneRenderer").AddComponent<SceneRenderer>();
        GameObject sceneCameraObject = Child(sceneRenderer.gameObject, "SceneCamera");
        // The MainCamera tag lets Camera.main find it; it sits 13 units in front of the level
        // plane.
        sceneCameraObject.tag = "MainCamera";
        sceneCameraObject.transform.position = new Vector3(0f, 0f, -13f);
        SceneCamera = sceneCameraObject.AddComponent<Camera>();
        SceneCamera.orthographic = true;
        Set(sceneRenderer, "sceneCamera", SceneCamera);
        Set(sceneRenderer, "forwardCamera", Child(sceneCameraObject, "ForwardCamera").AddComponent<Camera>());
        ScreenFlash flash = sceneCameraObject.AddComponent<ScreenFlash>();
        flash.screenFlashMaterial = new Material((Shader)null);
        Set(sceneRenderer, "screenFlash", flash);
        // SceneRenderer's private bounds field has its own type. An instance is made through a
        // non-public constructor, its limits are set to -100 and 100 on both axes, and the object
        // is written back. If the type is a struct, the fields are set on the boxed copy, which
        // SetValue then stores whole.
        FieldInfo boundsField = typeof(SceneRenderer).GetField("bounds", BindingFlags.Instance | BindingFlags.NonPublic);
        object bounds = Activator.CreateInstance(boundsField.FieldType, true);
        foreach (string limit in new[] { "XMin", "YMin" })
        {
            boundsField.FieldType.GetField(limit).SetValue(bounds, -100f);
        }
        foreach (string limit in new[] { "XMax", "YMax" })
        {
            boundsField.FieldType.GetField(limit).SetValue(bounds, 100f);
        }
        boundsField.SetValue(sceneRenderer, bounds);

        GameObject uiCameraObject = Child(Root, "UICamera");
        // At x = 100 and z = -10 it faces the canvas that BuildUI places at x = 100.
        uiCameraObject.transform.position = new Vector3(100f, 0f, -10f);
        UICamera = uiCameraObject.AddComponent<Camera>();
        UICamera.orthographic = true;

        AmbientVisualConfiguration visuals = new AmbientVisualConfiguration
        {
            backgroundFarMaterial = new Material((Shader)null),
            frameParticleSystem = particles,
            frameButtonsMainColor = Color.green,
            frameButtonsGlowColor = Color.yellow
        };

        GameManager = Root.AddComponent<GameManager>();
        // Passed as a one-element array holding the single visual configuration.
        Set(GameManager, "ambientVisualConfiguration", new[] { visuals });
        BlackScreen = Child(Root, "BlackScreenTransition");
        BlackScreen.AddComponent<SpriteRenderer>();
        // The black screen starts inactive.
        BlackScreen.SetActive(false);
        Set(GameManager, "blackScreenTransition", BlackScreen);

        Loader = Root.AddComponent<SceneLoadManager>();
        Loader.OnFinishedChangingLevel = new UnityEvent();
        LevelTransitionSettingsObject settings = ScriptableObject.CreateInstance<LevelTransitionSettingsObject>();
        // Linear 0 to 1 curves make every level-transition movement proportional to elapsed time.
        settings.levelTranslationCurveX = AnimationCurve.Linear(0f, 0f, 1f, 1f);
        settings.levelTranslationCurveY = AnimationCurve.Linear(0f, 0f, 1f, 1f);
        settings.levelTranslationCurveZ = AnimationCurve.Linear(0f, 0f, 1f, 1f);
        settings.bgRotationCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
        settings.bgTranslationCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
        Set(Loader, "levelTransitionSettings", settings);
        Set(Loader, "gameConfiguration", ScriptableObjectsCache.CONFIG);
        Set(Loader, "usedMaterial", new[] { new Material((Shader)null) });
        // Two background slots, each with a Far child whose BackgroundBehaviour shares the
        // transition settings.
        Transform[] backgrounds = new Transform[2];
        for (int i = 0; i < 2; i++)
        {
            GameObject slot = Child(Root, "Background" + i);
            GameObject far = Child(slot, "Far");
            far.AddComponent<MeshRenderer>();
            Set(far.AddComponent<BackgroundBehaviour>(), "settings", settings);
            backgrounds[i] = slot.transform;
        }
        Set(Loader, "backgrounds", backgrounds);
        GameObject snapshotObject = Child(Root, "LevelSnapshot");
        LevelSnapshot snapshot = snapshotObject.AddComponent<LevelSnapshot>();
        snapshot.backgroundCamera = Child(snapshotObject, "BackgroundCamera").AddComponent<Camera>();
        snapshot.BackgroundRenderers = new Renderer[]
        {
            Child(snapshotObject, "Snapshot0").AddComponent<MeshRenderer>(),
            Child(snapshotObject, "Snapshot1").AddComponent<MeshRenderer>()
        };
        Set(Loader, "levelSnapshot", snapshot);
        Set(Loader, "snapshotRenderer", Child(Root, "SnapshotSprite").AddComponent<SpriteRenderer>());
        Set(Loader, "snapshotCamera", Child(Root, "SnapshotCamera").AddComponent<Camera>());

        GameObject loadingObject = Child(Root, "LoadingScreen");
        Loading = loadingObject.AddComponent<LoadingScreenController>();
        LoadingDirector = loadingObject.AddComponent<PlayableDirector>();
        LoadingDirector.playableAsset = ScriptableObject.CreateInstance<TimelineAsset>();
        LoadingDirector.Play();
        Set(Loading, "director", LoadingDirector);
        Set(Loading, "hideImagesTween", PotaTween.Create(Child(loadingObject, "Images")));

        // Order matters: BuildDeathScreen uses SceneCamera and Loader set above, and BuildDialogue
        // finds the UI root and uses Skip, both made by BuildUI.
        BuildUI();
        BuildDeathScreen();
        BuildDialogue();
        // Registered at the end of the MAIN build, so recording starts with this scene's load;
        // nothing dispatched before that is counted.
        Events.Listen(GameEvent.RESUME_LOADING, GameEvent.START_GAME, GameEvent.ENTER_TRANSITION, GameEvent.EXIT_TRANSITION,
            SceneEvent.FINISHED_NEXT_LEVEL_LOAD, SceneEvent.RESET_LEVEL, PlayerEvent.PLAYER_DEATH, PlayerEvent.PLAYER_WAKE_UP,
            InputEvent.ON_PAUSE, GameEvent.ENTER_PAUSE, GameEvent.EXIT_PAUSE);
    }

    private void BuildUI()
    {
        // A world-space canvas of 10 by 17 units centred at x = 100 and drawn by the UI camera.
        GameObject ui = RectChild(Root, "UI", Vector2.zero, new Vector2(10f, 17f));
        ui.transform.position = new Vector3(100f, 0f, 0f);
        Canvas canvas = ui.AddComponent<Canvas>();
        canvas.renderMode = RenderMode.WorldSpace;
        canvas.worldCamera = UICamera;
        UI = ui.AddComponent<UIManager>();
        Set(UI, "uiCamera", UICamera);

        // The left frame is at canvas y = -8 and the right at y = 8, the same sides as the left
        // and right areas below.
        GameObject frameLeft = RectChild(ui, "FrameLeft", new Vector2(0f, -8f), Vector2.one);
        GameObject frameRight = RectChild(ui, "FrameRight", new Vector2(0f, 8f), Vector2.one);
        frameLeft.AddComponent<Image>();
        frameRight.AddComponent<Image>();
        UIFramesController frames = ui.AddComponent<UIFramesController>();
        Set(frames, "leftFrame", (RectTransform)frameLeft.transform);
        Set(frames, "rightFrame", (RectTransform)frameRight.transform);
        // A one-second linear animation for the frames.
        Set(frames, "curve", AnimationCurve.Linear(0f, 0f, 1f, 1f));
        Set(frames, "duration", 1f);
        Set(frames, "offSet", 1f);
        Set(UI, "frameLeft", frameLeft);
        Set(UI, "frameRight", frameRight);
        Set(UI, "frameLeftInputArea", (RectTransform)frameLeft.transform);
        Set(UI, "particleLeft", Child(frameLeft, "Particles").AddComponent<ParticleSystem>());
        Set(UI, "particleRight", Child(frameRight, "Particles").AddComponent<ParticleSystem>());
        Set(UI, "blackGradientLeft", Child(frameLeft, "Gradient").AddComponent<Image>());
        Set(UI, "blackGradientRight", Child(frameRight, "Gradient").AddComponent<Image>());
        // Empty arrays, so nothing is done for middle-ground sprites.
        Set(UI, "middleGround", new SpriteRenderer[0]);
        Set(UI, "middleGroundFade", new SpriteRenderer[0]);

        // Areas in canvas coordinates; the canvas turns -90° in portrait, ScreenOf gives their centres.
        ArrowLeft = Area(ui, "ArrowLeft", -3f, -6f, true);
        ArrowRight = Area(ui, "ArrowRight", -3f, 6f, true);
        SwipeLeft = Area(ui, "SwipeLeft", 0f, -6f, true);
        SwipeRight = Area(ui, "SwipeRight", 0f, 6f, true);
        // Only SwipeLeft gets a TweenAlphaBehaviour, and its show and hide callbacks get empty
        // events.
        SwipeLeft.gameObject.AddComponent<TweenAlphaBehaviour>();
        Set(SwipeLeft.GetComponent<TweenAlphaBehaviour>(), "showCallback", new UnityEvent());
        Set(SwipeLeft.GetComponent<TweenAlphaBehaviour>(), "hideCallback", new UnityEvent());
        // The pause and skip areas have no Animator; Skip also serves as the dialogue's skip
        // button.
        PauseButton = Area(ui, "PauseButton", 4f, 0f, false);
        Button pause = PauseButton.gameObject.AddComponent<Button>();
        Skip = Area(ui, "Skip", -4f, 0f, false);
        NoWorldLeft = Area(ui, "NoWorldLeft", 2f, -7f, false);
        NoWorldRight = Area(ui, "NoWorldRight", 2f, 7f, false);
        Set(UI, "arrowLeft", ArrowLeft.gameObject);
        Set(UI, "arrowRight", ArrowRight.gameObject);
        Set(UI, "swipeLeft", SwipeLeft.gameObject);
        Set(UI, "swipeRight", SwipeRight.gameObject);
        Set(UI, "arrowLeftLit", Child(ArrowLeft.gameObject, "Lit").AddComponent<Image>());
        Set(UI, "arrowLeftGlow", Child(ArrowLeft.gameObject, "Glow").AddComponent<Image>());
        Set(UI, "arrowRightLit", Child(ArrowRight.gameObject, "Lit").AddComponent<Image>());
        Set(UI, "arrowRightGlow", Child(ArrowRight.gameObject, "Glow").AddComponent<Image>());
        Set(UI, "swipeLeftLit", Child(SwipeLeft.gameObject, "Lit").AddComponent<Image>());
        Set(UI, "swipeLeftGlow", Child(SwipeLeft.gameObject, "Glow").AddComponent<Image>());
        Set(UI, "pauseButton", pause);
        Set(UI, "noWorldInputAreaLeft", NoWorldLeft.gameObject);
        Set(UI, "noWorldInputAreaRight", NoWorldRight.gameObject);
        Set(UI, "skipRectTransform", Skip);
        Set(UI, "bossLifeBar", Child(ui, "BossLifeBar").AddComponent<Animator>());
        Set(UI, "lanternScreen", Child(ui, "LanternScreen"));
        foreach (string screen in new[] { "blackScreen", "whiteScreen" })
        {
            // The black and white screens start inactive and are stored as their Image components.
            GameObject image = Child(ui, screen);
            image.SetActive(false);
            Set(UI, screen, image.AddComponent<Image>());
        }

        GameObject sliderContainer = RectChild(ui, "SliderContainer", new Vector2(3f, 0f), Vector2.one);
        GameObject sliderObject = RectChild(sliderContainer, "Slider", Vector2.zero, new Vector2(1f, 4f));
        RotationSlider = sliderObject.AddComponent<Slider>();
        // The drag handler stays active while the slider is hidden (UpdateFrameSprites colours it).
        GameObject handle = RectChild(ui, "SliderDragHandler", new Vector2(3f, 0f), Vector2.one);
        handle.AddComponent<Image>();
        SliderHandler = handle.AddComponent<WorldRotationSliderHandler>();
        Set(SliderHandler, "slider", RotationSlider);
        Set(UI, "worldRotationSliderContainer", sliderContainer);
        Set(UI, "worldRotationSlider", RotationSlider);
        Set(UI, "worldRotationSliderHandler", SliderHandler);

        BuildPauseMenu(ui);
    }

    private void BuildPauseMenu(GameObject ui)
    {
        PauseMenuObject = RectChild(ui, "PauseMenu", Vector2.zero, Vector2.one);
        // The menu starts closed.
        PauseMenuObject.SetActive(false);
        PauseMenu = PauseMenuObject.AddComponent<UIPauseMenuOption>();
        Set(UI, "pauseMenu", PauseMenuObject);
        Set(PauseMenu, "sceneManager", Loader);
        Set(PauseMenu, "levelNameText", Child(PauseMenuObject, "LevelName").AddComponent<TextMeshProUGUI>());
        Set(PauseMenu, "levelNumberText", Child(PauseMenuObject, "LevelNumber").AddComponent<TextMeshProUGUI>());
        Set(PauseMenu, "ambientNameText", Child(PauseMenuObject, "AmbientName").AddComponent<TextMeshProUGUI>());
        foreach (string animator in new[] { "titleAnimator", "pauseAnimator", "optionsAnimator", "backButtonAnimator", "optionButtonAnimator" })
        {
            Set(PauseMenu, animator, Child(PauseMenuObject, animator).AddComponent<Animator>());
        }
        GameObject whitePanel = Child(PauseMenuObject, "WhitePanel");
        whitePanel.AddComponent<Image>();
        whitePanel.SetActive(false);
        Set(PauseMenu, "whitePanel", whitePanel);

        // As the scene wires the menu: back resumes and closes it, back to menu leaves the level.
        PauseMenu.ContinueGame = new UnityEvent();
        // UnityEvent listeners run in the order they were added: the game resumes first, then the
        // menu closes and the pause button reappears.
        PauseMenu.ContinueGame.AddListener(GameManager.ResumeGame);
        PauseMenu.ContinueGame.AddListener(() => PauseMenuObject.SetActive(false));
        PauseMenu.ContinueGame.AddListener(() => PauseButton.gameObject.SetActive(true));
        PauseMenu.BackToMenu = new UnityEvent();
        PauseMenu.BackToMenu.AddListener(GameManager.GoToMainMenu);

        GameObject progressPanel = RectChild(PauseMenuObject, "LevelProgress", Vector2.zero, new Vector2(4f, 1f));
        Set(PauseMenu, "levelProgressPanel", progressPanel);
        Progress = progressPanel.AddComponent<LevelProgressController>();
        // The knob templates live under the inactive Prefabs object.
        GameObject knob = RectChild(Root.transform.Find("Prefabs").gameObject, "Knob", Vector2.zero, Vector2.one);
        knob.AddComponent<Image>();
        knob.AddComponent<Animator>();
        Set(Progress, "knobPrefab", knob);
        Set(Progress, "knobSlotPrefab", RectChild(Root.transform.Find("Prefabs").gameObject, "KnobSlot", Vector2.zero, Vector2.one));
        Set(Progress, "knobsPanel", (RectTransform)RectChild(progressPanel, "Knobs", Vector2.zero, new Vector2(4f, 1f)).transform);
        Set(Progress, "arrow", (RectTransform)RectChild(progressPanel, "Arrow", Vector2.zero, Vector2.one).transform);
        Set(Progress, "sceneManager", Loader);
    }

    private void BuildDeathScreen()
    {
        GameObject deathObject = Child(Root, "DeathScreen");
        DeathScreen = deathObject.AddComponent<DeathScreen>();
        // The loader gets the death screen's GameObject, while the DeathScreen component gets the
        // scene camera's transform.
        Set(Loader, "deathScreen", deathObject);
        Set(DeathScreen, "camera", SceneCamera.transform);
        Set(DeathScreen, "luciosRender", Child(deathObject, "Render").AddComponent<RawImage>());
        GameObject content = Child(deathObject, "Content");
        content.AddComponent<Image>();
        Set(DeathScreen, "content", content);
        // Each part is an inactive Image object, assigned to the DeathScreen field of the same
        // name.
        foreach (string part in new[] { "jerry", "text", "blackFade", "ground", "whiteScreen", "tetragonLogo" })
        {
            GameObject partObject = Child(deathObject, part);
            partObject.AddComponent<Image>();
            partObject.SetActive(false);
            Set(DeathScreen, part, partObject);
        }
    }

    private void BuildDialogue()
    {
        // Found under the UI root by name, so BuildUI must already have run.
        GameObject dialogueObject = RectChild(Root.transform.Find("UI").gameObject, "Dialogue", Vector2.zero, Vector2.one);
        dialogueObject.SetActive(false); // Awake makes the bars' tweens: fields first, as the scene has them
        Dialogue = dialogueObject.AddComponent<DialogueManager>();
        Dialogue.dialoguePanel = Child(dialogueObject, "DialoguePanel");
        Dialogue.blinkingDarkPanel = Child(dialogueObject, "BlinkingDarkPanel");
        Dialogue.skipButton = Skip.gameObject;
        // Laid out at y = 3 and -3; DialogueTests expects them at 203 and -203 after Start.
        Dialogue.blackBarTop = RectChild(dialogueObject, "BlackBarTop", new Vector2(0f, 3f), Vector2.one);
        Dialogue.blackBarBottom = RectChild(dialogueObject, "BlackBarBottom", new Vector2(0f, -3f), Vector2.one);
        Dialogue.textObject = Child(dialogueObject, "Text");
        Dialogue.textObject.AddComponent<TextMeshProUGUI>();
        Dialogue.GetLanternScreen = Child(dialogueObject, "GetLanternScreen");
        Dialogue.GetPendantScreen = Child(dialogueObject, "GetPendantScreen");
        Set(GameManager, "dialogueManager", Dialogue);
        // Activating the object runs Awake with every field already assigned.
        dialogueObject.SetActive(true);
    }

    // ---- helpers ----

    public static GameObject Child(GameObject parent, string name)
    {
        GameObject child = new GameObject(name);
        // A null parent leaves the object as a scene root.
        child.transform.SetParent(parent != null ? parent.transform : null, false);
        return child;
    }

    /// <summary>A child of parent placed at a world position.</summary>
    public static GameObject Child(GameObject parent, string name, Vector3 position)
    {
        GameObject child = Child(parent, name);
        child.transform.position = position;
        return child;
    }

    private static GameObject RectChild(GameObject parent, string name, Vector2 position, Vector2 size)
    {
        // Created with a RectTransform. SetParent with worldPositionStays false keeps the local
        // layout before size and anchored position are applied.
        GameObject child = new GameObject(name, typeof(RectTransform));
        child.transform.SetParent(parent.transform, false);
        RectTransform rect = (RectTransform)child.transform;
        rect.sizeDelta = size;
        rect.anchoredPosition = position;
        return child;
    }

    private static RectTransform Area(GameObject ui, string name, float x, float y, bool animated)
    {
        // Every area is a 1 by 1 Image at (x, y); animated areas also get an Animator.
        GameObject area = RectChild(ui, name, new Vector2(x, y), Vector2.one);
        area.AddComponent<Image>();
        if (animated)
        {
            area.AddComponent<Animator>();
        }
        return (RectTransform)area.transform;
    }

    private static void Set(object target, string field, object value)
    {
        FieldInfo info = null;
        // Walks up the base types because Type.GetField does not return private fields declared in
        // a base class; that lets it set fields a component inherits. A name found nowhere leaves
        // info null, and SetValue then throws.
        for (Type type = target.GetType(); info == null && type != null; type = type.BaseType)
        {
            info = type.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
        }
        info.SetValue(target, value);
    }
}

/// <summary>Records the game events it listens to, in order, with their arguments.</summary>
public sealed class GameEventRecorder : IGameEventListener
{
    /// <summary>
    /// Each event with its argument, in the order they arrive.
    /// </summary>
    public readonly List<KeyValuePair<Enum, object>> Received = new List<KeyValuePair<Enum, object>>();

    public void Listen(params Enum[] events)
    {
        // One registration covers all the given events.
        GameEventManager.Instance.RegisterListener(events, this);
    }

    public int Count(Enum gameEvent)
    {
        // Keys are compared with EnumUtils.IsEquals, so the enum type matters as well as the
        // value.
        return Received.FindAll(e => EnumUtils.IsEquals(e.Key, gameEvent)).Count;
    }

    public void Register()
    {
    }

    public void Unregister()
    {
    }

    public bool IsListening()
    {
        // Always listening, so every event it is registered for gets recorded.
        return true;
    }

    public void OnEvent(Enum gameEvent, object sender = null)
    {
        Received.Add(new KeyValuePair<Enum, object>(gameEvent, sender));
    }
}
