using System;

/// <summary>
/// The content server's answer: the target app version and the bundle list.
/// </summary>
[Serializable]
public class AssetBundles
{
    public string version;
    public AssetBundleInformation[] bundles;
}
