// Stand-in for Unity's UnityEngine.PlayerPrefs: the keys live in PlayerPrefs.json under Application.persistentDataPath, written on every change and on Save.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, object> prefs;
        static string loadedFrom;

        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        /// <summary>The keys of the current data folder, read from its file the first time.</summary>
        static Dictionary<string, object> Prefs
        {
            get
            {
                string file = FilePath;
                if (prefs != null && loadedFrom == file)
                    return prefs;
                prefs = new Dictionary<string, object>();
                loadedFrom = file;
                if (File.Exists(file))
                    foreach (var p in JObject.Parse(File.ReadAllText(file)).Properties())
                        prefs[p.Name] = p.Value.Type == JTokenType.Integer ? (int)p.Value
                            : p.Value.Type == JTokenType.Float ? (float)p.Value : (object)(string)p.Value;
                return prefs;
            }
        }

        static void Set(string key, object value)
        {
            Prefs[key] = value;
            // Every set writes the whole file at once, while Unity keeps changes in memory until
            // Save or quit.
            Save();
        }

        public static void SetString(string key, string value) => Set(key, value);
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);

        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => Prefs.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => Prefs.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue) => Prefs.TryGetValue(key, out var v) && v is float f ? f : defaultValue;

        public static bool HasKey(string key) => Prefs.ContainsKey(key);

        public static void DeleteKey(string key)
        {
            if (Prefs.Remove(key))
                Save();
        }

        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(Prefs, Formatting.Indented));
        }
    }
}
