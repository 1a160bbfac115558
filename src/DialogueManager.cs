/*
 * Shows dialogue lines loaded from StringTable under the keys name_1, name_2 and so on. Two event
 * families drive it: legacy DialogueEvents and newer CinematicEvent. A start event carries an
 * object[] payload; the manager loads the lines, shows the first one, and advance events then step
 * through the list. Past the last line, the new path fades the text and dispatches
 * CinematicEvent.DIALOGUE_FINISH. The legacy path either dispatches DialogueEvents.DIALOGUE_FINISH
 * after 0.1 s or, when asked to wait, sends DIALOGUE_PRE_FINISH. The shared flag
 * readyToAdvanceDialogue gates advancing and skipping. The manager also tweens the cinematic black
 * bars and toggles the skip button and item screens.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DialogueManager : MonoBehaviour, IGameEventListener
{
    /// <summary>
    /// Passed as one array to RegisterListener in Awake and to Unregister in OnDestroy, so adding
    /// an event here subscribes it on both sides.
    /// </summary>
    private System.Enum[] eventsToRegister = new System.Enum[]
    {
        CinematicEvent.DIALOGUE_SKIP, CinematicEvent.DIALOGUE_START, CinematicEvent.DIALOGUE_ADVANCE, CinematicEvent.DIALOGUE_LATE_FINISH, //new events
        DialogueEvents.DIALOGUE_SKIP, DialogueEvents.DIALOGUE_START, DialogueEvents.DIALOGUE_FINISH, DialogueEvents.DIALOGUE_ADVANCE, DialogueEvents.DIALOGUE_LATE_FINISH, //legacy events
    };

    /// <summary>
    /// Set from payload index 2 of either start event. When true, the legacy path stops at the last
    /// line with PRE_FINISH, and the real finish waits for DIALOGUE_LATE_FINISH.
    /// </summary>
    private bool waitToFinishDialogue;

    public GameObject dialoguePanel;
    public GameObject blinkingDarkPanel;
    public GameObject skipButton;
    public GameObject blackBarTop;
    public GameObject blackBarBottom;
    public GameObject textObject;

    public GameObject GetLanternScreen;
    public GameObject GetPendantScreen;

    private PotaTween potaTween;
    private PotaTween textPotaTween;
    private TextMeshProUGUI textObjectTextMeshPro;

    /// <summary>
    /// Holds the lines of the current dialogue; index 0 is shown on start, and each advance moves
    /// dialogueTextsCurrentIndex on by one.
    /// </summary>
    private List<string> dialogueTexts = new List<string>();
    private int dialogueTextsCurrentIndex;

    /// <summary>
    /// Sent as the payload of the finish events, so listeners can check that the finished dialogue
    /// is theirs.
    /// </summary>
    private string currentDialogueName = string.Empty;
    /// <summary>
    /// An empty value means the default DIALOGUE_ADVANCE sound plays instead of a dialogue-specific
    /// one.
    /// </summary>
    private string currentAdvanceDialogueSFX = string.Empty;
    /// <summary>
    /// Only its RGB survives during fades; UpdateTextAlpha takes the alpha from the tween on every
    /// update.
    /// </summary>
    private Color currentTextColor = new Color(1, 1, 1, 1);
    public void SetCurrentTextColor(Color color)
    {
        currentTextColor = color;
    }

    /// <summary>
    /// True only while advancing is allowed: at once for the new path, and after 3 s for the legacy
    /// path. Finishing sets it back to false.
    /// </summary>
    private bool readyToAdvanceDialogue;
    public void SetReadyToAdvanceDialogue(bool value)
    {
        readyToAdvanceDialogue = value;
    }

    /// <summary>
    /// True from a new-style start until a finish or skip, and SkipDialogue fades the text only
    /// while it is true.
    /// </summary>
    private bool inDialogue;
    private bool isTextItalic;

    #region Black Bars

    /// <summary>
    /// float.MaxValue marks "not read yet". The getter replaces it on first access with the top
    /// bar's local y. Assigning before that first read leaves the flag unset, so the first get
    /// overwrites the assigned value.
    /// </summary>
    private float blackBarsInitialPosition = float.MaxValue;
    public float BlackBarsInitialPosition
    {
        get
        {
            if (!blackBarPositionInitialized)
            {
                blackBarPositionInitialized = true;
                blackBarsInitialPosition = blackBarTop.GetComponent<RectTransform>().localPosition.y;
            }

            return blackBarsInitialPosition;
        }
        set
        {
            blackBarsInitialPosition = value;
        }
    }
    /// <summary>
    /// This position is the 200f pixels offset above the initial position of the blackbars
    /// </summary>
    public float BlackBarsOutOfScreenPosition { get { return BlackBarsInitialPosition + 200f; } }
    /// <summary>
    /// Also read by InitializeBlackBars: if the position was read before the end of the first
    /// frame, the bars are not moved off screen there.
    /// </summary>
    private bool blackBarPositionInitialized;
    private PotaTween topBlackBarPotaTween;
    private PotaTween bottomBlackBarPotaTween;

    #endregion Black Bars

    #region Unity Methods

    void Awake()
    {
        // Registering in Awake means start events dispatched from other objects' Start methods
        // already reach this manager.
        Register();
        potaTween = PotaTween.Create(gameObject);
        // The bar tweens use the RectTransform type, matching the Vector2 positions passed in
        // BlackBarMoveIn and BlackBarMoveOut.
        topBlackBarPotaTween = PotaTween.Create(blackBarTop, Tween.Type.RectTransform);
        bottomBlackBarPotaTween = PotaTween.Create(blackBarBottom, Tween.Type.RectTransform);
        textObjectTextMeshPro = textObject.GetComponent<TextMeshProUGUI>();
        textPotaTween = PotaTween.Create(textObject);
    }

    void Start()
    {
        // Deferred to the end of the first frame by InitializeBlackBars.
        StartCoroutine(InitializeBlackBars());
    }

    void OnDestroy()
    {
        Unregister();
    }

    #endregion Unity Methods

    #region Register/Unregister/OnEvent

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

    public void OnEvent(System.Enum gameEvent, object infoObject = null)
    {
        #region Legacy Events
        if (EnumUtils.IsEquals(gameEvent, DialogueEvents.DIALOGUE_START))
        {
            // Legacy payload layout: [0] dialogue name, [1] Color, [2] wait flag. A null, shorter
            // or differently typed array throws at these casts.
            currentDialogueName = (string)((object[])infoObject)[0];
            currentTextColor = (Color)((object[])infoObject)[1];
            waitToFinishDialogue = (bool)((object[])infoObject)[2];
            LoadDialogueText(currentDialogueName);
            Legacy_StartDialogueRoutine();
        }

        if (EnumUtils.IsEquals(gameEvent, DialogueEvents.DIALOGUE_SKIP))
        {
            // A legacy skip only works once the 3 s delay from Legacy_StartDialogueRoutine has set
            // the ready flag.
            if (readyToAdvanceDialogue)
            {
                Legacy_FinishDialogueRoutine();
            }
        }

        if (EnumUtils.IsEquals(gameEvent, DialogueEvents.DIALOGUE_ADVANCE))
        {
            Legacy_AdvanceDialogueText();
        }

        if (EnumUtils.IsEquals(gameEvent, DialogueEvents.DIALOGUE_LATE_FINISH))
        {
            if (waitToFinishDialogue)
            {
                Legacy_FinishDialogueRoutine();
            }
        }
        #endregion Legacy Events

        #region New Events
        if (EnumUtils.IsEquals(gameEvent, CinematicEvent.DIALOGUE_START))
        {
            // New payload layout: [0] name, [1] Color, [2] wait flag, [3] SFX path, [4]
            // TMP_FontAsset, [5] italic flag.
            currentDialogueName = (string)((object[])infoObject)[0];
            currentTextColor = (Color)((object[])infoObject)[1];
            waitToFinishDialogue = (bool)((object[])infoObject)[2];
            currentAdvanceDialogueSFX = (string)((object[])infoObject)[3];
            textObjectTextMeshPro.font = (TMP_FontAsset)((object[])infoObject)[4];
            bool textItalics = (bool)((object[])infoObject)[5];
            // The style is reset to Normal first, so italic from a previous dialogue does not
            // carry over.
            textObjectTextMeshPro.fontStyle = FontStyles.Normal;
            if (textItalics)
            {
                textObjectTextMeshPro.fontStyle = FontStyles.Italic;
            }
            LoadDialogueText(currentDialogueName);
            StartDialogueRoutine();
            inDialogue = true;
        }
        if (EnumUtils.IsEquals(gameEvent, CinematicEvent.DIALOGUE_SKIP))
        {
            // The skip runs in a coroutine that resumes after the current frame has rendered.
            StartCoroutine(SkipDialogue());
        }
        if (EnumUtils.IsEquals(gameEvent, CinematicEvent.DIALOGUE_ADVANCE))
        {
            AdvanceDialogueText();
        }
        if (EnumUtils.IsEquals(gameEvent, CinematicEvent.DIALOGUE_LATE_FINISH))
        {
            if (waitToFinishDialogue)
            {
                // This ends through the legacy routine, so it dispatches
                // DialogueEvents.DIALOGUE_FINISH after 0.1 s rather than the cinematic finish
                // event.
                Legacy_FinishDialogueRoutine();
            }
            inDialogue = false;
        }
        #endregion New Events
    }

    private IEnumerator SkipDialogue()
    {
        yield return new WaitForEndOfFrame();

        // The text is faded only while inDialogue holds, so a dialogue already ended by
        // FinishDialogueRoutine, which faded it and cleared the flag, is not faded again.
        if (readyToAdvanceDialogue)
        {
            Legacy_FinishDialogueRoutine();
        }
        if (inDialogue)
        {
            TextFadeOut();
        }
        inDialogue = false;
    }

    /// <summary>
    /// Searches on the string table for the strings associated with a dialogue. For
    /// example, if we want to load the text associated with DialogueManager.TESTING_DIALOGUE,
    /// we search in the string table for TESTING_DIALOGUE_1, TESTING_DIALOGUE_2, TESTING_DIALOGUE_3, ...,
    /// all strings that are find are added to the List<string> dialogueTexts. We repeat the find process
    /// until the searchResult of StringTable returns TextConstants.TEXT_NOT_FOUND.
    /// </summary>
    /// <param name="dialogueName">Name of the dialogue we want to open.</param>
    private void LoadDialogueText(string dialogueName)
    {
        dialogueTexts.Clear();

        // Keys start at 1. Found keys X_1 and X_2 with X_3 missing give two lines. A name without
        // an _1 key leaves the list empty, and the start routines then fill in a placeholder line.
        int index = 1;
        string searchResult = StringTable.GetText(dialogueName + "_" + index);

        while (!string.IsNullOrEmpty(searchResult) && !searchResult.Equals(TetragonConstants.TextConstants.TEXT_NOT_FOUND))
        {
            dialogueTexts.Add(searchResult);
            index++;
            searchResult = StringTable.GetText(dialogueName + "_" + index);
        }
    }

    #endregion Register/Unregister/OnEvent

    #region Methods

    /// <summary>
    /// Displays the skip button in the scene.
    /// </summary>
    public void ShowSkipButton()
    {
        skipButton.SetActive(true);
    }

    /// <summary>
    /// Hides the skip button from the scene.
    /// </summary>
    public void HideSkipButton()
    {
        skipButton.SetActive(false);
    }

    /// <summary>
    /// Method that moves the black bars towards the center of the screen in order to hide
    /// what is outside of the bars.
    /// </summary>
    public void BlackBarMoveIn(System.Action callback = null)
    {
        // For example, an initial y of 440 gives an out-of-screen y of 640. The top bar then goes
        // from 640 to 440, and the bottom bar mirrors it from -640 to -440.
        Vector2 outOfScreenPosition = new Vector2(0, BlackBarsOutOfScreenPosition);
        Vector2 inScreenPosition = new Vector2(0, BlackBarsInitialPosition);

        topBlackBarPotaTween.Clear();
        topBlackBarPotaTween.SetDuration(1f);
        topBlackBarPotaTween.SetPosition(outOfScreenPosition, inScreenPosition, true);
        topBlackBarPotaTween.SetEaseEquation(Ease.Equation.EaseOutCubic);

        // The callback goes only on the top bar's tween; both tweens last 1 s, so it fires when
        // both bars arrive.
        if (callback != null)
        {
            topBlackBarPotaTween.Play(callback);
        }
        else
        {
            topBlackBarPotaTween.Play();
        }

        bottomBlackBarPotaTween.Clear();
        bottomBlackBarPotaTween.SetDuration(1f);
        bottomBlackBarPotaTween.SetPosition(-outOfScreenPosition, -inScreenPosition, true);
        bottomBlackBarPotaTween.SetEaseEquation(Ease.Equation.EaseOutCubic);
        bottomBlackBarPotaTween.Play();
    }

    /// <summary>
    /// Method that moves the black bars out towards from screen in order to reveal
    /// what is outside of the bars.
    /// </summary>
    public void BlackBarMoveOut(System.Action callback = null)
    {
        Vector2 outOfScreenPosition = new Vector2(0, BlackBarsOutOfScreenPosition);
        Vector2 inScreenPosition = new Vector2(0, BlackBarsInitialPosition);

        topBlackBarPotaTween.Clear();
        topBlackBarPotaTween.SetDuration(1f);
        topBlackBarPotaTween.SetPosition(inScreenPosition, outOfScreenPosition, true);
        // Exit eases in, while entry eases out, so the bars move slowly at the on-screen end in
        // both directions.
        topBlackBarPotaTween.SetEaseEquation(Ease.Equation.EaseInCubic);

        if (callback != null)
        {
            topBlackBarPotaTween.Play(callback);
        }
        else
        {
            topBlackBarPotaTween.Play();
        }

        bottomBlackBarPotaTween.Clear();
        bottomBlackBarPotaTween.SetDuration(1f);
        bottomBlackBarPotaTween.SetPosition(-inScreenPosition, -outOfScreenPosition, true);
        bottomBlackBarPotaTween.SetEaseEquation(Ease.Equation.EaseInCubic);
        bottomBlackBarPotaTween.Play();
    }

    private void AdvanceDialogueText()
    {
        if (readyToAdvanceDialogue)
        {

            // The index moves on before the bound check. With three lines, the first two advances
            // show indices 1 and 2, and the third reaches 3 and finishes, which clears the ready
            // flag so later advances do nothing.
            dialogueTextsCurrentIndex++;
            if (dialogueTextsCurrentIndex < dialogueTexts.Count)
            {
                // A new scale tween is created on every advance, growing the text from 0.8 to full
                // size.
                PotaTween textScaler = PotaTween.Create(textObjectTextMeshPro.gameObject, Tween.Type.Scale);
                textScaler.SetScale(Vector3.one * .8f, Vector3.one);
                textScaler.SetEaseEquation(Ease.Equation.Linear);
                textScaler.Play();
                textObjectTextMeshPro.text = dialogueTexts[dialogueTextsCurrentIndex];

                // The sound plays only when a new line is shown, not on the advance that finishes
                // the dialogue.
                if (currentAdvanceDialogueSFX != string.Empty)
                {
                    AudioManager.Instance.PlaySoundEffect(currentAdvanceDialogueSFX);
                }
                else
                {
                    AudioManager.Instance.PlaySoundEffect(TetragonConstants.FMODEventsPath.eventPaths[SoundEffectName.DIALOGUE_ADVANCE]);
                }
            }
            else
            {
                FinishDialogueRoutine();
            }
        }
    }

    #region Legacy Methods

    private void Legacy_AdvanceDialogueText()
    {
        if (readyToAdvanceDialogue)
        {

            dialogueTextsCurrentIndex++;
            if (dialogueTextsCurrentIndex < dialogueTexts.Count)
            {
                PotaTween textScaler = PotaTween.Create(textObjectTextMeshPro.gameObject, Tween.Type.Scale);
                textScaler.SetScale(Vector3.one * .8f, Vector3.one);
                textScaler.SetEaseEquation(Ease.Equation.Linear);
                textScaler.Play();
                textObjectTextMeshPro.text = dialogueTexts[dialogueTextsCurrentIndex];
            }
            else if (!waitToFinishDialogue)
            {
                Legacy_FinishDialogueRoutine();
            }
            else
            {
                GameEventManager.Instance.DispatchEvent(DialogueEvents.DIALOGUE_PRE_FINISH, currentDialogueName);
                readyToAdvanceDialogue = false;
            }
        }
        // This sits outside the ready check, so every legacy advance event plays the default
        // sound, even an ignored one.
        AudioManager.Instance.PlaySoundEffect(TetragonConstants.FMODEventsPath.eventPaths[SoundEffectName.DIALOGUE_ADVANCE]);
    }

    private void StartDialogueRoutine()
    {
        // A placeholder line keeps dialogueTexts[0] valid for an empty dialogue.
        if (dialogueTexts.Count == 0)
        {
            dialogueTexts.Add("No Dialogue Found");
        }

        textObjectTextMeshPro.text = dialogueTexts[0];
        textObjectTextMeshPro.color = currentTextColor;
        dialogueTextsCurrentIndex = 0;

        // The new path can advance at once, unlike the legacy 3 s delay.
        readyToAdvanceDialogue = true;

        TextFadeIn();
        if (currentAdvanceDialogueSFX != string.Empty)
        {
            AudioManager.Instance.PlaySoundEffect(currentAdvanceDialogueSFX);
        }
        else
        {
            AudioManager.Instance.PlaySoundEffect(TetragonConstants.FMODEventsPath.eventPaths[SoundEffectName.DIALOGUE_ADVANCE]);
        }
    }

    private void Legacy_StartDialogueRoutine()
    {
        if (dialogueTexts.Count == 0)
        {
            dialogueTexts.Add("No Dialogue Found");
        }

        textObjectTextMeshPro.text = dialogueTexts[0];
        textObjectTextMeshPro.color = currentTextColor;
        dialogueTextsCurrentIndex = 0;
        readyToAdvanceDialogue = false;

        // No property is set after Clear, so this tween serves as a 3 s delay before its
        // completion callback allows advancing.
        potaTween.Clear();
        potaTween.RemoveAllTimedCallbacks();
        potaTween.SetDuration(3);
        potaTween.Play(() => { SetReadyToAdvanceDialogue(true); });
    }

    private void FinishDialogueRoutine()
    {
        inDialogue = false;

        // The text fades over 0.5 s while the finish event goes out in the same call.
        TextFadeOut();

        GameEventManager.Instance.DispatchEvent(CinematicEvent.DIALOGUE_FINISH, currentDialogueName);
        SetReadyToAdvanceDialogue(false);
    }

    private void Legacy_FinishDialogueRoutine()
    {
        // The finish event goes out 0.1 s later in scaled time; advancing is blocked at once, and
        // potaTween restarts for 2 s with no callback.
        StartCoroutine(DispatchFinishDialogue());
        SetReadyToAdvanceDialogue(false);
        potaTween.Clear();
        potaTween.RemoveAllTimedCallbacks();
        potaTween.SetDuration(2);
        potaTween.Play();
    }

    private IEnumerator DispatchFinishDialogue()
    {
        yield return new WaitForSeconds(0.1f);
        GameEventManager.Instance.DispatchEvent(DialogueEvents.DIALOGUE_FINISH, currentDialogueName);
    }

    
    #endregion Legacy Methods

    #region Text Methods

    public void TextFadeIn()
    {
        textObject.gameObject.SetActive(true);
        // Fully transparent before the tween starts, so no flash of the old alpha appears;
        // UpdateTextAlpha restores currentTextColor's RGB on the first update.
        textObjectTextMeshPro.color = new Color(0, 0, 0, 0.0f);
        textPotaTween.Clear();
        // Runs 0 to 1 over 2 s with EaseInQuad, and UpdateTextAlpha writes each value as the
        // text's alpha.
        textPotaTween.SetFloat(0.0f, 1.0f);
        textPotaTween.SetDuration(2f);
        textPotaTween.SetEaseEquation(Ease.Equation.EaseInQuad);
        textPotaTween.UpdateCallback(UpdateTextAlpha);
        textPotaTween.Play();
    }

    public void TextFadeOut()
    {
        // The object is activated so the fade can run even on hidden text, and Stop interrupts an
        // unfinished fade-in first.
        textObject.gameObject.SetActive(true);
        textPotaTween.Stop();
        textPotaTween.Clear();
        textPotaTween.SetFloat(1.0f, 0.0f);
        textPotaTween.SetDuration(0.5f);
        textPotaTween.UpdateCallback(UpdateTextAlpha);
        textPotaTween.Play();
    }

    public void UpdateTextAlpha()
    {
        // For example, a color of (1, 0.8, 0.2) with a tween value of 0.5 gives (1, 0.8, 0.2,
        // 0.5).
        textObjectTextMeshPro.color = new Color(currentTextColor.r, currentTextColor.g, currentTextColor.b, textPotaTween.Float.Value);
    }
    #endregion

    public void SetGetLanternScreen(bool value)
    {
        if (value)
        {
            // The event is dispatched only when showing the screen, before the screen is
            // activated.
            GameEventManager.Instance.DispatchEvent(PowerUpEvent.SHOW_GET_LANTERN_SCREEN, null);
        }

        GetLanternScreen.SetActive(value);
    }

    public void SetGetPendantScreen(bool value)
    {
        GetPendantScreen.SetActive(value);
    }

    //Utilities

    private IEnumerator InitializeBlackBars()
    {
        yield return new WaitForEndOfFrame();

        // Reading BlackBarsOutOfScreenPosition here triggers the lazy read, so the bars' current y
        // becomes the initial position before both bars move 200 units further out, the bottom one
        // mirrored.
        if (!blackBarPositionInitialized)
        {
            blackBarTop.GetComponent<RectTransform>().localPosition = new Vector2(0, BlackBarsOutOfScreenPosition);
            blackBarBottom.GetComponent<RectTransform>().localPosition = new Vector2(0, -BlackBarsOutOfScreenPosition);
        }
    }

    #endregion Methods
}
