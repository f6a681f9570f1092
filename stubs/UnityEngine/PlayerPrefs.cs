// Stand-in for Unity's PlayerPrefs, kept in a JSON file so that a relaunch goes on with the saved game. The file
// is named by the environment variable TANKMERGER_PREFS (default: playerprefs.json in the current directory),
// read on first use and written by Save (also on pause and quit). Engine.Reset drops the in-memory copy.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    /// <summary>
    /// Unity's PlayerPrefs also has SetFloat, GetFloat and DeleteAll; this stub has only the int
    /// and string calls, so code that uses the others does not compile against it.
    /// </summary>
    public static class PlayerPrefs
    {
        private sealed class Store
        {
            public Dictionary<string, int> ints = new Dictionary<string, int>();
            public Dictionary<string, string> strings = new Dictionary<string, string>();
        }

        private static Store store;
        private static string path;
        private static readonly object gate = new object();

        public static string FilePath
        {
            get
            {
                string env = Environment.GetEnvironmentVariable("TANKMERGER_PREFS");
                return string.IsNullOrEmpty(env) ? Path.Combine(Directory.GetCurrentDirectory(), "playerprefs.json") : env;
            }
        }

        private static Store Data
        {
            get
            {
                if (store != null) return store;
                path = FilePath;
                store = new Store();
                if (File.Exists(path))
                {
                    try { store = JsonConvert.DeserializeObject<Store>(File.ReadAllText(path)) ?? new Store(); }
                    catch (Exception ex) { Debug.LogError("PlayerPrefs: cannot read " + path + ": " + ex.Message); store = new Store(); }
                }
                return store;
            }
        }

        public static void SetInt(string key, int value) { lock (gate) { Clear(key); Data.ints[key] = value; } }
        public static void SetString(string key, string value) { lock (gate) { Clear(key); Data.strings[key] = value ?? ""; } }
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) { lock (gate) return Data.ints.TryGetValue(key, out int v) ? v : defaultValue; }
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) { lock (gate) return Data.strings.TryGetValue(key, out string v) ? v : defaultValue; }
        public static bool HasKey(string key) { lock (gate) return Data.ints.ContainsKey(key) || Data.strings.ContainsKey(key); }
        public static void DeleteKey(string key) { lock (gate) Clear(key); }

        public static void Save()
        {
            lock (gate)
            {
                if (store == null) return;
                string dir = Path.GetDirectoryName(Path.GetFullPath(path));
                if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
                string tmp = path + ".tmp";
                File.WriteAllText(tmp, JsonConvert.SerializeObject(store, Formatting.Indented));
                File.Move(tmp, path, true);
            }
        }

        private static void Clear(string key)
        {
            Data.ints.Remove(key);
            Data.strings.Remove(key);
        }

        internal static void DropCache() { lock (gate) { store = null; path = null; } }
    }
}
