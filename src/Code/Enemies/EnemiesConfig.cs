/*
 * Configuration asset that lists the enemy groups. EnemiesManager passes the enemies array to
 * WavesProgression and returns one entry per wave number from GetEnemyGroup.
 */
using System;
using HUF.Utils.Configs.API;
using UnityEngine;

namespace TankMerger.Enemies
{
    [Serializable]
    [CreateAssetMenu(fileName = "EnemiesConfig.asset", menuName = "Dorrania/Config/EnemiesConfig")]
    public class EnemiesConfig : AbstractConfig
    {
        public EnemyGroupDescription[] enemies;
    }

    [Serializable]
    public class EnemyGroupDescription
    {
        public int requiredBossesDefeated;
        public int groupSize;
        public string hp;

        [Tooltip("Zero-based")]
        public int[] enemyModels;
    }
}
