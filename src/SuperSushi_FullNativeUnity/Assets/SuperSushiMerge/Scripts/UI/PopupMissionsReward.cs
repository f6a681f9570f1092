/*
 * Shows the party-start reward popup. OnEnable rewinds the animation clip to its start and holds
 * it at speed zero, and Start fills the {X} placeholders in the reward labels. Claiming resumes
 * the clip and hides the popup when the clip ends, after at most three seconds. Disabling the
 * popup calls RateGameManager.RateGame.
 */
using System.Collections;
using TMPro;
using UnityEngine;

namespace TankMerger
{
    public class PopupMissionsReward : Popup
    {
        public TextMeshProUGUI textRewardHCAmount;
        public TextMeshProUGUI textRewardCoinsMultiplierValue;
        public TextMeshProUGUI textRewardCoinsMultiplierTime;

        public string animClipName;
        private Animation anim;
        
        private void OnEnable()
        {
            base.OnEnable();
            anim = GetComponent<Animation>();

            // With speed 0 the clip stays frozen at time 0, so the claim animation waits for
            // OnClickClaim.
            anim[animClipName].time = 0f;
            anim[animClipName].speed = 0f;
            anim.Play(animClipName);

        }

        private void Start()
        {
            anim = GetComponent<Animation>();

            textRewardHCAmount.text = textRewardHCAmount.text.Replace("{X}", "" + MissionsManager.GetInstance().GetHcRewardForPartyStart());
            textRewardCoinsMultiplierValue.text = textRewardCoinsMultiplierValue.text.Replace("{X}", "" + MissionsManager.GetInstance().GetPartyTimeIncomeMultiplier());
            var partyDurationText = Utils.FormatTime(MissionsManager.GetInstance().GetPartyTimeDuration());
            textRewardCoinsMultiplierTime.text = textRewardCoinsMultiplierTime.text.Replace("{X}", partyDurationText);
        }

        private void OnDisable()
        {
            base.OnDisable();
            RateGameManager.RateGame();
        }

        public void OnClickClaim()
        {
            // The clip is already playing from OnEnable, so raising its speed to 1 is enough to
            // run it.
            anim[animClipName].speed = 1f;
            StartCoroutine(ClosePopupWhenAnimationEnds());
        }

        private IEnumerator ClosePopupWhenAnimationEnds()
        {
            var animationTime = anim.GetClip(animClipName).length;
            // Waits for the clip length or 3 seconds, whichever is shorter; a 5-second clip closes
            // the popup after 3.
            yield return new WaitForSeconds(Mathf.Min(animationTime, 3));
            PopupsManager.GetInstance().HidePopup(this);
        }
    }
}
