/*
 * Keeps a cooldown as one epoch-seconds timestamp in PlayerPrefs under prefsKeyLastTime, so it
 * outlasts a restart. Each call derives the seconds left as that timestamp plus delayBetweenUses
 * minus now, clamped at zero. SetSecondsLeft and AddSeconds rewrite the timestamp rather than a
 * counter. Pause freezes the remaining seconds in memory, and Resume writes back the larger of the
 * frozen and live values. Start logs an error when another instance shares the key, since both
 * would read and write one timestamp.
 */
using UnityEngine;

namespace TankMerger
{
    public class CountdownTimer : MonoBehaviour
    {
        public string prefsKeyLastTime = "countdown_timer_last_time";
        public int delayBetweenUses = 120; // s
        public bool pausable = true;
        bool isPaused = false;

        private int remainingTime = 0;

        void Start()
        {
            var countdownTimers = Utils.FindObjectsOfTypeAll<CountdownTimer>();
            for (int i = 0; i < countdownTimers.Count; i++)
            {
                var current = countdownTimers[i];

                if (current == this)
                    continue;

                if (current.prefsKeyLastTime == prefsKeyLastTime)
                {
                    string path = (transform.parent != null ? transform.parent.name : "") + "/" + gameObject.name;
                    string otherPath = (current.transform.parent != null ? current.transform.parent.name : "") + "/" + current.gameObject.name;
                    Debug.LogError("There are at least two CountdownTimers using the same prefs key. (" + path + " and " + otherPath + ")");
                }
            }
        }

        public void ResetTimer()
        {
            PlayerPrefs.SetInt(prefsKeyLastTime, Utils.GetEpochTime());
        }

        private int GetSavedTime()
        {
            return PlayerPrefs.GetInt(prefsKeyLastTime, 0);
        }

        public int GetSecondsLeft()
        {
            if (isPaused)
            {
                if (remainingTime <= 0)
                    return 0;
                return remainingTime;
            }

            // E.g. saved 1000, delay 120 and now 1050 give 70. With no saved key the default 0
            // makes this negative, so the timer reads as expired.
            int left = GetSavedTime() + delayBetweenUses - Utils.GetEpochTime();

            if (left < 0)
                return 0;

            return left;
        }

        public bool IsActive()
        {
            // A paused timer is never active, even with time left.
            return !isPaused && GetSecondsLeft() > 0;
        }

        public void SetSecondsLeft(int seconds)
        {
            // Back-dates the stamp so the formula in GetSecondsLeft yields seconds: with delay
            // 120, seconds 30 and now 5000 it stores 4910.
            PlayerPrefs.SetInt(prefsKeyLastTime, Utils.GetEpochTime() - (delayBetweenUses - seconds));
        }

        public void AddSeconds(int seconds)
        {
            // Works from the clamped value, so adding to an expired timer counts from zero.
            SetSecondsLeft(GetSecondsLeft() + seconds);
        }

        public void Pause()
        {
            if (!pausable)
                return;

            remainingTime = GetSecondsLeft();
            isPaused = true;
        }

        public void Resume()
        {
            if (!isPaused || !pausable)
                return;

            isPaused = false;

            int currentTimeLeft = GetSecondsLeft();
            // Taking the larger value gives back the time that ran out on the live stamp during
            // the pause, while time added during the pause is kept.
            SetSecondsLeft(remainingTime > currentTimeLeft ? remainingTime : currentTimeLeft);

            remainingTime = 0;
        }

        public string GetFormattedTime(bool showHours = true)
        {
            return Utils.FormatTime(GetSecondsLeft(), showHours);
        }

    }
}
