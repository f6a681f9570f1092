/*
 * When the popup is enabled, it waits 1.5 seconds, then shows an interstitial ad and stores the
 * start time in PlayerPrefs. It then swaps itself for the "middle" intermission popup. When the ad
 * finishes, the reward popup is shown only if more than timeRequiredToReward time units have
 * passed since the stored start. Otherwise the game timers are unpaused at once.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

namespace TankMerger.Popups
{
    public class PopupIntermissionsIntro : Popup
    {
        /// <summary>
        /// Compared with a strict greater-than, in the units that Utils.GetEpochTime returns.
        /// </summary>
        private const int timeRequiredToReward = 5;
        private const string AD_START_TIME_PREFS_KEY = "last_remembered_time";

        private void OnEnable()
        {
            base.OnEnable();
            StartCoroutine(ShowInterstitialAfterDelay());
        }

        private IEnumerator ShowInterstitialAfterDelay()
        {
            float timeToWait = 1.5f;
            yield return new WaitForSeconds(timeToWait);
            AdManager.GetInstance().ShowInterstitialWithReward(InterstitialFinishCallback);
            // Saves the start time so that InterstitialFinishCallback can measure how long the ad
            // ran.
            SaveAdStartTime();

            PopupsManager.GetInstance().ShowPopup(PopupsManager.Type.PopupIntermissionsMiddle);
            PopupsManager.GetInstance().HidePopup(this);
        }

        private static void SaveAdStartTime()
        {
            PlayerPrefs.SetInt(AD_START_TIME_PREFS_KEY, Utils.GetEpochTime());
        }

        private void InterstitialFinishCallback()
        {
            var adEndTime = Utils.GetEpochTime();
            var adStartTime = GetAdStartTime();

            // Example: start 100 and end 106 give 6 > 5, so a reward is given. An end of 105 gives
            // no reward.
            bool enoughTimePassed = adEndTime - adStartTime > timeRequiredToReward;
            if (enoughTimePassed)
            {
                // On this path the timers stay paused; PopupIntermissionsReward.OnClick unpauses
                // them after the reward is claimed.
                PopupsManager.GetInstance().ShowPopup(PopupsManager.Type.PopupIntermissionsReward);
            }
            else
            {
                GameController.GetInstance().SetAllTimersPaused(false);
            }

            // The middle popup is hidden on both paths, so it never outlives the ad.
            Popup middle = PopupsManager.GetInstance().GetPopup(PopupsManager.Type.PopupIntermissionsMiddle);
            PopupsManager.GetInstance().HidePopup(middle);

        }

        private int GetAdStartTime()
        {
            // If no start time was stored, the current time is used, so the elapsed time is 0 and
            // no reward is given.
            return PlayerPrefs.GetInt(AD_START_TIME_PREFS_KEY, Utils.GetEpochTime());
        }
    }
}
