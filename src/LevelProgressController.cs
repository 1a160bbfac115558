/*
 * Draws a row of level knobs with an arrow over the current level. Awake loads the scene order of
 * every ambient, takes the longest one as the slot count, and builds that many equal-width slots
 * once, so slot width stays the same whichever ambient is loaded. Each OnEnable re-reads the
 * configured ambient and the current level, destroys the previous knobs, spawns one knob per level
 * centred within the slots, and moves the arrow onto the current level's slot. OnEnable depends on
 * maxLevelCount and knobSlots, which Awake sets before it runs.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TetragonConstants;

public class LevelProgressController : MonoBehaviour {

    [Header("Prefab References")]
    [SerializeField] private GameObject knobPrefab = null;
    [SerializeField] private GameObject knobSlotPrefab = null;

    [Space]
    [Header("Child References")]
    [SerializeField] private RectTransform knobsPanel = null;
    [SerializeField] private RectTransform arrow = null;

    [Space]
    [Header("Other referenceds")]
    [SerializeField] private SceneLoadManager sceneManager = null;

    private AmbientSceneOrderData ambientSceneOrder;

    private Ambient   loadedAmbient;
    private int       levelCount;
    private int       currentLevel;
    private int       maxLevelCount;
    private           RectTransform[] knobSlots;
    private           GameObject[] spawnedKnobs;

    private void Awake()
    {
        // One entry is loaded per Ambient value, indexed by the value cast to int, so the loaded
        // ambient can later be picked straight out of this array.
        AmbientSceneOrderData[] ambientDatas = new AmbientSceneOrderData[Enum.GetNames(typeof(Ambient)).Length];

        for (int i = 0; i < ambientDatas.Length; i++)
        {
            ambientDatas[i] = AmbientsDataUtils.LoadAmbientsData((Ambient)i);
            if (ambientDatas[i].scenes.Length > maxLevelCount)
                maxLevelCount = ambientDatas[i].scenes.Length;
        }
        loadedAmbient = ScriptableObjectsCache.CONFIG.ambient;
        ambientSceneOrder = ambientDatas[(int)loadedAmbient];

        levelCount = ambientSceneOrder.scenes.Length;

        CreateKnobsSlots();
    }

    private void OnEnable()
    {
        // Reloads the scene order only when the configured ambient differs from the one loaded
        // earlier; the slots are not rebuilt, because they already cover the longest ambient.
        if (loadedAmbient != ScriptableObjectsCache.CONFIG.ambient)
        {
            loadedAmbient = ScriptableObjectsCache.CONFIG.ambient;
            ambientSceneOrder = AmbientsDataUtils.LoadAmbientsData(loadedAmbient);
        }
        levelCount = ambientSceneOrder.scenes.Length;
        currentLevel = sceneManager.GetCurrentLevelIndex();

        // Knobs from the previous enable are destroyed first; spawnedKnobs is null only before the
        // first spawn.
        DeleteKnobs();

        SpawnKnobs(levelCount);
        UpdateArrowPosition();
    }

    private void Update()
    {
    }

    private void CreateKnobsSlots()
    {
        knobSlots = new RectTransform[maxLevelCount];
        float slotDimention = 1f / maxLevelCount;

        for (int i = 0; i < maxLevelCount; i++)
        {
            GameObject knobSlot = Instantiate(knobSlotPrefab, knobsPanel);
            RectTransform tempRectTransform = knobSlot.GetComponent<RectTransform>();
            tempRectTransform.localPosition = Vector3.zero;
            tempRectTransform.anchorMin = new Vector2(i * slotDimention, 0f);
            tempRectTransform.anchorMax = new Vector2((i + 1) * slotDimention, 1f);
            tempRectTransform.sizeDelta = Vector2.zero;
            knobSlots[i] = tempRectTransform;
        }
    }

    private void SpawnKnobs(int amount)
    {
        spawnedKnobs = new GameObject[amount];
        // Centres a shorter ambient inside the fixed slots by skipping half of the spare slots,
        // rounded down. With 7 slots and 4 levels, (7 - 4) / 2 = 1.5 becomes 1, so the knobs fill
        // slots 1 to 4.
        int smallerKnobSlotCount = (int)((maxLevelCount - levelCount) / 2f);

        for (int i = 0; i < amount; i++)
        {
            GameObject knob = Instantiate(knobPrefab, knobSlots[i + smallerKnobSlotCount]);
            RectTransform tempRectTransform = knob.GetComponent<RectTransform>();

            tempRectTransform.localPosition = Vector3.zero;
            tempRectTransform.anchorMin = Vector2.zero;
            tempRectTransform.anchorMax = Vector2.one;
            tempRectTransform.sizeDelta = Vector2.zero;

            // Knobs before the current level keep the prefab's color, the current one turns
            // orange, and later ones turn white.
            if (i == currentLevel)
                knob.GetComponent<Image>().color = new Color(251f / 255f, 174f / 255f, 104f / 255f); // Orange
            if (i > currentLevel)
                knob.GetComponent<Image>().color = Color.white;

            // Later knobs fade in faster. With 4 levels and 7 slots, knob 0 gets 1 - (4/7)/1.25 ≈
            // 0.54 and knob 3 gets 1 - (1/7)/1.25 ≈ 0.89.
            knob.GetComponent<Animator>().SetFloat("SpeedMultiplier", 1f - ((float)(amount - i) / maxLevelCount / 1.25f));
            knob.GetComponent<Animator>().Play("Fade In");

            spawnedKnobs[i] = knob;
        }
    }

    private void DeleteKnobs()
    {
        if (spawnedKnobs == null)
            return;

        for (int i = 0; i < spawnedKnobs.Length; i++)
        {
            Destroy(spawnedKnobs[i]);
        }
    }

    private void UpdateArrowPosition()
    {
        float slotDimention = 1f / maxLevelCount;
        int smallerKnobSlotCount = (int)((maxLevelCount - levelCount) / 2f);

        arrow.localPosition = Vector3.zero;

        // Uses the same centring offset as SpawnKnobs, so the arrow spans exactly the current
        // knob's slot; its vertical anchors are kept.
        arrow.anchorMin = new Vector2((currentLevel + smallerKnobSlotCount) * slotDimention, arrow.anchorMin.y);
        arrow.anchorMax = new Vector2((currentLevel + smallerKnobSlotCount + 1) * slotDimention, arrow.anchorMax.y);
        arrow.sizeDelta = Vector2.zero;
        arrow.anchoredPosition = Vector2.zero;
    }
}
