// Stand-in for UnityEngine.PlayerPrefs: string keys kept in memory and written as JSON to Application.persistentDataPath on Save.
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
        private static Dictionary<string, string> values;

        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, FileName); }
        }

        private static Dictionary<string, string> Values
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

        private static Dictionary<string, string> LoadFile()
        {
            var result = new Dictionary<string, string>();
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
                if (pair.Value.Type == JTokenType.String)
                {
                    result[pair.Key] = pair.Value.Value<string>();
                }
            }
            return result;
        }

        public static void SetString(string key, string value)
        {
            // The lock lets any thread use these methods in this stub, while Unity allows
            // PlayerPrefs calls only from the main thread.
            lock (gate)
            {
                Values[key] = value ?? string.Empty;
            }
        }

        public static string GetString(string key)
        {
            lock (gate)
            {
                string value;
                return Values.TryGetValue(key, out value) ? value : string.Empty;
            }
        }

        public static bool HasKey(string key)
        {
            lock (gate)
            {
                return Values.ContainsKey(key);
            }
        }

        /// <summary>
        /// Only this call writes the file, while Unity also saves PlayerPrefs by itself when the
        /// application quits, so keys set here without Save are lost when the process ends.
        /// </summary>
        public static void Save()
        {
            lock (gate)
            {
                string path = FilePath;
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, JsonConvert.SerializeObject(Values, Formatting.Indented));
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
