/*
 * Shows a randomly picked reward as a sprite and caption each time the popup is enabled, and
 * grants it when the popup's own Button is clicked. PickReward chooses from the rewards that are
 * currently available. Its enum value indexes the serialized sprite and name arrays. OnClick
 * grants the reward, hides the popup and unpauses the game timers, which PopupIntermissionsIntro
 * leaves paused on its reward path.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace TankMerger.Popups
{
    public class PopupIntermissionsReward : Popup
    {
        [SerializeField] private Image rewardImage = default;
        [SerializeField] private TextMeshProUGUI rewardSubtitle = default;
    
        [Header("These must be in order of enum Reward")]
        [SerializeField] private Sprite[] rewardSprites = default;
        [SerializeField] private string[] rewardNames = default;

        /// <summary>
        /// Last serves as the "nothing picked" value until OnEnable runs; AwardReward logs an error
        /// if it is still set.
        /// </summary>
        private Reward currentReward = Reward.Last;
        
        private enum Reward
        {
            FireMode,
            GiftBox,
            GoldenBoxes,
            Last,
        }
        
        private void Awake()
        {
            // The Button is looked up on the same GameObject; the listener is removed again in
            // OnDestroy.
            GetComponent<Button>().onClick.AddListener(OnClick);
        }

        private void OnDestroy()
        {
            GetComponent<Button>().onClick.RemoveListener(OnClick);
        }

        private void OnEnable()
        {
            base.OnEnable();

            // A new pick on every enable, so reopening the popup can show a different reward.
            this.currentReward = PickReward();
            this.rewardImage.sprite = this.rewardSprites[(int)currentReward];
            rewardSubtitle.text = this.rewardNames[(int)currentReward];
        }

        private void OnClick()
        {
            // Grants the reward before hiding the popup, while currentReward still holds the shown
            // choice.
            AwardReward();
            PopupsManager.GetInstance().HidePopup(this);
            GameController.GetInstance().SetAllTimersPaused(false);
        }

        private void AwardReward()
        {
            switch (currentReward)
            {
                case Reward.FireMode:
                    AwardFireMode();
                    break;
                case Reward.GiftBox:
                    AwardGiftBox();
                    break;
                case Reward.GoldenBoxes:
                    AwardGoldenBoxes();
                    break;
                default:
                    Debug.LogError($"Trying to award wrong award: {currentReward}");
                    break;
            }
        }

        private void AwardGoldenBoxes()
        {
            UfoManager.GetInstance().SpawnGoldBoxes();
        }

        private void AwardGiftBox()
        {
            GameController.GetInstance().SpawnGiftbox();
        }

        private void AwardFireMode()
        {
            UfoManager.GetInstance().EnableOffer(UfoManager.OfferType.FireMode);
        }

        private Reward PickReward()
        {
            // GiftBox is always available, so the list is never empty and the index below is
            // always valid.
            var availableRewards = new List<Reward>
                                   {
                                       Reward.GiftBox,
                                   };
        
            if (UfoManager.GetInstance().AreGoldBoxesUnlocked())
            {
                availableRewards.Add(Reward.GoldenBoxes);
            }

            // The int overload of Random.Range excludes the maximum. With two entries, idx is 0 or
            // 1, so each reward has an equal chance.
            var idx = Random.Range(0, availableRewards.Count);
            return availableRewards[idx];
        }
    }
}
