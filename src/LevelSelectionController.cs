/*
 * Drives a main-menu level picker. It loads each ambient's scene list, then spawns one lettering
 * card per ambient and one info card plus one slider element per level into three ISelectable
 * displays. It keeps an ambient index and a global level index in step. Initialize must run first:
 * it turns the saved configuration's ambient and per-ambient level into the global index, and
 * ExecuteLoadLevel converts back before a scene loads. OnChangeAmbient and OnChangeLevel call each
 * other whenever the selected level falls outside the selected ambient. Each ambient change
 * recolours four layers of scene objects from per-ambient palettes and replays the progress
 * slider.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using TMPro;
using MathResources;

public class LevelSelectionController : MonoBehaviour, IGameEventListener
{
    /// <summary>
    /// Objects carrying the ISelectable components driven here: the ambient lettering strip, the
    /// level info cards and the level slider.
    /// </summary>
    [Header("ISelectable References")]
    [SerializeField] GameObject currentAmbientDisplay;
    [SerializeField] GameObject currentLevelDisplayInfo;
    [SerializeField] GameObject currentLevelDisplaySlider;

    /// <summary>
    /// Cloned during Initialize: one ambientLettering per loaded ambient, and one levelInfoObject
    /// plus one levelSliderElement per level.
    /// </summary>
    [Header("Prefabs to instantiate")]
    [SerializeField] GameObject levelInfoObject;
    [SerializeField] GameObject levelSliderElement;
    [SerializeField] GameObject ambientLettering;

    [Header("Progression Slider")]
    [SerializeField] Slider ambientProgressionSlider;
    [SerializeField] TextMeshProUGUI progressionSliderText;
    [SerializeField] Image progressionSliderBackgroundImage;
    [SerializeField] Image progressionSliderFillImage;
    [SerializeField] Image[] progressionSliderCompletionGlow;

    [Header("Ambient Selection Buttons")]
    [SerializeField] Button ambientScrollRight;
    [SerializeField] Button ambientScrollLeft;

    [Header ("Level Selection Buttons")]
    [SerializeField] Button levelScrollRight;
    [SerializeField] Button levelScrollLeft;

    /// <summary>
    /// Per-ambient palettes, each needing at least four colours. Slots 0 to 3 tint the four
    /// colorized layers, slot 0 also tints the progress fill, and slot 2 of the locked palette
    /// tints locked slider text.
    /// </summary>
    [Header("Ambient Colors")]
    [SerializeField] Color[] fruitfulForest;
    [SerializeField] Color[] gnikCastle;
    [SerializeField] Color[] nightForest;
    [SerializeField] Color[] ancientStones;
    [SerializeField] Color[] lockedAmbient;

    /// <summary>
    /// Layer N takes colour N-1 of the active palette; InstantiateLevelElements appends every level
    /// slider element to layer 1.
    /// </summary>
    [Header("Colorized Objects")]
    [SerializeField] List<GameObject> colorizedObjectsLayer1;
    [SerializeField] List<GameObject> colorizedObjectsLayer2;
    [SerializeField] List<GameObject> colorizedObjectsLayer3;
    [SerializeField] List<GameObject> colorizedObjectsLayer4;

    [Header("Transition Scene Objects")]
    [SerializeField] GameObject whiteScreenPreLoading;
    [SerializeField] GameObject ribbon;

    GameConfigurationObject gameConfiguration;
    SaveObject saveObject;

    /// <summary>
    /// Only ambients that have scenes, in enum order; positions in this array are the values held
    /// by currentAmbientIndex.
    /// </summary>
    AmbientSceneOrderData[] ambientOrderData;
    /// <summary>
    /// Scene count summed over ambientOrderData by LoadLevelData; it sizes both level displays.
    /// </summary>
    int totalevels = 0;
    int currentAmbientIndex;
    /// <summary>
    /// Global level position counted through all ambients in order; with scene counts 5 and 6, the
    /// third level of the second ambient is 7.
    /// </summary>
    int currentLevelIndex;

    float ambientPositionOffset;

    /// <summary>
    /// Indexed by ambient; the last slot is read elsewhere as the locked palette.
    /// </summary>
    Color[][] ambientColors;
    /// <summary>
    /// Palette index last applied to the layers, used as the starting colours of the next
    /// transition.
    /// </summary>
    int ambientColorsLastIndex;

    MainMenuAmbientLetteringController[] ambientLetteringControllers;
    /// <summary>
    /// Info-card text per [ambient][level]: slot 0 holds the Roman numeral, slot 1 the scene name,
    /// slot 2 the best time.
    /// </summary>
    UITextReferences[][] levelInfoTextReferences;

    /// <summary>
    /// Set by Initialize; until then OnEnable skips its refresh because the arrays are still null.
    /// </summary>
    bool initialized;
    /// <summary>
    /// The same array goes to Register and Unregister, so the listener leaves exactly the events it
    /// joined.
    /// </summary>
    private Enum[] eventsToRegister =
    {
        LanguageEvent.LANGUAGE_CHANGED,
        MainMenuEvent.CHANGE_TO_NEWGAME
    };

    private void Awake()
    {
        gameConfiguration = ScriptableObjectsCache.CONFIG;
        saveObject = ScriptableObjectsCache.SAVE;
        // One slot per Ambient name plus one. The fixed assignments below fill slots 0 to 4, and
        // the code reads Length - 1 as the locked palette, so lockedAmbient lands in that slot
        // only when Ambient has four names.
        int ambientTotal = System.Enum.GetNames(typeof(Ambient)).Length + 1;
        ambientColors = new Color[ambientTotal][];
        ambientColors[0] = fruitfulForest;
        ambientColors[1] = gnikCastle;
        ambientColors[2] = nightForest;
        ambientColors[3] = ancientStones;
        ambientColors[4] = lockedAmbient;

        // Registration lasts from Awake to OnDestroy rather than following the enabled state.
        Register();
    }

    private void Start()
    {
    }

    private void OnDestroy()
    {
        Unregister();
    }

    /// <summary>
    /// Called every time its object is enabled (eheck if active)
    /// </summary>
    private void OnEnable()
    {
        // After Initialize, zero offsets reapply the current ambient and level to the displays
        // without moving them, and the slider animation replays.
        if (initialized)
        {
            OnChangeAmbient(0);
            OnChangeLevel(0);
            AnimateProgressionSlider();
        }
    }

    /// <summary>
    /// Main method to be called to initialize all components on this file.
    /// </summary>
    public void Initialize()
    {
        initialized = true;
        // Order matters: the builders and size calls below read ambientOrderData and totalevels,
        // which LoadLevelData fills.
        LoadLevelData();
        InstantiateAmbientElements();
        InstantiateLevelElements();

        ISelectable ambientDisplayISelectable = Utilities.GetISelectableComponent(currentAmbientDisplay);
        if (ambientDisplayISelectable != null)
        {
            ambientDisplayISelectable.SetSize(ambientOrderData.Length);
        }

        ISelectable levelDisplayISelectable = Utilities.GetISelectableComponent(currentLevelDisplayInfo);
        if (levelDisplayISelectable != null)
        {
            levelDisplayISelectable.SetSize(totalevels);
        }

        ISelectable levelDisplaySliderISelectable = Utilities.GetISelectableComponent(currentLevelDisplaySlider);
        if (levelDisplaySliderISelectable != null)
        {
            levelDisplaySliderISelectable.SetSize(totalevels);
        }

        // Converts the configured per-ambient level into a global index by adding the scene counts
        // of all earlier ambients; with counts 5 and 6, ambient 1 and levelIndex 2 give 5 + 2 = 7.
        currentAmbientIndex = (int)gameConfiguration.ambient;
        int totalLevels = 0;
        for (int i = 0; i < currentAmbientIndex; i++)
        {
            totalLevels += ambientOrderData[i].scenes.Length;
        }
        currentLevelIndex = gameConfiguration.levelIndex + totalLevels;

        // Duration 0 applies each layer's palette colour at once, so the menu opens already
        // tinted.
        OnAmbientChangeColors(colorizedObjectsLayer1, Color.white, ambientColors[currentAmbientIndex][0], 0f);
        OnAmbientChangeColors(colorizedObjectsLayer2, Color.white, ambientColors[currentAmbientIndex][1], 0f);
        OnAmbientChangeColors(colorizedObjectsLayer3, Color.white, ambientColors[currentAmbientIndex][2], 0f);
        OnAmbientChangeColors(colorizedObjectsLayer4, Color.white, ambientColors[currentAmbientIndex][3], 0f);

    }

    #region UpDate - Buttons - Sliders - Animations

    /// <summary>
    /// Call this method to swap the Ambient Card above and call the LevelCards.
    /// </summary>
    /// <param name="offset">The relative positive/negative offset to go to the next Ambient</param>
    public void OnChangeAmbient(int offset)
    {
        // True when GetPremiumVersion returns false; the ribbon shows only then, and only for
        // ambients past the first.
        bool premiumVersion = !ScriptableObjectsCache.SAVE.saveStructure.GetPremiumVersion();
        if(ribbon)
        {
            ribbon.SetActive(currentAmbientIndex + offset > 0 && premiumVersion);
        }
        // True when the target is the first ambient, or when it is unlocked in the save and
        // GetPremiumVersion returns true. True selects the ambient's own palette and white
        // lettering; false selects the last (locked) palette and grey lettering.
        bool isLocked = (saveObject.IsUnlocked((Ambient)(currentAmbientIndex + offset)) && !premiumVersion) || (currentAmbientIndex + offset == 0);

        ISelectable ambientDisplayISelectable = Utilities.GetISelectableComponent(currentAmbientDisplay);
        // If the display rejects the index, the ambient index, arrows, colours and slider offset
        // all stay as they were.
        if (ambientDisplayISelectable != null && ambientDisplayISelectable.SetIndex(currentAmbientIndex + offset))
        {
            currentAmbientIndex += offset;
            UpdateButtons(currentAmbientIndex, ambientOrderData.Length - 1);
            if (isLocked)
                OnAmbientChangeColors(ambientColorsLastIndex, currentAmbientIndex);
            else
                OnAmbientChangeColors(ambientColorsLastIndex, ambientColors.Length - 1);
            // The level slider is told the current ambient, matching the ambient number each
            // slider element was added under.
            ISelectable levelDisplaySliderISelectable = Utilities.GetISelectableComponent(currentLevelDisplaySlider);
            if (levelDisplaySliderISelectable != null)
            {
                levelDisplaySliderISelectable.SetIndexOffset(currentAmbientIndex);
            }
        }
        Color newColor = isLocked ? Color.white : new Color(0.35f, 0.35f, 0.35f);
        // Runs whether or not the move happened, tinting the lettering of whichever ambient is now
        // current.
        ambientLetteringControllers[currentAmbientIndex].SetColor(newColor);
        int levelSum = 0;
        int levelAmbientIndex = 0;
        // Locates the ambient of the selected level by running totals; with counts 5 and 6 and
        // level 7, the totals are 5 then 11, giving ambient 1.
        for (int i = 0; i < ambientOrderData.Length; i++)
        {
            levelSum += ambientOrderData[i].scenes.Length;
            if (currentLevelIndex < levelSum)
            {
                levelAmbientIndex = i;
                break;
            }
        }

        SetAmbientsUnlockStatusPanel();
        AnimateProgressionSlider();
        // The selected level already lies in this ambient, so no level jump is needed.
        if (levelAmbientIndex == currentAmbientIndex)
        {
            return;
        }

        // Moves the level to the first level of the new ambient, whose global index is the scene
        // count of all earlier ambients. With counts 5 and 6, level 2 and ambient 1, levelIndex is
        // 5 and the offset 3 lands on 5. Once both displays accept that index its ambient matches,
        // so OnChangeLevel does not call back here.
        int levelIndex = 0;
        //so levels will scipt multiple ambients, and return the total levels before the current ambient
        for (int i = 0; i < ambientOrderData.Length; i++)
        {
            if (currentAmbientIndex == i) //wwhen it reaches the ambient we want, skip this sum and break
            {
                break;
            }
            levelIndex += ambientOrderData[i].scenes.Length;
        }

        OnChangeLevel(levelIndex - currentLevelIndex);
    }

    public void PlaySwipeSound()
    {

        AudioManager.Instance.PlaySoundEffect(TetragonConstants.FMODEventsPath.eventPaths[SoundEffectName.MENU_LEVEL_SWIPE]);
    }

    /// <summary>
    /// Call this method to swap the active LevelCard to a different one.
    /// </summary>
    /// <param name="offset">The relative positive/negative offset to go to the next LevelCard</param>
    public void OnChangeLevel(int offset)
    {
        //first, check if the next level is unlockled, and skip this function if its not, except if is level 1 of a existing ambient, to update properly your start position
        if (!saveObject.IsUnlocked(GetAmbientRelativeToLevelSum(currentLevelIndex + offset))
            && GetLevelIndexRelativeToAmbient(currentLevelIndex + offset, (Ambient)currentAmbientIndex) != 0)
        {
            // The unlock check uses the target's own ambient, but the first-level exception is
            // measured relative to currentAmbientIndex, which is the jump OnChangeAmbient makes.
            return;
        }
        ISelectable levelDisplayISelectable = Utilities.GetISelectableComponent(currentLevelDisplayInfo);
        ISelectable levelDisplayVisualSelectable = Utilities.GetISelectableComponent(currentLevelDisplaySlider);
        // Both the info cards and the slider must accept the new index before currentLevelIndex
        // moves.
        if (levelDisplayISelectable != null && levelDisplayVisualSelectable != null &&
            levelDisplayISelectable.SetIndex(currentLevelIndex + offset) && levelDisplayVisualSelectable.SetIndex(currentLevelIndex + offset))
        {
            currentLevelIndex += offset;
        }
        // If the level now lies in another ambient the ambient display follows; stepping from
        // global 4 to 5 with counts 5 and 6 moves to ambient 1.
        int levelAmbientIndex = 0;
        int levelSum = 0;
        //so levels will scipt multiple ambients, and return the total levels before the current ambient
        for (int i = 0; i < ambientOrderData.Length; i++)
        {
            levelSum += ambientOrderData[i].scenes.Length;
            if (currentLevelIndex < levelSum)
            {
                levelAmbientIndex = i;
                break;
            }
        }
        if (levelAmbientIndex != currentAmbientIndex)
        {
            OnChangeAmbient(levelAmbientIndex - currentAmbientIndex);
        }
        SetLevelsUnlockStatusPanel(currentLevelIndex);
        // The total scene count is passed so the right arrow hides on the very last level.
        UpdateLevelButtons(currentLevelIndex, LevelCountNumber());
    }

    /// <summary>
    /// Total scene count over all loaded ambients, recomputed on each call; after LoadLevelData it
    /// equals totalevels.
    /// </summary>
    private int LevelCountNumber()
    {
        int levelCount = 0;
        //so levels will scipt multiple ambients, and return the total levels before the current ambient
        for (int i = 0; i < ambientOrderData.Length; i++)
        {
            levelCount += ambientOrderData[i].scenes.Length;
        }

        return levelCount;
    }

    /// <summary>
    /// Loads the level with the current index, after it sets its necessary game configuration
    /// </summary>
    public void OnStartLevel()
    {
        // Locked levels do nothing; the check uses the current level's scene name.
        if (!saveObject.IsUnlocked(GetCurrentLevelName()))
            return;
        if (whiteScreenPreLoading)
        {
            whiteScreenPreLoading.SetActive(true);
            // Fades the overlay alpha from 0 to 1 over 0.7 seconds and loads when the tween ends;
            // without an overlay the load is immediate.
            PotaTween pt = PotaTween.Create(whiteScreenPreLoading);
            pt.SetAlpha(0, 1, "_Color");
            pt.SetDuration(0.7f);
            pt.Play(ExecuteLoadLevel);
        }
        else
        {
            ExecuteLoadLevel();
        }
    }

    void ExecuteLoadLevel()
    {
        // Inverse of the mapping in Initialize: global 7 with counts 5 and 6 becomes ambient 1,
        // level 2.
        gameConfiguration.ambient = ((Ambient)currentAmbientIndex);
        gameConfiguration.levelIndex = GetLevelIndexRelativeToAmbient(currentLevelIndex, (Ambient)currentAmbientIndex);
        // Loads through the asset-bundle scene when the configuration asks for server bundles,
        // otherwise the main scene directly.
        if(gameConfiguration.loadAssetBundleFromServer)
        {
            SceneManager.LoadScene(SceneNames.LOAD_ASSET_BUNDLE);
        }
        else
        {
            SceneManager.LoadScene(SceneNames.MAIN);
        }
    }

    /// <summary>
    /// The level index that would be relative to this Ambient considering the CurrentIndex of the LevelSelection
    /// </summary>
    /// <returns>The level index relative to ambient.</returns>
    /// <param name="level">Level.</param>
    /// <param name="ambient">Ambient.</param>
    public int GetLevelIndexRelativeToAmbient(int level, Ambient ambient)
    {
        // Subtracts the scene counts of every ambient before the given one; the result is negative
        // when level lies in an earlier ambient.
        int levelSum = 0;
        //so levels will scipt multiple ambients, and return the total levels before the current ambient
        for (int i = 0; i < ambientOrderData.Length; i++)
        {
            if (i == (int)ambient) //wwhen it reaches the ambient we want, skip this sum and break
            {
                break;
            }
            levelSum += ambientOrderData[i].scenes.Length;
        }

        return level - levelSum;
    }

    public Ambient GetAmbientRelativeToLevelSum(int level)
    {
        // Returns the first ambient whose running total exceeds level. Counts 5 and 6 give ambient
        // 0 for levels 0 to 4 and ambient 1 for levels 5 to 10; levels at or past the total fall
        // back to FRUITFUL_FOREST.
        int levelSum = 0;
        for (int i = 0; i < ambientOrderData.Length; i++)
        {
            levelSum += ambientOrderData[i].scenes.Length;
            if (levelSum > level) //wwhen it reaches the ambient we want, skip this sum and break
            {
                return (Ambient)i;
            }
        }
        return Ambient.FRUITFUL_FOREST;
    }
    #endregion

    #region Instantiate and Load Properly
    void LoadLevelData()
    {
        // Ambients with null or empty scene lists are left out, so any later ambient moves down a
        // position in ambientOrderData.
        List<AmbientSceneOrderData> ambientSceneOrderDataList = new List<AmbientSceneOrderData>();
        for (int i = 0; i < System.Enum.GetNames(typeof(Ambient)).Length; i++)
        {
            AmbientSceneOrderData ambientData = AmbientsDataUtils.LoadAmbientsData((Ambient)i);
            if (ambientData.scenes != null && ambientData.scenes.Length > 0)
                ambientSceneOrderDataList.Add(ambientData);
        }
        ambientOrderData = ambientSceneOrderDataList.ToArray();

        for (int i = 0; i < ambientOrderData.Length; i++)
        {
            totalevels += ambientOrderData[i].scenes.Length;
        }
    }

    void InstantiateAmbientElements()
    {
        // Nothing is built unless the display has an ISelectable. The lettering controllers are
        // cached for tinting in OnChangeAmbient and relabelling on language change.
        ISelectable ambientDisplayISelectable = Utilities.GetISelectableComponent(currentAmbientDisplay);
        if (ambientDisplayISelectable != null)
        {
            ambientLetteringControllers = new MainMenuAmbientLetteringController[ambientOrderData.Length];
            for (int i = 0; i < ambientOrderData.Length; i++)
            {
                GameObject ambientInstantiate = Instantiate(ambientLettering, currentAmbientDisplay.transform);
                ambientDisplayISelectable.AddItem(ambientInstantiate);
                ambientInstantiate.name = ((Ambient)i).ToString();
                // The localized key is AMBIENT_ plus the ambient's prefix; the lettering
                // controller splits the text into two words.
                string ambientName = StringTable.GetText("AMBIENT_" + AmbientsDataUtils.AMBIENTS_PREFIX[(Ambient)i]);

                ambientInstantiate.GetComponent<MainMenuAmbientLetteringController>().SetAmbientName(ambientName);
                ambientLetteringControllers[i] = ambientInstantiate.GetComponent<MainMenuAmbientLetteringController>();
            }
        }
    }

    void InstantiateLevelElements()
    {
        int levelTotal = 0;
        ISelectable levelDisplayISelectable = Utilities.GetISelectableComponent(currentLevelDisplayInfo);
        ISelectable levelDisplaySliderISelectable = Utilities.GetISelectableComponent(currentLevelDisplaySlider);

        // Cards and slider elements are created only when both displays exist, so their item
        // positions stay in step.
        if (levelDisplayISelectable != null && levelDisplaySliderISelectable != null)
        {
            UnlockStatus levelState;
            levelInfoTextReferences = new UITextReferences[ambientOrderData.Length][];

            for (int j = 0; j < ambientOrderData.Length; j++)
            {
                levelInfoTextReferences[j] = new UITextReferences[ambientOrderData[j].scenes.Length];
                for (int i = 0; i < ambientOrderData[j].scenes.Length; i++)
                {
                    GameObject levelInstantiate = Instantiate(levelInfoObject, currentLevelDisplayInfo.transform);
                    levelDisplayISelectable.AddItem(levelInstantiate);
                    levelInfoTextReferences[j][i] = levelInstantiate.GetComponent<UITextReferences>();
                    // Numbered from 1 within the ambient, as a Roman numeral.
                    levelInfoTextReferences[j][i].SetText(0, (i + 1).ToRoman());
                    levelInfoTextReferences[j][i].SetText(1, ambientOrderData[j].scenes[i].name);
                    levelInfoTextReferences[j][i].SetText(2, TetragonConstants.TextConstants.GetTimeTextString(saveObject.GetBestTimeInSeconds((Ambient)j, i)));
                    // When GetPremiumVersion returns false, every card past the first ambient gets
                    // SetNeverShowLockedItem.
                    if(!ScriptableObjectsCache.SAVE.saveStructure.GetPremiumVersion() && j > 0)
                    {
                        levelInfoTextReferences[j][i].SetNeverShowLockedItem();
                    }

                    // Each slider element is added under its ambient number j and joins layer 1,
                    // so it takes that layer's colour on every ambient change.
                    GameObject sliderInstantiate = Instantiate(levelSliderElement, currentLevelDisplaySlider.transform);
                    levelDisplaySliderISelectable.AddItem(sliderInstantiate, j);
                    colorizedObjectsLayer1.Add(sliderInstantiate);

                    // State 1 if the scene is unlocked, else 0, set at the card's global index
                    // levelTotal + i.
                    levelState = (UnlockStatus)(saveObject.IsUnlocked(ambientOrderData[j].scenes[i].name) ? 1 : 0);
                    levelDisplayISelectable.SetState(levelTotal + i, levelState);
                }
                levelTotal += ambientOrderData[j].scenes.Length;
            }
        }
    }

    void ChangeColor(List<GameObject> targets, Color from, Color to, float duration)
    {
        for (int i = 0; i < targets.Count; i++)
        {

            // Particle systems get the target colour at once, on both start colour and material,
            // without tweening.
            ParticleSystem particle = targets[i].GetComponent<ParticleSystem>();
            if (particle != null)
            {
                particle.startColor = to;
                particle.GetComponent<Renderer>().material.color = to;

            }
            // Every target also gets an elastic-out tween of its _Color property from 'from' to
            // 'to', with PersistOnDisable set.
            PotaTween pt = PotaTween.Create(targets[i], PotaTweenType.PARAMETERS_FLOAT_COLOR);
            pt.SetColor(from, to, "_Color");
            pt.SetDuration(duration);
            pt.SetEaseEquation(Ease.Equation.ELASTIC_OUT);
            pt.PersistOnDisable = true;
            // A zero duration is not played; the tween is evaluated at 1 instead, giving the end
            // colour straight away.
            if (duration != 0)
            {
                pt.Play();
            }
            else
            {
                pt.UpdateAll(1);
            }
        }
    }

    void OnAmbientChangeColors(int previousIndex, int currentIndex)
    {

        // Stored first so the next change starts from this palette.
        ambientColorsLastIndex = currentIndex;
        // Each layer reads its own slot, so slots 0 to 3 must exist in both palettes.
        ChangeColor(colorizedObjectsLayer1, ambientColors[previousIndex][0], ambientColors[currentIndex][0], 0.1f);
        ChangeColor(colorizedObjectsLayer2, ambientColors[previousIndex][1], ambientColors[currentIndex][1], 0.1f);
        ChangeColor(colorizedObjectsLayer3, ambientColors[previousIndex][2], ambientColors[currentIndex][2], 0.1f);
        ChangeColor(colorizedObjectsLayer4, ambientColors[previousIndex][3], ambientColors[currentIndex][3], 0.1f);
    }

    void OnAmbientChangeColors(List<GameObject> layer, Color from, Color to, float duration = 0.1f)
    {
        ChangeColor(layer, from, to, duration);
    }

    /// <summary>
    /// lastIndex is the last valid index, so the right arrow hides at the final ambient.
    /// </summary>
    void UpdateButtons(int index, int lastIndex)
    {
        ambientScrollLeft.gameObject.SetActive((index > 0));
        ambientScrollRight.gameObject.SetActive((index < lastIndex));
    }

    void UpdateLevelButtons(int lvIndex,int levelIndexTotal)
    {
        Debug.Log("LvIndex " + lvIndex);
        // With 11 levels, index 0 hides the left arrow and index 10 hides the right.
        levelScrollLeft.gameObject.SetActive(lvIndex > 0);
        levelScrollRight.gameObject.SetActive(lvIndex < levelIndexTotal-1);
    }

    public void UpdateButtons()
    {
        Debug.Log("Called this button update");
    }

    public void CallPreDisableOnSelectables()
    {
        // Every display that exposes an ISelectable gets PreDisable; this runs on the new-game
        // event.
        ISelectable ambientDisplayISelectable = Utilities.GetISelectableComponent(currentAmbientDisplay);
        if (ambientDisplayISelectable != null)
        {
            ambientDisplayISelectable.PreDisable();
        }

        ISelectable levelDisplayISelectable = Utilities.GetISelectableComponent(currentLevelDisplayInfo);
        if (levelDisplayISelectable != null)
        {
            levelDisplayISelectable.PreDisable();
        }

        ISelectable levelDisplaySliderISelectable = Utilities.GetISelectableComponent(currentLevelDisplaySlider);
        if (levelDisplaySliderISelectable != null)
        {
            levelDisplaySliderISelectable.PreDisable();
        }
    }

    public void SetLevelsUnlockStatusPanel(int index)
    {
        ISelectable levelDisplayISelectable = Utilities.GetISelectableComponent(currentLevelDisplayInfo);
        if (levelDisplayISelectable != null)
        {
            // The state comes from the current level's name, not from index, so callers pass
            // currentLevelIndex to keep card and state matched.
            UnlockStatus levelState = (UnlockStatus)(saveObject.IsUnlocked(GetCurrentLevelName()) ? 1 : 0);
            levelDisplayISelectable.SetState(index, levelState);
        }
    }

    public void SetAmbientsUnlockStatusPanel()
    {
    }

    public string GetCurrentLevelName()
    {
        // The global index minus the scene counts of earlier ambients gives the slot within the
        // current ambient.
        return ambientOrderData[currentAmbientIndex].scenes[GetLevelIndexRelativeToAmbient(currentLevelIndex, (Ambient)currentAmbientIndex)].name;
    }

    public float GetAmbientProgressValue(Ambient ambient)
    {
        // Counts unlocked scenes in the ambient, so 3 of 6 gives 0.5. LoadLevelData drops empty
        // scene lists, so the divisor is at least 1.
        AmbientSceneData[] levelScenes = ambientOrderData[(int)ambient].scenes;
        float completedLevels = 0;
        for (int i = 0; i < levelScenes.Length; i++)
        {
            if (saveObject.IsUnlocked(levelScenes[i].name))
                completedLevels++;
        }
        float progress = completedLevels / (levelScenes.Length);
        return progress;
    }

    public void AnimateProgressionSlider()
    {
        float targetProgress = GetAmbientProgressValue((Ambient)currentAmbientIndex);

        PotaTween potaTween = PotaTween.Create(ambientProgressionSlider.gameObject);
        // Resets to empty on every call, so each ambient switch or re-enable replays the fill.
        ambientProgressionSlider.value = 0;
        progressionSliderText.text = "0%";

        // Unlocked ambients get a white background and text, while locked ones take slot 2 of the
        // last palette; the fill and glow use slot 0 of the current ambient's palette.
        progressionSliderBackgroundImage.color = saveObject.IsUnlocked((Ambient)currentAmbientIndex) ? Color.white : ambientColors[ambientColors.Length - 1][2];
        progressionSliderText.color = saveObject.IsUnlocked((Ambient)currentAmbientIndex) ? Color.white : ambientColors[ambientColors.Length - 1][2];
        progressionSliderFillImage.color = ambientColors[currentAmbientIndex][0];
        for (int i = 0; i < progressionSliderCompletionGlow.Length; i++)
        {
            progressionSliderCompletionGlow[i].color = ambientColors[currentAmbientIndex][0];
        }

        potaTween.Stop();
        potaTween.Clear();
        // A 0-to-1 driver eased over 0.8 s after a 0.35 s delay and scaled by the target on each
        // update. For target 0.5 at driver 0.6, the slider shows 0.3 and the text 30%, truncated
        // by the int cast.
        potaTween.SetFloat(0, 1);
        potaTween.SetDuration(0.8f);
        potaTween.SetDelay(0.35f);
        potaTween.SetEaseEquation(Ease.Equation.CIRCULAR_EASE_OUT);
        potaTween.UpdateCallback(() =>
        {
            ambientProgressionSlider.value = potaTween.Float.Value * targetProgress;
            progressionSliderText.text = (int)(potaTween.Float.Value * targetProgress * 100) + "%";
        });
        // The Complete trigger fires only when every scene in the ambient is unlocked, making
        // progress exactly 1.
        potaTween.Play(() =>
        {
            if (targetProgress == 1f)
            {
                ambientProgressionSlider.GetComponent<Animator>().SetTrigger("Complete");
            }
        });
        // The OnEnable animator state starts at once, while the tween is still in its delay.
        ambientProgressionSlider.GetComponent<Animator>().Play("OnEnable");
    }
    #endregion

    #region Events Handling Callback
    public void Register()
    {
        GameEventManager.Instance.RegisterListener(eventsToRegister, this);
    }

    public void Unregister()
    {
        GameEventManager.Unregister(eventsToRegister, this);
    }

    public bool IsListening()
    {
        return true;
    }

    public void OnEvent(Enum gameEvent, System.Object infoObject = null)
    {
        // The ambient names are re-read from the string table and the best-time texts rebuilt; the
        // numeral and scene-name texts keep their values.
        if (EnumUtils.IsEquals(gameEvent, LanguageEvent.LANGUAGE_CHANGED))
        {
            for (int i = 0; i < ambientLetteringControllers.Length; i++)
            {
                string ambientName = StringTable.GetText("AMBIENT_" + AmbientsDataUtils.AMBIENTS_PREFIX[(Ambient)i]);
                ambientLetteringControllers[i].GetComponent<MainMenuAmbientLetteringController>().SetAmbientName(ambientName);
            }
            if (levelInfoTextReferences != null)
            {
                for (int i = 0; i < ambientOrderData.Length; i++)
                {
                    for (int j = 0; j < ambientOrderData[i].scenes.Length; j++)
                    {
                        levelInfoTextReferences[i][j].SetText(2, TetragonConstants.TextConstants.GetTimeTextString(saveObject.GetBestTimeInSeconds((Ambient)i, j)));
                    }
                }
            }
        }
        else if (EnumUtils.IsEquals(gameEvent, MainMenuEvent.CHANGE_TO_NEWGAME))
        {
            // Sent by MainMenuButtonsListener.ChangeToNewGamePanel; calls PreDisable on all three
            // displays.
            CallPreDisableOnSelectables();
        }
    }
    #endregion
}
