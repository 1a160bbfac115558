/*
 * Debug overlay that shows frame rate, allocated memory, event listener count, elapsed time and
 * world direction each frame, plus logs of player and game state changes. Other code records
 * states through the static AddPlayerState and AddGameState, which only append to shared static
 * lists and set a dirty flag. Update then adds the new entries to the display text once a
 * GameManager is found. Buttons on the two panels switch between a compact resume view and a full
 * view that pauses the game, toggle tower edit mode and powers, fake a world rotation or request
 * the next level. OnDeactivate unloads the debug scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;
using UnityEngine.Profiling;
using UnityEngine.UI;

public class TetragonDebugTools : MonoBehaviour
{
	static int instances = 0;

	public static bool active = false;

	#region Resume Screen Fields
	[Header("Resume Screen Fields")]
	public GameObject resumeScreen;
	public TextMeshProUGUI fpsResumeDisplayText;
	public TextMeshProUGUI memoryResumeDisplayText;
	public TextMeshProUGUI gameEventListenersResumeDisplayText;
	public TextMeshProUGUI timeSinceStartResumeDisplayText;
	public TextMeshProUGUI worldRotationResumeDisplayText;
	public Image unlockTowersImage;
	public Text unlockTowersText;
	public Image unlockPowersImage;
	public Text unlockPowersText;
	#endregion

	#region Full Screen Fields
	[Header("Full Screen Fields")]
	public GameObject fullScreen;
	public TextMeshProUGUI fpsFullscreenDisplayText;
	public TextMeshProUGUI memoryFullscreenDisplayText;
	public TextMeshProUGUI gameEventListenersFullscreenDisplayText;
	public TextMeshProUGUI timeSinceStartFullscreenDisplayText;
    public TextMeshProUGUI playerStateDisplayText;
    public TextMeshProUGUI gameStateDisplayText;
	#endregion

	GameManager gameManagerReference;
	/// <summary>
	/// Finds the scene's GameManager on first use and caches it. Unity's overloaded null check
	/// treats a destroyed manager as null, so the search runs again then, and on every access while
	/// no manager exists.
	/// </summary>
	private GameManager GameManagerReference
	{
		get
		{
			if (gameManagerReference == null)
			{
				gameManagerReference = FindObjectOfType<GameManager>();
			}
			return gameManagerReference;
		}
		set
		{
			gameManagerReference = value;
		}
	}

	/// <summary>
	/// The name and time lists grow together, one pair per AddPlayerState call, so index i in one
	/// matches index i in the other; being static, they outlive any single overlay instance.
	/// </summary>
	private static List<string> playerStatesNamesList = new List<string>();
	private static List<TimeSpan> playerStatesTimesList = new List<TimeSpan>();

	static string playerStatesDisplayString = string.Empty;

	/// <summary>
	/// Set by AddPlayerState and cleared by ProcessPlayerStateUpdate, so the text is rebuilt only
	/// on frames after new entries arrive.
	/// </summary>
	static bool dirtyPlayerStateData = false;
	/// <summary>
	/// Count of entries already appended to the display string; with 3 processed and 2 new, the
	/// next update appends only indexes 3 and 4.
	/// </summary>
	static int lastPlayerStateListSize = 0;
	static float playerStateTextBoxHeight = 0;
	static bool playerStateTextBoxHeightInitialized = false;

	private static List<string> gameStatesNamesList = new List<string>();
	private static List<TimeSpan> gameStatesTimesList = new List<TimeSpan>();

	static string gameStatesDisplayString = string.Empty;

	static bool dirtyGameStateData = false;
	static int lastGameStateListSize = 0;
	static float gameStateTextBoxHeight = 0;
	static bool gameStateTextBoxHeightInitialized = false;

	float timeSinceStart;
	private float milliseconds;
	private float fps;
	private float deltaTime;
	private long totalMemory;
	private int gameEventListeners;
	Direction currentWorldRotation = Direction.RIGHT;

	public TextMeshProUGUI playerStateResumeText;
	public TextMeshProUGUI gameStateResumeText;

	bool towersUnlockState;
	bool powersUnlockState;

	private void Awake()
	{
		Initialize();
		fullScreen.SetActive(false);
		resumeScreen.SetActive(true);
	}

	void Update()
	{
		timeSinceStart = Time.unscaledTime;
		// Formats unscaled time as minutes and seconds: 125.5 s gives 2 and 5.5, shown as
		// 02:05.50.
		timeSinceStartResumeDisplayText.text = ((int)(timeSinceStart / 60)).ToString("00") + ":" + (timeSinceStart % 60).ToString("00.00");
		timeSinceStartFullscreenDisplayText.text = ((int)(timeSinceStart / 60)).ToString("00") + ":" + (timeSinceStart % 60).ToString("00.00");

		// Exponential moving average of frame time with weight 0.1: from 0.020 s, a 0.030 s frame
		// gives 0.021 s, about 47.62 FPS. It starts at 0, so the first frames show a very high
		// FPS.
		deltaTime += (Time.unscaledDeltaTime - deltaTime) * 0.1f;

		milliseconds = deltaTime * 1000f;
		fps = 1f / deltaTime;
		fpsResumeDisplayText.text = "FPS: " + fps.ToString(".00");
		fpsFullscreenDisplayText.text = "FPS: " + fps.ToString(".00");
		totalMemory = GC.GetTotalMemory(true);

		// Allocated bytes divided by 2^20 gives mebibytes, so 104857600 bytes shows as 100.00MB.
		memoryResumeDisplayText.text = "Memory: " + (Profiler.GetTotalAllocatedMemoryLong() / Mathf.Pow(2, 20)).ToString(".00") + "MB";
		memoryFullscreenDisplayText.text = "Memory: " + (Profiler.GetTotalAllocatedMemoryLong() / Mathf.Pow(2, 20)).ToString(".00") + "MB";

		gameEventListeners = GameEventManager.Instance.GetListenersAmount();
		gameEventListenersResumeDisplayText.text = "GE Listeners: " + gameEventListeners;
		gameEventListenersFullscreenDisplayText.text = "GE Listeners: " + gameEventListeners;

		// State logs are flushed only while a GameManager exists, so entries added earlier wait in
		// the static lists until one is found.
		if (GameManagerReference != null)
		{
			if (dirtyPlayerStateData)
			{
				ProcessPlayerStateUpdate();
			}
		}

		if (GameManagerReference != null)
		{
			if (dirtyGameStateData)
			{
				ProcessGameStateUpdate();
			}
		}

		if (GameManagerReference != null)
		{
			// The label is written only when the world direction differs from the last shown
			// value, which starts at RIGHT.
			if (currentWorldRotation != DirectionOperations.WorldDirection())
			{
				currentWorldRotation = DirectionOperations.WorldDirection();
				worldRotationResumeDisplayText.text = currentWorldRotation.ToString();
			}
		}
	}

	public void DisplayResumeScreen()
	{
		if (GameManagerReference != null)
		{
			GameManagerReference.ResumeGame();
		}

		fullScreen.SetActive(false);
		resumeScreen.SetActive(true);
	}

	public void DisplayFullScreen()
	{
		if (GameManagerReference != null)
		{
			// Pausing goes through the manager's fake input command, while DisplayResumeScreen
			// calls ResumeGame directly.
			GameManagerReference.OnFakeInputCommand(InputCommand.ON_PAUSE);
		}

		resumeScreen.SetActive(false);
		fullScreen.SetActive(true);
	}

	void Initialize()
	{
		totalMemory = GC.GetTotalMemory(true);

		active = true;

		//Fix canvas camera;
		CanvasOrientationController canvasOrientationController = GetComponentInChildren<CanvasOrientationController>();

		if (canvasOrientationController != null)
		{
			canvasOrientationController.UICamera = Camera.main;
		}
	}

	/// <summary>
	/// Adds a player state.
	/// </summary>
	/// <param name="state">State.</param>
	public static void AddPlayerState(string state, TimeSpan timeSinceStart)
	{
		// Only records the entry and marks it dirty; the text is built later in Update, so this
		// works with no overlay in the scene.
		playerStatesNamesList.Add(state);
		playerStatesTimesList.Add(timeSinceStart);

		dirtyPlayerStateData = true;
	}

	/// <summary>
	/// Adds the state of the game.
	/// </summary>
	/// <param name="state">State.</param>
	public static void AddGameState(string state, TimeSpan timeSinceStart)
	{
		gameStatesNamesList.Add(state);
		gameStatesTimesList.Add(timeSinceStart);

		dirtyGameStateData = true;
	}

	/// <summary>
	/// Uses only the TimeSpan's minute, second and millisecond parts: 1 min 5.03 s gives 01:05:030
	/// -- state&lt;br&gt;, and hours are not shown.
	/// </summary>
	static string BuildDisplayString(string state, TimeSpan timeSpan)
	{
		return timeSpan.Minutes.ToString("00") + ":" + timeSpan.Seconds.ToString("00") + ":" + timeSpan.Milliseconds.ToString("000") + " -- " + state + "<br>";
	}

	/// <summary>
	/// Updates the display text to represent the current FSM state.
	/// </summary>
	public void ProcessPlayerStateUpdate()
	{
		for (int i = lastPlayerStateListSize; i < playerStatesNamesList.Count; i++)
		{
			playerStatesDisplayString += BuildDisplayString(playerStatesNamesList[i], playerStatesTimesList[i]);
		}

		lastPlayerStateListSize = playerStatesNamesList.Count;

		playerStateDisplayText.text = playerStatesDisplayString;

		dirtyPlayerStateData = false;

		// The first measured height is taken as one entry's height; later calls reuse it because
		// by then the box has been resized.
		if (!playerStateTextBoxHeightInitialized)
		{
			playerStateTextBoxHeightInitialized = true;
			playerStateTextBoxHeight = playerStateDisplayText.rectTransform.rect.height;
		}

		// Sets the height to one line per entry, e.g. 30 px and 4 entries give 120 px, and keeps
		// the width.
		playerStateDisplayText.rectTransform.sizeDelta = new Vector2(playerStateDisplayText.rectTransform.sizeDelta.x, playerStateTextBoxHeight * playerStatesNamesList.Count);

		// The list is non-empty here because the dirty flag is set only by an Add call.
		playerStateResumeText.text = playerStatesNamesList[playerStatesNamesList.Count - 1];
	}

    public void ProcessGameStateUpdate()
    {
		for (int i = lastGameStateListSize; i < gameStatesNamesList.Count; i++)
		{
			gameStatesDisplayString += BuildDisplayString(gameStatesNamesList[i], gameStatesTimesList[i]);
		}

		lastGameStateListSize = gameStatesNamesList.Count;

		gameStateDisplayText.text = gameStatesDisplayString;

		dirtyGameStateData = false;

		if (!gameStateTextBoxHeightInitialized)
		{
			gameStateTextBoxHeightInitialized = true;
			gameStateTextBoxHeight = gameStateDisplayText.rectTransform.rect.height;
		}

		gameStateDisplayText.rectTransform.sizeDelta = new Vector2(gameStateDisplayText.rectTransform.sizeDelta.x, gameStateTextBoxHeight * gameStatesNamesList.Count);

		gameStateResumeText.text = gameStatesNamesList[gameStatesNamesList.Count - 1];
    }

	public void ToggleUnlockTowers()
	{
		if (GameManagerReference == null)
		{
			return;
		}

		towersUnlockState = !towersUnlockState;

		unlockTowersImage.color = towersUnlockState ? new Color(0.1f, 1f, 0f, 0.5f) : new Color(1f, 0f, 0.1f, 0.5f);

		// Only towers present at this moment change; towers created later keep their own
		// editModeEnabled value.
		TowerBehaviour[] towers = FindObjectsOfType<TowerBehaviour>();

		for (int i = 0; i < towers.Length; i++)
		{
			towers[i].editModeEnabled = towersUnlockState;
		}
    }

	public void ToggleUnlockPowers()
	{
		if (GameManagerReference == null)
		{
			return;
		}

		powersUnlockState = !powersUnlockState;

		unlockPowersImage.color = powersUnlockState ? new Color(0.1f, 1f, 0f, 0.5f) : new Color(1f, 0f, 0.1f, 0.5f);

		GameManagerReference.CurrentLevelManager.canSuperJump = powersUnlockState;
        ScriptableObjectsCache.CONFIG.superJump = powersUnlockState;
		GameManagerReference.CurrentLevelManager.canUseLantern = powersUnlockState;
		ScriptableObjectsCache.CONFIG.lantern = powersUnlockState;
		if (powersUnlockState)
			GameEventManager.Instance.DispatchEvent(PowerUpEvent.ANIMATE_SHOW_SWIPE);
    }

	public void Rotate(int direction)
	{
		if(GameManagerReference == null)
		{
			return;
		}
		// Mimics a slider rotation: a fake grab command, a rotate event of 0.1 per unit of
		// direction (-1 gives -0.1), then the finish events after a delay.
		GameManagerReference.OnFakeInputCommand(InputCommand.WORLD_ROTATION_SLIDER_GRAB);
        GameEventManager.Instance.DispatchEvent(RotationEvent.ON_ROTATE_WORLD, 0.1f * direction);
		// Only 1 maps to RIGHT; any other value, including 0 or -1, maps to LEFT.
		StartCoroutine(FinishRotation(direction == 1 ? Direction.RIGHT : Direction.LEFT));
	}

	IEnumerator FinishRotation(Direction direction)
	{
		// WaitForSeconds counts scaled time, so the finish events do not arrive while
		// Time.timeScale is 0.
		yield return new WaitForSeconds(0.5f);
		GameEventManager.Instance.DispatchEvent(RotationEvent.FINISH_WORLD_ROTATION, new object[] { direction, 1 });
        GameEventManager.Instance.DispatchEvent(RotationEvent.FINISHED_WORLD_ROTATION, new object[] { direction, 0.5f, 1 });
	}

	public void LoadNextLevel()
	{
		if (GameManagerReference == null)
		{
			return;
		}

		GameEventManager.Instance.DispatchEvent(SceneEvent.START_LEVEL_TRANSITION);
	}

	public void OnDeactivate()
	{
		active = false;
		UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync(UnityEngine.SceneManagement.SceneManager.GetSceneByName(TetragonConstants.TextConstants.DEBUG_SCENE));
	}

}
