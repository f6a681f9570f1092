/*
 * Base for popups. While enabled, a tap on the optional background button closes the popup through
 * PopupsManager. The listener is added on enable and removed on disable, so it does not pile up
 * across show and hide cycles. Disabling also hides the background button.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TankMerger
{
    public class Popup : MonoBehaviour
    {
        [SerializeField]
        private Image swipingFrame;

        [SerializeField]
        private Button touchBackground;

        /// <summary>
        /// False by default. Subclasses set it if they contain a vertical scroll area.
        /// </summary>
        protected bool hasVerticalScrollingArea = false;

        /// <summary>
        /// Derived popups that declare their own OnEnable must call base.OnEnable, or the
        /// background tap is never wired up.
        /// </summary>
        protected void OnEnable()
        {
            if (touchBackground != null)
                touchBackground.onClick.AddListener(ClosePopup);
        }

        private void ClosePopup()
        {
            PopupsManager.GetInstance().HidePopup(this);
        }

        protected void OnDisable()
        {
            if (touchBackground != null)
            {
                touchBackground.onClick.RemoveListener(ClosePopup);
                // The background is hidden when the popup disables. Activating it again is left to
                // other code, which can reach it through GetTouchBackground.
                touchBackground.gameObject.SetActive(false);
            }
        }

        public GameObject GetSwipingFrame()
        {
            return swipingFrame.gameObject;
        }
        public bool HasVerticalScrollingArea()
        {
            return hasVerticalScrollingArea;
        }

        internal Button GetTouchBackground()
        {
            return touchBackground;
        }
    }
}
