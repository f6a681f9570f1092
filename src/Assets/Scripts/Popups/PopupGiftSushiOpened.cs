/*
 * Shows the merge item that came out of a gift or mystery box and offers to upgrade it by watching
 * a rewarded ad or by spending hard currency. Setup stores the item and box type, picks the
 * layout, fills in the sprite and name, and decides which upgrade buttons show. Update spins the
 * background and re-checks ad availability every frame, so Setup must run first because Update
 * reads targetPiece. Both paid paths end in CommenceUpgrade, which upgrades the item, animates the
 * icon, swaps the header texts and refreshes the buttons. Analytics events are chosen by box type,
 * and usage counters are kept in player prefs through Reg.
 */
using DG.Tweening;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace TankMerger
{
    public class PopupGiftSushiOpened : Popup
    {
        /// <summary>
        /// These three keys name counters that Reg.AddToPrefsValue increments: dismissals on close,
        /// successful ad upgrades, and successful hard-currency upgrades.
        /// </summary>
        public const string PREFS_KEY_DISMISS_COUNT = "popup_gift_sushi_dismiss_count";
        public const string PREFS_KEY_ADS_COUNT = "popup_gift_sushi_ads_count";
        public const string PREFS_KEY_HC_USE_COUNT = "popup_gift_sushi_hc_use_count";

        public Image sushiIcon;
        [SerializeField]
        private GameObject upgradeButtons;
        public Button buttonUpgrade;
        public Button buttonUpgradeinactive;
        public Button buttonUpgradeHC;

        public TextMeshProUGUI textSushiName;

        [SerializeField]
        private WaitForSeconds sushiUpgradeParticlesShowingTime = new WaitForSeconds(2f);
        public Image imageBackground;
        public GameObject layoutSuprise;
        public GameObject layoutGift;
        [SerializeField]
        private GameObject[] mysteryBoxHeaderTexts;
        [SerializeField]
        private GameObject[] sushiUpgradedHeaderTexts;
        [SerializeField]
        private GameObject sushiUpgradedAgainHeaderText;
        [SerializeField]
        private GameObject sushiUpgradeParticles;
        [SerializeField]
        private TextMeshProUGUI textHardCurrency;

        /// <summary>
        /// Selects the layout and the analytics event family; a box type other than Mystery or Gift
        /// shows neither layout and logs no events.
        /// </summary>
        private ItemBox.Type itemBoxType;
        private MergeItem targetPiece;

        private void Update()
        {
            // Spins the background clockwise at 10 degrees per second, scaled by frame time so the
            // speed does not depend on frame rate.
            imageBackground.transform.Rotate(0, 0, -Time.deltaTime * 10);
            // An ad can become available or unavailable while the popup is open, so the ad buttons
            // are re-evaluated every frame instead of only in Setup.
            SetAdButtonsActiveState();
        }

        private void SetAdButtonsActiveState()
        {
            // When the item is upgradable, exactly one of the active and inactive ad buttons
            // shows. When it is not, neither shows.
            bool isUpgradable = IsTargetPieceUpgradable();
            buttonUpgrade.gameObject.SetActive(isUpgradable && AdManager.GetInstance().IsAdAvailable());
            buttonUpgradeinactive.gameObject.SetActive(isUpgradable && !AdManager.GetInstance().IsAdAvailable());
        }

        private void OnEnable()
        {
            base.OnEnable();

            AudioManager.GetInstance().PlaySound(AudioManager.Sfx.SushiPopup, 1f);
            // Puts the headers back into their mystery-box state on every open, which undoes the
            // upgraded headers that an earlier CommenceUpgrade may have left on.
            for (int i = 0; i < mysteryBoxHeaderTexts.Length; i++)
            {
                mysteryBoxHeaderTexts[i].SetActive(true);
            }
            for (int i = 0; i < sushiUpgradedHeaderTexts.Length; i++)
            {
                sushiUpgradedHeaderTexts[i].SetActive(false);
            }
            sushiUpgradedAgainHeaderText.SetActive(false);
            textHardCurrency.text = GameController.GetInstance().GetMoneyHardString();
        }

        private void OnDisable()
        {
            base.OnDisable();

            // Coroutines stop when the popup's object is deactivated, so the particle coroutine
            // might never reach its own SetActive(false); hiding the particles here stops an
            // effect from lingering on the next open.
            sushiUpgradeParticles.SetActive(false);
            TrackPopupClosing();
        }

        private void TrackPopupClosing()
        {
            if (itemBoxType == ItemBox.Type.Mystery)
            {
                // Tiers are logged one-based, so a tier 0 item is reported as 1.
                AnalyticsManager.LogEventMysteryBox(AnalyticsManager.MysteryBoxEvent.MysteryboxWindowClose, targetPiece.GetTier() + 1, 0);
            }
            else if (itemBoxType == ItemBox.Type.Gift)
            {
                AnalyticsManager.LogBonusEvent(AnalyticsManager.GiftboxEvent.GiftboxWindowClosed, targetPiece.GetTier() + 1, 0);
            }
        }

        /// <summary>
        /// Entry point that stores the item and box type that every other method reads. It then
        /// sets the layout, the description and the button visibility, in that order.
        /// </summary>
        public void Setup(MergeItem mergeItem, ItemBox.Type boxType)
        {
            itemBoxType = boxType;
            targetPiece = mergeItem;

            UpdateLayoutsVisibility();
            UpdateSushiDesc();
            AdaptButtonsAvailability();
        }

        private void UpdateLayoutsVisibility()
        {
            layoutSuprise.SetActive(itemBoxType == ItemBox.Type.Mystery);
            layoutGift.SetActive(itemBoxType == ItemBox.Type.Gift);
        }

        private void AdaptButtonsAvailability()
        {
            bool isUpgradable = IsTargetPieceUpgradable();

            // The hard-currency button also needs the economy flag to be on, while the whole
            // button group hides once the item can no longer be upgraded.
            buttonUpgradeHC.gameObject.SetActive(isUpgradable && EconomyManager.GetInstance().IsHardCurrencyEnabled());
            upgradeButtons.SetActive(isUpgradable);
        }

        private bool IsTargetPieceUpgradable()
        {
            return targetPiece.CanBeUpgraded();
        }

        public void OnClickButtonUpgrade()
        {
            // Clicking only requests the ad; the upgrade happens later in OnAdFinished, and only
            // if the ad succeeds.
            AdManager.GetInstance().ShowAd(OnAdFinished);
            TrackItemUpgradeClick();
        }

        private void TrackItemUpgradeClick()
        {
            if (itemBoxType == ItemBox.Type.Mystery)
            {
                AnalyticsManager.LogEventMysteryBox(AnalyticsManager.MysteryBoxEvent.WatchVideoClicked, targetPiece.GetTier() + 1, 0);
                AnalyticsManager.LogEventMysteryBox(AnalyticsManager.MysteryBoxEvent.VideoStarted, targetPiece.GetTier() + 1, 0);
            }
            else if (itemBoxType == ItemBox.Type.Gift)
            {
                AnalyticsManager.LogBonusEvent(AnalyticsManager.GiftboxEvent.WatchVideoClicked, targetPiece.GetTier() + 1, 0);
                AnalyticsManager.LogBonusEvent(AnalyticsManager.GiftboxEvent.VideoStarted, targetPiece.GetTier() + 1, 0);
            }
        }

        public void OnClickButtonUpgradeHardCurrency()
        {
            int upgradeCost = EconomyManager.GetInstance().GetHardCurrencySushiUpgradeCost();

            // The click is logged with its cost before the spend attempt, so it is recorded
            // whether or not the player can pay.
            TrackUpgradeForHardCurrencyClick(upgradeCost);

            // If the spend fails, nothing is upgraded and only the shop redirect is logged.
            if (GameController.GetInstance().SpendMoneyHard((ulong)upgradeCost, true))
            {
                Reg.AddToPrefsValue(PREFS_KEY_HC_USE_COUNT);

                // The balance is refreshed here because otherwise this label is set only in
                // OnEnable.
                textHardCurrency.text = GameController.GetInstance().GetMoneyHardString();
                CommenceUpgrade();
            }
            else
            {
                TrackRedirectToHardCurrencyShop();
            }
        }

        private void TrackRedirectToHardCurrencyShop()
        {
            if (itemBoxType == ItemBox.Type.Mystery)
            {
                AnalyticsManager.LogEventMysteryBox(AnalyticsManager.MysteryBoxEvent.BuyHardClicked, targetPiece.GetTier() + 1, 0);
            }
            else if (itemBoxType == ItemBox.Type.Gift)
            {
                AnalyticsManager.LogBonusEvent(AnalyticsManager.GiftboxEvent.BuyHardClicked, targetPiece.GetTier() + 1, 0);
            }
        }

        private void TrackUpgradeForHardCurrencyClick(int cost)
        {
            if (itemBoxType == ItemBox.Type.Mystery)
            {
                AnalyticsManager.LogEventMysteryBox(AnalyticsManager.MysteryBoxEvent.TradeHardClicked, targetPiece.GetTier() + 1, cost);
            }
            else if (itemBoxType == ItemBox.Type.Gift)
            {
                AnalyticsManager.LogBonusEvent(AnalyticsManager.GiftboxEvent.TradeHardClicked, targetPiece.GetTier() + 1, cost);
            }
        }

        /// <summary>
        /// A failed or skipped ad changes nothing and bumps no counter.
        /// </summary>
        private void OnAdFinished(bool success)
        {
            if (success)
            {
                Reg.AddToPrefsValue(PREFS_KEY_ADS_COUNT);
                TrackVideoFinished();
                CommenceUpgrade();
            }
        }

        private void TrackVideoFinished()
        {
            if (itemBoxType == ItemBox.Type.Mystery)
            {
                // This logs GetTier() + 2 because the upgrade has not run yet. For a tier 3 item
                // the close and click events log 4, but this event logs 5.
                AnalyticsManager.LogEventMysteryBox(AnalyticsManager.MysteryBoxEvent.VideoFinished, targetPiece.GetTier() + 2, 0);
            }
            else if (itemBoxType == ItemBox.Type.Gift)
            {
                AnalyticsManager.LogBonusEvent(AnalyticsManager.GiftboxEvent.VideoFinished, targetPiece.GetTier() + 2, 0);
            }
        }

        /// <summary>
        /// Only increments the dismiss counter; the close analytics are sent from OnDisable.
        /// </summary>
        public void OnClickClose()
        {
            Reg.AddToPrefsValue(PREFS_KEY_DISMISS_COUNT);
        }

        private void UpdateSushiDesc()
        {
            // overrideSprite changes the displayed sprite without replacing the Image's assigned
            // sprite.
            sushiIcon.overrideSprite = EconomyManager.GetInstance().GetItemSprite(targetPiece.GetTier());
            textSushiName.text = EconomyManager.GetInstance().GetItemName(targetPiece.GetTier());
        }

        private void CommenceUpgrade()
        {
            // The item is upgraded first so that AdaptButtonsAvailability and UpdateSushiDesc
            // further down see the new tier.
            UpgradeTargetPiece();
            AnimateSushiGrowing();
            StartCoroutine(ShowSushiUpgradeParticles());
            for (int i = 0; i < mysteryBoxHeaderTexts.Length; i++)
            {
                mysteryBoxHeaderTexts[i].SetActive(false);
            }
            for (int i = 0; i < sushiUpgradedHeaderTexts.Length; i++)
            {
                sushiUpgradedHeaderTexts[i].SetActive(true);
            }
            AdaptButtonsAvailability();
            UpdateSushiDesc();
            // Depends on AdaptButtonsAvailability having just run. The "upgraded again" header
            // shows only while the upgraded item still allows another upgrade.
            sushiUpgradedAgainHeaderText.SetActive(upgradeButtons.activeSelf);
        }

        private void UpgradeTargetPiece()
        {
            targetPiece.Upgrade();
        }

        private void AnimateSushiGrowing()
        {
            // Clears any tweens on the board item's transform. The growing animation itself runs
            // on the popup icon, scaling it from zero to full size over 0.75 seconds with elastic
            // easing.
            TweenManager.GetInstance().RemoveTweensFromTransform(targetPiece.transform, false);
            TweenManager.GetInstance().AddTween(sushiIcon.transform, Tween.Type.Scale, Vector3.zero, Vector3.one, .75f, Tween.InterpolationType.Elastic);
        }

        private IEnumerator ShowSushiUpgradeParticles()
        {
            sushiUpgradeParticles.SetActive(true);
            yield return sushiUpgradeParticlesShowingTime;
            sushiUpgradeParticles.SetActive(false);
        }
    }
}
