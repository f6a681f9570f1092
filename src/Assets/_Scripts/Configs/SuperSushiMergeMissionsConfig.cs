/*
 * Config asset listing famous customers, missions, per-task tier ranges and party-time tuning; the
 * using static directive lets types nested in MissionsManager be named without qualification.
 */
using HUF.Utils.Configs.API;
using System;
using UnityEngine;
using static TankMerger.MissionsManager;

namespace TankMerger
{
    [Serializable]
    [CreateAssetMenu(fileName = "SuperSushiMergeMissionsConfig.asset", menuName = "Dorrania/Config/SuperSushiMergeMissionsConfig")]
    public class SuperSushiMergeMissionsConfig : AbstractConfig
    {
        [Header("Famous Customers")]
        public CustomerDesc[] customers;
        [Header("Missions")]
        public MissionsManager.Mission[] missions;
        [Header("Per-mission configs")]
        public SushiTierRandomRange[] missionsTierRanges;

        [Header("Party time!")]
        public int partyTimeDuration = 120;
        public int partyTimeIncomeMultiplier = 2;
        public int partyStartedHCReward = 5;

        [Serializable]
        public class SushiTierRandomRange
        {
            public Task task;
            public BaseValue baseValue;
            public int min;
            public int max;
        }

        [Serializable]
        public enum BaseValue
        {
            Zero,
            MaxSushi,
            MaxShopSushi
        }
    }
}
