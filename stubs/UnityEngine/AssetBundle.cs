// Stand-in for UnityEngine.AssetBundle: a named bundle whose assets are blank placeholders made on request.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        private readonly List<Object> loadedAssets = new List<Object>();

        internal AssetBundle(string bundleName)
        {
            name = bundleName;
        }

        public static AssetBundle LoadFromFile(string path)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            return new AssetBundle(Path.GetFileName(path));
        }

        /// <summary>
        /// Any name gives an asset here, a new blank one if it is not yet loaded. Unity returns
        /// null for a name the bundle lacks.
        /// </summary>
        public T LoadAsset<T>(string name) where T : Object
        {
            if (name == null)
            {
                throw new NullReferenceException("The input asset name cannot be null.");
            }
            if (name.Length == 0)
            {
                throw new ArgumentException("The input asset name cannot be empty.");
            }
            foreach (Object asset in loadedAssets)
            {
                if (asset && asset.name == name && asset is T)
                {
                    return (T)asset;
                }
            }
            Object placeholder = CreatePlaceholder(name, typeof(T));
            loadedAssets.Add(placeholder);
            return (T)placeholder;
        }

        /// <summary>
        /// Only assets already asked for through LoadAsset are returned, while Unity returns
        /// everything the bundle holds.
        /// </summary>
        public Object[] LoadAllAssets()
        {
            return loadedAssets.FindAll(asset => asset).ToArray();
        }

        internal static Object CreatePlaceholder(string assetName, Type type)
        {
            Object placeholder;
            if (type == typeof(Object) || type == typeof(TextAsset))
            {
                placeholder = new TextAsset(assetName, new byte[0]);
            }
            else if (type == typeof(GameObject))
            {
                placeholder = new GameObject(assetName);
            }
            else if (typeof(Component).IsAssignableFrom(type))
            {
                placeholder = new GameObject(assetName).AddComponent(type);
            }
            else if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                placeholder = ScriptableObject.CreateInstance(type);
            }
            else
            {
                placeholder = (Object)Activator.CreateInstance(type, true);
            }
            placeholder.name = assetName;
            return placeholder;
        }
    }
}
