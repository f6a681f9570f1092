/*
 * Serves rewarded ads and interstitials through a single placeholderAd, and the banner through
 * PopupsManager. Showing an ad stores the caller's callback and sets adShowing; SetAdState, called
 * on close, hides the ad and calls the stored callback, and no new ad starts while adShowing is
 * set. An interstitial needs all of these: its placement switched on in InterstitialAdConfig, the
 * highest discovered item at the minimum tier, no no-ads bonus, and enough seconds and
 * opportunities since the last one under InterstitialAdsConfig, which has separate limits for the
 * first ad and for later ones. The no-ads bonus is a flag kept in PlayerPrefs.
 */
using HUF.Utils.Configs.API;
using UnityEngine;
using UnityEngine.Events;

namespace TankMerger
{
    // No ad network: every ad is the game's own PlaceholderAd, ended by its close button.
    public class AdManager : MonoBehaviour
    {
        public delegate void OnAdFinished(bool success);

        private const string PREFS_KEY_NO_ADS_BONUS = "no_ads_bonus_purchased";

        private static AdManager instance;

        public PlaceholderAd placeholderAd;

        private InterstitialAdConfig placementsConfig;
        private InterstitialAdsConfig intervalsConfig;

        private bool adShowing;
        private OnAdFinished onAdFinished;
        private UnityAction onInterstitialFinished;

        private bool anyInterstitialShown;
        private float secondsSinceLastInterstitial;
        private int opportunitiesSinceLastInterstitial;

        public static AdManager GetInstance()
        {
            return instance;
        }

        private void Awake()
        {
            instance = this;
            placementsConfig = HConfigs.GetConfig<InterstitialAdConfig>();
            intervalsConfig = HConfigs.GetConfig<InterstitialAdsConfig>();
        }

        private void Update()
        {
            if (!adShowing)
            {
                // Uses unscaled time, so the wait still runs while the game is paused with
                // timeScale 0; the clock stops while an ad is up.
                secondsSinceLastInterstitial += Time.unscaledDeltaTime;
            }
        }

        // Rewarded ads

        public bool IsAdAvailable()
        {
            return placeholderAd != null && !adShowing;
        }

        public void ShowAd(OnAdFinished onFinished)
        {
            if (!IsAdAvailable())
            {
                if (onFinished != null)
                {
                    // A refused request reports failure at once, so the caller never waits for a
                    // close that will not come.
                    onFinished(false);
                }
                return;
            }

            onAdFinished = onFinished;
            ShowPlaceholder();
        }

        public bool IsWelcomeBackAdAvailable()
        {
            return IsAdAvailable();
        }

        public void ShowWelcomeBackAd(OnAdFinished onFinished)
        {
            ShowAd(onFinished);
        }

        // Called by the PlaceholderAd when the player closes it
        public void SetAdState(bool finished)
        {
            // A close that arrives while no ad is showing is ignored, so a double close cannot
            // call a callback twice.
            if (!adShowing)
            {
                return;
            }

            adShowing = false;
            placeholderAd.gameObject.SetActive(false);

            // Both callbacks are taken and cleared before either one runs; a callback that shows
            // another ad can then store its new callback without it being wiped here.
            OnAdFinished rewardedCallback = onAdFinished;
            UnityAction interstitialCallback = onInterstitialFinished;
            onAdFinished = null;
            onInterstitialFinished = null;

            if (rewardedCallback != null)
            {
                // With AllAdsResetCounter set, a rewarded ad also restarts the interstitial wait,
                // just as an interstitial does.
                if (intervalsConfig != null && intervalsConfig.AllAdsResetCounter)
                {
                    ResetInterstitialCounters();
                }
                rewardedCallback(finished);
            }

            if (interstitialCallback != null)
            {
                interstitialCallback();
            }
        }

        // Interstitials

        public void ShowInterstitialOnShopOpened()
        {
            ShowInterstitialIfAllowed(placementsConfig != null && placementsConfig.afterEnteringShop);
        }

        public void ShowInterstitialOnShopClose()
        {
            ShowInterstitialIfAllowed(placementsConfig != null && placementsConfig.afterLeavingShopWithPurchase);
        }

        public void ShowInterstitialOnNewSushiDiscovered()
        {
            ShowInterstitialIfAllowed(placementsConfig != null && placementsConfig.whenNewSushiDiscovered);
        }

        public void ShowInterstitialWhenBonusTimersExpire()
        {
            ShowInterstitialIfAllowed(placementsConfig != null && placementsConfig.whenBonusTimersExpire);
        }

        public void ShowInterstitialOnSuccessfulMission()
        {
            ShowInterstitialIfAllowed(placementsConfig != null && placementsConfig.whenMissionSucessful);
        }

        // Intermission: the interstitial after PopupIntermissionsIntro, the callback decides about the reward
        public void ShowInterstitialWithReward(UnityAction onFinished)
        {
            // When no ad can show, the ad is skipped but onFinished is still called, so the
            // intermission flow carries on.
            if (adShowing || placeholderAd == null)
            {
                if (onFinished != null)
                {
                    onFinished();
                }
                return;
            }

            onInterstitialFinished = onFinished;
            ShowPlaceholder();
        }

        private void ShowInterstitialIfAllowed(bool placementEnabled)
        {
            if (!placementEnabled || IsNoAdsBonusPurchased() || intervalsConfig == null)
            {
                return;
            }

            // No interstitials appear until the highest discovered item reaches minimumSushiTier.
            // placementsConfig cannot be null here, because placementEnabled is only true when it
            // exists.
            if (GameController.GetInstance().GetHighestItemDiscovered() < placementsConfig.minimumSushiTier)
            {
                return;
            }

            // The count goes up before the thresholds are checked, so an allowed opportunity that
            // is turned down still moves the next ad closer.
            opportunitiesSinceLastInterstitial++;

            // With next-ad limits of 60 seconds and 3 opportunities, an opportunity after 70
            // seconds that is only the second since the last ad shows nothing; the third one shows
            // the ad.
            InterstitialShowParameters parameters = anyInterstitialShown ? intervalsConfig.NextAdsShowParameters : intervalsConfig.FirstAdShowParameters;
            if (secondsSinceLastInterstitial < parameters.TimeBeforeAdShown ||
                opportunitiesSinceLastInterstitial < parameters.DeathsAndLevelsBeforeAdShown)
            {
                return;
            }

            if (!IsAdAvailable())
            {
                return;
            }

            // The counters reset here, so the wait for the next interstitial is measured from this
            // show.
            anyInterstitialShown = true;
            ResetInterstitialCounters();

            // When intermissions are on, the ad is not shown here: all timers pause and
            // PopupIntermissionsIntro opens instead.
            if (GameController.GetInstance().GetGameplayConfig().intermissionsEnabled)
            {
                GameController.GetInstance().SetAllTimersPaused(true);
                PopupsManager.GetInstance().ShowPopup(PopupsManager.Type.PopupIntermissionsIntro);
            }
            else
            {
                ShowPlaceholder();
            }
        }

        private void ResetInterstitialCounters()
        {
            secondsSinceLastInterstitial = 0;
            opportunitiesSinceLastInterstitial = 0;
        }

        private void ShowPlaceholder()
        {
            adShowing = true;
            placeholderAd.Show();
        }

        // Banner

        public void ShowBanner(bool showPlaceholder)
        {
            if (IsNoAdsBonusPurchased() || !showPlaceholder)
            {
                return;
            }

            PopupsManager.GetInstance().ShowBannerPlaceholder();
        }

        public void HideBanner()
        {
            PopupsManager.GetInstance().HideBannerPlaceholder();
        }

        // No-ads bonus: comes with any hard currency purchase, removes interstitials and the banner

        public bool IsNoAdsBonusPurchased()
        {
            return PlayerPrefs.GetInt(PREFS_KEY_NO_ADS_BONUS, 0) == 1;
        }

        public void MarkNoAdsBonusAsPurchased()
        {
            PlayerPrefs.SetInt(PREFS_KEY_NO_ADS_BONUS, 1);
            // Save writes the flag to disk at once rather than waiting for Unity's own save.
            PlayerPrefs.Save();
            HideBanner();
        }
    }
}
