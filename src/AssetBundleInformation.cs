using System;
using TetragonConstants;

/// <summary>
/// One bundle entry of the content server's list, also kept in the save.
/// </summary>
[Serializable]
public class AssetBundleInformation
{
    public string name;
    public string version;

    /// <summary>
    /// The ambients after the first are only for the premium version; the general bundle and
    /// Fruitful Forest are free.
    /// </summary>
    public bool PremiumContent()
    {
        return name == TextConstants.GNIK_CASTLE || name == TextConstants.NIGHT_FOREST || name == TextConstants.ANCIENT_STONES;
    }
}
