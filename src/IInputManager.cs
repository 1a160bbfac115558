using System;

/// <summary>
/// Source of input commands; real input passes through filters while fake input does not.
/// </summary>
public interface IInputManager
{
    /// <summary>
    /// Add actions to be triggered on input.
    /// </summary>
    void RegisterInputCommand(Action<InputCommand, System.Object[]> onInputCommand);

    /// <summary>
    /// Add actions to be triggered on input.
    /// </summary>
    void RegisterFakeInputCommand(Action<InputCommand, System.Object[]> onInputCommand);

    /// <summary>
    /// Force input actions to be triggered and bypass filters.
    /// </summary>
    void DispatchFakeInput(InputCommand command, object[] argument);

    /// <summary>
    /// Parameters arrive untyped, so the implementation decides their expected order and types.
    /// </summary>
    void InitializeUIReferences(object[] parameters);

    bool GetMovingInputDown();

    void SetMovingInputDown(bool isMoving);

    /// <summary>
    /// Direction of the held move input, paired with GetMovingInputDown for whether it is held.
    /// </summary>
    Direction GetMovingInputDirection();

    void SetMovingInputDirection(Direction direction);
}
