/*
 * Drives the player's TetragonStateMachine. Unity callbacks, game events (OnEvent) and animation
 * events (OnAnimationEventCallback) are all turned into state messages, and after every call into
 * the machine CheckStateChange compares the current state with lastState to run the enter and exit
 * work it handles itself. States call back through IPlayer into methods that cast rays in tile
 * units and move the transform in one of three ways: by velocity, by PotaTween, or by a timed
 * motion (StartMotion/ApplyMotion) that belongs to the state that began it. Up and Right follow
 * gravityDirection, so ray and movement geometry turns with the world. Nothing is sent until
 * StartMachine sets machineStarted. A world rotation runs either through the rotating-world state
 * or, when that state refuses it, directly from the rotation events.
 */
using System;
using System.Collections;
using UnityEngine;
using Constants = TetragonConstants.Constants;

/// <summary>
/// The player: hosts the player state machine, moves on the tower grid (tiles of
/// Constants.TILE_SIZE, the player's position being the centre of its lowest cell), and turns game
/// events and animation events into state messages. Motion that the animation clips' root motion
/// gave (climbing, dropping, stepping off an edge) is played here over the clip's duration.
/// </summary>
public class PlayerController : LevelActor, IPlayer, IGameEventListener
{
    #region Fields

    private const float TILE = Constants.TILE_SIZE;
    /// <summary>
    /// One forward and one backward ray per FrontRaycastCollisionPivotHeight, a tile apart.
    /// </summary>
    private const int FRONT_RAYS = 9;
    /// <summary>
    /// Id of the model's turn tween, fetched again on every call to GetModelPotaTween.
    /// </summary>
    private const int MODEL_TURN_TWEEN_ID = 1;
    /// <summary>
    /// Every lookup of the world-rotation tween passes this id: RotateWithTween plays it, while
    /// OnFixedUpdateRotatingWorld, OnStopWorldRotation and OnExitRotatingWorld query or stop it by
    /// the same id.
    /// </summary>
    private const int WORLD_ROTATION_TWEEN_ID = 2;

    [Header("Setup")]
    [SerializeField] private GameObject playerModel;
    /// <summary>
    /// Left empty, BeginLevelAction sends ANIMATION_ENDED at once instead of waiting for an
    /// animation to end the enter state.
    /// </summary>
    [SerializeField] private string specialAnimationName = "";
    [SerializeField] private Direction initialFacingDirection = Direction.RIGHT;
    /// <summary>
    /// Number of forward ray rows that count as the body in BodyGap, GetInteractingSurfaceType and
    /// the steam check. It also sets where the top rays start and how much clear space CanClimb
    /// needs above a wall. With 9 rows and a height of 2, the tallest wall CanClimb accepts is 7
    /// tiles.
    /// </summary>
    [SerializeField] private int heightInTiles = 2;
    [SerializeField] private DeathFeedback deathFeedback;
    [SerializeField] private SuperJumpFeedback superJumpFeedback;

    [Header("Running")]
    [SerializeField] private float runningAcceleration = 12f;
    /// <summary>
    /// Slows the player when the input does not push forward. At 0.02 s per step, 2.5 drops to
    /// 2.02, 1.54, 1.06, 0.58, 0.10 and then 0.
    /// </summary>
    [SerializeField] private float frictionAcceleration = 24f;
    /// <summary>
    /// Speeds left below this after friction are set to 0, so the player never creeps.
    /// </summary>
    [SerializeField] private float frictionThreshold = 0.05f;
    [SerializeField] private float runningVelocityLimit = 2.5f;
    /// <summary>
    /// CanBump needs at least this running speed.
    /// </summary>
    [SerializeField] private float bumpVelocity = 1.5f;

    [Header("Falling")]
    [SerializeField] private float fallingAcceleration = 20f;
    [SerializeField] private float fallingVelocityLimit = 10f;
    /// <summary>
    /// Length of the bottom, top and ahead rays. Ground farther away than this reads as no ground,
    /// so GroundDistance is infinite.
    /// </summary>
    [SerializeField] private float maxFallDistance = 20f;
    /// <summary>
    /// How far above the ground the feet may be and still count as standing. It also bounds drops
    /// and which ground components count.
    /// </summary>
    [SerializeField] private float groundTolerance = 0.05f;
    /// <summary>
    /// Duration of the one-tile forward move StepOffEdge makes before gravity takes over.
    /// </summary>
    [SerializeField] private float stepOffEdgeDuration = 0.2f;
    /// <summary>
    /// Seconds in the landing state after which GetPrematureLandingEnable turns true.
    /// </summary>
    [SerializeField] private float prematureLandingTime = 0.3f;

    [Header("Rays, climbing and dropping")]
    [SerializeField] private float rayOriginOffset = 0.05f;
    /// <summary>
    /// Length of the forward and backward rays. It is also the cap in GetLimitPosition and the
    /// distance GetFacingEdgeDistance uses when a row hits nothing.
    /// </summary>
    [SerializeField] private float forwardRayLength = 2f;
    [SerializeField] private float climbStepDuration = 0.4f;
    [SerializeField] private float climbStepFirstStepAnimationTime = 0.1f;
    [SerializeField] private float climbStepFirstStepPositionDisplacement = 0.05f;
    [SerializeField] private float climbBlockDuration = 0.6f;
    /// <summary>
    /// Multiplied by the wall height, so a 4-tile edge climb moves for 0.8 s and a 6-tile super
    /// jump for 1.2 s.
    /// </summary>
    [SerializeField] private float climbEdgeDurationPerTile = 0.2f;
    /// <summary>
    /// Duration of the sideways tween onto the climbed cell (SetPotaTweenMoveToFacingEdge).
    /// </summary>
    [SerializeField] private float horizontalClimbDuration = 0.2f;
    [SerializeField] private float dropStepDuration = 0.3f;
    [SerializeField] private float dropBlockDuration = 0.45f;

    [Header("Turning and idle")]
    [SerializeField] private float turnSideRunningAnimationDuration = 0.2f;
    [SerializeField] private AnimationCurve turnSideRunningAnimationCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
    [SerializeField] private float turnSideIdleAnimationDuration = 0.3f;
    [SerializeField] private AnimationCurve turnSideIdleAnimationCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
    /// <summary>
    /// Seconds of idle calls to UpdateIdleAnimations between IdleVariation triggers.
    /// </summary>
    [SerializeField] private float idleVariationTime = Constants.TIME_BEFORE_WALK_UP;

    [Header("World rotation, tunnels and interactions")]
    [SerializeField] private float rotateWorldVerticalPositionOffset = 0.25f;
    [SerializeField] private float enterRotateWorldAnimationDuration = 0.4f;
    /// <summary>
    /// Units per second squared of upward speed added in CalculateAndApplyMovementFloating, capped
    /// at windTunnelVelocityLimit.
    /// </summary>
    [SerializeField] private float windTunnelAcceleration = 6f;
    [SerializeField] private float windTunnelVelocityLimit = 2f;
    /// <summary>
    /// Units per second of the soft-fall sink: 3 units down at a speed of 1 takes 3 s.
    /// </summary>
    [SerializeField] private float softFallingSpeed = 1f;
    [SerializeField] private float interactionMoveDuration = 0.3f;

    /// <summary>
    /// Registered in Awake and removed in OnDestroy. OnEvent handles each entry directly, except
    /// the rotation events, which fall through to OnRotationEvent; an added event with no branch in
    /// either is received and ignored.
    /// </summary>
    private readonly Enum[] eventsToRegister = new Enum[]
    {
        PlayerEvent.ENTER_SPECIAL_INTERACTABLE_OBJECT, PlayerEvent.EXIT_SPECIAL_INTERACTABLE_OBJECT,
        PlayerEvent.ON_PLAYER_CHANGE_TO_INTERACT_LEVER_STATE, PlayerEvent.EXIT_LEVER_INTERACTION_ANIMATION,
        PlayerEvent.ENTER_COLLECT_GEM_FRAGMENT, PlayerEvent.EXIT_COLLECT_GEM_FRAGMENT,
        PlayerEvent.ENTER_SOFTFALLING_TUNNEL, PlayerEvent.EXIT_SOFTFALLING_TUNNEL,
        PlayerEvent.ON_TOUCH_SPIKE, PlayerEvent.ON_TELEPORT, PlayerEvent.PLAYER_SHOULD_LOOK_UP,
        PlayerEvent.USING_POWER_INFINITE, PlayerEvent.ENTER_PORTAL_START, PortalEvent.ANIMATE_ENTER_PORTAL,
        GameEvent.KILL_PLAYER, TowerEvent.TOWER_MOVE, TowerEvent.FINISHED_TOWER_MOVE, TowerEvent.STEAM_TOWER_WARMED_UP,
        CinematicEvent.START_CINEMATIC, CinematicEvent.END_CINEMATIC, CinematicEvent.WAKE_UP_FROM_SLEEP, CinematicEvent.STAND_UP,
        DialogueEvents.TAKE_LANTERN_START,
        RotationEvent.CHECK_WORLD_ROTATION, RotationEvent.START_WORLD_ROTATION, RotationEvent.ON_ROTATE_WORLD,
        RotationEvent.FINISH_WORLD_ROTATION, RotationEvent.CANCEL_WORLD_ROTATION, RotationEvent.WORLD_ROTATION_MATRIX_UPDATED
    };

    private TetragonStateMachine<IPlayer> stateMachine;
    /// <summary>
    /// The state CheckStateChange last saw. A differing current state means a transition whose
    /// enter and exit work has not run yet.
    /// </summary>
    private TetragonState<IPlayer> lastState;
    /// <summary>
    /// Until set, Update, FixedUpdate, OnAnimatorMove and OnMessage do nothing, and OnMessage
    /// returns false.
    /// </summary>
    private bool machineStarted;
    private Animator animator;
    private PotaTween potaTween;
    private LevelManager levelManager;
    /// <summary>
    /// The name last given to PlayAnimation, sent as the default parameter of ANIMATION_ENDED.
    /// </summary>
    private string currentAnimation;

    private Direction facingDirection;
    private Direction gravityDirection = Direction.DOWN;
    /// <summary>
    /// Points along ±Right. NextRunningVelocity keeps only its component along the facing.
    /// </summary>
    private Vector2 runningVelocity;
    /// <summary>
    /// A vector along Up that is negative while falling. CalculateAndApplyMovementFloating keeps
    /// only its Up component.
    /// </summary>
    private Vector2 fallingVelocity;
    private bool applyGravity = true;
    private bool inputEnabled = true;
    private bool falling;
    private bool canRotate;
    private bool onCinematic;
    private bool turnTweenStarted;
    /// <summary>
    /// Set by TryLeaveEarly when a climb or drop is left before its animation ends; read by the
    /// states through GetEarlyTransition.
    /// </summary>
    private bool earlyTransition;
    /// <summary>
    /// When false, ApplyMotion moves only along Up, leaving horizontal placement to tweens; climbs
    /// clear it, drops and stepping off an edge set it.
    /// </summary>
    private bool updateHorizontalSpeedFromAnimation;
    private bool prematureLanding;
    private bool floatingWithPower;
    private float landingStartTime;
    private float idleTime;

    private bool rotatingWorld;
    /// <summary>
    /// Set when START_WORLD_ROTATION was refused by the machine. Rotation events are then applied
    /// here directly, and Update retries the start message once canRotate is true.
    /// </summary>
    private bool rotatingWorldOutsidePipeline;
    /// <summary>
    /// Starts true, so the first failed check in ValidateWorldRotation dispatches INVALID_ROTATION.
    /// </summary>
    private bool validWorldRotation = true;
    /// <summary>
    /// Called once by OnUpdateRotatingWorld after the player's rise tween ends, then cleared.
    /// </summary>
    private Action startWorldRotationCallback;

    private bool insideSpecialInteractable;
    private bool insideGemArea;
    private bool insideSoftFallArea;
    private bool insideWindTunnel;
    private bool showDeathFeedback;
    private bool showSuperJumpFeedback;
    /// <summary>
    /// Where the interactable's anchor stood on entry; StartLeverInteractEnterAnimation tweens
    /// toward its Right component.
    /// </summary>
    private Vector2 interactableTargetPosition;
    /// <summary>
    /// Kept after leaving the gem area, so the gem last entered is still known to CollectGem.
    /// </summary>
    private GameObject gemObject;
    /// <summary>
    /// Changed only when a tower lies under the feet, so walking over empty ground keeps the last
    /// surface.
    /// </summary>
    private SurfaceType standingSurface = SurfaceType.NONE;

    /// <summary>
    /// Position at the last UpdateIdleCollisions. GetLimitPosition and BeginClimb measure from it,
    /// not from the current position, so they match the distances in forwardCollisions.
    /// </summary>
    private Vector2 collisionOrigin;
    /// <summary>
    /// Arrays are refilled in place on each cast; the getters hand out these same arrays, so
    /// callers see later casts until FlipRaycasters swaps the references.
    /// </summary>
    private Vector2[] forwardRayOrigins = new Vector2[FRONT_RAYS];
    private Vector2[] backwardRayOrigins = new Vector2[FRONT_RAYS];
    private Vector2[] bottomRayOrigins = new Vector2[3];
    private Vector2[] topRayOrigins = new Vector2[3];
    private RaycastHit2D[] forwardCollisions = new RaycastHit2D[FRONT_RAYS];
    private RaycastHit2D[] backwardCollisions = new RaycastHit2D[FRONT_RAYS];
    private RaycastHit2D[] bottomCollisions = new RaycastHit2D[3];
    private RaycastHit2D[] topCollisions = new RaycastHit2D[3];

    // Root-motion stand-in: the position moves from motionFrom by motionDelta over the duration.
    private bool motionActive;
    /// <summary>
    /// True only during the StepOffEdge motion. It keeps falling true, pauses gravity and keeps
    /// GetInLandingRange false; StopMotion clears it.
    /// </summary>
    private bool steppingOffEdge;
    private Vector2 motionFrom;
    private Vector2 motionDelta;
    private float motionStart;
    private float motionDuration;
    /// <summary>
    /// The state current when the motion began. Once another state is current, ApplyMotion and
    /// CheckStateChange stop the motion.
    /// </summary>
    private TetragonState<IPlayer> motionOwner;
    /// <summary>
    /// Target cell of the current climb or drop; FinishAction places the player exactly here.
    /// </summary>
    private Vector2 actionTarget;

    #endregion Fields

    #region Unity Methods

    private void Awake()
    {
        facingDirection = initialFacingDirection;
        // The model faces right at a yaw of 90° and left at 270°; it must be set after
        // facingDirection.
        playerModel.transform.localRotation = Quaternion.Euler(0f, facingDirection == Direction.RIGHT ? 90f : 270f, 0f);
        levelManager = GetComponentInParent<LevelManager>();
        // Gravity is taken from the world before the machine exists, so the first state sees the
        // right Up.
        SetGravityDirection(DirectionOperations.WorldDirection());
        // Built but not started; Start or BeginLevelAction starts it.
        stateMachine = new TetragonStateMachine<IPlayer>(this, new PlayerEnterLevelState<IPlayer>());
        // Registering in Awake means events before the start still set flags such as
        // insideGemArea, while their messages are dropped by OnMessage.
        Register();
    }

    private void Start()
    {
        foreach (AnimationEventHandler handler in GetComponentsInChildren<AnimationEventHandler>(true))
        {
            // Handlers call back by method name, so renaming OnAnimationEventCallback breaks every
            // animation event.
            handler.Setup(gameObject, nameof(OnAnimationEventCallback));
        }
        if (deathFeedback == null)
        {
            // Falls back to a search from the scene root, inactive objects included.
            deathFeedback = transform.root.GetComponentInChildren<DeathFeedback>(true);
        }
        if (superJumpFeedback == null)
        {
            superJumpFeedback = transform.root.GetComponentInChildren<SuperJumpFeedback>(true);
        }
        // BeginLevelAction calls this too; the second call returns at once.
        StartMachine();
    }

    private void Update()
    {
        if (!machineStarted)
        {
            return;
        }
        stateMachine.Update();
        // Run after every machine call, so enter and exit work happens in the same frame as the
        // transition.
        CheckStateChange();

        if (InState<PlayerLandingState<IPlayer>>())
        {
            OnUpdateLanding();
        }
        else if (InState<PlayerRotatingWorldState<IPlayer>>())
        {
            // Landing and rotating-world per-frame work is driven from here as well as by the
            // states.
            OnUpdateRotatingWorld();
        }
        else if (rotatingWorld && rotatingWorldOutsidePipeline && canRotate)
        {
            // A rotation that started while the player could not join it is joined once it can.
            OnMessage(TetragonMessage.CreateMessage(TetragonMessageType.START_WORLD_ROTATION, startWorldRotationCallback));
        }

        // ApplyMotion depends only on Time.time, so repeating it in a frame, as the climb updates
        // also do, lands on the same position.
        ApplyMotion();
        // Refreshed every frame, so the marker follows the player while showDeathFeedback is on.
        UpdateDeathFeedback();
    }

    private void FixedUpdate()
    {
        if (!machineStarted)
        {
            return;
        }
        stateMachine.FixedUpdate();
        CheckStateChange();

        if (InState<PlayerLandingState<IPlayer>>())
        {
            OnFixedUpdateLanding();
        }
        else if (InState<PlayerRotatingWorldState<IPlayer>>())
        {
            OnFixedUpdateRotatingWorld();
        }
    }

    private void OnAnimatorMove()
    {
        if (!machineStarted)
        {
            return;
        }
        // Animator moves also give the machine a chance to change state.
        stateMachine.OnAnimatorMove();
        CheckStateChange();
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        // Only wind-tunnel and soft-landing layers set flags; other triggers are ignored.
        SetAreaFlag(other, true);
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        SetAreaFlag(other, false);
    }

    private void OnDestroy()
    {
        Unregister();
    }

    #endregion Unity Methods

    #region Public Methods

    /// <summary>
    /// Starts the level: with no special animation to wait for, the player leaves the enter state
    /// at once (falling or idle).
    /// </summary>
    public override void BeginLevelAction()
    {
        // StartMachine does nothing when Start has already run.
        base.BeginLevelAction();
        StartMachine();
        // Only sent while the enter state is still current, so a later call cannot end some other
        // animation.
        if (string.IsNullOrEmpty(specialAnimationName) && InState<PlayerEnterLevelState<IPlayer>>())
        {
            OnMessage(TetragonMessage.CreateMessage(TetragonMessageType.ANIMATION_ENDED));
        }
    }

    public bool OnMessage(TetragonMessage message)
    {
        if (!machineStarted)
        {
            return false;
        }
        // The handled result drives the fallbacks elsewhere: Falling sends IDLE on a refused
        // FALLING, the portal animation plays only on acceptance, and a refused rotation start
        // runs outside the pipeline.
        bool handled = stateMachine.OnMessage(message);
        CheckStateChange();
        return handled;
    }

    /// <summary>
    /// AnimationEventHandler callback. An event may carry a parameter after a colon
    /// ("AnimationEnded:WallBump"); an ended animation without one names the animation last played.
    /// </summary>
    public void OnAnimationEventCallback(string eventName)
    {
        if (string.IsNullOrEmpty(eventName))
        {
            return;
        }
        // Only the first colon splits: "A:B:C" gives the name "A" and the parameter "B:C". A
        // trailing colon gives an empty parameter, and ?? keeps it, since it is not null.
        int separator = eventName.IndexOf(':');
        string parameter = separator < 0 ? null : eventName.Substring(separator + 1);
        string name = separator < 0 ? eventName : eventName.Substring(0, separator);

        // Event names that match no branch are ignored.
        if (name == AnimationEventName.ANIMATION_ENDED)
        {
            Send(TetragonMessageType.ANIMATION_ENDED, parameter ?? currentAnimation);
        }
        else if (name == AnimationEventName.APPLY_GRAVITY)
        {
            Send(TetragonMessageType.APPLY_GRAVITY);
        }
        else if (name == AnimationEventName.APPLY_HORIZONTAL_SPEED)
        {
            Send(TetragonMessageType.APPLY_HORIZONTAL_SPEED);
        }
        else if (name == AnimationEventName.ENABLE_INPUT)
        {
            Send(TetragonMessageType.ENABLE_INPUT);
        }
        else if (name == AnimationEventName.TURN_SIDE)
        {
            Send(TetragonMessageType.TURN_SIDE);
        }
        else if (name == AnimationEventName.START_ENTERING_PORTAL)
        {
            Send(TetragonMessageType.STARTED_ENTERING_PORTAL);
        }
        else if (name == AnimationEventName.FINISHED_ENTERING_PORTAL)
        {
            Send(TetragonMessageType.FINISHED_ENTERING_PORTAL);
        }
        else if (name == AnimationEventName.TOUCH_LANTERN)
        {
            // The state hears of the touch before the global lantern event goes out.
            Send(TetragonMessageType.TOUCHED_LANTERN);
            GameEventManager.Instance.DispatchEvent(PlayerEvent.TAKE_LANTERN);
        }
        else if (name == AnimationEventName.TAKING_LANTERN_START)
        {
            Send(TetragonMessageType.TAKING_LANTERN_START);
        }
    }

    public void LookUp()
    {
        Send(TetragonMessageType.LOOK_UP);
    }

    /// <summary>
    /// Leaves a pose (looking up, jumping) for falling when there is no ground, else for idle.
    /// </summary>
    public void Falling()
    {
        // Collisions are refreshed first so falling reflects the current ground.
        UpdateFallingCollisions();
        // With ground, FALLING is never sent; without ground, IDLE is still sent when the machine
        // refuses FALLING.
        if (!(falling && Send(TetragonMessageType.FALLING)))
        {
            Send(TetragonMessageType.IDLE);
        }
    }

    public void SetGravityDirection(Direction direction)
    {
        // NONE keeps the previous gravity and rotation.
        if (direction == Direction.NONE)
        {
            return;
        }
        gravityDirection = direction;
        // The transform's z rotation follows gravity; Up and Right come from gravityDirection
        // itself.
        transform.rotation = Quaternion.Euler(0f, 0f, DirectionOperations.GetRotationInZFromDirection(direction));
    }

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
        // Inactive players report they are not listening.
        return gameObject.activeInHierarchy;
    }

    public void OnEvent(Enum gameEvent, object infoObject = null)
    {
        if (gameEvent.IsEquals(PlayerEvent.ENTER_SPECIAL_INTERACTABLE_OBJECT))
        {
            insideSpecialInteractable = true;
            Transform anchor = infoObject as Transform;
            // Without a Transform anchor the target is the current position, so the later tween
            // has no distance to cover.
            interactableTargetPosition = anchor != null ? (Vector2)anchor.position : GetPosition();
        }
        else if (gameEvent.IsEquals(PlayerEvent.EXIT_SPECIAL_INTERACTABLE_OBJECT))
        {
            insideSpecialInteractable = false;
        }
        else if (gameEvent.IsEquals(PlayerEvent.ON_PLAYER_CHANGE_TO_INTERACT_LEVER_STATE))
        {
            Send(TetragonMessageType.INTERACT_LEVER);
        }
        else if (gameEvent.IsEquals(PlayerEvent.EXIT_LEVER_INTERACTION_ANIMATION))
        {
            // The exit animation plays in every case, before any machine swap.
            StartLeverInteractExitAnimation();
            // Back from a hidden level: the portal closed behind the player, who stands idle again.
            if (InState<PlayerPortalEnterState<IPlayer>>())
            {
                // The old machine is finished and replaced with one that starts idle;
                // machineStarted is reset because StartMachine returns early while it is set.
                stateMachine.FinishMachine();
                stateMachine = new TetragonStateMachine<IPlayer>(this, new PlayerIdleState<IPlayer>());
                machineStarted = false;
                StartMachine();
            }
        }
        else if (gameEvent.IsEquals(PlayerEvent.ENTER_COLLECT_GEM_FRAGMENT) || gameEvent.IsEquals(PlayerEvent.EXIT_COLLECT_GEM_FRAGMENT))
        {
            // GemFragmentArea sends its GameObject, which takes the second branch of the
            // conditional; a Component resolves to its GameObject.
            insideGemArea = gameEvent.IsEquals(PlayerEvent.ENTER_COLLECT_GEM_FRAGMENT);
            Component gemComponent = infoObject as Component;
            // On exit the gem reference is kept, only the flag is cleared.
            gemObject = insideGemArea ? (gemComponent != null ? gemComponent.gameObject : infoObject as GameObject) : gemObject;
        }
        else if (gameEvent.IsEquals(PlayerEvent.ENTER_SOFTFALLING_TUNNEL))
        {
            Send(TetragonMessageType.ON_ENTER_SOFTFALLING_TUNNEL);
        }
        else if (gameEvent.IsEquals(PlayerEvent.EXIT_SOFTFALLING_TUNNEL))
        {
            // Below the tunnel the slow descent ends and gravity takes over.
            if (InState<PlayerSoftFallingTunnelState<IPlayer>>())
            {
                // The sink tween is stopped first so it no longer moves the player once gravity
                // takes over.
                GetPotaTween().Stop();
            }
            // Sent in every state, not only while soft-falling.
            Send(TetragonMessageType.FALLING);
        }
        else if (gameEvent.IsEquals(PlayerEvent.ON_TOUCH_SPIKE))
        {
            Send(TetragonMessageType.ON_TOUCH_SPIKE);
        }
        else if (gameEvent.IsEquals(PlayerEvent.ON_TELEPORT))
        {
            Send(TetragonMessageType.ON_TELEPORT);
        }
        else if (gameEvent.IsEquals(PlayerEvent.PLAYER_SHOULD_LOOK_UP))
        {
            LookUp();
        }
        else if (gameEvent.IsEquals(PlayerEvent.USING_POWER_INFINITE))
        {
            Send(TetragonMessageType.USE_POWER_INFINITE);
        }
        else if (gameEvent.IsEquals(PlayerEvent.ENTER_PORTAL_START) || gameEvent.IsEquals(PortalEvent.ANIMATE_ENTER_PORTAL))
        {
            // The animation restarts from the beginning only when the state machine accepts the
            // portal entry.
            if (Send(TetragonMessageType.ON_ENTER_PORTAL))
            {
                PlayAnimation("EnterPortal", true);
            }
        }
        else if (gameEvent.IsEquals(GameEvent.KILL_PLAYER))
        {
            Send(TetragonMessageType.PLAYER_CRUSHED);
        }
        else if (gameEvent.IsEquals(TowerEvent.TOWER_MOVE))
        {
            Send(TetragonMessageType.START_POWER);
        }
        else if (gameEvent.IsEquals(TowerEvent.FINISHED_TOWER_MOVE))
        {
            Send(TetragonMessageType.FINISHED_MOVING_TOWER);
        }
        else if (gameEvent.IsEquals(TowerEvent.STEAM_TOWER_WARMED_UP))
        {
            Send(TetragonMessageType.STEAM_TOWER_WARMED_UP);
        }
        else if (gameEvent.IsEquals(CinematicEvent.START_CINEMATIC) || gameEvent.IsEquals(CinematicEvent.END_CINEMATIC))
        {
            // START sets the flag and END clears it.
            onCinematic = gameEvent.IsEquals(CinematicEvent.START_CINEMATIC);
        }
        else if (gameEvent.IsEquals(CinematicEvent.WAKE_UP_FROM_SLEEP))
        {
            Send(TetragonMessageType.WAKE_UP_FROM_SLEEP);
        }
        else if (gameEvent.IsEquals(CinematicEvent.STAND_UP))
        {
            Send(TetragonMessageType.STAND_UP);
        }
        else if (gameEvent.IsEquals(DialogueEvents.TAKE_LANTERN_START))
        {
            Send(TetragonMessageType.ON_TAKE_LANTERN);
        }
        else
        {
            // Rotation events and any event without a branch above end up here.
            OnRotationEvent(gameEvent, infoObject);
        }
    }

    #endregion Public Methods

    #region IPlayer: State, Transform and Tuning

    public TetragonStateMachine<IPlayer> GetStateMachine() { return stateMachine; }
    /// <summary>
    /// A null name reads as empty, like an unset one.
    /// </summary>
    public string GetSpecialAnimationName() { return specialAnimationName ?? string.Empty; }
    public Vector2 GetPosition() { return transform.position; }
    /// <summary>
    /// Only x and y change; z is kept so depth ordering holds.
    /// </summary>
    public void SetPosition(Vector2 position) { transform.position = new Vector3(position.x, position.y, transform.position.z); }
    public Vector3 GetEulerAngles() { return transform.eulerAngles; }
    public void SetEulerAngles(Vector3 eulerAngles) { transform.eulerAngles = eulerAngles; }
    public Vector2 GetTransformDown() { return -transform.up; }
    public Vector2 GetTransformRight() { return transform.right; }
    public Vector2 GetTransformUp() { return transform.up; }
    public Direction GetGravityDirection() { return gravityDirection; }
    public Direction GetCurrentFacingDirection() { return facingDirection; }
    /// <summary>
    /// Facing is ±Right, so left and right follow the world's rotation.
    /// </summary>
    public Vector2 GetFacingDirectionVector() { return Right * (facingDirection == Direction.LEFT ? -1f : 1f); }
    public GameObject GetPlayerModel() { return playerModel; }

    /// <summary>
    /// Up, down and NONE are ignored.
    /// </summary>
    public void SetCurrentFacingDirection(Direction direction)
    {
        if (direction == Direction.LEFT || direction == Direction.RIGHT)
        {
            facingDirection = direction;
        }
    }

    public void SetCurrentRunningDirection(Direction newDirection)
    {
        if (newDirection == Direction.LEFT || newDirection == Direction.RIGHT)
        {
            // Keeps the speed and re-points it: a speed of 2 becomes Right * -2 for LEFT.
            runningVelocity = Right * (newDirection == Direction.LEFT ? -1f : 1f) * runningVelocity.magnitude;
        }
    }

    public Vector2 GetRunningVelocity() { return runningVelocity; }
    public void SetRunningVelocity(Vector2 newRunningVelocity) { runningVelocity = newRunningVelocity; }
    public Vector2 GetFallingVelocity() { return fallingVelocity; }
    public void SetFallingVelocity(Vector2 newFallingVelocity) { fallingVelocity = newFallingVelocity; }
    public float GetRunningAcceleration() { return runningAcceleration; }
    public void SetRunningAcceleration(float newRunningAcceleration) { runningAcceleration = newRunningAcceleration; }
    public float GetFrictionAcceleration() { return frictionAcceleration; }
    public void SetFrictionAcceleration(float newFrictionAcceleration) { frictionAcceleration = newFrictionAcceleration; }
    public float getFrictionThreshold() { return frictionThreshold; }
    public float GetFallingAcceleration() { return fallingAcceleration; }
    public void SetFallingAcceleration(float newFallingAcceleration) { fallingAcceleration = newFallingAcceleration; }
    public float GetRunningVelocityLimit() { return runningVelocityLimit; }
    public void SetRunningVelocityLimit(float newRunningVelocityLimit) { runningVelocityLimit = newRunningVelocityLimit; }
    public float GetFallingVelocityLimit() { return fallingVelocityLimit; }
    public void SetFallingVelocityLimit(float newFallingVelocityLimit) { fallingVelocityLimit = newFallingVelocityLimit; }
    public float GetRayOriginOffset() { return rayOriginOffset; }
    public float GetClimbStepFirstStepPositionDisplacement() { return climbStepFirstStepPositionDisplacement; }
    public float GetClimbStepFirstStepAnimationTime() { return climbStepFirstStepAnimationTime; }
    public float GetTurnSideRunningAnimationDuration() { return turnSideRunningAnimationDuration; }
    public AnimationCurve GetTurnSideRunningAnimationCurve() { return turnSideRunningAnimationCurve; }
    public float GetTurnSideIdleAnimationDuration() { return turnSideIdleAnimationDuration; }
    public AnimationCurve GetTurnSideIdleAnimationCurve() { return turnSideIdleAnimationCurve; }
    public float GetRotateWorldVerticalPositionOffset() { return rotateWorldVerticalPositionOffset; }
    public float GetEnterRotateWorldAnimationDuration() { return enterRotateWorldAnimationDuration; }

    public bool GetApplyGravity() { return applyGravity; }
    public void SetApplyGravity(bool apply) { applyGravity = apply; }
    public bool GetInputEnabled() { return inputEnabled; }
    public void SetInputEnabled(bool enabled) { inputEnabled = enabled; }
    public bool GetCanRotate() { return canRotate; }
    public void SetCanRotate(bool canRotate) { this.canRotate = canRotate; }
    public bool GetTurnTweenStarted() { return turnTweenStarted; }
    public void SetTurnTweenStarted(bool value) { turnTweenStarted = value; }
    public bool GetEarlyTransition() { return earlyTransition; }
    public void SetEarlyTransition(bool value) { earlyTransition = value; }
    public void SetUpdateHorizontalSpeedFromAnimation(bool value) { updateHorizontalSpeedFromAnimation = value; }
    public bool GetPrematureLandingEnable() { return prematureLanding; }
    public bool IsOnCinematic() { return onCinematic; }
    public bool GetInsideGemFragmentArea() { return insideGemArea; }
    public bool GetInsideSpecialInteractableObject() { return insideSpecialInteractable; }
    public Vector2 GetInteractableObjectTargetPosition() { return interactableTargetPosition; }
    public bool GetInsideSoftFallArea() { return insideSoftFallArea; }
    public bool GetInsideWindTunnel() { return insideWindTunnel; }
    public bool GetRotatingWorld() { return rotatingWorld; }
    public void SetRotatingWorld(bool v) { rotatingWorld = v; }
    public bool GetRotatingWorldOutsidePlayerStatePipeline() { return rotatingWorldOutsidePipeline; }
    public void SetRotatingWorldOutsidePlayerStatePipeline(bool v) { rotatingWorldOutsidePipeline = v; }
    public bool GetValidWorldRotation() { return validWorldRotation; }
    public void SetStartWorldRotationCallback(Action callback) { startWorldRotationCallback = callback; }

    /// <summary>
    /// The level manager's flag wins when there is one. Otherwise the global config decides, and
    /// with no config the answer is false.
    /// </summary>
    public bool CanSuperJump()
    {
        if (levelManager != null)
        {
            return levelManager.canSuperJump;
        }
        GameConfigurationObject config = ScriptableObjectsCache.CONFIG;
        return config != null && config.superJump;
    }

    #endregion IPlayer: State, Transform and Tuning

    #region IPlayer: Animation and Tweens

    public Animator GetAnimator()
    {
        // Cached on first use; inactive children are searched too.
        if (animator == null)
        {
            animator = GetComponentInChildren<Animator>(true);
        }
        return animator;
    }

    /// <summary>
    /// force restarts the animation even when it is the one playing.
    /// </summary>
    public void PlayAnimation(string animationName, bool force = false)
    {
        currentAnimation = animationName;
        // A start time of 0 restarts the state. Negative infinity is Animator.Play's default,
        // which leaves the time as it is, so a state already playing carries on.
        GetAnimator().Play(animationName, -1, force ? 0f : float.NegativeInfinity);
    }

    public void UsingCinematicAnimatorController()
    {
        GetAnimator().SetBool("CinematicController", true);
    }

    public void UsingDefaultAnimatorController()
    {
        GetAnimator().SetBool("CinematicController", false);
    }

    /// <summary>
    /// Needs a call every frame while idle: true restarts the count and plays Idle, false adds
    /// deltaTime. If idleVariationTime were 5, IdleVariation would fire after 5 s of calls and the
    /// count would restart.
    /// </summary>
    public void UpdateIdleAnimations(bool value = false)
    {
        if (value)
        {
            idleTime = 0f;
            PlayAnimation("Idle");
            return;
        }
        idleTime += Time.deltaTime;
        if (idleTime >= idleVariationTime)
        {
            idleTime = 0f;
            GetAnimator().SetTrigger("IdleVariation");
        }
    }

    public void ResetIdleAnimationVariationTime()
    {
        idleTime = 0f;
    }

    public PotaTween GetPotaTween()
    {
        // Created once and reused; each user Clears it before setting it up.
        if (potaTween == null)
        {
            potaTween = PotaTween.Create(gameObject);
        }
        return potaTween;
    }

    public PotaTween GetModelPotaTween()
    {
        // Fetched by id on each call rather than cached.
        return PotaTween.Create(playerModel, MODEL_TURN_TWEEN_ID);
    }

    public void SetPotaTweenRotateToTurnSide()
    {
        GetModelPotaTween().Play();
        // Read back by the states through GetTurnTweenStarted.
        turnTweenStarted = true;
    }

    /// <summary>
    /// Moves the player along its right axis onto the cell it climbs to.
    /// </summary>
    public void SetPotaTweenMoveToFacingEdge()
    {
        // The target's Right component only, so this moves sideways onto the climbed cell while
        // ApplyMotion handles the rise.
        TweenAlongRight(Vector2.Dot(actionTarget, Right), horizontalClimbDuration, null);
    }

    /// <summary>
    /// Start as a coroutine: PLAYER_WAKE_UP is dispatched after delay seconds.
    /// </summary>
    public IEnumerator WaitToWakeUp(float delay)
    {
        yield return new WaitForSeconds(delay);
        GameEventManager.Instance.DispatchEvent(PlayerEvent.PLAYER_WAKE_UP);
    }

    #endregion IPlayer: Animation and Tweens

    #region IPlayer: Collisions

    public Vector2[] GetForwardRayOrigins() { return forwardRayOrigins; }
    public Vector2[] GetBackwardRayOrigins() { return backwardRayOrigins; }
    public Vector2[] GetBottomRayOrigins() { return bottomRayOrigins; }
    public Vector2[] GetTopRayOrigins() { return topRayOrigins; }
    public RaycastHit2D[] GetForwardCollisions() { return forwardCollisions; }
    public RaycastHit2D[] GetBackwardCollisions() { return backwardCollisions; }
    public RaycastHit2D[] GetBottomCollisions() { return bottomCollisions; }
    public RaycastHit2D[] GetTopCollisions() { return topCollisions; }
    public bool GetFalling() { return falling; }

    /// <summary>
    /// Forward, backward and top rays. Forward ray i starts i tiles above the player's centre.
    /// </summary>
    public void UpdateIdleCollisions()
    {
        // Saved so later distances are measured from the position these rays started at.
        collisionOrigin = GetPosition();
        for (int i = 0; i < FRONT_RAYS; i++)
        {
            // Row 0 starts at the centre of the lowest cell and row 8 eight tiles above it.
            forwardRayOrigins[i] = collisionOrigin + Up * (i * TILE);
            forwardCollisions[i] = CastRay(forwardRayOrigins[i], GetFacingDirectionVector(), forwardRayLength);
        }
        UpdateIdleCollisionsBackward();
        UpdateTopCollisions();
    }

    public void UpdateIdleCollisionsBackward()
    {
        for (int i = 0; i < FRONT_RAYS; i++)
        {
            // Same rows as forward, cast the other way from the current position.
            backwardRayOrigins[i] = GetPosition() + Up * (i * TILE);
            backwardCollisions[i] = CastRay(backwardRayOrigins[i], -GetFacingDirectionVector(), forwardRayLength);
        }
    }

    public void UpdateTopCollisions()
    {
        // Centre of the top body cell: one tile up when heightInTiles is 2.
        Vector2 head = GetPosition() + Up * ((heightInTiles - 1) * TILE);
        for (int i = 0; i < topRayOrigins.Length; i++)
        {
            // (i - 1) gives -1, 0 and 1, so the three rays sit at the centre and just inside each
            // side: ±0.45 with tiles of size 1 and an offset of 0.05.
            topRayOrigins[i] = head + Right * ((i - 1) * (TILE / 2f - rayOriginOffset));
            topCollisions[i] = CastRay(topRayOrigins[i], Up, maxFallDistance);
        }
    }

    /// <summary>
    /// Bottom rays from the centre and both sides; the player falls when none finds ground under
    /// its feet, and while it steps off an edge.
    /// </summary>
    public void UpdateFallingCollisions()
    {
        for (int i = 0; i < bottomRayOrigins.Length; i++)
        {
            // Same side offsets as the top rays, cast down from the lowest cell's centre.
            bottomRayOrigins[i] = GetPosition() + Right * ((i - 1) * (TILE / 2f - rayOriginOffset));
            bottomCollisions[i] = CastRay(bottomRayOrigins[i], -Up, maxFallDistance);
        }
        // With no hit GroundDistance is infinite, so the player counts as falling.
        falling = steppingOffEdge || GroundDistance() > groundTolerance;
        // Reads the bottom hits just cast, so the surface matches this check.
        UpdateStandingSurface();
    }

    public void FlipRaycasters()
    {
        // Swaps references rather than recasting, so after a turn the old backward hits become
        // forward ones at once; arrays handed out earlier now belong to the other side.
        Vector2[] origins = forwardRayOrigins;
        forwardRayOrigins = backwardRayOrigins;
        backwardRayOrigins = origins;
        RaycastHit2D[] collisions = forwardCollisions;
        forwardCollisions = backwardCollisions;
        backwardCollisions = collisions;
    }

    public bool GetRunningEnabled()
    {
        // With tiles of size 1, a hit at 1.2 leaves a gap of 0.7 and allows running; a hit at 0.9
        // leaves 0.4 and blocks it.
        return BodyGap() > TILE / 2f;
    }

    public bool GetClimbStepEnabled()
    {
        // A step is exactly one touching row with room above it; a block is exactly two.
        return WallHeight() == 1 && CanClimb(1);
    }

    public bool GetClimbBlockEnabled()
    {
        return WallHeight() == 2 && CanClimb(2);
    }

    /// <summary>
    /// Walls of 3 or 4 tiles are climbed from a run; taller ones need the super jump.
    /// </summary>
    public bool GetClimbEdgeEnabled()
    {
        int height = WallHeight();
        // A 5-tile wall needs CanSuperJump; 3- and 4-tile walls do not. CanClimb still caps the
        // height at FRONT_RAYS - heightInTiles.
        return height >= 3 && CanClimb(height) && (height <= 4 || CanSuperJump());
    }

    public int GetClimbEdgeHeight()
    {
        return WallHeight();
    }

    public Vector2 GetLimitPosition()
    {
        // An open front (infinite gap) moves forwardRayLength. With a gap of 0.3 the player moves
        // 0.3 forward, bringing its front against the wall.
        return collisionOrigin + GetFacingDirectionVector() * Mathf.Min(BodyGap(), forwardRayLength);
    }

    public Vector2 GetNextPosition()
    {
        // A one-fixed-step prediction that leaves runningVelocity untouched.
        return GetPosition() + NextRunningVelocity(Time.fixedDeltaTime) * Time.fixedDeltaTime;
    }

    public float GetFacingEdgeDistance(FrontRaycastCollisionPivotHeight raycastOrigin, float displacement)
    {
        // The pivot enum is cast to a row index and clamped to 0..8.
        RaycastHit2D hit = forwardCollisions[Mathf.Clamp((int)raycastOrigin, 0, FRONT_RAYS - 1)];
        // BeginClimb passes half a tile: with tiles of size 1, a wall touching the front (ray
        // distance 0.5) gives 1, the centre of the wall's first cell.
        return (hit ? hit.distance : forwardRayLength) + displacement;
    }

    public bool CanBump()
    {
        return runningVelocity.magnitude >= bumpVelocity;
    }

    public bool GetInLandingRange()
    {
        // In range when the ground is no farther than one fixed step of the current fall: at a
        // speed of 10 and 0.02 s, within 0.2.
        return !steppingOffEdge && fallingVelocity.magnitude > 0f && GroundDistance() <= fallingVelocity.magnitude * Time.fixedDeltaTime;
    }

    /// <summary>
    /// Looks one tile ahead: true when that cell has no ground at the player's feet. edgePosition.x
    /// is the distance to the edge and edgePosition.y the drop below it (0 when nothing is below).
    /// </summary>
    public bool WillFallFromAnEdge(out Vector2 edgePosition)
    {
        RaycastHit2D hit = ProbeAhead();
        // The drop is measured from foot level: with tiles of size 1, a hit at 2.5 gives a drop of
        // 2.
        float drop = hit ? hit.distance - TILE / 2f : 0f;
        // How far past its cell's centre the player is along the facing; 0.2 past gives an edge
        // distance of 0.3 with tiles of size 1.
        float intoCell = Vector2.Dot(GetPosition() - CellCenter(GetPosition()), GetFacingDirectionVector());
        edgePosition = new Vector2(TILE / 2f - intoCell, drop);
        // Also true when nothing is below, with a drop of 0.
        return !hit || drop > groundTolerance;
    }

    /// <summary>
    /// A fall is valid only when there is ground somewhere below the next cell.
    /// </summary>
    public bool ValidEdgeFall()
    {
        // A RaycastHit2D converts to true only when the ray hit a collider.
        return ProbeAhead();
    }

    public SurfaceType GetCurrentSurface()
    {
        return standingSurface;
    }

    public SurfaceType GetInteractingSurfaceType()
    {
        for (int i = 0; i < heightInTiles; i++)
        {
            // The first body row whose hit has a TowerBehaviour parent decides. Any hit within
            // forwardRayLength counts, however far.
            TowerBehaviour tower = forwardCollisions[i] ? forwardCollisions[i].collider.GetComponentInParent<TowerBehaviour>() : null;
            if (tower != null)
            {
                return tower.GetSurfaceType();
            }
        }
        return SurfaceType.NONE;
    }

    public bool StandingOnDeadlySteamTower()
    {
        // Only ground within groundTolerance of the feet counts.
        SteamTowerBehaviour steam = GroundComponent<SteamTowerBehaviour>();
        return steam != null && steam.Deadly;
    }

    public bool InteractingWithDeadlySteamTower()
    {
        for (int i = 0; i < heightInTiles; i++)
        {
            // Only rows where the wall touches the body, with a gap under half a tile, count.
            SteamTowerBehaviour steam = Gap(i) < TILE / 2f ? forwardCollisions[i].collider.GetComponentInParent<SteamTowerBehaviour>() : null;
            if (steam != null && steam.Deadly)
            {
                return true;
            }
        }
        return false;
    }

    public void CheckStandingOnDropTower()
    {
        DropTowerBehaviour dropTower = GroundComponent<DropTowerBehaviour>();
        if (dropTower != null)
        {
            dropTower.Drop();
        }
    }

    #endregion IPlayer: Collisions

    #region IPlayer: Movement and Grid

    /// <summary>
    /// Accelerates while the move input points where the player faces, else slows by friction.
    /// scale multiplies the applied movement.
    /// </summary>
    public void CalculateAndApplyMovement(float scale = 1f)
    {
        // Uses the fixed step, so it belongs in FixedUpdate.
        runningVelocity = NextRunningVelocity(Time.fixedDeltaTime);
        MoveWithVelocity(scale);
    }

    public void MoveWithVelocity(float scale = 1f)
    {
        // A scale of 0.5 moves half the velocity step.
        SetPosition(GetPosition() + runningVelocity * Time.fixedDeltaTime * scale);
    }

    public void MoveToLimitPosition()
    {
        SetPosition(GetLimitPosition());
    }

    /// <summary>
    /// Gravity along the world's current down, never taking the feet below the ground.
    /// </summary>
    public void CalculateAndApplyMovementFalling()
    {
        // The step-off motion moves the body; gravity waits until StopMotion clears the flag.
        if (steppingOffEdge)
        {
            return;
        }
        float dt = Time.fixedDeltaTime;
        // From rest at 0.02 s the velocity becomes -0.4 along Up, a step of 0.008.
        fallingVelocity = Vector2.ClampMagnitude(fallingVelocity - Up * (fallingAcceleration * dt), fallingVelocityLimit);
        // The step is capped at the ground distance, so the feet stop on the ground; inside the
        // ground (negative distance) it is 0. The velocity keeps its full value even when the step
        // is capped.
        SetPosition(GetPosition() + Vector2.ClampMagnitude(fallingVelocity * dt, Mathf.Max(0f, GroundDistance())));
    }

    /// <summary>
    /// Wind tunnel: rises against gravity up to the tunnel's speed, stopping under a ceiling.
    /// </summary>
    public void CalculateAndApplyMovementFloating()
    {
        float dt = Time.fixedDeltaTime;
        UpdateTopCollisions();
        // Sideways velocity is dropped. Entering while falling at 5, each step adds 0.12 (6 ×
        // 0.02), so about 42 steps pass before the player rises.
        fallingVelocity = Up * Mathf.Min(Vector2.Dot(fallingVelocity, Up) + windTunnelAcceleration * dt, windTunnelVelocityLimit);
        // The step length, up or down, is capped by the headroom to the ceiling.
        SetPosition(GetPosition() + Vector2.ClampMagnitude(fallingVelocity * dt, Mathf.Max(0f, Headroom())));
    }

    public void SnapToGrid()
    {
        // With tiles of size 1, (2.4, 3.6) snaps to (2, 4).
        SetPosition(CellCenter(GetPosition()));
    }

    public void SnapToGridVertically()
    {
        // Snaps only the coordinate that Up lies along, keeping the other.
        SnapAxis(Up);
    }

    public void SnapToGridHorizontally()
    {
        SnapAxis(Right);
    }

    /// <summary>
    /// Idle and turns happen on a cell centre.
    /// </summary>
    public void UpdateTurnOnIdlePosition()
    {
        SnapToGridHorizontally();
    }

    public void ApplyFocus()
    {
        SceneRenderEventDispatcher.DispatchFollowtargetEvent(transform);
    }

    public void RemoveFocus()
    {
        GameEventManager.Instance.DispatchEvent(SceneRenderEvent.RESET_FOCUS);
    }

    public void SetShowDeathFeedback(bool show)
    {
        showDeathFeedback = show;
        UpdateDeathFeedback();
    }

    public void SetShowSuperJumpFeedback(bool onSuperJumpArea)
    {
        // Repeats are skipped, so PLAYER_CLIMB_ENABLED goes out once per entry into the area.
        if (onSuperJumpArea == showSuperJumpFeedback)
        {
            return;
        }
        showSuperJumpFeedback = onSuperJumpArea;
        if (onSuperJumpArea)
        {
            GameEventManager.Instance.DispatchEvent(PlayerEvent.PLAYER_CLIMB_ENABLED, facingDirection);
        }
        if (superJumpFeedback != null)
        {
            superJumpFeedback.ShowFeedback(onSuperJumpArea);
        }
    }

    public void SetShowBurstFeedback(bool onSuperJumpArea)
    {
        // Only a burst on entering the area; nothing is hidden here.
        if (onSuperJumpArea && superJumpFeedback != null)
        {
            superJumpFeedback.ShowBurst();
        }
    }

    #endregion IPlayer: Movement and Grid

    #region IPlayer: Climbing and Dropping

    public void OnUpdateClimbStep()
    {
        // Motion first, so a move that finishes this frame can be left in the same frame.
        ApplyMotion();
        TryLeaveEarly();
    }

    public void OnClimbStepAnimatorMove()
    {
        ApplyMotion();
    }

    public void OnClimbStepAnimationEnded()
    {
        FinishAction();
    }

    public void OnExitClimbStep()
    {
        EndAction();
        // The stop event carries the facing, as the start event in BeginClimb does.
        GameEventManager.Instance.DispatchEvent(PlayerEvent.PLAYER_CLIMB_STOP, facingDirection);
    }

    public void OnEnterClimbBlock()
    {
        BeginClimb(2, climbBlockDuration, "ClimbBlock");
    }

    public void OnUpdateClimbBlock()
    {
        ApplyMotion();
        TryLeaveEarly();
    }

    public void OnClimbBlockAnimatorMove()
    {
        ApplyMotion();
    }

    public void OnClimbBlockAnimationEnded()
    {
        FinishAction();
    }

    public void OnExitClimbBlock()
    {
        EndAction();
        GameEventManager.Instance.DispatchEvent(PlayerEvent.PLAYER_CLIMB_STOP, facingDirection);
    }

    public void OnEnterClimbEdge()
    {
        int height = GetClimbEdgeHeight();
        // Walls over 4 tiles play SuperJump, others ClimbEdge; time grows with the height.
        BeginClimb(height, climbEdgeDurationPerTile * height, height > 4 ? "SuperJump" : "ClimbEdge");
    }

    public void OnUpdateClimbEdge()
    {
        UpdateClimbEdgePosition();
        TryLeaveEarly();
    }

    public void UpdateClimbEdgePosition()
    {
        ApplyMotion();
    }

    public void OnClimbEdgeAnimatorMove()
    {
        UpdateClimbEdgePosition();
    }

    public void OnClimbEdgeAnimationEnded()
    {
        FinishAction();
    }

    public void OnExitClimbEdge()
    {
        EndAction();
    }

    public void OnEnterDropStep()
    {
        BeginDrop(dropStepDuration, "DropStep");
    }

    public void OnUpdateDropStep()
    {
        ApplyMotion();
        TryLeaveEarly();
    }

    public void OnDropStepAnimatorMove()
    {
        ApplyMotion();
    }

    public void OnDropStepAnimationEnded()
    {
        FinishAction();
    }

    public void OnExitDropStep()
    {
        EndAction();
    }

    public void OnEnterDropBlock()
    {
        BeginDrop(dropBlockDuration, "DropBlock");
    }

    public void OnUpdateDropBlock()
    {
        ApplyMotion();
        TryLeaveEarly();
    }

    public void OnDropBlockAnimatorMove()
    {
        ApplyMotion();
    }

    public void OnDropBlockAnimationEnded()
    {
        FinishAction();
    }

    /// <summary>
    /// The step-off motion advances from the falling state's animator moves too.
    /// </summary>
    public void OnFallingAnimatorMove()
    {
        ApplyMotion();
    }

    #endregion IPlayer: Climbing and Dropping

    #region IPlayer: Landing, Bump, Jump and Looking

    public void OnEnterLanding()
    {
        // Start time for the premature-landing check in OnUpdateLanding.
        landingStartTime = Time.time;
        prematureLanding = false;
        // Speed is dropped so the next fall starts from rest.
        fallingVelocity = Vector2.zero;
        SettleOnGround();
    }

    public void OnUpdateLanding()
    {
        // With 0.3 s, the flag turns true 0.3 s into the landing and stays true until exit.
        prematureLanding = Time.time - landingStartTime >= prematureLandingTime;
    }

    public void OnFixedUpdateLanding()
    {
        SettleOnGround();
    }

    public void OnExitLanding()
    {
        prematureLanding = false;
        SetInputEnabled(true);
    }

    public void OnEnterWallBump()
    {
        runningVelocity = Vector2.zero;
        // The player turns away from the wall only once input is back on.
        SetInputEnabled(false);
        PlayAnimation(AnimationEventParameter.WALL_BUMP, true);
        SceneRenderEventDispatcher.DispatchShakeEvent(0.05f, 0.1f);
    }

    /// <summary>
    /// Once input is back, pressing away from the wall turns the player.
    /// </summary>
    public void OnUpdateWallBump()
    {
        if (inputEnabled && TetragonInput.Instance.GetMovingInputDown() && TetragonInput.Instance.GetMovingInputDirection() != facingDirection)
        {
            Send(TetragonMessageType.TURN_SIDE);
        }
    }

    public void OnFixedUpdateWallBump()
    {
        UpdateIdleCollisions();
    }

    public void OnExitWallBump()
    {
        SetInputEnabled(true);
        // Snaps back onto a cell column after the bump.
        SnapToGridHorizontally();
    }

    public void OnSideCollisionWithUnclimbableTower(GameObject collisionObject)
    {
        runningVelocity = Vector2.zero;
        // The velocity is zeroed first, then the front is placed against the wall.
        MoveToLimitPosition();
        AudioManager.Instance.PlaySoundEffect(TetragonConstants.FMODEventsPath.eventPaths[SoundEffectName.PLAYER_WALL_BUMP_STONE], false);
    }

    public void OnEnterJumping()
    {
        runningVelocity = Vector2.zero;
        SetInputEnabled(false);
        PlayAnimation("Jumping", true);
        // The surface comes from the last bottom-ray check.
        AudioManager.Instance.ProcessDynamicSoundEffect(DynamicAudioType.PLAYER_JUMPING, true, GetCurrentSurface());
    }

    public void OnUpdateJumping()
    {
        // Pressing toward the facing turns the jump into a run once input is back on.
        if (inputEnabled && TetragonInput.Instance.GetMovingInputDown() && TetragonInput.Instance.GetMovingInputDirection() == facingDirection)
        {
            Send(TetragonMessageType.RUNNING);
        }
    }

    /// <summary>
    /// Losing the ground ends the jump; idle then falls.
    /// </summary>
    public void OnFixedUpdateJumping()
    {
        UpdateFallingCollisions();
        if (falling)
        {
            Send(TetragonMessageType.IDLE);
        }
    }

    public void OnExitJumping()
    {
        SetInputEnabled(true);
    }

    public void OnEnterLookingFor()
    {
        runningVelocity = Vector2.zero;
        SetInputEnabled(false);
        PlayAnimation("LookingFor", true);
    }

    #endregion IPlayer: Landing, Bump, Jump and Looking

    #region IPlayer: Interactions and Power

    public void StartLeverInteractEnterAnimation(Action<GameObject> onFinishedCallback)
    {
        PlayAnimation("LeverInteractEnter", true);
        GameEventManager.Instance.DispatchEvent(PlayerEvent.START_INTERACTING_WITH_OBJECT);
        // Moves sideways onto the anchor; the callback runs when the tween finishes.
        TweenAlongRight(Vector2.Dot(interactableTargetPosition, Right), interactionMoveDuration, onFinishedCallback);
    }

    public void StartLeverInteractExitAnimation()
    {
        PlayAnimation("LeverInteractExit", true);
        GameEventManager.Instance.DispatchEvent(PlayerEvent.STOP_INTERACTING_WITH_OBJECT);
    }

    public void StartCollectGemAnimation(Action<GameObject> onFinishCallback)
    {
        Vector2 gemPosition = gemObject != null ? (Vector2)gemObject.transform.position : GetPosition();
        // Aims at the centre of the gem's cell, or at the current position with no gem.
        TweenAlongRight(Vector2.Dot(CellCenter(gemPosition), Right), interactionMoveDuration, onFinishCallback);
    }

    public void CollectGem()
    {
        // The event carries the gem, or the player when no gem is known.
        GameEventManager.Instance.DispatchEvent(LevelEvent.COLLECT_GEM, gemObject != null ? gemObject : gameObject);
        AudioManager.Instance.PlaySoundEffect(TetragonConstants.FMODEventsPath.eventPaths[SoundEffectName.ITEM_PICKUP], false);
        if (gemObject != null)
        {
            gemObject.SetActive(false);
        }
        // The flag is cleared here rather than waiting for an exit event.
        insideGemArea = false;
    }

    public void StartEnterPortalFadingRoutine()
    {
        GameEventManager.Instance.DispatchEvent(PlayerEvent.ENTER_PORTAL_ANIMATION_START);
    }

    public Vector2 GetSoftFallingBottomPosition()
    {
        UpdateFallingCollisions();
        float ground = GroundDistance();
        // With no ground within maxFallDistance the bottom is the current position. Ground 3 below
        // the feet gives a point 3 along -Up.
        return float.IsInfinity(ground) ? GetPosition() : GetPosition() - Up * ground;
    }

    /// <summary>
    /// Sinks slowly to the tunnel's bottom, then falls the rest of the way.
    /// </summary>
    public void StartSoftFallingTunnelBehaviour()
    {
        Vector2 bottom = GetSoftFallingBottomPosition();
        PotaTween tween = GetPotaTween();
        tween.Clear();
        tween.SetPosition(transform.position, new Vector3(bottom.x, bottom.y, transform.position.z));
        // Zero distance gives a zero duration.
        tween.SetDuration(Vector2.Distance(GetPosition(), bottom) / softFallingSpeed);
        // FALLING is sent when the tween finishes, so gravity takes the rest of the way.
        tween.Play(() => Send(TetragonMessageType.FALLING));
    }

    public void OnEnterUsingPower()
    {
        runningVelocity = Vector2.zero;
        SetInputEnabled(false);
        PlayAnimation("UsingPower", true);
        floatingWithPower = false;
        // Run once on entry, so floating is decided on the first frame.
        OnUpdateUsingPower();
    }

    /// <summary>
    /// Rides the tower under the player; with no ground left the player floats until the power
    /// stops.
    /// </summary>
    public void OnUpdateUsingPower()
    {
        UpdateFallingCollisions();
        // The float starts only once per loss of ground; gravity is switched off, so
        // OnFixedUpdateUsingPower does not send FALLING.
        if (falling && !floatingWithPower)
        {
            floatingWithPower = true;
            SetApplyGravity(false);
            GetAnimator().SetTrigger("UsingPowerFloating");
        }
        else if (!falling)
        {
            floatingWithPower = false;
            // Back on ground the float ends and the feet are pinned to the moving tower.
            SettleOnGround();
        }
    }

    public void OnFixedUpdateUsingPower()
    {
        if (falling && applyGravity)
        {
            Send(TetragonMessageType.FALLING);
        }
    }

    public void OnExitUsingPower()
    {
        floatingWithPower = false;
        SetInputEnabled(true);
    }

    public void OnStopUsingPower()
    {
        floatingWithPower = false;
        // Gravity is restored before IDLE, so a floating player then falls.
        SetApplyGravity(true);
        Send(TetragonMessageType.IDLE);
    }

    #endregion IPlayer: Interactions and Power

    #region IPlayer: World Rotation

    public void OnEnterRotatingWorld()
    {
        // The state owns the rotation now, so the outside flag set by a refused start is cleared.
        rotatingWorld = false;
        ValidateWorldRotation();
    }

    /// <summary>
    /// Hands the rotation over to its starter once the player has risen.
    /// </summary>
    public void OnUpdateRotatingWorld()
    {
        if (startWorldRotationCallback != null && !GetPotaTween().IsPlaying)
        {
            // Cleared before it runs, so it runs once even if it leads back here.
            Action callback = startWorldRotationCallback;
            startWorldRotationCallback = null;
            callback();
        }
    }

    public void OnFixedUpdateRotatingWorld()
    {
        ValidateWorldRotation();
        // INVALID_ROTATION takes the slider away, so no ON_ROTATE_WORLD comes to stop the rotation: it is stopped here.
        if (!validWorldRotation && !PotaTween.Create(gameObject, WORLD_ROTATION_TWEEN_ID).IsPlaying)
        {
            OnStopWorldRotation();
        }
    }

    public void OnExitRotatingWorld()
    {
        startWorldRotationCallback = null;
        rotatingWorld = false;
        PotaTween.Create(gameObject, WORLD_ROTATION_TWEEN_ID).Stop();
        // Snaps the transform back to gravity's exact angle after the offsets UpdateRotation
        // added.
        SetGravityDirection(gravityDirection);
    }

    /// <summary>
    /// The player turns with the view, so it keeps its place on screen while the world rotates.
    /// </summary>
    public void UpdateRotation(float rotationOffset)
    {
        transform.RotateAround(transform.position, Vector3.forward, rotationOffset);
    }

    public void OnFinishWorldRotation(Direction direction, float scale)
    {
        float multiple = 90f * scale;
        // eulerAngles.z lies in [0, 360). At a scale of 1 and 250°, the remainder is 70. A scale
        // of 0 gives a remainder of 0.
        float remainder = multiple != 0f ? transform.eulerAngles.z % multiple : 0f;
        // RIGHT turns +20 to 270°; any other direction turns -70 to 180°.
        RotateWithTween(direction == Direction.RIGHT ? multiple - remainder : -remainder,
            Constants.WORLD_ROTATION_FINISH_ANIMATION_DURATION, Constants.WORLD_ROTATION_FINISH_ANIMATION_EASE);
    }

    public void OnCancelWorldRotation(Direction direction, float scale)
    {
        float multiple = 90f * scale;
        float remainder = multiple != 0f ? transform.eulerAngles.z % multiple : 0f;
        // At 250° and a scale of 1, RIGHT turns back -70 to 180°, LEFT turns +20 to 270°, and any
        // other direction does not turn.
        float angle = direction == Direction.RIGHT ? -remainder : direction == Direction.LEFT ? multiple - remainder : 0f;
        RotateWithTween(angle, Constants.WORLD_ROTATION_CANCEL_ANIMATION_DURATION, Constants.WORLD_ROTATION_CANCEL_ANIMATION_EASE);
    }

    /// <summary>
    /// The world may turn while the player can turn with it and stands clear of the towers.
    /// VALID_ROTATION or INVALID_ROTATION is sent when that changes.
    /// </summary>
    public void ValidateWorldRotation()
    {
        bool canTurn = canRotate || InState<PlayerLeverInteractState<IPlayer>>() || InState<PlayerRotatingWorldState<IPlayer>>();
        // Invalid when a collider on the player mask covers the player's centre, meaning a tower
        // overlaps it.
        bool valid = canTurn && Physics2D.OverlapPoint(GetPosition(), TetragonConstants.Layers.GetPlayerMask()) == null;
        // Events go out only on a change, so repeated checks stay silent.
        if (valid != validWorldRotation)
        {
            validWorldRotation = valid;
            GameEventManager.Instance.DispatchEvent(valid ? RotationEvent.VALID_ROTATION : RotationEvent.INVALID_ROTATION);
        }
    }

    public void OnStopWorldRotation()
    {
        GameEventManager.Instance.DispatchEvent(RotationEvent.STOP_ROTATION);
        // STOP_ROTATION's cancel turns the player back; the rotation ends when that turn does.
        if (!PotaTween.Create(gameObject, WORLD_ROTATION_TWEEN_ID).IsPlaying)
        {
            // With no turn tween left, gravity is re-applied and the state leaves now; otherwise
            // OnWorldRotationTweenFinished ends it.
            SetGravityDirection(gravityDirection);
            Send(TetragonMessageType.STOP_WORLD_ROTATION);
        }
    }

    #endregion IPlayer: World Rotation

    #region Private Methods

    private Vector2 Up
    {
        // Up is opposite gravity, so Up and Right turn with the world.
        get { return -DirectionOperations.DirectionToVector(gravityDirection); }
    }

    private Vector2 Right
    {
        // Up turned 90° clockwise: Up (0, 1) gives Right (1, 0), and Up (1, 0) gives Right (0,
        // -1).
        get { return new Vector2(Up.y, -Up.x); }
    }

    private bool InState<TState>()
    {
        return stateMachine != null && stateMachine.CurrentState is TState;
    }

    private bool Send(TetragonMessageType type, object extraInfo = null)
    {
        return OnMessage(TetragonMessage.CreateMessage(type, extraInfo));
    }

    private void StartMachine()
    {
        if (machineStarted)
        {
            return;
        }
        machineStarted = true;
        // Recorded before starting, so a state change made by the start is caught by
        // CheckStateChange.
        lastState = stateMachine.CurrentState;
        stateMachine.StartMachine();
        CheckStateChange();
    }

    /// <summary>
    /// Runs the player's own enter and exit work for states that do not call it themselves.
    /// </summary>
    private void CheckStateChange()
    {
        TetragonState<IPlayer> current = stateMachine.CurrentState;
        if (current == lastState)
        {
            return;
        }
        TetragonState<IPlayer> previous = lastState;
        // Updated before any enter or exit work, so messages sent from that work see the new
        // baseline and their nested checks do not repeat it.
        lastState = current;
        // A motion never outlives its state.
        if (motionActive && motionOwner != current)
        {
            StopMotion();
        }

        // Exit work here covers only these three states.
        if (previous is PlayerRotatingWorldState<IPlayer>)
        {
            OnExitRotatingWorld();
        }
        else if (previous is PlayerClimbBlockState<IPlayer>)
        {
            OnExitClimbBlock();
        }
        else if (previous is PlayerClimbEdgeState<IPlayer>)
        {
            OnExitClimbEdge();
        }

        if (current is PlayerClimbStepState<IPlayer>)
        {
            BeginClimb(1, climbStepDuration, "ClimbStep");
            // The small forward tween runs along Right while the climb motion moves only along Up,
            // so the two do not fight.
            TweenAlongRight(Vector2.Dot(GetPosition() + GetFacingDirectionVector() * climbStepFirstStepPositionDisplacement, Right), climbStepFirstStepAnimationTime, null);
            AudioManager.Instance.ProcessDynamicSoundEffect(DynamicAudioType.PLAYER_CLIMB_STEPS, true, GetCurrentSurface());
            ApplyFocus();
        }
        else if (current is PlayerFallingState<IPlayer>)
        {
            StepOffEdge();
        }
        else if (current is PlayerLandingState<IPlayer>)
        {
            OnEnterLanding();
        }
        else if (current is PlayerRotatingWorldState<IPlayer>)
        {
            OnEnterRotatingWorld();
        }
        else if (current is PlayerRunningState<IPlayer>)
        {
            // A leftover position tween would otherwise keep dragging the player while it runs.
            GetPotaTween().Stop();
        }
    }

    /// <summary>
    /// A fall that starts on solid ground starts from an edge: the player first steps one tile
    /// forward, off it.
    /// </summary>
    private void StepOffEdge()
    {
        UpdateFallingCollisions();
        // With the ground already gone, the fall proceeds normally.
        if (falling)
        {
            return;
        }
        steppingOffEdge = true;
        falling = true;
        SetUpdateHorizontalSpeedFromAnimation(true);
        // The delta lies along Right only, so ApplyMotion holds the height while moving one tile
        // forward; gravity resumes when the motion ends.
        StartMotion(GetFacingDirectionVector() * TILE, stepOffEdgeDuration);
    }

    private void BeginClimb(int height, float duration, string animationName)
    {
        UpdateIdleCollisions();
        // The row at the wall's top (height - 1) gives its distance.
        float edgeDistance = GetFacingEdgeDistance((FrontRaycastCollisionPivotHeight)Mathf.Max(height - 1, 0), TILE / 2f);
        // With tiles of size 1, a 2-tile wall touching the front gives origin + facing × 1 + Up ×
        // 2, rounded to the cell on top of the wall.
        actionTarget = CellCenter(collisionOrigin + GetFacingDirectionVector() * edgeDistance + Up * (height * TILE));
        SurfaceType surface = GetInteractingSurfaceType();
        PlayerGlobalStatus status = ScriptableObjectsCache.PLAYERGLOBALSTATUS;
        if (status != null)
        {
            status.currentSurfaceClimbing = surface;
        }
        runningVelocity = Vector2.zero;
        SetInputEnabled(false);
        SetUpdateHorizontalSpeedFromAnimation(false);
        // Vertical only; the horizontal part comes from SetPotaTweenMoveToFacingEdge.
        StartMotion(Up * (height * TILE), duration);
        PlayAnimation(animationName, true);
        GameEventManager.Instance.DispatchEvent(PlayerEvent.PLAYER_CLIMB_START, facingDirection);
    }

    private void BeginDrop(float duration, string animationName)
    {
        Vector2 edge;
        WillFallFromAnEdge(out edge);
        // The next cell, lowered by the drop rounded to whole tiles: a drop of 1.96 gives 2 tiles,
        // and no ground ahead gives the same level.
        actionTarget = CellCenter(GetPosition()) + GetFacingDirectionVector() * TILE - Up * (Mathf.Round(edge.y / TILE) * TILE);
        SetInputEnabled(false);
        SetUpdateHorizontalSpeedFromAnimation(true);
        // Full 2D motion, with horizontal speed enabled so ApplyMotion follows it along Right.
        StartMotion(actionTarget - GetPosition(), duration);
        PlayAnimation(animationName, true);
    }

    /// <summary>
    /// The climb or drop animation ended: the player stands on its target cell and runs on if the
    /// move input is still held.
    /// </summary>
    private void FinishAction()
    {
        StopMotion();
        GetPotaTween().Stop();
        // Placed on the exact target whatever the motion reached, then snapped onto the grid.
        SetPosition(actionTarget);
        SnapToGrid();
        // Input held toward the facing carries on running; anything else goes idle.
        bool running = TetragonInput.Instance.GetMovingInputDown() && TetragonInput.Instance.GetMovingInputDirection() == facingDirection;
        Send(running ? TetragonMessageType.RUNNING : TetragonMessageType.IDLE);
    }

    private void EndAction()
    {
        StopMotion();
        GetPotaTween().Stop();
        SetInputEnabled(true);
    }

    /// <summary>
    /// With input back and the motion done, a held move input leaves a climb or drop before its
    /// animation ends.
    /// </summary>
    private void TryLeaveEarly()
    {
        // Leaves only after the motion and tween are done, with input enabled and a move held.
        if (motionActive || GetPotaTween().IsPlaying || !inputEnabled || !TetragonInput.Instance.GetMovingInputDown())
        {
            return;
        }
        earlyTransition = true;
        // Input the other way turns instead of running.
        Send(TetragonInput.Instance.GetMovingInputDirection() == facingDirection ? TetragonMessageType.RUNNING : TetragonMessageType.TURN_SIDE);
    }

    private void StartMotion(Vector2 delta, float duration)
    {
        motionActive = true;
        motionFrom = GetPosition();
        motionDelta = delta;
        motionStart = Time.time;
        // The floor keeps the division finite; a zero duration reaches t = 1 on the first apply.
        motionDuration = Mathf.Max(duration, 0.0001f);
        motionOwner = stateMachine.CurrentState;
    }

    /// <summary>
    /// Puts the player where the motion is at this time: always along up, and along right when the
    /// horizontal speed comes from the animation.
    /// </summary>
    private void ApplyMotion()
    {
        if (!motionActive)
        {
            return;
        }
        if (motionOwner != stateMachine.CurrentState)
        {
            StopMotion();
            return;
        }
        // With a duration of 0.4 s, 0.1 s in gives t = 0.25, a quarter of the delta.
        float t = Mathf.Clamp01((Time.time - motionStart) / motionDuration);
        Vector2 target = motionFrom + motionDelta * t;
        Vector2 position = GetPosition();
        // Only the Up component is corrected here, so sideways tweens keep control of Right.
        position += Up * Vector2.Dot(target - position, Up);
        if (updateHorizontalSpeedFromAnimation)
        {
            position += Right * Vector2.Dot(target - position, Right);
        }
        SetPosition(position);
        // At the end the final position is set before the motion stops.
        if (t >= 1f)
        {
            StopMotion();
        }
    }

    private void StopMotion()
    {
        motionActive = false;
        steppingOffEdge = false;
    }

    private void TweenAlongRight(float to, float duration, Action<GameObject> onFinish)
    {
        // The tween moves one world axis: x when Right points mostly along x, else y.
        bool alongX = Mathf.Abs(Right.x) > 0.5f;
        PotaTween tween = GetPotaTween();
        tween.Clear();
        // Starts from the current coordinate on that axis.
        tween.SetPosition(alongX ? TweenAxis.X : TweenAxis.Y, alongX ? transform.position.x : transform.position.y, to);
        tween.SetDuration(duration);
        if (onFinish != null)
        {
            tween.AddFinishCallback(onFinish);
        }
        tween.Play();
    }

    private void RotateWithTween(float angle, float duration, Ease.Equation ease)
    {
        PotaTween tween = PotaTween.Create(gameObject, WORLD_ROTATION_TWEEN_ID);
        // Reset on each call; the closure keeps it between updates.
        float lastValue = 0f;
        tween.Clear();
        tween.SetFloat(0f, 1f);
        tween.SetDuration(duration);
        tween.SetEaseEquation(ease);
        tween.UpdateCallback(() =>
        {
            // Each update rotates by the change in eased value, so the steps add up to angle ×
            // final value: with an angle of 20, values of 0.3 then 0.7 give 6° then 8°.
            UpdateRotation(angle * (tween.Float.Value - lastValue));
            lastValue = tween.Float.Value;
        });
        tween.Play(OnWorldRotationTweenFinished);
    }

    /// <summary>
    /// The world has settled: the player takes the world's gravity and leaves the rotation.
    /// </summary>
    private void OnWorldRotationTweenFinished()
    {
        // The player's transform takes the world's gravity once the turn settles.
        SetGravityDirection(DirectionOperations.WorldDirection());
        if (InState<PlayerRotatingWorldState<IPlayer>>())
        {
            Send(TetragonMessageType.STOP_WORLD_ROTATION);
        }
        rotatingWorld = false;
        // Both flags are cleared even when no state was involved, ending the rotation outside the
        // pipeline.
        rotatingWorldOutsidePipeline = false;
    }

    private void OnRotationEvent(Enum gameEvent, object infoObject)
    {
        if (gameEvent.IsEquals(RotationEvent.CHECK_WORLD_ROTATION))
        {
            ValidateWorldRotation();
        }
        else if (gameEvent.IsEquals(RotationEvent.START_WORLD_ROTATION))
        {
            // The start carries a null callback. If the machine refuses it, the rotation runs
            // outside the pipeline, and Update retries once the player can rotate.
            if (!OnMessage(TetragonMessage.CreateMessage(TetragonMessageType.START_WORLD_ROTATION, (Action)null)))
            {
                rotatingWorld = true;
                rotatingWorldOutsidePipeline = true;
            }
        }
        else if (gameEvent.IsEquals(RotationEvent.ON_ROTATE_WORLD))
        {
            if (!Send(TetragonMessageType.ON_ROTATE_WORLD, infoObject) && rotatingWorldOutsidePipeline)
            {
                // infoObject is the rotation offset in degrees as a float.
                UpdateRotation((float)infoObject);
            }
        }
        else if (gameEvent.IsEquals(RotationEvent.FINISH_WORLD_ROTATION) || gameEvent.IsEquals(RotationEvent.CANCEL_WORLD_ROTATION))
        {
            bool finish = gameEvent.IsEquals(RotationEvent.FINISH_WORLD_ROTATION);
            if (!Send(finish ? TetragonMessageType.FINISH_WORLD_ROTATION : TetragonMessageType.CANCEL_WORLD_ROTATION, infoObject) && rotatingWorldOutsidePipeline)
            {
                // infoObject holds the direction and an int scale, in that order.
                object[] arguments = (object[])infoObject;
                if (finish)
                {
                    OnFinishWorldRotation((Direction)arguments[0], (int)arguments[1]);
                }
                else
                {
                    OnCancelWorldRotation((Direction)arguments[0], (int)arguments[1]);
                }
            }
        }
        else if (gameEvent.IsEquals(RotationEvent.WORLD_ROTATION_MATRIX_UPDATED))
        {
            // While the player turns with the world it takes the new gravity when the turn ends.
            if (!InState<PlayerRotatingWorldState<IPlayer>>() && !rotatingWorldOutsidePipeline)
            {
                SetGravityDirection(DirectionOperations.WorldDirection());
            }
        }
    }

    private void SetAreaFlag(Collider2D other, bool inside)
    {
        // Only wind-tunnel and soft-landing layers have flags; other layers are ignored.
        string layer = LayerMask.LayerToName(other.gameObject.layer);
        if (layer == TetragonConstants.Layers.WIND_TUNNEL)
        {
            insideWindTunnel = inside;
        }
        else if (layer == TetragonConstants.Layers.SOFT_LANDING)
        {
            insideSoftFallArea = inside;
        }
    }

    private void UpdateDeathFeedback()
    {
        if (deathFeedback == null)
        {
            return;
        }
        // The marker shows only when enabled and the drop ahead exceeds PLAYER_HEIGHT_FALL_LIMIT;
        // the drop is measured from foot level.
        RaycastHit2D hit = showDeathFeedback ? ProbeAhead() : default(RaycastHit2D);
        if (hit && hit.distance - TILE / 2f > Constants.PLAYER_HEIGHT_FALL_LIMIT)
        {
            deathFeedback.ShowFeedback(hit.point);
        }
        else
        {
            deathFeedback.HideFeedback();
        }
    }

    private void UpdateStandingSurface()
    {
        TowerBehaviour tower = GroundComponent<TowerBehaviour>();
        // With no tower underfoot the last surface is kept.
        SurfaceType surface = tower != null ? tower.GetSurfaceType() : standingSurface;
        if (surface == standingSurface)
        {
            return;
        }
        standingSurface = surface;
        PlayerGlobalStatus status = ScriptableObjectsCache.PLAYERGLOBALSTATUS;
        if (status != null)
        {
            // The global status and the event are updated only on a change.
            status.currentSurfaceStanding = surface;
        }
        GameEventManager.Instance.DispatchEvent(PlayerEvent.UPDATE_CURRENT_SURFACE, surface);
    }

    private void SettleOnGround()
    {
        UpdateFallingCollisions();
        if (!falling)
        {
            // A small gap pulls the feet down onto the ground; a negative distance lifts them out
            // of it.
            SetPosition(GetPosition() - Up * GroundDistance());
        }
    }

    /// <summary>
    /// The nearest solid tower or door along the ray, ignoring triggers and the player itself.
    /// </summary>
    private RaycastHit2D CastRay(Vector2 origin, Vector2 direction, float distance)
    {
        // The first hit that is solid and not part of the player's own hierarchy is taken.
        foreach (RaycastHit2D hit in Physics2D.RaycastAll(origin, direction, distance, TetragonConstants.Layers.GetPlayerMask()))
        {
            if (!hit.collider.isTrigger && !hit.collider.transform.IsChildOf(transform))
            {
                return hit;
            }
        }
        // The default hit converts to false, which callers read as nothing found.
        return default(RaycastHit2D);
    }

    private RaycastHit2D ProbeAhead()
    {
        // Cast down from the centre of the cell one tile ahead.
        return CastRay(GetPosition() + GetFacingDirectionVector() * TILE, -Up, maxFallDistance);
    }

    /// <summary>
    /// Distance from the feet down to the nearest ground (negative inside it, infinite with none).
    /// </summary>
    private float GroundDistance()
    {
        float distance = float.PositiveInfinity;
        foreach (RaycastHit2D hit in bottomCollisions)
        {
            if (hit)
            {
                // Measured from foot level: hits at 0.5 and 0.8 with tiles of size 1 give 0 and
                // 0.3, and the smallest, 0, means standing.
                distance = Mathf.Min(distance, hit.distance - TILE / 2f);
            }
        }
        return distance;
    }

    private T GroundComponent<T>() where T : Component
    {
        foreach (RaycastHit2D hit in bottomCollisions)
        {
            // Ground beyond groundTolerance is skipped, so only what is underfoot counts.
            T component = hit && hit.distance - TILE / 2f <= groundTolerance ? hit.collider.GetComponentInParent<T>() : null;
            if (component != null)
            {
                return component;
            }
        }
        return null;
    }

    /// <summary>
    /// Free space between the player's front and the wall at forward ray row.
    /// </summary>
    private float Gap(int row)
    {
        // Clamped at 0 when the wall overlaps the body; infinite with no hit.
        return forwardCollisions[row] ? Mathf.Max(0f, forwardCollisions[row].distance - TILE / 2f) : float.PositiveInfinity;
    }

    private float BodyGap()
    {
        float gap = float.PositiveInfinity;
        for (int i = 0; i < heightInTiles; i++)
        {
            // The narrowest gap over all body rows decides.
            gap = Mathf.Min(gap, Gap(i));
        }
        return gap;
    }

    /// <summary>
    /// Height in tiles of the wall right in front of the player.
    /// </summary>
    private int WallHeight()
    {
        int height = 0;
        // Counts touching rows from the bottom and stops at the first free one: touching rows 0-2
        // with row 3 free give 3, and a free row 0 gives 0.
        while (height < FRONT_RAYS && Gap(height) < TILE / 2f)
        {
            height++;
        }
        return height;
    }

    private float Headroom()
    {
        float headroom = float.PositiveInfinity;
        foreach (RaycastHit2D hit in topCollisions)
        {
            if (hit)
            {
                // Measured from the top cell's upper face.
                headroom = Mathf.Min(headroom, hit.distance - TILE / 2f);
            }
        }
        return headroom;
    }

    /// <summary>
    /// A wall of this height can be climbed when the player fits on top of it and has room to
    /// rise.
    /// </summary>
    private bool CanClimb(int height)
    {
        // With a height of 2 and a body of 2, the headroom must be at least 2 tiles less the
        // tolerance, and the rows checked must stay within the 9.
        if (height <= 0 || height + heightInTiles > FRONT_RAYS || Headroom() < height * TILE - groundTolerance)
        {
            return false;
        }
        // The rows the body would fill on top of the wall must be free.
        for (int i = height; i < height + heightInTiles; i++)
        {
            if (Gap(i) < TILE / 2f)
            {
                return false;
            }
        }
        return true;
    }

    private Vector2 NextRunningVelocity(float dt)
    {
        Vector2 facing = GetFacingDirectionVector();
        // Speed along the facing only; a negative value means the player moves backward.
        float speed = Vector2.Dot(runningVelocity, facing);
        if (TetragonInput.Instance.GetMovingInputDown() && TetragonInput.Instance.GetMovingInputDirection() == facingDirection)
        {
            // A backward speed of -1 first rises toward 0 by the acceleration, then grows forward.
            speed = Mathf.Min(speed + runningAcceleration * dt, runningVelocityLimit);
        }
        else
        {
            speed = Mathf.Max(speed - frictionAcceleration * dt, 0f);
            // A speed left below the threshold is set to 0.
            speed = speed < frictionThreshold ? 0f : speed;
        }
        return facing * speed;
    }

    private static Vector2 CellCenter(Vector2 position)
    {
        // Rounds on world axes with Mathf.Round, which sends halves to the even number: with tiles
        // of size 1, 2.5 gives 2 and 3.5 gives 4.
        return new Vector2(Mathf.Round(position.x / TILE) * TILE, Mathf.Round(position.y / TILE) * TILE);
    }

    private void SnapAxis(Vector2 axis)
    {
        Vector2 position = GetPosition();
        Vector2 snapped = CellCenter(position);
        // The axis picks which coordinate snaps; the other stays as it is.
        if (Mathf.Abs(axis.x) > 0.5f)
        {
            position.x = snapped.x;
        }
        else
        {
            position.y = snapped.y;
        }
        SetPosition(position);
    }

    #endregion Private Methods
}
