/*
 * Holds the boss between attacks. On enter it reads timeToAttack, picks a wander target and builds
 * random movement curves toward it, and sets the mask animator speed from how close the laser
 * count is to the ultimate threshold. Each fixed step calls the boss's MovementRoutine and, once
 * the idle time has passed, chooses the next state. A laser is forced when the raycast hits the
 * player or the phase sets notConsiderConverIA. Otherwise one random roll is checked against the
 * laser chance, then the laser plus world-rotation chance, then pending towers, and a laser is the
 * fallback. Laser choices raise the shared laser attack count, which triggers the ultimate laser
 * when it reaches its charge count.
 */
using System;
using UnityEngine;

public class BossIdleState : TetragonState<IBoss>
{
    private float idleDuration;
    private float currentIdleCount;

    private AnimationCurve xCurve;
    private AnimationCurve yCurve;

    private Vector2 startingPosition;

    public BossIdleState():base()
    {
    }

    public override void OnEnter(IBoss t)
    {
        base.OnEnter(t);

        idleDuration = t.GetCurrentPhaseConfiguration().timeToAttack;

        Vector2 targetPosition = GetTargetPosition(4f);

        startingPosition = target.GetPosition();
        xCurve = GetMovementCurve(targetPosition.x - target.GetPosition().x);
        yCurve = GetMovementCurve(targetPosition.y - target.GetPosition().y);

        target.GetVisualEffects().onIdleEvent.Invoke();

        //update mask speed to reflect boss attacks
        float attacksRatio = (float)target.GetLaserAttackCount() / target.GetUltimateLaserChargeCount();
        float rangeSpeed = target.GetCurrentPhaseConfiguration().pulseMaxSpeed - target.GetCurrentPhaseConfiguration().pulseBaseSpeed;
        attacksRatio = attacksRatio > 1f ? 1f : attacksRatio;
        target.GetVisualEffects().maskAnimator.speed = target.GetCurrentPhaseConfiguration().pulseBaseSpeed + attacksRatio * rangeSpeed;
    }

    public override void OnFixedUpdate()
    {
        currentIdleCount += Time.fixedDeltaTime;
        target.MovementRoutine();
        if (currentIdleCount >= idleDuration)
        {
            TransitionToChargingState();
        }
    }

    public override void OnExit()
    {
        base.OnExit();
        
        // The mask animator's FirstStart flag is cleared on every exit from idle.
        target.GetVisualEffects().maskAnimator.SetBool("FirstStart", false);
    }

    private void TransitionToChargingState()
    {
        // The roll in [0,1] is compared against cumulative chances. For example, with laser 0.3
        // and world 0.4, a roll of 0.2 charges a laser, and a roll of 0.5 charges a rotation only
        // if the player is in a rotatable position; otherwise it falls through to towers or a
        // laser.
        float rand = UnityEngine.Random.Range(0f, 1f);
        float worldChances = target.GetCurrentPhaseConfiguration().worldRotationChances;
        float laserChances = target.GetCurrentPhaseConfiguration().fireLaserChance;
        Debug.Log("Can the world be rotated? " + target.IsPlayerInRotablePosition());
        RaycastHit2D rayResult = target.GetSingleRaycastTowardsPlayerResult();
        // A player directly hit by the raycast, or a phase that ignores cover, always leads to a
        // laser or an ultimate.
        if (rayResult.collider.GetComponent<PlayerController>() != null || target.GetCurrentPhaseConfiguration().notConsiderConverIA)
        {
            TransitionToLaserFiringState();
        }
        else if (laserChances > rand)
        {
            int count = target.GetLaserAttackCount();
            OnChangeState(new BossChargingLaserState());
            // This branch raises the count without checking the ultimate threshold, so the count
            // can pass it; the ratio clamp in OnEnter and the check in
            // TransitionToLaserFiringState both accept that.
            target.SetLaserAttackCount(count + 1);
        }
        else if (target.IsPlayerInRotablePosition() && laserChances + worldChances > rand)
            OnChangeState(new BossChargingWorldRotateState(target.GetPlayerVulnerableToWorldRotation()));
        else if (target.GetTowersToMove().Count > 0)
            OnChangeState(new BossChargingMoveTowerState());
        else
            TransitionToLaserFiringState();
    }

    private Vector2 GetTargetPosition(float maxDistanceFromCenter)
    {
        int counter = 0;
        // Tries three angles, each drawn anew, before falling back.
        while (counter < 3)
        {
            float targetAngle = UnityEngine.Random.Range(0, 2 * Mathf.PI);
            // Each candidate lies 3 units from the current position at a random angle and is
            // accepted only inside the square of half-width maxDistanceFromCenter.
            Vector2 newTargetPosition = target.GetPosition() + (new Vector2(Mathf.Cos(targetAngle), Mathf.Sin(targetAngle)) * 3f);
            if (Mathf.Abs(newTargetPosition.x) <= maxDistanceFromCenter
                && Mathf.Abs(newTargetPosition.y) <= maxDistanceFromCenter)
            {
                return newTargetPosition;
            }
            counter++;
        }
        // The fallback is the point 3 units from the origin on the side opposite the boss; a boss
        // at the origin normalizes to zero and gets the origin itself.
        return -target.GetPosition().normalized * 3f;
    }

    private AnimationCurve GetMovementCurve(float scale)
    {
        // The integer Random.Range returns 0 to 2, so each curve has 2 to 4 keys, with the first
        // at value 0 and the last at the full scale.
        Keyframe[] keys = new Keyframe[UnityEngine.Random.Range(0, 3) + 2];
        keys[0] = new Keyframe(0, 0);
        keys[keys.Length - 1] = new Keyframe(1, scale);
        for (int i = 1; i < keys.Length - 1; i++)
        {
            float distance = (float)i / (keys.Length - 1);
            // Inner keys are evenly spaced in time with ±0.2 noise on their share of the scale;
            // for example, with 3 keys the middle key is at t 0.5 with a value between 0.3 and 0.7
            // times scale.
            keys[i] = new Keyframe(distance, (distance + UnityEngine.Random.Range(-.2f, .2f)) * scale);
        }
        return new AnimationCurve(keys);
    }

    public void TransitionToLaserFiringState()
    {
        int count = target.GetLaserAttackCount();
        // With an ultimate charge count of 3, counts 0, 1 and 2 each fire a normal laser and raise
        // the count; the next call resets it to 0 and charges the ultimate.
        if (count < target.GetUltimateLaserChargeCount())
        {
            OnChangeState(new BossChargingLaserState());
            target.SetLaserAttackCount(count + 1);
        }
        else
        {
            target.SetLaserAttackCount(0);
            OnChangeState(new BossChargingUltimateLaserState());
        }
    }
}
