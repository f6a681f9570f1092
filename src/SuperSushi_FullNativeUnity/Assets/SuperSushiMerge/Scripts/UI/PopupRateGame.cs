/*
 * Rating prompt whose buttons are wired in Awake; opening plays a sound and logs analytics. Rating
 * opens the store listing for the app identifier, marks the game rated and hides the popup.
 * Closing logs a not-yet event and hides it without marking the game rated.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TankMerger
{
    public class PopupRateGame : Popup
    {
        /// <summary>
        /// Format strings whose {0} is filled with Application.identifier.
        /// </summary>
        private const string AndroidRatingURI = "http://play.google.com/store/apps/details?id={0}";
        private const string iOSRatingURI = "itms://itunes.apple.com/us/app/apple-store/{0}?mt=8";

        [SerializeField]
        private Button rateGameButton;
        [SerializeField]
        private Button closeButton;

        private void OnEnable()
        {
            base.OnEnable();
            AudioManager.GetInstance().PlaySound(AudioManager.Sfx.SushiPopup);
            AnalyticsManager.LogRaterEvent(AnalyticsManager.RateEvent.RateWindowOpened);
        }

        private void Awake()
        {
            rateGameButton.onClick.AddListener(OnClickRateGame);
            closeButton.onClick.AddListener(CloseWindow);
        }

        private void CloseWindow()
        {
            AnalyticsManager.LogRaterEvent(AnalyticsManager.RateEvent.NotYet);
            PopupsManager.GetInstance().HidePopup(this);
        }

        /// <summary>
        /// The game is marked rated right after the store page opens, whether or not a rating is
        /// actually submitted.
        /// </summary>
        private void OnClickRateGame()
        {
            ShowNativeRateWindow();
            MarkGameRated();
            PopupsManager.GetInstance().HidePopup(this);
            AnalyticsManager.LogRaterEvent(AnalyticsManager.RateEvent.Thumbsup);
        }

        private void MarkGameRated()
        {
            RateGameManager.MarkGameRated();
        }

        private static void ShowNativeRateWindow()
        {
            Application.OpenURL(string.Format(AndroidRatingURI, Application.identifier));
        }
    }
}
