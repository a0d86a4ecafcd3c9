// Stand-in for UnityEngine.PlayerPrefs (Unity engine): int/float/string preferences kept in
// <persistentDataPath>/playerprefs.json ({"ints":{...},"floats":{...},"strings":{...}}), written on every change.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private class Store
        {
            public Dictionary<string, int> ints = new Dictionary<string, int>();
            public Dictionary<string, float> floats = new Dictionary<string, float>();
            public Dictionary<string, string> strings = new Dictionary<string, string>();
        }

        private static Store store;
        private static string storePath;

        private static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.json");

        private static Store Current
        {
            get
            {
                string path = FilePath;
                if (store == null || storePath != path)
                {
                    storePath = path;
                    store = null;
                    if (File.Exists(path))
                    {
                        try
                        {
                            store = JsonConvert.DeserializeObject<Store>(File.ReadAllText(path));
                        }
                        catch (JsonException e)
                        {
                            Debug.LogWarning("PlayerPrefs: unreadable " + path + ": " + e.Message);
                        }
                    }
                    if (store == null) store = new Store();
                }
                return store;
            }
        }

        private static void Remove(Store s, string key)
        {
            s.ints.Remove(key);
            s.floats.Remove(key);
            s.strings.Remove(key);
        }

        public static void SetInt(string key, int value)
        {
            Store s = Current;
            Remove(s, key);
            s.ints[key] = value;
            Save();
        }

        public static void SetFloat(string key, float value)
        {
            Store s = Current;
            Remove(s, key);
            s.floats[key] = value;
            Save();
        }

        public static void SetString(string key, string value)
        {
            Store s = Current;
            Remove(s, key);
            s.strings[key] = value ?? string.Empty;
            Save();
        }

        public static int GetInt(string key, int defaultValue) => Current.ints.TryGetValue(key, out int v) ? v : defaultValue;
        public static int GetInt(string key) => GetInt(key, 0);
        public static float GetFloat(string key, float defaultValue) => Current.floats.TryGetValue(key, out float v) ? v : defaultValue;
        public static float GetFloat(string key) => GetFloat(key, 0f);
        public static string GetString(string key, string defaultValue) => Current.strings.TryGetValue(key, out string v) ? v : defaultValue;
        public static string GetString(string key) => GetString(key, string.Empty);

        public static bool HasKey(string key)
        {
            Store s = Current;
            return s.ints.ContainsKey(key) || s.floats.ContainsKey(key) || s.strings.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            Remove(Current, key);
            Save();
        }

        public static void DeleteAll()
        {
            store = new Store();
            storePath = FilePath;
            Save();
        }

        public static void Save()
        {
            Store s = Current;
            File.WriteAllText(storePath, JsonConvert.SerializeObject(s, Formatting.Indented));
        }
    }
}
