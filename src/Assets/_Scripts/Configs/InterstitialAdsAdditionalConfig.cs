/*
 * Config asset of switches that decide what counts as a purchase and which game events may show an
 * interstitial ad; the interval between ads is kept in a different config.
 */
using HUF.Utils.Configs.API;
using UnityEngine;

namespace TankMerger
{
    [CreateAssetMenu(fileName = "InterstitialAdConfig.asset", menuName = "Dorrania/Ads/InterstitialAdConfig")]
    public class InterstitialAdConfig : AbstractConfig
    {
        [Header("Interval between interstitials is implemented in InterstitialAdsConfig")]
        [Header("What counts as purchase")]
        public bool watchingAdInShopCountsAsPurchase;
        public bool spendingHcInShopCountsAsPurchase;
        /// <summary>
        /// A plain integer with no range enforced by this class; a new asset starts it at zero.
        /// </summary>
        public int minimumSushiTier;
        [Space(10)]

        [Header("Display interstitial conditions")]
        public bool afterEnteringShop;
        public bool afterLeavingShopWithPurchase;
        public bool whenNewSushiDiscovered;
        public bool whenBonusTimersExpire;
        public bool whenMissionSucessful;
    }
}
