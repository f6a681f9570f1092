/*
 * A tank in a grid slot that the player drags. On pointer down, the separate imageDraggable is
 * reparented to a dynamic container and follows the pointer each frame. On release it goes, in
 * that order, to the trash bin, into an empty slot, into a merge with an equal-tier item, or into
 * a swap; otherwise it animates back. A merge runs two chained tweens, after which the target item
 * advances a tier and this one is destroyed. A separate freeze state blocks dragging, wears down
 * over time and with taps, and can show a tutorial hand after a delay.
 */
using UnityEngine;
using System;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TankMerger {
    public class MergeItem : Slotable , IBeginDragHandler , IDragHandler , IEndDragHandler , IPointerUpHandler , IPointerDownHandler , IPointerClickHandler {

        /// <summary>
        /// Rate at which the snap timer goes from 0 to 1 per second; at 5 the snap lasts 0.2
        /// seconds.
        /// </summary>
        private const float SNAP_SPEED_GRID = 5f;

        /// <summary>
        /// PlayerPrefs key; the merge count is stored as a string and parsed back in
        /// GetMergesCount.
        /// </summary>
        private const string PREFS_MERGE_COUNT = "item_merges_count";

        public Image imageShadow;
        public Image imageBody;
        public Image imageTurret;
        public Image imageDraggable;

        public ParticleSystem particlesFreeze;

        [SerializeField]
        private Image simpleIcon;

        [SerializeField]
        private GameObject complexObject;

        [Header("Preparation animation")]
        [SerializeField]
        private float preparationAnimationTime = 0.1f;
        [SerializeField]
        private Tween.InterpolationType preparationInterpolationType;
        [SerializeField]
        private int defaultDistance = 140;

        [Header("Merging animation")]
        [SerializeField]
        private float mergingAnimationTime = 0.5f;
        [SerializeField]
        private float mergingAnimationDelay;
        [SerializeField]
        private Tween.InterpolationType mergingInterpolationType = Tween.InterpolationType.Smooth;

        private TutorialHand tutorialHand;

        /// <summary>
        /// -1 means no drag. Drag, pointer-up and end-drag events from any other pointer id are
        /// ignored.
        /// </summary>
        private int dragPointerId = -1;

        private CanvasAnim bodyAnim;

        private bool isDragged;

        private Vector3 snapBeginPosition = Vector3.zero;
        private Vector3 snapTargetPosition = Vector3.zero;

        /// <summary>
        /// snapTimer runs from 0 to 1 while a snap-back animation plays; at 1 the item is at rest,
        /// which is what IsAnimating checks.
        /// </summary>
        private float snapSpeed = SNAP_SPEED_GRID;
        private float snapTimer = 1;

        private int tier;

        /// <summary>
        /// Latest event of the current drag, read every frame in Update. It is null once a drag
        /// ends, which is why OnEndDrag tolerates a null argument from the focus and pause
        /// handlers.
        /// </summary>
        private PointerEventData pointerData;

        /// <summary>
        /// Seconds of freeze left; any value above 0 means frozen.
        /// </summary>
        private float freezeTimer;
        private float timeSpentFrozenAndUntouched = 0;
        /// <summary>
        /// 999 keeps the hint from appearing until SetFrozen loads the real delay from the boss
        /// config.
        /// </summary>
        private float hintDelay = 999;

        private Animator anim;

        /// <summary>
        /// -1 until SetTier sets the shooting animation for the tier.
        /// </summary>
        private int animShootingHash = -1;

        /// <summary>
        /// Kept in fields because the tween callbacks receive only the Tween, not the pieces being
        /// merged.
        /// </summary>
        private Vector3 mergingFinalPosition;
        private MergeItem currentlyMergedOtherPiece;
        private bool isMerging;

        /// <summary>
        /// Invoked by MergeWithOtherItem with the tier number of a newly reached item.
        /// </summary>
        [HideInInspector]
        public static UnityAction<int> OnNewMergeItemDiscovered;

        /// <summary>
        /// Subscribes to static boss events; OnDestroy removes the same handlers so destroyed items
        /// are not called.
        /// </summary>
        private void Start() {
            SetDraggedState(false);
            bodyAnim = imageBody.gameObject.GetComponent<CanvasAnim>();
            anim = GetComponent<Animator>();

            BossManager.OnBossFightStarted += OnBossFightStateChanged;
            BossManager.OnBossFightFinished += OnBossFightStateChanged;
        }

        private void OnDestroy() {
            HideAndFreeTutorialHand();
            BossManager.OnBossFightStarted -= OnBossFightStateChanged;
            BossManager.OnBossFightFinished -= OnBossFightStateChanged;
        }

        /// <summary>
        /// Losing focus or pausing ends any drag in progress. OnEndDrag returns at once when
        /// nothing is being dragged.
        /// </summary>
        private void OnApplicationFocus(bool hasFocus) {
            if(!hasFocus)
                OnEndDrag(pointerData);
        }

        private void OnApplicationPause(bool pauseStatus) {
            if(pauseStatus)
                OnEndDrag(pointerData);
        }

        private void Update() {
            if(snapTimer < 1f) {
                snapTimer = Mathf.MoveTowards(snapTimer , 1f , Time.deltaTime * snapSpeed);
                if(snapTimer >= 1) {
                    SnapToSlot();
                } else {
                    float t = snapTimer;
                    // Smoothstep easing: t = 0.5 gives 0.5, and t = 0.25 gives 0.25 × 0.25 × 2.5 =
                    // 0.15625. The last step ends through SnapToSlot instead of this lerp.
                    float lerp = t * t * (3f - 2f * t);
                    imageDraggable.transform.position = Vector3.Lerp(snapBeginPosition , snapTargetPosition , lerp);
                }
            }

            // Ends the drag whenever the event data is not in a dragging state, which includes a
            // press that has not yet moved past the drag threshold.
            if(isDragged && !pointerData.dragging) {
                OnEndDrag(pointerData);
            }

            if(isDragged) {
                imageDraggable.transform.position = pointerData.position;
                TutorialManager.GetInstance().HideAllHints();
                SlotsManager.GetInstance().DisableAllHighlights();

                // The trash bin appears only after the tutorial, but the hover check below still
                // runs before then.
                if(TutorialManager.GetInstance().IsTutorialCompleted()) {
                    GameController.GetInstance().hud.trashBin.SetVisible(true);
                    GameController.GetInstance().hud.trashBin.SetMarked(false);
                }

                // The pointer marks the trash bin when over it; otherwise the slot nearest the
                // pointer is highlighted. All highlights were cleared just above, so only one slot
                // is lit per frame.
                if(GameController.GetInstance().hud.trashBin.IsPointOver(pointerData.position)) {
                    GameController.GetInstance().hud.trashBin.SetMarked(true);
                } else {
                    Slot closestSlot = SlotsManager.GetInstance().GetClosestSlot(pointerData.position);
                    if(closestSlot != null) {
                        closestSlot.SetHighlight(true);
                    }
                }
            }

            // Freezing pauses both the body frame animation and the Animator.
            bodyAnim.paused = IsFrozen();
            anim.speed = IsFrozen() ? 0 : 1;

            if(IsFrozen()) {
                freezeTimer -= Time.deltaTime;

                // Counts frozen time only until the delay is reached, so the hand is shown once
                // per freeze. A delay of 999 stands for no hint.
                if(timeSpentFrozenAndUntouched < hintDelay) {
                    timeSpentFrozenAndUntouched += Time.deltaTime;

                    if(timeSpentFrozenAndUntouched >= hintDelay) {
                        TutorialHand hand = GetTutorialHand();
                        if(hand != null) {
                            hand.ShowScaling(transform.position);
                        }
                    }
                }
            } else {
                // Runs on every unfrozen frame, keeping the hint, hand and freeze particles
                // cleared.
                timeSpentFrozenAndUntouched = 0;
                HideAndFreeTutorialHand();
                ParticlesManager.HideParticle(particlesFreeze);
            }
        }

        /// <summary>
        /// Takes a hand from the pool on first use and keeps it until HideAndFreeTutorialHand
        /// releases it.
        /// </summary>
        private TutorialHand GetTutorialHand() {
            if(tutorialHand == null) {
                GameObject go = TutorialManager.GetInstance().tutorialHandsPool.GetFreeObject();
                tutorialHand = go.GetComponent<TutorialHand>();
            }
            return tutorialHand;
        }

        /// <summary>
        /// Also resets hintDelay to 999, so after a tap or a boss fight change no hint appears
        /// again until the next SetFrozen.
        /// </summary>
        private void HideAndFreeTutorialHand() {
            if(tutorialHand != null) {
                tutorialHand.Hide();
                tutorialHand = null;
            }

            timeSpentFrozenAndUntouched = 0;
            hintDelay = 999f;
        }

        private void OnBossFightStateChanged() {
            HideAndFreeTutorialHand();
        }

        /// <summary>
        /// Each tap removes one second of freeze; for example, 3.4 becomes 2.4, and 0.6 becomes
        /// -0.4, which unfreezes the item.
        /// </summary>
        public void OnPointerClick(PointerEventData pointerEventData) {
            if(freezeTimer > 0) {
                freezeTimer--;

                timeSpentFrozenAndUntouched = 0;
                hintDelay = 999;

                HideAndFreeTutorialHand();
                ShakeManager.Shake(particlesFreeze.transform , 50 , 1 , true , true);
            }
        }

        public void OnPointerUp(PointerEventData eventData) {
            // Only the pointer that started the drag can end it here.
            if(!isDragged || eventData.pointerId != dragPointerId) {
                return;
            }

            OnEndDrag(eventData);
        }

        /// <summary>
        /// Both pointer down and begin drag call BeginDrag; the second call does nothing because
        /// isDragged is already set.
        /// </summary>
        public void OnPointerDown(PointerEventData eventData) {
            pointerData = eventData;
            BeginDrag(eventData.pointerId);
        }
        public void OnBeginDrag(PointerEventData eventData) {
            pointerData = eventData;
            BeginDrag(eventData.pointerId);
        }

        private void BeginDrag(int pointerId) {
            // Frozen items can't be picked up, and a second pointer can't take over an active
            // drag.
            if(isDragged || IsFrozen()) {
                return;
            }
            dragPointerId = pointerId;
            isDragged = true;

            // Cancels any running snap and resets the draggable image under the item before moving
            // it to the dynamic container.
            SnapToSlot();
            imageDraggable.transform.SetParent(SlotsManager.GetInstance().GetDynamicContainer());
            // Slots are marked with this tier only when a merge could still raise it.
            if(!IsMaxTier()) {
                SlotsManager.GetInstance().SetSlotsMarked(true , tier);
            }
            SetDraggedState(true);
        }

        public void OnDrag(PointerEventData data) {
            if(data.pointerId != dragPointerId || !isDragged) {
                return;
            }
            pointerData = data;
        }

        /// <summary>
        /// The item stays in its slot during the drag, so dropping it back on its own slot finds
        /// itself there, fails the other-piece check and snaps back.
        /// </summary>
        public void OnEndDrag(PointerEventData data) {
            if(data == null || data.pointerId != dragPointerId || !isDragged) {
                return;
            }

            dragPointerId = -1;
            isDragged = false;
            SlotsManager.GetInstance().DisableAllHighlights();
            SlotsManager.GetInstance().SetSlotsMarked(false , -1);

            Slot targetSlot = SlotsManager.GetInstance().GetClosestSlot(data.position);

            bool animateSnapBack = true;
            if(GameController.GetInstance().hud.trashBin.IsPointOver(data.position)) {
                // During the tutorial, a drop on the trash shows a popup and then falls through to
                // the snap-back.
                if(!TutorialManager.GetInstance().IsTutorialCompleted()) {
                    PopupsManager.GetInstance().ShowPopup(PopupsManager.Type.FinishTutorial);
                } else {
                    GameController.GetInstance().AddMoneyForSushiTrashing(this);
                    GameController.GetInstance().hud.trashBin.SetVisible(false);
                    AnalyticsManager.LogSushiDiscardEvent(tier + 1 , new HInt(0));
                    Remove();
                    // Returns early, since the item is destroyed and must not snap back.
                    return;
                }

            } else if(targetSlot != null) {
                if(targetSlot.IsFree()) {
                    targetSlot.SetItem(this);
                    SnapToSlot();
                    animateSnapBack = false;
                    TutorialManager.GetInstance().RefreshTutorialIfNeeded();
                } else {
                    MergeItem otherPiece = targetSlot.GetMergeItem();
                    if(otherPiece != null && otherPiece != this) {
                        // Merges only when the target can be merged (not dragged, frozen, at max
                        // tier or tweening) and has the same tier. Any other occupant, frozen or
                        // max-tier ones included, is swapped.
                        if(otherPiece.IsMergeable() && otherPiece.GetTier() == tier) {
                            MergeWithOtherItem(otherPiece);
                            animateSnapBack = false;
                        } else {
                            SpwapWithOtherItem(targetSlot , otherPiece);
                            animateSnapBack = false;
                            AudioManager.GetInstance().PlaySound(AudioManager.Sfx.SushiSwap);
                        }
                    }
                }
            }

            GameController.GetInstance().hud.trashBin.SetVisible(false);

            if(animateSnapBack) {
                AnimateSnapToSlot();
                AudioManager.GetInstance().PlaySound(AudioManager.Sfx.SushiInvalid);
            }
            pointerData = null;
        }

        /// <summary>
        /// duration is in seconds and is also reduced by one per tap in OnPointerClick.
        /// </summary>
        public void SetFrozen(float duration) {
            freezeTimer = duration;
            hintDelay = BossManager.GetInstance().config.freezeTutorialDelay;
            ParticlesManager.ShowParticle(particlesFreeze);
        }

        public bool IsFrozen() {
            return freezeTimer > 0;
        }
        #region Moves and Merging
        private void SpwapWithOtherItem(Slot targetSlot , MergeItem otherPiece) {
            // Both items leave their slots before either is reassigned, so each slot can take the
            // other's item.
            Slot tempSlot = parentSlot;
            FreeFromParentSlot();
            otherPiece.FreeFromParentSlot();

            tempSlot.SetItem(otherPiece);
            targetSlot.SetItem(this);

            otherPiece.SnapToSlot();
            SnapToSlot();

            // Each draggable image starts at the other item's position and slides to its own body.
            AnimateSnapToSlot(otherPiece.transform.position);
            otherPiece.AnimateSnapToSlot(transform.position);

            TutorialManager.GetInstance().RefreshTutorialIfNeeded();

        }

        private void MergeWithOtherItem(MergeItem otherPiece) {
            long count = GetMergesCount();
            PlayerPrefs.SetString(PREFS_MERGE_COUNT , (count + 1).ToString());
            AnalyticsManager.LogSushiMergeEvent(AnalyticsManager.SushiMergeEvent.ItemMerged , tier + 1);

            SetDraggedState(false);

            // Merging tier t yields tier t + 1. If the highest discovered tier is 4, merging two
            // tier-4 items gives 5 > 4 and counts as a discovery.
            if(tier + 1 > GameController.GetInstance().GetHighestItemDiscovered()) {
                MissionsManager.GetInstance().AddMissionProgress(MissionsManager.Task.DiscoverXNewSushis , 1);
                MissionsManager.GetInstance().AddMissionProgress(MissionsManager.Task.DiscoverSushiTier , 1 , tier + 1);

                OnNewMergeItemDiscovered.Invoke(tier + 1);
            }

            // Adds 2 because a merge consumes two items.
            MissionsManager.GetInstance().AddMissionProgress(MissionsManager.Task.MergeXSushis , 2);
            MissionsManager.GetInstance().AddMissionProgress(MissionsManager.Task.MergeXSushisOfTier , 2 , tier);

            AnimateItemsMerging(otherPiece);
        }

        private void AnimateItemsMerging(MergeItem otherPiece) {
            // The spread scales with screen size and slot scale. With both factors 1 it is 140, so
            // each piece moves 70 to one side of the target.
            float distance = this.defaultDistance * Utils.GetScreenSizeDelta().x * SlotsManager.GetInstance().GetScalePerSlot();

            mergingFinalPosition = otherPiece.transform.position;
            currentlyMergedOtherPiece = otherPiece;

            Vector3 positionOne = new Vector3(otherPiece.transform.position.x - 0.5f * distance , otherPiece.transform.position.y , transform.position.z);
            Vector3 positionTwo = new Vector3(otherPiece.transform.position.x + 0.5f * distance , otherPiece.transform.position.y , otherPiece.transform.position.z);

            // Both items switch to their simple icon while the tweens run.
            EnableAnimations(this , false);
            EnableAnimations(otherPiece , false);

            // Only this item's tween carries the callback; the other piece uses the same time and
            // easing, so they finish together.
            TweenManager.GetInstance().AddTween(transform , Tween.Type.Position , mergingFinalPosition , positionOne , preparationAnimationTime ,
                preparationInterpolationType ,
                Tween.RepeatMode.Once , 0 ,
                OnPreparationAnimationFinished);
            TweenManager.GetInstance().AddTween(otherPiece.transform , Tween.Type.Position , mergingFinalPosition , positionTwo , preparationAnimationTime ,
                preparationInterpolationType ,
                Tween.RepeatMode.Once , 0);
        }

        /// <summary>
        /// Second stage: both pieces move from wherever the first stage left them to the target
        /// position.
        /// </summary>
        private void OnPreparationAnimationFinished(Tween tween) {
            TweenManager.GetInstance().AddTween(transform , Tween.Type.Position , transform.position , mergingFinalPosition , mergingAnimationTime ,
                mergingInterpolationType ,
                Tween.RepeatMode.Once , mergingAnimationDelay ,
                OnMergingAnimationFinished);
            TweenManager.GetInstance().AddTween(currentlyMergedOtherPiece.transform , Tween.Type.Position , currentlyMergedOtherPiece.transform.position , mergingFinalPosition , mergingAnimationTime ,
                mergingInterpolationType ,
                Tween.RepeatMode.Once , mergingAnimationDelay);
        }

        /// <summary>
        /// Clears both transforms' tweens and restores the full visuals before the merge result is
        /// applied.
        /// </summary>
        private void OnMergingAnimationFinished(Tween tween) {
            TweenManager.GetInstance().RemoveTweensFromTransform(transform , false);
            TweenManager.GetInstance().RemoveTweensFromTransform(currentlyMergedOtherPiece.transform , false);

            EnableAnimations(this , true);
            EnableAnimations(currentlyMergedOtherPiece , true);

            OnItemsMerged(currentlyMergedOtherPiece , mergingFinalPosition);
        }

        private void EnableAnimations(MergeItem mergeItem , bool enabled) {
            mergeItem.simpleIcon.enabled = !enabled;
            mergeItem.complexObject.SetActive(enabled);
        }

        /// <summary>
        /// The target item takes the merged tier and this one is destroyed. The flash and merge
        /// sound are skipped while the new-item popup is visible.
        /// </summary>
        private void OnItemsMerged(MergeItem otherPiece , Vector3 finalPosition) {
            otherPiece.transform.position = finalPosition;
            otherPiece.AdvanceTier();
            if(!PopupsManager.GetInstance().IsNewMergeItemPopupVisible()) {
                ParticlesManager.GetInstance().PlayFlashParticle(otherPiece.transform.position);
                AudioManager.GetInstance().PlaySound(AudioManager.GetInstance().GetNextMergeSound());
            }
            Remove();
        }

        public void AdvanceTier(int levels = 1) {
            SetTier(tier + levels);
        }

        /// <summary>
        /// SetTier can run before Start, since ItemBox calls it right after spawning, so the
        /// CanvasAnim is fetched here as well.
        /// </summary>
        public void SetTier(int newTier) {
            tier = newTier;

            simpleIcon.sprite = EconomyManager.GetInstance().GetItemSprite(newTier);

            bodyAnim = imageBody.gameObject.GetComponent<CanvasAnim>();
            bodyAnim.frames = EconomyManager.GetInstance().GetTankBodySpriteFrames(tier);
            imageBody.overrideSprite = bodyAnim.frames[0];
            imageTurret.overrideSprite = EconomyManager.GetInstance().GetTankTurretSprite(tier);
            imageDraggable.overrideSprite = EconomyManager.GetInstance().GetItemSprite(newTier);
            imageShadow.overrideSprite = EconomyManager.GetInstance().GetTankShadowSprite(tier);
            animShootingHash = Animator.StringToHash(EconomyManager.GetInstance().GetTankShootingAnimName(tier));
        }

        public int GetTier() {
            return tier;
        }

        public Transform GetImageTransform() {
            return imageBody.transform;
        }

        /// <summary>
        /// Begins a snap from the draggable image's current position to the body; setting snapTimer
        /// to 0 lets Update run the animation.
        /// </summary>
        public void AnimateSnapToSlot() {
            snapSpeed = SNAP_SPEED_GRID;

            snapBeginPosition = imageDraggable.transform.position;
            snapTargetPosition = imageBody.transform.position;
            snapTimer = 0;
        }

        /// <summary>
        /// Places the draggable image at the start position first, then runs the normal snap from
        /// there.
        /// </summary>
        public void AnimateSnapToSlot(Vector3 from) {
            snapSpeed = SNAP_SPEED_GRID;

            imageDraggable.transform.position = from;
            AnimateSnapToSlot();

            snapTargetPosition = imageBody.transform.position;
            snapTimer = 0;
        }

        public bool IsAnimating() {
            return snapTimer < 1f;
        }

        /// <summary>
        /// Reparents and resets the draggable image, hides it, and sets the timer to 1, so any
        /// running snap animation stops.
        /// </summary>
        public void SnapToSlot() {
            imageDraggable.transform.SetParent(transform);
            snapBeginPosition = imageDraggable.transform.position;
            snapTargetPosition = imageBody.transform.position;
            imageDraggable.transform.localPosition = Vector3.zero;
            imageDraggable.transform.localScale = Vector3.one;
            SetDraggedState(false);
            snapTimer = 1f;
        }

        public bool IsDragged() {
            return isDragged;
        }

        public bool IsMergeable() {
            return !isDragged && !IsFrozen() && !IsMaxTier() && !TweenManager.GetInstance().AreAnyTweensActiveForTransform(transform);
        }

        /// <summary>
        /// Exact equality with the economy's top tier.
        /// </summary>
        public bool IsMaxTier() {
            return tier == EconomyManager.GetInstance().GetMaxItemTier();
        }

        /// <summary>
        /// Strictly greater: with a shop maximum of 5, an item at tier 5 can't be upgraded.
        /// </summary>
        public bool CanBeUpgraded() {
            int highestItemDiscovered = GameController.GetInstance().GetHighestItemDiscovered();
            int maxShopTier = EconomyManager.GetInstance().GetMaxShopTier(highestItemDiscovered);
            return maxShopTier > GetTier();
        }

        public void Upgrade() {
            SetTier(tier + 1);
        }

        /// <summary>
        /// The draggable image is destroyed on its own because during a drag it sits under the
        /// dynamic container, not under this object.
        /// </summary>
        public void Remove() {
            FreeFromParentSlot();
            Destroy(imageDraggable.gameObject);
            Destroy(gameObject);
        }
        #endregion

        public void SetDraggedState(bool value) {
            imageDraggable.gameObject.SetActive(value);
            // Color times 0.5 halves every channel, alpha included, so the body and turret look
            // dimmed and faded while dragged.
            Color color = Color.white;
            if(value) {
                color *= 0.5f;
            }
            imageBody.color = color;
            imageTurret.color = color;
        }

        public void PlayShootingAnim() {
            // Does nothing until SetTier has set a hash, or when there is no Animator.
            if(animShootingHash != -1 && anim != null) {
                anim.Play(animShootingHash);
            }
        }

        /// <summary>
        /// An absent key reads as "0", giving 0.
        /// </summary>
        public static long GetMergesCount() {
            return System.Convert.ToInt64(PlayerPrefs.GetString(PREFS_MERGE_COUNT , "0"));
        }
    }
}
