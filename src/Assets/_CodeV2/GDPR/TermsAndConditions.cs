/*
 * Controls the GDPR consent screen. On Start it shows the consent elements, hides the close button
 * and scroll view, and sets the scroll height. It then resets the "more info" toggle and loads the
 * personalized-ads toggle from stored prefs. Accepting stores GDPR consent, unloads the GDPR scene
 * and loads the Init scene additively. The ads toggle only writes its pref;
 * Initializer.GiveConsentsToServices later reads that pref and passes it to the ads SDK.
 */
using System.Collections.Generic;
using TankMerger.Initialization;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace TankMerger.GDPR
{
    public class TermsAndConditions : MonoBehaviour
    {
        /// <summary>
        /// Absolute height given to the scroll RectTransform in Start.
        /// </summary>
        private const float GDPR_SCROLL_BAR_HEIGHT = 320f;
        
        [SerializeField] private List<GameObject> gdprElements;
        [SerializeField] private Button closeButton;
        [SerializeField] private RectTransform scroll;

        [SerializeField] private Button moreInfoButton;
        [SerializeField] private RectTransform moreInfoView;
        [SerializeField] private Toggle adsConsentToggle;

        private TextMeshProUGUI moreInfoText;
        private bool moreInfoShown;
        private const string MORE_INFO_TEXT = "I WANT MORE INFO";
        private const string LESS_INFO_TEXT = "I WANT LESS INFO";

        private void Start()
        {
            this.ToggleGdprElements(true);
            closeButton.gameObject.SetActive(false);
            scroll.gameObject.SetActive(false);
            this.ResizeScrollBar(GDPR_SCROLL_BAR_HEIGHT);

            InitMoreInfoButton();
        }

        private void ResizeScrollBar(float heightDelta)
        {
            var newSize = this.scroll.sizeDelta;
            // Replaces the height outright rather than adding to it; the width is kept unchanged.
            newSize.y = heightDelta;
            this.scroll.sizeDelta = newSize;
        }

        private void ToggleGdprElements(bool value)
        {
            foreach (var gdprElement in this.gdprElements)
            {
                gdprElement.SetActive(value);
            }
        }

        public void AcceptTermsAndConditions()
        {
            Consents.SetGdprConsentPref(true);

            // Unloading and loading are both asynchronous, and the second call does not wait for
            // the first to finish.
            SceneManager.UnloadSceneAsync(SceneNames.GDPR);
            SceneManager.LoadSceneAsync(SceneNames.INIT, LoadSceneMode.Additive);
            Debug.Log("Changing scene from gdpr to init");
        }

        public void InitMoreInfoButton()
        {
            // Takes the first TextMeshProUGUI under the button; the label swaps between the two
            // constants below.
            moreInfoText = moreInfoButton.GetComponentInChildren<TextMeshProUGUI>();
            moreInfoText.text = MORE_INFO_TEXT;
            moreInfoShown = false;
            moreInfoView.gameObject.SetActive(moreInfoShown);
            // Shows the stored choice, which defaults to false when nothing has been saved.
            adsConsentToggle.isOn = Consents.GetPersonalizedAdsConsent();
        }

        public void ToggleMoreInfo()
        {
            // Flips the flag first, so the label text and the view's visibility both follow the
            // new state.
            moreInfoShown = !moreInfoShown;

            SwapTexts(moreInfoShown);

            moreInfoView.gameObject.SetActive(moreInfoShown);
        }

        private void SwapTexts(bool isMoreInfoShown)
        {
            moreInfoText.text = isMoreInfoShown ? LESS_INFO_TEXT : MORE_INFO_TEXT;
        }

        public void OnAdsConsentToggled(bool value)
        {
            // Only writes the pref and does not call HAds; Initializer.GiveConsentsToServices
            // applies it.
            Consents.SetPersonalizedAdsConsentPref(value);
        }
    }
}
