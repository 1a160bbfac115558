/*
 * Defines a boss phase by its life, its configuration asset and Inspector-wired callbacks for
 * entering and leaving it, next to an enum of block heights.
 */
using UnityEngine.Events;

/// <summary>
/// Heights go up in half-block steps, so height in blocks is (value + 1) / 2; for example,
/// TWO_BLOCKS is 3 and gives 2.
/// </summary>
public enum FrontRaycastCollisionPivotHeight
{
    HALF_BLOCK,
    ONE_BLOCK,
    ONE_AND_HALF_BLOCK,
    TWO_BLOCKS,
    TWO_AND_HALF_BLOCKS,
    THREE_BLOCKS,
    THREE_AND_HALF_BLOCKS,
    FOUR_BLOCKS,
    FOUR_AND_HALF_BLOCKS
}
[System.Serializable]
public struct BossPhase
{
    public int life;

    public BossConfigurationObject configuration;

    public UnityEvent onPhaseEnter;
    public UnityEvent onPhaseExit;
}
