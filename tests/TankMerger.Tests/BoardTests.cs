/*
 * Checks the merge board through the screen text and the managers' state: boxes opening into
 * tanks, merges, drags between slots, the box generator, the trash bin, the hint on a stuck board,
 * income, the HInt number type and the tutorial's steps. Most tests begin with StartAfterTutorial,
 * which marks the tutorials finished, turns income off unless asked and clears every slot; they
 * then place tanks with Tank and move them with Drag, which turns objects into the handles that
 * Game.Play's drag command takes. Remote config values are written to a temporary file whose path
 * TANKMERGER_REMOTE_CONFIG carries only through the start. A static switch a test changes,
 * Reg.upgradeDoubleIncome, is put back before the asserts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using static TankMerger.TutorialManager.Step;

namespace TankMerger.Tests
{
    public class BoardTests
    {
        /// <summary>
        /// Reads the first Money text made only of digits; once the display has a suffix, as in "5
        /// k", nothing matches, the group's value is empty and int.Parse throws, so it suits only
        /// sums below 1000.
        /// </summary>
        private static int Money(string screen) => int.Parse(Regex.Match(screen, "Money \"(\\d+)\"").Groups[1].Value);

        /// <summary>
        /// The one-second wait lets the drop finish before the caller reads the slots.
        /// </summary>
        private static string Drag(Component from, Component to) => Game.Play("drag " + PlayerLoop.HandleOf(from.gameObject) + " " + PlayerLoop.HandleOf(to.gameObject), "wait 1");

        // A new game whose remote config fetch reads these values, if any.
        private static void StartWithRemoteConfig(string remoteConfig)
        {
            // With null no file is written and the variable is not set by this helper.
            if (remoteConfig != null)
            {
                string file = Path.GetTempFileName();
                File.WriteAllText(file, remoteConfig);
                Environment.SetEnvironmentVariable("TANKMERGER_REMOTE_CONFIG", file);
            }
            Game.Start();
            Game.Play("wait 1");
            // Cleared after the first second, so later starts in other tests do not read this
            // file.
            Environment.SetEnvironmentVariable("TANKMERGER_REMOTE_CONFIG", null);
        }

        // A finished tutorial and an empty board of the first level, without income unless asked.
        private static void StartAfterTutorial(bool income = false, string remoteConfig = null)
        {
            StartWithRemoteConfig(remoteConfig);
            TutorialManager.GetInstance().MarkTutorialsFinished();
            // Income stays off unless asked, so the money changes only through what a test does;
            // one test expects it still at 0 after a drag.
            IncomeManager.GetInstance().enabled = income;
            Game.Play("wait 1");
            // Clearing every slot removes the boxes and tanks the start placed, leaving an empty
            // board.
            foreach (Slot slot in SlotsManager.GetInstance().GetSlots()) slot.ClearItem();
        }

        private static MergeItem Tank(int tier)
        {
            // SpawnSushi puts a new tank into a slot of the board; the tier it needs is set after.
            MergeItem tank = GameController.GetInstance().SpawnSushi();
            tank.SetTier(tier);
            return tank;
        }

        [Fact]
        public void OpeningTwoBoxesAndMergingTheTanksGivesTheNextTierMoreSlotsAndIncome()
        {
            Game.Start();
            // Two taps on the starting boxes give two tier-1 tanks (Body and Body#2 with sprite
            // tank1) and an income of 4 a second.
            string two = Game.Play("wait 1", "tap Box(Clone)", "wait 1", "tap Box(Clone)", "wait 1", "show");
            Assert.Equal(2, Regex.Matches(two, "Body(#2)? sprite=tank1").Count);
            Assert.Contains("MoneyPerSecond \"4/sec\"", two);

            // Merging them gives one tank2, adds a sixth slot and raises income to 5 a second;
            // Continue closes the popup shown after the merge, and the 3 s wait lets income raise
            // the money.
            string merged = Game.Play("drag Tank(Clone) Tank(Clone)#2", "wait 1", "tap Continue", "wait 3", "show");

            Assert.Contains("Body sprite=tank2", merged);
            Assert.DoesNotContain("sprite=tank1", merged);
            Assert.Contains("Slot(Clone)#6", merged);
            Assert.Contains("MoneyPerSecond \"5/sec\"", merged);
            Assert.True(Money(merged) > Money(two));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void TheGeneratorDropsAFallingBoxAfterItsTapsOrOneTapAndTappingAnywhereCounts()
        {
            // tapsToGenerateBox is 20 here: the loop makes 19 taps, Generate for even i (ten taps)
            // and TapAnywhere for odd i (nine taps), and only the 20th, another Generate, drops a
            // box.
            StartAfterTutorial(remoteConfig: "{\"SuperSushiMergeGameplayConfig\": {\"tapsToGenerateBox\": 20}}");
            for (int i = 0; i < 19; i++) Game.Play(i % 2 == 0 ? "tap Generate" : "tap TapAnywhere");
            Assert.Equal(0, SlotsManager.GetInstance().GetBoxesNum());
            Game.Play("tap Generate");
            ItemBox box = SlotsManager.GetInstance().GetFirstBox();
            // The box starts at scale zero and has grown to full size a second later.
            Assert.Equal(Vector3.zero, box.transform.localScale);
            Game.Play("wait 1");
            Assert.Equal(Vector3.one, box.transform.localScale);

            // Once tapOnceToGenerateBox is set, a single Generate tap drops the second box.
            GameController.GetInstance().GetGameplayConfig().tapOnceToGenerateBox = true;
            Game.Play("tap Generate");
            Assert.Equal(2, SlotsManager.GetInstance().GetBoxesNum());
        }

        [Fact]
        public void TappingAnywhereTurnedOffByTheConfigStaysOffAfterAFullScreenPopup()
        {
            StartWithRemoteConfig("{\"SuperSushiMergeGameplayConfig\": {\"tapAnywhereEnabled\": false}}");
            string two = Game.Play("tap Box(Clone)", "wait 1", "tap Box(Clone)", "wait 1", "show");
            Assert.DoesNotContain("TapAnywhere", two);

            // The popup shown after the merge comes and goes, and TapAnywhere still does not come
            // back.
            Assert.DoesNotContain("TapAnywhere", Game.Play("drag Tank(Clone) Tank(Clone)#2", "wait 1", "tap Continue", "wait 1", "show"));
        }

        [Fact]
        public void DraggingMovesToAFreeSlotSwapsOtherTiersAndSnapsBackFromABox()
        {
            StartAfterTutorial();
            MergeItem one = Tank(1), two = Tank(2);
            ItemBox box = GameController.GetInstance().SpawnItemBox();
            Slot free = SlotsManager.GetInstance().GetFreeSlot();
            Slot oneSlot = one.GetComponentInParent<Slot>(), twoSlot = two.GetComponentInParent<Slot>();

            // Dropped on a free slot the tank moves there and its old slot empties.
            Drag(one, free);
            Assert.Equal(one, free.GetMergeItem());
            Assert.True(oneSlot.IsFree());

            // Dropped on a tank of another tier the two swap: tier 1 takes twoSlot and tier 2 the
            // slot tier 1 had just moved to.
            Drag(one, two);
            Assert.Equal(one, twoSlot.GetMergeItem());
            Assert.Equal(two, free.GetMergeItem());

            // Dropped on a box the tank goes back to its slot and the box keeps its own.
            Drag(two, box);
            Assert.Equal(two, free.GetMergeItem());
            Assert.Equal(box, box.GetComponentInParent<Slot>().GetItemBox());
            Assert.Empty(Engine.Errors);
            // the dragged tank is drawn over the board, the HUD and the boss
            Transform dragged = SlotsManager.GetInstance().GetDynamicContainer();
            // The drag container must come later among its siblings than the trash bin's parent
            // and the boss, so it is drawn over them.
            Assert.True(dragged.GetSiblingIndex() > GameController.GetInstance().hud.trashBin.transform.parent.GetSiblingIndex());
            Assert.True(dragged.GetSiblingIndex() > BossManager.GetInstance().transform.GetSiblingIndex());
        }

        [Fact]
        public void ATankSetBackInItsSlotOrOverAnotherLeavesEachSlotItsLastTank()
        {
            StartAfterTutorial();
            MergeItem one = Tank(1), two = Tank(2);
            Slot oneSlot = one.GetComponentInParent<Slot>();
            // Setting a slot's own tank again keeps it there.
            oneSlot.SetItem(one);
            Assert.Equal(one, oneSlot.GetMergeItem());

            // After two is set into the slot, dragging one away leaves two in it: the slot keeps
            // the tank it got last.
            oneSlot.SetItem(two);
            Drag(one, SlotsManager.GetInstance().GetFreeSlot());
            Assert.Equal(two, oneSlot.GetMergeItem());
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void TheTrashBinSellsATankForItsSellPriceAndMaxTiersSwapInsteadOfMerging()
        {
            StartAfterTutorial();
            MergeItem sold = Tank(1);
            HInt before = GameController.GetInstance().GetMoney();
            // TrashBin is matched by name; the sale empties the board and adds
            // GetSushiTrashingPrice(1) to the money.
            Game.Play("drag " + PlayerLoop.HandleOf(sold.gameObject) + " TrashBin", "wait 1");
            Assert.Equal(0, SlotsManager.GetInstance().GetItemsNum());
            Assert.Equal(before + EconomyManager.GetInstance().GetSushiTrashingPrice(1), GameController.GetInstance().GetMoney());

            // Two tanks at the highest tier do not merge: the drag swaps them, so other takes
            // top's slot and top keeps its tier.
            int max = EconomyManager.GetInstance().GetMaxItemTier();
            MergeItem top = Tank(max), other = Tank(max);
            Slot topSlot = top.GetComponentInParent<Slot>();
            Drag(top, other);
            Assert.Equal(other, topSlot.GetMergeItem());
            Assert.Equal(max, top.GetTier());
        }

        [Fact]
        public void ADragOntoTheFirstFreeSlotMovesTheTankThereBesideTheHiddenSpareSlots()
        {
            StartAfterTutorial();
            Tank(1);
            MergeItem moved = Tank(2);
            Slot first = SlotsManager.GetInstance().GetSlots()[0];
            // Slot 0 is emptied so that a drag onto the first Slot clone, named without a number,
            // has a free target.
            first.ClearItem();

            Game.Play("drag " + PlayerLoop.HandleOf(moved.gameObject) + " Slot(Clone)", "wait 1");

            Assert.Equal(moved, first.GetMergeItem());
            // Income is off and nothing was sold, so the move leaves the money at 0.
            Assert.Equal("0", GameController.GetInstance().GetMoney().ToString());
            while (SlotsManager.GetInstance().GetFreeSlot() != null) Tank(1);
            // The loop fills every slot GetFreeSlot returns and ends only when that gives null;
            // GetFreeSlot(false) must then find none either.
            Assert.Null(SlotsManager.GetInstance().GetFreeSlot(false));
        }

        [Fact]
        public void OnAFullBoardWithNoMergeTheHintShowsTheTrashBinAndFollowingItSellsTheHighestTank()
        {
            StartAfterTutorial();
            PlayerPrefs.SetInt("ufo_tutorial_finished", 1);
            BossManager.GetInstance().LoadSaveData(new BossManager.SaveData { lastBeatenBoss = 3 });
            GameController.GetInstance().SetLevel(9);
            // Sixteen tanks of tiers 0 to 15, all different, so no pair can merge.
            for (int tier = 0; tier < 16; tier++) Tank(tier);

            // After four seconds the hint names the highest tank and the trash bin; selling it
            // leaves 15 tanks, the highest now at tier 14.
            string screen = Game.Play("wait 4", "show");
            string highest = PlayerLoop.HandleOf(SlotsManager.GetInstance().GetHighestItem().gameObject);
            Assert.Contains("Hint: drag " + highest + " onto TrashBin", screen);
            Assert.Contains("TrashBin sprite=trash", screen);
            Game.Play("drag " + highest + " TrashBin", "wait 1");

            Assert.Equal(15, SlotsManager.GetInstance().GetItemsNum());
            Assert.Equal(14, SlotsManager.GetInstance().GetHighestItem().GetTier());
        }

        [Fact]
        public void EachShotPaysTheTiersCoinsPerSecondTimesTheMultipliers()
        {
            StartAfterTutorial(income: true);
            Tank(2);
            // The switch is static, so it is reset before the asserts and a failing assert cannot
            // leave it on for other tests; with it the tier-2 tank's 12 a second shows as 24.
            Reg.upgradeDoubleIncome = true;
            string screen = Game.Play("wait 3", "show");
            Reg.upgradeDoubleIncome = false;
            Assert.Contains("MoneyPerSecond \"24/sec\"", screen);
            // a shot every incomeGenerationFrequency (1.5 s): 12/s x 1.5 s x 2
            Assert.True(Money(screen) > 0 && Money(screen) % 36 == 0);
        }

        [Theory]
        [InlineData("999", "1 k")]
        [InlineData("1499", "1.50 k")]
        [InlineData("12299", "12.3 k")]
        [InlineData("11999", "12 k")]
        [InlineData("123456", "123 k")]
        [InlineData("999999999", "1 b")]
        public void HIntCarriesAndPrintsWithSuffixes(string value, string repr)
        {
            // Each value is one below the printed amount, so the +1 carries through every digit:
            // 999 + 1 prints "1 k", 1499 + 1 "1.50 k", 11999 + 1 "12 k" and 999999999 + 1 "1 b".
            Assert.Equal(repr, (new HInt(value) + 1).Repr());
        }

        [Fact]
        public void HIntSubtractsMultipliesAndCompares()
        {
            // Covers a subtraction that borrows across digits (1000 - 1 gives 999), a negative
            // result, multiplying by a float and by a double, and comparing with plain ints.
            HInt thousand = new HInt("1000");
            Assert.Equal("999", (thousand - 1).ToString());
            Assert.Equal("-1", ((HInt)5 - 6).Repr());
            Assert.Equal("18", (new HInt(12) * 1.5f).ToString());
            Assert.Equal("1500", (thousand * 1.5).ToString());
            Assert.True(thousand > 999 && thousand >= 1000 && thousand < 1001 && thousand != 1001);
        }

        // Does what the open popup or the hint asks, as a player would.
        private static void FollowHint()
        {
            string screen = Game.Play("show");
            Match hint = Regex.Match(screen, "Hint: (tap (\\S+)|drag (\\S+) onto (\\S+))");
            // An open popup's Continue goes first; otherwise group 2 holds the target of a tap
            // hint and groups 3 and 4 the two ends of a drag hint; with neither, the round only
            // waits.
            if (screen.Contains("Continue [tap]")) Game.Play("tap Continue");
            else if (hint.Groups[2].Success) Game.Play("tap " + hint.Groups[2].Value);
            else if (hint.Success) Game.Play("drag " + hint.Groups[3].Value + " " + hint.Groups[4].Value);
            Game.Play("wait 1");
        }

        [Fact]
        public void FollowingTheHintsPlaysTheTutorialToItsEnd()
        {
            Game.Start();
            Game.Play("wait 1");
            List<TutorialManager.Step> steps = new List<TutorialManager.Step>();
            // At most 60 rounds, each noting the current step once when it changes, until the
            // tutorial is completed.
            for (int i = 0; i < 60 && !TutorialManager.GetInstance().IsTutorialCompleted(); i++)
            {
                TutorialManager.Step step = TutorialManager.GetInstance().GetCurrentStep();
                if (steps.Count == 0 || steps[steps.Count - 1] != step) steps.Add(step);
                FollowHint();
            }

            Assert.Equal(new[] { TapBox1, TapBox2, MergeTier1sFirst, Generate3rdBox, Generate4thBox, TapGeneratedBox1, TapGeneratedBox2,
                MergeTier1sSecond, MergeTier2s, OpenShop, BuySushiFromShop, CloseShop }, steps);
            // After CloseShop the step is Finished and the shop button is tappable.
            Assert.Equal(Finished, TutorialManager.GetInstance().GetCurrentStep());
            Assert.Contains("Shop [tap]", Game.Play("show"));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void TheTutorialHoldsBackTheGeneratorTheTrashBoxesAndCoinsBagsOutsideTheirStepsAndResumesAfterARelaunch()
        {
            Game.Start();
            // Outside its step the generator only shows the message; OK closes it.
            Assert.Contains("Finish the tutorial first", Game.Play("wait 1", "tap Generate", "show"));
            Game.Play("tap OK", "tap Box(Clone)", "wait 1", "tap Box(Clone)", "wait 1");
            // Dragging to the trash bin is refused too, and both tanks stay.
            Assert.Contains("Finish the tutorial first", Game.Play("drag Tank(Clone) TrashBin", "show"));
            Assert.Equal(2, SlotsManager.GetInstance().GetItemsNum());

            // The merge passes the first steps; the relaunch on the save with acceptTerms: false
            // resumes at Generate3rdBox.
            Game.Play("tap OK", "drag Tank(Clone) Tank(Clone)#2", "wait 1", "tap Continue", "quit");
            Game.Start(acceptTerms: false, keepSave: true);
            Game.Play("wait 1");
            Assert.Equal(Generate3rdBox, TutorialManager.GetInstance().GetCurrentStep());

            // A board with one tier-2 tank and one box moves the tutorial on to OpenShop within a
            // second; during that step tapping the box does not open it.
            foreach (Slot slot in SlotsManager.GetInstance().GetSlots()) slot.ClearItem();
            Tank(2);
            ItemBox box = GameController.GetInstance().SpawnItemBox();
            Game.Play("wait 1");
            Assert.Equal(OpenShop, TutorialManager.GetInstance().GetCurrentStep());
            Game.Play("tap " + PlayerLoop.HandleOf(box.gameObject));
            Assert.Equal(1, SlotsManager.GetInstance().GetBoxesNum());

            // A coins bag in a free slot is held back the same way: the tap shows the message
            // instead of the bag's popup, and the bag stays.
            CoinsBagManager.GetInstance().SpawnCoinsBag(SlotsManager.GetInstance().GetFreeSlot());
            string screen = Game.Play("tap OK", "tap CoinsBag(Clone)", "show");
            Assert.Contains("Finish the tutorial first", screen);
            Assert.DoesNotContain("BagCoinsPopup", screen);
            Assert.Equal(1, SlotsManager.GetInstance().GetCoinBagsNumber());
        }
    }
}
