/*
 * Logs an analytics options event each time the about window's object is enabled, and another each
 * time it is disabled.
 */
using UnityEngine;

namespace TankMerger.UI {
    public class AboutWindow : MonoBehaviour {
        private void OnEnable()
        {
            AnalyticsManager.LogOptionsEvent( AnalyticsManager.OptionsEvent.AboutWindowOpen );
        }
        private void OnDisable()
        {
            AnalyticsManager.LogOptionsEvent( AnalyticsManager.OptionsEvent.AboutClosed );
        }
    }
}
