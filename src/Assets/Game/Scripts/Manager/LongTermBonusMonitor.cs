/*
 * Watches three timed bonuses (UFO income multiplier, happy hour, party) and asks the ad manager
 * for an interstitial on the frame they all end. LateUpdate compares this frame's states with the
 * ones stored last frame. The ad is therefore requested once, on the change from any bonus active
 * to none, and not on every frame while none is active.
 */
using UnityEngine;

namespace TankMerger {
    public class LongTermBonusMonitor : MonoBehaviour {

        private bool ufoBonusActive;
        private bool happyHourBonusActive;
        private bool partyBonusActive;

        private void LateUpdate() {
            bool ufoBonusActiveNow = UfoManager.GetInstance().IsIncomeMultiplierEnabled();
            bool happyHourBonusActiveNow = HappyHourManager.GetInstance().IsActive();
            bool partyBonusActiveNow = MissionsManager.GetInstance().IsPartyActive();
            if(AnyBonusActiveLastFrame() && NoBonusActiveCurrently(ufoBonusActiveNow , happyHourBonusActiveNow , partyBonusActiveNow)) {
                AdManager.GetInstance().ShowInterstitialWhenBonusTimersExpire();
            }
            // Stored only after the comparison; storing first would make the last-frame check see
            // the current values.
            ufoBonusActive = ufoBonusActiveNow;
            happyHourBonusActive = happyHourBonusActiveNow;
            partyBonusActive = partyBonusActiveNow;
        }

        private static bool NoBonusActiveCurrently(bool ufoBonusActiveNow , bool happyHourBonusActiveNow , bool partyBonusActiveNow) {
            return !ufoBonusActiveNow && !happyHourBonusActiveNow && !partyBonusActiveNow;
        }

        private bool AnyBonusActiveLastFrame() {
            return this.ufoBonusActive || this.happyHourBonusActive || this.partyBonusActive;
        }
    }
}
