using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;

using TetragonConstants;

/// <summary>
/// The LoadAssetBundle scene's script: loads the bundle of the ambient the level selection chose, then the game scene.
/// </summary>
public class AmbientAssetBundleLoader : MonoBehaviour
{
    private static readonly string[] ambientBundleNames = { TextConstants.FRUITFUL_FOREST, TextConstants.GNIK_CASTLE, TextConstants.NIGHT_FOREST, TextConstants.ANCIENT_STONES };

    private void Start()
    {
        LoadRemoteAssetBundle();

        SceneManager.LoadScene(SceneNames.MAIN);
    }

    void LoadRemoteAssetBundle()
    {
        UnityWebRequest webRequest              = AssetBundleCache.requests[ambientBundleNames[(int)ScriptableObjectsCache.CONFIG.ambient]];

        //Scenes of the ambient's levels
        DownloadHandlerAssetBundle.GetContent(webRequest);
    }

}
