/*
 * Simulates fresh game launches with Restart. Restart resets the engine host and, by reflection,
 * clears the static initialized flag and the cached save and configuration, so each launch sees
 * only what PlayerPrefs kept. The tests check first-run defaults, that unlocks and level records
 * survive a restart, that an unreadable save string gives first-run state, and the ambient index
 * and unlock helpers.
 */
using UnityEngine;
using Xunit;

public class SaveTests : EngineTest
{
    /// <summary>
    /// What a new start of the game does: the static save flag and the cached assets are gone,
    /// PlayerPrefs are read again from their file.
    /// </summary>
    private SaveObject Restart()
    {
        EngineHost.Reset();
        ResetStatic(typeof(SaveObject), "initialized");
        ResetStatic(typeof(ScriptableObjectsCache), "SAVE_OBJECT");
        ResetStatic(typeof(ScriptableObjectsCache), "GAME_CONFIGURATION");
        SaveObject save = ScriptableObjectsCache.SAVE;
        // InitializeData must run after the caches are cleared so it reads the stored save again.
        save.InitializeData();
        return save;
    }

    [Fact]
    public void FirstRunUnlocksOnlyTheFirstLevelAndALaterRunKeepsProgress()
    {
        SaveObject save = Restart();
        Assert.True(save.IsUnlocked("FF_Lv_01"));
        Assert.False(save.IsUnlocked("FF_Lv_02"));
        Assert.Equal(UnlockStatus.LOCKED, save.levelUnlockStatusDictionary["GC_Lv_Dungeon"]);
        Assert.Equal(Languages.ENGLISH, save.saveStructure.GetLanguage());

        save.UnlockLevel(Ambient.FRUITFUL_FOREST, 1);
        // Two runs of the first level: the best time keeps the lower 40, and the movement count is
        // expected to be 3.
        save.RegisterLevelData(Ambient.FRUITFUL_FOREST, 0, 40, 6);
        save.RegisterLevelData(Ambient.FRUITFUL_FOREST, 0, 55, 3);

        save = Restart();
        Assert.True(save.IsUnlocked("FF_Lv_02"));
        Assert.Equal(40, save.GetBestTimeInSeconds(Ambient.FRUITFUL_FOREST, 0));
        Assert.Equal(3, save.levelLessMovementCountDictionary["FF_Lv_01"]);
        Assert.Equal(Languages.ENGLISH, save.saveStructure.GetLanguage());
    }

    [Fact]
    public void CorruptSaveIsReset()
    {
        Restart().UnlockLevel("FF_Lv_02");
        // Overwriting the stored save with text that is not a save should bring back first-run
        // state, so the earlier FF_Lv_02 unlock is lost.
        PlayerPrefs.SetString(TetragonConstants.TextConstants.GAME_SAVE_STRUCTURE, "not a save");
        PlayerPrefs.Save();

        SaveObject save = Restart();

        Assert.True(save.IsUnlocked("FF_Lv_01"));
        Assert.False(save.IsUnlocked("FF_Lv_02"));
    }

    [Fact]
    public void GlobalLevelIndexIsMadeRelativeToItsAmbient()
    {
        SaveObject save = Restart();

        // Global level index 5 is expected at index 1 within the castle's ambient.
        Assert.Equal(1, save.GetLevelIndexRelativeToAmbient(Ambient.GNIK_CASTLE, 5));
        Assert.True(save.IsUnlocked(Ambient.FRUITFUL_FOREST));
        Assert.False(save.IsUnlocked(Ambient.GNIK_CASTLE));
    }
}
