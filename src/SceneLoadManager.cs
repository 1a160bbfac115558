/*
 * Loads an ambient's levels additively in order, keeping the played level active while up to two
 * following regular levels wait preloaded and inactive after being rendered as background
 * snapshots. StartGameLoad reads the order and StartLoadingScenePipeline loads the first level,
 * chaining callbacks through TryLoadNewScene, which first parks any hidden levels at that index in
 * hiddenLevels. LoadNextScene runs the SceneTransitionManager effect, unloads the level left,
 * activates the front preloaded level and then preloads one more. Each loaded scene's first root
 * object is renamed to the scene name so later lookups and unloads can use it.
 */
using MathResources;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class SceneLoadManager : MonoBehaviour
{
    [SerializeField]
    private Ambient ambient;

    [SerializeField]
    private LevelSnapshot levelSnapshot;
    [SerializeField]
    private Transform[] backgrounds;
    [SerializeField]
    private SpriteRenderer snapshotRenderer;
    [SerializeField]
    private Camera snapshotCamera;
    [SerializeField]
    private GameObject deathScreen;
    [SerializeField]
    private GameConfigurationObject gameConfiguration;
    [SerializeField]
    private LevelTransitionSettingsObject levelTransitionSettings;
    [SerializeField]
    private Material[] usedMaterial;

    /// <summary>
    /// Working copy of the ambient's scene order; hidden entries are removed from it as they load,
    /// so its indices count regular levels only, while ambientOrderData keeps the full list.
    /// </summary>
    private List<AmbientSceneData> currentAmbientScenes;
    public Ambient Ambient { get { return ambient; } }

    private Dictionary<Ambient, string[]> ambientScenesList;
    private GameObject background;
    /// <summary>
    /// Index in currentAmbientScenes of the regular level after the one being played; once loading
    /// settles, the current level sits at nextScene - 1.
    /// </summary>
    private int nextScene;
    private AmbientSceneOrderData ambientOrderData;
    /// <summary>
    /// Hidden levels loaded and kept inactive, keyed by the index of the regular level that follows
    /// them after their removal; with order A, H, B the entry is hiddenLevels[1] = H, reachable
    /// while A is played and nextScene is 1.
    /// </summary>
    private Dictionary<int, GameObject> hiddenLevels = new Dictionary<int, GameObject>();
    /// <summary>
    /// Count of sceneUnloaded events StartCompleteGameLoad still waits for before the fresh load
    /// starts.
    /// </summary>
    private int totalScenesToUnload;
    /// <summary>
    /// Which of the two backgrounds (0 or 1) was updated last; it toggles with each level change,
    /// and the other index is treated as the current background.
    /// </summary>
    private int lastUpdatedBackground;
    /// <summary>
    /// Regular level parked while the player is inside a hidden level, restored by
    /// ReturnToPreviousLevel.
    /// </summary>
    private GameObject previousLevel;
    private GameObject currentScene;
    public GameObject CurrentScene { get { return currentScene; } set { currentScene = value; } }
    private string currentSceneName;
    private PlayerController currentScenePlayerController;
    public PlayerController CurrentScenePlayerController { get { return currentScenePlayerController; } }
    private TowerManager currentSceneTowerManager;
    public TowerManager CurrentSceneTowerManager { get { return currentSceneTowerManager; } }

    public bool TweenAlpha;
    private bool onFirstLoad = true;
    /// <summary>
    /// Index under which OnAsyncHiddenSceneLoaded stores the hidden level it receives; one hidden
    /// load is tracked at a time.
    /// </summary>
    private int lastLevelIndexLoaded;
    /// <summary>
    /// Set when the requested start level is hidden, so the pipeline loads the level before it and
    /// switches into the hidden one once it is parked.
    /// </summary>
    private bool firstLevelIsHidden;
    /// <summary>
    /// Continuation run by CheckForHiddenLevel once no hidden level is left at the index; a new
    /// TryLoadNewScene call replaces it.
    /// </summary>
    private Action cachedSceneLoad;
    private SceneTransitionManager transitionManager;
    /// <summary>
    /// Preloaded regular levels in play order, waiting inactive; index 0 is activated next.
    /// StartCompleteGameLoad also reuses it as the list of scenes to unload.
    /// </summary>
    private List<GameObject> nextScenes = new List<GameObject>();

    public UnityEvent OnFinishedChangingLevel;


    /// <summary>
    /// Looks up display text keyed by the root object's name, which the loaders set to the scene
    /// name.
    /// </summary>
    public string GetCurrentSceneName()
    {
        return StringTable.GetText(currentScene.name);
    }

    /// <summary>
    /// Counts one-based through the full scene order, hidden levels included; if the current level
    /// is the third entry, 3 goes to ToRoman with a period appended, and a name not in the order
    /// gives "-".
    /// </summary>
    public string GetCurrentLevelRoman()
    {
        int counter = 0;
        foreach (AmbientSceneData data in ambientOrderData.scenes)
        {
            counter++;
            if (data.name == currentScene.name)
            {
                return MathResources.Utilities.ToRoman(counter) + ".";
            }
        }

        return "-";
    }

    /// <summary>
    /// Zero-based position in the full scene order; a name not found also returns 0, the same as
    /// the first entry.
    /// </summary>
    public int GetCurrentLevelIndex()
    {
        int counter = 0;
        foreach (AmbientSceneData data in ambientOrderData.scenes)
        {
            if (data.name == currentScene.name)
            {
                return counter;
            }
            counter++;
        }

        return 0;
    }
    /// <summary>
    /// Creates the transition component at runtime and hands it the serialized settings, materials
    /// and backgrounds; every transition call needs this done first.
    /// </summary>
    private void Awake()
    {
        transitionManager = gameObject.AddComponent<SceneTransitionManager>();
        transitionManager.Initialize(levelTransitionSettings, usedMaterial, backgrounds);
    }

    /// <summary>
    /// Requires a hidden level parked under nextScene, meaning one that sits between the current
    /// level and the next regular one.
    /// </summary>
    public void ActivateHiddenLevel()
    {
        if (!hiddenLevels.ContainsKey(nextScene))
        {
            Debug.LogError("Trying to activate hidden level in scene " + currentScene.name + " but there is no hidden level to this scene");
            return;
        }
        // The current level is kept as previousLevel so ReturnToPreviousLevel can bring it back.
        previousLevel = currentScene;
        currentScene.SetActive(false);
        StartCoroutine(SettingUpHiddenLevel());
    }

    private IEnumerator SettingUpHiddenLevel()
    {
        // The swap waits until the end of the frame in which the old level was deactivated.
        yield return new WaitForEndOfFrame();
        currentScene = hiddenLevels[nextScene];
        hiddenLevels[nextScene].SetActive(true);
        // The player object was switched off when the hidden level was parked, so it is enabled
        // here before references are refreshed.
        hiddenLevels[nextScene].GetComponentInChildren<PlayerController>(true).gameObject.SetActive(true);
        GetReferences();
        OnFinishedChangingLevel.Invoke();
    }

    private IEnumerator ResettingMainLevel()
    {
        yield return new WaitForEndOfFrame();
        currentScene = previousLevel;
        currentScene.SetActive(true);
        // The hidden level stays loaded and listed in hiddenLevels; it is unloaded by the next
        // transition or a complete reload.
        HiddenLevelPortalBehaviour portal = currentScene.GetComponentInChildren<HiddenLevelPortalBehaviour>(true);
        portal.ClosePortal();
        GetReferences();
        OnFinishedChangingLevel.Invoke();
    }

    public void ReturnToPreviousLevel()
    {
        currentScene.SetActive(false);
        StartCoroutine(ResettingMainLevel());
    }

    /// <summary>
    /// Counts the current level plus every preloaded or hidden one (and a parked previous level) as
    /// scenes to unload; StartGameLoad only runs once all of them report unloaded.
    /// </summary>
    public void StartCompleteGameLoad()
    {
        // Puts both backgrounds back at their starting slots and resets the counters so the next
        // load starts like the first one, sending RESUME_LOADING again.
        SceneRenderEventDispatcher.DispatchResetRotationEvent();
        ResetMaterialsTransparency();
        lastUpdatedBackground = 0;
        nextScene = 0;
        onFirstLoad = true;
        backgrounds[0].GetComponentInChildren<BackgroundBehaviour>().GoToMainPosition();
        backgrounds[1].GetComponentInChildren<BackgroundBehaviour>().GoToSecondaryPosition();

        UpdateBackgroundMaterial();
        // With no level loaded there is nothing to unload, so the load starts at once.
        if (currentScene == null)
        {
            nextScenes.Clear();
            StartGameLoad();
            return;
        }
        // nextScenes already holds the preloaded levels, so adding the current one makes it the
        // full unload list.
        nextScenes.Add(currentScene);
        // The parked hidden levels go as well; the one the player is in is already the current one.
        nextScenes.AddRange(hiddenLevels.Values.Where(level => level != null && !nextScenes.Contains(level)));
        hiddenLevels.Clear();

        totalScenesToUnload = nextScenes.Count;
        // Drops a pending ResetCurrentScene reload handler so these unloads don't trigger a
        // reload.
        SceneManager.sceneUnloaded -= OnSceneResetUnload;
        SceneManager.sceneUnloaded += OnSceneRemoved;
        // Back from a hidden level, the parked previous level is the current one, unloaded below.
        if(previousLevel != null && previousLevel != currentScene)
        {
            totalScenesToUnload++;
            SceneManager.UnloadSceneAsync(previousLevel.scene.name);
        }
        foreach (GameObject scene in nextScenes)
        {
            SceneManager.UnloadSceneAsync(scene.scene.name);
        }
    }

    /// <summary>
    /// sceneUnloaded fires once per unloaded scene, so each call counts one down; at zero the
    /// handler detaches and the configured level loads. With a current level and one preloaded
    /// level, two events arrive before StartGameLoad runs.
    /// </summary>
    private void OnSceneRemoved(Scene arg0)
    {
        totalScenesToUnload--;
        if (totalScenesToUnload <= 0)
        {
            SceneManager.sceneUnloaded -= OnSceneRemoved;
            nextScenes.Clear();
            StartGameLoad();
        }
    }


    public void StartGameLoad()
    {
        DirectionOperations.SetWorldRotationMatrix(DirectionOperations.DOWN_MATRIX);
        // Level index and ambient come from gameConfiguration, not from the serialized ambient
        // field.
        nextScene = gameConfiguration.levelIndex;
        ambientOrderData = AmbientsDataUtils.LoadAmbientsData(gameConfiguration.ambient);
        // A copy, so removing hidden entries leaves ambientOrderData untouched for level
        // numbering.
        currentAmbientScenes = ambientOrderData.scenes.ToList();
        StartLoadingScenePipeline();
    }

    public void Reset()
    {
        // Loads the main level in single mode, which closes every scene loaded additively here.
        SceneManager.LoadScene(TetragonConstants.TextConstants.MAIN_LEVEL_NAME);
    }
    public void SetAmbient(Ambient value)
    {
        ambient = value;
    }

    /// <summary>
    /// Setting this public field triggers LoadNextScene on the next Update, after which the field
    /// clears itself.
    /// </summary>
    public bool loadnext = false;

    private void Update()
    {
        if (loadnext)
        {
            loadnext = false;
            LoadNextScene();
        }
    }

    public void LoadNextScene()
    {

        // With nothing preloaded, no transition runs and only the load-finished events are sent.
        if (nextScenes.Count <= 0)
        {
            OnLoadFinished();
            return;
        }
        ResetCameraRotation();
        // OnTransitionCompleted continues the change once the level has moved out.
        StartCoroutine(transitionManager.StartLevelTransitionEffect(lastUpdatedBackground, currentScene, OnTransitionCompleted));
        AudioManager.Instance.PlaySoundEffect(TetragonConstants.FMODEventsPath.eventPaths[SoundEffectName.ZOOM_IN]);
    }

    private void OnTransitionCompleted()
    {
        // A hidden level between the level left and the next one can no longer be reached, so it
        // is unloaded and forgotten.
        if (hiddenLevels.ContainsKey(nextScene) && hiddenLevels[nextScene] != null)
        {
            SceneManager.UnloadSceneAsync(hiddenLevels[nextScene].name);
            hiddenLevels.Remove(nextScene);
        }
        // Advances nextScene and the background slot; the level just left now sits at nextScene -
        // 2. Example: playing index 0 with nextScene 1, the count becomes 2 and index 0 is
        // unloaded.
        nextScene++;
        lastUpdatedBackground = (lastUpdatedBackground + 1) % 2;
        SceneManager.UnloadSceneAsync(currentAmbientScenes[nextScene - 2].name);
        StartCoroutine(ShowLevel());
    }

    /// <summary>
    /// Moves the camera's z roll onto the shown background (the slot not last updated) and onto the
    /// current level, then sends the reset-rotation event; with the camera at 90 degrees and the
    /// background angle at 30, the angle becomes -60 and the level's z rotation -90.
    /// </summary>
    private void ResetCameraRotation()
    {
        Transform bg = backgrounds[(lastUpdatedBackground + 1) % 2];
        BackgroundBehaviour bgBehaviour = bg.GetComponentInChildren<BackgroundBehaviour>();
        bgBehaviour.Angle -= Camera.main.transform.localEulerAngles.z;
        currentScene.transform.localEulerAngles = new Vector3(0, 0, -Camera.main.transform.localEulerAngles.z);
        SceneRenderEventDispatcher.DispatchResetRotationEvent();
    }

    private void ActivateNextScene()
    {
        // Takes the front preloaded level; the player object disabled at preload is enabled after
        // references are refreshed.
        currentScene = nextScenes[0];
        nextScenes[0].SetActive(true);
        nextScenes.RemoveAt(0);
        GetReferences();
        currentScenePlayerController.gameObject.SetActive(true);
        OnFinishedChangingLevel.Invoke();
    }

    private IEnumerator ShowLevel()
    {
        yield return new WaitForEndOfFrame();
        // The fade's callback preloads the following level, so that load starts only after the
        // fade ends, while the new level becomes active in this same frame.
        StartCoroutine(transitionManager.FadeOutBackground(lastUpdatedBackground, AsyncLoadScene));
        ActivateNextScene();
        ResetMaterialsTransparency();
        GameEventManager.Instance.DispatchEvent(GameEvent.EXIT_TRANSITION);
    }

    private void SetSpriteMaterialFromAssetBundleAlpha(float alpha)
    {
        // Acts only when assets come from a server bundle and the cached default sprite material
        // exists.
        if(gameConfiguration.loadAssetBundleFromServer && AssetBundleCache.spriteDefaultMaterial)
        {
            Material mat = AssetBundleCache.spriteDefaultMaterial;
            Color color = mat.color;
            color.a = alpha;
            mat.color = color;
        }
    }

    public void ResetMaterialsTransparency()
    {
        transitionManager.ResetMaterialsTransparency();
    }

    public void ResetCurrentScene()
    {
        // The name is stored because the reload happens after the object is gone.
        currentSceneName = currentScene.name;
        SceneRenderEventDispatcher.DispatchResetRotationEvent();
        SceneManager.UnloadSceneAsync(currentSceneName);
        // sceneUnloaded fires for any scene, so the first unload received starts the reload.
        SceneManager.sceneUnloaded += OnSceneResetUnload;
    }

    private void OnSceneResetUnload(Scene scene)
    {
        // Detaches first so the reload runs once.
        SceneManager.sceneUnloaded -= OnSceneResetUnload;

        SceneManager.LoadSceneAsync(currentSceneName, LoadSceneMode.Additive);
        SceneManager.sceneLoaded += OnSceneReset;
    }

    private void OnSceneReset(Scene scene, LoadSceneMode arg1)
    {
        SceneManager.sceneLoaded -= OnSceneReset;
        // The level is taken as the scene's first root object and renamed to the scene name so
        // later lookups by name work.
        currentScene = scene.GetRootGameObjects()[0];
        currentScene.transform.position = Vector3.zero;
        currentScene.name = scene.name;
        GetReferences();
        StartCoroutine(ManualGameObjectActivator.StartSyncronousGameObjectsManualActivation(currentScene));
        GameEventManager.Instance.DispatchEvent(GameEvent.START_GAME);
    }

    private void TryLoadNewScene(int sceneIndex, Action cachedLoad)
    {
        cachedSceneLoad = cachedLoad;
        CheckForHiddenLevel(sceneIndex);
    }

    private void CheckForHiddenLevel(int sceneIndex)
    {
        // Past the end of the list there is nothing to check, so the continuation runs directly.
        if (sceneIndex >= currentAmbientScenes.Count)
        {
            cachedSceneLoad();
            return;
        }
        // A hidden entry is loaded and parked before the continuation runs; each further hidden
        // entry at the same index loads in turn.
        if (currentAmbientScenes[sceneIndex].IsHidden())
        {
            LoadHiddenLevel(sceneIndex);
        }
        else
        {
            cachedSceneLoad();
        }
    }

    private void LoadHiddenLevel(int sceneIndex)
    {
        AmbientSceneData newScene = currentAmbientScenes[sceneIndex];
        // Removing it shifts the next entry into sceneIndex, which CheckForHiddenLevel inspects
        // again once this load completes.
        currentAmbientScenes.RemoveAt(sceneIndex);
        lastLevelIndexLoaded = sceneIndex;
        SceneManager.sceneLoaded += OnAsyncHiddenSceneLoaded;
        SceneManager.LoadSceneAsync(newScene.name, LoadSceneMode.Additive);
    }

    private void OnAsyncHiddenSceneLoaded(Scene scene, LoadSceneMode arg1)
    {
        GameObject loadedScene = scene.GetRootGameObjects()[0];
        // Stored under the compacted index, so a second hidden level met at that index replaces
        // the first in the map.
        hiddenLevels[lastLevelIndexLoaded] = loadedScene;
        loadedScene.name = scene.name;
        loadedScene.GetComponentInChildren<PlayerController>(true).gameObject.SetActive(false);
        // The coroutine collects the scene's active manual-activation components before its first
        // yield, so it gets them before the next line deactivates the level; the player, already
        // disabled, is left out.
        StartCoroutine(StartAsyncGameObjectManualActivation(loadedScene));
        loadedScene.SetActive(false);
        SceneManager.sceneLoaded -= OnAsyncHiddenSceneLoaded;
        // Rechecks the same index, which now holds the entry that followed the hidden one.
        CheckForHiddenLevel(lastLevelIndexLoaded);
    }

    public void StartLoadingScenePipeline()
    {
        // A hidden start level is loaded by starting one index earlier: the level before it loads
        // as the current level, and the hidden one is parked and entered from there. Example:
        // order A, H, B with level index 1 loads A at 0, parks H under 1 and then enters H.
        if (currentAmbientScenes[nextScene].IsHidden())
        {
            nextScene--;
            firstLevelIsHidden = true;
        }
        TryLoadNewScene(nextScene, () =>
        {
            // A hidden level parked under this index during the check is started directly instead
            // of loading a regular scene.
            if (hiddenLevels.ContainsKey(nextScene))
            {
                hiddenLevels[nextScene].GetComponentInChildren<PlayerController>(true).gameObject.SetActive(true);
                OnFirstSceneLoaded(hiddenLevels[nextScene].scene, LoadSceneMode.Additive);

            }
            else
            {
                SceneManager.sceneLoaded += OnFirstSceneLoaded;
                SceneManager.LoadSceneAsync(currentAmbientScenes[nextScene].name, LoadSceneMode.Additive);
            }
        });
    }



    private void OnFirstSceneLoaded(Scene scene, LoadSceneMode loadMode)
    {
        SceneManager.sceneLoaded -= OnFirstSceneLoaded;
        currentScene = scene.GetRootGameObjects()[0];
        currentScene.SetActive(true);
        currentScene.name = scene.name;
        currentScene.transform.position = Vector3.zero;

        GetReferences();
        // OnFinishedChangingLevel fires only after the synchronous manual activation finishes.
        StartCoroutine(ManualGameObjectActivator.StartSyncronousGameObjectsManualActivation(currentScene, ()=>{
            OnFinishedChangingLevel.Invoke();
        }));
        // From here on, nextScene points at the level to preload after the current one.
        nextScene++;

        lastUpdatedBackground = (lastUpdatedBackground + 1) % 2;

        if (currentAmbientScenes.Count > nextScene)
        {
            // Parks any hidden levels that follow, then enters a hidden start level and preloads
            // the next regular level.
            TryLoadNewScene(nextScene, () =>
            {
                if (firstLevelIsHidden)
                {
                    firstLevelIsHidden = false;
                    ActivateHiddenLevel();
                }
                if (currentAmbientScenes.Count > nextScene)
                {
                    // OnBackgroundSceneLoaded handles the first preload; it stays subscribed until
                    // its render finishes.
                    SceneManager.sceneLoaded += OnBackgroundSceneLoaded;
                    SceneManager.LoadSceneAsync(currentAmbientScenes[nextScene].name, LoadSceneMode.Additive);
                }
                else
                {
                    OnLoadFinished();
                }
            });
        }
        else
        {
            OnLoadFinished();
        }
    }

    public void GetReferences()
    {
        currentScenePlayerController = currentScene.GetComponentInChildren<PlayerController>(true);
        currentSceneTowerManager = currentScene.GetComponentInChildren<TowerManager>(true);
    }

    /// <summary>
    /// Places the preloaded level at the print position, active but without its player, so
    /// levelSnapshot can render it with index 0 before it is hidden.
    /// </summary>
    private void OnBackgroundSceneLoaded(Scene scene, LoadSceneMode loadMode)
    {
        GameObject loadedScene = scene.GetRootGameObjects()[0];
        loadedScene.name = scene.name;
        loadedScene.GetComponentInChildren<PlayerController>(true).gameObject.SetActive(false);
        loadedScene.SetActive(true);
        loadedScene.transform.position = TetragonConstants.Constants.BACKGROUND_PRINT_POSITION;
        StartCoroutine(ManualGameObjectActivator.StartSyncronousGameObjectsManualActivation(loadedScene));
        nextScenes.Add(loadedScene);
        StartCoroutine(RenderBackground(OnBackgroundRendered, 0));
    }

    private void OnBackgroundRendered()
    {
        SceneManager.sceneLoaded -= OnBackgroundSceneLoaded;
        // Moves the rendered level back to the origin and deactivates it until ActivateNextScene;
        // a second level is then preloaded.
        background = nextScenes[0];
        background.transform.position = Vector3.zero;
        background.SetActive(false);
        AsyncLoadScene();
    }

    /// <summary>
    /// Preloads the level after nextScene, so at most two regular levels wait in nextScenes; at the
    /// end of the list only the finished events are sent.
    /// </summary>
    private void AsyncLoadScene()
    {
        if(nextScene + 1 >= currentAmbientScenes.Count)
        {
            OnLoadFinished();
            return;
        }
        TryLoadNewScene(nextScene + 1, () =>
        {
            if (currentAmbientScenes.Count > nextScene + 1)
            {
                // sceneLoaded is raised only when activation is allowed, after the coroutine's
                // wait, so subscribing after the start still catches it.
                StartCoroutine(LoadAsyncScene(nextScene + 1));
                SceneManager.sceneLoaded += OnBackgroundAsyncSceneLoaded;
            }
            else
            {
                OnLoadFinished();
            }
        });
    }

    IEnumerator LoadAsyncScene(int sceneIndex)
    {
        AsyncOperation asyncOperation = SceneManager.LoadSceneAsync(currentAmbientScenes[sceneIndex].name, LoadSceneMode.Additive);
        // Activation is held back and progress stops at 0.9 until it is allowed; a further
        // two-second delay passes before the scene activates.
        asyncOperation.allowSceneActivation = false;

        while (asyncOperation.progress < 0.9f)
        {
            yield return new WaitForEndOfFrame();
        }
        yield return new WaitForSeconds(2);
        asyncOperation.allowSceneActivation = true;
        Debug.Log("Scene activated!");
    }

    private void OnBackgroundAsyncSceneLoaded(Scene scene, LoadSceneMode arg1)
    {
        GameObject loadedScene = scene.GetRootGameObjects()[0];
        loadedScene.name = scene.name;
        loadedScene.GetComponentInChildren<PlayerController>(true).gameObject.SetActive(false);
        loadedScene.transform.position = TetragonConstants.Constants.BACKGROUND_PRINT_POSITION;

        loadedScene.SetActive(true);

        nextScenes.Add(loadedScene);
        StartCoroutine(StartAsyncGameObjectManualActivation(loadedScene));
        SceneManager.sceneLoaded -= OnBackgroundAsyncSceneLoaded;
        // This render passes the current background slot index rather than 0.
        StartCoroutine(RenderBackground(OnAsyncBackgroundRenderedCallback, lastUpdatedBackground));
    }

    /// <summary>
    /// Gathers the components first, then starts the awake pass and the start pass one frame apart.
    /// </summary>
    private IEnumerator StartAsyncGameObjectManualActivation(GameObject sceneGameObject)
    {
        ManualActivatableMonoBehaviour[] gameObjects = (sceneGameObject.GetComponentsInChildren<ManualActivatableMonoBehaviour>());
        yield return new WaitForEndOfFrame();
        StartCoroutine(ManualGameObjectActivator.AsyncronizedManualAwake(gameObjects));
        yield return new WaitForEndOfFrame();
        StartCoroutine(ManualGameObjectActivator.AsyncronizedManualStart(gameObjects));
    }

    private void OnAsyncBackgroundRenderedCallback()
    {
        // The second preloaded level, the one after the upcoming level, is returned to the origin
        // and hidden.
        background = nextScenes[1];
        background.transform.position = Vector3.zero;
        background.SetActive(false);
        OnLoadFinished();
    }

    private void OnLoadFinished()
    {
        // RESUME_LOADING goes out once per complete load; FINISHED_NEXT_LEVEL_LOAD goes out on
        // every finish.
        if (onFirstLoad)
        {
            onFirstLoad = false;
            GameEventManager.Instance.DispatchEvent(GameEvent.RESUME_LOADING);
        }
        GameEventManager.Instance.DispatchEvent(SceneEvent.FINISHED_NEXT_LEVEL_LOAD);
    }

    private IEnumerator RenderBackground(Action callBack, int index)
    {
        // Defers the snapshot render to the end of the frame in which the level was placed and
        // activated.
        yield return new WaitForEndOfFrame();
        levelSnapshot.RuntimeRender(callBack, index);
    }

    public void UpdateBackgroundMaterial()
    {
        // Both background meshes, the snapshot sprite and both camera colors come from the
        // GameManager on this object, for the ambient in ScriptableObjectsCache.CONFIG cast to its
        // integer index.
        backgrounds[0].GetComponentInChildren<BackgroundBehaviour>().GetComponent<MeshRenderer>().material =
        GetComponent<GameManager>().GetAmbientFarMaterial((int)ScriptableObjectsCache.CONFIG.ambient);
        backgrounds[1].GetComponentInChildren<BackgroundBehaviour>().GetComponent<MeshRenderer>().material =
        GetComponent<GameManager>().GetAmbientFarMaterial((int)ScriptableObjectsCache.CONFIG.ambient);

        snapshotRenderer.sprite = GetComponent<GameManager>().GetAmbientSnapshotSprite((int)ScriptableObjectsCache.CONFIG.ambient);

        GetComponentInChildren<SceneRenderer>().SetSceneCameraBackgroundColor(GetComponent<GameManager>().GetAmbientCameraBackgroundColor((int)ScriptableObjectsCache.CONFIG.ambient));
        snapshotCamera.backgroundColor = GetComponent<GameManager>().GetAmbientCameraBackgroundColor((int)ScriptableObjectsCache.CONFIG.ambient);
    }

}
