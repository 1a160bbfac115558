using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Bundle requests and loaded content kept across scenes. Requests are keyed by bundle name.
/// </summary>
public static class AssetBundleCache
{
    public static AssetBundle generalAssetBundle;
    public static bool loadedGeneralBundle;
    public static Dictionary<string, UnityWebRequest> requests = new Dictionary<string, UnityWebRequest>();
    public static Material spriteDefaultMaterial;
}
