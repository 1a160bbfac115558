/*
 * Timed boss attack states that hand control from one to the next. Each OnEnter reads the current
 * phase configuration, sets the lifetime, shows a charge particle and fires visual and sound cues.
 * Each OnFinishedTime hides that particle and switches to the next state. The laser charges fix
 * the aim direction partway through, so the firing state shoots where the player was at that
 * moment. The tower charge picks up to three towers and passes them on, the world-rotation charge
 * keeps its direction for the rotating state, and the dying state moves the boss to the centre and
 * ends with the final cinematic.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Shared base for the laser-firing states. OnEnter runs the base setup and then the subclass's
/// Initialize, which has to assign the particle and line fields before StopAllEffects can use them.
/// </summary>
public abstract class AbstractBossFiringLaserState : BossTimedState
{

    protected Vector2 initialPlayerDirection;
    protected BossConfigurationObject currentConfig;

    protected ParticleSystem onHitParticle;
    protected ParticleSystem firingParticle;

    protected LineRenderer rayLineRenderer;

    protected RaycastHit2D initialRaycastHit;

    /// <summary>
    /// Defaults only; BossFiringLaserState overwrites both in Initialize.
    /// </summary>
    protected float rayFadeoutTime = 1.5f;
    protected float fadeTimeCount = 0;

    protected float delayCallDeath = 0.4f;

    protected bool playerDead = false;


    protected AbstractBossFiringLaserState() { }

    public abstract void Initialize();

    public override void OnEnter(IBoss t)
    {
        base.OnEnter(t);
        Initialize();
    }

    protected void SetParticleTimes(ParticleSystem particleSystem, float duration, bool playParticle = false)
    {
        particleSystem.gameObject.SetActive(true);
    }

    /// <summary>
    /// Started as a coroutine on the boss when the beam hits the player, it waits delayCallDeath
    /// seconds before sending the kill event.
    /// </summary>
    protected virtual IEnumerator CallDeath()
    {
        yield return new WaitForSeconds(delayCallDeath);
        GameEventManager.Instance.DispatchEvent(GameEvent.KILL_PLAYER);
    }

    /// <summary>
    /// Each particle system is stopped and cleared before it is deactivated, so its existing
    /// particles are removed rather than left for the next activation.
    /// </summary>
    protected virtual void StopAllEffects()
    {
        firingParticle.Stop();
        firingParticle.Clear();
        firingParticle.gameObject.SetActive(false);
        onHitParticle.Stop();
        onHitParticle.Clear();
        onHitParticle.gameObject.SetActive(false);
    }

}


public class BossChargingLaserState : BossTimedState
{
    private float aimTime;
    private bool alreadyAimed;
    private BossConfigurationObject currentConfig;

    private ParticleSystem chargeParticle;
    private ParticleSystem firingLaserParticle;

    private AnimationClip clip;

    private float delayPulseTime;
    private bool calledDelayFunction;

    public BossChargingLaserState() { }

    public override void OnEnter(IBoss t)
    {
        base.OnEnter(t);

        currentConfig = t.GetCurrentPhaseConfiguration();

        SetLifeTime(currentConfig.LaserChargeTime);

        firingLaserParticle = t.GetVisualEffects().firingLaserParticle;
        chargeParticle = t.GetVisualEffects().chargingLaserParticle;
        chargeParticle.gameObject.SetActive(true);

        // The first child's particle system is stopped before its duration changes, because Unity
        // only accepts a new duration on a stopped system; it is then played again.
        ParticleSystem child = chargeParticle.transform.GetChild(0).GetComponent<ParticleSystem>();
        child.Stop();

        var main = child.main;
        // Duration is 60% of the charge, so a 2 s charge gives 1.2 s.
        main.duration = lifeTime - (lifeTime * 0.4f);

        child.Play();

        // An aimPercentage of 0.5 on a 2 s charge aims at 1 s; OnUpdate does the aiming.
        aimTime = currentConfig.aimPercentage * currentConfig.LaserChargeTime;

        // Pulsing lasers
        float multiplier = ((float)target.GetLaserAttackCount() / target.GetUltimateLaserChargeCount());
        float delta = target.GetCurrentPhaseConfiguration().pulseMaxSpeed - target.GetCurrentPhaseConfiguration().pulseBaseSpeed;
        multiplier = multiplier > 1 ? 1:multiplier;
        // The float cast keeps the attack ratio fractional, and the clamp caps it at 1. So the
        // pulse delay grows with the number of laser attacks, up to the full speed delta. For
        // example, 2 of 4 attacks with speeds 0.2 and 0.8 gives 0.5 × 0.6 = 0.3 s.
        delayPulseTime = multiplier * delta;

        // A near-zero delay fires the charge event at once and marks it done, so OnUpdate doesn't
        // fire it a second time.
        if(delayPulseTime <= 0.001f)
        {
            calledDelayFunction = true;
            t.GetVisualEffects().onLaserChargeEvent.Invoke();
        }
        // Pulsing lasers end

        clip = target.GetVisualEffects().laserEndClip;
        // With an end clip, delayEndEventTime takes the clip's length. Without one it keeps the
        // base value, and DelayedEndEvent plays nothing.
        if(clip)
        {
            delayEndEventTime = clip.length;
        }      
        AudioManager.Instance.PlaySoundEffect(TetragonConstants.FMODEventsPath.eventPaths[SoundEffectName.BOSS_CHARGE_LASER], false);
    }

    public override void DelayedEndEvent()
    {
        if (clip)
        {
            target.GetVisualEffects().animator.Play(clip.name);
        }
    }

    public override void OnUpdate()
    {
        base.OnUpdate();
        // Aims once, on the first update after aimTime. The firing state later reads this stored
        // direction, so the shot goes where the player was at that moment, not where they are when
        // firing starts.
        if (!alreadyAimed && currentTime > aimTime)
        {
            alreadyAimed = true;
            AimToPlayer();
        }

        // Pulsing lasers
        if(delayPulseTime <= currentTime && !calledDelayFunction)
        {
            // The flag limits the charge event to one call per charge.
            calledDelayFunction = true;
            target.GetVisualEffects().onLaserChargeEvent.Invoke();
        }
        // Pulsing lasers End
    }

    public void AimToPlayer()
    {
        Vector2 playerDirection = target.GetPlayerDirection();
        Debug.Log("Aimming at " + playerDirection);
        target.SetAimTargetDirection(playerDirection);
    }

    public override void OnFinishedTime()
    {
        chargeParticle.gameObject.SetActive(false);
        OnChangeState(new BossFiringLaserState());
    }

    public override void OnFixedUpdate()
    {
        // Unlike the ultimate charge, the boss keeps running its MovementRoutine while charging.
        target.MovementRoutine();
    }
}

public class BossChargingMoveTowerState : BossTimedState
{
    private BossConfigurationObject currentConfig;

    private ParticleSystem chargeParticle;
    private List<TowerBehaviour> towers = new List<TowerBehaviour>();
    public BossChargingMoveTowerState() { }

    public override void OnEnter(IBoss t)
    {
        base.OnEnter(t);
        currentConfig = target.GetCurrentPhaseConfiguration();
        SetLifeTime(currentConfig.MovingTowerChargeTime);
        chargeParticle = target.GetVisualEffects().chargingMoveTowerParticle;
        var main = chargeParticle.main;
        main.duration = currentConfig.MovingTowerChargeTime;
        chargeParticle.gameObject.SetActive(true);
        GetTowersToMove();
        target.GetVisualEffects().onTowerMoveChargingEvent.Invoke();
        AudioManager.Instance.PlaySoundEffect(TetragonConstants.FMODEventsPath.eventPaths[SoundEffectName.BOSS_CHARGE_MOVETOWER], false);
    }

    public override void OnFinishedTime()
    {
        chargeParticle.gameObject.SetActive(false);
        OnChangeState(new BossMovingTowerState(towers));
    }

    public override void OnFixedUpdate()
    {
        target.MovementRoutine();
    }

    /// <summary>
    /// Picks at most three towers. The first is the one hit by the ray toward the player, if it is
    /// a tower and not a loose tower. The rest come from within radius 3 of that hit point and must
    /// not be loose, already chosen or at their minimum position. Each chosen tower gets
    /// OnSelection, and the list is handed to BossMovingTowerState when the charge ends.
    /// </summary>
    private void GetTowersToMove()
    {
        RaycastHit2D firstTarget = target.GetSingleRaycastTowardsPlayerResult();

        TowerBehaviour tower = firstTarget.collider.GetComponent<TowerBehaviour>();
        // The first hit skips the IsTowerAtMinPosition check that the nearby towers go through.
        if (firstTarget.collider.GetComponent<TowerBehaviour>() != null && firstTarget.collider.GetComponent<LooseTowerBehaviour>() == null)
        {
            towers.Add(tower);
        }

        var colliders = Physics2D.OverlapCircleAll(firstTarget.point, 3,TetragonConstants.Layers.GetPlayerMask());

        for(int i = 0; i < colliders.Length; i++)
        {
            var secondTower = colliders[i].GetComponent<TowerBehaviour>();
            if (secondTower != null && colliders[i].GetComponent<LooseTowerBehaviour>() == null && !towers.Contains(secondTower) && !secondTower.IsTowerAtMinPosition()) 
            {
                towers.Add(secondTower);
            }


            // Checked after each add, so the loop stops as soon as three towers are held.
            if(towers.Count > 2)
            {
                break;
            }
        }

        for (int i = 0; i < towers.Count; i++)
        {
            towers[i].OnSelection();
        }
    }
}



public class BossChargingUltimateLaserState : BossTimedState
{
    private float aimTime;
    private bool alreadyAimed;
    private BossConfigurationObject currentConfig;

    private ParticleSystem chargeParticle;
    private ParticleSystem firingLaserParticle;

    private AnimationClip clip;

    public BossChargingUltimateLaserState() { }

    public override void OnEnter(IBoss t)
    {
        base.OnEnter(t);

        currentConfig = t.GetCurrentPhaseConfiguration();

        SetLifeTime(currentConfig.LaserChargeTime);

        firingLaserParticle = t.GetVisualEffects().firingLaserParticle;
        chargeParticle = t.GetVisualEffects().chargingUltimateLaserParticle;
        chargeParticle.gameObject.SetActive(true);

        aimTime = currentConfig.aimPercentage * currentConfig.LaserChargeTime;
        // The ultimate charge cue fires immediately, with no pulse delay.
        target.GetVisualEffects().onUltimateLaserChargeEvent.Invoke();

        clip = target.GetVisualEffects().ultimateLaserEndClip;
        if (clip)
        {
            delayEndEventTime = clip.length;
        }
        AudioManager.Instance.PlaySoundEffect(TetragonConstants.FMODEventsPath.eventPaths[SoundEffectName.BOSS_CHARGE_ULTRALASER], false);
    }

    public override void DelayedEndEvent()
    {
        if (clip)
        {
            target.GetVisualEffects().animator.Play(clip.name);
        }
    }

    public override void OnUpdate()
    {
        base.OnUpdate();
        if (!alreadyAimed && currentTime > aimTime)
        {
            alreadyAimed = true;
            AimToPlayer();
        }
    }

    public void AimToPlayer()
    {
        Vector2 playerDirection = target.GetPlayerDirection();
        Debug.Log("Aimming at " + playerDirection);
        target.SetAimTargetDirection(playerDirection);
    }

    public override void OnFinishedTime()
    {
        chargeParticle.gameObject.SetActive(false);
        OnChangeState(new BossFiringUltimateLaserState());
    }

    /// <summary>
    /// Empty, so the boss doesn't run MovementRoutine during the ultimate charge.
    /// </summary>
    public override void OnFixedUpdate()
    {
    }
}


public class BossChargingWorldRotateState : BossTimedState
{
    private BossConfigurationObject currentConfig;

    private ParticleSystem chargeParticle;

    private int direction;

    private PotaTween tween;

    public BossChargingWorldRotateState(int directionToRotate)
    {
        // A zero direction is replaced by a random one: a roll above 0.5 gives -1, anything else
        // gives 1.
        if (directionToRotate == 0)
            directionToRotate = (UnityEngine.Random.Range(0f, 1f) > 0.5f) ? -1 : 1;

        this.direction = directionToRotate;
        // The charge sound plays when the state is constructed, before OnEnter runs.
        AudioManager.Instance.PlaySoundEffect(TetragonConstants.FMODEventsPath.eventPaths[SoundEffectName.BOSS_CHARGE_WORLDROTATION], false);
    }

    public override void OnEnter(IBoss t)
    {
        base.OnEnter(t);

        currentConfig = target.GetCurrentPhaseConfiguration();

        SetLifeTime(currentConfig.RotationChargeTime);

        chargeParticle = target.GetVisualEffects().chargingWorldRotateParticle;

        var main = chargeParticle.main;
        main.duration = currentConfig.RotationChargeTime;

        chargeParticle.gameObject.SetActive(true);

        Transform willTransform = target.GetVisualEffects().willTransform;

        tween = PotaTween.Create(willTransform.gameObject);
        // Spins the will transform one full turn, signed opposite to direction, over 90% of the
        // charge. Direction 1 adds -360 degrees on Z.
        tween.SetRotation(willTransform.rotation.eulerAngles, willTransform.rotation.eulerAngles + new Vector3(0, 0, 360 * -direction));
        tween.SetDuration(lifeTime * 0.9f);
        tween.Play();

        target.GetVisualEffects().onRotationChargingEvent.Invoke();

        // ChargeRotate waits 5% of the lifetime (0.1 s for a 2 s charge). It then asks the scene
        // to rotate by direction × chargingRotateAngle over the whole lifetime.
        target.StartCoroutine(ChargeRotate());
    }

    IEnumerator ChargeRotate()
    {
        yield return new WaitForSeconds(lifeTime * 0.05f);
        SceneRotationEventData rotationData = new SceneRotationEventData();

        rotationData.degrees = (direction * target.GetCurrentPhaseConfiguration().chargingRotateAngle);
        rotationData.duration = lifeTime;

        GameEventManager.Instance.DispatchEvent(SceneRenderEvent.ROTATE, rotationData);
    }

    public override void OnFinishedTime()
    {
        chargeParticle.gameObject.SetActive(false);
        // Passes the same direction on, so the rotation continues the way it was charged.
        OnChangeState(new BossWorldRotatingState(direction));
    }

    public override void OnFixedUpdate()
    {
    }
}

public class BossDyingState : BossTimedState
{
    private PotaTween tween;
    public BossDyingState() { }

    public override void OnEnter(IBoss t)
    {
        base.OnEnter(t);
        
        SetLifeTime(target.GetCurrentPhaseConfiguration().deathTransitionToCenterTime);

        Transform targetTransform = target.GetTransform();

        SceneShakeEventData eventData;
        eventData = new SceneShakeEventData();
        eventData.time = lifeTime;
        // The scene shake is ten times the boss's own shake strength and lasts the whole
        // transition.
        eventData.strength = target.GetCurrentPhaseConfiguration().shakeStrength * 10f;
        GameEventManager.Instance.DispatchEvent(SceneRenderEvent.SHAKE, eventData);

        tween = PotaTween.Create(targetTransform.gameObject, 66);
        // Moves the boss to the world origin over the transition time, while the shakes run.
        tween.SetPosition(targetTransform.position, Vector3.zero);
        tween.SetDuration(lifeTime);
        tween.Play();

        target.Shake(lifeTime, target.GetCurrentPhaseConfiguration().shakeStrength, target.GetCurrentPhaseConfiguration().shakeHertz);
    }

    public override void OnFixedUpdate()
    {
    }

    public override void OnFinishedTime()
    {
        // No state change follows; the final cinematic takes over from here.
        target.PlayFinalCinematic();
    }
}
