// Stand-in for UnityEngine.Resources: loads TextAssets and ScriptableObjects from files under the program's Resources folder; other assets are blank placeholders.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class Resources
    {
        private static readonly string[] TextExtensions = { ".json", ".txt", ".bytes", "" };
        private static readonly string[] ScriptableObjectExtensions = { ".json", ".asset.json" };

        private static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        private static string Root
        {
            get { return Path.Combine(AppContext.BaseDirectory, "Resources"); }
        }

        public static T Load<T>(string path) where T : Object
        {
            if (path == null)
            {
                throw new ArgumentNullException("path");
            }
            string key = typeof(T).FullName + "|" + path;
            Object cached;
            if (loaded.TryGetValue(key, out cached) && cached)
            {
                return (T)cached;
            }
            Object asset = LoadUncached(path, typeof(T));
            if (asset)
            {
                loaded[key] = asset;
            }
            else
            {
                loaded.Remove(key);
            }
            return (T)asset;
        }

        private static Object LoadUncached(string path, Type type)
        {
            string assetName = Path.GetFileName(path);
            if (type == typeof(TextAsset) || type == typeof(Object))
            {
                string file = FindFile(path, TextExtensions);
                return file == null ? null : new TextAsset(assetName, File.ReadAllBytes(file));
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                string file = FindFile(path, ScriptableObjectExtensions);
                if (file == null)
                {
                    return null;
                }
                ScriptableObject instance = ScriptableObject.CreateInstance(type);
                JsonUtility.FromJsonOverwrite(File.ReadAllText(file), instance);
                instance.name = assetName;
                return instance;
            }
            // Any other type gets a placeholder without any file being looked for. Unity's
            // Resources.Load returns null when no asset exists at the path.
            return AssetBundle.CreatePlaceholder(assetName, type);
        }

        private static string FindFile(string path, string[] extensions)
        {
            foreach (string extension in extensions)
            {
                string file = FindIgnoringCase(path + extension);
                if (file != null)
                {
                    return file;
                }
            }
            return null;
        }

        private static string FindIgnoringCase(string relativePath)
        {
            string exact = Path.Combine(Root, relativePath);
            if (File.Exists(exact))
            {
                return exact;
            }
            string current = Root;
            string[] parts = relativePath.Split(new[] { '/', '\\' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < parts.Length; i++)
            {
                if (!Directory.Exists(current))
                {
                    return null;
                }
                bool last = i == parts.Length - 1;
                string match = null;
                IEnumerable<string> entries = last ? Directory.EnumerateFiles(current) : Directory.EnumerateDirectories(current);
                foreach (string entry in entries)
                {
                    if (string.Equals(Path.GetFileName(entry), parts[i], StringComparison.OrdinalIgnoreCase))
                    {
                        match = entry;
                        break;
                    }
                }
                if (match == null)
                {
                    return null;
                }
                current = match;
            }
            return parts.Length > 0 ? current : null;
        }

        // Host side, no game script calls it: forgets the assets handed out so far.
        internal static void HostReset()
        {
            loaded.Clear();
        }
    }
}
