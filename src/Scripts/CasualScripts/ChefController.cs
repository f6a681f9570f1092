/*
 * Drives the chef Animator from pointer input: pressing sets the Tap flag, and releasing lets a
 * paused animation run again. PauseCurrentAnimation disables the Animator to freeze the pose,
 * unless a release came first, in which case it resumes instead. A static instance, set in Awake,
 * lets ChefStateBehaviour clear both flags on state entry.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace TankMerger
{
    public class ChefController : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        Animator chefAnimator;

        const string tapTriggerName = "Tap";
        const string workTriggerName = "Work";

        static ChefController instance;
        /// <summary>
        /// Set when a release arrives while the animation is running, so the next
        /// PauseCurrentAnimation call re-enables the Animator instead of freezing it, then clears
        /// this flag.
        /// </summary>
        private bool resumeAnimationASAP;

        private void Awake()
        {
            instance = this;
        }

        void Start()
        {
            chefAnimator = GetComponent<Animator>();
        }

        private void ResumeCurrentAnimation()
        {
            chefAnimator.enabled = true;
        }

        internal void ResetState()
        {
            // Both are bool parameters that stay set until cleared here.
            chefAnimator.SetBool(workTriggerName, false);
            chefAnimator.SetBool(tapTriggerName, false);
        }

        internal static ChefController GetInstance()
        {
            return instance;
        }

        internal void TriggerWorkState()
        {
            chefAnimator.SetBool(workTriggerName, true);
        }

        public void PauseCurrentAnimation()
        {
            if (resumeAnimationASAP)
            {
                ResumeCurrentAnimation();
                resumeAnimationASAP = false;
            }
            else
            {
                chefAnimator.enabled = false;
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            ScheduleResumeCurrentAnimation();
        }

        private void ScheduleResumeCurrentAnimation()
        {
            if (IsAnimationPaused())
            {
                ResumeCurrentAnimation();
            }
            else
            {
                resumeAnimationASAP = true;
            }
        }

        private bool IsAnimationPaused()
        {
            return !chefAnimator.enabled;
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            StartTapAnimation();
        }

        private void StartTapAnimation()
        {
            chefAnimator.SetBool(tapTriggerName, true);
        }
    }
}
