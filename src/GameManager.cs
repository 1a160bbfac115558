/*
 * Sits between player input, the global event bus and the loaded level scenes, and drives level
 * flow, save progress, power-ups, analytics and ambient audio. Awake caches the save and
 * configuration objects, registers for the events listed in eventsToRegister and builds the state
 * machine, which Start then starts. Real and fake input both pass through inputFilter before
 * reaching the state machine, and events can replace or edit that filter. OnEvent advances
 * gameConfiguration's ambient and level index, writes progress to the save object and asks the
 * SceneLoadManager to load or reset scenes. A level only begins once START_GAME has set
 * ambientAlreadyInitialized, after which each finished scene load calls LevelStart.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;


/// <summary>
/// Interfaces the player with the world by sending the command to the player or perform the gameplay event for the tower.
/// </summary>
public class GameManager : MonoBehaviour, IGameEventListener, IGame
{
    #region Fields
    /// <summary>
    /// Copied from the serialized levelEditMode in Awake; when true, the player and tower getters
    /// return the objects found in Start instead of those of the loaded scene.
    /// </summary>
    public static bool LEVEL_EDIT_MODE = false;
    /// <summary>
    /// Taken from the configuration's PortraitMode in Awake.
    /// </summary>
    public static bool IS_PORTRAIT_MODE = true;

    /// <summary>
    /// Replaced in Awake by the cached configuration object, so any value assigned in the inspector
    /// is discarded.
    /// </summary>
    public GameConfigurationObject gameConfiguration;
    private SaveObject save;
    [SerializeField]
    private DialogueManager dialogueManager;
    [SerializeField]
    public bool levelEditMode;
    [SerializeField]
    AmbientVisualConfiguration[] ambientVisualConfiguration;
    [SerializeField]
    private GameObject blackScreenTransition;

    public LevelManager CurrentLevelManager
    {
        get
        {
            return currentLevelManager;
        }
    }

    private SceneLoadManager sceneLoadManager;

    private TetragonStateMachine<IGame> stateMachine;

    private int worldRotationDirection = 1;
    /// <summary>
    /// True until the first LevelStart plays the ambience, so later level starts leave the audio
    /// alone.
    /// </summary>
    private bool updateAmbience = true;
    private bool currentRotationValid = false;
    /// <summary>
    /// Tween progress (0 to 1) reported at the previous rotation update, used to turn absolute
    /// progress into per-frame deltas.
    /// </summary>
    private float lastFloatValue = 0.0f;
    /// <summary>
    /// Set by ON_FOCUS and cleared by ON_LOSE_FOCUS; it stays null when nothing has focus.
    /// </summary>
    IFocusableObject iFocusableObject = null;

    float currentArtificialRotationAngle = 0.0f;

    /// <summary>
    /// Gates OnLevelLoaded: scenes that finish loading before START_GAME do not begin their level.
    /// </summary>
    public bool ambientAlreadyInitialized = false;

    public bool GoHidden;
    public bool GoMain;

    private PotaTween potaTween;
    private PlayerController playerController;
    private TowerManager towerManager;
    private LevelManager currentLevelManager;
    /// <summary>
    /// Holds the world rotation from before entering a hidden level; reset to default after it is
    /// restored on return.
    /// </summary>
    private MathResources.Matrix2x2 previousLevelRotation;

    /// <summary>
    /// Each of these is routed to OnEvent; Register and Unregister use this same array, so an event
    /// added here is subscribed and released together.
    /// </summary>
    private Enum[] eventsToRegister = new Enum[]
    {
        RotationEvent.WORLD_ROTATION_MATRIX_UPDATED,
        GameEvent.START_GAME_LOAD,
        GameEvent.LOAD_NEXT_AMBIENT,
        SceneEvent.RESET_LEVEL,
        SceneEvent.LOAD_NEXT_LEVEL,
        SceneEvent.START_LEVEL_TRANSITION,
        FocusableEvent.ON_FOCUS,
        FocusableEvent.ON_LOSE_FOCUS,
        InputEvent.SET_INPUT_FILTER,
        InputEvent.ADD_TO_INPUT_FILTER,
        InputEvent.REMOVE_FROM_INPUT_FILTER,
        LevelEvent.COLLECT_GEM,
        PlayerEvent.PLAYER_DEATH,
        DialogueEvents.DIALOGUE_FINISH,
        DialogueEvents.DIALOGUE_START,
        CutsceneEvent.CUTSCENE_START,
        CutsceneEvent.CUTSCENE_FINISH,        
        PowerUpEvent.GET_SUPERJUMP,
        LevelEvent.ACTIVATE_HIDDEN_LEVEL,
        LevelEvent.ACTIVATE_MAIN_LEVEL,
        PowerUpEvent.GET_LANTERN,
        GameEvent.START_GAME,
        LevelEvent.RECORD_TIME,
        GameEvent.FAKE_INPUT_PLAYER_MOVE_FINISH
    };

    /// <summary>
    /// Used to filter input commands in level sequences for example.
    /// </summary>
    InputCommand[] inputFilter = new InputCommand[] { };

    #endregion Fields

    #region Unity Methods

    private void Awake()
    {
        // Both cached objects must be read before Register and SetAmbient, which rely on
        // gameConfiguration.
        save = ScriptableObjectsCache.SAVE;
        gameConfiguration = ScriptableObjectsCache.CONFIG;
        AudioManager.Instance.Initialize();
        TetragonInput.Instance.Initialize();
        // SceneLoadManager has to sit on the same GameObject; every scene load and reset goes
        // through it.
        sceneLoadManager = GetComponent<SceneLoadManager>();
        // Each finished level change calls OnLevelLoaded, which starts the level only after the
        // game has started.
        sceneLoadManager.OnFinishedChangingLevel.AddListener(OnLevelLoaded);
        DirectionOperations.SetWorldRotationMatrix(DirectionOperations.DOWN_MATRIX);

        Register();
        sceneLoadManager.SetAmbient(gameConfiguration.ambient);
        IS_PORTRAIT_MODE = gameConfiguration.PortraitMode;
        LEVEL_EDIT_MODE = levelEditMode;

        inputFilter = InputCommandUtils.GetFilter(new InputCommand[0], true);

        // The machine begins in the idle state but receives no updates or input until StartMachine
        // runs in Start.
        stateMachine = new TetragonStateMachine<IGame>(this, new GameIdleState<IGame>());
    }

    private void Start()
    {
        // Input is hooked up in Start, after Awake has built the state machine and the filter that
        // FilterInputCommand reads.
        TetragonInput.Instance.RegisterInputCommand(OnInputCommand);
        TetragonInput.Instance.RegisterFakeInputCommand(OnFakeInputCommand);
        stateMachine.StartMachine();
        // These scene-wide lookups are the references handed out in level edit mode.
        playerController = FindObjectOfType<PlayerController>();
        towerManager = FindObjectOfType<TowerManager>();
        potaTween = PotaTween.Create(gameObject);

        if (levelEditMode)
        {
            // In level edit mode the scene is already present, so its objects are activated here
            // and the player and tower begin their level actions once that finishes.
            StartCoroutine(ManualGameObjectActivator.StartSyncronousGameObjectsManualActivation(sceneLoadManager.CurrentScene, delegate ()
            {
                playerController.BeginLevelAction();
                towerManager.BeginLevelAction();
            }));
        }
        PlayAmbience();

        if (TetragonDebugTools.active == true)
        {
            SceneManager.LoadSceneAsync(TetragonConstants.TextConstants.DEBUG_SCENE, LoadSceneMode.Additive);
        }
    }

    private void FixedUpdate()
    {
        stateMachine.FixedUpdate();
    }

    private void Update()
    {
        // Each flag is cleared before acting so that one set triggers exactly one transition.
        if (GoHidden)
        {
            GoHidden = false;
            ActivateHiddenLevel();
        }
        if (GoMain)
        {
            GoMain = false;
            ActivateMainLevelFromHiddenLevel();
        }
    }

    /// <summary>
    /// Fades the black overlay from transparent to opaque over 1.5 s and, after the same delay,
    /// swaps to the hidden level while the screen is fully black.
    /// </summary>
    public void ActivateHiddenLevel()
    {
        blackScreenTransition.SetActive(true);
        PotaTween tween = PotaTween.Create(blackScreenTransition);
        tween.SetAlpha(0f, 1f, "_Color");
        tween.SetDuration(1.5f);
        tween.Play();
        // Invoke looks the method up by name, so renaming DoTransitionToHidden requires updating
        // this string.
        Invoke("DoTransitionToHidden", 1.5f);
    }


    void DoTransitionToHidden()
    {
        // The current rotation is kept so the return to the main level can restore it; the hidden
        // level itself always starts facing down.
        previousLevelRotation = DirectionOperations.WORLD_ROTATION_MATRIX;
        DirectionOperations.WORLD_ROTATION_MATRIX = DirectionOperations.DOWN_MATRIX;
        SceneRenderEventDispatcher.DispatchResetRotationEvent();
        sceneLoadManager.ActivateHiddenLevel();
        BlackScreenFadeOut();
    }

    void DeactiveBlackScreenTrasition()
    {
        blackScreenTransition.SetActive(false);
    }

    /// <summary>
    /// Same 1.5 s fade-in as the hidden transition, followed by the swap back to the main level.
    /// </summary>
    public void ActivateMainLevelFromHiddenLevel()
    {
        blackScreenTransition.SetActive(true);
        PotaTween tween = PotaTween.Create(blackScreenTransition);
        tween.SetAlpha(0f, 1f, "_Color");
        tween.SetDuration(1.5f);
        tween.Play();
        Invoke("DoTransitionToMainLevel", 1.5f);
    }

    void DoTransitionToMainLevel()
    {
        Direction direction = Direction.DOWN;
        // With a saved rotation the world goes back to it; otherwise it falls back to DOWN.
        // Clearing the saved value makes a later return without a fresh save use DOWN.
        if (!previousLevelRotation.IsNull())
        {
            DirectionOperations.WORLD_ROTATION_MATRIX = previousLevelRotation;
            direction = DirectionOperations.Matrix2x2ToDirection(previousLevelRotation);
            previousLevelRotation = default(MathResources.Matrix2x2);
        }
        else
        {
            DirectionOperations.SetWorldRotationMatrix(DirectionOperations.DOWN_MATRIX);
        }
        // The render side receives the Z rotation matching the restored direction so visuals line
        // up with the restored matrix.
        float rotation = DirectionOperations.GetRotationInZFromDirection(direction);
        SceneRenderEventDispatcher.DispatchChangeRotationEvent(rotation);

        sceneLoadManager.ReturnToPreviousLevel();
        BlackScreenFadeOut();
    }

    /// <summary>
    /// Fades the overlay back to transparent over 1.5 s and hides it once the fade ends; both
    /// transition paths finish here.
    /// </summary>
    void BlackScreenFadeOut()
    {
        blackScreenTransition.SetActive(true);
        PotaTween tween = PotaTween.Create(blackScreenTransition);
        tween.SetAlpha(1f, 0f, "_Color");
        tween.SetDuration(1.5f);
        tween.Play();
        Invoke("DeactiveBlackScreenTrasition", 1.5f);
    }

    /// <summary>
    /// Filter input commands by the state or the current level sequence.
    /// </summary>
    /// <param name="command"></param>
    /// <param name="argument"></param>
    public void OnInputCommand(InputCommand command, params object[] argument)
    {
        // Real input from TetragonInput arrives here with the fake-input flag left false.
        FilterInputCommand(command, argument);
    }

    public void OnFakeInputCommand(InputCommand command, params object[] argument)
    {
        // Fake input is filtered the same way as real input, so a blocked command is dropped
        // regardless of its source.
        FilterInputCommand(command, argument, true);
    }

    private void FilterInputCommand(InputCommand command, object[] argument, bool fakeInput = false)
    {
        // Linear scan: any command that appears in inputFilter is swallowed and never reaches the
        // state machine.
        for (int i = 0; i < inputFilter.Length; i++)
        {
            if (command == inputFilter[i])
            {
                return;
            }
        }

        // The state machine receives the command and its arguments packed as a two-element array,
        // plus whether the input was fake.
        stateMachine.OnInputEvent(new object[] { command, argument }, fakeInput);
    }

    private void OnDestroy()
    {
        // Unsubscribing first stops events from arriving while the state machine is being shut
        // down.
        Unregister();
        if (stateMachine != null)
        {
            stateMachine.FinishMachine();
        }
    }
    #endregion Unity Methods

    #region Public Methods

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
        // Events are delivered only while this GameObject is active in the hierarchy.
        return gameObject.activeInHierarchy;
    }

    #endregion Public Methods

    #region Private Methods

    private void OnLevelLoaded()
    {
        // Scene loads that finish before START_GAME are ignored here; START_GAME calls LevelStart
        // itself.
        if (ambientAlreadyInitialized)
            LevelStart();
    }

    private int GetNextLevelIndex(Ambient ambient, int previousIndex)
    {
        int offset = 0;

        // Moves one step past the finished level and, if that scene is hidden, skips one more.
        // Example: previousIndex 2 gives 3; if scene 3 is hidden the result is 4, otherwise 3.
        int absoluteIndex = previousIndex = (previousIndex + 1);
        AmbientSceneData sceneData = AmbientsDataUtils.LoadAmbientsData(ambient).scenes[absoluteIndex];
        if (sceneData.IsHidden())
        {
            offset++;
        }
        return absoluteIndex + offset;
    }

    public void OnEvent(Enum gameEvent, object infoObject)
    {
        // Both analytics labels count from 1 and are built before any branch changes the index, so
        // transition events report the level just finished.
        string currentAmbient = AnalyticsNames.GetAmbientString((int)gameConfiguration.ambient + 1);
        //ambient data in the analytic should count from 1 (not from 0)
        string currentLevelIndex = AnalyticsNames.GetLevelString(gameConfiguration.levelIndex + 1);
        if (EnumUtils.IsEquals(gameEvent, SceneEvent.START_LEVEL_TRANSITION))
        {
            // When the scene loader is inactive the event is ignored, and none of the level-finish
            // bookkeeping runs.
            if (sceneLoadManager.isActiveAndEnabled == false)
            {
                return;
            }
            currentLevelManager.EndLevelBehaviour();

            AnalyticsManager.Instance.DispatchLevelEvent(currentAmbient, currentLevelIndex, AnalyticsNames.LEVEL_FINISH, sceneLoadManager.CurrentScene.GetComponent<LevelManager>().GetTimeSinceLevelStart());

            DirectionOperations.SetWorldRotationMatrix(DirectionOperations.DOWN_MATRIX);
            // Time and tower moves are saved under the current index before it advances, so they
            // belong to the level just completed.
            save.RegisterLevelData(gameConfiguration.ambient, gameConfiguration.levelIndex, currentLevelManager.GetTimeSinceLevelStart(), currentLevelManager.GetTotalTowerMoves());

            // The next index is unlocked in the save before the scene load starts.
            gameConfiguration.levelIndex = GetNextLevelIndex(gameConfiguration.ambient, gameConfiguration.levelIndex);

            save.UnlockLevel(gameConfiguration.ambient, gameConfiguration.levelIndex);
            sceneLoadManager.LoadNextScene();
            AudioManager.Instance.PlaySoundEffect(TetragonConstants.FMODEventsPath.eventPaths[SoundEffectName.LEVEL_TRANSITION]);
            GameEventManager.Instance.DispatchEvent(GameEvent.ENTER_TRANSITION);
        }
        else if (EnumUtils.IsEquals(gameEvent, GameEvent.START_GAME_LOAD))
        {

            sceneLoadManager.StartCompleteGameLoad();
        }
        else if (EnumUtils.IsEquals(gameEvent, GameEvent.START_GAME))
        {
            // The flag is set before LevelStart so that every later scene load also starts its
            // level through OnLevelLoaded.
            ambientAlreadyInitialized = true;
            LevelStart();
        }
        else if (EnumUtils.IsEquals(gameEvent, GameEvent.LOAD_NEXT_AMBIENT))
        {
            // Records the finishing level, then moves to the first level of the next ambient and
            // unlocks both in the save.
            save.RegisterLevelData(gameConfiguration.ambient, gameConfiguration.levelIndex, currentLevelManager.GetTimeSinceLevelStart(), currentLevelManager.GetTotalTowerMoves());

            gameConfiguration.ambient = (Ambient)((int)gameConfiguration.ambient + 1);
            gameConfiguration.levelIndex = 0;
            save.UnlockAmbient(gameConfiguration.ambient);
            save.UnlockLevel(gameConfiguration.ambient, gameConfiguration.levelIndex);

            if (save.saveStructure.GetPremiumVersion())
            {
                // The menu screen is chosen after the ambient has advanced, so
                // GetMenuInitialScreen compares against the new ambient.
                gameConfiguration.initialScreenType = GetMenuInitialScreen();

                AudioManager.Instance.StopAllAmbience();
                // The introduction music is restarted only if it is not already playing, so it
                // continues uninterrupted when it is.
                if (AudioManager.Instance.IsPlaying(TetragonConstants.FMODEventsPath.eventPaths[MusicName.THE_INTRODUCTION_COLD_MORNING]) == false)
                {
                    AudioManager.Instance.StopAllMusic();
                    AudioManager.Instance.PlayMusic(TetragonConstants.FMODEventsPath.eventPaths[MusicName.THE_INTRODUCTION_COLD_MORNING]);
                }

                // Reuses the pause menu's back-to-menu handler; the component may be inactive,
                // hence the includeInactive argument.
                GetComponentInChildren<UIPauseMenuOption>(true).OnBackToMenuPressed();
            }
            else
            {
                gameConfiguration.initialScreenType = GetMenuInitialScreen();
                // Without the premium version, the demo-end cinematic scene loads once the black
                // screen has been shown.
                GameEventManager.Instance.DispatchEvent(UIEvent.SHOW_BLACK_SCREEN, delegate ()
                {
                    SceneManager.LoadScene(SceneNames.DEMO_END_CINEMATIC);
                });
            }
        }
        else if (EnumUtils.IsEquals(gameEvent, LevelEvent.RECORD_TIME))
        {
            save.RegisterLevelData(gameConfiguration.ambient, gameConfiguration.levelIndex, currentLevelManager.GetTimeSinceLevelStart(), currentLevelManager.GetTotalTowerMoves());
        }
        else if (EnumUtils.IsEquals(gameEvent, SceneEvent.RESET_LEVEL))
        {
            ResetCurrentLevel();
        }
        else if (EnumUtils.IsEquals(gameEvent, PowerUpEvent.GET_SUPERJUMP))
        {
            // The power-up is written to the cached configuration, the current level and the save
            // so it persists; the broadcast sends lantern first, then superJump.
            ScriptableObjectsCache.CONFIG.superJump = true;
            currentLevelManager.canSuperJump = true;
            ScriptableObjectsCache.SAVE.saveStructure.SetSuperJump(true);
            GameEventManager.Instance.DispatchEvent(PowerUpEvent.UPDATE_POWERUP_STATE, new object[] { gameConfiguration.lantern, gameConfiguration.superJump });
            GameEventManager.Instance.DispatchEvent(PowerUpEvent.ANIMATE_SHOW_SWIPE);
        }
        else if (EnumUtils.IsEquals(gameEvent, PowerUpEvent.GET_LANTERN))
        {
            ScriptableObjectsCache.CONFIG.lantern = true;
            currentLevelManager.canUseLantern = true;
            ScriptableObjectsCache.SAVE.saveStructure.SetLantern(true);
            GameEventManager.Instance.DispatchEvent(PowerUpEvent.UPDATE_POWERUP_STATE, new object[] { gameConfiguration.lantern, gameConfiguration.superJump });
        }
        else if (EnumUtils.IsEquals(gameEvent, LevelEvent.COLLECT_GEM))
        {
            // For this event the payload is the gem's GameObject; its scene name is what gets
            // stored.
            CollectGem((GameObject)infoObject);
        }
        else if (EnumUtils.IsEquals(gameEvent, LevelEvent.ACTIVATE_HIDDEN_LEVEL))
        {
            // The hidden level's index is one above its main level, matching GetNextLevelIndex,
            // and it is unlocked on entry.
            gameConfiguration.levelIndex++;
            save.UnlockLevel(gameConfiguration.ambient, gameConfiguration.levelIndex);
            ActivateHiddenLevel();
        }
        else if (EnumUtils.IsEquals(gameEvent, LevelEvent.ACTIVATE_MAIN_LEVEL))
        {
            // Returning only lowers the index; nothing is unlocked or recorded on the way back.
            gameConfiguration.levelIndex--;

            ActivateMainLevelFromHiddenLevel();
        }
        else if (EnumUtils.IsEquals(gameEvent, FocusableEvent.ON_FOCUS))
        {
            iFocusableObject = (IFocusableObject)infoObject;
        }
        else if (EnumUtils.IsEquals(gameEvent, FocusableEvent.ON_LOSE_FOCUS))
        {
            iFocusableObject = null;
        }
        else if (EnumUtils.IsEquals(gameEvent, InputEvent.SET_INPUT_FILTER))
        {
            // For the filter events the infoObject is the InputCommand array itself, not the object
            // that raised the event.
            InputCommand[] newFilter = (InputCommand[])infoObject;
            // The new array replaces the old one outright, including an empty array that lets
            // every command through.
            inputFilter = newFilter;
            Debug.Log("Set filters total of " + inputFilter.Length);
        }
        else if (EnumUtils.IsEquals(gameEvent, InputEvent.ADD_TO_INPUT_FILTER))
        {
            // Merges the given commands into a fresh list so nothing is added twice. Example:
            // filter [A, B] plus [B, C] gives [A, B, C].
            InputCommand[] commands = (InputCommand[])infoObject;
            List<InputCommand> newFilter = new List<InputCommand>();
            newFilter.AddRange(inputFilter);
            for (int i = 0; i < commands.Length; i++)
            {
                if (!newFilter.Contains(commands[i]))
                {
                    newFilter.Add(commands[i]);
                }
            }

            // A new array is assigned, so an array handed out earlier by GetFilter keeps its old
            // contents.
            inputFilter = newFilter.ToArray();
            Debug.Log("Set filters total of " + inputFilter.Length);
        }
        else if (EnumUtils.IsEquals(gameEvent, InputEvent.REMOVE_FROM_INPUT_FILTER))
        {
            // Removes each given command that is present; commands not in the filter are ignored.
            // Example: [A, B, C] minus [B, D] gives [A, C].
            InputCommand[] commands = (InputCommand[])infoObject;
            List<InputCommand> newFilter = new List<InputCommand>();
            newFilter.AddRange(inputFilter);
            for (int i = 0; i < commands.Length; i++)
            {
                if (newFilter.Contains(commands[i]))
                {
                    newFilter.Remove(commands[i]);
                }
            }

            inputFilter = newFilter.ToArray();
        }
        else if (EnumUtils.IsEquals(gameEvent, RotationEvent.WORLD_ROTATION_MATRIX_UPDATED))
        {
        }
        else if (EnumUtils.IsEquals(gameEvent, PlayerEvent.PLAYER_DEATH))
        {
            // Death, dialogue and cutscene events are sent to analytics only while the scene
            // loader is active, timed from the current level's start.
            if (sceneLoadManager.isActiveAndEnabled == false)
            {
                return;
            }
            AnalyticsManager.Instance.DispatchPlayerEvent(currentAmbient, currentLevelIndex, AnalyticsNames.PLAYER_DEATH, sceneLoadManager.CurrentScene.GetComponent<LevelManager>().GetTimeSinceLevelStart());
        }
        else if (EnumUtils.IsEquals(gameEvent, DialogueEvents.DIALOGUE_START))
        {
            if (sceneLoadManager.isActiveAndEnabled == false)
            {
                return;
            }
            // DIALOGUE_START carries an object array whose first element is the id, while the
            // other analytics events carry the id string directly.
            string id = (string)((object[])infoObject)[0];
            AnalyticsManager.Instance.DispatchLevelEvent(currentAmbient, currentLevelIndex, AnalyticsNames.DIALOGUE_START + ":" + id, sceneLoadManager.CurrentScene.GetComponent<LevelManager>().GetTimeSinceLevelStart());
        }
        else if (EnumUtils.IsEquals(gameEvent, DialogueEvents.DIALOGUE_FINISH))
        {
            if (sceneLoadManager.isActiveAndEnabled == false)
            {
                return;
            }
            string id = (string)infoObject;
            AnalyticsManager.Instance.DispatchLevelEvent(currentAmbient, currentLevelIndex, AnalyticsNames.DIALOGUE_FINISH + ":" + id, sceneLoadManager.CurrentScene.GetComponent<LevelManager>().GetTimeSinceLevelStart());
        }
        else if (EnumUtils.IsEquals(gameEvent, CutsceneEvent.CUTSCENE_START))
        {
            if (sceneLoadManager.isActiveAndEnabled == false)
            {
                return;
            }
            string id = (string)infoObject;
            AnalyticsManager.Instance.DispatchLevelEvent(currentAmbient, currentLevelIndex, AnalyticsNames.CUTSCENE_START + ":" + id, sceneLoadManager.CurrentScene.GetComponent<LevelManager>().GetTimeSinceLevelStart());
        }
        else if (EnumUtils.IsEquals(gameEvent, CutsceneEvent.CUTSCENE_FINISH))
        {
            if (sceneLoadManager.isActiveAndEnabled == false)
            {
                return;
            }
            string id = (string)infoObject;
            AnalyticsManager.Instance.DispatchLevelEvent(currentAmbient, currentLevelIndex, AnalyticsNames.CUTSCENE_FINISH + ":" + id, sceneLoadManager.CurrentScene.GetComponent<LevelManager>().GetTimeSinceLevelStart());
        }
        else if (EnumUtils.IsEquals(gameEvent, GameEvent.FAKE_INPUT_PLAYER_MOVE_FINISH))
        {
            // Routed through the fake-input path, so the filter can still block
            // MOVE_FINISH_PLAYER.
            OnFakeInputCommand(InputCommand.MOVE_FINISH_PLAYER, null);
        }
    }

    private void CollectGem(GameObject gem)
    {
        // Builds an array one longer than the stored list, copies it over and appends the gem's
        // scene name. Example: 2 stored names become 3, with the new name last. Names are not
        // checked for duplicates.
        int gemArraySize = ScriptableObjectsCache.SAVE.saveStructure.GetCollectedGemFragments().Length;
        string[] temp = ScriptableObjectsCache.SAVE.saveStructure.GetCollectedGemFragments();
        string[] names = new string[gemArraySize + 1];
        temp.CopyTo(names, 0);
        names[gemArraySize] = gem.scene.name;
        ScriptableObjectsCache.SAVE.saveStructure.SetCollectedGemFragments(names);
    }
    #endregion Private Methods

    #region Public-private Methods - Point of attention only for current structure complexion

    public void PauseGame()
    {
        GameEventManager.Instance.DispatchEvent(GameEvent.ENTER_PAUSE);
    }

    public void ResumeGame()
    {
        GameEventManager.Instance.DispatchEvent(GameEvent.EXIT_PAUSE);
    }

    public void ResetCurrentLevel()
    {
        DirectionOperations.SetWorldRotationMatrix(DirectionOperations.DOWN_MATRIX);
        // The state machine goes back to idle before the scene reset so no earlier state keeps
        // running on the reset level.
        stateMachine.OnChangeState(new GameIdleState<IGame>());
        sceneLoadManager.ResetCurrentScene();
    }

    public void GoToMainMenu()
    {
        sceneLoadManager.ResetMaterialsTransparency();
        // The quit event is sent before leaving so it still reads the current level's timer.
        AnalyticsManager.Instance.DispatchLevelEvent(AnalyticsNames.GetAmbientString((int)gameConfiguration.ambient + 1), AnalyticsNames.GetLevelString(gameConfiguration.levelIndex + 1), AnalyticsNames.LEVEL_QUIT, sceneLoadManager.CurrentScene.GetComponent<LevelManager>().GetTimeSinceLevelStart());
        // Restores normal time so the main menu does not inherit a changed time scale.
        Time.timeScale = 1f;
        AudioManager.Instance.StopAllAmbience();
        // Stops other music but leaves the introduction track running if it is already playing.
        if (AudioManager.Instance.IsPlaying(TetragonConstants.FMODEventsPath.eventPaths[MusicName.THE_INTRODUCTION_COLD_MORNING]) == false)
        {
            AudioManager.Instance.StopAllMusic();
        }
        SceneManager.LoadScene(SceneNames.MAIN_MENU);
    }

    public void UpdateRotation(float rotation)
    {
        // Goes through GetPlayerReference, so in level edit mode the scene-found player is
        // updated.
        GetPlayerReference().UpdateRotation(rotation);
    }

    // Start Level
    private void LevelStart()
    {
        // Each level starts with an empty filter, so no input stays blocked from the previous
        // level.
        inputFilter = new InputCommand[] { };
        currentLevelManager = sceneLoadManager.CurrentScene.GetComponent<LevelManager>();
        currentLevelManager.BeginLevelBehaviour(this);
        if (updateAmbience)
        {
            updateAmbience = false;
            PlayAmbience();
        }

        // Sends the stored power-up flags (lantern, then superJump) so listeners reflect them at
        // level start.
        GameEventManager.Instance.DispatchEvent(PowerUpEvent.UPDATE_POWERUP_STATE, new object[] { gameConfiguration.lantern, gameConfiguration.superJump });
    }

    public void ArtificialWorldRotation(Direction direction, float duration, Ease.Equation ease, float angleInDegrees)
    {
        // Tweens progress from 0 to 1 and dispatches each update's share of the total angle, so
        // the deltas add up to angleInDegrees. Example: 90 degrees to the RIGHT with progress 0,
        // 0.25, 1 sends 22.5 then 67.5; LEFT sends the same values negated.
        currentArtificialRotationAngle = angleInDegrees;
        GameEventManager.Instance.DispatchEvent(RotationEvent.CHECK_WORLD_ROTATION, direction);
        // potaTween is shared with PlayTimedCallback, so starting a rotation cancels a pending
        // timed callback and vice versa.
        potaTween.Clear();
        // A rotation cut short never ran its finish callback, so this one measures from 0 itself.
        lastFloatValue = 0f;
        potaTween.SetDuration(duration);
        potaTween.SetFloat(0f, 1f);
        potaTween.SetEaseEquation(ease);
        potaTween.UpdateCallback(delegate ()
        {
            float multiplier = direction == Direction.RIGHT ? 1 : -1;
            GameEventManager.Instance.DispatchEvent(RotationEvent.ON_ROTATE_WORLD, currentArtificialRotationAngle * multiplier * (potaTween.Float.Value - lastFloatValue));
            lastFloatValue = potaTween.Float.Value;
        });
        potaTween.Play(delegate ()
        {
            lastFloatValue = 0f;
        });
    }

    public void PlayAmbience()
    {
        // Each known ambient restarts its own track only when it is not already playing; for any
        // other ambient nothing changes.
        if (ScriptableObjectsCache.CONFIG.ambient == Ambient.FRUITFUL_FOREST)
        {
            if (AudioManager.Instance.IsPlaying(TetragonConstants.FMODEventsPath.eventPaths[AmbienceName.FF_AMBIENCE]) == false)
            {
                AudioManager.Instance.StopAllAmbience();
                AudioManager.Instance.PlayAmbience(TetragonConstants.FMODEventsPath.eventPaths[AmbienceName.FF_AMBIENCE]);
            }
        }
        else if (ScriptableObjectsCache.CONFIG.ambient == Ambient.GNIK_CASTLE)
        {
            if (AudioManager.Instance.IsPlaying(TetragonConstants.FMODEventsPath.eventPaths[AmbienceName.GC_CASTLE]) == false)
            {
                AudioManager.Instance.StopAllAmbience();
                AudioManager.Instance.PlayAmbience(TetragonConstants.FMODEventsPath.eventPaths[AmbienceName.GC_CASTLE]);
            }
        }
        else if (ScriptableObjectsCache.CONFIG.ambient == Ambient.NIGHT_FOREST)
        {
            if (AudioManager.Instance.IsPlaying(TetragonConstants.FMODEventsPath.eventPaths[AmbienceName.NF_AMBIENCE]) == false)
            {
                AudioManager.Instance.StopAllAmbience();
                AudioManager.Instance.PlayAmbience(TetragonConstants.FMODEventsPath.eventPaths[AmbienceName.NF_AMBIENCE]);
            }
        }
        else if (ScriptableObjectsCache.CONFIG.ambient == Ambient.ANCIENT_STONES)
        {
            if (AudioManager.Instance.IsPlaying(TetragonConstants.FMODEventsPath.eventPaths[AmbienceName.AS_AMBIENCE]) == false)
            {
                AudioManager.Instance.StopAllAmbience();
                AudioManager.Instance.PlayAmbience(TetragonConstants.FMODEventsPath.eventPaths[AmbienceName.AS_AMBIENCE]);
            }
        }
    }

    MainMenuScreenType GetMenuInitialScreen()
    {
        // Without the premium version the result is always BUY_GAME. With it, AMBIENT_UNLOCKED is
        // returned when the last unlocked ambient is below the current one plus one, and NEW_GAME
        // otherwise.
        if (save.saveStructure.GetPremiumVersion())
        {
            if (ScriptableObjectsCache.SAVE.saveStructure.GetLastUnlockedAmbient() < (gameConfiguration.ambient + 1))
            {
                return MainMenuScreenType.AMBIENT_UNLOCKED;
            }
        }
        else
        {
            return MainMenuScreenType.BUY_GAME;
        }
        return MainMenuScreenType.NEW_GAME;
    }


    int ValidateIndex(int ambientIndex)
    {
        int newIndex = ambientIndex;
        // Indices at or past the end of the array fall back to entry 0. Example: with 3
        // configurations, index 5 reads entry 0.
        if (ambientVisualConfiguration.Length <= ambientIndex)
        {
            newIndex = 0;
        }
        return newIndex;
    }

    public Sprite GetAmbientFrameSprite(int ambientIndex)
    {
        int index = ValidateIndex(ambientIndex);
        return ambientVisualConfiguration[index].frameSprite;
    }

    public Sprite GetAmbientSnapshotSprite(int ambientIndex)
    {
        int index = ValidateIndex(ambientIndex);
        return ambientVisualConfiguration[index].snapshotSprite;
    }

    public Sprite GetAmbientMiddleGroundSimple(int ambientIndex)
    {
        int index = ValidateIndex(ambientIndex);
        return ambientVisualConfiguration[index].middleGroundTransitionSimpleSprite;
    }

    public Sprite GetAmbientMiddleGroundDetailed(int ambientIndex)
    {
        int index = ValidateIndex(ambientIndex);
        return ambientVisualConfiguration[index].middleGroundTransitionDetailedSprite;
    }

    public Material GetAmbientFarMaterial(int ambientIndex)
    {
        int index = ValidateIndex(ambientIndex);
        return ambientVisualConfiguration[index].backgroundFarMaterial;
    }

    public Color GetAmbientCameraBackgroundColor(int ambientIndex)
    {
        int index = ValidateIndex(ambientIndex);
        return ambientVisualConfiguration[index].cameraBackgroundColor;
    }

    public Color GetAmbientButtonsMainColor(int ambientIndex)
    {
        int index = ValidateIndex(ambientIndex);
        return ambientVisualConfiguration[index].frameButtonsMainColor;
    }

    public Color GetAmbientButtonsGlowColor(int ambientIndex)
    {
        int index = ValidateIndex(ambientIndex);
        return ambientVisualConfiguration[index].frameButtonsGlowColor;
    }

    public GameObject GetAmbientFrameParticles(int ambientIndex)
    {
        int index = ValidateIndex(ambientIndex);
        return ambientVisualConfiguration[index].frameParticleSystem;
    }

    #region Managers methods

    public PlayerController GetPlayerReference()
    {
        // In level edit mode the player found in Start is used; otherwise it is the one in the
        // scene the loader holds.
        if (LEVEL_EDIT_MODE == true)
        {
            return playerController;
        }

        return sceneLoadManager.CurrentScenePlayerController;
    }

    public TowerManager GetTowerManagerReference()
    {
        // Follows the same rule as GetPlayerReference for the tower.
        if (LEVEL_EDIT_MODE == true)
        {
            return towerManager;
        }
        return sceneLoadManager.CurrentSceneTowerManager;
    }

    public IFocusableObject GetFocusableObjectReference()
    {
        return iFocusableObject;
    }
    #endregion Managers methods

    #region Filtering methods

    public InputCommand[] GetFilter()
    {
        return inputFilter;
    }

    public void SetFilter(params InputCommand[] filter)
    {
        // Replaces the filter without copying, so the caller's array becomes the live filter.
        Debug.Log("Set filters total of " + filter.Length);
        inputFilter = filter;
    }

    #endregion Filtering methods
    #endregion Public-private Methods - Point of attention only for current structure complexion

    #region IGame Interface

    public void UpdateWorldRotation(Direction direction, int steps)
    {
        // Zero steps leaves the matrix unchanged. One step turns counter-clockwise for LEFT and
        // clockwise for RIGHT. Two steps always use the double clockwise rotation whatever the
        // direction. Any other step count changes nothing.
        if (steps == 0)
        {
            return;
        }

        if (steps == 1)
        {
            if (direction == Direction.LEFT)
            {
                DirectionOperations.RotateWorldRotationMatrix(DirectionOperations.COUNTER_CLOCKWISE_ROTATION);
            }
            else if (direction == Direction.RIGHT)
            {
                DirectionOperations.RotateWorldRotationMatrix(DirectionOperations.CLOCKWISE_ROTATION);
            }
        }
        else if (steps == 2)
        {
            DirectionOperations.RotateWorldRotationMatrix(DirectionOperations.DOUBLE_CLOCKWISE_ROTATION);
        }
    }

    public void PlayTimedCallback(float delay, System.Action callback)
    {
        // Clearing the shared tween stops any world rotation in progress; the duration runs just
        // past the delay so the callback fires before the tween ends.
        potaTween.Clear();
        potaTween.RemoveAllTimedCallbacks();
        potaTween.TimedCallback(callback, delay);
        potaTween.SetDuration(delay + .01f);
        potaTween.Play();
    }

    public void SetObservableObjects(bool value)
    {
        // Sets the observable objects of the scene the loader currently holds, not necessarily
        // currentLevelManager's.
        sceneLoadManager.CurrentScene.GetComponent<LevelManager>().SetObservables(value, false);
    }

    public bool GetIslistening()
    {
        return gameObject.activeInHierarchy;
    }

    public void ShowCinematicBlackBars(System.Action callback)
    {
        dialogueManager.BlackBarMoveIn(callback);
    }

    public void HideCinematicBlackBars(System.Action callback)
    {
        dialogueManager.BlackBarMoveOut(callback);
    }

    public void ShowSkipButton()
    {
        dialogueManager.ShowSkipButton();
    }

    public void HideSkipButton()
    {
        dialogueManager.HideSkipButton();
    }

    public bool CanMoveTower()
    {
        // Mirrors canUseLantern, which GET_LANTERN switches on.
        return currentLevelManager.canUseLantern;
    }

    public bool CanClimbPlayer()
    {
        // Mirrors canSuperJump, which GET_SUPERJUMP switches on.
        return currentLevelManager.canSuperJump;
    }

    public bool GameStarted()
    {
        // True once START_GAME has been handled.
        return ambientAlreadyInitialized;
    }

    #endregion IGame Interface

}
