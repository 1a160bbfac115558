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

        public T LoadAsset<T>(string name) where T : Object
        {
            return (T)LoadAsset(name, typeof(T));
        }

        public Object LoadAsset(string name)
        {
            return LoadAsset(name, typeof(Object));
        }

        public Object LoadAsset(string name, Type type)
        {
            if (name == null)
            {
                throw new NullReferenceException("The input asset name cannot be null.");
            }
            if (name.Length == 0)
            {
                throw new ArgumentException("The input asset name cannot be empty.");
            }
            if (type == null)
            {
                throw new NullReferenceException("The input type cannot be null.");
            }
            foreach (Object asset in loadedAssets)
            {
                if (asset && asset.name == name && type.IsInstanceOfType(asset))
                {
                    return asset;
                }
            }
            Object placeholder = CreatePlaceholder(name, type);
            loadedAssets.Add(placeholder);
            return placeholder;
        }

        public Object[] LoadAllAssets()
        {
            return LoadAllAssets(typeof(Object));
        }

        public T[] LoadAllAssets<T>() where T : Object
        {
            var result = new List<T>();
            foreach (Object asset in LoadAllAssets(typeof(T)))
            {
                result.Add((T)asset);
            }
            return result.ToArray();
        }

        public Object[] LoadAllAssets(Type type)
        {
            var result = new List<Object>();
            foreach (Object asset in loadedAssets)
            {
                if (asset && type.IsInstanceOfType(asset))
                {
                    result.Add(asset);
                }
            }
            return result.ToArray();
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
