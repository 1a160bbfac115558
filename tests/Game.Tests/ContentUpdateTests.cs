/*
 * Checks the boot's content update from start to finish. Each test may first write a save from an
 * earlier run. It then starts one or more content servers, with custom data, a fixed port or a
 * delayed path, boots the first scene and runs frames with RunUntil until a panel or scene shows.
 * Assertions read the ContentUpdateManager's private UI fields by name through Get, along with the
 * scene log filled by the sceneLoaded handler and AssetBundleCache's static state. The save is
 * read back through SavedStructure, which clears the SaveObject and ScriptableObjectsCache statics
 * so the data is read again as a later start would.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The boot's content update: the first scene (example/Scenes.cs) with server loading
/// on, run from ContentUpdateManager.Start against the content-server stand-in. Each test starts
/// its own server; a disposed server leaves nothing listening on its port, as a server that is down.
/// </summary>
public class ContentUpdateTests : EngineTest
{
    /// <summary>
    /// Bundle names in the order the saved server list is expected to keep; Data copies each of
    /// these files and Bundles builds one version entry per name.
    /// </summary>
    private static readonly string[] ServerBundles = { "general", "fruitful_forest", "gnik_castle", "night_forest", "ancient_stones" };

    /// <summary>
    /// Every server Serve started, including ones a test has already disposed, so teardown can stop
    /// all of them.
    /// </summary>
    private readonly List<ContentServer> servers = new List<ContentServer>();
    /// <summary>
    /// Names of loaded scenes in load order, appended by the sceneLoaded handler and cleared on
    /// each NewStart.
    /// </summary>
    private readonly List<string> scenes = new List<string>();
    /// <summary>
    /// Set by Boot; Panel, Text, Button and Click all read this manager's fields, so they only work
    /// after Boot.
    /// </summary>
    private ContentUpdateManager manager;

    public ContentUpdateTests()
    {
        // Every test here takes the server path of the update, so this is set before the first
        // start.
        ScriptableObjectsCache.CONFIG.loadAssetBundleFromServer = true;
        NewStart();
    }

    /// <summary>
    /// What a start of the game begins with: no bundle requests or loaded bundle, the boot scenes
    /// registered, and an empty log of loaded scenes.
    /// </summary>
    private void NewStart()
    {
        AssetBundleCache.requests.Clear();
        AssetBundleCache.loadedGeneralBundle = false;
        AssetBundleCache.generalAssetBundle = null;
        scenes.Clear();
        Scenes.RegisterBootScenes();
        // Appends each loaded scene's name so tests can assert which scenes loaded and in what
        // order.
        SceneManager.sceneLoaded += (scene, mode) => scenes.Add(scene.name);
    }

    public override void Dispose()
    {
        // Stops every server before the base teardown runs.
        servers.ForEach(server => server.Dispose());
        base.Dispose();
    }

    [Fact]
    public void UpdateDownloadsTheFreeBundlesKeepsTheirVersionsThenLoadsTheGeneralBundleScene()
    {
        Serve();
        Boot();
        // Right after the first frame, the connection panel shows while the server's list is
        // fetched.
        Assert.True(Panel("connectionPanel").activeSelf);

        List<string> shown = new List<string>();
        // Samples the download panel once per frame; Distinct later collapses the repeated frames
        // to one line per bundle.
        RunUntil(() =>
        {
            if (Panel("downloadPanel").activeSelf)
            {
                shown.Add(Text("downloadPanelMessageText") + " " + Text("downloadPanelPackageName") + " " + Text("downloadPanelProgressText"));
            }
            return scenes.Contains(SceneNames.LOAD_GENERAL_ASSET_BUNDLE);
        });
        // One more frame lets the general bundle scene finish so generalAssetBundle is assigned
        // before it is read.
        EngineHost.Frame();

        Assert.Equal(new[] { "Downloading content General content (1/2)", "Downloading content Fruitful Forest (2/2)" }, shown.Distinct());
        // A fresh non-premium save requests only general and fruitful_forest, not all five listed
        // bundles.
        Assert.Equal(new[] { "fruitful_forest", "general" }, AssetBundleCache.requests.Keys.OrderBy(name => name));
        Assert.Equal("general", AssetBundleCache.generalAssetBundle.name);
        Assert.Equal(new[] { Scenes.FirstScene, SceneNames.LOAD_GENERAL_ASSET_BUNDLE }, scenes.Take(2));

        SaveStructure saved = SavedStructure();
        // The saved server list keeps all five names in server order, while only the two
        // downloaded bundles are recorded as installed, at 1.0.0.
        Assert.Equal(ServerBundles, saved.GetLastLoadedAssetBundleInformations().Select(bundle => bundle.name));
        Assert.Equal(new[] { "general 1.0.0", "fruitful_forest 1.0.0" }, Describe(saved.GetCurrentInstalledAssetBundlesInformation()));
        Assert.Empty(errors);
    }

    [Fact]
    public void ABuyerGetsEveryBundleAndNewerVersionsReplaceTheInstalledOnes()
    {
        // Premium save with two bundles installed at 1.0.0; the server lists app version 1.0.0 and
        // every bundle at 1.0.1.
        PreviousRun(true, "general", "fruitful_forest");
        Serve(Data("1.0.0", "1.0.1"));
        Boot();

        List<string> progress = new List<string>();
        RunUntil(() =>
        {
            progress.Add(Text("downloadPanelProgressText"));
            return scenes.Contains(SceneNames.LOAD_GENERAL_ASSET_BUNDLE);
        });

        // Empty progress texts from frames before the panel fills are dropped. Five steps mean the
        // two installed bundles are fetched again for their newer version and the premium save
        // gets the other three as well.
        Assert.Equal(new[] { "(1/5)", "(2/5)", "(3/5)", "(4/5)", "(5/5)" }, progress.Where(text => !string.IsNullOrEmpty(text)).Distinct());
        Assert.Equal(ServerBundles.OrderBy(name => name), AssetBundleCache.requests.Keys.OrderBy(name => name));
        Assert.Equal(ServerBundles.Select(name => name + " 1.0.1"), Describe(SavedStructure().GetCurrentInstalledAssetBundlesInformation()));
        Assert.Empty(errors);
    }

    [Theory]
    [InlineData("1.1.0")]
    [InlineData("2.0.0")]
    public void ANewerMinorOrMajorVersionOnTheServerBlocksWithNoWayOn(string serverVersion)
    {
        // The app version the server lists is newer in minor or major than the 1.0.0 the bundles
        // target.
        Serve(Data(serverVersion, "1.0.0"));
        Boot();

        RunUntil(() => Panel("errorPanel").activeSelf);
        // Sixty more seconds in half-second frames show that the block lasts and nothing retries
        // or moves on by itself.
        EngineHost.RunFor(60f, 0.5f);

        Assert.True(Panel("errorPanel").activeSelf);
        Assert.False(Panel("downloadPanel").activeSelf);
        Assert.Equal("Update required", Text("errorPanelTitleText"));
        Assert.Equal("A required update is pending. Retry to download it.", Text("errorPanelMessageText"));
        Assert.All(new[] { "errorPanelRetryButtonText", "errorPanelProceedButtonText", "errorPanelRetryButtonCentralText" }, button => Assert.False(Button(button).gameObject.activeSelf));
        // Only the first scene ever loaded; the blocked update never reaches the general bundle
        // scene.
        Assert.Equal(new[] { Scenes.FirstScene }, scenes);
        Assert.Empty(errors);
    }

    [Theory]
    [InlineData("0.1.0")]
    [InlineData("1.1")]
    public void AnOlderMajorOrAWronglyWrittenVersionOnTheServerStillUpdates(string serverVersion)
    {
        // 0.1.0 is an older major version; 1.1 has only two parts.
        Serve(Data(serverVersion, "1.0.0"));
        Boot();

        RunUntil(() => scenes.Contains(SceneNames.LOAD_GENERAL_ASSET_BUNDLE));
        // Assert.All passes on an empty list, so the update may log nothing or only the
        // wrong-format message.
        Assert.All(errors, error => Assert.StartsWith("Target Application Version String in wrong format", error));
    }

    [Fact]
    public void ServerDownAfterANewerMajorBundleVersionWasListedOffersOnlyRetry()
    {
        PreviousRun(false, "general", "fruitful_forest");
        ScriptableObjectsCache.SAVE.InitializeData();
        // The saved server list claims every bundle at 2.0.0 while the installed ones are at
        // 1.0.0.
        ScriptableObjectsCache.SAVE.saveStructure.SetLastLoadedAssetBundlesInformation(Bundles("2.0.0", ServerBundles));
        // Starting and at once disposing a server leaves its port with nothing listening.
        Serve().Dispose();
        Boot();

        RunUntil(() => Panel("errorPanel").activeSelf);
        // Only the central retry button is offered; there is no way to proceed with the installed
        // bundles.
        Assert.True(Button("errorPanelRetryButtonCentralText").gameObject.activeInHierarchy);
        Assert.False(Button("errorPanelProceedButtonText").gameObject.activeSelf);
    }

    [Fact]
    public void ServerDownOffersRetryAndSkipAndRetryUpdatesOnceTheServerIsUp()
    {
        PreviousRun(false, "general", "fruitful_forest");
        // Started and then disposed so its Port is known for the server that comes up later.
        ContentServer down = Serve();
        down.Dispose();
        Boot();

        RunUntil(() => Panel("errorPanel").activeSelf);

        Assert.Equal("Connection error", Text("errorPanelTitleText"));
        Assert.Equal("Retry", Text("errorPanelRetryButtonText"));
        Assert.Equal("Skip update", Text("errorPanelProceedButtonText"));
        Assert.True(Button("errorPanelRetryButtonText").gameObject.activeInHierarchy);
        Assert.True(Button("errorPanelProceedButtonText").gameObject.activeInHierarchy);
        Assert.False(Button("errorPanelRetryButtonCentralText").gameObject.activeSelf);

        // A new server on the same port, with every bundle at 1.0.1, so the retry reaches it.
        Serve(Data("1.0.0", "1.0.1"), down.Port);
        Click("errorPanelRetryButtonText");
        RunUntil(() => scenes.Contains(SceneNames.LOAD_GENERAL_ASSET_BUNDLE));

        // The non-premium save updates only its two installed bundles, both to 1.0.1.
        Assert.Equal(new[] { "general 1.0.1", "fruitful_forest 1.0.1" }, Describe(SavedStructure().GetCurrentInstalledAssetBundlesInformation()));
        Assert.Empty(errors);
    }

    [Fact]
    public void ABundleThatDoesNotAnswerIsAbortedAndContinueFetchesTheInstalledBundlesOnceItAnswers()
    {
        PreviousRun(false, "general", "fruitful_forest");
        // Only fruitful_forest's path is delayed by 60, so general answers and fruitful_forest
        // stalls.
        ContentServer stalled = Serve(null, 0, 60f, "/production/bundle/android/fruitful_forest");
        Boot();

        // Thirty seconds of game time without progress abort the download.
        RunUntil(() => Panel("errorPanel").activeSelf, 0.5f);
        Assert.Equal("Request aborted", AssetBundleCache.requests["fruitful_forest"].error);

        Assert.Equal("Download failed", Text("errorPanelTitleText"));
        Assert.Equal("An update is available. Retry or continue without it.", Text("errorPanelMessageText"));
        Assert.Equal("Retry", Text("errorPanelRetryButtonText"));
        Assert.Equal("Continue", Text("errorPanelProceedButtonText"));
        Assert.True(Button("errorPanelRetryButtonText").gameObject.activeInHierarchy);

        stalled.Dispose();
        // The replacement server on the same port answers at once.
        Serve(null, stalled.Port);
        Click("errorPanelProceedButtonText");
        RunUntil(() => scenes.Contains(SceneNames.LOAD_GENERAL_ASSET_BUNDLE));
        EngineHost.Frame();

        Assert.Equal("general", AssetBundleCache.generalAssetBundle.name);
        // Continue still fetches the installed fruitful_forest bundle, and the request completes
        // against the new server.
        Assert.True(AssetBundleCache.requests["fruitful_forest"].isDone);
        Assert.Empty(errors);
    }

    [Fact]
    public void SkipWithTheServerDownLoadsTheBundlesTheFirstStartCached()
    {
        // The first start runs with the server up, so the bundles it downloads are stored.
        ContentServer server = Serve();
        Boot();
        RunUntil(() => scenes.Contains(SceneNames.QUALITY_ADJUST));
        server.Dispose();

        // A new start, with the server down.
        SavedStructure();
        // Clears the bundle cache and scene log so only the second start's scenes are recorded.
        NewStart();
        Boot();
        RunUntil(() => Panel("errorPanel").activeSelf);
        Click("errorPanelProceedButtonText");
        RunUntil(() => scenes.Contains(SceneNames.QUALITY_ADJUST));

        // Skipping the update still goes through the general bundle scene to quality adjust, using
        // the stored bundles.
        Assert.Equal(new[] { Scenes.FirstScene, SceneNames.LOAD_GENERAL_ASSET_BUNDLE, SceneNames.QUALITY_ADJUST }, scenes);
        Assert.Equal("general", AssetBundleCache.generalAssetBundle.name);
        Assert.Empty(errors);
    }

    [Fact]
    public void ALevelStartedFromLevelSelectionLoadsItsAmbientsBundleThenTheGameScene()
    {
        // The game scene is registered with a single GameManager object so it can load.
        EngineHost.RegisterScene(SceneNames.MAIN, () => new GameObject("GameManager"));
        Serve();
        Boot();
        // Marks the intro as played so the boot goes on to the main menu.
        ScriptableObjectsCache.SAVE.SetPlayedIntro();
        RunUntil(() => scenes.Contains(SceneNames.MAIN_MENU));
        EngineHost.Frame();

        GameObject canvas = GameObject.Find("Canvas");
        canvas.GetComponentsInChildren<Button>(true).First(button => button.name == "ContinueButton").OnPointerClick(new PointerEventData(null));
        // Waits for the menu's Continue to bring up level selection before starting a level.
        EngineHost.RunFor(2.5f);
        canvas.GetComponentInChildren<LevelSelectionController>().OnStartLevel();
        RunUntil(() => scenes.Contains(SceneNames.MAIN));

        // From the main menu on, the level's ambient bundle scene loads between the menu and the
        // game scene.
        Assert.Equal(new[] { SceneNames.MAIN_MENU, SceneNames.LOAD_ASSET_BUNDLE, SceneNames.MAIN }, scenes.SkipWhile(name => name != SceneNames.MAIN_MENU));
        Assert.Empty(errors);
    }

    /// <summary>
    /// Registers each server for teardown; tests pass an earlier server's Port to bring a server
    /// back at the same address.
    /// </summary>
    private ContentServer Serve(string data = null, int port = 0, float delay = 0f, string delayPath = "/")
    {
        ContentServer server = new ContentServer(port, data, delay, delayPath);
        servers.Add(server);
        return server;
    }

    /// <summary>
    /// A copy of the server's data with the given app version and one version for every bundle.
    /// </summary>
    private string Data(string appVersion, string bundleVersion)
    {
        // Builds the folder under the test's saveFolder: bundle files copied from
        // ContentServer.Folder plus a version file written as JSON.
        string data = Path.Combine(saveFolder, "server");
        string bundles = Path.Combine(data, "production", "bundle", "android");
        Directory.CreateDirectory(bundles);
        Directory.CreateDirectory(Path.Combine(data, "production", "version"));
        foreach (string bundle in ServerBundles)
        {
            File.Copy(Path.Combine(ContentServer.Folder, "data", "production", "bundle", "android", bundle), Path.Combine(bundles, bundle));
        }
        // One app version for the whole list and the same version for all five bundles.
        AssetBundles answer = new AssetBundles { version = appVersion, bundles = Bundles(bundleVersion, ServerBundles) };
        File.WriteAllText(Path.Combine(data, "production", "version", "android"), JsonUtility.ToJson(answer));
        return data;
    }

    /// <summary>
    /// The save an earlier run left: the server's list as last read and the bundles it installed.
    /// </summary>
    private static void PreviousRun(bool premium, params string[] installed)
    {
        SaveObject save = ScriptableObjectsCache.SAVE;
        save.InitializeData();
        save.saveStructure.SetPremiumVersion(premium);
        save.saveStructure.SetLastLoadedAssetBundlesInformation(Bundles("1.0.0", ServerBundles));
        save.saveStructure.SetCurrentInstalledAssetBundlesInformation(Bundles("1.0.0", installed));
        // Stores the save; the two resets below make the next SAVE access build a new object that
        // reads this data back.
        save.SaveDataToMemory();
        ResetStatic(typeof(SaveObject), "initialized");
        ResetStatic(typeof(ScriptableObjectsCache), "SAVE_OBJECT");
    }

    private static AssetBundleInformation[] Bundles(string version, IEnumerable<string> names)
    {
        return names.Select(name => new AssetBundleInformation { name = name, version = version }).ToArray();
    }

    private static IEnumerable<string> Describe(AssetBundleInformation[] bundles)
    {
        return bundles.Select(bundle => bundle.name + " " + bundle.version);
    }

    /// <summary>
    /// The save as a later start reads it back from PlayerPrefs.
    /// </summary>
    private static SaveStructure SavedStructure()
    {
        // The engine is reset first, then the cached save statics cleared, so InitializeData reads
        // the stored save rather than the live object.
        EngineHost.Reset();
        ResetStatic(typeof(SaveObject), "initialized");
        ResetStatic(typeof(ScriptableObjectsCache), "SAVE_OBJECT");
        ScriptableObjectsCache.SAVE.InitializeData();
        return ScriptableObjectsCache.SAVE.saveStructure;
    }

    /// <summary>
    /// Loads the first scene and runs its first frame, where ContentUpdateManager starts.
    /// </summary>
    private void Boot()
    {
        EngineHost.LoadScene(Scenes.FirstScene);
        // Found before the first frame so the panel helpers work; that frame then runs the
        // manager's Start.
        manager = UnityEngine.Object.FindObjectOfType<ContentUpdateManager>();
        EngineHost.Frame();
    }

    private GameObject Panel(string field)
    {
        return Get<GameObject>(manager, field);
    }

    private string Text(string field)
    {
        return Get<TextMeshProUGUI>(manager, field).text;
    }

    private Button Button(string textField)
    {
        // Buttons are reached through their label field: the Button sits on the label's parent.
        return Get<TextMeshProUGUI>(manager, textField).transform.parent.GetComponent<Button>();
    }

    private void Click(string textField)
    {
        Button(textField).OnPointerClick(new PointerEventData(null));
    }

    /// <summary>
    /// Runs frames while the web requests run on their own threads, until the condition holds.
    /// </summary>
    private static void RunUntil(Func<bool> condition, float deltaTime = 1f / 60f)
    {
        Stopwatch clock = Stopwatch.StartNew();
        while (!condition())
        {
            // Fails the test after five seconds of real time, whatever game time has passed.
            Assert.True(clock.ElapsedMilliseconds < 5000, "timed out");
            EngineHost.Frame(deltaTime);
            // Yields briefly so the request threads can progress between frames.
            Thread.Sleep(1);
        }
    }
}
