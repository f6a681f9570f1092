/*
 * Wraps the UTNotifications manager for local notifications, with a user setting stored in player
 * prefs. The static constructor initializes the manager before any member is first used. Schedule
 * passes a request on only when both the gameplay config flag and the stored setting allow it, so
 * turning off either one silently drops new notifications. AreEmojisSupported compares the Android
 * SDK level against a fixed threshold.
 */
using HUF.Utils.PlayerPrefs;
using UnityEngine;
using UTNotifications;

namespace TankMerger
{
    public static class NotificationController
    {
        public const string NOTIFICATIONS_PLAYER_PREF = "notifications_enabled";
        /// <summary>
        /// Set once in the static constructor. Devices below this SDK level are reported as lacking
        /// emoji support.
        /// </summary>
        private static readonly int androidEmojisMinimumSdkLevel;


        public enum Notification
        {
            PassiveIncomeLimitReached,
            PlayerInactive24h,
            PlayerInactive72h,
            PlayerInactive168h,
        }


        /// <summary>
        /// Runs once, before the first use of any member of the class. The result of Initialize is
        /// only logged; nothing else checks it.
        /// </summary>
        static NotificationController()
        {
            androidEmojisMinimumSdkLevel = 23;
            bool initialized = Manager.Instance.Initialize(false);
            Debug.LogWarning("UT notifications initialized successfully: " + initialized);
        }

        public static void CancelAll()
        {
            Manager.Instance.CancelAllNotifications();
        }

        public static void Schedule(int secondsDelay, string notificationTitle, string notificationText, int id)
        {
            // Both gates must pass: the remote gameplay config switch and the player's own
            // setting. Either one being false returns without scheduling anything.
            if (!GameController.GetInstance().GetGameplayConfig().notificationsEnabled || !AreNotificationsEnabledInSettings())
                return;

            Manager.Instance.ScheduleNotification(secondsDelay, notificationTitle, notificationText, id);
        }

        public static bool AreNotificationsEnabledInSettings()
        {
            // A player who never touched the setting has no stored value, so the default of true
            // applies and notifications are on.
            return HPlayerPrefs.GetBool(NOTIFICATIONS_PLAYER_PREF, true);
        }

        public static void SetNotificationsEnabled(bool value)
        {
            HPlayerPrefs.SetBool(NOTIFICATIONS_PLAYER_PREF, value);
        }

        internal static bool AreEmojisSupported()
        {
            // With the threshold 23, SDK level 22 returns false and level 23 returns true.
            if (Utils.GetAndroidSdkLevel() < androidEmojisMinimumSdkLevel)
                return false;
            return true;
        }
    }
}
