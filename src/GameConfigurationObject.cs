/*
 * ScriptableObject of editor-set startup, level, power, build and price settings, reached through
 * ScriptableObjectsCache.CONFIG; SaveObject overwrites lantern and superJump from saved data.
 */
using UnityEngine;

public class GameConfigurationObject : ScriptableObject
{
    [Header("Startup")]
    [SerializeField] private bool portraitMode;

    public bool loadAssetBundleFromServer;

    [Space(10)]
    [Header("Level loading")]
    public Ambient ambient;
    public int levelIndex;

    [Space(10)]
    [Header("Powers")]
    public bool lantern;
    public bool superJump;

    [Space(10)]
    [Header("Settings")]
    public int totalGems;

    [Space(10)]
    [Header("Build")]
    public BuildType buildType;
    public MainMenuScreenType initialScreenType;

    [Space(10)]
    [Header("Premium Game Price")]
    public float gamePrice = 15;
    public bool randomizePrice = true;
    public bool PortraitMode {
        get {
            return true;
        }
    }

    public float GamePrice {
        get {
            // The user GUID's hash mod 3 picks 5, 9 or 15 and also writes it into gamePrice. C# %
            // keeps the sign, so a negative hash gives −1 or −2, no branch runs, and the stored
            // gamePrice is returned.
            int val = ScriptableObjectsCache.SAVE.saveStructure.GetUserGUID().GetHashCode() % 3;

            if (val == 0) {
                gamePrice = 5;
            } else if (val == 1) {
                gamePrice = 9;
            } else if (val == 2) {
                gamePrice = 15;
            }

            return gamePrice;
        }
    }
}
