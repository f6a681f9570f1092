/*
 * An asset config holding the enemy prefabs; their indexes are the model numbers used in enemy
 * groups.
 */
using System;
using HUF.Utils.Configs.API;
using UnityEngine;

namespace TankMerger.Enemies
{
    [Serializable]
    [CreateAssetMenu(fileName = "EnemyPrefabsConfig.asset", menuName = "Dorrania/Config/EnemyPrefabsConfig")]
    public class EnemyPrefabsConfig : AbstractConfig
    {
        [Tooltip("Indexed by EnemyGroupDescription.enemyModels")]
        public Enemy[] prefabs;
    }
}
