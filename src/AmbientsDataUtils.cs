/*
 * Loads an ambient's scene-order JSON from Resources into an AmbientSceneOrderData, finding the
 * file by the ambient's two-letter prefix, an underscore and a shared file name.
 */
using System.Collections.Generic;
using TetragonConstants;

public class AmbientsDataUtils
{
    public static Dictionary<Ambient, string> AMBIENTS_PREFIX = new Dictionary<Ambient, string>()
    {
        { Ambient.FRUITFUL_FOREST , "FF" },
        { Ambient.ANCIENT_STONES, "AS" },
        { Ambient.GNIK_CASTLE , "GC" },
        { Ambient.NIGHT_FOREST, "NF" }
    };

    public static AmbientSceneOrderData LoadAmbientsData(Ambient ambient)
    {
        // An ambient not in the map throws KeyNotFoundException here.
        var targetFile = UnityEngine.Resources.Load<UnityEngine.TextAsset>(AMBIENTS_PREFIX[ambient] + "_" + TextConstants.AMBIENTS_ORDER_FILE_NAME);
        return UnityEngine.JsonUtility.FromJson<AmbientSceneOrderData>(targetFile.ToString());
    }
}
