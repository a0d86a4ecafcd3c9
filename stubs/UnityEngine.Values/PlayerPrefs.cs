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

        public static void SetString(string key, string value)
        {
            Store s = Current;
            Remove(s, key);
            s.strings[key] = value ?? string.Empty;
            // Every change is written to the file at once, whereas Unity keeps changes in memory
            // until Save is called or the application quits.
            Save();
        }

        public static string GetString(string key, string defaultValue) => Current.strings.TryGetValue(key, out string v) ? v : defaultValue;

        public static void Save()
        {
            Store s = Current;
            File.WriteAllText(storePath, JsonConvert.SerializeObject(s, Formatting.Indented));
        }
    }
}
