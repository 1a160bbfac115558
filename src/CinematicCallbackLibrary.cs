/*
 * Gives cutscenes public hooks that each become one screen effect, input filter, event dispatch or
 * call on another manager, so a timeline can drive UI, camera, audio and player state step by
 * step. Awake finds the GameManager. Start resolves the black screen, arrows, frames and black
 * bars and creates the tweens that the fade and frame hooks reuse, so those hooks must run after
 * Start. PauseTimeline and ResumeTimeline act on the PlayableDirector on this GameObject, and
 * other controllers resume paused cutscenes through them. Most other hooks keep no state and
 * forward to GameEventManager, SceneRenderEventDispatcher, DialogueManager or GameManager.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
public class CinematicCallbackLibrary : MonoBehaviour
{
    [SerializeField] Transform playerPositionReference;
    [SerializeField] Transform zoomTargetTransform;
    [SerializeField] Transform softZoomTargetTransform;
    [SerializeField] TowerBehaviour towerReference;
    GameObject blackScreenReference;
    /// <summary>
    /// Filled once in Start from the active objects tagged UI_Arrow; arrows that become active
    /// later are not in this array.
    /// </summary>
    GameObject[] arrowReferences;
    GameObject leftFrameReference;
    GameObject rightFrameReference;
    GameObject topBlackBarReference;
    GameObject bottomBlackBarReference;
    PotaTween blackScreenPotaTween;
    PotaTween leftFramePotaTween;
    PotaTween rightFramePotaTween;
    PotaTween topBlackBarPotaTween;
    PotaTween bottomBlackBarPotaTween;
    /// <summary>
    /// Local positions captured in Start; FramesFadeOut slides away from them and FramesFadeIn
    /// slides back to them.
    /// </summary>
    Vector3 leftFrameInitialPosition;
    Vector3 rightFrameInitialPosition;
    Image blackScreenImage;
    DialogueManager dialogueManager;
    GameManager gameManager;

    private void Awake()
    {
        gameManager = FindObjectOfType<GameManager>();
    }

    // Start is called before the first frame update
    void Start()
    {
        dialogueManager = FindObjectOfType<DialogueManager>();
        // GameObject.Find returns only active objects, so BlackScreen_Tutorial must be active when
        // Start runs or the GetComponent call below throws.
        blackScreenReference = GameObject.Find("BlackScreen_Tutorial");
        arrowReferences = GameObject.FindGameObjectsWithTag("UI_Arrow");
        blackScreenImage = blackScreenReference.GetComponent<Image>();
        topBlackBarReference = dialogueManager.blackBarTop;
        bottomBlackBarReference = dialogueManager.blackBarBottom;
        // Needs at least two active UI_Frame objects, and FindGameObjectsWithTag gives no fixed
        // order, so entries 0 and 1 are sorted by world x; frames at x 800 and -800 become right
        // and left.
        GameObject[] framesReferences = GameObject.FindGameObjectsWithTag("UI_Frame");

        if (framesReferences[0].transform.position.x < framesReferences[1].transform.position.x)
        {
            leftFrameReference = framesReferences[0];
            rightFrameReference = framesReferences[1];
        }
        else
        {
            leftFrameReference = framesReferences[1];
            rightFrameReference = framesReferences[0];
        }

        leftFramePotaTween = PotaTween.Create(leftFrameReference);
        rightFramePotaTween = PotaTween.Create(rightFrameReference);
        leftFrameInitialPosition = leftFrameReference.transform.localPosition;
        rightFrameInitialPosition = rightFrameReference.transform.localPosition;
        blackScreenPotaTween = PotaTween.Create(blackScreenReference);
        topBlackBarPotaTween = PotaTween.Create(topBlackBarReference);
        bottomBlackBarPotaTween = PotaTween.Create(bottomBlackBarReference);
    }

    public void BlackScreenSetActive(bool value)
    {
        // Toggles only the Image component and keeps its color; after BlackScreenFadeOut that
        // color is opaque black, so enabling it shows a full black screen.
        blackScreenReference.GetComponent<Image>().enabled = value;
    }

    public void BlackScreenFadeIn()
    {
        // Starting from fully transparent black makes the fade begin at 0 whatever color was left
        // before.
        blackScreenReference.GetComponent<Image>().enabled = true;
        blackScreenReference.GetComponent<Image>().color = new Color(0, 0, 0, 0);
        blackScreenPotaTween.Clear();
        // Tweens a value from 0 to 1 over one second; each update multiplies Color.black by it, so
        // at 0.5 the image is (0,0,0,0.5), a half-transparent black.
        blackScreenPotaTween.SetFloat(0, 1);
        blackScreenPotaTween.SetDuration(1);
        blackScreenPotaTween.UpdateCallback(() =>
        {
            blackScreenReference.GetComponent<Image>().color = blackScreenPotaTween.Float.Value * Color.black;

        });
        blackScreenPotaTween.Play();
    }

    public void BlackScreenFadeOut()
    {
        blackScreenPotaTween.Clear();
        blackScreenPotaTween.SetFloat(1, 0);
        blackScreenPotaTween.SetDuration(1);
        blackScreenPotaTween.UpdateCallback(() =>
        {
            blackScreenReference.GetComponent<Image>().color = blackScreenPotaTween.Float.Value * Color.black;

        });
        // On completion the color goes back to opaque black and the Image is disabled, so the
        // screen ends invisible but shows solid black when enabled again.
        blackScreenPotaTween.Play(() =>
        {
            blackScreenReference.GetComponent<Image>().color = Color.black;
            blackScreenReference.GetComponent<Image>().enabled = false;
        });
    }

    public void ZoomInToLucius()
    {
        // Focuses the render camera on the player's current position with a fixed value of 2;
        // ZoomOutToLucius undoes it with the reset event.
        SceneRenderEventDispatcher.DispatchFocusEvent(2, playerPositionReference.position);
    }

    public void ZoomOutToLucius()
    {
        SceneRenderEventDispatcher.DispatchResetZoomEvent();
    }

    public void SetInputClimbOnly()
    {
        // Each input hook sends SET_INPUT_FILTER with the array that GetFilter builds from a
        // command list and a flag; the Only variants pass true.
        InputCommand[] commands = InputCommandUtils.GetFilter(new InputCommand[]{ InputCommand.CLIMB_START_PLAYER, InputCommand.MOVE_FINISH_PLAYER, InputCommand.ON_PAUSE }, true);
        GameEventManager.Instance.DispatchEvent(InputEvent.SET_INPUT_FILTER, commands);
    }

    public void SetInputNotClimb()
    {
        // Passes false where the Only variants pass true, and lists climbing as its one command.
        InputCommand[] commands = InputCommandUtils.GetFilter(new InputCommand[] { InputCommand.CLIMB_START_PLAYER }, false);
        GameEventManager.Instance.DispatchEvent(InputEvent.SET_INPUT_FILTER, commands);
    }

    public void SetInputMoveTowerOnly()
    {
        InputCommand[] commands = InputCommandUtils.GetFilter(new InputCommand[] { InputCommand.MOVE_START_TOWER, InputCommand.MOVE_FINISH_TOWER, InputCommand.ON_PAUSE }, true);
        GameEventManager.Instance.DispatchEvent(InputEvent.SET_INPUT_FILTER, commands);
    }
    public void SetInputMovePlayerOnly()
    {
        InputCommand[] commands = InputCommandUtils.GetFilter(new InputCommand[] { InputCommand.MOVE_START_PLAYER, InputCommand.MOVE_FINISH_PLAYER }, true);
        GameEventManager.Instance.DispatchEvent(InputEvent.SET_INPUT_FILTER, commands);
    }
    public void SetInputMoveFinishOnly()
    {
        InputCommand[] commands = InputCommandUtils.GetFilter(new InputCommand[] { InputCommand.MOVE_FINISH_PLAYER, InputCommand.ON_PAUSE }, true);
        GameEventManager.Instance.DispatchEvent(InputEvent.SET_INPUT_FILTER, commands);
    }
    public void SetInputAnyTouchOnly()
    {
        InputCommand[] commands = InputCommandUtils.GetFilter(new InputCommand[] { InputCommand.BUTTON_DOWN, InputCommand.TOUCH_MOUSE_DOWN}, true);
        GameEventManager.Instance.DispatchEvent(InputEvent.SET_INPUT_FILTER, commands);
    }

    public void RestoreInput()
    {
        // Sends an empty array as the filter, while every other input hook here sends the output
        // of GetFilter.
        InputCommand[] commands = new InputCommand[] { };
        GameEventManager.Instance.DispatchEvent(InputEvent.SET_INPUT_FILTER, commands);
    }

    public void RestoreInputWithNoTowerMove()
    {
        // Uses the same false-flag form as SetInputNotClimb and lists the two tower move commands.
        InputCommand[] commands = InputCommandUtils.GetFilter(new InputCommand[] { InputCommand.MOVE_START_TOWER, InputCommand.MOVE_FINISH_TOWER }, false);
        GameEventManager.Instance.DispatchEvent(InputEvent.SET_INPUT_FILTER, commands);
    }

    public void PauseTimeline()
    {
        // Needs a PlayableDirector on this GameObject. An invalid graph has no root playable, so
        // it is rebuilt first. Setting the root speed to 0 freezes the timeline at its current
        // time without stopping it, so ResumeTimeline can continue from the same frame.
        if (!GetComponent<PlayableDirector>().playableGraph.IsValid()) { GetComponent<PlayableDirector>().RebuildGraph(); }
        GetComponent<PlayableDirector>().playableGraph.GetRootPlayable(0).SetSpeed(0);
    }

    public void ResumeTimeline()
    {
        // Mirrors PauseTimeline with speed 1; TimelinesControllerIntro calls this on other
        // directors' GameObjects to continue cutscenes that paused partway through.
        if (!GetComponent<PlayableDirector>().playableGraph.IsValid()) { GetComponent<PlayableDirector>().RebuildGraph(); }
        Debug.Log("Hoot");
        GetComponent<PlayableDirector>().playableGraph.GetRootPlayable(0).SetSpeed(1);
    }

    public void FinishPlayerMove()
    {
        // Calls GameManager directly with MOVE_FINISH_PLAYER instead of dispatching an event.
        gameManager.OnInputCommand(InputCommand.MOVE_FINISH_PLAYER);
    }

    public void SetArrowsActive(bool value)
    {
        // Showing also sets the Animator's IsMoving flag to true; hiding changes only alpha and
        // leaves that flag as it was.
        for(int i = 0; i < arrowReferences.Length; i++)
        {
            if (value)
            {
                
                arrowReferences[i].GetComponent<TweenAlphaBehaviour>().Show();
                arrowReferences[i].GetComponent<Animator>().SetBool("IsMoving", true);

            }
            else
            {
                arrowReferences[i].GetComponent<TweenAlphaBehaviour>().Hide();
            }
        }
    }

    public void ShowFinalCutscene()
    {
        // The final scene loads only when a SHOW_WHITE_SCREEN listener invokes the passed action.
        GameEventManager.Instance.DispatchEvent(UIEvent.SHOW_WHITE_SCREEN, 
        new System.Action(()=>{SceneManager.LoadScene(SceneNames.FINAL_SCENE);})
        );
    }

    public void FramesFadeOut()
    {
        leftFramePotaTween.Clear();
        // Slides each frame 500 units outward from its initial position over one second, the left
        // frame toward smaller x and the right toward larger, so a left frame at -300 ends at
        // -800.
        leftFramePotaTween.SetPosition(TweenAxis.X, leftFrameInitialPosition.x, leftFrameInitialPosition.x - 500, true);
        leftFramePotaTween.SetDuration(1);
        leftFramePotaTween.Play();
        rightFramePotaTween.Clear();
        rightFramePotaTween.SetPosition(TweenAxis.X, rightFrameInitialPosition.x, rightFrameInitialPosition.x + 500, true);
        rightFramePotaTween.SetDuration(1);
        rightFramePotaTween.Play();
    }

    public void FramesFadeIn()
    {
        leftFramePotaTween.Clear();
        // Starts from the current local x, not the stored one, so a call made partway through a
        // slide moves back without a jump.
        leftFramePotaTween.SetPosition(TweenAxis.X, leftFrameReference.transform.localPosition.x, leftFrameInitialPosition.x, true);
        leftFramePotaTween.SetDuration(1);
        leftFramePotaTween.Play();
        rightFramePotaTween.Clear();
        rightFramePotaTween.SetPosition(TweenAxis.X, rightFrameReference.transform.localPosition.x, rightFrameInitialPosition.x, true);
        rightFramePotaTween.SetDuration(1);
        rightFramePotaTween.Play();
    }

    public void BlackBarsMoveIn()
    {
        dialogueManager.BlackBarMoveIn();
    }

    public void BlackBarsMoveOut()
    {
        dialogueManager.BlackBarMoveOut();
    }

    public void BlackBarsPositionOut()
    {
        // Places the bars at once with no tween; the bottom bar gets the negated vector, so an
        // offset of 600 puts the top at y 600 and the bottom at y -600.
        Vector2 position = new Vector2(0, dialogueManager.BlackBarsOutOfScreenPosition);
        topBlackBarReference.GetComponent<RectTransform>().localPosition = position;
        bottomBlackBarReference.GetComponent<RectTransform>().localPosition = -position;
    }

    public void BlackBarsPositionIn()
    {
        Vector2 position = new Vector2(0, dialogueManager.BlackBarsInitialPosition);
        topBlackBarReference.GetComponent<RectTransform>().localPosition = position;
        bottomBlackBarReference.GetComponent<RectTransform>().localPosition = -position;
    }

    public void RotationCamera(float angle = 18)
    {
        // Always rotates right with a linear ease; the caller chooses only the angle, 18 by
        // default.
        gameManager.ArtificialWorldRotation(Direction.RIGHT, 0.1f, Ease.Equation.LINEAR, angle);
    }

    public void ScreenShake(float time = 3)
    {
        // The first argument is fixed at 3; only the time comes from the caller, 3 by default.
        SceneRenderEventDispatcher.DispatchShakeEvent(3, time);
    }

    public void Flash()
    {
        SceneRenderEventDispatcher.DispatchFlashEvent();
    }

    public void ZoomToTarget(float value)
    {
        // A Transform tests false when unassigned or destroyed, so a missing target makes this do
        // nothing instead of throwing; ZoomSoftToTarget does the same with its own target.
        if (zoomTargetTransform)
        {
            SceneRenderEventDispatcher.DispatchFocusEvent(value, zoomTargetTransform.position);
        }
    }

    public void ZoomSoftToTarget(float value)
    {
        if (softZoomTargetTransform)
        {
            SceneRenderEventDispatcher.DispatchFocusEvent(value, softZoomTargetTransform.position);

        }
    }

    public void UpdateWorldRotation()
    {
        gameManager.UpdateWorldRotation(Direction.RIGHT, 1);
    }

    public void PlayerToUsingPowerInfinite()
    {
        GameEventManager.Instance.DispatchEvent(PlayerEvent.USING_POWER_INFINITE);
    }

    public void PlayerAnimationWakeUpFromSleep()
    {
        GameEventManager.Instance.DispatchEvent(CinematicEvent.WAKE_UP_FROM_SLEEP);
    }

    public void PlayerAnimationStandUp()
    {
        GameEventManager.Instance.DispatchEvent(CinematicEvent.STAND_UP);
    }

    public void WaitForAnyInput()
    {
        GameEventManager.Instance.DispatchEvent(GameEvent.WAIT_FOR_ANY_INPUT);
    }

    /// <summary>
    /// Has overloads for a single object and for an array; a null argument or null array element
    /// throws.
    /// </summary>
    public void EnableGuidingObject(GameObject guidingObject)
    {
        guidingObject.SetActive(true);
    }

    public void DisableGuidingObject(GameObject guidingObject)
    {
        guidingObject.SetActive(false);
    }

    public void EnableGuidingObject(GameObject[] guidingObject)
    {
        for (int i = 0; i < guidingObject.Length; i++)
        {
            guidingObject[i].SetActive(true);
        }
    }

    public void DisableGuidingObject(GameObject[] guidingObject)
    {
        for (int i = 0; i < guidingObject.Length; i++)
        {
            guidingObject[i].SetActive(false);
        }
    }

    public void LoadSceneFinalScene()
    {
        // Loads by a literal scene name, while ShowFinalCutscene uses SceneNames.FINAL_SCENE and
        // waits for the white screen.
        SceneManager.LoadScene("PlaytestFinalScene");
    }

    public void LoadNextAmbient()
    {
        GameEventManager.Instance.DispatchEvent(GameEvent.LOAD_NEXT_AMBIENT);
    }

    public void SetTowerInputEnabled(bool value)
    {
        // Does nothing when no tower is assigned in the Inspector.
        if(towerReference != null)
        {
            towerReference.InputEnabled = value;
        }
    }

    public void DialogueTextFadeIn()
    {
        dialogueManager.TextFadeIn();
    }

    public void DialogueTextFadeOut()
    {
        dialogueManager.TextFadeOut();
    }

    public void DialogueTextDisable()
    {
        // Toggles the DialogueManager's text object at once, with no fade, unlike
        // DialogueTextFadeIn and DialogueTextFadeOut.
        dialogueManager.textObject.SetActive(false);
    }

    public void DialogueTextEnable()
    {
        dialogueManager.textObject.SetActive(true);
    }

    public void GetLantern()
    {
        GameEventManager.Instance.DispatchEvent(PowerUpEvent.GET_LANTERN);
    }

    public void SetGetLanternScreen(bool value)
    {
        dialogueManager.SetGetLanternScreen(value);
    }

    public void GetPendant()
    {
        GameEventManager.Instance.DispatchEvent(PowerUpEvent.GET_SUPERJUMP);
    }

    public void SetGetPendantScreen(bool value)
    {
        dialogueManager.SetGetPendantScreen(value);
    }

    public void PlayerToLookingUp()
    {
        // Expects a PlayerController on the object of playerPositionReference; without one,
        // GetComponent returns null and the call throws.
        playerPositionReference.GetComponent<PlayerController>().LookUp();
    }

    public void PlayerToIdle()
    {
        // Calls Falling on the controller first and then fires the Animator's Idle trigger.
        playerPositionReference.GetComponent<PlayerController>().Falling();
        playerPositionReference.GetComponent<PlayerController>().GetAnimator().SetTrigger("Idle");

    }

    public void PlayAudioWorldWillIn()
    {
        // Each audio hook looks up its FMOD event path by SoundEffectName and plays it through
        // AudioManager's non-looping call.
        AudioManager.Instance.PlaySoundEffect(TetragonConstants.FMODEventsPath.eventPaths[SoundEffectName.WILLOFTHEWORLD_IN]);
    }

    public void PlayAudioWorldWillOut()
    {
        AudioManager.Instance.PlaySoundEffect(TetragonConstants.FMODEventsPath.eventPaths[SoundEffectName.WILLOFTHEWORLD_OUT]);
    }

    public void PlayAudioGetItem()
    {
        AudioManager.Instance.PlaySoundEffect(TetragonConstants.FMODEventsPath.eventPaths[SoundEffectName.ITEM_PICKUP]);
    }

    public void LateFinishDialogue()
    {
        GameEventManager.Instance.DispatchEvent(DialogueEvents.DIALOGUE_LATE_FINISH);
    }
}
