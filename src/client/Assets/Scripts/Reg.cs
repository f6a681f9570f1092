/*
 * Holds shared game constants, PlayerPrefs key names and two static upgrade values, plus thin
 * helpers that read, add to and reset integer PlayerPrefs entries.
 */
using UnityEngine;

namespace TankMerger
{
    public class Reg : MonoBehaviour
    {
        // PUBLIC FIELDS ////////////////////////////////////////////////////////////

        public const float GAME_BOARD_ANGLE = 33;
        public const float BOX_SPAWN_DELAY = 0.3f;
        /// <summary>
        /// Sets the size of every per-slot array in SaveData.
        /// </summary>
        public const int MAX_SUSHI_TIERS = 100;

        public const string PREFS_KEY_FIRST_RUN_TIME = "ssm_first_run_time";
        public const string PREFS_KEY_SESSIONS_COUNT = "ssm_sessions_count";
        public const string PREFS_KEY_TOTAL_PLAY_TIME = "ssm_total_play_time";
        public const string PREFS_KEY_NEW_SHOP_ITEM_UNLOCKED = "ssm_new_shop_item_index";

        public static bool upgradeDoubleIncome;
        public static int upgradeBoxesLevel;

        public static void SaveTotalPlayTime(int timeSinceStartup)
        {
            // Adds to the stored total instead of replacing it, so passing the same span twice
            // counts it twice.
            PlayerPrefs.SetInt(PREFS_KEY_TOTAL_PLAY_TIME, GetTotalPlayTime() + timeSinceStartup);
        }

        public static int GetTotalPlayTime()
        {
            return PlayerPrefs.GetInt(PREFS_KEY_TOTAL_PLAY_TIME, 0);
        }

        public static int GetPrefsValue(string prefsKey, int defaultValue = 0)
        {
            return PlayerPrefs.GetInt(prefsKey, defaultValue);
        }

        public static void AddToPrefsValue(string prefsKey, int value = 1)
        {
            // A missing key reads as 0, so the first call with value 1 stores 1.
            int prefsValue = GetPrefsValue(prefsKey);
            
            PlayerPrefs.SetInt(prefsKey, prefsValue + value);
        }

        public static void ResetPrefsValue(string prefsKey)
        {
            // Writes 0 rather than deleting the key; none of these helpers call PlayerPrefs.Save.
            PlayerPrefs.SetInt(prefsKey, 0);
        }
    }
}
