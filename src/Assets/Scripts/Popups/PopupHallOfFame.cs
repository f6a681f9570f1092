/*
 * Shows the celebrity customers the player has unlocked as portraits, followed by empty
 * placeholders for the rest. On each enable it reads the unlocked flags from MissionsManager,
 * creates the portrait instances the first time, fills unlocked celebrities from the front and
 * marks the remaining slots as empty. The back button returns to the missions popup, the close
 * button hides all popups, and Update keeps the hard-currency label current.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace TankMerger
{
    public class PopupHallOfFame : Popup
    {
        [SerializeField]
        private CelebrityPortrait celebrityPortraitPrefab = default;
        [SerializeField]
        private Transform contentContainer = default;
        [SerializeField]
        private Button backButton = default;
        [SerializeField]
        private Button closeButton = default;
        [SerializeField]
        public TextMeshProUGUI textHardCurrency;

        /// <summary>
        /// Created on the first enable and reused afterwards, so its length stays at the celebrity
        /// count seen at that time.
        /// </summary>
        private CelebrityPortrait[] portraits;

        private void Awake()
        {
            // The listeners are added in Awake, which runs once per instance, so opening the popup
            // again does not stack duplicate handlers.
            backButton.onClick.AddListener(ShowMissionsPopup);
            closeButton.onClick.AddListener(CloseWindow);
        }

        private void Update()
        {
            if (textHardCurrency != null)
            {
                textHardCurrency.text = GameController.GetInstance().GetMoneyHardString();
            }
        }

        private void CloseWindow()
        {
            PopupsManager.GetInstance().HideAllPopups();
            AnalyticsManager.LogMissionEvent(AnalyticsManager.MissionEvent.HallOfFameClosed, 0, 0);
        }

        private void ShowMissionsPopup()
        {
            AnalyticsManager.LogMissionEvent(AnalyticsManager.MissionEvent.HallOfFameBack, 0, 0);
            PopupsManager.GetInstance().HidePopup(this);
            PopupsManager.GetInstance().ShowPopup(PopupsManager.Type.PopupMissions);
            // Going back also logs HallOfFameClosed after HallOfFameBack, so both exits record a
            // close.
            AnalyticsManager.LogMissionEvent(AnalyticsManager.MissionEvent.HallOfFameClosed, 0, 0);
        }

        private void OnEnable()
        {
            base.OnEnable();

            AudioManager.GetInstance().PlaySound(AudioManager.Sfx.SushiPopup, 1f);
            AnalyticsManager.LogMissionEvent(AnalyticsManager.MissionEvent.HallOfFameClicked, 0, 0);

            MissionsManager mManager = MissionsManager.GetInstance();
            bool[] celebrities = mManager.GetUnlockedCelebrities();
            // Portraits are created only on the first open. Later opens reuse them, which relies
            // on the celebrity count staying the same.
            InitializePortraits(celebrities.Length);

            CustomerImagesConfig customerImages = mManager.customersImagesConfig;
            MissionsManager.CustomerDesc[] customerDescriptions = mManager.config.customers;

            FillPortraits(celebrities, customerDescriptions, customerImages);
            AnalyticsManager.LogMissionEvent(AnalyticsManager.MissionEvent.HallOfFameOpened, 0, 0);
        }

        private void FillPortraits(bool[] celebrities, MissionsManager.CustomerDesc[] customerDescriptions, CustomerImagesConfig customerImages)
        {
            // Unlocked celebrities are packed to the front regardless of their index. With flags
            // [false, true, false, true], portraits 0 and 1 show customers 1 and 3, and portraits
            // 2 and 3 are empty.
            int lastInhabitedPortrait = InhabitPortraits(celebrities, customerDescriptions, customerImages);
            FillEmptyPortraits(celebrities.Length, lastInhabitedPortrait);
        }

        private int InhabitPortraits(bool[] celebrities, MissionsManager.CustomerDesc[] customerDescriptions, CustomerImagesConfig customerImages)
        {
            int portraitIndex = 0;
            for (int i = 0; i < celebrities.Length; i++)
            {
                if (celebrities[i])
                {
                    // The unlocked flags and the customer descriptions are indexed in parallel, so
                    // flag i belongs to description i.
                    MissionsManager.CustomerDesc customerDesc = customerDescriptions[i];
                    MissionsManager.CustomerImageSet customerImageSet = customerImages.GetSetByName(customerDesc.imageSetName);
                    portraits[portraitIndex].InitializeInhabited(customerDesc, customerImageSet);
                    portraitIndex++;
                }
            }
            // The number of filled portraits is also the index of the first empty portrait.
            return portraitIndex;
        }

        private void FillEmptyPortraits(int celebritiesCount, int lastInhabitedPortrait)
        {
            for (int i = lastInhabitedPortrait; i < celebritiesCount; i++)
            {
                portraits[i].InitializeEmpty();
            }
        }

        private void InitializePortraits(int amount)
        {
            // This guard makes later calls do nothing, even if the amount has changed.
            if (portraits == null)
            {
                portraits = new CelebrityPortrait[amount];
                for (int i = 0; i < portraits.Length; i++)
                {
                    portraits[i] = Instantiate(celebrityPortraitPrefab, contentContainer);
                }
            }
        }
    }
}
