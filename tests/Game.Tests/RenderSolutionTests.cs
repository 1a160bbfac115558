/*
 * Tests the level-editing harness. A level scene is opened first, and a RenderSolution scene is
 * loaded additively beside it. RenderSolution's private references to the loader, game manager,
 * load screen and frames controller are filled by reflection from the harness's main objects. The
 * first test expects the level to start in edit mode, with the loader off, the loading screen
 * hidden and the input manager living in the RenderSolution scene. The second test triggers a
 * portal entry and expects a fresh level out of edit mode, the same input manager, and a player
 * that can walk.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// The level-editing harness: a "RenderSolution" scene holding what MAIN holds plus RenderSolution,
/// opened beside a level scene as an editor session would have both open.
/// </summary>
public class RenderSolutionTests : EngineTest
{
    private const string LEVEL = "FF_Lv_01";

    private GameSceneHarness Open()
    {
        GameSceneHarness game = GameSceneHarness.RegisterMainAs<RenderSolution>("RenderSolution", Ambient.FRUITFUL_FOREST, (main, solution) =>
        {
            // The callback fills RenderSolution's private fields from the harness's main objects.
            Set(solution, "sceneLoadManager", main.Loader);
            Set(solution, "gameManager", main.GameManager);
            Set(solution, "loadScreenController", main.Loading);
            Set(solution, "framesController", main.UI.GetComponent<UIFramesController>());
        });
        // The level is opened first (the active scene, where TetragonInput makes its manager),
        // then the editing scene beside it; both start in the same frame.
        EngineHost.LoadScene(LEVEL);
        SceneManager.LoadScene("RenderSolution", LoadSceneMode.Additive);
        // Three frames let both scenes finish starting up.
        EngineHost.Frames(3);
        return game;
    }

    private static PlayerController Player()
    {
        // Expects the player under the level scene's first root object.
        return SceneManager.GetSceneByName(LEVEL).GetRootGameObjects()[0].GetComponentInChildren<PlayerController>();
    }

    [Fact]
    public void TheOpenLevelStartsInLevelEditMode()
    {
        GameSceneHarness game = Open();

        Assert.Equal(LEVEL, game.CurrentScene.name);
        Assert.StartsWith("PlayerIdleState", Player().GetStateMachine().CurrentState.GetType().Name);
        Assert.Equal(1, game.Events.Count(GameEvent.START_GAME));
        Assert.True(game.GameManager.levelEditMode);
        Assert.True(GameManager.LEVEL_EDIT_MODE);
        Assert.False(game.Loader.enabled);
        Assert.False(game.Loading.gameObject.activeSelf);
        Assert.Equal("RenderSolution", Object.FindObjectOfType<MobileInputManager>().gameObject.scene.name);
        Assert.True(errors.Count == 0, string.Join("\n", errors));
    }

    [Fact]
    public void PortalEntryReloadsTheLevelAndTheInputManagerStays()
    {
        GameSceneHarness game = Open();
        GameObject oldLevel = game.CurrentScene;
        MobileInputManager input = Object.FindObjectOfType<MobileInputManager>();

        // A portal entry should send RESET_LEVEL at once, then START_GAME a second time within 2
        // s.
        GameEventManager.Instance.DispatchEvent(PortalEvent.ENTER_PORTAL_START_TRIGGERED_ON_PORTAL);
        Assert.Equal(1, game.Events.Count(SceneEvent.RESET_LEVEL));
        GameSceneHarness.RunUntil(() => game.Events.Count(GameEvent.START_GAME) == 2, 2f);
        EngineHost.Frames(3);

        // A destroyed object compares as false in Unity. The old level root is gone while the
        // input manager is still alive.
        Assert.False(oldLevel);
        Assert.Equal(LEVEL, game.CurrentScene.name);
        Assert.True(input);
        Assert.Equal("RenderSolution", input.gameObject.scene.name);
        Assert.False(game.GameManager.levelEditMode);
        Assert.False(GameManager.LEVEL_EDIT_MODE);
        Assert.Same(Player(), game.Player);
        EngineHost.SetTouches(GameSceneHarness.Finger(1, game.ScreenOf(game.ArrowRight)));
        EngineHost.RunFor(0.5f);
        EngineHost.SetTouches();
        EngineHost.RunFor(1f);
        // Half a second of walking right then a second of stopping is expected to leave the new
        // player at x 1.
        Assert.Equal(1f, game.Player.transform.position.x, 2);
        Assert.True(errors.Count == 0, string.Join("\n", errors));
    }
}
