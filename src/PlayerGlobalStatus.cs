/*
 * Shared asset holding the surface types the player currently stands on and climbs.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "PlayerGlobalStatus", menuName = "Player/GlobalStatus", order = 1)]
public class PlayerGlobalStatus : ScriptableObject
{
    public SurfaceType currentSurfaceStanding;
    public SurfaceType currentSurfaceClimbing;
}
