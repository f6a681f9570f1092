/*
 * An unopened box in a board slot that turns into a tank of its tier when tapped. A click is
 * allowed during the tutorial only on its box-tapping steps. It bumps a persisted open counter,
 * spawns a merge item with this box's tier into the same slot, logs analytics and mission progress
 * by box type, plays type-specific effects and destroys the box. SetType picks the sprite, and
 * AnimateFalling hides the box until a delayed drop animation and screen shake.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;

using Random = UnityEngine.Random;

namespace TankMerger {

    public class ItemBox : Slotable , IPointerClickHandler {
        public enum Type {
            Regular = 0,
            FromShop,
            Gift,
            Mystery,
            Golden,
            BonusFromShop
        }

        /// <summary>
        /// PlayerPrefs key; the count is stored as a decimal string and parsed back as a long in
        /// GetBoxesOpenedCount.
        /// </summary>
        private const string PREFS_BOX_OPEN_COUNT = "boxes_opened_count";

        private int animHashBoxFall = Animator.StringToHash("box_fall");

        public Image imageBox;
        public int tier;

        public Sprite[] typesSprites;

        /// <summary>
        /// Stays Regular until SetType is called.
        /// </summary>
        private Type type;

        public void OnPointerClick(PointerEventData pointerEventData) {
            TutorialManager.Step step = TutorialManager.GetInstance().GetCurrentStep();
            if (!TutorialManager.GetInstance().IsTutorialCompleted()) {
                // Before the tutorial is finished, clicks are ignored except on these steps.
                if (step != TutorialManager.Step.TapBox1 &&
                    step != TutorialManager.Step.TapBox2 &&
                    step != TutorialManager.Step.Generate3rdBox &&
                    step != TutorialManager.Step.Generate4thBox &&
                    step != TutorialManager.Step.TapGeneratedBox1 &&
                    step != TutorialManager.Step.TapGeneratedBox2) {
                    return;
                }
            }

            long count = GetBoxesOpenedCount();
            PlayerPrefs.SetString(PREFS_BOX_OPEN_COUNT , (count + 1).ToString());

            // Keep the slot, since the new item is spawned into it after the box leaves it.
            Slot slot = parentSlot;
            FreeFromParentSlot();
            MergeItem mergeItem = GameController.GetInstance().SpawnSushi(slot);
            mergeItem.SetTier(tier);
            TrackClickingOnBox();
            HandleOnClickAudioVisualEffects(mergeItem , slot);

            // Every box counts toward the general mission; only Gift and Mystery also count toward
            // their own missions.
            MissionsManager.GetInstance().AddMissionProgress(MissionsManager.Task.OpenXBoxes , 1);
            switch(type) {
                case Type.Gift:
                    MissionsManager.GetInstance().AddMissionProgress(MissionsManager.Task.OpenXBoxesGift , 1);
                    break;
                case Type.Mystery:
                    MissionsManager.GetInstance().AddMissionProgress(MissionsManager.Task.OpenXBoxesMystery , 1);
                    break;
            }

            TutorialManager.GetInstance().HideAllHints();
            TweenManager.GetInstance().RemoveTweensFromTransform(transform , false);
            Destroy(gameObject);
        }

        private void HandleOnClickAudioVisualEffects(MergeItem mergeItem , Slot slot) {
            ParticlesManager.GetInstance().PlayFlashParticle(transform.position);
            // Gift and Mystery boxes show the reward popup, Golden shows the level-up popup, and
            // every other type only plays the open sound.
            if(type == Type.Mystery || type == Type.Gift) {
                PopupsManager.GetInstance().ShowGiftBoxOpenedPopup(mergeItem , type);
                AudioManager.GetInstance().PlaySound(AudioManager.Sfx.SushiGiftReward);
            } else if(type == Type.Golden) {
                PopupsManager.GetInstance().ShowPopupLevelUpSushiFromShop(this , slot);
                AudioManager.GetInstance().PlaySound(AudioManager.Sfx.SushiGiftReward);
            } else {
                AudioManager.GetInstance().PlaySound(AudioManager.Sfx.ItemBoxOpened);
            }
            TweenManager.GetInstance().RemoveTweensFromTransform(transform , false);
        }

        private void TrackClickingOnBox() {
            switch(type) {
                case Type.Gift:
                    // Analytics get 1-based tiers, so tier 0 is reported as 1.
                    AnalyticsManager.LogBonusEvent(AnalyticsManager.GiftboxEvent.GiftboxWindowOpened , tier + 1);
                    break;
                case Type.Mystery:
                    AnalyticsManager.LogEventMysteryBox(AnalyticsManager.MysteryBoxEvent.MysteryboxWindowOpen , tier + 1);
                    break;
                default:
                    break;
            }
        }

        public Type GetBoxType() {
            return type;
        }

        /// <summary>
        /// typesSprites is indexed by the enum value, so it needs one sprite per Type in
        /// declaration order, six in all.
        /// </summary>
        public void SetType(Type newType) {
            type = newType;
            imageBox.overrideSprite = typesSprites[(int)type];
        }

        /// <summary>
        /// Checks against the highest tier the shop allows for the current progress. For example,
        /// tier 3 with two tiers to add needs a shop maximum of at least 5.
        /// </summary>
        public bool CanBeUpgraded(int tiersToUpgrade = 1) {
            int highestItemDiscovered = GameController.GetInstance().GetHighestItemDiscovered();
            int maxBoxTier = EconomyManager.GetInstance().GetMaxShopTier(highestItemDiscovered);
            return maxBoxTier >= tier + tiersToUpgrade;
        }

        public static long GetBoxesOpenedCount() {
            return System.Convert.ToInt64(PlayerPrefs.GetString(PREFS_BOX_OPEN_COUNT , "0"));
        }

        private IEnumerator AnimateFallingAfterDelay(float delay) {
            yield return new WaitForSeconds(delay);
            transform.localScale = Vector3.one;
            Animator anim = GetComponent<Animator>();
            if(anim != null) {
                anim.Play(animHashBoxFall);
            }
            GameController.GetInstance().ShakeGameWorld(10 , 0.5f , true);
        }

        /// <summary>
        /// Scale zero hides the box during the delay. The coroutine runs on GameController, so it
        /// is not stopped when this object is disabled.
        /// </summary>
        public void AnimateFalling(float delay) {
            transform.localScale = Vector3.zero;
            GameController.GetInstance().StartCoroutine(AnimateFallingAfterDelay(delay));
        }
    }
}
