using UnityEngine;

/// <summary>
/// A float tween property of PotaTween: the start and end values and the current value.
/// </summary>
[System.Serializable]
public class PTTFloat
{
    public float From;
    public float To;
    /// <summary>
    /// The value at the tween's current progress, set each frame while it plays.
    /// </summary>
    public float Value;

    [SerializeField]
    internal bool Enabled;
    [SerializeField]
    internal string Property;

    public PTTFloat()
    {
    }

    public PTTFloat(float from, float to, float value)
    {
        From = from;
        To = to;
        Value = value;
    }
}
