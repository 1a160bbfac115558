/*
 * Runs while this scene is loaded beside one other level scene. Awake switches off scene loading
 * and the loading screen and turns level edit mode on. Start then finds the other scene and moves
 * any input manager roots into this scene. It runs the manual Awake/Start pass over the level's
 * root object and finally begins the level and dispatches START_GAME. Unloading any scene turns
 * edit mode back off, and while active the object answers the portal start event by requesting a
 * level reset.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class RenderSolution : MonoBehaviour, IGameEventListener
{
    private const string RENDER_SOLUTION_SCENE_KEY = "RenderSolution";

    [SerializeField]
    private SceneLoadManager sceneLoadManager;

    [SerializeField]
    private GameManager gameManager;

    [SerializeField]
    private LoadingScreenController loadScreenController;

    [SerializeField]
    private UIFramesController framesController;

    /// <summary>
    /// Name of the first loaded scene whose name is not the scene key; set in Start.
    /// </summary>
    private string otherSceneName;

    /// <summary>
    /// Found in Awake; the destination for the moved input managers.
    /// </summary>
    private Scene myScene;

    private Enum[] eventsToRegister = {PortalEvent.ENTER_PORTAL_START_TRIGGERED_ON_PORTAL
                                        };


    private void Awake()
    {
        
        sceneLoadManager.enabled = false;
        loadScreenController.enabled = false;
        loadScreenController.gameObject.SetActive(false);
        // Sets the instance field and the static flag in one chained assignment.
        gameManager.levelEditMode = GameManager.LEVEL_EDIT_MODE = true;
        SceneManager.sceneUnloaded += OnSceneUnloaded;
        Register();
        // Must run before Start, because RepositionInputManager moves roots into myScene.
        SetMyScene();
    }
    

    private void Start()
    {
        for (int i = 0; i < SceneManager.sceneCount; i++)
        {
            var loadedScene = SceneManager.GetSceneAt(i);
            if (loadedScene.name != RENDER_SOLUTION_SCENE_KEY)
            {
                otherSceneName = loadedScene.name;
                break;
            }
        }
        // Takes the level scene's first root object as the level root, so that scene needs at
        // least one root object or the index throws.
        sceneLoadManager.CurrentScene = SceneManager.GetSceneByName(otherSceneName).GetRootGameObjects()[0];

        GameEventManager.Instance.DispatchEvent(PowerUpEvent.UPDATE_POWERUP_STATE, new object[] { gameManager.gameConfiguration.lantern, gameManager.gameConfiguration.superJump });

        // Moved before activation, so the input managers belong to this scene and are not
        // destroyed if the level scene is unloaded.
        RepositionInputManager();
        GameObject scene = SceneManager.GetSceneByName(otherSceneName).GetRootGameObjects()[0];
        // The callback runs only after every ManualAwake, a frame end and every ManualStart, so
        // the LevelManager begins on fully set-up components.
        StartCoroutine(ManualGameObjectActivator.StartSyncronousGameObjectsManualActivation(scene, () =>
        {
            scene.GetComponent<LevelManager>().BeginLevelBehaviour(gameManager);
            framesController.GoToFinalPosition();
            GameEventManager.Instance.DispatchEvent(GameEvent.START_GAME);

        }));
    }


    private void OnDestroy()
    {
        Unregister();
        SceneManager.sceneUnloaded -= OnSceneUnloaded;
    }

    /// <summary>
    /// Waits three seconds of scaled time, then enables the given behaviour.
    /// </summary>
    private IEnumerator ReEnableComponent(Behaviour behaviour)
    {
        yield return new WaitForSeconds(3);
        behaviour.enabled = true;
    }

    /// <summary>
    /// Fires for any unloaded scene, not only the level scene.
    /// </summary>
    private void OnSceneUnloaded(Scene scene)
    {
        gameManager.levelEditMode = false;    
        GameManager.LEVEL_EDIT_MODE = false;    
    }

    #region Events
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
        return gameObject.activeSelf;
    }

    public void OnEvent(Enum gameEvent, object infoObject = null)
    {
        if (gameEvent.IsEquals(PortalEvent.ENTER_PORTAL_START_TRIGGERED_ON_PORTAL))
        {
            GameEventManager.Instance.DispatchEvent(SceneEvent.RESET_LEVEL);
        }
    }
    #endregion


    private void RepositionInputManager()
    {
        for (int i = 0; i < SceneManager.sceneCount; i++)
        {
            var scene = SceneManager.GetSceneAt(i);
            var roots = scene.GetRootGameObjects();

            for (int j = 0; j < roots.Length; j++)
            {
                if (roots[j].GetComponent<MobileInputManager>() != null)
                {
                    SceneManager.MoveGameObjectToScene(roots[j], myScene);
                }
                else if (roots[j].GetComponent<DesktopInputManager>() != null)
                {
                    SceneManager.MoveGameObjectToScene(roots[j], myScene);
                }
            }

        }
    }

    private void SetMyScene()
    {
        for (int i = 0; i < SceneManager.sceneCount; i++)
        {
            var scene = SceneManager.GetSceneAt(i);
            if (scene.name == RENDER_SOLUTION_SCENE_KEY)
            {
                myScene = scene;
                break;
            }
        }
    }
}
