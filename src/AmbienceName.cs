/// <summary>
/// Enumerado que contiene los sonidos ambiente y estáticos del juego
/// </summary>
public enum AmbienceName
{
    /// <summary>
    /// Numbered 0 to 12 in declaration order; inserting a member renumbers those after it.
    /// </summary>
    FF_AMBIENCE,
    JERRY_GHOST_PROXIMITY,
    GC_CASTLE,
    GC_DUNGEON,
    GC_GARDEN,
    AS_AMBIENCE,
    PENDANT_CHEST_PROXIMITY,
    CLOCK_TICK,
    NF_AMBIENCE,
    MENU_AMBIENCE,
    NOOM_FLOATING,
    NOOM_POWER_LOOP,
    WIND_TUNNEL
}
