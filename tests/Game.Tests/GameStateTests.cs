/*
 * Drives a started game scene through GameManager's state machine using simulated touches,
 * dispatched game events and stepped engine frames, then reads the current state's type name from
 * the private "stateMachine" field. Touch hands EngineHost a set of touches and steps two frames;
 * called with no arguments it lifts every finger, which is how each press is released. Dispatch
 * sends an event with an optional payload and steps one frame so listeners run before the next
 * assertion. Each test enters a state, leaves it back to GameIdleState, and ends by requiring the
 * inherited errors list to be empty.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using Xunit;

/// <summary>
/// GameManager's input filter and its state machine: each Game*State entered from the command or
/// event that leads to it, and left the way it is left.
/// </summary>
public class GameStateTests : EngineTest
{
    /// <summary>
    /// Returns only the state's type name, and the tests compare it with StartsWith, so they check
    /// which state is current without inspecting its fields.
    /// </summary>
    private static string GameState(GameSceneHarness game)
    {
        return Get<TetragonStateMachine<IGame>>(game.GameManager, "stateMachine").CurrentState.GetType().Name;
    }

    /// <summary>
    /// Every call runs two frames after setting touches, so assertions that follow see the input
    /// already handled.
    /// </summary>
    private static void Touch(params Touch[] touches)
    {
        EngineHost.SetTouches(touches);
        EngineHost.Frames(2);
    }

    /// <summary>
    /// The argument becomes the event's payload; one frame is stepped afterwards.
    /// </summary>
    private static void Dispatch(System.Enum gameEvent, object argument = null)
    {
        GameEventManager.Instance.DispatchEvent(gameEvent, argument);
        EngineHost.Frame();
    }

    [Fact]
    public void FilterDropsCommandsAndTouchesLeadToTheirStates()
    {
        GameSceneHarness game = GameSceneHarness.Start(Ambient.FRUITFUL_FOREST, 0);
        Touch arrow = GameSceneHarness.Finger(1, game.ScreenOf(game.ArrowRight));
        Touch pause = GameSceneHarness.Finger(2, game.ScreenOf(game.PauseButton));

        // SET replaces the filter, then ADD appends; the assertion shows the repeated
        // MOVE_START_PLAYER is not added twice, leaving [MOVE_START_PLAYER, ON_PAUSE] in that
        // order.
        Dispatch(InputEvent.SET_INPUT_FILTER, new[] { InputCommand.MOVE_START_PLAYER });
        Dispatch(InputEvent.ADD_TO_INPUT_FILTER, new[] { InputCommand.ON_PAUSE, InputCommand.MOVE_START_PLAYER });
        Assert.Equal(new[] { InputCommand.MOVE_START_PLAYER, InputCommand.ON_PAUSE }, game.GameManager.GetFilter());
        // With both commands filtered, an arrow press and a pause press, each released, leave the
        // game idle.
        Touch(arrow);
        Touch();
        Touch(pause);
        Touch();
        Assert.StartsWith("GameIdleState", GameState(game));

        // Removing MOVE_START_PLAYER leaves only ON_PAUSE, so the same arrow press now enters
        // GamePlayerActingState.
        Dispatch(InputEvent.REMOVE_FROM_INPUT_FILTER, new[] { InputCommand.MOVE_START_PLAYER });
        Assert.Equal(new[] { InputCommand.ON_PAUSE }, game.GameManager.GetFilter());
        Touch(arrow);
        Assert.StartsWith("GamePlayerActingState", GameState(game));
        Touch();
        // One simulated second after release lets the move end and the game return to idle.
        EngineHost.RunFor(1f);
        Assert.StartsWith("GameIdleState", GameState(game));

        // Finger 3 presses at world (1, -1) and moves up one unit while still down; that drag
        // enters GameTowerMovingState.
        Vector3 tower = new Vector3(1f, -1f, 0f);
        Touch(GameSceneHarness.Finger(3, game.ScreenOfWorld(tower)));
        Touch(GameSceneHarness.Finger(3, game.ScreenOfWorld(tower + Vector3.up)));
        Assert.StartsWith("GameTowerMovingState", GameState(game));
        Touch();

        // While the slider drag is open, a touch on the left arrow enters world rotation rather
        // than moving the player.
        game.SliderHandler.OnBeginDrag(new PointerEventData(null));
        Touch(GameSceneHarness.Finger(4, game.ScreenOf(game.ArrowLeft)));
        Assert.StartsWith("GameWorldRotatingState", GameState(game));
        game.SliderHandler.OnEndDrag(new PointerEventData(null));
        Touch();
        Assert.StartsWith("GameIdleState", GameState(game));

        // With an empty filter, pause goes through on release, not on press.
        Dispatch(InputEvent.SET_INPUT_FILTER, new InputCommand[0]);
        Touch(pause);
        Touch();
        Assert.StartsWith("GamePauseState", GameState(game));
        // ResumeGame returns to idle without a frame being stepped.
        game.GameManager.ResumeGame();
        Assert.StartsWith("GameIdleState", GameState(game));
        Assert.True(errors.Count == 0, string.Join("\n", errors));
    }

    [Fact]
    public void EventsLeadToTheDialogueCinematicWaitingNoInputTransitionAndRotationStates()
    {
        GameSceneHarness game = GameSceneHarness.Start(Ambient.FRUITFUL_FOREST, 0);
        // Counts these two events so the taps below can be checked.
        game.Events.Listen(DialogueEvents.DIALOGUE_ADVANCE, InputEvent.ANY_INPUT);
        Touch tap = GameSceneHarness.Finger(1, game.ScreenOfWorld(new Vector3(3f, 3f, 0f)));

        // Payload is the dialogue key, a colour and a flag.
        Dispatch(DialogueEvents.DIALOGUE_START, new object[] { "TESTING_DIALOGUE", Color.white, false });
        Assert.StartsWith("GameDialogueState", GameState(game));
        // A tap during dialogue produces exactly one DIALOGUE_ADVANCE.
        Touch(tap);
        Touch();
        Assert.Equal(1, game.Events.Count(DialogueEvents.DIALOGUE_ADVANCE));
        Dispatch(DialogueEvents.DIALOGUE_FINISH, "TESTING_DIALOGUE");
        Assert.StartsWith("GameIdleState", GameState(game));

        // The filter is set first so the assertions can show that waiting empties it and that
        // leaving the wait restores [TOUCH_MOUSE_DOWN].
        Dispatch(InputEvent.SET_INPUT_FILTER, new[] { InputCommand.TOUCH_MOUSE_DOWN });
        Dispatch(GameEvent.WAIT_FOR_ANY_INPUT);
        Assert.StartsWith("GameWaitingForAnyInputState", GameState(game));
        Assert.Empty(game.GameManager.GetFilter());
        // One tap fires ANY_INPUT once and ends the wait.
        Touch(tap);
        Touch();
        Assert.Equal(1, game.Events.Count(InputEvent.ANY_INPUT));
        Assert.StartsWith("GameIdleState", GameState(game));
        Assert.Equal(new[] { InputCommand.TOUCH_MOUSE_DOWN }, game.GameManager.GetFilter());
        // Clears the filter so it does not affect the states tested next.
        Dispatch(InputEvent.SET_INPUT_FILTER, new InputCommand[0]);

        // A director with an empty TimelineAsset; the event payload is the director followed by
        // three flags, and the state starts playing it.
        PlayableDirector director = new GameObject("Timeline").AddComponent<PlayableDirector>();
        director.playableAsset = ScriptableObject.CreateInstance<TimelineAsset>();
        Dispatch(CinematicEvent.START_CINEMATIC, new object[] { director, false, true, true });
        Assert.StartsWith("GameCinematicState", GameState(game));
        Assert.Equal(PlayState.Playing, director.state);
        Dispatch(CinematicEvent.END_CINEMATIC);
        Assert.StartsWith("GameIdleState", GameState(game));

        // READY_TO_INTERACT blocks input, and the filter then includes MOVE_START_TOWER.
        Dispatch(PortalEvent.READY_TO_INTERACT);
        Assert.StartsWith("GameNoInputState", GameState(game));
        Assert.Contains(InputCommand.MOVE_START_TOWER, game.GameManager.GetFilter());
        Dispatch(PlayerEvent.ENTER_PORTAL_ANIMATION_FINISHED);
        Assert.StartsWith("GameIdleState", GameState(game));

        Dispatch(GameEvent.ENTER_TRANSITION);
        Assert.StartsWith("GameTransitionState", GameState(game));
        // No state is asserted here; the next dispatch starts from whatever EXIT_TRANSITION
        // leaves.
        Dispatch(GameEvent.EXIT_TRANSITION);

        // Payload is a bool array and a flag; INVALID_ROTATION then sends the game back to idle.
        Dispatch(RotationEvent.READY_TO_ROTATE, new object[] { new[] { true, true }, false });
        Assert.StartsWith("GameWorldRotatingState", GameState(game));
        Dispatch(RotationEvent.INVALID_ROTATION);
        Assert.StartsWith("GameIdleState", GameState(game));
        Assert.True(errors.Count == 0, string.Join("\n", errors));
    }
}
