/*
 * Shows the analytics player id in this object's TextMeshPro text, and removes the object outside
 * debug builds.
 */
using UnityEngine;
using TMPro;

namespace TankMerger
{ 
    public class PlayerIdDisplay : MonoBehaviour
    {
        private TextMeshProUGUI display;

        void Start()
        {
            if (!Debug.isDebugBuild)
            {
                // Destroy takes effect at frame end, so the text is still set.
                Destroy(gameObject);
            }
            display = GetComponent<TextMeshProUGUI>();
            display.text = AnalyticsManager.GetPlayerId();
        }
    }
}
