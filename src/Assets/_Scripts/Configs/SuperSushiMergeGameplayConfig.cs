/*
 * Config asset of gameplay tuning values, notification texts and feature switches, all public
 * fields edited in the Unity inspector; the nested class holds one notification's texts together
 * with the notification id they belong to.
 */
using HUF.Utils.Configs.API;
using System;
using UnityEngine;


namespace TankMerger
{
    [Serializable]
    [CreateAssetMenu(fileName = "SuperSushiMergeGameplayConfig.asset", menuName = "Dorrania/Config/SuperSushiMergeGameplayConfig")]
    public class SuperSushiMergeGameplayConfig : AbstractConfig
    {
        [Header("Meaningful Numbers")]
        public float conveyorBeltSpeed;

        [Header("Notifications")]
        public bool notificationsEnabled;
        /// <summary>
        /// Each entry names its own notification id and carries plain and emoji variants of both
        /// the title and the body.
        /// </summary>
        public NotificationDescription[] notifications;
        public string happyHourNotificationTitle;
        public string happyHourNotificationBody;
        /// <summary>
        /// Emoji-free happy hour texts sit beside the defaults, matching the plain and emoji split
        /// used in NotificationDescription.
        /// </summary>
        public string happyHourNotificationTitleWithoutEmojis;
        public string happyHourNotificationBodyWithoutEmojis;
        public int happyHourEndAdvanceNotification;

        [Header("Other texts")]
        public string getButtonsPrefix;
        [Header("Box generator")]
        public bool tapOnceToGenerateBox;
        public int tapsToGenerateBox;

        [Header("Features")]
        public bool intermissionsEnabled;
        public bool outsideClickOrSwipeDisablesPopups;
        public float minimumSwipeVelocityThreshold;
        public bool almostAnyClickDisablesPopups;
        public bool tapAnywhereEnabled;
        public bool moodsEnabled;
        public bool enemiesEnabled;

        [Serializable]
        public class NotificationDescription
        {
            public NotificationController.Notification notificationId;
            public string title;
            public string titleWithEmojis;
            public string body;
            public string bodyWithEmojis;
        }
    }
}
