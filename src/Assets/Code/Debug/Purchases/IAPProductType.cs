/*
 * Lists the three kinds a store product can be declared as.
 */
namespace TankMerger.Purchases
{
    public enum IAPProductType
    {
        Consumable,
        NonConsumable,
        Subscription
    }
}
