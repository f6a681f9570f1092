/*
 * Animates a tutorial hand with TweenManager in two modes. One is a repeating move from one point
 * to another that fades out at the end. The other is a bouncing scale pulse in place, which can
 * also follow a target transform each frame. Each Show, ShowScaling and Hide call first clears the
 * tweens on the hand and its image and resets the image to white, so the modes don't stack. The
 * move loop restarts itself from the fade's completion callback with the stored delay, until Hide
 * or another Show clears it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

namespace TankMerger
{
    public class TutorialHand : MonoBehaviour
    {
        public Image image;

        private Vector3 from, to;
        public float moveTime = 1.5f;
        public float fadeTime = 0.5f;
        public float currentMovementDelay;
        private bool following;

        /// <summary>
        /// Used for the pulse except at the Generate3rdBox and Generate4thBox steps when tap-once
        /// box generation is off. In that case the inspector value scalingTime is used instead.
        /// </summary>
        private float regularScalingTime = 0.5f;
        public float scalingTime = 0.5f;

        private void OnDestroy()
        {
            TweenManager.GetInstance().RemoveTweensFromTransform(transform, false);
        }

        public void Show(Vector3 moveFrom, Vector3 moveTo, float delay = 0)
        {
            ResetTweens();

            gameObject.SetActive(true);

            from = moveFrom;
            to = moveTo;

            currentMovementDelay = delay;
            StartMovementTween(currentMovementDelay);
        }

        public void ShowScaling()
        {
            ResetTweens();

            RunScalingTween();

            gameObject.SetActive(true);
        }

        public void ShowScaling(Vector3 position)
        {
            ShowScaling();
            // Set after starting the tween, which changes only the scale, so the position holds.
            transform.position = position;
        }

        public IEnumerator ShowScalingAfterSeconds(Vector3 position, float seconds)
        {
            yield return new WaitForSeconds(seconds);

            ShowScaling(position);
        }

        private void RunScalingTween()
        {
            TutorialManager.Step currentStep = TutorialManager.GetInstance().GetCurrentStep();
            bool tapOnceEnabled = GameController.GetInstance().GetGameplayConfig().tapOnceToGenerateBox;

            if (currentStep == TutorialManager.Step.Generate3rdBox || currentStep == TutorialManager.Step.Generate4thBox)
            {
                if (!tapOnceEnabled)
                {
                    TweenManager.GetInstance().AddTween(transform, Tween.Type.Scale, Vector3.one, Vector3.one * 1.25f, scalingTime, Tween.InterpolationType.EaseTo, Tween.RepeatMode.Bounce);
                }
                else
                {
                    TweenManager.GetInstance().AddTween(transform, Tween.Type.Scale, Vector3.one, Vector3.one * 1.25f, regularScalingTime, Tween.InterpolationType.EaseTo, Tween.RepeatMode.Bounce);
                }
            }
            else
            {
                TweenManager.GetInstance().AddTween(transform, Tween.Type.Scale, Vector3.one, Vector3.one * 1.25f, regularScalingTime, Tween.InterpolationType.EaseTo, Tween.RepeatMode.Bounce);
            }
        }

        public void Hide()
        {
            ResetTweens();

            gameObject.SetActive(false);
        }

        private void StartMovementTween(float delay = 0)
        {
            // The image is made transparent, set opaque after delay, and faded starting at
            // moveTime + delay. For example, delay 1, moveTime 1.5 and fadeTime 0.5 give a fade
            // from 2.5 to 3, after which the loop restarts.
            TweenManager.SetObjectColor(image.transform, new Color(1, 1, 1, 0));
            TweenManager.GetInstance().AddTween(transform, Tween.Type.Position, from, to, moveTime, Tween.InterpolationType.EaseTo, Tween.RepeatMode.Once, delay);
            TweenManager.GetInstance().AddColorTween(image.transform, new Color(1, 1, 1, 1), new Color(1, 1, 1, 1), 0.01f, delay);
            TweenManager.GetInstance().AddColorTween(image.transform, new Color(1, 1, 1, 1), new Color(1, 1, 1, 0), fadeTime, moveTime + delay, OnMoveTweenFinished);
        }

        private void OnMoveTweenFinished(Tween tween)
        {
            // Reuses the delay stored by Show, so every repeat waits the same amount of time.
            StartMovementTween(currentMovementDelay);
        }

        private void ResetTweens()
        {
            TweenManager.GetInstance().RemoveTweensFromTransform(transform, false);
            TweenManager.GetInstance().RemoveTweensFromTransform(image.transform, false);
            TweenManager.SetObjectColor(image.transform, Color.white);
        }

        public IEnumerator FollowAfterSeconds(Transform target, float seconds = 1f)
        {
            yield return new WaitForSeconds(seconds);

            ShowScaling();
            // Must be set before the coroutine starts, since the loop exits as soon as it reads
            // false. StopFollowing clears it and hides the hand.
            following = true;
            StartCoroutine(FollowCoroutine(target));
        }

        public void StopFollowing()
        {
            following = false;
            Hide();
        }

        private IEnumerator FollowCoroutine(Transform target)
        {
            while (following)
            {
                // Copies the target's position once per frame.
                transform.position = target.position;
                yield return null;
            }
        }
    }
}
