/*
 * Fires the boss's laser along the direction that was aimed during charging. On entry it turns on
 * the line, puts the hit particle at the first raycast hit, and plays the shake and sound cues.
 * Each update casts again along that fixed direction and redraws the line when the hit point
 * moves; if the ray reaches the player, it kills them after a short delay. Later in the lifetime
 * the line's start slides toward its end, and when time runs out the effects stop and the boss
 * goes back to idle.
 */
using UnityEngine;

public class BossFiringLaserState : AbstractBossFiringLaserState
{

    public BossFiringLaserState() { }

    public override void Initialize()
    {
        currentConfig = target.GetCurrentPhaseConfiguration();
        SetLifeTime(currentConfig.laserShootTime);
        rayLineRenderer = target.GetVisualEffects().firingLaserRayLineRenderer;
        firingParticle = target.GetVisualEffects().firingLaserParticle;
        onHitParticle = target.GetVisualEffects().onHitParticle;

        rayLineRenderer.enabled = true;

        SetParticleTimes(firingParticle, currentConfig.laserShootTime, true);

        initialRaycastHit = target.GetSingleRaycastTowardsAimDirection();
        initialPlayerDirection = target.AimTargetDirection();

        DrawLine(initialRaycastHit.point);


        // Shortens the base class's 0.4 s wait before KILL_PLAYER is dispatched.
        delayCallDeath = 0.1f;
        // For a lifeTime of 1 the fade window is 0.8, so FinishRay starts fading once currentTime
        // passes 0.2 and keeps firing until then.
        rayFadeoutTime = lifeTime * .8f;

        target.GetVisualEffects().onLaserFireEvent.Invoke();
        target.CameraShake(3, 0.6f);

        AudioManager.Instance.PlaySoundEffect(TetragonConstants.FMODEventsPath.eventPaths[SoundEffectName.BOSS_LASER_SHOT], false);
    }

    public void DrawLine(Vector3 frameHit)
    {
        Vector3[] linePoints = new Vector3[2];
        linePoints[0] = target.GetTransform().position;
        linePoints[1] = frameHit;

        rayLineRenderer.SetPositions(linePoints);
        onHitParticle.transform.position = frameHit;
        onHitParticle.gameObject.SetActive(true);
        AudioManager.Instance.PlaySoundEffect(TetragonConstants.FMODEventsPath.eventPaths[SoundEffectName.BOSS_LASER_HITWALL], true);
    }

    private void FireLaser()
    {
        RaycastHit2D frameResult = target.GetSingleRaycastTowardsDirection(initialPlayerDirection);
        // Setting playerDead makes OnUpdate return early, so the timer and the beam freeze while
        // CallDeath waits.
        if (frameResult.transform.CompareTag("Player"))
        {
            playerDead = true;
            target.StartCoroutine(CallDeath());
        }

        float distance = Vector2.Distance(frameResult.point, initialRaycastHit.point);

        // Only a hit that moved more than 0.01 units is redrawn, because DrawLine also replays the
        // hit-wall sound and moves the hit particle.
        if (distance > 0.01f)
        {
            initialRaycastHit = frameResult;
            DrawLine(initialRaycastHit.point);
        }
    }

    private void FinishRay()
    {
        if (lifeTime - currentTime < rayFadeoutTime)
        {
            fadeTimeCount += Time.deltaTime;
            Vector2 start = rayLineRenderer.GetPosition(0);
            Vector2 end = rayLineRenderer.GetPosition(1);
            // start is read again each frame, so the growing fraction applies to what is left of
            // the line and the start closes in on the hit point.
            Vector2 newPos = Vector2.Lerp(start, end, fadeTimeCount / rayFadeoutTime);
            rayLineRenderer.SetPosition(0, newPos);
        }
        else
        {
            FireLaser();
        }
    }

    public override void OnUpdate()
    {
        if (playerDead)
            return;

        base.OnUpdate();
        FinishRay();
    }

    public override void OnFixedUpdate()
    {
    }

    protected override void StopAllEffects()
    {
        base.StopAllEffects();
        rayLineRenderer.enabled = false;
    }

    public override void OnFinishedTime()
    {
        StopAllEffects();
        OnChangeState(new BossIdleState());
        
    }
}
