/*
 * Builds gameplay analytics events and sends them through the HUF HAnalytics API to collectors
 * named by string: "hbi", "firebase" and sometimes "apps_flyer". Most public Log methods map an
 * enum value to an event name and a few flags. They build two AnalyticsEvent objects with that
 * name and fill one with the full game-state parameter list. The other gets only the names outside
 * notFirebaseParameters. The first goes to hbi, and the second goes to firebase unless the case
 * cleared logFirebase. AddParamByNameImpl reads each value from game singletons at call time, so
 * every event carries state as of the call.
 */
using System;
using System.Collections.Generic;
using HUF.Analytics.API;
using HUF.AnalyticsHBI.API;
using HUF.Utils.Configs.API;
using HUF.Utils.Extensions;
using TankMerger.Purchases;
using TankMerger.Enemies;
using UnityEngine;

namespace TankMerger
{
    /// <summary>
    /// Holds no instance state: every method is static and every field is const or static readonly.
    /// Callers never need a scene instance, and every value comes from other managers' GetInstance
    /// singletons when the event is built.
    /// </summary>
    public class AnalyticsManager : MonoBehaviour
    {
        /// <summary>
        /// These are event names, ST1/ST2 category strings and parameter keys shared across
        /// methods. ContentItem, CoinsIncreaseBase, CoinsIncreaseExponent, HardCurrencyDecrease,
        /// Firemode and AxGroup are also case labels in AddParamByNameImpl. Changing one of them
        /// renames the key that is written and the key that switch recognizes.
        /// </summary>
        private const string Launch = "launch";
        private const string Battle = "battle";
        private const string Tutorial = "tutorial";
        private const string ContentItem = "content_item";
        private const string BuyHardClicked = "buy_hard_clicked";
        private const string TradeHardClicked = "trade_hard_clicked";
        private const string VideoFinished = "video_finished";
        private const string HardCurrencyDecrease = "hard_currency_decrease";
        private const string Bonus = "bonus";
        private const string ShopWindowClose = "shop_window_close";
        private const string WatchVideoClicked = "watch_video_clicked";
        private const string Randombonus = "randombonus";
        private const string ItemDiscarded = "item_discarded";
        private const string Discard = "discard";
        private const string CoinsIncreaseBase = "coins_increase_base";
        private const string CoinsIncreaseExponent = "coins_increase_exponent";
        private const string Box = "box";
        private const string Missions = "missions";
        private const string Value = "value";
        private const string IapList = "iap_list";
        private const string IapPurchase = "iap_purchase";
        private const string Options = "options";
        private const string Rate = "rate";
        private const string LevelUp = "level_up";
        private const string Firemode = "firemode";
        private const string Giftbox = "giftbox";
        private const string Shop = "shop";
        private const string AxGroup = "axgroup";

        /// <summary>
        /// Parameter names kept off Firebase events; IsFirebaseParameter negates membership, so any
        /// unlisted name passes. Checked against every name list in this class, only
        /// "mission_difficulty" and "axgroup" survive filtering, and mission_difficulty writes
        /// nothing. So the firebase copies built from those lists carry just the experiment group.
        /// content_item, the coins_increase, coins_decrease and coins_prize pairs,
        /// hard_currency_decrease, hard_currency_increase and random_bonus_type are listed too, so
        /// AddParamByName writes them to the hbi copy only.
        /// </summary>
        private static readonly HashSet<string> notFirebaseParameters = new HashSet<string>()
        {
            "date",
            "track_space_used",
            "year",
            "slots_available",
            "month",
            "slots_used",
            "day",
            "income_multiplier",
            "timestamp",
            "income_multiplier_time_left",
            "timestamp_str",
            "random_multiplier",
            "event_num",
            "random_multiplier_time_left",
            "taps",
            "mission_multiplier",
            "online",
            "mission_multiplier_time_left",
            "level",
            "iap_multiplier",
            "coins_base",
            "giftbox_time_left",
            "coins_exponent",
            "random_bonus_type",
            "coins_increase_base",
            "firemode",
            "coins_increase_exponent",
            "firemode_time_left",
            "coins_decrease_base",
            "video_available",
            "coins_decrease_exponent",
            "placements_available",
            "sku",
            "mission",
            "sessions",
            "subtask_1",
            "coins_prize_base",
            "subtask_2",
            "coins_prize_exponent",
            "subtask_3",
            "coins_per_sec_base",
            "subtask_1_difficulty",
            "coins_per_sec_exponent",
            "subtask_2_difficulty",
            "max_coins_per_sec_base",
            "subtask_3_difficulty",
            "max_coins_per_sec_exponent",
            "subtask_1_req",
            "hard_currency",
            "subtask_2_req",
            "hard_currency_increase",
            "subtask_3_req",
            "hard_currency_decrease",
            "min_content_item",
            "content_item",
            "boxes_opened",
            "track_space_available",
            "items_merged"
        };

        /// <summary>
        /// Logs the launch to hbi and apps_flyer in one call, with ST1 "launch". ST2 "notification"
        /// is added only when the app was opened from a notification. axgroup is the only
        /// game-state parameter, and there is no separate firebase copy.
        /// </summary>
        public static void LogEventGameLaunch(bool viaNotification)
        {
            AnalyticsEvent analyticsEvent = AnalyticsEvent.Create(Launch)
                .ST1(Launch);
            if (viaNotification)
            {
                analyticsEvent.ST2("notification");
            }

            AddParametersByName(analyticsEvent,new[] { AxGroup});
            HAnalytics.LogEvent(analyticsEvent, "hbi", "apps_flyer");
        }

        /// <summary>
        /// Applies the Firebase filter to the common list; with the current lists this leaves
        /// mission_difficulty and axgroup, and only axgroup produces a value.
        /// </summary>
        private static void AddLaunchFirebaseParameters(AnalyticsEvent data)
        {
            string[] parameterNames = GetFilteredFirebaseParameterNames(GetCommonParamNames());
            AddParametersByName(data, parameterNames);
        }

        /// <summary>
        /// Keeps the input order and drops every name found in notFirebaseParameters. For example,
        /// { "coins_base", "mission_difficulty", "axgroup" } returns { "mission_difficulty",
        /// "axgroup" }. An empty input gives an empty array, and a fresh array is returned each
        /// call.
        /// </summary>
        private static string[] GetFilteredFirebaseParameterNames(string[] commonParameterNames)
        {
            var result = new List<string>();
            foreach (string name in commonParameterNames)
            {
                if (IsFirebaseParameter(name))
                {
                    result.Add(name);
                }
            }

            return result.ToArray();
        }

        /// <summary>
        /// Uses the HashSet's default string comparer, so matching is exact and case-sensitive:
        /// "Coins_Base" would pass the filter.
        /// </summary>
        private static bool IsFirebaseParameter(string name)
        {
            return !notFirebaseParameters.Contains(name);
        }

        /// <summary>
        /// Sent to hbi only, with the full launch parameter set from AddLaunchParameters, enemy
        /// wave progress included.
        /// </summary>
        public static void LogEventLoadingDisplayed()
        {
            AnalyticsEvent analyticsEvent = AnalyticsEvent.Create("loading_screen_displayed")
                .ST1(Launch);

            AddLaunchParameters(analyticsEvent);
            HAnalytics.LogEvent(analyticsEvent, "hbi");
        }

        /// <summary>
        /// Builds two separate events from the same factory because Parameter adds to the object in
        /// place. The hbi copy gets every common parameter plus enemy wave values, while the
        /// firebase copy gets only the filtered subset. Sharing one object would carry hbi-only
        /// keys into the firebase call.
        /// </summary>
        public static void LogEventGameLoaded()
        {
            AnalyticsEvent hbiAnalyticsEvent = BuildEventGameLoaded();
            AddLaunchParameters(hbiAnalyticsEvent);
            HAnalytics.LogEvent(hbiAnalyticsEvent, "hbi");

            AnalyticsEvent firebaseAnalyticsEvent = BuildEventGameLoaded();
            AddLaunchFirebaseParameters(firebaseAnalyticsEvent);
            HAnalytics.LogEvent(firebaseAnalyticsEvent, "firebase");
        }

        private static AnalyticsEvent BuildEventGameLoaded()
        {
            return AnalyticsEvent.Create("launch_opened")
                .ST1(Launch);
        }

        public static void LogEventIApsRestored()
        {
        }

        /// <summary>
        /// Single-name overload that wraps the name in a one-element array; the result is empty
        /// when that name is in notFirebaseParameters.
        /// </summary>
        private static string[] GetFilteredFirebaseParameterNames(string parameter)
        {
            return GetFilteredFirebaseParameterNames(new[] { parameter });
        }

        /// <summary>
        /// Full launch set for hbi: common names first, then sound parameters, then the enemy wave
        /// pair.
        /// </summary>
        private static void AddLaunchParameters(AnalyticsEvent data)
        {
            AddParametersByName(data, GetCommonParamNames());
            AddSoundParams(data);
            AddEnemyParams(data);
        }

        public static void AddSoundParams(AnalyticsEvent data)
        {
        }

        /// <summary>
        /// Reads wave progress from the EnemiesManager singleton and writes it with Parameter
        /// directly. This bypasses both the name switch and the Firebase filter. Within this class
        /// it is only applied to events that are not sent to firebase.
        /// </summary>
        public static void AddEnemyParams(AnalyticsEvent data)
        {
            var enemiesWave = EnemiesManager.GetInstance().GetNumberOfWavesBeaten();
            var enemiesBeatenInWave = EnemiesManager.GetInstance().GetEnemiesBeatenInCurrentWave();

            data.Parameter("enemies_wave", enemiesWave);
            data.Parameter("enemies_beaten_in_wave", enemiesBeatenInWave);
        }

        /// <summary>
        /// Maps a tutorial step to a one-off event name and, for most steps, a content_item tier.
        /// Both copies then go to the private LogTutorialStep overload. CloseShop, Finished and any
        /// value without a case create no event and log nothing. Closing the shop window is sent
        /// separately by LogCloseShopTutorialStep.
        /// </summary>
        public static void LogTutorialStep(TutorialManager.Step step, HInt sushiPrice)
        {
            AnalyticsEvent analyticsEvent = null;
            AnalyticsEvent firebaseAnalyticsEvent = null;

            // Logs the step before the one passed in. Any step ordered before Finished is shifted
            // one enum value down, while Finished and later values pass unchanged. For example,
            // passing the step declared right after TapBox1 logs box_opened_1. This depends on the
            // declaration order of TutorialManager.Step.
            TutorialManager.Step stepToLog = step < TutorialManager.Step.Finished ? step - 1 : step;

            switch (stepToLog)
            {
                case TutorialManager.Step.TapBox1:
                    var eventName = "box_opened_1";
                    analyticsEvent = new AnalyticsEvent(eventName);
                    firebaseAnalyticsEvent = new AnalyticsEvent(eventName);
                    // content_item is in notFirebaseParameters, so the tier reaches the hbi copy
                    // only; the firebase copy keeps just its name and the tutorial data added
                    // later.
                    AddParamByName(analyticsEvent, firebaseAnalyticsEvent, ContentItem, 1);
                    break;
                case TutorialManager.Step.TapBox2:
                    var eventName1 = "box_opened_2";
                    analyticsEvent = new AnalyticsEvent(eventName1);
                    firebaseAnalyticsEvent = new AnalyticsEvent(eventName1);
                    AddParamByName(analyticsEvent, firebaseAnalyticsEvent, ContentItem, 1);
                    break;
                case TutorialManager.Step.MergeTier1sFirst:
                    var eventName2 = "item_merged_1";
                    analyticsEvent = new AnalyticsEvent(eventName2);
                    firebaseAnalyticsEvent = new AnalyticsEvent(eventName2);
                    AddParamByName(analyticsEvent, firebaseAnalyticsEvent, ContentItem, 1);
                    break;
                case TutorialManager.Step.Generate3rdBox:
                    var eventName3 = "box_3_generated";
                    analyticsEvent = new AnalyticsEvent(eventName3);
                    firebaseAnalyticsEvent = new AnalyticsEvent(eventName3);
                    break;
                case TutorialManager.Step.Generate4thBox:
                    var eventName4 = "box_4_generated";
                    analyticsEvent = new AnalyticsEvent(eventName4);
                    firebaseAnalyticsEvent = new AnalyticsEvent(eventName4);
                    break;
                case TutorialManager.Step.TapGeneratedBox1:
                    var eventName5 = "box_opened_3";
                    analyticsEvent = new AnalyticsEvent(eventName5);
                    firebaseAnalyticsEvent = new AnalyticsEvent(eventName5);
                    AddParamByName(analyticsEvent, firebaseAnalyticsEvent, ContentItem, 1);
                    break;
                case TutorialManager.Step.TapGeneratedBox2:
                    var eventName6 = "box_opened_4";
                    analyticsEvent = new AnalyticsEvent(eventName6);
                    firebaseAnalyticsEvent = new AnalyticsEvent(eventName6);
                    AddParamByName(analyticsEvent, firebaseAnalyticsEvent, ContentItem, 1);
                    break;
                case TutorialManager.Step.MergeTier1sSecond:
                    var eventName7 = "item_merged_2";
                    analyticsEvent = new AnalyticsEvent(eventName7);
                    firebaseAnalyticsEvent = new AnalyticsEvent(eventName7);
                    AddParamByName(analyticsEvent, firebaseAnalyticsEvent, ContentItem, 1);
                    break;
                case TutorialManager.Step.MergeTier2s:
                    var eventName8 = "item_merged_3";
                    analyticsEvent = new AnalyticsEvent(eventName8);
                    firebaseAnalyticsEvent = new AnalyticsEvent(eventName8);
                    AddParamByName(analyticsEvent, firebaseAnalyticsEvent, ContentItem, 2);
                    break;
                case TutorialManager.Step.DragSushiOnBelt:
                    var eventName9 = "item_in";
                    analyticsEvent = new AnalyticsEvent(eventName9);
                    firebaseAnalyticsEvent = new AnalyticsEvent(eventName9);
                    AddParamByName(analyticsEvent, firebaseAnalyticsEvent, ContentItem, 3);
                    break;
                case TutorialManager.Step.OpenShop:
                    var eventName10 = "shop_clicked";
                    analyticsEvent = new AnalyticsEvent(eventName10);
                    firebaseAnalyticsEvent = new AnalyticsEvent(eventName10);
                    break;
                case TutorialManager.Step.BuySushiFromShop:
                    var eventName11 = "purchase_item";
                    analyticsEvent = new AnalyticsEvent(eventName11);
                    firebaseAnalyticsEvent = new AnalyticsEvent(eventName11);
                    AddParamByName(analyticsEvent, firebaseAnalyticsEvent, ContentItem, 2);
                    // sushiPrice is boxed as object and unboxed as HInt in AddParamByNameImpl, so
                    // base and exponent come from the same value. Both keys are filtered from the
                    // firebase copy.
                    AddParamByName(analyticsEvent, firebaseAnalyticsEvent, "coins_decrease_base", sushiPrice);
                    AddParamByName(analyticsEvent, firebaseAnalyticsEvent, "coins_decrease_exponent", sushiPrice);
                    break;
                case TutorialManager.Step.CloseShop:
                    break;
                case TutorialManager.Step.Finished:
                    break;
            }

            // Both stay null only when the matched case creates nothing, so non-logging steps
            // return silently without an error.
            if (analyticsEvent != null && firebaseAnalyticsEvent != null)
            {
                LogTutorialStep(analyticsEvent, firebaseAnalyticsEvent);
            }
        }

        /// <summary>
        /// Sends shop_window_close under the tutorial category, with the same parameter lists as
        /// the stepped events.
        /// </summary>
        public static void LogCloseShopTutorialStep()
        {
            LogTutorialStep(new AnalyticsEvent(ShopWindowClose), new AnalyticsEvent(ShopWindowClose));
        }

        public static void LogCloseMultiplierWindowTutorialStep()
        {
            LogTutorialStep(new AnalyticsEvent("multiplier_window_close"), new AnalyticsEvent("multiplier_window_close"));
        }

        /// <summary>
        /// Shared sender for tutorial events. It tags both copies with ST1 "tutorial", adds the
        /// full list to the hbi copy and the filtered list to the firebase copy, then logs each
        /// once. Tutorial events always reach firebase; there is no flag to skip it here.
        /// </summary>
        private static void LogTutorialStep(AnalyticsEvent data, AnalyticsEvent firebaseData)
        {
            data.ST1(Tutorial);
            firebaseData.ST1(Tutorial);

            string[] paramNames = new[]
            {
                "coins_base",
                "coins_exponent",
                "coins_per_sec_base",
                "coins_per_sec_exponent",
                "max_coins_per_sec_base",
                "hard_currency",
                "track_space_available",
                "track_space_used",
                "slots_available",
                "slots_used",
                Firemode,
                "video_available",
                "mission_difficulty",
                "income_multiplier",
                "income_multiplier_time_left",
                "random_multiplier",
                "random_multiplier_time_left",
                "mission_multiplier",
                "mission_multiplier_time_left",
                "iap_multiplier",
                "min_content_item",
                "boxes_opened",
                "items_merged",
                AxGroup
            };

            AddParametersByName(data, paramNames);
            // Filtering this list leaves mission_difficulty and axgroup, so the firebase copy
            // gains only the experiment group.
            AddParametersByName(firebaseData, GetFilteredFirebaseParameterNames(paramNames));

            HAnalytics.LogEvent(data, "hbi");
            HAnalytics.LogEvent(firebaseData, "firebase");
        }

        /// <summary>
        /// Logs a mystery box interaction with the box tier as content_item, under ST1 "bonus" and
        /// ST2 "mysterybox". hcCost is written as hard_currency_decrease only for trade-hard
        /// clicks.
        /// </summary>
        public static void LogEventMysteryBox(MysteryBoxEvent eventType, int tier, long hcCost = 0L)
        {
            bool provideStatuses = true;
            string eventName = "";
            AnalyticsEvent data = null;
            AnalyticsEvent firebaseData = null;
            bool isHardCurrencyEvent = false;
            bool logFirebase = true;
            // The switch sets three flags per event. provideStatuses is false only for the first
            // click, and logFirebase is false for window open and close, video start and buy-hard
            // clicks. isHardCurrencyEvent is true only for trade-hard clicks.
            switch (eventType)
            {
                case MysteryBoxEvent.MysteryboxClicked:
                    eventName = "mysterybox_clicked";
                    data = new AnalyticsEvent(eventName);
                    firebaseData = new AnalyticsEvent(eventName);
                    AddParamByName(data, firebaseData, ContentItem, tier);
                    provideStatuses = false;
                    break;
                case MysteryBoxEvent.MysteryboxWindowOpen:
                    eventName = "mysterybox_window_open";
                    data = new AnalyticsEvent(eventName);
                    firebaseData = new AnalyticsEvent(eventName);
                    AddParamByName(data, firebaseData, ContentItem, tier);
                    logFirebase = false;
                    break;
                case MysteryBoxEvent.WatchVideoClicked:
                    eventName = WatchVideoClicked;
                    data = new AnalyticsEvent(eventName);
                    firebaseData = new AnalyticsEvent(eventName);
                    AddParamByName(data, firebaseData, ContentItem, tier);
                    break;
                case MysteryBoxEvent.VideoStarted:
                    eventName = "video_started";
                    data = new AnalyticsEvent(eventName);
                    firebaseData = new AnalyticsEvent(eventName);
                    AddParamByName(data, firebaseData, ContentItem, tier);
                    logFirebase = false;
                    break;
                case MysteryBoxEvent.VideoFinished:
                    eventName = VideoFinished;
                    data = new AnalyticsEvent(eventName);
                    firebaseData = new AnalyticsEvent(eventName);
                    AddParamByName(data, firebaseData, ContentItem, tier);
                    break;
                case MysteryBoxEvent.TradeHardClicked:
                    eventName = TradeHardClicked;
                    data = new AnalyticsEvent(eventName);
                    firebaseData = new AnalyticsEvent(eventName);
                    AddParamByName(data, firebaseData, ContentItem, tier);
                    isHardCurrencyEvent = true;
                    break;
                case MysteryBoxEvent.BuyHardClicked:
                    eventName = BuyHardClicked;
                    data = new AnalyticsEvent(eventName);
                    firebaseData = new AnalyticsEvent(eventName);
                    AddParamByName(data, firebaseData, ContentItem, tier);
                    logFirebase = false;
                    break;
                case MysteryBoxEvent.MysteryboxWindowClose:
                    eventName = "mysterybox_window_close";
                    data = new AnalyticsEvent(eventName);
                    firebaseData = new AnalyticsEvent(eventName);
                    AddParamByName(data, firebaseData, ContentItem, tier);
                    logFirebase = false;
                    break;
            }

            // data stays null only for an enum value without a case, such as a cast integer; every
            // listed case assigns both events and a name.
            if (data == null)
            {
                Debug.LogError("analytics event not filled");
                return;
            }

            if (isHardCurrencyEvent)
            {
                AddParamByName(data, firebaseData, HardCurrencyDecrease, hcCost);
            }

            // Always true once data is non-null, because each case that builds an event also sets
            // a non-empty name.
            if (!string.IsNullOrEmpty(eventName))
            {
                string[] paramNames =
                {
                    "coins_base",
                    "coins_exponent",
                    "coins_per_sec_base",
                    "coins_per_sec_exponent",
                    "max_coins_per_sec_base",
                    "hard_currency",
                    "track_space_available",
                    "track_space_used",
                    "slots_available",
                    "slots_used",
                    Firemode,
                    "video_available",
                    "mission_difficulty",
                    "income_multiplier",
                    "income_multiplier_time_left",
                    "random_multiplier",
                    "random_multiplier_time_left",
                    "mission_multiplier",
                    "mission_multiplier_time_left",
                    "iap_multiplier",
                    "min_content_item",
                    "mission",
                    "subtask_1",
                    "subtask_2",
                    "subtask_3",
                    "subtask_1_req",
                    "subtask_2_req",
                    "subtask_3_req",
                    "boxes_opened",
                    "items_merged",
                    AxGroup
                };
                AddParametersByName(data, paramNames);
                AddParametersByName(firebaseData, GetFilteredFirebaseParameterNames(paramNames));
                data.ST1(Bonus);
                data.ST2("mysterybox");
                firebaseData.ST1(Bonus);
                firebaseData.ST2("mysterybox");
                // GetCurrentAdNetworkName returns an empty string rather than null, so ST3 is set
                // on every event here except the first click.
                if (provideStatuses)
                {
                    data.ST3(GetCurrentAdNetworkName());
                    firebaseData.ST3(GetCurrentAdNetworkName());
                }

                HAnalytics.LogEvent(data, "hbi");
                if (logFirebase)
                {
                    HAnalytics.LogEvent(firebaseData, "firebase");
                }
            }
        }

        /// <summary>
        /// Logs an income multiplier offer interaction under ST1 "bonus" and ST2 "randombonus",
        /// with no tier. The hard currency cost is added inside the trade-hard case. ST3 is the
        /// network reachability flag rather than the ad network name.
        /// </summary>
        public static void LogEventIncomeMultiplier(IncomeMultiplierEvent eventType, long hcCost)
        {
            bool provideStatuses = true;
            AnalyticsEvent analyticsEvent = null;
            AnalyticsEvent firebaseAnalyticsEvent = null;
            bool logFirebase = true;

            switch (eventType)
            {
                case IncomeMultiplierEvent.MultiplierClicked:
                    string eventName = "multiplier_clicked";
                    analyticsEvent = new AnalyticsEvent(eventName);
                    firebaseAnalyticsEvent = new AnalyticsEvent(eventName);
                    provideStatuses = false;
                    break;
                case IncomeMultiplierEvent.MultiplierWindowOpen:
                    string eventName1 = "multiplier_window_open";
                    analyticsEvent = new AnalyticsEvent(eventName1);
                    firebaseAnalyticsEvent = new AnalyticsEvent(eventName1);
                    logFirebase = false;
                    break;
                case IncomeMultiplierEvent.WatchVideoClicked:
                    string eventName2 = WatchVideoClicked;
                    analyticsEvent = new AnalyticsEvent(eventName2);
                    firebaseAnalyticsEvent = new AnalyticsEvent(eventName2);
                    break;
                case IncomeMultiplierEvent.VideoStarted:
                    string eventName3 = "video_started";
                    analyticsEvent = new AnalyticsEvent(eventName3);
                    firebaseAnalyticsEvent = new AnalyticsEvent(eventName3);
                    logFirebase = false;
                    break;
                case IncomeMultiplierEvent.VideoFinished:
                    string eventName4 = VideoFinished;
                    analyticsEvent = new AnalyticsEvent(eventName4);
                    firebaseAnalyticsEvent = new AnalyticsEvent(eventName4);
                    break;
                case IncomeMultiplierEvent.VideoEnabled:
                    string eventName5 = "video_enabled";
                    analyticsEvent = new AnalyticsEvent(eventName5);
                    firebaseAnalyticsEvent = new AnalyticsEvent(eventName5);
                    logFirebase = false;
                    break;
                case IncomeMultiplierEvent.TradeHardClicked:
                    string eventName6 = TradeHardClicked;
                    analyticsEvent = new AnalyticsEvent(eventName6);
                    firebaseAnalyticsEvent = new AnalyticsEvent(eventName6);
                    AddParamByName(analyticsEvent, firebaseAnalyticsEvent, HardCurrencyDecrease, hcCost);
                    break;
                case IncomeMultiplierEvent.BuyHardClicked:
                    string eventName7 = BuyHardClicked;
                    analyticsEvent = new AnalyticsEvent(eventName7);
                    firebaseAnalyticsEvent = new AnalyticsEvent(eventName7);
                    logFirebase = false;
                    break;
                case IncomeMultiplierEvent.MultiplierWindowClose:
                    string eventName8 = "multiplier_window_close";
                    analyticsEvent = new AnalyticsEvent(eventName8);
                    firebaseAnalyticsEvent = new AnalyticsEvent(eventName8);
                    logFirebase = false;
                    break;
            }

            // Returns without logging, and without an error message, when eventType matched no
            // case.
            if (analyticsEvent == null)
            {
                return;
            }

            string[] paramNames = new[]
            {
                "coins_base",
                "coins_exponent",
                "coins_per_sec_base",
                "coins_per_sec_exponent",
                "max_coins_per_sec_base",
                "hard_currency",
                "track_space_available",
                "track_space_used",
                "slots_available",
                "slots_used",
                Firemode,
                "video_available",
                "mission_difficulty",
                "income_multiplier",
                "income_multiplier_time_left",
                "random_multiplier",
                "random_multiplier_time_left",
                "mission_multiplier",
                "mission_multiplier_time_left",
                "iap_multiplier",
                "min_content_item",
                "mission",
                "subtask_1",
                "subtask_2",
                "subtask_3",
                "subtask_1_req",
                "subtask_2_req",
                "subtask_3_req",
                "boxes_opened",
                "items_merged",
                AxGroup
            };
            AddParametersByName(analyticsEvent, paramNames);
            AddParametersByName(firebaseAnalyticsEvent, GetFilteredFirebaseParameterNames(paramNames));
            // GetOfferIdx always supplies a non-null value, so AddParamByNameImpl uses it directly
            // instead of inferring the type from timers. random_bonus_type is filtered, so only
            // the hbi copy gets it.
            AddParamByName(analyticsEvent, firebaseAnalyticsEvent, "random_bonus_type", GetOfferIdx());
            analyticsEvent.ST1(Bonus);
            firebaseAnalyticsEvent.ST1(Bonus);
            analyticsEvent.ST2(Randombonus);
            firebaseAnalyticsEvent.ST2(Randombonus);
            if (provideStatuses)
            {
                // bool.ToString gives "True" or "False", so ST3 records whether Unity reported any
                // internet reachability when the event was built.
                analyticsEvent.ST3(GetNetworkStatus().ToString());
                firebaseAnalyticsEvent.ST3(GetNetworkStatus().ToString());
            }

            HAnalytics.LogEvent(analyticsEvent, "hbi");
            if (logFirebase)
            {
                HAnalytics.LogEvent(firebaseAnalyticsEvent, "firebase");
            }
        }

        /// <summary>
        /// Translates the current offer into a numeric bonus type: CoinsMultiplier 1, FireMode 2,
        /// GoldenBox 3, HappyHour 4. Any other offer type gives -1. LogEventRandomBonus uses the
        /// same numbers but keeps 0 for unmatched types.
        /// </summary>
        private static int GetOfferIdx()
        {
            var offerType = UfoManager.GetInstance().GetCurrentOfferType();
            int result = -1;
            switch (offerType)
            {
                case UfoManager.OfferType.FireMode:
                    result = 2;
                    break;
                case UfoManager.OfferType.CoinsMultiplier:
                    result = 1;
                    break;
                case UfoManager.OfferType.GoldenBox:
                    result = 3;
                    break;
                case UfoManager.OfferType.HappyHour:
                    result = 4;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Logs a welcome back window interaction. baseChipsValue is the reward before multipliers.
        /// The ad multiplier scales it for the three video steps and the hard currency multiplier
        /// for trade and buy clicks, and the result is logged as the coins_prize pair.
        /// chipsIncreaseValue is written only for a finished video and a trade-hard click, and
        /// hcCost only for the trade-hard click.
        /// </summary>
        public static void LogEventWelcomeBack(WelcomeBackEvent eventType, HInt baseChipsValue, HInt chipsIncreaseValue, long hcCost = 0L)
        {
            var eventName = "";
            float welcomeBackAdMultiplier = EconomyManager.GetInstance().GetWelcomeBackAdMultiplier();
            float welcomeBackHcMultiplier = EconomyManager.GetInstance().GetWelcomeBackHardCurrencyMultiplier();

            // Window open and close keep the unscaled base; the other cases scale this copy with
            // *= before it is logged.
            HInt coinsValue = baseChipsValue;

            bool isIncomeChipsEvent = false;
            bool isHardCurrencyEvent = false;
            bool logFirebase = true;
            switch (eventType)
            {
                case WelcomeBackEvent.WelcomebackWindowOpen:
                    eventName = "welcomeback_window_open";
                    break;
                case WelcomeBackEvent.WatchVideoClicked:
                    eventName = WatchVideoClicked;
                    coinsValue *= welcomeBackAdMultiplier;
                    break;
                case WelcomeBackEvent.VideoStarted:
                    eventName = "video_started";
                    coinsValue *= welcomeBackAdMultiplier;
                    logFirebase = false;
                    break;
                case WelcomeBackEvent.VideoFinished:
                    eventName = VideoFinished;
                    coinsValue *= welcomeBackAdMultiplier;
                    isIncomeChipsEvent = true;
                    break;
                case WelcomeBackEvent.TradeHardClicked:
                    eventName = TradeHardClicked;
                    coinsValue *= welcomeBackHcMultiplier;
                    isIncomeChipsEvent = true;
                    isHardCurrencyEvent = true;
                    break;
                case WelcomeBackEvent.BuyHardClicked:
                    eventName = BuyHardClicked;
                    coinsValue *= welcomeBackHcMultiplier;
                    logFirebase = false;
                    break;
                case WelcomeBackEvent.WelcomebackWindowClose:
                    eventName = "welcomeback_window_close";
                    logFirebase = false;
                    break;
            }

            // An empty name means eventType had no case; it is reported and nothing is sent.
            if (eventName.IsNullOrEmpty())
            {
                Debug.LogError("Unexpected event name: " + eventName);
                return;
            }

            AnalyticsEvent data = new AnalyticsEvent(eventName);
            AnalyticsEvent firebaseData = new AnalyticsEvent(eventName);

            string[] paramNames = new[]
            {
                "coins_base",
                "coins_exponent",
                "coins_per_sec_base",
                "coins_per_sec_exponent",
                "max_coins_per_sec_base",
                "hard_currency",
                "track_space_available",
                "track_space_used",
                "slots_available",
                "slots_used",
                Firemode,
                "video_available",
                "mission_difficulty",
                "income_multiplier",
                "income_multiplier_time_left",
                "random_multiplier",
                "random_multiplier_time_left",
                "mission_multiplier",
                "mission_multiplier_time_left",
                "iap_multiplier",
                "min_content_item",
                "mission",
                "subtask_1",
                "subtask_2",
                "subtask_3",
                "subtask_1_req",
                "subtask_2_req",
                "subtask_3_req",
                "boxes_opened",
                "items_merged",
                AxGroup
            };
            AddParametersByName(data, paramNames);
            AddParametersByName(firebaseData, GetFilteredFirebaseParameterNames(paramNames));
            // HInt values are split into GetBaseValue and GetExponent under separate _base and
            // _exponent keys. Both keys are filtered, so they reach the hbi copy only.
            AddParamByName(data, firebaseData, "coins_prize_base", coinsValue);
            AddParamByName(data, firebaseData, "coins_prize_exponent", coinsValue);
            if (isIncomeChipsEvent)
            {
                AddParamByName(data, firebaseData, CoinsIncreaseBase, chipsIncreaseValue);
                AddParamByName(data, firebaseData, CoinsIncreaseExponent, chipsIncreaseValue);
            }

            if (isHardCurrencyEvent)
            {
                AddParamByName(data, firebaseData, HardCurrencyDecrease, hcCost);
            }

            // Welcome back events always carry the reachability flag in ST3; unlike the other
            // bonus loggers there is no flag to omit it.
            data.ST1(Bonus)
                .ST2("welcomeback")
                .ST3(GetNetworkStatus().ToString());
            firebaseData.ST1(Bonus)
                .ST2("welcomeback")
                .ST3(GetNetworkStatus().ToString());

            HAnalytics.LogEvent(data, "hbi");
            if (logFirebase)
            {
                HAnalytics.LogEvent(firebaseData, "firebase");
            }
        }
        
        /// <summary>
        /// Logs a random bonus offer interaction, with the bonus type taken from UfoManager. Appear
        /// and disappear events are hbi-only and have no status. Clicks omit the status but still
        /// reach firebase. Trade-hard clicks add hcCost.
        /// </summary>
        public static void LogEventRandomBonus(RandomBonusEvent eventType, long hcCost = 0L)
        {
            bool provideStatus = true;
            string eventName = "";
            // Starts at 0, which is kept when the offer type matches none of the four cases below.
            int randomBonusType = 0;
            bool isHardCurrencyEvent = false;
            bool logFirebase = true;

            switch (eventType)
            {
                case RandomBonusEvent.RandombonusAppear:
                    eventName = "randombonus_appear";
                    provideStatus = false;
                    logFirebase = false;
                    break;
                case RandomBonusEvent.RandombonusDisappear:
                    eventName = "randombonus_disappear";
                    provideStatus = false;
                    logFirebase = false;
                    break;
                case RandomBonusEvent.RandombonusClicked:
                    eventName = "randombonus_clicked";
                    provideStatus = false;
                    break;
                case RandomBonusEvent.RandombonusWindowOpen:
                    eventName = "randombonus_window_open";
                    logFirebase = false;
                    break;
                case RandomBonusEvent.WatchVideoClicked:
                    eventName = WatchVideoClicked;
                    break;
                case RandomBonusEvent.VideoStarted:
                    eventName = "video_started";
                    logFirebase = false;
                    break;
                case RandomBonusEvent.VideoFinished:
                    eventName = VideoFinished;
                    break;
                case RandomBonusEvent.TradeHardClicked:
                    eventName = TradeHardClicked;
                    isHardCurrencyEvent = true;
                    break;
                case RandomBonusEvent.BuyHardClicked:
                    eventName = BuyHardClicked;
                    logFirebase = false;
                    break;
                case RandomBonusEvent.RandombonusWindowClose:
                    eventName = "randombonus_window_close";
                    logFirebase = false;
                    break;
            }

            // On appearance the type is read with GetUpdatedOfferType, and every other event reads
            // GetCurrentOfferType. The four matched types map to the same numbers as GetOfferIdx.
            UfoManager.OfferType offerType = eventType == RandomBonusEvent.RandombonusAppear
                ? UfoManager.GetInstance().GetUpdatedOfferType()
                : UfoManager.GetInstance().GetCurrentOfferType();
            switch (offerType)
            {
                case UfoManager.OfferType.FireMode:
                    randomBonusType = 2;
                    break;
                case UfoManager.OfferType.CoinsMultiplier:
                    randomBonusType = 1;
                    break;
                case UfoManager.OfferType.GoldenBox:
                    randomBonusType = 3;
                    break;
                case UfoManager.OfferType.HappyHour:
                    randomBonusType = 4;
                    break;
            }

            string[] paramNames = new[]
            {
                "coins_base",
                "coins_exponent",
                "coins_per_sec_base",
                "coins_per_sec_exponent",
                "max_coins_per_sec_base",
                "hard_currency",
                "track_space_available",
                "track_space_used",
                "slots_available",
                "slots_used",
                Firemode,
                "video_available",
                "mission_difficulty",
                "income_multiplier",
                "income_multiplier_time_left",
                "random_multiplier",
                "random_multiplier_time_left",
                "mission_multiplier",
                "mission_multiplier_time_left",
                "iap_multiplier",
                "min_content_item",
                "mission",
                "subtask_1",
                "subtask_2",
                "subtask_3",
                "subtask_1_req",
                "subtask_2_req",
                "subtask_3_req",
                "boxes_opened",
                "items_merged",
                AxGroup
            };
            AnalyticsEvent data = new AnalyticsEvent(eventName);
            AnalyticsEvent firebaseData = new AnalyticsEvent(eventName);
            AddParametersByName(data, paramNames);
            AddParametersByName(firebaseData, GetFilteredFirebaseParameterNames(paramNames));
            // randomBonusType is passed explicitly, so AddParamByNameImpl never falls back to
            // inferring it from running timers.
            AddParamByName(data, firebaseData, "random_bonus_type", randomBonusType);
            if (isHardCurrencyEvent)
            {
                AddParamByName(data, firebaseData, HardCurrencyDecrease, hcCost);
            }

            data.ST1(Bonus)
                .ST2(Randombonus);
            firebaseData.ST1(Bonus)
                .ST2(Randombonus);
            if (provideStatus)
            {
                data.ST3(GetNetworkStatus().ToString());
                firebaseData.ST3(GetNetworkStatus().ToString());
            }

            HAnalytics.LogEvent(data, "hbi");
            if (logFirebase)
            {
                HAnalytics.LogEvent(firebaseData, "firebase");
            }
        }

        /// <summary>
        /// Logs a track bonus interaction under ST1 "bonus" and ST2 "trackbonus". Video steps scale
        /// baseChipsValue by the coins bag ad multiplier, and hard-currency steps scale it by the
        /// hard currency multiplier. Window open and the claim click use it unchanged.
        /// chipsIncreaseValue is written for a finished video, a trade-hard click and the claim
        /// click.
        /// </summary>
        public static void LogEventTrackBonus(TrackBonusEvent eventType, HInt baseChipsValue, HInt chipsIncreaseValue, long hcCost = 0L)
        {
            bool provideStatus = true;
            string eventName = "";
            string[] paramNames =
            {
                "coins_base",
                "coins_exponent",
                "coins_per_sec_base",
                "coins_per_sec_exponent",
                "max_coins_per_sec_base",
                "hard_currency",
                "track_space_available",
                "track_space_used",
                "slots_available",
                "slots_used",
                Firemode,
                "video_available",
                "mission_difficulty",
                "income_multiplier",
                "income_multiplier_time_left",
                "random_multiplier",
                "random_multiplier_time_left",
                "mission_multiplier",
                "mission_multiplier_time_left",
                "iap_multiplier",
                "min_content_item",
                "mission",
                "subtask_1",
                "subtask_2",
                "subtask_3",
                "subtask_1_req",
                "subtask_2_req",
                "subtask_3_req",
                "boxes_opened",
                "items_merged",
                AxGroup
            };

            // Starts at zero, so appear, disappear and clicked events, which never set it, add no
            // prize parameters.
            HInt coinsValue = new HInt(0);

            float coinsBagAdMultiplier = EconomyManager.GetInstance().GetCoinsBagAdMultiplier();
            float coinsBagHcMultiplier = EconomyManager.GetInstance().GetCoinsBagHardCurrencyMultiplier();

            bool isChipsEvent = false;
            bool isHardCurrencyEvent = false;

            bool logFirebase = true;
            switch (eventType)
            {
                case TrackBonusEvent.TrackbonusAppear:
                    eventName = "trackbonus_appear";
                    provideStatus = false;
                    logFirebase = false;
                    break;
                case TrackBonusEvent.TrackbonusDisappear:
                    eventName = "trackbonus_disappear";
                    provideStatus = false;
                    logFirebase = false;
                    break;
                case TrackBonusEvent.TrackbonusClicked:
                    eventName = "trackbonus_clicked";
                    provideStatus = false;
                    break;
                case TrackBonusEvent.TrackbonusWindowOpen:
                    eventName = "trackbonus_window_open";
                    coinsValue = baseChipsValue;
                    logFirebase = false;
                    break;
                case TrackBonusEvent.WatchVideoClicked:
                    eventName = WatchVideoClicked;
                    coinsValue = baseChipsValue * coinsBagAdMultiplier;
                    break;
                case TrackBonusEvent.VideoStarted:
                    eventName = "video_started";
                    coinsValue = baseChipsValue * coinsBagAdMultiplier;
                    logFirebase = false;
                    break;
                case TrackBonusEvent.VideoFinished:
                    eventName = VideoFinished;
                    coinsValue = baseChipsValue * coinsBagAdMultiplier;
                    isChipsEvent = true;
                    break;
                case TrackBonusEvent.TradeHardClicked:
                    eventName = TradeHardClicked;
                    coinsValue = baseChipsValue * coinsBagHcMultiplier;
                    isChipsEvent = true;
                    isHardCurrencyEvent = true;
                    break;
                case TrackBonusEvent.BuyHardClicked:
                    eventName = BuyHardClicked;
                    coinsValue = baseChipsValue * coinsBagHcMultiplier;
                    logFirebase = false;
                    break;
                case TrackBonusEvent.TrackbonusClaimClicked:
                    eventName = "trackbonus_claim_clicked";
                    coinsValue = baseChipsValue;
                    isChipsEvent = true;
                    break;
            }

            AnalyticsEvent data = new AnalyticsEvent(eventName);
            AnalyticsEvent firebaseData = new AnalyticsEvent(eventName);
            AddParametersByName(data, paramNames);
            AddParametersByName(firebaseData, GetFilteredFirebaseParameterNames(paramNames));
            // Compared with HInt's greater-than operator against a fresh zero, so a zero or unset
            // reward leaves the coins_prize keys off both copies.
            if (coinsValue > new HInt(0))
            {
                AddParamByName(data, firebaseData, "coins_prize_base", coinsValue);
                AddParamByName(data, firebaseData, "coins_prize_exponent", coinsValue);
            }

            if (isChipsEvent)
            {
                AddParamByName(data, firebaseData, CoinsIncreaseBase, chipsIncreaseValue);
                AddParamByName(data, firebaseData, CoinsIncreaseExponent, chipsIncreaseValue);
            }

            if (isHardCurrencyEvent)
            {
                AddParamByName(data, firebaseData, HardCurrencyDecrease, hcCost);
            }

            // GetCurrentAdNetworkName returns an empty string, not null, so FillSt1St2St3 writes
            // ST3 whenever provideStatus is true. The null passed for appear, disappear and
            // clicked events skips ST3.
            string status = provideStatus ? GetCurrentAdNetworkName() : null;
            FillSt1St2St3(data, Bonus, "trackbonus", status);
            FillSt1St2St3(firebaseData, Bonus, "trackbonus", status);

            HAnalytics.LogEvent(data, "hbi");
            if (logFirebase)
            {
                HAnalytics.LogEvent(firebaseData, "firebase");
            }
        }

        /// <summary>
        /// Logs fire mode turning on or off to hbi only, with the full parameter list. Firemode is
        /// a non-empty constant, so the ST1 check always passes and ST1 is "firemode".
        /// </summary>
        public static void LogEventFiremode(bool activated)
        {
            string[] paramNames =
            {
                "coins_base",
                "coins_exponent",
                "coins_per_sec_base",
                "coins_per_sec_exponent",
                "max_coins_per_sec_base",
                "hard_currency",
                "track_space_available",
                "track_space_used",
                "slots_available",
                "slots_used",
                Firemode,
                "video_available",
                "mission_difficulty",
                "income_multiplier",
                "income_multiplier_time_left",
                "random_multiplier",
                "random_multiplier_time_left",
                "mission_multiplier",
                "mission_multiplier_time_left",
                "iap_multiplier",
                "min_content_item",
                "mission",
                "subtask_1",
                "subtask_2",
                "subtask_3",
                "subtask_1_req",
                "subtask_2_req",
                "subtask_3_req",
                "boxes_opened",
                "items_merged",
                AxGroup
            };
            AnalyticsEvent eventData = AnalyticsEvent.Create(activated ? "firemode_activated" : "firemode_deactivated");
            if (!Firemode.IsNullOrEmpty())
            {
                eventData.ST1(Firemode);
            }

            // AddParamsListByName does the same work as AddParametersByName, using a foreach loop.
            AddParamsListByName(eventData, paramNames);
            LogHbiEvent(eventData);
        }

        /// <summary>
        /// Logs a shop interaction. eventType picks the event name and flags, and eventPlace picks
        /// ST2. The optional arguments feed only the matching events: tier for purchase clicks,
        /// baseChipsValue for video and free chips steps, chipsIncreaseValue for a finished
        /// free-chips video. itemPrice is used for a coin purchase and hcCost for a hard-currency
        /// purchase.
        /// </summary>
        public static void LogShopEvent(
            ShopEvent eventType,
            ShopEventPlace eventPlace,
            int tier = -1,
            HInt baseChipsValue = default,
            HInt chipsIncreaseValue = default,
            HInt itemPrice = default,
            long hcCost = 0L)
        {
            string eventName = "";
            string eventPlaceName = "";
            bool provideStatus = true;
            // Read on every call; only the HighestShopItem place uses the resulting max shop tier.
            int highestItemDiscovered = GameController.GetInstance().GetHighestItemDiscovered();
            int maxShopTier = EconomyManager.GetInstance().GetMaxShopTier(highestItemDiscovered);
            bool isHardCurrencyEvent = false;

            HInt coinsValue = new HInt(0);
            bool logFirebase = true;
            switch (eventType)
            {
                case ShopEvent.ShopClicked:
                    eventName = "shop_clicked";
                    provideStatus = false;
                    break;
                case ShopEvent.ShopWindowOpen:
                    eventName = "shop_window_open";
                    provideStatus = false;
                    logFirebase = false;
                    break;
                case ShopEvent.FreeGiftboxClicked:
                    eventName = "free_giftbox_clicked";
                    provideStatus = false;
                    break;
                case ShopEvent.PurchaseItemChipsClicked:
                    eventName = "purchase_item_chips_clicked";
                    provideStatus = false;
                    break;
                case ShopEvent.PurchaseItemHardClicked:
                    eventName = "purchase_item_hard_clicked";
                    provideStatus = false;
                    isHardCurrencyEvent = true;
                    break;
                case ShopEvent.PurchaseItemIapClicked:
                    eventName = "purchase_item_iap_clicked";
                    provideStatus = false;
                    break;
                case ShopEvent.GiftboxSpeedupClicked:
                    eventName = "giftbox_speedup_clicked";
                    break;
                case ShopEvent.VideoStarted:
                    eventName = "video_started";
                    coinsValue = baseChipsValue;
                    break;
                case ShopEvent.VideoFinished:
                    eventName = VideoFinished;
                    coinsValue = baseChipsValue;
                    break;
                case ShopEvent.VideoEnabled:
                    eventName = "video_enabled";
                    coinsValue = baseChipsValue;
                    logFirebase = false;
                    break;
                case ShopEvent.FreechipsClicked:
                    eventName = "freechips_clicked";
                    coinsValue = baseChipsValue;
                    break;
                case ShopEvent.FreeitemClicked:
                    eventName = "freeitem_clicked";
                    break;
                case ShopEvent.ShopWindowClose:
                    eventName = ShopWindowClose;
                    coinsValue = baseChipsValue;
                    provideStatus = false;
                    logFirebase = false;
                    break;
            }


            switch (eventPlace)
            {
                case ShopEventPlace.HighestShopItem:
                    // ST2 is the tier one above the max shop tier, as text: a max shop tier of 4
                    // gives "5".
                    eventPlaceName = (maxShopTier + 1) + "";
                    break;
                case ShopEventPlace.Giftbox:
                    eventPlaceName = Giftbox;
                    break;
                case ShopEventPlace.Freechips:
                    eventPlaceName = "freechips";
                    break;
                case ShopEventPlace.Freeitem:
                    eventPlaceName = "freeitem";
                    break;
                case ShopEventPlace.None:
                    eventPlaceName = "";
                    break;
            }

            // Checked after the place switch; an unmatched eventType logs an error and sends
            // nothing.
            if (eventName.IsNullOrEmpty())
            {
                Debug.LogError("Empty event name for event type: " + eventType);
                return;
            }

            AnalyticsEvent data = new AnalyticsEvent(eventName);
            AnalyticsEvent firebaseData = new AnalyticsEvent(eventName);
            // These add the same common list, full and filtered, that CreateHbiEvent and
            // CreateFirebaseEvent use. It is longer than the explicit lists in the bonus loggers,
            // adding firemode_time_left, giftbox_time_left and the three subtask difficulty names.
            GetCommonParams(data);
            GetFilteredCommonParamsForFirebase(firebaseData);
            if (eventType == ShopEvent.PurchaseItemChipsClicked || eventType == ShopEvent.PurchaseItemHardClicked || eventType == ShopEvent.PurchaseItemIapClicked)
            {
                AddParamByName(data, firebaseData, ContentItem, tier);
            }

            if (eventType == ShopEvent.PurchaseItemChipsClicked || eventType == ShopEvent.PurchaseItemHardClicked)
            {
                // Enemy wave parameters go to the hbi copy for coin and hard currency purchases
                // only, not for IAP purchase clicks.
                AddEnemyParams(data);
            }

            // ShopClicked is the first declared ShopEvent, so every other event type enters this
            // block; reordering the enum changes which events carry placements_available.
            if (eventType > ShopEvent.ShopClicked)
            {
                // Builds a comma-separated list of placements on offer, and the value stays empty
                // when no ad is available. With an ad available, free coins unlocked and no bonus
                // item, it is "giftbox,freechips". A bonus item adds ",freeItem". Parameter is
                // called directly on both events, so this key reaches firebase even though it is
                // in notFirebaseParameters.
                var allParams = "";
                if (AdManager.GetInstance().IsAdAvailable())
                {
                    allParams += Giftbox;
                    // The shop popup is queried only when an ad is available; the giftbox entry
                    // depends on ad availability alone.
                    PopupShop popupShop = PopupsManager.GetInstance().GetShop();
                    if (popupShop.IsFreeCoinsAdUnlocked())
                    {
                        allParams += ",freechips";
                    }

                    if (popupShop.IsBonusShopItemForHardCurrencyAvailable() ||
                        popupShop.IsBonusShopItemForAdAvailable())
                    {
                        allParams += ",freeItem";
                    }
                }

                data.Parameter("placements_available", allParams);
                firebaseData.Parameter("placements_available", allParams);
            }

            if (eventType == ShopEvent.PurchaseItemIapClicked)
            {
                // The Value of an IAP purchase click is the HighestShopItem product price in cents
                // from MoneyPurchaseManager; the tier does not affect it.
                long price = GetInAppPriceCents(ProductId.HighestShopItem);
                data.Value(price);
                firebaseData.Value(price);
            }

            if (coinsValue > new HInt(0))
            {
                AddParamByName(data, firebaseData, "coins_prize_base", coinsValue);
                AddParamByName(data, firebaseData, "coins_prize_exponent", coinsValue);
            }

            // The coins_increase pair is written only for a finished video at the free chips
            // place; other places and steps ignore chipsIncreaseValue.
            if (eventPlace == ShopEventPlace.Freechips && eventType == ShopEvent.VideoFinished)
            {
                AddParamByName(data, firebaseData, CoinsIncreaseBase, chipsIncreaseValue);
                AddParamByName(data, firebaseData, CoinsIncreaseExponent, chipsIncreaseValue);
            }

            // Coin purchases record itemPrice as the coins_decrease pair; hard currency purchases
            // record hcCost below instead.
            if (eventType == ShopEvent.PurchaseItemChipsClicked)
            {
                AddParamByName(data, firebaseData, "coins_decrease_base", itemPrice);
                AddParamByName(data, firebaseData, "coins_decrease_exponent", itemPrice);
            }

            if (isHardCurrencyEvent)
            {
                AddParamByName(data, firebaseData, HardCurrencyDecrease, hcCost);
            }

            // Video starts at the free chips or free item places stay hbi-only. Video starts at
            // other places still reach firebase.
            if (eventPlace == ShopEventPlace.Freechips || eventPlace == ShopEventPlace.Freeitem)
            {
                if (eventType == ShopEvent.VideoStarted)
                {
                    logFirebase = false;
                }
            }

            string additionalParameter = provideStatus ? GetCurrentAdNetworkName() : null;
            FillSt1St2St3(data, Shop, eventPlaceName, additionalParameter);
            FillSt1St2St3(firebaseData, Shop, eventPlaceName, additionalParameter);

            HAnalytics.LogEvent(data, "hbi");
            if (logFirebase)
            {
                HAnalytics.LogEvent(firebaseData, "firebase");
            }
        }

        /// <summary>
        /// Sets ST1 and ST2 unconditionally, empty strings included, and ST3 only when st3 is not
        /// null. CreateHbiEvent instead skips empty values too.
        /// </summary>
        private static void FillSt1St2St3(AnalyticsEvent data, string st1, string st2, string st3 = null)
        {
            data.ST1(st1);
            data.ST2(st2);
            if (st3 != null)
            {
                data.ST3(st3);
            }
        }

        /// <summary>
        /// Logs merge and unlock-window events under ST1 "merge". It then checks whether the same
        /// action belongs to a tutorial step. The full copy goes in one call to every collector on
        /// the list except firebase, and the filtered copy always goes to firebase.
        /// </summary>
        public static void LogSushiMergeEvent(SushiMergeEvent eventType, int tier)
        {
            string eventName = "";

            switch (eventType)
            {
                case SushiMergeEvent.ItemMerged:
                    eventName = "item_merged";
                    break;
                case SushiMergeEvent.ItemUnlockedWindowOpen:
                    eventName = "item_unlocked_window_open";
                    break;
                case SushiMergeEvent.ItemUnlockedWindowClose:
                    eventName = "item_unlocked_window_close";
                    break;
            }

            if (eventName.IsNullOrEmpty())
            {
                Debug.LogError("Event name is null or empty for event type: " + eventType);
                return;
            }

            AnalyticsEvent data = new AnalyticsEvent(eventName);
            AnalyticsEvent firebaseData = new AnalyticsEvent(eventName);

            if (eventType == SushiMergeEvent.ItemMerged)
            {
                AddParamByName(data, firebaseData, ContentItem, tier);
            }

            if (eventType == SushiMergeEvent.ItemUnlockedWindowOpen)
            {
                AddEnemyParams(data);
            }

            var analyticsCollectors = GetAnalyticsServicesList(eventType, tier);
            data.ST1("merge");
            AddCommonParams(data);
            GetFilteredCommonParamsForFirebase(firebaseData);
            firebaseData.ST1("merge");
            // For ItemUnlockedWindowClose the list holds only firebase, so this array is empty and
            // the full copy is not sent.
            string[] otherCollectors = Array.FindAll(analyticsCollectors, service => service != "firebase");
            if (otherCollectors.Length > 0)
            {
                // LogEvent takes the collector names as an array, so one call reaches hbi and, for
                // important unlocks, apps_flyer as well.
                HAnalytics.LogEvent(data, otherCollectors);
            }
            HAnalytics.LogEvent(firebaseData, "firebase");

            // Runs after both merge events are sent, for every merge event type;
            // LogTutorialMergeEvent itself filters out merges.
            LogTutorialMergeEvent(eventType);
        }

        /// <summary>
        /// Chooses collectors. An unlock window opened for a tier in the important list also goes
        /// to apps_flyer. An unlock window closing goes to firebase alone, and everything else goes
        /// to firebase and hbi. For example, opening the unlock window at tier 5 returns firebase,
        /// hbi and apps_flyer; at tier 4 it returns firebase and hbi.
        /// </summary>
        private static string[] GetAnalyticsServicesList(SushiMergeEvent eventType, int tier)
        {
            if (eventType == SushiMergeEvent.ItemUnlockedWindowOpen && IsImportantUnlock(tier))
            {
                return new[] {"firebase", "hbi", "apps_flyer"};
            }

            if (eventType == SushiMergeEvent.ItemUnlockedWindowClose)
            {
                return new[] {"firebase"};
            }

            return new[] {"firebase", "hbi"};
        }

        /// <summary>
        /// Linear search over a fixed tier list; any unlisted tier, including 0 and negatives,
        /// returns false.
        /// </summary>
        private static bool IsImportantUnlock(int tier)
        {
            int[] importantUnlocks = {1, 3, 5, 7, 10, 12, 15, 20, 25, 30, 35, 40, 45, 50};

            foreach (int importantUnlock in importantUnlocks)
            {
                if (tier == importantUnlock)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Sends an extra tutorial event when an unlock window opens or closes during one of four
        /// tutorial steps. The event name depends on the current step alone, not on whether the
        /// window opened or closed. Item merges produce no name and so no event.
        /// </summary>
        private static void LogTutorialMergeEvent(SushiMergeEvent eventType)
        {
            TutorialManager.Step currentTutorialStep = TutorialManager.GetInstance().GetCurrentStep();
            // Each step accepted here has a case in GetTutorialMergeEventName, so a non-empty name
            // already implies a valid step; both checks are applied.
            bool stepIsValid = currentTutorialStep == TutorialManager.Step.MergeTier1sFirst ||
                               currentTutorialStep == TutorialManager.Step.Generate3rdBox ||
                               currentTutorialStep == TutorialManager.Step.MergeTier2s ||
                               currentTutorialStep == TutorialManager.Step.DragSushiOnBelt;

            string eventName = GetTutorialMergeEventName(eventType, currentTutorialStep);

            if (!string.IsNullOrEmpty(eventName) && stepIsValid)
            {
                AnalyticsEvent data = new AnalyticsEvent(eventName);
                AnalyticsEvent firebaseData = new AnalyticsEvent(eventName);
                GetCommonParams(data);
                GetFilteredCommonParamsForFirebase(firebaseData);
                // content_item 2 is written to the hbi copy only, through Parameter directly.
                AddContentItemOfTutorialStep(data, currentTutorialStep);

                data.ST1(Tutorial);
                firebaseData.ST1(Tutorial);

                HAnalytics.LogEvent(data, "hbi");
                HAnalytics.LogEvent(firebaseData, "firebase");
            }
        }

        private static string GetTutorialMergeEventName(SushiMergeEvent eventType,
            TutorialManager.Step currentTutorialStep)
        {
            string eventName = "";

            // Merges return the empty name at once; only window open and close events reach the
            // step switch.
            if (eventType == SushiMergeEvent.ItemMerged)
            {
                return eventName;
            }

            switch (currentTutorialStep)
            {
                case TutorialManager.Step.MergeTier1sFirst:
                    eventName = "item_unlocked_1_window_open";
                    break;
                case TutorialManager.Step.Generate3rdBox:
                    eventName = "item_unlocked_1_window_close";
                    break;
                case TutorialManager.Step.MergeTier2s:
                    eventName = "item_unlocked_2_window_open";
                    break;
                case TutorialManager.Step.DragSushiOnBelt:
                    eventName = "item_unlocked_2_window_close";
                    break;
            }

            return eventName;
        }

        /// <summary>
        /// Every handled step writes content_item 2, and any other step writes nothing.
        /// </summary>
        private static void AddContentItemOfTutorialStep(AnalyticsEvent data,
            TutorialManager.Step currentTutorialStep)
        {
            switch (currentTutorialStep)
            {
                case TutorialManager.Step.MergeTier1sFirst:
                    data.Parameter(ContentItem, 2);
                    break;
                case TutorialManager.Step.Generate3rdBox:
                    data.Parameter(ContentItem, 2);
                    break;
                case TutorialManager.Step.MergeTier2s:
                    data.Parameter(ContentItem, 2);
                    break;
                case TutorialManager.Step.DragSushiOnBelt:
                    data.Parameter(ContentItem, 2);
                    break;
            }
        }

        /// <summary>
        /// Logs a discarded item to both collectors with ST1 "discard". The tier and the coins
        /// gained appear on the hbi copy only, because their names are filtered.
        /// </summary>
        public static void LogSushiDiscardEvent(int tier, HInt chipsIncreaseValue)
        {
            AnalyticsEvent data = AnalyticsEvent.Create(ItemDiscarded).ST1(Discard);
            AnalyticsEvent firebaseData = AnalyticsEvent.Create(ItemDiscarded).ST1(Discard);
            GetCommonParams(data);
            GetFilteredCommonParamsForFirebase(firebaseData);
            AddParamByName(data, firebaseData, ContentItem, tier);
            AddParamByName(data, firebaseData, CoinsIncreaseBase, chipsIncreaseValue);
            AddParamByName(data, firebaseData, CoinsIncreaseExponent, chipsIncreaseValue);
            HAnalytics.LogEvent(data, "hbi");
            HAnalytics.LogEvent(firebaseData, "firebase");
        }

        private static void LogHbiEvent(AnalyticsEvent data)
        {
            HAnalytics.LogEvent(data, "hbi");
        }

        private static void LogFirebaseEvent(AnalyticsEvent firebaseData)
        {
            HAnalytics.LogEvent(firebaseData, "firebase");
        }

        /// <summary>
        /// Creates an event with the given title, sets each ST value only when it is non-empty, and
        /// appends the full common parameter list. Callers can pass "" to leave a slot unset, and a
        /// later argument never moves into an earlier slot.
        /// </summary>
        private static AnalyticsEvent CreateHbiEvent(string title, string st1 = null, string st2 = null,
            string st3 = null)
        {
            AnalyticsEvent data = AnalyticsEvent.Create(title);
            if (!st1.IsNullOrEmpty())
            {
                data.ST1(st1);
            }

            if (!st2.IsNullOrEmpty())
            {
                data.ST2(st2);
            }

            if (!st3.IsNullOrEmpty())
            {
                data.ST3(st3);
            }

            GetCommonParams(data);
            return data;
        }

        public static void LogGiftBoxReadyEvent()
        {
            LogHbiEvent(CreateHbiEvent("giftbox_ready", Giftbox));
        }

        /// <summary>
        /// Logs a mission screen action under ST1 "missions", passing st1 and st2 on as ST2 and
        /// ST3. subtaskId is zero-based but named one-based: subtaskId 0 gives "subtask_1". mission
        /// is the stored attempt number, or -1 when the key is absent.
        /// </summary>
        public static void LogMissionEvent(MissionEvent eventType, long subtaskId = 0L, long progress = 0L)
        {
            string title = "";
            string st1 = "";
            string st2 = "";
            string subtask = $"subtask_{subtaskId + 1}";
            int mission = PlayerPrefs.GetInt(MissionsManager.PREFS_KEY_MISSION_ATTEMPT, -1);
            bool logFirebase = true;

            switch (eventType)
            {
                case MissionEvent.MissionsClicked:
                    title = "missions_clicked";
                    break;
                case MissionEvent.SubtaskCompleted:
                    title = "subtask_completed";
                    break;
                case MissionEvent.StartMission:
                    title = "start_mission";
                    break;
                case MissionEvent.MissionsWindowOpened:
                    title = "missions_window_opened";
                    st1 = "missions_window";
                    logFirebase = false;
                    break;
                case MissionEvent.CompleteMission:
                    title = "mission_completed";
                    break;
                case MissionEvent.StartEventClicked:
                    title = "start_event_clicked";
                    st1 = "missions_window";
                    break;
                case MissionEvent.TradeHardClicked:
                    title = TradeHardClicked;
                    st1 = "missions_window";
                    logFirebase = false;
                    break;
                case MissionEvent.BuyHardClicked:
                    title = BuyHardClicked;
                    st1 = "missions_window";
                    logFirebase = false;
                    break;
                case MissionEvent.MissionAdClicked:
                    title = "progress_video_clicked";
                    st1 = "missions_window";
                    st2 = subtask;
                    break;
                case MissionEvent.MissionWindowClose:
                    title = "mission_window_close";
                    st1 = "missions_window";
                    logFirebase = false;
                    break;
                case MissionEvent.MissionAdStarted:
                    title = "video_started";
                    st1 = "missions_window";
                    st2 = subtask;
                    logFirebase = false;
                    break;
                case MissionEvent.MissionAdFinished:
                    title = VideoFinished;
                    st1 = "missions_window";
                    st2 = subtask;
                    break;
                case MissionEvent.HallOfFameClicked:
                    title = "hall_of_fame_clicked";
                    st1 = "missions_window";
                    logFirebase = false;
                    break;
                case MissionEvent.HallOfFameOpened:
                    title = "hall_of_fame_window_opened";
                    st1 = "missions_window";
                    st2 = "hall_of_fame";
                    logFirebase = false;
                    break;
                case MissionEvent.HallOfFameBack:
                    title = "hall_of_fame_back_clicked";
                    st1 = "missions_window";
                    st2 = "hall_of_fame";
                    logFirebase = false;
                    break;
                case MissionEvent.HallOfFameClosed:
                    title = "hall_of_fame_window_closed";
                    st1 = "missions_window";
                    st2 = "hall_of_fame";
                    logFirebase = false;
                    break;
                // Unlisted event types log a warning and return before any event is created.
                default:
                    Debug.LogWarning("Unhandled mission mission event logged: " + eventType);
                    return;
            }

            // Value depends on the event type: the mission attempt for start and complete, the raw
            // zero-based subtaskId for a completed subtask, and progress for the three mission ad
            // events. Other events have no Value.
            AnalyticsEvent hbiEvent = CreateHbiEvent(title, Missions, st1, st2);
            AnalyticsEvent firebaseEvent = CreateFirebaseEvent(title, Missions, st1, st2);
            if (eventType == MissionEvent.StartMission || eventType == MissionEvent.CompleteMission)
            {
                hbiEvent.Value(mission);
                firebaseEvent.Value(mission);
            }

            if (eventType == MissionEvent.SubtaskCompleted)
            {
                hbiEvent.Value(subtaskId);
                firebaseEvent.Value(subtaskId);
            }

            if (eventType == MissionEvent.MissionAdClicked ||
                eventType == MissionEvent.MissionAdStarted ||
                eventType == MissionEvent.MissionAdFinished)
            {
                hbiEvent.Value(progress);
                firebaseEvent.Value(progress);
            }

            LogHbiEvent(hbiEvent);

            if (logFirebase)
            {
                LogFirebaseEvent(firebaseEvent);
            }
        }

        /// <summary>
        /// Same as CreateHbiEvent except that only Firebase-allowed common parameters are appended.
        /// </summary>
        private static AnalyticsEvent CreateFirebaseEvent(string eventName, string st1 = null, string st2 = null, string st3 = null)
        {
            AnalyticsEvent data = AnalyticsEvent.Create(eventName);
            if (!st1.IsNullOrEmpty())
            {
                data.ST1(st1);
            }

            if (!st2.IsNullOrEmpty())
            {
                data.ST2(st2);
            }

            if (!st3.IsNullOrEmpty())
            {
                data.ST3(st3);
            }

            GetFilteredCommonParamsForFirebase(data);
            return data;
        }

        /// <summary>
        /// Logs the in-app purchase list with the price in cents as Value. The place comes from the
        /// first visible popup that maps to an InAppPlace. With the default ProductId.Last the
        /// product name is empty, and the price is whatever MoneyPurchaseManager reports for that
        /// id.
        /// </summary>
        public static void LogInAppListEvent(InAppListEvent eventType,
            ProductId product = ProductId.Last)
        {
            string title = "";
            string place = GetInAppPlaceName(GetShopParentageForAnalytics());
            string iapName = GetInAppProductName(product);
            long price = GetInAppPriceCents(product);
            bool logFirebase = true;

            switch (eventType)
            {
                case InAppListEvent.IapListOpen:
                    title = "iap_list_open";
                    logFirebase = false;
                    break;
                case InAppListEvent.IapClicked:
                    title = "iap_clicked";
                    break;
                case InAppListEvent.IapListClosed:
                    title = "iap_list_closed";
                    logFirebase = false;
                    break;
            }

            AnalyticsEvent hbiEvent = CreateHbiEvent(title, IapList, place, iapName);
            AnalyticsEvent firebaseEvent = CreateFirebaseEvent(title, IapList, place, iapName);

            hbiEvent.Value(price);
            firebaseEvent.Value(price);

            LogHbiEvent(hbiEvent);
            // Opening and closing the list stay hbi-only; only clicks reach firebase.
            if (logFirebase)
            {
                LogFirebaseEvent(firebaseEvent);
            }
        }

        /// <summary>
        /// Logs a purchase attempt or its outcome, with the price in cents as Value. content_item
        /// is added for HighestShopItem, and hard_currency_increase for completed purchases, both
        /// hbi-only. Cancelled and failed purchases skip firebase.
        /// </summary>
        public static void LogInAppPurchaseEvent(InAppPurchaseEvent eventType, ProductId product, InAppPlace place = InAppPlace.InAppList, int tier = -1, long hcPurchase = 0)
        {
            string title = "";
            string placeName = GetInAppPlaceName(place);
            string iapName = GetInAppProductName(product);
            long price = GetInAppPriceCents(product);
            bool logFirebase = true;
            switch (eventType)
            {
                case InAppPurchaseEvent.Attempt:
                    title = "attempt";
                    break;
                case InAppPurchaseEvent.Completed:
                    title = "completed";
                    break;
                case InAppPurchaseEvent.Cancelled:
                    title = "cancelled";
                    logFirebase = false;
                    break;
                case InAppPurchaseEvent.Failed:
                    title = "failed";
                    logFirebase = false;
                    break;
            }

            AnalyticsEvent hbiEvent = CreateHbiEvent(title, IapPurchase, placeName, iapName);
            AnalyticsEvent firebaseEvent = CreateFirebaseEvent(title, IapPurchase, placeName, iapName);
            hbiEvent.Value(price);
            firebaseEvent.Value(price);
            // tier defaults to -1 and is written only for HighestShopItem purchases.
            if (product == ProductId.HighestShopItem)
            {
                AddParamByName(hbiEvent, firebaseEvent, ContentItem, tier);
            }

            if (eventType == InAppPurchaseEvent.Completed)
            {
                AddParamByName(hbiEvent, firebaseEvent, "hard_currency_increase", hcPurchase);
            }

            LogHbiEvent(hbiEvent);
            if (logFirebase)
            {
                LogFirebaseEvent(firebaseEvent);
            }
        }

        /// <summary>
        /// Delegates to MoneyPurchaseManager; every IAP Value in this class uses this cent amount.
        /// </summary>
        private static long GetInAppPriceCents(ProductId product)
        {
            return MoneyPurchaseManager.Instance().GetPriceCents(product);
        }

        /// <summary>
        /// Product ids without a case, ProductId.Last included, map to an empty string, which
        /// CreateHbiEvent then leaves out of ST3.
        /// </summary>
        private static string GetInAppProductName(ProductId product)
        {
            switch (product)
            {
                case ProductId.DoubleIncome:
                    return "double_income";
                case ProductId.HardCurrencySmall:
                    return "hard_currency_small";
                case ProductId.HardCurrencyMedium:
                    return "hard_currency_medium";
                case ProductId.HardCurrencyBig:
                    return "hard_currency_big";
                case ProductId.GeneratorUpgrade1:
                    return "generator_upgrade_1";
                case ProductId.GeneratorUpgrade2:
                    return "generator_upgrade_2";
                case ProductId.GeneratorUpgrade3:
                    return "generator_upgrade_3";
                case ProductId.GeneratorUpgrade4:
                    return "generator_upgrade_4";
                case ProductId.GeneratorUpgrade5:
                    return "generator_upgrade_5";
                case ProductId.HighestShopItem:
                    return "highest_shop_item";
                default:
                    return "";
            }
        }

        /// <summary>
        /// Unknown places return an empty string, which CreateHbiEvent then leaves out of ST2.
        /// </summary>
        private static string GetInAppPlaceName(InAppPlace place)
        {
            switch (place)
            {
                case InAppPlace.Main:
                    return "main";
                case InAppPlace.MissionsWindow:
                    return "missions_window";
                case InAppPlace.Shop:
                    return Shop;
                case InAppPlace.Trackbonus:
                    return "trackbonus";
                case InAppPlace.Randombonus:
                    return Randombonus;
                case InAppPlace.Welcomeback:
                    return "welcomeback";
                case InAppPlace.IncomeMultiplier:
                    return "income_multiplier";
                case InAppPlace.Mysterybox:
                    return "mysterybox";
                case InAppPlace.InAppList:
                    return IapList;
                default:
                    return "";
            }
        }

        /// <summary>
        /// Scans popup types in enum order, from 0 up to but not including None, and returns the
        /// place for the first visible popup that has a mapping. Visible popups in the break group,
        /// or missing from the switch, are skipped, so a popup ordered after them can still match.
        /// If Shop and PopupMissions are both visible, the one declared first wins. Main is the
        /// fallback.
        /// </summary>
        private static InAppPlace GetShopParentageForAnalytics()
        {
            for (int i = 0; i < (int) PopupsManager.Type.None; i++)
            {
                if (PopupsManager.GetInstance().IsPopupVisible((PopupsManager.Type) i))
                {
                    switch ((PopupsManager.Type) i)
                    {
                        case PopupsManager.Type.NoMoreGridSlots:
                        case PopupsManager.Type.NewSushiDiscovered:
                        case PopupsManager.Type.FinishTutorial:
                        case PopupsManager.Type.FreeGiftReceived:
                            break;
                        case PopupsManager.Type.Shop:
                            return InAppPlace.Shop;
                        case PopupsManager.Type.GiftBoxOpened:
                            return InAppPlace.Mysterybox;
                        case PopupsManager.Type.PassiveIncome:
                            return InAppPlace.Welcomeback;
                        case PopupsManager.Type.HappyHour:
                            return InAppPlace.IncomeMultiplier;
                        case PopupsManager.Type.FreeCoins:
                            return InAppPlace.Trackbonus;
                        case PopupsManager.Type.PopupUfoOffer:
                            return InAppPlace.Randombonus;
                        case PopupsManager.Type.PopupMissions:
                            return InAppPlace.MissionsWindow;
                    }
                }
            }

            return InAppPlace.Main;
        }

        /// <summary>
        /// Logs an options menu action. Every case clears logFirebase, so these events go to hbi
        /// only. subcategory becomes ST2 and category ST3, and empty strings are skipped, so most
        /// events have no ST3.
        /// </summary>
        public static void LogOptionsEvent(OptionsEvent eventType, long inAppPrice = -1)
        {
            string title = "";
            string category = "";
            string subcategory = "";
            bool logFirebase = true;

            switch (eventType)
            {
                case OptionsEvent.OptionsClicked:
                    title = "options_clicked";
                    category = "";
                    subcategory = "";
                    logFirebase = false;
                    break;
                case OptionsEvent.PersonalizedAdsTurnedOn:
                    title = "personalized_ads_turned_on";
                    category = "";
                    subcategory = "options_window";
                    logFirebase = false;
                    break;
                case OptionsEvent.PersonalizedAdsTurnedOff:
                    title = "personalized_ads_turned_off";
                    category = "";
                    subcategory = "options_window";
                    logFirebase = false;
                    break;
                case OptionsEvent.NotificationsTurnedOn:
                    title = "notifications_turned_on";
                    category = "";
                    subcategory = "options_window";
                    logFirebase = false;
                    break;
                case OptionsEvent.NotificationsTurnedOff:
                    title = "notifications_turned_off";
                    category = "";
                    subcategory = "options_window";
                    logFirebase = false;
                    break;
                case OptionsEvent.AboutClicked:
                    title = "about_clicked";
                    category = "";
                    subcategory = "options_window";
                    logFirebase = false;
                    break;
                case OptionsEvent.ContactSupportClicked:
                    title = "contact_support_clicked";
                    category = "";
                    subcategory = "options_window";
                    logFirebase = false;
                    break;
                case OptionsEvent.AboutWindowOpen:
                    title = "about_window_open";
                    category = "about_window";
                    subcategory = "options_window";
                    logFirebase = false;
                    break;
                case OptionsEvent.AboutClosed:
                    title = "about_closed";
                    category = "about_window";
                    subcategory = "options_window";
                    logFirebase = false;
                    break;
                case OptionsEvent.RestoreIosIapClicked:
                    title = "restore_ios_iap_clicked";
                    category = "";
                    subcategory = "options_window";
                    logFirebase = false;
                    break;
                case OptionsEvent.RestoreIosIapCompleted:
                    title = "restore_ios_iap_completed";
                    category = "";
                    subcategory = "options_window";
                    logFirebase = false;
                    break;
                case OptionsEvent.RestoreIosIapFailed:
                    title = "restore_ios_iap_failed";
                    category = "";
                    subcategory = "options_window";
                    logFirebase = false;
                    break;
                case OptionsEvent.RestoreIosIapClickedAfterRestore:
                    title = "restore_ios_iap_clicked_after_restore";
                    category = "";
                    subcategory = "options_window";
                    logFirebase = false;
                    break;
                case OptionsEvent.PrivacyClicked:
                    title = "privacy_clicked";
                    category = "";
                    subcategory = "options_window";
                    logFirebase = false;
                    break;
                case OptionsEvent.PrivacyWindowOpen:
                    title = "privacy_window_open";
                    category = "privacy_window";
                    subcategory = "options_window";
                    logFirebase = false;
                    break;
                case OptionsEvent.PrivacyOkClicked:
                    title = "privacy_ok_clicked";
                    category = "privacy_window";
                    subcategory = "options_window";
                    logFirebase = false;
                    break;
                case OptionsEvent.MusicTurnedOn:
                    title = "music_turned_on";
                    category = "";
                    subcategory = Options;
                    logFirebase = false;
                    break;
                case OptionsEvent.MusicTurnedOff:
                    title = "music_turned_off";
                    category = "";
                    subcategory = Options;
                    logFirebase = false;
                    break;
                case OptionsEvent.SoundTurnedOn:
                    title = "sound_turned_on";
                    category = "";
                    subcategory = Options;
                    logFirebase = false;
                    break;
                case OptionsEvent.SoundTurnedOff:
                    title = "sound_turned_off";
                    category = "";
                    subcategory = Options;
                    logFirebase = false;
                    break;
            }

            // An eventType without a case leaves the title empty and nothing is sent.
            if (!title.IsNullOrEmpty())
            {
                // Music and sound toggles use ST1 "menu" with ST2 "options". Every other options
                // event uses ST1 "options" with ST2 "options_window" or none.
                string st1 = IsSoundRelatedEvent(eventType) ? "menu" : Options;
                AnalyticsEvent hbiEvent = CreateHbiEvent(title, st1, subcategory, category);
                AnalyticsEvent firebaseEvent = CreateFirebaseEvent(title, st1, subcategory, category);
                // inAppPrice defaults to -1, so a completed restore logged without a price carries
                // Value -1.
                if (eventType == OptionsEvent.RestoreIosIapCompleted)
                {
                    hbiEvent.Value(inAppPrice);
                    firebaseEvent.Value(inAppPrice);
                }

                // Sound parameters are added to the hbi copy only.
                if (IsSoundRelatedEvent(eventType))
                {
                    AddSoundParams(hbiEvent);
                }

                LogHbiEvent(hbiEvent);
                if (logFirebase)
                {
                    LogFirebaseEvent(firebaseEvent);
                }
            }
        }

        private static bool IsSoundRelatedEvent(OptionsEvent eventType)
        {
            switch (eventType)
            {
                case OptionsEvent.MusicTurnedOn:
                case OptionsEvent.MusicTurnedOff:
                case OptionsEvent.SoundTurnedOn:
                case OptionsEvent.SoundTurnedOff:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Rating events go to both collectors with ST1 "rate" and no Value.
        /// </summary>
        public static void LogRaterEvent(RateEvent eventType)
        {
            string title = "";
            switch (eventType)
            {
                case RateEvent.RateWindowOpened:
                    title = "rate_window_opened";
                    break;
                case RateEvent.Thumbsup:
                    title = "thumbsup";
                    break;
                case RateEvent.NotYet:
                    title = "not_yet";
                    break;
            }

            LogHbiEvent(CreateHbiEvent(title, Rate));
            LogFirebaseEvent(CreateFirebaseEvent(title, Rate));
        }

        /// <summary>
        /// Title only: the hbi copy gets the full common parameters and the firebase copy the
        /// filtered ones.
        /// </summary>
        public static void LogLevelUpEvent()
        {
            LogHbiEvent(CreateHbiEvent(LevelUp));
            LogFirebaseEvent(CreateFirebaseEvent(LevelUp));
        }

        /// <summary>
        /// Adds each name in array order through AddParamByNameImpl with no explicit value. Names
        /// that need a caller value, such as the increase, decrease and prize keys, content_item or
        /// hard_currency_decrease, must not appear in these lists. Unboxing a null value for them
        /// throws.
        /// </summary>
        public static void AddParametersByName(AnalyticsEvent data, string[] paramNames)
        {
            for (int i = 0; i < paramNames.Length; i++)
            {
                AddParamByNameImpl(data, paramNames[i]);
            }
        }

        private static void AddParamsListByName(AnalyticsEvent eventData, string[] paramNames)
        {
            foreach (string paramName in paramNames)
            {
                AddParamByNameImpl(eventData, paramName);
            }
        }

        /// <summary>
        /// Full list of state parameters for hbi-style events, returned as a new array each call.
        /// It also includes firemode_time_left, giftbox_time_left and the three subtask difficulty
        /// names, which the explicit lists in the loggers lack.
        /// </summary>
        private static string[] GetCommonParamNames()
        {
            return new[]
            {
                "coins_base",
                "coins_exponent",
                "coins_per_sec_base",
                "coins_per_sec_exponent",
                "max_coins_per_sec_base",
                "hard_currency",
                "track_space_available",
                "track_space_used",
                "slots_available",
                "slots_used",
                Firemode,
                "video_available",
                "mission_difficulty",
                "income_multiplier",
                "income_multiplier_time_left",
                "random_multiplier",
                "random_multiplier_time_left",
                "mission_multiplier",
                "mission_multiplier_time_left",
                "iap_multiplier",
                "firemode_time_left",
                "giftbox_time_left",
                "min_content_item",
                "mission",
                "subtask_1",
                "subtask_2",
                "subtask_3",
                "subtask_1_difficulty",
                "subtask_2_difficulty",
                "subtask_3_difficulty",
                "subtask_1_req",
                "subtask_2_req",
                "subtask_3_req",
                "boxes_opened",
                "items_merged",
                AxGroup
            };
        }

        /// <summary>
        /// Appends every common parameter to data in place; nothing is returned.
        /// </summary>
        public static void GetCommonParams(AnalyticsEvent data)
        {
            AddParametersByName(data, GetCommonParamNames());
        }

        public static void GetFilteredCommonParamsForFirebase(AnalyticsEvent data)
        {
            AddParametersByName(data, GetFilteredFirebaseParameterNames(GetCommonParamNames()));
        }

        /// <summary>
        /// Writes one parameter to both copies: always to the hbi copy, and to the firebase copy
        /// only when the name is not in notFirebaseParameters. paramValue is boxed, so its runtime
        /// type must match the cast used for that name in AddParamByNameImpl.
        /// </summary>
        private static void AddParamByName(AnalyticsEvent data, AnalyticsEvent firebaseData, string paramName, object paramValue = null)
        {
            AddParamByNameImpl(data, paramName, paramValue);
            AddParamByNameFirebaseImpl(firebaseData, paramName, paramValue);
        }

        private static void AddParamByNameFirebaseImpl(AnalyticsEvent data, string paramName, object paramValue)
        {
            if (IsFirebaseParameter(paramName))
            {
                AddParamByNameImpl(data, paramName, paramValue);
            }
        }

        /// <summary>
        /// Central lookup from parameter name to value. Game-state names ignore paramValue and
        /// query singletons at call time. Caller-supplied names unbox paramValue to an exact type:
        /// HInt for coin deltas and prizes, long for hard currency changes, int for content_item.
        /// Passing an int where a long is expected throws InvalidCastException. Unknown names log
        /// an error and add nothing.
        /// </summary>
        private static void AddParamByNameImpl(AnalyticsEvent eventData, string paramName, object paramValue = null)
        {
            switch (paramName)
            {
                case "sessions":
                    // sessions, taps and online are handled here but are in notFirebaseParameters
                    // and appear in none of this class's name lists.
                    eventData.Parameter(paramName, PlayerPrefs.GetInt(Reg.PREFS_KEY_SESSIONS_COUNT, 0));
                    break;
                case "taps":
                    eventData.Parameter(paramName, ButtonSushi.GetTapsCount());
                    break;
                case "online":
                    // Same reachability test as GetNetworkStatus, written as a bool parameter.
                    eventData.Parameter(paramName, Application.internetReachability != NetworkReachability.NotReachable);
                    break;
                case "coins_base":
                    eventData.Parameter(paramName, GameController.GetInstance().GetMoney().GetBaseValue());
                    break;
                case "coins_exponent":
                    eventData.Parameter(paramName, GameController.GetInstance().GetMoney().GetExponent());
                    break;
                case CoinsIncreaseBase:
                    eventData.Parameter(paramName, ((HInt) paramValue).GetBaseValue());
                    break;
                case CoinsIncreaseExponent:
                    eventData.Parameter(paramName, ((HInt) paramValue).GetExponent());
                    break;
                case "coins_decrease_base":
                    eventData.Parameter(paramName, ((HInt) paramValue).GetBaseValue());
                    break;
                case "coins_decrease_exponent":
                    eventData.Parameter(paramName, ((HInt) paramValue).GetExponent());
                    break;
                case "coins_prize_base":
                    eventData.Parameter(paramName, ((HInt) paramValue).GetBaseValue());
                    break;
                case "coins_prize_exponent":
                    eventData.Parameter(paramName, ((HInt) paramValue).GetExponent());
                    break;
                case "coins_per_sec_base":
                    // The per-second pair and the max per-second pair both read GetMoneyPerSecond
                    // with multipliers included, so they report the same value.
                    eventData.Parameter(paramName, GameController.GetInstance().GetMoneyPerSecond(includeMultipliers: true).GetBaseValue());
                    break;
                case "coins_per_sec_exponent":
                    eventData.Parameter(paramName, GameController.GetInstance().GetMoneyPerSecond(includeMultipliers: true).GetExponent());
                    break;
                case "max_coins_per_sec_base":
                    eventData.Parameter(paramName, GameController.GetInstance().GetMoneyPerSecond(includeMultipliers: true).GetBaseValue());
                    break;
                case "max_coins_per_sec_exponent":
                    eventData.Parameter(paramName, GameController.GetInstance().GetMoneyPerSecond(includeMultipliers: true).GetExponent());
                    break;
                case "hard_currency":
                    eventData.Parameter(paramName, (long) GameController.GetInstance().GetMoneyHard());
                    break;
                case "hard_currency_increase":
                    eventData.Parameter(paramName, (long) paramValue);
                    break;
                case HardCurrencyDecrease:
                    eventData.Parameter(paramName, (long) paramValue);
                    break;
                case ContentItem:
                    eventData.Parameter(paramName, (int) paramValue);
                    break;
                case "track_space_available":
                    // Both track space parameters are written as the constant 0.
                    eventData.Parameter(paramName, 0);
                    break;
                case "track_space_used":
                    eventData.Parameter(paramName, 0);
                    break;
                case "slots_available":
                    eventData.Parameter(paramName, SlotsManager.GetInstance().GetActiveSlotsNum());
                    break;
                case "slots_used":
                    eventData.Parameter(paramName, SlotsManager.GetInstance().GetUsedSlotsNum());
                    break;
                case "income_multiplier":
                    // Truncated to int, then raised to at least 1. No active multiplier (0) and a
                    // fractional value like 0.5 both log 1, and 2.7 logs 2.
                    int currentHappyHourMultiplier = (int) HappyHourManager.GetInstance().GetCurrentMultiplier();
                    if (currentHappyHourMultiplier < 1)
                    {
                        currentHappyHourMultiplier = 1;
                    }

                    eventData.Parameter(paramName, currentHappyHourMultiplier);
                    break;
                case "income_multiplier_time_left":
                    eventData.Parameter(paramName, HappyHourManager.GetInstance().GetSecondsLeft());
                    break;
                case "random_multiplier":
                    // Truncated like income_multiplier but not clamped, so 0 can be logged here.
                    eventData.Parameter(paramName, (int) UfoManager.GetInstance().GetCurrentIncomeMultiplier());
                    break;
                case "random_multiplier_time_left":
                    eventData.Parameter(paramName, UfoManager.GetInstance().GetIncomeMultiplierSecondsLeft());
                    break;
                case "mission_multiplier":
                    eventData.Parameter(paramName, MissionsManager.GetInstance().GetCurrentPartyTimeMultiplier());
                    break;
                case "mission_multiplier_time_left":
                    eventData.Parameter(paramName, MissionsManager.GetInstance().GetPartySecondsLeft());
                    break;
                case "iap_multiplier":
                    // Logs 2 when the double income upgrade is owned and 0 otherwise, not 1.
                    eventData.Parameter(paramName, Reg.upgradeDoubleIncome ? 2 : 0);
                    break;
                case "giftbox_time_left":
                    // Reads the free gift countdown through the shop popup held by PopupsManager.
                    int timeLeft = PopupsManager.GetInstance().GetShop().GetFreeGiftPanel().GetTimeLeft();
                    eventData.Parameter(paramName, timeLeft);
                    break;
                case "random_bonus_type":
                    // An explicit paramValue wins. Otherwise the type comes from running timers: 2
                    // while fire mode has seconds left, then 1 while an income multiplier has
                    // seconds left, else 3. Fire mode takes priority when both are running.
                    int actualType = 3;
                    if (paramValue != null)
                    {
                        actualType = (int) paramValue;
                    }
                    else if (UfoManager.GetInstance().GetFireModeSecondsLeft() > 0)
                    {
                        actualType = 2;
                    }
                    else if (UfoManager.GetInstance().GetIncomeMultiplierSecondsLeft() > 0)
                    {
                        actualType = 1;
                    }

                    eventData.Parameter(paramName, actualType);
                    break;
                case Firemode:
                    // Fire mode counts as active while it has any seconds left.
                    eventData.Parameter(paramName, UfoManager.GetInstance().GetFireModeSecondsLeft() > 0);
                    break;
                case "firemode_time_left":
                    eventData.Parameter(paramName, UfoManager.GetInstance().GetFireModeSecondsLeft());
                    break;
                case "video_available":
                    eventData.Parameter(paramName, AdManager.GetInstance().IsAdAvailable());
                    break;
                case "mission":
                    eventData.Parameter(paramName, MissionsManager.GetInstance().GetCurrentCustomer().name);
                    break;
                case "subtask_1":
                    // Subtask parameters are left out when there are no missions, so the key is
                    // missing rather than false or empty. Indices 0, 1 and 2 map to subtask_1,
                    // subtask_2 and subtask_3, and the same holds for the difficulty and req
                    // variants below.
                    if (!MissionsManager.GetInstance().HasMissions())
                    {
                        break;
                    }

                    eventData.Parameter(paramName, MissionsManager.GetInstance().IsMissionCompleted(0));
                    break;
                case "subtask_2":
                    if (!MissionsManager.GetInstance().HasMissions())
                    {
                        break;
                    }

                    eventData.Parameter(paramName, MissionsManager.GetInstance().IsMissionCompleted(1));
                    break;
                case "subtask_3":
                    if (!MissionsManager.GetInstance().HasMissions())
                    {
                        break;
                    }

                    eventData.Parameter(paramName, MissionsManager.GetInstance().IsMissionCompleted(2));
                    break;
                case "subtask_1_difficulty":
                    if (!MissionsManager.GetInstance().HasMissions())
                    {
                        break;
                    }

                    eventData.Parameter(paramName, MissionsManager.GetInstance().GetMissionDifficulty(0));
                    break;
                case "subtask_2_difficulty":
                    if (!MissionsManager.GetInstance().HasMissions())
                    {
                        break;
                    }

                    eventData.Parameter(paramName, MissionsManager.GetInstance().GetMissionDifficulty(1));
                    break;
                case "subtask_3_difficulty":
                    if (!MissionsManager.GetInstance().HasMissions())
                    {
                        break;
                    }

                    eventData.Parameter(paramName, MissionsManager.GetInstance().GetMissionDifficulty(2));
                    break;
                case "subtask_1_req":
                    if (!MissionsManager.GetInstance().HasMissions())
                    {
                        break;
                    }

                    eventData.Parameter(paramName, MissionsManager.GetInstance().GetMissionObjectiveString(0));
                    break;
                case "subtask_2_req":
                    if (!MissionsManager.GetInstance().HasMissions())
                    {
                        break;
                    }

                    eventData.Parameter(paramName, MissionsManager.GetInstance().GetMissionObjectiveString(1));
                    break;
                case "subtask_3_req":
                    if (!MissionsManager.GetInstance().HasMissions())
                    {
                        break;
                    }

                    eventData.Parameter(paramName, MissionsManager.GetInstance().GetMissionObjectiveString(2));
                    break;
                case "min_content_item":
                    int highestItemDiscovered = GameController.GetInstance().GetHighestItemDiscovered();
                    eventData.Parameter(paramName,
                        EconomyManager.GetInstance().GetAutogeneratedSushiTier(highestItemDiscovered));
                    break;
                case AxGroup:
                    // Experiment group name from the HUF config system; it is the one value the
                    // Firebase filter lets through from the shared lists.
                    eventData.Parameter(paramName, HConfigs.GetConfig<ExperimentGroupConfig>().ExperimentGroupName);
                    break;
                case "boxes_opened":
                    eventData.Parameter(paramName, ItemBox.GetBoxesOpenedCount());
                    break;
                case "items_merged":
                    eventData.Parameter(paramName, MergeItem.GetMergesCount());
                    break;
                // Accepted without writing anything, so lists containing this name do not reach
                // the error branch.
                case "mission_difficulty":
                    break;
                default:
                    Debug.LogErrorFormat("Trying to add unhandled param: {0} with value {1}", paramName, paramValue);
                    break;
            }
        }

        /// <summary>
        /// True when Unity reports any reachability other than NotReachable; this shows a network
        /// path exists, not that a server answers.
        /// </summary>
        private static bool GetNetworkStatus()
        {
            return Application.internetReachability != NetworkReachability.NotReachable;
        }

        /// <summary>
        /// Returns an empty string; FillSt1St2St3 treats it as non-null and still writes ST3.
        /// </summary>
        private static string GetCurrentAdNetworkName()
        {
            return "";
        }

        /// <summary>
        /// Returns the user id held by the HBI analytics module.
        /// </summary>
        public static string GetPlayerId()
        {
            return HAnalyticsHBI.UserId;
        }

        /// <summary>
        /// Gift box overload. provideStatus is never cleared, so ST3 always carries "True" or
        /// "False" for reachability. ST1 is "bonus" and ST2 "giftbox", and the tier goes to the hbi
        /// copy only. Trade-hard clicks add hcCost, and window open and close, video start and
        /// buy-hard clicks skip firebase.
        /// </summary>
        public static void LogBonusEvent(GiftboxEvent eventType, int tier, long hcCost = 0L)
        {
            string eventName = "";
            bool provideStatus = true;
            bool isHardCurrencyEvent = false;
            bool logFirebase = true;

            switch (eventType)
            {
                case GiftboxEvent.GiftboxWindowOpened:
                    eventName = "giftbox_window_open";
                    logFirebase = false;
                    break;
                case GiftboxEvent.WatchVideoClicked:
                    eventName = WatchVideoClicked;
                    break;
                case GiftboxEvent.VideoStarted:
                    eventName = "video_started";
                    logFirebase = false;
                    break;
                case GiftboxEvent.VideoFinished:
                    eventName = VideoFinished;
                    break;
                case GiftboxEvent.TradeHardClicked:
                    eventName = TradeHardClicked;
                    isHardCurrencyEvent = true;
                    break;
                case GiftboxEvent.BuyHardClicked:
                    eventName = BuyHardClicked;
                    logFirebase = false;
                    break;
                case GiftboxEvent.GiftboxWindowClosed:
                    eventName = "giftbox_window_close";
                    logFirebase = false;
                    break;
            }

            string status = provideStatus ? GetNetworkStatus().ToString() : null;
            AnalyticsEvent hbiEvent = CreateHbiEvent(eventName, Bonus, Giftbox, status);
            AnalyticsEvent firebaseEvent = CreateFirebaseEvent(eventName, Bonus, Giftbox, status);
            AddParamByName(hbiEvent, firebaseEvent, ContentItem, tier);
            if (isHardCurrencyEvent)
            {
                AddParamByName(hbiEvent, firebaseEvent, HardCurrencyDecrease, hcCost);
            }

            LogHbiEvent(hbiEvent);
            if (logFirebase)
            {
                LogFirebaseEvent(firebaseEvent);
            }
        }

        /// <summary>
        /// Same flow as the gift box overload, with ST2 "shopbox".
        /// </summary>
        public static void LogBonusEvent(ShopboxEvent eventType, int tier, long hcCost = 0L)
        {
            string eventName = "";
            bool provideStatus = true;
            bool isHardCurrencyEvent = false;
            bool logFirebase = true;

            switch (eventType)
            {
                case ShopboxEvent.ShopboxWindowOpened:
                    eventName = "shopbox_window_open";
                    logFirebase = false;
                    break;
                case ShopboxEvent.WatchVideoClicked:
                    eventName = WatchVideoClicked;
                    break;
                case ShopboxEvent.VideoStarted:
                    eventName = "video_started";
                    logFirebase = false;
                    break;
                case ShopboxEvent.VideoFinished:
                    eventName = VideoFinished;
                    break;
                case ShopboxEvent.TradeHardClicked:
                    eventName = TradeHardClicked;
                    isHardCurrencyEvent = true;
                    break;
                case ShopboxEvent.BuyHardClicked:
                    eventName = BuyHardClicked;
                    logFirebase = false;
                    break;
                case ShopboxEvent.ShopboxWindowClosed:
                    eventName = "shopbox_window_close";
                    logFirebase = false;
                    break;
            }

            string status = provideStatus ? GetNetworkStatus().ToString() : null;
            AnalyticsEvent hbiEvent = CreateHbiEvent(eventName, Bonus, "shopbox", status);
            AnalyticsEvent firebaseEvent = CreateFirebaseEvent(eventName, Bonus, "shopbox", status);
            AddParamByName(hbiEvent, firebaseEvent, ContentItem, tier);
            if (isHardCurrencyEvent)
            {
                AddParamByName(hbiEvent, firebaseEvent, HardCurrencyDecrease, hcCost);
            }

            LogHbiEvent(hbiEvent);
            if (logFirebase)
            {
                LogFirebaseEvent(firebaseEvent);
            }
        }

        /// <summary>
        /// Same flow with ST2 "goldenbox", except that hcCost has no default and the window-open
        /// event also reaches firebase.
        /// </summary>
        public static void LogBonusEvent(GoldenBoxEvent eventType, int tier, long hcCost)
        {
            string eventName = "";
            bool provideStatus = true;
            bool isHardCurrencyEvent = false;
            bool logFirebase = true;

            switch (eventType)
            {
                case GoldenBoxEvent.GoldenBoxWindowOpen:
                    eventName = "goldenbox_window_open";
                    break;
                case GoldenBoxEvent.WatchVideoClicked:
                    eventName = WatchVideoClicked;
                    break;
                case GoldenBoxEvent.VideoStarted:
                    eventName = "video_started";
                    logFirebase = false;
                    break;
                case GoldenBoxEvent.VideoFinished:
                    eventName = VideoFinished;
                    break;
                case GoldenBoxEvent.TradeHardClicked:
                    eventName = TradeHardClicked;
                    isHardCurrencyEvent = true;
                    break;
                case GoldenBoxEvent.BuyHardClicked:
                    eventName = BuyHardClicked;
                    logFirebase = false;
                    break;
                case GoldenBoxEvent.GoldenBoxWindowClosed:
                    eventName = "goldenbox_window_close";
                    logFirebase = false;
                    break;
            }

            string status = provideStatus ? GetNetworkStatus().ToString() : null;
            AnalyticsEvent hbiEvent = CreateHbiEvent(eventName, Bonus, "goldenbox", status);
            AnalyticsEvent firebaseEvent = CreateFirebaseEvent(eventName, Bonus, "goldenbox", status);
            AddParamByName(hbiEvent, firebaseEvent, ContentItem, tier);
            if (isHardCurrencyEvent)
            {
                AddParamByName(hbiEvent, firebaseEvent, HardCurrencyDecrease, hcCost);
            }

            LogHbiEvent(hbiEvent);
            if (logFirebase)
            {
                LogFirebaseEvent(firebaseEvent);
            }
        }

        /// <summary>
        /// Sends the boss fight start to hbi only, with ST1 "battle" and ST2 "automatic" or
        /// "manual". It then adds the common, battle and enemy parameters.
        /// </summary>
        public static void LogBossFightStartEvent(BossManager.BossFightStartReason reason)
        {
            string st2 = GetBossStartFightSt2Param(reason);
            AnalyticsEvent analyticsEvent = AnalyticsEvent.Create("start_battle").ST1(Battle).ST2(st2);
            AddCommonParams(analyticsEvent);
            AddCommonBattleParams(analyticsEvent);
            AddEnemyParams(analyticsEvent);
            HAnalytics.LogEvent(analyticsEvent, "hbi");
        }

        /// <summary>
        /// The fight end event carries the same parameters as the start event, plus boss_hp.
        /// </summary>
        public static void LogEndBossFightEvent(BossManager.BossFightEndReason reason)
        {
            AnalyticsEvent analyticsEvent = AnalyticsEvent.Create("end_battle").ST1(Battle).ST2(GetBossEndFightSt2Param(reason));
            AddCommonParams(analyticsEvent);
            AddCommonBattleParams(analyticsEvent);
            AddEnemyParams(analyticsEvent);
            AddBossHpParam(analyticsEvent);
            HAnalytics.LogEvent(analyticsEvent, "hbi");
        }

        private static void AddCommonParams(AnalyticsEvent eventData)
        {
            AddParamsListByName(eventData, GetCommonParamNames());
        }

        /// <summary>
        /// Aborted fights log as "escape". An unlisted reason logs an error and falls back to the
        /// enum name, so the event is still sent.
        /// </summary>
        private static string GetBossEndFightSt2Param(BossManager.BossFightEndReason reason)
        {
            switch (reason)
            {
                case BossManager.BossFightEndReason.Won:
                    return "won";
                case BossManager.BossFightEndReason.Lost:
                    return "lost";
                case BossManager.BossFightEndReason.Aborted:
                    return "escape";
                default:
                    Debug.LogError("Unexpected fight end reason: " + reason);
                    return reason.ToString();
            }
        }

        /// <summary>
        /// Button starts log as "manual". An unlisted reason logs an error and returns the enum
        /// name.
        /// </summary>
        private static string GetBossStartFightSt2Param(BossManager.BossFightStartReason reason)
        {
            switch (reason)
            {
                case BossManager.BossFightStartReason.Automatic:
                    return "automatic";
                case BossManager.BossFightStartReason.Button:
                    return "manual";
            }

            Debug.LogError("Unexpected fight start reason: " + reason);
            return reason.ToString();
        }

        /// <summary>
        /// Multiplies the HInt percentage by 100 and truncates it to a whole number; a
        /// GetPercentage result of 0.375 logs 37.
        /// </summary>
        private static void AddBossHpParam(AnalyticsEvent analyticsEvent)
        {
            var currentBossHp = BossManager.GetInstance().GetBossHP();
            var maxBossHp = BossManager.GetInstance().GetBossHPMax();

            float hpPercentage = HInt.GetPercentage(currentBossHp, maxBossHp);
            int hpCleared = (int) (hpPercentage * 100);

            analyticsEvent.Parameter("boss_hp", hpCleared);
        }

        /// <summary>
        /// Uses Parameter directly to write the active boss index under the "value" key and the
        /// remaining fight time. The boss reward is split into the coins_increase base and exponent
        /// pair.
        /// </summary>
        private static void AddCommonBattleParams(AnalyticsEvent fightEvent)
        {
            HInt bossReward = BossManager.GetInstance().GetCurrentBossReward();
            fightEvent.Parameter(Value, BossManager.GetInstance().GetActiveBossIdx());
            fightEvent.Parameter("battle_time_left", BossManager.GetInstance().GetBossfightTimeLeft());
            fightEvent.Parameter(CoinsIncreaseBase, bossReward.GetBaseValue());
            fightEvent.Parameter(CoinsIncreaseExponent, bossReward.GetExponent());
        }

        public enum GiftboxEvent
        {
            GiftboxWindowOpened,
            WatchVideoClicked,
            VideoStarted,
            VideoFinished,
            TradeHardClicked,
            BuyHardClicked,
            GiftboxWindowClosed
        }

        public enum GoldenBoxEvent
        {
            GoldenBoxWindowOpen,
            WatchVideoClicked,
            VideoStarted,
            VideoFinished,
            TradeHardClicked,
            BuyHardClicked,
            GoldenBoxWindowClosed
        }

        public enum InAppListEvent
        {
            IapListOpen,
            IapClicked,
            IapListClosed
        }

        /// <summary>
        /// GetInAppPlaceName turns each value into ST2 text. GetShopParentageForAnalytics picks one
        /// from visible popups, with Main as its fallback.
        /// </summary>
        public enum InAppPlace
        {
            Main,
            MissionsWindow,
            Shop,
            Trackbonus,
            Randombonus,
            Welcomeback,
            IncomeMultiplier,
            Mysterybox,
            InAppList
        }

        public enum InAppPurchaseEvent
        {
            Attempt,
            Completed,
            Cancelled,
            Failed
        }

        public enum IncomeMultiplierEvent
        {
            MultiplierClicked,
            MultiplierWindowOpen,
            WatchVideoClicked,
            VideoStarted,
            VideoFinished,
            VideoEnabled,
            TradeHardClicked,
            BuyHardClicked,
            MultiplierWindowClose
        }

        public enum MissionEvent
        {
            MissionsClicked,
            SubtaskCompleted,
            StartMission,
            MissionsWindowOpened,
            CompleteMission,
            StartEventClicked,
            TradeHardClicked,
            BuyHardClicked,
            MissionWindowClose,
            MissionAdClicked,
            MissionAdStarted,
            MissionAdFinished,
            HallOfFameClicked,
            HallOfFameOpened,
            HallOfFameBack,
            HallOfFameClosed
        }

        public enum MysteryBoxEvent
        {
            MysteryboxClicked,
            MysteryboxWindowOpen,
            WatchVideoClicked,
            VideoStarted,
            VideoFinished,
            TradeHardClicked,
            BuyHardClicked,
            MysteryboxWindowClose
        }

        /// <summary>
        /// IsSoundRelatedEvent groups the four music and sound values, which get ST1 "menu" and
        /// sound parameters.
        /// </summary>
        public enum OptionsEvent
        {
            OptionsClicked,
            PersonalizedAdsTurnedOn,
            PersonalizedAdsTurnedOff,
            NotificationsTurnedOn,
            NotificationsTurnedOff,
            MusicTurnedOn,
            MusicTurnedOff,
            SoundTurnedOn,
            SoundTurnedOff,
            AboutClicked,
            ContactSupportClicked,
            AboutWindowOpen,
            AboutClosed,
            RestoreIosIapClicked,
            RestoreIosIapCompleted,
            RestoreIosIapFailed,
            RestoreIosIapClickedAfterRestore,
            PrivacyClicked,
            PrivacyWindowOpen,
            PrivacyOkClicked
        }

        public enum RandomBonusEvent
        {
            RandombonusAppear,
            RandombonusDisappear,
            RandombonusClicked,
            RandombonusWindowOpen,
            WatchVideoClicked,
            VideoStarted,
            VideoFinished,
            TradeHardClicked,
            BuyHardClicked,
            RandombonusWindowClose
        }

        public enum RateEvent
        {
            RateWindowOpened,
            Thumbsup,
            NotYet
        }

        /// <summary>
        /// Order matters: LogShopEvent compares against ShopClicked, and every value after it gets
        /// placements_available.
        /// </summary>
        public enum ShopEvent
        {
            ShopClicked,
            ShopWindowOpen,
            FreeGiftboxClicked,
            PurchaseItemChipsClicked,
            PurchaseItemHardClicked,
            PurchaseItemIapClicked,
            GiftboxSpeedupClicked,
            VideoStarted,
            VideoFinished,
            VideoEnabled,
            FreechipsClicked,
            FreeitemClicked,
            ShopWindowClose
        }

        /// <summary>
        /// None gives an empty ST2 place; HighestShopItem gives the tier number as text.
        /// </summary>
        public enum ShopEventPlace
        {
            HighestShopItem,
            Giftbox,
            Freechips,
            Freeitem,
            None
        }

        public enum ShopboxEvent
        {
            ShopboxWindowOpened,
            WatchVideoClicked,
            VideoStarted,
            VideoFinished,
            TradeHardClicked,
            BuyHardClicked,
            ShopboxWindowClosed
        }

        /// <summary>
        /// Only ItemMerged adds content_item. ItemUnlockedWindowOpen adds enemy parameters and can
        /// also go to apps_flyer, and ItemUnlockedWindowClose goes to firebase only.
        /// </summary>
        public enum SushiMergeEvent
        {
            ItemMerged,
            ItemUnlockedWindowOpen,
            ItemUnlockedWindowClose
        }

        public enum TrackBonusEvent
        {
            TrackbonusAppear,
            TrackbonusDisappear,
            TrackbonusClicked,
            TrackbonusWindowOpen,
            WatchVideoClicked,
            VideoStarted,
            VideoFinished,
            TradeHardClicked,
            BuyHardClicked,
            TrackbonusClaimClicked
        }

        public enum WelcomeBackEvent
        {
            WelcomebackWindowOpen,
            WatchVideoClicked,
            VideoStarted,
            VideoFinished,
            TradeHardClicked,
            BuyHardClicked,
            WelcomebackWindowClose
        }
    }
}
