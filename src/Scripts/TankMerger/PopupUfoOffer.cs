/*
 * Shows the UFO offer popup, which can grant one UfoManager offer either after a rewarded ad or
 * for hard currency. Setup must run before the popup is shown: it stores the offer type, shows
 * that offer's panel and picks the UFO sprite. OnEnable fills the texts from EconomyManager, and
 * Update keeps the hard-currency balance and the ad buttons current every frame. Both the ad path
 * and the hard-currency path end in OnOfferSuccessfullyAccepted, which hides the popup and enables
 * the stored offer. PlayerPrefs-style counters, kept through Reg, record dismissals, rewarded ads
 * and hard-currency uses.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace TankMerger
{
	public class PopupUfoOffer : Popup
	{
		/// <summary>
		/// Each of these three keys names a counter that is raised by one through
		/// Reg.AddToPrefsValue: dismissals in OnClickClose, finished ads in OnAdFinished and
		/// successful hard-currency purchases in OnClickHardCurrency.
		/// </summary>
		public const string PREFS_KEY_DISMISS_COUNT = "" + "popup_ufo_offer_sushi_dismiss_count";
		public const string PREFS_KEY_ADS_COUNT = "" + "popup_ufo_offer_sushi_ads_count";
		public const string PREFS_KEY_HC_USE_COUNT = "" + "popup_ufo_offer_sushi_hc_use_count";

		[SerializeField] private Button buttonWatchAd;
		[SerializeField] private Button buttonWatchAdInactive;
		[SerializeField] private Button buttonUpgradeHC;
		[SerializeField] private Button buttonClose;
		[SerializeField] private TextMeshProUGUI textHardCurrency;
		[SerializeField] private UfoController ufo;
		[SerializeField] private Image ufoImage;
		[SerializeField] private TutorialHand tutorialHand;
        /// <summary>
        /// Set by Setup and read again on acceptance, so the offer that gets enabled is the one
        /// whose panel was shown.
        /// </summary>
        public UfoManager.OfferType currentOffer;
		public List<GameObject> offerPanels;

		[Header("Income Multiplier UI")]
		public TextMeshProUGUI[] textsIncomeMultiplier;
		public TextMeshProUGUI textsIncomeMultiplierTime;

		[Header("Firemode UI")]
		public TextMeshProUGUI textFireModeTime;

		[Header("GoldenBoxes UI")]
		public TextMeshProUGUI textGoldenBoxesAmount;

		private void OnEnable()
		{
			base.OnEnable();

			AudioManager.GetInstance().PlaySound(AudioManager.Sfx.SushiPopup);
			AnalyticsManager.LogEventRandomBonus(AnalyticsManager.RandomBonusEvent.RandombonusWindowOpen, 0);

			// The hard-currency purchase button is shown only while EconomyManager reports hard
			// currency as enabled.
			buttonUpgradeHC.gameObject.SetActive(EconomyManager.GetInstance().IsHardCurrencyEnabled());
			textHardCurrency.text = GameController.GetInstance().GetMoneyHardString();
			for (int i = 0; i < textsIncomeMultiplier.Length; i++)
			{
				// The "{X}" placeholder in each text is replaced with the current multiplier
				// value.
				textsIncomeMultiplier[i].text = textsIncomeMultiplier[i].text.Replace("{X}", "" + EconomyManager.GetInstance().GetUfoIncomeMultiplier());
			}
			textsIncomeMultiplierTime.text = textsIncomeMultiplierTime.text.Replace("{X}", "" + EconomyManager.GetInstance().GetUfoIncomeMultiplierTime());
			textFireModeTime.text = $"{EconomyManager.GetInstance().GetUfoFireModeTime()} seconds";
			textGoldenBoxesAmount.text = $"x{EconomyManager.GetInstance().GetUfoGoldenBoxesNumber()}";
		}

		private void Update()
		{
			textHardCurrency.text = GameController.GetInstance().GetMoneyHardString();
			// The two ad buttons are toggled as a pair, so exactly one of them is visible,
			// depending on whether an ad can be shown right now.
			buttonWatchAd.gameObject.SetActive(AdManager.GetInstance().IsAdAvailable());
			buttonWatchAdInactive.gameObject.SetActive(!AdManager.GetInstance().IsAdAvailable());
		}

		private void OnDisable()
		{
			base.OnDisable();

			AnalyticsManager.LogEventRandomBonus(AnalyticsManager.RandomBonusEvent.RandombonusWindowClose, 0);
		}

		public void Setup(UfoManager.OfferType offerType)
		{
			currentOffer = offerType;
            // The loop stops at the smaller of the panel count and the number of offer types. Any
            // panels beyond the offer types are left as they are, and a short list does not cause
            // an index error.
            var count = Mathf.Min(offerPanels.Count,(int)UfoManager.OfferType.End);
            for (int i = 0; i < count; i++)
			{
				// Only the panel whose index equals the offer's enum value is active. For example,
				// offer value 1 activates panel 1 and hides panels 0 and 2.
				offerPanels[i].SetActive(i == (int)currentOffer);
			}
			ufoImage.sprite = ufo.GetUfoImage(offerType);
		}

		public void Close()
		{
			// While the tutorial is on its UFO popup step, closing is refused, so the player has
			// to finish that step through the hard-currency button.
			if (TutorialManager.GetInstance().GetCurrentStep() == TutorialManager.Step.UFOPopup) return;
			PopupsManager.GetInstance().HidePopup(this);
		}

		public void OnClickWatchAd()
		{
			AnalyticsManager.LogEventRandomBonus(AnalyticsManager.RandomBonusEvent.WatchVideoClicked, 0);
			AnalyticsManager.LogEventRandomBonus(AnalyticsManager.RandomBonusEvent.VideoStarted, 0);
			AdManager.GetInstance().ShowAd(OnAdFinished);
		}

		public void OnClickHardCurrency()
		{
			// The tutorial step is finished before the purchase is attempted, so it ends even when
			// the player cannot pay.
			TutorialManager.GetInstance().FinishUfoPopupTutorialStep();
			var cost = EconomyManager.GetInstance().GetHardCurrencyUfoOfferCost();
			AnalyticsManager.LogEventRandomBonus(AnalyticsManager.RandomBonusEvent.TradeHardClicked, cost);
			// If spending fails, nothing is granted and only a BuyHardClicked analytics event is
			// logged.
			if (GameController.GetInstance().SpendMoneyHard((ulong)cost, true, -1))
			{
				Reg.AddToPrefsValue(PREFS_KEY_HC_USE_COUNT, 1);
				OnOfferSuccessfullyAccepted();
				AudioManager.GetInstance().PlaySound(AudioManager.Sfx.CollectUfo);
			}
			else
			{
				AnalyticsManager.LogEventRandomBonus(AnalyticsManager.RandomBonusEvent.BuyHardClicked, 0);
			}
		}

		public void OnClickClose()
		{
			Reg.AddToPrefsValue(PREFS_KEY_DISMISS_COUNT, 1);
		}

		private void OnAdFinished(bool success)
		{
			AnalyticsManager.LogEventRandomBonus(AnalyticsManager.RandomBonusEvent.VideoFinished, 0);
			// The VideoFinished event is logged for every callback, but the reward is given only
			// when the ad reports success.
			if (success)
			{
				AudioManager.GetInstance().PlaySound(AudioManager.Sfx.CollectUfo);
				Reg.AddToPrefsValue(PREFS_KEY_ADS_COUNT, 1);
				OnOfferSuccessfullyAccepted();
			}
		}

		/// <summary>
		/// This is the shared end of both acceptance paths: the popup is hidden, then UfoManager
		/// enables the offer stored by Setup.
		/// </summary>
		private void OnOfferSuccessfullyAccepted()
		{
			var popupsManager = PopupsManager.GetInstance();
			popupsManager.HidePopup(this);
			var ufoManager = UfoManager.GetInstance();
			ufoManager.EnableOffer(currentOffer);
		}

		/// <summary>
		/// Turns off the ad and close buttons only, so the hard-currency button stays usable.
		/// ReEnableButtonsExceptBuyForHc undoes this.
		/// </summary>
		public void DisableButtonsExceptBuyForHc()
		{
			buttonWatchAd.interactable = false;
			buttonClose.interactable = false;
		}

		public void ReEnableButtonsExceptBuyForHc()
		{
			buttonWatchAd.interactable = true;
			buttonClose.interactable = true;
		}

		public Vector3 GetHcButtonPosition()
		{
			return buttonUpgradeHC.transform.position;
		}

		public void ShowTutorialHand()
		{
			tutorialHand.ShowScaling();
		}

		public void HideTutorialHand()
		{
			tutorialHand.Hide();
		}
    }
}
