/*
 * Plays the game through text commands given to Game.Play (tap, wait, show, type, key, quit) and
 * checks the screen text it returns, the state of the singleton managers and Engine.Errors. Each
 * test first calls Start, which begins a new game or, with keepSave, starts again on the saved
 * data, so upgrades, settings, money and the mandatory update can be checked across a restart.
 * Remote config values reach the game through a temporary file named by TANKMERGER_REMOTE_CONFIG,
 * which StartWithRemoteVersion sets only for the start it makes. Where a timer runs on the clock
 * rather than on frames, the test moves its saved PlayerPrefs value back instead of waiting.
 */
using System;
using System.IO;
using System.Reflection;
using HUF.Ads.API;
using UnityEngine;
using Xunit;

namespace TankMerger.Tests
{
    public class BaseSettingsTests
    {
        /// <summary>
        /// The text Game.Play returns when a tap opens the game's store page; both the rating and
        /// the update tests check for it.
        /// </summary>
        private const string StoreUrl = "open url: http://play.google.com/store/apps/details?id=com.tankmerger.game";

        /// <summary>
        /// keepSave: true starts again on what the earlier start saved, as the restart checks need;
        /// the one-second wait runs the first frames so the scene is up before a test's commands.
        /// </summary>
        private static void Start(bool keepSave = false)
        {
            Game.Start(keepSave: keepSave);
            Game.Play("wait 1");
        }

        [Fact]
        public void BuyingAnUpgradeInTheBaseShopRaisesTheBuildingAndIsKept()
        {
            Start();
            // The asserts below expect Money "0" after one factory upgrade, so these 5000 coins
            // are just its price in a new game.
            Game.Find<GameController>().AddMoney(5000);

            string screen = Game.Play("tap ShowBase", "tap BaseShop", "show");
            Assert.Contains("Name#2 \"Factory level 2\"", screen);
            // The shop must come after the base view in the show text, which the assert's message
            // reads as the shop opening over it.
            Assert.True(screen.IndexOf("BaseView") < screen.IndexOf("BaseShopPopup"), "the shop opens over the base view");
            // BuyBuilding#2 is the factory's row, the same second row that Name#2 labels.
            screen = Game.Play("tap BuyBuilding#2", "wait 2", "show");

            Assert.Contains("FACTORY sprite=factory_1", screen);
            Assert.Contains("Money \"0\"", screen);
            Assert.DoesNotContain("BaseShopPopup", screen);
            // Once bought, the shop offers the next factory level.
            Assert.Contains("Name#2 \"Factory level 3\"", Game.Play("tap BaseShop", "show"));
            // The relaunch on the save still shows the upgraded sprite, so the level was kept.
            Start(keepSave: true);
            Assert.Contains("FACTORY sprite=factory_1", Game.Play("tap ShowBase", "show"));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void AnUpgradeNeedsItsPriceAndTheLastLevelLeavesTheShop()
        {
            Start();
            // 9999 is short of the base upgrade: nothing is spent, and the display cuts 9999 down
            // to three digits as "9.99 k".
            Game.Find<GameController>().AddMoney(9999);
            Game.Play("tap ShowBase", "tap BaseShop", "tap BuyBuilding");
            string screen = Game.Play("show");
            Assert.Contains("BASE sprite=base_0", screen);
            Assert.Contains("Money \"9.99 k\"", screen);
            Assert.Contains("Name \"Base level 2\"", screen);

            // Index 0 of the array GetBuildingsLevels returns is the base; the test writes level 4
            // there, and one more purchase then gives base_5, after which the shop lists the
            // factory first.
            BaseManager.GetInstance().GetBuildingsLevels()[0] = 4;
            Game.Find<GameController>().AddMoney(100000000);
            Game.Play("tap CloseBaseShop", "tap BaseShop", "tap BuyBuilding", "wait 2", "tap BaseShop");
            screen = Game.Play("show");
            Assert.Contains("BASE sprite=base_5", screen);
            // At the last level the base has no row left in the shop.
            Assert.DoesNotContain("Base level", screen);
            Assert.Contains("Name \"Factory level 2\"", screen);
        }

        [Fact]
        public void PayingExactlyAllTheCoinsLeavesAPlainZeroThatBuysNothing()
        {
            Start();
            BaseManager.GetInstance().GetBuildingsLevels()[0] = 4;
            // The asserts expect Money "0" after the base's last upgrade, so 100000000 coins are
            // exactly its price.
            Game.Find<GameController>().AddMoney(100000000);

            string screen = Game.Play("tap ShowBase", "tap BaseShop", "tap BuyBuilding", "wait 2", "tap BaseShop", "show");
            Assert.Contains("Money \"0\"", screen);
            // [tap] marks a tappable object in a show; with zero coins no BuyBuilding row,
            // numbered or not, may carry it.
            Assert.DoesNotMatch("BuyBuilding(#\\d)? \\[tap\\]", screen);
            // Tapping the row anyway must change nothing: the money stays 0 and the building at
            // index 1 stays at level 0.
            Game.Play("tap BuyBuilding", "wait 2");

            Assert.Equal("0", GameController.GetInstance().GetMoney().ToString());
            Assert.Equal(0, BaseManager.GetInstance().GetBuildingsLevels()[1]);
        }

        [Fact]
        public void SettingsAreKeptAfterARestartAndTheAboutLinksOpen()
        {
            Start();
            // Each of the four settings switches is flipped once, then quit ends the game so the
            // next start shows what was kept.
            Game.Play("tap Settings", "tap Switch", "tap Switch#2", "tap Switch#3", "tap Switch#4", "wait 1", "quit");
            // After the flips the ads consent is on and every audio source, inactive ones included
            // through the true argument, is muted.
            Assert.Equal(true, HAds.GetConsent());
            Assert.All(Game.Find<AudioManager>().GetComponentsInChildren<AudioSource>(true), source => Assert.True(source.mute));

            // The relaunch must show the same switch states and the same consent, notification and
            // music settings as before the quit.
            Start(keepSave: true);
            string screen = Game.Play("tap Settings", "show");
            Assert.Contains("Switch sprite=switch_background on", screen);
            Assert.Contains("Switch#2 sprite=switch_background off", screen);
            Assert.Contains("Switch#3 sprite=switch_background off", screen);
            Assert.Contains("Switch#4 sprite=switch_background off", screen);
            Assert.Equal(true, HAds.GetConsent());
            Assert.False(NotificationController.AreNotificationsEnabledInSettings());
            Assert.True(Game.Find<AudioManager>().music.mute);

            // About's links come back as the "open url:" text Game.Play reports for each tap.
            Assert.Contains("open url: mailto:support@tankmerger.example", Game.Play("tap About", "tap Contact"));
            Assert.Contains("open url: https://tankmerger.example/privacy-policy", Game.Play("tap PrivacyPolicy"));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void ACodeIsRedeemedOnceAndAnUnknownCodeFails()
        {
            Start();
            // A known code typed into the Code field and activated leaves Money at 5 k and
            // HardCurrency at 13, and puts a shop box on the board as the third Box clone.
            Game.Play("tap RedeemCode", "type Code TANKS2026", "tap Activate", "wait 1");
            string screen = Game.Play("show");
            Assert.Contains("Success \"Purchase successful!\"", screen);
            Assert.Contains("Money \"5 k\"", screen);
            Assert.Contains("HardCurrency \"13\"", screen);
            Assert.Contains("Box(Clone)#3 sprite=fromshop_box", screen);

            // The same code a second time fails and HardCurrency stays at 13.
            Game.Play("tap OK", "tap RedeemCode", "type Code TANKS2026", "tap Activate");
            screen = Game.Play("show");
            Assert.Contains("Failure \"Purchase failed\"", screen);
            Assert.Contains("HardCurrency \"13\"", screen);
            // After OK the code popup is still open, so an unknown code is typed straight in and
            // fails as well.
            Assert.Contains("Failure \"Purchase failed\"", Game.Play("tap OK", "type Code NOPE", "tap Activate", "show"));
        }

        [Fact]
        public void RatingTheGameOpensTheStoreAndItIsNotAskedAgain()
        {
            Start();
            // The first claimed party does not ask for a rating, the second does; once Rate has
            // opened the store page, none of the next four asks again.
            Assert.DoesNotContain("RateGamePopup", Party());
            Assert.Contains("RateGamePopup", Party());
            Assert.Contains(StoreUrl, Game.Play("tap Rate"));
            for (int i = 0; i < 4; i++)
            {
                Assert.DoesNotContain("RateGamePopup", Party());
            }
            Assert.Empty(Engine.Errors);
        }

        // The event reward popup of a started party (the missions' job), claimed.
        private static string Party()
        {
            // ShowPopup opens the reward popup directly; Claim closes it, and the 1.5 s wait lets
            // what follows, such as the rating popup, appear before the screen is read.
            PopupsManager.GetInstance().ShowPopup(PopupsManager.Type.PopupMissionsReward);
            return Game.Play("tap Claim", "wait 1.5", "show");
        }

        [Fact]
        public void ANewerVersionOffersTheUpdate()
        {
            // With the minimum at 1.0.0 and the latest at 1.1.0 the popup offers the update with a
            // Later button; Update opens the store page and Later closes the popup.
            string screen = StartWithRemoteVersion("1.0.0", "1.1.0", "show");
            Assert.Contains("UpdateGamePopup", screen);
            Assert.Contains("Later", screen);
            Assert.Contains(StoreUrl, Game.Play("tap Update"));
            Assert.DoesNotContain("UpdateGamePopup", Game.Play("tap Later", "show"));
        }

        [Fact]
        public void BelowTheMinimumVersionTheUpdateIsMandatoryAndNothingIsSaved()
        {
            // A minimum of 2.0.0 makes the update mandatory, so there is no Later button.
            string screen = StartWithRemoteVersion("2.0.0", "2.0.0", "show");
            Assert.Contains("UpdateGamePopup", screen);
            Assert.DoesNotContain("Later", screen);

            // Money added while the mandatory popup is up is not kept: the relaunch, with versions
            // that no longer force an update, shows 0.
            Game.Find<GameController>().AddMoney(5000);
            Game.Play("quit");
            Assert.Contains("Money \"0\"", StartWithRemoteVersion("1.0.0", "1.0.0", "show", keepSave: true));
        }

        // A remote config with these versions for one start; a new process makes SaveManager's tracker check it as
        // the Gameplay scene starts, this one made it once (and its listener is on a config of an earlier start).
        private static string StartWithRemoteVersion(string minimum, string latest, string command, bool keepSave = false)
        {
            // A new file name for each call keeps one start from reading the versions written for
            // another.
            string path = Path.Combine(Path.GetTempPath(), "tankmerger-remote-" + Guid.NewGuid() + ".json");
            File.WriteAllText(path, "{\"AppVersionConfig\": {\"minimumRequiredVersion\": \"" + minimum + "\", \"latestVersion\": \"" + latest + "\"}}");
            // Game.Start reads the variable, so it is set just before Start and only for it.
            Environment.SetEnvironmentVariable("TANKMERGER_REMOTE_CONFIG", path);
            try
            {
                Start(keepSave);
                ((AppVersionUpdateTracker)typeof(SaveManager).GetField("appVersionUpdateTracker", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).ValidateAppVersion();
                return Game.Play(command);
            }
            finally
            {
                // Cleared in finally, so a start that throws does not leave these versions for the
                // next test's start.
                Environment.SetEnvironmentVariable("TANKMERGER_REMOTE_CONFIG", null);
            }
        }

        [Fact]
        public void EscapeAsksToQuitAndQuittingSaves()
        {
            Start();
            // Escape asks to quit; Quit ends the game (Engine.HasQuit) and the relaunch still
            // showing 5 k proves the money was saved.
            Game.Find<GameController>().AddMoney(5000);
            Assert.Contains("QuitGamePopup", Game.Play("key escape", "show"));
            Game.Play("tap Quit");
            Assert.True(Engine.HasQuit);

            Start(keepSave: true);
            Assert.Contains("Money \"5 k\"", Game.Play("show"));
        }

        [Fact]
        public void AnIntermissionAfterTheHappyHourLeadsToItsReward()
        {
            Start();
            Game.Find<GameController>().UpdateHighestSushiDiscovered(3);
            Game.Play("tap HappyHour", "tap Activate", "wait 2", "tap CloseAd", "tap CloseHappyHour", "wait 61");
            // The bonus timers and the ad's length run on the clock (Utils.GetEpochTime), not on the frames `wait` runs.
            PlayerPrefs.SetInt("happy_hour_timer", PlayerPrefs.GetInt("happy_hour_timer") - 120);
            // With the happy hour's saved timer moved 120 s back, the two minutes one ad gives,
            // the bonus is over and the intermission intro follows within a second.
            Assert.Contains("IntermissionsIntroPopup", Game.Play("wait 1", "show"));
            // Four seconds later the intro has given way to the middle popup, an ad with its
            // CloseAd button.
            string screen = Game.Play("wait 4", "show");
            Assert.Contains("IntermissionsMiddlePopup", screen);
            Assert.Contains("CloseAd", screen);

            // The ad's length is also measured on the clock, so the saved last_remembered_time
            // goes 10 s back to count it as watched before CloseAd.
            PlayerPrefs.SetInt("last_remembered_time", PlayerPrefs.GetInt("last_remembered_time") - 10);
            screen = Game.Play("tap CloseAd", "show");
            Assert.Contains("IntermissionsRewardPopup", screen);
            // Tapping the reward popup puts a gift box on the board.
            Assert.Contains("sprite=gift_box", Game.Play("tap IntermissionsRewardPopup", "wait 1", "show"));
            Assert.Empty(Engine.Errors);
        }
    }
}
