/*
 * Drives the boss HUD from BossManager state. Each frame, Update picks which of three panels shows
 * and, during a fight, refreshes the name, HP and timer readouts. Callers push progress toward the
 * next boss through either SetNextBossProgress overload, which lights rib images on the progress
 * bars and sets the checkpoint frames and number labels. PlayHPBarFlash sets the flash image to
 * full alpha, and only UpdateBossFightUI fades it back out, so the flash animates only while a
 * fight is shown.
 */
using TankMerger.Enemies;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace TankMerger
{
    public class BossUIController : MonoBehaviour
    {
        /// <summary>
        /// This is the rib count that SetRibsFilled subtracts from, and it is not checked against
        /// the length of a bar's ribs array.
        /// </summary>
        const int TotalNumberOfRibs = 3;

        [System.Serializable]
        public class BossProgressBar
        {
            public Image[] ribs;
        }

        [System.Serializable]
        public class BossCheckpoint
        {
            public Image imageFrame;
            public TextMeshProUGUI textNumber;
        }

        [Header("Whateverownia")]
        public GameObject panelDoobers;
        public GameObject panelBossProgress;
        public GameObject panelBossFight;

        [Header("Bossfight progress panel")]
        public GameObject imageBossReached;
        public GameObject buttonStartBossFight;
        public GameObject buttonLeaveBossFight;
        public Sprite spriteRibActive;
        public Sprite spriteRibInactive;
        public Sprite spriteCheckpointActive;
        public Sprite spriteCheckpointInactive;
        public BossProgressBar progress1to2;
        public BossProgressBar progress2to3;
        public BossCheckpoint[] bossCheckpoints;

        [Header("Bossfight panel")]
        public Image imageBossHP;
        public Image imageBossHPFlash;
        public Image imageBossTime;
        public TextMeshProUGUI textBossName;
        public TextMeshProUGUI textBossHP;
        public TextMeshProUGUI textBossTime;
        public TextMeshProUGUI textPreviousBossIdx;
        public TextMeshProUGUI textCurrentBossIdx;


        void Update()
        {
            // With all bosses beaten or enemies still locked, both boss panels stay hidden and the
            // doober panel follows only the HUD flag.
            if (BossManager.GetInstance().AreAllBossesBeaten() || !EnemiesManager.GetInstance().EnemiesAreUnlocked())
            {
                panelDoobers.SetActive(GameController.GetInstance().IsHudEnabled());
                panelBossProgress.SetActive(false);
                panelBossFight.SetActive(false);
                return;
            }

            bool isBossActive = BossManager.GetInstance().IsBossFightActive();

            panelDoobers.SetActive(!isBossActive);
            panelBossProgress.SetActive(!isBossActive);
            panelBossFight.SetActive(isBossActive);

            bool canLeaveFightButtonBeShowed = isBossActive && !BossManager.GetInstance().IsAnimating();
            buttonLeaveBossFight.SetActive(canLeaveFightButtonBeShowed);

            if (isBossActive)
            {
                UpdateBossFightUI();
            }
            else
            {
                // Outside a fight, the start button and the boss-reached image share one
                // condition, so they always appear together.
                bool canStartBossFight = BossManager.GetInstance().CanBossFightBeActivated();
                buttonStartBossFight.SetActive(canStartBossFight);
                imageBossReached.SetActive(canStartBossFight);
            }
        }

        private void UpdateBossFightUI()
        {
            HInt HP_current = BossManager.GetInstance().GetBossHP();
            HInt HP_max = BossManager.GetInstance().GetBossHPMax();
            float timeLeft = BossManager.GetInstance().GetBossfightTimeLeft();
            int timeLeft_max = BossManager.GetInstance().GetBossConfig().GetBossfightTime();


            textBossName.text = BossManager.GetInstance().GetBossName();
            // The same fraction feeds the text and both fills, and the text truncates, so 0.999
            // reads as 99% HP.
            textBossHP.text = (int)(100 * HInt.GetPercentage(HP_current, HP_max, 0.01f)) + "% HP";
            textBossTime.text = timeLeft.ToString("0.0") + " sec";
            imageBossHP.fillAmount = imageBossHPFlash.fillAmount = HInt.GetPercentage(HP_current, HP_max, 0.01f);

            // Float over int gives a fraction, so 12.5 seconds left of 30 fills about 0.42 of the
            // bar.
            imageBossTime.fillAmount = timeLeft / timeLeft_max;

            // Alpha falls by 10 per second, so a flash started at full alpha by PlayHPBarFlash
            // fades out in about 0.1 seconds.
            if (imageBossHPFlash.color.a > 0f)
            {
                var c = imageBossHPFlash.color;
                c.a = Mathf.MoveTowards(c.a, 0f, Time.deltaTime * 10f);
                imageBossHPFlash.color = c;
            }
        }

        public void SetNextBossProgress(int nextBossIdx, int wavesBeaten, int wavesRequiredForNextBoss)
        {
            // Only the first bar is touched: with 5 waves required and 4 beaten, 1 rib is empty
            // and 2 of 3 light up, and beating more than required lights all ribs.
            SetRibsFilled(progress1to2, wavesRequiredForNextBoss - wavesBeaten);
            // Checkpoint 1 lights once enough waves are beaten, and this overload always shows
            // checkpoint 2 as inactive.
            SetCheckpointsAndTexts(nextBossIdx, wavesBeaten >= wavesRequiredForNextBoss, false);
        }


        public void SetNextBossProgress(int nextBossIdx, float value, float nextBossValue)
        {
            SetBarProgress(progress1to2, value);

            // The second bar stays empty until the first is full, so an early nextBossValue is
            // ignored.
            nextBossValue = value >= 1 ? nextBossValue : 0;
            SetBarProgress(progress2to3, nextBossValue);

            bool checkpoint1Active = value >= 1;
            bool checkpoint2Active = nextBossValue >= 1;

            SetCheckpointsAndTexts(nextBossIdx, checkpoint1Active, checkpoint2Active);
        }

        void SetCheckpointsAndTexts(int nextBossIdx, bool checkpoint1Active, bool checkpoint2Active)
        {
            // This needs at least three checkpoints: for nextBossIdx 2 the labels read 2, 3 and 4,
            // and the first label and the previous-boss text hide when nextBossIdx is 0.
            bossCheckpoints[0].textNumber.gameObject.SetActive(nextBossIdx > 0);
            bossCheckpoints[0].textNumber.text = "" + nextBossIdx;

            bossCheckpoints[1].imageFrame.overrideSprite = checkpoint1Active ? spriteCheckpointActive : spriteCheckpointInactive;
            bossCheckpoints[1].textNumber.text = "" + (nextBossIdx + 1);

            bossCheckpoints[2].imageFrame.overrideSprite = checkpoint2Active ? spriteCheckpointActive : spriteCheckpointInactive;
            bossCheckpoints[2].textNumber.text = "" + (nextBossIdx + 2);

            textPreviousBossIdx.gameObject.SetActive(nextBossIdx > 0);
            textPreviousBossIdx.text = "" + nextBossIdx;
            textCurrentBossIdx.text = "" + (nextBossIdx + 1);
        }

        void SetBarProgress(BossProgressBar bar, float value)
        {
            for (int i = 0; i < bar.ribs.Length; i++)
            {
                // Rib i lights at its share of the bar: with 3 ribs the thresholds are 1/3, 2/3
                // and 1, so value 0.5 lights only the first rib and 0 lights none.
                float val = (float)(i + 1) / bar.ribs.Length;

                bool ribIsActive = value >= 1 || value >= val;
                bar.ribs[i].overrideSprite = ribIsActive ? spriteRibActive : spriteRibInactive;
            }
        }

        public void PlayHPBarFlash()
        {
            imageBossHPFlash.color = Color.white;
        }

        private void SetRibsFilled(BossProgressBar bar, int amountOfEmptydBars)
        {
            int amountOfFilledBars = TotalNumberOfRibs - amountOfEmptydBars;

            for (int i = 0; i < bar.ribs.Length; i++)
            {
                // This writes the base sprite, but Unity draws an Image's overrideSprite instead
                // whenever one is set, as SetBarProgress does for the same ribs.
                bar.ribs[i].sprite = i < amountOfFilledBars ? spriteRibActive : spriteRibInactive;
            }
        }
    }
}
