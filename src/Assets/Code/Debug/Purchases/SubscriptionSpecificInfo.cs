/*
 * Holds subscription period and free-trial lengths, in days, separately for Google Play and Apple.
 * Each property picks the value for ApplicationUtil.Platform and returns 0 on any other platform,
 * including the editor. ProductInfo reads these values through SubscriptionPeriod and
 * SubscriptionTrialPeriod.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;

namespace TankMerger.Purchases
{
    [Serializable]
    public class SubscriptionSpecificInfo
    {
        [SerializeField] private int gpPeriodInDays;

        [SerializeField] private int applePeriodInDays;
        
        [SerializeField] private int gpTrialPeriodInDays;
        
        [SerializeField] private int appleTrialPeriodInDays;

        public int PeriodInDays => ApplicationUtil.Platform switch
                                   {
                                       RuntimePlatform.IPhonePlayer => this.applePeriodInDays,
                                       RuntimePlatform.Android      => this.gpPeriodInDays,
                                       _                            => default,
                                   };
        
        public int TrialPeriodInDays => ApplicationUtil.Platform switch
                                   {
                                       RuntimePlatform.IPhonePlayer => this.appleTrialPeriodInDays,
                                       RuntimePlatform.Android      => this.gpTrialPeriodInDays,
                                       _                            => default,
                                   };
    }
}
