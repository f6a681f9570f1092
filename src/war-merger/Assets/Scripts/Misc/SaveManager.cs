/*
 * Persists and restores the game state as one SaveData object. SaveGame gathers values from the
 * game's singleton managers and board slots, then writes them under one key through the HUF local
 * save API. LoadGame reads that object back, rebuilds slot contents, pushes every value into the
 * same managers and then fires OnSaveLoaded. Reading first looks for a JSON save under an older
 * PlayerPrefs key; when one is found, it is moved to the new key and the old key is deleted, so
 * the migration runs once. Celebrity unlock flags are resized on load to fit the current customer
 * config.
 */
using Firebase.RemoteConfig;
using HUF.Save.API;
using TankMerger.Enemies;
using UnityEngine;

namespace TankMerger
{
    public class SaveManager : MonoBehaviour
    {
        /// <summary>
        /// Key under which the current format is stored in HUF local save; LoadSaveData and
        /// SaveNewData both depend on this same value.
        /// </summary>
        private const string WarMergerSaveDataKey = "WAR_MERGER_SAVE_DATA";
        private static readonly AppVersionUpdateTracker appVersionUpdateTracker = new AppVersionUpdateTracker();

        /// <summary>
        /// Fired at the end of LoadGame, after every manager has received its restored values, so
        /// listeners see the complete state.
        /// </summary>
        public static EventDelegate OnSaveLoaded;

        public static void SaveGame()
        {
            // When the tracker reports IsMinimumVersion as false, the method returns before
            // reading anything, so the stored save stays as it was.
            if (!appVersionUpdateTracker.IsMinimumVersion())
            {
                Debug.LogWarning("Skipped saving game state to prevent data corruption!");
                return;
            }

            SaveData saveData = new SaveData();
            saveData.level = GameController.GetInstance().GetLevel();
            // Money is stored as a string, and LoadGame passes that same string back to SetMoney.
            saveData.money = GameController.GetInstance().GetMoney().ToString();
            saveData.highestSushiDiscovered = GameController.GetInstance().GetHighestItemDiscovered();
            saveData.moneyHard = GameController.GetInstance().GetMoneyHard();
            saveData.sushiBuyCount = EconomyManager.GetInstance().GetItemBuyCount();
            saveData.upgradeDoubleIncome = Reg.upgradeDoubleIncome;
            saveData.upgradeBoxesLevel = Reg.upgradeBoxesLevel;

            // Base building levels are saved only when a BaseManager instance exists; otherwise
            // the field keeps whatever value SaveData starts with.
            if (BaseManager.GetInstance() != null)
            {
                saveData.baseBuildingsLevels = BaseManager.GetInstance().GetBuildingsLevels();
            }

            Slot[] slots = SlotsManager.GetInstance().GetSlots();
            // Each slot index records at most one kind of content. Because of the else-if order, a
            // merge item's tier wins over a box, and a box wins over a coin bag. LoadGame reads
            // the arrays in the same order, so the two methods must stay in step.
            for (int i = 0; i < slots.Length; i++)
            {
                MergeItem mergeItem = slots[i].GetMergeItem();
                ItemBox itemBox = slots[i].GetItemBox();
                ItemCoinBag itemCoinBag = slots[i].GetCoinBag();

                if (mergeItem != null)
                {
                    saveData.slotTiers[i] = mergeItem.GetTier();
                }
                else if (itemBox != null)
                {
                    saveData.slotBoxType[i] = (int)itemBox.GetBoxType();
                    saveData.slotBoxTier[i] = itemBox.tier;
                }
                else if (itemCoinBag != null)
                {
                    saveData.slotCoinBags[i] = true;
                }
            }

            saveData.delayedBoxes = GameController.GetInstance().GetDelayedBoxesQueue();

            // Missions are copied only when some exist. UpdateStringValues runs first so each
            // mission's amounts are carried in its string fields, which LoadGame turns back into
            // amounts.
            if (MissionsManager.GetInstance().HasMissions())
            {
                MissionsManager.Mission[] missions = MissionsManager.GetInstance().GetCurrentMissions();
                for (int i = 0; i < missions.Length; i++)
                {
                    missions[i].UpdateStringValues();
                }

                saveData.missions = missions;
            }

            saveData.customerId = MissionsManager.GetInstance().GetCurrentCustomerId();

            SaveUnlockedCelebrities(saveData);

            saveData.bossSaveData = BossManager.GetInstance().GetSaveData();

            saveData.enemiesSaveData = EnemiesManager.GetInstance().GetEnemiesSaveData();

            SaveNewData(saveData);
        }

        /// <summary>
        /// Copies one unlock flag per customer in the current config. It records that count in
        /// numberOfCelebrities so a later load can compare it with a config that has grown.
        /// </summary>
        private static void SaveUnlockedCelebrities(SaveData data)
        {
            data.numberOfCelebrities = MissionsManager.GetInstance().config.customers.Length;
            data.celebritiesUnlocked = new bool[data.numberOfCelebrities];
            
            bool[] unlockedCelebrities = MissionsManager.GetInstance().GetUnlockedCelebrities();
            for (int i = 0; i < data.numberOfCelebrities; i++)
                data.celebritiesUnlocked[i] = unlockedCelebrities[i];
        }

        /// <summary>
        /// Always returns true. Every slot is cleared before saved contents are spawned, so loading
        /// onto a board that already holds items replaces them rather than adding to them.
        /// </summary>
        public static bool LoadGame()
        {
            SaveData saveData = LoadSaveData();

            GameController.GetInstance().SetLevel(saveData.level);
            GameController.GetInstance().UpdateHighestSushiDiscovered(saveData.highestSushiDiscovered);
            GameController.GetInstance().SetMoney(saveData.money);
            GameController.GetInstance().SetMoneyHard(saveData.moneyHard);

            EconomyManager.GetInstance().SetItemBuyCount(saveData.sushiBuyCount);

            Reg.upgradeDoubleIncome = saveData.upgradeDoubleIncome;
            Reg.upgradeBoxesLevel = saveData.upgradeBoxesLevel;

            if (BaseManager.GetInstance() != null)
            {
                BaseManager.GetInstance().SetBuildingsLevels(saveData.baseBuildingsLevels);
            }

            Slot[] availableSlots = SlotsManager.GetInstance().GetSlots();
            for (int i = 0; i < availableSlots.Length; i++)
            {
                availableSlots[i].ClearItem();
            }

            if (saveData.slotTiers != null)
            {
                for (int i = 0; i < availableSlots.Length; i++)
                {
                    // A negative tier means there is no merge item here, so the check falls
                    // through to the box type and then to the coin-bag flag, mirroring the order
                    // used in SaveGame.
                    if (saveData.slotTiers[i] >= 0)
                    {
                        MergeItem mergeItem = GameController.GetInstance().SpawnSushi(availableSlots[i]);
                        mergeItem.SetTier(saveData.slotTiers[i]);
                    }
                    else if (saveData.slotBoxType[i] >= 0)
                    {
                        GameController.GetInstance().SpawnItemBox(availableSlots[i], (ItemBox.Type)saveData.slotBoxType[i], saveData.slotBoxTier[i]);
                    }
                    else if (saveData.slotCoinBags[i])
                    {
                        CoinsBagManager.GetInstance().SpawnCoinsBag(availableSlots[i]);
                    }
                }
            }

            if (saveData.delayedBoxes != null)
            {
                GameController.GetInstance().AddDelayedBoxes(saveData.delayedBoxes);
            }

            // Saved missions replace the current ones only when there are exactly MAX_MISSIONS of
            // them; otherwise the manager keeps its current missions. Amounts are rebuilt from the
            // string fields before the array is handed over.
            if (saveData.missions != null && saveData.missions.Length == MissionsManager.MAX_MISSIONS)
            {
                for (int i = 0; i < saveData.missions.Length; i++)
                {
                    saveData.missions[i].SetCurrentAmountsFromStringValues();
                }
                MissionsManager.GetInstance().SetCurrentMissions(saveData.missions);
            }

            // Runs whether or not missions were restored.
            MissionsManager.GetInstance().UpdateMissionsCompletedCount();
            MissionsManager.GetInstance().SetCurrentCustomerId(saveData.customerId);
            
            LoadUnlockedCelebrities(saveData);

            if (saveData.bossSaveData != null)
            {
                BossManager.GetInstance().LoadSaveData(saveData.bossSaveData);
            }

            if (saveData.enemiesSaveData != null)
            {
                EnemiesManager.GetInstance().LoadSaveData(saveData.enemiesSaveData);
            }

            OnSaveLoaded.Fire();
            
            return true;
        }

        /// <summary>
        /// Returns the old-format save when its PlayerPrefs key exists, after writing it under the
        /// new key and deleting the old key. Otherwise it returns the HUF value, or a fresh
        /// SaveData when nothing is stored.
        /// </summary>
        private static SaveData LoadSaveData()
        {
            SaveData loadedData = LoadOldSave();
            if (loadedData != null)
            {
                MigrateSaveDataToNewFormat(loadedData);
                Debug.Log("Migrated Old save data to new format");
            }
            else
            {
                loadedData = HUF.Save.API.HSave.Local.GetCustom(WarMergerSaveDataKey,  new SaveData());
            }
            
            return loadedData;
        }

        private static string GetOldSavePath<T>()
        {
            // For SaveData this gives "HFramework.CustomSave.SaveData".
            return string.Format("{0}.{1}", "HFramework.CustomSave", typeof(T).Name);
        }

        private static void MigrateSaveDataToNewFormat(SaveData data)
        {
            // The old key is deleted before the data is written under the new key, so the next
            // load takes the HUF path.
            PlayerPrefs.DeleteKey(GetOldSavePath<SaveData>());
            SaveNewData(data);
        }

        private static void SaveNewData(SaveData data)
        {
            HUF.Save.API.HSave.Local.SetCustom(WarMergerSaveDataKey, data);
        }

        private static SaveData LoadOldSave()
        {
            string oldSavePath = GetOldSavePath<SaveData>();
            Debug.Log("trying to load save from path: " + oldSavePath);
            if (PlayerPrefs.HasKey(oldSavePath))
            {
                return JsonUtility.FromJson<SaveData>(PlayerPrefs.GetString(oldSavePath));
            }
            return null;
        }

        /// <summary>
        /// Builds a flag array sized by GetNumberOfCelebrities and fills each entry from the saved
        /// flags. Example: with 3 saved flags and 5 customers in the config, the size is 5, entries
        /// 0–2 come from the save and entries 3–4 are false.
        /// </summary>
        private static void LoadUnlockedCelebrities(SaveData data)
        {
            int customersNumberInConfig = MissionsManager.GetInstance().config.customers.Length;
            int numberOfCelebrities = GetNumberOfCelebrities(data.numberOfCelebrities, customersNumberInConfig);
            
            var celebritiesUnlocked = new bool[numberOfCelebrities];
            for (var customerNumber = 0; customerNumber < numberOfCelebrities; customerNumber++)
                celebritiesUnlocked[customerNumber] = IsCustomerUnlocked(data, customerNumber);

            MissionsManager.GetInstance().SetUnlockedCelebrities(celebritiesUnlocked);
        }

        private static bool IsCustomerUnlocked(SaveData data, int customerNumber)
        {
            if (data.celebritiesUnlocked == null)
                return false;
            
            // Indices past the end of the saved array count as locked, which covers a config that
            // has added customers since the save was made.
            return 
                customerNumber < data.celebritiesUnlocked.Length && data.celebritiesUnlocked[customerNumber];
        }

        /// <summary>
        /// Uses the config count when the save recorded 0, or fewer celebrities than the config
        /// has; otherwise it keeps the saved count. Example: saved 0 with config 4 gives 4; saved 6
        /// with config 4 gives 6.
        /// </summary>
        private static int GetNumberOfCelebrities(int numberOfCelebrities, int customersNumberInConfig)
        {
            if (numberOfCelebrities == 0 || numberOfCelebrities < customersNumberInConfig)
                return customersNumberInConfig;

            return numberOfCelebrities;
        }
    }
}
