/*
 * Keeps an object in step with world rotation events. Each ON_ROTATE_WORLD delta rotates it about
 * its own position. Finish and cancel events tween it onto a multiple of 90·scale degrees. A
 * cancel sets a flag that ignores later deltas until the next START_WORLD_ROTATION. Registration
 * happens in Awake, but the tween used to snap the angle is only created in Start.
 */
using System;
using UnityEngine;

public class FixedRotationBehaviour : MonoBehaviour, IGameEventListener
{
    [SerializeField]
    public bool activeBehaviour = true;
    private bool cancelledRotation;
    private PotaTween potaTween;
    Enum[] eventsToRegister = new Enum[]
    {
        RotationEvent.ON_ROTATE_WORLD,
        RotationEvent.FINISH_WORLD_ROTATION,
        RotationEvent.CANCEL_WORLD_ROTATION,
        RotationEvent.START_WORLD_ROTATION
    };

    void Awake()
    {
        Register();
    }

    void Start()
    {
        potaTween = PotaTween.Create(gameObject);
    }

    void OnDestroy()
    {
        Unregister();
    }

    public void Register()
    {
        GameEventManager.Instance.RegisterListener(eventsToRegister, this);
    }

    public void Unregister()
    {
        GameEventManager.Unregister(eventsToRegister, this);
    }

    /// <summary>
    /// Returns false while the object is inactive or activeBehaviour is off.
    /// </summary>
    public bool IsListening()
    {
        return gameObject.activeInHierarchy && activeBehaviour;
    }

    public void OnEvent(Enum gameEvent, object sender = null)
    {
        if (gameEvent.IsEquals(RotationEvent.ON_ROTATE_WORLD))
        {
            if (!cancelledRotation)
            {
                UpdateRotation((float)sender);
            }
        }
        else if (gameEvent.IsEquals(RotationEvent.FINISH_WORLD_ROTATION))
        {
            // Finish and cancel payloads are an object[] holding a Direction and an int scale;
            // ON_ROTATE_WORLD sends a float delta.
            OnFinishWorldRotation((Direction)((object[])sender)[0], (int)((object[])sender)[1]);
        }
        else if (gameEvent.IsEquals(RotationEvent.CANCEL_WORLD_ROTATION))
        {
            cancelledRotation = true;
            OnCancelWorldRotation((Direction)((object[])sender)[0], (int)((object[])sender)[1]);
        }
        else if (gameEvent.IsEquals(RotationEvent.START_WORLD_ROTATION))
        {
            cancelledRotation = false;
        }
    }

    public void OnFinishWorldRotation(Direction direction, float scale)
    {
        float angleOfMultiple = 90 * scale;
        float currentAngle = transform.eulerAngles.z;

        // With scale 1 and z at 70, the remainder is 70. RIGHT then rotates +20 to 90, and any
        // other direction rotates -70 to 0.
        float currentAngleMultiple = currentAngle % angleOfMultiple;

        if (direction == Direction.RIGHT)
        {
            RotateWithTween(angleOfMultiple - currentAngleMultiple, TetragonConstants.Constants.WORLD_ROTATION_FINISH_ANIMATION_DURATION, Ease.Equation.SINE_IN_OUT);
        }
        else
        {
            RotateWithTween(-currentAngleMultiple, TetragonConstants.Constants.WORLD_ROTATION_FINISH_ANIMATION_DURATION, Ease.Equation.SINE_IN_OUT);
        }
    }

    public void OnCancelWorldRotation(Direction direction, float scale)
    {
        float angleOfMultiple = 90 * scale;
        float currentAngle = transform.eulerAngles.z;

        float currentAngleMultiple = 0;

        // A zero scale leaves the remainder at 0 instead of taking a modulo by zero.
        if (angleOfMultiple != 0)
        {
            currentAngleMultiple = currentAngle % angleOfMultiple;
        }

        // Cancel reverses the sense used on finish. At z 30 with scale 1, RIGHT rotates -30 to 0
        // and LEFT rotates +60 to 90; any other direction does nothing.
        if (direction == Direction.RIGHT)
        {
            RotateWithTween(-currentAngleMultiple, TetragonConstants.Constants.WORLD_ROTATION_CANCEL_ANIMATION_DURATION, Ease.Equation.SINE_IN);
        }
        else if (direction == Direction.LEFT)
        {
            RotateWithTween(angleOfMultiple - currentAngleMultiple, TetragonConstants.Constants.WORLD_ROTATION_CANCEL_ANIMATION_DURATION, Ease.Equation.SINE_IN);
        }
    }

    public void UpdateRotation(float angleInDegrees)
    {
        transform.RotateAround(this.transform.position, Vector3.forward, angleInDegrees);
    }

    /// <summary>
    /// Tweens a float from 0 to 1 and rotates by the change in each update, so the increments
    /// always add up to angleInDegrees whatever the easing. For 20° with values 0.25, 0.75, 1, the
    /// steps are 5, 10 and 5. Clearing the tween first lets a new call replace one still in
    /// progress.
    /// </summary>
    public void RotateWithTween(float angleInDegrees, float duration, Ease.Equation ease)
    {
        float lastValue = 0;

        potaTween.Clear();
        potaTween.RemoveAllTimedCallbacks();

        potaTween.SetFloat(0, 1);

        potaTween.SetDuration(duration);
        potaTween.SetEaseEquation(ease);
        potaTween.UpdateCallback(() =>
        {
            float value = potaTween.Float.Value;

            UpdateRotation(angleInDegrees * (value - lastValue));

            lastValue = potaTween.Float.Value;
        });

        potaTween.Play();
    }
}
