/*
 * Shows and hides an animated speech bubble and starts its dialogue timeline, in response to
 * SHOW_SPEECHBUBBLE, HIDE_SPEECHBUBBLE and START_DIALOGUE. A show event stores the dialogue name,
 * bubble type and originating trigger. Hide clears the ready flag, so START_DIALOGUE plays the
 * timeline only while a bubble is up. StartDialogue dispatches DIALOGUE_START with the stored name
 * and the configuration's colour and font. Start registers, adds a trigger BoxCollider2D and moves
 * the object to layer 24.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;

public class SpeechBubbleController : MonoBehaviour, IGameEventListener
{
    public DialogueConfiguration dialogueType;

    private string dialogueName;

    private string advanceDialogueSound;

    private SpeechBubbleType currentSpeechBubble;

    private bool readyToPlayCurrentTriggerInfo = false;

    private TriggerSpeechBubble currentTrigger;

    private Enum[] eventsToRegister = {SpeechBubbleEvent.SHOW_SPEECHBUBBLE, SpeechBubbleEvent.HIDE_SPEECHBUBBLE, SpeechBubbleEvent.START_DIALOGUE};

    public void Start()
    {
        Register();
        advanceDialogueSound = TetragonConstants.FMODEventsPath.eventPaths[SoundEffectName.PLAYER_USINGPOWER];
        BoxCollider2D collider = gameObject.AddComponent<BoxCollider2D>();
        collider.isTrigger = true;
        gameObject.layer = 24;
    }

    void OnDestroy()
    {
        Unregister();
    }
    
    public void OnShowSpeechBubble(SpeechBubbleType speechBubbleType)
    {
        currentSpeechBubble = speechBubbleType;
        readyToPlayCurrentTriggerInfo = true;
        // The Animator bool name comes from the enum value padded to two digits, so type 3 sets
        // "Cicle_03".
        GetComponent<Animator>().SetBool("Cicle_" + ((int) speechBubbleType).ToString("00"), true);

        // Invoke locates the method by its name string, so renaming PlaySpeechBubbleInSound
        // silently stops the delayed entry sound.
        Invoke("PlaySpeechBubbleInSound", 0.1f);
    }

    public void PlaySpeechBubbleInSound()
    {
        AudioManager.Instance.PlaySoundEffect(TetragonConstants.FMODEventsPath.eventPaths[SoundEffectName.SPEECH_BUBBLE_IN], false);
    }

    public void OnHideSpeechBubble()
    {
        readyToPlayCurrentTriggerInfo = false;
        // Uses the type stored at show time so the same Animator bool is cleared; a hide with no
        // prior show clears the bool for the enum's default value.
        GetComponent<Animator>().SetBool("Cicle_" + ((int) currentSpeechBubble).ToString("00"), false);
        AudioManager.Instance.PlaySoundEffect(TetragonConstants.FMODEventsPath.eventPaths[SoundEffectName.SPEECH_BUBBLE_OUT], false);
    }

    public void PlayTimeline()
    {
        if (readyToPlayCurrentTriggerInfo)
        {
            if (currentTrigger != null)
            {
                // A play-once trigger is deactivated when its dialogue starts, and the reference
                // is then dropped.
                if (currentTrigger.playOnce)
                {
                    currentTrigger.gameObject.SetActive(false);
                }

                currentTrigger = null;
            }

            // The receiver reads this payload by position: the director, then three flags.
            GameEventManager.Instance.DispatchEvent(CinematicEvent.START_CINEMATIC, new object[] {GetComponent<PlayableDirector>(), false, false, true});
        }
    }

    public void StartDialogue()
    {
        GameEventManager.Instance.DispatchEvent(CinematicEvent.DIALOGUE_START, new object[] { dialogueName, dialogueType.textColor, false, advanceDialogueSound, dialogueType.fontAsset, true});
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
        return gameObject.activeInHierarchy;
    }

    public void OnEvent(Enum gameEvent, object infoObject = null)
    {
        if (SpeechBubbleEvent.SHOW_SPEECHBUBBLE.IsEquals(gameEvent))
        {
            // infoObject must be an object[] holding the SpeechBubbleType at [0], the dialogue
            // name at [1] and the TriggerSpeechBubble at [2]; any other shape makes these casts
            // throw.
            dialogueName = (string) ((object[]) infoObject)[1];
            OnShowSpeechBubble((SpeechBubbleType) ((object[]) infoObject)[0]);
            currentTrigger = (TriggerSpeechBubble) ((object[]) infoObject)[2];
        }
        else if (SpeechBubbleEvent.HIDE_SPEECHBUBBLE.IsEquals(gameEvent))
        {
            OnHideSpeechBubble();
        }
        else if (SpeechBubbleEvent.START_DIALOGUE.IsEquals(gameEvent))
        {
            PlayTimeline();
        }
    }
}
