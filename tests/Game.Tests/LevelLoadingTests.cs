/*
 * Builds the game scene through GameSceneHarness and follows what happens to each level from
 * loading to hand-over. GameState reads the game manager's private state machine by reflection.
 * Transition dispatches a level transition and waits until EXIT_TRANSITION is counted again.
 * WithPortalInLevel2 lays out each level, and Restart replays the loading timeline. Every test
 * checks the outcome through scene names, root active flags, the save and CONFIG, and recorded
 * analytics strings. Each test ends by requiring that no errors were logged.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// The MAIN scene's level pipeline: the level CONFIG names is loaded from the ambient's order file,
/// the next one preloaded and snapshotted, START_GAME begins the level, START_LEVEL_TRANSITION
/// records it and swaps scenes; hidden levels are parked and entered through their events.
/// </summary>
public class LevelLoadingTests : EngineTest
{
    private static string GameState(GameSceneHarness game)
    {
        // Returns only the type name; callers compare it with StartsWith rather than equality.
        return Get<TetragonStateMachine<IGame>>(game.GameManager, "stateMachine").CurrentState.GetType().Name;
    }

    private static void Transition(GameSceneHarness game)
    {
        // The count is taken first, so the wait ends on a new EXIT_TRANSITION and not an earlier
        // one. The wait gives up after 5 s, and three more frames let the scene swap settle.
        int exits = game.Events.Count(GameEvent.EXIT_TRANSITION);
        new GameObject("Caller").AddComponent<LevelTransitionCaller>().DispatchLevelTransitionEvent();
        GameSceneHarness.RunUntil(() => game.Events.Count(GameEvent.EXIT_TRANSITION) > exits, 5f);
        EngineHost.Frames(3);
    }

    private static void WithPortalInLevel2(GameObject level)
    {
        // Every level gets a floor from column -4 to 4. Only FF_Lv_02 also gets a tower that
        // carries a HiddenLevelPortalBehaviour.
        GameSceneHarness.Floor(level, -4, 4);
        if (level.name == "FF_Lv_02")
        {
            GameSceneHarness.Tower(level, 6, 1, 1).gameObject.AddComponent<HiddenLevelPortalBehaviour>();
        }
    }

    [Fact]
    public void LevelLoadsStartsAndHandsOverToTheNextOne()
    {
        GameSceneHarness game = GameSceneHarness.Build(Ambient.FRUITFUL_FOREST, 0);
        // Root playable of the loading timeline. Its speed shows whether loading is paused (0) or
        // running (1).
        Playable timeline = game.LoadingDirector.playableGraph.GetRootPlayable(0);
        game.Loading.LoadScreenReady();
        // Right after LoadScreenReady the timeline is held at speed 0. It only runs once
        // RESUME_LOADING has been dispatched.
        Assert.Equal(0.0, timeline.GetSpeed());
        GameSceneHarness.RunUntil(() => game.Events.Count(GameEvent.RESUME_LOADING) > 0, 5f);
        Assert.Equal(1.0, timeline.GetSpeed());
        GameEventManager.Instance.DispatchEvent(GameEvent.START_GAME);
        EngineHost.Frames(3);

        Assert.Equal("FF_Lv_01", game.CurrentScene.name);
        Assert.StartsWith("PlayerIdleState", game.Player.GetStateMachine().CurrentState.GetType().Name);
        Assert.NotNull(Get<PotaTween>(game.CurrentScene.GetComponentInChildren<TowerBehaviour>(), "potaTween"));
        // The next level is already loaded, but its root stays inactive until the transition.
        GameObject next = SceneManager.GetSceneByName("FF_Lv_02").GetRootGameObjects()[0];
        Assert.False(next.activeSelf);
        // The preloaded level's snapshot already has a texture on its first background renderer.
        Assert.NotNull(game.Loader.GetComponentInChildren<LevelSnapshot>().BackgroundRenderers[0].material.mainTexture);
        Assert.Contains("design:Ambient_1:Level_01:level_start", GameAnalyticsSDK.GameAnalytics.RecordedEvents);

        // Two tower moves are counted, so the save records 2 moves for FF_Lv_01 once the level is
        // left.
        GameEventManager.Instance.DispatchEvent(TowerEvent.COUNT_TOWER_MOVE);
        GameEventManager.Instance.DispatchEvent(TowerEvent.COUNT_TOWER_MOVE);
        Transition(game);

        Assert.Equal("FF_Lv_02", game.CurrentScene.name);
        Assert.True(next.activeSelf);
        Assert.False(SceneManager.GetSceneByName("FF_Lv_01").IsValid());
        // levelIndex is zero-based: index 0 started FF_Lv_01, and after one transition it is 1,
        // meaning FF_Lv_02.
        Assert.Equal(1, ScriptableObjectsCache.CONFIG.levelIndex);
        Assert.True(ScriptableObjectsCache.SAVE.IsUnlocked("FF_Lv_02"));
        Assert.Equal(2, ScriptableObjectsCache.SAVE.levelLessMovementCountDictionary["FF_Lv_01"]);
        Assert.Contains("design:Ambient_1:Level_01:level_finish=0", GameAnalyticsSDK.GameAnalytics.RecordedEvents);
        Assert.Contains("design:Ambient_1:Level_02:level_start", GameAnalyticsSDK.GameAnalytics.RecordedEvents);
        Assert.StartsWith("GameIdleState", GameState(game));
        Assert.StartsWith("PlayerIdleState", game.Player.GetStateMachine().CurrentState.GetType().Name);
        Assert.True(errors.Count == 0, string.Join("\n", errors));
    }

    [Fact]
    public void AGameStartedOnTheHiddenLevelOpensItOverItsMainLevel()
    {
        // Starting at index 2 with a portal in FF_Lv_02 opens FF_Lv_Hidden as the current scene.
        // Its main level FF_Lv_02 stays loaded with an inactive root, and FF_Lv_03 is preloaded.
        GameSceneHarness game = GameSceneHarness.Start(Ambient.FRUITFUL_FOREST, 2, WithPortalInLevel2);

        Assert.Equal("FF_Lv_Hidden", game.CurrentScene.name);
        Assert.False(SceneManager.GetSceneByName("FF_Lv_02").GetRootGameObjects()[0].activeSelf);
        Assert.True(SceneManager.GetSceneByName("FF_Lv_03").IsValid());
        Assert.StartsWith("PlayerIdleState", game.Player.GetStateMachine().CurrentState.GetType().Name);
        Assert.True(errors.Count == 0, string.Join("\n", errors));
    }

    /// <summary>The loading timeline run again: a complete restart of the level, which leaves one hidden level loaded.</summary>
    private static void Restart(GameSceneHarness game)
    {
        // RESUME_LOADING is counted before the replay so the wait, capped at 10 s, looks only for
        // the replay's own dispatch.
        int loads = game.Events.Count(GameEvent.RESUME_LOADING);
        game.Loading.LoadScreenReady();
        GameSceneHarness.RunUntil(() => game.Events.Count(GameEvent.RESUME_LOADING) > loads, 10f);
        GameEventManager.Instance.DispatchEvent(GameEvent.START_GAME);
        EngineHost.Frames(3);
        Assert.Equal("FF_Lv_02", game.CurrentScene.name);
        // Counts the loaded scenes named FF_Lv_Hidden; a restart must not leave a second copy.
        Assert.Equal(1, Enumerable.Range(0, SceneManager.sceneCount).Count(i => SceneManager.GetSceneAt(i).name == "FF_Lv_Hidden"));
    }

    [Fact]
    public void ACompleteRestartUnloadsTheParkedHiddenLevelAndRestartsAfterAVisitToIt()
    {
        // Index 1 starts on FF_Lv_02, whose portal parks the hidden level.
        GameSceneHarness game = GameSceneHarness.Start(Ambient.FRUITFUL_FOREST, 1, WithPortalInLevel2);
        Restart(game);

        // A visit to the hidden level and back, 2 s each, comes before the second restart, so that
        // restart starts from the main level after a visit.
        GameEventManager.Instance.DispatchEvent(LevelEvent.ACTIVATE_HIDDEN_LEVEL);
        EngineHost.RunFor(2f);
        Assert.Equal("FF_Lv_Hidden", game.CurrentScene.name);
        GameEventManager.Instance.DispatchEvent(LevelEvent.ACTIVATE_MAIN_LEVEL);
        EngineHost.RunFor(2f);
        Restart(game);
        Assert.True(errors.Count == 0, string.Join("\n", errors));
    }
}
