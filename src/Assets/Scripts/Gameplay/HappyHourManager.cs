/*
 * Keeps the happy hour countdown running across app closes. It saves the seconds left and an epoch
 * timestamp to PlayerPrefs on quit, pause or loss of focus. On Awake, resume or regaining focus it
 * subtracts the elapsed time from the countdown. The happy hour seconds that passed offline build
 * up in a separate pref, which GameController reads to pay boosted offline income until
 * SetInactiveSecondsConsumed resets it. The multiplier and the ad-refill counts are derived from
 * the seconds left.
 */
using UnityEngine;

namespace TankMerger
{
    public class HappyHourManager : MonoBehaviour
    {
        private static HappyHourManager instance;
        private CountdownTimer countdownTimer;
        private const string SAVED_TIME_PREFS_KEY = "happy_hour_saved_time";
        private const string COUNTDOWN_TIME_PREFS_KEY = "happy_hour_saved_countdown_time";
        private const string UNCONSUMED_SECONDS_PREFS_KEY = "happy_hour_uncosumed_seconds";
    
        public static HappyHourManager GetInstance()
        {
            return instance;
        }
    
        void Awake()
        {
            instance = this;
            countdownTimer = GetComponent<CountdownTimer>();
            CalculateOfflineTime();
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
                return;
            }
            CalculateOfflineTime();
        }
    
    
    
        private void ScheduleHappyHourNotification()
        {
            SuperSushiMergeGameplayConfig gameplayConfig = GameController.GetInstance().GetGameplayConfig();
            int happyHourTimeLeft = countdownTimer.GetSecondsLeft() -  gameplayConfig.happyHourEndAdvanceNotification;

            if (TutorialManager.GetInstance().IsTutorialCompleted() && happyHourTimeLeft > 0)
            {
                NotificationController.CancelAll();
                bool emojisSupported = NotificationController.AreEmojisSupported();
                string title = emojisSupported ? 
                    gameplayConfig.happyHourNotificationTitle : gameplayConfig.happyHourNotificationTitleWithoutEmojis;

                string body = emojisSupported ? 
                    gameplayConfig.happyHourNotificationBody : gameplayConfig.happyHourNotificationBodyWithoutEmojis;
            }
        }
    
        void OnApplicationFocus(bool hasFocus)
        {
            if (hasFocus)
            {
                CalculateOfflineTime();
            }
            else
            {
                SaveCurrentTime();
            }
        }
        
        public void AddSeconds()
        {
            AddSeconds(EconomyManager.GetInstance().GetHappyHourTime());
        }
        
        public void AddSeconds(int value)
        {
            int totalSeconds = countdownTimer.GetSecondsLeft() + value;
            countdownTimer.SetSecondsLeft(totalSeconds);
        }
        
        public int GetSecondsLeft()
        {
            return countdownTimer.GetSecondsLeft();
        }

        public void MaxOutSeconds()
        {
            int happyHourMaxSeconds = EconomyManager.GetInstance().GetHappyHourTime() * EconomyManager.GetInstance().GetHappyHourMaxAds();
            countdownTimer.SetSecondsLeft(happyHourMaxSeconds);
        }

        public string GetFormattedTimeLeft()
        {
            return countdownTimer.GetFormattedTime();
        }

        public bool IsActive()
        {
            return countdownTimer.IsActive();
        }
    
        /// <summary>
        /// Returns a plain 1 when inactive, so GameController's additive sum gains nothing from it.
        /// </summary>
        public float GetCurrentMultiplier()
        {
            if (IsActive())
            {
                return EconomyManager.GetInstance().GetHappyHourMultiplierForTime(countdownTimer.GetSecondsLeft());
            }
            return 1f;
        }

        void SaveCurrentTime()
        {
            PlayerPrefs.SetInt(COUNTDOWN_TIME_PREFS_KEY, countdownTimer.GetSecondsLeft());
            PlayerPrefs.SetInt(SAVED_TIME_PREFS_KEY, Utils.GetEpochTime());
        }

        /// <summary>
        /// Example: 600 saved seconds and 250 seconds offline leave 350 and add 250 unconsumed
        /// seconds; 900 seconds offline leave 0 and add 600. With no saved timestamp, the offline
        /// time is 0. Saving at the end stops a second call, as when focus and pause both fire,
        /// from counting the same time again.
        /// </summary>
        private void CalculateOfflineTime()
        {
            int countdownSeconds = PlayerPrefs.GetInt(COUNTDOWN_TIME_PREFS_KEY, 0);
            int timeOffline = Utils.GetEpochTime() - PlayerPrefs.GetInt(SAVED_TIME_PREFS_KEY, Utils.GetEpochTime());

            int happyHourSecondsConsumed = 0;

            if (timeOffline < countdownSeconds)
            {
                happyHourSecondsConsumed = timeOffline;
                countdownTimer.SetSecondsLeft(countdownSeconds - timeOffline);
            }
            else
            {
                happyHourSecondsConsumed = countdownSeconds;
                countdownTimer.SetSecondsLeft(0);
            }
            
            AddUnconsumedSeconds(happyHourSecondsConsumed);
            
            SaveCurrentTime();
        }

        public void SetInactiveSecondsConsumed()
        {
            PlayerPrefs.SetInt(UNCONSUMED_SECONDS_PREFS_KEY, 0);
        }
        
        public int GetUnconsumedSeconds()
        {
            return PlayerPrefs.GetInt(UNCONSUMED_SECONDS_PREFS_KEY,0);
        }

        private void AddUnconsumedSeconds(int seconds)
        {
            int unconsumedSeconds = GetUnconsumedSeconds();
            unconsumedSeconds += seconds;
            PlayerPrefs.SetInt(UNCONSUMED_SECONDS_PREFS_KEY, unconsumedSeconds);
        }

        /// <summary>
        /// Rounds up, so any partial refill counts as a whole. Example: 130 seconds left with a
        /// 60-second refill gives 3.
        /// </summary>
        public int GetActiveAdsNum()
        {
            int happyHourTimeLeft = GetSecondsLeft();
            int happyHourTimeBetweenRefills = EconomyManager.GetInstance().GetHappyHourTime();

            return Mathf.CeilToInt(happyHourTimeLeft / (float) happyHourTimeBetweenRefills);
        }

        public bool IsMaxedOut()
        {
            return GetActiveAdsNum() >= EconomyManager.GetInstance().GetHappyHourMaxAds();
        }
    }
}
