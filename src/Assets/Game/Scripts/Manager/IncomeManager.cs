/*
 * Drives the automatic firing of every tank on the board and sends each shot through one static
 * event. Update advances a timer for each unfrozen item and fires onTankShot when that timer
 * elapses. AnimateAllItems fires the same event for all unfrozen items at once. Start always
 * subscribes the shooting animation. Only when the gameplay config disables enemies does it also
 * subscribe income generation, so shots earn money only in that mode.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TankMerger {

    public class IncomeManager : MonoBehaviour {
        public enum ShotType {
            Automatic,
            ManualNoDamage,
            ManualWithDamage
        }

        private static IncomeManager instance;

        /// <summary>
        /// Static and shared by every listener; each handler receives the item that shot and how
        /// the shot was triggered.
        /// </summary>
        public static EventDelegate<MergeItem , ShotType> onTankShot;

        /// <summary>
        /// Indexed by position in the slots manager's item list, not by item, and grown on demand
        /// in AddTimeToShootingTimer.
        /// </summary>
        private List<float> shootingTimers = new List<float>();

        public static IncomeManager GetInstance() {
            return instance;
        }

        private void Awake() {
            instance = this;
        }

        private void Start() {
            onTankShot += AnimateItem;
            if(!GameController.GetInstance().GetGameplayConfig().enemiesEnabled) {
                onTankShot += GenerateIncomeFromItem;
            }
        }

        private void GenerateIncomeFromItem(MergeItem item , ShotType shotType) {
            float multiplier = GetIncomeMultiplier(shotType);
            GameController.GetInstance().AddMoneyForSushi(item , true , multiplier);
        }

        /// <summary>
        /// Automatic shots scale income by the shot interval in seconds. ManualNoDamage and any
        /// other value give 0.
        /// </summary>
        private float GetIncomeMultiplier(ShotType shotType) {
            switch(shotType) {
                case ShotType.Automatic:
                    return GetPerSecMultiplier();
                case ShotType.ManualWithDamage:
                    return EconomyManager.GetInstance().GetManualIncomeGenerationMultiplier();
                default:
                    return 0;
            }
        }

        private void AnimateItem(MergeItem item , ShotType shotType) {
            item.PlayShootingAnim();
        }

        private void Update() {
            List<MergeItem> items = SlotsManager.GetInstance().GetMergeItems();
            for(int i = 0; i < items.Count; i++) {
                if(!items[i].IsFrozen() && AddTimeToShootingTimer(i , Time.deltaTime)) {
                    IncomeManager.onTankShot.Fire(items[i] , ShotType.Automatic);
                }
            }
        }

        public void AnimateAllItems(ShotType shotType) {
            List<MergeItem> items = SlotsManager.GetInstance().GetMergeItems();
            for(int i = 0; i < items.Count; i++) {
                if(!items[i].IsFrozen()) {
                    IncomeManager.onTankShot.Fire(items[i] , shotType);
                }
            }
        }

        public float GetPerSecMultiplier() {
            return GetShootingFrequency();
        }

        /// <summary>
        /// Sums the per-second value of each item's tier; an empty board gives 0.
        /// </summary>
        public HInt GetMoneyPerSecond() {
            HInt ret = new HInt(0);
            List<MergeItem> items = SlotsManager.GetInstance().GetMergeItems();
            for(int i = 0; i < items.Count; i++) {
                ret += EconomyManager.GetInstance().GetSushiValuePerSecond(items[i].GetTier());
            }
            return ret;
        }

        /// <summary>
        /// New timers start at a random point in [0, interval), so items don't all fire together.
        /// With an interval of 2, a timer at 1.9 plus 0.2 reaches 2.1, fires, and keeps the 0.1
        /// overflow. A call reports at most one shot.
        /// </summary>
        private bool AddTimeToShootingTimer(int timerIdx , float amount) {
            while(shootingTimers.Count <= timerIdx) {
                shootingTimers.Add(Random.Range(0f , GetShootingFrequency()));
            }
            shootingTimers[timerIdx] += amount;
            if(shootingTimers[timerIdx] >= GetShootingFrequency()) {
                shootingTimers[timerIdx] -= GetShootingFrequency();
                return true;
            }
            return false;
        }

        private float GetShootingFrequency() {
            return EconomyManager.GetInstance().GetIncomeGenerationFrequency();
        }
    }
}
