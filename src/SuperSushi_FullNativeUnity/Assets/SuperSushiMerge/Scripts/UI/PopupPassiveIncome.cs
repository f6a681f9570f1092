/*
 * Offers the money earned while away, set through Setup, with three ways to take it: closing
 * collects the base amount, while a rewarded ad or a hard-currency payment hands a multiplied
 * amount to the free-coins popup. moneyAwarded records that the reward was handled, and OnDisable
 * pays the base amount if it was not, so the earnings reach the player either way. Offline time
 * and happy-hour inactive seconds are marked consumed, at once or when the free-coins popup is
 * claimed. Prefs counters track dismissals, ads watched and hard-currency uses.
 */
using UnityEngine.UI;
using UnityEngine;
using TMPro;

namespace TankMerger
{
    public class PopupPassiveIncome : Popup
    {
        /// <summary>
        /// Player-prefs keys, each incremented by one on close, on a finished ad and on a paid
        /// hard-currency upgrade respectively.
        /// </summary>
        public const string PREFS_KEY_DISMISS_COUNT = "popup_passive_income_sushi_dismiss_count";
        public const string PREFS_KEY_ADS_COUNT = "popup_passive_income_sushi_ads_count";
        public const string PREFS_KEY_HC_USE_COUNT = "popup_passive_income_sushi_hc_use_count";
        public TextMeshProUGUI textMoney;
        public TextMeshProUGUI textDoubleMoney;
        [SerializeField]
        private TextMeshProUGUI textHardCurrency;
        [SerializeField]
        private TextMeshProUGUI textHardCurrencyPrice;
        public Button buttonWatchAd;
        public Button buttonWatchAdInactive;
        public Button buttonWatchUpgradeHC;

        public Button buttonClose;

        /// <summary>
        /// Base earnings from Setup, used by all three payouts and every analytics call.
        /// </summary>
        HInt money;
        bool moneyAwarded;

        /// <summary>
        /// Polled every frame because welcome-back ad availability can change while the popup is
        /// open; the active ad button also hides once money is awarded.
        /// </summary>
        void Update()
        {
            var offlineAdAvailable = AdManager.GetInstance().IsWelcomeBackAdAvailable();
            buttonWatchAd.gameObject.SetActive(offlineAdAvailable && !moneyAwarded);
            buttonWatchAdInactive.gameObject.SetActive(!offlineAdAvailable);
        }

        private void OnEnable()
        {
            base.OnEnable();

            // Reset on every enable so a reopened popup can pay out again; the open event reports
            // the amount from the last Setup.
            moneyAwarded = false;
            AudioManager.GetInstance().PlaySound(AudioManager.Sfx.SushiPopup);
            AnalyticsManager.LogEventWelcomeBack(AnalyticsManager.WelcomeBackEvent.WelcomebackWindowOpen, money, (HInt)0);

            var config = GameController.GetInstance().GetGameplayConfig();
            if (config != null)
            {
                // Labels are the config prefix followed by the multiplier, set only when a
                // gameplay config exists.
                buttonWatchAd.GetComponentInChildren<TextMeshProUGUI>().text = $"{config.getButtonsPrefix}{EconomyManager.GetInstance().GetWelcomeBackAdMultiplier()}";
                buttonWatchUpgradeHC.GetComponentInChildren<TextMeshProUGUI>().text = $"{config.getButtonsPrefix}{EconomyManager.GetInstance().GetWelcomeBackHardCurrencyMultiplier()}";
            }
            textHardCurrency.text = GameController.GetInstance().GetMoneyHardString();
            textHardCurrencyPrice.text = EconomyManager.GetInstance().GetHardCurrencyPassiveMoneyUpgradeCost().ToString();
        }

        private void OnDisable()
        {
            base.OnDisable();

            if (!moneyAwarded)
            { 
                AddEarnedMoney(money);
            }

            AnalyticsManager.LogEventWelcomeBack(AnalyticsManager.WelcomeBackEvent.WelcomebackWindowClose, money, (HInt)0);
        }

        private void UseDefaultButtonsVisibility(bool defaultVisibility)
        {
            buttonClose.gameObject.SetActive(defaultVisibility);
        }

        public void Setup(HInt moneyEarned)
        {
            money = moneyEarned;
            textMoney.text = "+" + money.Repr();
            // The doubled label shows money × 2, so 150 earned shows +300.
            textDoubleMoney.text = "+" + (money * 2).Repr();
            textDoubleMoney.gameObject.SetActive(true);
            buttonWatchUpgradeHC.gameObject.SetActive(EconomyManager.GetInstance().IsHardCurrencyEnabled());

            UseDefaultElementsVisibility(true);
        }

        /// <summary>
        /// Pays the base amount directly; AddEarnedMoney sets moneyAwarded, so OnDisable does not
        /// pay again.
        /// </summary>
        public void OnClickButtonClose()
        {
            AddEarnedMoney(money);
            Reg.AddToPrefsValue(PREFS_KEY_DISMISS_COUNT, 1);
        }

        /// <summary>
        /// targetMoney is the base times the ad multiplier, e.g. 100 × 3 = 300. A finished ad
        /// passes both amounts to the free-coins popup, whose claim later marks the time consumed;
        /// an unfinished ad pays the base amount at once. moneyAwarded is set before hiding either
        /// way, which keeps OnDisable from paying a second time.
        /// </summary>
        public void OnClickButtonUpgrade()
        {
            var targetMoney = money * EconomyManager.GetInstance().GetWelcomeBackAdMultiplier();
            void OnAdFinished(bool success)
            {
                if (success)
                {
                    Reg.AddToPrefsValue(PREFS_KEY_ADS_COUNT, 1);
                    MarkOfflineTimeAsConsumedWhenClaimingCoins();
                    PopupsManager.GetInstance().ShowFreeCoinsPopup(money, targetMoney);
                    AnalyticsManager.LogEventWelcomeBack(AnalyticsManager.WelcomeBackEvent.VideoFinished, money, targetMoney - money, 0);
                }
                else
                {
                    AddEarnedMoney(money);
                    AnalyticsManager.LogEventWelcomeBack(AnalyticsManager.WelcomeBackEvent.VideoFinished, money, 0, 0);
                }

                moneyAwarded = true;
                PopupsManager.GetInstance().HidePopup(this);
            }
            AnalyticsManager.LogEventWelcomeBack(AnalyticsManager.WelcomeBackEvent.WatchVideoClicked, money, (HInt)0);
            AnalyticsManager.LogEventWelcomeBack(AnalyticsManager.WelcomeBackEvent.VideoStarted, money, (HInt)0);
            AdManager.GetInstance().ShowWelcomeBackAd(OnAdFinished);
        }

        /// <summary>
        /// Delays marking offline time and happy-hour inactive seconds as consumed until the
        /// free-coins popup raises its claimed event.
        /// </summary>
        private static void MarkOfflineTimeAsConsumedWhenClaimingCoins()
        {
            var popupFreeCoins = (PopupFreeCoins) PopupsManager.GetInstance().GetPopup(PopupsManager.Type.FreeCoins);
            popupFreeCoins.onFreeCoinsClaimed += () => OfflineTimer.SetTimeConsumed(true);
            popupFreeCoins.onFreeCoinsClaimed += HappyHourManager.GetInstance().SetInactiveSecondsConsumed;
        }

        /// <summary>
        /// Only a successful spend hands the multiplied amount to the free-coins popup, counts the
        /// use and closes this popup. On failure nothing is paid and the popup stays open, logging
        /// both the trade and the buy events.
        /// </summary>
        public void OnClickButtonUpgradeHC()
        {
            var cost = EconomyManager.GetInstance().GetHardCurrencyPassiveMoneyUpgradeCost();
            var targetMoney = money * EconomyManager.GetInstance().GetWelcomeBackHardCurrencyMultiplier();
            var success = GameController.GetInstance().SpendMoneyHard((ulong)cost);
            if (success)
            {
                AnalyticsManager.LogEventWelcomeBack(AnalyticsManager.WelcomeBackEvent.TradeHardClicked, money, targetMoney - money, cost);
                MarkOfflineTimeAsConsumedWhenClaimingCoins();
                PopupsManager.GetInstance().ShowFreeCoinsPopup(money, targetMoney);
                Reg.AddToPrefsValue(PREFS_KEY_HC_USE_COUNT, 1);

                moneyAwarded = true;
                PopupsManager.GetInstance().HidePopup(this);
                AudioManager.GetInstance().PlaySound(AudioManager.Sfx.SushiPurchase);
            }
            else
            {
                AnalyticsManager.LogEventWelcomeBack(AnalyticsManager.WelcomeBackEvent.TradeHardClicked, money, 0, 0);
                AnalyticsManager.LogEventWelcomeBack(AnalyticsManager.WelcomeBackEvent.BuyHardClicked, money, 0, 0);
            }
        }

        /// <summary>
        /// Hides the amount text, close, ad and hard-currency buttons, credits the amount, and
        /// marks offline time and happy-hour inactive seconds consumed.
        /// </summary>
        private void AddEarnedMoney(HInt amount)
        {
            UseDefaultElementsVisibility(false);

            buttonWatchAd.gameObject.SetActive(false);
            buttonWatchUpgradeHC.gameObject.SetActive(false);
            GameController.GetInstance().AddMoney(amount);

            moneyAwarded = true;
            OfflineTimer.SetTimeConsumed(true);
            HappyHourManager.GetInstance().SetInactiveSecondsConsumed();
        }
        
        private void UseDefaultElementsVisibility(bool defaultVisibility)
        {
            UseDefaultTextsVisibility(defaultVisibility);
            UseDefaultButtonsVisibility(defaultVisibility);
        }

        private void UseDefaultTextsVisibility(bool defaultVisibility)
        {
            textMoney.gameObject.SetActive(defaultVisibility);
        }
    }
}
