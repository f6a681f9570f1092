/*
 * Config asset with one UnlockableFeature entry per gated game feature; EconomyManager reads each
 * entry's unlockTier and, for the shop, its tutorialLevel.
 */
using HUF.Utils.Configs.API;
using UnityEngine;

namespace TankMerger.Configs
{
    [CreateAssetMenu(fileName = "SuperSushiMergeUnlock.asset", menuName = "Dorrania/Config/SuperSushiMergeUnlockConfig")]
    public class UnlockConfig : AbstractConfig
    {
        [Header("Unlock Rule")]
        public UnlockableFeature moneyShopItem;
        public UnlockableFeature hcShopItem;
        public UnlockableFeature meaningfulProgress;
        public UnlockableFeature shop;
        public UnlockableFeature giftBoxes;
        public UnlockableFeature ufo;
        public UnlockableFeature missions;
        public UnlockableFeature mysteryBox;
        public UnlockableFeature topPanelButtons;
        public UnlockableFeature coinsBag;
        public UnlockableFeature enemies;
    }
}
