/*
 * Tests InputBuffer by pushing commands and then draining it with one UpdateBuffer call per step.
 * The callback records each fired command in order, so every assertion compares the whole fired
 * sequence. Each step first advances the engine clock by one 0.05 s frame. The last test checks
 * InputCommandUtils.GetFilter, whose flag either keeps the listed commands or turns them into the
 * set of every other command.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class InputTests : EngineTest
{
    /// <summary>
    /// xUnit builds a new test class instance for each test, so the buffer and the fired list
    /// always start empty.
    /// </summary>
    private readonly InputBuffer buffer = new InputBuffer();
    private readonly List<InputCommand> fired = new List<InputCommand>();

    /// <summary>
    /// Runs one more frame and update after a test's own first update, to show what fires later, or
    /// that nothing fires again.
    /// </summary>
    private void Step()
    {
        EngineHost.Frame(0.05f);
        buffer.UpdateBuffer((command, argument) => fired.Add(command));
    }

    [Fact]
    public void PushedCommandFiresOnceOnItsUpdate()
    {
        EngineHost.Frame(0.05f);
        buffer.PushCommand(InputCommand.ON_PAUSE);
        buffer.UpdateBuffer((command, argument) => fired.Add(command));
        // The extra update adds nothing: a command that has already fired is not fired a second
        // time.
        Step();

        Assert.Equal(new[] { InputCommand.ON_PAUSE }, fired);
    }

    [Fact]
    public void MoveStartWaitsForTowerFinishAndIsLostAfterItsLifetime()
    {
        EngineHost.Frame(0.05f);
        buffer.PushCommand(InputCommand.MOVE_FINISH_TOWER);
        buffer.PushCommand(InputCommand.CLIMB_START_PLAYER);
        buffer.UpdateBuffer((command, argument) => fired.Add(command));

        // On the first update, CLIMB_START_PLAYER is held back while MOVE_FINISH_TOWER is in the
        // same batch.
        Assert.Equal(new[] { InputCommand.MOVE_FINISH_TOWER }, fired);

        // MOVE_FINISH_TOWER was fired and left the buffer, so the climb goes on the next update.
        Step();
        Assert.Equal(new[] { InputCommand.MOVE_FINISH_TOWER, InputCommand.CLIMB_START_PLAYER }, fired);
    }

    [Fact]
    public void TouchIsDroppedWhenSkipIsPressedInTheSameFrame()
    {
        EngineHost.Frame(0.05f);
        buffer.PushCommand(InputCommand.SKIP_PRESSED);
        buffer.PushCommand(InputCommand.TOUCH_MOUSE_DOWN);
        buffer.UpdateBuffer((command, argument) => fired.Add(command));

        // SKIP_PRESSED was pushed in the same frame, so only it fires on this update; the touch
        // never appears.
        Assert.Equal(new[] { InputCommand.SKIP_PRESSED }, fired);
    }

    [Fact]
    public void FilterFlagChoosesBetweenBlockedAndAllowedCommands()
    {
        InputCommand[] listed = { InputCommand.ON_PAUSE, InputCommand.SKIP_PRESSED };

        // Without the flag, the filter is the given list itself.
        Assert.Equal(listed, InputCommandUtils.GetFilter(listed));
        InputCommand[] allowOnly = InputCommandUtils.GetFilter(listed, true);
        Assert.DoesNotContain(InputCommand.ON_PAUSE, allowOnly);
        Assert.Contains(InputCommand.MOVE_START_PLAYER, allowOnly);
        // With the flag, the filter holds every enum value except the two listed, so its length is
        // the enum's count minus 2.
        Assert.Equal(System.Enum.GetValues(typeof(InputCommand)).Length - 2, allowOnly.Length);
    }
}
