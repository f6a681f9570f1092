/*
 * Runs FingersScript's per-frame gesture update only when the current popup allows swiping away
 * and the gameplay config lets outside clicks or swipes dismiss popups.
 */
using UnityEngine;
using DigitalRubyShared;

using UnityEngine.EventSystems;
using TankMerger.Enemies;

namespace TankMerger
{
    public class CasualFingersScript : FingersScript
    {
        protected new void Update()
        {
            if (!PopupsSwipesController.IsSwipingAwayEnabledForCurrentPopup() || !GameController.GetInstance().GetGameplayConfig().outsideClickOrSwipeDisablesPopups)
                return;
            else
            {

                base.Update();
            }
        }
    }
}
