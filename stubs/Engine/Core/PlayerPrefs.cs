// Stand-in for the game engine's PlayerPrefs (UnityEngine): int/float/string values by key, kept in
// a JSON file (PlayerPrefs.json) in EngineSettings.PersistentPath, written on every Set/Delete (and read on every Get).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static string FilePath
        {
            get { return Path.Combine(EngineSettings.PersistentPath, "PlayerPrefs.json"); }
        }

        // Read from the file on every call, so a test may edit or delete the file between calls.
        private static Dictionary<string, object> Values
        {
            get { return Load(FilePath); }
        }

        private static Dictionary<string, object> Load(string path)
        {
            Dictionary<string, object> result = new Dictionary<string, object>();
            if (!File.Exists(path))
            {
                return result;
            }
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path)))
            {
                foreach (JsonProperty section in doc.RootElement.EnumerateObject())
                {
                    foreach (JsonProperty p in section.Value.EnumerateObject())
                    {
                        if (section.Name == "ints")
                        {
                            result[p.Name] = p.Value.GetInt32();
                        }
                        else if (section.Name == "floats")
                        {
                            result[p.Name] = p.Value.GetSingle();
                        }
                        else
                        {
                            result[p.Name] = p.Value.GetString();
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>Values are written on every change already; nothing is pending.</summary>
        public static void Save()
        {
        }

        private static void Write(Dictionary<string, object> all)
        {
            Dictionary<string, Dictionary<string, object>> file = new Dictionary<string, Dictionary<string, object>>
            {
                { "ints", new Dictionary<string, object>() },
                { "floats", new Dictionary<string, object>() },
                { "strings", new Dictionary<string, object>() }
            };
            foreach (KeyValuePair<string, object> kv in all)
            {
                string section = kv.Value is int ? "ints" : kv.Value is float ? "floats" : "strings";
                file[section][kv.Key] = kv.Value;
            }
            File.WriteAllText(FilePath, JsonSerializer.Serialize(file, new JsonSerializerOptions { WriteIndented = true }));
        }

        private static void Set(string key, object value)
        {
            Dictionary<string, object> all = Values;
            all[key] = value;
            // Unity keeps preferences in memory and writes them to disk only on Save or when the
            // application quits, while here the file already holds each change once this Write
            // returns.
            Write(all);
        }

        public static void SetInt(string key, int value)
        {
            Set(key, value);
        }

        public static void SetFloat(string key, float value)
        {
            Set(key, value);
        }

        public static void SetString(string key, string value)
        {
            Set(key, value ?? "");
        }

        public static int GetInt(string key)
        {
            return GetInt(key, 0);
        }

        public static int GetInt(string key, int defaultValue)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
        }

        public static float GetFloat(string key)
        {
            return GetFloat(key, 0f);
        }

        public static float GetFloat(string key, float defaultValue)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is float ? (float)v : defaultValue;
        }

        public static string GetString(string key)
        {
            return GetString(key, "");
        }

        public static string GetString(string key, string defaultValue)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
        }

        public static void DeleteKey(string key)
        {
            Dictionary<string, object> all = Values;
            all.Remove(key);
            Write(all);
        }
    }
}
