/// <summary>
/// How a PotaTween repeats. NONE plays once and finishes. LOOP and DIRECT_ACCESS jump straight
/// back to the start value and play again; YOYO plays forward, then backward, and so on. A
/// looping tween never finishes, so its finish callbacks only run if it is played again without
/// a loop.
/// </summary>
public enum LoopType
{
    NONE,
    LOOP,
    YOYO,
    DIRECT_ACCESS
}
