/*
 * Holds four pairs of sprites set in the Inspector, one pair per Ambient. Each pair is a
 * middle-ground sprite and its transition variant, and they are looked up through a dictionary
 * built on first use.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public struct MiddleGroundSprites
{
    [Header("Fruitful Forest")]
    public Sprite middleGroundSpriteFF;
    public Sprite transitionMiddleGroundSpriteFF;

    [Header("Gnik Castle")]
    public Sprite middleGroundSpriteGC;
    public Sprite transitionMiddleGroundSpriteGC;

    [Header("Night Forest")]
    public Sprite middleGroundSpriteNF;
    public Sprite transitionMiddleGroundSpriteNF;

    [Header("Ancient Stones")]
    public Sprite middleGroundSpriteAS;
    public Sprite transitionMiddleGroundSpriteAS;

    /// <summary>
    /// Stays null until the first lookup builds it, so the Inspector fields are read only once.
    /// </summary>
    Dictionary<Ambient, Sprite[]> ambientMiddlegroundSprites;

    #region Public Methods

    /// <summary>
    /// Returns a two-element array: index 0 is the middle-ground sprite and index 1 is its
    /// transition sprite. An Ambient outside the four added below makes the dictionary indexer
    /// throw KeyNotFoundException.
    /// </summary>
    public Sprite[] GetAmbientMiddlegroundSprites(Ambient ambient)
    {
        if (ambientMiddlegroundSprites == null)
        {
            Initialize();
        }

        return ambientMiddlegroundSprites[ambient];
    }

    /// <summary>
    /// Initializes all dictionaries.
    /// </summary>
    private void Initialize()
    {
        // The arrays copy the Sprite references the fields hold at this moment, so reassigning a
        // field later does not change what lookups return.
        this.ambientMiddlegroundSprites = new Dictionary<Ambient, Sprite[]>();

        this.ambientMiddlegroundSprites.Add(Ambient.FRUITFUL_FOREST, new [] { middleGroundSpriteFF, transitionMiddleGroundSpriteFF });
        this.ambientMiddlegroundSprites.Add(Ambient.GNIK_CASTLE, new[] { middleGroundSpriteGC, transitionMiddleGroundSpriteGC });
        this.ambientMiddlegroundSprites.Add(Ambient.NIGHT_FOREST, new[] { middleGroundSpriteNF, transitionMiddleGroundSpriteNF });
        this.ambientMiddlegroundSprites.Add(Ambient.ANCIENT_STONES, new[] { middleGroundSpriteAS, transitionMiddleGroundSpriteAS });
    }
    #endregion
}
