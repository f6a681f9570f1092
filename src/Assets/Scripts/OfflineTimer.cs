/*
 * Measures time spent away from the app. Quitting, pausing or losing focus stores the current
 * epoch second in PlayerPrefs, and starting, resuming or regaining focus invokes
 * onOfflineTimeLogged with the seconds since then. A consumed flag in PlayerPrefs gates both
 * sides: a stamp is saved only when the last one was consumed, and the event fires only while it
 * is not. After the first save, later saves keep the earliest stamp until SetTimeConsumed is
 * called. Pause and focus changes are also passed to GameController.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace TankMerger
{
    public class OfflineTimer : MonoBehaviour
    {

        [Serializable]
        public class OfflineTimeLoggedEvent : UnityEvent<int> { }

        private const string REMEMBERED_TIME_PREFS_KEY = "last_remembered_time";
        private const string OFFLINE_TIME_CONSUMED_PREFS_KEY = "offline_time_consumed";
        public OfflineTimeLoggedEvent onOfflineTimeLogged;

        private void Start()
        {
            LoadCurrentTimeAndFireEvents();
        }

        private void OnApplicationQuit()
        {
            SaveCurrentTime();
        }

        private void OnApplicationPause(bool pauseStatus)
        {
            if (pauseStatus)
            {
                SaveCurrentTime();
            }
            else
            {
                LoadCurrentTimeAndFireEvents();
            }
            Debug.LogWarning("Application is paused: " + pauseStatus);
            GameController.GetInstance().HandleInactiveState(!pauseStatus);
        }

        private void OnApplicationFocus(bool hasFocus)
        {
            if (hasFocus)
            {
                LoadCurrentTimeAndFireEvents();
            }
            else
            {
                SaveCurrentTime();
            }
            GameController.GetInstance().HandleInactiveState(hasFocus);
        }

        public static bool IsTimeConsumed()
        {
            return PlayerPrefs.GetInt(OFFLINE_TIME_CONSUMED_PREFS_KEY, 1) == 1;//true by default to avoid loading at first launch
        }

        public static void SetTimeConsumed(bool value = true)
        {
            PlayerPrefs.SetInt(OFFLINE_TIME_CONSUMED_PREFS_KEY, value ? 1 : 0);
        }

        private void SaveCurrentTime()
        {
            if (IsTimeConsumed())
            {
                PlayerPrefs.SetInt(REMEMBERED_TIME_PREFS_KEY, Utils.GetEpochTime());
                // Marking it unconsumed lets the next load report from this stamp and stops later
                // saves from moving it.
                SetTimeConsumed(false);
            }
        }

        private void LoadCurrentTimeAndFireEvents()
        {
            if (IsTimeConsumed())
                return;

            // A missing stamp falls back to now, so the event gets 0.
            int rememberedTime = PlayerPrefs.GetInt(REMEMBERED_TIME_PREFS_KEY, Utils.GetEpochTime());
            // The flag is left unconsumed here, so each return fires again with a longer gap until
            // SetTimeConsumed runs.
            onOfflineTimeLogged.Invoke(Utils.GetEpochTime() - rememberedTime);
        }
    }
}
