/*
 * Builds a lever and a door by hand inside the first level of a started game, then drives them by
 * running the engine and dispatching interaction events. Begin builds a level with a floor, and
 * for FF_Lv_01 adds a door at (1.5, 1) and a lever at cell (1, 1) that acts on that door. The
 * tests read the player's state name, the lever's event count, the door's collider and its halves'
 * positions. Private fields are read and written through Get and Set. The last test leaves the
 * game and checks how TriggerGeneric, TriggerListener2D and SelectTowerTrigger react to a tower
 * entering and leaving a trigger zone.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

/// <summary>
/// Levers, doors and the generic triggers, in a level of the game scene, with the player standing
/// in the lever's trigger.
/// </summary>
public class LeverDoorTests : EngineTest
{
    /// <summary>
    /// The game and the lever and door are filled in by Begin's level builder, or by a test's own
    /// builder, when the game starts.
    /// </summary>
    private GameSceneHarness game;
    private TriggerLever lever;
    private DoorBehaviour door;
    /// <summary>
    /// Counts calls to the lever's interactEvents, so it shows how many times the lever actually
    /// acted.
    /// </summary>
    private int leverEvents;


    /// <summary>A door as the scene holds it: two sliding halves and two lockers, each with an Animator.</summary>
    private static DoorBehaviour Door(GameObject level, Vector3 position)
    {
        GameObject doorObject = GameSceneHarness.Child(level, "Door", position);
        // The door's solid collider is what the tests watch: once the door opens, the collider is
        // turned off.
        doorObject.AddComponent<BoxCollider2D>().size = new Vector2(0.5f, 1f);
        DoorBehaviour built = doorObject.AddComponent<DoorBehaviour>();
        // Each named part becomes a child with an Animator and is stored in the private
        // DoorBehaviour field of the same name.
        foreach (string part in new[] { "spritesParentBottom", "spritesParentTop", "lockerBottom", "lockerTop" })
        {
            GameObject partObject = GameSceneHarness.Child(doorObject, part, position);
            partObject.AddComponent<Animator>();
            Set(built, part, partObject);
        }
        return built;
    }

    /// <summary>A lever (trigger circle, Rigidbody2D, Animator) at a grid cell, with an anchor and its actors.</summary>
    private static TriggerLever Lever(GameObject level, int col, int row, bool repeatable, params Behaviour[] actors)
    {
        // A grid cell is placed by multiplying column and row by GameSceneHarness.TILE.
        GameObject leverObject = GameSceneHarness.Child(level, "Lever", new Vector3(col * GameSceneHarness.TILE, row * GameSceneHarness.TILE, 0f));
        // The object stays inactive while its fields are set and is activated at the end. Unity
        // runs Awake and OnEnable on activation, so the lever's start-up code sees every field
        // filled in.
        leverObject.SetActive(false);
        TriggerLever built = leverObject.AddComponent<TriggerLever>();
        // The CircleCollider2D is fetched and not added, so it is already on the object once
        // TriggerLever is added. It becomes a trigger of radius 0.3.
        leverObject.GetComponent<CircleCollider2D>().isTrigger = true;
        leverObject.GetComponent<CircleCollider2D>().radius = 0.3f;
        built.playerInteractingAnchorPosition = GameSceneHarness.Child(leverObject, "Anchor", leverObject.transform.position).transform;
        built.interactEvents = new UnityEvent();
        Set(built, "triggerLeverAnimator", GameSceneHarness.Child(leverObject, "Model", leverObject.transform.position).AddComponent<Animator>());
        // The actors are stored in the given order; the repeatable-lever test depends on that
        // order.
        Set(built, "registeredActors", new List<Behaviour>(actors));
        Set(built, "repeatableAction", repeatable);
        leverObject.SetActive(true);
        return built;
    }

    private void Begin(bool repeatable, Vector3 leverRotation)
    {
        // Index 0 starts the game on FF_Lv_01, which is the only level that gets the lever and the
        // door.
        game = GameSceneHarness.Start(Ambient.FRUITFUL_FOREST, 0, level =>
        {
            GameSceneHarness.Floor(level, -4, 4);
            if (level.name == "FF_Lv_01")
            {
                door = Door(level, new Vector3(1.5f, 1f, 0f));
                lever = Lever(level, 1, 1, repeatable, door);
                // The rotation is applied after the lever is built. A 90° turn about z is what
                // keeps the player from taking focus in the third test.
                lever.transform.eulerAngles = leverRotation;
                lever.interactEvents.AddListener(() => leverEvents++);
            }
        });
    }

    private string PlayerState()
    {
        return game.Player.GetStateMachine().CurrentState.GetType().Name;
    }

    [Fact]
    public void PlayerAtTheLeverPullsItAndTheDoorOpens()
    {
        Begin(false, Vector3.zero);
        EngineHost.RunFor(1f);

        Assert.StartsWith("PlayerLeverInteractState", PlayerState());
        // After one second the player has been moved to x 0.5, checked to two decimals.
        Assert.Equal(0.5f, game.Player.GetPosition().x, 2);
        Assert.Equal(1, leverEvents);
        // The lever's model Animator has its Open bool set as soon as it is pulled.
        Assert.True(lever.GetComponentInChildren<Animator>().GetBool("Open"));
        EngineHost.RunFor(2f);
        // Two more seconds let the door open: its collider is disabled and the open sound is
        // playing.
        Assert.False(door.GetComponent<Collider2D>().enabled);
        Assert.True(AudioManager.Instance.IsPlaying(TetragonConstants.FMODEventsPath.eventPaths[SoundEffectName.DOOR_OPEN]));
        Assert.Empty(errors);
    }

    [Fact]
    public void AOneShotLeverActsOnceAndAnOpenDoorStaysOpen()
    {
        Begin(false, Vector3.zero);
        EngineHost.RunFor(3f);
        // A second interaction request, then a direct trigger on the already open door.
        GameEventManager.Instance.DispatchEvent(PlayerEvent.READY_TO_INTERACT);
        door.OnTriggerAction();
        EngineHost.RunFor(2f);

        // The one-shot lever still has a single event, and its own collider is off, so it can't be
        // used again.
        Assert.Equal(1, leverEvents);
        Assert.False(lever.GetComponent<Collider2D>().enabled);
        Assert.False(door.GetComponent<Collider2D>().enabled);
        // The halves stay at their open positions, bottom at -1 and top at 2, so the second
        // trigger did not close the door.
        Assert.Equal(-1f, Get<GameObject>(door, "spritesParentBottom").transform.localPosition.y, 2);
        Assert.Equal(2f, Get<GameObject>(door, "spritesParentTop").transform.localPosition.y, 2);
        Assert.Empty(errors);
    }

    [Fact]
    public void ALeverTurnedAwayFromThePlayerTakesNoFocus()
    {
        Begin(false, new Vector3(0f, 0f, 90f));
        EngineHost.RunFor(1f);

        // With the lever turned 90°, the player stays idle, nothing fires and the door stays shut.
        Assert.StartsWith("PlayerIdleState", PlayerState());
        Assert.Equal(0, leverEvents);
        Assert.True(door.GetComponent<Collider2D>().enabled);
    }

    [Fact]
    public void ARepeatableLeverCallsItsActorsEachTimeUpToTheFirstThatIsNoActor()
    {
        // The actor list is octopus, a plain Animator, then the door. The Animator is a Behaviour
        // but not an actor, so the loop stops there and the door is never reached.
        OctopusBehaviour octopus = null;
        game = GameSceneHarness.Start(Ambient.FRUITFUL_FOREST, 0, level =>
        {
            GameSceneHarness.Floor(level, -4, 4);
            if (level.name == "FF_Lv_01")
            {
                GameObject octopusObject = GameSceneHarness.Child(level, "Octopus", Vector3.zero);
                octopus = octopusObject.AddComponent<OctopusBehaviour>();
                Set(octopus, "octopusReference", GameSceneHarness.Child(octopusObject, "Tentacles", Vector3.zero));
                Get<GameObject>(octopus, "octopusReference").AddComponent<Animator>();
                door = Door(level, new Vector3(1.5f, 1f, 0f));
                // The lever is repeatable, so it can be pulled again.
                lever = Lever(level, 1, 1, true, octopus, octopusObject.AddComponent<Animator>(), door);
            }
        });
        EngineHost.RunFor(1f);
        GameEventManager.Instance.DispatchEvent(PlayerEvent.READY_TO_INTERACT);
        EngineHost.RunFor(2f);

        // The octopus was opened twice: once on the player's first pull and once on the
        // READY_TO_INTERACT dispatched after it.
        Assert.Equal(2, Get<int>(octopus, "openTimeCount"));
        Assert.True(Get<GameObject>(octopus, "octopusReference").GetComponent<Animator>().GetBool("Open"));
        // A repeatable lever keeps its collider enabled, unlike the one-shot lever.
        Assert.True(lever.GetComponent<Collider2D>().enabled);
        // The door comes after the non-actor Animator, so its private open flag stays false.
        Assert.False(Get<bool>(door, "open"));
        Assert.Empty(errors);
    }

    [Fact]
    public void GenericTriggersPassTheTriggerMessagesOnToTheirEvents()
    {
        // This test uses no game scene: one trigger box carries all three trigger components, and
        // a separate tower object moves in and out of it.
        GameObject zone = new GameObject("Zone");
        zone.AddComponent<BoxCollider2D>().isTrigger = true;
        int enter = 0, stay = 0, exit = 0, released = 0;
        List<Collider2D> heard = new List<Collider2D>();
        TriggerGeneric generic = zone.AddComponent<TriggerGeneric>();
        generic.OnTriggerEnterAction = new UnityEvent();
        generic.OnTriggerStayAction = new UnityEvent();
        generic.OnTriggerExitAction = new UnityEvent();
        generic.OnTriggerEnterAction.AddListener(() => enter++);
        generic.OnTriggerStayAction.AddListener(() => stay++);
        generic.OnTriggerExitAction.AddListener(() => exit++);
        TriggerListener2D listener = zone.AddComponent<TriggerListener2D>();
        listener.OnTriggerEnter2DEvent = new Collider2DEvent();
        listener.OnTriggerStay2DEvent = new Collider2DEvent();
        listener.OnTriggerExit2DEvent = new Collider2DEvent();
        // Only enter and exit are recorded here, so the list should end up holding the tower's
        // collider exactly twice.
        listener.OnTriggerEnter2DEvent.AddListener(heard.Add);
        listener.OnTriggerExit2DEvent.AddListener(heard.Add);
        SelectTowerTrigger select = zone.AddComponent<SelectTowerTrigger>();
        Set(select, "onReleaseToweOnTrigger", new UnityEvent());
        Get<UnityEvent>(select, "onReleaseToweOnTrigger").AddListener(() => released++);
        GameObject tower = new GameObject("Tower");
        tower.transform.position = new Vector3(5f, 0f, 0f);
        tower.AddComponent<BoxCollider2D>();
        // Unity 2D physics sends trigger messages only when one of the two colliders has a
        // Rigidbody2D, so the tower gets one.
        tower.AddComponent<Rigidbody2D>();
        EngineHost.Frames(2);
        // The tower starts at x 5, outside the zone, so a finished tower move releases nothing.
        GameEventManager.Instance.DispatchEvent(TowerEvent.FINISHED_TOWER_MOVE);
        Assert.Equal(0, released);

        // Moved inside the zone; three frames let the physics step report enter and stay before
        // the move finishes.
        tower.transform.position = new Vector3(0.5f, 0f, 0f);
        EngineHost.Frames(3);
        GameEventManager.Instance.DispatchEvent(TowerEvent.FINISHED_TOWER_MOVE);
        Assert.Equal(1, enter);
        Assert.True(stay > 0);
        Assert.Equal(1, released);

        // Moved out again: exit fires once, and a further finished move is not counted as a
        // release.
        tower.transform.position = new Vector3(5f, 0f, 0f);
        EngineHost.Frames(2);
        GameEventManager.Instance.DispatchEvent(TowerEvent.FINISHED_TOWER_MOVE);
        Assert.Equal(1, exit);
        Assert.Equal(1, released);
        Assert.Equal(new[] { tower.GetComponent<Collider2D>(), tower.GetComponent<Collider2D>() }, heard);
    }
}
