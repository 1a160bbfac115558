/*
 * Drives the options menu: a language carousel, three volume sliders with on/mute icons, and a
 * hidden debug-scene trigger. Start builds one carousel entry per loaded language through the
 * ISelectable component under languageObjectsParent, then loads saved volumes into the sliders.
 * Each volume handler pushes the value to AudioManager and the save structure. It swaps the icon
 * only when the value crosses into or out of zero, and remembers the last non-zero value so the
 * matching unmute handler can restore it. Language changes go through the same ISelectable, which
 * rejects out-of-range indexes, before the string table and save are updated.
 */
using UnityEngine;
using TMPro;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Timeline;
using MathResources;

public class OptionsController : MonoBehaviour {

    [Header("Game References")]
    [SerializeField] private SaveObject save;

    [Header("References")]
    [SerializeField] private GameObject languageObjectsParent = null;
    [SerializeField] private Button languageScrollRight = null;
    [SerializeField] private Button languageScrollLeft = null;

    [Header("Audio Slider References")]
    [SerializeField] private Slider sfxVolumeSlider = null;
    [SerializeField] private Slider musicVolumeSlider = null;
    [SerializeField] private Slider ambienceVolumeSlider = null;

    [Header("Audio Icons References")]
    [SerializeField] private Image sfxVolumeOnSprite = null;
    [SerializeField] private Image sfxVolumeMuteSprite = null;
    [SerializeField] private Image musicVolumeOnSprite = null;
    [SerializeField] private Image musicVolumeMuteSprite = null;
    [SerializeField] private Image ambienceVolumeOnSprite = null;
    [SerializeField] private Image ambienceVolumeMuteSprite = null;

    [Header("Prefabs to be Instantiated")]
    [SerializeField] private GameObject languageObjectPrefab = null;

    /// <summary>
    /// Position in the carousel; it is cast straight to Languages, so position i must be the
    /// language whose enum value is i.
    /// </summary>
    private int currentLanguageIndex = 0;
    /// <summary>
    /// Counts taps toward the debug trigger and is reset after every tenth tap.
    /// </summary>
    private ushort clickCount;

    /// <summary>
    /// The muted flags start true, so the first positive value a handler receives switches that
    /// icon to "on".
    /// </summary>
    private bool sfxVolumeMuted = true;
    private bool musicVolumeMuted = true;
    private bool ambienceVolumeMuted = true;

    /// <summary>
    /// The volume that an unmute restores; zero is never stored here, so unmute always brings back
    /// an audible level.
    /// </summary>
    private float sfxLastNonZeroValue = 1.0f;
    private float musicLastNonZeroValue = 1.0f;
    private float ambienceLastNonZeroValue = 1.0f;

    private bool languageScrollRightButtonEnabled = true;
    private bool languageScrollLeftButtonEnabled = true;

    /// <summary>
    /// Initialize runs first so the carousel exists and the saved language index is known before
    /// UpdateButtons uses currentLanguageIndex.
    /// </summary>
    public void Start ()
    {
        Initialize();
        sfxVolumeSlider.value = ScriptableObjectsCache.SAVE.saveStructure.GetSfxVolume();
        musicVolumeSlider.value = ScriptableObjectsCache.SAVE.saveStructure.GetMusicVolume();
        ambienceVolumeSlider.value = ScriptableObjectsCache.SAVE.saveStructure.GetAmbienceVolume();        
        UpdateButtons(currentLanguageIndex, StringTable.GetLoadedLanguages().Length);
    }

    /// <summary>
    /// offset is relative, for example -1 or +1 from the scroll buttons. If SetIndex refuses the
    /// new index because it is outside 0..size-1, nothing else changes.
    /// </summary>
    public void OnSelectLanguage(int offset)
    {
        ISelectable selectableItem = Utilities.GetISelectableComponent(languageObjectsParent);
        if (selectableItem != null)
        {
            if (selectableItem.SetIndex(currentLanguageIndex + offset))
            {
                currentLanguageIndex += offset;
                
                UpdateButtons(currentLanguageIndex, StringTable.GetLoadedLanguages().Length);

                StringTable.SetLanguage((Languages)currentLanguageIndex, false);

                ScriptableObjectsCache.SAVE.saveStructure.SetLanguage((Languages)currentLanguageIndex);
            }
        }
        
    }

    public void ClickButtonSound()
    {
        AudioManager.Instance.PlaySoundEffect(TetragonConstants.FMODEventsPath.eventPaths[SoundEffectName.MENU_BUTTON_CLICK]);
    }

    public void OnChangeVolumeEffects(float value)
    {
        AudioManager.Instance.SfxVolume = value;
        ScriptableObjectsCache.SAVE.saveStructure.SetSfxVolume(value);

        // The icons change only on a transition. Values from 0.3 to 0.5 leave them alone, 0 to 0.3
        // shows the "on" icon, and 0.3 to 0 shows the mute icon and plays a click.
        if ((sfxVolumeMuted == true) && (value > 0))
        {
            sfxVolumeMuteSprite.gameObject.SetActive(false);
            sfxVolumeOnSprite.gameObject.SetActive(true);
            sfxVolumeOnSprite.color = new Color(sfxVolumeOnSprite.color.r, sfxVolumeOnSprite.color.g, sfxVolumeOnSprite.color.b, 1);
            sfxVolumeMuted = false;
        }
        else if ((sfxVolumeMuted == false) && (value == 0))
        {
            AudioManager.Instance.PlaySoundEffect(TetragonConstants.FMODEventsPath.eventPaths[SoundEffectName.MENU_BUTTON_CLICK]);
            sfxVolumeMuteSprite.gameObject.SetActive(true);
            sfxVolumeMuteSprite.color = new Color(sfxVolumeMuteSprite.color.r, sfxVolumeMuteSprite.color.g, sfxVolumeMuteSprite.color.b, 1);
            sfxVolumeOnSprite.gameObject.SetActive(false);
            sfxVolumeMuted = true;
        }

        // For example, dragging from 0.6 down to 0 leaves sfxLastNonZeroValue at 0.6, which
        // OnUnmuteEffects then restores.
        if (value != 0)
        {
            sfxLastNonZeroValue = value;
        }
    }

    public void OnChangeVolumeMusic(float value)
    {
        AudioManager.Instance.MusicVolume = value;
        ScriptableObjectsCache.SAVE.saveStructure.SetMusicVolume(value);

        // Same transition logic as the effects slider, except that the click plays after the icons
        // are swapped.
        if (musicVolumeMuted == true && (value > 0))
        {
            musicVolumeMuteSprite.gameObject.SetActive(false);
            musicVolumeOnSprite.gameObject.SetActive(true);
            musicVolumeOnSprite.color = new Color(musicVolumeOnSprite.color.r, musicVolumeOnSprite.color.g, musicVolumeOnSprite.color.b, 1);
            musicVolumeMuted = false;
        }
        else if (musicVolumeMuted == false && (value == 0))
        {
            musicVolumeMuteSprite.gameObject.SetActive(true);
            musicVolumeMuteSprite.color = new Color(musicVolumeMuteSprite.color.r, musicVolumeMuteSprite.color.g, musicVolumeMuteSprite.color.b, 1);
            musicVolumeOnSprite.gameObject.SetActive(false);
            musicVolumeMuted = true;
            AudioManager.Instance.PlaySoundEffect(TetragonConstants.FMODEventsPath.eventPaths[SoundEffectName.MENU_BUTTON_CLICK]);
        }
        if (value != 0)
        {
            musicLastNonZeroValue = value;
        }
    }

    public void OnChangeVolumeAmbience(float value)
    {
        AudioManager.Instance.AmbienceVolume = value;
        ScriptableObjectsCache.SAVE.saveStructure.SetAmbienceVolume(value);

        // Same transition logic as the music slider, applied to the ambience volume and its icons.
        if (ambienceVolumeMuted == true && (value > 0))
        {
            ambienceVolumeMuteSprite.gameObject.SetActive(false);
            ambienceVolumeOnSprite.gameObject.SetActive(true);
            ambienceVolumeOnSprite.color = new Color(ambienceVolumeOnSprite.color.r, ambienceVolumeOnSprite.color.g, ambienceVolumeOnSprite.color.b, 1);
            ambienceVolumeMuted = false;
        }
        else if (ambienceVolumeMuted == false && (value == 0))
        {
            ambienceVolumeMuteSprite.gameObject.SetActive(true);
            ambienceVolumeMuteSprite.color = new Color(ambienceVolumeMuteSprite.color.r, ambienceVolumeMuteSprite.color.g, ambienceVolumeMuteSprite.color.b, 1);
            ambienceVolumeOnSprite.gameObject.SetActive(false);
            ambienceVolumeMuted = true;
            AudioManager.Instance.PlaySoundEffect(TetragonConstants.FMODEventsPath.eventPaths[SoundEffectName.MENU_BUTTON_CLICK]);
        }

        if (value != 0)
        {
            ambienceLastNonZeroValue = value;
        }
    }

    /// <summary>
    /// Only moves the slider; setting Slider.value raises its onValueChanged event, which carries
    /// the restored volume on to any listener.
    /// </summary>
    public void OnUnmuteEffects()
    {
        sfxVolumeSlider.value = sfxLastNonZeroValue;
        AudioManager.Instance.PlaySoundEffect(TetragonConstants.FMODEventsPath.eventPaths[SoundEffectName.MENU_BUTTON_CLICK]);
    }

    public void OnUnmuteMusic()
    {
        musicVolumeSlider.value = musicLastNonZeroValue;
        AudioManager.Instance.PlaySoundEffect(TetragonConstants.FMODEventsPath.eventPaths[SoundEffectName.MENU_BUTTON_CLICK]);
    }

    public void OnUnmuteAmbience()
    {
        ambienceVolumeSlider.value = ambienceLastNonZeroValue;
        AudioManager.Instance.PlaySoundEffect(TetragonConstants.FMODEventsPath.eventPaths[SoundEffectName.MENU_BUTTON_CLICK]);
    }
    
    /// <summary>
    /// Does nothing if languageObjectsParent has no ISelectable. The size is set before any item is
    /// added, so SetIndex range checks match the language count. Each item is labelled with the
    /// LANGUAGE_NAME text in its own language. The saved language then becomes the selected index.
    /// </summary>
    private void Initialize()
    {
        ISelectable selectableItem = Utilities.GetISelectableComponent(languageObjectsParent);
        if (selectableItem != null)
        {
            selectableItem.SetSize(StringTable.GetLoadedLanguages().Length);

            for (int i = 0; i < StringTable.GetLoadedLanguages().Length; i++)
            {
                GameObject languageItem = Instantiate(languageObjectPrefab, languageObjectsParent.transform);
                selectableItem.AddItem(languageItem);

                languageItem.GetComponent<TextMeshProUGUI>().text = StringTable.GetText("LANGUAGE_NAME", StringTable.GetLoadedLanguages()[i]);
            }

            currentLanguageIndex = (int)ScriptableObjectsCache.SAVE.saveStructure.GetLanguage();
            selectableItem.SetIndex(currentLanguageIndex);
        }
    }

    /// <summary>
    /// Hides the left arrow at the first language and the right arrow at the last; with a single
    /// language both are hidden. For size 3 and index 2, only the left arrow shows.
    /// </summary>
    public void UpdateButtons(int index, int size)
    {
        languageScrollLeft.gameObject.SetActive(index == 0 ? false : true);
        languageScrollRight.gameObject.SetActive(index == size - 1 ? false : true);
    }

    /// <summary>
    /// Every tenth call opens the debug scene additively, unless debug tools are already active or
    /// the build type is BASE. The counter resets either way.
    /// </summary>
    public void ActivateDebugMode()
    {
        clickCount++;
        if (clickCount >= 10)
        {
            if (                    !TetragonDebugTools.active && 
                ScriptableObjectsCache.CONFIG.buildType != BuildType.BASE)
            {
                SceneManager.LoadSceneAsync(TetragonConstants.TextConstants.DEBUG_SCENE, LoadSceneMode.Additive);
            }

            clickCount = 0;
        }
    }
}
