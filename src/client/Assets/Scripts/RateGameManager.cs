/*
 * Shows the rate-game popup on selected party activations, using a persistent activation counter
 * in PlayerPrefs that also serves as the rated flag: storing -1 stops both the popup and further
 * counting.
 */
using System.Linq;
using UnityEngine;

namespace TankMerger
{
    public static class RateGameManager
    {
        private const string PREFS_KEY_PARTY_ACTIVATION_COUNT = "party_activation_count";
        private const int GameAlreadyRated = -1;

        private static readonly int[] DisplayRateGameOnPartyActivations = new int[] { 1, 4, 11, 25, 40 };

        #region Public Methods

        /// <summary>
        /// The count is checked before it is incremented, so the popup appears when the stored
        /// count is 1, 4, 11, 25 or 40. The first call reads 0 and stores 1; the second reads 1 and
        /// shows the popup.
        /// </summary>
        public static void RateGame()
        {
            if (ShouldRateGame())
            {
                DisplayRateGamePopup();
            }

            IncrementPartyActivationsCount();
        }

        #endregion

        #region Private Methods
        
        private static void IncrementPartyActivationsCount()
        {
            int lastActivationCount = GetPartyActivationCount();
            // Once the game is marked rated, the -1 sentinel is kept rather than counted up to 0.
            if (GameAlreadyRated == lastActivationCount)
            {
                return;
            }
            PlayerPrefs.SetInt(PREFS_KEY_PARTY_ACTIVATION_COUNT, lastActivationCount + 1);
            PlayerPrefs.Save();
        }

        private static void DisplayRateGamePopup()
        {
            PopupsManager.GetInstance().ShowPopup(PopupsManager.Type.RateGame);
            AudioManager.GetInstance().PlaySound(AudioManager.Sfx.SushiPopup);
        }

        private static bool ShouldRateGame()
        {
            int partyActivations = GetPartyActivationCount();

            if (GameAlreadyRated == partyActivations)
            {
                return false;
            }

            return DisplayRateGameOnPartyActivations.Contains(partyActivations);
        }

        private static int GetPartyActivationCount()
        {
            return PlayerPrefs.GetInt(PREFS_KEY_PARTY_ACTIVATION_COUNT, 0);
        }

        public static void MarkGameRated()
        {
            // This overwrites the counter itself, so no separate rated key exists.
            PlayerPrefs.SetInt(PREFS_KEY_PARTY_ACTIVATION_COUNT, GameAlreadyRated);
        }

        #endregion
    }
}
