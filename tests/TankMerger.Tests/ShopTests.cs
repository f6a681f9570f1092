/*
 * Drives the game through text commands to check the shop popups: coin purchases, ad rewards, the
 * gift timer, gem and store packs, the NEW label and the tutorial notice. Most tests start with
 * Open, which clears MoneyPurchaseManager's static store controller, starts the game, marks the
 * tutorial finished, discovers a tier, adds coins and taps a HUD button. The tests then tap
 * through the popups and assert on the screen dump that "show" returns, on the boxes read back
 * through Boxes, and on Engine.Errors.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using HUF.Utils.Configs.API;
using TankMerger.Purchases;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace TankMerger.Tests
{
    public class ShopTests
    {
        // Past the tutorial with that tier discovered (no tank on the board: no income, so no boss comes), then one tap
        // on the HUD button that opens the shop.
        private static string Open(int tier, int money = 0, string button = "Shop")
        {
            // A new app has no store yet; the last game's (a static of MoneyPurchaseManager) answers its gone listener.
            typeof(MoneyPurchaseManager).GetField("mStoreController", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            // The tutorial flag and the discovered tier are set only after the first wait, once
            // the game has started, so the tap on the button sees them.
            Game.Start();
            Game.Play("wait 1");
            PlayerPrefs.SetInt("tutorial_finished", 1);
            Game.Find<GameController>().UpdateHighestSushiDiscovered(tier);
            Game.Find<GameController>().AddMoney(money);
            return Game.Play("wait 1", "tap " + button, "show");
        }

        // The tiers of the boxes of that type on the board.
        private static int[] Boxes(ItemBox.Type type)
        {
            // Duplicates are kept, so two boxes of one tier give that tier twice, and the order is
            // the one GetItemBoxes returns.
            return SlotsManager.GetInstance().GetItemBoxes().Where(box => box.GetBoxType() == type).Select(box => box.tier).ToArray();
        }

        [Fact]
        public void BuyingATankForCoinsDropsItsBoxAndRaisesItsPrice()
        {
            // With tier 2 discovered, the Jeep costs 60, so 100 coins leave 40 after one purchase.
            string shop = Open(2, 100);
            Assert.Contains("Name \"Jeep\"", shop);
            Assert.Contains("Price \"60\"", shop);
            Assert.DoesNotContain("FreeCoins", shop);
            Assert.DoesNotContain("FreeGift", shop);

            string screen = Game.Play("tap Buy", "wait 1", "show");

            Assert.Contains(1, Boxes(ItemBox.Type.FromShop));
            Assert.Contains("Money \"40\"", screen);
            // The next Jeep is expected at 68 after the first buy at 60.
            Assert.Contains("Price \"68\"", screen);
            Assert.Contains("\"coins_decrease_base\":6.0,\"coins_decrease_exponent\":1", File.ReadAllText(HUF.Analytics.API.HAnalytics.LogPath));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void BuyingNeedsEnoughCoinsAndAFreeSlot()
        {
            Open(2, 59);
            // 59 coins is one short of the 60 price, so the tap leaves the balance and the board
            // unchanged.
            Assert.Contains("Money \"59\"", Game.Play("tap Buy", "wait 1", "show"));
            Assert.Empty(Boxes(ItemBox.Type.FromShop));

            GameController game = Game.Find<GameController>();
            game.AddMoney(1);
            // Each call passes null and fills one spawn slot, until IsSpawnSlotAvailable reports
            // none left.
            while (game.IsSpawnSlotAvailable())
            {
                game.SpawnItemBox(null);
            }
            // The balance is now exactly 60, so coins are no longer what blocks the purchase and
            // only the full board can refuse it.
            string screen = Game.Play("wait 1", "tap Buy", "show");

            Assert.Contains("No more free slots", screen);
            Assert.Contains("Money \"60\"", screen);
        }

        [Fact]
        public void TheFreeTankComesWhenTheAdIsClosed()
        {
            Open(5);

            string ad = Game.Play("tap FreeTank", "show");
            Assert.Contains("Advertisement", ad);
            Assert.DoesNotContain("CloseAd", ad);
            // No tier 1 tank may appear while the ad is still open: the reward waits for CloseAd.
            Assert.DoesNotContain(1, Boxes(ItemBox.Type.Regular));

            string screen = Game.Play("wait 2", "tap CloseAd", "wait 1", "show");
            Assert.Contains("Free tank received!", screen);
            Assert.Contains(1, Boxes(ItemBox.Type.Regular));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void TheFreeCoinsAdGivesAHundredSecondsOfTheBestTanksIncome()
        {
            // The coins start at 0, so the balance after Claim should equal the 19.5 k shown on
            // the button and in the popup.
            Assert.Contains("FreeCoinsValue \"19.5 k\"", Open(5));

            string popup = Game.Play("tap FreeCoins", "wait 2", "tap CloseAd", "wait 1", "show");
            Assert.Contains("\"+19.5 k\"", popup);

            Assert.Contains("Money \"19.5 k\"", Game.Play("tap Claim", "wait 2", "show"));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void TheFreeGiftIsTakenThenAdsShortenTheWaitUntilOneGivesItNow()
        {
            Open(3);
            string gift = Game.Play("tap GetGift", "wait 1", "show");
            Assert.Contains("Free gift received!", gift);
            Assert.Single(Boxes(ItemBox.Type.Gift));
            FreeShopGift timer = Game.Find<FreeShopGift>();
            // Each range allows a few seconds of slack around the timer: about 180 after the gift,
            // about 90 after one ad and about 45 after a second.
            Assert.InRange(timer.GetTimeLeft(), 170, 180);

            Game.Play("tap OK", "tap SpeedUpGift", "wait 2", "tap CloseAd", "wait 1");
            Assert.InRange(timer.GetTimeLeft(), 80, 90);
            string now = Game.Play("tap SpeedUpGift", "wait 2", "tap CloseAd", "wait 1", "show");
            Assert.InRange(timer.GetTimeLeft(), 35, 45);

            // At about 45 seconds left, the screen offers GetGiftNow, and its ad gives a second
            // gift box and restarts the timer near 180.
            Assert.Contains("GetGiftNow", now);
            Game.Play("tap GetGiftNow", "wait 2", "tap CloseAd", "wait 1");
            Assert.Equal(2, Boxes(ItemBox.Type.Gift).Length);
            Assert.InRange(timer.GetTimeLeft(), 170, 180);
        }

        [Fact]
        public void ClosingTheShopHidesTheBannerAndOnlyAfterAPurchaseBringsTheAdBreak()
        {
            Assert.Contains("Banner \"Banner ad\"", Open(3));

            // The 60 second wait with no purchase shows that time alone does not bring the ad
            // break when the shop closes.
            string empty = Game.Play("wait 60", "tap CloseShop", "wait 1", "show");
            Assert.DoesNotContain("Banner", empty);
            Assert.DoesNotContain("Ad break", empty);

            // Taking the free gift counts as a purchase (InterstitialAdConfig.watchingAdInShopCountsAsPurchase).
            Assert.Contains("Ad break", Game.Play("tap Shop", "tap GetGift", "tap OK", "tap CloseShop", "wait 1", "show"));
        }

        [Fact]
        public void TheNewLabelMarksTheShopTierANewTankUnlocks()
        {
            Assert.DoesNotContain("NEW", Open(4));
            Game.Play("tap CloseShop");

            MergeItem.OnNewMergeItemDiscovered(4);
            // Continue dismisses the discovery popup, and the HUD then carries the NEW label.
            Assert.Contains("New \"NEW\"", Game.Play("tap Continue", "show"));
            string shop = Game.Play("tap Shop", "show");
            // The label sits on the Light Tank row inside the shop and is gone from the HUD once
            // the shop is closed.
            Assert.Matches("\"Light Tank\"\n +New#\\d+ \"NEW!\"", shop);

            Assert.DoesNotContain("NEW", Game.Play("tap CloseShop", "show"));
        }

        [Fact]
        public void TheBonusTanksCostGemsOrRealMoney()
        {
            Open(5);
            Assert.Contains("ShopMoneyHardPopup", Game.Play("tap BuyForHC", "wait 1", "show"));

            GameController game = Game.Find<GameController>();
            game.AddMoneyHard(9);
            // The balance is read after the 9 gems are added, so the subtraction of 9 cannot go
            // below zero.
            ulong gems = game.GetMoneyHard();
            Game.Play("tap CloseGems", "tap BuyForHC", "wait 1");
            Assert.Equal(gems - 9, game.GetMoneyHard());
            // With tier 5 discovered, the bonus tank bought with gems is expected at tier 4, and
            // the one bought with real money at tier 5 is refused.
            Assert.Contains(4, Boxes(ItemBox.Type.BonusFromShop));

            Assert.Contains("Purchase failed", Game.Play("tap BuyForMoney", "wait 1", "show"));
            Assert.DoesNotContain(5, Boxes(ItemBox.Type.BonusFromShop));
        }

        [Fact]
        public void WithTheLowestShopTierRaisedTheBonusTanksAreTheTwoAfterTheBestOnSale()
        {
            Open(5);
            foreach (int tier in new[] { 2, 3 })
            {
                // Tiers 2 and 3 get tierInShopUnlocked 2, and the shop is reopened so that it
                // reads the changed config.
                HConfigs.GetConfig<MergeEconomyConfig>().itemTiers[tier].tierInShopUnlocked = 2;
            }
            string shop = Game.Play("tap CloseShop", "tap Shop", "show");

            Assert.Equal(new[] { 2, 3, 4, 5 }, Game.Find<PopupShop>().GetActiveItems().Select(item => item.GetTier()));
            // Armored Car's row is expected to show a plain Buy button.
            Assert.Matches("\"Armored Car\"\n +Buy#\\d+\n", shop);
        }

        [Fact]
        public void TheShopAskedForBeforeItsTutorialStepShowsTheNoticeWithNothingToTapOutside()
        {
            Game.Start();
            // The tutorial flag is never set here, so the shop is asked for before the tutorial
            // allows it.
            Game.Play("wait 1");
            // As the HUD's Shop button does.
            PopupsManager.GetInstance().ShowPopup(PopupsManager.Type.Shop);
            string screen = Game.Play("show");

            Assert.Contains("Finish the tutorial first", screen);
            // The notice has no OutsidePopup, so tapping it must leave no errors before OK closes
            // the notice.
            Assert.DoesNotContain("OutsidePopup", screen);
            Game.Play("tap OutsidePopup", "tap OK");
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void TheStoreRefusesAGemsPackAndTheGemsStayAsTheyWere()
        {
            string shop = Open(3, 0, "HardCurrencyShop");
            // The smallest pack is shown as 100 gems for $1.99, and the gems shop shows no banner.
            Assert.Matches("Amount \"100 gems\"\n +BuySmallGems \\[tap\\]\n +Label#\\d+ \"\\$1.99\"", shop);
            Assert.DoesNotContain("Banner", shop);
            ulong gems = Game.Find<GameController>().GetMoneyHard();

            string screen = Game.Play("tap BuySmallGems", "wait 1", "show");

            Assert.Contains("Purchase failed", screen);
            Assert.Equal(gems, Game.Find<GameController>().GetMoneyHard());
            // A refused pack must not set the no-ads bonus either.
            Assert.False(AdManager.GetInstance().IsNoAdsBonusPurchased());
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void WhenTheStorePaysThePackAddsItsGemsAndTheShopShowsNoBanner()
        {
            Open(3, 0, "HardCurrencyShop");
            ulong gems = Game.Find<GameController>().GetMoneyHard();
            // This is set before the tap, so the purchase that follows is paid and the pack's 100
            // gems are added.
            StandInBilling.PayNextPurchases = true;

            string screen = Game.Play("tap BuySmallGems", "wait 1", "show");

            Assert.Contains("Purchase successful!", screen);
            Assert.Equal(gems + 100, Game.Find<GameController>().GetMoneyHard());
            // A paid gems pack shows no "No ads!" notice, yet the reopened coin shop has no
            // banner.
            Assert.DoesNotContain("No ads!", screen);
            Assert.DoesNotContain("Banner", Game.Play("tap OK", "tap CloseGems", "tap Shop", "show"));
        }
    }
}
