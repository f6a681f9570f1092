/*
 * A number of tanks of one tier.
 */
using System;

namespace TankMerger.Configs
{
    [Serializable]
    public class TankReward
    {
        public int tier;
        public int amount;
    }
}
