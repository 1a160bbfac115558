/*
 * Drives a whole level through GameSceneHarness and checks towers end to end. Play builds the
 * ambient's first level through a per-level callback and starts listening for the tower, kill and
 * spike events. Tower places each tower under an anchor and registers it by name. Drag feeds
 * touches frame by frame, then lets the engine settle. The tests then read positions, recorded
 * event counts and state machine names, so Play must run before any towers lookup or Drag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Towers in a running level (GameSceneHarness): dragged by a finger through MobileInputManager and
/// GameTowerMovingState into TowerManager, and the special towers that TowerManager.BeginLevelAction
/// starts. A tower sits on an anchor at its initial position, as the level's towers do: its local
/// position is its offset, its range runs from MinMovementDelta to MaxMovementDelta along its up.
/// </summary>
public class TowerTests : EngineTest
{
    /// <summary>
    /// Grid unit shared with GameSceneHarness: column and row indices are multiplied by it, and the
    /// first test expects column 3 at x 1.5, which takes TILE as 0.5.
    /// </summary>
    private const float TILE = GameSceneHarness.TILE;

    /// <summary>
    /// Keys passed to game.Events.Listen in Play; every key the tests count or inspect through
    /// game.Events is in this list.
    /// </summary>
    private readonly Enum[] towerEvents =
    {
        TowerEvent.TOWER_MOVE, TowerEvent.COUNT_TOWER_MOVE, TowerEvent.FINISHED_TOWER_MOVE, TowerEvent.STEAM_TOWER_WARMED_UP,
        TowerEvent.STEAM_TOWER_FINISHED_ONE_MOVE, TowerEvent.STEAM_TOWER_COOLED_DOWN, GameEvent.KILL_PLAYER, PlayerEvent.ON_TOUCH_SPIKE
    };

    /// <summary>
    /// Filled by Tower and keyed by name; a repeated name replaces the earlier entry.
    /// </summary>
    private readonly Dictionary<string, TowerBehaviour> towers = new Dictionary<string, TowerBehaviour>();
    private GameSceneHarness game;

    /// <summary>Runs the ambient's first level; build adds the towers to it (its other levels get a floor).</summary>
    private void Play(Action<GameObject> build)
    {
        // Only the scene name is needed, to tell the first level apart inside the per-level
        // callback below.
        string first = AmbientsDataUtils.LoadAmbientsData(Ambient.FRUITFUL_FOREST).scenes[0].name;
        game = GameSceneHarness.Start(Ambient.FRUITFUL_FOREST, 0, level =>
        {
            // Every level gets the selection feedback prefab before anything else is built in it.
            Feedback(level);
            if (level.name == first)
            {
                build(level);
            }
            else
            {
                // Other levels of the ambient get a full floor from column -4 to 4 instead of the
                // test's layout.
                GameSceneHarness.Floor(level, -4, 4);
            }
        });
        game.Events.Listen(towerEvents);
    }

    /// <summary>A tower filling rows r0 to r1 of a column, on an anchor; parts are added (inactive) before it wakes.</summary>
    private TowerBehaviour Tower(GameObject level, string name, int col, int r0, int r1, float min, float max, params Type[] parts)
    {
        // Column col maps to x = col * TILE and the tower is one TILE wide; column 3, rows -4 to 0
        // gives an anchor at (1.5, -1) and a body 2.5 tall.
        return Tower(level, name, col * TILE, TILE, r0, r1, min, max, parts);
    }

    /// <summary>A tower of the given width centred at x. The tower's side rays run 0.5 from its axis
    /// (GetNextPosition, GetCollisions): a one-unit-wide tower keeps them off the 0.5 floor columns beside it.</summary>
    private TowerBehaviour Tower(GameObject level, string name, float x, float width, int r0, int r1, float min, float max, params Type[] parts)
    {
        GameObject anchor = new GameObject(name + "Anchor");
        anchor.transform.SetParent(level.transform, false);
        // The anchor sits midway between the rows: rows -4 and 0 give y = (-4 + 0) * 0.5 / 2 = -1,
        // the rest height the tests check.
        anchor.transform.position = new Vector3(x, (r0 + r1) * TILE / 2f, 0f);
        GameObject body = new GameObject(name);
        // Callers activate the body themselves; a tower they never activate stays asleep.
        body.SetActive(false);
        body.layer = LayerMask.NameToLayer("Tower");
        // Parented with worldPositionStays false, so the body starts at local zero, that is, at
        // zero offset from its anchor.
        body.transform.SetParent(anchor.transform, false);
        // Height counts every row inclusively: rows -4 to 0 are five rows, 5 * 0.5 = 2.5.
        body.AddComponent<BoxCollider2D>().size = new Vector2(width, (r1 - r0 + 1) * TILE);
        // The child must be named Sprite: the drop and theme tests look it up with Find.
        GameObject sprite = new GameObject("Sprite");
        sprite.transform.SetParent(body.transform, false);
        sprite.AddComponent<SpriteRenderer>();
        TowerBehaviour tower = body.AddComponent<TowerBehaviour>();
        // The anchor's world position is the point the movement deltas count from; min -1 and max
        // 1 around y -1 allow y -2 to 0.
        tower.InitialPosition = anchor.transform.position;
        tower.MinMovementDelta = min;
        tower.MaxMovementDelta = max;
        foreach (Type part in parts)
        {
            // Added while the body is inactive, so tests can write private fields through Set
            // before the parts wake.
            body.AddComponent(part);
        }
        towers[name] = tower;
        return tower;
    }

    /// <summary>The selection feedback prefab with the parts TowerFeedback names.</summary>
    private static void Feedback(GameObject level)
    {
        // Expects each level to contain a TowerManager; the prefab is parented under it.
        TowerManager manager = level.GetComponentInChildren<TowerManager>();
        GameObject prefab = new GameObject("TowerFeedback");
        prefab.transform.SetParent(manager.transform, false);
        // Kept inactive so the template stays dormant; TowerManager receives it through its
        // feedbackPrefab field.
        prefab.SetActive(false);
        TowerFeedback feedback = prefab.AddComponent<TowerFeedback>();
        foreach (string part in new[] { "selection", "mask", "trail", "limit", "glow" })
        {
            GameObject partObject = new GameObject(part);
            partObject.transform.SetParent(prefab.transform, false);
            partObject.AddComponent<SpriteRenderer>();
            // Each part name is also the TowerFeedback field it is assigned to.
            Set(feedback, part, partObject);
        }
        Set(manager, "feedbackPrefab", feedback);
    }

    /// <summary>The floor the player stands on (column 0 row 1), up to column 1: columns 2 and 4 stay clear of tower 3's side rays.</summary>
    private static void Ground(GameObject level)
    {
        // Leaves columns 2 to 4 open, so a tower at column 3 has no floor beside it.
        GameSceneHarness.Floor(level, -4, 1);
    }

    /// <summary>A finger lands on the tower, drags it by worldDelta in steps of a frame each, then lifts.</summary>
    private void Drag(TowerBehaviour tower, Vector2 worldDelta, float settle = 0.5f, int steps = 8)
    {
        // Every step's target is measured from this starting point, not from the tower's current
        // position, so the finger follows the straight line from start to start + worldDelta even
        // when the tower clamps.
        Vector2 start = tower.transform.position;
        // Finger 1 goes down on the tower's screen point and is held for two frames before moving.
        EngineHost.SetTouches(GameSceneHarness.Finger(1, game.ScreenOfWorld(start)));
        EngineHost.Frames(2);
        for (int i = 1; i <= steps; i++)
        {
            // Step i reaches i/steps of the way; with worldDelta (0, 1) and 8 steps, each frame
            // moves the finger 0.125 world units.
            Vector2 point = game.ScreenOfWorld(start + worldDelta * i / steps);
            EngineHost.SetTouches(new Touch { fingerId = 1, position = point, phase = TouchPhase.Moved });
            EngineHost.Frame();
        }
        // No touches means the finger lifted; settle seconds then let the tower snap and its
        // events fire, and passing 0 samples the position right after release.
        EngineHost.SetTouches();
        EngineHost.RunFor(settle);
    }

    private string GameState()
    {
        // Reads GameManager's private state machine; Type.Name of a generic type carries its
        // arity, hence names such as GameIdleState`1.
        return Get<TetragonStateMachine<IGame>>(game.GameManager, "stateMachine").CurrentState.GetType().Name;
    }

    /// <summary>A tower finds the player with rays 0.5 to each side of its axis (GetCollisions): the body is widened to meet them.</summary>
    private static void Widen(GameObject level)
    {
        // A body 1 wide reaches 0.5 either side of the player's centre.
        level.GetComponentInChildren<PlayerController>().GetComponent<BoxCollider2D>().size = new Vector2(1f, 0.9f);
    }

    private string PlayerState()
    {
        // Named like GameState, e.g. PlayerDeathState`1.
        return game.Player.GetStateMachine().CurrentState.GetType().Name;
    }

    [Fact]
    public void DraggedTowerSlidesAlongItsAxisWithinItsLimitsAndSnaps()
    {
        Play(level =>
        {
            Ground(level);
            // Rests at y -1 and may move between y -2 and 0.
            Tower(level, "Lift", 3, -4, 0, -1f, 1f).gameObject.SetActive(true);
        });
        TowerBehaviour lift = towers["Lift"];

        // The 0.4 sideways part is lost because the tower moves only along its up; 0.65 up from -1
        // ends at 0, the maximum.
        Drag(lift, new Vector2(0.4f, 0.65f));

        Assert.Equal(new Vector3(1.5f, 0f, 0f), lift.transform.position);
        Assert.Equal(lift.MaxPosition, (Vector2)lift.transform.position);
        Assert.Equal(1, game.Events.Count(TowerEvent.COUNT_TOWER_MOVE));
        Assert.Equal(1, game.Events.Count(TowerEvent.FINISHED_TOWER_MOVE));
        Assert.Equal("GameIdleState`1", GameState());

        // Five units down is far past the limit, so the tower clamps at its minimum of -2, and
        // this counts as a second move.
        Drag(lift, new Vector2(0f, -5f));

        Assert.Equal(new Vector3(1.5f, -2f, 0f), lift.transform.position);
        Assert.Equal(2, game.Events.Count(TowerEvent.COUNT_TOWER_MOVE));
        Assert.Empty(errors);
    }

    [Fact]
    public void ImmovableLockedAndUnpoweredTowersStayAndShortMovesAreNotCounted()
    {
        Play(level =>
        {
            // Floor only under columns -1 to 1, clear of the towers at -3, 3 and 5.
            GameSceneHarness.Floor(level, -1, 1);
            Tower(level, "Lift", 3, -4, 0, -1f, 1f).gameObject.SetActive(true);
            TowerBehaviour gate = Tower(level, "Gate", -3, -4, 0, -1f, 1f);
            // Tagged TriggerTower, Gate is expected to ignore the drag.
            gate.gameObject.tag = "TriggerTower";
            gate.gameObject.SetActive(true);
            // Zero min and max leave Fixed no range, and no TOWER_MOVE may name it.
            Tower(level, "Fixed", 5, -4, 0, 0f, 0f).gameObject.SetActive(true);
        });

        Drag(towers["Gate"], new Vector2(0f, 1f));
        Drag(towers["Fixed"], new Vector2(0f, 1f));
        // A 0.3 drag falls short: Lift ends back at -1 and no move is counted.
        Drag(towers["Lift"], new Vector2(0f, 0.3f));

        Assert.Equal(-1f, towers["Gate"].transform.position.y);
        Assert.Equal(-1f, towers["Fixed"].transform.position.y);
        Assert.DoesNotContain(game.Events.Received, e => e.Key.Equals(TowerEvent.TOWER_MOVE) && e.Value == (object)towers["Fixed"]);
        Assert.Equal(-1f, towers["Lift"].transform.position.y);
        Assert.Equal(0, game.Events.Count(TowerEvent.COUNT_TOWER_MOVE));
        // Releases still raise FINISHED_TOWER_MOVE for at least two of the three drags.
        Assert.True(game.Events.Count(TowerEvent.FINISHED_TOWER_MOVE) >= 2);

        // With canUseLantern off, even a full one-unit drag leaves Lift at -1.
        game.Level.canUseLantern = false;
        Drag(towers["Lift"], new Vector2(0f, 1f));

        Assert.Equal(-1f, towers["Lift"].transform.position.y);
        Assert.Empty(errors);
    }

    [Fact]
    public void MirrorTowerMovesItsLinkedTowersInvertedWhereSet()
    {
        Play(level =>
        {
            GameSceneHarness.Floor(level, -1, 1);
            TowerBehaviour follower = Tower(level, "Follower", 5, -4, 0, -1f, 1f);
            TowerBehaviour inverse = Tower(level, "Inverse", -3, -4, 0, -1f, 1f);
            TowerBehaviour master = Tower(level, "Master", 3, -4, 0, -1f, 1f, typeof(MirrorTowerBehaviour));
            // targets is private, so it is written through Set while the master is inactive; only
            // the second target is inverted.
            Set(master.GetComponent<MirrorTowerBehaviour>(), "targets", new[]
            {
                new MirrorTowerTarget { target = follower },
                new MirrorTowerTarget { target = inverse, inverseMovement = true }
            });
            follower.gameObject.SetActive(true);
            inverse.gameObject.SetActive(true);
            master.gameObject.SetActive(true);
        });

        // Master rises 1 to y 0; Follower takes the same offset to 0, and Inverse takes -1, going
        // from -1 to -2.
        Drag(towers["Master"], new Vector2(0f, 1f));

        Assert.Equal(0f, towers["Master"].transform.position.y);
        Assert.Equal(0f, towers["Follower"].transform.position.y);
        Assert.Equal(-2f, towers["Inverse"].transform.position.y);
        Assert.Empty(errors);
    }

    [Fact]
    public void LooseTowerFallsOnceReleased()
    {
        Play(level =>
        {
            GameSceneHarness.Floor(level, -1, 1);
            TowerBehaviour prop = Tower(level, "Prop", 3, -4, 0, -1f, 1f, typeof(LooseTowerBehaviour));
            // canInteract is set so the loose tower can still be dragged.
            Set(prop.GetComponent<LooseTowerBehaviour>(), "canInteract", true);
            prop.gameObject.SetActive(true);
        });
        TowerBehaviour prop = towers["Prop"];
        // With no floor under column 3, the prop sinks to its minimum, -1 + -1 = -2, checked to
        // two decimals.
        EngineHost.RunFor(3f);
        Assert.Equal(-2f, prop.transform.position.y, 2);

        // A settle of 0 samples the height right at release, before the prop falls again.
        Drag(prop, new Vector2(0f, 2f), 0f);
        float held = prop.transform.position.y;
        EngineHost.RunFor(3f);

        Assert.True(held > -1.5f, "dragged up to " + held);
        Assert.Equal(-2f, prop.transform.position.y, 2);
        Assert.Empty(errors);
    }

    [Fact]
    public void LooseTowerLandingOnThePlayerKillsIt()
    {
        Play(level =>
        {
            Widen(level);
            GameSceneHarness.Floor(level, -1, 1);
            // Rows 4 to 6 put the anchor at y 2.5, above the player in column 0; its range of -3
            // to 0 would let it reach -0.5.
            Tower(level, "Hang", 0, 4, 6, -3f, 0f, typeof(LooseTowerBehaviour)).gameObject.SetActive(true);
        });
        EngineHost.RunFor(2f);

        Assert.True(game.Events.Count(GameEvent.KILL_PLAYER) > 0);
        // The tower's bottom, centre minus half its 1.5 height, must stay at or above 0.5 + 0.25 -
        // 0.45 - 0.01 = 0.29, far above the -1.25 it would reach at its minimum.
        Assert.True(towers["Hang"].transform.position.y - 1.5f * 0.5f >= 0.5f + 0.25f - 0.45f - 0.01f, "the tower stops on the player");
        Assert.Empty(errors);
    }

    [Fact]
    public void SteamTowersStepToEachTimerTargetWithSteamAndCoolDown()
    {
        Play(level =>
        {
            GameSceneHarness.Floor(level, -1, 1);
            TowerBehaviour up = Tower(level, "Up", 3, -4, 0, -1f, 2f, typeof(SteamTowerBehaviour));
            // MAX sends Up to its top limit, -1 + 2 = 1.
            Set(up.GetComponent<SteamTowerBehaviour>(), "targetType", TimerTargetType.MAX);
            // A Steam child with Fire inside it; TowerSteam is added only once both exist, and the
            // test later finds them by the path Steam/Fire.
            GameObject steam = new GameObject("Steam");
            steam.transform.SetParent(up.transform, false);
            steam.AddComponent<ParticleSystem>();
            GameObject fire = new GameObject("Fire");
            fire.transform.SetParent(steam.transform, false);
            fire.AddComponent<ParticleSystem>();
            fire.AddComponent<SpriteRenderer>();
            steam.AddComponent<TowerSteam>();
            up.gameObject.SetActive(true);
            TowerBehaviour down = Tower(level, "Down", 5, -4, 0, -1f, 2f, typeof(SteamTowerBehaviour));
            // MIN sends Down to -1 + -1 = -2.
            Set(down.GetComponent<SteamTowerBehaviour>(), "targetType", TimerTargetType.MIN);
            down.gameObject.SetActive(true);
            TowerBehaviour back = Tower(level, "Back", -3, -4, 0, -2f, 2f, typeof(SteamTowerBehaviour));
            // Back starts 2 below its anchor, at y -3, with no targetType set, and is expected to
            // end at zero offset, y -1.
            back.transform.localPosition = new Vector3(0f, -2f, 0f);
            back.gameObject.SetActive(true);
        });
        ParticleSystem fireParticles = towers["Up"].transform.Find("Steam/Fire").GetComponent<ParticleSystem>();

        // At 1.5 s Up is warming: its fire plays and it is Deadly.
        EngineHost.RunFor(1.5f);
        Assert.True(fireParticles.isPlaying);
        Assert.True(towers["Up"].GetComponent<SteamTowerBehaviour>().Deadly);
        EngineHost.RunFor(3f);

        Assert.Equal(1f, towers["Up"].transform.position.y, 2);
        Assert.Equal(-2f, towers["Down"].transform.position.y, 2);
        Assert.Equal(-1f, towers["Back"].transform.position.y, 2);
        // At least one cool-down for each of the three towers.
        Assert.True(game.Events.Count(TowerEvent.STEAM_TOWER_COOLED_DOWN) >= 3);
        // After cooling, the steam keeps playing but Deadly is off.
        Assert.True(towers["Up"].transform.Find("Steam").GetComponent<ParticleSystem>().isPlaying);
        Assert.False(towers["Up"].GetComponent<SteamTowerBehaviour>().Deadly);
        Assert.Empty(errors);
    }

    [Fact]
    public void SteamTowerPushingThePlayerKillsIt()
    {
        Play(level =>
        {
            Widen(level);
            // Floors stop at column -1 and restart at 2, leaving a gap at x 0 and 0.5 that the
            // vent fills: one unit wide and centred at 0.25.
            GameSceneHarness.Floor(level, -4, -1);
            GameSceneHarness.Floor(level, 2, 4);
            TowerBehaviour vent = Tower(level, "Vent", TILE / 2f, 2f * TILE, -4, 0, 0f, 1f, typeof(SteamTowerBehaviour));
            // MAX lifts the vent by 1 into the player standing above it.
            Set(vent.GetComponent<SteamTowerBehaviour>(), "targetType", TimerTargetType.MAX);
            vent.gameObject.SetActive(true);
        });
        // Waits at most 3 s for a kill; one more frame lets the player's death state take over.
        GameSceneHarness.RunUntil(() => game.Events.Count(GameEvent.KILL_PLAYER) > 0, 3f);
        EngineHost.Frame();

        Assert.True(towers["Vent"].GetComponent<SteamTowerBehaviour>().Deadly);
        Assert.Equal("PlayerDeathState`1", PlayerState());
        Assert.Empty(errors);
    }

    [Fact]
    public void DropTowerShakesThenFallsUnderThePlayer()
    {
        Play(level =>
        {
            GameSceneHarness.Floor(level, -4, -1);
            GameSceneHarness.Floor(level, 2, 4);
            // Same gap as in the vent test; a range of -1 to 0 lets the tower fall to y -2.
            TowerBehaviour drop = Tower(level, "Drop", TILE / 2f, 2f * TILE, -4, 0, -1f, 0f, typeof(DropTowerBehaviour));
            DropTowerScriptableObject settings = ScriptableObject.CreateInstance<DropTowerScriptableObject>();
            // The settings reach DropTowerBehaviour through its private scriptableObject field.
            settings.shakeTime = 1f;
            settings.shakeHertz = 0.05f;
            settings.shakeDistance = 0.12f;
            Set(drop.GetComponent<DropTowerBehaviour>(), "scriptableObject", settings);
            drop.gameObject.SetActive(true);
        });
        TowerBehaviour drop = towers["Drop"];
        Transform sprite = drop.transform.Find("Sprite");

        bool shook = false;
        // Over 20 frames the sprite must leave x 0 at least once while the body holds at -1.
        for (int i = 0; i < 20; i++)
        {
            EngineHost.Frame();
            shook |= sprite.localPosition.x != 0f;
        }
        Assert.True(shook);
        Assert.Equal(-1f, drop.transform.position.y);
        EngineHost.RunFor(2f);

        // After the fall the tower rests at its minimum, its sprite is back at x 0 and its input
        // stays disabled.
        Assert.Equal(-2f, drop.transform.position.y, 2);
        Assert.Equal(0f, sprite.localPosition.x);
        Assert.False(drop.InputEnabled);
        Assert.Empty(errors);
    }

    [Fact]
    public void SpikeKillsWhatTouchesItAndBlocksBurst()
    {
        ExplodeBlocks blocks = null;
        Play(level =>
        {
            GameSceneHarness.Floor(level, -4, 4);
            GameObject spike = new GameObject("Spike");
            spike.transform.SetParent(level.transform, false);
            // The spike's trigger sits at (1, 0.5), where the player is later placed.
            spike.transform.position = new Vector3(1f, 0.5f, 0f);
            spike.AddComponent<BoxCollider2D>().isTrigger = true;
            spike.AddComponent<SpikeBehaviour>();
            GameObject burst = new GameObject("Blocks");
            // The parent starts inactive, so the burst waits until the test enables it.
            burst.SetActive(false);
            burst.transform.SetParent(level.transform, false);
            foreach (float x in new[] { -1f, 1f })
            {
                GameObject block = new GameObject("Block");
                block.transform.SetParent(burst.transform, false);
                block.transform.localPosition = new Vector3(x, 0f, 0f);
                block.AddComponent<Rigidbody2D>();
            }
            blocks = burst.AddComponent<ExplodeBlocks>();
        });
        // No spike contact before the player is moved.
        Assert.Equal(0, game.Events.Count(PlayerEvent.ON_TOUCH_SPIKE));

        game.Player.transform.position = new Vector3(1f, 0.5f, 0f);
        // Three frames give physics time to report the trigger contact.
        EngineHost.Frames(3);
        Assert.Equal(1, game.Events.Count(PlayerEvent.ON_TOUCH_SPIKE));
        Assert.Equal("PlayerDeathState`1", PlayerState());

        blocks.gameObject.SetActive(true);
        EngineHost.Frame();
        Rigidbody2D[] bodies = blocks.GetComponentsInChildren<Rigidbody2D>();
        // GetComponentsInChildren returns the blocks in hierarchy order, so index 0 is the block
        // at x -1 and is pushed left.
        Assert.Equal(new Vector2(-50f, 25f), bodies[0].velocity);
        Assert.Equal(new Vector2(50f, 25f), bodies[1].velocity);
        Assert.Empty(errors);
    }

    /// <summary>The editing calls a level tool makes: a theme for a taller tower, then a hidden top tile.</summary>
    [Fact]
    public void ANewThemeRebuildsEveryTileUnderTheTowerAndAHiddenTopTileLeavesOneColliderBelow()
    {
        TowerBehaviour themed = null;
        Play(level =>
        {
            Ground(level);
            // The harness builds the tower at column 3, rows -4 to 0.
            themed = GameSceneHarness.Tower(level, 3, -4, 0);
        });
        GameObject tile = new GameObject("Tile");
        tile.AddComponent<SpriteRenderer>();
        GameObject old = themed.transform.Find("Sprite").gameObject;
        // spriteObject is the template copied for each tile; spritesList starts with only the
        // existing Sprite child.
        Set(themed, "spriteObject", tile);
        Set(themed, "spritesList", new List<GameObject> { old });
        Sprite top = Sprite.Create(null, new Rect(), Vector2.zero), body = Sprite.Create(null, new Rect(), Vector2.zero);
        List<Sprite> none = new List<Sprite>();

        // TowerSize is set before RedefineTheme, which builds one tile per unit: a top tile, then
        // body tiles.
        themed.TowerSize = 3;
        themed.RedefineTheme(new List<Sprite> { top }, new List<Sprite> { body }, none, none, none, none, none, none, none, none, none, null, none, "Stone", Color.white, Color.white);
        List<GameObject> tiles = Get<List<GameObject>>(themed, "spritesList");
        // Unity's == reports the replaced tile as destroyed.
        Assert.True(old == null);
        Assert.Equal(new[] { top, body, body }, tiles.Select(t => t.GetComponent<SpriteRenderer>().sprite));
        // Tiles step down one unit each from the top tile at local 0.
        Assert.Equal(new[] { Vector3.zero, new Vector3(0f, -1f, 0f), new Vector3(0f, -2f, 0f) }, tiles.Select(t => t.transform.localPosition));

        tiles[0].SetActive(false);
        // The signature is refreshed before the colliders are rebuilt.
        themed.UpdateCollidersSignature();
        themed.UpdateColliders();
        BoxCollider2D collider = Assert.Single(themed.GetComponents<BoxCollider2D>());
        // The two visible tiles, at -1 and -2, merge into one box, 1 by 2, centred at -1.5.
        Assert.Equal((new Vector2(1f, 2f), new Vector2(0f, -1.5f)), (collider.size, collider.offset));
        Assert.Empty(errors);
    }
}
