/*
 * Flies the bonus UFO across the screen in a bobbing zigzag and opens its offer when tapped.
 * StartAnimation puts it back at the start position on pass 1. On each Update it either moves
 * along its flight or, while paused for the tutorial, sits at ufoTutorialPosition. Passes
 * alternate between the two turn markers until the last pass ends past endPosition and the object
 * turns itself off. SetOffer chooses the offer and sprite, and OnClicked sends the player to the
 * matching popup.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace TankMerger
{
    public class UfoController : MonoBehaviour
    {
        private UfoManager.OfferType offer;

        public float travelSpeed = 0.1f;
        public float bounceAmplitude = 11f;
        public float bounceSpeed = 2.5f;
        public Transform startPosition;
        public Transform endPosition;
        public Transform leftSideTurnPosition;
        public Transform rightSideTurnPosition;
        public Transform ufoTutorialPosition;

        [SerializeField] private Image ufoImage;
        [SerializeField] private Sprite[] ufoImages;
        private Vector3 originalPosition = Vector3.zero;
        private float bounceTimer;
        private int passNumber;
        /// <summary>
        /// Passes run from 1; after pass 3 finishes, the UFO turns itself off.
        /// </summary>
        private const int maxPasses = 3;
        [SerializeField] private WaitForSeconds ufoAppearingDelay = new WaitForSeconds(2);
        private bool isMoving = true;
        private bool offerUpdated;
        /// <summary>
        /// End marks that no offer has been set yet.
        /// </summary>
        private UfoManager.OfferType previousOffer = UfoManager.OfferType.End;

        private void Start()
        {
            // Reset and StartAnimation both return to this position, so it must be recorded before
            // either is used.
            this.originalPosition = startPosition.position;
            StartAnimation();
        }

        /// <summary>
        /// Logs a disappearance every time the object is turned off, whether by a tap or at the end
        /// of its flight.
        /// </summary>
        void OnDisable()
        {
            AnalyticsManager.LogEventRandomBonus(AnalyticsManager.RandomBonusEvent.RandombonusDisappear);
        }

        void Update()
        {
            if (isMoving)
            {
                UpdatePosition();
            }
            else
            {
                this.transform.position = ufoTutorialPosition.position;
            }
        }

        public void SetMoving(bool value)
        {
            isMoving = value;
        }

        /// <summary>
        /// Moves horizontally by travelSpeed times the screen width per second, leftwards on odd
        /// passes. Example: 0.1 on a 1080-wide screen gives 108 units per second. Vertically it
        /// follows the sine of a timer that grows 2.5 per second, bobbing 11 units around the start
        /// height with a period of about 2.5 seconds.
        /// </summary>
        private void UpdatePosition()
        {
            Vector3 newPosition = this.transform.position;
            bool oddPass = this.passNumber % 2 == 1;
            this.bounceTimer += Time.deltaTime * this.bounceSpeed;
            float deltaMovement = Time.deltaTime * this.travelSpeed * Screen.width;
            float directionDependentMovement = oddPass ? -deltaMovement : deltaMovement;
            newPosition.y = this.originalPosition.y + Mathf.Sin(this.bounceTimer) * this.bounceAmplitude;
            newPosition.x += directionDependentMovement;
            this.transform.position = newPosition;
            HandleDirectionSwitching(oddPass, newPosition);
        }

        private void HandleDirectionSwitching(bool oddPass, Vector3 newPosition)
        {
            if (oddPass)
            {
                HandleOddPassDirectionSwitching(newPosition);
            }
            else
            {
                HandleEvenPassDirectionSwitching(newPosition);
            }
        }

        /// <summary>
        /// Indexes the sprite array by the offer's enum value, so the array needs an entry for each
        /// value in use.
        /// </summary>
        internal Sprite GetUfoImage(UfoManager.OfferType offerType)
        {
            return ufoImages[(int)offerType];
        }

        private void HandleEvenPassDirectionSwitching(Vector3 newPosition)
        {
            if (newPosition.x > this.rightSideTurnPosition.position.x)
                IncrementPassNumber();
        }

        /// <summary>
        /// From pass 1 it flies left until past the left marker (pass 2), then right until past the
        /// right marker (pass 3), then left again until past endPosition, which makes pass 4 and
        /// turns the object off.
        /// </summary>
        private void HandleOddPassDirectionSwitching(Vector3 newPosition)
        {
            if (IsLastPass()) HandleLastPass(newPosition);
            else if (newPosition.x < this.leftSideTurnPosition.position.x) IncrementPassNumber();
        }

        private bool IsLastPass()
        {
            return passNumber == maxPasses;
        }

        private void HandleLastPass(Vector3 newPosition)
        {
            if (newPosition.x < this.endPosition.position.x)
                IncrementPassNumber();
        }

        private void IncrementPassNumber()
        {
            this.passNumber++;
            OnPassNumberIncreased();
        }

        private void OnPassNumberIncreased()
        {
            if (maxPasses < passNumber) PauseFlying();
        }

        private void PauseFlying()
        {
            this.gameObject.SetActive(false);
        }

        /// <summary>
        /// Cancels running tweens on this transform and puts it back at the recorded start
        /// position.
        /// </summary>
        public void Reset()
        {
            TweenManager.GetInstance().RemoveTweensFromTransform(this.transform, false);
            this.transform.position = this.originalPosition;
        }

        public void OnClicked()
        {
            // Before the tutorial is finished, a tap only shows the finish-tutorial popup, unless
            // the current step is UFO or UFOPopup.
            if (!TutorialManager.GetInstance().IsCompletedOrAtStep(TutorialManager.Step.UFO) &&
                !TutorialManager.GetInstance().IsCompletedOrAtStep(TutorialManager.Step.UFOPopup))
            {
                PopupsManager.GetInstance().ShowPopup(PopupsManager.Type.FinishTutorial);
                return;
            }

            offerUpdated = false;
            AnalyticsManager.LogEventRandomBonus(AnalyticsManager.RandomBonusEvent.RandombonusClicked);
            TutorialManager.GetInstance().FinishUfoTutorialStep1();
            if (offer == UfoManager.OfferType.HappyHour)
            {
                PopupsManager.GetInstance().ShowPopup(PopupsManager.Type.HappyHour);
            }
            else
            {
                PopupsManager.GetInstance().ShowPopupUfoOffer(this.offer);
            }

            // The object turns itself off after a tap, which also logs the disappearance event in
            // OnDisable.
            this.gameObject.SetActive(false);
        }

        public void SetOffer(UfoManager.OfferType offerType)
        {
            // The first call stores the new offer in both fields; later calls keep the replaced
            // offer as previous. Example: SetOffer(A) then SetOffer(B) leaves previous A and
            // current B.
            previousOffer = previousOffer == UfoManager.OfferType.End ? offerType : offer;
            this.offer = offerType;
            ufoImage.sprite = ufoImages[(int)offerType];
            offerUpdated = true;
        }

        /// <summary>
        /// Gives the previous offer until a tap clears offerUpdated, and the current offer after
        /// that.
        /// </summary>
        public UfoManager.OfferType GetOfferType()
        {
            return !offerUpdated ? offer : previousOffer;
        }

        public UfoManager.OfferType GetUpdatedOfferType()
        {
            return offer;
        }

        public void StartAnimation()
        {
            this.bounceTimer = 0f;
            this.transform.position = originalPosition;
            passNumber = 1;
            // The sound coroutine starts only if the object is active, since a coroutine cannot
            // start on an inactive one.
            if (gameObject.activeSelf)
            {
                StartCoroutine(PlayUfoAppearingSound());
            }
        }

        IEnumerator PlayUfoAppearingSound()
        {
            yield return ufoAppearingDelay;
            AudioManager.GetInstance().PlaySound(AudioManager.Sfx.SushiUfoAppears);
        }

        internal Sprite GetFireModeUfoImage()
        {
            return ufoImages[1];
        }
    }
}
