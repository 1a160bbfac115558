/*
 * Runs the boss's ultimate laser attack. Initialize reads the phase configuration, arms the
 * inherited timer with ultimateLaserShootTime, creates the bouncing ray segment and starts its
 * effects, camera shake and sound. It wires the ray's callbacks so that a hit on the boss switches
 * to BossTakingDamageState and the death callback kills the player after a short delay. Each
 * update advances the base timer and the ray, then starts the ray fade-out once less than
 * rayFadeoutTime remains. When time runs out, the effects stop, the ray line is cleared and the
 * boss moves on to charging a world rotation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BossFiringUltimateLaserState : AbstractBossFiringLaserState
{
    private BossRaySegmentController raySegment;
    private Animator rayAnimator;
    private bool startHidding = false;

    /// <summary>
    /// Initialize overwrites the default of 4 with the phase's maxBounce.
    /// </summary>
    private int reflectionsCount = 4;

    public BossFiringUltimateLaserState()
    {

    }

    public override void Initialize()
    {
        currentConfig = target.GetCurrentPhaseConfiguration();
        SetLifeTime(currentConfig.ultimateLaserShootTime);

        reflectionsCount = target.GetCurrentPhaseConfiguration().maxBounce;

        firingParticle = target.GetVisualEffects().firingUltimateLaserParticle;
        onHitParticle = target.GetVisualEffects().onUltimateHitParticle;
        rayAnimator = target.GetVisualEffects().ultimateRayLineAnimator;

        SetParticleTimes(firingParticle, currentConfig.ultimateLaserShootTime, true);

        raySegment = new BossRaySegmentController();
        raySegment.Init(target.GetVisualEffects(), target.GetTransform().position, target.GetPlayerDirection(), currentConfig.maxBounce, currentConfig.speed);
        // OnHit hands this same ray to the damage state, so that state can keep updating it and
        // hide it.
        raySegment.RegisterDeathListener(OnDeath);
        raySegment.RegisterBossHitListener(OnHit);

        // The fade-out starts one second before the lifetime ends; FinishRay compares the
        // remaining time against this value.
        rayFadeoutTime = 1f;

        rayAnimator.Play("Idle");

        target.GetVisualEffects().onUltimateLaserFireEvent.Invoke();
        target.CameraShake(5, 1.5f);
        AudioManager.Instance.PlaySoundEffect(TetragonConstants.FMODEventsPath.eventPaths[SoundEffectName.BOSS_ULTRALASER_SHOT], false);
    }

    private void OnHit()
    {
        OnChangeState(new BossTakingDamageState(raySegment));
    }

    private void OnDeath()
    {
        target.StartCoroutine(CallDeath());
    }

    public override void OnUpdate()
    {
        // While playerDead is set, neither the timer nor the ray advances, so OnFinishedTime is
        // not reached from here.
        if (playerDead)
            return;

        base.OnUpdate();

        raySegment.Update();
        FinishRay();
    }

    public override void OnFixedUpdate()
    {

    }

    protected override IEnumerator CallDeath()
    {
        yield return new WaitForSeconds(.1f);
        GameEventManager.Instance.DispatchEvent(GameEvent.KILL_PLAYER);
    }

    public override void OnFinishedTime()
    {
        StopAllEffects();
        // Setting positionCount to 0 and passing an empty array removes the drawn ray line before
        // the state change.
        target.GetVisualEffects().firingUltimateLaserRayLine.positionCount = 0;
        target.GetVisualEffects().firingUltimateLaserRayLine.SetPositions(new Vector3[0]);
        OnChangeState(new BossChargingWorldRotateState(target.GetPlayerVulnerableToWorldRotation()));
    }

    private void FinishRay()
    {
        // startHidding latches, so Hide and the "Finish" animation run only once; for example,
        // with a lifeTime of 5 and a fade of 1, they fire on the first frame where currentTime
        // passes 4.
        if (!startHidding && lifeTime - currentTime < rayFadeoutTime)
        {
            startHidding = true;
            raySegment.Hide();
            rayAnimator.Play("Finish");
        }
    }
}
