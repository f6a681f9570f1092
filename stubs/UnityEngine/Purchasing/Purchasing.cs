// Stand-in for Unity IAP (namespace UnityEngine.Purchasing). No store: UnityPurchasing.Initialize answers on a
// later frame with OnInitialized and a controller whose products are exactly the product definitions the
// builder was given; every purchase is answered, on a later frame, with
// OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined).
//
// TEST SWITCH: only a test may make purchases pay, by setting
//     UnityEngine.Purchasing.StandInBilling.PayNextPurchases = true;
// while it is true every purchase is answered with ProcessPurchase(new PurchaseEventArgs(product)).
// Nothing in the game or its start sets it. StandInBilling.SetPrice(id, price, isoCurrencyCode) lets a caller
// pass a price table; without one a product's localized price string is empty, its price 0 and its currency "".
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable,
        NonConsumable,
        Subscription,
    }

    /// <summary>
    /// Only Complete exists here, while Unity IAP also has Pending, which holds a purchase until
    /// ConfirmPendingPurchase; the value ProcessPurchase returns is not read in this stub.
    /// </summary>
    public enum PurchaseProcessingResult
    {
        Complete,
    }

    public enum PurchaseFailureReason
    {
        UserCancelled = 4,
        PaymentDeclined = 5,
    }

    /// <summary>
    /// Empty in this stub, unlike Unity IAP, which has reasons such as PurchasingUnavailable and
    /// NoProductsAvailable; Initialize here never calls OnInitializeFailed.
    /// </summary>
    public enum InitializationFailureReason
    {
    }

    public interface IPurchasingModule
    {
    }

    public interface IStoreExtension
    {
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IStoreController
    {
        ProductCollection products { get; }

        void InitiatePurchase(Product product);
    }

    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);

        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);

        void OnPurchaseFailed(Product i, PurchaseFailureReason p);

        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    public static class StandInBilling
    {
        // Test switch: while true, purchases pay (ProcessPurchase) instead of failing. Only tests set it.
        public static bool PayNextPurchases;

        private static readonly Dictionary<string, KeyValuePair<decimal, string>> prices = new Dictionary<string, KeyValuePair<decimal, string>>();

        // Back to the start state (for tests): purchases fail again, no price table.
        public static void Reset()
        {
            PayNextPurchases = false;
            prices.Clear();
        }

        // A price for a product id, used in the metadata of stores initialized afterwards.
        public static void SetPrice(string productId, decimal price, string isoCurrencyCode)
        {
            prices[productId] = new KeyValuePair<decimal, string>(price, isoCurrencyCode ?? string.Empty);
        }

        internal static ProductMetadata MetadataFor(ProductDefinition definition)
        {
            if (!prices.TryGetValue(definition.id, out KeyValuePair<decimal, string> price))
            {
                // Without a price the title is the product id and the description is empty, where
                // a real store gives its own localized texts.
                return new ProductMetadata(string.Empty, definition.id, string.Empty, string.Empty, 0m);
            }
            string amount = price.Key.ToString("0.00", CultureInfo.InvariantCulture);
            string text = price.Value == "USD" ? "$" + amount : price.Value == "EUR" ? amount + " €" : (amount + " " + price.Value).Trim();
            return new ProductMetadata(text, definition.id, string.Empty, price.Value, price.Key);
        }
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        private static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

        public static StandardPurchasingModule Instance()
        {
            return instance;
        }
    }

    public class ConfigurationBuilder
    {
        private readonly List<ProductDefinition> definitions = new List<ProductDefinition>();

        private ConfigurationBuilder()
        {
        }

        /// <summary>
        /// Both module arguments are ignored here, while Unity IAP uses them to choose the store.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            return new ConfigurationBuilder();
        }

        // A product id added again replaces the earlier definition.
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            definitions.RemoveAll(d => d.id == id);
            definitions.Add(new ProductDefinition(id, id, type));
            return this;
        }

        internal IList<ProductDefinition> Definitions => definitions;
    }

    public class ProductDefinition
    {
        public ProductDefinition(string id, string storeSpecificId, ProductType type)
        {
            this.id = id;
            this.storeSpecificId = storeSpecificId;
            this.type = type;
        }

        public string id { get; }
        public string storeSpecificId { get; }
        public ProductType type { get; }
    }

    public class ProductMetadata
    {
        public ProductMetadata(string priceString, string title, string description, string currencyCode, decimal localizedPrice)
        {
            localizedPriceString = priceString;
            localizedTitle = title;
            localizedDescription = description;
            isoCurrencyCode = currencyCode;
            this.localizedPrice = localizedPrice;
        }

        public string localizedPriceString { get; }
        public string localizedTitle { get; }
        public string localizedDescription { get; }
        public string isoCurrencyCode { get; }
        public decimal localizedPrice { get; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition, ProductMetadata metadata)
        {
            this.definition = definition;
            this.metadata = metadata;
        }

        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; }
        /// <summary>
        /// Always true here, while in Unity IAP it depends on whether the store offers the product.
        /// </summary>
        public bool availableToPurchase => true;
    }

    public class ProductCollection
    {
        private readonly Product[] products;

        internal ProductCollection(IEnumerable<Product> products)
        {
            this.products = products.ToArray();
        }

        public Product WithID(string id)
        {
            foreach (Product product in products)
            {
                if (product.definition.id == id)
                {
                    return product;
                }
            }
            return null;
        }
    }

    public class PurchaseEventArgs
    {
        public PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }

        public Product purchasedProduct { get; }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            if (listener == null || builder == null)
            {
                return;
            }
            var products = new List<Product>();
            foreach (ProductDefinition definition in builder.Definitions)
            {
                products.Add(new Product(definition, StandInBilling.MetadataFor(definition)));
            }
            var store = new StandInStore(listener, new ProductCollection(products));
            Engine.NextFrame(() => listener.OnInitialized(store, store));
        }

        private sealed class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions
        {
            private readonly IStoreListener listener;

            internal StandInStore(IStoreListener listener, ProductCollection products)
            {
                this.listener = listener;
                this.products = products;
            }

            public ProductCollection products { get; }

            public void InitiatePurchase(Product product)
            {
                if (product == null)
                {
                    return;
                }
                bool pays = StandInBilling.PayNextPurchases;
                Engine.NextFrame(() =>
                {
                    if (pays)
                    {
                        listener.ProcessPurchase(new PurchaseEventArgs(product));
                    }
                    else
                    {
                        listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                    }
                });
            }

            public T GetExtension<T>() where T : IStoreExtension
            {
                return this is T extension ? extension : default;
            }

            // Nothing was ever paid to a store, so there is nothing to restore.
            public void RestoreTransactions(Action<bool> callback)
            {
                Engine.NextFrame(() => callback?.Invoke(true));
            }
        }
    }
}
