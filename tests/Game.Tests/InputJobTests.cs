/*
 * Feeds touches, mouse presses and axis values through EngineHost, then advances frames or
 * simulated time, and checks the game state, the player's state, the player's position and the
 * payloads of events recorded by game.Events. Each test holds a finger or key for a stretch of
 * time, releases it and waits for the resulting action to finish before the next input, because
 * later inputs depend on the game being idle again. Some tests keep one finger down throughout to
 * show that lifting a different finger still ends its own action.
 */
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

/// <summary>
/// Input from the engine's touches, mouse and axes through TetragonInput's manager (areas handed
/// over by UIManager.Start), its InputBuffer and GameManager's filter into the game states.
/// </summary>
public class InputJobTests : EngineTest
{
    /// <summary>
    /// Same lookup as the game-state helper: the private "stateMachine" field's current state name,
    /// matched by prefix.
    /// </summary>
    private static string GameState(GameSceneHarness game)
    {
        return Get<TetragonStateMachine<IGame>>(game.GameManager, "stateMachine").CurrentState.GetType().Name;
    }

    /// <summary>
    /// The player's own state machine, checked separately from the game's.
    /// </summary>
    private static string PlayerState(GameSceneHarness game)
    {
        return game.Player.GetStateMachine().CurrentState.GetType().Name;
    }

    /// <summary>
    /// Two frames per call, as in the state tests; no arguments lifts every finger.
    /// </summary>
    private static void Touch(params Touch[] touches)
    {
        EngineHost.SetTouches(touches);
        EngineHost.Frames(2);
    }

    [Fact]
    public void ArrowTouchesAndTheMouseMoveThePlayer()
    {
        GameSceneHarness game = GameSceneHarness.Start(Ambient.FRUITFUL_FOREST, 0);
        game.Events.Listen(InputEvent.PLAYER_MOVE_START, InputEvent.PLAYER_MOVE_FINISH);

        // Holding the right arrow for half a second puts both the game and the player into their
        // moving states.
        EngineHost.SetTouches(GameSceneHarness.Finger(1, game.ScreenOf(game.ArrowRight)));
        EngineHost.RunFor(0.5f);
        Assert.StartsWith("GamePlayerActingState", GameState(game));
        Assert.StartsWith("PlayerRunningState", PlayerState(game));
        EngineHost.SetTouches();
        EngineHost.RunFor(1f);
        Assert.StartsWith("GameIdleState", GameState(game));
        // After release and one second, the player has moved exactly one unit to x = 1, within two
        // decimals.
        Assert.Equal(1f, game.Player.transform.position.x, 2);

        // A mouse press on the left arrow is handled like a touch and turns the player to face
        // left.
        EngineHost.SetMouse(game.ScreenOf(game.ArrowLeft), true);
        EngineHost.Frames(2);
        Assert.Equal(Direction.LEFT, game.Player.GetCurrentFacingDirection());
        EngineHost.SetMouse(game.ScreenOf(game.ArrowLeft), false);
        EngineHost.Frames(2);

        // Only InputEvent payloads are kept: each move start carries its direction and each finish
        // carries null, in press order.
        Assert.Equal(new object[] { Direction.RIGHT, null, Direction.LEFT, null },
            game.Events.Received.FindAll(e => e.Key is InputEvent).ConvertAll(e => e.Value));
        Assert.True(errors.Count == 0, string.Join("\n", errors));
    }

    [Fact]
    public void KeyboardAxesMoveThePlayerThroughTheDesktopManager()
    {
        // The extra arguments to Start, null and true, put the scene on the keyboard-axis path
        // this test exercises.
        GameSceneHarness game = GameSceneHarness.Start(Ambient.FRUITFUL_FOREST, 0, null, true);
        game.Events.Listen(InputEvent.PLAYER_MOVE_START, InputEvent.PLAYER_MOVE_FINISH);

        // Horizontal axis at 1 for half a second, then 0, gives one start, one finish and a
        // one-unit move, as with the arrow touch.
        EngineHost.SetAxis("Horizontal", 1f);
        EngineHost.RunFor(0.5f);
        Assert.StartsWith("PlayerRunningState", PlayerState(game));
        EngineHost.SetAxis("Horizontal", 0f);
        EngineHost.RunFor(1f);

        Assert.StartsWith("GameIdleState", GameState(game));
        Assert.Equal(1f, game.Player.transform.position.x, 2);
        Assert.Equal(1, game.Events.Count(InputEvent.PLAYER_MOVE_START));
        Assert.Equal(1, game.Events.Count(InputEvent.PLAYER_MOVE_FINISH));
        Assert.True(errors.Count == 0, string.Join("\n", errors));
    }

    [Fact]
    public void EachAreaGivesItsCommand()
    {
        GameSceneHarness game = GameSceneHarness.Start(Ambient.FRUITFUL_FOREST, 0);
        game.Events.Listen(SpeechBubbleEvent.START_DIALOGUE, InputEvent.WORLD_ROTATION_SLIDER_GRAB, RotationEvent.CANCEL_WORLD_ROTATION, DialogueEvents.DIALOGUE_SKIP);

        // Tapping the player.
        Touch(GameSceneHarness.Finger(1, game.ScreenOfWorld(game.Player.transform.position + new Vector3(0f, 0.25f, 0f))));
        // A tap 0.25 units above the player's position opens START_DIALOGUE.
        Touch();
        Assert.Equal(1, game.Events.Count(SpeechBubbleEvent.START_DIALOGUE));

        // Dragging a tower, then letting go.
        Vector3 tower = new Vector3(1f, -1f, 0f);
        Touch(GameSceneHarness.Finger(1, game.ScreenOfWorld(tower)));
        Touch(GameSceneHarness.Finger(1, game.ScreenOfWorld(tower + Vector3.up)));
        Assert.StartsWith("GameTowerMovingState", GameState(game));
        Touch();
        Assert.StartsWith("GameIdleState", GameState(game));

        // The rotation slider: while it is dragged every touch is rotation.
        game.SliderHandler.OnBeginDrag(new PointerEventData(null));
        Touch(GameSceneHarness.Finger(2, game.ScreenOf(game.ArrowRight)));
        Assert.StartsWith("GameWorldRotatingState", GameState(game));
        game.SliderHandler.OnEndDrag(new PointerEventData(null));
        Touch();
        Assert.Equal(1, game.Events.Count(RotationEvent.CANCEL_WORLD_ROTATION));
        Assert.StartsWith("GameIdleState", GameState(game));

        // Skip is pressed at once; pause only on release.
        GameEventManager.Instance.DispatchEvent(DialogueEvents.DIALOGUE_START, new object[] { "TESTING_DIALOGUE", Color.white, false });
        EngineHost.SetTouches(GameSceneHarness.Finger(3, game.ScreenOf(game.Skip)));
        // Only one frame is stepped while the finger is still on Skip, so the count shows skip
        // fires on press.
        EngineHost.Frame();
        Assert.Equal(1, game.Events.Count(DialogueEvents.DIALOGUE_SKIP));
        Touch();
        GameEventManager.Instance.DispatchEvent(DialogueEvents.DIALOGUE_FINISH, "TESTING_DIALOGUE");
        // Pause is still idle while pressed and becomes GamePauseState only after the lift.
        Touch(GameSceneHarness.Finger(4, game.ScreenOf(game.PauseButton)));
        Assert.StartsWith("GameIdleState", GameState(game));
        Touch();
        Assert.StartsWith("GamePauseState", GameState(game));
        Assert.True(errors.Count == 0, string.Join("\n", errors));
    }

    [Fact]
    public void AFingerLiftedWhileAnotherStaysDownEndsItsActionForTheNextPress()
    {
        GameSceneHarness game = GameSceneHarness.Start(Ambient.FRUITFUL_FOREST, 0);
        game.Events.Listen(InputEvent.PLAYER_MOVE_START, SpeechBubbleEvent.START_DIALOGUE);
        // Finger 9 stays on NoWorldLeft for the whole test, so each other finger is lifted while
        // another touch remains.
        Touch hold = GameSceneHarness.Finger(9, game.ScreenOf(game.NoWorldLeft));
        Touch right = GameSceneHarness.Finger(1, game.ScreenOf(game.ArrowRight));
        Vector3 tower = new Vector3(-1.5f, -1f, 0f);

        // The slider finger lifts: an arrow moves the player; the arrow lifts: it moves again.
        game.SliderHandler.OnBeginDrag(new PointerEventData(null));
        // The arrow press during the slider drag does not count as a move, so the loop's first
        // press makes the count 1.
        Touch(right, hold);
        game.SliderHandler.OnEndDrag(new PointerEventData(null));
        Touch(hold);
        EngineHost.RunFor(1f);
        // Each further press of the right arrow adds exactly one PLAYER_MOVE_START, showing the
        // earlier lift ended its action.
        for (int press = 1; press <= 2; press++)
        {
            Touch(right, hold);
            Assert.Equal(press, game.Events.Count(InputEvent.PLAYER_MOVE_START));
            Touch(hold);
            EngineHost.RunFor(1f);
        }

        // The tower finger lifts: the player can be tapped; the climb finger lifts: pause can be
        // pressed.
        Touch(GameSceneHarness.Finger(3, game.ScreenOfWorld(tower)), hold);
        Touch(GameSceneHarness.Finger(3, game.ScreenOfWorld(tower + Vector3.up)), hold);
        Assert.StartsWith("GameTowerMovingState", GameState(game));
        Touch(hold);
        EngineHost.RunFor(1f);
        Touch(GameSceneHarness.Finger(4, game.ScreenOfWorld(game.Player.transform.position + new Vector3(0f, 0.25f, 0f))), hold);
        Touch(hold);
        Assert.Equal(1, game.Events.Count(SpeechBubbleEvent.START_DIALOGUE));
        // Grants the super jump so the swipe area accepts a climb.
        game.Level.GetSuperJumpPower();
        Touch(GameSceneHarness.Finger(2, game.ScreenOf(game.SwipeLeft)), hold);
        Touch(hold);
        // Pause is reached only once every finger, including finger 9, is lifted.
        Touch(GameSceneHarness.Finger(5, game.ScreenOf(game.PauseButton)), hold);
        Touch();
        Assert.StartsWith("GamePauseState", GameState(game));
        Assert.True(errors.Count == 0, string.Join("\n", errors));
    }

    [Fact]
    public void DirectionChangesOnlyAfterTheHoldThresholdAndSwipesClimbOnlyWithSuperJump()
    {
        GameSceneHarness game = GameSceneHarness.Start(Ambient.FRUITFUL_FOREST, 0);
        game.Events.Listen(InputEvent.PLAYER_CHANGE_DIRECTION, InputEvent.PLAYER_CLIMB_EDGE);

        // Switching the same finger from right to left right away does not change direction.
        Touch(GameSceneHarness.Finger(1, game.ScreenOf(game.ArrowRight)));
        Touch(GameSceneHarness.Finger(1, game.ScreenOf(game.ArrowLeft)));
        Assert.Equal(0, game.Events.Count(InputEvent.PLAYER_CHANGE_DIRECTION));
        // The wait is Thread.Sleep rather than EngineHost.RunFor, so the 310 ms pass in wall-clock
        // time before the left arrow is pressed again.
        Thread.Sleep(310);
        Touch(GameSceneHarness.Finger(1, game.ScreenOf(game.ArrowLeft)));
        Assert.Equal(Direction.LEFT, game.Events.Received.Find(e => EnumUtils.IsEquals(e.Key, InputEvent.PLAYER_CHANGE_DIRECTION)).Value);
        Touch();
        EngineHost.RunFor(1f);

        // Without super jump the swipe object is inactive and a swipe produces no climb.
        Touch(GameSceneHarness.Finger(2, game.ScreenOf(game.SwipeLeft)));
        Touch();
        Assert.False(game.SwipeLeft.gameObject.activeSelf);
        Assert.Equal(0, game.Events.Count(InputEvent.PLAYER_CLIMB_EDGE));

        // GetSuperJumpPower activates the swipe area; a swipe then climbs left and enters
        // GamePlayerActingState.
        game.Level.GetSuperJumpPower();
        Assert.True(game.SwipeLeft.gameObject.activeSelf);
        Touch(GameSceneHarness.Finger(3, game.ScreenOf(game.SwipeLeft)));
        Assert.Equal(Direction.LEFT, game.Events.Received.Find(e => EnumUtils.IsEquals(e.Key, InputEvent.PLAYER_CLIMB_EDGE)).Value);
        Assert.StartsWith("GamePlayerActingState", GameState(game));
        Assert.True(errors.Count == 0, string.Join("\n", errors));
    }
}
