/// <summary>
/// Enumerado que contiene los eventos específicos de los diálogos.
/// </summary>
public enum DialogueEvents
{

    DIALOGUE_START,
    DIALOGUE_ADVANCE,
    DIALOGUE_FINISH,
    /// <summary>
    /// PRE_FINISH is 3, after FINISH (2), despite its name. Inserting a member shifts later values.
    /// </summary>
    DIALOGUE_PRE_FINISH,
    DIALOGUE_LATE_FINISH,

    TAKE_LANTERN_START,
    DIALOGUE_SKIP
}
