/*
 * Runs the regular-enemy fight loop. Update starts a fight whenever CanStartFight allows it: the
 * next wave comes from WavesProgression and an Enemy prefab is instantiated. Tank shots from
 * IncomeManager.onTankShot lower the enemy's HP. When HP reaches zero, FinishFightWithEnemy pays
 * the reward, kills the enemy, advances progression and cleans up. An active boss fight cancels
 * the fight without a reward. Two flags control the timing: isFightStarted covers the fight
 * itself, and canSpawnNextEnemy stays false from the start of a fight until killAnimationTime
 * after cleanup.
 */
using System.Collections;
using System.Collections.Generic;

namespace TankMerger.Enemies
{
    using HUF.Utils.Configs.API;
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.UI;

    public class EnemiesManager : MonoBehaviour
    {
        [SerializeField]
        private Transform enemiesParent = default;

        [SerializeField]
        private Transform explosionsPositionsParent = default;

        [SerializeField]
        private Transform explosionParticlesContainer;

        [SerializeField]
        private Transform spawnEnemyParticlesContainer;

        [SerializeField]
        private HpBarController hpBar = default;

        [SerializeField]
        private EnemiesConfig config = default;

        [SerializeField]
        private EnemyPrefabsConfig prefabs = default;

        [SerializeField]
        private EnemiesDefeatedIndicator enemiesDefeatedIndicator;

        [Header("Enemy Positions")]
        public Transform initialPosition = default;

        public Transform inFightPosition = default;
        public Transform retreatPosition = default;
        public Transform destroyPosition = default;
        public Transform spawnCoinsPosition = default;

        [Header("Animations Configuration")]
        public float introAnimationTime = default;

        public float introAnimationDelay = default;
        public float killAnimationTime = default;
        public float killAnimationDelay = default;
        public float retreatAnimationTime = default;
        public float retreatAnimationDelay = default;

        /// <summary>
        /// Set in Awake, so GetInstance returns null before this component has awakened.
        /// </summary>
        private static EnemiesManager instance;

        private EnemyData currentEnemyStats;
        private bool isFightStarted = false;

        private Enemy enemyController;
        private EnemyModelPicker modelPicker;

        private WavesProgression progression;

        private void Awake()
        {
            instance = this;
            // The inspector-assigned config and prefabs are replaced by the ones registered in
            // HConfigs.
            config = HConfigs.GetConfig<EnemiesConfig>();
            prefabs = HConfigs.GetConfig<EnemyPrefabsConfig>();
            // Needs the config assigned above, since progression is built from its enemies array.
            progression = new WavesProgression(config.enemies);
            modelPicker = new EnemyModelPicker(prefabs.prefabs);
        }

        private void Start()
        {
            if (GameController.GetInstance().GetGameplayConfig().enemiesEnabled)
            {
                IncomeManager.onTankShot += OnTankShot;
            }
            else
            {
                // Disabling the component stops Update, so no fight ever starts; the shot handler
                // is also not subscribed.
                enabled = false;
                enemiesDefeatedIndicator.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// False from the start of a fight until killAnimationTime after FightCleanup, which spaces
        /// out enemy spawns.
        /// </summary>
        private bool canSpawnNextEnemy = true;

        private void Update()
        {
            if (this.CanStartFight())
            {
                StartFightWithEnemy();
            }

            // The cancel is checked after the start, so a boss fight that is already active
            // removes the enemy in the same frame.
            if (isFightStarted && BossManager.GetInstance().IsBossFightActive())
            {
                CancelFightWithEnemy();
            }

            if (BossManager.GetInstance().IsBossOnBoard())
            {
                if (hpBar.gameObject.activeSelf)
                {
                    hpBar.HideBar();
                }
            }

            // The enemy counter is shown only while no boss is available and no boss defeat
            // animation is playing.
            bool isEligibleForEnemiesUi = !BossManager.GetInstance().IsBossAvailableNow() &&
                                          !BossManager.GetInstance().IsAnimatingDefeat();
            enemiesDefeatedIndicator.gameObject.SetActive(isEligibleForEnemiesUi);
        }

        /// <summary>
        /// All five conditions must hold. isFightStarted and canSpawnNextEnemy are set in
        /// StartFightWithEnemy, so a fight cannot start twice.
        /// </summary>
        private bool CanStartFight()
        {
            return this.EnemiesAreUnlocked() &&
                   !this.IsFightStarted() &&
                   !PopupsManager.GetInstance().IsAnyPopupVisible() &&
                   !this.AnyAnimationIsOngoing() &&
                   !BossManager.GetInstance().IsBossOnBoard();
        }

        public static EnemiesManager GetInstance()
        {
            return instance;
        }

        /// <summary>
        /// Shots are ignored while enemies are locked, between fights, or during an animation.
        /// </summary>
        private void OnTankShot(MergeItem item, IncomeManager.ShotType shotType)
        {
            if (!EnemiesAreUnlocked())
            {
                return;
            }

            if (!IsFightStarted())
            {
                return;
            }

            if (AnyAnimationIsOngoing())
            {
                return;
            }

            // Every accepted shot gets the explosion and shake effect; only some shot types also
            // do damage.
            enemyController.SpawnExplosion();
            ShakeManager.Shake(enemyController.transform, 10f, 0.2f, true, true);

            if (ShotDealsDamage(shotType))
            {
                DealDamageToEnemy(item);
            }
        }

        private static bool ShotDealsDamage(IncomeManager.ShotType shotType)
        {
            return shotType == IncomeManager.ShotType.Automatic || shotType == IncomeManager.ShotType.ManualWithDamage;
        }

        /// <summary>
        /// Example: 1000 HP and 300 damage per shot leave 700, 400 and 100, and the fourth shot
        /// reaches -200, which ends the fight. The bar is updated before the check, so it shows the
        /// final value.
        /// </summary>
        private void DealDamageToEnemy(MergeItem item)
        {
            var dealtDamage = CalculateTankDamage(item);
            currentEnemyStats.currentHp -= dealtDamage;
            hpBar.UpdateBar(currentEnemyStats);

            if (currentEnemyStats.currentHp <= 0)
            {
                FinishFightWithEnemy();
            }
        }

        /// <summary>
        /// Unity's == null is also true for a destroyed object, so once Kill or MoveOut has
        /// destroyed the enemy, only canSpawnNextEnemy decides here.
        /// </summary>
        private bool AnyAnimationIsOngoing()
        {
            if (enemyController == null)
            {
                return !canSpawnNextEnemy;
            }

            return !this.canSpawnNextEnemy &&
                   (enemyController.IntroAnimationOngoing() ||
                    enemyController.RetreatAnimationOngoing() ||
                    enemyController.KillAnimationOngoing());
        }
        
        public bool EnemiesAreUnlocked()
        {
            // Enemies unlock once the highest discovered item reaches the economy's unlock tier.
            return GameController.GetInstance().GetHighestItemDiscovered() >= this.GetEnemiesUnlockLevel();
        }

        private int GetEnemiesUnlockLevel()
        {
            return EconomyManager.GetInstance().GetEnemiesUnlockTier();
        }

        private void StartFightWithEnemy()
        {
            // Has to run before the two reads below, so the stats and wave number belong to the
            // new fight.
            progression.StartNextFight();

            currentEnemyStats = progression.GetEnemyStats();
            var enemyPrefab = modelPicker.Pick(progression.GetCurrentWaveNumber());
            this.enemyController = Instantiate(enemyPrefab, enemiesParent);
            // Both flags are set right away, so CanStartFight returns false on the next frame.
            isFightStarted = true;
            canSpawnNextEnemy = false;

            UpdateEnemiesDefeatedUi();
            StartCoroutine(this.ShowEnemy());
        }

        private void UpdateEnemiesDefeatedUi()
        {
            var enemiesRequiredForNextBoss = progression.GetEnemiesRequiredForNextBoss();
            var enemiesDefeatedSinceLastBoss = progression.GetEnemiesDefeatedSinceLastBoss();
            this.enemiesDefeatedIndicator.SetEnemiesDefeated(enemiesDefeatedSinceLastBoss,
                                                             enemiesRequiredForNextBoss);
        }

        /// <summary>
        /// enemyWaveNumber is used as a direct index into config.enemies, so it must be in range.
        /// </summary>
        public EnemyGroupDescription GetEnemyGroup(int enemyWaveNumber)
        {
            return config.enemies[enemyWaveNumber];
        }

        private IEnumerator ShowEnemy()
        {
            // Waits one frame so that the new Enemy's Start has run before MoveIn.
            yield return null;

            enemyController.MoveIn(OnMoveInFinished);
        }

        /// <summary>
        /// The tween argument is not used; Enemy.MoveIn passes null.
        /// </summary>
        private void OnMoveInFinished(Tween tween)
        {
            hpBar.Show();
        }

        private void FinishFightWithEnemy()
        {
            // The reward is paid before FightCleanup because it reads currentEnemyStats, which
            // cleanup sets to null.
            AwardRewardForDestroyingEnemy();
            enemyController.Kill();
            // The enemy is marked defeated before the UI refresh, so the counter includes this
            // kill.
            progression.MarkEnemyDefeated();

            UpdateEnemiesDefeatedUi();
            FightCleanup();
        }

        private IEnumerator AllowToSpawnNextEnemyWithDelay()
        {
            yield return new WaitForSeconds(this.killAnimationTime);
            canSpawnNextEnemy = true;
        }

        /// <summary>
        /// A cancelled fight gives no reward and does not advance progression.
        /// </summary>
        private void CancelFightWithEnemy()
        {
            enemyController.MoveOut();
            FightCleanup();
        }

        /// <summary>
        /// Shared by both a finished and a cancelled fight. Clearing isFightStarted lets the next
        /// fight start once the delay coroutine sets canSpawnNextEnemy.
        /// </summary>
        private void FightCleanup()
        {
            isFightStarted = false;
            currentEnemyStats = null;

            this.hpBar.HideBar();
            StartCoroutine(this.AllowToSpawnNextEnemyWithDelay());
        }

        private bool IntroAnimationIsOngoing()
        {
            return enemyController != null && enemyController.IntroAnimationOngoing();
        }

        private bool RetreatAnimationIsOngoing()
        {
            return enemyController != null && enemyController.RetreatAnimationOngoing();
        }

        private void AwardRewardForDestroyingEnemy()
        {
            // Example: maxHp 1000 and an income multiplier of 2 give 2000, added as delayed income
            // after killAnimationTime.
            var reward = currentEnemyStats.maxHp;

            var multiplier = GameController.GetInstance().GetIncomeMultipliers();
            reward *= multiplier;
            GameController.GetInstance().AddDelayedIncome(reward, this.killAnimationTime);
            GameController.GetInstance().SpawnFloatingMoneyText(reward.Repr(), spawnCoinsPosition.transform.position, killAnimationTime);
        }

        private HInt CalculateTankDamage(MergeItem item)
        {
            // Damage per shot equals the tier's sushi value per second, whatever the shot type.
            return EconomyManager.GetInstance().GetSushiValuePerSecond(item.GetTier());
        }

        private bool IsFightStarted()
        {
            return isFightStarted;
        }

        /// <summary>
        /// GetComponentsInChildren also returns the parent's own Transform, so the parent's
        /// position is one of the candidates.
        /// </summary>
        public Transform[] GetExplosionPositions() { return explosionsPositionsParent.GetComponentsInChildren<Transform>(); }

        public int GetEnemiesBeatenInCurrentWave()
        {
            return progression.GetEnemiesDefeated();
        }

        public int GetNumberOfWavesBeaten()
        {
            return progression.GetNumberOfWavesBeaten();
        }

        public EnemiesSaveData GetEnemiesSaveData()
        {
            return progression.GetSaveData();
        }

        public void LoadSaveData(EnemiesSaveData saveData)
        {
            progression.SetProgress(saveData);
        }

        public void PlayExplosionParticles()
        {
            // Passing true also finds particle systems on inactive children.
            PlayParticles(explosionParticlesContainer.GetComponentsInChildren<ParticleSystem>(true));
        }

        private static void PlayParticles(ParticleSystem[] particles)
        {
            // Turning each system off and on and then stopping and playing it restarts it from the
            // beginning, even if it is still playing.
            for (var i = 0; i < particles.Length; i++)
            {
                particles[i].gameObject.SetActive(false);
                particles[i].Stop();
                particles[i].gameObject.SetActive(true);
                particles[i].Play();
            }
        }

        public void PlaySpawnEnemyParticles() { PlayParticles(spawnEnemyParticlesContainer.GetComponentsInChildren<ParticleSystem>(true));
        }
    }
}
