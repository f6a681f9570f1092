/*
 * Offers a bag of coins with three ways out: claim the base amount, watch an ad for a multiplied
 * amount, or pay hard currency for a multiplied amount. OnEnable reads the base bonus and resets
 * the coin animation frozen at its first frame. Claim unfreezes it and credits the coins as
 * delayed income once the clip has played. The two upgrade paths hand the before and after amounts
 * to the free coins popup, and both close this popup as soon as that popup is requested. Player
 * prefs counters and analytics events record which path was taken.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace TankMerger
{
    public class PopupCoinsBag : Popup
    {
        public const string PREFS_KEY_DISMISS_COUNT = "popup_coins_bag_dismiss_count";
        public const string PREFS_KEY_ADS_COUNT = "popup_coins_bag_ads_count";
        public const string PREFS_KEY_HC_USE_COUNT = "popup_coins_bag_hc_use_count";

        public TextMeshProUGUI textCoins;
        
        [SerializeField]
        private Button buttonWatchAd;

        [SerializeField]
        private Button buttonWatchAdInactive;

        [SerializeField]
        private Button buttonUpgradeHC;

        [SerializeField]
        private TextMeshProUGUI upgradeButtonText;

        [SerializeField]
        private TextMeshProUGUI upgradeUsingHCButtonText;

        [SerializeField]
        private string animationClipName;

        [SerializeField]
        private TextMeshProUGUI textHardCurrency;

        [SerializeField]
        private TextMeshProUGUI textHardCurrencyCost;

        private Animation coinsAnimation;

        /// <summary>
        /// The base bonus captured on enable. Every payout and every multiplier on this popup is
        /// based on this value.
        /// </summary>
        private HInt money = 0;
        /// <summary>
        /// Reset on each enable. It stops a double tap on Claim from starting a second payout.
        /// </summary>
        private bool claimed;


        private void Awake()
        {
            coinsAnimation = GetComponent<Animation>();
        }

        private void Update()
        {
            // Re-evaluated every frame, so the active and inactive ad buttons swap as soon as ad
            // availability changes.
            buttonWatchAd.gameObject.SetActive(AdManager.GetInstance().IsAdAvailable());
            buttonWatchAdInactive.gameObject.SetActive(!AdManager.GetInstance().IsAdAvailable());
        }

        private void OnEnable()
        {
            // Calls into Popup explicitly so that the background tap still closes this popup.
            base.OnEnable();

            AudioManager.GetInstance().PlaySound(AudioManager.Sfx.SushiPopup);
            money = CoinsBagManager.GetBaseBonusValue();
            claimed = false;

            if (textCoins != null)
                textCoins.text = "+" + money.Repr();

            //*******************************  track  ********************************************//
            AnalyticsManager.LogEventTrackBonus(AnalyticsManager.TrackBonusEvent.TrackbonusWindowOpen, CoinsBagManager.GetBaseBonusValue(), 0, 0);
            //************************************************************************************//

            SuperSushiMergeGameplayConfig gameplayConfig = GameController.GetInstance().GetGameplayConfig();
            EconomyManager em = EconomyManager.GetInstance();
            // The labels combine the config prefix with the current multipliers. The same
            // multipliers are read again when an upgrade is applied.
            upgradeButtonText.text = gameplayConfig.getButtonsPrefix + em.GetCoinsBagAdMultiplier();
            upgradeUsingHCButtonText.text = gameplayConfig.getButtonsPrefix + em.GetCoinsBagHardCurrencyMultiplier(); 
            // The hard-currency upgrade button only appears while hard currency is enabled in the
            // economy.
            buttonUpgradeHC.gameObject.SetActive(EconomyManager.GetInstance().IsHardCurrencyEnabled());
            textHardCurrency.text = GameController.GetInstance().GetMoneyHardString();
            textHardCurrencyCost.text = EconomyManager.GetInstance().GetCoinBagHcUpgradeCost().ToString();
            ResetCoinsAnimation();
        }

        private void OnDisable()
        {
            base.OnDisable();

            // Runs on every disable, so the dismiss count also rises after a claim or an upgrade,
            // not only after a background tap.
            Reg.AddToPrefsValue(PREFS_KEY_DISMISS_COUNT, 1);

            //*******************************  track  ********************************************//
            AnalyticsManager.LogEventTrackBonus(AnalyticsManager.TrackBonusEvent.TrackbonusClaimClicked, CoinsBagManager.GetBaseBonusValue(), 0, 0);
            //************************************************************************************//
        }

        private void ResetCoinsAnimation()
        {
            // Time 0 with speed 0 shows the first frame without playing. OnClickClaim later sets
            // the speed to 1 to run the clip.
            coinsAnimation[animationClipName].time = 0;
            coinsAnimation[animationClipName].speed = 0;
            coinsAnimation.Play(animationClipName);
        }

        public void OnClickClaim()
        {
            if (claimed)
                return;
            claimed = true;
            // The payout coroutine and the clip start together. The payout is timed to the clip's
            // length, so the coins arrive as the animation ends.
            StartCoroutine(FinalizeBonusMoney());
            coinsAnimation[animationClipName].speed = 1f;
            AudioManager.GetInstance().PlaySound(AudioManager.Sfx.SushiCoinsReward);
        }


        IEnumerator FinalizeBonusMoney()
        {
            float moneyAnimDelay = coinsAnimation.GetClip(animationClipName).length;
            // The money is credited with a delay equal to the clip length, and the popup closes
            // after the same wait.
            GameController.GetInstance().AddDelayedIncome(money, moneyAnimDelay);
            yield return new WaitForSeconds(moneyAnimDelay);
            PopupsManager.GetInstance().HidePopup(this);
        }

        public void OnClickButtonUpgrade()
        {
            //*******************************  track  ********************************************//
            AnalyticsManager.LogEventTrackBonus(AnalyticsManager.TrackBonusEvent.WatchVideoClicked, CoinsBagManager.GetBaseBonusValue(), 0, 0);
            AnalyticsManager.LogEventTrackBonus(AnalyticsManager.TrackBonusEvent.VideoStarted, CoinsBagManager.GetBaseBonusValue(), 0, 0);
            //************************************************************************************//

            AdManager.GetInstance().ShowAd(OnAdFinished);
        }

        public void OnClickButtonUpgradeHC()
        {
            // The cost is cast to int and then to ulong for spending.
            int price = (int)EconomyManager.GetInstance().GetCoinBagHcUpgradeCost();
            // For example, a base of 100 with a multiplier of 3 gives 300, and analytics record
            // the gain of 200.
            HInt newBonus = money * EconomyManager.GetInstance().GetCoinsBagHardCurrencyMultiplier();

            // The bonus is only granted if the hard currency is actually deducted.
            if (GameController.GetInstance().SpendMoneyHard((ulong)price))
            {
                //*******************************  track  ********************************************//
                AnalyticsManager.LogEventTrackBonus(AnalyticsManager.TrackBonusEvent.TradeHardClicked, CoinsBagManager.GetBaseBonusValue(), (newBonus - money), price);
                //************************************************************************************//

                PopupsManager.GetInstance().ShowFreeCoinsPopup(money, newBonus);
                Reg.AddToPrefsValue(PREFS_KEY_HC_USE_COUNT, 1);
                PopupsManager.GetInstance().HidePopup(this);

                AudioManager.GetInstance().PlaySound(AudioManager.Sfx.SushiPurchase);
            }
            else
            {
                //*******************************  track  ********************************************//
                AnalyticsManager.LogEventTrackBonus(AnalyticsManager.TrackBonusEvent.TradeHardClicked, CoinsBagManager.GetBaseBonusValue(), (newBonus - money), 0);
                // When the player cannot pay, both the failed trade and the buy prompt are logged,
                // and the popup stays open.
                AnalyticsManager.LogEventTrackBonus(AnalyticsManager.TrackBonusEvent.BuyHardClicked, CoinsBagManager.GetBaseBonusValue(), 0, 0);
                //************************************************************************************//
            }
        }

        private void OnAdFinished(bool success)
        {
            // Computed before checking success, because both branches log the difference.
            HInt newBonus = money * EconomyManager.GetInstance().GetCoinsBagAdMultiplier();
            if (success)
            {
                //*******************************  track  ********************************************//
                AnalyticsManager.LogEventTrackBonus(AnalyticsManager.TrackBonusEvent.VideoFinished, CoinsBagManager.GetBaseBonusValue(), (newBonus - money), 0);
                //************************************************************************************//

                Reg.AddToPrefsValue(PREFS_KEY_ADS_COUNT, 1);
                // A watched ad hands over to the free coins popup with the multiplied amount.
                PopupsManager.GetInstance().ShowFreeCoinsPopup(money, newBonus);
            }
            else
            {
                //*******************************  track  ********************************************//
                AnalyticsManager.LogEventTrackBonus(AnalyticsManager.TrackBonusEvent.VideoFinished, CoinsBagManager.GetBaseBonusValue(), (newBonus - money), 0);
                //************************************************************************************//

                GameController.GetInstance().AddMoney(money);
            }

            // Both outcomes close this popup, which also triggers the dismiss counter in
            // OnDisable.
            PopupsManager.GetInstance().HidePopup(this);
        }
    }
}
