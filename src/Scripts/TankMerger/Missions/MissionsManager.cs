using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using TMPro;
using HUF.Utils.Configs.API;

namespace TankMerger
{

	/// <summary>
	/// Singleton that owns the current mission set, the party timer and the unlocked-customer
	/// flags; other code reaches it through GetInstance.
	/// </summary>
	public class MissionsManager : MonoBehaviour
	{
		private static MissionsManager instance;

		#region CONSTS

		public const int MAX_MISSIONS = 3;
		
		public const string PREFS_KEY_MISSION_ATTEMPT = "missions_manager_mission_attempt";
		public const string PREFS_KEY_NEW_MISSIONS = "mission_manager_new_missions";

		#endregion

		public SuperSushiMergeMissionsConfig config;
		private bool brandNewMissionsAvailable = true;

		public CustomerImagesConfig customersImagesConfig;

		public TaskIcon[] taskIcons;

		[Tooltip("Main Missions button")]
		public GameObject buttonShowMissions;
		public Transform buttonShowMissionsCenter;
		public GameObject iconNewMissions;
		
		public GameObject[] iconsMissionsCompleted;
		
		public Animation animationMissionsCompleted;
		public string animationMissionsCompletedClipName;

		public GameObject partyTimeTimerObject;
		public TextMeshProUGUI partyTimeTimerText;

		public Image imageMissionsDifficulty;
		public Sprite[] spritesMissionsDifficulty;

		#region CUSTOMER CONTROL

		// Object with mission's avatar inside
		public GameObject clientGameObject;

		// These are images of a (single) arbitrarily selected customer. The images are swapped to clients of current mission.
		public Image imageClientBody;
		public Image imageClientEyes;
		public Image imageClientMouth;

		#endregion

		private Mission[] currentMissions;
		private int currentCustomerId;
		private CustomerDesc currentCustomer;

		private CountdownTimer timerPartyTime;

		private bool[] unlockedCustomers;

		private int lastMissionsCompletedCount;
		private CustomerRarity currentRarity;

		#region DEBUG

		public bool debugResetMissions;
		public bool debugLogMissions;
		public bool debugCompleteMissions;

		#endregion

		// <!>
		// This needs to be a variable, not a constant, just in case we'll need to disable this feature in future updates.
		private bool useCustomerMissions = false;

		public static MissionsManager GetInstance()
		{
			return instance;
		}

		private void Awake()
		{
			// The last instance to run Awake becomes the singleton; GetInstance returns null
			// before any Awake has run.
			instance = this;
			this.config = HConfigs.GetConfig<SuperSushiMergeMissionsConfig>();
			// One flag per configured customer, indexed by customer id; SetUnlockedCelebrities can
			// later replace this array with one of another length.
			this.unlockedCustomers = new bool[this.config.customers.Length];
		}

		private void Start()
        {
			timerPartyTime = GetComponentInChildren<CountdownTimer>(true);
		}

		private void Update()
		{
			bool moduleUnlocked = IsMissionsFeatureUnlocked();
			if (moduleUnlocked)
			{
				// HasMissions is false when the array is null or any slot is empty, so after
				// ClearMissions a fresh set is generated on the next unlocked frame.
				if (!HasMissions())
				{
					GenerateNewMissions();
				}

				imageMissionsDifficulty.overrideSprite = GetCurrentDifficultySprite();
			}

			buttonShowMissions.SetActive(moduleUnlocked);

			bool areAllMissionsCompleted = AreAllMissionsCompleted();

			// New icon shows up when a new mission set is being taunted
			bool isNewMissionAvailable = PlayerPrefs.GetInt(PREFS_KEY_NEW_MISSIONS, 0) == 1;
			iconNewMissions.SetActive(isNewMissionAvailable);

			// Icon shows up when all missions completed
			// Second icon of the missions completed is a subject of the animation - and the animation also needs 'all missions completed' condition to be updated
			for (int i = 1; i < iconsMissionsCompleted.Length; ++i)
			{
				iconsMissionsCompleted[i].SetActive(areAllMissionsCompleted);
			}

			// Play or Stop only when the playing state disagrees with the condition, so the
			// animation is not restarted every frame.
			if (animationMissionsCompleted.isPlaying != areAllMissionsCompleted)
			{
				if (areAllMissionsCompleted)
				{
					animationMissionsCompleted.Play();
				}
				else
				{
					animationMissionsCompleted.Stop();
					// Clip time and difficulty image scale are reset so the next Play begins from
					// the first frame and the image is left at normal size.
					animationMissionsCompleted[animationMissionsCompletedClipName].time = 0;
					imageMissionsDifficulty.transform.localScale = Vector3.one;
				}
			}

			// Hidden first, then shown only for a recent completion when neither the all-done icon
			// nor the new-set icon is visible.
			iconsMissionsCompleted[0].SetActive(false);
			if (WasAMissionCompletedLately())
			{
				// Yellow deal symbol is shown only when another symbol helping player maximize his income isn't shown
				iconsMissionsCompleted[0].SetActive(!areAllMissionsCompleted && !isNewMissionAvailable);
			}

			// Mission Party time timer
			bool isParty = !moduleUnlocked && IsPartyActive() && !BossManager.GetInstance().IsBossOnBoard();
			this.partyTimeTimerObject.SetActive(isParty);
			if (isParty)
			{
				this.partyTimeTimerText.text = this.timerPartyTime.GetFormattedTime();
			}

			#region DEBUG

			if (this.debugResetMissions)
			{
				this.debugResetMissions = false;
				this.GenerateNewMissions();
				Debug.Log("New mission set generated!");
				this.debugLogMissions = true;
			}

			if (this.debugLogMissions)
			{
				this.debugLogMissions = false;
				string debugMissionsString = "Missions:";
				for (int i = 0; i < currentMissions.Length; ++i)
				{
					debugMissionsString += "\n\nMission " + (i + 1) + ":\n";
					debugMissionsString += currentMissions[i].name + "  |  " + HUF.Utils.Mathf.Repr(currentMissions[i].currentAmount) + " / " + HUF.Utils.Mathf.Repr(currentMissions[i].amountNeeded);
					debugMissionsString += "  |  skip_cost = " + this.GetMissionHCPrice(currentMissions[i]);
					if (IsMissionCompleted(currentMissions[i]))
					{
						debugMissionsString += " ~~DONE!~~";
					}
				}
				Debug.Log(debugMissionsString + "\n\n");
			}

			if (this.debugCompleteMissions)
			{
				this.debugCompleteMissions = false;
				ForceCompleteAllMissions();
			}

			#endregion
		}

		/// <summary>
		/// Also false during a party or while a boss is on board, which hides the missions button
		/// for that time.
		/// </summary>
		public bool IsMissionsFeatureUnlocked()
		{
			// For mission feature to be unlocked, player must have reached MissionsUnlockTier and completed tutorial
			bool isSlotsUnlocked = SlotsManager.GetInstance().GetMaxItemTier() >= EconomyManager.GetInstance().GetMissionsUnlockTier();
			bool isTutorialFinished = TutorialManager.GetInstance().IsCompletedOrAtStep(TutorialManager.Step.Missions);
			return isSlotsUnlocked && isTutorialFinished && !IsPartyActive() && !BossManager.GetInstance().IsBossOnBoard();
		}

		public void ShowMissions()
		{
			// The tutorial step is finished even when the party blocks the popup.
			TutorialManager.GetInstance().FinishMissionsTutorial();

			// However, if clicked on party missions it does not open the menu
			if (IsPartyActive())
			{
				return;
			}

			// New mission set is being taunted no more
			PlayerPrefs.SetInt(PREFS_KEY_NEW_MISSIONS, 0);
			PopupsManager.GetInstance().ShowPopup(PopupsManager.Type.PopupMissions);
			AudioManager.GetInstance().PlaySound(AudioManager.Sfx.SushiPopup);
			this.brandNewMissionsAvailable = false;
			// Resets the baseline for WasAMissionCompletedLately, so the deal icon stays off until
			// another mission completes after this opening.
			this.UpdateMissionsCompletedCount();
		}

		public static void BumpMissionAttemptNumber()
		{
			// The counter starts at 0 when the key is missing, so the first call stores 1.
			int currentAttemptNumber = PlayerPrefs.GetInt(PREFS_KEY_MISSION_ATTEMPT, 0);
			currentAttemptNumber++;
			PlayerPrefs.SetInt(PREFS_KEY_MISSION_ATTEMPT, currentAttemptNumber);

			AnalyticsManager.LogMissionEvent(AnalyticsManager.MissionEvent.StartMission, 0, 0);
		}

		#region PERKS

		public bool IsPartyActive()
		{
			// The timer is fetched in Start, so before that this reports no party instead of
			// throwing.
			return this.timerPartyTime != null && this.timerPartyTime.IsActive();
		}

		public int GetPartySecondsLeft()
		{
			return this.timerPartyTime.GetSecondsLeft();
		}

		public void StartParty()
		{
			this.timerPartyTime.AddSeconds(GetPartyTimeDuration());
			GameController.GetInstance().AddMoneyHard(this.GetHcRewardForPartyStart());
		}

		public int GetHcRewardForPartyStart()
		{
			return this.config.partyStartedHCReward;
		}

		public int GetCurrentPartyTimeMultiplier()
		{
			return this.IsPartyActive() ? GetPartyTimeIncomeMultiplier() : 1;
		}

		public int GetPartyTimeIncomeMultiplier()
		{
			return config.partyTimeIncomeMultiplier;
		}

		public int GetPartyTimeDuration()
		{
			return config.partyTimeDuration;
		}

		#endregion

		public void AddMissionProgress(Task task, HInt amount, int sushiTier = 0)
		{
			// Only slot 0 is checked; a set whose first mission has no task is ignored.
			if (currentMissions == null || currentMissions[0] == null || currentMissions[0].task == Task.None)
			{
				return;
			}

			int before = GetCompletedMissionsNum();
			int incrementedMissionIndex = -1;

			for (int i = 0; i < currentMissions.Length; ++i)
			{
				// Tasks reported without a tier use 0 and so match only missions whose sushiTier
				// is 0.
				bool sushiTierFit = currentMissions[i].sushiTier == sushiTier;
				if (task == Task.DiscoverSushiTier)
				{
					// Will be applied also for any sushi lower or equal tier to required
					sushiTierFit = currentMissions[i].sushiTier <= sushiTier;
				}

				// Every matching mission advances; incrementedMissionIndex keeps the last one.
				if (currentMissions[i].task == task && sushiTierFit)
				{
					incrementedMissionIndex = i;
					currentMissions[i].currentAmount += amount;

					// Progress is capped so currentAmount never exceeds amountNeeded, which keeps
					// the skip price from going past full progress.
					if (currentMissions[i].currentAmount > currentMissions[i].amountNeeded)
					{
						currentMissions[i].currentAmount = currentMissions[i].amountNeeded;
					}
				}
			}

			int after = GetCompletedMissionsNum();


			#region Log mission subtask completed first, then mission completed event

			// One subtask event per call, even if several missions complete together, carrying the
			// index of the last matched mission.
			bool wasMissionSubtaskCompleted = after > before;
			if (wasMissionSubtaskCompleted)
			{
				AnalyticsManager.LogMissionEvent(AnalyticsManager.MissionEvent.SubtaskCompleted, incrementedMissionIndex, 0);

				bool wasWholeMissionCompleted = AreAllMissionsCompleted();
				if (wasWholeMissionCompleted)
				{
					AnalyticsManager.LogMissionEvent(AnalyticsManager.MissionEvent.CompleteMission, 0, 0);
				}
			}

			#endregion
		}

		#region MODEL / LOGIC

		public bool HasMissions()
		{
			if (currentMissions == null)
			{
				return false;
			}
			
			for (int i = 0; i < currentMissions.Length; ++i)
			{
				if (currentMissions[i] == null)
				{
					return false;
				}
			}

			return true;
		}

		public bool AreNewMissionsAvailable()
		{
			return brandNewMissionsAvailable;
		}

		private int GetCompletedMissionsNum()
		{
			if (!HasMissions())
			{
				return 0;
			}

			int counter = 0;

			for (int i = 0; i < currentMissions.Length; ++i)
			{
				if (IsMissionCompleted(currentMissions[i]))
				{
					++counter;
				}
			}

			return counter;
		}

		public bool WasAMissionCompletedLately()
		{
			if (!HasMissions())
			{
				return false;
			}

			// Compares against the count saved by UpdateMissionsCompletedCount, which ShowMissions
			// calls when the popup opens.
			return GetCompletedMissionsNum() > lastMissionsCompletedCount;
		}

		public void UpdateMissionsCompletedCount()
		{
			lastMissionsCompletedCount = GetCompletedMissionsNum();
		}

		public bool AreAllMissionsCompleted()
		{
			if (!HasMissions())
			{
				return false;
			}

			for (int i = 0; i < currentMissions.Length; ++i)
			{
				if (!IsMissionCompleted(currentMissions[i]))
				{
					return false;
				}
			}

			return true;
		}

		public void ForceCompleteAllMissions()
		{
			// Assumes currentMissions holds exactly MAX_MISSIONS entries.
			for (int i = 0; i < MissionsManager.MAX_MISSIONS; ++i)
			{
				CompleteMission(currentMissions[i]);
			}
		}

		public Mission[] GetCurrentMissions()
		{
			return currentMissions;
		}

		public void SetCurrentMissions(Mission[] missions)
		{
			// Null or wrongly sized data is replaced by a random set, which is flagged as new; a
			// valid loaded set is not.
			if (missions == null || missions.Length != MAX_MISSIONS)
			{
				Debug.LogError("Uh oh. Wrong data provided. We'll just create a random set of missions instead, k?");
				this.GenerateNewMissions();
			}
			else
			{
				this.currentMissions = missions;
				this.brandNewMissionsAvailable = false;
			}

			AssignSpritesToMissions();
		}

		private void UpdateCustomerImage()
		{
			// Does nothing while useCustomerMissions is false.
			if (!this.useCustomerMissions)
			{
				return;
			}
			
			CustomerImageSet customerImageSet = this.GetCurrentCustomerImageSet();
			
			this.imageClientBody.sprite = customerImageSet.spriteBody;
			this.imageClientEyes.sprite = customerImageSet.spriteEyes;
			this.imageClientMouth.sprite = customerImageSet.spriteMouth;

			// Eyes and mouth take their sprites' native size; the body keeps its layout size.
			this.imageClientEyes.SetNativeSize();
			this.imageClientMouth.SetNativeSize();

			Animator animator = this.imageClientBody.GetComponent<Animator>();
			if (animator != null)
			{
				animator.enabled = GetCurrentCustomer().animateFace;
			}
		}

		public CustomerImageSet GetCurrentCustomerImageSet()
		{
			return customersImagesConfig.GetSetByName(currentCustomer.imageSetName);
		}

		public void ClearMissions()
		{
			this.currentMissions = null;
		}

		/// <summary>
		/// Generates a new set of missions.
		/// </summary>
		public void GenerateNewMissions()
		{
			// Persisted before generation so the new-set icon shows from the next Update on.
			PlayerPrefs.SetInt(PREFS_KEY_NEW_MISSIONS, 1);

			this.currentRarity = CustomerRarity.Common;
			int maxTier = GameController.GetInstance().GetHighestItemDiscovered();
			int maxItemTier = EconomyManager.GetInstance().GetMaxItemTier();
			// Example with a max item tier of 30: highest discovered above 19.8 (20 or more) gives
			// Legendary, above 9.9 (10 to 19) Rare, otherwise Common.
			if (maxTier > maxItemTier * 0.66)
			{
				this.currentRarity = CustomerRarity.Legendary;
			}
			else if (maxTier > maxItemTier * 0.33)
			{
				this.currentRarity = CustomerRarity.Rare;
			}

			// Choose a customer
			do
			{
				this.currentCustomerId = Random.Range(0, this.config.customers.Length);
				this.currentCustomer = this.config.customers[this.currentCustomerId];
			}
			while (currentCustomer.rarity != this.currentRarity);
			UpdateCustomerImage();

			this.currentMissions = new Mission[MAX_MISSIONS];

			int highestItemDiscovered = GameController.GetInstance().GetHighestItemDiscovered();

			#region MISSION TASKS CREATION

			// For example - only allow this type of mission if there is at least a certain amount of slots available
			List<Task> missionTaskPool = CreateAvailableMissionsPool(highestItemDiscovered);

			// Select random missions grouped by MissionType so that the player does not get the same mission several times
			for (int mission = 0; mission < MAX_MISSIONS; ++mission)
			{
				Mission newMission = new Mission();
				bool validTask;
				int rndIterations = 0;
				
				do // random new missions until you find one that does not conflict and not collide with previous missions
				{
					++rndIterations;
					// Past 999 attempts an error is logged on every further attempt while the loop
					// keeps going; the pool needs at least MAX_MISSIONS distinct mission types.
					if (rndIterations > 999)
					{
						// This really shouldn't happen
						Debug.LogError("Something very unlikely happened while generating new missions set!");
					}

					validTask = true;
					newMission.task = missionTaskPool[Random.Range(0, missionTaskPool.Count)];

					for (int t = 0; t < mission; ++t) // see previous missions including the one we just chose
					{
						if (GetMissionType(this.currentMissions[t].task) == GetMissionType(newMission.task)) // Missions can be of the same type but with different tiers
							validTask = false; // the new mission is of the same kind as a previously established mission
					}
				}
				while (!validTask);

				// config.missions is indexed by the Task value, so its entries must follow the
				// enum order.
				Mission missionFromConfig = this.config.missions[(int) newMission.task];
				SuperSushiMergeMissionsConfig.SushiTierRandomRange tierRange = this.GetTierRandomRange(newMission.task);
				if (tierRange != null)
				{
					// Base the selection of the sushi based on the "base" value, but only if it can be higher than 0
					int baseValue = 0;
					switch (tierRange.baseValue)
					{
						case SuperSushiMergeMissionsConfig.BaseValue.Zero: baseValue = 0; break;
						case SuperSushiMergeMissionsConfig.BaseValue.MaxSushi: baseValue = highestItemDiscovered; break;
						case SuperSushiMergeMissionsConfig.BaseValue.MaxShopSushi: baseValue = EconomyManager.GetInstance().GetMaxShopTier(highestItemDiscovered); break;
					}
					// Integer Random.Range excludes its max, hence the +1. Example: base 12 and
					// range -2..1 give a tier from 10 to 13, then clamped to the valid item tiers.
					newMission.sushiTier = baseValue + Random.Range(tierRange.min, tierRange.max + 1);
					
					newMission.sushiTier = Mathf.Clamp(newMission.sushiTier, 0, EconomyManager.GetInstance().GetMaxItemTier());
				}

				switch (newMission.task)
				{
					case Task.CollectXCoins:
						{
							// Amounts for these missions are calculated dynamically
							int highestTier = GameController.GetInstance().GetHighestItemDiscovered();
							HInt start = EconomyManager.GetInstance().GetSushiValuePerSecond(highestTier);
							// amountText is a multiplier on the per-second value of the highest
							// tier, e.g. 50 per second and "100" need 5000 coins.
							newMission.amountNeeded = start * double.Parse(missionFromConfig.amountText);
						}
						break;
					case Task.DiscoverSushiTier:
						{
							newMission.amountNeeded = 1;
						}
						break;
					case Task.MergeXSushisOfTier:
						{
							// NOTE: used formula has different results depending on GameController.GetHighestItemDiscovered(),
							//       so the calculated amountNeeded value should not be changed during the missions progress 
							int distanceToPlayerMaxTier = GameController.GetInstance().GetHighestItemDiscovered() - newMission.sushiTier;
							int minToMerge = 1 + distanceToPlayerMaxTier; // players current highest tier is always included (or its above)
							// 2^(1 + distance): highest tier 8 and mission tier 6 give 2^3 = 8
							// merges; the same tier gives 2.
							ulong amountNeeded = (ulong) Mathf.Pow(2, minToMerge);
							newMission.amountNeeded = new HInt(amountNeeded);
							
							// make sure an event is prepared for a newly created sushi:
							int minShopTier = EconomyManager.GetInstance().GetMinShopTier();
							// Raised to the minimum shop tier only after the amount is computed,
							// so the amount reflects the unraised tier.
							if (newMission.sushiTier < minShopTier)
							{
								newMission.sushiTier = minShopTier;
							}
						}
						break;
					case Task.BuyXSushisOfTier:
						{
							// NOTE: used formula has different results depending on GameController.GetHighestItemDiscovered(),
							//       so the calculated amountNeeded value should not be changed during the missions progress 
							int shopMaxTier = EconomyManager.GetInstance().GetMaxShopTier(highestItemDiscovered);
							int distanceToShopMaxTier = shopMaxTier - newMission.sushiTier;
							// 3 × 2^distance: shop max tier 5 and mission tier 3 give 12
							// purchases; the shop max tier itself gives 3.
							ulong amountNeeded = (ulong) (3f * Mathf.Pow(2, distanceToShopMaxTier));
							newMission.amountNeeded = amountNeeded;
							
							// make sure an event is prepared for a newly created sushi:
							int minShopTier = EconomyManager.GetInstance().GetMinShopTier();
							if (newMission.sushiTier < minShopTier)
							{
								newMission.sushiTier = minShopTier;
							}
						}
						break;
					default:
						newMission.amountNeeded = (HInt) missionFromConfig.amountText;
						break;
				}
				

				newMission.currentAmount = 0;
				newMission.hardCurrencySkipCost = missionFromConfig.hardCurrencySkipCost;

				// Name & description is a bit trickier because of inserting custom data into strings.
				newMission.name = missionFromConfig.name;
				switch (newMission.task)
				{
					case Task.DiscoverSushiTier:
						// Uses the tier after the minimum-shop-tier adjustment above.
						newMission.name = newMission.name.Replace("{X}", "" + EconomyManager.GetInstance().GetItemName(newMission.sushiTier));
						break;
					case Task.MergeXSushisOfTier:
					case Task.BuyXSushisOfTier:
						newMission.name = newMission.name.Replace("{X}", "" + HUF.Utils.Mathf.Repr(newMission.amountNeeded));
						newMission.name = newMission.name.Replace("{Y}", "" + EconomyManager.GetInstance().GetItemName(newMission.sushiTier));
						break;
					default:
						newMission.name = newMission.name.Replace("{X}", "" + HUF.Utils.Mathf.Repr(newMission.amountNeeded));
						break;
				}
				
				this.currentMissions[mission] = newMission;
			}
			#endregion

			AssignSpritesToMissions();
			this.brandNewMissionsAvailable = true;
		}

		private List<Task> CreateAvailableMissionsPool(int maxTier)
		{
			List<Task> missionTaskPool = new List<Task>();
			// Walks every Task value below None, so None must stay last and values must run from 0
			// without gaps.
			for (int taskInt = 0; taskInt < (int) Task.None; ++taskInt) // <!> <Task.None dependant>
			{
				if (!IsTaskEnabled((Task) taskInt))
				{
					continue;
				}
				
				// Tier-dependent tasks are left out once the player reaches the max item tier;
				// other enabled tasks are always added.
				bool isTierReachedForTask = maxTier >= EconomyManager.GetInstance().GetMaxItemTier();
				if (!IsTaskTierDependent((Task) taskInt) || !isTierReachedForTask)
				{
					missionTaskPool.Add((Task) taskInt);
				}
			}

			return missionTaskPool;
		}

		private bool IsTaskTierDependent(Task task)
		{
			return task == Task.DiscoverXNewSushis || task == Task.DiscoverSushiTier || task == Task.MergeXSushisOfTier;
		}
		
		private bool IsTaskEnabled(Task task)
		{
			// The first config entry for the task decides; a task missing from the config counts
			// as disabled.
			foreach (var missionSmall in this.config.missions)
			{
				if (missionSmall.task == task)
				{
					return missionSmall.enabled;
				}
			}

			// WRONG/SOFT-INVALID Config, task was not found. Default to: mission is disabled
			return false;
		}

		#region CHECKING MISSIONS

		public bool IsMissionCompleted(int missionIdx)
		{
			if (!HasMissions())
			{
				return false;
			}

			// No bounds check; missionIdx must be within the current set.
			return currentMissions[missionIdx].currentAmount >= currentMissions[missionIdx].amountNeeded;
		}

		public int GetMissionDifficulty(int missionIdx)
		{
			if (!HasMissions())
			{
				return 0;
			}

			// for the future when difficulties of missions differ
			return 2;
		}

		public bool IsMissionCompleted(Mission mission)
		{
			if (!HasMissions())
			{
				return false;
			}

			// Gated on the current set existing, but compares the given mission's own amounts,
			// whether or not it belongs to the set.
			return mission.currentAmount >= mission.amountNeeded;
		}

		#endregion

		public void CompleteMission(Mission mission)
		{
			if (!HasMissions())
			{
				return;
			}

			#region Log mission completed event after subtask completed event

			// Already completed missions are skipped, so repeated calls never log the events
			// twice.
			if (!this.IsMissionCompleted(mission))
			{
				// Looked up before the amount changes; gives -1 for a mission outside the current
				// set.
				int missionId = this.GetMissionId(mission); 
				mission.currentAmount = mission.amountNeeded;
				AnalyticsManager.LogMissionEvent(AnalyticsManager.MissionEvent.SubtaskCompleted, missionId, 0);

				bool wasWholeMissionCompleted = AreAllMissionsCompleted();
				if (wasWholeMissionCompleted)
				{
					AnalyticsManager.LogMissionEvent(AnalyticsManager.MissionEvent.CompleteMission, 0, 0);
				}
			}

			#endregion
		}

		private int GetMissionId(Mission mission)
		{
			for (int i = 0; i < currentMissions.Length; ++i)
			{
				if (mission == currentMissions[i])
				{
					return i;
				}
			}

			return -1;
		}

		public int GetMissionHCPrice(Mission mission)
		{
			float percentage = HInt.GetPercentage(mission.currentAmount, mission.amountNeeded);
			// Price falls with progress: a cost of 10 and a percentage of 0.35 give (int)(10 -
			// 3.5) = 6; any result of 0 or less becomes 1.
			int newPrice = (int)(mission.hardCurrencySkipCost - mission.hardCurrencySkipCost * percentage);
			return newPrice > 0 ? newPrice : 1;
		}

		/// <summary>
		/// The letters are only group keys compared for equality; tasks sharing a letter never
		/// appear in the same set, and unknown tasks all share 'X'.
		/// </summary>
		private static char GetMissionType(Task task)
		{
			switch (task)
			{
				default: return 'X'; // unknown/invalid
				case Task.CollectXCoins: return 'F';

				case Task.TapXTimes: return 'A';
				case Task.OpenXBoxes: return 'A';
				case Task.OpenXBoxesMystery: return 'A';
				case Task.OpenXBoxesGift: return 'D';

				case Task.DiscoverXNewSushis: return 'B';
				case Task.DiscoverSushiTier: return 'B';

				case Task.MergeXSushis: return 'C';
				case Task.MergeXSushisOfTier: return 'C';

				case Task.BuyXSushis: return 'E';
				case Task.BuyXSushisOfTier: return 'E';
			}
		}

		public string GetMissionObjectiveString(int missionIdx)
		{
			if (!HasMissions())
			{
				return "";
			}

			Mission mission = this.currentMissions[missionIdx];

			string descriptionKey = "";
			switch (this.currentMissions[missionIdx].task)
			{
				case Task.CollectXCoins:
					descriptionKey = "collect_coins_{x}";
					break;
				case Task.TapXTimes:
					descriptionKey = "tap_times_{x}";
					break;
				case Task.OpenXBoxes:
					descriptionKey = "open_boxes_{x}";
					break;
				case Task.OpenXBoxesMystery:
					descriptionKey = "open_boxes_mystery_{x}";
					break;
				case Task.OpenXBoxesGift:
					descriptionKey = "open_boxes_gift_{x}";
					break;
				case Task.DiscoverXNewSushis:
					descriptionKey = "discover_new_sushis_{x}";
					break;
				case Task.DiscoverSushiTier:
					descriptionKey = "discover_sushi_tier";
					break;
				case Task.MergeXSushis:
					descriptionKey = "merge_sushis_{x}";
					break;
				case Task.MergeXSushisOfTier:
					descriptionKey = "merge_sushis_of_tier_{x}";
					break;
				case Task.BuyXSushis:
					descriptionKey = "buy_sushis_{x}";
					break;
				case Task.BuyXSushisOfTier:
					descriptionKey = "buy_sushis_of_tier_{x}";
					break;
			}

			// The DiscoverSushiTier key has no {x}, so it comes back unchanged.
			descriptionKey = descriptionKey.Replace("{x}", mission.amountNeeded.ToString());
			
			return descriptionKey;
		}

		private SuperSushiMergeMissionsConfig.SushiTierRandomRange GetTierRandomRange(Task missionTask)
		{
			for (int i = 0; i < this.config.missionsTierRanges.Length; ++i)
			{
				if (this.config.missionsTierRanges[i].task == missionTask)
				{
					return this.config.missionsTierRanges[i];
				}
			}

			// Default - no range established
			return null;
		}

		private void AssignSpritesToMissions()
		{
			for (int m = 0; m < currentMissions.Length; ++m)
			{
				bool spriteAssigned = false; // <!> sentinel variable because of performance

				for (int task = 0; task < taskIcons.Length; ++task)
				{
					if (taskIcons[task].task == currentMissions[m].task)
					{
						currentMissions[m].iconSprite = taskIcons[task].sprite;
						spriteAssigned = true;
						break;
					}
				}
				
				// If there is no special mission sprite - apply default item tier sprite
				if (!spriteAssigned && currentMissions[m].sushiTier >= 0)
				{
					currentMissions[m].iconSprite = EconomyManager.GetInstance().GetItemSprite(currentMissions[m].sushiTier);
				}
			}
		}

		#endregion

		#region CUSTOMERS

		public int GetCurrentCustomerId()
		{
			return this.currentCustomerId;
		}

		public void SetCurrentCustomerId(int id)
		{
			this.currentCustomerId = id;
			// No bounds check; id must index config.customers.
			this.currentCustomer = this.config.customers[this.currentCustomerId];
			UpdateCustomerImage();
		}

		public CustomerDesc GetCurrentCustomer()
		{
			return this.config.customers[this.currentCustomerId];
		}

		/// <summary>
		/// Should be called when all missions are finished and user is about to accept new set of missions. New customer is chosen right after calling this method.
		/// </summary>
		public void SaveNewCelebrityUnlocked()
		{
			int safeCustomerIndex = this.GetCurrentCustomerId();
			// Relies on the unlocked array covering every customer id.
			this.unlockedCustomers[safeCustomerIndex] = true;
		}

		public void SetUnlockedCelebrities(bool[] unlockedCelebrities)
		{
			this.unlockedCustomers = unlockedCelebrities;
		}

		public bool[] GetUnlockedCelebrities()
		{
			return this.unlockedCustomers;
		}

		public CustomerRarity GetCurrentMissionsRarity()
		{
			return this.currentRarity;
		}

		#region LOCATION

		public Sprite GetCurrentDifficultySprite()
		{
			// Sprites are ordered from easiest one to hardest
			// Get the last sprite in the set.
			return this.spritesMissionsDifficulty[this.spritesMissionsDifficulty.Length - 1];
		}

		public Vector3 GetMissionsButtonPosition()
		{
			return this.buttonShowMissionsCenter.position;
		}

		#endregion

		#endregion

		#region CLASSES

		#region LOCATION

		[System.Serializable]
		public class CustomerImageSet
		{
			public string name; // id of the set - Sumo/Jumbo/Rabbit etc. This is used in CustomerDesc to get the desired Set setelem ID
			public Sprite spriteBody;
			public Sprite spriteEyes;
			public Sprite spriteMouth;
		}

		[System.Serializable]
		public class CustomerDesc
		{
			public string name = "Customer-san";
			public string imageSetName = "Sumo-san";
			public bool animateFace = true;
			public PartyBoost partyBoost;
			public CustomerRarity rarity;
		}

		[System.Serializable]
		public class TaskIcon
		{
			public Task task;
			public Sprite sprite;
		}

		#endregion

		[System.Serializable]
		public class Mission
		{		
			#region LOCATION

			public string name = ""; // missionName looks better, but 'name' is known by typing and the notation shortcut, so i wont be missinterpreted
			public bool enabled = true;			

			// ASSIGNED
			public Task task = Task.None;
			public int sushiTier;
			[HideInInspector] public Sprite iconSprite;

			// EDITOR-ONLY (for human readability of current mission state)
			public string amountText = "100";
			[HideInInspector] public HInt amountNeeded = new HInt(0);

			[HideInInspector] public HInt currentAmount = new HInt(0);
			public int hardCurrencySkipCost = 10;

			[HideInInspector] public string amountNeededString = "";
			[HideInInspector] public string currentAmountString = "";

			public void UpdateStringValues()
			{
				this.amountNeededString = this.amountNeeded.ToString();
				this.currentAmountString = this.currentAmount.ToString();
			}

			public void SetCurrentAmountsFromStringValues()
			{
				this.amountNeeded = new HInt(this.amountNeededString);
				this.currentAmount = new HInt(this.currentAmountString);
			}

			#endregion
		}

		[System.Serializable]
		public enum CustomerRarity
		{
			Common,
			Rare,
			Legendary
		}

		[System.Serializable]
		public enum PartyBoost
		{
			MoneyX2
		}

		#region ENUMS

		/// <summary>
		/// Order matters: config.missions is indexed by the Task value and the mission pool loops
		/// up to None, so add new tasks just before None and never reorder.
		/// </summary>
		[System.Serializable]
		public enum Task
		{
			// ! <Task.None dependant>
			CollectXCoins,		// Amount of coins player has throughout all playtime

			// Making stuff pop
			TapXTimes,			// Total of times player has tapped box
			OpenXBoxes,			// Total of times player has opened a box
			OpenXBoxesMystery,	// Total of times player has opened a mystery box
			OpenXBoxesGift,		// Total of times player has opened a gift box
			
			// Sushi acessibility
			DiscoverXNewSushis,	// Amount of sushis that player has placed on slots (for the first time)
			DiscoverSushiTier,	// Discovering a specific sushi, it means you won't get the mission until you get that sushi
			
			// Fun with sushi
			MergeXSushis,		// Amount of sushis player has merged together (count 100 for merging 2 tier1 items together)
			MergeXSushisOfTier, // Task will be completed after destroying X sushis of tier Y
			
			// Shopping spree
			BuyXSushis,			// Amount of sushis player has bought for coins (box costs does not count)
			BuyXSushisOfTier,	// Amount of sushis player has bought of hegh tier. Sushi itself won't appear in shop, because to get progress at this mission, 
								// it will need to be either opened by shop for the player to have celebrities.

			None
		};

		#endregion

		#endregion
	}
}
