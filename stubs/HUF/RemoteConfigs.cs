// Stand-in for the HUF framework's remote config modules (HUF.RemoteConfigs.API: HRemoteConfigs;
// HUF.RemoteConfigsFirebase.API: HRemoteConfigsFirebase). No network: the Firebase service reads the local
// JSON file named by the environment variable TANKMERGER_REMOTE_CONFIG (see Firebase/RemoteConfig.cs):
// { "<ConfigTypeName>": { "<field>": value, ... }, ... }. Fetching applies those values to the config
// instances that HConfigs holds. Init and fetch complete on a later frame, as the real services do.
using System;
using System.Collections.Generic;
using HUF.Utils.Configs.API;
using UnityEngine;

namespace HUF.RemoteConfigs.API
{
    // A remote config service, as HUF's remote config modules register one.
    internal interface IRemoteConfigsService
    {
        // Reads the values (config key -> JSON object of field values); throws when the source is unreadable.
        IDictionary<string, string> FetchValues();
    }

    public static class HRemoteConfigs
    {
        public static event Action OnInitComplete;
        public static event Action OnFetchComplete;
        public static event Action OnFetchFail;

        private static IRemoteConfigsService service;
        private static readonly Dictionary<string, string> fetched = new Dictionary<string, string>();

        internal static void ResetState()
        {
            OnInitComplete = null;
            OnFetchComplete = null;
            OnFetchFail = null;
            service = null;
            fetched.Clear();
        }

        internal static void RegisterService(IRemoteConfigsService remoteService)
        {
            service = remoteService;
            Engine.NextFrame(() => OnInitComplete?.Invoke());
        }

        public static void Fetch()
        {
            IRemoteConfigsService current = service;
            Engine.NextFrame(() =>
            {
                if (current == null)
                {
                    Debug.LogWarning("HRemoteConfigs: fetch without an initialized service");
                    OnFetchFail?.Invoke();
                    return;
                }

                IDictionary<string, string> values;
                try
                {
                    values = current.FetchValues();
                }
                catch (Exception e)
                {
                    Debug.LogWarning("HRemoteConfigs: fetch failed: " + e.Message);
                    OnFetchFail?.Invoke();
                    return;
                }

                fetched.Clear();
                foreach (KeyValuePair<string, string> pair in values)
                {
                    fetched[pair.Key] = pair.Value;
                }
                foreach (AbstractConfig config in HConfigs.LoadedConfigs)
                {
                    ApplyFetchedValues(config);
                }
                OnFetchComplete?.Invoke();
            });
        }

        public static void ApplyConfig<T>(ref T config) where T : AbstractConfig
        {
            if (config != null && ApplyFetchedValues(config))
            {
                config.RaiseChanged();
            }
        }

        // Applies the fetched values whose key names this config's type; true when there were any.
        internal static bool ApplyFetchedValues(AbstractConfig config)
        {
            Type type = config.GetType();
            if (fetched.TryGetValue(type.Name, out string json) || fetched.TryGetValue(type.FullName, out json))
            {
                JsonUtility.FromJsonOverwrite(json, config);
                return true;
            }
            return false;
        }
    }
}

namespace HUF.RemoteConfigsFirebase.API
{
    using Firebase.RemoteConfig;
    using HUF.RemoteConfigs.API;

    public static class HRemoteConfigsFirebase
    {
        private sealed class FirebaseService : IRemoteConfigsService
        {
            public IDictionary<string, string> FetchValues()
            {
                FirebaseRemoteConfig remoteConfig = FirebaseRemoteConfig.DefaultInstance;
                remoteConfig.FetchAndActivateAsync().GetAwaiter().GetResult();
                var values = new Dictionary<string, string>();
                foreach (KeyValuePair<string, ConfigValue> pair in remoteConfig.AllValues)
                {
                    values[pair.Key] = pair.Value.StringValue;
                }
                return values;
            }
        }

        public static void Init()
        {
            HRemoteConfigs.RegisterService(new FirebaseService());
        }
    }
}
