/*
 * Drives the boot scenes through EngineHost and checks each hand-off. The general bundle scene
 * runs with a request already in AssetBundleCache, the quality scene at a forced DPI and frame
 * rate, the main menu against a save written beforehand, and the whole chain from the first scene.
 * Each test starts from an emptied static bundle cache and freshly registered boot scenes, and the
 * shared errors list must stay empty.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// The boot chain as the example joins it (example/Scenes.cs): first scene, general bundle,
/// quality adjustment, main menu.
/// </summary>
public class BootChainTests : EngineTest
{
    /// <summary>
    /// Event paths the menu should play, looked up once so the asserts ask AudioManager about the
    /// same strings.
    /// </summary>
    private static readonly string MenuMusic = TetragonConstants.FMODEventsPath.eventPaths[MusicName.THE_INTRODUCTION_COLD_MORNING];
    private static readonly string MenuAmbience = TetragonConstants.FMODEventsPath.eventPaths[AmbienceName.MENU_AMBIENCE];

    /// <summary>
    /// xUnit builds a new instance for every test, so this runs before each one; the bundle cache
    /// is static, and without the clearing an earlier test's request or bundle would be found
    /// again.
    /// </summary>
    public BootChainTests()
    {
        AssetBundleCache.requests.Clear();
        AssetBundleCache.loadedGeneralBundle = false;
        AssetBundleCache.generalAssetBundle = null;
        Scenes.RegisterBootScenes();
    }

    public override void Dispose()
    {
        // One test switches to Portuguese, so English is set back here for the tests after it.
        StringTable.SetLanguage(Languages.ENGLISH, false);
        base.Dispose();
    }

    [Fact]
    public void GeneralBundleInitializesAudioThenQualityAdjustLoads()
    {
        ContentServer.Start();
        UnityWebRequest request = UnityWebRequestAssetBundle.GetAssetBundle("http://content-server.example:8080/production/bundle/android/general", new CachedAssetBundle("general", Hash128.Compute("1.0.0")), 0);
        request.SendWebRequest();
        // Waits on real time, up to 10 s, for the content server to answer; the request is stored
        // only once it is done.
        Assert.True(SpinWait.SpinUntil(() => request.isDone, 10000));
        AssetBundleCache.requests[TetragonConstants.TextConstants.GENERAL] = request;

        EngineHost.LoadScene(SceneNames.LOAD_GENERAL_ASSET_BUNDLE);
        // Two frames are all the test allows for the bundle to load, the audio banks to appear and
        // quality adjust to become active.
        EngineHost.Frames(2);

        Assert.Equal("general", AssetBundleCache.generalAssetBundle.name);
        Assert.Equal(2, Get<List<FMOD.Studio.Bank>>(AudioManager.Instance, "banks").Count);
        Assert.Equal(SceneNames.QUALITY_ADJUST, SceneManager.GetActiveScene().name);
        Assert.Empty(errors);
    }

    [Fact]
    public void QualityLevelComesFromFrameRateAndDpiThenMainMenuLoads()
    {
        typeof(Screen).GetMethod("HostSetDpi", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { 300f });

        EngineHost.LoadScene(SceneNames.QUALITY_ADJUST);
        // Steps of 1/15 s for 1.2 s make the scene measure 15 fps.
        EngineHost.RunFor(1.2f, 1f / 15f);

        // 15 fps measured: 300 dpi scaled by 0.7 is 210 dpi, nearest to 200, the first level.
        Assert.Equal(0, QualitySettings.GetQualityLevel());
        Assert.Equal(SceneNames.MAIN_MENU, SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void MainMenuPlaysItsMusicAppliesSavedSettingsAndWritesTheSave()
    {
        SaveObject save = ScriptableObjectsCache.SAVE;
        save.InitializeData();
        save.saveStructure.SetSfxVolume(0.5f);
        save.saveStructure.SetMusicVolume(0.25f);
        save.saveStructure.SetAmbienceVolume(0.75f);
        save.saveStructure.SetLanguage(Languages.PORTUGUESE);
        save.SaveDataToMemory();

        // A later start: the first scene has read the save before the menu loads.
        EngineHost.Reset();
        // Clearing these statics makes SaveObject and the cache build again and read the stored
        // save, as on a new start.
        ResetStatic(typeof(SaveObject), "initialized");
        ResetStatic(typeof(ScriptableObjectsCache), "SAVE_OBJECT");
        Scenes.RegisterBootScenes();
        ScriptableObjectsCache.SAVE.InitializeData();
        string prefs = Path.Combine(saveFolder, "playerprefs.json");
        // Deleted so that its existence afterwards proves the main menu wrote it.
        File.Delete(prefs);

        EngineHost.LoadScene(SceneNames.MAIN_MENU);
        EngineHost.Frame();

        AudioManager audio = AudioManager.Instance;
        Assert.True(audio.IsPlaying(MenuMusic));
        Assert.True(audio.IsPlaying(MenuAmbience));
        // The volumes come from the save written above, not from defaults.
        Assert.Equal(new[] { 0.5f, 0.25f, 0.75f }, new[] { audio.SfxVolume, audio.MusicVolume, audio.AmbienceVolume });
        Assert.Equal("Português", StringTable.GetText("LANGUAGE_NAME"));
        Assert.True(File.Exists(prefs));
        Assert.Empty(errors);
    }

    [Fact]
    public void BootReachesTheMainMenuWithItsMusicAndASave()
    {
        List<string> scenes = new List<string>();
        SceneManager.sceneLoaded += (scene, mode) => scenes.Add(scene.name);

        EngineHost.LoadScene(Scenes.FirstScene);
        EngineHost.RunFor(2f);

        Assert.Equal(new[] { Scenes.FirstScene, SceneNames.QUALITY_ADJUST, SceneNames.MAIN_MENU }, scenes);
        Assert.True(AudioManager.Instance.IsPlaying(MenuMusic));
        // With no save written, music plays at full volume and text is English.
        Assert.Equal(1f, AudioManager.Instance.MusicVolume);
        Assert.Equal("Fruitful Forest", StringTable.GetText("AMBIENT_FF"));
        Assert.True(File.Exists(Path.Combine(saveFolder, "playerprefs.json")));
        Assert.Empty(errors);
    }
}
