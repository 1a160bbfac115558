/*
 * Keeps player progress in a SaveStructure plus three in-memory dictionaries keyed by scene name,
 * and persists the structure as Base64 BinaryFormatter bytes in PlayerPrefs. InitializeData runs
 * once per process: it optionally reads the stored blob, rebuilds the dictionaries from the level
 * data, and fills LOCKED entries for unlisted scenes. Methods that change level records update the
 * dictionaries, copy them in with SaveDictionaries, then write with SaveDataToMemory. A missing or
 * unreadable save resets progress.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

public class SaveObject : ScriptableObject
{
    [Header("Editor Settings")]
    [Tooltip("Toggles loading save data from the PlayerPrefs versus loading from this Scriptable Object")]
    public bool loadFromHD = false;

    #region Play Data
    [Header("Game Save Data")]
    [SerializeField]
    public SaveStructure saveStructure;
    /// <summary>
    /// Unity does not serialize Dictionary fields, so these live only in memory. SaveDictionaries
    /// flattens them into the structure's LevelData array, and LoadDictionary rebuilds them from
    /// it.
    /// </summary>
    public Dictionary<string, UnlockStatus> levelUnlockStatusDictionary = new Dictionary<string, UnlockStatus>();
    public Dictionary<string, int> levelBestTimeDictionary = new Dictionary<string, int>();
    public Dictionary<string, int> levelLessMovementCountDictionary = new Dictionary<string, int>();
    #endregion

    /// <summary>
    /// Static, so one InitializeData per run covers every SaveObject instance; later calls return
    /// at once.
    /// </summary>
    static bool initialized = false;
    public void InitializeData()
    {
        if (initialized)
        {
            return;
        }

        // Without loadFromHD the asset's own serialized saveStructure is used, and the
        // dictionaries are still built from it below.
        if (loadFromHD)
        {
            // First run: ResetLevelUnlockStatus writes a fresh save, so LoadDataFromMemory below
            // finds the key and reads that data back.
            if (!PlayerPrefs.HasKey(TetragonConstants.TextConstants.GAME_SAVE_STRUCTURE))
            {
                saveStructure.SetLanguage(Languages.ENGLISH);
                ResetLevelUnlockStatus();
                StringTable.SetLanguage(Languages.ENGLISH, false);
            }

            LoadDataFromMemory();

            // Mirrors the saved powers into the shared config so code reading CONFIG sees them.
            ScriptableObjectsCache.CONFIG.lantern = saveStructure.GetLantern();
            ScriptableObjectsCache.CONFIG.superJump = saveStructure.GetSuperJump();
        }
        // UpdateLevelDictionary only adds names still missing after the saved entries are merged,
        // so saved statuses survive.
        LoadDictionary();
        UpdateLevelDictionary();
        initialized = true;
    }

    public void ResetLevelUnlockStatus()
    {
        saveStructure.SetCollectedGemFragments(new string[0]);
        saveStructure.SetLastUnlockedAmbient(Ambient.FRUITFUL_FOREST);

        // SaveDictionaries writes only names in this dictionary. After the clear, the saved level
        // data holds just this one scene, and records of other scenes drop out even though the
        // record dictionaries keep them in memory.
        levelUnlockStatusDictionary.Clear();
        levelUnlockStatusDictionary.Add(AmbientsDataUtils.LoadAmbientsData(saveStructure.GetLastUnlockedAmbient()).scenes[0].name, UnlockStatus.UNLOCKED);

        SaveDictionaries();
        SaveDataToMemory();

        // Powers are copied from the structure as they stand; this method does not change them.
        ScriptableObjectsCache.CONFIG.lantern = saveStructure.GetLantern();
        ScriptableObjectsCache.CONFIG.superJump = saveStructure.GetSuperJump();
    }

    public void SetPlayedIntro()
    {
        saveStructure.SetPlayedIntro(true);
    }

    public void SetPremium()
    {
        saveStructure.SetPremiumVersion(true);
    }

    public void UnlockAll()
    {
        // GetValues is ordered by underlying value, so this takes the highest-valued ambient. The
        // loop below casts 0..n−1 and visits the ambients whose values are those indices.
        int numOfAmbients = System.Enum.GetValues(typeof(Ambient)).Length;
        saveStructure.SetLastUnlockedAmbient((Ambient)System.Enum.GetValues(typeof(Ambient)).GetValue(numOfAmbients - 1));

        levelUnlockStatusDictionary.Clear();
        for (int j = 0; j < numOfAmbients; j++)
        {
            AmbientSceneOrderData sodata = AmbientsDataUtils.LoadAmbientsData((Ambient)j);
            for (int i = 0; i < sodata.scenes.Length; i++)
            {
                // Add throws ArgumentException if two ambients list the same scene name.
                levelUnlockStatusDictionary.Add(sodata.scenes[i].name, UnlockStatus.UNLOCKED);
            }
        }

        saveStructure.SetLantern(true);
        saveStructure.SetSuperJump(true);
        SaveDictionaries();
        SaveDataToMemory();

        ScriptableObjectsCache.CONFIG.lantern = saveStructure.GetLantern();
        ScriptableObjectsCache.CONFIG.superJump = saveStructure.GetSuperJump();
    }

    public bool IsUnlocked(string levelName)
    {
        if (!levelUnlockStatusDictionary.ContainsKey(levelName))
        {
            return false;
        }
        return levelUnlockStatusDictionary[levelName] == UnlockStatus.UNLOCKED;
    }

    public bool IsUnlocked(Ambient ambient)
    {
        // Compares underlying enum values: with a last unlocked value of 2, ambients valued 0, 1
        // and 2 count as unlocked.
        return ambient <= saveStructure.GetLastUnlockedAmbient();
    }

    public void UnlockLevel(string levelName)
    {
        if (!levelUnlockStatusDictionary.ContainsKey(levelName))
        {
            levelUnlockStatusDictionary.Add(levelName, UnlockStatus.UNLOCKED);
        }
        levelUnlockStatusDictionary[levelName] = UnlockStatus.UNLOCKED;
        SaveDictionaries();
        SaveDataToMemory();
    }

    public int GetBestTimeInSeconds(Ambient ambient, int levelIndex)
    {
        // levelIndex indexes this ambient's scene list, and an index out of range throws
        // IndexOutOfRangeException. 0 means no record, matching how AddRecordsToDictionary treats
        // 0.
        string levelName = AmbientsDataUtils.LoadAmbientsData(ambient).scenes[levelIndex].name;
        if (!levelBestTimeDictionary.ContainsKey(levelName))
        {
            return 0;
        }
        return levelBestTimeDictionary[levelName];
    }

    /// <summary>
    /// Keeps the lower value per level but treats a stored 0 as empty. Stored 42 with new 37 gives
    /// 37, and stored 0 with new 50 gives 50. A new 0 also replaces 42, and the next record then
    /// overwrites that 0.
    /// </summary>
    private void AddRecordsToDictionary(string levelName, int timeInSeconds, int totalTowerMoves)
    {
        //Best Time
        if (!levelBestTimeDictionary.ContainsKey(levelName))
        {
            levelBestTimeDictionary[levelName] = timeInSeconds;
        }
        else if (levelBestTimeDictionary[levelName] > timeInSeconds || levelBestTimeDictionary[levelName] == 0)
        {
            levelBestTimeDictionary[levelName] = timeInSeconds;
        }
        
        //Less Game Moves
        if (!levelLessMovementCountDictionary.ContainsKey(levelName))
        {
            levelLessMovementCountDictionary[levelName] = totalTowerMoves;
        }
        else if (levelLessMovementCountDictionary[levelName] > totalTowerMoves || levelLessMovementCountDictionary[levelName] == 0)
        {
            levelLessMovementCountDictionary[levelName] = totalTowerMoves;
        }
    }

    public void RegisterLevelData(Ambient ambient, int levelIndex, int timeInSeconds, int totalTowerMoves)
    {            
        string levelName = AmbientsDataUtils.LoadAmbientsData(ambient).scenes[levelIndex].name;

        AddRecordsToDictionary(levelName, timeInSeconds, totalTowerMoves);
        
        SaveDictionaries();
        SaveDataToMemory();
    }

    public void UnlockLevel(Ambient ambient, int levelIndex)
    {
        string levelName = AmbientsDataUtils.LoadAmbientsData(ambient).scenes[levelIndex].name;
        UnlockLevel(levelName);
    }

    public void UnlockAmbient(Ambient ambient)
    {
        // Sets the value as given, so passing an earlier ambient lowers what IsUnlocked(Ambient)
        // accepts. The dictionaries are not re-copied, so the structure keeps the level data from
        // the last SaveDictionaries.
        saveStructure.SetLastUnlockedAmbient(ambient);
        SaveDataToMemory();
    }

    public void UpdateLevelDictionary()
    {
        // Existing entries are never changed; unknown scene names are added as LOCKED and reach
        // the save at the next SaveDictionaries.
        int numOfAmbients = System.Enum.GetValues(typeof(Ambient)).Length;
        for (int j = 0; j < numOfAmbients; j++)
        {
            AmbientSceneOrderData sodata = AmbientsDataUtils.LoadAmbientsData((Ambient)j);
            for (int i = 0; i < sodata.scenes.Length; i++)
            {
                if (!levelUnlockStatusDictionary.ContainsKey(sodata.scenes[i].name))
                {
                    levelUnlockStatusDictionary.Add(sodata.scenes[i].name, UnlockStatus.LOCKED);
                }
            }
        }
    }

    public void SaveDictionaries()
    {
        // Dictionary Keys and Values enumerate in the same order, so index i of both arrays
        // belongs to the same scene.
        string[] sceneNames = levelUnlockStatusDictionary.Keys.ToArray();
        UnlockStatus[] sceneLockStatus = levelUnlockStatusDictionary.Values.ToArray();

        saveStructure.SetLevelsData(sceneNames, sceneLockStatus, levelBestTimeDictionary, levelLessMovementCountDictionary);
    }

    public void LoadDictionary()
    {
        LevelData[] levelDatas = saveStructure.GetLevelsData();
        for (int i = 0; i < levelDatas.Length; ++i)
        {
            // Each saved entry overwrites the unlock status, and its records go through the
            // keep-the-lower rule.
            AddDataToLevelDictionary(levelDatas[i].name, levelDatas[i].unlockStatus);
            AddRecordsToDictionary(levelDatas[i].name, levelDatas[i].bestTime, levelDatas[i].lessMovementCount);
        }
    }

    public void SaveDataToMemory()
    {
        MemoryStream stream = new MemoryStream();
        BinaryFormatter bf = new BinaryFormatter();
        bf.Serialize(stream, saveStructure);
        // PlayerPrefs stores strings, so the bytes are Base64-encoded; Save writes PlayerPrefs to
        // disk now rather than at quit.
        string str = System.Convert.ToBase64String(stream.ToArray());
        PlayerPrefs.SetString(TetragonConstants.TextConstants.GAME_SAVE_STRUCTURE, str);
        PlayerPrefs.Save();
    }

    public void LoadDataFromMemory()
    {
        //If save did not happen before lets create
        if (!PlayerPrefs.HasKey(TetragonConstants.TextConstants.GAME_SAVE_STRUCTURE))
        {
            ResetLevelUnlockStatus();
            return;
        }
        
        try
        {
            string str = PlayerPrefs.GetString(TetragonConstants.TextConstants.GAME_SAVE_STRUCTURE);
            MemoryStream stream = new MemoryStream(System.Convert.FromBase64String(str));
            BinaryFormatter bf = new BinaryFormatter();
            // BinaryFormatter asks the binder to resolve each type named in the stream; a rejected
            // type throws SerializationException, caught below.
            bf.Binder = new SaveStructureBinder();
            saveStructure = (SaveStructure)bf.Deserialize(stream);
        }
        catch (System.Exception)
        {
            // Bad Base64, a rejected type or a failed cast all land here. The in-memory
            // saveStructure was never replaced, and the reset overwrites the stored blob.
            Debug.Log("Trying to load an old save structure. Save will be DELETED");
            ResetLevelUnlockStatus();
        }
    }

    public int GetLevelIndexRelativeToAmbient(Ambient ambient, int index)
    {
        int numOfAmbients = System.Enum.GetValues(typeof(Ambient)).Length;
        AmbientSceneOrderData[] soData = new AmbientSceneOrderData[numOfAmbients];
        for (int j = 0; j < numOfAmbients; j++)
        {
            soData[j] = AmbientsDataUtils.LoadAmbientsData((Ambient)j);
        }

        // Sums the scene counts of ambients before the given one: if ambient 0 holds 10 scenes,
        // index 13 with ambient 1 gives 13 − 10 = 3. The result is not range-checked.
        int relativeIndex = 0;
        for (int i = 0; i < soData.Length; i++)
        {
            if (i == (int)ambient)
            {
                break;
            }
            relativeIndex += soData[i].scenes.Length;
        }
        return index - relativeIndex;
    }


    //Return true if sucessfully replaced
    public bool AddDataToLevelDictionary(string levelName, UnlockStatus unlockStatus)
    {
        if (!levelUnlockStatusDictionary.ContainsKey(levelName))
        {
            levelUnlockStatusDictionary.Add(levelName, unlockStatus);
            return false;
        }
        else
        {
            levelUnlockStatusDictionary[levelName] = unlockStatus;
            return true;
        }
    }

    /// <summary>
    /// Limits deserialization to the types IsAllowed accepts, checking arrays by their innermost
    /// element type.
    /// </summary>
    private sealed class SaveStructureBinder : SerializationBinder
    {
        public override System.Type BindToType(string assemblyName, string typeName)
        {
            // The one-argument Type.GetType returns null for a name it cannot resolve, and null is
            // rejected below.
            System.Type type = System.Type.GetType(typeName + ", " + assemblyName);
            System.Type elementType = type;
            // Unwraps nested arrays, so int[][] is checked as int.
            while (elementType != null && elementType.IsArray)
            {
                elementType = elementType.GetElementType();
            }
            if (elementType == null || !IsAllowed(elementType))
            {
                throw new SerializationException("Unexpected type in save data: " + typeName);
            }
            return type;
        }

        static bool IsAllowed(System.Type type)
        {
            return type.Assembly == typeof(SaveStructure).Assembly
                || type.Assembly == typeof(LevelData).Assembly
                || type.Assembly == typeof(AssetBundleInformation).Assembly
                || type.IsPrimitive
                || type.IsEnum
                || type == typeof(string)
                || type == typeof(System.Guid);
        }
    }
}
