/*
 * Stuns the boss after the ultimate ray hits it. On enter it arms the timer with
 * timeInStunAfterDamage, shows the hit particle, hides the ray received from the laser state with
 * its finish animation and dispatches BOSS_TAKE_DAMAGE. When time runs out, TakeDamage decides
 * between dying and charging a world rotation in direction 1.
 */
using System.Collections.Generic;
using UnityEngine;

public class BossTakingDamageState : BossTimedState
{
    private List<TowerBehaviour> towers;
    private int finishedTowers;
    private ParticleSystem onHitParticle;
    private bool startHidding = false;

    private BossRaySegmentController raySegment;
    private Animator rayAnimator;

    protected float rayFadeoutTime;

    public BossTakingDamageState(BossRaySegmentController ray) : base()
    {
        raySegment = ray;
    }

    public override void OnEnter(IBoss t)
    {
        base.OnEnter(t);

        SetLifeTime(target.GetCurrentPhaseConfiguration().timeInStunAfterDamage);

        onHitParticle = target.GetVisualEffects().OnBossHitParticleSystem;

        onHitParticle.gameObject.SetActive(true);
        target.GetVisualEffects().onDamagedEvent.Invoke();
        
        rayAnimator = target.GetVisualEffects().ultimateRayLineAnimator;
        raySegment.Hide();
        rayAnimator.Play("Finish");
        target.GetVisualEffects().firingUltimateLaserParticle.gameObject.SetActive(false);
        // The phase index is sent 1-based.
        GameEventManager.Instance.DispatchEvent(BossEvent.BOSS_TAKE_DAMAGE, target.GetBossCurrentPhaseIndex() + 1);

        AudioManager.Instance.PlaySoundEffect(TetragonConstants.FMODEventsPath.eventPaths[SoundEffectName.BOSS_TAKING_HIT], false);
    }

    public override void OnFixedUpdate()
    {
    }

    public override void OnUpdate()
    {
        base.OnUpdate();
        // The ray passed from the laser state keeps updating here so its hide can play out.
        raySegment.Update();
        if (!startHidding && lifeTime - currentTime < rayFadeoutTime)
        {
            raySegment.Hide();
            rayAnimator.Play("Finish");
        }
    }

    public override void OnExit()
    {
        base.OnExit();
        onHitParticle.gameObject.SetActive(false);
        // Clearing the position count removes the ultimate ray line when the stun ends.
        target.GetVisualEffects().firingUltimateLaserRayLine.positionCount = 0;
    }

    public override void OnFinishedTime()
    {
        // A true result from TakeDamage leads to BossDyingState.
        if (target.TakeDamage())
        {
            OnChangeState(new BossDyingState());
        }
        else
        {
            OnChangeState(new BossChargingWorldRotateState(1));
        }
    }
}
