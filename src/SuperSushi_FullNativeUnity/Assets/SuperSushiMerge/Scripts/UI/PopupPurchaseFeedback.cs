/*
 * Purchase result popup that plays the popup sound when enabled; ShowFeedback activates the
 * success object or the failure object, never both.
 */
using UnityEngine;

namespace TankMerger
{
    public class PopupPurchaseFeedback : Popup
    {
        [SerializeField]
        private GameObject purchaseSuccessful;
        [SerializeField]
        private GameObject purchaseFailed;

        private void Awake()
        {
        }

        private void OnEnable()
        {
            base.OnEnable();
            AudioManager.GetInstance().PlaySound(AudioManager.Sfx.SushiPopup);
        }

        public void ShowFeedback(bool isSuccessful)
        {
            purchaseSuccessful.SetActive(isSuccessful);
            purchaseFailed.SetActive(!isSuccessful);
        }
    }
}
