/*
 * Runs the box-generation button. Update fills clickProgress over time and, once it reaches 1,
 * spawns a box into a free slot. AddClick adds progress per tap, fires a shot and counts the tap
 * in PlayerPrefs and missions. Progress is a 0 to 1 fraction of clicksRequired taps, shown by a
 * progress fill, a per-click counter fill and a countdown label. A full slot grid, a boss fight,
 * or an unfinished tutorial outside its box steps holds progress at 0. SetIncrementSpeedMultiplier
 * speeds up the automatic fill, and a multiplier above 1 switches the button to its fire-mode
 * look.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TankMerger
{
    public class ButtonSushi : MonoBehaviour
    {
        private const string PREFS_KEY_TAP_COUNT = "button_item_generator_taps_count";

        public float counterIncrementSpeed = 0.5f;

        public TextMeshProUGUI textClicksCounter;
        public TextMeshProUGUI textMessage;

        public GameObject clickCounterObject;

        public Image imageProgress;
        public Image imageClickCounter;

        public Transform centerPosition;
        [SerializeField]
        private Image generateButtonImage;

        [SerializeField]
        private Sprite[] generateButtonImages;

        [SerializeField]
        private Sprite[] boxFillImages;

        [SerializeField]
        private GameObject fireModeParticles;

        /// <summary>
        /// This is the number of taps per box, and Start replaces it with tapsToGenerateBox from
        /// the gameplay config.
        /// </summary>
        private int clicksRequired = 10;
        private float clickProgress;

        private float counterScale = 1;

        private bool slotsGridFull = false;

        /// <summary>
        /// Counts boxes spawned since the last mystery box, and only while mystery boxes are
        /// unlocked.
        /// </summary>
        int itemsGeneratedCount;

        private float autoIncrementSpeedMultiplier = 1;

        private int lastClickCount = 0;

        /// <summary>
        /// Seconds until a tap may deal damage again; Update counts it down and AddClick adds the
        /// manual frequency to it.
        /// </summary>
        private float tapDelayTimer = 0f;

        void Start()
        {
            // The generate button hides while a full-screen popup is up.
            PopupsManager.OnFullScreenPopupShown += () => HideGenerateButton();
            PopupsManager.OnFullScreenPopupHidden += () => ShowGenerateButton();
            clicksRequired = GameController.GetInstance().GetGameplayConfig().tapsToGenerateBox;
        }

        private void ShowGenerateButton()
        {
            generateButtonImage.gameObject.SetActive(true);
        }

        private void HideGenerateButton()
        {
            generateButtonImage.gameObject.SetActive(false);
        }

        void Update()
        {
            var currentStep = TutorialManager.GetInstance().GetCurrentStep();

            bool isTutorialCompleted = TutorialManager.GetInstance().IsTutorialCompleted();
            bool isTutorialGeneratingBoxes = currentStep == TutorialManager.Step.Generate3rdBox || currentStep == TutorialManager.Step.Generate4thBox;
            bool isGeneratingBoxesWithAFlick = GameController.GetInstance().GetGameplayConfig().tapOnceToGenerateBox;
            bool isFireMode = BossManager.GetInstance().IsBossFightActive();

            // Fire mode here means a boss fight, unlike IsFireModeActive, which checks the speed
            // multiplier.
            clickCounterObject.SetActive((isTutorialCompleted || isTutorialGeneratingBoxes) && !isGeneratingBoxesWithAFlick && !isFireMode);

            slotsGridFull = !GameController.GetInstance().IsSpawnSlotAvailable();

            if (isFireMode)
            {
                SetMessage("Fire!");
                clickProgress = 0;
            }
            else if (!slotsGridFull)
            {
                if (currentStep == TutorialManager.Step.Finished || isTutorialGeneratingBoxes)
                {
                    SetMessage("Tap");
                }
                else
                {
                    SetMessage("");
                    clickProgress = 0;
                }

                if ((isTutorialCompleted || isTutorialGeneratingBoxes) && !isGeneratingBoxesWithAFlick)
                {
                    // With counterIncrementSpeed 0.5, multiplier 1 and 10 taps required, progress
                    // grows by 0.05 per second, which is one click every 2 seconds and a box every
                    // 20.
                    clickProgress += Time.deltaTime * counterIncrementSpeed * autoIncrementSpeedMultiplier / clicksRequired;
                }

            }
            else
            {
                SetMessage("Full");
                clickProgress = 0;
            }


            if (clickProgress >= 1)
            {
                if (!slotsGridFull)
                {
                    if (GameController.GetInstance().AreMysteryBoxesUnlocked())
                    {
                        itemsGeneratedCount++;
                    }

                    var economyManager = EconomyManager.GetInstance();
                    var highestItem = SlotsManager.GetInstance().GetHighestItem();
                    int highestItemTier = highestItem != null ? highestItem.GetTier() : 0;

                    // Every GetMysteryBoxFrequency boxes, a mystery box with a tier range based on
                    // the highest item on the board replaces the minimum-tier box, and with no
                    // item on the board the tier passed is 0.
                    if (itemsGeneratedCount >= economyManager.GetMysteryBoxFrequency())
                    {
                        itemsGeneratedCount = 0;


                        GameController.GetInstance().SpawnItemBox(economyManager.GetMinSushiTierFromMysteryBoxes(highestItemTier),
                            economyManager.GetMaxItemTierFromMysteryBoxes(highestItemTier),
                            ItemBox.Type.Mystery);

                        AudioManager.GetInstance().PlaySound(AudioManager.Sfx.SushiGiftAppears);
                    }
                    else
                    {
                        GameController.GetInstance().SpawnMinTierItemBox();
                    }



                    clickProgress = 0;
                }
                else
                {
                    clickProgress = 1;
                }
            }


            UpdateProgressImages();
            float clicks = clickProgress * clicksRequired;
            // Shows the partial click: progress 0.37 of 10 taps is 3.7 clicks, so this fill is 0.7
            // and the label reads 7.
            imageClickCounter.fillAmount = clicks - Mathf.Floor(clicks);

            int clickCount = (int)(clicksRequired * clickProgress);
            if (slotsGridFull)
                textClicksCounter.text = "0";
            else
                textClicksCounter.text = "" + (clicksRequired - clickCount);

            // Each change in whole clicks, including the drop to 0 after a spawn, pops the label
            // to 1.25 scale before it eases back to 1.
            if (clickCount != lastClickCount)
            {
                counterScale = 1.25f;
            }

            counterScale = Mathf.Lerp(counterScale, 1, Time.deltaTime * 5);
            textClicksCounter.transform.localScale = new Vector3(counterScale, counterScale, counterScale);

            lastClickCount = clickCount;
            
            if (tapDelayTimer > 0)
            {
                tapDelayTimer -= Time.deltaTime;
            }
        }
        
        private void UpdateProgressImages()
        {
            bool isGeneratingBoxesWithAFlick = GameController.GetInstance().GetGameplayConfig().tapOnceToGenerateBox;
            // Unity clamps fillAmount to 1, so the 1.05 factor shows the bar as full from about
            // 0.952 progress.
            imageProgress.fillAmount = isGeneratingBoxesWithAFlick ? 0f : clickProgress * 1.05f;
        }

        public void AddClick()
        {
            AudioManager.GetInstance().PlaySound(AudioManager.Sfx.ArmyShooting);

            var currentStep = TutorialManager.GetInstance().GetCurrentStep();

            bool isTutorialCompleted = currentStep == TutorialManager.Step.Finished;
            bool isTutorialGeneratingBoxes = currentStep == TutorialManager.Step.Generate3rdBox || currentStep == TutorialManager.Step.Generate4thBox;

            bool isGeneratingBoxesWithAFlick = GameController.GetInstance().GetGameplayConfig().tapOnceToGenerateBox;


            // Before the tutorial reaches its box steps, a tap only opens the finish-tutorial
            // popup and counts nothing.
            if (!isTutorialCompleted && !isTutorialGeneratingBoxes)
            {
                PopupsManager.GetInstance().ShowPopup(PopupsManager.Type.FinishTutorial);
                return;
            }

            // In tap-once mode a single tap reaches 1, and the box spawns on the next Update.
            clickProgress += isGeneratingBoxesWithAFlick ? 1 : (1f / clicksRequired);

            float clicks = clickProgress * clicksRequired;
            // Snaps progress down to a whole click and discards any auto-filled partial progress:
            // 0.37 plus 0.1 is 4.7 clicks, so 0.07 is removed, leaving 0.40.
            clickProgress -= (clicks - Mathf.Floor(clicks)) / clicksRequired;

            if (tapDelayTimer <= 0)
            {
                float manualAttacksFrequency = EconomyManager.GetInstance().GetManualIncomeGenerationFrequency();
                // Adding rather than assigning carries the frame's overshoot forward, and taps in
                // between fire shots without damage.
                tapDelayTimer += manualAttacksFrequency;
                IncomeManager.GetInstance().AnimateAllItems(IncomeManager.ShotType.ManualWithDamage);
            }
            else {
                IncomeManager.GetInstance().AnimateAllItems(IncomeManager.ShotType.ManualNoDamage);
            }

            AddTap();
        }

        private void SetMessage(string text)
        {
            if (textMessage != null)
                textMessage.text = text;
        }

        public Vector3 GetCenterPosition()
        {
            return centerPosition.position;
        }

        internal void SetIncrementSpeedMultiplier(float speedMultiplier)
        {
            autoIncrementSpeedMultiplier = speedMultiplier;
            OnIncrementSpeedMultiplierChanged();
        }

        private void OnIncrementSpeedMultiplierChanged()
        {
            var isFireModeActive = IsFireModeActive();

            fireModeParticles.SetActive(isFireModeActive);
            // Both sprite arrays need two entries: index 0 is the normal look, and index 1 is fire
            // mode, meaning a multiplier above 1.
            generateButtonImage.sprite = isFireModeActive ? generateButtonImages[1] : generateButtonImages[0];
            imageProgress.sprite = isFireModeActive ? boxFillImages[1] : boxFillImages[0];
        }

        private bool IsFireModeActive()
        {
            return autoIncrementSpeedMultiplier > 1;
        }

        public static int GetTapsCount()
        {
            return PlayerPrefs.GetInt(PREFS_KEY_TAP_COUNT, 0);
        }

        private void AddTap()
        {
            // The count lives in PlayerPrefs, so it persists across sessions and GetTapsCount can
            // read it without an instance.
            PlayerPrefs.SetInt(PREFS_KEY_TAP_COUNT, GetTapsCount()+1);
            MissionsManager.GetInstance().AddMissionProgress(MissionsManager.Task.TapXTimes, 1, 0);
        }
    }
}
