/// <summary>
/// The single axis a PotaTween position or rotation tween moves along.
/// </summary>
public enum TweenAxis
{
    X,
    Y,
    Z
}
