/// <summary>
/// Holds the Tween.Type ids passed to PotaTween.Create.
/// </summary>
public static class Tween
{
    /// <summary>
    /// The values are kept apart from the int ids the game uses, so for example the dialogue
    /// text's scale tween is not the same tween as its fade (id 0).
    /// </summary>
    public enum Type
    {
        RectTransform = 1100,
        Scale = 1101
    }
}
