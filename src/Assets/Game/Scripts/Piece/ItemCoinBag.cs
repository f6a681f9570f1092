/*
 * A collectible coin bag in a board slot. Enabling and disabling it log appear and disappear
 * analytics events with the base bonus value. Tapping it after the tutorial opens the coins popup,
 * notifies CoinsBagManager and destroys the bag, which also fires the disappear event. Before the
 * tutorial is done, a tap only shows the finish-tutorial popup and the bag stays.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace TankMerger {

    public class ItemCoinBag : Slotable , IPointerClickHandler {

        private void OnEnable() {
            AudioManager.GetInstance().PlaySound(AudioManager.Sfx.ItemCoinAppears);
            AnalyticsManager.LogEventTrackBonus(AnalyticsManager.TrackBonusEvent.TrackbonusAppear , CoinsBagManager.GetBaseBonusValue() , 0);
        }

        private void OnDisable() {
            AnalyticsManager.LogEventTrackBonus(AnalyticsManager.TrackBonusEvent.TrackbonusDisappear , CoinsBagManager.GetBaseBonusValue() , 0);
        }

        public void OnPointerClick(PointerEventData pointerEventData) {
            if(!TutorialManager.GetInstance().IsTutorialCompleted()) {
                PopupsManager.GetInstance().ShowPopup(PopupsManager.Type.FinishTutorial);
                return;
            }

            AudioManager.GetInstance().PlaySound(AudioManager.Sfx.SushiCollectPurse);
            PopupsManager.GetInstance().ShowPopup(PopupsManager.Type.BagCoins);
            CoinsBagManager.GetInstance().OnCoinsBagUsed();

            TweenManager.GetInstance().RemoveTweensFromTransform(transform , false);
            FreeFromParentSlot();
            Destroy(gameObject);
        }

    }
}
