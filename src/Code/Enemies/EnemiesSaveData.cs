/*
 * The two wave counters that WavesProgression saves and restores.
 */
using System;

namespace TankMerger.Enemies
{
    [Serializable]
    public class EnemiesSaveData
    {
        public int wavesBeaten;
        public int enemiesDefeatedInWave;
    }
}
