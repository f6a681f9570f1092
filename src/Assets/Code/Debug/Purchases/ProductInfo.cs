/*
 * Describes one in-app purchase product as inspector-editable data, with separate store ids and
 * prices for Apple and Google Play. ShopId and PriceCents choose the value for the current device
 * from ApplicationUtil.Platform. ShopId falls back to a shared id and then to the id-type name
 * when the store-specific id is empty. The subscription properties read the period and trial
 * length from SubscriptionSpecificInfo, which makes the same platform choice. GetPurchasingType
 * maps the game's product type onto Unity IAP's ProductType.
 */
using System;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.Purchasing;

namespace TankMerger.Purchases
{
    [Serializable]
    public class ProductInfo
    {
        [SerializeField] private IAPProductType type;

        [SerializeField] private ProductIdType idType;

        [SerializeField] private int gpPriceCents;

        [SerializeField] private int applePriceCents;

        /// <summary>
        /// Any of these three ids may be left null or empty; ShopId then goes down its fallback
        /// chain.
        /// </summary>
        [SerializeField] private string productId = null;
        [SerializeField] private string appleProductId = null;
        [SerializeField] private string googleProductId = null;

        [SerializeField] private SubscriptionSpecificInfo subscriptionSpecificInfo;

        public IAPProductType Type => this.type;
        public ProductIdType IdType => this.idType;
        public string ProductId => this.productId;

        public string ShopId
        {
            get {
                // Platforms other than iPhone and Android keep this empty value and so always take
                // the fallback path below.
                string resultId = string.Empty;
                switch (ApplicationUtil.Platform)
                {
                    case RuntimePlatform.IPhonePlayer:
                        {
                            resultId = this.appleProductId;
                            break;
                        }
                    case RuntimePlatform.Android:
                        {
                            resultId = this.googleProductId;
                            break;
                        }
                }

                // Example: on iPhone with an empty appleProductId and productId "coins", the
                // result is "coins". If productId is also empty, the result is the name of the
                // idType enum value.
                if (string.IsNullOrEmpty(resultId))
                {
                    if (!string.IsNullOrEmpty(this.productId))
                    {
                        return this.productId;
                    }

                    return this.idType.ToString();
                }

                return resultId;
            }
        }

        public int PriceCents
        {
            get {
                switch (ApplicationUtil.Platform)
                {
                    case RuntimePlatform.IPhonePlayer: {
                            return this.applePriceCents;
                        }
                    case RuntimePlatform.Android: {
                            return this.gpPriceCents;
                        }
                    default: {
                            // Returns 0 in the editor and on any other platform, so PriceDollars
                            // is 0.0 there.
                            return default;
                        }
                }
            }
        }

        /// <summary>
        /// Divides as float, then rounds to two decimals away from zero to remove float error.
        /// Example: 199 cents gives 1.99f, which becomes 1.99.
        /// </summary>
        public double PriceDollars => Math.Round((double)(this.PriceCents / 100f), 2, MidpointRounding.AwayFromZero);

        public bool IsRestorable()
        {
            // Consumables are the only type left out, because only non-consumable and subscription
            // purchases can be restored.
            return this.type == IAPProductType.NonConsumable || this.type == IAPProductType.Subscription;
        }
        
        /// <summary>
        /// Returns the trial length for the current store, or 0 on other platforms.
        /// </summary>
        public int SubscriptionTrialPeriod => this.subscriptionSpecificInfo.TrialPeriodInDays;
        
        public int SubscriptionPeriod => this.subscriptionSpecificInfo.PeriodInDays;
    }

    static class ProductTypeExtensions
    {
        public static ProductType GetPurchasingType(this IAPProductType type)
        {
            // Consumable is also the result for any enum value that no case below handles.
            var pType = ProductType.Consumable;
            switch (type)
            {
                case IAPProductType.Consumable:
                {
                    pType = ProductType.Consumable;
                    break;
                }
                case IAPProductType.NonConsumable:
                {
                    pType = ProductType.NonConsumable;
                    break;
                }
                case IAPProductType.Subscription:
                {
                    pType = ProductType.Subscription;
                    break;
                }
            }

            return pType;
        }
    }
}
