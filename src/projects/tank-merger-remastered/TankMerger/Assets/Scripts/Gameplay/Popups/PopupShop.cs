/*
 * Drives the soft-currency shop popup. InitIfNeeded builds one row per item tier the first time.
 * Each opening then decides which rows are shown and purchasable, scrolls near the last
 * purchasable row, and appends up to two bonus rows priced only in hard currency or only in money.
 * Every frame, Update sets the tutorial hints and close controls by tutorial step and places the
 * ad offer on a row counted back from the end of activeShopItems. A PurchaseMonitor is cleared on
 * open and checked on close to decide whether an interstitial follows.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TankMerger
{
    public class PopupShop : Popup
    {
        public new const string PREFS_KEY_FREE_COINS_ADS_COUNT = "shop_free_coins_ads_count";
        public const string PREFS_KEY_FREE_SUSHI_ADS_COUNT = "shop_free_sushi_ads_count";
        public static int purchasesCountThisSession = 0;

        public GameObject shopItemPrefab;
        public Transform scrollboxContent;
        public PanelMoney panelMoney;
        public Button buttonClose;
        public Button buttonBackgroundClose;
        public Transform buttonCloseHintPosition;
        public GameObject panelGiftBox;
        public GameObject panelFreeCoinsAd;
        public TMPro.TextMeshProUGUI textFreeCoinsValue;
        public TutorialHand tutorialHand;

        private List<ShopItem> items;
        /// <summary>
        /// Rows that are both shown and purchasable in the current opening, plus any appended bonus
        /// rows; rebuilt in OnEnable and used by Update to pick the ad row and the tutorial target.
        /// </summary>
        private List<ShopItem> activeShopItems = new List<ShopItem>();

        /// <summary>
        /// These constants give how many rows to count back from the end of activeShopItems when
        /// choosing the ad row: three regular rows, plus one for each unlocked bonus row.
        /// </summary>
        private const int itemForMoneyAdTailShift = 1;
        private const int itemForHardCurrencyAdTailShift = 1;
        private const int itemForAdTailShift = 3;

        public PurchaseMonitor purchases;

        private void Awake()
        {
            this.hasVerticalScrollingArea = true;
            purchases = new PurchaseMonitor();
        }

        private void OnEnable()
        {
            base.OnEnable();
            AudioManager.GetInstance().PlaySound(AudioManager.Sfx.SushiPopup);
            AnalyticsManager.LogShopEvent(AnalyticsManager.ShopEvent.ShopWindowOpen,
                AnalyticsManager.ShopEventPlace.None,-1, 0,0, 0, 0);

            InitIfNeeded();
            // Three tier limits drive the loop: tiers up to maxAvailableShopTier can be bought,
            // and only tiers from minPreviouslyAvailableShopTier to maxTierInShop are shown, where
            // maxTierInShop is the shop limit for the game's highest tier.
            int highestTierDiscovered = GameController.GetInstance().GetHighestItemDiscovered();
            int minPreviouslyAvailableShopTier = EconomyManager.GetInstance().GetMinShopTier();
            int maxAvailableShopTier = EconomyManager.GetInstance().GetMaxShopTier(highestTierDiscovered);

            int highestItemTier = EconomyManager.GetInstance().GetMaxItemTier();
            int maxTierInShop = EconomyManager.GetInstance().GetMaxShopTier(highestItemTier);

            // Ends as the index of the last purchasable row, since each purchasable row overwrites
            // it.
            int scrollToPosition = 0;

            activeShopItems.Clear();
            for (int i = 0; i < items.Count; i++)
            {
                // A row is purchasable only with a positive price and a tier within the current
                // shop limit; a shown row above that limit stays visible but is set not enabled.
                bool isAvailable = items[i].GetPrice() > 0 && items[i].GetTier() <= maxAvailableShopTier;
                items[i].SetEnabled(isAvailable);
                items[i].SetAdEnabled(false);
                if (isAvailable)
                {
                    scrollToPosition = i;
                }
                // Every row is activated first and then hidden if its tier is outside the shown
                // range, so rows hidden in an earlier opening come back.
                items[i].gameObject.SetActive(true);

                if (items[i].GetTier() < minPreviouslyAvailableShopTier ||
                    items[i].GetTier() > maxTierInShop)
                {
                    items[i].gameObject.SetActive(false);
                }

                if (items[i].gameObject.activeSelf && isAvailable)
                {
                    activeShopItems.Add(items[i]);
                }
                items[i].SetNew(items[i].GetTier() == GameController.GetInstance().GetNewShopItemTier());
            }

            // Row height is read from the first row, so at least one row must exist at this point.
            float itemHeight = items[0].GetComponent<RectTransform>().sizeDelta.y;
            Vector3 contentPosition = scrollboxContent.transform.localPosition;
            // Scrolls so the last purchasable row sits three rows below the top. With that row at
            // index 7 and rows 200 units tall, y becomes 800; for indices below 3 the result is
            // negative and is clamped to 0.
            contentPosition.y = (scrollToPosition - 3) * itemHeight;
            if (contentPosition.y < 0f)
            {
                contentPosition.y = 0f;
            }
            scrollboxContent.transform.localPosition = contentPosition;

            UpdateFreeCoinsPanel();
            tutorialHand.ShowScaling(Vector3.zero);
            tutorialHand.gameObject.SetActive(false);

            if (activeShopItems.Count >= itemForAdTailShift + GetItemForHardCurrencyAdTailShift() + GetItemForMoneyAdTailShift())
            {
                for (int i = 0; i < activeShopItems.Count; i++)
                    activeShopItems[i].SetAdEnabled(false);
            }

            // Bonus rows are appended after the loop, so they come last in activeShopItems.
            EnableBonusShopItems();

            OnShopOpened();
            panelMoney.Update();
        }

        /// <summary>
        /// Returns 1 while the money bonus row is unlocked by the highest discovered tier and 0
        /// otherwise, so the ad row shift counts that row only when it can be appended.
        /// </summary>
        private int GetItemForMoneyAdTailShift()
        {
            if (!IsBonusItemForMoneyEnabled())
            {
                return 0;
            }
            return itemForMoneyAdTailShift;
        }

        private static bool IsBonusItemForMoneyEnabled()
        {
            var economyManager = EconomyManager.GetInstance();
            var highestTierDiscovered = GameController.GetInstance().GetHighestItemDiscovered();
            var shopMaxPlusTwoMoneyUnlockTier = economyManager.GetShopMaxPlusTwoMoneyUnlockTier();
            return highestTierDiscovered >= shopMaxPlusTwoMoneyUnlockTier;
        }

        private int GetItemForHardCurrencyAdTailShift()
        {
            if (!IsBonusItemForHardCurrencyEnabled())
            {
                return 0;
            }
            return itemForHardCurrencyAdTailShift;
        }

        private static bool IsBonusItemForHardCurrencyEnabled()
        {
            var economyManager = EconomyManager.GetInstance();
            var highestTierDiscovered = GameController.GetInstance().GetHighestItemDiscovered();
            var shopMaxPlusOneHardCurrencyUnlockTier = economyManager.GetShopMaxPlusOneHardCurrencyUnlockTier();
            return highestTierDiscovered >= shopMaxPlusOneHardCurrencyUnlockTier;
        }

        private void EnableBonusShopItems()
        {
            // The hard-currency bonus row is the index just past the shop limit for the highest
            // discovered tier, and the money row is the one after it. With a limit of 12, these
            // are rows 13 and 14.
            var shopItemForHardCurrencyIndex = EconomyManager.GetInstance().GetMaxShopTier(GameController.GetInstance().GetHighestItemDiscovered()) + 1;
            var shopItemForMoneyIndex = shopItemForHardCurrencyIndex + 1;
            EnableBonusShopItemForHardCurrency(shopItemForHardCurrencyIndex);
            EnableBonusShopItemForMoney(shopItemForMoneyIndex);
        }

        private void EnableBonusShopItemForMoney(int shopItemForMoneyIndex)
        {
            // This returns early when the index is not below the row count or the money bonus is
            // still locked, which keeps the items lookup in range. Otherwise the row is forced
            // active and priced only in money, even if the loop hid it.
            if (shopItemForMoneyIndex >= EconomyManager.GetInstance().GetMaxItemTier() ||
                !IsBonusItemForMoneyEnabled()) return;
            items[shopItemForMoneyIndex].SetEnabled(true);
            items[shopItemForMoneyIndex].SetOnlyMoneyPrice();
            items[shopItemForMoneyIndex].gameObject.SetActive(true);
            activeShopItems.Add(items[shopItemForMoneyIndex]);
        }

        private void EnableBonusShopItemForHardCurrency(int shopItemForHardCurrencyIndex)
        {
            if (shopItemForHardCurrencyIndex >= EconomyManager.GetInstance().GetMaxItemTier() ||
                !IsBonusItemForHardCurrencyEnabled()) return;
            items[shopItemForHardCurrencyIndex].SetEnabled(true);
            items[shopItemForHardCurrencyIndex].SetOnlyHardCurrencyPrice();
            items[shopItemForHardCurrencyIndex].gameObject.SetActive(true);
            activeShopItems.Add(items[shopItemForHardCurrencyIndex]);
        }

        /// <summary>
        /// Scans all rows, not only active ones. It returns false before the rows are built or when
        /// no row is buyable with hard currency.
        /// </summary>
        public bool IsBonusShopItemForHardCurrencyAvailable()
        {
            if (items == null || items.Count < 1)
            {
                return false;
            }
            for (var i = 0; i < items.Count; i++)
            {
                if (items[i].IsAvailableViaHardCurrency())
                {
                    return true;
                }
            }
            return false;
        }

        public bool IsBonusShopItemForAdAvailable()
        {
            if (items == null || items.Count < 1)
            {
                return false;
            }
            for (var i = 0; i < items.Count; i++)
            {
                if (items[i].IsAvailableViaAd())
                {
                    return true;
                }
            }
            return false;

        }
        
        

        private void OnDisable()
        {
            base.OnDisable();
            AdManager.GetInstance().HideBanner();
            AnalyticsManager.LogShopEvent(AnalyticsManager.ShopEvent.ShopWindowClose,
                AnalyticsManager.ShopEventPlace.None,-1, GetCoinsForAdAmount(),0,0, 0);

            // An interstitial follows only if the monitor recorded a purchase since OnShopOpened
            // cleared it; the record is then cleared again.
            if (purchases.AnyPurchasePerformed())
            {
                AdManager.GetInstance().ShowInterstitialOnShopClose();
                purchases.ClearPurchases();
            }

            GameController.GetInstance().hud.SetNewItemInShopAvailable(-1);

            TutorialManager.GetInstance().OnShopClosed();
        }

        private void OnShopOpened()
        {
            // Clearing before the interstitial means only purchases made during this opening count
            // toward the close interstitial.
            purchases.ClearPurchases();

            AdManager.GetInstance().ShowInterstitialOnShopOpened();
        }

        private bool IsItemForAdActive()
        {
            return TutorialManager.GetInstance().IsTutorialCompleted();
        }

        void Update()
        {
            TutorialManager.Step currentTutorial = TutorialManager.GetInstance().GetCurrentStep();
            if (buttonClose != null)
            {
                // Both close controls stay unavailable until the tutorial is completed or at its
                // CloseShop step, so the shop tutorial has to reach that step before the shop can
                // be closed.
                buttonClose.gameObject.SetActive(TutorialManager.GetInstance().IsCompletedOrAtStep(TutorialManager.Step.CloseShop));
            }
            if (buttonBackgroundClose != null)
            {
                buttonBackgroundClose.enabled = TutorialManager.GetInstance().IsCompletedOrAtStep(TutorialManager.Step.CloseShop);
            }
            if (panelGiftBox != null)
            {
                // The gift box panel needs its unlock tier and is hidden while the shop tutorial
                // runs.
                panelGiftBox.SetActive(IsGiftBoxUnlocked() && !TutorialManager.GetInstance().IsShopTutorialOngoing());
            }
            // Rotation is reset every frame so the 190 degree tilt set for the close hint does not
            // carry over to the buy hint.
            this.tutorialHand.transform.rotation = Quaternion.identity;
            if (currentTutorial == TutorialManager.Step.OpenShop || currentTutorial == TutorialManager.Step.BuySushiFromShop)
            {
                // Parenting the hand to the scroll content keeps it over the first active row's
                // buy button as the list scrolls.
                this.tutorialHand.transform.SetParent(scrollboxContent);
                this.tutorialHand.gameObject.SetActive(true);
                this.tutorialHand.transform.position = activeShopItems[0].buttonBuy.transform.position;
            }
            else if (currentTutorial == TutorialManager.Step.CloseShop)
            {
                this.tutorialHand.transform.SetParent(transform);
                this.tutorialHand.gameObject.SetActive(true);
                this.tutorialHand.transform.rotation = Quaternion.Euler(new Vector3(0f, 0f, 190f));
                this.tutorialHand.transform.position = buttonCloseHintPosition.position;
            }
            else
            {
                this.tutorialHand.gameObject.SetActive(false);
            }

            // The ad row is counted back from the end so the appended bonus rows are skipped. With
            // 10 active rows including both bonus rows, shift is 3 + 1 + 1 = 5, so row 5 gets the
            // offer, which is the third-from-last regular row.
            var shift = itemForAdTailShift + GetItemForHardCurrencyAdTailShift() + GetItemForMoneyAdTailShift();
            bool adAvailable = AdManager.GetInstance().IsAdAvailable();
            if (activeShopItems.Count >= itemForAdTailShift + GetItemForHardCurrencyAdTailShift() + GetItemForMoneyAdTailShift())
            {
                // After the tutorial is done, the row shows the ad button when an ad can be shown
                // and the inactive ad button otherwise.
                this.activeShopItems[activeShopItems.Count - shift].SetAdEnabled(IsItemForAdActive()
                                                                                && adAvailable);
                this.activeShopItems[activeShopItems.Count - shift].buttonAdInactive.gameObject.SetActive(IsItemForAdActive()
                                                                                                && !adAvailable);
            }
            panelMoney.Update();
            UpdateFreeCoinsPanel();
        }

        private bool IsGiftBoxUnlocked()
        {
            var economyManager = EconomyManager.GetInstance();
            var highestTierDiscovered = GameController.GetInstance().GetHighestItemDiscovered();
            var giftBoxUnlockTier = economyManager.GetGiftBoxUnlockTier();
            return highestTierDiscovered >= giftBoxUnlockTier;
        }

        public void InitIfNeeded()
        {
            if (items != null)
            {
                return;
            }

            // Creates one row for each value from 0 to the item tier count minus one, each
            // initialized with its index and this popup.
            items = new List<ShopItem>();
            for (int i = 0; i < EconomyManager.GetInstance().GetMaxItemTier(); i++)
            {
                GameObject itemObject = Instantiate(this.shopItemPrefab, Vector3.zero, Quaternion.identity, this.scrollboxContent);
                ShopItem itemScript = itemObject.GetComponent<ShopItem>();
                itemScript.Init(i, this);
                items.Add(itemScript);
            }
            this.tutorialHand.transform.SetAsLastSibling();
        }

        private void UpdateFreeCoinsPanel()
        {
            if (panelFreeCoinsAd == null)
            {
                return;
            }

            panelFreeCoinsAd.SetActive(IsFreeCoinsAdUnlocked());
            textFreeCoinsValue.text = GetCoinsForAdAmount().Repr();
        }

        public bool IsFreeCoinsAdUnlocked()
        {
            var economyManager = EconomyManager.GetInstance();
            var highestTierDiscovered = GameController.GetInstance().GetHighestItemDiscovered();
            var freeCoinsAdUnlockTier = economyManager.GetFreeCoinsAdUnlockTier();
            return highestTierDiscovered >= freeCoinsAdUnlockTier;
        }

        public void OnClickWatchFreeCoinsAd()
        {
            // The click is logged before the availability check, so clicks made with no ad ready
            // are counted too.
            AnalyticsManager.LogShopEvent(AnalyticsManager.ShopEvent.FreechipsClicked,
                AnalyticsManager.ShopEventPlace.Freechips,-1, GetCoinsForAdAmount(),0, 0, 0);
            var adAvailable = AdManager.GetInstance().IsAdAvailable();
            if (!adAvailable)
            {
                return;
            }
            AnalyticsManager.LogShopEvent(AnalyticsManager.ShopEvent.VideoStarted,
                AnalyticsManager.ShopEventPlace.Freechips,-1, GetCoinsForAdAmount(),0, 0, 0);
            // The prefs counter goes up when the ad starts, before its result is known.
            Reg.AddToPrefsValue(PREFS_KEY_FREE_COINS_ADS_COUNT, 1);
            AdManager.GetInstance().ShowAd(OnFreeCoinsAdFinished);
        }

        private void OnFreeCoinsAdFinished(bool success)
        {
            // VideoFinished is logged whether or not the ad succeeded; coins are granted only on
            // success, through the free coins popup.
            AnalyticsManager.LogShopEvent(AnalyticsManager.ShopEvent.VideoFinished,
                AnalyticsManager.ShopEventPlace.Freechips,-1, GetCoinsForAdAmount(),0, 0, 0);
            if (success)
            {
                HInt money = GetCoinsForAdAmount();
                PopupsManager.GetInstance().ShowFreeCoinsPopup(money, money);

                purchases.NotifyAboutAdPurchase();
            }
        }

        private HInt GetCoinsForAdAmount()
        {
            // The reward is the per-second value of the highest discovered tier times the shop
            // multiplier: 50 per second with a multiplier of 120 gives 6000.
            var highestTierDiscovered = GameController.GetInstance().GetHighestItemDiscovered();
            var coinsPerSecond = EconomyManager.GetInstance().GetSushiValuePerSecond(highestTierDiscovered);
            return coinsPerSecond * (double)EconomyManager.GetInstance().GetShopFreeCoinsMultiplier();
        }

        public List<ShopItem> GetActiveItems()
        {
            return activeShopItems;
        }

        public FreeShopGift GetFreeGiftPanel()
        {
            return GetComponentInChildren<FreeShopGift>(true);
        }
    }
}
