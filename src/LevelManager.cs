/*
 * Runs one level. Start registers for events and, when the current scene's name equals this
 * GameObject's name, starts the theme music for the configured ambient. BeginLevelBehaviour runs
 * the actors' start hooks, plays sounds, forces observables off, records the start time and
 * reports the level start to analytics; EndLevelBehaviour runs the end hooks. In between,
 * observer-mode events toggle child observables, tower-move events are counted, and getters expose
 * the move count and elapsed seconds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LevelManager: MonoBehaviour, IGameEventListener {

    #region Inspector Variables
    [SerializeField]
    private InputCommand[] initialInputFilters;

    /// <summary>
    /// Actors are called in list order for both the begin and end hooks.
    /// </summary>
    [SerializeField]
    public List<LevelActor> levelActors = new List<LevelActor>();

    [Header("Power up Fields")]
    [SerializeField]
    public bool canSuperJump;
    [SerializeField]
    public bool canUseLantern = true;
    #endregion

    #region Observable objects
    /// <summary>
    /// Starts empty, so SetObservables loops zero times if it is called before Awake fills the
    /// array.
    /// </summary>
    private ObservableObject[] observables = new ObservableObject[0];
    private readonly Enum[] eventsToRegister = new Enum[] {
        GameEvent.OBSERVER_MODE_START,
        GameEvent.OBSERVER_MODE_END,
        TowerEvent.COUNT_TOWER_MOVE
    };
    #endregion

    [Header("Audio")]
    [SerializeField]
    public bool playMusicOnLevelStart = true;

    /// <summary>
    /// Set only by BeginLevelBehaviour, so GetTimeSinceLevelStart is meaningful only after that
    /// call.
    /// </summary>
    private System.DateTime levelStartTime;
    private System.TimeSpan timeSinceLevelStart;

    /// <summary>
    /// Incremented once per COUNT_TOWER_MOVE event and never reset in this class.
    /// </summary>
    private int towerMovements;

    #region Unity methods
    public void Awake() {
        // Collected once, from this object and its active children; observables added later are
        // not included.
        observables = GetComponentsInChildren<ObservableObject>();
    }

    public void Start() {
        Register();

        // Requires a GameObject named GameManager carrying a SceneLoadManager; otherwise the next
        // line fails.
        GameObject gc = GameObject.Find("GameManager");
        var scm = gc.GetComponent<SceneLoadManager>();

        if (scm.CurrentScene != null) {
            Debug.Log(scm.CurrentScene.name);
            // Music plays only when this GameObject's name matches the current scene's name.
            if (scm.CurrentScene.name == this.name) {
                if (playMusicOnLevelStart) {
                    PlayLevelThemeMusic();
                }
            }

        }
    }

    private void OnDestroy() {
        Unregister();
    }
    #endregion

    #region Behaviours

    /// <summary>
    /// Analytics receives the ambient's int value plus one and the level index plus one. For
    /// example, a levelIndex of 0 is reported as level 1.
    /// </summary>
    public void BeginLevelBehaviour(GameManager gameManager) {
        Debug.Log("Begin Level Action");
        for (int i = 0; i < levelActors.Count; i++) {
            levelActors[i].BeginLevelAction();
        }

        AudioManager.Instance.PlaySoundEffect(TetragonConstants.FMODEventsPath.eventPaths[SoundEffectName.PORTAL_OUT]);

        // Level start passes force as true, while the observer-mode events in OnEvent pass false.
        SetObservables(false, true);

        levelStartTime = System.DateTime.Now;

        PlayEspecialLevelSounds();

        //Dispatch analytics event
        AnalyticsManager.Instance.DispatchLevelEvent(AnalyticsNames.GetAmbientString((int)gameManager.gameConfiguration.ambient + 1),
               AnalyticsNames.GetLevelString(gameManager.gameConfiguration.levelIndex+1),
               AnalyticsNames.LEVEL_START);
    }

    public void EndLevelBehaviour() {
        for (int i = 0; i < levelActors.Count; i++) {
            levelActors[i].EndLevelAction();
        }
    }

    /// <summary>
    /// Both arguments are passed unchanged to every cached observable.
    /// </summary>
    public void SetObservables(bool value, bool force = false) {
        for (int i = 0; i < observables.Length; i++) {
            observables[i].SetObservables(value, force);
        }
    }

    public int GetTotalTowerMoves() {
        return towerMovements;
    }
    /// <summary>
    /// Truncates to whole seconds, so 59.9 elapsed seconds returns 59.
    /// </summary>
    public int GetTimeSinceLevelStart() {
        return (int)(System.DateTime.Now - levelStartTime).TotalSeconds;
    }
    #endregion

    #region Registration and unregistration

    public void Register() {
        GameEventManager.Instance.RegisterListener(eventsToRegister, this);
    }

    public void Unregister() {
        GameEventManager.Unregister(eventsToRegister, this);
    }

    public bool IsListening() {
        return gameObject.activeInHierarchy;
    }

    public void OnEvent(Enum gameEvent, System.Object infoObject = null) {
        // Checks activity itself, so events delivered while the object is inactive are dropped.
        if (!gameObject.activeInHierarchy) {
            return;
        }

        if (EnumUtils.IsEquals(gameEvent, GameEvent.OBSERVER_MODE_START)) {
            SetObservables(true, false);
        } else if (EnumUtils.IsEquals(gameEvent, GameEvent.OBSERVER_MODE_END)) {
            SetObservables(false, false);
        } else if (EnumUtils.IsEquals(gameEvent, TowerEvent.COUNT_TOWER_MOVE)) {
            towerMovements += 1;
        }
    }
    #endregion

    #region Power Ups
    /// <summary>
    /// Only dispatches the event; canUseLantern and canSuperJump are not checked here.
    /// </summary>
    public void GetLanternPower() {
        GameEventManager.Instance.DispatchEvent(PowerUpEvent.GET_LANTERN);
    }

    public void GetSuperJumpPower() {
        GameEventManager.Instance.DispatchEvent(PowerUpEvent.GET_SUPERJUMP);
    }
    #endregion

    /// <summary>
    /// Theme music is not restarted if it is already playing, so it continues across levels of the
    /// same ambient. Castle and Night Forest stop all music before starting their theme; the other
    /// two ambients do not. Any other ambient plays nothing.
    /// </summary>
    private void PlayLevelThemeMusic() {
        if (ScriptableObjectsCache.CONFIG.ambient == Ambient.FRUITFUL_FOREST) {
            if (!AudioManager.Instance.IsPlaying(TetragonConstants.FMODEventsPath.eventPaths[MusicName.FF_THEME3_4_SIDES])) {
                AudioManager.Instance.PlayMusic(TetragonConstants.FMODEventsPath.eventPaths[MusicName.FF_THEME3_4_SIDES]);
            }
        } else if (ScriptableObjectsCache.CONFIG.ambient == Ambient.GNIK_CASTLE) {
            if (!AudioManager.Instance.IsPlaying(TetragonConstants.FMODEventsPath.eventPaths[MusicName.GC_THEME1_THE_CASTLE])) {
                AudioManager.Instance.StopAllMusic();
                AudioManager.Instance.PlayMusic(TetragonConstants.FMODEventsPath.eventPaths[MusicName.GC_THEME1_THE_CASTLE]);
            }
        } else if (ScriptableObjectsCache.CONFIG.ambient == Ambient.NIGHT_FOREST) {
            if (!AudioManager.Instance.IsPlaying(TetragonConstants.FMODEventsPath.eventPaths[MusicName.NF_THEME])) {
                AudioManager.Instance.StopAllMusic();
                AudioManager.Instance.PlayMusic(TetragonConstants.FMODEventsPath.eventPaths[MusicName.NF_THEME]);
            }
        } else if (ScriptableObjectsCache.CONFIG.ambient == Ambient.ANCIENT_STONES) {
            if (!AudioManager.Instance.IsPlaying(TetragonConstants.FMODEventsPath.eventPaths[MusicName.AS_THEME])) {
                AudioManager.Instance.PlayMusic(TetragonConstants.FMODEventsPath.eventPaths[MusicName.AS_THEME]);
            }
        }
    }


    /// <summary>
    /// Only Gnik Castle has any effect here. The garden and dungeon levels replace all ambience.
    /// The clock tick is added on top in the clock room and stopped in every other castle level.
    /// For example, going from the clock room to the garden while the garden ambience is already
    /// playing skips the first block, and the second block still stops the tick.
    /// </summary>
    private void PlayEspecialLevelSounds() {
        if (ScriptableObjectsCache.CONFIG.ambient == Ambient.FRUITFUL_FOREST) {

        } else if (ScriptableObjectsCache.CONFIG.ambient == Ambient.GNIK_CASTLE) {
            if (name == "GC_Lv_OctopusGarden") {
                if (!AudioManager.Instance.IsPlaying(TetragonConstants.FMODEventsPath.eventPaths[AmbienceName.GC_GARDEN])) {
                    AudioManager.Instance.StopAllAmbience();
                    AudioManager.Instance.PlayAmbience(TetragonConstants.FMODEventsPath.eventPaths[AmbienceName.GC_GARDEN]);
                }
            } else if (name == "GC_Lv_Dungeon") {
                if (!AudioManager.Instance.IsPlaying(TetragonConstants.FMODEventsPath.eventPaths[AmbienceName.GC_DUNGEON])) {
                    AudioManager.Instance.StopAllAmbience();
                    AudioManager.Instance.PlayAmbience(TetragonConstants.FMODEventsPath.eventPaths[AmbienceName.GC_DUNGEON]);
                }
            }

            if (name == "GC_Lv_ClockRoom") {
                if (!AudioManager.Instance.IsPlaying(TetragonConstants.FMODEventsPath.eventPaths[AmbienceName.CLOCK_TICK])) {
                    AudioManager.Instance.PlayAmbience(TetragonConstants.FMODEventsPath.eventPaths[AmbienceName.CLOCK_TICK]);
                }
            } else if (AudioManager.Instance.IsPlaying(TetragonConstants.FMODEventsPath.eventPaths[AmbienceName.CLOCK_TICK])) {
                AudioManager.Instance.StopAmbience(TetragonConstants.FMODEventsPath.eventPaths[AmbienceName.CLOCK_TICK]);
            }
        } else if (ScriptableObjectsCache.CONFIG.ambient == Ambient.NIGHT_FOREST) {
           
        }
    }
}
