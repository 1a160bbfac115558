/*
 * Serializable value type holding the persisted settings and progress behind get and set methods.
 * As a struct it is copied on assignment. SaveObject changes it in place through its saveStructure
 * field, and changes made through a local copy would not reach that field. SaveObject writes it
 * whole with BinaryFormatter, and the SerializeField and Header attributes let Unity show it on
 * the SaveObject asset.
 */
using System;
using UnityEngine;

[Serializable]
public struct SaveStructure
{
    [Header("Content Control")]
    [SerializeField] bool premiumVersion;
    [SerializeField] bool playedIntro;

    [Header("Game Settings")]
    [SerializeField] float sfxVolume;
    [SerializeField] float musicVolume;
    [SerializeField] float ambienceVolume;
    [SerializeField] Languages language;

    [Header("Level Unlocking")]
    [SerializeField] Ambient lastUnlockedAmbient;
    /// <summary>
    /// One entry per scene in SaveObject's unlock dictionary; SetLevelsData replaces the whole
    /// array.
    /// </summary>
    [SerializeField] LevelData[] levelsData;

    [Header("Collected Gems")]
    [SerializeField] string[] collectedGemFragments;

    [Header("Asset Bundles Data")]
    [SerializeField] AssetBundleInformation[] lastLoadedAssetBundlesInformation;
    [SerializeField] AssetBundleInformation[] currentInstalledAssetBundlesInformation;

    [Header("User GUID")]
    [SerializeField] Guid userGUID;

    [Header("Power Ups")]
    [SerializeField] bool lantern;
    [SerializeField] bool superJump;

    public void SetPremiumVersion(bool value)
    {
        premiumVersion = value;
    }

    public void SetSfxVolume(float volume)
    {
        sfxVolume = volume;
    }

    public void SetMusicVolume(float volume)
    {
        musicVolume = volume;
    }

    public void SetAmbienceVolume(float volume)
    {
        ambienceVolume = volume;
    }

    public void SetLanguage(Languages newLanguage)
    {
        language = newLanguage;
    }

    public void SetLastUnlockedAmbient(Ambient ambient)
    {
        lastUnlockedAmbient = ambient;
    }

    /// <summary>
    /// names and unlockStatus are parallel arrays, and unlockStatus shorter than names throws
    /// IndexOutOfRangeException. A name missing from a record dictionary keeps 0 there, which
    /// SaveObject reads as no record. For example, names A and B with bestTime {A: 30} give A 30
    /// and B 0.
    /// </summary>
    public void SetLevelsData(string[] names, UnlockStatus[] unlockStatus, System.Collections.Generic.Dictionary<string,int> bestTime, System.Collections.Generic.Dictionary<string, int> lessMovementCount)
    {
        LevelData[] levels = new LevelData[names.Length];
        for (int i = 0; i < names.Length; ++i)
        {
            LevelData data = new LevelData()
            {
                name = names[i],
                unlockStatus = unlockStatus[i]
            };

            if (bestTime.ContainsKey(names[i]))
            {
                data.bestTime = bestTime[names[i]];
            }
            if (lessMovementCount.ContainsKey(names[i]))
            {
                data.lessMovementCount = lessMovementCount[names[i]];
            }

            levels[i] = data;
        }

        levelsData = levels;
    }

    public void SetCollectedGemFragments(string[] gems)
    {
        collectedGemFragments = gems;
    }

    public void SetLastLoadedAssetBundlesInformation(AssetBundleInformation[] assetBundlesInformation)
    {
        lastLoadedAssetBundlesInformation = assetBundlesInformation;
    }

    public void SetCurrentInstalledAssetBundlesInformation(AssetBundleInformation[] assetBundlesInformation)
    {
        currentInstalledAssetBundlesInformation = assetBundlesInformation;
    }

    public bool GetPlayedIntro()
    {
        return playedIntro;
    }

    public bool GetPremiumVersion()
    {
        return premiumVersion;
    }

    public float GetSfxVolume()
    {
        return sfxVolume;
    }

    public float GetMusicVolume()
    {
        return musicVolume;
    }

    public float GetAmbienceVolume()
    {
        return ambienceVolume;
    }

    public Languages GetLanguage()
    {
        return language;
    }

    public Ambient GetLastUnlockedAmbient()
    {
        return lastUnlockedAmbient;
    }

    public string[] GetCollectedGemFragments()
    {
        return collectedGemFragments;
    }

    /// <summary>
    /// A null field yields a new empty array on each call, so callers can iterate without a null
    /// check; the struct itself stays null.
    /// </summary>
    public AssetBundleInformation[] GetLastLoadedAssetBundleInformations()
    {
        if (lastLoadedAssetBundlesInformation != null)
            return lastLoadedAssetBundlesInformation;

        return new AssetBundleInformation[0];
    }

    public AssetBundleInformation[] GetCurrentInstalledAssetBundlesInformation()
    {
        if (currentInstalledAssetBundlesInformation != null)
            return currentInstalledAssetBundlesInformation;

        return new AssetBundleInformation[0];
    }

    /// <summary>
    /// Returns the stored array itself, so element writes by callers change this struct's data.
    /// </summary>
    public LevelData[] GetLevelsData()
    {
        return levelsData;
    }

    public void SetPlayedIntro(bool played)
    {
        playedIntro = played;
    }

    /// <summary>
    /// Generates and stores a GUID on first read. Called on a copy while the original is still
    /// empty, the new value stays in that copy, so each such copy gets a different GUID. The value
    /// persists only once the structure is saved.
    /// </summary>
    public Guid GetUserGUID()
    {
        if(userGUID == Guid.Empty)
        {
            userGUID = Guid.NewGuid();
        }

        return userGUID;
    }

	public void SetUserGUID (Guid newGUID)
	{
		userGUID = newGUID;
	}

    public void SetLantern(bool value) {
        lantern = value;
    }

    public void SetSuperJump(bool value) {
        superJump = value;
    }

    public bool GetLantern() {
        return lantern;
    }

    public bool GetSuperJump() {
        return superJump;
    }
}
