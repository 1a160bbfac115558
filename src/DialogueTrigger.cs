/*
 * Legacy dialogue trigger. When TriggerRotationFilter reports a 2D trigger entry, it dispatches
 * DialogueEvents.DIALOGUE_START, optionally playing a timeline first, and fires only once unless
 * repeatableDialogue is set. It listens for DIALOGUE_FINISH and DIALOGUE_PRE_FINISH and invokes
 * the matching UnityEvent when the event's name payload equals its own dialogueName.
 */
using UnityEngine;
using UnityEngine.Playables;

[System.Obsolete("This is a legacy class, to create dialogues use the CinematicTrigger")]
[RequireComponent(typeof(TriggerRotationFilter))]
public class DialogueTrigger : MonoBehaviour, IGameEventListener
{
    [Header("Dialogue Flow")]
    [SerializeField] private bool waitToFinishDialogue;
    /// <summary>
    /// Hidden in the inspector and set through DialogueName. It is sent in the start payload and
    /// compared against finish payloads.
    /// </summary>
    [SerializeField, HideInInspector] private string dialogueName;
    [SerializeField] protected bool repeatableDialogue;

    public string DialogueName
    {
        get { return dialogueName; }
        set { dialogueName = value; }
    }

    [SerializeField] private DialogueConfiguration dialogueType;
    [SerializeField] private PlayableDirector timelineDirector;

    /// <summary>
    /// Set after the first dispatch; it blocks further triggers only when repeatableDialogue is
    /// false.
    /// </summary>
    protected bool alreadyFiredDialogue;

    [SerializeField] public UnityEngine.Events.UnityEvent onDialogueFinish;
    [SerializeField] public UnityEngine.Events.UnityEvent onDialoguePreFinish;

    protected System.Enum[] eventsToRegister = new System.Enum[]
    {
        DialogueEvents.DIALOGUE_FINISH, DialogueEvents.DIALOGUE_PRE_FINISH
    };

    private void Awake()
    {
    }

    private void Start()
    {
        Register();
        // RequireComponent normally adds the filter already; this check still adds one before
        // subscribing if it is missing.
        if (gameObject.GetComponent<TriggerRotationFilter>() == null)
        {
            gameObject.AddComponent<TriggerRotationFilter>();
        }
        gameObject.GetComponent<TriggerRotationFilter>().OnTriggerEnter2DEvent.AddListener(TriggerEnter2DRoutine);
    }

    void OnDestroy()
    {
        Unregister();
    }

    private void TriggerEnter2DRoutine(Collider2D other)
    {
        // Any collider reported by the filter counts; the argument is not inspected here.
        if (!alreadyFiredDialogue || repeatableDialogue)
        {
            StartDialogueRoutine();
        }
    }

    #region Methods

    public void StartDialogueRoutine()
    {
        // dialogueType must be assigned, and timelineDirector too when playTimeline is set.
        if (dialogueType.playTimeline)
        {
            timelineDirector.Play();
        }

        // Payload order matches the legacy DIALOGUE_START handler: [0] name, [1] color, [2] wait
        // flag.
        GameEventManager.Instance.DispatchEvent(DialogueEvents.DIALOGUE_START, new object[] { dialogueName, dialogueType.textColor, waitToFinishDialogue });
        alreadyFiredDialogue = true;
    }

    public void FinishDialogueRoutine()
    {
        onDialogueFinish.Invoke();
    }

    public void PreFinishDialogueRoutine()
    {
        onDialoguePreFinish.Invoke();
    }

    #endregion Methods

    #region Register/Unregister/OnEvent

    public virtual void Register()
    {
        GameEventManager.Instance.RegisterListener(eventsToRegister, this);
    }

    public virtual void Unregister()
    {
        GameEventManager.Unregister(eventsToRegister, this);
    }

    public bool IsListening()
    {
        return gameObject.activeInHierarchy;
    }

    public virtual void OnEvent(System.Enum gameEvent, object infoObject = null)
    {
        if (EnumUtils.IsEquals(gameEvent, DialogueEvents.DIALOGUE_FINISH))
        {
            // Several triggers receive the same finish event, so only the one whose name matches
            // reacts.
            if (dialogueName == (string)infoObject)
            {
                FinishDialogueRoutine();
            }
        }

        else if (EnumUtils.IsEquals(gameEvent, DialogueEvents.DIALOGUE_PRE_FINISH))
        {
            // A payload that is not a string throws at this cast.
            if (dialogueName == (string)infoObject)
            {
                PreFinishDialogueRoutine();
            }
        }
    }

    #endregion Register/Unregister/OnEvent
}
