using System;

/// <summary>
/// Compares game events, which travel as Enum; two events are equal when they have the same enum
/// type and the same value, the same rule GameEventManager's dictionary keys follow.
/// </summary>
public static class EnumUtils
{
    public static bool IsEquals(this Enum a, Enum b)
    {
        if (a == null || b == null)
        {
            return a == null && b == null;
        }
        return a.GetType() == b.GetType() && a.Equals(b);
    }
}
