/*
 * Plays the game through its text commands to check enemy waves and boss fights, with and without
 * enemies. Start builds a fresh game from a temporary remote config that turns enemies on or off,
 * then puts tanks of one tier on the board. Tests then let time pass with wait commands and assert
 * on what show prints, using Until to wait for a text and Tank to cut out one tank's part of the
 * screen. Some tests seed EnemiesManager save data after Start to jump straight to a later wave or
 * boss.
 */
using System;
using System.IO;
using TankMerger.Enemies;
using UnityEngine;
using Xunit;

namespace TankMerger.Tests
{
    public class EnemiesTests
    {
        // A game past the tutorial and past the enemies unlock tier (3), with these tanks on the board.
        private static void Start(bool enemies, int tanks, int tier, bool keepSave = false)
        {
            // A new file name for each call keeps one test's config from being read by another.
            string remoteConfig = Path.Combine(Path.GetTempPath(), "tankmerger-" + Guid.NewGuid() + ".json");
            File.WriteAllText(remoteConfig, "{\"SuperSushiMergeGameplayConfig\": {\"enemiesEnabled\": " + (enemies ? "true" : "false") + "}}");
            // The variable is cleared again after the first wait, so a later Game.Start that
            // writes no config does not pick up this one.
            Environment.SetEnvironmentVariable("TANKMERGER_REMOTE_CONFIG", remoteConfig);
            // A relaunch on the kept save skips tapping Accept, since that save already went past
            // the terms screen.
            Game.Start(acceptTerms: !keepSave, keepSave: keepSave);
            PlayerPrefs.SetInt("tutorial_finished", 1);
            Game.Play("wait 1");
            Environment.SetEnvironmentVariable("TANKMERGER_REMOTE_CONFIG", null);
            for (int i = 0; i < tanks; i++)
            {
                GameController.GetInstance().SpawnSushi().SetTier(tier);
                Game.Play("wait 0.1");
            }
            // This runs last, so it also counts when the tanks spawned are below tier 3 or when
            // none are spawned.
            GameController.GetInstance().UpdateHighestSushiDiscovered(3);
        }

        // What show prints for this tank: its line and the lines under it, up to the next slot.
        private static string Tank(string screen, string handle)
        {
            // The trailing space stops "Tank(Clone)" from matching "Tank(Clone)#2"; if the handle
            // is not on screen, IndexOf gives -1 and Substring throws, which fails the test.
            string tank = screen.Substring(screen.IndexOf(handle + " "));
            int next = tank.IndexOf("Slot(Clone)");
            // For the last tank on screen there is no later slot, so the rest of the screen is
            // returned.
            return next < 0 ? tank : tank.Substring(0, next);
        }

        // Lets time pass, a quarter of a second at a time, until show prints this text.
        private static string Until(string text)
        {
            string screen = "";
            // The screen starts empty, so at least one step always runs; after 120 steps (30 s of
            // game time) the last screen is returned and the caller's assert fails.
            for (int i = 0; i < 120 && !screen.Contains(text); i++)
            {
                screen = Game.Play("wait 0.25", "show");
            }
            return screen;
        }

        [Fact]
        public void AnEnemyComesInFallsToTheShotsAndPaysItsHp()
        {
            Start(enemies: true, tanks: 1, tier: 2);

            string fighting = Game.Play("wait 2", "show");
            Assert.Contains("Enemy", fighting);
            // Either HP value is accepted, depending on how far the shots have got after 2 s.
            Assert.Matches("Text \"(60|20)% HP\"", fighting);
            Assert.Contains("Count \"0/9\"", fighting);
            Assert.Contains("Money \"0\"", fighting);

            string beaten = Game.Play("wait 4", "show");
            Assert.Contains("Count \"1/9\"", beaten);
            Assert.Contains("Money \"30\"", beaten);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void TheLastEnemyOfTheWavesBringsTheBossWhoseDefeatPaysAndOpensTheNextWavesKeptInTheSave()
        {
            Start(enemies: true, tanks: 2, tier: 4);
            // The save data is loaded after Start so it replaces what the game loaded, and the
            // next wait opens the boss fight instead of another enemy.
            EnemiesManager.GetInstance().LoadSaveData(new EnemiesSaveData { wavesBeaten = 2, enemiesDefeatedInWave = 2 });

            string fight = Game.Play("wait 2", "show");
            Assert.Contains("BossName \"Iron Colossus\"", fight);
            Assert.Contains("Boss1 sprite=boss1", fight);
            Assert.DoesNotContain("EnemyHP", fight);

            // A new enemy's HP showing again marks the end of the boss fight.
            string won = Until("EnemyHP");
            Assert.DoesNotContain("BossName", won);
            Assert.Matches("Money \"5.0\\d k\"", won);
            Assert.Contains("CurrentBoss \"2\"", won);
            Assert.Contains("Count \"0/6\"", won);
            Assert.Contains("Count \"1/6\"", Until("Count \"1/6\""));
            Game.Play("wait 1");
            Assert.True(GameController.GetInstance().GetMoney() >= new HInt(5300));

            Game.Play("quit");
            // keepSave leaves the prefs path unchanged, so the relaunch reads the save just
            // written; with no tanks, only the saved progress is on screen.
            Start(enemies: true, tanks: 0, tier: 0, keepSave: true);
            string saved = Game.Play("show");
            Assert.Contains("CurrentBoss \"2\"", saved);
            Assert.Contains("Count \"1/6\"", saved);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void TheBossFightIsLostWhenTheTimeRunsOutAndFrozenTanksThawByTaps()
        {
            Start(enemies: true, tanks: 2, tier: 2);
            EnemiesManager.GetInstance().LoadSaveData(new EnemiesSaveData { wavesBeaten = 3 });

            string frozen = Game.Play("wait 1", "show");
            Assert.Contains("BossName \"Iron Colossus\"", frozen);
            frozen = Until("Ice sprite=ice");
            // Searching backwards from the ice line finds the nearest tank line above it, and the
            // first space-separated word is that tank's handle, such as "Tank(Clone)#2".
            string tank = frozen.Substring(frozen.LastIndexOf("Tank(Clone)", frozen.IndexOf("Ice sprite=ice"))).Split(' ')[0];
            Assert.Contains("Ice", Tank(frozen, tank));
            Assert.DoesNotContain("Ice", Tank(Game.Play("tap " + tank, "tap " + tank, "tap " + tank, "show"), tank));

            // Twenty more seconds let the boss fight's timer run out while two tier 2 tanks fight.
            string lost = Game.Play("wait 20", "show");
            Assert.DoesNotContain("BossName", lost);
            Assert.Contains("FightBoss [tap]", lost);
            Assert.Contains("CurrentBoss \"1\"", lost);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void WithoutEnemiesTheIncomeBringsTheBossWhoIsLeftAndFoughtAgainByButtons()
        {
            Start(enemies: false, tanks: 4, tier: 3);

            string fight = Game.Play("wait 3", "show");
            Assert.DoesNotContain("Enemy", fight);
            Assert.Contains("BossName \"Iron Colossus\"", fight);

            string left = Game.Play("tap LeaveBoss", "wait 3", "show");
            Assert.DoesNotContain("BossName", left);
            Assert.Contains("CurrentBoss \"1\"", left);

            // A fight started again begins at full HP and the full 20.0 s.
            string again = Game.Play("tap FightBoss", "show");
            Assert.Contains("BossHP \"100% HP\"", again);
            Assert.Contains("BossTime \"20.0 sec\"", again);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void ANewBossFightWhileTheWonFightsMusicFadesOutStopsThatMusic()
        {
            Start(enemies: false, tanks: 4, tier: 8);
            AudioManager audio = Game.Find<AudioManager>();
            Until("BossName");
            Assert.True(audio.musicOfBossFight01.isPlaying);
            // The FightBoss button shows once the first boss fight is over; tapping it during the
            // fade is what must stop the first fight's music.
            Until("FightBoss [tap]");
            Game.Play("tap FightBoss", "wait 10");
            Assert.True(audio.musicOfBossFight02.isPlaying);
            Assert.False(audio.musicOfBossFight01.isPlaying);
            Assert.Empty(Engine.Errors);
        }
    }
}
