/*
 * Runs the step-by-step gameplay tutorial and, once it is over, the idle hints. On each frame
 * after the first, Update works out the current Step again from board counts, the highest tier,
 * which popups are open and PlayerPrefs flags. SetupStep then places the hand and tip for that
 * step, but only when the step or substep has changed. The missions, UFO and shop side tutorials
 * are checked before the board-driven steps and take priority over them. Other components call
 * public methods such as OnMergeItemBought, OnShopClosed and the UFO finish methods, which write
 * the flags that move those side tutorials forward. When the step is Finished, UpdateHints picks
 * one suggestion and shows the hand after a delay.
 */
using TankMerger;
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace TankMerger
{
    public class TutorialManager : MonoBehaviour
    {
        /// <summary>
        /// Each flag is stored as 0 or 1 and read with a default of 0, so a missing key counts as
        /// not finished.
        /// </summary>
        private const string PREFS_KEY_TUTORIAL_FINISHED = "tutorial_finished";
        private const string PREFS_KEY_UFO_TUTORIAL_FINISHED = "ufo_tutorial_finished";
        private const string PREFS_KEY_MISSION_TUTORIAL_FINISHED = "mission_tutorial_finished";
        private const string PREFS_KEY_SHOP_TUTORIAL_FINISHED = "shop_tutorial_finished";
        private const string PREFS_KEY_BUY_ITEM_TUTORIAL_FINISHED = "buy_item_tutorial_finished";

        /// <summary>
        /// Returns the component assigned in Awake; it stays null until one has woken, and if
        /// several wake, the last one wins.
        /// </summary>
        public static TutorialManager GetInstance()
        {
            return instance;
        }

        private static TutorialManager instance;

        /// <summary>
        /// Seconds a hint must stay applicable in UpdateHints before the hand appears.
        /// </summary>
        public float hintsAppearDelay = 3;
        public TutorialHand tutorialHand;
        public Transform boboSan;

        public TutorialHand bobuSanTutorialHand;

        public ObjectPool tutorialHandsPool;

        [Header("tutorial tips")] //tutorial tips 
        public GameObject openBoxTip;

        public GameObject mergeSushisTip;

        public GameObject tapToGenerateTip;

        public GameObject ufoTip;

        public GameObject mergeSameTiersTip;

        public GameObject openShopTip;

        public GameObject missionsTip;

        /// <summary>
        /// Seconds counted toward hintsAppearDelay; only HideAllHints sets it back to zero.
        /// </summary>
        private float handTimer;

        private TutorialManager.Step currentStep;

        /// <summary>
        /// SetupStep compares this with its substep argument, so the same step can be set up again
        /// with a different substep; see RefreshTutorialIfNeeded.
        /// </summary>
        private int currentSubstep;

        private const string showingTipTweensId = "BannerIN";


        /// <summary>
        /// Starts at Finished, so a first evaluated step of Finished runs no setup and logs
        /// nothing, while any other first step is set up and logged.
        /// </summary>
        private TutorialManager.Step previousStep = Step.Finished;

        /// <summary>
        /// Number of Update calls skipped before the first step evaluation; with 1, evaluation
        /// begins on the second frame.
        /// </summary>
        private int updateDelayFrames = 1;

        private ButtonSushi buttonGenerate;

        /// <summary>
        /// Post-tutorial suggestion picked by UpdateHints; None shows nothing and stops the hand
        /// timer from advancing.
        /// </summary>
        public enum HintType
        {
            Merge,
            Remove,
            OpenBox,
            Shop,
            TapToGenerate,
            None
        }

        private void Awake()
        {
            // The hint graphics are hidden while a full-screen popup is up and shown again when it
            // closes.
            instance = this;
            PopupsManager.OnFullScreenPopupShown = (UnityEngine.Events.UnityAction)Delegate.Combine(
                PopupsManager.OnFullScreenPopupShown, new UnityEngine.Events.UnityAction(HideTutorialGraphics));

            PopupsManager.OnFullScreenPopupHidden = (UnityEngine.Events.UnityAction)Delegate.Combine(
                PopupsManager.OnFullScreenPopupHidden, new UnityEngine.Events.UnityAction(ShowTutorialGraphics));

            // currentStep still holds its default value, TapBox1, here, so for a returning player
            // this only writes the missions flag.
            if (PlayerPrefs.GetInt(PREFS_KEY_TUTORIAL_FINISHED, 0) != 0)
            {
                FinishMissionsTutorial();
            }
        }

        private void ShowTutorialGraphics()
        {
            ShowTutorialGraphics(true);
        }

        /// <summary>
        /// Toggles Image components rather than the tip GameObjects, so each tip keeps its active
        /// state. GetComponentsInChildren without includeInactive finds nothing under an inactive
        /// tip, so tips that HidePopupTips turned off are left untouched.
        /// </summary>
        private void ShowTutorialGraphics(bool enabled)
        {
            tutorialHand.image.enabled = enabled;
            EnableAllChildImages(tapToGenerateTip.GetComponentsInChildren<Image>(), enabled);
            EnableAllChildImages(mergeSushisTip.GetComponentsInChildren<Image>(), enabled);
            EnableAllChildImages(openBoxTip.GetComponentsInChildren<Image>(), enabled);
            EnableAllChildImages(mergeSameTiersTip.GetComponentsInChildren<Image>(), enabled);
            EnableAllChildImages(openShopTip.GetComponentsInChildren<Image>(), enabled);
            EnableAllChildImages(ufoTip.GetComponentsInChildren<Image>(), enabled);
            EnableAllChildImages(missionsTip.GetComponentsInChildren<Image>(), enabled);
        }

        private void HideTutorialGraphics()
        {
            ShowTutorialGraphics(false);
        }

        void EnableAllChildImages(Image[] images, bool enabled)
        {
            foreach (var image in images)
            {
                image.enabled = enabled;
            }
        }

        void Start()
        {

        }

        void Update()
        {
            // The first Update only counts this down and returns.
            if (updateDelayFrames > 0 )
            {
                updateDelayFrames--;
                return;
            }

            // Detection comes before SetupStep so the setup always matches this frame's board and
            // popups.
            DetermineCurrentStep();

            SetupStep();

            switch (currentStep)
            {
                case TutorialManager.Step.Finished:
                    {
                        UpdateHints();
                        HidePopupTips();
                        break;
                    }
            }
        }

        /// <summary>
        /// Chooses one hint in a fixed priority order: Merge, then OpenBox, then Shop, then
        /// TapToGenerate, then Remove. Example: a mergeable pair plus an unopened box gives Merge;
        /// a full board with no pair, no box and a stuck player gives Remove.
        /// </summary>
        private void UpdateHints()
        {
            TutorialManager.HintType hintType = TutorialManager.HintType.None;

            MergeItem freeItemHigherTier = SlotsManager.GetInstance().GetHighestItemThatsNotOnBelt();
            List<MergeItem> mergeItems = SlotsManager.GetInstance().GetMergableItemsPair();

            ItemBox firstBox = SlotsManager.GetInstance().GetFirstBox();

            bool freeSlot = SlotsManager.GetInstance().GetFreeSlot(true) != null;

            // The shop hint needs money for the top shop tier allowed by the highest free item's
            // tier; a negative tier means nothing is for sale, and enoughMoney stays false.
            bool enoughMoney = false;
            if (freeItemHigherTier != null)
            {
                int maxShopTier = EconomyManager.GetInstance().GetMaxShopTier(freeItemHigherTier.GetTier());
                if (maxShopTier >= 0)
                {
                    HInt sushiPrice = EconomyManager.GetInstance().GetSushiPrice(maxShopTier);
                    enoughMoney = GameController.GetInstance().GetMoney() >= sushiPrice;
                }
            }

            // This hides the hand and resets the timer, but selection still runs below, so the
            // timer starts counting again on the next frame if a hint applies.
            if (PopupsManager.GetInstance().IsAnyPopupVisible() || BossManager.GetInstance().IsBossOnBoard())
            {
                HideAllHints();
            }

            if (mergeItems != null)
            {
                hintType = TutorialManager.HintType.Merge;
            }
            else if (firstBox != null)
            {
                hintType = TutorialManager.HintType.OpenBox;
            }
            else if (enoughMoney && freeSlot && IsShopUnlocked())
            {
                hintType = TutorialManager.HintType.Shop;
            }
            else if (freeSlot)
            {
                hintType = TutorialManager.HintType.TapToGenerate;
            }
            else if (freeItemHigherTier != null && SlotsManager.GetInstance().IsPlayerStuck())
            {
                hintType = TutorialManager.HintType.Remove;
            }

            // The hand is shown once, on the frame the timer reaches the delay; after that the
            // timer stays at or above the delay and nothing is shown again until HideAllHints
            // resets it. With the default 3 seconds at 60 fps, that is about 180 frames.
            if (hintType != TutorialManager.HintType.None && handTimer < hintsAppearDelay)
            {
                handTimer += Time.deltaTime;
                if (handTimer >= hintsAppearDelay)
                {
                    // Clears any rotation left from the shop or missions hand.
                    tutorialHand.transform.rotation = Quaternion.identity;
                    switch (hintType)
                    {
                        case TutorialManager.HintType.OpenBox:
                            this.tutorialHand.ShowScaling(firstBox.transform.position);
                            break;
                        case TutorialManager.HintType.Merge:
                            {
                                this.tutorialHand.Show(mergeItems[0].transform.position,
                                    mergeItems[1].transform.position, 1.5f);
                                break;
                            }
                        case TutorialManager.HintType.Remove:
                            {
                                // The drag starts from GetHighestItem, which need not be the free
                                // item found above, and ends at the trash bin, which is made
                                // visible first.
                                MergeItem highestItem = SlotsManager.GetInstance().GetHighestItem();
                                GameController.GetInstance().hud.trashBin.SetVisible(true);
                                this.tutorialHand.Show(highestItem.transform.position,
                                    GameController.GetInstance().hud.trashBin.transform.position, 1.5f);
                                break;
                            }
                        case TutorialManager.HintType.Shop:
                            this.PutTutorialHandOnShopButton();
                            break;
                        case TutorialManager.HintType.TapToGenerate:
                            tutorialHand.ShowScaling(this.GetGenerateButton().GetCenterPosition());
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing while a tutorial step is active, so popups or a boss never hide the hand a
        /// step put up.
        /// </summary>
        public void HideAllHints()
        {
            if (!IsTutorialCompleted())
            {
                return;
            }

            tutorialHand.Hide();
            this.handTimer = 0f;
        }

        public bool IsTutorialCompleted()
        {
            return this.currentStep == Step.Finished;
        }

        public bool IsGeneralTutorialCompleted()
        {
            return PlayerPrefs.GetInt(PREFS_KEY_TUTORIAL_FINISHED, 0) != 0;
        }

        public Step GetCurrentStep()
        {
            return currentStep;
        }

        /// <summary>
        /// Missions, UFO and UFOPopup are not Finished, so during them this returns true only when
        /// asked about that very step.
        /// </summary>
        public bool IsCompletedOrAtStep(Step step)
        {
            return currentStep == Step.Finished || currentStep == step;
        }

        /// <summary>
        /// Relies on the declaration order of Step: DragSushiOnBelt and every later value,
        /// including Finished, Missions, UFO and UFOPopup, enable the belt.
        /// </summary>
        public bool IsBeltMovementEnabled()
        {
            return this.currentStep >= Step.DragSushiOnBelt;
        }

        /// <summary>
        /// The first matching rule wins, so the order of these checks is part of the behaviour.
        /// After the side tutorials, the board counts trace the opening sequence: two items, no
        /// boxes and max tier 0 gives MergeTier1sFirst; after the merge, one item at tier 1 with no
        /// boxes gives Generate3rdBox; one item with two boxes gives TapGeneratedBox1; two items
        /// with one box gives TapGeneratedBox2.
        /// </summary>
        private void DetermineCurrentStep()
        {
            int maxTier = SlotsManager.GetInstance().GetMaxItemTier();
            if (IsMissionsTutorialStep(maxTier))
            {
                currentStep = Step.Missions;
            }
            else if (UfoTutorialAvailable(maxTier))
            {
                this.currentStep = Step.UFO;
            }
            else if (UfoPopupTutorialAvailable(maxTier))
            {
                this.currentStep = Step.UFOPopup;
            }
            else
            {
                // The shop steps also depend on whether the shop popup is open, so opening or
                // closing it moves between OpenShop, BuySushiFromShop and CloseShop.
                bool shopOpened = PopupsManager.GetInstance().IsPopupVisible(PopupsManager.Type.Shop);
                if (IsOpenShopTutorialStep(maxTier, shopOpened))
                {
                    currentStep = Step.OpenShop;
                }
                else if (IsBuySushiTutorialStep(maxTier, shopOpened))
                {
                    currentStep = Step.BuySushiFromShop;
                }
                else if (IsCloseShopTutorialStep(maxTier, shopOpened))
                {
                    currentStep = Step.CloseShop;
                }
                else
                {
                    int itemNoTier1 = SlotsManager.GetInstance().GetItemsNum(1);
                    int numBoxes = SlotsManager.GetInstance().GetBoxesNum();
                    int numItems = SlotsManager.GetInstance().GetItemsNum();

                    // Once the general flag is set, board counts are ignored and only the side
                    // tutorials above can replace Finished.
                    if (UnityEngine.PlayerPrefs.GetInt(PREFS_KEY_TUTORIAL_FINISHED, 0) != 0)
                    {
                        this.currentStep = Step.Finished;
                        return;
                    }

                    //mergetier2s
                    if (itemNoTier1 == 2 && numBoxes == 0 && maxTier == 1)
                    {
                        this.currentStep = Step.MergeTier2s;
                        return;
                    }

                    //merge2tier1
                    if (numItems == 3 && numBoxes == 0 && maxTier == 1)
                    {
                        this.currentStep = Step.MergeTier1sSecond;
                        return;
                    }

                    //opensecondbox
                    if (numItems == 2 && maxTier == 1 && numBoxes == 1)
                    {
                        this.currentStep = Step.TapGeneratedBox2;
                        return;
                    }

                    //openfirstbox
                    if (numItems == 1 && maxTier == 1 && numBoxes == 2)
                    {
                        this.currentStep = Step.TapGeneratedBox1; //openfirstbox
                        return;
                    }

                    //generatebox 3rd
                    if (numItems == 1 && maxTier == 1 && numBoxes == 0)
                    {
                        this.currentStep = Step.Generate3rdBox; //generatebox 3rd
                        return;
                    }

                    //generate4thbox
                    if ((numItems == 1 || numItems == 2) && maxTier == 1 && numBoxes < 2)
                    {
                        if (currentStep == Step.TapGeneratedBox2)
                        {
                            currentStep = Step.Generate3rdBox; //generatebox 3rd
                            return;
                        }

                        this.currentStep = Step.Generate4thBox;
                        return;
                    }

                    //merging tier 1s
                    if (numItems == 2 && numBoxes == 0 && maxTier == 0)
                    {
                        this.currentStep = Step.MergeTier1sFirst; //merge2tier1
                        return;
                    }

                    //opening boxes
                    if (numItems < 2 && numBoxes == 0 && maxTier <= 0)
                    {
                        this.currentStep = Step.TapBox1;
                        GameController.GetInstance().SpawnMinTierItemBox();
                        SetupStep(1);
                        return;
                    }

                    //opening second box
                    if (maxTier <= 0 && numBoxes > 0)
                    {
                        if (numItems == 1)
                        {
                            this.currentStep = Step.TapBox2;
                        }

                        return;
                    }

                    // When no pattern matches, the tutorial counts as done and the flag is saved,
                    // so later frames return at the early check above.
                    this.currentStep = Step.Finished;
                    PlayerPrefs.SetInt(PREFS_KEY_TUTORIAL_FINISHED, 1);
                }
            }
        }

        /// <summary>
        /// Applies only while the highest tier is at or below the configured tutorialLevel, and is
        /// skipped while the missions popup is open, so the other checks decide the step during
        /// that time.
        /// </summary>
        private static bool IsMissionsTutorialStep(int highestTier)
        {
            bool missionPopupOpen = PopupsManager.GetInstance().IsPopupVisible(PopupsManager.Type.PopupMissions);
            bool missionsUnlocked = MissionsManager.GetInstance().IsMissionsFeatureUnlocked();
            bool withinTutorialLevel = EconomyManager.GetInstance().unlocks.missions.tutorialLevel >= highestTier;
            bool tutorialFinished = (PlayerPrefs.GetInt(PREFS_KEY_MISSION_TUTORIAL_FINISHED, 0) == 1);
            return EconomyManager.GetInstance().unlocks.missions.tutorialEnabled && withinTutorialLevel && missionsUnlocked &&
                   !tutorialFinished && !missionPopupOpen;
        }

        /// <summary>
        /// The shop tutorial moves forward through flags: OpenShop (shop closed, free slot, no
        /// boss), then BuySushiFromShop (shop open, buy flag 0, free slot), then CloseShop (shop
        /// open, buy flag 1), and it ends when OnShopClosed sets the shop flag.
        /// </summary>
        private bool IsCloseShopTutorialStep(int highestTier, bool shopOpened)
        {
            return ShopTutorialEnabled() && TierHighEnoughToShowShopTutorial(highestTier) && shopOpened &&
                   BuyItemFromShopTutorialFinished() && !ShopTutorialFinished();
        }

        private bool IsBuySushiTutorialStep(int highestTier, bool shopOpened)
        {
            return ShopTutorialEnabled() && TierHighEnoughToShowShopTutorial(highestTier) && shopOpened &&
                   !BuyItemFromShopTutorialFinished() && !ShopTutorialFinished() &&
                   SlotsManager.GetInstance().HasFreeSlot();
        }

        private bool IsOpenShopTutorialStep(int highestTier, bool shopOpened)
        {
            return ShopTutorialEnabled() && TierHighEnoughToShowShopTutorial(highestTier) && !shopOpened &&
                   !ShopTutorialFinished() && SlotsManager.GetInstance().HasFreeSlot() &&
                   !BossManager.GetInstance().IsBossOnBoard();
        }

        private bool BuyItemFromShopTutorialFinished()
        {
            return PlayerPrefs.GetInt(PREFS_KEY_BUY_ITEM_TUTORIAL_FINISHED, 0) == 1;
        }

        /// <summary>
        /// Counts a purchase only at BuySushiFromShop; with the shop still open, the next
        /// evaluation then gives CloseShop.
        /// </summary>
        public void OnMergeItemBought()
        {
            if (currentStep == Step.BuySushiFromShop)
            {
                MarkBuyItemTutorialFinished();
            }
        }

        private void MarkBuyItemTutorialNotFinished()
        {
            PlayerPrefs.SetInt(PREFS_KEY_BUY_ITEM_TUTORIAL_FINISHED, 0);
        }

        private void MarkBuyItemTutorialFinished()
        {
            PlayerPrefs.SetInt(PREFS_KEY_BUY_ITEM_TUTORIAL_FINISHED, 1);
        }

        private void MarkShopTutorialFinished()
        {
            PlayerPrefs.SetInt(PREFS_KEY_SHOP_TUTORIAL_FINISHED, 1);
        }

        private bool ShopTutorialFinished()
        {
            return PlayerPrefs.GetInt(PREFS_KEY_SHOP_TUTORIAL_FINISHED, 0) == 1;
        }

        private bool ShopTutorialEnabled()
        {
            return EconomyManager.GetInstance().unlocks.shop.tutorialEnabled;
        }

        private bool TierHighEnoughToShowShopTutorial(int highestTier)
        {
            return highestTier >= EconomyManager.GetInstance().GetShopTutorialUnlockTier();
        }

        /// <summary>
        /// Waits until the NewSushiDiscovered popup is closed and no UFO offer popup is showing.
        /// Once that popup is showing, UfoPopupTutorialAvailable takes over, and both checks
        /// require both tier thresholds.
        /// </summary>
        private bool UfoTutorialAvailable(int highestTier)
        {
            return IsUfoTutorialEnabled() && IsTierHighEnoughToUnlockUfo(highestTier) &&
                   IsTierHighEnoughToUnlockUfoTutorial(highestTier) && UfoTutorialNotFinished() &&
                   IsNewSushiDiscoveredPopupClosed() &&
                   !PopupsManager.GetInstance().IsPopupVisible(PopupsManager.Type.PopupUfoOffer);
        }

        private bool IsUfoTutorialEnabled()
        {
            return EconomyManager.GetInstance().unlocks.ufo.tutorialEnabled;
        }

        private bool IsTierHighEnoughToUnlockUfoTutorial(int maxTier)
        {
            return maxTier >= EconomyManager.GetInstance().unlocks.ufo.tutorialLevel;
        }

        private bool UfoPopupTutorialAvailable(int highestTier)
        {
            return IsUfoTutorialEnabled() && UfoTutorialNotFinished() && IsTierHighEnoughToUnlockUfo(highestTier) &&
                   IsTierHighEnoughToUnlockUfoTutorial(highestTier) &&
                   PopupsManager.GetInstance().IsPopupVisible(PopupsManager.Type.PopupUfoOffer);
        }

        public static bool IsTierHighEnoughToUnlockUfo(int maxTier)
        {
            return maxTier >= EconomyManager.GetInstance().GetUfoUnlockTier();
        }

        private bool UfoTutorialNotFinished()
        {
            return PlayerPrefs.GetInt(PREFS_KEY_UFO_TUTORIAL_FINISHED, 0) == 0;
        }

        private static bool IsNewSushiDiscoveredPopupClosed()
        {
            return !PopupsManager.GetInstance().GetPopup(PopupsManager.Type.NewSushiDiscovered).isActiveAndEnabled;
        }

        private void MarkUfoTutorialFinished()
        {
            PlayerPrefs.SetInt(PREFS_KEY_UFO_TUTORIAL_FINISHED, 1);
        }

        /// <summary>
        /// Raises the substep so that the guard in SetupStep lets the current step be rebuilt. The
        /// next Update passes substep 0, which differs again, so the setup runs once more.
        /// </summary>
        public void RefreshTutorialIfNeeded()
        {
            SetupStep(this.currentSubstep + 1);
        }

        private void SetupStep(int substep = 0)
        {
            // Nothing happens when both the step and the substep are unchanged, so calling this
            // every frame is cheap.
            if (this.currentStep == previousStep && this.currentSubstep == substep) return;

            // Analytics are logged only when the step changes, with the price of the first active
            // shop item, or 0 when the shop lists none.
            if (previousStep != currentStep)
            {
                List<ShopItem> shopItems =
                    ((PopupShop)PopupsManager.GetInstance().GetPopup(PopupsManager.Type.Shop)).GetActiveItems();
                HInt sushiPrice = shopItems.Count > 0 ? shopItems[0].GetPrice() : (HInt)0;
                AnalyticsManager.LogTutorialStep(currentStep, sushiPrice);
                HidePopupTips();
            }

            previousStep = currentStep;

            this.currentSubstep = substep;
            // Every setup first clears the hand and its rotation, so nothing from the previous
            // step is left on screen.
            tutorialHand.Hide();
            tutorialHand.transform.rotation = Quaternion.identity;
            switch (this.currentStep)
            {
                case Step.TapBox1:
                case Step.TapBox2:
                {
                    // With no boxes on the board, neither the tip nor the hand is shown; otherwise
                    // the hand waits 0.5 seconds before pointing at the first box.
                    if (SlotsManager.GetInstance().GetItemBoxes().Count <= 0) break;
                    ItemBox itemBox = SlotsManager.GetInstance().GetItemBoxes()[0];
                    ShowOpenBoxTip();
                    StartCoroutine(ShowTapBoxTutorialAfterDelay(itemBox, 0.5f));
                    break;
                }
                case Step.MergeTier1sFirst:
                {
                    List<MergeItem> mergeItems = SlotsManager.GetInstance().GetMergeItems();
                    ShowMergeSushisTip();
                    // Uses the first two items GetMergeItems returns, so at least two items must
                    // be present.
                    this.tutorialHand.Show(mergeItems[0].transform.position, mergeItems[1].transform.position);
                    break;
                }
                case Step.Generate3rdBox:
                case Step.Generate4thBox:
                {
                    ShowTip(tapToGenerateTip);
                    this.tutorialHand.ShowScaling(this.GetGenerateButton().GetCenterPosition());
                    break;
                }
                case Step.TapGeneratedBox1:
                case Step.TapGeneratedBox2:
                {
                    ItemBox firstBox = SlotsManager.GetInstance().GetItemBoxes()[0];
                    ShowOpenBoxTip();
                    this.tutorialHand.ShowScaling(firstBox.transform.position);
                    break;
                }
                case Step.MergeTier1sSecond:
                {
                    List<MergeItem> mergeItems = SlotsManager.GetInstance().GetMergeItems();
                    // Only items of tier 0 are taken as the pair to merge; at least two are needed
                    // for indices 0 and 1.
                    List<MergeItem> firstTierItems = new List<MergeItem>();
                    ShowMergeSushisTip();
                    for (int i = 0; i < mergeItems.Count; i++)
                    {
                        if (mergeItems[i].GetTier() == 0)
                        {
                            firstTierItems.Add(mergeItems[i]);
                        }
                    }

                    this.tutorialHand.Show(firstTierItems[0].transform.position, firstTierItems[1].transform.position);
                    break;
                }
                case Step.MergeTier2s:
                {
                    List<MergeItem> mergeItems = SlotsManager.GetInstance().GetMergeItems();
                    this.tutorialHand.Show(mergeItems[0].transform.position, mergeItems[1].transform.position);
                    ShowTip(mergeSameTiersTip);
                    break;
                }
                case Step.DragSushiOnBelt:
                {
                   SlotsManager.GetInstance().GetMergeItems();
                    break;
                }
                case Step.OpenShop:
                {
                    this.PutTutorialHandOnShopButton();
                    ShowTip(openShopTip);
                    // Clears the buy flag each time OpenShop is set up, so a player who reaches
                    // this step again has to buy again.
                    this.MarkBuyItemTutorialNotFinished();
                    break;
                }
                case Step.BuySushiFromShop:
                {
                    PopupShop popupShop = PopupsManager.GetInstance().GetPopup(PopupsManager.Type.Shop).GetComponentInChildren<PopupShop>(true);
                    ShopItem activeItem = popupShop.GetActiveItems()[0];
                    // Tops the money up to the first item's price when it is short. Example: price
                    // 500 with 200 in hand sets the money to 500, so the tutorial purchase is
                    // always affordable.
                    if (!GameController.GetInstance().HasMoney(activeItem.GetPrice()))
                    {
                        GameController.GetInstance().SetMoney(activeItem.GetPrice());
                    }

                    break;
                }
                case Step.Missions:
                {
                    this.tutorialHand.ShowScaling(MissionsManager.GetInstance().GetMissionsButtonPosition());
                    // Turns the hand by -190 degrees on z to point at the missions button.
                    this.tutorialHand.transform.rotation = Quaternion.Euler(new Vector3(0f, 0f, -190f));
                    this.tutorialHand.transform.Translate(new Vector2(0f, 0f));
                    ShowTip(missionsTip);

                    break;
                }
                case Step.UFO:
                {
                    // Spawns a stationary UFO and has the hand follow it; FinishUfoTutorialStep1
                    // later stops the follow and starts the UFO moving again.
                    this.ShowUfoNotMoving();
                    ShowTip(ufoTip);
                    break;
                }
                case Step.UFOPopup:
                {
                    PopupUfoOffer ufoOfferPopup = (PopupsManager.GetInstance().GetPopup(PopupsManager.Type.PopupUfoOffer) as PopupUfoOffer);
                    // The other popup buttons stay disabled until FinishUfoPopupTutorialStep turns
                    // them back on.
                    ufoOfferPopup.DisableButtonsExceptBuyForHc();
                    ufoOfferPopup.ShowTutorialHand();
                    break;
                }
            }
        }

        private IEnumerator ShowTapBoxTutorialAfterDelay(ItemBox box, float delay)
        {
            yield return new WaitForSeconds(delay);
            this.tutorialHand.ShowScaling(box.transform.position);
        }

        private void PutTutorialHandOnShopButton()
        {
            // Prefers the separate centre marker when one is assigned; otherwise uses the shop
            // button itself.
            Transform buttonTransform = GameController.GetInstance().hud.buttonShop.transform;
            if (GameController.GetInstance().hud.buttonShopCenter != null)
            {
                buttonTransform = GameController.GetInstance().hud.buttonShopCenter;
            }

            this.tutorialHand.ShowScaling(buttonTransform.position);
            // Rotates the hand 190 degrees on z, then moves it 20 units along its own rotated x
            // axis, since Translate uses local space by default.
            this.tutorialHand.transform.rotation = Quaternion.Euler(new Vector3(0f, 0f, 190f));
            this.tutorialHand.transform.Translate(new Vector2(20f, 0f));
        }

        private ButtonSushi GetGenerateButton()
        {
            // Looks the button up once and reuses it; a new lookup runs only while the cached
            // value is null.
            if (this.buttonGenerate == null)
            {
                this.buttonGenerate = Utils.FindObjectOfTypeAll<ButtonSushi>();
            }

            return this.buttonGenerate;
        }

        private void ShowUfoNotMoving()
        {
            UfoManager.GetInstance().SpawnUfoNotMoving(UfoManager.OfferType.FireMode);
            UfoController ufo = UfoManager.GetInstance().ufo;
            StartCoroutine(this.tutorialHand.FollowAfterSeconds(ufo.transform));
        }

        /// <summary>
        /// Writes the flag in every case; the hand and tips are cleared only when the missions step
        /// is the current one.
        /// </summary>
        public void FinishMissionsTutorial()
        {
            if (this.currentStep == Step.Missions)
            {
                this.tutorialHand.StopFollowing();
                HidePopupTips();
            }

            PlayerPrefs.SetInt(PREFS_KEY_MISSION_TUTORIAL_FINISHED, 1);
        }

        /// <summary>
        /// The UFO tip is not included here; FinishUfoTutorialStep1 hides it.
        /// </summary>
        private void HidePopupTips()
        {
            tapToGenerateTip.SetActive(false);
            mergeSushisTip.SetActive(false);
            openBoxTip.SetActive(false);
            mergeSameTiersTip.SetActive(false);
            openShopTip.SetActive(false);
            missionsTip.SetActive(false);
        }

        private void ShowPopupTips()
        {
        }

        private void ShowMergeSushisTip()
        {
            // Tips are shown only before the tutorial is finished. The popups root is turned on
            // first so that a tip placed under it can appear.
            if (IsTutorialCompleted())
            {
                return;
            }

            PopupsManager.GetInstance().gameObject.SetActive(true);
            mergeSushisTip.SetActive(true);
            ShowPopupTips();
        }

        private void ShowOpenBoxTip()
        {
            if (IsTutorialCompleted())
            {
                return;
            }

            PopupsManager.GetInstance().gameObject.SetActive(true);
            openBoxTip.SetActive(true);
            ShowPopupTips();
        }

        private void ShowTip(GameObject tipObject)
        {
            if (IsTutorialCompleted())
            {
                return;
            }

            PopupsManager.GetInstance().gameObject.SetActive(true);
            tipObject.SetActive(true);
            ShowPopupTips();
        }

        /// <summary>
        /// Runs on the first UFO tap. It does not write the UFO flag; FinishUfoPopupTutorialStep
        /// does that once the offer popup step is reached.
        /// </summary>
        public void FinishUfoTutorialStep1()
        {
            if (this.currentStep == Step.UFO || this.currentStep == Step.UFOPopup)
            {
                this.tutorialHand.StopFollowing();
                UfoManager.GetInstance().StartMovingUfoAgain();
                ufoTip.SetActive(false);
            }
        }

        public void FinishUfoPopupTutorialStep()
        {
            if (this.currentStep == Step.UFOPopup)
            {
                // Saving the flag stops both UFO checks from matching again.
                MarkUfoTutorialFinished();
                PopupUfoOffer ufoOfferPopup = (PopupsManager.GetInstance().GetPopup(PopupsManager.Type.PopupUfoOffer) as PopupUfoOffer);
                ufoOfferPopup.ReEnableButtonsExceptBuyForHc();
                ufoOfferPopup.HideTutorialHand();
            }
        }

        public void OnShopClosed()
        {
            // Ignores closing the shop at any other step, so the shop flag is set only by closing
            // it at CloseShop.
            if (currentStep == Step.CloseShop)
            {
                MarkShopTutorialFinished();
                AnalyticsManager.LogCloseShopTutorialStep();
            }
        }

        /// <summary>
        /// Sets only the general flag; a side tutorial can still become the current step if its own
        /// conditions hold.
        /// </summary>
        public void MarkTutorialsFinished()
        {
            PlayerPrefs.SetInt(PREFS_KEY_TUTORIAL_FINISHED, 1);
        }

        /// <summary>
        /// The shop stays locked during every earlier tutorial step, opens at OpenShop, and
        /// otherwise depends on the highest item discovered having reached the shop unlock tier.
        /// </summary>
        public bool IsShopUnlocked()
        {
            if (!IsCompletedOrAtStep(TutorialManager.Step.OpenShop))
            {
                return false;
            }

            if (GetCurrentStep() == TutorialManager.Step.OpenShop)
            {
                return true;
            }

            return GameController.GetInstance().GetHighestItemDiscovered() >=
                   EconomyManager.GetInstance().GetShopUnlockTier();
        }

        public bool IsShopTutorialOngoing()
        {
            return currentStep == TutorialManager.Step.OpenShop ||
                   currentStep == TutorialManager.Step.BuySushiFromShop || currentStep == TutorialManager.Step.CloseShop;
        }

        /// <summary>
        /// The declaration order matters: IsBeltMovementEnabled compares steps with &gt;=, so
        /// inserting or moving values changes which steps enable the belt.
        /// </summary>
        public enum Step //게임플레이 튜토리얼
        {
            TapBox1,
            TapBox2,
            MergeTier1sFirst,
            Generate3rdBox,
            Generate4thBox,
            TapGeneratedBox1,
            TapGeneratedBox2,
            MergeTier1sSecond,
            MergeTier2s,
            DragSushiOnBelt,
            WaitForIncome,
            OpenShop,
            BuySushiFromShop,
            CloseShop,
            Finished,
            Missions,
            UFO,
            UFOPopup,
        }
    }
}
