using UnityEngine;

/// <summary>
/// A color tween property of PotaTween: the start and end colors and the current color.
/// </summary>
[System.Serializable]
public class PTTColor
{
    public Color From = Color.white;
    public Color To = Color.white;
    /// <summary>
    /// The color at the tween's current progress, set each frame while it plays.
    /// </summary>
    public Color Value = Color.white;

    [SerializeField]
    internal bool Enabled;
    [SerializeField]
    internal string Property;
}
