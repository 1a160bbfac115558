/*
 * Base for focusable interactables. A trigger contact whose z-rotation matches this object's
 * within the tolerance gains focus. Focus sends ON_FOCUS and ENTER_SPECIAL_INTERACTABLE_OBJECT
 * with the anchor, and losing the match sends the lose-focus pair. Stay re-checks every physics
 * step, so world rotation can gain or drop focus without a new contact. Player readiness events
 * act only while focused. Subclasses extend it through virtual button, animation-trigger and
 * Initialize hooks.
 */
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(CircleCollider2D), typeof(Rigidbody2D))]
public class TriggerObject : MonoBehaviour, IFocusableObject, IGameEventListener
{
    [SerializeField]
    UnityEvent onFocusEvent;

    public TriggerListener2D animationTrigger;

    public Transform playerInteractingAnchorPosition;

    protected bool hasFocus;
    protected bool readyToInteract;
    protected bool playerOnIdle;

    /// <summary>
    /// Two entries, returned as-is by ValidButons and ButtonUsage, so callers share the same array.
    /// </summary>
    [SerializeField]
    bool[] validButtons = new bool[2];

    /*
     * listed transform.eulerAngles comparer tolerance, change if needed
     */
    protected float rotationComparerTolerance = 1;

    protected System.Enum[] eventsToListen = new System.Enum[]
    {
        PlayerEvent.READY_TO_INTERACT,
        PlayerEvent.UNREADY_TO_INTERACT,
        PlayerEvent.PLAYER_IDLE_START,
        PlayerEvent.PLAYER_IDLE_STOP,
        RotationEvent.WORLD_ROTATION_MATRIX_UPDATED
    };

    public bool[] ValidButons
    {
        get
        {
            return validButtons;
        }

        set
        {
            validButtons = value;
        }
    }

    #region Unity Methods

    protected virtual void Awake()
    {
        Register();
    }

    /// <summary>
    /// Animation-trigger listeners are wired before Initialize runs, so subclasses can rely on them
    /// there.
    /// </summary>
    void Start()
    {
        if (animationTrigger != null)
        {
            animationTrigger.OnTriggerEnter2DEvent.AddListener(OnAnimationTriggerEnter);
            animationTrigger.OnTriggerExit2DEvent.AddListener(OnAnimationTriggerExit);
            animationTrigger.OnTriggerStay2DEvent.AddListener(OnAnimationTriggerStay);
        }

        Initialize();
    }

    public void OnDestroy()
    {
        Unregister();
    }

    protected virtual void OnTriggerEnter2D(Collider2D other)
    {
        bool compareResult = CompareRotation(other.transform);

        if (compareResult)
        {
            OnFocus();
        }
    }

    protected virtual void OnTriggerExit2D(Collider2D other)
    {
        bool compareResult = CompareRotation(other.transform);

        if (compareResult)
        {
            OnLoseFocus();
        }

        // Runs on every exit, even when the rotation does not match and focus is kept.
        OnButtonsDisabledEvent();
    }

    protected virtual void OnTriggerStay2D(Collider2D other)
    {
        bool compareResult = CompareRotation(other.transform);

        // Covers rotation changes while the collider stays inside: a mismatch drops focus and a
        // match regains it.
        if (!compareResult && hasFocus)
        {
            OnLoseFocus();
        }
        else if (compareResult && !hasFocus)
        {
            OnFocus();
        }
    }

    #endregion

    #region IFocusableObject Methods

    public virtual void OnFocus()
    {
        GameEventManager.Instance.DispatchEvent(FocusableEvent.ON_FOCUS, this);
        GameEventManager.Instance.DispatchEvent(PlayerEvent.ENTER_SPECIAL_INTERACTABLE_OBJECT, playerInteractingAnchorPosition);

        hasFocus = true;
    }

    public virtual void OnLoseFocus()
    {
        GameEventManager.Instance.DispatchEvent(FocusableEvent.ON_LOSE_FOCUS, this);
        GameEventManager.Instance.DispatchEvent(PlayerEvent.EXIT_SPECIAL_INTERACTABLE_OBJECT, null);

        hasFocus = false;
    }

    public virtual void ButtonPressed(object argument)
    {
        // The argument must be a boxed Direction; anything else throws on the cast.
        OnButtonsPressedEvent((Direction)argument);
    }

    public virtual void ButtonReleased(object argument)
    {
        OnButtonsReleasedEvent((Direction)argument);
    }

    public bool[] ButtonUsage()
    {
        return validButtons;
    }

    public virtual void OnButtonsEnabledEvent()
    {

    }

    public virtual void OnButtonsDisabledEvent()
    {

    }

    public virtual void OnButtonsPressedEvent(Direction side)
    {

    }

    public virtual void OnButtonsReleasedEvent(Direction side)
    {

    }

    public virtual void Register()
    {
        GameEventManager.Instance.RegisterListener(eventsToListen, this);
    }

    public virtual void Unregister()
    {
        GameEventManager.Unregister(eventsToListen, this);
    }

    public bool IsListening()
    {
        return gameObject.activeInHierarchy;
    }

    public virtual void OnEvent(System.Enum gameEvent, object sender = null)
    {
        // Readiness changes are ignored unless this object currently has focus.
        if (gameEvent.IsEquals(PlayerEvent.READY_TO_INTERACT) && hasFocus)
        {
            OnButtonsEnabledEvent();

            readyToInteract = true;

            // onFocusEvent fires when the player becomes ready here, not when focus is gained.
            if (onFocusEvent != null)
            {
                onFocusEvent.Invoke();
            }
        }
        else if (gameEvent.IsEquals(PlayerEvent.UNREADY_TO_INTERACT) && hasFocus)
        {
            OnButtonsDisabledEvent();

            readyToInteract = false;
        }
        else if (gameEvent.IsEquals(PlayerEvent.PLAYER_IDLE_START))
        {
            playerOnIdle = true;
        }
        else if (gameEvent.IsEquals(PlayerEvent.PLAYER_IDLE_STOP))
        {
            playerOnIdle = false;
        }
    }

    #endregion

    #region Animation Triggers (UnityEvents)

    public virtual void OnAnimationTriggerEnter(Collider2D other) { }
    public virtual void OnAnimationTriggerStay(Collider2D other) { }
    public virtual void OnAnimationTriggerExit(Collider2D other) { }

    #endregion

    #region Protected Methods

    /*
     * Compare the current given transform eulerAngle.z with the current transform eulerAngles.z
     * returns a boolean comparing transform.eulerAngles is in between this.transform.eulerAngles.z + 1 && this.transform.eulerAngles.z - 1
     */
    protected virtual bool CompareRotation(Transform other)
    {
        Vector3 distanceFromInterceptor = other.transform.eulerAngles;

        // With the default tolerance of 1 and this z at 90, other z values from 89 to 91 count as
        // matching.
        bool valueOutOfBounds = distanceFromInterceptor.z > (this.transform.eulerAngles.z + rotationComparerTolerance) || distanceFromInterceptor.z < (this.transform.eulerAngles.z - rotationComparerTolerance);

        return !valueOutOfBounds;
    }

    /// <summary>
    /// Called once from Start after listeners are wired; the base does nothing.
    /// </summary>
    protected virtual void Initialize()
    {
    }

    #endregion
}
