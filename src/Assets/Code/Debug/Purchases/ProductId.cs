/*
 * Gives each product its position in the products list; Last comes after the ten real products, so
 * its value, 10, equals their count.
 */
namespace TankMerger.Purchases
{
    // Index of a product in ProductsConfig.products
    public enum ProductId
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
        HighestShopItem,
        Last
    }
}
