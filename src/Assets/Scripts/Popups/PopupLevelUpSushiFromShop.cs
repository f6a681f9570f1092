/*
 * Offers to raise an ItemBox's tier by watching an ad or spending hard currency, showing the
 * current item next to the item it would become. Setup takes the box and its slot and computes
 * tiersToUpgrade, the number of tiers still available: golden boxes get a fixed allowance from the
 * economy, and shop boxes are capped by the shop's tier limit. Each successful upgrade moves
 * targetBox.tier up by one step or by the whole allowance, subtracts the gain and redraws. For
 * golden boxes it also sets the tier of the merge item in the slot. Setup must run before any
 * click because the clicks read targetBox.
 */
using System;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace TankMerger
{
    public class PopupLevelUpSushiFromShop : Popup
    {
        public const string PREFS_KEY_DISMISS_COUNT = "popup_level_up_sushi_dismiss_count";
        public const string PREFS_KEY_ADS_COUNT = "popup_level_up_sushi_ads_count";
        public const string PREFS_KEY_HC_USE_COUNT = "popup_level_up_sushi_hc_use_count";

        public Image sushiIcon;
        public Image sushiIconUpgraded;
        public TextMeshProUGUI textSushiName;
        public TextMeshProUGUI textSushiNameUpgraded;
        public Button buttonUpgrade;
        public Button buttonUpgradeInactive;
        public Button buttonUpgradeHard;
        public Image imageBackground;
        public GameObject objectArrows;
        public GameObject labelUpgraded;
        public GameObject regularSushi;
        public Transform rotatingRays;

        private ItemBox targetBox;
        [SerializeField]
        private TextMeshProUGUI textHardCurrency;
        private Slot targetSlot;
        /// <summary>
        /// The number of tiers that can still be gained. At zero, the arrows, the upgraded preview
        /// and every upgrade button hide.
        /// </summary>
        private int tiersToUpgrade = 1;

        private void OnEnable()
        {
            base.OnEnable();

            AudioManager.GetInstance().PlaySound(AudioManager.Sfx.SushiPopup, 1f);
            AnalyticsManager.LogBonusEvent(AnalyticsManager.GoldenBoxEvent.GoldenBoxWindowOpen, -1, 0);
        }

        private void Update()
        {
            if (imageBackground != null)
            {
                // Rotates the rays clockwise at 10 degrees per second, scaled by frame time.
                rotatingRays.Rotate(0, 0, -Time.deltaTime * 10);
            }

            textHardCurrency.text = GameController.GetInstance().GetMoneyHardString();
        }

        public void Setup(ItemBox box, Slot slot)
        {
            targetBox = box;
            targetSlot = slot;

            // The "upgraded" label stays hidden until the first upgrade in this session.
            labelUpgraded.SetActive(false);

            // UpdateUpgradeInfo must run first because the description and the buttons read
            // tiersToUpgrade.
            UpdateUpgradeInfo();
            UpdateMergeItemDesc();
            UpdateButtons();

            textHardCurrency.text = GameController.GetInstance().GetMoneyHardString();
        }

        public void OnClickButtonUpgrade()
        {
            // This counter increments on the click, before the ad result is known, whereas the
            // hard-currency counter counts only successful spends.
            Reg.AddToPrefsValue(PREFS_KEY_ADS_COUNT);

            AnalyticsManager.LogBonusEvent(AnalyticsManager.GoldenBoxEvent.WatchVideoClicked, targetBox.tier + 1, 0);
            AnalyticsManager.LogBonusEvent(AnalyticsManager.GoldenBoxEvent.VideoStarted, targetBox.tier + 1, 0);

            AdManager.GetInstance().ShowAd(OnAdFinished);
        }

        public void OnClickButtonUpgradeHardCurrency()
        {
            int upgradeCost = EconomyManager.GetInstance().GetHardCurrencySushiUpgradeCost();

            if (GameController.GetInstance().SpendMoneyHard((ulong)upgradeCost, true))
            {
                Reg.AddToPrefsValue(PREFS_KEY_HC_USE_COUNT);
                AnalyticsManager.LogBonusEvent(AnalyticsManager.GoldenBoxEvent.TradeHardClicked, targetBox.tier + 1, upgradeCost);
                CommenceUpgrade();
            }
            else
            {
                // A failed spend logs the trade click with cost 0 and the buy-hard click with the
                // full cost.
                AnalyticsManager.LogBonusEvent(AnalyticsManager.GoldenBoxEvent.TradeHardClicked, targetBox.tier + 1, 0);
                AnalyticsManager.LogBonusEvent(AnalyticsManager.GoldenBoxEvent.BuyHardClicked, targetBox.tier + 1, upgradeCost);
            }
        }

        public void OnClickClose()
        {
            AnalyticsManager.LogBonusEvent(AnalyticsManager.GoldenBoxEvent.GoldenBoxWindowClosed, targetBox.tier + 1, 0);
            Reg.AddToPrefsValue(PREFS_KEY_DISMISS_COUNT);
        }

        private void OnAdFinished(bool success)
        {
            if (success)
            {
                AnalyticsManager.LogBonusEvent(AnalyticsManager.GoldenBoxEvent.VideoFinished, targetBox.tier + 2, 0);
                CommenceUpgrade();
            }
        }

        private void UpdateMergeItemDesc()
        {
            sushiIcon.overrideSprite = EconomyManager.GetInstance().GetItemSprite(targetBox.tier);
            textSushiName.text = EconomyManager.GetInstance().GetItemName(targetBox.tier);

            // The upgraded preview is refreshed only while tiers remain. At zero it keeps its last
            // sprite, but it is hidden together with the arrows.
            if (tiersToUpgrade > 0)
            {
                int tierAfterUpgrade = GetTierAfterUpgradingOnce();
                sushiIconUpgraded.overrideSprite = EconomyManager.GetInstance().GetItemSprite(tierAfterUpgrade);
                textSushiNameUpgraded.text = EconomyManager.GetInstance().GetItemName(tierAfterUpgrade);
            }

            objectArrows.SetActive(tiersToUpgrade > 0);
            regularSushi.SetActive(tiersToUpgrade > 0);
        }

        private int GetTierAfterUpgradingOnce()
        {
            // Golden boxes move one tier per upgrade unless the economy enables one-step golden
            // upgrades; shop boxes always take the whole allowance. For example, a tier 4 golden
            // box with an allowance of 3 goes to 5, 6 and then 7 in step mode, but jumps straight
            // to 7 in one-step mode.
            int stepsUpgraded = targetBox.GetBoxType() == ItemBox.Type.Golden && !EconomyManager.GetInstance().AreGoldenBoxUpgradesInOneStep() ? 1 : tiersToUpgrade;
            return targetBox.tier + stepsUpgraded;
        }

        private void UpdateButtons()
        {
            bool isUpgradable = tiersToUpgrade > 0;
            bool canBeUpgradedHC = isUpgradable && EconomyManager.GetInstance().IsHardCurrencyEnabled();

            buttonUpgrade.gameObject.SetActive(isUpgradable && AdManager.GetInstance().IsAdAvailable());
            buttonUpgradeInactive.gameObject.SetActive(isUpgradable && !AdManager.GetInstance().IsAdAvailable());

            buttonUpgradeHard.gameObject.SetActive(canBeUpgradedHC);
        }

        private void UpdateUpgradeInfo()
        {
            if (targetBox.GetBoxType() == ItemBox.Type.Golden)
            {
                UpdateUpgradeInfoForGoldenBox();
            }
            else
            {
                UpdateUpgradeInfoForShop();
            }
        }

        private void UpdateUpgradeInfoForShop()
        {
            int highestItemDiscovered = GameController.GetInstance().GetHighestItemDiscovered();
            int maxShopTier = EconomyManager.GetInstance().GetMaxShopTier(highestItemDiscovered);
            // The allowance is capped by both the shop's headroom and the offer's advance. A tier
            // 2 box with max shop tier 6 and an advance of 3 gets min(4, 3) = 3. A tier 7 box gets
            // -1, which is clamped to 0.
            tiersToUpgrade = Mathf.Min(maxShopTier - targetBox.tier, EconomyManager.GetInstance().GetUpgradeOfferTiersAdvance());

            if (tiersToUpgrade < 0)
            {
                tiersToUpgrade = 0;
            }
        }

        private void UpdateUpgradeInfoForGoldenBox()
        {
            tiersToUpgrade = EconomyManager.GetInstance().GetMaxGoldenBoxUpgrades();
        }

        private void CommenceUpgrade()
        {
            int oldTier = targetBox.tier;
            int tierAfterUpgrade = GetTierAfterUpgradingOnce();
            // The tier is written before the redraw so that the descriptions and buttons show the
            // new tier.
            targetBox.tier = tierAfterUpgrade;

            // Subtracts the tiers just gained; once this reaches zero, UpdateButtons hides every
            // upgrade button.
            tiersToUpgrade -= (targetBox.tier - oldTier);

            UpdateButtons();
            UpdateMergeItemDesc();
            labelUpgraded.SetActive(true);

            textHardCurrency.text = GameController.GetInstance().GetMoneyHardString();

            if (targetBox.GetBoxType() == ItemBox.Type.Golden)
            {
                // Only golden boxes push the new tier to the item in the slot; shop boxes change
                // targetBox.tier alone.
                targetSlot.GetMergeItem().SetTier(targetBox.tier);
            }
        }
    }
}
