/*
 * Turns presses on a full-screen area into clicks on the ButtonSushi found in Start, but only once
 * the tutorial is complete, and hides tutorial hints on each accepted press. It tracks one pointer
 * at a time: a press is ignored while another is held, and only the matching release frees it. The
 * object hides under full-screen popups and reappears only if the gameplay config enables
 * tap-anywhere.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace TankMerger
{
    public class TapAnywhereController : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        private ButtonSushi buttonSushi;
        private PointerEventData pointerData;

        void Start()
        {
            PopupsManager.OnFullScreenPopupShown += HideBackgroundElements;
            PopupsManager.OnFullScreenPopupHidden += ShowBackgroundElements;

            if (!GameController.GetInstance().GetGameplayConfig().tapAnywhereEnabled)
            {
                // Start still subscribes and looks up the button before this, so the popup events
                // can later show the object again.
                gameObject.SetActive(false);
            }

            buttonSushi = Utils.FindObjectOfTypeAll<ButtonSushi>();
        }

        private void OnDestroy()
        {
            PopupsManager.OnFullScreenPopupShown -= HideBackgroundElements;
            PopupsManager.OnFullScreenPopupHidden -= ShowBackgroundElements;
        }

        private void HideBackgroundElements()
        {
            gameObject.SetActive(false);
        }

        private void ShowBackgroundElements()
        {
            gameObject.SetActive(GameController.GetInstance().GetGameplayConfig().tapAnywhereEnabled);
        }

        public void OnPointerDown(PointerEventData pointerEventData)
        {
            if (pointerData == null && TutorialManager.GetInstance().IsTutorialCompleted())
            {
                pointerData = pointerEventData;
                buttonSushi.AddClick();
                TutorialManager.GetInstance().HideAllHints();
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            // Compared by reference, so only the event object stored on the accepted press clears
            // the lock.
            if (eventData == pointerData)
            {
                pointerData = null;
            }
        }
    }
}
