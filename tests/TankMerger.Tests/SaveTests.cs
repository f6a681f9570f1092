/*
 * Checks what the game keeps across a quit and relaunch, what it pays for time away, which
 * notifications a pause schedules and which analytics events it logs. Tests start with Game.Start
 * and play commands; a relaunch uses keepSave so the same prefs file is read again. Time away is
 * faked by MoveLeavingTimeBack, which moves the saved leaving time back after a pause or quit has
 * written it; then resume or a new start sees that many seconds gone. LogLines reads the analytics
 * log at HAnalytics.LogPath and picks out one event's lines.
 */
using System.IO;
using System.Linq;
using HUF.Analytics.API;
using TankMerger.Enemies;
using UnityEngine;
using Xunit;

namespace TankMerger.Tests
{
    // Quitting and coming back, offline income, notifications on pause, analytics events in the stand-in's log.
    public class SaveTests
    {
        // The first steps of the tutorial: two boxes opened and merged into a Jeep (5 coins a second).
        private static string PlayFirstMerge()
        {
            // The second tank has the handle suffix "#2"; Continue closes what the merge opens, so
            // later commands see the board.
            return Game.Play("tap Box(Clone)", "wait 1", "tap Box(Clone)", "wait 1", "drag Tank(Clone) Tank(Clone)#2", "wait 3", "tap Continue", "wait 1");
        }

        private static void MoveLeavingTimeBack(int seconds)
        {
            // Moving the stored time back by n seconds makes the game count n more seconds away;
            // Save writes it to the file before a relaunch reads it.
            PlayerPrefs.SetInt("last_remembered_time", PlayerPrefs.GetInt("last_remembered_time") - seconds);
            PlayerPrefs.Save();
        }

        private static string[] LogLines(string eventName)
        {
            // The trailing space keeps an event's lines apart from other events whose names start
            // the same way; lines stay in log order, so [0] is the first one logged.
            return File.ReadAllLines(HAnalytics.LogPath).Where(line => line.StartsWith(eventName + " ")).ToArray();
        }

        [Fact]
        public void QuittingAndStartingAgainGoesOnWithTheSameBoardAndMoney()
        {
            Game.Start();
            Game.Play("wait 1");
            PlayFirstMerge();
            // 1234567 coins print as "1.23 m" after the relaunch.
            GameController.GetInstance().SetMoney((HInt)1234567);
            string before = Game.Play("show");

            Game.Play("quit");
            Game.Start(acceptTerms: false, keepSave: true);
            string after = Game.Play("wait 1", "show");

            Assert.Contains("Money \"1.23 m\"", after);
            Assert.Contains("Body sprite=tank2", after);
            // Everything show prints between "Board" and "HUD" must match exactly, so the tanks
            // and boxes come back in the same slots.
            Assert.Equal(before.Split("Board")[1].Split("HUD")[0], after.Split("Board")[1].Split("HUD")[0]);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void TheSaveKeepsQueuedBoxesPurchasesUpgradesMissionsBossEnemiesAndBase()
        {
            Game.Start();
            Game.Play("wait 1");
            GameController game = GameController.GetInstance();
            game.SetMoneyHard(42);
            foreach (Slot slot in SlotsManager.GetInstance().GetSlots())
            {
                game.SpawnItemBox(slot, ItemBox.Type.Gift, 2);
            }
            // With every slot already holding a box, this one waits in the queue and must come
            // back as the queue's single entry.
            game.AddQueuedItemBox(4, ItemBox.Type.Mystery);
            // The returned array is written directly, so the count only survives if the save
            // stores it.
            EconomyManager.GetInstance().GetItemBuyCount()[1] = 5;
            Reg.upgradeBoxesLevel = 1;
            MissionsManager.GetInstance().GenerateNewMissions();
            string mission = MissionsManager.GetInstance().GetCurrentMissions()[0].name;
            MissionsManager.GetInstance().SetCurrentCustomerId(2);
            BossManager.GetInstance().LoadSaveData(new BossManager.SaveData { highestIncomePerSecondAchieved = "99", lastBeatenBoss = 1 });
            EnemiesManager.GetInstance().LoadSaveData(new EnemiesSaveData { wavesBeaten = 2, enemiesDefeatedInWave = 3 });
            BaseManager.GetInstance().GetBuildingsLevels()[1] = 2;
            int boxes = SlotsManager.GetInstance().GetBoxesNum();

            Game.Play("quit");
            // Resetting the static before the relaunch means a level of 1 afterwards can only come
            // from the save.
            Reg.upgradeBoxesLevel = 0;
            Game.Start(acceptTerms: false, keepSave: true);
            Game.Play("wait 1");

            // 42UL matches the unsigned type GetMoneyHard returns.
            Assert.Equal(42UL, GameController.GetInstance().GetMoneyHard());
            Assert.Equal(boxes, SlotsManager.GetInstance().GetBoxesNum());
            Assert.Equal(ItemBox.Type.Mystery, GameController.GetInstance().GetDelayedBoxesQueue().Single().type);
            Assert.Equal(5, EconomyManager.GetInstance().GetItemBuyCount(1));
            Assert.Equal(1, Reg.upgradeBoxesLevel);
            Assert.Equal(mission, MissionsManager.GetInstance().GetCurrentMissions()[0].name);
            Assert.Equal(2, MissionsManager.GetInstance().GetCurrentCustomerId());
            Assert.Equal(1, BossManager.GetInstance().GetSaveData().lastBeatenBoss);
            Assert.Equal(2, EnemiesManager.GetInstance().GetEnemiesSaveData().wavesBeaten);
            Assert.Equal(2, BaseManager.GetInstance().GetBuildingsLevels()[1]);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void ComingBackAfterTenMinutesPaysTheOfflineShareAndSpawnsBoxes()
        {
            Game.Start();
            Game.Play("wait 1");
            PlayFirstMerge();
            // Offline income is paid only with the tutorials done, which is what
            // NoOfflineIncomeBeforeTheTutorialIsDone checks from the other side.
            TutorialManager.GetInstance().MarkTutorialsFinished();
            // Pausing writes the leaving time, which is then moved back by ten minutes.
            Game.Play("wait 1", "pause");
            MoveLeavingTimeBack(600);
            int boxes = SlotsManager.GetInstance().GetBoxesNum();

            string back = Game.Play("resume", "wait 1", "show");
            HInt money = GameController.GetInstance().GetMoney();
            Game.Play("tap Collect");

            Assert.Contains("Welcome back!", back);
            Assert.True(SlotsManager.GetInstance().GetBoxesNum() > boxes);
            Assert.True(GameController.GetInstance().GetMoney() >= money + 300); // 600 s x 5 coins x 10 %
            // After Collect the popup is gone and does not come back on the next frame.
            Assert.DoesNotContain("Welcome back!", Game.Play("wait 1", "show"));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void AStartAfterTenHoursPaysOnlyUpToTheLimitAndGemsDoubleIt()
        {
            Game.Start();
            Game.Play("wait 1");
            PlayFirstMerge();
            TutorialManager.GetInstance().MarkTutorialsFinished();
            Game.Play("quit");
            // 36000 s is ten hours, far past the limit on paid time away.
            MoveLeavingTimeBack(36000);

            Game.Start(acceptTerms: false, keepSave: true);
            string back = Game.Play("wait 1", "show");
            string doubled = Game.Play("tap BuyForHC", "wait 2", "show");

            Assert.Contains("\"+1.80 k\"", back); // the 3600 s limit x 5 coins x 10 %
            // Paying in gems for the double leaves 2 gems.
            Assert.Contains("HardCurrency \"2\"", doubled);
            Assert.Contains("Free coins!", doubled);
            // Doubling gives twice the 1.80 k paid without gems.
            Assert.Contains("\"+3.60 k\"", doubled);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void DoublingTheAwayCoinsWithAnAdConsumesTheHappyHourSecondsSpentAway()
        {
            Game.Start();
            Game.Play("wait 1");
            PlayFirstMerge();
            TutorialManager.GetInstance().MarkTutorialsFinished();
            HappyHourManager.GetInstance().AddSeconds(240);
            Game.Play("wait 1", "pause");
            MoveLeavingTimeBack(1000);
            // The happy hour's saved time moves back by the same 1000 s as the leaving time, so
            // the 240 happy hour seconds all fall inside the time away.
            PlayerPrefs.SetInt("happy_hour_saved_time", PlayerPrefs.GetInt("happy_hour_saved_time") - 1000);

            Game.Play("resume", "wait 1", "tap WatchAd", "wait 2", "tap CloseAd", "wait 1", "tap Claim", "wait 1");

            // After the ad and the claim, both the time away and the happy hour seconds count as
            // used.
            Assert.True(OfflineTimer.IsTimeConsumed());
            Assert.Equal(0, HappyHourManager.GetInstance().GetUnconsumedSeconds());
        }

        [Fact]
        public void NoOfflineIncomeBeforeTheTutorialIsDone()
        {
            Game.Start();
            Game.Play("wait 1");
            PlayFirstMerge();
            Game.Play("pause");
            MoveLeavingTimeBack(600);

            // With the tutorial unfinished, no popup shows, yet the time away is still marked as
            // used.
            Assert.DoesNotContain("Welcome back!", Game.Play("resume", "wait 1", "show"));
            Assert.True(OfflineTimer.IsTimeConsumed());
        }

        [Fact]
        public void PauseSchedulesTheNotificationsAndResumeCancelsThem()
        {
            Game.Start();
            Game.Play("wait 1");

            string paused = Game.Play("pause");
            Game.Play("resume");

            // The scheduled notifications are printed in the pause's output; after resume, none
            // remain scheduled.
            Assert.Contains("notification scheduled: Your tanks miss you in 86400s", paused);
            Assert.Contains("notification scheduled: Your base is full of coins in 3600s", paused);
            Assert.Empty(UTNotifications.Manager.Instance.ScheduledNotifications);
        }

        [Fact]
        public void NotificationsTurnedOffInTheSettingsAreNotScheduled()
        {
            Game.Start();
            Game.Play("wait 1");
            // Switch#2 is the second switch in the settings popup.
            Game.Play("tap Settings", "wait 1", "tap Switch#2", "tap CloseSettings", "wait 1");

            Assert.DoesNotContain("notification scheduled", Game.Play("pause"));
        }

        [Fact]
        public void AMergeIsLoggedWithItsTier()
        {
            Game.Start();
            Game.Play("wait 1");
            PlayFirstMerge();

            Assert.StartsWith("launch {\"st1\":\"launch\"", LogLines("launch")[0]);
            Assert.StartsWith("box_opened_1 {\"content_item\":1,\"st1\":\"tutorial\",\"coins_base\":", LogLines("box_opened_1")[0]);
            Assert.StartsWith("item_merged {\"content_item\":1,\"st1\":\"merge\",\"coins_base\":", LogLines("item_merged")[0]);
        }

        [Fact]
        public void FirebaseGetsNoHbiParametersAndSubtasksComeWithMissions()
        {
            Game.Start();
            Game.Play("wait 1");

            // The two arguments show up as content_item and coins_increase_base in the first
            // discard line.
            AnalyticsManager.LogSushiDiscardEvent(2, 7);
            AnalyticsManager.LogSushiMergeEvent(AnalyticsManager.SushiMergeEvent.ItemUnlockedWindowOpen, 3);
            AnalyticsManager.LogSushiMergeEvent(AnalyticsManager.SushiMergeEvent.ItemUnlockedWindowOpen, 4);
            MissionsManager.GetInstance().GenerateNewMissions();
            AnalyticsManager.LogLevelUpEvent();

            string[] discard = LogLines("item_discarded");
            Assert.Contains("\"content_item\":2", discard[0]);
            Assert.Contains("\"coins_increase_base\":7", discard[0]);
            Assert.DoesNotContain("subtask_1", discard[0]);
            // The second line of an event goes to firebase and carries only st1 and axgroup; the
            // bracket at the end lists where each line was sent.
            Assert.Equal("item_discarded {\"st1\":\"discard\",\"axgroup\":\"NoExperiment.Default\"} [firebase]", discard[1]);
            string[] unlocks = LogLines("item_unlocked_window_open");
            Assert.EndsWith("[hbi,apps_flyer]", unlocks[0]);
            Assert.Equal("item_unlocked_window_open {\"axgroup\":\"NoExperiment.Default\",\"st1\":\"merge\"} [firebase]", unlocks[1]);
            // The second unlock event is logged to hbi only, unlike the first, which also went to
            // apps_flyer.
            Assert.EndsWith("[hbi]", unlocks[2]);
            // Once missions exist, level_up carries a flag for each subtask.
            Assert.Contains("\"subtask_1\":false", LogLines("level_up")[0]);
        }
    }
}
