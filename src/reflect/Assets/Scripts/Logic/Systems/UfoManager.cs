/*
 * Runs the flying bonus UFO. A countdown raises a spawn flag, and each frame with no popup open
 * the manager builds the list of offers possible now, decides whether the UFO may show, and on a
 * spawn picks an offer that avoids recent repeats. It also owns the fire-mode and
 * income-multiplier countdowns, passes the fire-mode speed multiplier to the taps counter every
 * frame, and keeps the happy-hour timer text current. EnableOffer applies a chosen reward and
 * hides the UFO. SpawnUfoNotMoving forces an immediate stationary spawn, optionally with a fixed
 * offer.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace TankMerger {
    public class UfoManager : MonoBehaviour {

        /// <summary>
        /// Awake overwrites this with the latest instance; GetInstance returns it.
        /// </summary>
        public static UfoManager instance;

        public UfoController ufo; // the one moving on the screen

        // Offers 
        public CountdownTimer incomeMultiplierTimer;
        public CountdownTimer fireModeTimer;
        /// <summary>
        /// Fire-mode seconds left as of the previous frame, used to detect the frame on which fire
        /// mode ends.
        /// </summary>
        private int lastFiremodeSeconds;

        // Spawning
        private float spawnTimer;
        /// <summary>
        /// Raised when spawnTimer runs out and cleared only when a UFO is actually shown, so a
        /// spawn blocked by popups or by the show conditions happens later instead of being lost.
        /// </summary>
        private bool timeToSpawnNextUfo;

        // UI
        public ButtonSushi tapsCounter;
        public TimerObject timerObjectUfo;
        public TimerObject timerObjectHappyHour;

        // Debug
        public bool debugEnableIncomeMultiplier;
        public bool debugSpawnGoldenBoxes;

        /// <summary>
        /// Inspector bundle for one timer widget: root object, icon and remaining-time text.
        /// </summary>
        [System.Serializable]
        public class TimerObject {
            public GameObject gameObject;
            public Image ufoImage;
            public TextMeshProUGUI textTimeLeft;
        }

        /// <summary>
        /// Values 0 to 3 are real offers; End is their count and also means no offer, which
        /// SpawnUfoNotMoving uses as its default and loop bound.
        /// </summary>
        [System.Serializable]
        public enum OfferType {
            FireMode = 0,
            CoinsMultiplier = 1,
            GoldenBox = 2,
            HappyHour = 3,
            End
        }

        /// <summary>
        /// Offers already used in the current rotation; UpdateUfoOffer avoids picking these until
        /// every available offer has been used.
        /// </summary>
        List<OfferType> lastOffers = new List<OfferType>();

        // Singleton
        public static UfoManager GetInstance() {
            return instance;
        }

        void Awake() {
            instance = this;
        }

        /// <summary>
        /// The first spawn waits a full interval from start.
        /// </summary>
        void Start() {

            // Setup
            spawnTimer = EconomyManager.GetInstance().GetSecondsBetweenAppearancesOfUfos();
        }

        void Update() {

            // Update spawn
            spawnTimer -= Time.deltaTime;

            if ( spawnTimer <= 0 ) {
                // The interval is refilled even if the UFO cannot show yet; the flag keeps the
                // spawn pending.
                spawnTimer = EconomyManager.GetInstance().GetSecondsBetweenAppearancesOfUfos();
                timeToSpawnNextUfo = true;
            }


            // Update offers
            if ( !PopupsManager.GetInstance().IsAnyPopupVisible() ) {

                // Fire mode is always offered, so the list is never empty. The multiplier is added
                // only when it is not already running, golden boxes once unlocked, and happy hour
                // until it is maxed out.
                List<OfferType> avaiableOffers = new List<OfferType>();
                avaiableOffers.Add( OfferType.FireMode );

                if ( !IsIncomeMultiplierEnabled() ) {
                    avaiableOffers.Add( OfferType.CoinsMultiplier );
                }

                if ( AreGoldBoxesUnlocked() ) {
                    avaiableOffers.Add( OfferType.GoldenBox );
                }

                if ( !HappyHourManager.GetInstance().IsMaxedOut() ) {
                    avaiableOffers.Add( OfferType.HappyHour );
                }      

                // The UFO may show only once the highest tier on the slots unlocks it, when hard
                // currency is enabled or an ad is available, and while no boss is on the board.
                bool showUfo = TutorialManager.IsTierHighEnoughToUnlockUfo( SlotsManager.GetInstance().GetMaxItemTier() ) 
                    && avaiableOffers.Count > 0 
                    && ( EconomyManager.GetInstance().IsHardCurrencyEnabled() || AdManager.GetInstance().IsAdAvailable() )
                    && !BossManager.GetInstance().IsBossOnBoard();

                // Acts only on a pending spawn that changes visibility. A visible UFO that is no
                // longer allowed is hidden by the else-if branch even without a pending spawn.
                if ( showUfo != ufo.gameObject.activeSelf && timeToSpawnNextUfo ) {
                    ufo.Reset();
                    
                    if ( showUfo ) {
                        
                        ufo.gameObject.SetActive( true );
                        timeToSpawnNextUfo = false;                        

                        // Restarting the interval here counts the next spawn from this appearance.
                        spawnTimer = EconomyManager.GetInstance().GetSecondsBetweenAppearancesOfUfos();
                        UpdateUfoOffer( avaiableOffers );

                        if ( ufo.gameObject.activeSelf ) {
                            AnalyticsManager.LogEventRandomBonus( AnalyticsManager.RandomBonusEvent.RandombonusAppear );
                        }

                        ufo.StartAnimation();

                    } else {
                        ufo.gameObject.SetActive( false );
                    }

                } else if ( !showUfo ) {
                    ufo.gameObject.SetActive( false );
                }
            }

            // Set every frame, so the speed returns to 1 on the first frame after the fire-mode
            // timer runs out.
            if ( fireModeTimer.IsActive() ) {
                // Fire mode is active, apply multiplier                
                SetIncrementSpeedMultiplier( EconomyManager.GetInstance().GetUfoFireModeMultiplier() );
            } else {
                // No fire mode
                SetIncrementSpeedMultiplier( 1 );
            }

            // Analytics
            if ( lastFiremodeSeconds > 0 && fireModeTimer.GetSecondsLeft() <= 0 ) {
                // Logs the end of fire mode exactly on the frame the seconds drop from positive to
                // zero, for example from 1 last frame to 0 now.
                AnalyticsManager.LogEventFiremode( false );
            }

            lastFiremodeSeconds = fireModeTimer.GetSecondsLeft();

            int secHappyHourLeft = HappyHourManager.GetInstance().GetSecondsLeft();
            string happyHourString = Utils.FormatTime( secHappyHourLeft, false );

            // Assigned only when it changes, so the text is not re-set every frame.
            if ( timerObjectHappyHour.textTimeLeft.text != happyHourString ) {
                timerObjectHappyHour.textTimeLeft.text = happyHourString;
            }

            // Hidden when no happy-hour time is left or a boss is on the board.
            timerObjectHappyHour.gameObject.SetActive( secHappyHourLeft > 0 && !BossManager.GetInstance().IsBossOnBoard());

            // Debug
            if ( debugEnableIncomeMultiplier ) {
                // Each inspector debug toggle acts once and then resets itself.
                debugEnableIncomeMultiplier = false;
                EnableIncomeMultiplier();
            }

            if ( debugSpawnGoldenBoxes ) {
                debugSpawnGoldenBoxes = false;
                SpawnGoldBoxes();
            }
        }

        public void PauseFiremodeTimer() {
            fireModeTimer.Pause();
        }

        public void ResumeFireModeTimer() {
            fireModeTimer.Resume();
        }

        // Golden boxes
        public bool AreGoldBoxesUnlocked() {
            // Unlocked once the computed golden-box tier is above zero.
            return GetGoldBoxesTier() > 0;
        }

        private void UpdateUfoOffer( List<OfferType> availableOffers ) {

            // The random pick below would index out of range on an empty list.
            if ( availableOffers.Count == 0 ) return;

            // Checks whether any available offer is still unused in this rotation; if none is, the
            // rotation restarts.
            bool containsOffersNotInLastTimeWeSelected = false;
            for ( int i = 0; i < availableOffers.Count; i++ ) {
                if ( !lastOffers.Contains( availableOffers[i] ) ) {
                    containsOffersNotInLastTimeWeSelected = true;
                    break;
                }
            }

            if ( !containsOffersNotInLastTimeWeSelected ) {
                OfferType toPreserve = OfferType.End;

                if ( lastOffers.Count > 0 ) {
                    // The most recent offer carries into the new rotation so it is not shown twice
                    // in a row, unless it is the only option. Example: available {FireMode,
                    // HappyHour} and last {FireMode, HappyHour} leave last as {HappyHour}, so
                    // FireMode is picked.
                    toPreserve = lastOffers[lastOffers.Count - 1];
                }

                lastOffers.Clear();
                if ( availableOffers.Count > 1 && toPreserve != OfferType.End ) {
                    lastOffers.Add( toPreserve );
                }
            }

            OfferType offer = availableOffers[0];
            // Retries random picks until one is not in lastOffers. The steps above leave at least
            // one candidate, because the available offers are distinct.
            do {
                offer = availableOffers[Random.Range( 0, availableOffers.Count )];
            }
            while ( lastOffers.Contains( offer ) );

            lastOffers.Add( offer );
            ufo.SetOffer( offer );
        }

        private void SetIncrementSpeedMultiplier( float speedMultiplier ) {
            tapsCounter.SetIncrementSpeedMultiplier( speedMultiplier );
        }

        public void EnableOffer( OfferType offer ) {
            switch ( offer ) {
                case OfferType.CoinsMultiplier:
                    EnableIncomeMultiplier();
                    break;
                case OfferType.FireMode:
                    EnableFireMode();
                    break;
                case OfferType.GoldenBox:
                    SpawnGoldBoxes();
                    break;
                case OfferType.HappyHour:
                // HappyHour has no effect in this switch, but the UFO is still hidden below.
                default:
                    break;
            }
            ufo.gameObject.SetActive( false );
        }

        public OfferType GetCurrentOfferType() {
            // FireMode is reported when no UFO is assigned.
            if ( ufo == null ) {
                return OfferType.FireMode;
            }
            return ufo.GetOfferType();
        }

        public OfferType GetUpdatedOfferType() {
            if ( ufo == null ) {
                return OfferType.FireMode;
            }
            return ufo.GetUpdatedOfferType();
        }

        private void EnableFireMode() {
            // Sets the fire-mode countdown to the configured duration and logs that fire mode
            // started.
            fireModeTimer.SetSecondsLeft( EconomyManager.GetInstance().GetUfoFireModeTime() );

            // Analytics
            AnalyticsManager.LogEventFiremode( true );
        }

        public void EnableIncomeMultiplier() {
            incomeMultiplierTimer.SetSecondsLeft( EconomyManager.GetInstance().GetUfoIncomeMultiplierTime() );
        }

        public bool IsIncomeMultiplierEnabled() {
            return incomeMultiplierTimer.IsActive();
        }

        public int GetIncomeMultiplierSecondsLeft() {
            return incomeMultiplierTimer.GetSecondsLeft();
        }

        public int GetFireModeSecondsLeft() {
            return fireModeTimer.GetSecondsLeft();
        }

        public float GetCurrentIncomeMultiplier() {
            // Returns the configured UFO multiplier while its timer runs, otherwise 1.
            if ( IsIncomeMultiplierEnabled() ) {
                return EconomyManager.GetInstance().GetUfoIncomeMultiplier();
            } else {
                return 1;
            }
        }

        public void SpawnGoldBoxes() {

            // Count
            int count = EconomyManager.GetInstance().GetUfoGoldenBoxesNumber();

            // Spawn boxes
            for ( int i = 0; i < count; i++ ) {

                int tier = GetGoldBoxesTier();
                // Base tier plus the generator upgrade level, capped at the max item tier; for
                // example base 3, upgrade 2 and max 10 give tier 5.
                tier = Mathf.Min( tier + Reg.upgradeBoxesLevel, EconomyManager.GetInstance().GetMaxItemTier() );
                GameController.GetInstance().AddQueuedItemBox( tier, ItemBox.Type.Golden );
            }
        }

        private int GetGoldBoxesTier() {

            // Calculate a tier that is N tiers less than the highest item of the day
            int highestItemDiscovered = GameController.GetInstance().GetHighestItemDiscovered();
            int max = EconomyManager.GetInstance().GetMaxShopTier( highestItemDiscovered );
            // Never below 0. A max shop tier of 7 with 3 tiers less gives 4, while a max of 2
            // gives 0, which keeps golden boxes locked.
            return Mathf.Max( 0, max - EconomyManager.GetInstance().GetUfoGoldenBoxesTiersLessThanHighest() );
        }

        public void SpawnUfoNotMoving( OfferType forcedOfferType = OfferType.End ) {

            // A forced offer fills lastOffers with every other offer, so UpdateUfoOffer picks the
            // forced one when it is available.
            if ( forcedOfferType != OfferType.End ) {
                // Hiding the UFO makes showing it count as a visibility change in the next Update,
                // so the spawn goes ahead.
                ufo.gameObject.SetActive( false );
                lastOffers.Clear();
                for ( int i = 0; i < (int)OfferType.End; i++ ) {
                    if ( i != (int)forcedOfferType ) {
                        lastOffers.Add( (OfferType)i );
                    }
                }
            }

            ufo.SetMoving( false );
            // Zeroing the timer and raising the flag let the next Update spawn without waiting out
            // the interval.
            spawnTimer = 0;
            timeToSpawnNextUfo = true;
        }

        public void StartMovingUfoAgain() {
            ufo.SetMoving( true );
        }

        public bool DoesUfoExist() {
            // The UFO counts as existing only while its object is active.
            return ufo.gameObject.activeSelf;
        }
    }
}
