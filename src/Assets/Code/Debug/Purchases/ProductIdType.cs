namespace TankMerger.Purchases
{
    // Names a product in ProductInfo; its name is the store id when the product has no other
    public enum ProductIdType
    {
        HardCurrencySmall,
        HardCurrencyMedium,
        HardCurrencyBig,
        DoubleIncome,
        GeneratorUpgrade1,
        GeneratorUpgrade2,
        GeneratorUpgrade3,
        GeneratorUpgrade4,
        GeneratorUpgrade5,
        HighestShopItem
    }
}
