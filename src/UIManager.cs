/*
 * Drives the in-game UI canvas: it reskins the side frames, buttons, middleground sprites and
 * slider for the current ambient, animates arrow, swipe and frame feedback, and runs the world
 * rotation slider. Nearly all work starts in OnEvent, which the event manager calls for the values
 * in eventsToRegister; Awake registers with that array and OnDestroy unregisters with it.
 * onValueChanged only raises a flag. FixedUpdate then turns each slider change into an
 * ON_ROTATE_WORLD delta and a colour level while the slider is held, and the release or stop event
 * dispatches finish or cancel events with a direction and a count. Shared fields such as
 * rotate180, interactingWithSlider and hasSuperJump carry state between these events.
 */
using Ease;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UIManager : MonoBehaviour, IGameEventListener
{
    [Header("Frame References")]
    [SerializeField] GameObject frameLeft;
    [SerializeField] GameObject frameRight;
    /// <summary>
    /// Assigned in the inspector; none of the methods shown read it.
    /// </summary>
    [SerializeField] RectTransform frameLeftInputArea;

    [Header("Left Frame Items")]
    [SerializeField] GameObject swipeLeft;
    [SerializeField] Image swipeLeftLit;
    [SerializeField] Image swipeLeftGlow;
    [SerializeField] GameObject arrowLeft;
    [SerializeField] Image arrowLeftLit;
    [SerializeField] Image arrowLeftGlow;
    [SerializeField] ParticleSystem particleLeft;
    /// <summary>
    /// Only passed to the input singleton in Start; its RectTransform marks an area on the left
    /// frame for that singleton.
    /// </summary>
    [SerializeField] GameObject noWorldInputAreaLeft;
    [SerializeField] Image blackGradientLeft;


    [Header("Right Frame Items")]
    [SerializeField] GameObject swipeRight;
    [SerializeField] GameObject arrowRight;
    [SerializeField] Image arrowRightLit;
    [SerializeField] Image arrowRightGlow;
    [SerializeField] ParticleSystem particleRight;
    [SerializeField] GameObject noWorldInputAreaRight;
    /// <summary>
    /// The animator reads the "LifeIndex" integer and the "Reset" trigger; see OpenLifeFromBoss and
    /// TakeLifeFromBoss.
    /// </summary>
    [SerializeField] Animator bossLifeBar;
    [SerializeField] Image blackGradientRight;

    [Header("MIddleground Objects")]
    [SerializeField] SpriteRenderer[] middleGround;
    /// <summary>
    /// Every entry gets the ambient's simple middleground sprite in UpdateFrameSprites.
    /// </summary>
    [SerializeField] SpriteRenderer[] middleGroundFade;

    [Header("Pause Button Reference")]
    [SerializeField] Button pauseButton;
    [SerializeField] GameObject pauseMenu;

    [Header("World Rotation Slider")]
    [SerializeField] GameObject worldRotationSliderContainer;
    [SerializeField] Slider worldRotationSlider;
    /// <summary>
    /// The input singleton receives this handler in Start, and UpdateFrameSprites tints the first
    /// Image found under it with the glow colour.
    /// </summary>
    [SerializeField] WorldRotationSliderHandler worldRotationSliderHandler;

    [Header("Camera Reference")]
    [SerializeField] Camera uiCamera;

    [Header("PowerUp Reference")]
    [SerializeField] GameObject lanternScreen;

    [Header("Dialogue Reference")]
    [SerializeField] RectTransform skipRectTransform;

    [Header("Screen Fades")]
    [SerializeField] Image blackScreen;
    [SerializeField] Image whiteScreen;

    Canvas canvas;
    UIFramesController framesController;
    GameManager gameManager;

    float sliderRotationRightValue = 1;
    /// <summary>
    /// Slider value at the last processed change. Each ON_ROTATE_WORLD delta is measured from it,
    /// and SetWorldRotationSlider resets it to the starting value each time the slider opens.
    /// </summary>
    float sliderLastValue = 0;
    /// <summary>
    /// Set to 0 whenever the slider opens. It is also the threshold the release and stop branches
    /// compare the slider's sign against.
    /// </summary>
    float sliderStartingValue = 0;
    /// <summary>
    /// Added to the slider's magnitude before truncating to an int, so a value within 0.2 of a
    /// whole step counts as that step: 0.8 gives (int)1.0 = 1, while 0.75 gives (int)0.95 = 0.
    /// </summary>
    float sliderValueTolerance = 0.2f;

    float sliderRotationLeftValue = 0;

    /// <summary>
    /// Taken from the READY_TO_ROTATE payload. When true the slider range doubles to ±2, so a drag
    /// can reach a count of two.
    /// </summary>
    private bool rotate180;

    /// <summary>
    /// True from WORLD_ROTATION_SLIDER_GRAB until the release, stop or invalid-rotation branch
    /// clears it. FixedUpdate only processes slider changes while it is set, and UNREADY_TO_ROTATE
    /// is ignored while it is set.
    /// </summary>
    bool interactingWithSlider = false;
    /// <summary>
    /// Index into sliderLevelColors of the colour last applied to the slider, so
    /// UpdateSliderDisplay runs only when the level changes.
    /// </summary>
    int currentDisplayState;

    bool isMovingLeft = false;
    bool isMovingRight = false;
    /// <summary>
    /// Set by STOP_ROTATION so that the release arriving afterwards returns early instead of
    /// dispatching a second finish or cancel.
    /// </summary>
    bool worldRotationStopped = false;
    bool worldRotationSliderValueChanged = false;

    bool hasLantern;
    /// <summary>
    /// Set from the UPDATE_POWERUP_STATE payload. While true, the right swipe is hidden whenever
    /// the slider is shown and enabled again whenever the slider is hidden.
    /// </summary>
    bool hasSuperJump;

    /// <summary>
    /// Register and Unregister both pass this same array, so the events subscribed and unsubscribed
    /// always match.
    /// </summary>
    readonly Enum[] eventsToRegister = new Enum[]{
        PlayerEvent.PLAYER_CLIMB_ENABLED,
        PlayerEvent.PLAYER_CLIMB_DISABLED,
        PlayerEvent.PLAYER_START_RUNNING,
        PlayerEvent.PLAYER_STOP_RUNNING,
        PlayerEvent.PLAYER_IDLE_START,
        PlayerEvent.PLAYER_IDLE_STOP,
        PlayerEvent.PLAYER_CLIMB_START,
        PlayerEvent.PLAYER_CLIMB_STOP,
        PlayerEvent.PLAYER_ON_SUPER_JUMP_AREA,
        GameEvent.RESUME_LOADING,
        RotationEvent.VALID_ROTATION,
        RotationEvent.INVALID_ROTATION,
        RotationEvent.READY_TO_ROTATE,
        RotationEvent.UNREADY_TO_ROTATE,
        RotationEvent.CANCEL_WORLD_ROTATION,
        RotationEvent.FINISH_WORLD_ROTATION,
        RotationEvent.STOP_ROTATION,
        InputEvent.WORLD_ROTATION_SLIDER_RELEASE,
        InputEvent.WORLD_ROTATION_SLIDER_GRAB,
        InputEvent.PLAYER_CHANGE_DIRECTION,
        InputEvent.PLAYER_MOVE_START,
        InputEvent.PLAYER_MOVE_FINISH,
        InputEvent.PLAYER_CLIMB_EDGE,
        InputEvent.ON_PAUSE,
        PowerUpEvent.GET_SUPERJUMP,
        PowerUpEvent.SHOW_GET_LANTERN_SCREEN,
        PowerUpEvent.UPDATE_POWERUP_STATE,
        PowerUpEvent.ANIMATE_SHOW_SWIPE,
        GameEvent.START_GAME_LOAD,
        GameEvent.GAME_OVER,
        CinematicEvent.START_CINEMATIC,
        CinematicEvent.END_CINEMATIC,
        CinematicEvent.SHOW_FRAMES,
        CinematicEvent.HIDE_FRAMES,
        CinematicEvent.SHOW_FRAMES,
        BossEvent.OPEN_BOSS_LIFEBAR,
        BossEvent.BOSS_TAKE_DAMAGE,
        UIEvent.SHOW_BLACK_SCREEN,
        UIEvent.SHOW_WHITE_SCREEN
    };

    /// <summary>
    /// Indexed by slider level: 0 at rest, 1 after one step, 2 after two. UpdateFrameSprites
    /// replaces these defaults with the ambient's main colour, its glow colour and white.
    /// </summary>
    Color[] sliderLevelColors = {
        new Color(55f / 255, 133f / 255, 93f / 255),
        new Color(0, 1, 123 / 255f),
        new Color(1, 1, 1)
    };

	private void Awake()
	{
        // Registering in Awake rather than Start lets events dispatched before this object's first
        // frame reach OnEvent.
        Register();
        canvas = GetComponent<Canvas>();

        // UpdateFrameSprites reads every ambient asset through this reference, so it must be found
        // before Start.
        gameManager = GetComponentInParent<GameManager>();
    }

	void Start()
    {
        // This also swaps in new particle systems, so the particleLeft and particleRight fields
        // point at the ambient's copies from here on.
        UpdateFrameSprites();

        // Passes the button, swipe, slider and input-area RectTransforms, the canvas's world
        // camera and the slider handler to the input singleton.
        TetragonInput.Instance.InitializeUIReferences(
            swipeLeft.GetComponent<RectTransform>(), 
            swipeRight.GetComponent<RectTransform>(), 
            arrowLeft.GetComponent<RectTransform>(), 
            arrowRight.GetComponent<RectTransform>(), 
            pauseButton.GetComponent<RectTransform>(), 
            noWorldInputAreaLeft.GetComponent<RectTransform>(),
            noWorldInputAreaRight.GetComponent<RectTransform>(),
            worldRotationSlider.GetComponent<RectTransform>(),
            GetComponent<Canvas>().worldCamera,
            worldRotationSliderHandler,
            skipRectTransform);

        // The slider starts hidden and reset to level 0; null is accepted because the hide path
        // never reads validRotations.
        SetWorldRotationSlider(false, null);

        ConfigureCanvas();

        framesController = GetComponent<UIFramesController>();
        // Anchors are set only after ConfigureCanvas, so they follow the portrait or landscape
        // canvas setup.
        framesController.ConfigureAnchors((RectTransform)canvas.transform);

        // Added last, so the value resets made above do not go through this listener.
        worldRotationSlider.onValueChanged.AddListener(WorldRotationSliderOnValueChanged);
    }

    private void FixedUpdate()
    {
        // Processing is tied to the fixed timestep, so several value changes within one step
        // produce a single delta. Changes made while the slider is not held keep the flag set
        // until the next held step.
        if(worldRotationSliderValueChanged && interactingWithSlider)
        {
            ProcessWorldRotationSliderValueChange();
        }
    }

    void WorldRotationSliderOnValueChanged(float sliderValue)
    {
        worldRotationSliderValueChanged = true;
    }

    /// <summary>
    /// Turns the current slider value into rotation feedback, audio parameters and a colour level.
    /// For example, with a last value of 0.2 and a current value of 0.5, it dispatches 0.3 ×
    /// WORLD_ROTATION_FEEDBACK_MAX_ANGLE and stores 0.5 as the new last value.
    /// </summary>
    public void ProcessWorldRotationSliderValueChange()
    {
        float sliderValue = worldRotationSlider.value;
        GameEventManager.Instance.DispatchEvent(RotationEvent.ON_ROTATE_WORLD, (sliderValue - sliderLastValue) * TetragonConstants.Constants.WORLD_ROTATION_FEEDBACK_MAX_ANGLE);

        // Scales the value to the fraction of a 90-degree turn that the feedback angle represents,
        // for the audio manager.
        float normalizedSliderValue = sliderValue * TetragonConstants.Constants.WORLD_ROTATION_FEEDBACK_MAX_ANGLE / 90f;
        AudioManager.Instance.OnWorldRotationParameterTemporary(normalizedSliderValue);

        sliderLastValue = sliderValue;
        worldRotationSliderValueChanged = false;

        // Level is the magnitude, truncated after adding the tolerance. For example, 0.85 gives
        // 1.05 → 1, -0.75 gives -0.95 → 0, and 1.9 gives 2.1 → 2. The largest range, ±2, tops out
        // at 2, which is the last index of sliderLevelColors.
        int newState = Mathf.Abs((int)(Mathf.Sign(worldRotationSlider.value) * (Mathf.Abs(worldRotationSlider.value) + sliderValueTolerance)));

        if (currentDisplayState != newState)
        {
            UpdateSliderDisplay(newState);
            currentDisplayState = newState;
        }
        // The pitch parameter of the looping tower sound follows the raw slider value, clamped to
        // -1..1.
        AudioManager.Instance.SetSoundParameter(AudioParameterType.PITCH, Mathf.Clamp(sliderValue, -1, 1), TetragonConstants.FMODEventsPath.eventPaths[SoundEffectName.TOWER_MOVING_DEFAULT]);
    }

    /// <summary>
    /// Shows or hides the slider. When showing, validRotations must hold at least two entries:
    /// index 0 allows a negative (left) range and index 1 a positive (right) range. For example,
    /// {true, false} with rotate180 set gives min -2 and max 0.
    /// </summary>
    public void SetWorldRotationSlider(bool value, bool[] validRotations)
    {
        if(value)
        {
            // A 180-degree totem doubles both slider limits.
            float rotationValue = rotate180 ? 2 : 1;
            sliderStartingValue = 0;

            worldRotationSliderContainer.SetActive(true);
            worldRotationSlider.gameObject.SetActive(true);
            worldRotationSlider.maxValue = (validRotations[1] ? 1 : 0) * rotationValue;
            worldRotationSlider.minValue = (validRotations[0] ? -1 : 0) * rotationValue;
            // Resetting the last value together with the slider value makes the first delta after
            // opening start from 0.
            sliderLastValue = sliderStartingValue;
            worldRotationSlider.value = sliderStartingValue;

            // With neither direction allowed, min and max are both 0, so the slider cannot move.
            if (!validRotations[1] && !validRotations[0])
                Debug.LogWarning("Rotation Totem 'Valid Buttons' field not set, the totem won't work as wanted.");
        } 
        else
        {
            worldRotationSliderContainer.SetActive(false);

            // Puts every non-handle slider image back to the level-0 colour.
            UpdateSliderDisplay(0);

            worldRotationSlider.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// In portrait mode the canvas becomes world-space, is resized for the UI camera, and is
    /// rotated by the portrait constant. Otherwise it is a screen-space camera canvas with no
    /// rotation.
    /// </summary>
    void ConfigureCanvas()
    {
        if (GameManager.IS_PORTRAIT_MODE)
        {
            canvas.renderMode = RenderMode.WorldSpace;
            CanvasUtils.ResizeCanvasToPortrait(uiCamera, canvas.GetComponent<RectTransform>());
            RectTransform localRectTransform = GetComponent<RectTransform>();
            localRectTransform.localRotation = Quaternion.Euler(new Vector3(0, 0, TetragonConstants.Constants.CANVAS_PORTRAIT_ROTATION));
        }
        else
        {
            transform.rotation = Quaternion.Euler(new Vector3(0, 0, 0));
            canvas.renderMode = RenderMode.ScreenSpaceCamera;
        }
    }

    private void OnDestroy()
    {
        Unregister();
    }

    /// <summary>
    /// Shows or hides the arrow button on one side; any direction other than LEFT targets the right
    /// arrow.
    /// </summary>
    public void OnArrowSet(Direction side, bool value)
    {
        if(side == Direction.LEFT)
        {
            arrowLeft.SetActive(value);
        }
        else
        {
            arrowRight.SetActive(value);
        }
    }

    public void OnArrowPressed(Direction side)
    {
    }

    public void OnArrowReleased(Direction side)
    {
    }

    public void OnSwipe(Direction side)
    {
    }

    /// <summary>
    /// Fades in only the left swipe, through its TweenAlphaBehaviour.
    /// </summary>
    public void ShowSwipe()
    {
        swipeLeft.GetComponent<TweenAlphaBehaviour>().Show();
    }

    /// <summary>
    /// Any direction other than LEFT targets the right swipe.
    /// </summary>
    public void OnSwipeEnabled(Direction side)
    {
        if(side == Direction.LEFT)
            swipeLeft.gameObject.SetActive(true);
        else
            swipeRight.gameObject.SetActive(true);
    }

    public void OnSwipeDisabled(Direction side)
    {
        if(side == Direction.LEFT)
            swipeLeft.gameObject.SetActive(false);
        else
            swipeRight.gameObject.SetActive(false);
    }

    /// <summary>
    /// Hides both arrows and both swipes, without touching frames or particles.
    /// </summary>
    public void DisableAllFramesObjects()
    {
        arrowLeft.SetActive(false);
        arrowRight.SetActive(false);
        swipeLeft.gameObject.SetActive(false);
        swipeRight.gameObject.SetActive(false);
    }

    /// <summary>
    /// Bounces one side frame from 98.5% back to full size over 0.5 s with a spring ease, and plays
    /// that side's particles. The x sign keeps the left frame mirrored: left goes from (-0.985,
    /// 0.985, 0.985) to (-1, 1, 1).
    /// </summary>
    public void PopFrame(Direction side)
    {
        // The left-frame tween is created first and replaced when the side is RIGHT, so any value
        // other than RIGHT pops the left frame.
        PotaTween popAnimation = PotaTween.Create(frameLeft, 2);

        int direction = -1;
        if (side == Direction.RIGHT)
        {
            popAnimation = PotaTween.Create(frameRight, 2);
            particleRight.Play();
            direction = 1;
        }
        else
        {
            particleLeft.Play();
        }

        
        // Stopping first makes a pop that is still running restart from the small scale.
        popAnimation.Stop();
        popAnimation.SetScale(new Vector3(direction, 1, 1) * 0.985f, new Vector3(direction, 1, 1), false);
        popAnimation.SetDuration(0.5f);
        popAnimation.SetEaseEquation(Ease.Equation.SpringOut);
        popAnimation.Play();
    }

    /// <summary>
    /// Pops the left frame, then grows the left arrow from (-1, 1, 1) to (-1.1, 1.1, 1.1) over 0.3
    /// s with BackOut. Clear drops settings left on the tween from any earlier play.
    /// </summary>
    public void PlayLeftArrowAnimation()
    {
        PopFrame(Direction.LEFT);

        PotaTween popAnimationLeft = PotaTween.Create(arrowLeft, 0);
        popAnimationLeft.Clear();
        popAnimationLeft.SetScale(new Vector3(-1, 1, 1), new Vector3(-1, 1, 1) * 1.1f, false);
        popAnimationLeft.SetDuration(.3f);
        popAnimationLeft.SetEaseEquation(Equation.BackOut);
        popAnimationLeft.Play();
    }

    /// <summary>
    /// Same pop as PlayLeftArrowAnimation, applied to the left swipe instead of the arrow.
    /// </summary>
    public void PlayLeftJumpArrowAnimation()
    {
        PopFrame(Direction.LEFT);

        PotaTween popAnimationLeft = PotaTween.Create(swipeLeft, 0);
        popAnimationLeft.Clear();
        popAnimationLeft.SetScale(new Vector3(-1, 1, 1), new Vector3(-1, 1, 1) * 1.1f, false);
        popAnimationLeft.SetDuration(.3f);
        popAnimationLeft.SetEaseEquation(Equation.BackOut);
        popAnimationLeft.Play();
    }

    /// <summary>
    /// Pops the right frame, then runs the same scale tween on the right arrow.
    /// </summary>
    public void PlayRightArrowAnimation()
    {
        PopFrame(Direction.RIGHT);

        PotaTween popAnimationRight = PotaTween.Create(arrowRight, 0);
        popAnimationRight.Clear();
        popAnimationRight.SetScale(new Vector3(-1, 1, 1), new Vector3(-1, 1, 1) * 1.1f, false);
        popAnimationRight.SetDuration(.3f);
        popAnimationRight.SetEaseEquation(Equation.BackOut);
        popAnimationRight.Play();
    }

    /// <summary>
    /// Passes the super-jump flag to the "CanJump" bool of both swipe animators.
    /// </summary>
    public void GlowSwipeArrows(bool canSuperJump)
    {
        swipeLeft.GetComponent<Animator>().SetBool("CanJump", canSuperJump);
        swipeRight.GetComponent<Animator>().SetBool("CanJump", canSuperJump);
    }
    /// <summary>
    /// Pops the right frame, then runs the same scale tween on the right swipe.
    /// </summary>
    public void PlayRightJumpArrowAnimation()
    {
        PopFrame(Direction.RIGHT);

        PotaTween popAnimationRight = PotaTween.Create(swipeRight, 0);
        popAnimationRight.Clear();
        popAnimationRight.SetScale(new Vector3(-1, 1, 1), new Vector3(-1, 1, 1) * 1.1f, false);
        popAnimationRight.SetDuration(.3f);
        popAnimationRight.SetEaseEquation(Equation.BackOut);
        popAnimationRight.Play();
    }

    /// <summary>
    /// Reskins the UI for the ambient index stored in the config: frame sprites, particles, button
    /// colours, middleground sprites, slider colours and the pause button. Start calls it, and so
    /// does START_GAME_LOAD.
    /// </summary>
    public void UpdateFrameSprites()
    {
        frameLeft.GetComponent<Image>().sprite = gameManager.GetAmbientFrameSprite((int)ScriptableObjectsCache.CONFIG.ambient);
        frameRight.GetComponent<Image>().sprite = gameManager.GetAmbientFrameSprite((int)ScriptableObjectsCache.CONFIG.ambient);
        InstantiateParticles(gameManager.GetAmbientFrameParticles((int)ScriptableObjectsCache.CONFIG.ambient));

        Color buttonColor = gameManager.GetAmbientButtonsMainColor((int)ScriptableObjectsCache.CONFIG.ambient);
        // Only RGB comes from the ambient; each image keeps its own alpha, so a button that is
        // faded out stays faded.
        arrowLeft.GetComponent<Image>().color = new Color(buttonColor.r, buttonColor.g, buttonColor.b, arrowLeft.GetComponent<Image>().color.a);
        arrowRight.GetComponent<Image>().color = new Color(buttonColor.r, buttonColor.g, buttonColor.b, arrowRight.GetComponent<Image>().color.a);
        swipeLeft.GetComponent<Image>().color = new Color(buttonColor.r, buttonColor.g, buttonColor.b, swipeLeft.GetComponent<Image>().color.a);


        arrowLeftLit.color = gameManager.GetAmbientButtonsGlowColor((int)ScriptableObjectsCache.CONFIG.ambient);
        arrowLeftGlow.color = gameManager.GetAmbientButtonsGlowColor((int)ScriptableObjectsCache.CONFIG.ambient);
        arrowRightLit.color = gameManager.GetAmbientButtonsGlowColor((int)ScriptableObjectsCache.CONFIG.ambient);
        arrowRightGlow.color = gameManager.GetAmbientButtonsGlowColor((int)ScriptableObjectsCache.CONFIG.ambient);
        swipeLeftLit.color = gameManager.GetAmbientButtonsGlowColor((int)ScriptableObjectsCache.CONFIG.ambient);
        swipeLeftGlow.color = gameManager.GetAmbientButtonsGlowColor((int)ScriptableObjectsCache.CONFIG.ambient);

        for (int i = 0; i < middleGround.Length; i++)
            middleGround[i].sprite = gameManager.GetAmbientMiddleGroundDetailed((int)ScriptableObjectsCache.CONFIG.ambient);

        for (int i = 0; i < middleGroundFade.Length; i++)
            middleGroundFade[i].sprite = gameManager.GetAmbientMiddleGroundSimple((int)ScriptableObjectsCache.CONFIG.ambient);

        // Rebuilds the level table in the order the slider levels expect: main colour at rest,
        // glow colour after one step, white after two.
        sliderLevelColors = new Color[]{
            gameManager.GetAmbientButtonsMainColor((int)ScriptableObjectsCache.CONFIG.ambient),
            gameManager.GetAmbientButtonsGlowColor((int)ScriptableObjectsCache.CONFIG.ambient),
            Color.white
        };

        worldRotationSliderHandler.GetComponentInChildren<Image>().color = gameManager.GetAmbientButtonsGlowColor((int)ScriptableObjectsCache.CONFIG.ambient);
        pauseButton.GetComponent<Image>().color = gameManager.GetAmbientButtonsMainColor((int)ScriptableObjectsCache.CONFIG.ambient);
    }

    /// <summary>
    /// Paints every Image under the slider container with sliderLevelColors[level], except images
    /// named "Handle". The level must be 0, 1 or 2.
    /// </summary>
    public void UpdateSliderDisplay(int level)
    {
        Image[] sliderImages = worldRotationSliderContainer.GetComponentsInChildren<Image>();

        for (int i = 0; i < sliderImages.Length; i++)
        {
            if (sliderImages[i].name != "Handle")
                sliderImages[i].color = sliderLevelColors[level];
        }
    }

    /// <summary>
    /// Replaces both particle systems with fresh copies of the ambient prefab, under the same
    /// parents, and repoints the fields. It runs each time the frame sprites are updated.
    /// </summary>
    private void InstantiateParticles(GameObject particles)
    {
        GameObject newObject = Instantiate(particles, particleLeft.transform.parent);
        // Destroy takes effect at the end of the frame, and the field is repointed right away, so
        // later calls use the new copy.
        Destroy(particleLeft.gameObject);
        particleLeft = newObject.GetComponent<ParticleSystem>();

        GameObject newObject2 = Instantiate(particles, particleRight.transform.parent);
        Destroy(particleRight.gameObject);
        particleRight = newObject2.GetComponent<ParticleSystem>();
        // Only the right copy is reversed, so its particles move the opposite way to the left
        // one's.
        ConfigureParticles(particleRight.gameObject);
    }

    private void SetParticlesActive(bool value)
    {
        particleLeft.gameObject.SetActive(value);
        particleRight.gameObject.SetActive(value);
    }

    /// <summary>
    /// Shows the boss life bar and resets it: LifeIndex goes to 0, then the "Reset" trigger fires.
    /// </summary>
    public void OpenLifeFromBoss()
    {
        bossLifeBar.gameObject.SetActive(true);
        bossLifeBar.SetInteger("LifeIndex", 0);
        bossLifeBar.SetTrigger("Reset");
    }

    /// <summary>
    /// The int from BOSS_TAKE_DAMAGE goes straight to the animator's LifeIndex.
    /// </summary>
    public void TakeLifeFromBoss(int value)
    {
        bossLifeBar.SetInteger("LifeIndex", value);
    }

    /// <summary>
    /// Slides both frames outward by one frame width over 1.5 s with QuartOut, and fades the black
    /// gradients in over 1 s. The start positions are captured when the call begins.
    /// </summary>
    void HideFrames()
    {
        PotaTween hideAnimation = PotaTween.Create(gameObject, 101);

        float initialPositionRight = frameRight.GetComponent<RectTransform>().localPosition.x;
        float initialPositionLeft = frameLeft.GetComponent<RectTransform>().localPosition.x;
        hideAnimation.Clear();
        hideAnimation.SetFloat(0, 1);
        hideAnimation.SetEaseEquation(Equation.QuartOut);
        hideAnimation.SetDuration(1.5f);

        hideAnimation.UpdateCallback(() => {
            // Each update adds width × progress to the captured x. For example, at progress 0.5 a
            // 200-wide right frame sits 100 to the right of its start. The y and z positions are
            // set to 0.
            frameRight.transform.localPosition = new Vector3(initialPositionRight + frameRight.GetComponent<RectTransform>().rect.width * hideAnimation.Float.Value, 0, 0);
            frameLeft.transform.localPosition = new Vector3(initialPositionLeft - frameLeft.GetComponent<RectTransform>().rect.width * hideAnimation.Float.Value, 0, 0);
        }
        );

        hideAnimation.Play();

        PotaTween leftAnim = PotaTween.Create(blackGradientLeft.gameObject, 0);

        leftAnim.Clear();
        leftAnim.SetAlpha(0, 1, "_Color");
        leftAnim.SetDuration(1f);
        leftAnim.SetEaseEquation(Equation.QuartIn);
        leftAnim.Play();

        PotaTween rightAnim = PotaTween.Create(blackGradientRight.gameObject, 0);

        rightAnim.Clear();
        rightAnim.SetAlpha(0, 1, "_Color");
        rightAnim.SetDuration(1f);
        rightAnim.SetEaseEquation(Equation.QuartIn);
        rightAnim.Play();
    }

    /// <summary>
    /// Mirror of HideFrames: slides each frame one width back toward the centre from wherever it is
    /// now, and fades the gradients out.
    /// </summary>
    void ShowFrames()
    {
        PotaTween showAnimation = PotaTween.Create(gameObject, 101);

        float initialPositionRight = frameRight.GetComponent<RectTransform>().localPosition.x;
        float initialPositionLeft = frameLeft.GetComponent<RectTransform>().localPosition.x;
        showAnimation.Clear();
        showAnimation.SetFloat(0, 1);
        showAnimation.SetEaseEquation(Equation.QuartIn);
        showAnimation.SetDuration(1.5f);

        showAnimation.UpdateCallback(() => {
            frameRight.transform.localPosition = new Vector3(initialPositionRight - frameRight.GetComponent<RectTransform>().rect.width * showAnimation.Float.Value, 0, 0);
            frameLeft.transform.localPosition = new Vector3(initialPositionLeft + frameLeft.GetComponent<RectTransform>().rect.width * showAnimation.Float.Value, 0, 0);
        }
        );

        showAnimation.Play();

        PotaTween leftAnim = PotaTween.Create(blackGradientLeft.gameObject, 0);

        leftAnim.Clear();
        leftAnim.SetAlpha(1, 0, "_Color");
        leftAnim.SetDuration(1f);
        leftAnim.SetEaseEquation(Equation.QuartOut);
        leftAnim.Play();

        PotaTween rightAnim = PotaTween.Create(blackGradientRight.gameObject, 0);

        rightAnim.Clear();
        rightAnim.SetAlpha(1, 0, "_Color");
        rightAnim.SetDuration(1f);
        rightAnim.SetEaseEquation(Equation.QuartOut);
        rightAnim.Play();
    }

    /// <summary>
    /// Fades the full-screen image in; the callback runs once it covers the view.
    /// </summary>
    void ShowScreen(Image screen, Action onCovered)
    {
        // The image is activated before the fade so it is visible from alpha 0; nothing in this
        // class deactivates it afterwards.
        screen.gameObject.SetActive(true);
        PotaTween tween = PotaTween.Create(screen.gameObject);
        tween.SetAlpha(0f, 1f);
        tween.SetDuration(1.5f);
        tween.Play(onCovered);
    }

    #region Event Register and Manage Methods
    public void Register()
    {
        GameEventManager.Instance.RegisterListener(eventsToRegister, this);
    }

    public void Unregister()
    {
        GameEventManager.Unregister(eventsToRegister, this);
    }

    /// <summary>
    /// Reports this listener as listening only while its GameObject is active in the hierarchy.
    /// </summary>
    public bool IsListening()
    {
        return gameObject.activeInHierarchy;
    }

    /// <summary>
    /// Routes each registered event. The sender type depends on the event: a Direction for movement
    /// and climb events, a bool for the super-jump area, an object[] for READY_TO_ROTATE and
    /// UPDATE_POWERUP_STATE, an int for boss damage, and an Action for the screen fades.
    /// </summary>
    public void OnEvent(Enum gameEvent, System.Object sender = null)
    {
        if (EnumUtils.IsEquals(gameEvent, GameEvent.START_GAME_LOAD))
        {
            UpdateFrameSprites();
        }
        else if (EnumUtils.IsEquals(gameEvent, PlayerEvent.PLAYER_START_RUNNING))
        {
            Direction side = (Direction)sender;
            OnArrowPressed(side);
        }
        else if (EnumUtils.IsEquals(gameEvent, InputEvent.PLAYER_MOVE_START))
        {
            Direction side = (Direction)sender;
            OnArrowPressed(side);

            // LEFT and RIGHT are checked separately, so any other direction only reaches
            // OnArrowPressed.
            if (side == Direction.LEFT)
            {
                PlayLeftArrowAnimation();
                arrowLeft.GetComponent<Animator>().SetBool("IsMoving", true);
            }
            if (side == Direction.RIGHT)
            {
                PlayRightArrowAnimation();
                arrowRight.GetComponent<Animator>().SetBool("IsMoving", true);
            }
        }
        // Change direction
        else if (EnumUtils.IsEquals(gameEvent, InputEvent.PLAYER_CHANGE_DIRECTION))
        {
            Direction side = (Direction)sender;
            OnArrowPressed(side);
            if (side == Direction.LEFT)
            {
                PlayLeftArrowAnimation();
                arrowLeft.GetComponent<Animator>().SetBool("IsMoving", true);
                // Turning around also clears the "IsMoving" flag on the opposite arrow, so only
                // the new direction's arrow shows movement.
                arrowRight.GetComponent<Animator>().SetBool("IsMoving", false);
            }
            if (side == Direction.RIGHT)
            {
                PlayRightArrowAnimation();
                arrowRight.GetComponent<Animator>().SetBool("IsMoving", true);
                arrowLeft.GetComponent<Animator>().SetBool("IsMoving", false);
            }
        }
        else if (EnumUtils.IsEquals(gameEvent, InputEvent.PLAYER_CLIMB_EDGE))
        {
            Direction side = (Direction)sender;
            OnArrowPressed(side);
            if (side == Direction.LEFT)
            {
                PlayLeftJumpArrowAnimation();
            }
            if (side == Direction.RIGHT)
            {
                PlayRightJumpArrowAnimation();
            }
        }
        else if (EnumUtils.IsEquals(gameEvent, InputEvent.PLAYER_MOVE_FINISH))
        {
            arrowLeft.GetComponent<Animator>().SetBool("IsMoving", false);
            arrowRight.GetComponent<Animator>().SetBool("IsMoving", false);
        }
        else if (EnumUtils.IsEquals(gameEvent, PlayerEvent.PLAYER_STOP_RUNNING))
        {
            Direction side = (Direction)sender;
            OnArrowReleased(side);
        }
        else if (EnumUtils.IsEquals(gameEvent, PlayerEvent.PLAYER_CLIMB_START))
        {
            Direction side = (Direction)sender;
            OnSwipe(side);
        }
        else if(EnumUtils.IsEquals(gameEvent, PowerUpEvent.SHOW_GET_LANTERN_SCREEN))
        {
            lanternScreen.SetActive(true);
        }
        else if (EnumUtils.IsEquals(gameEvent, RotationEvent.READY_TO_ROTATE))
        {
            // The payload is { bool[] validRotations, bool rotate180 }. rotate180 is stored before
            // the slider opens because SetWorldRotationSlider reads it to size the range.
            rotate180 = (bool)((object[])sender)[1];
            SetWorldRotationSlider(true, (bool[])((object[])sender)[0]);

            if(hasSuperJump)
                OnSwipeDisabled(Direction.RIGHT);
        }
        else if (EnumUtils.IsEquals(gameEvent, PlayerEvent.PLAYER_ON_SUPER_JUMP_AREA))
        {
            GlowSwipeArrows((bool)sender);
        }
        else if (EnumUtils.IsEquals(gameEvent, RotationEvent.UNREADY_TO_ROTATE))
        {
            // Ignored while the slider is held, so it is not hidden under the player's drag; the
            // release branch hides it instead.
            if (!interactingWithSlider)
            {
                SetWorldRotationSlider(false, null);
                if(hasSuperJump)
                    OnSwipeEnabled(Direction.RIGHT);
            }
        }
        else if (EnumUtils.IsEquals(gameEvent, RotationEvent.INVALID_ROTATION))
        {
            // Clearing the held flag also stops FixedUpdate from processing slider changes.
            interactingWithSlider = false;
            SetWorldRotationSlider(false, null);

            if (hasSuperJump)
                OnSwipeEnabled(Direction.RIGHT);
        }
        else if (EnumUtils.IsEquals(gameEvent, InputEvent.WORLD_ROTATION_SLIDER_GRAB))
        {
            interactingWithSlider = true;
            worldRotationStopped = false;
            // The looping tower sound starts on grab; its pitch then follows the slider in
            // ProcessWorldRotationSliderValueChange.
            AudioManager.Instance.PlayLoopingSoundEffect(TetragonConstants.FMODEventsPath.eventPaths[SoundEffectName.TOWER_MOVING_DEFAULT], false);

            GameEventManager.Instance.DispatchEvent(RotationEvent.START_WORLD_ROTATION, null);
        }
        else if (EnumUtils.IsEquals(gameEvent, InputEvent.WORLD_ROTATION_SLIDER_RELEASE))
        {
            // The sound stops on every release, even when a stop has already ended the rotation.
            AudioManager.Instance.StopLoopingSoundEffect(TetragonConstants.FMODEventsPath.eventPaths[SoundEffectName.TOWER_MOVING_DEFAULT]);
            if (worldRotationStopped)
                return;

            // Signed step count with the same 0.2 tolerance as the level: 0.85 gives 1, -1.85
            // gives -2, and 0.7 gives 0.
            int rotationsAmount = (int)(Mathf.Sign(worldRotationSlider.value) * (Mathf.Abs(worldRotationSlider.value) + sliderValueTolerance));

            SetWorldRotationSlider(false, null);

            if (hasSuperJump)
                OnSwipeEnabled(Direction.RIGHT);
            // Mathf.Sign returns 1 for zero and positive values, so a value of 0 or more gives
            // RIGHT and only a negative value gives LEFT.
            Direction allowedDirection = Mathf.Sign(worldRotationSlider.value) > sliderStartingValue ? Direction.RIGHT : Direction.LEFT;

            if (rotationsAmount != 0)
            {
                // The turn counts as successful when the feedback angle, |value| ×
                // WORLD_ROTATION_FEEDBACK_MAX_ANGLE, goes past 90 degrees for each counted step.
                // For example, 0.85 with one step needs 0.85 × max angle > 90.
                bool isSuccessfulRotation = Mathf.Abs(worldRotationSlider.value) * TetragonConstants.Constants.WORLD_ROTATION_FEEDBACK_MAX_ANGLE > 90 * Mathf.Abs(rotationsAmount);

                // On success the reported direction is the opposite of the slider side; otherwise
                // it is the slider side itself.
                Direction rotationDirection = isSuccessfulRotation ? (allowedDirection == Direction.RIGHT ? Direction.LEFT : Direction.RIGHT) : allowedDirection;

                GameEventManager.Instance.DispatchEvent(RotationEvent.FINISH_WORLD_ROTATION, new object[] { rotationDirection, Mathf.Abs(rotationsAmount) });
                GameEventManager.Instance.DispatchEvent(RotationEvent.FINISHED_WORLD_ROTATION, new object[] { allowedDirection, 0.5f, Mathf.Abs(rotationsAmount) });
            }
            else
            {
                // A zero count means the drag stayed below 0.8 steps. An untouched slider reports
                // NONE with amount 0, and any other value reports its side with amount 1.
                int cancelAmount = 0;
                if (worldRotationSlider.value == sliderStartingValue)
                {
                    allowedDirection = Direction.NONE;
                }
                else
                {
                    cancelAmount = Mathf.Abs(rotationsAmount) + 1;
                }

                GameEventManager.Instance.DispatchEvent(RotationEvent.CANCEL_WORLD_ROTATION, new object[] { allowedDirection, cancelAmount });
                GameEventManager.Instance.DispatchEvent(RotationEvent.FINISHED_WORLD_ROTATION, new object[] { allowedDirection, 0.35f, 0 });
            }
            interactingWithSlider = false;
        }
        else if (EnumUtils.IsEquals(gameEvent, RotationEvent.STOP_ROTATION))
        {
            // Marks the rotation as stopped so the release that follows returns early.
            worldRotationStopped = true;
            SetWorldRotationSlider(false, null);

            if (hasSuperJump)
                OnSwipeEnabled(Direction.RIGHT);

            Direction cancelDirection;
            int cancelAmount = 0;
            // A value of 0 or more cancels to the RIGHT with amount 1; a negative value cancels to
            // the LEFT with amount 0.
            if(Mathf.Sign(worldRotationSlider.value) > sliderStartingValue)
            {
                cancelDirection = Direction.RIGHT;
                cancelAmount = 1;
            } else
            {
                cancelDirection = Direction.LEFT;
                cancelAmount = 0;
            }

            GameEventManager.Instance.DispatchEvent(RotationEvent.CANCEL_WORLD_ROTATION, new object[] { cancelDirection, cancelAmount });
            GameEventManager.Instance.DispatchEvent(RotationEvent.FINISHED_WORLD_ROTATION, new object[] { cancelDirection, 0.35f, 0 });
            interactingWithSlider = false;
        }
        else if (EnumUtils.IsEquals(gameEvent, PowerUpEvent.ANIMATE_SHOW_SWIPE))
        {
            ShowSwipe();
        }
        else if (EnumUtils.IsEquals(gameEvent, GameEvent.RESUME_LOADING))
        {
            // Only the left swipe is enabled here; the right swipe is left as it is unless super
            // jump is off, in which case both are hidden.
            if (ScriptableObjectsCache.CONFIG.superJump)
            {
                OnSwipeEnabled(Direction.LEFT);
            }
            else
            {
                OnSwipeDisabled(Direction.LEFT);
                OnSwipeDisabled(Direction.RIGHT);
            }
        }
        else if (EnumUtils.IsEquals(gameEvent, PowerUpEvent.UPDATE_POWERUP_STATE))
        {
            // The payload is { bool hasLantern, bool hasSuperJump }.
            hasLantern = (bool)((object[])sender)[0];
            hasSuperJump = (bool)((object[])sender)[1];

            if (hasSuperJump)
            {
                OnSwipeEnabled(Direction.LEFT);
            } else
            {
                OnSwipeDisabled(Direction.LEFT);
                OnSwipeDisabled(Direction.RIGHT);
            }
        }
        else if(EnumUtils.IsEquals(gameEvent, InputEvent.ON_PAUSE)) {
            // Swaps the pause button for the pause menu; nothing in this class swaps them back.
            pauseButton.gameObject.SetActive(false);
            pauseMenu.SetActive(true);
        }
        else if (EnumUtils.IsEquals(gameEvent, CinematicEvent.START_CINEMATIC))
        {
            // Cinematics hide the frame particles, stop both arrow movement animations and clear
            // the swipe glow. END_CINEMATIC turns only the particles back on.
            SetParticlesActive(false);
            arrowLeft.GetComponent<Animator>().SetBool("IsMoving", false);
            arrowRight.GetComponent<Animator>().SetBool("IsMoving", false);
            GlowSwipeArrows(false);
        }
        else if (EnumUtils.IsEquals(gameEvent, CinematicEvent.END_CINEMATIC))
        {
            SetParticlesActive(true);
        }
        else if (EnumUtils.IsEquals(gameEvent, BossEvent.OPEN_BOSS_LIFEBAR))
        {
            OpenLifeFromBoss();
        }
        else if (EnumUtils.IsEquals(gameEvent, BossEvent.BOSS_TAKE_DAMAGE))
        {
            // The sender must be a boxed int; it becomes the life bar's LifeIndex.
            int lifeIndex = (int)sender;

            TakeLifeFromBoss(lifeIndex);
        }
        else if (EnumUtils.IsEquals(gameEvent, CinematicEvent.HIDE_FRAMES))
        {
            HideFrames();
        }
        else if (EnumUtils.IsEquals(gameEvent, CinematicEvent.SHOW_FRAMES))
        {
            ShowFrames();
        }
        else if (EnumUtils.IsEquals(gameEvent, UIEvent.SHOW_BLACK_SCREEN) || EnumUtils.IsEquals(gameEvent, UIEvent.SHOW_WHITE_SCREEN))
        {
            // The sender is the callback to run once the screen is covered.
            ShowScreen(EnumUtils.IsEquals(gameEvent, UIEvent.SHOW_BLACK_SCREEN) ? blackScreen : whiteScreen, (Action)sender);
        }
    }
    #endregion

    /// <summary>
    /// Reverses the start speed of every particle system in the hierarchy, the given one included.
    /// For example, a range of 2..5 becomes -2..-5. Running it twice on the same object would
    /// restore the original direction.
    /// </summary>
    public void ConfigureParticles(GameObject mainSystem)
    {
        ParticleSystem[] particles = mainSystem.GetComponentsInChildren<ParticleSystem>();

        foreach (ParticleSystem particle in particles)
        {
            // main is a struct copy that writes through to the particle system, so setting
            // startSpeed on it updates the system itself.
            var main = particle.main;
            var velocity = main.startSpeed;

            velocity.constantMin = main.startSpeed.constantMin * -1;
            velocity.constantMax = main.startSpeed.constantMax * -1;

            main.startSpeed = velocity;            
        }
    }
}
