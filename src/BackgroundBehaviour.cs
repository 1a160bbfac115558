using UnityEngine;

/// <summary>
/// One of the two far backdrops behind the levels. Each shows a snapshot of a level. The one in
/// the main position sits far behind the live level and turns slowly; the other waits out of
/// sight in the secondary position. At a level change the main one turns back upright and moves
/// forward to line up with the level it shows, while the other takes its place.
/// Positions come from the level transition settings and are world positions.
/// </summary>
public class BackgroundBehaviour : MonoBehaviour
{
    private const int AlignTweenId = 1;
    private const int SnapTweenId = 2;

    [SerializeField]
    private LevelTransitionSettingsObject settings;

    private PotaTween alignTween;
    private PotaTween snapTween;
    private Quaternion initialRotation;
    private bool initialRotationTaken;
    private float angle;
    private bool rotating;

    /// <summary>
    /// Turn in degrees about the view axis (world z), counted from the orientation the backdrop
    /// had when the scene started. Setting it turns the backdrop at once.
    /// </summary>
    public float Angle
    {
        get { return angle; }
        set
        {
            angle = value;
            ApplyAngle();
        }
    }

    private void Awake()
    {
        TakeInitialRotation();
    }

    private void Update()
    {
        if (rotating)
        {
            Angle += settings.rotationSpeed * Time.deltaTime;
        }
    }

    /// <summary>
    /// Moves the backdrop from where it is to the position that lines it up with the level, over
    /// the transition time along curve. The caller stops the returned tween when the transition
    /// ends.
    /// </summary>
    public PotaTween AlignWithLevelPosition(AnimationCurve curve)
    {
        if (alignTween == null)
        {
            alignTween = PotaTween.Create(gameObject, AlignTweenId);
        }
        alignTween.Stop();
        alignTween.Clear();
        alignTween.SetPosition(transform.position, settings.bgFinalPosition);
        alignTween.SetDuration(settings.transitionTime);
        alignTween.SetCurve(curve);
        alignTween.Play();
        return alignTween;
    }

    /// <summary>
    /// Turns the backdrop back upright (Angle 0) the short way round, over the transition time
    /// along curve.
    /// </summary>
    public PotaTween SnapToInitialPosition(AnimationCurve curve)
    {
        rotating = false;
        float from = Mathf.Repeat(angle + 180f, 360f) - 180f;

        if (snapTween == null)
        {
            snapTween = PotaTween.Create(gameObject, SnapTweenId);
        }
        snapTween.Stop();
        snapTween.Clear();
        snapTween.SetFloat(from, 0f);
        snapTween.SetDuration(settings.transitionTime);
        snapTween.SetCurve(curve);
        snapTween.UpdateCallback(() =>
        {
            Angle = snapTween.Float.Value;
        });
        snapTween.Play();
        return snapTween;
    }

    public void GoToMainPosition()
    {
        StopTween(alignTween);
        transform.position = settings.mainPosition;
    }

    public void GoToSecondaryPosition()
    {
        StopTween(alignTween);
        transform.position = settings.secondaryPosition;
    }

    /// <summary>
    /// Starts the slow turn, at the settings' rotation speed in degrees per second.
    /// </summary>
    public void StartRotation()
    {
        StopTween(snapTween);
        rotating = true;
    }

    public void StopRotation()
    {
        rotating = false;
    }

    private static void StopTween(PotaTween tween)
    {
        if (tween != null)
        {
            tween.Stop();
        }
    }

    private void TakeInitialRotation()
    {
        if (!initialRotationTaken)
        {
            initialRotation = transform.localRotation;
            initialRotationTaken = true;
        }
    }

    private void ApplyAngle()
    {
        TakeInitialRotation();
        transform.localRotation = Quaternion.AngleAxis(angle, Vector3.forward) * initialRotation;
    }
}
