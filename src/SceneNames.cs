/// <summary>
/// Names of the scenes loaded by name with SceneManager.
/// </summary>
public class SceneNames
{
    public const string LOAD_GENERAL_ASSET_BUNDLE = "LoadGeneralAssetBundle";
    public const string QUALITY_ADJUST = "QualityAdjust";
    public const string MAIN_MENU = "MainMenu";
    public const string LOAD_ASSET_BUNDLE = "LoadAssetBundle";
    public const string MAIN = "Main";
    public const string DEMO_END_CINEMATIC = "DemoEndCinematic";
    public const string GAME_OVER = "GameOver";
    /// <summary>
    /// The same scene CinematicCallbackLibrary.LoadSceneFinalScene loads by its literal name.
    /// </summary>
    public const string FINAL_SCENE = "PlaytestFinalScene";
}
