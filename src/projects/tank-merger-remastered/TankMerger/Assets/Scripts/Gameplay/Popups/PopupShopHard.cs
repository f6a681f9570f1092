/*
 * Shows the hard-currency shop popup. While enabled, it registers itself with the HUD for
 * hard-currency animation and rewrites the balance text every frame, and it logs list open and
 * close events. Its item entries are re-initialized whenever MoneyPurchaseManager raises
 * onPurchasesLoaded, a subscription made once in Awake.
 */
using TankMerger.Purchases;
using UnityEngine;

namespace TankMerger
{
    public class PopupShopHard : Popup
    {
        public Transform scrollboxContent;
        public UnityEngine.UI.Image imageHardCurrency;
        public TMPro.TextMeshProUGUI textMoney;
        public string textHardCurrencyName;
        
        [SerializeField] private ShopItemHardCurrency[] buyHardCurrencyItems;

        private void Awake()
        {
            this.hasVerticalScrollingArea = true;
            // The handler is attached in Awake rather than OnEnable, so item refreshes also run
            // while the popup is hidden.
            MoneyPurchaseManager.onPurchasesLoaded += RefreshHardCurrencyItems;
        }

        private void OnEnable()
        {
            base.OnEnable();
            AudioManager.GetInstance().PlaySound(AudioManager.Sfx.SushiPopup);
            GameController.GetInstance().hud.RegisterHardCurrencyAnimationController(this);
            AnalyticsManager.LogInAppListEvent(AnalyticsManager.InAppListEvent.IapListOpen, ProductId.Last);
        }

        private void OnDisable()
        {
            base.OnDisable();
            GameController.GetInstance().hud.DeregisterHardCurrencyAnimationController();
            AnalyticsManager.LogInAppListEvent(AnalyticsManager.InAppListEvent.IapListClosed, ProductId.Last);
        }

        void Update()
        {
            this.textMoney.text = GameController.GetInstance().GetMoneyHardString();
        }

        public Transform GetHardCurrencyCounterTransform()
        {
            return textMoney.transform;
        }

        internal Transform GetHardCurrencyImageTransform()
        {
            return imageHardCurrency.transform;
        }

        public void RefreshHardCurrencyItems()
        {
            // Each entry in the serialized array is re-initialized in place; no entries are added
            // or removed.
            foreach (var hardCurrencyItem in buyHardCurrencyItems)
            {
                hardCurrencyItem.Initialize();
            }
        }
    }
}
