/*
 * Boss progression config: an array of per-boss descriptions, plus fight-wide timings for insults
 * and freezing. Level lookups read the array directly while it lasts and extrapolate past its last
 * entry, each method in its own way. Income, health and reward amounts are stored as strings and
 * turned into HInt where they are read.
 */
using System;
using HUF.Utils.Configs.API;
using UnityEngine;
using Debug = HUF.Utils.Debug;

namespace TankMerger
{
    [CreateAssetMenu(fileName = "BossConfig.asset", menuName = "Dorrania/Config/BossConfig")]
    [System.Serializable]
    public class BossConfig : AbstractConfig
    {
        [System.Serializable]
        public struct BossDesc
        {
            public string name;
            public string incomePerSecondRequired;
            public int requiredWavesOfEnemiesDefeated;
            public string health;

            public string rewardMoney;

            public float freezeDuration;
            public Utils.MinMax freezingInterval;
        }

        public int bossfightTime = 20;

        [Header("Main boss thingies")]
        public BossDesc[] bosses;

        public int GetBossesCount()
        {
            return bosses.Length;
        }

        /// <summary>
        /// Past the table, the last requirement is multiplied by five times the number of levels
        /// beyond it. With three bosses (last index 2), level 3 gives five times and level 4 ten
        /// times the last value. A negative level throws.
        /// </summary>
        public HInt GetBossIncomeRequired(int level)
        {
            int lastIndex = bosses.Length - 1;

            if (level > lastIndex)
            {
                int count = level - lastIndex;
                return new HInt(bosses[lastIndex].incomePerSecondRequired) * count * 5;
            }
            else
            {
                return new HInt(bosses[level].incomePerSecondRequired);
            }
        }

        /// <summary>
        /// Past the table, each extra level adds five waves: with three bosses, level 4 needs the
        /// last boss's count plus 10.
        /// </summary>
        public int GetEnemyWavesRequiredForBoss(int level)
        {
            if (level < 0)
                return 0;

            int lastIndex = bosses.Length - 1;

            if (level > lastIndex)
            {
                int add = 5 * (level - lastIndex);

                return bosses[lastIndex].requiredWavesOfEnemiesDefeated + add;
            }
            else
            {
                return bosses[level].requiredWavesOfEnemiesDefeated;
            }
        }

        /// <summary>
        /// Only the upper end is clamped; a negative tier indexes out of range.
        /// </summary>
        public BossDesc GetBossDesc(int tier)
        {
            if (tier >= bosses.Length)
            {
                tier = bosses.Length - 1;
            }

            return bosses[tier];
        }

        public int GetBossfightTime()
        {
            return bossfightTime;
        }

        // ####### Thingies inside the boss fight #######

        [Header("Insults")]
        public float bossInsultDuration = 5;
        public float bossTimeBetweenInsults = 2;

        [Header("Freezing mechanics")]
        public float freezeTutorialDelay = 0.5f;

        public Utils.MinMax tanksAffectedByFreezeShot;

    }
}
