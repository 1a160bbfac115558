/*
 * Turns desktop mouse and keyboard state into game input commands once per frame. Update
 * classifies a held mouse press by which UI rectangle or world object is under the cursor. It
 * records the owning interaction in currentActiveCommand and, on release, emits the matching
 * finish command, while the keyboard Horizontal and Vertical axes drive player movement and
 * climbing. Most commands are queued in an InputBuffer and flushed through the registered callback
 * at the end of the frame, but mouse-down and player move start and direction changes call the
 * callback immediately. InitializeUIReferences and RegisterInputCommand must run before the first
 * frame that sees input.
 */
using UnityEngine;
using System;

public class DesktopInputManager : MonoBehaviour, IInputManager
{
    private float distanceToCamera;

    /// <summary>
    /// Interaction that currently owns the input; it decides which finish command
    /// OnButtonReleaseRoutine pushes and is reset to NONE after a release.
    /// </summary>
    private InputType currentActiveCommand = InputType.NONE;

    /// <summary>
    /// Per-frame guards, reset in Update just before the keyboard axes are read, so a movement
    /// start and a climb push each happen at most once per frame.
    /// </summary>
    private bool playerMovedThisFrame = false;
    private bool playerClimbedThisFrame = false;

    /// <summary>
    /// mouseCurrentPosition is in screen pixels, while mouseLastPosition holds the previous
    /// world-space point of a tower drag.
    /// </summary>
    private Vector2 mouseCurrentPosition = Vector2.zero, mouseLastPosition = Vector2.zero;
    /// <summary>
    /// Tower grabbed by the current press; while non-null, held frames emit MOVE_START_TOWER deltas
    /// and the release emits MOVE_FINISH_TOWER.
    /// </summary>
    private GameObject currentMovingTower = null;

    //DIRECTION INFORMATION
    private Direction movingInputDirection = Direction.RIGHT;

    //AXIS INFORMATION
    private float axisLastValueHorizontal = 0f, axisLastValueVertical = 0f, axisLastValueInteraction = 0f;
    /// <summary>
    /// An axis counts as pressed only when its absolute value exceeds this, so a magnitude of 0.1
    /// or less is treated as released.
    /// </summary>
    private float axisInputDetectionThreshold = 0.1f;

    //AREAS
    private RectTransform leftPlayerSwipeArea = null;
    private RectTransform rightPlayerSwipeArea = null;

    private RectTransform leftPlayerMoveArea = null;
    private RectTransform rightPlayerMoveArea = null;

    private RectTransform pauseButtonArea = null;

    private RectTransform noWorldInputAreaLeft = null;
    private RectTransform noWorldInputAreaRight = null;

    private RectTransform worldRotationSliderArea = null;

    private RectTransform skipDialogueRectTransform = null;

    private Camera UICamera;

    /// <summary>
    /// Receives real commands, both buffered and direct; the fake handler below is a separate
    /// channel reached only through DispatchFakeInput.
    /// </summary>
    private Action<InputCommand, object[]> onInputCommand = null;
    private Action<InputCommand, object[]> onFakeInputCommand = null;

    /// <summary>
    /// Only the getter and setter touch this; Update neither reads nor writes it.
    /// </summary>
    private bool movingInputDown;

    private WorldRotationSliderHandler worldRotationSliderHandler;

    /// <summary>
    /// Collects commands pushed during a frame and invokes them through onInputCommand when
    /// UpdateBuffer runs.
    /// </summary>
    private readonly InputBuffer inputBuffer = new InputBuffer();

    public void RegisterInputCommand(Action<InputCommand, object[]> onInputCommand)
    {
        this.onInputCommand = onInputCommand;
    }

    public void RegisterFakeInputCommand(Action<InputCommand, object[]> onInputCommand)
    {
        onFakeInputCommand = onInputCommand;
    }

    /// <summary>
    /// Forwards straight to the fake handler without buffering, and throws NullReferenceException
    /// if RegisterFakeInputCommand has not been called.
    /// </summary>
    public void DispatchFakeInput(InputCommand command, object[] argument)
    {
        onFakeInputCommand.Invoke(command, argument);
    }

    /// <summary>
    /// Expects eleven entries in fixed order: left and right swipe areas, left and right move
    /// areas, pause button, the two no-world-input areas, the rotation slider area, the UI camera,
    /// the slider handler and the skip-dialogue rectangle. A wrong type at any index throws
    /// InvalidCastException, and ComputeInputType dereferences these, so this must run before any
    /// mouse press.
    /// </summary>
    public void InitializeUIReferences(object[] parameters)
    {
        leftPlayerSwipeArea = (RectTransform)parameters[0];
        rightPlayerSwipeArea = (RectTransform)parameters[1];

        leftPlayerMoveArea = (RectTransform)parameters[2];
        rightPlayerMoveArea = (RectTransform)parameters[3];

        pauseButtonArea = (RectTransform)parameters[4];

        noWorldInputAreaLeft = (RectTransform)parameters[5];
        noWorldInputAreaRight = (RectTransform)parameters[6];

        worldRotationSliderArea = (RectTransform)parameters[7];

        UICamera = (Camera)parameters[8];

        worldRotationSliderHandler = (WorldRotationSliderHandler)parameters[9];

        skipDialogueRectTransform = (RectTransform)parameters[10];
    }

    public bool GetMovingInputDown()
    {
        return movingInputDown;
    }

    public void SetMovingInputDown(bool isMoving)
    {
        movingInputDown = isMoving;
    }

    public Direction GetMovingInputDirection()
    {
        return movingInputDirection;
    }

    public void SetMovingInputDirection(Direction direction)
    {
        movingInputDirection = direction;
    }

    /// <summary>
    /// Classifies a screen point by first match in priority order: an active slider drag beats
    /// everything, then pause, dialogue skip, the swipe areas (counted only while their objects are
    /// active in the hierarchy), the move areas, and finally the world. A point inside either
    /// no-world-input area that matched nothing earlier yields NONE.
    /// </summary>
    private InputType ComputeInputType(Vector2 mousePosition)
    {
        InputType inputType = InputType.NONE;

        if (worldRotationSliderHandler.BeingDragged)
        {
            inputType = InputType.WORLD_ROTATION;
        }
        else if (RectTransformUtility.RectangleContainsScreenPoint(pauseButtonArea, mousePosition, UICamera))
        {
            inputType = InputType.PAUSE;
        }
        else if (RectTransformUtility.RectangleContainsScreenPoint(skipDialogueRectTransform, mousePosition, UICamera))
        {
            inputType = InputType.DIALOGUE_SKIP;
        }
        else if ((RectTransformUtility.RectangleContainsScreenPoint(leftPlayerSwipeArea, mousePosition, UICamera) && leftPlayerSwipeArea.gameObject.activeInHierarchy) || (RectTransformUtility.RectangleContainsScreenPoint(rightPlayerSwipeArea, mousePosition, UICamera) && rightPlayerSwipeArea.gameObject.activeInHierarchy))
        {
            inputType = InputType.PLAYER_CLIMB;
        }
        else if (RectTransformUtility.RectangleContainsScreenPoint(leftPlayerMoveArea, mousePosition, UICamera) || RectTransformUtility.RectangleContainsScreenPoint(rightPlayerMoveArea, mousePosition, UICamera))
        {
            inputType = InputType.PLAYER_MOVE;
        }
        else if (!(RectTransformUtility.RectangleContainsScreenPoint(noWorldInputAreaLeft, mousePosition, UICamera) || RectTransformUtility.RectangleContainsScreenPoint(noWorldInputAreaRight, mousePosition, UICamera)))
        {
            inputType = InputType.GAME_WORLD;
        }

        return inputType;
    }

    private void Update()
    {
        // Buttons 0 and 1 are treated alike; inputDown is true only on the press frame, input on
        // every held frame including that one.
        bool inputDown = Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1);
        bool input = Input.GetMouseButton(0) || Input.GetMouseButton(1);

        mouseCurrentPosition = Input.mousePosition;

        // World point on the z = 0 plane under the cursor, computed every frame even when no
        // button is held.
        Vector2 mouseWorldPosition = GetWorldPositionOnPlane((Vector3)mouseCurrentPosition + new Vector3(0, 0, distanceToCamera), 0);

        InputType newInputType = InputType.NONE;

        if (input)
        {
            newInputType = ComputeInputType(Input.mousePosition);
        }

        // The raw mouse-down bypasses the buffer and reaches the callback at once; rotation and
        // pause are claimed here on the press frame so later held frames take the early path
        // below.
        if (inputDown)
        {
            onInputCommand.Invoke(InputCommand.TOUCH_MOUSE_DOWN, null);

            if (newInputType == InputType.WORLD_ROTATION)
            {
                ProcessWorldRotationInput();
            }
            else if (newInputType == InputType.PAUSE)
            {
                ProcessPauseInput();
            }
        }

        if (input)
        {
            //UPDATE INPUT STATE
            if (currentActiveCommand == InputType.WORLD_ROTATION || currentActiveCommand == InputType.PAUSE)
            {
                //PROCESS WORLD ROTATION WHEN SELECTED
                inputBuffer.UpdateBuffer(onInputCommand);

                return;
            }

            // Only the rotation and world types act on a held press; the climb, move and
            // dialogue-skip areas leave state untouched here.
            if (newInputType == InputType.WORLD_ROTATION)
            {
                ProcessWorldRotationInput();
            }
            else if (newInputType == InputType.GAME_WORLD)
            {
                ProcessGameWorldInput(mouseWorldPosition);
            }

            inputBuffer.UpdateBuffer(onInputCommand);

            // Returning while a button is held skips the keyboard axes entirely, so their last
            // values and per-frame flags are not updated during a mouse press.
            return;
        }
        else
        {
            // Release path for mouse-owned interactions: the routine reads currentActiveCommand
            // and currentMovingTower, so they are cleared only after it has pushed the finish
            // command.
            if (currentActiveCommand == InputType.GAME_WORLD || currentActiveCommand == InputType.WORLD_ROTATION || currentActiveCommand == InputType.PAUSE)
            {
                OnButtonReleaseRoutine();

                currentActiveCommand = InputType.NONE;
                currentMovingTower = null;
            }

        }

        playerMovedThisFrame = false;

        playerClimbedThisFrame = false;

        // Horizontal axis: its sign picks LEFT or RIGHT, and falling to the threshold or below
        // ends a keyboard move with MOVE_FINISH_PLAYER.
        float axisValue = Input.GetAxis("Horizontal");

        //CHEQUEO EL MOVIMIENTO DERECHO IZQUIERDO
        if (Mathf.Abs(axisValue) > axisInputDetectionThreshold)
        {
            ProcessPlayerMovementInput(axisValue);
        }
        else
        {

            if (currentActiveCommand == InputType.PLAYER_MOVE)
            {
                OnButtonReleaseRoutine();
                currentActiveCommand = InputType.NONE;
            }

        }

        //EVENT DOWN
        if (axisLastValueHorizontal == 0 && axisValue != 0)
        {
            inputBuffer.PushCommand(InputCommand.BUTTON_DOWN);
        }

        axisLastValueHorizontal = axisValue;


        //CHECK MOVIMIENTO ARRIBA ABAJO

        float climAxisValue = Input.GetAxis("Vertical");

        // Each frame the vertical axis exceeds the threshold pushes another CLIMB_START_PLAYER,
        // which refreshes its single buffer slot rather than adding a second one.
        if (Mathf.Abs(climAxisValue) > axisInputDetectionThreshold)
        {
            ProcessPlayerClimbInput();
        }


        //EVENT DOWN
        if (axisLastValueVertical == 0 && climAxisValue != 0)
        {
            inputBuffer.PushCommand(InputCommand.BUTTON_DOWN);
        }

        axisLastValueVertical = climAxisValue;
        inputBuffer.UpdateBuffer(onInputCommand);
    }

    /// <summary>
    /// Handles a held press over the world. The first frame decides what was grabbed: a Tower-layer
    /// collider with TowerBehaviour becomes the dragged tower, while a Tower-layer collider without
    /// it, or empty space, sets NONE. The Player layer is checked only when no tower was hit. Later
    /// frames with a tower send its drag delta.
    /// </summary>
    public void ProcessGameWorldInput(Vector2 worldPoint)
    {
        // A keyboard move or climb owns the input, so world presses are ignored until it ends.
        if (currentActiveCommand == InputType.PLAYER_CLIMB || currentActiveCommand == InputType.PLAYER_MOVE)
        {
            return;
        }

        if (currentMovingTower == null)
        {
            Collider2D collision = Physics2D.OverlapPoint(worldPoint, LayerMask.GetMask("Tower"));
            Collider2D playerCollision = Physics2D.OverlapPoint(worldPoint, LayerMask.GetMask("Player"));

            if (collision != null)
            {
                if (collision.GetComponent<TowerBehaviour>() != null)
                {
                    currentMovingTower = collision.gameObject;
                    currentActiveCommand = InputType.GAME_WORLD;
                    mouseLastPosition = worldPoint;
                }
                else
                {
                    currentActiveCommand = InputType.NONE;
                }
            }
            else if (playerCollision != null)
            {
                //CUANDO INTENTO MOVER AL PLAYER

                if (currentActiveCommand != InputType.GAME_WORLD)
                {
                    inputBuffer.PushCommand(InputCommand.PLAYER_PRESSED);
                    currentActiveCommand = InputType.GAME_WORLD;
                }


            }
            else
            {
                // Dragging off the player while held also lands here and resets to NONE, so the
                // later release pushes no PLAYER_RELEASED.
                currentActiveCommand = InputType.NONE;
                return;
            }

        }
        else if (currentMovingTower != null)
        {
            // Delta since the previous frame, not since the grab: moving from (1, 2) to (1.5, 2)
            // sends (0.5, 0), and the new point becomes the next reference.
            Vector2 worldDelta = worldPoint - mouseLastPosition;

            inputBuffer.PushCommand(InputCommand.MOVE_START_TOWER, new object[] { worldDelta, currentMovingTower.GetComponent<TowerBehaviour>() });

            mouseLastPosition = worldPoint;
        }
    }

    /// <summary>
    /// The first call of a keyboard move invokes MOVE_START_PLAYER directly and claims PLAYER_MOVE.
    /// While already moving, a direction differing from the stored movingInputDirection invokes
    /// MOVE_CHANGE_DIRECTION_PLAYER; both bypass the buffer.
    /// </summary>
    public void ProcessPlayerMovementInput(float axisValue)
    {

        if (!playerMovedThisFrame)
        {
            Direction newDirection = Direction.LEFT;

            if (axisValue > 0)
            {
                newDirection = Direction.RIGHT;
            }

            if (currentActiveCommand == InputType.PLAYER_MOVE)
            {

                // The stored direction is not changed here, so this fires on each frame the
                // mismatch persists until SetMovingInputDirection is called.
                if (movingInputDirection != newDirection)
                {
                    onInputCommand.Invoke(InputCommand.MOVE_CHANGE_DIRECTION_PLAYER, new object[] { newDirection });
                }

                playerMovedThisFrame = true;
            }
            else {
                playerMovedThisFrame = true;
                currentActiveCommand = InputType.PLAYER_MOVE;


                onInputCommand.Invoke(InputCommand.MOVE_START_PLAYER, new object[] { newDirection });

            }
        }
    }

    public void ProcessPlayerClimbInput()
    {
        if (!playerClimbedThisFrame)
        {
                Debug.Log("Generating CLimb an Desktop input");
                // Climbs carry no direction; the buffer's invoke rule holds CLIMB_START_PLAYER
                // back while a slider release or tower finish is still active.
                Direction climbDir = Direction.NONE;

                inputBuffer.PushCommand(InputCommand.CLIMB_START_PLAYER, new object[] { climbDir });

                playerClimbedThisFrame = true;
        }
    }

    /// <summary>
    /// Pushes WORLD_ROTATION_SLIDER_GRAB only when entering the rotation state, so repeated calls
    /// during a drag add nothing.
    /// </summary>
    private void ProcessWorldRotationInput()
    {
        if (currentActiveCommand != InputType.WORLD_ROTATION)
        {
            currentActiveCommand = InputType.WORLD_ROTATION;
            inputBuffer.PushCommand(InputCommand.WORLD_ROTATION_SLIDER_GRAB);
        }
    }

    /// <summary>
    /// Only marks the state; ON_PAUSE is pushed at release by OnButtonReleaseRoutine, wherever the
    /// cursor is by then.
    /// </summary>
    private void ProcessPauseInput()
    {
        currentActiveCommand = InputType.PAUSE;
    }

    /// <summary>
    /// A GAME_WORLD press without a grabbed tower can only have come from the player branch, so it
    /// ends with PLAYER_RELEASED.
    /// </summary>
    private void OnWorldMouseReleased()
    {

        if (currentMovingTower != null)
        {
            TowerBehaviour towerBehaviour = currentMovingTower.GetComponent<TowerBehaviour>();
            inputBuffer.PushCommand(InputCommand.MOVE_FINISH_TOWER, new object[] { towerBehaviour });

        }
        else
        {
            inputBuffer.PushCommand(InputCommand.PLAYER_RELEASED);
        }
    }

    /// <summary>
    /// Maps the owning interaction to its finish command; NONE, DIALOGUE_SKIP and any other type
    /// push nothing.
    /// </summary>
    public void OnButtonReleaseRoutine()
    {
        if (currentActiveCommand == InputType.PLAYER_MOVE)
        {
            inputBuffer.PushCommand(InputCommand.MOVE_FINISH_PLAYER);
        }
        else if (currentActiveCommand == InputType.PLAYER_CLIMB)
        {
            inputBuffer.PushCommand(InputCommand.CLIMB_FINISH_PLAYER);
        }
        else if (currentActiveCommand == InputType.GAME_WORLD)
        {
            OnWorldMouseReleased();
        }
        else if (currentActiveCommand == InputType.PAUSE)
        {
            inputBuffer.PushCommand(InputCommand.ON_PAUSE);
        }
        else if (currentActiveCommand == InputType.WORLD_ROTATION)
        {
            inputBuffer.PushCommand(InputCommand.WORLD_ROTATION_SLIDER_RELEASE);
        }

    }

    /// <summary>
    /// Returns the point where Camera.main's ray through the screen position meets the plane of
    /// constant z with normal along +z; Update keeps only x and y by assigning the result to a
    /// Vector2.
    /// </summary>
    public Vector3 GetWorldPositionOnPlane(Vector3 screenPosition, float z)
    {
        Ray ray = Camera.main.ScreenPointToRay(screenPosition);
        Plane xy = new Plane(Vector3.forward, new Vector3(0, 0, z));
        float distance;
        xy.Raycast(ray, out distance);
        return ray.GetPoint(distance);
    }
}
