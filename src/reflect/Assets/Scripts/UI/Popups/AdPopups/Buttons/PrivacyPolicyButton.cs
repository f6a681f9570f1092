/*
 * Extends UrlButton so that a click also logs a privacy-policy analytics event. Base Awake runs
 * first because it assigns the button field used here.
 */
using UnityEngine;
using UnityEngine.Events;

namespace TankMerger.UI {
    public class PrivacyPolicyButton : UrlButton {
        protected override void Awake() {
            base.Awake();
            button.onClick.AddListener( LogPrivacyPolicyButtonClicked );
        }

        private void LogPrivacyPolicyButtonClicked() {
            AnalyticsManager.LogOptionsEvent( AnalyticsManager.OptionsEvent.PrivacyClicked );
        }
    }
}
