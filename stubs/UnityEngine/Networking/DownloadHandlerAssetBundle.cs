// Stand-in for UnityEngine.Networking.DownloadHandlerAssetBundle: gives a downloaded bundle, under its cached name, with placeholder assets.
// What it downloaded is kept in the bundle cache (a file per name and hash under Application.persistentDataPath), and a later request
// for the same name and hash is answered from there, without the network.
using System;
using System.IO;

namespace UnityEngine.Networking
{
    public class DownloadHandlerAssetBundle : DownloadHandler
    {
        private volatile string bundleName;
        private AssetBundle bundle;
        private readonly string cachedName;
        private readonly string cachePath;

        internal DownloadHandlerAssetBundle(string url, CachedAssetBundle cachedBundle, uint crc)
        {
            cachedName = cachedBundle.name;
            cachePath = Path.Combine(Application.persistentDataPath, "UnityCache", cachedBundle.name, cachedBundle.hash.ToString());
        }

        internal AssetBundle assetBundle
        {
            get
            {
                if (bundle == null && bundleName != null)
                {
                    bundle = new AssetBundle(bundleName);
                }
                return bundle;
            }
        }

        public static AssetBundle GetContent(UnityWebRequest www)
        {
            if (www == null)
            {
                throw new NullReferenceException("Cannot get content from a null UnityWebRequest object");
            }
            if (!www.isDone)
            {
                throw new InvalidOperationException("Cannot get content from an unfinished UnityWebRequest object");
            }
            if (www.isNetworkError)
            {
                throw new InvalidOperationException(www.error);
            }
            var handler = www.downloadHandler as DownloadHandlerAssetBundle;
            if (handler == null)
            {
                throw new InvalidOperationException("The UnityWebRequest has no DownloadHandlerAssetBundle");
            }
            return handler.assetBundle;
        }

        internal override byte[] GetData()
        {
            throw new NotSupportedException("Raw data access is not supported for asset bundles");
        }

        internal override string GetText()
        {
            throw new NotSupportedException("String access is not supported for asset bundles");
        }

        internal override bool ReceiveFromCache()
        {
            if (!File.Exists(cachePath))
            {
                return false;
            }
            bundleName = cachedName;
            return true;
        }

        internal override void Receive(byte[] body, string url)
        {
            if (url != null)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(cachePath));
                File.WriteAllBytes(cachePath, body);
                bundleName = cachedName;
            }
        }
    }
}
