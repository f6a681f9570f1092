// Stand-in for the HUF framework's save and prefs modules (HUF.Save.API: HSave.Local;
// HUF.Utils.PlayerPrefs: HPlayerPrefs), stored through UnityEngine.PlayerPrefs (which the engine keeps in a file).
using UnityEngine;

namespace HUF.Save.API
{
    public static class HSave
    {
        public static class Local
        {
            // The object saved under the key (read with JsonUtility), or the default when nothing is saved.
            public static T GetCustom<T>(string key, T defaultValue)
            {
                if (!PlayerPrefs.HasKey(key))
                {
                    return defaultValue;
                }
                string json = PlayerPrefs.GetString(key, string.Empty);
                if (string.IsNullOrEmpty(json))
                {
                    return defaultValue;
                }
                return JsonUtility.FromJson<T>(json);
            }

            public static void SetCustom<T>(string key, T value)
            {
                PlayerPrefs.SetString(key, JsonUtility.ToJson(value));
                PlayerPrefs.Save();
            }
        }
    }
}

namespace HUF.Utils.PlayerPrefs
{
    public static class HPlayerPrefs
    {
        public static bool GetBool(string key, bool defaultValue)
        {
            return UnityEngine.PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) != 0;
        }

        public static void SetBool(string key, bool value)
        {
            UnityEngine.PlayerPrefs.SetInt(key, value ? 1 : 0);
        }
    }
}
