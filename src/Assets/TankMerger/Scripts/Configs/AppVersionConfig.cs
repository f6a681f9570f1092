/*
 * Serializable config asset that holds two version strings, a minimum required one and a latest
 * one, and has no logic of its own.
 */
using HUF.Utils.Configs.API;
using UnityEngine;

namespace TankMerger
{
    [CreateAssetMenu(fileName = "AppVersionConfig.asset", menuName = "Dorrania/Config/AppVersionConfig")]
    [System.Serializable]
    public class AppVersionConfig : AbstractConfig
    {
        public string minimumRequiredVersion;
        public string latestVersion;
    }
}
