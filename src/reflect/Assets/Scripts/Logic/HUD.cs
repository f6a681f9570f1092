/*
 * Drives the on-screen counters for soft and hard currency, the income multiplier badge and the
 * shop buttons. Init must run first: it stores the GameController, paints the current money and
 * subscribes to balance changes so the soft-currency text updates on each change. UpdateHUD
 * re-reads income per second, the multiplier, hard currency and button visibility from the game
 * systems each time it is called. A flag flipped by PopupsManager's full-screen popup events hides
 * the hard-currency panel on the next UpdateHUD.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace TankMerger.UI {
    [Serializable]
    public class HUD {
        public TrashBin trashBin;

        [Header( "Soft currency" )]
        [SerializeField] private Image          imageMoney;
        [SerializeField] private TextMeshProUGUI textMoney;
        [SerializeField] private TextMeshProUGUI textMoneyPerSecond;

        [SerializeField] private GameObject imageMoneyMultiplierBadge;
        [SerializeField] private GameObject moneyMultiplierEffect;
        [SerializeField] private TextMeshProUGUI textMoneyMultiplier;

        [Header( "Hard currency" )]
        [SerializeField] private GameObject hardCurrencyHUD;
        [SerializeField] private Image      imageMoneyHard;
        [SerializeField] private TextMeshProUGUI textMoneyHard;

        /// <summary>
        /// Set only through the Register and Deregister methods; when not null, BounceHardCurrency
        /// also pulses that popup's counter and icon.
        /// </summary>
        private PopupShopHard hardCurrencyAnimationController;

        [Header( "Buttons" )]        
        [SerializeField] private Button buttonOpenShopHard;
        public GameObject buttonShop;
        public Transform buttonShopCenter;
        [SerializeField] private GameObject buttonShopNewLabel;

        private GameController gameController;

        /// <summary>
        /// Cleared while a full-screen popup is shown; UpdateHUD reads it to hide the hard-currency
        /// panel.
        /// </summary>
        private bool hudEnabled;

        public void Init( GameController controller ) {
            gameController = controller;
            hudEnabled = true;
            textMoney.SetText( "0" );
            textMoneyHard.SetText( "0" );

            var money = gameController.GetMoney();
            // Paints the balance once now, because the subscription below only fires on later
            // changes; UpdateMoneyText ignores the zero amount.
            UpdateMoneyText( money, (HInt)0 );
            gameController.SubscribeToBalanceChanged( UpdateMoneyText );
            UpdateHUD();

            PopupsManager.GetInstance().GetShop().InitIfNeeded();

            // Full screen popups
            PopupsManager.OnFullScreenPopupShown += HideHud;
            // Both handlers only flip hudEnabled, so nothing changes on screen until the next
            // UpdateHUD.
            PopupsManager.OnFullScreenPopupHidden += ShowHud;
        }

        private void HideHud() {
            hudEnabled = false;
        }

        internal bool IsHudEnabled() {
            return hudEnabled;
        }

        private void ShowHud() {
            hudEnabled = true;            
        }

        // Timer
        public void UpdateHUD() {

            // Money per second
            UpdateMoneyPerSecondText();


            // Icon progress UFO
            UpdateIncomeMultiplierText();

            // Hard currency
            ulong moneyHard = gameController.GetMoneyHard();

            // Shown only when the economy enables hard currency and no full-screen popup is open.
            hardCurrencyHUD.SetActive( EconomyManager.GetInstance().IsHardCurrencyEnabled() && hudEnabled );
            textMoneyHard.SetText( Utils.FormatNumber( moneyHard ) );

            // Shop
            bool shopUnlocked = TutorialManager.GetInstance().IsShopUnlocked() && !BossManager.GetInstance().IsBossOnBoard();
            // The shop button needs the tutorial to have unlocked the shop and no boss on the
            // board.
            buttonShop.SetActive( shopUnlocked );

            // The hard-currency shop button depends only on the whole tutorial being completed,
            // not on the shop unlock above.
            buttonOpenShopHard.gameObject.SetActive( TutorialManager.GetInstance().IsTutorialCompleted() );
        }

        private void UpdateIncomeMultiplierText() {
            int mult = gameController.GetIncomeMultipliers();
            // Badge and effect show only for a real boost; a multiplier of 1 means no boost.
            imageMoneyMultiplierBadge.SetActive( mult > 1 );

            var newString = $"x{mult}";
            // The text is set only when the value differs, so staying at x2 leaves it untouched.
            if ( textMoneyMultiplier.text != newString ) {
                textMoneyMultiplier.SetText( newString );
            }

            moneyMultiplierEffect.SetActive( mult > 1 );
        }

        private void UpdateMoneyPerSecondText() {
            HInt moneyPerSecond = gameController.GetMoneyPerSecond( true );

            textMoneyPerSecond.SetText( $"{moneyPerSecond.Repr()}/sec" );
        }

        public void BounceMoney() {
            // Running tweens are removed first, so a rapid repeat call restarts the pulse instead
            // of leaving two tweens acting on the same scale.
            TweenManager.GetInstance().RemoveTweensFromTransform( textMoney.transform, false );
            TweenManager.GetInstance().RemoveTweensFromTransform( imageMoney.transform, false );
            // Jumps to 115% scale and eases back to normal over 0.25 seconds, once.
            TweenManager.GetInstance().AddTween( textMoney.transform, Tween.Type.Scale, Vector3.one * 1.15f, Vector3.one, 0.25f, Tween.InterpolationType.Smooth, Tween.RepeatMode.Once );
            TweenManager.GetInstance().AddTween( imageMoney.transform, Tween.Type.Scale, Vector3.one * 1.15f, Vector3.one, 0.25f, Tween.InterpolationType.Smooth, Tween.RepeatMode.Once );
        }

        public void BounceHardCurrency() {
            TweenManager.GetInstance().RemoveTweensFromTransform( textMoneyHard.transform, false );
            TweenManager.GetInstance().RemoveTweensFromTransform( imageMoneyHard.transform, false );
            TweenManager.GetInstance().AddTween( textMoneyHard.transform, Tween.Type.Scale, Vector3.one * 1.15f, Vector3.one, 0.25f, Tween.InterpolationType.Smooth, Tween.RepeatMode.Once );
            TweenManager.GetInstance().AddTween( imageMoneyHard.transform, Tween.Type.Scale, Vector3.one * 1.15f, Vector3.one, 0.25f, Tween.InterpolationType.Smooth, Tween.RepeatMode.Once );

            // The popup's counter and icon are pulsed only while a popup has registered itself.
            if ( hardCurrencyAnimationController != null ) {
                TweenManager.GetInstance().RemoveTweensFromTransform( hardCurrencyAnimationController.GetHardCurrencyCounterTransform(), false );
                TweenManager.GetInstance().RemoveTweensFromTransform( hardCurrencyAnimationController.GetHardCurrencyImageTransform(), false );
                TweenManager.GetInstance().AddTween( hardCurrencyAnimationController.GetHardCurrencyCounterTransform(), Tween.Type.Scale, Vector3.one * 1.15f, Vector3.one, 0.25f, Tween.InterpolationType.Smooth, Tween.RepeatMode.Once );
                TweenManager.GetInstance().AddTween( hardCurrencyAnimationController.GetHardCurrencyImageTransform(), Tween.Type.Scale, Vector3.one * 1.15f, Vector3.one, 0.25f, Tween.InterpolationType.Smooth, Tween.RepeatMode.Once );
            }
        }

        public void SetNewItemInShopAvailable( int itemTier) {
            // The tier is persisted in PlayerPrefs; a negative tier hides the label, so passing -1
            // clears the marker.
            PlayerPrefs.SetInt( Reg.PREFS_KEY_NEW_SHOP_ITEM_UNLOCKED, itemTier );

            // The label is optional in the inspector, hence the null check.
            if (buttonShopNewLabel != null) {
                buttonShopNewLabel.SetActive( itemTier >= 0 );
            }          
        }

        public Transform GetMoneyCounterTransform() {
            return textMoney.transform;
        }

        public Transform GetHardCurrencyCounterTransform() {
            return textMoneyHard.transform;
        }

        /// <summary>
        /// Matches the balance-changed delegate signature so it can be subscribed; amountChanged is
        /// not used.
        /// </summary>
        private void UpdateMoneyText( HInt newMoney, HInt amountChanged ) {
            textMoney.SetText( newMoney.Repr() );
        }

        public void RegisterHardCurrencyAnimationController( PopupShopHard popupShopHard ) {
            hardCurrencyAnimationController = popupShopHard;
        }

        public void DeregisterMoneyUpdates() {
            // Passes the same method as Init so that exact subscription is removed.
            gameController.UnsubscribeToBalanceChanged( UpdateMoneyText );
        }

        public void DeregisterHardCurrencyAnimationController() {
            hardCurrencyAnimationController = null;
        }
    }
}
