/*
 * Declares what a boss exposes: movement and shaking, aiming and raycasts toward the player or a
 * direction, per-phase configuration and laser counters, tower moving, world rotation checks and
 * taking damage.
 */
using UnityEngine;
using System.Collections;

public interface IBoss
{
    void MovementRoutine();
    /// <summary>
    /// Callers may omit hertz, which then defaults to 0.1.
    /// </summary>
    void Shake(float time, float distance, float hertz = 0.1f);
    void PlayFinalCinematic();
    /// <summary>
    /// Returns void, so unlike MonoBehaviour's StartCoroutine this gives callers no Coroutine
    /// handle back.
    /// </summary>
    void StartCoroutine(IEnumerator coroutine);
    void SetAimTargetDirection(Vector2 position);
    Vector2 AimTargetDirection();

    Transform GetTransform();
    Vector2 GetPlayerDirection();
    BossVisualEffects GetVisualEffects();
    RaycastHit2D GetSingleRaycastTowardsPlayerResult();
    RaycastHit2D GetSingleRaycastTowardsDirection(Vector2 direction);
    BossConfigurationObject GetCurrentPhaseConfiguration();
    Vector2 GetPosition();
    PotaTween GetPotaTween();
    PlayerController GetPlayerController();
    GameManager GetGameManager();
    TowerBehaviour GetCurrentMovingTower();
    RaycastHit2D GetSingleRaycastTowardsAimDirection();
    int GetBossCurrentPhaseIndex(); 
    int GetLaserAttackCount();
    int GetUltimateLaserChargeCount();
    bool ChancesOfWorldRotation();
    void SetLaserAttackCount(int count);

    void SetPosition(Vector2 newPosition);

    void CameraShake(float strength, float time);
    bool TakeDamage();

    int GetPlayerVulnerableToWorldRotation();
    bool IsPlayerInRotablePosition();
    
    /// <summary>
    /// List is fully qualified because only System.Collections, not System.Collections.Generic, is
    /// imported here.
    /// </summary>
    System.Collections.Generic.List<TowerBehaviour> GetTowersToMove();

}
