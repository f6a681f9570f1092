/*
 * Shows a popup that asks the player to update the game. Its button opens the Android store page
 * for this app's identifier, and Setup hides the close button when the update is forced.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TankMerger
{
    public class PopupUpdateGame : Popup
    {
        private const string AndroidURI = "http://play.google.com/store/apps/details?id={0}";

        [SerializeField] private Button updateGameButton;
        [SerializeField] private Button closeButton;

        private void OnEnable()
        {
            base.OnEnable();
            AudioManager.GetInstance().PlaySound(AudioManager.Sfx.SushiPopup);
        }

        private void Awake()
        {
            // The listeners are added once in Awake, so enabling the popup again does not add
            // duplicates.
            updateGameButton.onClick.AddListener(OnClickUpdateGame);
            closeButton.onClick.AddListener(CloseWindow);
        }

        private void CloseWindow() {
            PopupsManager.GetInstance().HidePopup(this);
        }

        private void OnClickUpdateGame()
        {
            ShowNativeStoreWindow();
        }

        private static void ShowNativeStoreWindow()
        {
            // The store page address is built by putting the application identifier into the
            // format string.
            Application.OpenURL(string.Format(AndroidURI, Application.identifier));
        }

        internal void Setup(bool forceUpdate) {
            // On a forced update the close button is hidden, which leaves the store button as the
            // only control.
            closeButton.gameObject.SetActive(!forceUpdate);
        }
    }

}
