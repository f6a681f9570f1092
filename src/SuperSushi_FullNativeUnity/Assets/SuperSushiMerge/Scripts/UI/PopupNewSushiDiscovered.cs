/*
 * Presents a newly discovered merge tier. Setup, given the tier, fills the icons, name, damage
 * text and unlock banners. OnEnable then either plays a two-stage intro, in which two
 * previous-tier icons slide together before the new item appears, or shows the new item at once.
 * TweenManager moves the icons, and the finish callback on the first icon's move tween swaps the
 * intro for the new item. Closing logs analytics, requests an interstitial and raises the
 * full-screen-popup-hidden event.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

namespace TankMerger
{
    public class PopupNewSushiDiscovered : Popup
    {
        public Image sushiIcon;
        public Image rotatingBackground;
        public TextMeshProUGUI textSushiName;
        public TextMeshProUGUI textDamage;
        /// <summary>
        /// Template holding the {X} placeholder, captured on the first Setup so each later call
        /// substitutes into the unreplaced text.
        /// </summary>
        private string originalDamageText;

        public GameObject newThingUnlockedText;
        public Transform unlocksContainer;
        public GameObject prefabUnlockInfo;

        /// <summary>
        /// Set by Setup and reported with the open and close analytics events; -1 until Setup runs.
        /// </summary>
        private int tier = -1;
        /// <summary>
        /// Banners created by the last Setup, destroyed and cleared at the start of the next one.
        /// </summary>
        private List<ObjectWithText> unlockBanners = new List<ObjectWithText>();

        [SerializeField]
        private bool useTwoStagesAnimation = true;
        [SerializeField]
        private GameObject introPart;
        [SerializeField]
        private GameObject introPartParticles;
        [SerializeField]
        private GameObject popupMiddleReference;
        [SerializeField]
        private GameObject newMergeItemPart;
        [SerializeField]
        private Image newMergeItemBackground;
        [SerializeField]
        private Image[] previousMergeItemIcons;
        [SerializeField]
        private float initialPreviousMergeItemIconsShift = 300f;
        [SerializeField]
        private Tween.InterpolationType mergingInterpolationType = Tween.InterpolationType.Smooth;
        [SerializeField]
        private float mergingAnimationDelay = 0.01f;
        [SerializeField]
        private float mergingAnimationTime = 0.5f;
        /// <summary>
        /// World position of popupMiddleReference, captured once in Awake; the previous-tier icons
        /// start symmetrically around it and slide to its x.
        /// </summary>
        private Vector3 centerBetweenPreviousMergeItemIcons;
        private Vector3 mergingFinalPosition;

        private void Awake()
        {
            centerBetweenPreviousMergeItemIcons = popupMiddleReference.transform.position;
        }

        private void OnEnable()
        {
            base.OnEnable();
            if (useTwoStagesAnimation)
            {
                MergePreviousItems();
            }
            else
            {
                ShowIntroPart(false);
                ShowNewMergeItemPart(true);
            }
            AnalyticsManager.LogSushiMergeEvent(AnalyticsManager.SushiMergeEvent.ItemUnlockedWindowOpen, tier);
        }

        /// <summary>
        /// Places the two icons initialPreviousMergeItemIconsShift to either side of the center
        /// (x−300 and x+300 by default). It then queues two tweens for each icon: a hold at the
        /// start position lasting mergingAnimationDelay, then a move to the center x over
        /// mergingAnimationTime, keeping y and z. Only icon 0's move carries
        /// OnMergingAnimationFinished, which works because both moves share the same delay and
        /// duration. previousMergeItemIcons needs at least two entries.
        /// </summary>
        private void MergePreviousItems()
        {
            ShowNewMergeItemPart(false);
            SetPreviousMergeItemPositions();
            ShowIntroPart(true);
            var previousMergeItemIcon0 = previousMergeItemIcons[0].gameObject.transform;
            var position0 = previousMergeItemIcon0.position;
            var mergingFinalPosition0 = new Vector3(centerBetweenPreviousMergeItemIcons.x, position0.y, position0.z);
            var previousMergeItemIcon1 = previousMergeItemIcons[1].gameObject.transform;
            var position1 = previousMergeItemIcon1.position;
            var mergingFinalPosition1 = new Vector3(centerBetweenPreviousMergeItemIcons.x, position1.y, position1.z);
            TweenManager.GetInstance().AddTween(previousMergeItemIcon0, Tween.Type.Position, position0, position0, mergingAnimationDelay);
            TweenManager.GetInstance().AddTween(previousMergeItemIcon1, Tween.Type.Position, position1, position1, mergingAnimationDelay);
            TweenManager.GetInstance().AddTween(previousMergeItemIcon0, Tween.Type.Position, position0, mergingFinalPosition0, mergingAnimationTime, mergingInterpolationType, Tween.RepeatMode.Once, mergingAnimationDelay, OnMergingAnimationFinished);
            TweenManager.GetInstance().AddTween(previousMergeItemIcon1, Tween.Type.Position, position1, mergingFinalPosition1, mergingAnimationTime, mergingInterpolationType, Tween.RepeatMode.Once, mergingAnimationDelay);
        }

        /// <summary>
        /// Removes the remaining tweens from both icons so nothing keeps driving their positions,
        /// then swaps the intro for the new-item view.
        /// </summary>
        private void OnMergingAnimationFinished(Tween tween)
        {
            TweenManager.GetInstance().RemoveTweensFromTransform(previousMergeItemIcons[0].gameObject.transform, false);
            TweenManager.GetInstance().RemoveTweensFromTransform(previousMergeItemIcons[1].gameObject.transform, false);

            ShowNewMergeItemPart(true);
            ShowIntroPart(false);
        }

        private void SetPreviousMergeItemPositions()
        {
            previousMergeItemIcons[0].gameObject.transform.position = new Vector3(centerBetweenPreviousMergeItemIcons.x - initialPreviousMergeItemIconsShift, centerBetweenPreviousMergeItemIcons.y, centerBetweenPreviousMergeItemIcons.z);
            previousMergeItemIcons[1].gameObject.transform.position = new Vector3(centerBetweenPreviousMergeItemIcons.x + initialPreviousMergeItemIconsShift, centerBetweenPreviousMergeItemIcons.y, centerBetweenPreviousMergeItemIcons.z);
        }

        private void ShowNewMergeItemPart(bool enabled)
        {
            newMergeItemPart.SetActive(enabled);
            newMergeItemBackground.enabled = enabled;
        }

        private void ShowIntroPart(bool enabled)
        {
            introPart.SetActive(enabled);
            introPartParticles.SetActive(enabled);
        }

        private void OnDisable()
        {
            base.OnDisable();
            AnalyticsManager.LogSushiMergeEvent(AnalyticsManager.SushiMergeEvent.ItemUnlockedWindowClose, tier);
            AdManager.GetInstance().ShowInterstitialOnNewSushiDiscovered();
            PopupsManager.OnFullScreenPopupHidden.Invoke();
        }

        private void Update()
        {
            // Spins the background 10 degrees per second around z in the negative direction,
            // scaled by frame time.
            rotatingBackground.transform.Rotate(0, 0, -Time.deltaTime * 10);
        }

        /// <summary>
        /// Previous-tier icons get the sprite for sushiTier − 1 and the main icon the sprite for
        /// sushiTier; damage comes from BossManager for the same tier.
        /// </summary>
        public void Setup(int sushiTier)
        {
            tier = sushiTier;

            foreach (var previousMergeItemIcon in previousMergeItemIcons)
            {
                previousMergeItemIcon.overrideSprite = EconomyManager.GetInstance().GetItemSprite(sushiTier - 1);
            }
            sushiIcon.overrideSprite = EconomyManager.GetInstance().GetItemSprite(sushiTier);
            textSushiName.text = EconomyManager.GetInstance().GetItemName(sushiTier);
            if (string.IsNullOrEmpty(originalDamageText))
            {
                originalDamageText = textDamage.text;
            }
            textDamage.text = originalDamageText.Replace("{X}", BossManager.GetInstance().GetDamageForTankTier(sushiTier).Repr());

            for (int i = 0; i < unlockBanners.Count; i++)
            {
                Destroy(unlockBanners[i].gameObject);
            }
            unlockBanners.Clear();

            // The slots banner appears only when the tier is above 0 and the slot count grew from
            // the previous tier. The shop, missions and zeppelin banners each need fewer than
            // three banners already present. The new-tank banner has no such limit, so up to four
            // can show.
            if (sushiTier > 0 && EconomyManager.GetInstance().GetSlotsAvailableForLevel(sushiTier - 1) < EconomyManager.GetInstance().GetSlotsAvailableForLevel(sushiTier))
            {
                AddUnlockBanner("More tank slots!");
            }

            if (unlockBanners.Count < 3 && sushiTier == EconomyManager.GetInstance().GetShopUnlockTier())
            {
                AddUnlockBanner("Shop available!");
            }

            if (unlockBanners.Count < 3 && sushiTier == EconomyManager.GetInstance().GetMissionsUnlockTier())
            {
                AddUnlockBanner("Missions");
            }

            if (unlockBanners.Count < 3 && sushiTier == EconomyManager.GetInstance().GetUfoUnlockTier())
            {
                AddUnlockBanner("Zeppelins");
            }

            if (EconomyManager.GetInstance().IsNewItemUnlockedForTier(sushiTier))
            {
                AddUnlockBanner("New tank in shop!");
            }

            newThingUnlockedText.SetActive(unlockBanners.Count > 0);
        }

        /// <summary>
        /// Each banner becomes the first child of unlocksContainer, so the last one added comes
        /// first in sibling order.
        /// </summary>
        private void AddUnlockBanner(string text)
        {
            var gameObj = Instantiate(prefabUnlockInfo, Vector3.zero, Quaternion.identity, unlocksContainer);
            var objWithText = gameObj.GetComponent<ObjectWithText>();
            objWithText.transform.SetAsFirstSibling();
            objWithText.SetText(text);
            unlockBanners.Add(objWithText);
        }
    }
}
