using UnityEngine;

/// <summary>
/// A position, rotation (euler angles) or scale tween property of PotaTween.
/// </summary>
[System.Serializable]
public class PTTVector3
{
    public Vector3 From;
    public Vector3 To;
    /// <summary>
    /// The value at the tween's current progress, set each frame while it plays.
    /// </summary>
    public Vector3 Value;

    [SerializeField]
    internal bool Enabled;
    [SerializeField]
    internal bool IsLocal;
    [SerializeField]
    internal bool IsRelative;
    [SerializeField]
    internal bool SingleAxis;
    [SerializeField]
    internal TweenAxis Axis;
    /// <summary>
    /// The transform's value when the tween started: the origin of a relative tween, and the
    /// untouched axes of a single-axis rotation.
    /// </summary>
    internal Vector3 Base;

    internal void Set(Vector3 from, Vector3 to, bool isLocal, bool isRelative)
    {
        From = from;
        To = to;
        IsLocal = isLocal;
        IsRelative = isRelative;
        SingleAxis = false;
        Enabled = true;
    }

    internal void Set(TweenAxis axis, float from, float to, bool isLocal, bool isRelative)
    {
        From = WithAxis(Vector3.zero, axis, from);
        To = WithAxis(Vector3.zero, axis, to);
        IsLocal = isLocal;
        IsRelative = isRelative;
        SingleAxis = true;
        Axis = axis;
        Enabled = true;
    }

    /// <summary>
    /// The value at eased progress e, with current as the source of the axes a single-axis tween
    /// leaves alone.
    /// </summary>
    internal Vector3 Evaluate(float e, Vector3 current)
    {
        Vector3 origin = IsRelative ? Base : Vector3.zero;
        if (SingleAxis)
        {
            float from = GetAxis(origin, Axis) + GetAxis(From, Axis);
            float to = GetAxis(origin, Axis) + GetAxis(To, Axis);
            return WithAxis(current, Axis, from + (to - from) * e);
        }
        Vector3 start = origin + From;
        Vector3 end = origin + To;
        return start + (end - start) * e;
    }

    internal static float GetAxis(Vector3 v, TweenAxis axis)
    {
        switch (axis)
        {
            case TweenAxis.X:
                return v.x;
            case TweenAxis.Y:
                return v.y;
            default:
                return v.z;
        }
    }

    internal static Vector3 WithAxis(Vector3 v, TweenAxis axis, float value)
    {
        switch (axis)
        {
            case TweenAxis.X:
                v.x = value;
                break;
            case TweenAxis.Y:
                v.y = value;
                break;
            default:
                v.z = value;
                break;
        }
        return v;
    }
}
