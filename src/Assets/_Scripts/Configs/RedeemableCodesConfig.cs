/*
 * An asset config, created from the editor's create menu, that lists every redeemable code.
 */
using HUF.Utils.Configs.API;
using UnityEngine;

namespace TankMerger.Configs
{
    [CreateAssetMenu(fileName = "RedeemableCodesConfig.asset", menuName = "Dorrania/Config/RedeemableCodesConfig")]
    public class RedeemableCodesConfig : AbstractConfig
    {
        public RedeemableCode[] codes;
    }
}
