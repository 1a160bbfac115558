/*
 * Payload describing a scene rotation; the defaults are 90 degrees over a duration of 1.
 */
using UnityEngine;

public class SceneRotationEventData
{
    public int direction;
    public float degrees = 90;
    public float duration = 1;
    public System.Action onFinishRotation = null;
    public System.Action<float> onUpdateRotation = null;
    public AnimationCurve ease = null;
}
