// Stand-in for UnityEngine.PlayerPrefs: string/int/float keys kept in memory and written as JSON to Application.persistentDataPath on Save.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public class PlayerPrefs
    {
        private const string FileName = "playerprefs.json";

        private static readonly object gate = new object();
        private static Dictionary<string, object> values;

        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, FileName); }
        }

        private static Dictionary<string, object> Values
        {
            get
            {
                if (values == null)
                {
                    values = LoadFile();
                }
                return values;
            }
        }

        private static Dictionary<string, object> LoadFile()
        {
            var result = new Dictionary<string, object>();
            string path = FilePath;
            if (!File.Exists(path))
            {
                return result;
            }
            JObject root;
            try
            {
                root = JObject.Parse(File.ReadAllText(path));
            }
            catch (JsonException)
            {
                return result;
            }
            foreach (var pair in root)
            {
                switch (pair.Value.Type)
                {
                    case JTokenType.Integer:
                        result[pair.Key] = pair.Value.Value<int>();
                        break;
                    case JTokenType.Float:
                        result[pair.Key] = pair.Value.Value<float>();
                        break;
                    case JTokenType.String:
                        result[pair.Key] = pair.Value.Value<string>();
                        break;
                }
            }
            return result;
        }

        public static void SetString(string key, string value)
        {
            lock (gate)
            {
                Values[key] = value ?? string.Empty;
            }
        }

        public static string GetString(string key)
        {
            return GetString(key, string.Empty);
        }

        public static string GetString(string key, string defaultValue)
        {
            lock (gate)
            {
                object value;
                return Values.TryGetValue(key, out value) && value is string ? (string)value : defaultValue;
            }
        }

        public static bool HasKey(string key)
        {
            lock (gate)
            {
                return Values.ContainsKey(key);
            }
        }

        public static void Save()
        {
            lock (gate)
            {
                var root = new JObject();
                foreach (var pair in Values)
                {
                    root[pair.Key] = JToken.FromObject(pair.Value);
                }
                string path = FilePath;
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, root.ToString(Formatting.Indented));
            }
        }

        // Host side, no game script calls it: forgets the in-memory keys so the next access reloads the file.
        internal static void HostReset()
        {
            lock (gate)
            {
                values = null;
            }
        }
    }
}
