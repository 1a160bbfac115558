/*
 * Turns each frame's touches into game input commands, with a held left mouse button standing in
 * as a single touch. Update classifies each touch by the UI area it falls in, routes it through
 * ProcessTouch to a handler, and the handler queues commands in an InputBuffer and records which
 * finger owns the action. DetectActionRelease queues the matching finish command once the owning
 * finger is gone. When no touch exists, NoTouchDetectedRoutine finishes whatever action was
 * active. currentActiveCommand acts as a single lock between move, climb, world and rotation
 * input, and InitializeUIReferences must run before the first Update because classification reads
 * those areas.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using EventSystems = UnityEngine.EventSystems;
using UnityEngine.UI;

public class MobileInputManager : MonoBehaviour,IInputManager
{
    private int playerSwipeThreshold = 50;
    /// <summary>
    /// 300 ms that a move touch must be held before crossing to the other move area counts as a
    /// direction change.
    /// </summary>
    private TimeSpan playerHoldThreshold = new TimeSpan(0, 0, 0, 0, 300);
    /// <summary>
    /// Added as the z of the screen position before it is turned into a ray in
    /// ProcessGameWorldInput.
    /// </summary>
    private float distanceToCamera = 13f;

    private readonly InputBuffer inputBuffer = new InputBuffer();

    /// <summary>
    /// Stamped when a move starts and compared against playerHoldThreshold on later frames.
    /// </summary>
    private DateTime timePlayerTouched = DateTime.MinValue;

    /// <summary>
    /// The action that currently holds input; handlers check it to refuse competing actions, and it
    /// returns to NONE on release or when all fingers lift.
    /// </summary>
    private InputType currentActiveCommand = InputType.NONE;

    /// <summary>
    /// Cleared at the top of every Update, so at most one move touch acts per frame.
    /// </summary>
    private bool playerMovedThisFrame;

    /// <summary>
    /// Set on climb start and cleared only in NoTouchDetectedRoutine, so another climb cannot start
    /// until every finger has been lifted.
    /// </summary>
    private bool playerClimbPressed;

    private Vector2 touchLastPosition;

    /// <summary>
    /// Non-null while a tower is being dragged; this switches ProcessGameWorldInput from picking to
    /// dragging.
    /// </summary>
    private GameObject currentMovingTower;

    /// <summary>
    /// Receives buffered commands when UpdateBuffer runs at the end of Update.
    /// </summary>
    private Action<InputCommand, object[]> onInputCommand;
    /// <summary>
    /// Receives DispatchFakeInput calls directly, outside the buffer.
    /// </summary>
    private Action<InputCommand, object[]> onFakeInputCommand;

    private bool movingInputDown;
    private Direction movingInputDirection = Direction.RIGHT;

    private Vector2 mouseLastPosition = Vector2.zero;

    /// <summary>
    /// Snapshot of Input.touches from the end of the previous Update, read by CheckForNewTouches.
    /// </summary>
    private List<Touch> lastTouches = new List<Touch>();

    /// <summary>
    /// fingerId -1 marks a free slot; the four slots below hold the finger that owns each action
    /// and are compared by fingerId only.
    /// </summary>
    private Touch defaultNoneTouch = new Touch() { fingerId = -1 };
    private Touch worldTouch = new Touch() { fingerId = -1 };
    private Touch rotationTouch = new Touch() { fingerId = -1 };
    private Touch moveTouch = new Touch() { fingerId = -1 };
    private Touch climbTouch = new Touch() { fingerId = -1 };

    #region UIReferences
    private RectTransform leftPlayerSwipeArea;
    private RectTransform rightPlayerSwipeArea;
    private RectTransform leftPlayerMoveArea;
    private RectTransform rightPlayerMoveArea;
    private RectTransform pauseButtonArea;
    private RectTransform noWorldInputAreaLeft;
    private RectTransform noWorldInputAreaRight;
    private RectTransform worldRotationSliderArea;
    private WorldRotationSliderHandler worldRotationSliderHandler;
    private RectTransform skipDialogueRectTransform;
    private Camera UICamera;
    #endregion
    
    public void RegisterInputCommand(Action<InputCommand, object[]> onInputCommand)
    {
        this.onInputCommand = onInputCommand;
    }

    public void RegisterFakeInputCommand(Action<InputCommand, object[]> onInputCommand)
    {
        this.onFakeInputCommand = onInputCommand;
    }

    public void DispatchFakeInput(InputCommand command, object[] argument)
    {
        // A callback must have been registered first, otherwise invoking the null delegate throws.
        onFakeInputCommand.Invoke(command, argument);
    }

    /// <summary>
    /// Positions are fixed: 0–7 are areas, 8 is the UI camera, 9 the slider handler and 10 the skip
    /// area. A wrong type at any index throws InvalidCastException.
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
        return this.movingInputDown;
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

    private void DetectNewTouchs()
    {
        // TOUCH_MOUSE_DOWN is queued once, on the frame the mouse button goes down or a finger id
        // absent last frame appears.
        bool mouseClick = Input.GetMouseButtonDown(0) || CheckForNewTouches();

        if (mouseClick)
        {
            this.inputBuffer.PushCommand(InputCommand.TOUCH_MOUSE_DOWN, null);
        }
    }

    /// <summary>
    /// Real touches win. The synthetic mouse touch, with fingerId 100, is used only when there are
    /// none and the button is held. mouseLastPosition updates every frame, so a mouse moving from
    /// (200,300) to (210,300) has deltaPosition (10,0).
    /// </summary>
    private Touch[] CreateTouchArray()
    {
        Touch mouseTouch = new Touch();
        mouseTouch.fingerId = 100;
        mouseTouch.position = Input.mousePosition;
        mouseTouch.deltaPosition = (Vector2) Input.mousePosition - mouseLastPosition;
        mouseLastPosition = Input.mousePosition;

        Touch[] newTouches = Input.touches;
        if (newTouches.Length == 0 && Input.GetMouseButton(0))
        {
            newTouches = new Touch[1];
            newTouches[0] = mouseTouch;
        }

        return newTouches;
    }
    
    /// <summary>
    /// Returns one InputType per touch at the same index. Checks run in priority order, so a slider
    /// drag overrides everything else, and a touch inside a no-world area that matches nothing
    /// earlier becomes NONE.
    /// </summary>
    private InputType[] CreateInputArray(Touch[] newTouches)
    {
        InputType[] touchesDetected = new InputType[newTouches.Length];

        for(int i = 0; i < newTouches.Length; ++i)
        {
            Vector2 touchScreenPosition = new Vector3(newTouches[i].position.x, newTouches[i].position.y, -4f);

            if (worldRotationSliderHandler.BeingDragged)
            {
                touchesDetected[i] = InputType.WORLD_ROTATION;
            }
            else if (RectTransformUtility.RectangleContainsScreenPoint(pauseButtonArea, touchScreenPosition, UICamera))
            {
                touchesDetected[i] = InputType.PAUSE;
            }
            else if(RectTransformUtility.RectangleContainsScreenPoint(skipDialogueRectTransform, touchScreenPosition, UICamera))
            {
                touchesDetected[i] = InputType.DIALOGUE_SKIP;
            }
            else if ((RectTransformUtility.RectangleContainsScreenPoint(leftPlayerSwipeArea, touchScreenPosition, UICamera) && leftPlayerSwipeArea.gameObject.activeInHierarchy)
                        || (RectTransformUtility.RectangleContainsScreenPoint(rightPlayerSwipeArea, touchScreenPosition, UICamera) && rightPlayerSwipeArea.gameObject.activeInHierarchy))
            {
                touchesDetected[i] = InputType.PLAYER_CLIMB;
            }
            else if (RectTransformUtility.RectangleContainsScreenPoint(leftPlayerMoveArea, touchScreenPosition, UICamera) ||
                     RectTransformUtility.RectangleContainsScreenPoint(rightPlayerMoveArea, touchScreenPosition, UICamera))
            {
                touchesDetected[i] = InputType.PLAYER_MOVE;
            }
            else if (!RectTransformUtility.RectangleContainsScreenPoint(noWorldInputAreaLeft, touchScreenPosition, UICamera)
                     && !RectTransformUtility.RectangleContainsScreenPoint(noWorldInputAreaRight, touchScreenPosition, UICamera))
            {
                touchesDetected[i] = InputType.GAME_WORLD;
            }
            else
            {
                touchesDetected[i] = InputType.NONE;
            } 
        }

        return touchesDetected;
    }

    private void Update()
    {
        this.playerMovedThisFrame = false;
       
        // Must run before lastTouches is overwritten at the end of Update, since new fingers are
        // found by comparing against it.
        DetectNewTouchs();
        
        Touch[] newTouches = CreateTouchArray();

        InputType[] touchesDetected = CreateInputArray(newTouches);

        if (newTouches.Length > 0)
        {
            // While rotation is active, touches are not routed, but release detection still runs
            // so lifting the slider finger ends rotation.
            if(currentActiveCommand != InputType.WORLD_ROTATION)
            {
                for (int i = 0; i < newTouches.Length; ++i)
                {
                    this.ProcessTouch(newTouches[i], touchesDetected[i]);
                }
            }
           
            DetectActionRelease(newTouches);
        }
        else
        {
            // The finish command must be queued before currentActiveCommand is cleared, because
            // NoTouchDetectedRoutine chooses it from that value.
            this.NoTouchDetectedRoutine();

            currentActiveCommand = InputType.NONE;
            currentMovingTower = null;
        }

        // Flushes after every push of this frame so the callback sees them in order.
        this.inputBuffer.UpdateBuffer(this.onInputCommand);
        
        // Uses Input.touches rather than newTouches, so the synthetic mouse touch is never
        // recorded; mouse presses are caught by GetMouseButtonDown instead.
        lastTouches = Input.touches.ToList<Touch>(); 
    }

    /// <summary>
    /// A tracked fingerId missing from this frame's touches means that finger was lifted.
    /// </summary>
    private void DetectActionRelease(Touch[] newTouches)
    {
        bool worldTouchIsPresent = false;
        bool rotationActionIsPresent = false;
        bool moveActionIsPresent = false;
        bool climbActionIsPresent = false;

        for (int i = 0; i < newTouches.Length; i++)
        {
            if (newTouches[i].fingerId.Equals(this.worldTouch.fingerId))
            {
                worldTouchIsPresent = true;
            }

            if (newTouches[i].fingerId.Equals(this.rotationTouch.fingerId))
            {
                rotationActionIsPresent = true;
            }

            if (newTouches[i].fingerId.Equals(this.moveTouch.fingerId))
            {
                moveActionIsPresent = true;
            }

            if (newTouches[i].fingerId.Equals(this.climbTouch.fingerId))
            {
                climbActionIsPresent = true;
            }
        }

        // Each action ends when its tracked finger is no longer present; the slot, and the action
        // if it is still the active one, are then cleared so the finish command is queued once.
        if (!rotationActionIsPresent && this.rotationTouch.fingerId != this.defaultNoneTouch.fingerId)
        {
            this.inputBuffer.PushCommand(InputCommand.WORLD_ROTATION_SLIDER_RELEASE, null);
            this.rotationTouch = defaultNoneTouch; 
            this.EndActiveCommand(InputType.WORLD_ROTATION);
        }

        if (!worldTouchIsPresent && this.worldTouch.fingerId != this.defaultNoneTouch.fingerId)
        {
            this.OnWorldTouchReleased();
            // Cleared after OnWorldTouchReleased, which reads the tower to choose between
            // MOVE_FINISH_TOWER and PLAYER_RELEASED.
            this.currentMovingTower = null;
            this.EndActiveCommand(InputType.GAME_WORLD);
        }

        if (!moveActionIsPresent && this.moveTouch.fingerId != this.defaultNoneTouch.fingerId)
        {
            this.inputBuffer.PushCommand(InputCommand.MOVE_FINISH_PLAYER, null);
            this.moveTouch = this.defaultNoneTouch;
            this.EndActiveCommand(InputType.PLAYER_MOVE);
        }

        if (!climbActionIsPresent && this.climbTouch.fingerId != this.defaultNoneTouch.fingerId)
        {
            this.inputBuffer.PushCommand(InputCommand.CLIMB_FINISH_PLAYER, null);
            this.climbTouch = this.defaultNoneTouch;
            this.EndActiveCommand(InputType.PLAYER_CLIMB);
        }
    }

    private void ProcessPlayerMoveTouch(Touch touch)
    {
        // Refused while a world interaction is active or another move touch already acted this
        // frame.
        if (!this.playerMovedThisFrame && currentActiveCommand != InputType.GAME_WORLD)
        {
            Direction _moveDirection = Direction.NONE;

            // The right area is tested first, so a point lying in both counts as RIGHT.
            if (RectTransformUtility.RectangleContainsScreenPoint(rightPlayerMoveArea, touch.position, UICamera))
            {
                _moveDirection = Direction.RIGHT;
            }
            else if (RectTransformUtility.RectangleContainsScreenPoint(leftPlayerMoveArea, touch.position, UICamera))
            {
                _moveDirection = Direction.LEFT;
            }
            else
            {
                return;
            }
            
            // The first frame of a move queues MOVE_START_PLAYER with the direction, stamps the
            // time and claims the finger.
            if (this.currentActiveCommand != InputType.PLAYER_MOVE)
            {
                this.playerMovedThisFrame = true;

                this.currentActiveCommand = InputType.PLAYER_MOVE;

                this.timePlayerTouched = System.DateTime.Now;

                this.inputBuffer.PushCommand(InputCommand.MOVE_START_PLAYER, new object[] { _moveDirection });
                this.moveTouch = touch;
            }
            else if (System.DateTime.Now - this.timePlayerTouched >= this.playerHoldThreshold)
            {
                if (movingInputDirection != _moveDirection)
                {
                    this.movingInputDirection = _moveDirection;
                    this.inputBuffer.PushCommand(InputCommand.MOVE_CHANGE_DIRECTION_PLAYER, new object[] { _moveDirection });
                    this.moveTouch = touch;
                }

                // Set even when the direction is unchanged, so no other move touch acts this
                // frame.
                this.playerMovedThisFrame = true;
            }
        }
    }

    private void ProcessPlayerClimbInput(Touch touch)
    {
        if (!this.playerClimbPressed && currentActiveCommand != InputType.GAME_WORLD)
        {
            // LEFT unless the point lies in the right swipe area.
            Direction _climbDirection = Direction.LEFT;
            if (RectTransformUtility.RectangleContainsScreenPoint(rightPlayerSwipeArea, touch.position, UICamera))
            {
                _climbDirection = Direction.RIGHT;
            }

            this.inputBuffer.PushCommand(InputCommand.CLIMB_START_PLAYER, new object[] { _climbDirection });
            this.climbTouch = touch;
            this.currentActiveCommand = InputType.PLAYER_CLIMB;
            this.playerClimbPressed = true;
        }
    }

    private void ProcessGameWorldInput(Touch touch)
    {
        // World input is ignored while the player is moving or climbing.
        if (this.currentActiveCommand != InputType.PLAYER_MOVE && currentActiveCommand != InputType.PLAYER_CLIMB)
        {
            // Projects the screen point onto the z = 0 plane to get a world position for the
            // physics queries.
            Vector2 touchWorldPos = GetWorldPositionOnPlane((Vector3)touch.position + new Vector3(0, 0, distanceToCamera), 0.0f);

            if (this.currentMovingTower == null)
            {
                // Both layers are queried, but a tower hit takes precedence over the player or
                // speech bubble.
                var collider = Physics2D.OverlapPoint(touchWorldPos, LayerMask.GetMask("Tower"));
                var playerCollider = Physics2D.OverlapPoint(touchWorldPos, LayerMask.GetMask("Player", "SpeechBubble"));

                if (collider != null)
                {
                    if (collider.GetComponent<TowerBehaviour>() != null)
                    {
                        this.currentMovingTower = collider.gameObject;
                        this.currentActiveCommand = InputType.GAME_WORLD;
                        this.touchLastPosition = touchWorldPos;
                    }
                    else
                    {
                        // A hit on the Tower layer without a TowerBehaviour frees the lock instead
                        // of starting a drag.
                        this.currentActiveCommand = InputType.NONE;
                    }
                }
                else if (playerCollider != null)
                {
                    // The guard makes PLAYER_PRESSED fire once per hold, not every frame; the
                    // pressing finger owns the release.
                    if (this.currentActiveCommand != InputType.GAME_WORLD)
                    {
                        this.currentActiveCommand = InputType.GAME_WORLD;
                        this.inputBuffer.PushCommand(InputCommand.PLAYER_PRESSED, null);
                        this.worldTouch = touch;
                    }
                }
                else
                {
                    this.currentActiveCommand = InputType.NONE;
                }
            }
            else if (this.currentMovingTower != null)
            {
                // Queued every frame of the drag with the world-space step since the last frame.
                // For example, from (1.0, 2.0) to (1.5, 2.0) the step is (0.5, 0).
                this.inputBuffer.PushCommand(InputCommand.MOVE_START_TOWER, new object[] { (touchWorldPos - touchLastPosition), this.currentMovingTower.GetComponent<TowerBehaviour>() });

                // The drag's finger is claimed on its second frame, and only if the slot is free,
                // so a later finger cannot take over the release.
                if(worldTouch.fingerId == defaultNoneTouch.fingerId)
                {
                    worldTouch = touch;
                }

                this.touchLastPosition = touchWorldPos;
            }
        }
    }

    /// <summary>
    /// Routes one classified touch to its handler.
    /// </summary>
    public void ProcessTouch(Touch touch, InputType inputType)
    {
        if (inputType == InputType.PLAYER_MOVE)
        {
           ProcessPlayerMoveTouch(touch);
        }
        else if (inputType == InputType.PLAYER_CLIMB)
        {
            ProcessPlayerClimbInput(touch); 
        }
        else if (inputType == InputType.GAME_WORLD)
        {
            ProcessGameWorldInput(touch);
        }
        else if (inputType == InputType.PAUSE)
        {
            // Pause is only latched here; ON_PAUSE is queued by NoTouchDetectedRoutine once every
            // finger lifts, and only if no other action took over.
            if (this.currentActiveCommand == InputType.NONE)
            {
                this.currentActiveCommand = InputType.PAUSE;
            }
        }
        else if(inputType == InputType.DIALOGUE_SKIP)
        {
            // Queued on every frame that a touch lies in the skip area.
            this.inputBuffer.PushCommand(InputCommand.SKIP_PRESSED, null);
        }
        else if(inputType == InputType.WORLD_ROTATION)
        {
            // The grab is queued once per drag; the finger is kept for release detection.
            if (this.currentActiveCommand != InputType.WORLD_ROTATION)
            {
                this.currentActiveCommand = InputType.WORLD_ROTATION;
                this.inputBuffer.PushCommand(InputCommand.WORLD_ROTATION_SLIDER_GRAB, null);
                this.rotationTouch = touch;
            }
        }
    }

    /// <summary>
    /// Casts a ray from the main camera through the screen point and returns where it meets the
    /// plane parallel to XY at depth z.
    /// </summary>
    public Vector3 GetWorldPositionOnPlane(Vector3 screenPosition, float z)
    {
        Ray ray = Camera.main.ScreenPointToRay(screenPosition);
        Plane xy = new Plane(Vector3.forward, new Vector3(0, 0, z));
        float distance;
        xy.Raycast(ray, out distance);
        return ray.GetPoint(distance);
    }

    /// <summary>
    /// Frees the world slot, then queues the finish command matching what the touch was doing:
    /// dropping a tower or releasing the player.
    /// </summary>
    private void OnWorldTouchReleased()
    {
        worldTouch = defaultNoneTouch;

        if (this.currentMovingTower != null)
        {
            var towerBehaviour = this.currentMovingTower.GetComponent<TowerBehaviour>();

            this.inputBuffer.PushCommand(InputCommand.MOVE_FINISH_TOWER, new object[] { towerBehaviour });
        }
        else
        {
            this.inputBuffer.PushCommand(InputCommand.PLAYER_RELEASED, null);
        }
    }

    /// <summary>
    /// Clears the lock only if the ended action still holds it, so a stale finger's release cannot
    /// cancel a different active action.
    /// </summary>
    private void EndActiveCommand(InputType inputType)
    {
        if (this.currentActiveCommand == inputType)
        {
            this.currentActiveCommand = InputType.NONE;
        }
    }

    /// <summary>
    /// Ends the active action after every finger has lifted and re-arms climbing.
    /// </summary>
    public void NoTouchDetectedRoutine()
    {
        this.playerClimbPressed = false;

        if (this.currentActiveCommand == InputType.PLAYER_MOVE)
        {
            this.inputBuffer.PushCommand(InputCommand.MOVE_FINISH_PLAYER, null);
        }
        else if (this.currentActiveCommand == InputType.PLAYER_CLIMB)
        {
            this.inputBuffer.PushCommand(InputCommand.CLIMB_FINISH_PLAYER, null);
        }
        else if (this.currentActiveCommand == InputType.GAME_WORLD)
        {
            this.OnWorldTouchReleased();
        }
        else if (this.currentActiveCommand == InputType.PAUSE)
        {
            this.inputBuffer.PushCommand(InputCommand.ON_PAUSE, null);
        }
        else if (this.currentActiveCommand == InputType.WORLD_ROTATION)
        {            
            this.inputBuffer.PushCommand(InputCommand.WORLD_ROTATION_SLIDER_RELEASE, null);
        }
    }

    /// <summary>
    /// True if any current fingerId was absent last frame. For example, last frame {0} and now {0,
    /// 1} gives true.
    /// </summary>
    public bool CheckForNewTouches()
    {
        for (int i = 0; i < Input.touches.Length; i++)
        {
            bool isNewTouch = true;

            for (int j = 0; j < lastTouches.Count; j++)
            {
                if (Input.touches[i].fingerId == lastTouches[j].fingerId)
                {
                    isNewTouch = false;
                }
            }

            if (isNewTouch)
            {
                return true;
            }
        }
        return false;
    }

    private void OnGUI()
    {
    }

    private void DrawQuad(Rect position, Color color)
    {
        // Each call creates a new 1×1 texture and assigns it to the shared GUI.skin box style,
        // which affects every later box drawn with that skin.
        var texture = new Texture2D(1, 1);
        texture.SetPixel(0, 0, color);
        texture.Apply();
        GUI.skin.box.normal.background = texture;
        GUI.Box(position, GUIContent.none);
    }

    private void DrawQuad(Rect position, Sprite sprite)
    {
        GUI.skin.box.normal.background = sprite.texture;
        GUI.Box(position, GUIContent.none);
    }

    /// <summary>
    /// Samples 8 points evenly spaced on a circle of radius radius + radiusVariance (angles 0°,
    /// 45°, …, 315°) and returns true on the first point inside the rect. The center itself is not
    /// sampled unless the radius is 0.
    /// </summary>
    private bool CheckTouchCollisionAgainstRectTransform(RectTransform rectTransform, Touch touch, Camera uICamera)
    {
        int polygonNoSides = 8;
        float radius = touch.radius + touch.radiusVariance;
        Vector2 center = touch.position;

        bool detectedInside = false;

        for (int i = 0; i < polygonNoSides; ++i)
        {
            float angle = Mathf.PI * 2 * ((float)i / polygonNoSides);
            Vector2 positionToCheck = center + new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)) * radius;

            detectedInside = RectTransformUtility.RectangleContainsScreenPoint(rectTransform, positionToCheck, uICamera);

            if (detectedInside)
            {
                return true;
            }
        }

        return false;
    }
}
