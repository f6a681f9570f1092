// Stand-in for Fingers - Touch Gestures (namespace DigitalRubyShared: FingersScript), the base of the game's
// CasualFingersScript. The game adds no gesture recognizers and the player loop has no swipe command, so a
// frame's update has no gesture to feed: Update is there for the derived script's base.Update() call.
using UnityEngine;

namespace DigitalRubyShared
{
    public class FingersScript : MonoBehaviour
    {
        protected void Update()
        {
        }
    }
}
