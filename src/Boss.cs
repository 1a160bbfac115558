using System.Collections;
using System.Collections.Generic;
using TetragonConstants;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// The boss: runs the Boss* states through its phases, aims and casts its lasers, moves towers and
/// rotates the world, takes damage from its own reflected ultimate laser and dies into the final
/// cinematic. Its collider must be tagged "Boss" and sit on the Boss layer.
/// </summary>
public class Boss : MonoBehaviour, IBoss
{
    #region Fields
    [SerializeField]
    private BossPhase[] phases;
    [SerializeField]
    private BossVisualEffects visualEffects;
    /// <summary>
    /// Regular lasers fired before the ultimate laser.
    /// </summary>
    [SerializeField]
    private int ultimateLaserChargeCount = 3;
    [SerializeField]
    private float movementSpeed = 0.5f;
    [SerializeField]
    private float movementRadius = 1f;
    /// <summary>
    /// Shaken by Shake; defaults to the animator's object.
    /// </summary>
    [SerializeField]
    private Transform shakeTransform;

    private TetragonStateMachine<IBoss> stateMachine;
    private int currentPhase;
    private int laserAttackCount;
    private Vector2 aimDirection;
    private Vector2 homePosition;
    private Vector2 movementTarget;
    private Coroutine shakeRoutine;
    private PotaTween potaTween;
    private PlayerController playerController;
    private GameManager gameManager;
    private TowerManager towerManager;
    private List<TowerBehaviour> towers = new List<TowerBehaviour>();
    #endregion Fields

    #region Unity Methods

    private void Awake()
    {
        if (shakeTransform == null)
        {
            shakeTransform = visualEffects.animator.transform;
        }
        potaTween = PotaTween.Create(gameObject);
        homePosition = movementTarget = GetPosition();
        stateMachine = new TetragonStateMachine<IBoss>(this, new BossStartingState());
    }

    private void Start()
    {
        playerController = FindInScene<PlayerController>();
        towerManager = FindInScene<TowerManager>();
        gameManager = FindObjectOfType<GameManager>();
        foreach (GameObject root in gameObject.scene.GetRootGameObjects())
        {
            towers.AddRange(root.GetComponentsInChildren<TowerBehaviour>(true));
        }

        GameEventManager.Instance.DispatchEvent(BossEvent.OPEN_BOSS_LIFEBAR);
        phases[currentPhase].onPhaseEnter?.Invoke();
        stateMachine.StartMachine();
    }

    private void Update()
    {
        stateMachine.Update();
    }

    private void FixedUpdate()
    {
        stateMachine.FixedUpdate();
    }

    private void OnAnimatorMove()
    {
        stateMachine.OnAnimatorMove();
    }

    private void OnDestroy()
    {
        // Lets the current state unregister its event listeners.
        if (stateMachine != null)
        {
            stateMachine.FinishMachine();
        }
    }
    #endregion Unity Methods

    #region IBoss Interface

    /// <summary>
    /// Drifts towards a random point within movementRadius of the starting position; called every
    /// fixed step by the idle and charging states.
    /// </summary>
    public void MovementRoutine()
    {
        if (Vector2.Distance(GetPosition(), movementTarget) < Constants.DISTANCE_TOLERANCE)
        {
            movementTarget = homePosition + Random.insideUnitCircle * movementRadius;
        }
        SetPosition(Vector2.MoveTowards(GetPosition(), movementTarget, movementSpeed * Time.deltaTime));
    }

    /// <summary>
    /// Moves shakeTransform to a random offset up to distance away every hertz seconds for time
    /// seconds, then puts it back.
    /// </summary>
    public void Shake(float time, float distance, float hertz = 0.1f)
    {
        if (shakeRoutine != null)
        {
            StopCoroutine(shakeRoutine);
        }
        shakeRoutine = StartCoroutine(ShakeRoutine(time, distance, hertz));
    }

    public void PlayFinalCinematic()
    {
        UnityEngine.Playables.PlayableDirector director = visualEffects.timeline_01 != null ? visualEffects.timeline_01 : visualEffects.timeline_02;
        if (director == null)
        {
            Debug.LogWarning("Boss has no final cinematic to play");
            return;
        }
        GameEventManager.Instance.DispatchEvent(CinematicEvent.START_CINEMATIC, new object[] { director, true, true, true });
    }

    void IBoss.StartCoroutine(IEnumerator coroutine)
    {
        StartCoroutine(coroutine);
    }

    public void SetAimTargetDirection(Vector2 position)
    {
        aimDirection = position.normalized;
    }

    public Vector2 AimTargetDirection()
    {
        return aimDirection;
    }

    public Transform GetTransform()
    {
        return transform;
    }

    public Vector2 GetPlayerDirection()
    {
        if (GetPlayerController() == null)
        {
            return Vector2.zero;
        }
        return ((Vector2)playerController.transform.position - GetPosition()).normalized;
    }

    public BossVisualEffects GetVisualEffects()
    {
        return visualEffects;
    }

    public RaycastHit2D GetSingleRaycastTowardsPlayerResult()
    {
        return GetSingleRaycastTowardsDirection(GetPlayerDirection());
    }

    /// <summary>
    /// Hits towers, doors and the player, never the boss itself.
    /// </summary>
    public RaycastHit2D GetSingleRaycastTowardsDirection(Vector2 direction)
    {
        return Physics2D.Raycast(GetPosition(), direction, Mathf.Infinity, Layers.GetTowerMask());
    }

    public RaycastHit2D GetSingleRaycastTowardsAimDirection()
    {
        return GetSingleRaycastTowardsDirection(aimDirection);
    }

    public BossConfigurationObject GetCurrentPhaseConfiguration()
    {
        return phases[currentPhase].configuration;
    }

    public Vector2 GetPosition()
    {
        return transform.position;
    }

    public void SetPosition(Vector2 newPosition)
    {
        transform.position = new Vector3(newPosition.x, newPosition.y, transform.position.z);
    }

    public PotaTween GetPotaTween()
    {
        return potaTween;
    }

    public PlayerController GetPlayerController()
    {
        if (playerController == null)
        {
            playerController = FindInScene<PlayerController>();
        }
        return playerController;
    }

    public GameManager GetGameManager()
    {
        if (gameManager == null)
        {
            gameManager = FindObjectOfType<GameManager>();
        }
        return gameManager;
    }

    public TowerBehaviour GetCurrentMovingTower()
    {
        return towerManager != null ? towerManager.CurrentMovingTower : null;
    }

    public int GetBossCurrentPhaseIndex()
    {
        return currentPhase;
    }

    public int GetLaserAttackCount()
    {
        return laserAttackCount;
    }

    public int GetUltimateLaserChargeCount()
    {
        return ultimateLaserChargeCount;
    }

    public void SetLaserAttackCount(int count)
    {
        laserAttackCount = count;
    }

    /// <summary>
    /// Rolls the phase's world rotation chance, plus the rare crazy-mode chance.
    /// </summary>
    public bool ChancesOfWorldRotation()
    {
        return Random.value < GetCurrentPhaseConfiguration().worldRotationChances || Random.value < Constants.BOSS_CRAZY_MODE_CHANCE;
    }

    /// <summary>
    /// 1 (clockwise) or -1 (counter-clockwise) when only that rotation would drop the player
    /// further than the fall limit; 0 when both or neither would.
    /// </summary>
    public int GetPlayerVulnerableToWorldRotation()
    {
        if (GetPlayerController() == null)
        {
            return 0;
        }
        bool clockwise = FallsTooFarAfter(DirectionOperations.CLOCKWISE_ROTATION);
        bool counterClockwise = FallsTooFarAfter(DirectionOperations.COUNTER_CLOCKWISE_ROTATION);
        if (clockwise == counterClockwise)
        {
            return 0;
        }
        return clockwise ? 1 : -1;
    }

    public bool IsPlayerInRotablePosition()
    {
        return GetPlayerController() != null && playerController.isActiveAndEnabled && playerController.GetCanRotate();
    }

    /// <summary>
    /// Active towers that are not loose, can take input and are not already at their minimum.
    /// </summary>
    public List<TowerBehaviour> GetTowersToMove()
    {
        List<TowerBehaviour> result = new List<TowerBehaviour>();
        foreach (TowerBehaviour tower in towers)
        {
            if (tower != null && tower.isActiveAndEnabled && tower.InputEnabled
                && tower.GetComponent<LooseTowerBehaviour>() == null && !tower.IsTowerAtMinPosition())
            {
                result.Add(tower);
            }
        }
        return result;
    }

    public void CameraShake(float strength, float time)
    {
        SceneRenderEventDispatcher.DispatchShakeEvent(strength, time);
    }

    /// <summary>
    /// Takes one life from the current phase. An emptied phase exits and the next one enters;
    /// returns true when the last phase is emptied, so the boss dies.
    /// </summary>
    public bool TakeDamage()
    {
        phases[currentPhase].life--;
        if (phases[currentPhase].life > 0)
        {
            return false;
        }
        phases[currentPhase].onPhaseExit?.Invoke();
        if (currentPhase == phases.Length - 1)
        {
            return true;
        }
        currentPhase++;
        phases[currentPhase].onPhaseEnter?.Invoke();
        return false;
    }
    #endregion IBoss Interface

    #region Private Methods

    private IEnumerator ShakeRoutine(float time, float distance, float hertz)
    {
        Vector3 origin = shakeTransform.localPosition;
        float end = Time.time + time;
        while (Time.time < end)
        {
            shakeTransform.localPosition = origin + (Vector3)(Random.insideUnitCircle * distance);
            yield return new WaitForSeconds(hertz);
        }
        shakeTransform.localPosition = origin;
        shakeRoutine = null;
    }

    private bool FallsTooFarAfter(MathResources.Matrix2x2 rotation)
    {
        Vector2 gravity = Vector2.down * (DirectionOperations.WORLD_ROTATION_MATRIX * rotation);
        RaycastHit2D hit = Physics2D.Raycast(playerController.transform.position, gravity, Mathf.Infinity, Layers.GetTowerMaskWithoutPlayer());
        return !hit || hit.distance > Constants.PLAYER_HEIGHT_FALL_LIMIT;
    }

    /// <summary>
    /// Finds T in the boss's own scene, inactive objects included, else anywhere.
    /// </summary>
    private T FindInScene<T>() where T : Component
    {
        foreach (GameObject root in gameObject.scene.GetRootGameObjects())
        {
            T found = root.GetComponentInChildren<T>(true);
            if (found != null)
            {
                return found;
            }
        }
        return FindObjectOfType<T>();
    }
    #endregion Private Methods
}
