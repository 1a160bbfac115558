using UnityEngine;

[ExecuteInEditMode]
public class DebugSceneRenderer : MonoBehaviour
{
    [Header("Scene References")]
    public LevelSnapshot levelSnapshot;
    public Transform focus;
    public bool nothing;

    [Header("[1] FLASH SCREEN, [2] FOG COLOR 1, [3] FOG COLOR 2, [4] GLOBAL COLOR 3")]
    [Header("[Q] RORATE CLOCKWISE - [W] ROTATE ANTICLOCKWISE")]
    [Header("[A] ZOOM - [S] RESET ZOOM - [D] MOVE TO TARGET - [F] FOCUS TARGET")]
    [Header("[Z] SHAKE CAMERA")]
    [Header("[I] BACKGROUND FADE IN - [O] BACKGROUND FADE OUT")]
    [Space(10)]
    public Color FogColor1 = Color.white;
    public Color FogColor2 = Color.white;
    public Color FogColor3 = Color.white;
    /// <summary>
    /// Last rotation sign, −1 or +1, kept so the argument-less StartWorldRotationCallback can read
    /// it.
    /// </summary>
    int direction;

    /// <summary>
    /// Starts at the enum's default (zero) value and is changed only by UpdateGravityDirection.
    /// </summary>
    Direction currentGravityDirection;

    void Start()
    {
    }
    void Update()
    {
        if (Input.GetKeyUp(KeyCode.Alpha1))
        {
            Debug.Log("Flashing screen");
        }
        if (Input.GetKeyUp(KeyCode.Alpha2))
        {
            Debug.Log("Gloal color 1");
        }
        if (Input.GetKeyUp(KeyCode.Alpha3))
        {
            Debug.Log("Gloal color 2");
        }
        // Keys 1 to 3 are separate ifs, but 4 heads the else-if chain. So Q through O are ignored
        // in a frame where 4 is also released, and at most one of them acts per frame.
        if (Input.GetKeyUp(KeyCode.Alpha4))
        {
            Debug.Log("Gloal color 3");
        }
        else if (Input.GetKeyUp(KeyCode.Q))
        {
            RotateWorld(-1);
        }
        else if (Input.GetKeyUp(KeyCode.W))
        {
            RotateWorld(+1);
        }
        else if (Input.GetKeyUp(KeyCode.A))
        {
            Debug.Log("Zooming in");
        }
        else if (Input.GetKeyUp(KeyCode.S))
        {
            Debug.Log("Reseting zoom");
        }
        else if (Input.GetKeyUp(KeyCode.D))
        {
            Debug.Log("Following target");
        }
        else if (Input.GetKeyUp(KeyCode.F))
        {
            Debug.Log("Focusing");
        }
        else if (Input.GetKeyUp(KeyCode.Z))
        {
            Debug.Log("Shaking screen");
        }
        else if (Input.GetKeyUp(KeyCode.I))
        {
            Debug.Log("Fading in LevelSnapshot");
            levelSnapshot.FadeIn();
        }
        else if (Input.GetKeyUp(KeyCode.O))
        {
            Debug.Log("Fading out LevelSnapshot");
            levelSnapshot.FadeOut();
        }
    }

    void RotateWorld(int direction)
    {
        this.direction = direction;
        // Negative is logged as clockwise, matching Q; the sign itself is what
        // UpdateGravityDirection reads.
        if (direction < 0)
        {
            Debug.Log("Rotating clockwise");
        }
        else
        {
            Debug.Log("Rotating anticlockwise");
        }
        // FindObjectOfType returns null when no active PlayerController exists, and the call on it
        // then throws; when the callback runs is up to the PlayerController.
        FindObjectOfType<PlayerController>().OnMessage(TetragonMessage.CreateMessage(TetragonMessageType.START_WORLD_ROTATION, StartWorldRotationCallback));
    }

    public void RotateWorld(Direction dir)
    {
        // RIGHT maps to +1; every other Direction, including UP and DOWN, maps to −1.
        RotateWorld(dir == Direction.RIGHT ? 1 : -1);
    }

    void StartWorldRotationCallback()
    {
        // Gravity is turned before it is sent, so the player receives the post-rotation direction.
        UpdateGravityDirection();
        FindObjectOfType<PlayerController>().SetGravityDirection(currentGravityDirection);
    }

    void UpdateGravityDirection()
    {
        // A negative sign cycles DOWN→LEFT→UP→RIGHT→DOWN and a positive one runs the reverse, so
        // two Q presses from DOWN give LEFT, then UP. Any value outside these four cases is left
        // unchanged.
        switch (currentGravityDirection)
        {
            case Direction.DOWN:

                currentGravityDirection = (direction < 0 ? Direction.LEFT : Direction.RIGHT);

                break;

            case Direction.UP:

                currentGravityDirection = (direction < 0 ? Direction.RIGHT : Direction.LEFT);

                break;

            case Direction.LEFT:

                currentGravityDirection = (direction < 0 ? Direction.UP : Direction.DOWN);

                break;

            case Direction.RIGHT:

                currentGravityDirection = (direction < 0 ? Direction.DOWN : Direction.UP);

                break;
        }
    }

    void OnRotationFinished()
    {
        Debug.Log("OnRotationFinished");
        // Sends STOP_WORLD_ROTATION with neither callback nor payload.
        FindObjectOfType<PlayerController>().OnMessage(TetragonMessage.CreateMessage(TetragonMessageType.STOP_WORLD_ROTATION));
    }

    void OnUpdateRotation(float rotation)
    {
        // Looks the PlayerController up again on every call and forwards the value unchanged.
        FindObjectOfType<PlayerController>().UpdateRotation(rotation);
    }
}
