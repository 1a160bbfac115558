/*
 * Drives a portal that spins idly until the idle player stands in its trigger with no tower
 * overlapping it. At that point it projects the player onto its down axis to set an interaction
 * anchor, a target position and a target rotation, and it takes focus. When interaction buttons
 * become enabled, it aligns its rotation, opens the gate and frame, and slides to the target. When
 * they are disabled it closes and resumes spinning, unless the player is entering.
 * ENTER_PORTAL_START marks the entry and plays the ambient's sound;
 * ENTER_PORTAL_ANIMATION_FINISHED closes the portal, shrinks it away and dispatches
 * START_LEVEL_TRANSITION.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class PortalBehavior : TriggerObject
{
     #region Inspector

    [SerializeField]
    private float rotationTime = 30f;
    [SerializeField]
    private float openAnimationTime = 1f;
    [SerializeField]
    private float closeAnimationTime = 1.5f;
    [SerializeField]
    private bool useAnimator = false;
    [SerializeField]
    private Animator animator;

    [SerializeField]
    private GameObject doorFrame;

    [SerializeField]
    private GameObject gate;
    [SerializeField]
    private GameObject mask;
    [SerializeField]
    private ParticleSystem particle;

    #endregion

    #region Attributes
    private Vector2 initialPosition;
    /// <summary>
    /// Length of the down vector used to place the player anchor and the portal's target position.
    /// </summary>
    private const float distanceFromPivot = 1.125f;

    private PotaTween potaTween;
    /// <summary>
    /// Holds either the animator's object alone, or doorFrame and mask; every rotation method walks
    /// this list.
    /// </summary>
    private List<PotaTween> rotationTween = new List<PotaTween>();

    private float targetRotation;
    private Vector2 targetPosition;

    /// <summary>
    /// Set once a focused position has been computed, and cleared on losing focus so the next entry
    /// computes it again.
    /// </summary>
    private bool playerPositionedFromIdle;
    /// <summary>
    /// True from ENTER_PORTAL_START until ENTER_PORTAL_ANIMATION_FINISHED; while it is set,
    /// disabling the buttons does not close the portal.
    /// </summary>
    private bool enteringPortal;
    #endregion

    private void Start()
    {
        potaTween = PotaTween.Create(gameObject);

        if (useAnimator)
            rotationTween.Add(PotaTween.Create(animator.gameObject));
        else
        {
            rotationTween.Add(PotaTween.Create(doorFrame));
            rotationTween.Add(PotaTween.Create(mask));
        }

        rotationComparerTolerance = float.MaxValue;

        // OnEnable runs before Start on first activation, when rotationTween is still empty, so
        // the idle spin first starts from this call.
        InitializationRoutine();
    }

    private void OnEnable()
    {
        InitializationRoutine();
    }

    public void InitializationRoutine()
    {
        // The current position becomes the home that Close slides back to.
        initialPosition = transform.position;
        targetPosition = initialPosition;
        PlayIdleAnimation();
    }

    public override void OnLoseFocus()
    {
        base.OnLoseFocus();
        playerPositionedFromIdle = false;
    }

    protected override void OnTriggerEnter2D(Collider2D other)
    {
        if (ValidatePortalPosition())
        {
            if (!playerPositionedFromIdle && playerOnIdle) 
            {
                GetPlayerPositionsAndRotations(other);

                playerPositionedFromIdle = true;
                OnFocus();
            }
        }
    }

    protected override void OnTriggerExit2D(Collider2D other)
    {
        OnLoseFocus();
    }

    protected override void OnTriggerStay2D(Collider2D other) 
    {
        
        if (ValidatePortalPosition())
        {
            // The !hasFocus check stops a player who stays inside from being repositioned on every
            // physics step.
            if (!hasFocus && !playerPositionedFromIdle && playerOnIdle) 
            {
                GetPlayerPositionsAndRotations(other);
                
                playerPositionedFromIdle = true;
                OnFocus();
            }
        }
        else
        {
            // If a tower moves into the portal area while the portal has focus, it drops focus.
            if (hasFocus)
                OnLoseFocus();
        }
    }

    public override void Register() 
    {
        base.Register();
        GameEventManager.Instance.RegisterListener(PlayerEvent.ENTER_PORTAL_ANIMATION_FINISHED, this);
        GameEventManager.Instance.RegisterListener(PlayerEvent.ENTER_PORTAL_START, this);
    }

    public override void Unregister() 
    {
        base.Unregister();
        GameEventManager.Unregister(PlayerEvent.ENTER_PORTAL_ANIMATION_FINISHED, this);
        GameEventManager.Unregister(PlayerEvent.ENTER_PORTAL_START, this);
    }

    public virtual void OnPortalEnter()
    {
        GameEventManager.Instance.DispatchEvent(SceneEvent.START_LEVEL_TRANSITION, this);
    }

    public override void OnEvent(Enum gameEvent, object sender = null)
    {
        base.OnEvent(gameEvent, sender);
        
        if (EnumUtils.IsEquals(gameEvent, PlayerEvent.ENTER_PORTAL_ANIMATION_FINISHED))
        {
            if (hasFocus)
            {
                enteringPortal = false;
                // Close hands DisappearAnimationInvoker to the frame's reversing tween, so the
                // shrink starts when that tween ends.
                Close(DisappearAnimationInvoker);
                OnPortalEnter();
            }
        }
        else if (EnumUtils.IsEquals(gameEvent, PlayerEvent.READY_TO_INTERACT))
        {
            // Player readiness is forwarded as a portal event only by the focused portal.
            if (hasFocus)
                GameEventManager.Instance.DispatchEvent(PortalEvent.READY_TO_INTERACT, this);
        }
        else if (EnumUtils.IsEquals(gameEvent, PlayerEvent.UNREADY_TO_INTERACT))
        {
            if (hasFocus)
                GameEventManager.Instance.DispatchEvent(PortalEvent.UNREADY_TO_INTERACT, this);
        }
        else if (EnumUtils.IsEquals(gameEvent, PlayerEvent.ENTER_PORTAL_START))
        {
            if (hasFocus)
            {
                // Stops OnButtonsDisabledEvent from closing the portal during entry.
                enteringPortal = true;
                GameEventManager.Instance.DispatchEvent(PortalEvent.ENTER_PORTAL_START_TRIGGERED_ON_PORTAL, null);

                // Chooses the entry sound by the configured ambient; any other ambient plays none.
                if (ScriptableObjectsCache.CONFIG.ambient == Ambient.FRUITFUL_FOREST)
                    AudioManager.Instance.PlaySoundEffect(TetragonConstants.FMODEventsPath.eventPaths[SoundEffectName.FF_PORTAL_IN], false);
                else if (ScriptableObjectsCache.CONFIG.ambient == Ambient.GNIK_CASTLE)
                    AudioManager.Instance.PlaySoundEffect(TetragonConstants.FMODEventsPath.eventPaths[SoundEffectName.GC_PORTAL_IN], false);
                else if (ScriptableObjectsCache.CONFIG.ambient == Ambient.NIGHT_FOREST)
                    AudioManager.Instance.PlaySoundEffect(TetragonConstants.FMODEventsPath.eventPaths[SoundEffectName.NF_PORTAL_IN], false);
                else if (ScriptableObjectsCache.CONFIG.ambient == Ambient.ANCIENT_STONES)
                    AudioManager.Instance.PlaySoundEffect(TetragonConstants.FMODEventsPath.eventPaths[SoundEffectName.AS_PORTAL_IN], false);
            }
        }
    }

    private void PlayIdleAnimation()
    {
        StartRotIdleAnimation();
    }

    private void PlayInteractionAnimation()
    {
        Open();
    }

    private void PlayCloseAnimation()
    {
        Close(null);
    }

    public override void OnButtonsEnabledEvent()
    {
        base.OnButtonsEnabledEvent();
        PlayInteractionAnimation();
    }

    public override void OnButtonsDisabledEvent()
    {
        base.OnButtonsDisabledEvent();
        Debug.Log("PortalBehaviour: Buttons Disabled, Checking if enteringPortal is true: " + enteringPortal);
        // Close does not touch the rotation tweens, so the idle spin has to be restarted
        // separately here.
        if (!enteringPortal)
        {
            PlayCloseAnimation();
            PlayIdleAnimation();
        }
    }

    #region Animation Methods

    public bool ValidatePortalPosition()
    {
        // Checks a 1 × 1.5 box at the portal, turned by its Z angle, against the Tower layer; any
        // overlap blocks interaction.
        Collider2D portalArea = Physics2D.OverlapBox(transform.position, new Vector2(1f, 1.5f), transform.rotation.eulerAngles.z, LayerMask.GetMask("Tower"));

        if(portalArea != null)
            return false;
        
        return true;
    }

    public void GetPlayerPositionsAndRotations(Collider2D other)
    {        
        // Projects the player's offset from home onto the down vector, as the cosine of the angle
        // times the offset length along the unit direction. If that vector were (0,-1.125) and the
        // offset were (0.5,-2), the projection would be (0,-2). The anchor sits at the projection,
        // and the target is the projection minus the vector, home plus (0,-0.875), which leaves
        // the anchor 1.125 below the portal's new position.
        Vector2 playerPosition = other.gameObject.transform.position - (Vector3)initialPosition;
        Vector2 direction = DirectionOperations.DirectionToVector(Direction.DOWN, true) * distanceFromPivot;

        var angle = Vector2.Angle(playerPosition, direction);

        var projectedValue = Mathf.Cos(angle * Mathf.Deg2Rad);
        var projectedPosition = projectedValue * playerPosition.magnitude * direction.normalized;

        projectedPosition += initialPosition;
        playerInteractingAnchorPosition.position = projectedPosition;

        // The portal later turns to the player's own Z rotation.
        targetRotation = other.transform.eulerAngles.z;
        targetPosition = (projectedPosition - initialPosition - direction) + initialPosition;
    }

    public void Open()
    {
        // Aligning the rotation takes 30% of openAnimationTime, and its finish callback opens the
        // gate and frame over the other 70%, while the slide spans the whole time. For 1 s that is
        // 0.3 s to align and 0.7 s to open.
        AligngRotAnimation(openAnimationTime * 0.3f, targetRotation, OpenDoorAndFrame);
        RepositionSelf(targetPosition, openAnimationTime, Ease.Equation.LINEAR);
        particle.Stop();
    }

    public void Close(Action<GameObject> onFinished)
    {
        // The gate and frame reverse over 70% of closeAnimationTime, while the slide home spans
        // all of it.
        CloseGateAnimation(closeAnimationTime * 0.7f);
        CloseDoorFrameAnimation(closeAnimationTime * 0.7f, onFinished);
        RepositionSelf(initialPosition, closeAnimationTime, Ease.Equation.LINEAR);
    }

    public void OpenDoorAndFrame(GameObject argument)
    {
        OpenGateAnimation(openAnimationTime * 0.7f);
        OpenDoorFrameAnimation(openAnimationTime * 0.7f);
    }
    
    private void OpenDoorFrameAnimation(float time, float delay = 0)
    {
        // With an animator, the gate's trigger drives the opening and the frame tweens are not
        // used.
        if (useAnimator)
            return;

        if (doorFrame != null)
        {
            List<PotaTween> tweens = new List<PotaTween>(doorFrame.GetComponentsInChildren<PotaTween>());

            for (int i = 0; i < tweens.Count; i++)
            {
                // GetComponentsInChildren also returns doorFrame's own tween, which is skipped so
                // only the child tweens open.
                if (tweens[i].gameObject != doorFrame)
                {
                    tweens[i].Stop();
                    tweens[i].SetDelay(delay);
                    tweens[i].SetDuration(time);
                    tweens[i].Play();
                }
            }
        }
    }

    private void CloseDoorFrameAnimation(float time, Action<GameObject> onFinish, float delay = 0)
    {
        if (useAnimator)
            return;

        bool addedCallback = false;

        if (doorFrame != null)
        {
            List<PotaTween> tweens = new List<PotaTween>(doorFrame.GetComponentsInChildren<PotaTween>());

            for (int i = 0; i < tweens.Count; i++)
            {
                // An inactive child ends the loop, leaving any later tweens as they are.
                if (!tweens[i].gameObject.activeInHierarchy)
                    break;

                if (tweens[i].gameObject != doorFrame)
                {
                    tweens[i].Stop();
                    tweens[i].SetDelay(delay);
                    tweens[i].SetDuration(time);

                    // Only the first reversing tween carries onFinish, so the caller's callback
                    // runs once.
                    if (!addedCallback)
                    {
                        tweens[i].AddFinishCallback(onFinish);
                        addedCallback = true;
                    }
                    else
                    {
                        tweens[i].AddFinishCallback(null);
                    }
                    
                    tweens[i].Reverse();
                }
            }
        }
    }

    private void OpenGateAnimation(float time, float delay = 0)
    {
        if (useAnimator)
        {
            animator.SetTrigger("Open");
            return;
        }

        if (gate != null)
        {
            List<PotaTween> tweens = new List<PotaTween>(gate.GetComponentsInChildren<PotaTween>());

            for (int i = 0; i < tweens.Count; i++)
            {
                if (tweens[i].gameObject != gate)
                {
                    tweens[i].Stop();
                    tweens[i].SetDelay(delay);
                    tweens[i].SetDuration(time);
                    tweens[i].Play();
                }
            }
        }
    }

    private void CloseGateAnimation(float time, float delay = 0)
    {
        if (useAnimator)
        {
            // In the animator setup, the animator trigger drives the gate's close.
            animator.SetTrigger("Close");
            return;
        }

        if (gate != null)
        {  
            List<PotaTween> tweens = new List<PotaTween>(gate.GetComponentsInChildren<PotaTween>());

            for (int i = 0; i < tweens.Count; i++)
            {
                if (tweens[i].gameObject != gate)
                {
                    tweens[i].Stop();
                    tweens[i].SetDelay(delay);
                    tweens[i].SetDuration(time);
                    tweens[i].Reverse();
                }
            }
        }        
    }

    private void AligngRotAnimation(float time, float target, Action<GameObject> onFinished)
    {
        bool addedCallback = false;

        for (int i = 0; i < rotationTween.Count; i++)
        {
            var currentRotation = rotationTween[i].transform.rotation.eulerAngles.z;
            // The current angle taken into (-180, 180], so the tween starts where the part is. For
            // example, 270 becomes -90 and 90 stays 90.
            var closestRotation = (currentRotation - 360) > -180 ? (currentRotation - 360) : currentRotation;

            rotationTween[i].Stop();
            rotationTween[i].Clear();
            rotationTween[i].SetRotation(TweenAxis.Z, closestRotation, target);
            rotationTween[i].SetDuration(time);
            rotationTween[i].SetDelay(0);
            rotationTween[i].SetEaseEquation(Ease.Equation.LINEAR);

            // Only the first tween gets onFinished, so OpenDoorAndFrame runs once even though
            // doorFrame and mask both rotate.
            if (!addedCallback)
            {
                rotationTween[i].AddFinishCallback(onFinished);
                addedCallback = true;
            }

            rotationTween[i].Play();
        }
    }

    private void StartRotIdleAnimation()
    {
        for (int i = 0; i < rotationTween.Count; i++)
        {
            var currentRotation = rotationTween[i].transform.rotation.eulerAngles.z;

            rotationTween[i].Clear();
            // One full turn from the current angle over rotationTime (30 s by default), looping.
            rotationTween[i].SetRotation(
                TweenAxis.Z,
                currentRotation,
                currentRotation + 360
            );

            rotationTween[i].SetDuration(rotationTime);
            rotationTween[i].SetLoop(LoopType.DIRECT_ACCESS);
            rotationTween[i].Play();
        }
    }

    /// <summary>
    /// Matches the Action&lt;GameObject&gt; callback type that Close expects, and ignores its
    /// argument.
    /// </summary>
    private void DisappearAnimationInvoker(GameObject arugment) 
    {
        DisappearAnimation(closeAnimationTime);
    }

    private void DisappearAnimation(float time, float delay = 0)
    {
        for (int i = 0; i < rotationTween.Count; i++)
        {
            var currentRotation = rotationTween[i].transform.rotation.eulerAngles.z;

            rotationTween[i].Stop();
            rotationTween[i].Clear();
            rotationTween[i].SetRotation(
                TweenAxis.Z,
                currentRotation,
                currentRotation + 360
            );

            rotationTween[i].SetDuration(time);
            rotationTween[i].SetDelay(delay);
            // Each part spins a full turn while scaling from the portal's own localScale down to
            // zero, with a back-easing start.
            rotationTween[i].SetScale(transform.localScale, Vector3.zero);
            rotationTween[i].SetEaseEquation(Ease.Equation.EASE_IN_BACK);
            rotationTween[i].Play();
        }
    }

    private void RepositionSelf(Vector2 to, float duration, Ease.Equation ease)
    {   
        potaTween.Clear();
        // Starts from the current position, so a slide that was interrupted continues from where
        // the portal is.
        potaTween.SetPosition(transform.position, to);
        potaTween.SetDuration(duration);
        potaTween.SetEaseEquation(ease);
        potaTween.Play();
    }

    #endregion
}
