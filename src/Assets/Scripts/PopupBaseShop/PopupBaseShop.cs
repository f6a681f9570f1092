/*
 * Shows one category row for each building type, creating the rows lazily and reusing them. It
 * keeps the embedded money panel current on enable and every frame.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TankMerger
{
    public class PopupBaseShop : Popup
    {
        public GameObject shopCategoryPrefab;
        public Transform scrollboxContent;

        public PanelMoney panelMoney;

        /// <summary>
        /// Grows to one entry per BuildingType value on the first Refresh. After that the same rows
        /// are only set up again.
        /// </summary>
        private List<BaseShopCategory> createdCategories = new List<BaseShopCategory>();

        private void OnEnable()
        {
            panelMoney.Update();
            Refresh();
        }

        private void Update()
        {
            panelMoney.Update();
        }

        public void Refresh()
        {
            // BuildingType.End is used as the count of real types. The row index equals the
            // building type's integer value.
            for (int i = 0; i < (int)BaseManager.BuildingType.End; ++i)
            {
                // Rows are instantiated only when missing, so repeated Refresh calls do not
                // duplicate children under the scroll box.
                if (createdCategories.Count <= i)
                {
                    GameObject categoryGO = Instantiate(shopCategoryPrefab, scrollboxContent);
                    BaseShopCategory category = categoryGO.GetComponent<BaseShopCategory>();
                    createdCategories.Add(category);
                }

                createdCategories[i].Setup(this, (BaseManager.BuildingType)i);
            }
        }
    }
}
