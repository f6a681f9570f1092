// Stand-in for the HUF framework's config module (HUF.Utils.Configs.API: AbstractConfig, HConfigs).
// One shared instance per config type, created with ScriptableObject.CreateInstance and filled from the
// JSON file Resources/<TypeName>.json under AppContext.BaseDirectory (the game ships one per config class).
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace HUF.Utils.Configs.API
{
    public abstract class AbstractConfig : ScriptableObject
    {
        // Raised when remote values were applied to this config (HRemoteConfigs.ApplyConfig).
        public event Action<AbstractConfig> OnChanged;

        internal void RaiseChanged()
        {
            OnChanged?.Invoke(this);
        }
    }

    public static class HConfigs
    {
        private static readonly Dictionary<Type, AbstractConfig> configs = new Dictionary<Type, AbstractConfig>();

        public static T GetConfig<T>() where T : AbstractConfig
        {
            if (configs.TryGetValue(typeof(T), out AbstractConfig existing) && existing != null)
            {
                return (T)existing;
            }

            T config = ScriptableObject.CreateInstance<T>();
            config.name = typeof(T).Name;
            string path = FindConfigFile(typeof(T).Name);
            if (path != null)
            {
                JsonUtility.FromJsonOverwrite(File.ReadAllText(path), config);
            }
            configs[typeof(T)] = config;
            // Values already fetched from the remote config file apply to configs created after the fetch too.
            HUF.RemoteConfigs.API.HRemoteConfigs.ApplyFetchedValues(config);
            return config;
        }

        internal static void ResetState()
        {
            configs.Clear();
        }

        // Every config instance created so far (the remote config fetch applies its values to these).
        internal static IEnumerable<AbstractConfig> LoadedConfigs
        {
            get
            {
                foreach (AbstractConfig config in new List<AbstractConfig>(configs.Values))
                {
                    if (config != null)
                    {
                        yield return config;
                    }
                }
            }
        }

        private static string FindConfigFile(string typeName)
        {
            string resources = Path.Combine(AppContext.BaseDirectory, "Resources");
            string direct = Path.Combine(resources, typeName + ".json");
            if (File.Exists(direct))
            {
                return direct;
            }
            if (Directory.Exists(resources))
            {
                foreach (string file in Directory.EnumerateFiles(resources, typeName + ".json", SearchOption.AllDirectories))
                {
                    return file;
                }
            }
            return null;
        }
    }
}
