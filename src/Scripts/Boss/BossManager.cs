/*
 * Runs boss fights: it decides when the next boss becomes available, starts and ends fights, turns
 * tank shots into boss damage, and drives the freeze attack and taunt bubble. Availability comes
 * either from enemy waves beaten or from the highest income per second ever reached, measured
 * against the next boss's requirement. While a fight runs, Update counts down the fight and freeze
 * timers and OnTankShot lowers boss HP. The fight is won when HP reaches zero and lost when time
 * runs out. The index of the last beaten boss is the progress that is saved and loaded, and each
 * fight uses the boss right after it.
 */
using HUF.Utils.Classes;
using System;
using System.Collections.Generic;
using TankMerger.Enemies;
using TMPro;
using UnityEngine;

namespace TankMerger
{
	public class BossManager : MonoBehaviour
	{
		public enum BossFightEndReason { Won, Lost, Aborted }
		public enum BossFightStartReason { Automatic, Button, Forced }

		private static BossManager instance;

		// Events

		public static EventDelegate OnBossFightStarted;
		public static EventDelegate OnBossFightFinished;
		public static EventDelegate OnBossFightCancelled;
		public static EventDelegate OnBossFightWon;
		public static EventDelegate OnBossFightLost;

		public static EventDelegate OnBossHit;
		public static EventDelegate OnBossHitHard;
		public static EventDelegate OnBossHitExtremelyHard;

		// Prefab references

		public BossConfig config;
		public VocabularyConfig vocabularyConfig;

		public BossUIController bossUI;
		public BossController[] bossObjects;
		public GameTableController gameTable;

		public Transform explosionParticlesContainer;

		public ParticleSystem particlesFreezeAttackCharge;
		public ParticleSystem particlesFreezeAttackShoot;
		public ParticleSystem particlesFreezeAttackHitGameField;

		public GameObject insultBubble;
		public TextMeshProUGUI insultText;

		// Internal variables

		private HInt highestIncomePerSecondAchieved = new HInt(0);
		/// <summary>
		/// -1 means no fight is active; otherwise it holds the index of the boss being fought.
		/// </summary>
		private int activeBossIdx = -1;
		/// <summary>
		/// -1 before any boss is beaten, so the next boss is always lastBeatenBoss + 1.
		/// </summary>
		private int lastBeatenBoss = -1;
		/// <summary>
		/// Starts true, so a boss that is already available on the first frame does not start a
		/// fight by itself. Only a change from unavailable to available does.
		/// </summary>
		private bool wasBossAvailableLastFrame = true;

		private float bossFightTimeLeft;
		/// <summary>
		/// The previous frame's time left, used to find the single frame on which the countdown
		/// crosses zero.
		/// </summary>
		private float lastBossFightTimeLeft;

		private HInt bossHP;
		private HInt bossHPMax;

		private BossController currentBossObject = null;
		private BossConfig.BossDesc currentBoss;

		private float insultTimer;

		private float freezingTimer = 0;
		/// <summary>
		/// The previous frame's freeze timer, used to spot when it crosses the 2 second charge
		/// point.
		/// </summary>
		private float freezingTimerLastFrame = 0;

		private bool enemiesEnabled = false;

		public bool debugStartBossfight = false;

		// Must be public for serialization

		[Serializable]
		public class SaveData
		{
			/// <summary>
			/// Stored as a string through HInt.ToString and read back with FromString.
			/// </summary>
			public string highestIncomePerSecondAchieved;
			public int lastBeatenBoss;
		}

		// Methods

		public static BossManager GetInstance()
		{
			return instance;
		}

		private void Awake()
		{
			instance = this;
		}

		private void Start()
		{
			enemiesEnabled = GameController.GetInstance().GetGameplayConfig().enemiesEnabled;

			IncomeManager.onTankShot += OnTankShot;
		}

		private void Update()
		{
			var curIncomePerSecond = GameController.GetInstance().GetMoneyPerSecond(false);
			if (highestIncomePerSecondAchieved < curIncomePerSecond)
			{
				highestIncomePerSecondAchieved = curIncomePerSecond;
			}

			int bossIsNext = lastBeatenBoss + 1;

			// The fight clock and the freeze attack wait until the boss has finished appearing.
			if (IsBossFightActive() && !currentBossObject.IsAnimatingAppearance())
			{
				bossFightTimeLeft -= Time.deltaTime;

				// Checking the previous value makes the loss fire only on the frame the timer
				// crosses zero.
				if (bossFightTimeLeft <= 0.0f && lastBossFightTimeLeft > 0.0f)
				{
					bossFightTimeLeft = 0.0f;
					StopBossFight(BossFightEndReason.Lost);
				}

				freezingTimer -= Time.deltaTime;

				// Charging
				var chargingAnimDuration = 2.0f;
				// The charge effect starts once, on the frame the timer drops below 2 seconds, so
				// it covers the last 2 seconds before the shot.
				if (freezingTimer < chargingAnimDuration && freezingTimerLastFrame >= chargingAnimDuration)
				{
					ParticlesManager.ShowParticle(particlesFreezeAttackCharge, currentBossObject.mainCannonPosition.position);
				}
				// Shoot
				if (freezingTimer <= 0.0f)
				{
					ParticlesManager.ShowParticle(particlesFreezeAttackShoot, currentBossObject.mainCannonPosition.position);
					ParticlesManager.ShowParticle(particlesFreezeAttackHitGameField, gameTable.transform.position);
					ParticlesManager.HideParticle(particlesFreezeAttackCharge);

					GameController.GetInstance().ShakeGameWorld(80, 0.5f, true);
					
					var availableTanks = new List<MergeItem>();
					foreach (var unit in SlotsManager.GetInstance().GetMergeItems())
					{
						if (!unit.IsFrozen())
						{
							availableTanks.Add(unit);
						}
					}

					var frozenTanks = new List<MergeItem>();
					var howMany = config.tanksAffectedByFreezeShot.GetRandomInt(true);
					// Capping at the number of unfrozen tanks keeps the distinct-pick loop below
					// from running forever. If the config gives 4 and only 3 tanks are unfrozen,
					// all 3 freeze.
					howMany = Mathf.Min(howMany, availableTanks.Count);
					for (int i = 0; i < howMany; i++)
					{
						MergeItem tank = null;
						// Draws again until it gets a tank not yet picked for this shot.
						do
						{
							tank = availableTanks.GetRandomElement();
						} while (frozenTanks.IndexOf(tank) != -1);
						frozenTanks.Add(tank);
						tank.SetFrozen(currentBoss.freezeDuration);
					}

					freezingTimer = currentBoss.freezingInterval.GetRandom();
				}

				freezingTimerLastFrame = freezingTimer;
			}
			else
			{
				UpdateProgressForNextBoss(bossIsNext);
			}

			lastBossFightTimeLeft = bossFightTimeLeft;

			// Has another boss become available?
			if (!PopupsManager.GetInstance().IsAnyPopupVisible() && !AreAllBossesBeaten())
			{
				var bossIsNowAvailable = IsBossAvailableNow();
				if(bossIsNowAvailable && !wasBossAvailableLastFrame)
				{
					StartBossFight(BossFightStartReason.Automatic);
				}
				wasBossAvailableLastFrame = bossIsNowAvailable;
			}

			UpdateInsultGenerator();

			if (debugStartBossfight)
			{
				debugStartBossfight = false;
				// Debug path: resets progress and forces boss 0 without the availability check.
				lastBeatenBoss = -1;
				StartBossFight(BossFightStartReason.Forced);
			}
		}

		private void UpdateProgressForNextBoss(int nextBoss)
		{
			if (enemiesEnabled)
			{
				bossUI.SetNextBossProgress(nextBoss,
						EnemiesManager.GetInstance().GetNumberOfWavesBeaten(),
						config.GetEnemyWavesRequiredForBoss(nextBoss));
			}
			else
			{
				// In income mode the bar gets the progress toward the next boss and toward the
				// boss after it.
				var progressToBoss = GetProgressTowardsBoss(lastBeatenBoss + 1);
				bossUI.SetNextBossProgress(nextBoss,
						progressToBoss,
						GetProgressTowardsBoss(nextBoss + 1));
			}
		}

		public bool IsBossAvailableNow()
		{
			if(enemiesEnabled)
			{
				return IsBossAvailableNowEnemiesImpl();
			}

			// Income mode: the next boss is available when the highest income reached meets its
			// requirement.
			return GetProgressTowardsBoss(lastBeatenBoss + 1) >= 1.0f;
		}

		private bool IsBossAvailableNowEnemiesImpl()
		{
			int bossIsNext = lastBeatenBoss + 1;
			int enemyWavesRequired = config.GetEnemyWavesRequiredForBoss(bossIsNext);
			return EnemiesManager.GetInstance().GetNumberOfWavesBeaten() >= enemyWavesRequired;
		}

		public int GetEnemyWavesRequiredForBoss(int bossIdx)
		{
			return config.GetEnemyWavesRequiredForBoss(bossIdx);
		}

		public BossConfig GetBossConfig()
		{
			return config;
		}

		public SaveData GetSaveData()
		{
			return new SaveData()
			{
				highestIncomePerSecondAchieved = highestIncomePerSecondAchieved.ToString(),
				lastBeatenBoss = lastBeatenBoss,
			};
		}

		public void LoadSaveData(SaveData data)
		{
			// An empty stored value leaves the current best income unchanged, while lastBeatenBoss
			// is always overwritten.
			if (!string.IsNullOrEmpty(data.highestIncomePerSecondAchieved))
			{
				highestIncomePerSecondAchieved.FromString(data.highestIncomePerSecondAchieved);
			}
			lastBeatenBoss = data.lastBeatenBoss;
		}

		public void StartBossFightByButton()
		{
			StartBossFight(BossFightStartReason.Button);
		}

		public void StartBossFight(BossFightStartReason reason)
		{
			// Forced starts skip both the availability check here and the analytics event below.
			if (reason != BossFightStartReason.Forced && !CanBossFightBeActivated())
			{
				return;
			}

			TutorialManager.GetInstance().HideAllHints();

			activeBossIdx = lastBeatenBoss + 1;

			currentBoss = config.GetBossDesc(activeBossIdx);

			bossHP = new HInt(currentBoss.health);
			bossHPMax = bossHP;

			// Boss objects are reused in a cycle: with 3 objects, boss 4 uses object 1.
			currentBossObject = bossObjects[activeBossIdx % bossObjects.Length];
			currentBossObject.SetActivated(true, 2.0f, false);
			gameTable.SetBossMode(true, 2.0f);

			// Pauses the game timers for the length of the fight; StopBossFight resumes them.
			GameController.GetInstance().SetAllTimersPaused(true);

			bossFightTimeLeft = config.GetBossfightTime();

			freezingTimer = currentBoss.freezingInterval.GetRandom();

			StartThrowingInsults();

			EventExtensions.Fire(OnBossFightStarted);

			if (reason != BossFightStartReason.Forced)
			{
				AnalyticsManager.LogBossFightStartEvent(reason);
			}
		}

		public void StopBossFightByButton()
		{
			StopBossFight(BossFightEndReason.Aborted);
		}

		public void StopBossFight(BossFightEndReason reason)
		{
			if (IsBossFightActive())
			{
				AnalyticsManager.LogEndBossFightEvent(reason);

				var won = reason == BossFightEndReason.Won;
				// A win plays a 5.5 second defeat exit; a loss or an abort plays a 2 second
				// retreat.
				float animationDuration = won ? 5.5f : 2.0f;

				gameTable.SetBossMode(false, animationDuration);
				currentBossObject.SetActivated(false, animationDuration, won);

				if (won)
				{
					OnBossFightWon.Invoke();
				}
				else if (reason == BossFightEndReason.Lost)
				{
					OnBossFightLost.Invoke();
				}
				else if (reason == BossFightEndReason.Aborted)
				{
					OnBossFightCancelled.Invoke();
				}

				// Clearing the index is what makes IsBossFightActive false. For a win, the caller
				// has already advanced lastBeatenBoss.
				activeBossIdx = -1;

				lastBossFightTimeLeft = 0;
				bossFightTimeLeft = 0;

				GameController.GetInstance().SetAllTimersPaused(false);
				EventExtensions.Fire(OnBossFightFinished);

				StopThrowingInsults();

				ParticlesManager.HideParticle(particlesFreezeAttackShoot);
				ParticlesManager.HideParticle(particlesFreezeAttackHitGameField);
				ParticlesManager.HideParticle(particlesFreezeAttackCharge);
			}
		}

		public bool IsBossFightActive()
		{
			return activeBossIdx != -1;
		}

		public bool IsBossOnBoard()
		{
			// Also true while the boss object is still tweening in or out after the fight has
			// ended.
			return activeBossIdx != -1 || (currentBossObject != null && currentBossObject.IsAnimatingOnScene());
		}

		public bool AreAllBossesBeaten()
		{
			// With 5 bosses, all are beaten once lastBeatenBoss reaches 4.
			return lastBeatenBoss >= config.bosses.Length - 1;
		}

		public bool CanBossFightBeActivated()
		{
			var isRetreating = (currentBossObject != null && currentBossObject.IsAnimatingRetreat());
			// A new fight also waits for the previous boss's exit to finish.
			return IsBossAvailableNow() && !IsBossFightActive() && !isRetreating;
		}

		public string GetBossName()
		{
			return currentBoss.name;
		}

		public HInt GetBossHP()
		{
			return bossHP;
		}

		public HInt GetBossHPMax()
		{
			return bossHPMax;
		}

		public float GetBossfightTimeLeft()
		{
			return bossFightTimeLeft;
		}

		public HInt GetDamageForTankTier(int tier)
		{
			return EconomyManager.GetInstance().GetSushiValuePerSecond(tier);
		}

		private void StartThrowingInsults()
		{
			insultTimer = 0.1f;
		}

		private void StopThrowingInsults()
		{
			insultTimer = 0.0f;
		}

		public int GetActiveBossIdx()
		{
			return activeBossIdx;
		}

		public HInt GetCurrentBossReward()
		{
			return (HInt)currentBoss.rewardMoney;
		}

		private void UpdateInsultGenerator()
		{
			// The timer keeps running after a fight ends while the bubble is visible, so a bubble
			// left open still gets hidden.
			if ((IsBossFightActive() && !currentBossObject.IsAnimatingAppearance()) || insultBubble.activeSelf)
				insultTimer -= Time.deltaTime;

			if (insultTimer <= 0.0f)
			{
				TweenManager.GetInstance().RemoveTweensFromTransform(insultBubble.transform, false);

				// The bubble alternates between two phases. A visible bubble shrinks away over
				// 0.25 seconds and the next insult waits bossTimeBetweenInsults. Otherwise, during
				// a fight, a random insult pops in and stays for bossInsultDuration.
				if (insultBubble.activeSelf)
				{
					TweenManager.GetInstance().AddTween(insultBubble.transform,
														Tween.Type.Scale,
														Vector3.one, Vector3.zero,
														0.25f,
														Tween.InterpolationType.Smooth,
														Tween.RepeatMode.Once,
														0.0f,
														OnInsultHidden);

					insultTimer = config.bossTimeBetweenInsults;
				}
				else if (IsBossFightActive())
				{
					TweenManager.GetInstance().AddTween(insultBubble.transform,
														Tween.Type.Scale,
														Vector3.zero, Vector3.one,
														1.0f,
														Tween.InterpolationType.Elastic,
														Tween.RepeatMode.Once,
														0.0f,
														OnInsultShown);

					insultText.text = vocabularyConfig.bossInsults[UnityEngine.Random.Range(0, vocabularyConfig.bossInsults.Length)].ToUpper();
					insultBubble.SetActive(true);
					insultTimer = config.bossInsultDuration;
				}
			}

		}

		public void PlayExplosionParticles()
		{
			// Includes inactive children. Toggling each object and stopping it before playing
			// restarts every system from the beginning.
			var particles = explosionParticlesContainer.GetComponentsInChildren<ParticleSystem>(true);

			for (int i = 0; i < particles.Length; i++)
			{
				particles[i].gameObject.SetActive(false);
				particles[i].Stop();
				particles[i].gameObject.SetActive(true);
				particles[i].Play();
			}
		}

		private void OnInsultShown(Tween tween)
		{
		}

		private void OnInsultHidden(Tween tween)
		{
			insultBubble.SetActive(false);
		}

		private void OnTankShot(MergeItem tank, IncomeManager.ShotType shotType)
		{
			// Shots are ignored outside a fight, once HP has reached zero, and while the boss is
			// still appearing.
			if (!IsBossFightActive() || bossHP <= 0 || currentBossObject.IsAnimatingAppearance())
				return;

			var damage = CalculateTankDamage(tank, shotType);
			if (damage > 0)
			{
				bossHP -= damage;
				bossUI.PlayHPBarFlash();
				currentBossObject.AnimateDamage();

				// A hit that brings HP to zero or below wins the fight. Otherwise, a hit above 1%
				// of the boss's full health raises the extremely-hard event; for 1,000,000 health
				// that means above 10,000.
				if (bossHP <= 0)
				{
					// Recorded before StopBossFight so the win already counts toward the next
					// boss.
					lastBeatenBoss = activeBossIdx;
					StopBossFight(BossFightEndReason.Won);
				}
				else if (damage > new HInt(currentBoss.health) * 0.01f)
				{
					OnBossHitExtremelyHard.Invoke();
				}
			}
		}

		private HInt CalculateTankDamage(MergeItem tank, IncomeManager.ShotType shotType)
		{
			// Base damage is the per-second value of the tank's tier. Automatic shots scale it by
			// the per-second multiplier and damaging manual shots by the manual multiplier. Every
			// other shot type deals 0, which OnTankShot ignores.
			var damage = GetDamageForTankTier(tank.GetTier());

			if (shotType == IncomeManager.ShotType.Automatic)
			{
				damage *= IncomeManager.GetInstance().GetPerSecMultiplier();
				OnBossHit.Invoke();
			}
			else if (shotType == IncomeManager.ShotType.ManualWithDamage)
			{
				damage *= EconomyManager.GetInstance().GetManualIncomeGenerationMultiplier();
				OnBossHitHard.Invoke();
			}
			else
			{
				damage = 0;
			}

			return damage;
		}

		public void AddRewardMoneyForCurrentBoss(float fraction)
		{
			// Pays the given fraction of the current boss reward; 0.5 pays half.
			GameController.GetInstance().AddMoney(new HInt(currentBoss.rewardMoney) * fraction);
		}

		public int GetBossesDefeated()
		{
			// Gives 0 before any win, since lastBeatenBoss starts at -1.
			return lastBeatenBoss + 1;
		}

		public bool IsAnimatingDefeat()
		{
			return currentBossObject != null && currentBossObject.IsAnimatingDefeat();
		}

		private float GetProgressTowardsBoss(int bossIdx)
		{
			// Index -1, the boss before the first, counts as fully reached.
			if(bossIdx < 0)
			{
				return 1.0f;
			}

			HInt incomeRequired = config.GetBossIncomeRequired(bossIdx);
			return HInt.GetPercentage(highestIncomePerSecondAchieved, incomeRequired, 0.05f);
		}

		public bool IsAnimating()
		{
			return currentBossObject != null && currentBossObject.IsAnimatingOnScene();
		}
	}
}
