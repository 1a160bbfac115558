/// <summary>
/// Enumerado que representa los eventos de las cinemáticas.
/// </summary>
public enum CinematicEvent
{
    WAKE_UP_FROM_SLEEP,
    STAND_UP,
    JERRY_FADE_AWAY,
    START_CINEMATIC,
    /// <summary>
    /// The numbers do not follow list order but cover 0 to 17 once each. An unnumbered member added
    /// mid-list would duplicate one.
    /// </summary>
    PAUSE_CINEMATIC = 10,
    PAUSE_CINEMATIC_IN_DIALOGUE = 11,
    END_CINEMATIC = 4,
    END_PAUSE_CINEMATIC = 12,
    DIALOGUE_START = 5,
    DIALOGUE_SKIP,
    DIALOGUE_ADVANCE,
    DIALOGUE_LATE_FINISH,
    DIALOGUE_FINISH,
    SHOW_BLACK_BAR = 13,
    DISABLE_BOUNDS,
    ENABLE_BOUNDS,
    SHOW_FRAMES,
    HIDE_FRAMES
}
