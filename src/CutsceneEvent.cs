/// <summary>
/// Enumerado que representa los eventos de las cutscenes.
/// </summary>
public enum CutsceneEvent
{
    /// <summary>
    /// Start is 0 and finish is 1; reordering swaps their numbers.
    /// </summary>
    CUTSCENE_START,
    CUTSCENE_FINISH
}
