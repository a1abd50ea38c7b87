// Part of the stand-in for the Unity engine: PlayerPrefs kept in memory and written through to
// playerprefs.json in Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, object> prefs;
        static string file;

        static Dictionary<string, object> Data
        {
            get
            {
                if (prefs == null) Load();
                return prefs;
            }
        }

        internal static void Load()
        {
            prefs = new Dictionary<string, object>();
            file = Path.Combine(Application.persistentDataPath, "playerprefs.json");
            if (!File.Exists(file)) return;
            try
            {
                using var doc = JsonDocument.Parse(File.ReadAllText(file));
                foreach (var p in doc.RootElement.EnumerateObject())
                {
                    var v = p.Value;
                    var kind = v.GetProperty("t").GetString();
                    var val = v.GetProperty("v");
                    prefs[p.Name] = kind == "i" ? val.GetInt32() : val.GetString();
                }
            }
            catch (JsonException e) { Debug.LogWarning("PlayerPrefs file unreadable: " + e.Message); }
        }

        public static void Save()
        {
            if (prefs == null) return;
            var o = new Dictionary<string, object>();
            foreach (var kv in prefs)
                o[kv.Key] = new Dictionary<string, object> { ["t"] = kv.Value is int ? "i" : "s", ["v"] = kv.Value };
            File.WriteAllText(file, JsonSerializer.Serialize(o));
        }

        /// <summary>
        /// Each change is written to disk at once. Unity keeps changes in memory until Save is
        /// called or the application quits.
        /// </summary>
        static void Set(string key, object v) { Data[key] = v; Save(); }
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value ?? "");
        public static int GetInt(string key, int defaultValue = 0) => Data.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Data.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static bool HasKey(string key) => Data.ContainsKey(key);
        public static void DeleteKey(string key) { if (Data.Remove(key)) Save(); }
        public static void DeleteAll() { Data.Clear(); Save(); }
    }
}
