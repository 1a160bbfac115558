/*
 * Holds the static rule tables that decide whether a command may enter the buffer and whether a
 * buffered command may fire. Each rule takes a dictionary of slots and checks whether certain
 * other commands are present and active in it. InputBuffer passes the current frame's pushes and
 * the persistent buffer to CheckPushInputRule, and the buffer to CheckInvokeInputRule; commands
 * without a rule always pass.
 */
using System.Collections.Generic;

public class InputBufferRules
{
    private delegate bool CheckInput(Dictionary<InputCommand, InputBuffer.InputBufferSlot> inputs);

    /// <summary>
    /// Holds back player and tower starts while a tower finish is still active in the buffer, and
    /// player starts also while a slider release is.
    /// </summary>
    private static readonly Dictionary<InputCommand, CheckInput> invokeRules = new Dictionary<InputCommand, CheckInput>(EnumComparer.INPUT_COMMAND)
    {
        {InputCommand.MOVE_START_PLAYER, CheckCanMoveStartPlayer },
        {InputCommand.CLIMB_START_PLAYER, CheckCanClimbStartPlayer },
        {InputCommand.MOVE_START_TOWER, CheckCanMoveStartTower },
    };

    /// <summary>
    /// Push rules judged against the persistent buffer.
    /// </summary>
    private static readonly Dictionary<InputCommand, CheckInput> bufferPushRules = new Dictionary<InputCommand, CheckInput>(EnumComparer.INPUT_COMMAND)
    {
        {InputCommand.MOVE_START_PLAYER, CheckCanPushMoveStartPlayer },
        { InputCommand.TOUCH_MOUSE_DOWN, CheckIsNotSkippingDialogue},
        { InputCommand.BUTTON_DOWN, CheckIsNotSkippingDialogue}
    };

    /// <summary>
    /// Push rules judged only against the current frame's pushes; consulted before bufferPushRules.
    /// </summary>
    private static readonly Dictionary<InputCommand, CheckInput> framePushRules = new Dictionary<InputCommand, CheckInput>()
    {
        { InputCommand.TOUCH_MOUSE_DOWN, CheckIsNotSkippingDialogue},
        { InputCommand.BUTTON_DOWN, CheckIsNotSkippingDialogue}
    };

    #region Check Rules Encapsulated

    private static bool CheckCanMoveStartTower(Dictionary<InputCommand, InputBuffer.InputBufferSlot> inputs)
    {
        bool canInvoke = true;

        canInvoke &= !CheckInputActive(inputs, InputCommand.MOVE_FINISH_TOWER);

        return canInvoke;
    }

    private static bool CheckCanMoveStartPlayer(Dictionary<InputCommand, InputBuffer.InputBufferSlot> inputs)
    {
        bool canInvoke = true;

        canInvoke &= !CheckInputActive(inputs, InputCommand.WORLD_ROTATION_SLIDER_RELEASE);
        canInvoke &= !CheckInputActive(inputs, InputCommand.MOVE_FINISH_TOWER);
        return canInvoke;
    }

    /// <summary>
    /// Refuses a new MOVE_START_PLAYER while an earlier one or a direction change is still
    /// buffered, so a repeat cannot restart the existing slot's lifetime.
    /// </summary>
    private static bool CheckCanPushMoveStartPlayer(Dictionary<InputCommand, InputBuffer.InputBufferSlot> inputs)
    {
        bool canInvoke = true;

        canInvoke &= !CheckInputActive(inputs, InputCommand.MOVE_FINISH_TOWER);
        canInvoke &= !CheckInputActive(inputs, InputCommand.MOVE_CHANGE_DIRECTION_PLAYER);
        canInvoke &= !CheckInputActive(inputs, InputCommand.MOVE_START_PLAYER);

        return canInvoke;
    }

    private static bool CheckCanClimbStartPlayer(Dictionary<InputCommand, InputBuffer.InputBufferSlot> inputs)
    {
        bool canInvoke = true;

        canInvoke &= !CheckInputActive(inputs, InputCommand.WORLD_ROTATION_SLIDER_RELEASE);
        canInvoke &= !CheckInputActive(inputs, InputCommand.MOVE_FINISH_TOWER);

        return canInvoke;
    }

    /// <summary>
    /// Drops a mouse-down or button-down pushed in the same frame as an active SKIP_PRESSED.
    /// </summary>
    private static bool CheckIsNotSkippingDialogue(Dictionary<InputCommand, InputBuffer.InputBufferSlot> inputs)
    {
        bool canInvoke = true;

        canInvoke &= !CheckInputActive(inputs, InputCommand.SKIP_PRESSED);

        return canInvoke;
    }
    #endregion
    /// <summary>
    /// A missing key and an inactive slot both count as not active.
    /// </summary>
    private static bool CheckInputActive(Dictionary<InputCommand, InputBuffer.InputBufferSlot> inputs, InputCommand input)
    {
        if (inputs.ContainsKey(input))
        {
            return inputs[input].active;
        }

        return false;
    }

    /// <summary>
    /// When a command has a frame rule, that result is final and any buffer rule for the same
    /// command is never reached.
    /// </summary>
    public static bool CheckPushInputRule(InputCommand input, Dictionary<InputCommand, InputBuffer.InputBufferSlot> currentFrameBuffer, Dictionary<InputCommand, InputBuffer.InputBufferSlot> currentBuffer)
    {
        //CHECK FRAME INSTANT RULES
        if (framePushRules.ContainsKey(input))
        {
            bool result = framePushRules[input](currentFrameBuffer);

            return result;
        }


        if (bufferPushRules.ContainsKey(input))
        {
            bool result = bufferPushRules[input](currentBuffer);
            return result;
        }

        return true;
    }

    /// <summary>
    /// Returns true for commands without an invoke rule, so they fire as soon as their delay
    /// reaches zero.
    /// </summary>
    public static bool CheckInvokeInputRule(InputCommand input, Dictionary<InputCommand, InputBuffer.InputBufferSlot> currentBuffer)
    {
        if (invokeRules.ContainsKey(input))
        {
            return invokeRules[input](currentBuffer);
        }

        return true;
    }
}
