/*
 * Builds the first Fruitful Forest level with a rotation totem, two orientation signs, a
 * fixed-rotation lantern and two rotation filters, then drives the totem's slider with a simulated
 * finger and checks the resulting angles, world direction, event counts and state-machine state
 * names. Play must run first and the game must then run for a while so the player reaches the
 * totem before Grab. Grab, DragTo and Release then follow in that order, each advancing EngineHost
 * frames between steps. Dispose resets the static world matrix and the static last-used totem so
 * one test's rotation does not carry into the next.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

/// <summary>
/// World rotation in a running level (GameSceneHarness): the player walks into a RotationTotem's
/// area, PlayerLeverInteractState moves it to the anchor and sends READY_TO_INTERACT, the totem
/// answers READY_TO_ROTATE and UIManager opens the slider. A finger then drags the slider: the
/// EventSystem's drag calls go to WorldRotationSliderHandler (the test makes them as the EventSystem
/// would), and the touch itself goes through MobileInputManager, which gives the dragged slider
/// priority and sends WORLD_ROTATION_SLIDER_GRAB / _RELEASE.
/// </summary>
public class WorldRotationTests : EngineTest
{
    /// <summary>
    /// Set by Play; every helper below reads the harness through it, so none of them work before
    /// Play.
    /// </summary>
    private GameSceneHarness game;
    private RotationTotem totem;
    private WorldOrientationTrigger facingRight;
    private FixedRotationBehaviour fixedRotation;
    private TriggerRotationFilter filterDown, filterRight;
    /// <summary>
    /// Incremented by the listeners wired in Play; the first test zeroes the sign counters after
    /// the warm-up run so they count only what the rotation causes.
    /// </summary>
    private int rightEnter, rightExit, downEnter, downExit, filterDownEnter, filterDownExit, filterRightEnter;

    /// <summary>
    /// Handed to game.Events.Listen in Play; every event the tests count with game.Events.Count is
    /// in this list.
    /// </summary>
    private readonly Enum[] rotationEvents =
    {
        RotationEvent.READY_TO_ROTATE, RotationEvent.UNREADY_TO_ROTATE, RotationEvent.START_WORLD_ROTATION, RotationEvent.FINISH_WORLD_ROTATION,
        RotationEvent.CANCEL_WORLD_ROTATION, RotationEvent.FINISHED_WORLD_ROTATION, RotationEvent.WORLD_ROTATION_MATRIX_UPDATED,
        RotationEvent.FINISHED_POSITIONING_OBJECTS, RotationEvent.INVALID_ROTATION, RotationEvent.STOP_ROTATION
    };

    public override void Dispose()
    {
        // Both values are static and outlive this test instance, so they go back to the downward
        // world and no remembered totem.
        DirectionOperations.SetWorldRotationMatrix(DirectionOperations.DOWN_MATRIX);
        RotationTotem.lastInteractedInstance = null;
        base.Dispose();
    }


    /// <summary>A totem as the scene holds it: trigger circle, anchor, a Glow child with its tween (unless glow is false), the break animator.</summary>
    private static RotationTotem Totem(GameObject level, Vector3 position, bool rotate180, bool breakable, bool[] buttons, bool glow)
    {
        GameObject totemObject = GameSceneHarness.Child(level, "Totem", position);
        // Kept inactive while its children, fields and events are set, and switched on only at the
        // end once everything is in place.
        totemObject.SetActive(false);
        if (glow)
        {
            GameObject glowObject = GameSceneHarness.Child(totemObject, "Glow", position);
            glowObject.AddComponent<SpriteRenderer>();
            // The glow fades its _Color alpha from 0 to 1 over 0.2 seconds.
            PotaTween.Create(glowObject).SetAlpha(0f, 1f, "_Color").SetDuration(0.2f);
        }
        RotationTotem built = totemObject.AddComponent<RotationTotem>();
        // The circle collider and WorldOrientationTrigger are never added here, so they come with
        // RotationTotem; the trigger circle has a radius of 0.4.
        totemObject.GetComponent<CircleCollider2D>().isTrigger = true;
        totemObject.GetComponent<CircleCollider2D>().radius = 0.4f;
        built.playerInteractingAnchorPosition = GameSceneHarness.Child(totemObject, "Anchor", position).transform;
        built.ValidButons = buttons;
        totemObject.GetComponent<WorldOrientationTrigger>().onOrientationEnter = new UnityEngine.Events.UnityEvent();
        totemObject.GetComponent<WorldOrientationTrigger>().onOrientationExit = new UnityEngine.Events.UnityEvent();
        // Private fields written by name through the test base's Set helper.
        Set(built, "glowColor", Color.cyan);
        Set(built, "rotate180", rotate180);
        Set(built, "breakableTotem", breakable);
        // The tests later read this animator's "Break" flag through
        // GetComponentInChildren<Animator> to tell whether a breakable totem broke.
        Set(built, "breakableAnimator", GameSceneHarness.Child(totemObject, "Model", position).AddComponent<Animator>());
        totemObject.SetActive(true);
        return built;
    }

    /// <summary>A trigger zone around the fixed-rotation body that passes on only bodies turned like itself.</summary>
    private static TriggerRotationFilter Filter(GameObject level, string name, float z, Action enter, Action exit)
    {
        // Every filter zone sits on the lantern's spot (-1.5, 2) with a 2 by 2 box, so the lantern
        // is inside both from the start.
        GameObject zone = GameSceneHarness.Child(level, name, new Vector3(-1.5f, 2f, 0f));
        // FilterDown is unturned (0°) and FilterRight is turned 90°; the first test expects
        // FilterDown to be entered and exited once and FilterRight to be entered once.
        zone.transform.eulerAngles = new Vector3(0f, 0f, z);
        zone.AddComponent<BoxCollider2D>().isTrigger = true;
        zone.GetComponent<BoxCollider2D>().size = new Vector2(2f, 2f);
        TriggerRotationFilter filter = zone.AddComponent<TriggerRotationFilter>();
        // The listeners ignore the collider they are given and only bump the counters.
        filter.OnTriggerEnter2DEvent.AddListener(c => enter());
        filter.OnTriggerExit2DEvent.AddListener(c => exit());
        return filter;
    }

    /// <summary>Runs the first level with a totem at grid (1, 1), beside the player, a wall right of it (the floor once
    /// gravity turns right) and the objects that react to rotation.</summary>
    private void Play(bool rotate180 = false, bool breakable = false, bool[] buttons = null, bool glow = true)
    {
        // The callback runs for each level the harness builds; every level gets a floor from -4 to
        // 4, but the totem and the rotation props go only into the first scene.
        string first = AmbientsDataUtils.LoadAmbientsData(Ambient.FRUITFUL_FOREST).scenes[0].name;
        game = GameSceneHarness.Start(Ambient.FRUITFUL_FOREST, 0, level =>
        {
            GameSceneHarness.Floor(level, -4, 4);
            if (level.name != first)
            {
                return;
            }
            // This tower is the object the invalid-rotation test later finds by the name
            // "Tower2_1".
            GameSceneHarness.Tower(level, 2, 1, 4);
            // With no buttons given, both entries of ValidButons are true.
            totem = Totem(level, new Vector3(0.5f, 0.5f, 0f), rotate180, breakable, buttons ?? new[] { true, true }, glow);
            GameObject sign = GameSceneHarness.Child(level, "RightSign", new Vector3(-1f, 2f, 0f));
            facingRight = sign.AddComponent<WorldOrientationTrigger>();
            facingRight.Orientation = Direction.RIGHT;
            facingRight.onOrientationEnter = new UnityEngine.Events.UnityEvent();
            facingRight.onOrientationExit = new UnityEngine.Events.UnityEvent();
            facingRight.onOrientationEnter.AddListener(() => rightEnter++);
            facingRight.onOrientationExit.AddListener(() => rightExit++);
            // Placed at the same spot as RightSign, but its Orientation is left unset.
            WorldOrientationTrigger facingDown = GameSceneHarness.Child(level, "DownSign", new Vector3(-1f, 2f, 0f)).AddComponent<WorldOrientationTrigger>();
            facingDown.onOrientationEnter = new UnityEngine.Events.UnityEvent();
            facingDown.onOrientationExit = new UnityEngine.Events.UnityEvent();
            facingDown.onOrientationEnter.AddListener(() => downEnter++);
            facingDown.onOrientationExit.AddListener(() => downExit++);
            GameObject body = GameSceneHarness.Child(level, "Lantern", new Vector3(-1.5f, 2f, 0f));
            body.AddComponent<BoxCollider2D>().size = new Vector2(0.2f, 0.2f);
            body.AddComponent<Rigidbody2D>();
            fixedRotation = body.AddComponent<FixedRotationBehaviour>();
            filterDown = Filter(level, "FilterDown", 0f, () => filterDownEnter++, () => filterDownExit++);
            filterRight = Filter(level, "FilterRight", 90f, () => filterRightEnter++, () => { });
        });
        // Listening starts only after the level is running, so counts cover only what happens from
        // here on.
        game.Events.Listen(rotationEvents);
    }

    /// <summary>
    /// Turns a slider value into the screen point under the handle. The value becomes a fraction of
    /// the range, which becomes an x offset across the slider's rect. For example, with min -1 and
    /// max 1 a value of 0 gives a fraction of 0.5, the middle of the rect's width. The point is
    /// then projected through the UI camera.
    /// </summary>
    private PointerEventData Pointer(float value)
    {
        RectTransform area = (RectTransform)game.RotationSlider.transform;
        float fraction = Mathf.InverseLerp(game.RotationSlider.minValue, game.RotationSlider.maxValue, value);
        Vector3 local = new Vector3(area.rect.x + fraction * area.rect.width, 0f, 0f);
        return new PointerEventData(EventSystem.current)
        {
            position = game.UICamera.WorldToScreenPoint(area.TransformPoint(local)),
            pressEventCamera = game.UICamera
        };
    }

    /// <summary>A finger lands on the slider's handle and starts to drag it (the EventSystem's OnBeginDrag).</summary>
    private void Grab()
    {
        // Value 0 is where the handle rests before a drag.
        PointerEventData pointer = Pointer(0f);
        EngineHost.SetTouches(GameSceneHarness.Finger(1, pointer.position));
        // The touch exists for a frame before OnBeginDrag, the same order real input would give.
        EngineHost.Frame();
        game.SliderHandler.OnBeginDrag(pointer);
        EngineHost.SetTouches(new Touch { fingerId = 1, position = pointer.position, phase = TouchPhase.Moved });
        EngineHost.Frames(2);
    }

    /// <summary>The finger moves the slider to the value in steps, one frame each (the EventSystem's OnDrag).</summary>
    private void DragTo(float value, int steps = 6)
    {
        // The start is read once, so the steps run in even increments from it. With start 0, value
        // 1 and 6 steps the pointer goes to 1/6, 2/6 and so on up to 1.
        float start = game.RotationSlider.value;
        for (int i = 1; i <= steps; i++)
        {
            PointerEventData pointer = Pointer(Mathf.Lerp(start, value, (float)i / steps));
            game.SliderHandler.OnDrag(pointer);
            EngineHost.SetTouches(new Touch { fingerId = 1, position = pointer.position, phase = TouchPhase.Moved });
            EngineHost.Frame();
        }
    }

    /// <summary>The finger lifts: the EventSystem ends the drag, the touch is gone.</summary>
    private void Release(float settle = 1f)
    {
        // Ends the drag where the slider now is, lifts the finger, then lets the game run for
        // settle seconds so the snap or cancel can finish.
        game.SliderHandler.OnEndDrag(Pointer(game.RotationSlider.value));
        EngineHost.SetTouches();
        EngineHost.RunFor(settle);
    }

    private string GameState()
    {
        // Reads the game manager's private state machine through the test base's Get and returns
        // the type name of the current state.
        return Get<TetragonStateMachine<IGame>>(game.GameManager, "stateMachine").CurrentState.GetType().Name;
    }

    private string PlayerState()
    {
        return game.Player.GetStateMachine().CurrentState.GetType().Name;
    }

    /// <summary>The z angle to a tenth of a degree; the scene camera's is local (its parent turns 90° in portrait).</summary>
    private float Z(Transform transform)
    {
        // The angle is rounded to a tenth of a degree and wrapped: 84.96 becomes 849.6, then 850,
        // then 85.0, and 359.99 rounds to 360.0, which % 360 turns into 0.
        float z = transform == game.SceneCamera.transform ? transform.localEulerAngles.z : transform.eulerAngles.z;
        return Mathf.Round(z * 10f) / 10f % 360f;
    }

    [Fact]
    public void DraggingTheTotemSliderPastAQuarterTurnsTheWorld()
    {
        Play(breakable: true);
        EngineHost.RunFor(1f);
        // Any sign events fired while the player walked to the totem are discarded.
        rightEnter = rightExit = downEnter = downExit = 0;

        Assert.StartsWith("PlayerLeverInteractState", PlayerState());
        Assert.Equal(1, game.Events.Count(RotationEvent.READY_TO_ROTATE));
        Assert.True(game.RotationSlider.gameObject.activeInHierarchy);
        // A quarter-turn totem maps the slider to -1..1; the half-turn test expects -2..2.
        Assert.Equal(-1f, game.RotationSlider.minValue);
        Assert.Equal(1f, game.RotationSlider.maxValue);

        Grab();
        Assert.StartsWith("GameWorldRotatingState", GameState());
        Assert.StartsWith("PlayerRotatingWorldState", PlayerState());
        EngineHost.RunFor(0.5f);
        DragTo(1f);
        EngineHost.Frames(3);
        // Mid-drag the full value of 1 shows only 85°; the last 5° come after release.
        Assert.Equal(85f, Z(game.SceneCamera.transform));
        Assert.Equal(85f, Z(game.Player.transform));
        Assert.Equal(85f, Z(fixedRotation.transform));

        Release();
        Assert.Equal(1, game.Events.Count(RotationEvent.FINISH_WORLD_ROTATION));
        Assert.Equal(90f, Z(game.SceneCamera.transform));
        Assert.Equal(90f, Z(game.Player.transform));
        Assert.Equal(90f, Z(fixedRotation.transform));
        Assert.Equal(Direction.RIGHT, DirectionOperations.WorldDirection());
        Assert.Equal(Direction.RIGHT, game.Player.GetGravityDirection());
        Assert.Equal(1, game.Events.Count(RotationEvent.FINISHED_POSITIONING_OBJECTS));
        Assert.StartsWith("GameIdleState", GameState());
        Assert.False(game.RotationSlider.gameObject.activeInHierarchy);
        // The right-facing sign is entered once and the other sign is exited once.
        Assert.Equal((1, 0, 0, 1), (rightEnter, rightExit, downEnter, downExit));
        Assert.Equal((1, 1, 1), (filterDownEnter, filterDownExit, filterRightEnter));
        // Because the totem is breakable, a finished turn switches off its collider and sets
        // "Break".
        Assert.False(totem.GetComponent<Collider2D>().enabled);
        Assert.True(totem.GetComponentInChildren<Animator>().GetBool("Break"));
        Assert.Empty(errors);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void AHalfTotemTurnsTheWorldAroundAndStaysWhole(bool glow)
    {
        Play(rotate180: true, glow: glow);
        EngineHost.RunFor(1f);
        Assert.Equal(-2f, game.RotationSlider.minValue);
        Assert.Equal(2f, game.RotationSlider.maxValue);

        Grab();
        EngineHost.RunFor(0.5f);
        // Twelve steps across the wider range of -2..2; mid-drag the camera reads 190°, and after
        // the shorter 0.6 s settle it rests at 180°.
        DragTo(-2f, 12);
        EngineHost.Frames(3);
        Assert.Equal(190f, Z(game.SceneCamera.transform));
        Release(0.6f);

        Assert.Equal(180f, Z(game.SceneCamera.transform));
        Assert.Equal(180f, Z(fixedRotation.transform));
        Assert.Equal(Direction.UP, DirectionOperations.WorldDirection());
        // This totem is not breakable, so its collider stays on and "Break" stays unset.
        Assert.True(totem.GetComponent<Collider2D>().enabled);
        Assert.False(totem.GetComponentInChildren<Animator>().GetBool("Break"));
        Assert.Empty(errors);
    }

    [Fact]
    public void AShortDragCancelsAndTheTotemCanBeUsedAgain()
    {
        Play(breakable: true);
        EngineHost.RunFor(1f);
        Grab();
        EngineHost.RunFor(0.5f);
        DragTo(0.5f);
        EngineHost.Frames(3);
        // Half the range shows as 42.5° during the drag; after release the turn is cancelled, with
        // no matrix update, and everything returns to 0°.
        Assert.Equal(42.5f, Z(game.SceneCamera.transform));
        Release();

        Assert.Equal(1, game.Events.Count(RotationEvent.CANCEL_WORLD_ROTATION));
        Assert.Equal(0, game.Events.Count(RotationEvent.WORLD_ROTATION_MATRIX_UPDATED));
        Assert.Equal(0f, Z(game.SceneCamera.transform));
        Assert.Equal(0f, Z(game.Player.transform));
        Assert.Equal(0f, Z(fixedRotation.transform));
        Assert.Equal(Direction.DOWN, DirectionOperations.WorldDirection());
        Assert.Equal(1, game.Events.Count(RotationEvent.FINISHED_POSITIONING_OBJECTS));
        Assert.True(totem.GetComponent<Collider2D>().enabled);

        // The player drops back, lands (the clip's end event) and is at the totem again: it offers the
        // rotation again and a full drag turns the world.
        Assert.StartsWith("PlayerLandingState", PlayerState());
        game.Player.transform.Find("Model").gameObject.SendMessage("OnAnimationEvent", "AnimationEnded");
        EngineHost.RunFor(1f);
        Assert.Equal(2, game.Events.Count(RotationEvent.READY_TO_ROTATE));
        Grab();
        EngineHost.RunFor(0.5f);
        DragTo(-1f);
        Release();
        // Dragging to the other end, -1, turns the world to 270°, which is LEFT.
        Assert.Equal(270f, Z(game.SceneCamera.transform));
        Assert.Equal(Direction.LEFT, DirectionOperations.WorldDirection());
        Assert.False(totem.GetComponent<Collider2D>().enabled);
        Assert.Empty(errors);
    }

    [Fact]
    public void ATowerInThePlayersPlaceMakesTheRotationInvalid()
    {
        Play();
        EngineHost.RunFor(1f);
        Grab();
        EngineHost.RunFor(0.5f);
        DragTo(0.3f);
        // The tower is found by its name in the running scene and moved onto the player while the
        // slider is at 0.3.
        GameObject wall = game.CurrentScene.transform.Find("Tower2_1").gameObject;
        Vector3 wallPlace = wall.transform.position;
        wall.transform.position = game.Player.transform.position;
        EngineHost.Frames(3);

        Assert.Equal(1, game.Events.Count(RotationEvent.INVALID_ROTATION));
        Assert.StartsWith("GameIdleState", GameState());
        Assert.False(game.RotationSlider.gameObject.activeInHierarchy);
        // Releasing after the invalid rotation still produces the stop and the cancel checked
        // below.
        Release();
        Assert.Equal(Direction.DOWN, DirectionOperations.WorldDirection());

        // The player stops the rotation as a cancel does: world and player turn back, then the player leaves the
        // rotation; the tower holds it up at the totem.
        Assert.Equal(1, game.Events.Count(RotationEvent.STOP_ROTATION));
        Assert.Equal(1, game.Events.Count(RotationEvent.CANCEL_WORLD_ROTATION));
        Assert.Equal(0f, Z(game.SceneCamera.transform));
        Assert.Equal(0f, Z(game.Player.transform));
        Assert.StartsWith("PlayerLeverInteractState", PlayerState());
        Assert.True(game.Player.GetInputEnabled());

        // The tower goes back: the player drops to the floor, lands and turns at a touch of the arrow.
        wall.transform.position = wallPlace;
        // With the tower back in its place the player falls and is in the landing state half a
        // second later.
        EngineHost.RunFor(0.5f);
        Assert.StartsWith("PlayerLandingState", PlayerState());
        game.Player.transform.Find("Model").gameObject.SendMessage("OnAnimationEvent", "AnimationEnded");
        // The finger is put on the left arrow's screen point, which turns the player to face left.
        EngineHost.SetTouches(GameSceneHarness.Finger(1, game.ScreenOf(game.ArrowLeft)));
        EngineHost.RunFor(1f);
        Assert.StartsWith("PlayerTurningSideState", PlayerState());
        Assert.Equal(Direction.LEFT, game.Player.GetCurrentFacingDirection());
        Assert.Empty(errors);
    }
}
