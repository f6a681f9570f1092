/*
 * Runs the main game loop as a singleton that other components reach through GetInstance, which is
 * set in Awake. Start loads the save, initialises the HUD and, one frame later, pays out offline
 * earnings. Each Running frame it places queued boxes in free slots, pays delayed incomes whose
 * timers have run out, and raises the discovered tier and the level from the items on the board.
 * Soft currency lives in a Wallet and hard currency in a plain ulong. When the app goes inactive
 * it pauses, saves and schedules notifications; when it comes back it resumes, settles offline
 * time and cancels them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TankMerger.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using HUF.Utils.Configs.API;
using UnityEngine.Events;

namespace TankMerger
{
    /// <summary>
    /// Awake sets the static instance, so callers must not use GetInstance before this component
    /// has woken.
    /// </summary>
    public class GameController : MonoBehaviour
    {
        private static GameController instance;

        /// <summary>
        /// PreStart and Paused skip all per-frame gameplay in Update; only Running advances queues,
        /// incomes and the level.
        /// </summary>
        public State currentState { get; private set; }

        /// <summary>
        /// The serialized value is replaced in Start by the one returned from HConfigs, so the
        /// inspector value is only used before Start runs.
        /// </summary>
        [SerializeField]
        private SuperSushiMergeGameplayConfig config;

        public ItemBox sushiBoxPrefab;
        public GameObject sushiPrefab;
        public HUD hud;
    
        public RectTransform canvasTransform;
        public Transform backgroundsContainer;

        public Image imageScreenFlash;
        
        [SerializeField]
        private float customTimeScale = 0.2f;

        public GameObject debugMenu;
    
    
        /// <summary>
        /// Hard currency is kept apart from cashWallet and changes only through the MoneyHard
        /// methods below.
        /// </summary>
        private ulong moneyHard = 0;

        /// <summary>
        /// Set by OnOfflineTimeLogged and read by HandleTimeOffline. CalculateEarnedMoney clamps it
        /// in place, and HandleTimeOffline resets it to 0 once it has been used.
        /// </summary>
        private int secondsInactive = 0;
        /// <summary>
        /// First-in, first-out queue of boxes waiting for a free slot. UpdateGiftBoxesQueue drains
        /// it from index 0.
        /// </summary>
        private List<DelayedItemBox> giftBoxesQueue = new List<DelayedItemBox>();
        /// <summary>
        /// Each entry counts down by scaled delta time and is credited when it reaches zero.
        /// ClearDelayedIncomes credits all remaining entries at once.
        /// </summary>
        private List<DelayedMoneyIncome> delayedIncome = new List<DelayedMoneyIncome>();
        private int level = 0;
        private int highestSushiDiscovered = 0;
        /// <summary>
        /// Copied from realtimeSinceStartup every frame, so OnApplicationQuit can store the play
        /// time without reading the clock during shutdown.
        /// </summary>
        private float timeSinceStartup;
        private PopupShopHard hardCurrencyAnimationController;

       
        private Wallet cashWallet;
        private List<CountdownTimer> allTimers;

        #region DelayedBoxes

        /// <summary>
        /// Serializable because GetDelayedBoxesQueue and AddDelayedBoxes expose the queue as arrays
        /// of this type.
        /// </summary>
        [Serializable]
        public class DelayedItemBox
        {
            public int tier;
            public ItemBox.Type type;
        }

        private class DelayedMoneyIncome
        {
            public float timer;
            public HInt amount;
        }

        #endregion

        #region Setup

        internal bool IsHudEnabled()
        {
            return hud.IsHudEnabled();
        }

        public static GameController GetInstance()
        {
            return instance;
        }

        /// <summary>
        /// The wallet is created in Awake rather than Start, so SubscribeToBalanceChanged works for
        /// components whose Start runs before this one's. The static event subscription is undone
        /// in OnDestroy.
        /// </summary>
        void Awake()
        {
            instance = this;
            cashWallet = new Wallet();
            MergeItem.OnNewMergeItemDiscovered += ProcessNewMergeItemDiscovered;
        }

        /// <summary>
        /// The HUD hint is only raised when the economy reports that discovering this tier unlocks
        /// a new shop item.
        /// </summary>
        private void ProcessNewMergeItemDiscovered(int mergeItemTier)
        {
            if (EconomyManager.GetInstance().IsNewItemUnlockedForTier(mergeItemTier))
            {    
                hud.SetNewItemInShopAvailable(EconomyManager.GetInstance().GetMaxShopTier(mergeItemTier));
            }
        }

        /// <summary>
        /// LoadGame runs before hud.Init, so the HUD starts from the loaded balances. LoadGame also
        /// sets the active slots from whatever level is set at that point.
        /// </summary>
        void Start()
        {
            Time.timeScale = 1f;
            config = HUF.Utils.Configs.API.HConfigs.GetConfig<SuperSushiMergeGameplayConfig>();

            currentState = State.Running;
            LoadGame();
            hud.Init(this);

            // Collected once here. SetAllTimersPaused must therefore not be called before Start
            // has run.
            allTimers = Utils.FindObjectsOfTypeAll<CountdownTimer>();

            AnalyticsManager.LogEventGameLaunch(false);
            AnalyticsManager.LogEventLoadingDisplayed();
            AnalyticsManager.LogEventGameLoaded();

            AudioManager.GetInstance().PlayMusic(true);

            Resources.UnloadUnusedAssets();

            StartCoroutine(HandleOfflineTimeInNextFrame());
        }

        /// <summary>
        /// Waiting one frame lets the other components finish their own startup before the offline
        /// time is settled.
        /// </summary>
        public IEnumerator HandleOfflineTimeInNextFrame()
        {
            yield return null;
            HandleTimeOffline();
        }
    
        void OnDisable()
        {
            hud.DeregisterMoneyUpdates();
        }

        void OnDestroy()
        {
            ClearDelayedIncomes();
            MergeItem.OnNewMergeItemDiscovered -= ProcessNewMergeItemDiscovered;
        }
    
        /// <summary>
        /// Pending delayed incomes are credited before SaveGame, so money still in flight is
        /// included in the save.
        /// </summary>
        void OnApplicationQuit()
        {
            Reg.SaveTotalPlayTime((int)timeSinceStartup);
            ClearDelayedIncomes();
            SaveGame();
        }

        /// <summary>
        /// Going inactive saves and schedules notifications. Coming back forces timeScale to 1 even
        /// if the state was not Paused, then settles offline time and cancels the notifications
        /// that are pending.
        /// </summary>
        public void HandleInactiveState(bool isActive)
        {
            if (!isActive)
            {
                Pause(true);
            
                SaveGame();
                ScheduleNotifications();
            }
            else
            {
                Pause(false);
                Time.timeScale = 1f;
                HandleTimeOffline();
                NotificationController.CancelAll();
            }
        }

        private void ScheduleNotifications()
        {
            SchedulePlayerInactiveNotifications();
            SchedulePassiveIncomeLimitNotification();
        }

        /// <summary>
        /// The delay equals the passive income limit in seconds, the point after which
        /// CalculateEarnedMoney stops counting more offline time.
        /// </summary>
        private void SchedulePassiveIncomeLimitNotification()
        {
            SuperSushiMergeGameplayConfig.NotificationDescription passiveIncomeLimitNotificationDescription = GetNotificationWithId(NotificationController.Notification.PassiveIncomeLimitReached);

            if (passiveIncomeLimitNotificationDescription != null)
            {
                int passiveIncomeLimitInSeconds = EconomyManager.GetInstance().GetPassiveIncomeLimit();
                ScheduleNotification(passiveIncomeLimitNotificationDescription, passiveIncomeLimitInSeconds);
            }
            else
            {
                Debug.LogWarning("Notif passive income limit description is null!");
            }
        }

        private void SchedulePlayerInactiveNotifications()
        {
            SchedulePlayerInactiveNotification24h();
            SchedulePlayerInactiveNotification72h();
            SchedulePlayerInactiveNotification168h();
        }

        private void SchedulePlayerInactiveNotification24h()
        {
            // 86400 seconds is one day. The 72h and 168h variants below use 259200 and 604800
            // seconds, three and seven days.
            SchedulePlayerInactiveNotifications(NotificationController.Notification.PlayerInactive24h, 86400);
        }

        private void SchedulePlayerInactiveNotification72h()
        {
            SchedulePlayerInactiveNotifications(NotificationController.Notification.PlayerInactive72h, 259200);
        }
        
        private void SchedulePlayerInactiveNotification168h()
        {
            SchedulePlayerInactiveNotifications(NotificationController.Notification.PlayerInactive168h, 604800);
        }

        private void SchedulePlayerInactiveNotifications(NotificationController.Notification inactiveNotificationId, int delay)
        {
            SuperSushiMergeGameplayConfig.NotificationDescription notifDescription = GetNotificationWithId(inactiveNotificationId);

            if (notifDescription != null)
            {
                ScheduleNotification(notifDescription, delay);
            }
            else
            {
                Debug.LogWarning($"Notif {inactiveNotificationId} description is null!");
            }
        }

        /// <summary>
        /// Chooses the emoji or plain text variant of the title and body, then passes the
        /// notification id as an int so it can be told apart later.
        /// </summary>
        private void ScheduleNotification(SuperSushiMergeGameplayConfig.NotificationDescription notifDescription, int delay)
        {
            bool emojisSupported = NotificationController.AreEmojisSupported();
            string title = emojisSupported ? notifDescription.titleWithEmojis : notifDescription.title;
            string body = emojisSupported ? notifDescription.bodyWithEmojis : notifDescription.body;

            NotificationController.Schedule(delay, title, body, (int)notifDescription.notificationId);
        }

        /// <summary>
        /// Linear search that returns the first matching config entry, or null when none matches.
        /// Callers log a warning on null and skip scheduling.
        /// </summary>
        private SuperSushiMergeGameplayConfig.NotificationDescription GetNotificationWithId(NotificationController.Notification notificationId)
        {
            foreach (var notificationDescription in GetGameplayConfig().notifications)
            {
                if (notificationDescription.notificationId == notificationId)
                {
                    return notificationDescription;
                }
            }

            return null;
        }

        /// <summary>
        /// hud.UpdateHUD runs in every state. The gameplay work below runs only while Running.
        /// </summary>
        void Update()
        {
            hud.UpdateHUD();

            switch (currentState)
            {
                case State.PreStart:
                    break;
                case State.Running:
                     UpdateGiftBoxesQueue();
                     UpdateDelayedIncomes();

                    UpdateHighestSushiDiscovered();

                    // SetLevel only ever raises the level, so an empty board or a lower highest
                    // item leaves the level unchanged.
                    MergeItem highestItem = SlotsManager.GetInstance().GetHighestItem();
                    if (highestItem != null)
                    {
                        SetLevel(highestItem.GetTier());
                    }

                    if (Input.GetKey(KeyCode.Escape))
                    {
                        PopupsManager.GetInstance().ShowPopup(PopupsManager.Type.PopupQuitGame);
                    }

                    UpdateScreenFlash();
                    break;
                case State.Over:
                    Debug.LogError("How did we end up here?");
                    break;
            }

            // Recorded after the state switch, in every state.
            timeSinceStartup = Time.realtimeSinceStartup;
        }

        #endregion

        private void UpdateTimeScale()
        {
            if (Input.GetKey(KeyCode.Tab))
            { 
                Time.timeScale = customTimeScale;
            }
            else
            {
                Time.timeScale = 1f;
            }
        }

        public void AddDelayedHardCurrencyIncrese(int hardCurrencyAmount, float delay)
        {
            StartCoroutine(AddDelayedHardCurrencyIncreseImpl(hardCurrencyAmount, delay));
        }

        private IEnumerator AddDelayedHardCurrencyIncreseImpl(int hardCurrencyAmount, float delay)
        {
            yield return new WaitForSeconds(delay);
            AddMoneyHard(hardCurrencyAmount);
        }

        /// <summary>
        /// Only the transitions Running to Paused and Paused to Running do anything. Any other pair
        /// of state and flag is ignored.
        /// </summary>
        void Pause(bool pauseState)
        {
            if (currentState == State.Running && pauseState == true)
            {
                Time.timeScale = 0;
                currentState = State.Paused;
                return;
            }

            if (currentState == State.Paused && pauseState == false)
            {
                Time.timeScale = 1;
                currentState = State.Running;
            }
        }

        public void SaveGame()
        {
           SaveManager.SaveGame();

        }

        public void LoadGame()
        {
            SaveManager.LoadGame();
            UpdateAvailableSlots();
        }

        public void OnOfflineTimeLogged(int seconds)
        {
            secondsInactive = seconds;
        }

        /// <summary>
        /// Offline earnings are skipped entirely until the tutorial is done. Below 120 seconds the
        /// time is marked consumed without a payout or a popup.
        /// </summary>
        private void HandleTimeOffline()
        {
            if (!TutorialManager.GetInstance().IsTutorialCompleted())
            {
                secondsInactive = 0;
                OfflineTimer.SetTimeConsumed(true);
                return;
            }

            if (secondsInactive >= 120) // 2 minutes
            {
                // CalculateEarnedMoney clamps secondsInactive to the passive income limit, so
                // SpawnBoxes after it counts boxes from the clamped value. The value is reset to 0
                // only after both have run.
                HInt moneyEarnedOffline = CalculateEarnedMoney();
                SpawnBoxes();
                secondsInactive = 0;

                // When the payout is zero, the time is marked consumed here; otherwise the popup
                // is shown instead.
                if (moneyEarnedOffline <= 0)
                {
                    OfflineTimer.SetTimeConsumed(true);
                }
                else
                {
                    PopupsManager.GetInstance().ShowPassiveIncomePopup(moneyEarnedOffline);
                }
            }
            else
            {
                OfflineTimer.SetTimeConsumed(true);
            }
        }

        /// <summary>
        /// Inactive seconds beyond the unconsumed happy hour seconds are paid at the base rate,
        /// which excludes multipliers, and the happy hour seconds are paid at their multipliers.
        /// The sum is then cut to 10%. Example: 1000 inactive seconds, 300 happy hour seconds and a
        /// rate of 10 give 7000 at the base rate plus the happy hour share.
        /// </summary>
        private HInt CalculateEarnedMoney()
        {
            int unconsumedHappyHourSeconds = HappyHourManager.GetInstance().GetUnconsumedSeconds();
            secondsInactive = Mathf.Clamp(secondsInactive, 0, EconomyManager.GetInstance().GetPassiveIncomeLimit());
            int secsWithoutMultipliers = CalculateTimeWithoutMultipliers(unconsumedHappyHourSeconds);
            HInt moneyPerSec = GetMoneyPerSecond(false);
            HInt moneyNotHappyHours = moneyPerSec * secsWithoutMultipliers;

            HInt moneyHappyHours = MoneyFromHappyHours(unconsumedHappyHourSeconds, moneyPerSec);
            
            HInt totalMoney = moneyNotHappyHours + moneyHappyHours;
            return totalMoney * 0.1f;
        }

        /// <summary>
        /// One box per 10 inactive seconds, stopping at the first moment no slot is free. Example:
        /// 95 seconds gives 9 boxes if there is room for them.
        /// </summary>
        private void SpawnBoxes()
        {
            if (TutorialManager.GetInstance().IsShopTutorialOngoing())
            {
                return;
            }
            
            const int secondsPerBox = 10;
            int boxesToSpawn = secondsInactive / secondsPerBox;

            for (int i = 0; i < boxesToSpawn; i++)
            {
                if (!IsSpawnSlotAvailable())
                {
                    break;
                }
                SpawnMinTierItemBox();
            }
        }

        /// <summary>
        /// Pays happy hour time in blocks of GetHappyHourTime seconds, each block at the next
        /// multiplier step. Example: 300 seconds with a 120-second block gives blocks of 120, 120
        /// and 60 at multiplier steps 0, 1 and 2. A last block shorter than a full one is paid only
        /// for its real length.
        /// </summary>
        private static HInt MoneyFromHappyHours(int happyHourSeconds, HInt moneyPerSec)
        {
            HInt result = 0;
            int multFactor = 0;
            int happyHourTimeSec = EconomyManager.GetInstance().GetHappyHourTime();
            while (happyHourSeconds > 0)
            {
                int timeToComputeMult = Mathf.Min(happyHourSeconds, happyHourTimeSec);
                int happyHourMult = (int) EconomyManager.GetInstance().GetHappyHourMultiplier(multFactor);
                result += moneyPerSec * (happyHourMult * timeToComputeMult);
                multFactor += 1;
                happyHourSeconds -= happyHourTimeSec;
            }

            return result;
        }

        /// <summary>
        /// Clamped at 0 for when the happy hour seconds exceed the inactive time.
        /// </summary>
        private int CalculateTimeWithoutMultipliers(int happyHourSeconds)
        {
            int secsWithoutMultipliers = secondsInactive - happyHourSeconds;
            if (secsWithoutMultipliers < 0)
            {
                secsWithoutMultipliers = 0;
            }

            return secsWithoutMultipliers;
        }

        private void UpdateAvailableSlots()
        {
            int slotsAvailable = EconomyManager.GetInstance().GetSlotsAvailableForLevel(level);
            SlotsManager.GetInstance().SetSlotsActive(slotsAvailable);
        }

        /// <summary>
        /// With no slot given it takes a free one. When the board is full it returns null and
        /// instantiates nothing.
        /// </summary>
        public MergeItem SpawnSushi(Slot slot = null)
        {
            if (slot == null)
            {
                slot = SlotsManager.GetInstance().GetFreeSlot();
            }

            if (slot != null)
            {
                MergeItem piece = Instantiate(sushiPrefab, Vector3.zero, Quaternion.identity, slot.transform).GetComponent<MergeItem>();
                slot.SetItem(piece);
                return piece;
            }
        
            return null;
        }

        /// <summary>
        /// Returns null and spawns nothing when no slot can be found. Gift boxes also log an
        /// analytics event, and every spawned box falls in after Reg.BOX_SPAWN_DELAY.
        /// </summary>
        public ItemBox SpawnItemBox(Slot slot = null, ItemBox.Type type = ItemBox.Type.Regular, int tier = 0)
        {
            ItemBox sushiBox = null;
            if (slot == null)
            {
                slot = SlotsManager.GetInstance().GetFreeSlot();
            }

            if (slot != null)
            {
                sushiBox = Instantiate(sushiBoxPrefab, Vector3.zero, Quaternion.identity, slot.transform);
                sushiBox.tier = tier;
                sushiBox.SetType(type);
                slot.SetItem(sushiBox);

                if (type == ItemBox.Type.Gift)
                {
                    AnalyticsManager.LogGiftBoxReadyEvent();
                }
              
                BackgroundShadows.GetInstance().SpawnPlaneShadow();
                sushiBox.AnimateFalling(Reg.BOX_SPAWN_DELAY);
            }
            
            return sushiBox;
        }

        public ItemBox SpawnItemBox(int tier)
        {
            return SpawnItemBox(null, ItemBox.Type.FromShop, tier);
        }
    
        public void SpawnMinTierItemBox()
        {
            if (TutorialManager.GetInstance().IsShopTutorialOngoing())
            {
                return;
            }

            int highestItemTier = GetHighestItemDiscovered();
            int tierFromConfig = EconomyManager.GetInstance().GetAutogeneratedSushiTier(highestItemTier);
            
            SpawnItemBox(null, ItemBox.Type.Regular, tierFromConfig + Reg.upgradeBoxesLevel);

            AudioManager.GetInstance().PlaySound(AudioManager.Sfx.ItemBoxAppears);
        }

        /// <summary>
        /// Queued rather than spawned directly, so it appears once a slot is free.
        /// </summary>
        public void SpawnHighestSushiTierPossible()
        {
            AddQueuedItemBox(EconomyManager.GetInstance().GetMaxItemTier());
        }
    
        public void SpawnItemBox(int minBoxTier, int maxBoxTier, ItemBox.Type sushiBoxType)
        {
            // A value of -1 from the economy for either bound means there is no valid range, so
            // nothing spawns.
            if (minBoxTier == -1 || maxBoxTier == -1)
            {
                return;
            }
            
            int spawnTier = ComputeBoxTier(minBoxTier, maxBoxTier);
            SpawnItemBox(null, sushiBoxType, spawnTier);
        }

        internal int ComputeBoxTier(int minBoxTier, int maxBoxTier)
        {
            EconomyManager econ = EconomyManager.GetInstance();
            int highestItemTier = GetHighestItemDiscovered();

            int minimumPossibleTier = Math.Max(econ.GetAutogeneratedSushiTier(highestItemTier) + Reg.upgradeBoxesLevel + 1, minBoxTier + Reg.upgradeBoxesLevel);
            int maximumPossibleTier = maxBoxTier + Reg.upgradeBoxesLevel;

            if (minimumPossibleTier > maximumPossibleTier)
            {
                minimumPossibleTier = maximumPossibleTier;
            }

            return Mathf.Clamp(UnityEngine.Random.Range(minimumPossibleTier, maximumPossibleTier + 1), 1, EconomyManager.GetInstance().GetMaxItemTier());
        }

        public bool IsSpawnSlotAvailable()
        {
            return SlotsManager.GetInstance().GetFreeSlot() != null;
        }

        public void AddQueuedItemBox(int tier, ItemBox.Type type = ItemBox.Type.Regular)
        {
            DelayedItemBox itemBox = new DelayedItemBox();
            itemBox.tier = tier;
            itemBox.type = type;
            giftBoxesQueue.Add(itemBox);
        }

        /// <summary>
        /// Spawns from the front until the queue is empty or no slot is free. The entry at index 0
        /// is read for its type before RemoveAt shifts the list. Gift and Mystery boxes play their
        /// sound here.
        /// </summary>
        private void UpdateGiftBoxesQueue()
        {
            while (IsSpawnSlotAvailable() && giftBoxesQueue.Count > 0)
            {
                SpawnItemBox(null, giftBoxesQueue[0].type, giftBoxesQueue[0].tier);
                if (giftBoxesQueue[0].type == ItemBox.Type.Gift || giftBoxesQueue[0].type == ItemBox.Type.Mystery)
                {
                    AudioManager.GetInstance().PlaySound(AudioManager.Sfx.SushiGiftAppears);
                }
                giftBoxesQueue.RemoveAt(0);
            }
        }

        /// <summary>
        /// Returns a copy, so changing the array does not affect the live queue.
        /// </summary>
        public DelayedItemBox[] GetDelayedBoxesQueue()
        {
            return giftBoxesQueue.ToArray();
        }

        public void AddDelayedBoxes(DelayedItemBox[] boxes)
        {
            giftBoxesQueue.AddRange(boxes);
        }
    
        public void AddDelayedIncome(HInt amount, float delay)
        {
            DelayedMoneyIncome income = new DelayedMoneyIncome();
            income.timer = delay;
            income.amount = amount;
            delayedIncome.Add(income);
        }
    
        /// <summary>
        /// Finished entries are gathered first and removed after the loop, so removing them does
        /// not shift indexes during the pass. Scaled delta time means a timeScale of 0 freezes
        /// every timer.
        /// </summary>
        private void UpdateDelayedIncomes()
        {
            List<DelayedMoneyIncome> toRemove = new List<DelayedMoneyIncome>();
            for (int i = 0; i < delayedIncome.Count; i++)
            {
                delayedIncome[i].timer -= Time.deltaTime;
                if (delayedIncome[i].timer <= 0)
                {
                    AddMoney(delayedIncome[i].amount);
                    toRemove.Add(delayedIncome[i]);
                }
            }
        
            for (int i = 0; i < toRemove.Count; i++)
            {
                delayedIncome.Remove(toRemove[i]);
            }
        }
    
        /// <summary>
        /// Credits every pending amount at once, without waiting for its timer, and empties the
        /// list.
        /// </summary>
        void ClearDelayedIncomes()
        {
            for (int i = 0; i < delayedIncome.Count; i++)
            {
                AddMoney(delayedIncome[i].amount);
            }
            delayedIncome.Clear();
        }

        #region Sushi Coins
        public HInt GetMoney()
        {
            return cashWallet.GetBalance();
        }

        public string GetMoneyText()
        {
            return cashWallet.GetBalance().Repr();
        }

        public void SetMoney(HInt value)
        {
            cashWallet.SetBalance(value);
        }

        public void SetMoney(string value)
        {
            HInt loadedCash = 0;
            loadedCash.FromString(value);
            
            cashWallet.SetBalance(loadedCash);
        }

        /// <summary>
        /// Every credit also counts toward the coin-collecting mission, including delayed and
        /// offline income.
        /// </summary>
        public void AddMoney(HInt value)
        {
            MissionsManager.GetInstance().AddMissionProgress(MissionsManager.Task.CollectXCoins, value);
            cashWallet.AddCash(value);
        }
        public void AddMoney(int value)
        {
            MissionsManager.GetInstance().AddMissionProgress(MissionsManager.Task.CollectXCoins, value);
            cashWallet.AddCash(value);
        }

        /// <summary>
        /// Returns false and leaves the balance unchanged when the funds are short.
        /// </summary>
        public bool SpendMoney(HInt value)
        {
            if (HasMoney(value))
            {
                cashWallet.SubstractCash(value);
                return true;
            }
            return false;
        }
        
        public bool HasMoney(HInt value)
        {
            return cashWallet.GetBalance() >= value;
        }
 
        #endregion

        /// <summary>
        /// The per-second value of the tier is scaled by the caller's multiplier and the current
        /// income multipliers. The credit is delayed 0.6 seconds, matching the floating text's
        /// tween time. Results of zero or less show no text and credit nothing.
        /// </summary>
        public void AddMoneyForSushi(MergeItem piece, bool spawnFloatingText = true, float multiplier = 1f)
        {
            HInt sushiPriceMoneyPerSec = EconomyManager.GetInstance().GetSushiValuePerSecond(piece.GetTier());
            sushiPriceMoneyPerSec *= multiplier;
            sushiPriceMoneyPerSec *= GetIncomeMultipliers();
            if (sushiPriceMoneyPerSec > 0)
            {
                SpawnFloatingMoneyText(sushiPriceMoneyPerSec.Repr(), piece.GetImageTransform().position, 0.6f);
                AddDelayedIncome(sushiPriceMoneyPerSec, 0.6f);
            }
        }

        static Vector3 GetRandomlyShiftedPosition(Transform initialTransform, int minShift, int maxShift)
        {
            int randomShiftX = UnityEngine.Random.Range(minShift, maxShift);
            int randomShiftY = UnityEngine.Random.Range(minShift, maxShift);

            Vector3 shiftedPosition = initialTransform.position;
            shiftedPosition.x += randomShiftX;
            shiftedPosition.y += randomShiftY;

            return shiftedPosition;
        }

        /// <summary>
        /// Bonuses are added, not multiplied, then doubled by the upgrade. Example: happy hour 3,
        /// UFO 2 and party 1 give 1+2+1+0 = 4, or 8 with double income. The int casts drop
        /// fractions, so a 1.5 multiplier adds nothing.
        /// </summary>
        public int GetIncomeMultipliers()
        {
            int completeMult = 1;
            
            completeMult += (int)HappyHourManager.GetInstance().GetCurrentMultiplier() - 1;
            completeMult += (int)UfoManager.GetInstance().GetCurrentIncomeMultiplier() - 1;
            completeMult += (MissionsManager.GetInstance().GetCurrentPartyTimeMultiplier()) - 1;

            if (Reg.upgradeDoubleIncome)
            {
                completeMult *= 2;
            }
            
            return completeMult;
        }
    
    
        public void AddMoneyForSushiTrashing(MergeItem piece)
        {
            HInt sushiTrashingPrice = EconomyManager.GetInstance().GetSushiTrashingPrice(piece.GetTier());
            SpawnFloatingMoneyText(sushiTrashingPrice.Repr(), piece.GetImageTransform().position, 0.6f);
            AddDelayedIncome(sushiTrashingPrice, 0.6f);
        }
        public void SpawnFloatingMoneyText(float amount, Vector3 position, float tweenTime)
        {
            ParticlesManager.GetInstance().SpawnFloatingText((int)amount, position, tweenTime);
        }
    
        public void SpawnFloatingMoneyText(string textAmount, Vector3 position, float tweenTime)
        {
            ParticlesManager.GetInstance().SpawnFloatingText(textAmount, position, tweenTime);
        }
    
        #region Golden Coins
        public ulong GetMoneyHard()
        {
            return moneyHard;
        }

        public string GetMoneyHardString()
        {
            return Utils.FormatNumber(moneyHard);
        }

        public void SetMoneyHard(ulong value)
        {
            moneyHard = value;
        }

        public void AddMoneyHard(ulong value)
        {
            moneyHard += value;
        }

        public void AddMoneyHard(int value)
        {
            AddMoneyHard((ulong)value);
        }
    
        /// <summary>
        /// When the funds are short it can open the hard-currency shop with a sound, and it still
        /// returns false.
        /// </summary>
        public bool SpendMoneyHard(ulong value, bool showHCShopWhenNotSuccessful = false, int tier = -1)
        {
            if (HasMoneyHard(value))
            {
                moneyHard -= value;
                return true;
            }

            if (showHCShopWhenNotSuccessful)
            {
                PopupsManager.GetInstance().ShowPopup(PopupsManager.Type.ShopMoneyHard);
                AudioManager.GetInstance().PlaySound(AudioManager.Sfx.SushiPopup);
            }

            return false;
        }

        public bool HasMoneyHard(ulong value)
        {
            return moneyHard >= value;
        }
    
        #endregion

        /// <summary>
        /// The multiplier badge shows only above x1. The text is written only when it changes, so
        /// the label is not refreshed on every call.
        /// </summary>
        public void UpdateCoinsTexts(
            TextMeshProUGUI textCoinsPerSec, 
            GameObject objectMultiplier, 
            TextMeshProUGUI textMultiplier)
        {
            HInt moneyPerSec = GetMoneyPerSecond();
            textCoinsPerSec.text = String.Format("{0}/sec", moneyPerSec.Repr());

            int multiplier = GetIncomeMultipliers();
            objectMultiplier.SetActive(multiplier > 1);
            string newMultiplierText = string.Format("x{0}", multiplier);
            if(textMultiplier.text != newMultiplierText)
            {
                textMultiplier.text = newMultiplierText; 
            }
        }

        public HInt GetMoneyPerSecond(bool includeMultipliers = true)
        {
            if (includeMultipliers)
            {
                return IncomeManager.GetInstance().GetMoneyPerSecond() * GetIncomeMultipliers();
            }
                      
            return IncomeManager.GetInstance().GetMoneyPerSecond();
        }
    
        public int GetLevel()
        {
            return level;
        }
    
        /// <summary>
        /// Only increases take effect. Each one logs analytics, unlocks slots for the new level and
        /// lets the tutorial refresh.
        /// </summary>
        public void SetLevel(int value)
        {
            if (value > level)
            {
                level = value;

                AnalyticsManager.LogLevelUpEvent();
    
                UpdateAvailableSlots();

                TutorialManager.GetInstance().RefreshTutorialIfNeeded();
            }
        }

        public int GetHighestItemDiscovered()
        {
            return highestSushiDiscovered;
        }

        /// <summary>
        /// Passing -1 reads the highest tier on the board. Mission progress is reported only when
        /// the record rises.
        /// </summary>
        public void UpdateHighestSushiDiscovered(int tier = -1)
        {
            if(tier == -1)
            {
                tier = SlotsManager.GetInstance().GetMaxItemTier();
            }

            if (tier > highestSushiDiscovered)
            {
                highestSushiDiscovered = tier;
                MissionsManager.GetInstance().AddMissionProgress(MissionsManager.Task.DiscoverSushiTier, 1, highestSushiDiscovered);
            }
        }

        /// <summary>
        /// Returns -1 when no unlocked shop item has been stored.
        /// </summary>
        public int GetNewShopItemTier()
        {
            return PlayerPrefs.GetInt(Reg.PREFS_KEY_NEW_SHOP_ITEM_UNLOCKED, -1);
        }

        public bool AreMysteryBoxesUnlocked()
        {
            return SlotsManager.GetInstance().GetMaxItemTier() >= EconomyManager.GetInstance().GetMysteryBoxesUnlockTier();
        }
        
        public SuperSushiMergeGameplayConfig GetGameplayConfig()
        {
            return config;
        }
        
        public Vector2 GetScreenSize()
        {
            return canvasTransform.sizeDelta;
        }

        private void ToggleDebugMenu()
        {
            debugMenu.SetActive(!debugMenu.activeSelf);
        }
        
        /// <summary>
        /// When the board is full, the tier is rolled now and the gift box is queued. Its sound
        /// then plays when UpdateGiftBoxesQueue spawns it.
        /// </summary>
        public void SpawnGiftbox()
        {
            int highestItemDiscovered = GetHighestItemDiscovered();

            EconomyManager econ = EconomyManager.GetInstance();
            if (!IsSpawnSlotAvailable())
            {
                int boxTier = ComputeBoxTier(econ.GetMinSushiTierFromGiftBoxes(highestItemDiscovered), econ.GetMaxItemTierFromGiftBoxes(highestItemDiscovered));
                AddQueuedItemBox(boxTier, ItemBox.Type.Gift);
            }
            else
            {
                SpawnItemBox(econ.GetMinSushiTierFromGiftBoxes(highestItemDiscovered),
                    econ.GetMaxItemTierFromGiftBoxes(highestItemDiscovered), ItemBox.Type.Gift);
                AudioManager.GetInstance().PlaySound(AudioManager.Sfx.SushiGiftAppears);
            }
        }

        public void SubscribeToBalanceChanged(Wallet.OnBalanceChanged onBalanceChanged)
        {
            cashWallet.onBalanceChanged += onBalanceChanged;
        }

        public void UnsubscribeToBalanceChanged(Wallet.OnBalanceChanged onBalanceChanged)
        {
            cashWallet.onBalanceChanged -= onBalanceChanged;
        }

        public void SetAllTimersPaused(bool value)
        {
            Debug.LogWarning($"Timer are paused: {value}");
            for (int i = 0; i < allTimers.Count; i++)
            {
                if (value == true)
                {
                    allTimers[i].Pause();
                }
                else
                {
                    allTimers[i].Resume();
                }
            }
        }
        
        public void ShakeGameWorld(float force, float time, bool damped)
        {
            ShakeManager.Shake(backgroundsContainer, force, time, damped);
            ShakeManager.Shake(SlotsManager.GetInstance().transform, force, time, damped);
        }

        /// <summary>
        /// Fades the alpha toward 0 at 2.5 per second, so a full flash from FlashScreen lasts 0.4
        /// seconds. The image is disabled once the alpha reaches 0.
        /// </summary>
        private void UpdateScreenFlash()
        {
            if (imageScreenFlash.color.a > 0f)
            {
                Color color = imageScreenFlash.color;
                color.a = Mathf.MoveTowards(color.a, 0f, Time.deltaTime * 2.5f);
                imageScreenFlash.color = color;
            }
            
            imageScreenFlash.enabled = imageScreenFlash.color.a > 0f;
        }

        public void FlashScreen()
        {
            imageScreenFlash.color = Color.white;
        }

        #region Enums

        public enum State
        {
            PreStart,
            Running,
            Paused,
            Over,
        }

        #endregion
    }
}
