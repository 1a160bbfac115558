/*
 * Builds an options panel by hand in the shape the menu scene gives it. It then checks three
 * things: that the language carousel changes the string table and the saved language, that missing
 * text falls back to one constant, and that the volume sliders reach the audio manager, the save
 * data and the on/mute icons. The constructor fills the controller's fields while its object is
 * inactive, and only then activates it and runs a frame, so the controller starts with every
 * reference in place. Each test starts from freshly initialized save data and English text.
 */
using TetragonConstants;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The options panel as the menu scene holds it: a language carousel, three volume sliders wired
/// to the controller, and their on/mute icons.
/// </summary>
public class OptionsTests : EngineTest
{
    /// <summary>
    /// The controller under test; its fields are read back with Get to check which buttons and
    /// icons it shows.
    /// </summary>
    private readonly OptionsController options;
    /// <summary>
    /// Kept apart from the other sliders because the volume test sets its value directly, which
    /// fires the listener added in the constructor.
    /// </summary>
    private readonly Slider music;

    public OptionsTests()
    {
        // Save data and the current language are shared static state, so they are reset before the
        // controller reads them; the carousel test relies on English as the starting language.
        ScriptableObjectsCache.SAVE.InitializeData();
        StringTable.SetLanguage(Languages.ENGLISH, true);

        GameObject panel = new GameObject("Options");
        // Inactive, so the controller added next runs no Awake or OnEnable until every field below
        // has been set.
        panel.SetActive(false);
        options = panel.AddComponent<OptionsController>();

        GameObject carousel = new GameObject("Languages");
        carousel.transform.SetParent(panel.transform);
        carousel.AddComponent<SelectableAnimatedItem>();
        // The prefab the controller instantiates for each language entry; it carries a
        // RectTransform and a text component.
        GameObject item = new GameObject("LanguageItem", typeof(RectTransform));
        item.AddComponent<TextMeshProUGUI>();
        Set(options, "languageObjectsParent", carousel);
        Set(options, "languageObjectPrefab", item);
        Set(options, "languageScrollRight", Child<Button>(panel, "Right"));
        Set(options, "languageScrollLeft", Child<Button>(panel, "Left"));

        Set(options, "sfxVolumeSlider", Child<Slider>(panel, "Sfx"));
        Set(options, "ambienceVolumeSlider", Child<Slider>(panel, "Ambience"));
        music = Child<Slider>(panel, "Music");
        Set(options, "musicVolumeSlider", music);
        // Listeners are added here as the scene would wire them; without them, setting a slider
        // value would never reach the controller.
        Get<Slider>(options, "sfxVolumeSlider").onValueChanged.AddListener(options.OnChangeVolumeEffects);
        music.onValueChanged.AddListener(options.OnChangeVolumeMusic);
        Get<Slider>(options, "ambienceVolumeSlider").onValueChanged.AddListener(options.OnChangeVolumeAmbience);
        foreach (string icon in new[] { "sfxVolumeOnSprite", "sfxVolumeMuteSprite", "musicVolumeOnSprite", "musicVolumeMuteSprite", "ambienceVolumeOnSprite", "ambienceVolumeMuteSprite" })
        {
            Set(options, icon, Child<Image>(panel, icon));
        }
        // Activating runs the controller's startup with all fields set, and the frame lets Start
        // run as well.
        panel.SetActive(true);
        EngineHost.Frame();
    }

    /// <summary>
    /// Adds a named child with a RectTransform under parent and returns its new component of type
    /// T, so every UI part sits inside the panel.
    /// </summary>
    private static T Child<T>(GameObject parent, string name) where T : Component
    {
        GameObject child = new GameObject(name, typeof(RectTransform));
        child.transform.SetParent(parent.transform);
        return child.AddComponent<T>();
    }

    [Fact]
    public void LanguageCarouselSwitchesTheTexts()
    {
        Assert.Equal("Fruitful Forest", StringTable.GetText("AMBIENT_FF"));
        Assert.Empty(errors);
        // English sits at one end of the list, so the right scroll button starts hidden.
        Assert.False(Get<Button>(options, "languageScrollRight").gameObject.activeSelf);

        // Stepping by -1 from English selects Portuguese and saves it; text now comes from the
        // Portuguese table, while asking for English explicitly still gives the English text.
        options.OnSelectLanguage(-1);

        Assert.Equal(Languages.PORTUGUESE, ScriptableObjectsCache.SAVE.saveStructure.GetLanguage());
        Assert.NotEqual("Fruitful Forest", StringTable.GetText("AMBIENT_FF"));
        Assert.Equal("Fruitful Forest", StringTable.GetText("AMBIENT_FF", Languages.ENGLISH));
        Assert.False(Get<Button>(options, "languageScrollLeft").gameObject.activeSelf);

        // A second -1 at the other end of the list leaves Portuguese selected.
        options.OnSelectLanguage(-1);
        Assert.Equal(Languages.PORTUGUESE, ScriptableObjectsCache.SAVE.saveStructure.GetLanguage());
    }

    [Fact]
    public void MissingKeyGivesTheFallback()
    {
        // Both an unknown key and an unknown language give the TEXT_NOT_FOUND constant.
        Assert.Equal(TextConstants.TEXT_NOT_FOUND, StringTable.GetText("NO_SUCH_KEY"));
        Assert.Equal(TextConstants.TEXT_NOT_FOUND, StringTable.GetText("AMBIENT_FF", Languages.UNKNOWN));
    }

    [Fact]
    public void SlidersChangeTheVolumesOfWhatPlays()
    {
        // Starts a music event so the test can check it is still playing after the volume changes
        // and stops once all music stops.
        string theme = FMODEventsPath.eventPaths[MusicName.THE_INTRODUCTION_COLD_MORNING];
        AudioManager.Instance.PlayMusic(theme);

        // Setting the value fires onValueChanged: 0.3 reaches the audio manager's music volume and
        // the saved music volume (compared to three decimals), and the on icon shows.
        music.value = 0.3f;
        Assert.Equal(0.3f, AudioManager.Instance.MusicVolume, 3);
        Assert.Equal(0.3f, ScriptableObjectsCache.SAVE.saveStructure.GetMusicVolume(), 3);
        Assert.True(Get<Image>(options, "musicVolumeOnSprite").gameObject.activeSelf);

        // At 0 the mute icon shows; unmuting moves the slider back to the last non-zero value,
        // 0.3.
        music.value = 0f;
        Assert.True(Get<Image>(options, "musicVolumeMuteSprite").gameObject.activeSelf);
        options.OnUnmuteMusic();
        Assert.Equal(0.3f, music.value, 3);

        Assert.True(AudioManager.Instance.IsPlaying(theme));
        AudioManager.Instance.StopAllMusic();
        Assert.False(AudioManager.Instance.IsPlaying(theme));
    }
}
