/*
 * Buffers commands so they can be held back, retried for a short time or dropped according to
 * InputBufferRules. Producers call PushCommand during a frame, then one UpdateBuffer call filters
 * those pushes through the push rules, ages and expires stored slots, and stores the accepted
 * pushes. It then invokes each stored command whose delay has run out and whose invoke rule
 * passes, removing it once fired. A blocked command waits its configured delay and retries until
 * its lifetime expires, and each command has one slot, so a repeat push replaces its argument and
 * restarts its lifetime.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
public class InputBuffer
{

    private const float DEFAULT_TIME_IN_BUFFER = 0.2f;
    private const float DEFAULT_DELAY_TIME = 0f;

    /// <summary>
    /// Seconds a command may stay buffered; commands not listed get DEFAULT_TIME_IN_BUFFER (0.2) in
    /// the constructor.
    /// </summary>
    private readonly Dictionary<InputCommand, float> inputTotalLifeTime = new Dictionary<InputCommand, float>(EnumComparer.INPUT_COMMAND) {
    {InputCommand.TOUCH_MOUSE_DOWN, 0.1f },
    {InputCommand.BUTTON_DOWN, 0.1f },
    {InputCommand.MOVE_START_PLAYER, 0.3f },
    {InputCommand.MOVE_CHANGE_DIRECTION_PLAYER, 0.15f },
    {InputCommand.CLIMB_START_PLAYER, 0.15f }
};

    /// <summary>
    /// Seconds a blocked command waits before its invoke rule is tried again. With
    /// MOVE_START_PLAYER at 0.2 s delay and 0.3 s lifetime, a block on the first frame gives one
    /// retry near 0.2 s; a second block would wait until 0.4 s, after it has expired.
    /// </summary>
    private readonly Dictionary<InputCommand, float> inputDelayTime = new Dictionary<InputCommand, float>(EnumComparer.INPUT_COMMAND) {
    { InputCommand.MOVE_START_PLAYER,   DEFAULT_TIME_IN_BUFFER},
    { InputCommand.MOVE_CHANGE_DIRECTION_PLAYER, 0.1f }
};

    /// <summary>
    /// Persistent slot per command; slots of removed commands stay here marked inactive, which the
    /// rules read as not active.
    /// </summary>
    private readonly Dictionary<InputCommand, InputBufferSlot> buffer = new Dictionary<InputCommand, InputBufferSlot>(EnumComparer.INPUT_COMMAND);

    private Dictionary<InputCommand, InputBufferSlot> frameInputInfo = new Dictionary<InputCommand, InputBufferSlot>(EnumComparer.INPUT_COMMAND);
    /// <summary>
    /// Commands eligible for invocation, without duplicates, in the order they were first added.
    /// </summary>
    private readonly List<InputCommand> bufferActiveCommands = new List<InputCommand>();
    /// <summary>
    /// frameInputBuffer and its info hold the raw pushes of this frame, frameInput and its info
    /// those that passed the push rules; all four are cleared at the end of UpdateBuffer.
    /// </summary>
    private List<InputCommand> frameInput = new List<InputCommand>();
    private List<InputCommand> frameInputBuffer = new List<InputCommand>();
    private Dictionary<InputCommand, InputBufferSlot> frameInputBufferInfo = new Dictionary<InputCommand, InputBufferSlot>(EnumComparer.INPUT_COMMAND);
    private List<InputCommand> commandsFired = new List<InputCommand>();

    /// <summary>
    /// Fills both timing tables for every InputCommand value so later lookups by command never miss
    /// a key.
    /// </summary>
    public InputBuffer()
    {
        //SET LIFE TIME DEFAULTS
        foreach (InputCommand enumValue in Enum.GetValues(typeof(InputCommand)))
        {
            if (!inputTotalLifeTime.ContainsKey(enumValue))
            {
                inputTotalLifeTime[enumValue] = DEFAULT_TIME_IN_BUFFER;
            }

            if (!inputDelayTime.ContainsKey(enumValue))
            {
                inputDelayTime[enumValue] = DEFAULT_DELAY_TIME;
            }
        }

        //REGISTER CHECK INVOKE RULES
        InputBufferRules.CheckInvokeInputRule(InputCommand.MOVE_START_PLAYER, buffer);
    }

    /// <summary>
    /// PUSHES AN INPUT TO CURRENT BUFFER
    /// </summary>
    public void PushCommand(InputCommand command, object[] inputArgument = null)
    {
        //PUSH INPUT TO FRAME
        frameInputBuffer.Add(command);

        //SET FRAME INFO OF COMMAND
        frameInputBufferInfo[command] = new InputBufferSlot
        {
            lifeTime = 0f,
            active = true,
            argument = inputArgument,
            delayTime = 0f
        };
    }

    /// <summary>
    /// SHOULD BE CALLED TO VALIDATE COMMANDS AND INVOKE THEM
    /// </summary>
    public void UpdateBuffer(Action<InputCommand, object[]> onInputCommand)
    {
        ValidatePushInputs();

        // Aging runs before new inputs are stored, so a fresh command starts at lifetime 0 and can
        // be invoked in the same frame it was pushed.
        UpdateBufferTime();

        UpdateBufferInputs();

        InvokeCommands(onInputCommand);

        //CLEAR STUFF
        frameInputBuffer.Clear();
        // A push rejected by its rule is discarded by this clearing rather than retried on a later
        // frame.
        frameInput.Clear();
        frameInputInfo.Clear();
        frameInputBufferInfo.Clear();
    }

    private void ValidatePushInputs()
    {
        int frameCommandCount = frameInputBuffer.Count;

        // A command pushed twice in one frame appears twice in the list but carries the last
        // pushed argument both times.
        for (int i = 0; i < frameCommandCount; i++)
        {
            InputCommand command = frameInputBuffer[i];

            //EVALUATE COMMAND AGAINST FRAME UPDATE RULES DEPENDING ON STATE (PLAYER MOVING, PLAYER CLIMBING ETC);
            if (InputBufferRules.CheckPushInputRule(command, frameInputBufferInfo, buffer))
            {
                frameInput.Add(command);
                frameInputInfo[command] = new InputBufferSlot
                {
                    lifeTime = 0f,
                    active = true,
                    argument = frameInputBufferInfo[command].argument,
                    delayTime = 0f
                };
            }
        }
    }

    /// <summary>
    /// Fired commands are collected and removed after the loop because the foreach cannot remove
    /// from the list it walks; until then they still count as active for the rule checks of later
    /// commands in the same pass.
    /// </summary>
    private void InvokeCommands(Action<InputCommand, object[]> onInputCommand)
    {
        //CLEAR COMMAND FIRED
        commandsFired.Clear();

        //CHECK DEALAY TIMES OF COMMANDS
        foreach (InputCommand command in bufferActiveCommands)
        {
            if (buffer[command].delayTime > 0)
            {
                continue;
            }

            //EVALUATE COMMAND AGAINST INVOKE RULES DEPENDING ON STATE (PLAYER MOVING, PLAYER CLIMBING ETC);
            if (InputBufferRules.CheckInvokeInputRule(command, buffer))
            {
                //INVOKE COMMAND
                onInputCommand(command, buffer[command].argument);

                //PUSH TO FIRED COMMANDS
                commandsFired.Add(command);
            }
            else
            {
                // A blocked command stays buffered and waits its configured delay; with the
                // default delay of 0 it is retried on the next frame.
                buffer[command].delayTime = inputDelayTime[command];
            }
        }

        //REMOVE FIRED COMMANDS
        int firedCommandCount = commandsFired.Count;

        for (int i = 0; i < firedCommandCount; i++)
        {
            RemoveFromBuffer(commandsFired[i]);
        }
    }

    private void UpdateBufferInputs()
    {
        //INCLUDE NEW INPUTS
        for (int i = 0; i < frameInput.Count; i++)
        {
            AddToBuffer(frameInput[i]);
        }
    }

    private void UpdateBufferTime()
    {
        foreach (KeyValuePair<InputCommand, InputBufferSlot> pair in buffer)
        {
            pair.Value.lifeTime += Time.deltaTime;

            if (pair.Value.active && pair.Value.delayTime > 0)
            {
                pair.Value.delayTime -= Time.deltaTime;
            }

            // Strictly greater, so a default 0.2 s command is still present at a lifetime of
            // exactly 0.2.
            if (pair.Value.lifeTime > inputTotalLifeTime[pair.Key])
            {
                // Allowed inside the foreach because only slot fields and the separate active list
                // change, not the dictionary's keys.
                RemoveFromBuffer(pair.Key);
            }
        }
    }

    /// <summary>
    /// Keeps the slot in the dictionary with active false and its delay reset, so rule checks treat
    /// the command as absent.
    /// </summary>
    private void RemoveFromBuffer(InputCommand input)
    {
        buffer[input].active = false;
        buffer[input].delayTime = inputDelayTime[input];
        bufferActiveCommands.Remove(input);
    }

    /// <summary>
    /// Reuses the validated frame slot as the stored slot, replacing any previous one, so a
    /// re-pushed command gets a fresh lifetime and its new argument.
    /// </summary>
    private void AddToBuffer(InputCommand input)
    {
        if (!bufferActiveCommands.Contains(input))
        {
            bufferActiveCommands.Add(input);
        }

        InputBufferSlot newSlot = frameInputInfo[input];
        newSlot.delayTime = 0f;
        newSlot.lifeTime = 0f;
        newSlot.active = true;
        buffer[input] = newSlot;
    }

    /// <summary>
    /// A class rather than a struct, so slots read from the dictionaries can be changed in place,
    /// as UpdateBufferTime and InvokeCommands do.
    /// </summary>
    public class InputBufferSlot
    {
        public bool active;
        public float lifeTime;
        public float delayTime;
        public object[] argument;

    }
}
