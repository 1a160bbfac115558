/*
 * Drives a full game scene through its harness. A simulated touch on the pause button pauses the
 * game, and the pause menu's handlers are then called directly to open options, close them, resume
 * and quit to the main menu. Game state is read as the name of the game manager's current state
 * class, so checks match it by prefix. The second test starts on a later level to check the
 * progress bar's knobs, highlight and arrow, and that reopening the menu in another ambient
 * rebuilds the knobs.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using Xunit;

/// <summary>
/// Pausing through the pause area, the pause menu's buttons (UIPauseMenuOption, wired as the scene
/// wires them) and the level progress bar in it.
/// </summary>
public class PauseTests : EngineTest
{
    /// <summary>
    /// Reads the game manager's state machine and returns the type name of its current state;
    /// callers match it with StartsWith.
    /// </summary>
    private static string GameState(GameSceneHarness game)
    {
        return Get<TetragonStateMachine<IGame>>(game.GameManager, "stateMachine").CurrentState.GetType().Name;
    }

    private static void Pause(GameSceneHarness game)
    {
        // A touch down on the pause button's screen position, held for two frames and then
        // released for two more, so both the press and the release are seen.
        EngineHost.SetTouches(GameSceneHarness.Finger(1, game.ScreenOf(game.PauseButton)));
        EngineHost.Frames(2);
        EngineHost.SetTouches();
        EngineHost.Frames(2);
    }

    [Fact]
    public void PauseMenuContinuesOpensOptionsAndGoesBackToTheMenu()
    {
        GameSceneHarness game = GameSceneHarness.Start(Ambient.FRUITFUL_FOREST, 0);

        Pause(game);
        // Paused: time scale is 0, the menu shows and the pause button hides; level index 0 shows
        // as I. together with the first level's name and the ambient's name.
        Assert.StartsWith("GamePauseState", GameState(game));
        Assert.Equal(0f, Time.timeScale);
        Assert.True(game.PauseMenuObject.activeSelf);
        Assert.False(game.PauseButton.gameObject.activeSelf);
        Assert.Equal("I.", Get<TextMeshProUGUI>(game.PauseMenu, "levelNumberText").text);
        Assert.Equal("<br>The Clearing", Get<TextMeshProUGUI>(game.PauseMenu, "levelNameText").text);
        Assert.Equal("Fruitful Forest", Get<TextMeshProUGUI>(game.PauseMenu, "ambientNameText").text);

        // Options hide the level progress panel; back from options returns to the pause view, not
        // to play.
        game.PauseMenu.ChangeToOptions();
        Assert.True(Get<Animator>(game.PauseMenu, "optionsAnimator").gameObject.activeSelf);
        Assert.False(Get<GameObject>(game.PauseMenu, "levelProgressPanel").activeSelf);
        game.PauseMenu.OnBackButtonPressed();
        Assert.True(Get<GameObject>(game.PauseMenu, "levelProgressPanel").activeSelf);
        Assert.StartsWith("GamePauseState", GameState(game));

        // Closed while in options, the menu opens again on its default panels.
        game.PauseMenu.ChangeToOptions();
        game.PauseMenuObject.SetActive(false);
        game.PauseMenuObject.SetActive(true);
        Assert.True(Get<Animator>(game.PauseMenu, "titleAnimator").gameObject.activeSelf);
        Assert.True(Get<GameObject>(game.PauseMenu, "levelProgressPanel").activeSelf);

        // Back from the main pause view resumes play: the idle state returns, time scale goes back
        // to 1 and the menu hides.
        game.PauseMenu.OnBackButtonPressed();
        EngineHost.Frame();
        Assert.StartsWith("GameIdleState", GameState(game));
        Assert.Equal(1f, Time.timeScale);
        Assert.False(game.PauseMenuObject.activeSelf);

        Pause(game);
        // Quitting restores the time scale at once; 0.6 s later the main menu scene is active and
        // the level quit event has been recorded for analytics.
        game.PauseMenu.OnBackToMenuPressed();
        Assert.Equal(1f, Time.timeScale);
        EngineHost.RunFor(0.6f);
        Assert.Equal(SceneNames.MAIN_MENU, SceneManager.GetActiveScene().name);
        Assert.Contains("design:Ambient_1:Level_01:level_quit=0", GameAnalyticsSDK.GameAnalytics.RecordedEvents);
        Assert.True(errors.Count == 0, string.Join("\n", errors));
    }

    [Fact]
    public void ProgressBarMarksTheCurrentLevelAmongTheAmbientsLevels()
    {
        GameSceneHarness game = GameSceneHarness.Start(Ambient.FRUITFUL_FOREST, 3);

        Pause(game);
        Transform knobs = Get<RectTransform>(game.Progress, "knobsPanel");
        // At level index 3 in the forest there are four knobs, only the fourth one is orange, and
        // the arrow is anchored at 0.75 across the bar.
        Assert.Equal(4, knobs.childCount);
        Color orange = new Color(251f / 255f, 174f / 255f, 104f / 255f);
        Assert.Equal(orange, knobs.GetChild(3).GetChild(0).GetComponent<Image>().color);
        Assert.NotEqual(orange, knobs.GetChild(2).GetChild(0).GetComponent<Image>().color);
        Assert.Equal(0.75f, Get<RectTransform>(game.Progress, "arrow").anchorMin.x, 3);
        Assert.Equal("IV.", Get<TextMeshProUGUI>(game.PauseMenu, "levelNumberText").text);

        game.PauseMenu.OnBackButtonPressed();
        // Changing the configured ambient and reopening the menu rebuilds the knobs for that
        // ambient, which gives three for the castle.
        ScriptableObjectsCache.CONFIG.ambient = Ambient.GNIK_CASTLE;
        game.PauseMenuObject.SetActive(true);
        EngineHost.Frame();
        Assert.Equal(3, Get<GameObject[]>(game.Progress, "spawnedKnobs").Length);
        Assert.True(errors.Count == 0, string.Join("\n", errors));
    }
}
