using System;
using System.Collections.Generic;
using HUF.Utils.Configs.API;
using TankMerger.Configs;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;

namespace TankMerger.Purchases {
    /// <summary>
    /// Initializes Unity IAP from ProductsConfig and routes store results to the callbacks
    /// registered per product by BuyProduct.
    /// </summary>
    public class MoneyPurchaseManager : MonoBehaviour, IStoreListener {
        public static string kProductIDConsumable = "consumable";
        public static string kProductIDNonConsumable = "nonconsumable";
        public static string kProductIDSubscription = "subscription";

        /// <summary>
        /// These are static, so a later instance reuses an existing store connection. Init skips
        /// initialization when the controller is set.
        /// </summary>
        private static IStoreController mStoreController;
        private static IExtensionProvider mStoreExtensionProvider;

        private static MoneyPurchaseManager instance;
        [SerializeField]
        private ProductsConfig productsConfig;

        private Dictionary<ProductId, UnityAction> onSuccessCallbacks = new Dictionary<ProductId, UnityAction>();
        private Dictionary<ProductId, UnityAction> onFailCallbacks = new Dictionary<ProductId, UnityAction>();
        private Dictionary<ProductId, UnityAction> onCancelledCallbacks = new Dictionary<ProductId, UnityAction>();

        public static event EventDelegate onPurchasesLoaded;

        private void Awake() {
            if ( instance != null ) {
                Debug.LogError( "Multiple instances of MoneyPurchaseManager!" );
            }
            // A second instance is logged and then replaces the first as the one returned by
            // Instance().
            instance = this;
            Init();
        }

        public static MoneyPurchaseManager Instance() {
            return instance;
        }

        private void Init() {
            productsConfig = HConfigs.GetConfig<ProductsConfig>();
            // Only the controller is checked here. InitializePurchasing also requires the
            // extension provider before it skips.
            if ( mStoreController == null ) {
                InitializePurchasing();
            }
        }

        public void InitializePurchasing() {
            if ( IsInitialized() ) {
                return;
            }

            var builder = ConfigurationBuilder.Instance( StandardPurchasingModule.Instance() );
            AddProducts( builder );
            UnityPurchasing.Initialize( this, builder );
        }

        private void AddProducts( ConfigurationBuilder builder ) {
            // The config order matters, because ProductId values are used as indices into
            // products.
            foreach ( var product in productsConfig.products ) {
                builder.AddProduct( product.ShopId, product.Type.GetPurchasingType() );
            }
        }

        private bool IsInitialized() {
            // Only say we are initialized if both the Purchasing references are set.
            return mStoreController != null && mStoreExtensionProvider != null;
        }

        public void BuyProduct( ProductId id, UnityAction onSuccess, UnityAction onFail, UnityAction onCancel ) {
            // Only one set of callbacks is kept per product. Buying the same id again before the
            // store answers replaces the earlier callbacks.
            onSuccessCallbacks[id] = onSuccess;
            onFailCallbacks[id] = onFail;
            onCancelledCallbacks[id] = onCancel;

            // id must be a valid index into products.
            var product = productsConfig.products[(int)id];

            // If the store is not initialized or the product is unavailable, this only logs. The
            // callbacks stay registered and none of them is invoked.
            BuyProductId( product.ShopId );
        }

        private void BuyProductId( string productId ) {
            // If Purchasing has been initialized ...
            if ( IsInitialized() ) {
                Product product = mStoreController.products.WithID( productId );

                if ( product != null && product.availableToPurchase ) {
                    Debug.Log( $"Purchasing product asychronously: '{product.definition.id}'" );
                    // ... buy the product. Expect a response either through ProcessPurchase or OnPurchaseFailed asynchronously.
                    mStoreController.InitiatePurchase( product );
                }
                // Otherwise ...
                else {
                    // ... report the product look-up failure situation  
                    Debug.Log( "BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase" );
                }
            }
            // Otherwise ...
            else {
                // ... report the fact Purchasing has not succeeded initializing yet. Consider waiting longer or retrying initialization.
                Debug.Log( "BuyProductID FAIL. Not initialized." );
            }
        }

        // Restore purchases previously made by this customer. Some platforms automatically restore purchases, like Google. 
        // Apple currently requires explicit purchase restoration for IAP, conditionally displaying a password prompt.
        public void RestorePurchases() {
            // If Purchasing has not yet been set up ...
            if ( !IsInitialized() ) {
                // ... report the situation and stop restoring. Consider either waiting longer, or retrying initialization.
                Debug.Log( "RestorePurchases FAIL. Not initialized." );
                return;
            }

            // If we are running on an Apple device ... 
            if ( Application.platform == RuntimePlatform.IPhonePlayer ||
                 Application.platform == RuntimePlatform.OSXPlayer ) {
                // ... begin restoring purchases
                Debug.Log( "RestorePurchases started ..." );

                // Fetch the Apple store-specific subsystem.
                var apple = mStoreExtensionProvider.GetExtension<IAppleExtensions>();
                // Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
                // the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
                apple.RestoreTransactions( ( result ) => {
                    // The first phase of restoration. If no more responses are received on ProcessPurchase then 
                    // no purchases are available to be restored.
                    Debug.Log( "RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore." );
                } );
            }
            // Otherwise ...
            else {
                // We are not running on an Apple device. No work is necessary to restore purchases.
                Debug.Log( "RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform );
            }
        }

        //  
        // --- IStoreListener
        //

        public void OnInitialized( IStoreController controller, IExtensionProvider extensions ) {
            // Purchasing has succeeded initializing. Collect our Purchasing references.
            Debug.Log( "OnInitialized: PASS" );

            // Overall Purchasing system, configured with products for this application.
            mStoreController = controller;
            // Store specific subsystem, for accessing device-specific store features.
            mStoreExtensionProvider = extensions;

            onPurchasesLoaded.Fire();
        }

        public void OnInitializeFailed( InitializationFailureReason error ) {
            // Purchasing set-up has not succeeded. Check error for reason. Consider sharing this reason with the user.
            Debug.LogError( "OnInitializeFailed InitializationFailureReason:" + error );
        }

        public PurchaseProcessingResult ProcessPurchase( PurchaseEventArgs args ) {

            // Store ids not found in the config, or found beyond index 9, map to ProductId.Last.
            var purchasedID = GetProductId( args.purchasedProduct );
            Debug.Log( "Processing purchase: " + purchasedID );

            if ( purchasedID != ProductId.Last ) {
                // The reward is applied before the success callback runs.
                OnProductBought( purchasedID );

                if ( onSuccessCallbacks.ContainsKey( purchasedID ) ) {
                    onSuccessCallbacks[purchasedID].Invoke();
                }
            }
            else {
                Debug.LogError( "Something went wrong with purchase..." );
            }

            // Callbacks are cleared for every processed purchase, including ones that arrive with
            // none registered.
            ClearCallbacks( purchasedID );

            // Return a flag indicating whether this product has completely been received, or if the application needs 
            // to be reminded of this purchase at next app launch. Is useful when saving purchased products to the cloud, and when that save is delayed.
            return PurchaseProcessingResult.Complete;
        }

        /// <summary>
        /// Any other product changes nothing here, and its effect comes only through its success
        /// callback.
        /// </summary>
        private void OnProductBought( ProductId id ) {
            switch ( id ) {
                case ProductId.DoubleIncome:
                    Reg.upgradeDoubleIncome = true;
                    break;

                case ProductId.GeneratorUpgrade1:
                case ProductId.GeneratorUpgrade2:
                case ProductId.GeneratorUpgrade3:
                case ProductId.GeneratorUpgrade4:
                case ProductId.GeneratorUpgrade5:
                    UpgradeGenerator();
                    break;
            }
        }

        private static void UpgradeGenerator() {
            // The level is clamped to the shop maximum. With a maximum of 5, buying at level 5
            // goes to 6 and then back to 5.
            Reg.upgradeBoxesLevel++;
            if ( Reg.upgradeBoxesLevel > EconomyManager.GetInstance().GetMaxBoxesLevelShopUpgrade() ) {
                Reg.upgradeBoxesLevel = EconomyManager.GetInstance().GetMaxBoxesLevelShopUpgrade();
            }

            // Auto-hide tutorial popup if visible
            TutorialManager.GetInstance().MarkTutorialsFinished();
        }

        private ProductId GetProductId( Product product ) {
            string productId = product.definition.id;
            int intID = productsConfig.products.FindIndex( p => p.ShopId == productId );
            // Only the first ten config entries can map to a ProductId, and later entries yield
            // Last.
            if ( intID >= 0 && intID < 10 ) {
                return (ProductId)intID;
            }

            return ProductId.Last;
        }

        public void OnPurchaseFailed( Product product, PurchaseFailureReason failureReason ) {
            // A product purchase attempt did not succeed. Check failureReason for more detail. 
            // Consider sharing this reason with the user to guide their troubleshooting actions.
            Debug.Log( string.Format( "OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason ) );

            var failedProductId = GetProductId( product );
            UnityAction callback;
            // A user cancellation goes to the cancel callback, and every other reason goes to the
            // fail callback.
            if ( failureReason == PurchaseFailureReason.UserCancelled ) {
                if ( onCancelledCallbacks.TryGetValue( failedProductId, out callback ) ) {
                    callback.Invoke();
                }
            }
            else {
                if ( onFailCallbacks.TryGetValue( failedProductId, out callback ) ) {
                    callback.Invoke();
                }
            }

            // Callbacks are cleared after either outcome.
            ClearCallbacks( failedProductId );
        }

        private void ClearCallbacks( ProductId id ) {
            onSuccessCallbacks.Remove( id );
            onFailCallbacks.Remove( id );
            onCancelledCallbacks.Remove( id );
        }

        /// <summary>
        /// InitializePurchasing returns at once when the store is ready. Until the store reports
        /// back, this returns "N/A".
        /// </summary>
        public string GetPrice( ProductId id ) {

            // Try to get the current price
            InitializePurchasing();

            const string failureResult = "N/A";
            if ( id == ProductId.Last || mStoreController == null || mStoreController.products == null ) {
                return failureResult;
            }

            var rewardProduct = productsConfig.products[(int)id];
            if ( rewardProduct == null ) {
                return failureResult;
            }

            var product = mStoreController.products.WithID( rewardProduct.ShopId );
            var currency = product.metadata.isoCurrencyCode;
            // USD and EUR use the store's localized string. Other currencies show the amount and
            // the code, so 199.99 in GBP gives "199.99 GBP".
            if ( currency == "USD" || currency == "EUR" ) {
                return product.metadata.localizedPriceString;
            }

            return $"{product.metadata.localizedPrice} {currency}";
        }

        internal long GetPriceCents( ProductId id ) {
            // Last yields 0. Other ids read the configured price, not the store price.
            if ( id == ProductId.Last ) {
                return 0;
            }
            return productsConfig.products[(int)id].PriceCents;
        }
    }
}
