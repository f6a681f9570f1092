/*
 * Plays the missions popup through text commands. ReachMissions starts a game past both tutorials
 * with boss 1 beaten, opens a tier 3 box so missions unlock, then swaps in the missions given.
 * Mission and Done build those missions with a fixed skip cost of 10. Tests tap the popup's
 * buttons and read each row with Row, or the income with PerSecond; both take the last match on
 * the screen, so several show commands in one Play can be compared. The Task alias lets mission
 * tasks be written without their enclosing type.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using Task = TankMerger.MissionsManager.Task;

namespace TankMerger.Tests
{
    public class MissionsTests
    {
        [Fact]
        public void TappingTheGeneratorFinishesATapMissionThatThePopupShowsDone()
        {
            // Row 1 needs three taps, and rows 2 and 3 stay unfinished to show that only row 1
            // changes.
            ReachMissions(Mission(Task.TapXTimes, 3), Mission(Task.OpenXBoxesGift, 1), Mission(Task.MergeXSushis, 10));

            string before = Game.Play("tap Missions", "wait 1", "show");
            // The popup is closed before tapping Generate and opened again, so the rows are drawn
            // with the new amounts.
            string after = Game.Play("tap CloseMissions", "tap Generate", "tap Generate", "tap Generate", "tap Missions", "wait 1", "show");

            Assert.Contains("\"0/3\"", Row(before, 1));
            Assert.Contains("\"3/3\"", Row(after, 1));
            Assert.Contains("Done", Row(after, 1));
            Assert.DoesNotContain("Skip", Row(after, 1));
            Assert.Contains("\"0/1\"", Row(after, 2));
            // The call to complete all missions stays while two rows are unfinished.
            Assert.Contains("COMPLETE ALL MISSIONS", after);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void SkippingForGemsAndWatchingAnAdCompleteMissions()
        {
            ReachMissions(Mission(Task.TapXTimes, 20), Mission(Task.OpenXBoxesGift, 1), Mission(Task.MergeXSushis, 10));
            // Seven gems on top of those the game starts with make exactly the skip price of 10,
            // so after the skip the count reads 0.
            Game.Find<GameController>().AddMoneyHard(7);

            string screen = Game.Play("tap Missions", "wait 1", "tap Skip1", "tap WatchAd2", "wait 2", "tap CloseAd", "wait 1", "show");

            Assert.Contains("Done", Row(screen, 1));
            Assert.Contains("Gems \"0\"", screen);
            Assert.Contains("\"1/1\"", Row(screen, 2));
            Assert.Contains("Done", Row(screen, 2));
            // Row 3 was neither skipped nor watched for, so it keeps its starting amount.
            Assert.Contains("\"0/10\"", Row(screen, 3));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void StartingTheEventDoublesTheIncomeGivesGemsAndPutsTheCustomerInTheHallOfFame()
        {
            ReachMissions(Done(Task.TapXTimes), Done(Task.OpenXBoxesGift), Done(Task.MergeXSushis));
            // The customer is read before the event, because the hall of fame shows it afterwards.
            string customer = MissionsManager.GetInstance().GetCurrentCustomer().name;

            string before = Game.Play("show");
            string party = Game.Play("tap Missions", "wait 1", "tap StartEvent", "wait 1", "tap Claim", "wait 4", "show");
            string hall = Game.Play("tap HallOfFame", "wait 1", "show");

            Assert.Equal(2 * PerSecond(before), PerSecond(party));
            Assert.Contains("Multiplier \"x2\"", party);
            Assert.Contains("HardCurrency \"8\"", party);
            // Only the start of the timer is matched, so the exact time left does not matter.
            Assert.Contains("PartyTimeLeft \"00:0", party);
            Assert.DoesNotContain("Missions [tap]", party);
            Assert.DoesNotContain("MissionsRewardPopup", party);
            Assert.Contains("Name \"" + customer + "\"", hall);
            // Exactly three entries in the hall still show "???".
            Assert.Equal(3, Regex.Matches(hall, "\"\\?\\?\\?\"").Count);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void AfterThePartyNewMissionsComeAndTheyAndTheCustomerAreKeptOverARelaunch()
        {
            ReachMissions(Done(Task.TapXTimes), Done(Task.OpenXBoxesGift), Done(Task.MergeXSushis));
            string customer = MissionsManager.GetInstance().GetCurrentCustomer().name;
            int income = PerSecond(Game.Play("tap Missions", "wait 1", "tap StartEvent", "wait 1", "tap Claim", "wait 4", "show"));

            // Setting the countdown to zero ends the party without waiting it out; true also finds
            // the timer while it is inactive.
            MissionsManager.GetInstance().GetComponentInChildren<CountdownTimer>(true).SetSecondsLeft(0);
            string after = Game.Play("wait 1", "show", "tap Missions", "wait 1", "show", "quit");
            Game.Start(acceptTerms: false, keepSave: true);
            string relaunched = Game.Play("wait 1", "tap Missions", "wait 1", "show", "tap ToHallOfFame", "wait 1", "show");

            // With the party over, the income falls back to half the party's income, e.g. 10/sec
            // during the party gives 5/sec after.
            Assert.Equal(income / 2, PerSecond(after));
            Assert.Contains("NewMissions \"!\"", after);
            Assert.Contains("COMPLETE ALL MISSIONS", after);
            for (int n = 1; n <= 3; n++)
            {
                // Without Singleline, ".*" stops at the line's end, so only the description line
                // of each row is compared before and after the relaunch.
                Assert.Equal(Regex.Match(Row(after, n), "Description .*").Value, Regex.Match(Row(relaunched, n), "Description .*").Value);
            }
            Assert.Contains("Name \"" + customer + "\"", relaunched);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void TheSkipPriceFallsWithProgressAndASkipWithoutEnoughGemsChangesNothing()
        {
            ReachMissions(Mission(Task.OpenXBoxesGift, 1), Mission(Task.TapXTimes, 5), Mission(Task.MergeXSushis, 10));

            // One Generate tap counts towards row 2, and Skip3 is tried with fewer gems than its
            // price of 10.
            string screen = Game.Play("tap Generate", "tap Missions", "wait 1", "tap Skip3", "wait 1", "show");

            Assert.Contains("Price \"10\"", Row(screen, 1));
            Assert.Contains("\"1/5\"", Row(screen, 2));
            // Row 2, at 1 of 5, shows a skip price of 8, while row 1 without progress keeps 10.
            Assert.Contains("\"8\"", Row(screen, 2));
            Assert.Contains("\"0/10\"", Row(screen, 3));
            // After the failed skip, row 3 still offers its Skip button.
            Assert.Contains("Skip3", Row(screen, 3));
            Assert.Contains("Gems \"3\"", screen);
        }

        [Fact]
        public void OpeningThePopupAgainLeavesTheMissionsAmountsAndSkipPrices()
        {
            MissionsManager.Mission halfway = Mission(Task.TapXTimes, 7800);
            halfway.currentAmount = 1580;
            ReachMissions(halfway, Mission(Task.OpenXBoxesGift, 1), Mission(Task.MergeXSushis, 10));

            string first = Game.Play("tap Missions", "wait 1", "show");
            string again = Game.Play("tap CloseMissions", "wait 1", "tap Missions", "wait 1", "show");

            // Amounts in the thousands show with two decimals and "k": 1580 gives "1.58 k", 7800
            // gives "7.80 k".
            Assert.Contains("\"1.58 k/7.80 k\"", Row(again, 1));
            Assert.Equal(Row(first, 1), Row(again, 1));
        }

        [Fact]
        public void DiscoveringATierCompletesTheDiscoverMissionsOfThatTierAndBelowOnly()
        {
            ReachMissions(Mission(Task.DiscoverSushiTier, 1, 3), Mission(Task.DiscoverSushiTier, 1, 4), Mission(Task.DiscoverSushiTier, 1, 5));
            // This box, together with the tier 3 tank from ReachMissions, gives two tanks to merge
            // by the drag below.
            Game.Find<GameController>().SpawnItemBox(null, ItemBox.Type.FromShop, 3);

            string screen = Game.Play("wait 1", "tap Box(Clone)", "wait 1", "drag Tank(Clone) Tank(Clone)#2", "wait 3", "show", "tap Missions", "wait 1", "show");

            Assert.Contains("tank5", screen);
            Assert.Contains("\"1/1\"", Row(screen, 1));
            Assert.Contains("\"1/1\"", Row(screen, 2));
            Assert.Contains("\"0/1\"", Row(screen, 3));
        }

        // Past the tutorial and the first bosses, a tier 3 tank opened from a box: the missions are unlocked; then the
        // missions given replace the random ones.
        private static void ReachMissions(params MissionsManager.Mission[] missions)
        {
            Game.Start();
            PlayerPrefs.SetInt("tutorial_finished", 1);
            PlayerPrefs.SetInt("shop_tutorial_finished", 1);
            Game.Play("wait 1");
            // The boss save is loaded after Start so it replaces what the new game loaded.
            BossManager.GetInstance().LoadSaveData(new BossManager.SaveData { lastBeatenBoss = 1 });
            Game.Find<GameController>().SpawnItemBox(null, ItemBox.Type.FromShop, 3);
            Game.Play("wait 1", "tap Box(Clone)", "wait 1");
            MissionsManager.GetInstance().SetCurrentMissions(missions);
        }

        private static MissionsManager.Mission Mission(Task task, int amount, int tier = 0)
        {
            // The name joins task and tier, e.g. "TapXTimes 0", so missions compared by name after
            // a relaunch stay tellable apart.
            return new MissionsManager.Mission { name = task + " " + tier, task = task, sushiTier = tier, amountNeeded = amount, hardCurrencySkipCost = 10 };
        }

        private static MissionsManager.Mission Done(Task task)
        {
            MissionsManager.Mission mission = Mission(task, 1);
            mission.currentAmount = 1;
            return mission;
        }

        // What show prints for row n of the missions popup.
        private static string Row(string screen, int n)
        {
            // LastIndexOf takes the latest popup when the screen holds several shows; the newline
            // keeps "Mission1" from matching "Mission10" or "Missions".
            int start = screen.LastIndexOf("Mission" + n + "\n");
            // Row 3 ends at the "Reward" line; a missing end marker gives -1, and Substring then
            // throws.
            string row = screen.Substring(start, screen.IndexOf(n < 3 ? "Mission" + (n + 1) + "\n" : "Reward\n", start) - start);
            // Removing the "#n" suffixes lets rows from different screens be compared even when
            // object numbering differs.
            return Regex.Replace(row, "#\\d+", "");
        }

        private static int PerSecond(string screen)
        {
            MatchCollection found = Regex.Matches(screen, "MoneyPerSecond \"(\\d+)/sec\"");
            // The last match is the latest show; with no match, found.Count - 1 is -1, and
            // indexing throws.
            return int.Parse(found[found.Count - 1].Groups[1].Value);
        }
    }
}
