/*
 * Drives the missions popup. On enable it closes itself if a party is running; otherwise it plays
 * a sound, logs analytics and fills every mission row through RefreshStuff, which also generates a
 * new mission set when none exist. Each frame, Update re-reads hard currency, the difficulty
 * sprite and, for each row, which ad, checkmark and skip controls to show. Skipping spends hard
 * currency to complete a mission, and watching an ad adds about a tenth of the target to its
 * progress in a callback. Once all missions are complete, the start button lets the player start
 * the party, which clears the missions and opens the reward popup.
 */
using UnityEngine.UI;
using TMPro;
using System;
using UnityEngine;

namespace TankMerger
{
    public class PopupMissions : Popup
    {
        /// <summary>
        /// Serializable so each row's widget references can be assigned in the inspector, one
        /// instance per mission slot.
        /// </summary>
        [Serializable]
        public class MissionVisuals
        {
            public GameObject imageCheckmark;
            public TextMeshProUGUI textMissionDesc;
            public Image amountIcon;
            public TextMeshProUGUI amountText;
            public GameObject skipObject;
            public TextMeshProUGUI textSkipPrice;
            public Image progressBarFill;
            public TextMeshProUGUI textAdRewardAmount;

            public Button watchAdButton;
            public Button watchAdInactiveButton;
        }
        /// <summary>
        /// Sized to MissionsManager.MAX_MISSIONS; both loops index the current missions list by
        /// these row indices, so that list needs at least as many entries as this array.
        /// </summary>
        public MissionVisuals[] missionVisuals = new MissionVisuals[MissionsManager.MAX_MISSIONS];

        public Image imageDifficulty;

        public TextMeshProUGUI textDescription;
        public Button buttonStartEvent;
        public GameObject buttonStartEventTextInactive;
        public GameObject buttonStartEventTextActive;
        public TextMeshProUGUI textHardCurrency;

        public TextMeshProUGUI textRewardHCAmount;
        public TextMeshProUGUI textRewardCoinsMultiplierValue;
        public TextMeshProUGUI textRewardCoinsMultiplierTime;
        
        private void OnEnable()
        {
            base.OnEnable();

            // Returning before the sound, analytics and refresh keeps the window from being used
            // while a party is active.
            if (MissionsManager.GetInstance().IsPartyActive())
            {
                gameObject.SetActive(false);
                return;
            }

            AudioManager.GetInstance().PlaySound(AudioManager.Sfx.SushiPopup);
            AnalyticsManager.LogMissionEvent(AnalyticsManager.MissionEvent.MissionsWindowOpened, 0, 0);
            // An interstitial is requested only when the window opens with every mission already
            // complete.
            if (MissionsManager.GetInstance().AreAllMissionsCompleted())
            {
                AdManager.GetInstance().ShowInterstitialOnSuccessfulMission();
            }
            RefreshStuff();
        }

        private void OnDisable()
        {
            base.OnDisable();
            AnalyticsManager.LogMissionEvent(AnalyticsManager.MissionEvent.MissionWindowClose, 0, 0);
        }

        /// <summary>
        /// Polled every frame so the balance, ad availability and completion state stay current
        /// when they change elsewhere; textHardCurrency may be unassigned, but imageDifficulty is
        /// used unchecked.
        /// </summary>
        private void Update()
        {
            if (textHardCurrency != null)
            {
                textHardCurrency.text = GameController.GetInstance().GetMoneyHardString();
            }

            SetWatchAdButtonAvailability();

            imageDifficulty.overrideSprite = MissionsManager.GetInstance().GetCurrentDifficultySprite();
        }

        /// <summary>
        /// For an incomplete mission, exactly one of watchAdButton and watchAdInactiveButton shows,
        /// chosen by ad availability; for a complete one neither shows. The checkmark and skip
        /// object always take opposite states.
        /// </summary>
        private void SetWatchAdButtonAvailability()
        {
            var isAdAvailable = AdManager.GetInstance().IsAdAvailable();
            var missions = MissionsManager.GetInstance().GetCurrentMissions();
            for(int missionIndex = 0; missionIndex < missionVisuals.Length; missionIndex++)
            {
                var missionVisual = missionVisuals[missionIndex];
                var mission = missions[missionIndex];
                var isMissionCompleted = MissionsManager.GetInstance().IsMissionCompleted(mission);
                missionVisual.watchAdButton.gameObject.SetActive(isMissionCompleted == false && isAdAvailable);
                missionVisual.watchAdInactiveButton.gameObject.SetActive(isMissionCompleted == false && isAdAvailable == false);
                missionVisual.imageCheckmark.SetActive(isMissionCompleted);
                missionVisual.skipObject.SetActive(isMissionCompleted == false);
            }
        }

        /// <summary>
        /// The party is started and the celebrity unlock saved before the missions are cleared, and
        /// this popup is hidden before the reward popup is shown.
        /// </summary>
        public void OnClickStartEvent()
        {
            AnalyticsManager.LogMissionEvent(AnalyticsManager.MissionEvent.StartEventClicked);
            MissionsManager.GetInstance().StartParty();
            MissionsManager.GetInstance().SaveNewCelebrityUnlocked();
            MissionsManager.GetInstance().ClearMissions();
            gameObject.SetActive(false);
            PopupsManager.GetInstance().ShowPopup(PopupsManager.Type.PopupMissionsReward);
        }

        /// <summary>
        /// missionIndex comes from the button binding and must fall within the current missions
        /// list. On a successful hard-currency spend the mission is completed and the rows
        /// refreshed; otherwise only a buy-hard event is logged and nothing else changes.
        /// </summary>
        public void OnClickSkipMission(int missionIndex)
        {
            var missions = MissionsManager.GetInstance().GetCurrentMissions();
            var mission = missions[missionIndex];
            var amountElecronNeeded = MissionsManager.GetInstance().GetMissionHCPrice(mission);
            AnalyticsManager.LogMissionEvent(AnalyticsManager.MissionEvent.TradeHardClicked);
            var success = GameController.GetInstance().SpendMoneyHard((ulong)amountElecronNeeded);
            if (success)
            {
                MissionsManager.GetInstance().CompleteMission(mission);
                RefreshStuff();
            }
            else
            {
                AnalyticsManager.LogMissionEvent(AnalyticsManager.MissionEvent.BuyHardClicked);
            }
        }

        /// <summary>
        /// Reward and percentage are computed once, before the ad, so the click, start and finish
        /// events all report the same values. The callback acts only when adFinished is true. It
        /// then adds the reward, clamps progress at amountNeeded, logs subtask completion and, if
        /// every mission is now done, a completion event. Example: needed 45, current 42, reward 5
        /// gives 47, which is clamped to 45.
        /// </summary>
        public void OnClickProgressMissionViaAd(int missionIndex)
        {
            var missions = MissionsManager.GetInstance().GetCurrentMissions();
            var mission = missions[missionIndex];
            var reward = CalculateAdMissionReward(mission);
            var rewardPercentage = CalculateAdMissionRewardPercentage(mission);
            AnalyticsManager.LogMissionEvent(AnalyticsManager.MissionEvent.MissionAdClicked, missionIndex, rewardPercentage);
            var onAdFinished = new AdManager.OnAdFinished((adFinished) =>
            {
                if (adFinished == true)
                {
                    AnalyticsManager.LogMissionEvent(AnalyticsManager.MissionEvent.MissionAdFinished, missionIndex, rewardPercentage);
                    mission.currentAmount += reward;
                    if (mission.currentAmount >= mission.amountNeeded)
                    {
                        mission.currentAmount = mission.amountNeeded;
                        AnalyticsManager.LogMissionEvent(AnalyticsManager.MissionEvent.SubtaskCompleted, missionIndex, 0);
                        if (MissionsManager.GetInstance().AreAllMissionsCompleted())
                        {
                            AnalyticsManager.LogMissionEvent(AnalyticsManager.MissionEvent.CompleteMission);
                        }
                    }
                    RefreshStuff();
                }
            });
            AnalyticsManager.LogMissionEvent(AnalyticsManager.MissionEvent.MissionAdStarted, missionIndex, rewardPercentage);
            AdManager.GetInstance().ShowAd(onAdFinished);
        }

        /// <summary>
        /// Missions are regenerated and the attempt number bumped only when none exist. Each row
        /// then gets its name, its icon (left unchanged when the mission has none), current/needed
        /// text, skip price, progress fill and ad reward label. currentMissionsCompleted starts
        /// true and any incomplete row clears it; the result gates the start button and swaps its
        /// active and inactive labels.
        /// </summary>
        private void RefreshStuff()
        {
            if (MissionsManager.GetInstance().HasMissions() == false)
            {
                MissionsManager.GetInstance().GenerateNewMissions();
                MissionsManager.BumpMissionAttemptNumber();
            }

            var missions = MissionsManager.GetInstance().GetCurrentMissions();

            var currentMissionsCompleted = true;
            for (int missionIndex = 0; missionIndex < missionVisuals.Length; missionIndex++)
            {
                var mission = missions[missionIndex];
                if (MissionsManager.GetInstance().IsMissionCompleted(mission) == false)
                {
                    currentMissionsCompleted = false;
                }
                missionVisuals[missionIndex].textMissionDesc.text = mission.name;
                if (mission.iconSprite != null) { missionVisuals[missionIndex].amountIcon.overrideSprite = mission.iconSprite; }
                missionVisuals[missionIndex].amountText.text = mission.currentAmount.Repr() + "/" + mission.amountNeeded.Repr();
                missionVisuals[missionIndex].textSkipPrice.text = "" + MissionsManager.GetInstance().GetMissionHCPrice(mission);

                missionVisuals[missionIndex].progressBarFill.fillAmount = CalculateFillAmout(mission);

                missionVisuals[missionIndex].textAdRewardAmount.text = FillMissionAdRewardText(mission);
            }

            buttonStartEvent.interactable = currentMissionsCompleted;
            buttonStartEventTextActive.SetActive(currentMissionsCompleted);
            buttonStartEventTextInactive.SetActive(!currentMissionsCompleted);

            // The party reward values come from MissionsManager and replace the {X} placeholder in
            // each label; the duration is first formatted by Utils.FormatTime.
            textRewardHCAmount.text = textRewardHCAmount.text.Replace("{X}", "" + MissionsManager.GetInstance().GetHcRewardForPartyStart());
            textRewardCoinsMultiplierValue.text = textRewardCoinsMultiplierValue.text.Replace("{X}", "" + MissionsManager.GetInstance().GetPartyTimeIncomeMultiplier());
            var partyDurationText = Utils.FormatTime(MissionsManager.GetInstance().GetPartyTimeDuration());
            textRewardCoinsMultiplierTime.text = textRewardCoinsMultiplierTime.text.Replace("{X}", partyDurationText);
        }

        /// <summary>
        /// Fill fraction for the progress image: both amounts pass through HInt.Reduce, are
        /// converted to float and divided, so 30 of 120 fills 0.25.
        /// </summary>
        private static float CalculateFillAmout(MissionsManager.Mission currentMission)
        {
            var currentAmount = currentMission.currentAmount;
            var amountNeeded = currentMission.amountNeeded;
            HInt.Reduce(ref currentAmount, ref amountNeeded);
            return currentAmount.ToFloat() / amountNeeded.ToFloat();
        }

        /// <summary>
        /// Builds a label such as "5 Free" from the same reward the ad callback adds.
        /// </summary>
        private static string FillMissionAdRewardText(MissionsManager.Mission currentMission)
        {
            var reward = CalculateAdMissionReward(currentMission);
            var rewardText = $"{reward.Repr()}";
            return $"{rewardText} Free";
        }

        /// <summary>
        /// The reward is a tenth of amountNeeded. Below 100 it is rounded up through floats, so 45
        /// gives ceil(4.5) = 5 and 7 gives 1; from 100 upward HInt division is used, so 250 gives
        /// 25.
        /// </summary>
        private static HInt CalculateAdMissionReward(MissionsManager.Mission currentMission)
        {
            if (currentMission.amountNeeded < 100)
            {
                return new HInt((HInt)Mathf.Ceil(currentMission.amountNeeded.ToFloat() / 10));
            }
            else
            {
                return currentMission.amountNeeded / 10;
            }
        }

        /// <summary>
        /// Reward as a whole percentage of amountNeeded, truncated by the int cast and sent only to
        /// analytics; a reward of 5 against 45 gives 11.
        /// </summary>
        private static int CalculateAdMissionRewardPercentage(MissionsManager.Mission currentMission)
        {
            var amountNeeded = currentMission.amountNeeded;
            var reward = CalculateAdMissionReward(currentMission);
            HInt.Reduce(ref reward, ref amountNeeded);
            return (int)((reward.ToFloat() / amountNeeded.ToFloat()) * 100);
        }
    }
}
