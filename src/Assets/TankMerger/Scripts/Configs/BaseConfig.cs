/*
 * Config asset listing named, priced levels for six building kinds, keyed by
 * BaseManager.BuildingType. A private switch picks the array for a type. The two public methods
 * read one entry from that array or report its top level.
 */
using HUF.Utils.Configs.API;
using System;
using UnityEngine;
using UnityEngine.Serialization;
using Debug = HUF.Utils.Debug;

namespace TankMerger
{
    [CreateAssetMenu(fileName = "BaseConfig.asset", menuName = "Dorrania/Config/BaseConfig")]
    [System.Serializable]
    public class BaseConfig : AbstractConfig
    {
        [System.Serializable]
        public class BuildingLevel
        {
            public string name;

            public string price;
        }

        public BuildingLevel[] baseLevels;

        public BuildingLevel[] factoryLevels;

        public BuildingLevel[] labLevels;

        public BuildingLevel[] barracksLevels;

        public BuildingLevel[] radioStationLevels;

        public BuildingLevel[] supportStationLevels;

        /// <summary>
        /// Levels past the end are clamped to the last entry: with five entries, level 7 reads
        /// index 4. A negative level is not clamped and indexes out of range.
        /// </summary>
        public BuildingLevel GetBuildingDescForLevel(BaseManager.BuildingType type, int level)
        {
            var arr = GetBuildingLevels(type);
            var levelIndex = Mathf.Min(level, arr.Length - 1);
            return arr[levelIndex];
        }

        public int GetMaxLevelOfBuilding(BaseManager.BuildingType type)
        {
            // Levels are zero-based, so five entries give a max level of 4.
            return GetBuildingLevels(type).Length - 1;
        }
        private BuildingLevel[] GetBuildingLevels(BaseManager.BuildingType type)
        {
            switch (type)
            {
                case BaseManager.BuildingType.Base: return baseLevels;
                case BaseManager.BuildingType.Factory: return factoryLevels;
                case BaseManager.BuildingType.Lab: return labLevels;
                case BaseManager.BuildingType.Barracks: return barracksLevels;
                case BaseManager.BuildingType.RadioStation: return radioStationLevels;
                case BaseManager.BuildingType.SupportStation: return supportStationLevels;
            }

            // A type outside the six cases yields null, and both public callers then throw when
            // they read Length.
            return default;
        }
    }
}
