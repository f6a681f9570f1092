/*
 * One code, with soft currency kept as a string that defaults to "0", plus hard currency and
 * tanks.
 */
using System;

namespace TankMerger.Configs
{
    [Serializable]
    public class RedeemableCode
    {
        public string code;
        public string softCurrency = "0";
        public int hardCurrency;
        public TankReward[] tanks = new TankReward[0];
    }
}
