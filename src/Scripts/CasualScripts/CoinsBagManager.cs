/*
 * Spawns a coin bag into a free slot on a timer: Update counts the timer down only while
 * IsSpawnPossible holds, and spawns a bag when it reaches 0. Only OnCoinsBagUsed restores the
 * timer, and an existing bag blocks spawning, so the next countdown starts after the current bag
 * is used.
 */
using TankMerger.Enemies;
using UnityEngine;

namespace TankMerger
{
    public class CoinsBagManager : MonoBehaviour
    {
        private static CoinsBagManager instance;

        [SerializeField]
        private ItemCoinBag coinsBagPrefab;
        private float coinsBagAppearanceTimer;

        public static CoinsBagManager GetInstance()
        {
            return instance;
        }

        void Start()
        {
            // The instance is set in Start, so GetInstance returns null to callers that run before
            // it.
            instance = this;
            coinsBagAppearanceTimer = EconomyManager.GetInstance().GetSecondsBetweenAppearancesOfBagOfCoins();
        }

        public static HInt GetBaseBonusValue()
        {
            int highestItemTier = GameController.GetInstance().GetHighestItemDiscovered();

            // Bag value is the per-second value of the highest discovered tier, times the shop
            // free-coins multiplier, times the bag fraction.
            return EconomyManager.GetInstance().GetSushiValuePerSecond(highestItemTier) * EconomyManager.GetInstance().GetShopFreeCoinsMultiplier()
                * EconomyManager.GetInstance().GetCoinsBagScaledValueFraction();
        }

        void Update()
        {


            if (IsSpawnPossible())
            {
                coinsBagAppearanceTimer -= Time.deltaTime;

                if (coinsBagAppearanceTimer <= 0)
                {
                    var slotToSpawn = SlotsManager.GetInstance().GetFreeSlot(true);
                    // The timer is not reset here; it stays at or below 0, and the new bag keeps
                    // IsSpawnPossible false until it is used.
                    SpawnCoinsBag(slotToSpawn);
                }
            }
        }

        public void SpawnCoinsBag(Slot slot)
        {
            var coinsBag = Instantiate(coinsBagPrefab, Vector3.zero, Quaternion.identity, slot.transform);
            slot.SetItem(coinsBag);
            TweenManager.GetInstance().AddTween(coinsBag.transform, Tween.Type.Scale, Vector3.zero, Vector3.one, 0.75f, Tween.InterpolationType.Elastic);
        }

        public static bool IsSpawnPossible()
        {
            int unlockTier = EconomyManager.GetInstance().GetBagOfCoinsUnlockTier();
            int highestDiscoveredItemTier = GameController.GetInstance().GetHighestItemDiscovered();

            bool freeSlotAvailable = SlotsManager.GetInstance().HasFreeSlot();
            bool alreadyExistingCoinsBag = SlotsManager.GetInstance().GetCoinBagsNumber() > 0;
            bool tutorialStillInProgress = !TutorialManager.GetInstance().IsTutorialCompleted();

            // All conditions must hold: the tier is unlocked, a slot is free, no bag is on the
            // board, the tutorial is done, and no boss fight is running.
            return highestDiscoveredItemTier >= unlockTier && freeSlotAvailable && !alreadyExistingCoinsBag && !tutorialStillInProgress && !BossManager.GetInstance().IsBossFightActive();
        }

        public void OnCoinsBagUsed()
        {
            coinsBagAppearanceTimer = EconomyManager.GetInstance().GetSecondsBetweenAppearancesOfBagOfCoins();
        }
    }
}
