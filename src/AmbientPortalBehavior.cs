/*
 * Runs a portal that spins slowly while idle and, when the player stands still inside its trigger,
 * turns to match the player's angle, opens, and slides into place beside them.
 * GetPlayerPositionsAndRotations projects the player onto a fixed axis through the starting
 * position and stores the targetRotation and targetPosition that Open reads later.
 * OnButtonsEnabledEvent opens the portal. OnButtonsDisabledEvent closes it, sends it back to
 * initialPosition and restarts the idle spin, unless entering has already started. The event bus
 * drives entry: ENTER_PORTAL_START while focused sets enteringPortal and asks for the enter
 * animation, and ENTER_PORTAL_ANIMATION_FINISHED logs a level finish and requests the next
 * ambient. useAnimator decides whether rotation and gate motion go through the Animator or through
 * PotaTweens on doorFrame, mask and gate.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AmbientPortalBehavior : TriggerObject
{

    #region Serialized Private Variables

    /// <summary>
    /// Seconds for one full 360 degree idle turn, used as the duration of the looping idle tween.
    /// </summary>
    [SerializeField]
    private float rotationTime = 30.0f;

    /// <summary>
    /// Split by Open: 30% aligns the rotation, then the gate and frame open over 70%, while the
    /// slide uses the full time. With 1.0 the parts run 0.3 s and then 0.7 s, and all motion ends
    /// together at 1.0 s.
    /// </summary>
    [SerializeField]
    private float openAnimationTime = 1.0f;

    /// <summary>
    /// Gate and frame reverse over 70% of this, which is 1.05 s for 1.5, while the slide back to
    /// initialPosition takes the full 1.5 s.
    /// </summary>
    [SerializeField]
    private float closeAnimationTime = 1.5f;

    /// <summary>
    /// When true, the gate uses the Animator triggers "Open" and "Close" and the rotation tween
    /// drives the animator's object. When false, the rotation tweens drive doorFrame and mask.
    /// </summary>
    [SerializeField]
    private bool useAnimator;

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

    #region Private Variables

    // Tween
    private List<PotaTween> rotationTween = new List<PotaTween>();
    /// <summary>
    /// Tween on this object that only moves it between initialPosition and targetPosition.
    /// </summary>
    private PotaTween potaTween;
    /// <summary>
    /// Pivot for the projection in GetPlayerPositionsAndRotations and the point Close returns to;
    /// it is captured again on every InitializationRoutine.
    /// </summary>
    private Vector2 initialPosition;
    /// <summary>
    /// Length of the reference vector along the downward axis, so the player anchor ends up this
    /// far from the portal's slid position.
    /// </summary>
    private const float distanceFromPivot = 1.125f;

    /// <summary>
    /// The player's z angle at the moment of measuring, which Open rotates to.
    /// </summary>
    private float targetRotation;
    private Vector2 targetPosition;

    /// <summary>
    /// Makes the measuring and OnFocus happen once per stay in the trigger; OnLoseFocus clears it.
    /// </summary>
    private bool playerPositionedFromIdle;

    /// <summary>
    /// Once set, OnButtonsDisabledEvent no longer closes the portal or restarts the idle spin.
    /// </summary>
    private bool enteringPortal;

    /// <summary>
    /// Supplies the time since level start for the analytics event in OnLoadNextAmbient.
    /// </summary>
    private LevelManager levelManager;

    #endregion


    #region Private Functions

    private void Start()
    {
        potaTween = PotaTween.Create(gameObject);

        // ANIMATOR VS TWEEN SETUP
        if (useAnimator)
        {
            rotationTween.Add(PotaTween.Create(animator.gameObject));
        }
        else
        {
            potaTween = PotaTween.Create(gameObject);
            rotationTween.Add(PotaTween.Create(doorFrame));
            rotationTween.Add(PotaTween.Create(mask));
        }


        // Searches this object and its parents, so the portal must sit under a LevelManager for
        // OnLoadNextAmbient to work.
        levelManager = GetComponentInParent<LevelManager>();

        // Sets the inherited rotationComparerTolerance to the largest float value.
        rotationComparerTolerance = float.MaxValue;

        // Unity calls OnEnable before Start on first activation, when rotationTween is still
        // empty, so the idle spin actually starts from this call.
        InitializationRoutine();
    }

    private void OnEnable()
    {
        // On later re-activations, takes the current position as the new pivot and restarts the
        // idle spin from the current angle.
        InitializationRoutine();
    }

    public void InitializationRoutine()
    {
        initialPosition = transform.position;

        // Until a player is measured, an Open slides to the spot the portal already occupies.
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
            // Measures only when the inherited playerOnIdle is set and no measure has happened
            // during this stay.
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
        // Leaving the trigger always drops focus, which also clears playerPositionedFromIdle.
        OnLoseFocus();
    }

    /// <summary>
    /// Retries on each physics step, so a player who walks in and only then stops still gets
    /// measured and focused.
    /// </summary>
    protected override void OnTriggerStay2D(Collider2D other)
    {
        if (ValidatePortalPosition())
        {
            if (!hasFocus)
            {
                if (!playerPositionedFromIdle && playerOnIdle)
                {
                    GetPlayerPositionsAndRotations(other);
                    playerPositionedFromIdle = true;
                    OnFocus();
                }
            }
        }
        else
        {
            if (hasFocus)
            {
                OnLoseFocus();
            }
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

    public override void OnEvent(Enum gameEvent, System.Object sender = null)
    {
        base.OnEvent(gameEvent, sender);

        // No focus check here, unlike the other branches.
        if (EnumUtils.IsEquals(gameEvent, PlayerEvent.ENTER_PORTAL_ANIMATION_FINISHED))
        {
            OnLoadNextAmbient();
        }
        else if (EnumUtils.IsEquals(gameEvent, PlayerEvent.READY_TO_INTERACT))
        {
            if (hasFocus)
            {
                GameEventManager.Instance.DispatchEvent(PortalEvent.READY_TO_INTERACT, this);
            }
        }
        else if (EnumUtils.IsEquals(gameEvent, PlayerEvent.UNREADY_TO_INTERACT))
        {
            if (hasFocus)
            {
                GameEventManager.Instance.DispatchEvent(PortalEvent.UNREADY_TO_INTERACT, this);
            }
        }
        else if (EnumUtils.IsEquals(gameEvent, PlayerEvent.ENTER_PORTAL_START))
        {
            if (hasFocus)
            {
                // Set before the enter animation is requested, so a later buttons-disabled event
                // leaves the portal open.
                enteringPortal = true;
                GameEventManager.Instance.DispatchEvent(PortalEvent.ANIMATE_ENTER_PORTAL, null);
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
        // Closing and idling run together: the gate and frame reverse while the frame or animator
        // object starts spinning from its current angle.
        if (!enteringPortal)
        {
            PlayCloseAnimation();
            PlayIdleAnimation();
        }
    }

    public bool ValidatePortalPosition()
    {
        return true;
    }

    /// <summary>
    /// Projects the player's offset from the pivot onto the downward reference axis. Example: a
    /// player 2 units away at 60 degrees from the axis gives cos 60 = 0.5, so the anchor sits 1
    /// unit along the axis, and targetPosition is 1 - 1.125 = 0.125 units the other way from the
    /// pivot.
    /// </summary>
    public void GetPlayerPositionsAndRotations(Collider2D other)
    {
        // Set the position of the playerInteractingAnchorPosition object position based on the angle of the player.
        Vector2 playerVector = (other.gameObject.transform.position - (Vector3)initialPosition);
        Vector2 perpendicularDirection = DirectionOperations.DirectionToVector(Direction.DOWN, true) * distanceFromPivot;
       
        float angle = Vector2.Angle(playerVector, perpendicularDirection);

        // Vector2.Angle is unsigned, from 0 to 180, so the cosine turns negative when the player
        // is on the far side and the anchor moves to the opposite side of the pivot.
        float dot = Mathf.Cos(angle * (Mathf.PI / 180.0f));

        // Scalar projection times the unit axis, shifted back to world space by adding the pivot.
        Vector2 adjacent = ((playerVector.magnitude * dot) * perpendicularDirection.normalized) + initialPosition;

        playerInteractingAnchorPosition.position = adjacent;

        targetRotation = other.transform.eulerAngles.z;

        // Set the position that will be the final position of the object.
        targetPosition = (adjacent - initialPosition) - perpendicularDirection + initialPosition;
    }

    public void OnLoadNextAmbient()
    {

        string ambientString = AnalyticsNames.GetAmbientString((int)ScriptableObjectsCache.CONFIG.ambient + 1);
        string levelString = AnalyticsNames.GetLevelString(ScriptableObjectsCache.CONFIG.levelIndex + 1);
        // Logs the finish with the elapsed level time before asking for the next ambient.
        AnalyticsManager.Instance.DispatchLevelEvent(ambientString, levelString, AnalyticsNames.LEVEL_FINISH, levelManager.GetTimeSinceLevelStart());

        GameEventManager.Instance.DispatchEvent(GameEvent.LOAD_NEXT_AMBIENT);
    }

    public void Open()
    {
        // OpenDoorAndFrame runs as the alignment's finish callback, so the gate and frame start
        // only once the rotation matches the player.
        AligngRotAnimation(openAnimationTime * 0.3f, targetRotation, OpenDoorAndFrame);
        RepositionSelf(targetPosition, openAnimationTime, Ease.Equation.LINEAR);
        particle.Stop();
    }

    public void Close(Action<GameObject> onFinished)
    {
        // Gate and frame reverse at once with no delay, and onFinished rides on the first door
        // frame tween that gets reversed.
        CloseGateAnimation(closeAnimationTime * 0.7f, 0.0f);
        CloseDoorFrameAnimation(closeAnimationTime * 0.7f, onFinished, 0.0f);
        RepositionSelf(initialPosition, closeAnimationTime, Ease.Equation.LINEAR);
    }

    /// <summary>
    /// The GameObject argument is ignored; the signature lets the method serve as a tween finish
    /// callback.
    /// </summary>
    public void OpenDoorAndFrame(GameObject argument)
    {
        OpenGateAnimation(openAnimationTime * 0.7f);
        OpenDoorFrameAnimation(openAnimationTime * 0.7f);
    }

    #endregion


    #region Animations

    /// <summary>
    /// Restarts every PotaTween found under doorFrame forward with the given duration and delay,
    /// skipping a tween on doorFrame itself so its own tween is left alone.
    /// </summary>
    private void OpenDoorFrameAnimation(float time, float delay = 0.0f)
    {
        if (doorFrame != null)
        {
            List<PotaTween> tweens = new List<PotaTween>(doorFrame.GetComponentsInChildren<PotaTween>());

            for (int i = 0; i < tweens.Count; i++)
            {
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

    /// <summary>
    /// Reverses the door frame child tweens. Only the first one gets onFinish and the rest get
    /// null. The loop stops at the first tween on an inactive object, so later ones stay as they
    /// are, and if nothing qualifies onFinish is never attached.
    /// </summary>
    private void CloseDoorFrameAnimation(float time, Action<GameObject> onFinish, float delay = 0.0f)
    {
        bool finishCallbackAdded = false;
        if (doorFrame != null)
        {
            List<PotaTween> tweens = new List<PotaTween>(doorFrame.GetComponentsInChildren<PotaTween>());

            for (int i = 0; i < tweens.Count; i++)
            {
                if (tweens[i].gameObject.activeInHierarchy == false)
                {
                    break;
                }

                if (tweens[i].gameObject != doorFrame)
                {
                    tweens[i].Stop();
                    tweens[i].SetDelay(delay);
                    tweens[i].SetDuration(time);
                    if (!finishCallbackAdded)
                    {
                        tweens[i].AddFinishCallback(onFinish);
                        finishCallbackAdded = true;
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

    private void OpenGateAnimation(float time, float delay = 0.0f)
    {
        // The Animator path only fires a trigger, so time and delay have no effect there.
        if (useAnimator)
        {
            animator.SetTrigger("Open");
        }
        else
        {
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
    }

    private void CloseGateAnimation(float time, float delay = 0.0f)
    {
        if (useAnimator)
        {
            animator.SetTrigger("Close");
        }
        else
        {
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
    }

    /// <summary>
    /// Clears any running rotation, the looping idle included, and tweens linearly from the current
    /// angle to target. The callback goes on the first tween only, so OpenDoorAndFrame runs once
    /// even when frame and mask both turn.
    /// </summary>
    private void AligngRotAnimation(float time, float target, Action<GameObject> onFinished)
    {
        bool finishCallbackAdded = false;
        for (int i = 0; i < rotationTween.Count; i++)
        {
            // The current angle, taken into (-180, 180] so the tween starts where the frame is.
            // For example, z = 270 gives -90 and z = 90 stays 90.
            float from = (rotationTween[i].transform.rotation.eulerAngles.z - 360.0f) > -180.0f ? rotationTween[i].transform.rotation.eulerAngles.z - 360.0f : rotationTween[i].transform.rotation.eulerAngles.z;
            rotationTween[i].Stop();
            rotationTween[i].Clear();
            rotationTween[i].SetRotation(TweenAxis.Z, from, target);
            rotationTween[i].SetDuration(time);
            rotationTween[i].SetDelay(0.0f);
            rotationTween[i].SetEaseEquation(Ease.Equation.LINEAR);
            if (!finishCallbackAdded)
            {
                rotationTween[i].AddFinishCallback(onFinished);
                finishCallbackAdded = true;
            }
            rotationTween[i].Play();
        }
    }

    private void StartRotIdleAnimation()
    {
        for (int i = 0; i < rotationTween.Count; i++)
        {
            rotationTween[i].Clear();
            // Runs one full turn from the current angle and loops it, so the spin picks up where
            // the object stands without a snap.
            rotationTween[i].SetRotation(TweenAxis.Z, rotationTween[i].transform.rotation.eulerAngles.z, rotationTween[i].transform.rotation.eulerAngles.z + 360.0f);
            rotationTween[i].SetDuration(rotationTime);
            rotationTween[i].SetLoop(LoopType.LOOP);
            rotationTween[i].Play();
        }
    }

    /// <summary>
    /// Shaped like a finish callback; the argument is ignored.
    /// </summary>
    private void DisappearAnimationInvoker(GameObject arugment)
    {
        DisappearAnimation(closeAnimationTime);
    }

    /// <summary>
    /// Spins one turn while shrinking from this object's local scale to zero, with a cubic ease-in.
    /// </summary>
    private void DisappearAnimation(float time, float delay = 0.0f)
    {
        for (int i = 0; i < rotationTween.Count; i++)
        {
            rotationTween[i].Stop();
            rotationTween[i].Clear();
            rotationTween[i].SetRotation(TweenAxis.Z, rotationTween[i].transform.rotation.eulerAngles.z, rotationTween[i].transform.rotation.eulerAngles.z + 360.0f);
            rotationTween[i].SetDuration(time);
            rotationTween[i].SetDelay(delay);
            rotationTween[i].SetScale(transform.localScale, Vector3.zero);
            rotationTween[i].SetEaseEquation(Ease.Equation.CUBIC_EASE_IN);
            rotationTween[i].Play();
        }
    }

    private void RepositionSelf(Vector2 to, float duration, Ease.Equation ease)
    {
        potaTween.Clear();
        // Starts from the current position, so an interrupted open or close carries on from
        // wherever the portal is.
        potaTween.SetPosition(transform.position, to);
        potaTween.SetDuration(duration);
        potaTween.SetEaseEquation(ease);
        potaTween.Play();
    }

    #endregion
}
