using UnityEngine;

/// <summary>
/// A gentle idle sway: moves the object a little from its resting local position and turns it a
/// little about z, back and forth for as long as it lives.
/// </summary>
public class WiggleEffect : MonoBehaviour
{
    private const int WiggleTweenId = 70;

    [SerializeField]
    private Vector3 positionOffset = new Vector3(0f, 0.05f, 0f);
    [SerializeField]
    private float angle = 1f;
    [Tooltip("Seconds for one sway in one direction")]
    [SerializeField]
    private float duration = 2f;

    private PotaTween tween;
    private Vector3 restPosition;
    private float restAngle;
    private bool restTaken;

    /// <summary>
    /// Starts the sway from the resting pose; calling it again restarts it without drifting.
    /// </summary>
    public void PlayTween()
    {
        if (!restTaken)
        {
            restPosition = transform.localPosition;
            restAngle = transform.localEulerAngles.z;
            restTaken = true;
        }
        if (tween == null)
        {
            tween = PotaTween.Create(gameObject, WiggleTweenId);
        }

        tween.Stop();
        tween.Clear();
        tween.SetPosition(restPosition, restPosition + positionOffset, true, false);
        tween.SetRotation(TweenAxis.Z, restAngle, restAngle + angle, true, false);
        tween.SetDuration(duration);
        tween.SetEaseEquation(Ease.Equation.SINE_IN_OUT);
        tween.SetLoop(LoopType.YOYO);
        tween.PersistOnDisable = true;
        tween.Play();
    }
}
