// Stand-in for Unity's PlayerPrefs: kept in memory and written to PlayerPrefs.json under
// persistentDataPath on Save() and when the application quits, so settings survive a restart.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static Dictionary<string, object> _values;
        private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        private static Dictionary<string, object> Values
        {
            get
            {
                if (_values == null)
                {
                    _values = new Dictionary<string, object>();
                    if (File.Exists(FilePath))
                    {
                        using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(FilePath)))
                            foreach (JsonProperty p in doc.RootElement.EnumerateObject())
                            {
                                string type = p.Value.GetProperty("type").GetString();
                                JsonElement v = p.Value.GetProperty("value");
                                _values[p.Name] = type == "float" ? (object)v.GetSingle() : v.GetString();
                            }
                    }
                }
                return _values;
            }
        }

        internal static void Reset() { _values = null; }

        public static void SetFloat(string key, float value) { Values[key] = value; }
        public static void SetString(string key, string value) { Values[key] = value ?? ""; }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { object v; return Values.TryGetValue(key, out v) && v is float f ? f : defaultValue; }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { object v; return Values.TryGetValue(key, out v) && v is string s ? s : defaultValue; }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { Values.Remove(key); }
        public static void DeleteAll() { Values.Clear(); }

        public static void Save()
        {
            if (_values == null) return;
            using (FileStream fs = File.Create(FilePath))
            using (Utf8JsonWriter w = new Utf8JsonWriter(fs, new JsonWriterOptions { Indented = true }))
            {
                w.WriteStartObject();
                foreach (KeyValuePair<string, object> kv in _values)
                {
                    w.WriteStartObject(kv.Key);
                    if (kv.Value is float f) { w.WriteString("type", "float"); w.WriteNumber("value", f); }
                    else { w.WriteString("type", "string"); w.WriteString("value", (string)kv.Value); }
                    w.WriteEndObject();
                }
                w.WriteEndObject();
            }
        }
    }
}
