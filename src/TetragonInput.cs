/*
 * A lazily created singleton implements IInputManager by forwarding every call to a static backend
 * chosen in Initialize, either a DesktopInputManager found in the scene or a new
 * MobileInputManager. Callers reach it through Instance, call Initialize first, and then register
 * handlers, dispatch fake commands or read and set the moving state, all handled by the backend.
 */
using UnityEngine;

public class TetragonInput : IInputManager
{
    /// <summary>
    /// Only Initialize writes this backend, and every forwarding method reads it.
    /// </summary>
    static IInputManager inputManagerInstance;

    static TetragonInput instance = null;

    /// <summary>
    /// Private, so Instance is the only way to obtain an object.
    /// </summary>
    TetragonInput()
    {

    }

    public static TetragonInput Instance
    {
        get
        {
            // Created on first access; later reads return the same object.
            if (instance == null)
            {
                instance = new TetragonInput();
            }
            return instance;
        }
    }
        
    public void Initialize()
    {
        // A DesktopInputManager placed in the scene is used; otherwise each call creates a new
        // MobileInputManager GameObject. Either replaces the static reference; every forwarding
        // method below reads that reference, so calling one before Initialize throws
        // NullReferenceException.
        inputManagerInstance = (IInputManager)Object.FindObjectOfType<DesktopInputManager>() ?? new GameObject("InputManager").AddComponent<MobileInputManager>();
    }

    public void RegisterInputCommand(System.Action<InputCommand, object[]> onInputCommand)
    {
        inputManagerInstance.RegisterInputCommand(onInputCommand);
    }

    public void RegisterFakeInputCommand(System.Action<InputCommand, object[]> onInputCommand)
    {
        inputManagerInstance.RegisterFakeInputCommand(onInputCommand);
    }

    /// <summary>
    /// Registration and dispatch of fake commands both go to the backend, which decides how a
    /// dispatched command reaches the registered handlers.
    /// </summary>
    public void DispatchFakeInput(InputCommand command, object[] argument)
    {
        inputManagerInstance.DispatchFakeInput(command, argument);
    }

    public void InitializeUIReferences(params object[] parameters)
    {
        // The params array is passed on as one array, so the backend receives the same elements
        // rather than a nested array.
        inputManagerInstance.InitializeUIReferences(parameters);
    }

    public bool GetMovingInputDown()
    {
        return inputManagerInstance.GetMovingInputDown();
    }
    public void SetMovingInputDown(bool isMoving)
    {
        inputManagerInstance.SetMovingInputDown(isMoving);
    }

    public Direction GetMovingInputDirection()
    {
        return inputManagerInstance.GetMovingInputDirection();
    }
    public void SetMovingInputDirection(Direction direction)
    {
        inputManagerInstance.SetMovingInputDirection(direction);
    }
}
