/*
 * Compares the running app version with the minimum and latest versions from remote config, and
 * asks PopupsManager to show an update popup when needed. The constructor checks once and
 * subscribes to config changes, so each change runs the check again. Versions are parsed into
 * major, minor and bugfix numbers and compared field by field.
 */
using HUF.Utils.Configs.API;
using UnityEngine;

namespace TankMerger
{
    public class AppVersionUpdateTracker
    {
        /// <summary>
        /// Result of the last check, read by IsMinimumVersion().
        /// </summary>
        private bool minimumVersionSatisfied;

        /// <summary>
        /// Parsed once from Application.version when the tracker is created.
        /// </summary>
        private AppVersion currentVersion = new AppVersion(Application.version);

        public AppVersionUpdateTracker()
        {
            ValidateAppVersion();
            HConfigs.GetConfig<AppVersionConfig>().OnChanged += OnConfigChanged;
        }

        ~AppVersionUpdateTracker()
        {
            HConfigs.GetConfig<AppVersionConfig>().OnChanged -= OnConfigChanged;
        }

        private void OnConfigChanged(AbstractConfig config)
        {
            ValidateAppVersion();
        }

        /// <summary>
        /// If the minimum is met, the flag is set and the latest version is checked for an optional
        /// popup. Otherwise the flag is cleared, a forced popup is shown, and the latest version is
        /// not checked. Each call can show a popup again.
        /// </summary>
        public void ValidateAppVersion()
        {
            var config = HConfigs.GetConfig<AppVersionConfig>();
            if (IsMinimumVersion(config))
            {
                minimumVersionSatisfied = true;
                ValidateLatestAppVersion(config);
                return;
            }
            Debug.LogError("Update necessary! Current version: " + currentVersion + " Minimum version: " + config.minimumRequiredVersion);
            minimumVersionSatisfied = false;
            PopupsManager.GetInstance().ShowPopupUpdateGame(forceUpdate: true);
        }

        /// <summary>
        /// Shows the optional popup only when the running version is below the configured latest
        /// version.
        /// </summary>
        private void ValidateLatestAppVersion(AppVersionConfig config)
        {
            if (IsLatestVersion(config)) return;
            Debug.LogWarning("Update is available. Current version: " + currentVersion + " Latest version: " + config.latestVersion);
            PopupsManager.GetInstance().ShowPopupUpdateGame(forceUpdate: false);
        }

        public bool IsMinimumVersion() => minimumVersionSatisfied;

        private bool IsLatestVersion(AppVersionConfig config)
        {
            var configVersion = new AppVersion(config.latestVersion);
            return currentVersion >= configVersion;
        }

        private bool IsMinimumVersion(AppVersionConfig config)
        {
            var configVersion = new AppVersion(config.minimumRequiredVersion);
            return currentVersion >= configVersion;
        }

        private class AppVersion
        {
            private int major;
            private int minor;
            private int bugfix;

            public AppVersion(string version)
            {
                // Missing parts and parts that fail to parse stay 0: "1.2" gives 1.2.0, "1.2.3b"
                // gives 1.2.0, and any fourth part is ignored.
                var values = version.Split('.');
                if (values.Length > 0)
                {
                    int.TryParse(values[0], out major);
                }
                if (values.Length > 1)
                {
                    int.TryParse(values[1], out minor);
                }
                if (values.Length > 2)
                {
                    int.TryParse(values[2], out bugfix);
                }
            }

            public override string ToString() => $"{major}.{minor}.{bugfix}";

            public override bool Equals(object obj)
            {
                var version = obj as AppVersion;
                // The cast to object avoids the overloaded == operator, which reads the fields of
                // both sides.
                return (object)version != null &&
                       major == version.major &&
                       minor == version.minor &&
                       bugfix == version.bugfix;
            }

            public override int GetHashCode()
            {
                // Combines the same three fields that Equals compares, so equal versions get equal
                // hashes.
                var hashCode = 1479532360;
                hashCode = hashCode * -1521134295 + major.GetHashCode();
                hashCode = hashCode * -1521134295 + minor.GetHashCode();
                hashCode = hashCode * -1521134295 + bugfix.GetHashCode();
                return hashCode;
            }

            public static bool operator ==(AppVersion left, AppVersion right) => left.major == right.major && left.minor == right.minor && left.bugfix == right.bugfix;
            public static bool operator !=(AppVersion left, AppVersion right) => !(left == right);
            /// <summary>
            /// Compares major, then minor, then bugfix as numbers, so 1.10.0 is greater than 1.9.5.
            /// </summary>
            public static bool operator >(AppVersion left, AppVersion right)
            {
                if (left.major > right.major)
                {
                    return true;
                }
                else if (left.major == right.major && left.minor > right.minor)
                {
                    return true;
                }
                else if (left.major == right.major && left.minor == right.minor && left.bugfix > right.bugfix)
                {
                    return true;
                }

                return false;
            }
            /// <summary>
            /// Built from == and &gt;: less than means neither equal nor greater, so 2.0.1 &lt;
            /// 2.1.0.
            /// </summary>
            public static bool operator <(AppVersion left, AppVersion right) => left != right && !(left > right);
            public static bool operator <=(AppVersion left, AppVersion right) => left == right || left < right;
            public static bool operator >=(AppVersion left, AppVersion right) => left == right || left > right;
        }
    }
}
