/*
 * Builds the environment puzzles from bare objects. It drives them by moving transforms by hand
 * and dispatching, through the global GameEventManager, the events the game sends when a tower has
 * snapped or the world has settled. Symbol pairs are linked both ways through their private
 * matchSymbol fields. Objects stay inactive while their fields are set, so each component starts
 * with everything in place. The castle and dungeon tests read IsConnected and the gate, cinematic
 * or UnityEvent that should follow. The temple test relies on 2D trigger contacts instead, so it
 * advances two frames after each move for physics to report them. Each test also asserts that no
 * errors were logged.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using Xunit;

/// <summary>
/// The environment puzzles: symbol pairs checked when a tower has snapped or the world has
/// settled after a rotation, and the temple's symbol slots filled through 2D triggers.
/// </summary>
public class PuzzleTests : EngineTest
{

    private static SymbolCastle Symbol(GameObject parent, Vector3 position, bool dispatchEvent)
    {
        // The symbol object is inactive while glowFeedback and dispatchEvent are set, then
        // activated so the component starts with both fields in place.
        GameObject symbolObject = GameSceneHarness.Child(parent, "Symbol", position);
        symbolObject.SetActive(false);
        SymbolCastle symbol = symbolObject.AddComponent<SymbolCastle>();
        Set(symbol, "glowFeedback", GameSceneHarness.Child(symbolObject, "Glow", position));
        Set(symbol, "dispatchEvent", dispatchEvent);
        symbolObject.SetActive(true);
        return symbol;
    }

    private static void Pair(SymbolCastle a, SymbolCastle b)
    {
        // Each side points at the other, so either symbol can check the pair.
        Set(a, "matchSymbol", b);
        Set(b, "matchSymbol", a);
    }

    /// <summary>What a tower sends once it has snapped to the grid.</summary>
    private static void TowerSnapped(GameObject tower)
    {
        // The tower's TowerBehaviour goes with the event, and one frame follows so the reactions
        // have run before the asserts.
        GameEventManager.Instance.DispatchEvent(TowerEvent.FINISHED_TOWER_SNAP_ANIMATION, tower.GetComponent<TowerBehaviour>());
        EngineHost.Frame();
    }

    [Fact]
    public void MatchingEveryCastleSymbolOpensTheGateAndAWrongArrangementDoesNot()
    {
        GameObject castle = new GameObject("Castle");
        // The castle stays inactive until the cinematic, symbols and towers are wired up.
        castle.SetActive(false);
        FruitfulForestCastleBehaviour gate = castle.AddComponent<FruitfulForestCastleBehaviour>();
        FixedRotationBehaviour fixedRotation = castle.AddComponent<FixedRotationBehaviour>();
        PlayableDirector cinematic = GameSceneHarness.Child(castle, "OpenGate", Vector3.zero).AddComponent<PlayableDirector>();
        cinematic.playableAsset = ScriptableObject.CreateInstance<TimelineAsset>();
        Set(gate, "openGateCinematic", cinematic);
        SymbolCastle slot1 = Symbol(castle, new Vector3(0f, 2f, 0f), false);
        SymbolCastle slot2 = Symbol(castle, new Vector3(2f, 2f, 0f), false);
        GameObject tower1 = GameSceneHarness.Child(null, "Tower1", Vector3.zero);
        GameObject tower2 = GameSceneHarness.Child(null, "Tower2", new Vector3(2f, 0f, 0f));
        Set(gate, "symbolTowers", new[] { tower1.AddComponent<TowerBehaviour>(), tower2.AddComponent<TowerBehaviour>() });
        // Tower symbols are created with dispatchEvent true and the castle slots with false. Each
        // mark starts 2 units below its slot, so no pair is met at first.
        SymbolCastle mark1 = Symbol(tower1, new Vector3(0f, 0f, 0f), true);
        SymbolCastle mark2 = Symbol(tower2, new Vector3(2f, 0f, 0f), true);
        Pair(slot1, mark1);
        Pair(slot2, mark2);
        castle.SetActive(true);
        EngineHost.Frame();

        // Only the first tower brought its symbol up to the castle's: that pair glows, the gate stays shut.
        tower1.transform.position = new Vector3(0f, 1.7f, 0f);
        TowerSnapped(tower1);
        Assert.True(slot1.IsConnected && mark1.IsConnected);
        Assert.True(Get<GameObject>(mark1, "glowFeedback").activeSelf);
        Assert.True(Get<GameObject>(slot1, "glowFeedback").activeSelf);
        Assert.False(slot2.IsConnected);
        Assert.NotEqual(PlayState.Playing, cinematic.state);
        // FixedRotationBehaviour stays active while the gate is shut.
        Assert.True(fixedRotation.activeBehaviour);

        // Half a unit from its slot is too far, so this pair stays apart and the gate stays shut.
        tower2.transform.position = new Vector3(2f, 2.5f, 0f);
        TowerSnapped(tower2);
        Assert.NotEqual(PlayState.Playing, cinematic.state);

        tower2.transform.position = new Vector3(2f, 2f, 0f);
        // With both pairs met, the cinematic plays, fixed rotation turns off, both towers stop
        // taking input, and the symbols record gateOpen.
        TowerSnapped(tower2);
        Assert.Equal(PlayState.Playing, cinematic.state);
        Assert.False(fixedRotation.activeBehaviour);
        Assert.False(tower1.GetComponent<TowerBehaviour>().InputEnabled);
        Assert.False(tower2.GetComponent<TowerBehaviour>().InputEnabled);
        Assert.True(slot1.gateOpen && mark2.gateOpen);

        // Once open, a tower moved away no longer breaks the pairs.
        tower1.transform.position = Vector3.zero;
        TowerSnapped(tower1);
        // Moving tower1 away after the gate opened leaves its pair connected.
        Assert.True(mark1.IsConnected);
        Assert.Empty(errors);
    }

    [Fact]
    public void TheDungeonCallsItsEventOnceWhenEveryPairMeetsAfterTheWorldSettles()
    {
        GameObject control = new GameObject("DungeonControl");
        // Inactive while the slots, marks and whenAllConnect are set up.
        control.SetActive(false);
        DungeonLevelControl dungeon = control.AddComponent<DungeonLevelControl>();
        int opened = 0;
        dungeon.whenAllConnect = new UnityEvent();
        dungeon.whenAllConnect.AddListener(() => opened++);
        SymbolsDungeon[] slots = new SymbolsDungeon[2];
        SymbolsDungeon[] marks = new SymbolsDungeon[2];
        for (int i = 0; i < 2; i++)
        {
            slots[i] = GameSceneHarness.Child(control, "Slot" + i, new Vector3(i * 2f, 2f, 0f)).AddComponent<SymbolsDungeon>();
            // Slots are children of the control and marks are root objects 2 units below them.
            // Only the marks dispatch events.
            marks[i] = GameSceneHarness.Child(null, "Mark" + i, new Vector3(i * 2f, 0f, 0f)).AddComponent<SymbolsDungeon>();
            Set(slots[i], "matchSymbol", marks[i]);
            Set(marks[i], "matchSymbol", slots[i]);
            Set(marks[i], "dispatchEvent", true);
        }
        control.SetActive(true);
        EngineHost.Frame();

        marks[0].transform.position = new Vector3(0f, 2f, 0f);
        // FINISHED_POSITIONING_OBJECTS makes the pairs check themselves. One pair met is not
        // enough for whenAllConnect.
        GameEventManager.Instance.DispatchEvent(RotationEvent.FINISHED_POSITIONING_OBJECTS);
        Assert.True(marks[0].IsConnected);
        Assert.Equal(0, opened);

        // Grabbing the rotation slider drops the pairs; releasing it checks them again.
        marks[1].transform.position = new Vector3(2f, 2f, 0f);
        // READY_TO_ROTATE, a slider grab, then UNREADY_TO_ROTATE drops every pair, even with both
        // marks now in place.
        GameEventManager.Instance.DispatchEvent(RotationEvent.READY_TO_ROTATE);
        GameEventManager.Instance.DispatchEvent(InputEvent.WORLD_ROTATION_SLIDER_GRAB);
        GameEventManager.Instance.DispatchEvent(RotationEvent.UNREADY_TO_ROTATE);
        Assert.False(marks[0].IsConnected);
        Assert.Equal(0, opened);
        // Release followed by UNREADY_TO_ROTATE checks the pairs again; with both met,
        // whenAllConnect fires once.
        GameEventManager.Instance.DispatchEvent(InputEvent.WORLD_ROTATION_SLIDER_RELEASE);
        GameEventManager.Instance.DispatchEvent(RotationEvent.UNREADY_TO_ROTATE);
        Assert.Equal(1, opened);

        // A further settle event finds the pairs already met and does not fire whenAllConnect
        // again.
        GameEventManager.Instance.DispatchEvent(RotationEvent.FINISHED_POSITIONING_OBJECTS);
        Assert.Equal(1, opened);
        Assert.Empty(errors);
    }

    /// <summary>A temple slot: a trigger box with its match particles.</summary>
    private static TempleSymbolDetector Slot(int index)
    {
        // Slots are root objects spaced 2 units apart along x, with trigger boxes so 2D physics
        // reports symbols entering them.
        GameObject slotObject = GameSceneHarness.Child(null, "Slot" + index, new Vector3(index * 2f, 0f, 0f));
        slotObject.AddComponent<BoxCollider2D>().isTrigger = true;
        TempleSymbolDetector detector = slotObject.AddComponent<TempleSymbolDetector>();
        // The events and the match particle are assigned through public fields, and the particle
        // starts hidden so the test can see it switched on.
        detector.OnSymbolSelected = new UnityEvent();
        detector.OnSymbolUnselected = new UnityEvent();
        detector.matchParticle = GameSceneHarness.Child(slotObject, "Match", slotObject.transform.position).AddComponent<ParticleSystem>();
        detector.matchParticle.gameObject.SetActive(false);
        return detector;
    }

    /// <summary>A temple symbol of a type on a moving block (collider and Rigidbody2D), away from the slots.</summary>
    private static TempleSymbol TempleSymbolOf(TempleSymbolType type, Sprite selected, Sprite deselected, Sprite match)
    {
        // Symbols start at y 10, away from every slot, and are moved in by setting their
        // transform.
        GameObject symbolObject = GameSceneHarness.Child(null, "Symbol" + type, new Vector3(0f, 10f, 0f));
        symbolObject.AddComponent<BoxCollider2D>().size = new Vector2(0.5f, 0.5f);
        // A trigger contact needs a Rigidbody2D on one side, and the slots have none, so it goes
        // on the symbol.
        symbolObject.AddComponent<Rigidbody2D>();
        symbolObject.AddComponent<SpriteRenderer>();
        TempleSymbol symbol = symbolObject.AddComponent<TempleSymbol>();
        Set(symbol, "symbolType", type);
        Set(symbol, "selectedSprite", selected);
        Set(symbol, "deselectedSprite", deselected);
        Set(symbol, "matchSprite", match);
        return symbol;
    }

    [Fact]
    public void TheTempleGateOpensWhenEverySlotHoldsTheSameSymbolAndClosesWhenOneLeaves()
    {
        Sprite selected = Sprite.Create(null, new Rect(), Vector2.zero);
        Sprite deselected = Sprite.Create(null, new Rect(), Vector2.zero);
        // Three separate sprites, compared by reference, show which state each symbol is in.
        Sprite match = Sprite.Create(null, new Rect(), Vector2.zero);
        TempleSymbolDetector[] slots = { Slot(0), Slot(1), Slot(2) };
        GameObject managerObject = new GameObject("TempleGate");
        // The manager stays inactive until symbolDetectors and both events are set.
        managerObject.SetActive(false);
        TempleGateManager manager = managerObject.AddComponent<TempleGateManager>();
        Set(manager, "symbolDetectors", slots);
        int solved = 0, removed = 0;
        manager.OnPuzzleSolved = new UnityEvent();
        manager.OnRemoveSolution = new UnityEvent();
        manager.OnPuzzleSolved.AddListener(() => solved++);
        manager.OnRemoveSolution.AddListener(() => removed++);
        managerObject.SetActive(true);
        TempleSymbol[] alphas = { TempleSymbolOf(TempleSymbolType.ALPHA, selected, deselected, match), TempleSymbolOf(TempleSymbolType.ALPHA, selected, deselected, match), TempleSymbolOf(TempleSymbolType.ALPHA, selected, deselected, match) };
        TempleSymbol beta = TempleSymbolOf(TempleSymbolType.BETA, selected, deselected, match);
        // Two frames let physics pick up the new colliders before any move.
        EngineHost.Frames(2);

        // Moving a symbol onto a slot's position makes the trigger report it. Two frames later the
        // slot holds it and shows the selected sprite.
        alphas[0].transform.position = slots[0].transform.position;
        EngineHost.Frames(2);
        Assert.Same(alphas[0], slots[0].CurrentSymbol);
        Assert.Same(selected, alphas[0].GetComponent<SpriteRenderer>().sprite);

        // Two alphas and a beta: the alphas match and light up, the gate stays shut.
        alphas[1].transform.position = slots[1].transform.position;
        beta.transform.position = slots[2].transform.position;
        EngineHost.Frames(2);
        // The alphas in slots 0 and 1 match, switch to the match sprite and light slot 0's
        // particles. The beta keeps the selected sprite, and slot 2 stays dark.
        Assert.Same(match, alphas[1].GetComponent<SpriteRenderer>().sprite);
        Assert.Same(selected, beta.GetComponent<SpriteRenderer>().sprite);
        Assert.True(slots[0].matchParticle.gameObject.activeSelf);
        Assert.False(slots[2].matchParticle.gameObject.activeSelf);
        Assert.Equal(0, solved);

        // Moving the beta away frees slot 2 and sets the beta back to the deselected sprite.
        beta.transform.position = new Vector3(0f, 10f, 0f);
        EngineHost.Frames(2);
        Assert.Same(deselected, beta.GetComponent<SpriteRenderer>().sprite);
        alphas[2].transform.position = slots[2].transform.position;
        EngineHost.Frames(2);
        // All three slots now hold alphas, so OnPuzzleSolved has fired; the check is > 0 rather
        // than an exact count.
        Assert.True(solved > 0);
        Assert.Equal(0, removed);

        // Taking one alpha out raises OnRemoveSolution once and clears that slot's CurrentSymbol.
        alphas[1].transform.position = new Vector3(0f, 10f, 0f);
        EngineHost.Frames(2);
        Assert.Equal(1, removed);
        Assert.Null(slots[1].CurrentSymbol);
        Assert.Empty(errors);
    }

    [Fact]
    public void TheTemplePointerStartsAtItsMovedHolderAndSlidesAsTheTowerRises()
    {
        GameObject gate = new GameObject("Gate");
        gate.transform.position = new Vector3(5f, 3f, 0f);
        // The holder sits at (6, 3), one unit from the gate's own position, so the test can tell
        // which one the pointer starts at.
        GameObject holder = GameSceneHarness.Child(gate, "Holder", new Vector3(6f, 3f, 0f));
        TempleGatePointer pointer = GameSceneHarness.Child(holder, "Pointer", holder.transform.position).AddComponent<TempleGatePointer>();
        TowerBehaviour tower = new GameObject("Tower").AddComponent<TowerBehaviour>();
        Set(pointer, "currentTower", tower);

        pointer.BeginLevelAction(); // as the LevelManager does when the level begins
        // The pointer starts at its holder's position, not the gate's.
        Assert.Equal(new Vector3(6f, 3f, 0f), pointer.transform.position);
        // Raising the tower by one unit should slide the pointer left along x by the 1.415 the
        // test expects.
        tower.transform.position = new Vector3(0f, 1f, 0f);
        EngineHost.Frame();
        Assert.Equal(new Vector3(6f - 1.415f, 3f, 0f), pointer.transform.position);
        Assert.Empty(errors);
    }
}
