/*
 * Adds speech-bubble messages to TriggerGeneric. Entering broadcasts SHOW_SPEECHBUBBLE with the
 * bubble type, the dialogue name and this component, and exiting broadcasts HIDE_SPEECHBUBBLE with
 * the type.
 */
using UnityEngine;
using UnityEngine.Events;

public class TriggerSpeechBubble : TriggerGeneric
{
    [SerializeField]
    private SpeechBubbleType speechBubbleType;
    [HideInInspector]
    [SerializeField]
    public string dialogueName;
    [Tooltip("Check this to play only once the bubble dialogue")]
    [SerializeField]
    public bool playOnce = true;

    public SpeechBubbleType GetBubbleSpeech()
    {
        return this.speechBubbleType;
    }

    public string GetDialogueName()
    {
        return this.dialogueName;
    }

    public override void OnTriggerEnter2D(Collider2D other){
        base.OnTriggerEnter2D(other);
        GameEventManager.Instance.DispatchEvent(SpeechBubbleEvent.SHOW_SPEECHBUBBLE, new object[] { this.speechBubbleType, this.dialogueName, this });
    }

    public override void OnTriggerExit2D(Collider2D other){
        base.OnTriggerExit2D(other);
        GameEventManager.Instance.DispatchEvent(SpeechBubbleEvent.HIDE_SPEECHBUBBLE, this.speechBubbleType);
    }

    /// <summary>
    /// Disabling runs only the exit UnityEvent actions; no HIDE_SPEECHBUBBLE event is dispatched.
    /// </summary>
    void OnDisable()
    {
        OnTriggerExitAction.Invoke();
    }
}
