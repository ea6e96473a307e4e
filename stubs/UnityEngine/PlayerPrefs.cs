// Stand-in for UnityEngine's PlayerPrefs (engine API, own code): in memory, or kept in a JSON file when FilePath is set;
// setting FilePath starts from that file's values (none for null).
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        class Store
        {
            public Dictionary<string, int> ints = new Dictionary<string, int>();
            public Dictionary<string, float> floats = new Dictionary<string, float>();
            public Dictionary<string, string> strings = new Dictionary<string, string>();
        }

        static Store store = new Store();
        static string filePath;

        public static string FilePath
        {
            get { return filePath; }
            set
            {
                filePath = value;
                store = filePath != null && File.Exists(filePath) ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(filePath)) ?? new Store() : new Store();
            }
        }

        /// <summary>
        /// Writes the whole file after every Set when FilePath is set, where Unity keeps changes in
        /// memory until Save or quit.
        /// </summary>
        static void Changed()
        {
            if (filePath != null)
            {
                Save();
            }
        }

        static void Remove(string key)
        {
            store.ints.Remove(key);
            store.floats.Remove(key);
            store.strings.Remove(key);
        }

        public static void SetInt(string key, int value)
        {
            Remove(key);
            store.ints[key] = value;
            Changed();
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return store.ints.TryGetValue(key, out var v) ? v : defaultValue;
        }

        public static void SetFloat(string key, float value)
        {
            Remove(key);
            store.floats[key] = value;
            Changed();
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            return store.floats.TryGetValue(key, out var v) ? v : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Remove(key);
            store.strings[key] = value ?? "";
            Changed();
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return store.strings.TryGetValue(key, out var v) ? v : defaultValue;
        }

        public static void Save()
        {
            if (filePath != null)
            {
                var dir = Path.GetDirectoryName(Path.GetFullPath(filePath));
                Directory.CreateDirectory(dir);
                File.WriteAllText(filePath, JsonConvert.SerializeObject(store, Formatting.Indented));
            }
        }
    }
}
