/*
 * Acts as the single controller for every popup. Each popup sits in the popups array at the index
 * of its Type value. Show methods optionally call a popup's Setup, activate both the manager
 * object and the popup, play a sound, and for closable popup types enable a way to close by
 * clicking outside or swiping. Closing removes those elements again, and HideTopClosablePopup
 * passes them on to the next visible closable popup. Only the Shop and ShopMoneyHard popups are
 * gated by tutorial progress, which redirects the player to the FinishTutorial popup instead.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace TankMerger
{
	public class PopupsManager : MonoBehaviour
	{
		/// <summary>
		/// Each value's number is used directly as an index into popups, so the enum order must
		/// match the order of the array. None is last and has no popup of its own.
		/// </summary>
		[Serializable]
		public enum Type
		{
			NoMoreBeltSlots,
			LevelUp,
			Shop,
			NoMoreGridSlots,
			NewSushiDiscovered,
			GiftBoxOpened,
			PassiveIncome,
			FinishTutorial,
			FreeGiftReceived,
			HappyHour,
			FreeCoins,
			ShopMoneyHard,
			PopupLevelUpSushiFromShop,
			PopupUfoOffer,
			BagCoins,
			FreeSushiReceived,
			PopupMissions,
			RateGame,
			PopupHallOfFame,
			PopupQuitGame,
			PopupPurchaseFeedback,
			PopupSettings,
			PopupIntermissionsIntro,
			PopupIntermissionsMiddle,
			PopupIntermissionsReward,
			PopupMissionsReward,
            PopupReedemCode,
			PopupBossDefeated,
            PopupUpdateGame,
            PopupBaseShop,
            None,
		}
		[HideInInspector]
		public static UnityAction OnFullScreenPopupShown;
		[HideInInspector]
		public static UnityAction OnFullScreenPopupHidden;

		/// <summary>
		/// Assigned in Awake, so GetInstance returns null until that has run.
		/// </summary>
		private static PopupsManager instance;

		public Popup[] popups;
		private Popup nextPopup;

		public bool debugToggle;

		[SerializeField] private GameObject bannerPlaceholder;
		[SerializeField] private GameObject underPopupsButton;
		[SerializeField] private PopupsSwipesController popupsSwipesController;

		/// <summary>
		/// Matching uses the exact runtime type, so a subclass of a listed popup does not count as
		/// closable.
		/// </summary>
		private static readonly HashSet<System.Type> closablePopups = new HashSet<System.Type>
		{
			typeof(PopupHappyHour),
			typeof(PopupShop),
			typeof(PopupLevelUpSushiFromShop),
			typeof(PopupNewSushiDiscovered),
			typeof(PopupSettings),
			typeof(PopupGiftSushiOpened),
			typeof(PopupRateGame),
			typeof(PopupUfoOffer),
			typeof(PopupMissions),
			typeof(PopupFreeCoins),
			typeof(PopupCoinsBag),
			typeof(PopupPassiveIncome),
			typeof(PopupShopHard),
			typeof(PopupPurchaseFeedback),
			typeof(PopupQuitGame),
			typeof(PopupMissionsReward),
		    typeof(PopupRedeemCode)
		};

		/// <summary>
		/// After hiding the top popup, the closing elements are cleared and then rebuilt for
		/// whatever closable popup is now on top. If there is none, PopupCanBeClosed returns false
		/// and nothing is enabled.
		/// </summary>
		public void HideTopClosablePopup()
		{
			HidePopup(GetTopVisibleClosablePopup());
			DisablePopupClosingElements();
			EnablePopupClosingElements(GetTopVisibleClosablePopup());
		}

		public static PopupsManager GetInstance()
		{
			return instance;
		}

		private void Awake()
		{
			instance = this;
			// Every newly discovered merge item opens the NewSushiDiscovered popup through this
			// subscription.
			MergeItem.OnNewMergeItemDiscovered += ShowNewSushiDiscoveredPopup;
		}

		void Start()
		{
			HideAllPopups();
		}

		void Update()
		{
			// Inspector debug switch: setting it shows the RateGame popup once, and it then resets
			// itself.
			if (debugToggle)
			{
				debugToggle = false;
				ShowPopup(Type.RateGame);
				AudioManager.GetInstance().PlaySound(AudioManager.Sfx.SushiPopup);
			}
		}

		public void ShowPopup(Type type)
		{
			ShowPopup(popups[(int)type]);
		}

		public void ShowPopup(GameObject popup)
		{
			Popup popupComponent = popup.GetComponent<Popup>();
			if (popupComponent != null)
			{
				ShowPopup(popupComponent);
			}
		}

		public void ShowPopup(Popup popup)
		{
			// The shop opens only if the tutorial is completed or at the OpenShop step. Otherwise
			// FinishTutorial is shown instead, and the method returns before anything else is
			// activated.
			if (popup == popups[(int)Type.Shop])
			{
				if (!TutorialManager.GetInstance().IsCompletedOrAtStep(TutorialManager.Step.OpenShop))
				{
					ShowPopup(Type.FinishTutorial);
					AudioManager.GetInstance().PlaySound(AudioManager.Sfx.SushiPopup);
					return;
				}
				AudioManager.GetInstance().PlaySound(AudioManager.Sfx.SushiPopup);
				AdManager.GetInstance().ShowBanner(true);
			}
			if (popup == popups[(int)Type.ShopMoneyHard])
			{
				// The hard-currency shop requires the whole tutorial to be completed, which is
				// stricter than the shop check above.
				if (!TutorialManager.GetInstance().IsTutorialCompleted())
				{
					ShowPopup(Type.FinishTutorial);
					return;
				}
				AudioManager.GetInstance().PlaySound(AudioManager.Sfx.SushiPopup);
			}
			EnablePopupClosingElements(popup);
			// The manager's own object is activated because HideAllPopups deactivates it, and a
			// popup under an inactive parent would stay invisible.
			gameObject.SetActive(true);
			popup.gameObject.SetActive(true);
		}

		private void EnablePopupClosingElements(Popup popup)
		{
			if (!PopupCanBeClosed(popup))
			{
				return;
			}

			// The outside-click-or-swipe setting takes priority. Almost-any-click is used only
			// when that setting is off, and with both off no closing element is enabled.
			if (IsOutsideClickOrSwipeDisablingPopups())
			{
				EnableOutsideClickAndSwipingAway(popup);
			}
			else if (IsAlmostAnyClickDisablingPopups())
			{
				EnableAlmostAnyClick(popup);
			}
		}

		private bool IsAlmostAnyClickDisablingPopups()
		{
			return GameController.GetInstance().GetGameplayConfig().almostAnyClickDisablesPopups;
		}

		private void EnableAlmostAnyClick(Popup popup)
		{
			underPopupsButton.SetActive(true);
			Button button = popup.GetTouchBackground();
			if (button != null)
			{
				button.gameObject.SetActive(true);
			}
		}

		private void EnableOutsideClickAndSwipingAway(Popup popup)
		{
			underPopupsButton.SetActive(true);
			popupsSwipesController.SetSwipingPanel(popup.GetSwipingFrame());
			// Swiping in every direction is allowed only when the popup has no vertical scrolling
			// area, so swipes do not fight with scrolling.
			popupsSwipesController.EnableAnySwipeDirection(!popup.HasVerticalScrollingArea());
		}

		private bool IsOutsideClickOrSwipeDisablingPopups()
		{
			return GameController.GetInstance().GetGameplayConfig().outsideClickOrSwipeDisablesPopups;
		}

		internal void ShowPopupLevelUpSushiFromShop(ItemBox newBox)
		{
			ShowPopupLevelUpSushiFromShop(newBox, null);
		}

		private bool PopupCanBeClosed(Popup popup)
		{
			// A null popup counts as not closable, which lets callers pass the result of
			// GetTopVisibleClosablePopup directly.
			return popup != null && closablePopups.Contains(popup.GetType());
		}

		public void HideBannerPlaceholder()
		{
			bannerPlaceholder.SetActive(false);
		}

		public void HidePopup(GameObject popup)
		{
			popup.SetActive(false);
			DisablePopupClosingElements();
		}

		private void DisablePopupClosingElements()
		{
			underPopupsButton.SetActive(false);
		}

		public void ShowBannerPlaceholder()
		{
			bannerPlaceholder.SetActive(true);
		}

		public void HidePopup(Popup popup)
		{
			popup.gameObject.SetActive(false);
			DisablePopupClosingElements();
		}

		/// <summary>
		/// Null entries in the array are skipped. The whole manager is deactivated afterwards, and
		/// a queued nextPopup is shown before the closing elements are cleared.
		/// </summary>
		public void HideAllPopups()
		{
			for (var i = 0; i < popups.Length; i++)
			{
				if (popups[i] != null)
				{
					popups[i].gameObject.SetActive(false);
				}
			}
			gameObject.SetActive(false);
			if (nextPopup != null)
			{
				ShowPopup(nextPopup);
				nextPopup = null;
			}
			DisablePopupClosingElements();
		}

		public bool IsAnyPopupVisible()
		{
			for (var i = 0; i < popups.Length; i++)
			{
				if (popups[i] != null && popups[i].gameObject.activeSelf)
				{
					return true;
				}
			}
			return false;

		}
		public bool IsPopupVisible(Type type)
		{
			Popup popup = GetPopup(type);
			if (popup == null) { return false; }
			return popup.gameObject.activeSelf;
		}

		public Popup GetTopVisibleClosablePopup()
		{
			// The array is scanned from the end, so among visible closable popups the one with the
			// highest Type index counts as the top one.
			for (var i = popups.Length - 1; i >= 0; i--)
			{
				if (PopupCanBeClosed(popups[i]) && popups[i].gameObject.activeSelf)
				{
					return popups[i];
				}
			}
			return null;
		}

		public Popup GetPopup(Type type)
		{
			return popups[(int)type];
		}

		public PopupShop GetShop()
		{
			return popups[(int)Type.Shop].GetComponent<PopupShop>();
		}

		private void ShowNewSushiDiscoveredPopup(int sushiTier)
		{
			// Setup runs before ShowPopup so the popup displays the new tier as soon as it becomes
			// active.
			PopupNewSushiDiscovered popupNewSushiDiscovered = popups[(int)Type.NewSushiDiscovered].GetComponent<PopupNewSushiDiscovered>();
			popupNewSushiDiscovered.Setup(sushiTier);
			ShowPopup(popupNewSushiDiscovered);
			AudioManager.GetInstance().PlaySound(AudioManager.Sfx.SushiNewUnlock);
			OnFullScreenPopupShown();
		}

		public void ShowGiftBoxOpenedPopup(MergeItem mergeItem, ItemBox.Type boxType)
		{
			PopupGiftSushiOpened popupGiftSushiOpened = popups[(int)Type.GiftBoxOpened].GetComponent<PopupGiftSushiOpened>();
			popupGiftSushiOpened.Setup(mergeItem, boxType);
			ShowPopup(popupGiftSushiOpened);
			AudioManager.GetInstance().PlaySound(AudioManager.Sfx.SushiPopup);
		}

		public void ShowPassiveIncomePopup(HInt moneyEarned)
		{
			PopupPassiveIncome popupPassiveIncome = popups[(int)Type.PassiveIncome].GetComponent<PopupPassiveIncome>();
			// Visibility is read before showing so the sound plays only on first display.
			// Refreshing an already open popup updates the amount silently.
			bool popupIsVisible = popupPassiveIncome.gameObject.activeSelf;
			popupPassiveIncome.Setup(moneyEarned);
			ShowPopup(popupPassiveIncome);
			if (!popupIsVisible)
			{
				AudioManager.GetInstance().PlaySound(AudioManager.Sfx.SushiPopup);
			}
		}

		public void ShowFreeCoinsPopup(HInt initialMoney, HInt targetMoney)
		{
			PopupFreeCoins popupFreeCoins = popups[(int)Type.FreeCoins].GetComponent<PopupFreeCoins>();
			popupFreeCoins.Setup(initialMoney, targetMoney);
			ShowPopup(popupFreeCoins);
			AudioManager.GetInstance().PlaySound(AudioManager.Sfx.SushiPopup);
		}

		public void ShowPopupLevelUpSushiFromShop(ItemBox box, Slot slot)
		{
			PopupLevelUpSushiFromShop popupLevelUpSushiFromShop = popups[(int)Type.PopupLevelUpSushiFromShop].GetComponent<PopupLevelUpSushiFromShop>();
			popupLevelUpSushiFromShop.Setup(box, slot);
			ShowPopup(popupLevelUpSushiFromShop);
			AudioManager.GetInstance().PlaySound(AudioManager.Sfx.SushiPopup);
		}

		public void ShowPopupUfoOffer(UfoManager.OfferType offerType)
		{
			PopupUfoOffer popupUfoOffer = popups[(int)Type.PopupUfoOffer].GetComponent<PopupUfoOffer>();
			popupUfoOffer.Setup(offerType);
			ShowPopup(popupUfoOffer);
			AudioManager.GetInstance().PlaySound(AudioManager.Sfx.SushiPopup);
		}

		public void ShowPopupPurchaseFeedback(bool isPurchaseSuccessful)
		{
			Popup popupPurchaseFeedback = GetPopup(Type.PopupPurchaseFeedback);
			// The feedback result is set on the PopupPurchaseFeedback component before the popup
			// is shown.
			popupPurchaseFeedback.GetComponent<PopupPurchaseFeedback>().ShowFeedback(isPurchaseSuccessful);

			ShowPopup(popupPurchaseFeedback);
		}

		public void OutsidePopupsClicked()
		{
			// Called when the area outside popups is clicked, and closes only the top closable
			// popup.
			HideTopClosablePopup();
		}

        internal void ShowPopupUpdateGame(bool forceUpdate)
        {
            PopupUpdateGame popupUpdateGame = popups[(int) Type.PopupUpdateGame].GetComponent<PopupUpdateGame>();
            popupUpdateGame.Setup(forceUpdate);
            ShowPopup(popupUpdateGame);
        }

        internal bool IsNewMergeItemPopupVisible()
		{
			for (var i = popups.Length - 1; i >= 0; i--)
			{
				// The exact type comparison finds the popup however the array is ordered, and it
				// reports true only while that popup is active.
				if (popups[i] != null && popups[i].GetType() == typeof(PopupNewSushiDiscovered) && popups[i].gameObject.activeSelf)
				{
					return true;
				}
			}
			return false;
		}
	}
}
