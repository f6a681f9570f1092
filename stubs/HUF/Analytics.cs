// Stand-in for the HUF framework's analytics modules (HUF.Analytics.API: HAnalytics, AnalyticsEvent;
// HUF.AnalyticsFirebase.API: HAnalyticsFirebase; HUF.AnalyticsHBI.API: HAnalyticsHBI). No analytics service:
// each logged event is written as one line to the file named by the environment variable
// TANKMERGER_ANALYTICS_LOG (default "analytics.log" in the current directory):
//   event_name {"param":value,...} [service,...]
// (the bracketed part lists the services the call names, if it names any).
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

namespace HUF.Analytics.API
{
    public class AnalyticsEvent
    {
        private readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        public AnalyticsEvent(string eventName)
        {
            EventName = eventName;
        }

        public static AnalyticsEvent Create(string eventName)
        {
            return new AnalyticsEvent(eventName);
        }

        public string EventName { get; }

        // The parameters in the order they were set (a key set again keeps its place and takes the new value).
        public IReadOnlyDictionary<string, object> Parameters => parameters;

        public AnalyticsEvent ST1(string value) { return Parameter("st1", value); }

        public AnalyticsEvent ST2(string value) { return Parameter("st2", value); }

        public AnalyticsEvent ST3(string value) { return Parameter("st3", value); }

        public AnalyticsEvent Value(object value) { return Parameter("value", value); }

        public AnalyticsEvent Parameter(string key, object value)
        {
            parameters[key] = value;
            return this;
        }
    }

    public static class HAnalytics
    {
        public const string LogVariable = "TANKMERGER_ANALYTICS_LOG";

        private static readonly object fileLock = new object();
        private static readonly JsonSerializerSettings jsonSettings = new JsonSerializerSettings
        {
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            Error = (sender, args) => args.ErrorContext.Handled = true,
        };

        private static bool? consent;

        public static void SetConsent(bool value) { consent = value; }

        internal static void ResetState() { consent = null; }

        public static string LogPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable(LogVariable);
                return string.IsNullOrEmpty(path) ? Path.Combine(Directory.GetCurrentDirectory(), "analytics.log") : path;
            }
        }

        public static void LogEvent(AnalyticsEvent analyticsEvent, params string[] serviceNames)
        {
            if (analyticsEvent == null)
            {
                return;
            }
            string line = analyticsEvent.EventName + " " + JsonConvert.SerializeObject(analyticsEvent.Parameters, jsonSettings);
            if (serviceNames != null && serviceNames.Length > 0)
            {
                line += " [" + string.Join(",", serviceNames) + "]";
            }
            lock (fileLock)
            {
                string path = Path.GetFullPath(LogPath);
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.AppendAllText(path, line + Environment.NewLine);
            }
        }
    }
}

namespace HUF.AnalyticsFirebase.API
{
    public static class HAnalyticsFirebase
    {
        public static bool IsInitialized { get; private set; }

        public static void Init() { IsInitialized = true; }

        internal static void ResetState() { IsInitialized = false; }
    }
}

namespace HUF.AnalyticsHBI.API
{
    public static class HAnalyticsHBI
    {
        private const string UserIdKey = "HUF_HBI_USER_ID";

        // The player's id: made once and kept in the player prefs.
        public static string UserId
        {
            get
            {
                string id = PlayerPrefs.GetString(UserIdKey, string.Empty);
                if (string.IsNullOrEmpty(id))
                {
                    id = Guid.NewGuid().ToString("N");
                    PlayerPrefs.SetString(UserIdKey, id);
                }
                return id;
            }
        }
    }
}
