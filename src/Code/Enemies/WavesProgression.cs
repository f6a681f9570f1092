namespace TankMerger.Enemies
{
    // Waves of enemies from EnemiesConfig, fought one enemy at a time; past the last wave the last one repeats.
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

        public int GetCurrentWaveNumber()
        {
            return System.Math.Min(this.wavesBeaten, this.waves.Length - 1);
        }

        public void MarkEnemyDefeated()
        {
            this.enemiesDefeatedInWave++;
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
            int firstWave = this.GetFirstWaveAfterLastBoss();
            int lastWave = this.GetWavesRequiredForNextBoss();

            int enemies = 0;
            for (int wave = firstWave; wave < lastWave; wave++)
            {
                enemies += this.GetWave(wave).groupSize;
            }

            return enemies;
        }

        public int GetEnemiesDefeatedSinceLastBoss()
        {
            int firstWave = this.GetFirstWaveAfterLastBoss();
            int lastWave = this.GetWavesRequiredForNextBoss();

            int enemies = 0;
            for (int wave = firstWave; wave < lastWave && wave < this.wavesBeaten; wave++)
            {
                enemies += this.GetWave(wave).groupSize;
            }

            if (this.wavesBeaten >= firstWave && this.wavesBeaten < lastWave)
            {
                enemies += this.enemiesDefeatedInWave;
            }

            return enemies;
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
            return this.GetWave(this.wavesBeaten);
        }

        private EnemyGroupDescription GetWave(int wave)
        {
            return this.waves[System.Math.Min(wave, this.waves.Length - 1)];
        }
    }
}
