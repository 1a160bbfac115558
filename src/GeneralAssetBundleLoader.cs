/*
 * Runs on the scene after the content update. It takes the general bundle out of the completed
 * request stored in AssetBundleCache.requests, keeps it in AssetBundleCache and initializes the
 * audio manager from the bundle's two bank assets, then loads the quality-adjust scene. The loaded
 * flag makes repeat visits skip the bundle loading.
 */
using System.IO;

using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;


public class GeneralAssetBundleLoader : MonoBehaviour
{
    private void Start()
    {
        LoadRemoteAssetBundle();

        SceneManager.LoadScene(SceneNames.QUALITY_ADJUST);
    }

    void LoadLocalAssetBundle()
    {
        // Loads the general bundle from persistent data and the scenes bundle from streaming
        // assets instead of from a request, under the same loaded flag.
        string platform         = "Android";

        if (AssetBundleCache.loadedGeneralBundle) return;

        AssetBundle generalBundle   = AssetBundle.LoadFromFile(Path.Combine(Application.persistentDataPath, platform + "/general.unity3d"));
        generalBundle.LoadAllAssets();

        //Audio
        AssetBundleCache.generalAssetBundle = generalBundle;

        TextAsset masterBank        = generalBundle.LoadAsset<TextAsset>("Master Bank");
        TextAsset masterStringBank  = generalBundle.LoadAsset<TextAsset>("Master Bank.strings");
        AudioManager.Instance.Initialize(masterBank, masterStringBank);

        AssetBundle.LoadFromFile(Path.Combine(Application.streamingAssetsPath, platform + "/scenes.unity3d"));


        AssetBundleCache.loadedGeneralBundle    = true;

    }
    void LoadRemoteAssetBundle()
    {
        if (AssetBundleCache.loadedGeneralBundle) return;

        // The request must have finished before this scene loads; its key is the last URL segment,
        // which equals the bundle name.
        UnityWebRequest webRequest              = AssetBundleCache.requests[TetragonConstants.TextConstants.GENERAL];
        AssetBundle generalBundle               = DownloadHandlerAssetBundle.GetContent(webRequest);
        generalBundle.LoadAllAssets();

        //Audio
        AssetBundleCache.generalAssetBundle     = generalBundle;

        TextAsset masterBank        = generalBundle.LoadAsset<TextAsset>("Master Bank");
        TextAsset masterStringBank  = generalBundle.LoadAsset<TextAsset>("Master Bank.strings");
        AudioManager.Instance.Initialize(masterBank, masterStringBank);


        AssetBundleCache.loadedGeneralBundle    = true;

    }

}
