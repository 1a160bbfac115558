/// <summary>
/// Focus events, button press and release with an untyped argument, and used-button flags.
/// </summary>
public interface IFocusableObject
{
    void OnFocus();

    void OnLoseFocus();

    void ButtonPressed(object argument);

    void ButtonReleased(object argument);

    bool[] ButtonUsage();
}
