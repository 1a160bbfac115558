/*
 * Lazily loads the configuration, save and player-status assets from Resources on first read and
 * keeps them in static fields, so later callers share the same instances. A failed load leaves the
 * field null and is retried on the next read.
 */
using UnityEngine;

public class ScriptableObjectsCache
{
    private static GameConfigurationObject GAME_CONFIGURATION;
    private static SaveObject SAVE_OBJECT;

    private static PlayerGlobalStatus PLAYERGLOBALSTATE_OBJECT;

    public static GameConfigurationObject CONFIG
    {
        get
        {
            if (GAME_CONFIGURATION == null)
            {
                GAME_CONFIGURATION = Resources.Load<GameConfigurationObject>("ScriptableObjects/GameConfiguration");
            }
            return GAME_CONFIGURATION;
        }
    }

    public static SaveObject SAVE
    {
        get
        {
            if (SAVE_OBJECT == null)
            {
                SAVE_OBJECT = Resources.Load<SaveObject>("ScriptableObjects/Save");
            }
            return SAVE_OBJECT;
        }
    }

    public static PlayerGlobalStatus PLAYERGLOBALSTATUS
    {
        get
        {
            if (PLAYERGLOBALSTATE_OBJECT == null)
            {
                PLAYERGLOBALSTATE_OBJECT = Resources.Load<PlayerGlobalStatus>("ScriptableObjects/PlayerGlobalStatus");
            }
            return PLAYERGLOBALSTATE_OBJECT;
        }
    }
}
