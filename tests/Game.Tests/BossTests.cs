/*
 * Builds a closed boss arena from plain objects: four tower-layer walls, an optional cover wall, a
 * hand-assembled player on the floor, and a Boss whose phases, ultimate count and effects are
 * written into private fields before it wakes. Run then steps frames at 60 per second and records
 * the boss state machine's current state name after each one, keeping a name only when it differs
 * from the last, so tests can assert on the order of states. A GameEventRecorder counts kills,
 * boss damage and cinematic starts.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;
using Xunit;

/// <summary>
/// The boss in a closed arena of tower walls, with the player on the floor.
/// </summary>
public class BossTests : EngineTest
{
    private readonly GameEventRecorder recorder = new GameEventRecorder();
    private Boss boss;
    private PlayerController player;

    private static void Wall(Vector2 center, Vector2 size)
    {
        GameObject wall = new GameObject("Wall");
        wall.layer = LayerMask.NameToLayer(TetragonConstants.Layers.TOWER_LAYER);
        wall.transform.position = center;
        wall.AddComponent<BoxCollider2D>().size = size;
    }

    /// <summary>
    /// Short times let several attack cycles fit in a few seconds; fireLaserChance 1 makes every
    /// laser roll succeed, which the world-rotation test lowers. ignoreCover is passed on as
    /// notConsiderConverIA.
    /// </summary>
    private static BossConfigurationObject Configuration(bool ignoreCover = false)
    {
        BossConfigurationObject configuration = ScriptableObject.CreateInstance<BossConfigurationObject>();
        configuration.startTime = 0.5f;
        configuration.timeToAttack = 0.5f;
        configuration.LaserChargeTime = 0.5f;
        configuration.laserShootTime = 1f;
        configuration.ultimateLaserShootTime = 3f;
        configuration.timeInStunAfterDamage = 0.5f;
        configuration.deathTransitionToCenterTime = 1f;
        configuration.RotationChargeTime = 30f;
        configuration.maxBounce = 5;
        configuration.speed = 30f;
        configuration.fireLaserChance = 1f;
        configuration.notConsiderConverIA = ignoreCover;
        return configuration;
    }

    /// <summary>Arena, player at playerX on the floor, optional cover between them, then the boss.</summary>
    private void Arena(float playerX, bool cover, int lasersBeforeUltimate, PlayableDirector finale, params BossConfigurationObject[] phases)
    {
        // The world rotation is set through a static call, so it is put back to DOWN_MATRIX to
        // keep an earlier test's turn out of this arena.
        DirectionOperations.SetWorldRotationMatrix(DirectionOperations.DOWN_MATRIX);
        recorder.Listen(GameEvent.KILL_PLAYER, BossEvent.BOSS_TAKE_DAMAGE, CinematicEvent.START_CINEMATIC);
        // The floor's top edge is at y = -1 (centre -1.5, height 1); the ceiling is at y = 8 and
        // the side walls at x = ±8.
        Wall(new Vector2(0, -1.5f), new Vector2(18, 1));
        Wall(new Vector2(0, 8), new Vector2(18, 1));
        Wall(new Vector2(-8, 0), new Vector2(1, 18));
        Wall(new Vector2(8, 0), new Vector2(1, 18));
        if (cover)
        {
            // The cover spans x 2.5 to 3.5 and y -1 to 3, standing between the boss at x = 0 and a
            // player at x = 4 or 5.
            Wall(new Vector2(3, 1), new Vector2(1, 4));
        }

        GameObject body = new GameObject("Player");
        body.tag = "Player";
        body.layer = LayerMask.NameToLayer(TetragonConstants.Layers.PLAYER_LAYER);
        // With the collider offset 0.25 and height 1, the body spans y -1 to 0 and rests on the
        // floor's top edge.
        body.transform.position = new Vector2(playerX, -0.75f);
        BoxCollider2D box = body.AddComponent<BoxCollider2D>();
        box.size = new Vector2(0.5f, 1f);
        box.offset = new Vector2(0, 0.25f);
        GameObject model = GameSceneHarness.Child(body, "Model");
        model.AddComponent<Animator>();
        // Unity runs Awake for a component added to an inactive object only on activation, so
        // PlayerController wakes after playerModel is filled in.
        body.SetActive(false);
        player = body.AddComponent<PlayerController>();
        Set(player, "playerModel", model);
        body.SetActive(true);
        EngineHost.Frame();
        player.BeginLevelAction();

        GameObject bossObject = new GameObject("Boss");
        // Inactive for the same reason: phases, counts and effects must be in place before Boss
        // wakes.
        bossObject.SetActive(false);
        bossObject.tag = "Boss";
        bossObject.layer = LayerMask.NameToLayer(TetragonConstants.Layers.BOSS_LAYER);
        bossObject.AddComponent<CircleCollider2D>().radius = 0.5f;
        bossObject.transform.position = new Vector3(0, -0.75f, 0);
        boss = bossObject.AddComponent<Boss>();
        // Every phase has life 1, so one hit ends it; the reflected-ultimate test relies on this
        // when the phase index moves to 1.
        Set(boss, "phases", Array.ConvertAll(phases, c => new BossPhase { life = 1, configuration = c }));
        // The ultimate tests pass 0; the world-rotation test passes 1000 to keep the ultimate out
        // of its run.
        Set(boss, "ultimateLaserChargeCount", lasersBeforeUltimate);
        // Speed 0 keeps the boss at x = 0, so its aim and the cover's place between it and the
        // player stay fixed.
        Set(boss, "movementSpeed", 0f);
        Set(boss, "visualEffects", Effects(boss, finale));
        bossObject.SetActive(true);
    }

    /// <summary>The boss's effects as the scene wires them: a child for each (the events are the serializer's).</summary>
    private static BossVisualEffects Effects(Boss boss, PlayableDirector finale)
    {
        T Child<T>(string name) where T : Component => GameSceneHarness.Child(boss.gameObject, name).AddComponent<T>();
        // Fills the instance the boss already holds, so setting it back stores the same object.
        BossVisualEffects v = Get<BossVisualEffects>(boss, "visualEffects");
        v.animator = Child<Animator>("Visual");
        v.maskAnimator = Child<Animator>("Mask");
        v.chargingLaserParticle = Child<ParticleSystem>("ChargingLaser");
        // Child objects are also made under the charging particle and, five of them, under the
        // reflected-hit pool.
        GameSceneHarness.Child(v.chargingLaserParticle.gameObject, "Pulse").AddComponent<ParticleSystem>();
        v.firingLaserRayLineRenderer = Child<LineRenderer>("LaserRay");
        v.firingLaserParticle = Child<ParticleSystem>("FiringLaser");
        v.onHitParticle = Child<ParticleSystem>("LaserHit");
        v.chargingUltimateLaserParticle = Child<ParticleSystem>("ChargingUltimateLaser");
        v.firingUltimateLaserRayLine = Child<LineRenderer>("UltimateRay");
        v.ultimateRayLineAnimator = Child<Animator>("UltimateRayAnimator");
        v.firingUltimateLaserParticle = Child<ParticleSystem>("FiringUltimateLaser");
        v.onUltimateHitParticle = Child<ParticleSystem>("UltimateHit");
        v.onUltimateReflectedParticlePool = Child<ParticlePool>("UltimateReflectedPool");
        for (int i = 0; i < 5; i++)
        {
            GameSceneHarness.Child(v.onUltimateReflectedParticlePool.gameObject, "Reflected").AddComponent<ParticleSystem>();
        }
        v.chargingMoveTowerParticle = Child<ParticleSystem>("ChargingMoveTower");
        v.movingTowerParticle = Child<ParticleSystem>("MovingTower");
        v.willTransform = GameSceneHarness.Child(boss.gameObject, "Will").transform;
        v.chargingWorldRotateParticle = Child<ParticleSystem>("ChargingWorldRotate");
        v.worldRotatingParticle = Child<ParticleSystem>("WorldRotating");
        v.OnBossHitParticleSystem = Child<ParticleSystem>("BossHit");
        v.timeline_01 = finale;
        return v;
    }

    private List<string> Run(float seconds, Func<bool> until = null)
    {
        List<string> states = new List<string>();
        // The stop condition is checked before each frame, so Run(6f) steps about 360 frames at
        // most and stops without another frame once until holds.
        for (float t = 0; t < seconds && (until == null || !until()); t += 1f / 60f)
        {
            EngineHost.Frame();
            string state = Get<TetragonStateMachine<IBoss>>(boss, "stateMachine").CurrentState.GetType().Name;
            // Consecutive duplicates are dropped, so a second entry of a name means the boss came
            // back to that state.
            if (states.Count == 0 || states[states.Count - 1] != state)
            {
                states.Add(state);
            }
        }
        return states;
    }

    [Fact]
    public void CyclesFromIdleToChargingToFiring()
    {
        Arena(5, true, 3, null, Configuration());

        // startTime, timeToAttack, LaserChargeTime and laserShootTime add up to 2.5 s, so 6 s
        // covers a full cycle after the start, while the cover keeps the laser off the player.
        List<string> states = Run(6f);

        int idle = states.IndexOf("BossIdleState");
        Assert.Equal("BossStartingState", states[0]);
        Assert.Equal(new[] { "BossIdleState", "BossChargingLaserState", "BossFiringLaserState", "BossIdleState" }, states.GetRange(idle, 4));
        Assert.Equal(0, recorder.Count(GameEvent.KILL_PLAYER));
        Assert.True(boss.GetLaserAttackCount() >= 1);
    }

    [Fact]
    public void AFailedLaserRollTakesTheWorldRotationChanceOnTop()
    {
        BossConfigurationObject configuration = Configuration();
        configuration.timeToAttack = configuration.LaserChargeTime = configuration.laserShootTime = 0.2f;
        // 0.7 + 0.3 = 1, and 1000 lasers before the ultimate keep it out of the 60 s run.
        configuration.fireLaserChance = 0.7f;
        configuration.worldRotationChances = 0.3f;
        Arena(5, true, 1000, null, configuration);

        // Together the chances cover every roll, so the first laser roll that fails turns the world.
        List<string> states = Run(60f, () => Get<TetragonStateMachine<IBoss>>(boss, "stateMachine").CurrentState is BossChargingWorldRotateState);

        Assert.Equal("BossChargingWorldRotateState", states[states.Count - 1]);
    }

    [Fact]
    public void ALaserThatReachesThePlayerKillsIt()
    {
        Arena(4, false, 3, null, Configuration());

        Run(4f, () => recorder.Count(GameEvent.KILL_PLAYER) > 0);
        // Three more frames let the player's state machine reach its death state.
        EngineHost.Frames(3);

        Assert.True(recorder.Count(GameEvent.KILL_PLAYER) > 0);
        Assert.StartsWith("PlayerDeathState", player.GetStateMachine().CurrentState.GetType().Name);
        // Boss and player share y = -0.75 with the player at x = 4, so the aim points straight
        // along +x.
        Assert.True(Vector2.Distance(boss.AimTargetDirection(), Vector2.right) < 0.01f);
    }

    [Fact]
    public void AnUltimateLaserThatReachesThePlayerKillsItOnce()
    {
        Arena(4, false, 0, null, Configuration());

        Run(3f);

        // Exactly one kill, though the ultimate laser fires for 3 s.
        Assert.Equal(1, recorder.Count(GameEvent.KILL_PLAYER));
    }

    [Fact]
    public void AReflectedUltimateLaserDamagesTheBossIntoItsNextPhase()
    {
        // The first phase ignores cover and the second is ordinary, with the player behind the
        // cover at x = 5.
        Arena(5, true, 0, null, Configuration(true), Configuration());

        List<string> states = Run(6f, () => boss.GetBossCurrentPhaseIndex() == 1);

        Assert.Contains("BossFiringUltimateLaserState", states);
        Assert.Contains("BossTakingDamageState", states);
        // Find takes the first BOSS_TAKE_DAMAGE recorded, whose data must be 1.
        Assert.Equal(1, recorder.Received.Find(e => e.Key.IsEquals(BossEvent.BOSS_TAKE_DAMAGE)).Value);
        Assert.Equal(1, boss.GetBossCurrentPhaseIndex());
        Assert.Equal(0, recorder.Count(GameEvent.KILL_PLAYER));
    }

    [Fact]
    public void TheLastPhasesEndStartsTheFinalCinematic()
    {
        PlayableDirector finale = new GameObject("Finale").AddComponent<PlayableDirector>();
        Arena(5, true, 0, finale, Configuration(true));

        List<string> states = Run(10f, () => recorder.Count(CinematicEvent.START_CINEMATIC) > 0);

        Assert.Contains("BossDyingState", states);
        // The START_CINEMATIC data is an object array whose first element must be the very
        // director given to the effects.
        Assert.Same(finale, ((object[])recorder.Received.Find(e => e.Key.IsEquals(CinematicEvent.START_CINEMATIC)).Value)[0]);
    }
}
