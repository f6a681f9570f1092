/*
 * Redeems a typed code at most once. It rejects codes that already have a used-marker in
 * PlayerPrefs, then finds the first exact, case-sensitive match in the config. It grants that
 * entry's soft currency, hard currency and tanks, then writes the marker, and it returns true only
 * when a new code matched.
 */
using System;
using TankMerger.Configs;
using UnityEngine;

namespace TankMerger
{
    public static class CodeRedeemer
    {
        /// <summary>
        /// The key is formatted with the code text, so code ABC becomes the key code_ABC_used.
        /// </summary>
        static readonly string PREFS_CODE_USED = "code_{0}_used";

        public static bool RedeemCode(string codeString, RedeemableCodesConfig config)
        {
            if (IsCodeUsedAlready(codeString))
            {
                return false;
            }

            var reward = FindReward(codeString, config);

            if (reward != null)
            {
                AwardPlayerForCode(reward);
                return true;
            }

            return false;
        }

        private static bool IsCodeUsedAlready(string codeString)
        {
            return PlayerPrefs.HasKey(string.Format(PREFS_CODE_USED, codeString));
        }

        private static void AwardPlayerForCode(RedeemableCode reward)
        {
            GameController.GetInstance().AddMoney(new HInt(reward.softCurrency));

            GameController.GetInstance().AddMoneyHard(reward.hardCurrency);

            AwardTanks(reward.tanks);

            // The marker is written last, after all grants, and uses the config's code, which
            // equals the matched input.
            MarkCodeUsed(reward.code);
        }

        private static void AwardTanks(TankReward[] awardedTanks)
        {
            foreach (var tankReward in awardedTanks)
            {
                // Each tank becomes a queued shop box of its tier, and an amount of 0 or less
                // queues none.
                for (int i = 0; i < tankReward.amount; i++)
                {
                    GameController.GetInstance().AddQueuedItemBox(tankReward.tier, ItemBox.Type.FromShop);
                }
            }
        }

        private static void MarkCodeUsed(string rewardCode)
        {
            PlayerPrefs.SetInt(string.Format(PREFS_CODE_USED, rewardCode), 1);
        }

        private static RedeemableCode FindReward(string codeString, RedeemableCodesConfig config)
        {
            foreach (var entry in config.codes)
            {
                if (entry.code == codeString)
                {
                    return entry;
                }
            }

            return null;
        }
    }
}
