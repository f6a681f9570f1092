/*
 * Drives one row of the shop popup for a single item tier and offers it through up to four paths:
 * soft currency (OnBuy), hard currency (OnBuyForHC), a real-money product (OnBuyForMoney with its
 * callbacks) and a rewarded ad (OnClickWatchAd, then OnAdFinished). Init must run first, since it
 * sets the tier, price and active colors that Update and SetEnabled rely on. The shop switches the
 * row between these paths with SetEnabled, SetOnlyHardCurrencyPrice, SetOnlyMoneyPrice and
 * SetAdEnabled, and the IsAvailableVia methods read back which buttons are showing. Every
 * successful purchase is reported to the shop's PurchaseMonitor, and most also advance the buy
 * missions.
 */
using System;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using TankMerger.Enemies;
using TankMerger.Purchases;

namespace TankMerger
{
    public class ShopItem : MonoBehaviour
    {
        public Image imageIcon;
        public TextMeshProUGUI textItemName;

        public TextMeshProUGUI textPrice;
        public TextMeshProUGUI textPriceHC;
        public TextMeshProUGUI textPriceMoney;

        public TextMeshProUGUI textBuy;
        public Button buttonBuy;
        public Button buttonBuyHC;
        public Button buttonBuyMoney;
        public Button buttonAd;
        public Button buttonAdInactive;
        public Image imageCurrency;

        public GameObject labelNew;

        public Color iconInactiveColor;
        /// <summary>
        /// Captured from the inspector color in Init, so SetEnabled can restore it after showing
        /// the inactive color.
        /// </summary>
        Color iconActiveColor;
        public Color textBuyInactiveColor;
        Color textBuyActiveColor;

        public Image imageLock;

        int tier;
        PopupShop shop;

        /// <summary>
        /// Refreshed by UpdatePrice after Init and after each soft-currency attempt; Update
        /// compares it with the player's money every frame.
        /// </summary>
        HInt price;

        /// <summary>
        /// Hashed once per instance so the button animations can be played by hash.
        /// </summary>
        int animHashPressed = Animator.StringToHash("Pressed");

        string itemName = "";

        /// <summary>
        /// Set by SetEnabled; while it is false, Update keeps the buy button non-interactable even
        /// when the player can afford the item.
        /// </summary>
        bool itemAvailable = true;

        /// <summary>
        /// Guards the onPurchasesLoaded subscription, so SetOnlyMoneyPrice adds it at most once and
        /// OnDestroy removes it only if it was added.
        /// </summary>
        private bool purchaseManagerDelegateConnected;
        [SerializeField] private Animator buttonBuyAnim;
        [SerializeField] private Animator buttonBuyForHCAnim;
        [SerializeField] private Animator buttonBuyForMoneyAnim;

        /// <summary>
        /// PlayerPrefs counter that is bumped once per successful hard-currency purchase.
        /// </summary>
        private const string PREFS_KEY_HC_USE_COUNT = "popup_shop_offer_sushi_hc_use_count";

        void OnDestroy()
        {
            // Unsubscribing keeps the static event from calling into this object after it is
            // destroyed.
            if (purchaseManagerDelegateConnected)
            {
                MoneyPurchaseManager.onPurchasesLoaded -= UpdateRealMoneyPrice;
            }
        }

        private void Update()
        {
            // Runs every frame: the button is clickable only when the item is both available and
            // affordable, while the text color follows affordability alone.
            bool enough = GameController.GetInstance().HasMoney(price);
            buttonBuy.interactable = enough && itemAvailable;
            textBuy.color = enough ? textBuyActiveColor : textBuyInactiveColor;
        }

        public void Init(int itemTier, PopupShop shopPopup)
        {
            tier = itemTier;
            shop = shopPopup;

            var economy = EconomyManager.GetInstance();

            var item = economy.GetItemTierDesc(tier);
            imageIcon.overrideSprite = economy.GetItemSprite(tier);
            textItemName.text = itemName = item.name;

            // The active colors are whatever the row shows when Init runs, so calling Init after
            // SetEnabled(false) would capture the inactive icon color.
            iconActiveColor = imageIcon.color;
            textBuyActiveColor = textBuy.color;

            UpdatePrice();
        }

        public void SetEnabled(bool value)
        {
            itemAvailable = value;

            imageIcon.color = value ? iconActiveColor : iconInactiveColor;
            // A locked item hides its name as ??? and shows the lock in place of the price and buy
            // controls.
            textItemName.text = value ? itemName : "???";

            imageLock.gameObject.SetActive(!value);

            textPrice.gameObject.SetActive(value);
            textBuy.gameObject.SetActive(value);
            imageCurrency.gameObject.SetActive(value);

            buttonBuy.gameObject.SetActive(value);
            // The hard-currency and real-money buttons are hidden in both cases; only
            // SetOnlyHardCurrencyPrice or SetOnlyMoneyPrice bring them back.
            buttonBuyHC.gameObject.SetActive(false);
            buttonBuyMoney.gameObject.SetActive(false);
        }

        public void OnBuy()
        {
            // Checked before spending, so a full board costs the player nothing and shows the
            // no-slots popup instead.
            if (!GameController.GetInstance().IsSpawnSlotAvailable())
            {
                PopupsManager.GetInstance().ShowPopup(PopupsManager.Type.NoMoreGridSlots);
                AudioManager.GetInstance().PlaySound(AudioManager.Sfx.SushiInvalid);
                return;
            }

            // SpendMoney reports whether the charge went through; a failed attempt still logs the
            // click, with price 0.
            if(GameController.GetInstance().SpendMoney(price))
            {
                AnalyticsManager.LogShopEvent(AnalyticsManager.ShopEvent.PurchaseItemChipsClicked, 
                                              AnalyticsManager.ShopEventPlace.None,
                                              tier + 1,
                                              0, 0, price);

                ItemBox box = GameController.GetInstance().SpawnItemBox(tier);
                PopupShop.purchasesCountThisSession++;
                
                // The offer needs the new box to be upgradeable within the configured range, plus
                // at least one trigger: the player cannot afford another at this price, the
                // session count has reached the auto interval plus one, or no free slot is left.
                // With an interval of 4, the fifth purchase since the last offer qualifies. At
                // this point price is still the amount just paid, since UpdatePrice runs at the
                // end.
                bool upgradeConditionsSatisfied =
                    box.CanBeUpgraded(EconomyManager.GetInstance().GetShopOnBuyUpgradeOfferRange()) &
                    (!GameController.GetInstance().HasMoney(price) ||
                     PopupShop.purchasesCountThisSession >=
                     EconomyManager.GetInstance().GetShopOnBuyUpgradeOfferAutoInterval() + 1 ||
                     SlotsManager.GetInstance().GetFreeSlot() == null);
                
                // The offer also needs hard currency to be enabled or an ad to be available.
                bool canDisplayUpgradeOffer = 
                    EconomyManager.GetInstance().IsHardCurrencyEnabled() ||
                    AdManager.GetInstance().IsAdAvailable();

                if (upgradeConditionsSatisfied && canDisplayUpgradeOffer)
                {
                    AnalyticsManager.LogBonusEvent(AnalyticsManager.ShopboxEvent.ShopboxWindowOpened, tier + 1);

                    PopupsManager.GetInstance().ShowPopupLevelUpSushiFromShop(box);
                    // Resetting the counter restarts the interval count after each offer that is
                    // shown.
                    PopupShop.purchasesCountThisSession = 0;
                }

                EconomyManager.GetInstance().OnItemBought(tier);

                MissionsManager.GetInstance().AddMissionProgress(MissionsManager.Task.BuyXSushis, 1);
                MissionsManager.GetInstance().AddMissionProgress(MissionsManager.Task.BuyXSushisOfTier, 1, tier);

                if (buttonBuyAnim != null)
                {
                    buttonBuyAnim.Play(animHashPressed);
                }

                AudioManager.GetInstance().PlaySound(AudioManager.Sfx.SushiPurchase);
                shop.purchases.NotifyAboutScPurchase();
                TutorialManager.GetInstance().OnMergeItemBought();
            }
            else
            {
                AnalyticsManager.LogShopEvent(AnalyticsManager.ShopEvent.PurchaseItemChipsClicked,
                                              AnalyticsManager.ShopEventPlace.None,
                                              tier + 1,
                                              0, 0, 0);
            }

            // Runs after OnItemBought, so the next Update and click use the price the economy
            // gives now, whether or not the charge succeeded.
            UpdatePrice();
        }

        internal void SetOnlyHardCurrencyPrice()
        {
            buttonAd.gameObject.SetActive(false);
            buttonBuy.gameObject.SetActive(false);
            buttonBuyMoney.gameObject.SetActive(false);

            buttonBuyHC.gameObject.SetActive(true);
            // OnBuyForHC later parses this label back into the cost it charges.
            textPriceHC.text = EconomyManager.GetInstance().GetMaxPlusOneShopHardCurrencyCost().ToString();
        }

        public bool IsAvailableViaHardCurrency()
        {
            // Availability is read from which buttons are active, so these results reflect
            // whichever of the Set methods ran last rather than any stored flag.
            return buttonBuyHC.gameObject.activeSelf;
        }

        public bool IsAvailableViaAd()
        {
            return buttonAd.gameObject.activeSelf;
        }


        internal void SetOnlyMoneyPrice() 
        {
            buttonAd.gameObject.SetActive(false);
            buttonBuy.gameObject.SetActive(false);
            buttonBuyHC.gameObject.SetActive(false);

            buttonBuyMoney.gameObject.SetActive(true);
            
            // Sets the label now and again whenever MoneyPurchaseManager raises onPurchasesLoaded.
            UpdateRealMoneyPrice();

            if (!purchaseManagerDelegateConnected)
            {
                MoneyPurchaseManager.onPurchasesLoaded += UpdateRealMoneyPrice;
                purchaseManagerDelegateConnected = true;
            }
        }

        private void UpdateRealMoneyPrice()
        {
            textPriceMoney.text = MoneyPurchaseManager.Instance().GetPrice(ProductId.HighestShopItem);
        }


        public void OnBuyForHC()
        {
            // The cost comes from the label text set by SetOnlyHardCurrencyPrice; int.Parse throws
            // if that text is not a plain integer.
            var gemsCost = int.Parse(textPriceHC.text);
            AnalyticsManager.LogShopEvent(AnalyticsManager.ShopEvent.PurchaseItemHardClicked,
                                          AnalyticsManager.ShopEventPlace.None,
                                          tier + 1,
                                          0, 0, 0, gemsCost);

            bool purchaseSuccess = GameController.GetInstance().SpendMoneyHard((ulong)gemsCost, true, tier);
            if (purchaseSuccess)
            {
                Reg.AddToPrefsValue(PREFS_KEY_HC_USE_COUNT, 1);

                // The item is queued as a BonusFromShop box rather than spawned at once, and this
                // path makes no slot check.
                GameController.GetInstance().AddQueuedItemBox(tier, ItemBox.Type.BonusFromShop);

                AnimateSuccessfullPurchase(buttonBuyForHCAnim);

                AudioManager.GetInstance().PlaySound(AudioManager.Sfx.SushiPurchase);
                shop.purchases.NotifyAboutHcPurchase();

                MissionsManager.GetInstance().AddMissionProgress(MissionsManager.Task.BuyXSushis, 1);
                MissionsManager.GetInstance().AddMissionProgress(MissionsManager.Task.BuyXSushisOfTier, 1, tier);
            }
        }

        public void OnBuyForMoney()
        {
            AnalyticsManager.LogShopEvent(AnalyticsManager.ShopEvent.PurchaseItemIapClicked,
                                          AnalyticsManager.ShopEventPlace.HighestShopItem,
                                          tier + 1);
            
            AnalyticsManager.LogInAppPurchaseEvent(AnalyticsManager.InAppPurchaseEvent.Attempt,
                                                   ProductId.HighestShopItem,
                                                   AnalyticsManager.InAppPlace.Shop,
                                                   tier + 1);
            
            // This only starts the store purchase; the result arrives later through the OnBought,
            // OnPurchaseFailed or OnPurchaseCancelled callbacks.
            MoneyPurchaseManager.Instance().BuyProduct(ProductId.HighestShopItem, OnBought, OnPurchaseFailed,
                OnPurchaseCancelled);
        }

        private void OnBought()
        {
            AnalyticsManager.LogInAppPurchaseEvent(AnalyticsManager.InAppPurchaseEvent.Completed,
                                                    ProductId.HighestShopItem,
                                                    AnalyticsManager.InAppPlace.Shop,
                                                    tier + 1);
            
            GameController.GetInstance().AddQueuedItemBox(tier, ItemBox.Type.BonusFromShop);
            AnimateSuccessfullPurchase(buttonBuyForMoneyAnim);
            AudioManager.GetInstance().PlaySound(AudioManager.Sfx.SushiPurchase);
            // Reported through the hard-currency notification, so it counts toward the monitor
            // only when spendingHcInShopCountsAsPurchase is enabled in the config.
            shop.purchases.NotifyAboutHcPurchase();
            PopupsManager.GetInstance().ShowPopupPurchaseFeedback(true);

            MissionsManager.GetInstance().AddMissionProgress(MissionsManager.Task.BuyXSushis, 1);
            MissionsManager.GetInstance().AddMissionProgress(MissionsManager.Task.BuyXSushisOfTier, 1, tier);
        }

        private void OnPurchaseFailed()
        {
            // Failure and cancellation show the same negative feedback and differ only in the
            // logged event.
            PopupsManager.GetInstance().ShowPopupPurchaseFeedback(false);
            AnalyticsManager.LogInAppPurchaseEvent(AnalyticsManager.InAppPurchaseEvent.Failed,
                                                    ProductId.HighestShopItem,
                                                    AnalyticsManager.InAppPlace.Shop,
                                                    tier + 1);
        }

        private void OnPurchaseCancelled()
        {
            PopupsManager.GetInstance().ShowPopupPurchaseFeedback(false);
            AnalyticsManager.LogInAppPurchaseEvent(AnalyticsManager.InAppPurchaseEvent.Cancelled,
                                                    ProductId.HighestShopItem,
                                                    AnalyticsManager.InAppPlace.Shop,
                                                    tier + 1);
        }

        private void AnimateSuccessfullPurchase(Animator buttonBuyForX)
        {
            // The animators are optional serialized fields, so a missing one just skips the press
            // animation.
            if (buttonBuyForX != null)
            {
                buttonBuyForX.Play(animHashPressed);
            }
        }

        public void OnClickWatchAd()
        {
            // The ad counter rises when the ad is requested, before its outcome is known.
            Reg.AddToPrefsValue(PopupShop.PREFS_KEY_FREE_SUSHI_ADS_COUNT);
            
            // Ad events log tier -1, not this row's tier.
            AnalyticsManager.LogShopEvent(AnalyticsManager.ShopEvent.FreeitemClicked,
                                          AnalyticsManager.ShopEventPlace.Freeitem,
                                          tier: -1);
            
             AnalyticsManager.LogShopEvent(AnalyticsManager.ShopEvent.VideoStarted,
                                           AnalyticsManager.ShopEventPlace.Freeitem,
                                           tier: -1);
            
            AdManager.GetInstance().ShowAd(OnAdFinished);
        }

        private void OnAdFinished(bool success)
        {
            AnalyticsManager.LogShopEvent(AnalyticsManager.ShopEvent.VideoFinished,
                                          AnalyticsManager.ShopEventPlace.Freeitem,
                                          tier: -1);
            
            // VideoFinished is logged even when the ad fails; only a successful view queues a
            // regular box and notifies the monitor.
            if (success)
            {
                GameController.GetInstance().AddQueuedItemBox(tier, ItemBox.Type.Regular);
                PopupsManager.GetInstance().ShowPopup(PopupsManager.Type.FreeSushiReceived);
                shop.purchases.NotifyAboutAdPurchase();
            }
        }

        public void SetAdEnabled(bool value)
        {
            // VideoEnabled is logged only on the change from hidden to shown, so repeated calls
            // with true add no duplicate events.
            if (value && !buttonAd.gameObject.activeSelf)
            {
                AnalyticsManager.LogShopEvent(AnalyticsManager.ShopEvent.VideoEnabled,
                                              AnalyticsManager.ShopEventPlace.Freeitem,
                                              tier: -1);
            }
            
            buttonAd.gameObject.SetActive(value);
        }


        // PRIVATE METHODS //////////////////////////////////////////////////////////

        private void UpdatePrice()
        {
            // Stores the economy's price for this tier and shows it through HInt.Repr.
            var economy = EconomyManager.GetInstance();
            price = economy.GetSushiPrice(tier);
            textPrice.text = price.Repr();
        }

        public int GetTier()
        {
            return tier;
        }

        public HInt GetPrice()
        {
            return price;
        }

        public void SetNew(bool value)
        {
            labelNew.SetActive(value);
        }
    }
}
