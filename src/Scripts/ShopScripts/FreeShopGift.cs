/*
 * Runs the shop's free gift box panel. Each frame it reads a countdown, switches between the claim
 * button and the timer panel, picks which ad button to show, and eases the displayed seconds. A
 * claim after the countdown ends records it in prefs, restarts the timer, spawns a gift box and
 * shows a popup. A finished ad either ends the wait, when the time left is within the "get now"
 * threshold, or halves it and pulses the timer text.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using DG.Tweening;
using TMPro;

namespace TankMerger
{
    public class FreeShopGift : MonoBehaviour
    {
        /// <summary>
        /// Tint the timer text flashes after an ad speed-up, fading back to the color captured in
        /// Start.
        /// </summary>
        public Color timerSpeedAnimColor = Color.white;

        public const string PREFS_KEY_ADS_COUNT = "free_shop_gift_ads_count";
        public const string PREFS_KEY_GIFT_BOXES_COUNT = "free_shop_gift_collected_count";
        public const string PREFS_KEY_SPEED_UPS_COUNT = "free_shop_gift_speed_ups_count";

        public Button buttonGet;
        public Button buttonWatchAd;
        public Button buttonWatchAdInactive;
        public Button buttonGetNow;
        public GameObject panelTimer;
        public TextMeshProUGUI textTimer;
        Color textTimerRegularColor;

        /// <summary>
        /// Easing progress from 0 to 1 for the displayed time; starting at 1 makes the text show
        /// the real countdown until the first speed-up.
        /// </summary>
        private float countdownAnimTimer = 1;
        private float countdownAnimSpeed = 0.25f;

        /// <summary>
        /// Seconds left just before the last halving, used as the start point of the eased display.
        /// </summary>
        private int previousTime;

        public CountdownTimer countdownTimer;

        /// <summary>
        /// Required by all three ad buttons; set true on enable and after a successful ad.
        /// </summary>
        private bool adEnabled = true;

        void Start()
        {
            countdownTimer.delayBetweenUses = EconomyManager.GetInstance().GetFreeGiftsFrequency();
            textTimerRegularColor = textTimer.color;
        }

        void OnEnable()
        {
            adEnabled = true;

            AdManager.GetInstance().IsAdAvailable();
        }

        void Update()
        {
            int timeLeft = countdownTimer.GetSecondsLeft();
            bool getGift = timeLeft <= 0;
            // For example, with a threshold of 60 and 45 seconds left, getNow is true, so "get
            // now" replaces "watch ad".
            bool getNow = timeLeft <= EconomyManager.GetInstance().GetFreeGiftSecondsBeforGetNowAppears();
            bool isAdAvailable = AdManager.GetInstance().IsAdAvailable();

            buttonGet.gameObject.SetActive(getGift);
            panelTimer.gameObject.SetActive(!getGift);

            // Captures whether either ad button was visible before this frame's changes, so
            // VideoEnabled is logged only when one appears after both were hidden.
            bool needToSendAnaliticEvent = (buttonWatchAd != null && buttonWatchAd.gameObject.activeSelf) || (buttonGetNow != null && buttonGetNow.gameObject.activeSelf);
            bool sendAnalitik = false;

            if (buttonWatchAd != null)
            {
                buttonWatchAd.gameObject.SetActive(!getGift && !getNow && adEnabled && isAdAvailable);

                if (buttonWatchAd.gameObject.activeSelf && !needToSendAnaliticEvent)
                {
                    sendAnalitik = true;
                }
            }

            if (buttonGetNow != null)
            {
                buttonGetNow.gameObject.SetActive(!getGift && getNow && adEnabled && isAdAvailable);

                if (buttonGetNow.gameObject.activeSelf && !needToSendAnaliticEvent)
                {
                    sendAnalitik = true;
                }
            }

            if (buttonWatchAdInactive != null)
            {
                // Shown while waiting if no ad is loaded, in place of the live ad buttons.
                buttonWatchAdInactive.gameObject.SetActive(!getGift && adEnabled && !isAdAvailable);
            }

            if (sendAnalitik)
            {
                AnalyticsManager.LogShopEvent(AnalyticsManager.ShopEvent.VideoEnabled, AnalyticsManager.ShopEventPlace.Giftbox);
            }

            if (!getGift)
            {
                // Moves the progress to 1 over half a second, then the display simply tracks the
                // real countdown.
                countdownAnimTimer = Mathf.MoveTowards(countdownAnimTimer, 1, Time.deltaTime / 0.5f);
                float lerp = TweenManager.Interpolate(countdownAnimTimer, Tween.InterpolationType.EaseTo);

                // For example, with previousTime 600, 300 seconds now left and lerp 0.5, the text
                // shows 450.
                int timeToBeAdded = (int)Mathf.Lerp(previousTime, countdownTimer.GetSecondsLeft(), lerp);
                textTimer.text = Utils.FormatTime(timeToBeAdded, true);
            }
        }

        public void OnClickGetGift()
        {
            AnalyticsManager.LogShopEvent(AnalyticsManager.ShopEvent.FreeGiftboxClicked, AnalyticsManager.ShopEventPlace.Giftbox);

            // A click before the countdown ends is logged but awards nothing.
            if (countdownTimer.GetSecondsLeft() <= 0)
            {
                AwardGiftBox();
            }
        }

        void AwardGiftBox()
        {
            // The speed-up count is cleared when a box is awarded, so it counts ads within one
            // waiting period.
            Reg.AddToPrefsValue(PREFS_KEY_GIFT_BOXES_COUNT, 1);
            countdownTimer.ResetTimer();

            Reg.ResetPrefsValue(PREFS_KEY_SPEED_UPS_COUNT);

            GameController.GetInstance().SpawnGiftbox();

            PopupsManager.GetInstance().GetShop().purchases.NotifyAboutAdPurchase();

            PopupsManager.GetInstance().ShowPopup(PopupsManager.Type.FreeGiftReceived);
        }

        public void OnClickWatchAd()
        {
            AnalyticsManager.LogShopEvent(AnalyticsManager.ShopEvent.GiftboxSpeedupClicked, AnalyticsManager.ShopEventPlace.Giftbox);

            if (AdManager.GetInstance().IsAdAvailable())
            {
                AnalyticsManager.LogShopEvent(AnalyticsManager.ShopEvent.VideoStarted, AnalyticsManager.ShopEventPlace.Giftbox);

                // Both counters rise before the ad plays, whether or not it completes.
                Reg.AddToPrefsValue(PREFS_KEY_SPEED_UPS_COUNT, 1);
                Reg.AddToPrefsValue(PREFS_KEY_ADS_COUNT, 1);

                AdManager.GetInstance().ShowAd(OnAdFinished);
            }
        }

        private void OnAdFinished(bool success)
        {
            AnalyticsManager.LogShopEvent(AnalyticsManager.ShopEvent.VideoFinished, AnalyticsManager.ShopEventPlace.Giftbox);

            if (success)
            {
                int timeLeft = countdownTimer.GetSecondsLeft();

                // Near the end, the ad grants the box at once instead of halving the remaining
                // time.
                if (timeLeft <= EconomyManager.GetInstance().GetFreeGiftSecondsBeforGetNowAppears())
                {
                    countdownTimer.SetSecondsLeft(0);
                    AwardGiftBox();
                }
                else
                {
                    previousTime = countdownTimer.GetSecondsLeft();
                    // Integer division, so 601 seconds becomes 300.
                    countdownTimer.SetSecondsLeft(timeLeft/2);

                    TweenManager.GetInstance().RemoveTweensFromTransform(textTimer.transform, false);
                    // Scales the text up over countdownAnimSpeed, then StartCountdownTween scales
                    // it back and starts the eased display.
                    TweenManager.GetInstance().AddTween(textTimer.transform, Tween.Type.Scale, new Vector3(1,1,1), new Vector3(1.2f, 1.2f, 1.2f), countdownAnimSpeed, Tween.InterpolationType.Smooth, Tween.RepeatMode.Once, 0, StartCountdownTween);
                }

                adEnabled = true;
            }

            if (AdManager.GetInstance().IsAdAvailable())
            {
                AnalyticsManager.LogShopEvent(AnalyticsManager.ShopEvent.VideoEnabled, AnalyticsManager.ShopEventPlace.Giftbox);
            }
        }

        void StartCountdownTween(Tween tween)
        {
            // Restarting progress at 0 makes Update ease the text from previousTime down to the
            // halved value.
            countdownAnimTimer = 0;
            TweenManager.GetInstance().AddTween(textTimer.transform, Tween.Type.Scale, new Vector3(1.2f, 1.2f, 1.2f), new Vector3(1, 1, 1), countdownAnimSpeed, Tween.InterpolationType.Smooth, Tween.RepeatMode.Once, countdownAnimSpeed, null);
            TweenManager.SetObjectColor(textTimer.transform, timerSpeedAnimColor);
            // Holds the flash tint for countdownAnimSpeed, then fades back over twice that time.
            TweenManager.GetInstance().AddColorTween(textTimer.transform, timerSpeedAnimColor, textTimerRegularColor, countdownAnimSpeed * 2, countdownAnimSpeed, null);
        }

        public int GetTimeLeft()
        {
            return countdownTimer.GetSecondsLeft();
        }
    }
}
