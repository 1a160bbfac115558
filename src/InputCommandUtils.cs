using System;
using System.Collections.Generic;

/// <summary>
/// Builds input filters. A filter lists the commands GameManager drops, so with allowOnly true the
/// given commands are the only ones let through and the filter is every other command; with
/// allowOnly false the given commands are the ones blocked.
/// </summary>
public static class InputCommandUtils
{
    public static InputCommand[] GetFilter(InputCommand[] commands)
    {
        return GetFilter(commands, false);
    }

    public static InputCommand[] GetFilter(InputCommand[] commands, bool allowOnly)
    {
        if (!allowOnly)
        {
            return (InputCommand[])commands.Clone();
        }

        List<InputCommand> filter = new List<InputCommand>();
        foreach (InputCommand command in Enum.GetValues(typeof(InputCommand)))
        {
            if (Array.IndexOf(commands, command) < 0)
            {
                filter.Add(command);
            }
        }
        return filter.ToArray();
    }
}
