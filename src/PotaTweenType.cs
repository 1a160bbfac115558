/// <summary>
/// Tween ids passed to PotaTween.Create. The values are kept apart from the int ids the game
/// uses, so a tween made with this id is never the same as one made with a plain number.
/// </summary>
public enum PotaTweenType
{
    PARAMETERS_FLOAT_COLOR = 1200
}
