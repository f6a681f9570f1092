/*
 * Serializable snapshot of the player's progress: levels, currencies, per-slot board contents,
 * missions, boss and enemy state, and building levels. The constructor gives a fresh game its
 * starting values.
 */
using System;
using UnityEngine;

using TankMerger.Enemies;

namespace TankMerger
{
    [Serializable]
    public class SaveData
    {
        public int level;
        public int exp;
        public string money = "0";
        public ulong moneyHard = 3;
        public int highestSushiDiscovered;

        public int[] slotTiers;
        public int[] slotBoxType;
        public int[] slotBoxTier;
        public bool[] slotCoinBags;

        public int[] sushiBuyCount;
        public GameController.DelayedItemBox[] delayedBoxes;

        public bool upgradeDoubleIncome;
        public int upgradeBoxesLevel;

        public MissionsManager.Mission[] missions;

        public int customerId;

        public int numberOfCelebrities;
        public bool[] celebritiesUnlocked;

        public BossManager.SaveData bossSaveData;
        public EnemiesSaveData enemiesSaveData;

        public int[] baseBuildingsLevels;

        public SaveData()
        {
            // Each per-slot array gets Reg.MAX_SUSHI_TIERS (100) entries, so slot indexes run from
            // 0 to 99.
            slotTiers = new int[Reg.MAX_SUSHI_TIERS];
            slotBoxType = new int[Reg.MAX_SUSHI_TIERS];
            slotBoxTier = new int[Reg.MAX_SUSHI_TIERS];
            slotCoinBags = new bool[Reg.MAX_SUSHI_TIERS];
            sushiBuyCount = new int[Reg.MAX_SUSHI_TIERS];

            // numberOfCelebrities is still 0 when this runs, so this array starts empty.
            celebritiesUnlocked = new bool[numberOfCelebrities];
            baseBuildingsLevels = new int[Reg.MAX_SUSHI_TIERS];

            for (int i = 0; i < baseBuildingsLevels.Length; i++)
            {
                baseBuildingsLevels[i] = 0;
            }

            for (int i = 0; i < Reg.MAX_SUSHI_TIERS; i++)
            {
                // Tier and box type start at -1 instead of the array default 0, so a new save can
                // tell these slots apart from ones holding tier or type 0.
                slotTiers[i] = -1;
                slotBoxType[i] = -1;
                slotBoxTier[i] = 0;
                slotCoinBags[i] = false;
                sushiBuyCount[i] = 0;
            }
        }
    }
}
