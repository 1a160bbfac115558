// Stand-in for UnityEngine.CachedAssetBundle: the name and version hash a bundle is cached under.
namespace UnityEngine
{
    public struct CachedAssetBundle
    {
        private string bundleName;
        private Hash128 bundleHash;

        public CachedAssetBundle(string name, Hash128 hash)
        {
            bundleName = name;
            bundleHash = hash;
        }

        internal string name
        {
            get { return bundleName; }
        }

        internal Hash128 hash
        {
            get { return bundleHash; }
        }
    }
}
