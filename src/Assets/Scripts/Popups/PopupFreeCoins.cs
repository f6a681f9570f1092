/*
 * Shows a reward that counts up from a starting amount to a target, then pays the target when
 * claimed. Setup supplies the two amounts. OnEnable starts the count-up coroutine and freezes the
 * coin animation on its first frame. Claiming plays the animation, credits the target as delayed
 * income after the clip's length, closes the popup, and fires the optional claim callback once.
 */
using System.Collections;
using TMPro;
using UnityEngine;

namespace TankMerger
{
    public class PopupFreeCoins : Popup
    {
        public delegate void OnFreeCoinsClaimed();

        [SerializeField]
        private float bumpingTime;

        [SerializeField]
        private float bumpingSteps;

        [SerializeField]
        private string animationClipName;

        public TextMeshProUGUI textCoins;
        /// <summary>
        /// Invoked on the first claim and then cleared, so it fires at most once per assignment.
        /// </summary>
        public OnFreeCoinsClaimed onFreeCoinsClaimed;
        
        private HInt initialMoney;
        private HInt targetMoney;
        private HInt money = 0;
        private Animation coinsAnimation;
        private bool claimed;

        private void Awake()
        {
            coinsAnimation = GetComponent<Animation>();
        }

        private void OnEnable()
        {
            base.OnEnable();
            claimed = false;
            // The count-up checks its early exit as soon as it starts, so Setup must run before
            // the popup becomes active for its amounts to be used.
            StartCoroutine(BumpMoneyCounter());
            ResetCoinsAnimation();
        }

        private void ResetCoinsAnimation()
        {
            coinsAnimation[animationClipName].time = 0;
            coinsAnimation[animationClipName].speed = 0;
            coinsAnimation.Play(animationClipName);
        }

        public void Setup(HInt initialMoney, HInt targetMoney)
        {
            this.initialMoney = initialMoney;
            this.targetMoney = targetMoney;
            this.money = initialMoney;
            UpdateCoinsText();
        }

        private void UpdateCoinsText()
        {
            if (textCoins != null)
                textCoins.text = "+" + money.Repr();
        }

        IEnumerator BumpMoneyCounter()
        {
            // When start and target are equal, the display is left as Setup wrote it.
            if (money == targetMoney)
                yield break;

            WaitForSeconds bumpMoneyDelay = new WaitForSeconds(bumpingTime / bumpingSteps);
            // Example: start 100, target 300, 4 steps over 1 second gives a 0.25 s delay and a
            // step of 50. The text shows 100, 150, 200 and 250, then the final call shows 300.
            HInt bumpingValue = (targetMoney - initialMoney) / bumpingSteps;
            float bumpingStep = 0;
            // bumpingSteps is a float, so a value like 2.5 runs steps 0, 1 and 2.
            while (bumpingStep < bumpingSteps)
            {
                money = initialMoney + bumpingValue * bumpingStep;
                UpdateCoinsText();
                yield return bumpMoneyDelay;
                ++bumpingStep;
            }

            // Sets the exact target after the loop, so a rounded step value never leaves the
            // display short.
            FinishBumpingMoneyAnimation();
        }

        void FinishBumpingMoneyAnimation()
        {
            money = targetMoney;
            UpdateCoinsText();
        }

        public void OnClickClaim()
        {
            if (claimed)
                return;
            claimed = true;
            StartCoroutine(FinalizeBonusMoney());
            coinsAnimation[animationClipName].speed = 1f;
            AudioManager.GetInstance().PlaySound(AudioManager.Sfx.SushiCoinsReward);

            if (onFreeCoinsClaimed != null) 
            {
                onFreeCoinsClaimed();
                onFreeCoinsClaimed = null;
            }
        }

        private IEnumerator FinalizeBonusMoney()
        {
            float moneyAnimDelay = coinsAnimation.GetClip(animationClipName).length;
            // Credits targetMoney rather than the amount currently shown, so claiming during the
            // count-up still pays the full reward.
            GameController.GetInstance().AddDelayedIncome(targetMoney, moneyAnimDelay);
            yield return new WaitForSeconds(moneyAnimDelay);
            PopupsManager.GetInstance().HidePopup(this);
        }
    }
}
