/*
 * Loads the main menu scene from the example scene builders and drives it the way a player would.
 * Click sends a pointer click to a named Button and first requires it to be visible. The tests
 * then wait out the camera tweens and check panel active flags, the camera rig's position,
 * animator states and the recorded design analytics. Restart resets the engine and the cached
 * static save and configuration, then reads the save again, so a test can check what was really
 * written. The constructor and Dispose reset the static state that the menu changes.
 */
using System.Collections.Generic;
using System.Linq;
using GameAnalyticsSDK;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;

/// <summary>
/// The main menu as example/Scenes.cs builds it: its panels and buttons, the intro video, the level
/// selection, the options, the store and the analytics the menu and the game send.
/// </summary>
public class MenuTests : EngineTest
{
    /// <summary>
    /// Set by LoadMenu, so it is only valid after a test has loaded the menu.
    /// </summary>
    private GameObject canvas;

    public MenuTests()
    {
        // The IAPManager store fields and PriceChanger's static updatedPrice are reset, so each
        // test starts with no store state left from an earlier one.
        ResetStatic(typeof(IAPManager), "storeController");
        ResetStatic(typeof(IAPManager), "storeExtensionProvider");
        typeof(PriceChanger).GetField("updatedPrice", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, string.Empty);
        TetragonDebugTools.active = false;
        Scenes.RegisterBootScenes();
        // MAIN is stubbed with a single GameManager object, so starting a level from the menu only
        // needs the scene to load.
        EngineHost.RegisterScene(SceneNames.MAIN, () => new GameObject("GameManager"));
        ScriptableObjectsCache.SAVE.InitializeData();
    }

    public override void Dispose()
    {
        TetragonDebugTools.active = false;
        // Debug tools and the string table's language are put back before the base teardown,
        // because a test may change either.
        StringTable.SetLanguage(Languages.ENGLISH, false);
        base.Dispose();
    }

    /// <summary>The menu scene loaded after the first scene read the save; one frame runs its Starts.</summary>
    private void LoadMenu()
    {
        EngineHost.LoadScene(SceneNames.MAIN_MENU);
        EngineHost.Frame();
        canvas = GameObject.Find("Canvas");
    }

    /// <summary>A new start of the game: the save is read again from the PlayerPrefs file.</summary>
    private static SaveObject Restart()
    {
        EngineHost.Reset();
        // The initialized flag and the two cached assets are cleared so that InitializeData reads
        // the stored data again instead of returning the objects already in memory.
        ResetStatic(typeof(SaveObject), "initialized");
        ResetStatic(typeof(ScriptableObjectsCache), "SAVE_OBJECT");
        ResetStatic(typeof(ScriptableObjectsCache), "GAME_CONFIGURATION");
        ScriptableObjectsCache.SAVE.InitializeData();
        return ScriptableObjectsCache.SAVE;
    }

    private GameObject Ui(string name)
    {
        // The search includes inactive objects and returns the first match in hierarchy order.
        // First throws if no object has that name.
        return canvas.GetComponentsInChildren<Transform>(true).First(t => t.name == name).gameObject;
    }

    /// <summary>A tap on a button as the event system sends it; the button must be shown.</summary>
    private void Click(string name, GameObject parent = null)
    {
        // The parent lets a test reach buttons with the same name in different panels, such as
        // each panel's BackButton.
        GameObject button = parent == null ? Ui(name) : parent.GetComponentsInChildren<Transform>(true).First(t => t.name == name).gameObject;
        Assert.True(button.activeInHierarchy, name + " is not shown");
        // The click goes straight to the Button with no EventSystem. The activeInHierarchy check
        // above is what stops a test from clicking a hidden button.
        button.GetComponent<Button>().OnPointerClick(new PointerEventData(null));
    }

    private static Vector3 CameraRig()
    {
        return GameObject.Find("CameraRig").transform.position;
    }

    private static List<string> Design()
    {
        // Keeps only design events, in the order they were sent, so tests can compare exact
        // sequences.
        return GameAnalytics.RecordedEvents.Where(e => e.StartsWith("design:")).ToList();
    }

    [Fact]
    public void ButtonsReachEachPanelAfterTheCameraTweensThere()
    {
        // With the intro already played, the menu shows Continue instead of New Game.
        ScriptableObjectsCache.SAVE.SetPlayedIntro();
        LoadMenu();
        Assert.True(Ui("NewGamePanel").activeSelf);
        Assert.False(Ui("NewGameButton").activeSelf);
        // A demo opens on the info side panel; closing it brings back the side buttons.
        Assert.True(Ui("GameInfoPanel").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Show"));
        Assert.False(Ui("InfoButton").activeSelf);
        Click("CloseTouchArea");
        Assert.True(Ui("GameInfoPanel").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Hide"));
        EngineHost.Frame();
        Assert.True(Ui("InfoButton").GetComponent<Image>().enabled);

        Click("OptionsButton");
        // Halfway through the move the camera is between 0 and -20 on x, and the new game panel is
        // already hidden. By 1.1 s it has arrived at (-20, 0, 0).
        EngineHost.RunFor(0.5f);
        Assert.False(Ui("NewGamePanel").activeSelf);
        Assert.InRange(CameraRig().x, -19f, -1f);
        EngineHost.RunFor(0.6f);
        Assert.Equal(new Vector3(-20f, 0f, 0f), CameraRig());
        Assert.True(Ui("OptionsPanel").activeSelf);
        Assert.False(Ui("InfoButton").GetComponent<Image>().enabled);

        Click("BackButton", Ui("OptionsPanel"));
        // Every panel change here waits the same 1.1 s for the camera tween to finish.
        EngineHost.RunFor(1.1f);
        Click("CreditsButton");
        EngineHost.RunFor(1.1f);
        Assert.Equal(new Vector3(0f, -20f, 0f), CameraRig());
        Assert.True(Ui("CreditsPanel").activeSelf);

        Click("BackButton", Ui("CreditsPanel"));
        EngineHost.RunFor(1.1f);
        Click("ContinueButton");
        EngineHost.RunFor(1.1f);
        // The pivot moves by the offset for a 16:9 screen (9:16 in portrait): 0.68.
        Assert.Equal(20f - 0.68f, CameraRig().x, 3);
        Assert.True(Ui("LevelSelectionPanel").activeSelf);
        Assert.False(Ui("NewGamePanel").activeSelf);

        Click("RotateButton");
        // Each tap on RotateButton switches the screen between Portrait and PortraitUpsideDown.
        Assert.Equal(ScreenOrientation.Portrait, Screen.orientation);
        Click("RotateButton");
        Assert.Equal(ScreenOrientation.PortraitUpsideDown, Screen.orientation);
        Assert.Empty(errors);
    }

    [Fact]
    public void NewGamePlaysTheIntroSavesItAndSwapsTheButtons()
    {
        LoadMenu();
        Assert.True(Ui("NewGameButton").activeSelf);
        Assert.False(Ui("ContinueButton").activeSelf);

        Click("NewGameButton");
        VideoPlayer video = Ui("IntroVideo").GetComponent<VideoPlayer>();
        Assert.True(Ui("IntroPanel").activeSelf);
        Assert.True(video.isPlaying);
        Assert.False(Ui("NewGameButton").activeSelf);
        // Starting the intro already swaps the buttons before the video ends.
        Assert.True(Ui("ContinueButton").activeSelf);

        // frameCount is set through reflection. Skipping at frame 150 of 600 reports 150 / 600 ×
        // 100 = 25 as the skip value.
        typeof(VideoPlayer).GetProperty("frameCount").SetValue(video, 600UL);
        video.frame = 150;
        Click("SkipButton");
        Assert.False(Ui("IntroPanel").activeSelf);
        Assert.Contains("design:Menu:Intro:video_skipped=25", Design());
        // After a skip, the menu moves on to level selection.
        EngineHost.RunFor(1.1f);
        Assert.True(Ui("LevelSelectionPanel").activeSelf);

        // The video's end, as the engine's decoder reports it, closes the intro the same way.
        Ui("IntroPanel").SetActive(true);
        // The private HostReachLoopPoint method is invoked through reflection.
        typeof(VideoPlayer).GetMethod("HostReachLoopPoint", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(video, null);
        Assert.False(Ui("IntroPanel").activeSelf);
        Assert.Contains("design:Menu:Intro:video_finished", Design());

        // After a fresh read of the save, the intro still counts as played.
        Assert.True(Restart().saveStructure.GetPlayedIntro());
        Assert.Empty(errors);
    }

    [Fact]
    public void VideoScalerFillsThePortraitCanvasAlongItsLongerSide()
    {
        // A separate scene with just a camera, a canvas with CanvasOrientationController, and a 9
        // × 16 video that has a VideoScaler.
        EngineHost.RegisterScene("Intro", () =>
        {
            Camera camera = new GameObject("UICamera").AddComponent<Camera>();
            camera.orthographic = true;
            GameObject canvasObject = new GameObject("Canvas", typeof(RectTransform));
            canvasObject.AddComponent<Canvas>();
            CanvasOrientationController orientation = canvasObject.AddComponent<CanvasOrientationController>();
            orientation.UICamera = camera;
            GameObject video = new GameObject("Video", typeof(RectTransform));
            video.transform.SetParent(canvasObject.transform, false);
            video.GetComponent<RectTransform>().sizeDelta = new Vector2(9f, 16f);
            Set(video.AddComponent<VideoScaler>(), "canvasOrientation", orientation);
        });
        EngineHost.LoadScene("Intro");
        EngineHost.Frame();

        // A 16:9 camera of size 5 gives a portrait canvas 10 wide and 17.78 high.
        Assert.Equal(10f * 16f / 9f / 16f, GameObject.Find("Video").transform.localScale.x, 3);
    }

    private UITextReferences Card(int index)
    {
        // Cards are indexed over every UITextReferences under LevelDisplay, hidden ones included,
        // in hierarchy order.
        return Ui("LevelDisplay").GetComponentsInChildren<UITextReferences>(true)[index];
    }

    private static void Swipe(GameObject target, Vector2 from, Vector2 to)
    {
        // Begin and end are sent back to back, so the drag is as fast as possible and only its
        // distance matters.
        UISwipable swipable = target.GetComponent<UISwipable>();
        swipable.OnBeginDrag(new PointerEventData(null) { pressPosition = from, position = from });
        swipable.OnEndDrag(new PointerEventData(null) { pressPosition = from, position = to });
    }

    [Fact]
    public void LevelSelectionShowsCardsFromTheOrderFilesAndSaveAndStartsOnlyUnlockedLevels()
    {
        SaveObject save = ScriptableObjectsCache.SAVE;
        save.SetPlayedIntro();
        save.UnlockLevel("FF_Lv_02");
        // With 75 recorded for FF level index 0, the first card shows 01:15, which is 75 seconds
        // as minutes and seconds.
        save.RegisterLevelData(Ambient.FRUITFUL_FOREST, 0, 75, 4);
        LoadMenu();
        Click("ContinueButton");
        EngineHost.RunFor(2.5f);

        // FF, GC, NF and AS: 4 + 3 + 3 + 3 cards, in the order files' order.
        Assert.Equal(new[] { "FRUITFUL", "FOREST" }, Ui("AmbientDisplay").GetComponentsInChildren<TextMeshProUGUI>(true).Take(2).Select(t => t.text));
        // The cards come from the order files, not from the save, so there are 13 of them.
        Assert.Equal(13, Ui("LevelDisplay").GetComponentsInChildren<UITextReferences>(true).Length);
        Assert.Equal(new[] { "I", "FF_Lv_01", "01:15" }, new[] { Card(0).GetText(0), Card(0).GetText(1), Card(0).GetText(2) });
        Assert.Equal("GC_Lv_OctopusGarden", Card(4).GetText(1));
        // Each card keeps its own lock look: the first two FF levels are open, the hidden one is
        // locked, and the other ambients' cards show nothing in the demo.
        Assert.False(Get<Image>(Card(0), "lockedImage").enabled);
        Assert.True(Get<TextMeshProUGUI[]>(Card(0), "textReferences")[1].enabled);
        Assert.False(Get<Image>(Card(1), "lockedImage").enabled);
        Assert.True(Get<Image>(Card(2), "lockedImage").enabled);
        Assert.False(Get<Image>(Card(4), "lockedImage").enabled);
        Assert.False(Get<TextMeshProUGUI[]>(Card(4), "textReferences")[1].enabled);
        // Two of FF's four levels are open.
        Assert.Equal(0.5f, Ui("ProgressSlider").GetComponent<Slider>().value, 3);
        Assert.Equal("50%", Ui("Percent").GetComponent<TextMeshProUGUI>().text);
        // On the first level there is no level to the left, so the left arrow is hidden.
        Assert.False(Ui("LevelLeft").activeSelf);

        // A swipe up (the portrait menu's left swipe) goes to the next level. In an open ambient
        // the arrow also reaches a locked level, which does not start.
        LevelSelectionController controller = Ui("LevelSelectionPanel").GetComponent<LevelSelectionController>();
        // A 100-pixel drag upward from (500, 400) to (500, 500).
        Swipe(Ui("LevelDisplay"), new Vector2(500f, 400f), new Vector2(500f, 500f));
        Assert.True(Ui("LevelLeft").activeSelf);
        Assert.Equal("FF_Lv_02", controller.GetCurrentLevelName());
        Click("LevelRight");
        Assert.Equal("FF_Lv_Hidden", controller.GetCurrentLevelName());
        Click("StartButton");
        EngineHost.RunFor(1f);
        // Starting the locked hidden level does not show the white fade.
        Assert.False(Ui("WhiteScreen").activeSelf);

        // The next ambient is locked: only its first level shows, under the demo ribbon, and it
        // won't start.
        Click("AmbientRight");
        Assert.Equal("GC_Lv_OctopusGarden", controller.GetCurrentLevelName());
        Assert.True(Ui("DemoRibbon").activeSelf);
        Click("LevelRight");
        Assert.Equal("GC_Lv_OctopusGarden", controller.GetCurrentLevelName());
        Click("StartButton");
        EngineHost.RunFor(1f);
        // The active scene is still the menu, so the locked ambient's level did not start.
        Assert.Equal(SceneNames.MAIN_MENU, SceneManager.GetActiveScene().name);
        Assert.False(Ui("WhiteScreen").activeSelf);

        // Back to FF (its first level) and on to FF_Lv_02; a tap on its card: the white fade,
        // then CONFIG and the game scene.
        Swipe(Ui("AmbientDisplay"), new Vector2(500f, 500f), new Vector2(500f, 400f));
        Assert.Equal("FF_Lv_01", controller.GetCurrentLevelName());
        Click("LevelRight");
        Assert.Equal("FF_Lv_02", controller.GetCurrentLevelName());
        // A tap on the level display starts the level like the start button does: the fade shows
        // at once, and 0.8 s later CONFIG holds the choice and MAIN is the active scene.
        Ui("LevelDisplay").GetComponent<UISwipable>().OnPointerClick(new PointerEventData(null));
        Assert.True(Ui("WhiteScreen").activeSelf);
        EngineHost.RunFor(0.8f);
        Assert.Equal(Ambient.FRUITFUL_FOREST, ScriptableObjectsCache.CONFIG.ambient);
        Assert.Equal(1, ScriptableObjectsCache.CONFIG.levelIndex);
        Assert.Equal(SceneNames.MAIN, SceneManager.GetActiveScene().name);
        Assert.Empty(errors);
    }

    [Fact]
    public void SlowOrShortDragsAreNoSwipes()
    {
        GameObject target = new GameObject("Swipe");
        UISwipable swipable = target.AddComponent<UISwipable>();
        int swipes = 0, clicks = 0;
        swipable.SwipeLeft = new UnityEngine.Events.UnityEvent();
        swipable.SwipeRight = new UnityEngine.Events.UnityEvent();
        swipable.PointerClick = new UnityEngine.Events.UnityEvent();
        swipable.SwipeLeft.AddListener(() => swipes++);
        swipable.SwipeRight.AddListener(() => swipes++);
        swipable.PointerClick.AddListener(() => clicks++);

        // A 19-pixel drag fires no swipe.
        Swipe(target, new Vector2(0f, 0f), new Vector2(0f, 19f));
        Assert.Equal(0, swipes);
        swipable.OnBeginDrag(new PointerEventData(null) { pressPosition = Vector2.zero });
        // A click that arrives while a drag is in progress is ignored.
        swipable.OnPointerClick(new PointerEventData(null));
        Assert.Equal(0, clicks);
        // The sleep makes the drag last 750 ms of wall-clock time. Ending it 100 pixels away still
        // fires no swipe, and a click after the drag counts once.
        System.Threading.Thread.Sleep(750);
        swipable.OnEndDrag(new PointerEventData(null) { position = new Vector2(0f, 100f) });
        Assert.Equal(0, swipes);
        swipable.OnPointerClick(new PointerEventData(null));
        Assert.Equal(1, clicks);
    }

    [Fact]
    public void StorePurchaseFailsUnpaidAndOnlyAGrantedOneTurnsTheGamePremium()
    {
        // randomizePrice is turned off, so GamePrice stays fixed. The price label is found by a
        // name built from that value.
        ScriptableObjectsCache.CONFIG.randomizePrice = false;
        LoadMenu();
        // The store gave no price before the label listened: it keeps the fallback.
        Assert.Equal("US$ 4.99", Ui("PRICE_" + ScriptableObjectsCache.CONFIG.GamePrice).GetComponent<TextMeshProUGUI>().text);
        Assert.True(Ui("DemoPanel").activeSelf);
        Assert.False(Ui("BoughtGamePanel").activeSelf);

        Click("OpenBuyButton");
        EngineHost.RunFor(0.4f);
        Assert.True(Ui("BuyGamePanel").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Show"));
        Assert.True(Ui("CloseTouchArea").activeSelf);
        // Pressing Buy only records analytics: the game stays a demo and the buy panel stays open
        // until the store grants the purchase.
        Click("BuyButton");

        string price = "Price_" + (int)ScriptableObjectsCache.CONFIG.GamePrice;
        Assert.Equal(new[] { "design:MainMenu:open_buy_screen", "design:MainMenu:press_buy_button:" + price }, Design());
        Assert.False(ScriptableObjectsCache.SAVE.saveStructure.GetPremiumVersion());
        Assert.True(Ui("DemoPanel").activeSelf);
        Assert.True(Ui("BuyGamePanel").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Show"));

        // Simulates the store granting the product.
        PurchasingHost.GrantPurchase(IAPManager.productID);

        Assert.True(ScriptableObjectsCache.SAVE.saveStructure.GetPremiumVersion());
        Assert.False(Ui("DemoPanel").activeSelf);
        Assert.True(Ui("BoughtGamePanel").activeSelf);
        Assert.True(Ui("BuyGamePanel").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Hide"));
        Assert.False(Ui("CloseTouchArea").activeSelf);
        // Closing the buy screen after the grant is the last design event, and it carries the same
        // price tag.
        Assert.Equal("design:MainMenu:close_buy_screen:" + price, Design().Last());
        Assert.Empty(errors);
        // Premium is kept after the save is read again.
        Assert.True(Restart().saveStructure.GetPremiumVersion());
    }

    [Fact]
    public void PremiumMenuOpensOnTheUnlockedAmbientWithoutTheInfoPanel()
    {
        ScriptableObjectsCache.SAVE.SetPremium();
        ScriptableObjectsCache.CONFIG.initialScreenType = MainMenuScreenType.AMBIENT_UNLOCKED;
        ScriptableObjectsCache.CONFIG.ambient = Ambient.GNIK_CASTLE;
        LoadMenu();

        Assert.True(Ui("AmbientUnlockedPanel").activeSelf);
        Assert.Equal("GNIK", Ui("AmbientUnlockedPanel").GetComponentsInChildren<TextMeshProUGUI>()[0].text);
        // The special opening screen is shown once, and then initialScreenType goes back to
        // NEW_GAME.
        Assert.Equal(MainMenuScreenType.NEW_GAME, ScriptableObjectsCache.CONFIG.initialScreenType);
        Assert.False(Ui("GameInfoPanel").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Show"));
        Assert.True(Ui("BoughtGamePanel").activeSelf);
        Assert.Empty(errors);
    }

    [Fact]
    public void VolumesAreKeptAtTheNextSaveAndTenTapsOpenTheDebugScene()
    {
        LoadMenu();
        Click("OptionsButton");
        EngineHost.RunFor(1.1f);
        // The slider changes the volume, but it is written only when the menu loads again below.
        Ui("musicSlider").GetComponent<Slider>().value = 0.4f;

        // Options are written at the next save: the menu's next start.
        EngineHost.LoadScene(SceneNames.MAIN_MENU);
        EngineHost.Frame();
        Assert.Equal(0.4f, Restart().saveStructure.GetMusicVolume(), 3);

        // The engine host was reset by Restart, so the boot scenes are registered again before the
        // menu is loaded.
        Scenes.RegisterBootScenes();
        LoadMenu();
        Click("OptionsButton");
        EngineHost.RunFor(1.1f);
        List<string> loaded = new List<string>();
        // Collects the names of every scene loaded from here on.
        SceneManager.sceneLoaded += (scene, mode) => loaded.Add(scene.name);
        // Nine taps load nothing; the tenth loads the debug scene, and sceneCount of 2 shows it
        // was added alongside the menu.
        for (int tap = 0; tap < 9; tap++)
        {
            Click("VersionLabel");
        }
        EngineHost.Frames(2);
        Assert.Empty(loaded);
        Click("VersionLabel");
        EngineHost.Frames(2);
        Assert.Equal(new[] { TetragonConstants.TextConstants.DEBUG_SCENE }, loaded);
        Assert.Equal(2, SceneManager.sceneCount);

        // A BASE build never opens it.
        ScriptableObjectsCache.CONFIG.buildType = BuildType.BASE;
        // After switching to BASE, ten more taps load nothing, so only the first debug load is
        // recorded.
        for (int tap = 0; tap < 10; tap++)
        {
            Click("VersionLabel");
        }
        EngineHost.Frames(2);
        Assert.Single(loaded);
    }

    [Fact]
    public void GameEventsReachAnalyticsWithTheLevelInTheirNames()
    {
        // GNIK_CASTLE at level index 1 is named Ambient_2 and Level_02 in the events: the ambient
        // number and the level index plus one.
        GameSceneHarness game = GameSceneHarness.Start(Ambient.GNIK_CASTLE, 1);
        Assert.Contains("design:Ambient_2:Level_02:level_start", Design());

        GameEventManager.Instance.DispatchEvent(DialogueEvents.DIALOGUE_FINISH, "intro");
        GameEventManager.Instance.DispatchEvent(CutsceneEvent.CUTSCENE_START, "boss");
        GameEventManager.Instance.DispatchEvent(CutsceneEvent.CUTSCENE_FINISH, "boss");
        // Leaving for the main menu sends level_quit with the time spent.
        game.GameManager.GoToMainMenu();

        // The value is the level's time in whole seconds (wall clock), here 0.
        Assert.Equal(new[]
        {
            "design:Ambient_2:Level_02:dialogue_finish:intro=0",
            "design:Ambient_2:Level_02:cutscene_start:boss=0",
            "design:Ambient_2:Level_02:cutscene_finish:boss=0",
            "design:Ambient_2:Level_02:level_quit=0"
        }, Design().Skip(1));

        // A value of 0 is still sent; a negative one, or an empty path, is not.
        AnalyticsManager.Instance.DispatchPlayerEvent("A", "L", "player_death", 0);
        AnalyticsManager.Instance.DispatchCustomDesignEvent(new string[0]);
        AnalyticsManager.Instance.DispatchCustomDesignEvent(new[] { "World", "3", "Win" }, -1);
        // The two events from the first call and the last are sent; the empty path and the
        // negative value send nothing. Skip(5) passes over level_start and the four events above.
        Assert.Equal(new[] { "design:A:L:player_death=0", "design:World:3:Win" }, Design().Skip(5));
    }
}
