/*
 * Holds one boss phase's tuning as an asset; the Boss reads the asset of its current phase through
 * GetCurrentPhaseConfiguration, so moving to the next phase swaps every value at once.
 */
using UnityEngine;

/// <summary>
/// Timings, chances and laser settings of one boss phase.
/// </summary>
[CreateAssetMenu(fileName = "BossConfiguration", menuName = "Configuration/Boss", order = 1)]
public class BossConfigurationObject : ScriptableObject
{
    [Header("Idle")]
    public float startTime;
    public float timeToAttack;
    /// <summary>
    /// Compared with Random.value in ChancesOfWorldRotation, so it acts as a probability: at 0 only
    /// the crazy-mode roll can still rotate the world.
    /// </summary>
    public float worldRotationChances;
    public float fireLaserChance;
    public bool notConsiderConverIA;

    [Header("Charge")]
    public float LaserChargeTime;
    public float MovingTowerChargeTime;
    public float RotationChargeTime;
    public float aimPercentage;
    public float chargingRotateAngle;
    public float pulseBaseSpeed;
    public float pulseMaxSpeed;

    [Header("Laser")]
    public float laserShootTime;
    public float ultimateLaserShootTime;
    public int maxBounce;
    public float speed;

    [Header("Towers")]
    public float timeToMoveTowers;

    [Header("Damage")]
    public float timeInStunAfterDamage;

    [Header("Death")]
    public float deathTransitionToCenterTime;
    public float shakeHertz;
    public float shakeStrength;
}
