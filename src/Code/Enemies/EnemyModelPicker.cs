/*
 * Chooses the enemy prefab for a wave from the model numbers in the wave's enemyModels, or from
 * all prefabs when that list is null or empty.
 */
using UnityEngine;

namespace TankMerger.Enemies
{
    // Picks the enemy prefab for a wave among the models its EnemyGroupDescription allows
    public class EnemyModelPicker
    {
        private readonly Enemy[] prefabs;

        public EnemyModelPicker(Enemy[] prefabs)
        {
            this.prefabs = prefabs;
        }

        public Enemy Pick(int waveNumber)
        {
            var models = EnemiesManager.GetInstance().GetEnemyGroup(waveNumber).enemyModels;
            if (models == null || models.Length == 0)
            {
                return this.prefabs[Random.Range(0, this.prefabs.Length)];
            }

            var model = models[Random.Range(0, models.Length)];
            // Model numbers wrap by modulo, so with 4 prefabs, model 5 gives prefab 1.
            return this.prefabs[model % this.prefabs.Length];
        }
    }
}
