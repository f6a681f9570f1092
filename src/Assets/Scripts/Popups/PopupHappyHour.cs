/*
 * Runs the happy-hour income multiplier popup, where the player adds multiplier time by watching
 * ads or fills it at once with hard currency. Update rebuilds nearly all of its state every frame
 * from HappyHourManager and EconomyManager. It picks one of three layouts from the time left and
 * the ad progress, smooths a jittering gauge arrow, writes the cost and multiplier texts and
 * toggles the ad buttons. The click handlers change state through AdManager, GameController and
 * HappyHourManager, and leave the redrawing to the next Update. Opening, closing and each ad or
 * purchase step are logged as income-multiplier events.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace TankMerger
{
    public class PopupHappyHour : Popup
    {
        /// <summary>
        /// Counts successful happy-hour ads in player prefs.
        /// </summary>
        public const string PREFS_KEY_HAPPY_HOUR_ADS_COUNT = "happy_hour_ads_count";

        /// <summary>
        /// Arrow angles are in degrees. With no ads the arrow rests at 15; otherwise it turns 60
        /// degrees clockwise for each ad beyond the first.
        /// </summary>
        private const float ARROW_PROGRESS_ROTATION_STEP = -60f;
        private const float ARROW_PROGRESS_ROTATION_NO_ADS = 15f;

        public Image imageAdsProgress;
        public Transform imageProgressArrow;
        public TextMeshProUGUI textMultiplier;
        public TextMeshProUGUI textTimeLeft;
        public TextMeshProUGUI textHardCurrency;
        public GameObject buttonHCNoAds;
        public TutorialHand[] tutorialHands;
        public TutorialHand tutorialHandClose;
        public GameObject buttonClose;
        public Button buttonBackgroundClose;
        public GameObject buttonOpenHCShop;
        public GameObject textNoAds;
        public GameObject textNoAdsHeader;
        /// <summary>
        /// Indexed by the Layout enum's integer value: element 0 shows for Inactive, element 1 for
        /// Active, and element 2, if the array has one, for ActiveNoAds.
        /// </summary>
        public GameObject[] layouts = new GameObject[2];
        public Button activeLayoutButtonAds;
        public Button activeLayoutButtonAdInactive;
        public Button inactiveLayoutButtonAds;
        public Button inactiveLayoutButtonAdInactive;
        public TextMeshProUGUI[] textsMultipliers;
        public TextMeshProUGUI[] textsMultipliersTime;
        public TextMeshProUGUI[] textActivateHCCost;

        private float adsProgress;

        /// <summary>
        /// Holds the last 20 jittered target angles. The arrow shows their mean, so it wobbles
        /// around the target instead of jumping.
        /// </summary>
        private List<float> arrowRotationBuffer = new List<float>();

        private void OnEnable()
        {
            base.OnEnable();

            AudioManager.GetInstance().PlaySound(AudioManager.Sfx.SushiPopup, 1f);
            AnalyticsManager.LogEventIncomeMultiplier(AnalyticsManager.IncomeMultiplierEvent.MultiplierWindowOpen, 0);

            if (AdManager.GetInstance().IsAdAvailable())
            {
                AnalyticsManager.LogEventIncomeMultiplier(AnalyticsManager.IncomeMultiplierEvent.VideoEnabled, 0);
            }
        }

        private void OnDisable()
        {
            base.OnDisable();

            AnalyticsManager.LogEventIncomeMultiplier(AnalyticsManager.IncomeMultiplierEvent.MultiplierWindowClose, 0);
        }

        private enum Layout { Inactive, Active, ActiveNoAds }

        private void Update()
        {
            int timeLeft = HappyHourManager.GetInstance().GetSecondsLeft();

            Layout layout = Layout.Inactive;
            bool active = timeLeft > 0;
            textMultiplier.gameObject.SetActive(timeLeft > 0);
            textTimeLeft.gameObject.SetActive(timeLeft > 0);

            // The multiplier is cast to int, so any fraction is dropped from the label.
            textMultiplier.text = "Income: x" + (int)EconomyManager.GetInstance().GetHappyHourMultiplierForTime(timeLeft);
            textTimeLeft.text = HappyHourManager.GetInstance().GetFormattedTimeLeft();

            int activeAdsNum = HappyHourManager.GetInstance().GetActiveAdsNum();
            // Float division gives the fill fraction, so 2 of 4 allowed ads gives 0.5.
            adsProgress = (float)activeAdsNum / EconomyManager.GetInstance().GetHappyHourMaxAds();
            imageAdsProgress.fillAmount = adsProgress;

            Vector3 arrowLocalRotation = imageProgressArrow.localRotation.eulerAngles;
            float step = ARROW_PROGRESS_ROTATION_NO_ADS;
            if (activeAdsNum > 0)
            {
                // For example, 3 active ads give (3 - 1) * -60 = -120 degrees and 1 ad gives 0.
                // The random offset of up to 20 degrees either way is added on top.
                step = (activeAdsNum - 1) * ARROW_PROGRESS_ROTATION_STEP;
            }
            step += UnityEngine.Random.Range(-20f, 20f);
            arrowRotationBuffer.Add(step);
            while (arrowRotationBuffer.Count > 20)
            {
                arrowRotationBuffer.RemoveAt(0);
            }
            // Averaging the buffered angles smooths out the random offsets.
            arrowLocalRotation.z = Utils.GetAverage(arrowRotationBuffer);
            imageProgressArrow.localRotation = Quaternion.Euler(arrowLocalRotation);

            // While happy hour is running, a progress of 1 means every allowed ad has been used,
            // which selects ActiveNoAds.
            if (active)
            {
                if (adsProgress < 1f)
                {
                    layout = Layout.Active;
                }
                else
                {
                    layout = Layout.ActiveNoAds;
                }
            }

            if (buttonHCNoAds != null && layout == Layout.ActiveNoAds)
            {
                // This button is toggled only in the ActiveNoAds layout; in the other layouts it
                // keeps whatever state it last had.
                buttonHCNoAds.SetActive(GetAdsMissing() > 0);
            }

            if (textActivateHCCost != null)
            {
                for (int i = 0; i < textActivateHCCost.Length; i++)
                {
                    // The price equals the number of ads still missing, so with 4 allowed ads and
                    // 1 watched the texts read 3.
                    int hcActivationPrice = GetHCActivationPrice();
                    textActivateHCCost[i].text = $"{ hcActivationPrice }";
                }
            }

            if (textHardCurrency != null)
            {
                textHardCurrency.text = GameController.GetInstance().GetMoneyHardString();
            }

            for (int i = 0; i < textsMultipliers.Length; i++)
            {
                int multi = (int)EconomyManager.GetInstance().GetHappyHourMultiplier(i);
                // Replace only has an effect while "{X}" is still in the text. After the first
                // substitution the placeholder is gone, so later frames leave the number
                // unchanged.
                textsMultipliers[i].text = textsMultipliers[i].text.Replace("{X}", multi + "");
            }

            for (int i = 0; i < textsMultipliersTime.Length; i++)
            {
                // Integer division by 60 drops any remainder. A base time of 1800 gives 30, 60 and
                // 90 for the first three texts.
                int time = (EconomyManager.GetInstance().GetHappyHourTime()  * (i + 1)) / 60;
                textsMultipliersTime[i].text = textsMultipliersTime[i].text.Replace("{X}", time + "");
            }

            // Every frame forces the tutorial hands hidden and the close and shop controls shown.
            for (int i = 0; i < tutorialHands.Length; i++)
            {
                tutorialHands[i].gameObject.SetActive(false);
            }
            tutorialHandClose.gameObject.SetActive(false);
            buttonClose.SetActive(true);
            buttonOpenHCShop.SetActive(true);
            buttonBackgroundClose.enabled = true;
            textNoAds.SetActive(true);

            for (int i = 0; i < layouts.Length; i++)
            {
                bool layoutActive = ((int)layout == i);
                // SetActive is called only when the state actually differs.
                if (layouts[i].activeSelf != layoutActive)
                {
                    layouts[i].SetActive(layoutActive);
                }
            }

            SetAdButtonAvailability();
        }

        private void SetAdButtonAvailability()
        {
            bool isAdAvailable = AdManager.GetInstance().IsAdAvailable();

            activeLayoutButtonAds.gameObject.SetActive(isAdAvailable);
            inactiveLayoutButtonAds.gameObject.SetActive(isAdAvailable);

            activeLayoutButtonAdInactive.gameObject.SetActive(!isAdAvailable);
            inactiveLayoutButtonAdInactive.gameObject.SetActive(!isAdAvailable);
        }

        public void OnClickActivate()
        {
            AnalyticsManager.LogEventIncomeMultiplier(AnalyticsManager.IncomeMultiplierEvent.WatchVideoClicked, 0);

            if (AdManager.GetInstance().IsAdAvailable())
            {
                AnalyticsManager.LogEventIncomeMultiplier(AnalyticsManager.IncomeMultiplierEvent.VideoStarted, 0);
                AdManager.GetInstance().ShowAd(OnAdFinished);
            }
            else
            {
                // If no ad is available, the activate button closes the popup instead.
                PopupsManager.GetInstance().HidePopup(this);
            }
        }

        public void OnClickActivateHC()
        {
            int hcActivationPrice = GetHCActivationPrice();

            AnalyticsManager.LogEventIncomeMultiplier(AnalyticsManager.IncomeMultiplierEvent.TradeHardClicked, hcActivationPrice);

            // On a successful payment the timer is filled to its maximum; on a failed one only the
            // buy-hard click is logged.
            if (GameController.GetInstance().SpendMoneyHard((ulong)hcActivationPrice, true))
            {
                HappyHourManager.GetInstance().MaxOutSeconds();
                UfoManager.GetInstance().EnableOffer(UfoManager.OfferType.HappyHour);
            }
            else
            {
                AnalyticsManager.LogEventIncomeMultiplier(AnalyticsManager.IncomeMultiplierEvent.BuyHardClicked, 0);
            }
        }

        public int GetAdsMissing()
        {
            int current = HappyHourManager.GetInstance().GetActiveAdsNum();
            // This is zero once every allowed ad is active, and that zero also becomes the
            // hard-currency price.
            return EconomyManager.GetInstance().GetHappyHourMaxAds() - current;
        }

        private void OnAdFinished(bool success)
        {
            if (success)
            {
                AnalyticsManager.LogEventIncomeMultiplier(AnalyticsManager.IncomeMultiplierEvent.VideoFinished, 0);

                // The added time shows up on the next Update, which rebuilds the texts and layout.
                HappyHourManager.GetInstance().AddSeconds();
                UfoManager.GetInstance().EnableOffer(UfoManager.OfferType.HappyHour);

                Reg.AddToPrefsValue(PREFS_KEY_HAPPY_HOUR_ADS_COUNT);
            }

            // VideoEnabled is logged again whenever another ad is ready after this one, whatever
            // the result.
            if (AdManager.GetInstance().IsAdAvailable())
            {
                AnalyticsManager.LogEventIncomeMultiplier(AnalyticsManager.IncomeMultiplierEvent.VideoEnabled, 0);
            }
        }

        private int GetHCActivationPrice()
        {
            // The hard-currency price is the count of missing ads, at one unit per ad.
            return GetAdsMissing();
        }
    }
}
