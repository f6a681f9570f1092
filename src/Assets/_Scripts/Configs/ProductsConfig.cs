/*
 * An asset config holding the product list; its entries must follow ProductId's order, because
 * ProductId values are used as indexes.
 */
using System.Collections.Generic;
using HUF.Utils.Configs.API;
using TankMerger.Purchases;
using UnityEngine;

namespace TankMerger.Configs
{
    [CreateAssetMenu(fileName = "ProductsConfig.asset", menuName = "Dorrania/Config/ProductsConfig")]
    public class ProductsConfig : AbstractConfig
    {
        [Header("In order of enum ProductId")]
        public List<ProductInfo> products;
    }
}
