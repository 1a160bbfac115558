/// <summary>
/// Screen fades; each is dispatched with the callback to run once the screen is covered.
/// </summary>
public enum UIEvent
{
    SHOW_BLACK_SCREEN,
    SHOW_WHITE_SCREEN
}
