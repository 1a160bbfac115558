/*
 * Drives the main menu scene: on start it loads the save, lets scene objects run their setup,
 * picks the first menu state from the game configuration, and sets music, ambience and language
 * from the save. The menu states call back into the Start...Transition and PanelFadeOut... methods
 * through IMenu. Each transition moves the camera through MenuCameraController and shows its panel
 * only when that move completes. Each state hides its own panel when it exits.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MainMenuManager : MonoBehaviour, IMenu
{
    /// <summary>
    /// Static, so any code can read it without a reference to this menu; each Awake copies it from
    /// the configuration, and until then it stays false.
    /// </summary>
    public static bool PORTRAIT_MODE = false;
    GameConfigurationObject gameConfiguration;

    [Header("GameConfiguration")]
    [SerializeField] SaveObject save;

    [Header("Camera Controller")]
    [SerializeField] MenuCameraController cameraController;

    [Header("UI Panels")]
    [SerializeField] GameObject newGameUIPanel;
    [SerializeField] GameObject levelSelectionUIPanel;
    [SerializeField] GameObject optionsUIPanel;
    [SerializeField] GameObject creditsUIPanel;

    [Header("Objects Initialization Methods")]
    [SerializeField] public UnityEvent initializationMethods;

    TetragonStateMachine<IMenu> stateMachine;

    /// <summary>
    /// Runs before Start, so the configuration is cached by the time Start chooses the initial
    /// screen.
    /// </summary>
    private void Awake() {
        gameConfiguration = ScriptableObjectsCache.CONFIG;
        PORTRAIT_MODE = gameConfiguration.PortraitMode;
    }

    void Start() {
        GameAnalyticsSDK.GameAnalytics.Initialize();

        ScriptableObjectsCache.SAVE.InitializeData();

        // Must run before the fade-out calls below, which hide the panels again; see
        // CallInitializationMethods.
        CallInitializationMethods();
            
        PanelFadeOutNewGame();
        PanelFadeOutLevelSelection();
        PanelFadeOutOptions();
        PanelFadeOutCredits();
        
        // Only LEVEL_SELECTION and CREDITS pick their own start state; any other value, including
        // BUY_GAME and AMBIENT_UNLOCKED, which MainMenuPanelController handles, begins in the
        // new-game state.
        if (gameConfiguration.initialScreenType == MainMenuScreenType.LEVEL_SELECTION) {
            stateMachine = new TetragonStateMachine<IMenu>(this, new MenuLevelSelectionState<IMenu>());
        } else if (gameConfiguration.initialScreenType == MainMenuScreenType.CREDITS) {
            stateMachine = new TetragonStateMachine<IMenu>(this, new MenuCreditsState<IMenu>());
        } else {
            stateMachine = new TetragonStateMachine<IMenu>(this, new MenuNewGameState<IMenu>());
        }

        stateMachine.StartMachine();

        ScriptableObjectsCache.SAVE.SaveDataToMemory();

		AudioManager.Instance.MusicVolume = ScriptableObjectsCache.SAVE.saveStructure.GetMusicVolume();
		AudioManager.Instance.SfxVolume = ScriptableObjectsCache.SAVE.saveStructure.GetSfxVolume();
		AudioManager.Instance.AmbienceVolume = ScriptableObjectsCache.SAVE.saveStructure.GetAmbienceVolume();
		// The intro theme is restarted only when it is not already playing, so a theme still
		// running keeps going instead of starting over; when it is restarted, all other music is
		// stopped first.
		if (!AudioManager.Instance.IsPlaying(TetragonConstants.FMODEventsPath.eventPaths[MusicName.THE_INTRODUCTION_COLD_MORNING])) {
			AudioManager.Instance.StopAllMusic();
			AudioManager.Instance.PlayMusic(TetragonConstants.FMODEventsPath.eventPaths[MusicName.THE_INTRODUCTION_COLD_MORNING]);
		}
		// Ambience is started without stopping other ambience; StopNonMenuSounds below stops the
		// one non-menu ambience this class checks for.
		if (!AudioManager.Instance.IsPlaying(TetragonConstants.FMODEventsPath.eventPaths[AmbienceName.MENU_AMBIENCE])) {
			AudioManager.Instance.PlayAmbience(TetragonConstants.FMODEventsPath.eventPaths[AmbienceName.MENU_AMBIENCE]);
		}
        StopNonMenuSounds();
		StringTable.SetLanguage(ScriptableObjectsCache.SAVE.saveStructure.GetLanguage(), false);

        // The debug scene is added on top of the menu rather than replacing it.
        if (TetragonDebugTools.active) {
            SceneManager.LoadSceneAsync(TetragonConstants.TextConstants.DEBUG_SCENE, LoadSceneMode.Additive);
        }
    }

    /// <summary>
    /// Ends the state machine and stops the intro theme, so that theme does not keep playing once
    /// this menu object is destroyed.
    /// </summary>
    private void OnDestroy() {
        stateMachine.FinishMachine();

		AudioManager.Instance.StopMusic(TetragonConstants.FMODEventsPath.eventPaths[MusicName.THE_INTRODUCTION_COLD_MORNING]);
    }

    /// <summary>
    /// Only activates the panel; any visible fade comes from components reacting to activation,
    /// such as MenuPanelController starting its alpha tweens in OnEnable.
    /// </summary>
    public void PanelFadeIn(GameObject panel) {
        panel.SetActive(true);
    }

    public void StopNonMenuSounds() {
		if (AudioManager.Instance.IsPlaying(TetragonConstants.FMODEventsPath.eventPaths[MusicName.FF_THEME3_4_SIDES])) {
			AudioManager.Instance.StopMusic(TetragonConstants.FMODEventsPath.eventPaths[MusicName.FF_THEME3_4_SIDES]);
		}
		if (AudioManager.Instance.IsPlaying(TetragonConstants.FMODEventsPath.eventPaths[AmbienceName.FF_AMBIENCE])) {
			AudioManager.Instance.StopAmbience(TetragonConstants.FMODEventsPath.eventPaths[AmbienceName.FF_AMBIENCE]);
		}
	}

    /// <summary>
    /// The menu states return this from their own IsListening, so they report listening only while
    /// this GameObject is active in the hierarchy.
    /// </summary>
    public bool IsListening()
    {
        return this.gameObject.activeInHierarchy;
    }

    #region Transitions
    /// <summary>
    /// The panel is activated in the camera callback, so it appears once the camera reaches its
    /// pivot, or at once if the camera is already there.
    /// </summary>
    public void StartToNewGameTransition() {
        cameraController.MoveToNewGamePosition(() => {
            PanelFadeIn(newGameUIPanel);
        });
    }

    public void StartToLevelSelectionTransition() {
        cameraController.MoveToLevelSelectionPosition(() => {
            PanelFadeIn(levelSelectionUIPanel);
        });
    }

    public void StartToOptionsTransition() {
        cameraController.MoveToOptionsPosition(() => {
            PanelFadeIn(optionsUIPanel);
        });
    }

    public void StartToCreditsTransition() {
        cameraController.MoveToCreditsPosition(() => {
            PanelFadeIn(creditsUIPanel);
        });
    }
    
    public void PanelFadeOutNewGame() {
        newGameUIPanel.SetActive(false);
    }

    public void PanelFadeOutLevelSelection() {
        levelSelectionUIPanel.SetActive(false);
    }

    public void PanelFadeOutOptions() {
        optionsUIPanel.SetActive(false);
    }

    public void PanelFadeOutCredits() {
        creditsUIPanel.SetActive(false);
    }

    /// <summary>
    /// Each panel is switched on only for the duration of the initializationMethods call, so its
    /// listeners run with every panel active in the hierarchy; afterwards all four are off,
    /// whatever state they were in before.
    /// </summary>
    void CallInitializationMethods() {
        levelSelectionUIPanel.SetActive(true);
        newGameUIPanel.SetActive(true);
        optionsUIPanel.SetActive(true);
        creditsUIPanel.SetActive(true);

        initializationMethods.Invoke();

        levelSelectionUIPanel.SetActive(false);
        newGameUIPanel.SetActive(false);
        optionsUIPanel.SetActive(false);
        creditsUIPanel.SetActive(false);
    }
    #endregion
}
