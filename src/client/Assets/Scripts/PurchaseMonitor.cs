/*
 * Tracks whether the player has bought anything since the last ClearPurchases call. Soft-currency
 * buys always set the flag, while hard-currency and ad buys count only when the interstitial ad
 * config enables them.
 */
namespace TankMerger
{
    public class PurchaseMonitor
    {
        readonly InterstitialAdConfig config;
        bool purchasePerformed;

        public PurchaseMonitor()
        {
            config = HUF.Utils.Configs.API.HConfigs.GetConfig<InterstitialAdConfig>();
        }

        public void ClearPurchases() => purchasePerformed = false;

        public bool AnyPurchasePerformed() => purchasePerformed;

        public void NotifyAboutHcPurchase()
        {
            // A null config tests as false here, so the flag is left untouched.
            if (config && config.spendingHcInShopCountsAsPurchase)
            {
                purchasePerformed = true;
            }
        }

        public void NotifyAboutAdPurchase()
        {
            if (config && config.watchingAdInShopCountsAsPurchase)
            {
                purchasePerformed = true;
            }
        }
        
        public void NotifyAboutScPurchase()
        {
            purchasePerformed = true;
        }
    }
}
