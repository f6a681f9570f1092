/*
 * Extends UrlButton so that a click also logs a contact-support analytics event. Base Awake must
 * run first because it assigns the button field.
 */
using UnityEngine;
using UnityEngine.Events;

namespace TankMerger.UI {
    public class ContactButton : UrlButton {
        protected override void Awake() {
            base.Awake();
            button.onClick.AddListener( LogContactButtonClicked );
        }

        private void LogContactButtonClicked() {
            AnalyticsManager.LogOptionsEvent( AnalyticsManager.OptionsEvent.ContactSupportClicked );
        }
    }
}
