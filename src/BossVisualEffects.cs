/*
 * Bundles the Inspector references one boss uses to show its actions: animators, particle systems,
 * line renderers, UnityEvents, a particle pool and two timelines. Headers group them into start,
 * laser, ultimate laser, tower move, world rotation, damage, idle and final cinematics. Each
 * attack is split into a charge part and a fire or move part, and each part has its own event and
 * particles.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Playables;

[Serializable]
public struct BossVisualEffects
{
    public Animator animator;

    public Animator maskAnimator;

    [Header("Start")]
    public UnityEvent onStartEvent;

    [Header("Laser")]
    [Header("Charge")]
    public ParticleSystem chargingLaserParticle;
    public UnityEvent onLaserChargeEvent;
    public AnimationClip laserEndClip;

    [Header("Fire")]
    public UnityEvent onLaserFireEvent;
    /// <summary>
    /// Draws the beam line itself, kept apart from the firing and on-hit particle systems.
    /// </summary>
    public LineRenderer firingLaserRayLineRenderer;
    public ParticleSystem firingLaserParticle;
    public ParticleSystem onHitParticle;

    /// <summary>
    /// Space(50) leaves a gap in the Inspector before each major group, and the stacked Header
    /// attributes label both the group and its first section.
    /// </summary>
    [Header("Ultimate Laser"), Space(50)]
    [Header("Charge")]
    public ParticleSystem chargingUltimateLaserParticle;
    public UnityEvent onUltimateLaserChargeEvent;
    public AnimationClip ultimateLaserEndClip;

    [Header("Fire")]
    public UnityEvent onUltimateLaserFireEvent;
    public LineRenderer firingUltimateLaserRayLine;
    /// <summary>
    /// The ultimate beam has its own animator, which the normal laser beam lacks.
    /// </summary>
    public Animator ultimateRayLineAnimator;
    public ParticleSystem firingUltimateLaserParticle;
    public ParticleSystem onUltimateHitParticle;
    [Tooltip("A pool where the particles will be spawned during a hit in a tower")]
    public ParticlePool onUltimateReflectedParticlePool;

    [Header("Tower Move"), Space(50)]
    [Header("Charge")]
    public UnityEvent onTowerMoveChargingEvent;
    public ParticleSystem chargingMoveTowerParticle;

    [Header("Move")]
    public ParticleSystem movingTowerParticle;
    public UnityEvent onTowerMoveEvent;

    [Header("World Rotation"), Space(50)]
    public Transform willTransform;
    [Header("Charge")]
    public UnityEvent onRotationChargingEvent;
    public ParticleSystem chargingWorldRotateParticle;
    [Header("Rotate")]
    public UnityEvent onRotationEvent;
    public ParticleSystem worldRotatingParticle;

    [Header("Damaged"), Space(50)]
    public UnityEvent onDamagedEvent;
    public ParticleSystem OnBossHitParticleSystem;

    [Header("Idle"), Space(50)]
    public UnityEvent onIdleEvent;

    [Header("Final cinematics"), Space(50)]
    public PlayableDirector timeline_01;
    public PlayableDirector timeline_02;
}
