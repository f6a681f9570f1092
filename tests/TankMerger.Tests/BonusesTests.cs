/*
 * Checks the bonuses that raise income or add items: the happy hour, the UFO's offers, golden,
 * gift and mystery boxes, coins bags and the intermission that follows the last running bonus.
 * Most tests begin with StartAtTier, which passes an optional remote config through a temporary
 * file, marks the four tutorials finished in PlayerPrefs, sets the last beaten boss and places a
 * tank of the given tier. Ads are closed after AdPlays, and prices and rewards are read back from
 * the screen text or from GameController's money, where a range allows for income earned during
 * the waits.
 */
using System;
using System.IO;
using System.Linq;
using TankMerger.Startup;
using UnityEngine;
using Xunit;

namespace TankMerger.Tests
{
    public class BonusesTests
    {
        // The placeholder ad's CloseAd button shows after 2 s.
        private const string AdPlays = "wait 2.1";
        // The board fills with generated boxes long before the shipped 120 s; the bag needs a free slot.
        private const string BagEvery20Seconds = "{\"MergeEconomyConfig\": {\"secondsBetweenAppearancesOfCoinBags\": 20}}";

        // A game past every tutorial, its bosses beaten, with a tank of the given tier (0-based) on the board.
        private static void StartAtTier(int tier, string remoteConfig = null)
        {
            if (remoteConfig != null)
            {
                string file = Path.GetTempFileName();
                File.WriteAllText(file, remoteConfig);
                Environment.SetEnvironmentVariable("TANKMERGER_REMOTE_CONFIG", file);
            }
            Game.Start();
            Game.Play("wait 1");
            Environment.SetEnvironmentVariable("TANKMERGER_REMOTE_CONFIG", null);
            // Each tutorial counts as finished through its "<name>_finished" key set to 1.
            foreach (string tutorial in new[] { "tutorial", "ufo_tutorial", "shop_tutorial", "mission_tutorial" })
            {
                PlayerPrefs.SetInt(tutorial + "_finished", 1);
            }
            // lastBeatenBoss goes to 2 through Kit.Set; the tank's tier then decides what comes,
            // as tier 4 already brings the UFO and tier 3 does not.
            Kit.Set(BossManager.GetInstance(), "lastBeatenBoss", 2);
            GameController.GetInstance().SpawnSushi().SetTier(tier);
            Game.Play("wait 1");
        }

        // The next UFO brings this offer (as the UFO tutorial asks for one), and flies in.
        private static void NextUfoOffers(UfoManager.OfferType offer)
        {
            UfoManager.GetInstance().SpawnUfoNotMoving(offer);
            UfoManager.GetInstance().StartMovingUfoAgain();
            Game.Play("wait 1");
        }

        // The first line on screen that holds the text, and (HandleOf) the handle it starts with.
        private static string LineWith(string screen, string text)
        {
            // First throws when no line holds the text, which fails the test; Trim takes off the
            // indentation of nested objects.
            return screen.Split('\n').First(line => line.Contains(text)).Trim();
        }

        private static string HandleOf(string screen, string text)
        {
            // A line starts with the object's handle, so its first word is what a tap needs.
            return LineWith(screen, text).Split(' ')[0];
        }

        [Fact]
        public void HappyHourFromItsButtonMultipliesIncomeAndEachAdRaisesIt()
        {
            Game.Start();
            // The ad doubles income and the timer shows two minutes; the pattern takes 01:59 or
            // 02:00 since a second may pass before show.
            string screen = Game.Play("wait 1", "tap HappyHour", "tap Activate", AdPlays, "tap CloseAd", "show");
            Assert.Contains("Multiplier \"x2\"", screen);
            Assert.Matches("HappyHourBonus\n *TimeLeft \"0(1:59|2:00)\"", screen);

            // Extend raises the multiplier by one, to x3, and adds two more minutes.
            screen = Game.Play("tap Extend", AdPlays, "tap CloseAd", "show");
            Assert.Contains("Multiplier \"x3\"", screen);
            Assert.Matches("HappyHourBonus\n *TimeLeft \"0(3:59|4:00)\"", screen);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void HappyHourForGemsMaxesItOutOrOpensTheGemsShopWhenShort()
        {
            StartAtTier(4);
            // Without enough gems ActivateHC opens the gems shop and no happy hour starts.
            string screen = Game.Play("tap HappyHour", "tap ActivateHC", "show");
            Assert.Contains("ShopMoneyHardPopup", screen);
            Assert.DoesNotContain("HappyHourBonus", screen);

            // With six more gems the same button starts the top multiplier, x10, for 18 minutes
            // and leaves HardCurrency at 0.
            GameController.GetInstance().AddMoneyHard(6);
            screen = Game.Play("tap CloseGems", "tap ActivateHC", "show");
            Assert.Contains("Multiplier \"x10\"", screen);
            Assert.Contains("HardCurrency \"0\"", screen);
            Assert.Matches("HappyHourBonus\n *TimeLeft \"1(7:59|8:00)\"", screen);
        }

        [Fact]
        public void UfoIncomeOfferTakenThroughTheAdShowsItsMultiplier()
        {
            StartAtTier(4);
            NextUfoOffers(UfoManager.OfferType.CoinsMultiplier);
            string screen = Game.Play("tap Ufo", "show");
            // The UFO offer names its income multiplier; taking it through the ad closes the popup
            // and sets x5.
            Assert.Contains("Title#2 \"Income x5\"", screen);

            screen = Game.Play("tap WatchAd", AdPlays, "tap CloseAd", "show");
            Assert.DoesNotContain("UfoOfferPopup", screen);
            Assert.Contains("Multiplier \"x5\"", screen);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void UfoComesPastItsTierEveryThirtySecondsWithAnOfferNotMadeLately()
        {
            StartAtTier(3);
            // At tier 3 no UFO comes within 31 seconds.
            Assert.DoesNotContain("Ufo ", Game.Play("wait 31", "show"));

            GameController.GetInstance().SpawnSushi().SetTier(4);
            // first, second and third are read 1, 31 and 61 seconds after the tier-4 tank appears;
            // each must hold a UFO line and the three lines must all differ.
            string first = Game.Play("wait 1", "show");
            Assert.Contains("Ufo sprite=", Game.Play("wait 15", "show"));
            string second = Game.Play("wait 15", "show");
            string third = Game.Play("wait 30", "show");
            string[] offers = { LineWith(first, "Ufo sprite="), LineWith(second, "Ufo sprite="), LineWith(third, "Ufo sprite=") };
            Assert.Equal(3, offers.Distinct().Count());
        }

        [Fact]
        public void RelaunchedPastTheUfoTierTheUfoWaitsForItsTime()
        {
            StartAtTier(4);
            Game.Play("quit");
            Game.Start(acceptTerms: false, keepSave: true);
            // Right after a relaunch on the save, the UFO does not come.
            Assert.DoesNotContain("Ufo ", Game.Play("wait 1", "show"));
        }

        [Fact]
        public void IncomeMultipliersAddUpRatherThanMultiply()
        {
            StartAtTier(4);
            Game.Play("tap HappyHour", "tap Activate", AdPlays, "tap CloseAd", "tap CloseHappyHour");
            NextUfoOffers(UfoManager.OfferType.CoinsMultiplier);
            // BuyForHC takes the UFO's x5 with gems, leaving HardCurrency at 2.
            string screen = Game.Play("tap Ufo", "tap BuyForHC", "show");

            // 1 + (2 - 1) + (5 - 1), on the tank's 78 coins per second.
            Assert.Contains("Multiplier \"x6\"", screen);
            // Worked out: 78 x 6 = 468 coins a second.
            Assert.Contains("MoneyPerSecond \"468/sec\"", screen);
            Assert.Contains("HardCurrency \"2\"", screen);
        }

        [Fact]
        public void UfoGoldenBoxesDropAndOpenIntoAnUpgradeOffer()
        {
            StartAtTier(7);
            NextUfoOffers(UfoManager.OfferType.GoldenBox);
            // Bought with gems, the offer drops four golden boxes within the second.
            string screen = Game.Play("tap Ufo", "tap BuyForHC", "wait 1", "show");
            Assert.Equal(4, screen.Split('\n').Count(line => line.Contains("sprite=golden_box")));

            // Opening one offers to upgrade a Jeep into an Armored Car; the ad does it, and after
            // CloseUpgrade a tank4 sprite is on the board.
            screen = Game.Play("tap " + HandleOf(screen, "sprite=golden_box"), "show");
            Assert.Contains("TankName \"Jeep\"", screen);
            Assert.Contains("UpgradedTankName \"Armored Car\"", screen);

            screen = Game.Play("tap WatchAd", AdPlays, "tap CloseAd", "tap CloseUpgrade", "show");
            Assert.DoesNotContain("LevelUpSushiFromShopPopup", screen);
            Assert.Contains("sprite=tank4", screen);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void GiftBoxOpensIntoATankThatGemsUpgradeUpToTheShopTier()
        {
            StartAtTier(4);
            // A gift box is placed directly; the second after lets it appear before its handle is
            // read.
            GameController.GetInstance().SpawnItemBox(null, ItemBox.Type.Gift, 1);
            string screen = Game.Play("wait 1", "show");
            screen = Game.Play("tap " + HandleOf(screen, "sprite=gift_box"), "show");
            Assert.Contains("GiftTitle \"Gift box!\"", screen);
            Assert.Contains("TankName \"Jeep\"", screen);

            // BuyForHC upgrades the Jeep to a Light Tank once for gems, leaving HardCurrency at 2,
            // and its button is gone; closing leaves a tank3 on the board.
            screen = Game.Play("tap BuyForHC", "show");
            Assert.Contains("Upgraded \"Upgraded!\"", screen);
            Assert.Contains("TankName \"Light Tank\"", screen);
            Assert.Contains("HardCurrency \"2\"", screen);
            Assert.DoesNotContain("BuyForHC", screen);
            Assert.Contains("sprite=tank3", Game.Play("tap CloseGift", "show"));
        }

        [Fact]
        public void GeneratorPastTheMysteryTierMakesEveryTenthBoxAMysteryBox()
        {
            // Coins bags every 1000 s keep them out of the 185 s, so only boxes fill the slots.
            StartAtTier(5, "{\"MergeEconomyConfig\": {\"secondsBetweenAppearancesOfCoinBags\": 1000}}");
            string screen = Game.Play("wait 185", "show");
            // The tutorial's first box and nine from the generator, one every 20 s.
            Assert.Equal(10, screen.Split('\n').Count(line => line.Contains("sprite=regular_box")));
            Assert.DoesNotContain("mystery_box", screen);

            // 25 s more bring the tenth generated box as a mystery box; opening it shows its
            // popup.
            screen = Game.Play("wait 25", "show");
            screen = Game.Play("tap " + HandleOf(screen, "sprite=mystery_box"), "show");
            Assert.Contains("MysteryTitle \"Mystery box!\"", screen);
            Assert.Contains("YouGot \"You got\"", screen);
        }

        [Fact]
        public void CoinsBagAppearsInAFreeSlotAndPaysWhenClaimed()
        {
            StartAtTier(4, BagEvery20Seconds);
            string screen = Game.Play("wait 20", "tap CoinsBag(Clone)", "show");
            // At tier 4 a bag holds 3.90 k.
            Assert.Contains("Coins \"+3.90 k\"", screen);

            HInt before = GameController.GetInstance().GetMoney();
            Game.Play("tap Claim", "wait 1");
            // The range allows for income paid during the second of the claim: 3900 plus up to
            // 300.
            Assert.InRange((GameController.GetInstance().GetMoney() - before).ToFloat(), 3900f, 4200f);
            Assert.DoesNotContain("BagCoinsPopup", Game.Play("show"));
        }

        [Fact]
        public void CoinsBagPaysFiveTimesForAnAdAndTenTimesForAGem()
        {
            StartAtTier(4, BagEvery20Seconds);
            string screen = Game.Play("wait 20", "tap CoinsBag(Clone)", "tap WatchAd", AdPlays, "tap CloseAd", "wait 1.5", "show");
            // The ad multiplies the bag by five: 5 x 3.9 k = 19.5 k.
            Assert.Contains("Coins#2 \"+19.5 k\"", screen);

            screen = Game.Play("tap Claim", "wait 20", "tap CoinsBag(Clone)", "tap BuyForHC", "wait 1.5", "show");
            // A gem multiplies it by ten, 39 k, and leaves HardCurrency at 2.
            Assert.Contains("Coins#2 \"+39 k\"", screen);
            Assert.Contains("HardCurrency \"2\"", screen);
        }

        [Fact]
        public void CoinsBagAndFreeCoinsPayOnceForTwoClaimTapsAndGemsCostWhatTheButtonShows()
        {
            // coinBagHcUpgradeCost 3 from the remote config sets the gem price the button shows.
            StartAtTier(4, "{\"MergeEconomyConfig\": {\"secondsBetweenAppearancesOfCoinBags\": 20, \"coinBagHcUpgradeCost\": 3}}");
            Game.Play("wait 20", "tap CoinsBag(Clone)");
            HInt before = GameController.GetInstance().GetMoney();
            // Two quick Claim taps pay the bag once: the gain stays between 3900 and 4200, not
            // twice that.
            Game.Play("tap Claim", "tap Claim", "wait 1");
            Assert.InRange((GameController.GetInstance().GetMoney() - before).ToFloat(), 3900f, 4200f);

            Assert.Contains("Price \"3\"", Game.Play("wait 20", "tap CoinsBag(Clone)", "show"));
            // The shown price is what is spent: HardCurrency goes to 0.
            Assert.Contains("HardCurrency \"0\"", Game.Play("tap BuyForHC", "wait 1.5", "show"));
            before = GameController.GetInstance().GetMoney();
            Game.Play("tap Claim", "tap Claim", "wait 1");
            // Ten times the bag, 39000, plus up to 300 of income.
            Assert.InRange((GameController.GetInstance().GetMoney() - before).ToFloat(), 39000f, 39300f);
        }

        [Fact]
        public void InterstitialComesWhenTheLastBonusTimerEnds()
        {
            StartAtTier(4);
            // Both the happy hour and a bought UFO income multiplier run.
            Game.Play("tap HappyHour", "tap Activate", AdPlays, "tap CloseAd", "tap CloseHappyHour");
            NextUfoOffers(UfoManager.OfferType.CoinsMultiplier);
            Game.Play("tap Ufo", "tap BuyForHC", "wait 61");

            // The bonus timers run on the device's clock: each is moved to its end.
            HappyHourManager.GetInstance().GetComponent<CountdownTimer>().SetSecondsLeft(0);
            // With only the happy hour ended, the UFO multiplier still runs and no intermission
            // comes.
            Assert.DoesNotContain("IntermissionsIntroPopup", Game.Play("wait 1", "show"));
            UfoManager.GetInstance().incomeMultiplierTimer.SetSecondsLeft(0);
            // Once the UFO timer ends too, the intermission intro appears within a second.
            Assert.Contains("IntermissionsIntroPopup", Game.Play("wait 1", "show"));
        }
    }
}
