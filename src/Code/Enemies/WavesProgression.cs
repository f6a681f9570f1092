/*
 * The enemy group in play follows from how many bosses BossManager reports defeated, while this
 * class counts enemies beaten in the current wave and waves beaten overall. StartNextFight creates
 * a full-health enemy from the current group's hp, MarkEnemyDefeated advances the two counters,
 * and those counters are all that gets saved and restored. Progress towards the next boss uses
 * BossManager's wave thresholds times the current group's size.
 */
namespace TankMerger.Enemies
{
    // Waves of enemies, fought one enemy at a time; each wave is the EnemiesConfig group the bosses defeated allow.
    public class WavesProgression
    {
        private readonly EnemyGroupDescription[] waves;

        private int wavesBeaten;
        private int enemiesDefeatedInWave;

        private EnemyData currentEnemy;

        public WavesProgression(EnemyGroupDescription[] waves)
        {
            this.waves = waves;
        }

        public void StartNextFight()
        {
            var hp = new HInt(this.GetCurrentWave().hp);
            this.currentEnemy = new EnemyData
                                {
                                    currentHp = hp,
                                    maxHp = hp,
                                };
        }

        public EnemyData GetEnemyStats()
        {
            return this.currentEnemy;
        }

        // The enemy group fought now: the last one whose requiredBossesDefeated the player has reached.
        public int GetCurrentWaveNumber()
        {
            int bossesDefeated = BossManager.GetInstance().GetBossesDefeated();
            int group = 0;
            // Every group is checked, not just up to the first requirement that is too high, so
            // the result is the highest index whose requirement is met, or 0 if none is.
            // Requirements 0, 2 and 5 with 3 bosses defeated give group 1.
            for (int i = 0; i < this.waves.Length; i++)
            {
                if (this.waves[i].requiredBossesDefeated <= bossesDefeated)
                {
                    group = i;
                }
            }

            return group;
        }

        public void MarkEnemyDefeated()
        {
            this.enemiesDefeatedInWave++;
            // A wave ends after groupSize defeats, and the counter restarts for the next wave.
            if (this.enemiesDefeatedInWave >= this.GetCurrentWave().groupSize)
            {
                this.wavesBeaten++;
                this.enemiesDefeatedInWave = 0;
            }
        }

        public int GetEnemiesDefeated()
        {
            return this.enemiesDefeatedInWave;
        }

        public int GetNumberOfWavesBeaten()
        {
            return this.wavesBeaten;
        }

        public int GetEnemiesRequiredForNextBoss()
        {
            // If the last boss needed 4 waves and the next needs 6, groups of 5 enemies make 10
            // enemies.
            int waves = this.GetWavesRequiredForNextBoss() - this.GetFirstWaveAfterLastBoss();
            return waves * this.GetCurrentWave().groupSize;
        }

        public int GetEnemiesDefeatedSinceLastBoss()
        {
            int firstWave = this.GetFirstWaveAfterLastBoss();
            // The clamp makes waves beaten before the last boss's threshold count as 0 rather than
            // a negative number.
            int wavesBeatenSinceLastBoss = System.Math.Max(0, this.wavesBeaten - firstWave);
            return wavesBeatenSinceLastBoss * this.GetCurrentWave().groupSize + this.enemiesDefeatedInWave;
        }

        public EnemiesSaveData GetSaveData()
        {
            return new EnemiesSaveData
                   {
                       wavesBeaten = this.wavesBeaten,
                       enemiesDefeatedInWave = this.enemiesDefeatedInWave,
                   };
        }

        public void SetProgress(EnemiesSaveData saveData)
        {
            this.wavesBeaten = saveData.wavesBeaten;
            this.enemiesDefeatedInWave = saveData.enemiesDefeatedInWave;
        }

        private int GetFirstWaveAfterLastBoss()
        {
            // With no boss defeated yet, lastBoss is -1, and that is the value BossManager
            // receives.
            int lastBoss = BossManager.GetInstance().GetBossesDefeated() - 1;
            return BossManager.GetInstance().GetEnemyWavesRequiredForBoss(lastBoss);
        }

        private int GetWavesRequiredForNextBoss()
        {
            int nextBoss = BossManager.GetInstance().GetBossesDefeated();
            return BossManager.GetInstance().GetEnemyWavesRequiredForBoss(nextBoss);
        }

        private EnemyGroupDescription GetCurrentWave()
        {
            return this.waves[this.GetCurrentWaveNumber()];
        }
    }
}
