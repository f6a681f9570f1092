/*
 * One row of the base shop, set up for one building type. A building already at its maximum level
 * hides the whole row. Otherwise the row shows the building's name and sets up its item for the
 * next level.
 */
using TMPro;
using UnityEngine;

namespace TankMerger
{
    public class BaseShopCategory : MonoBehaviour
    {
        public TextMeshProUGUI textLabel;
        public BaseShopItem item;

        public void Setup(PopupBaseShop shop, BaseManager.BuildingType type)
        {
            int level = BaseManager.GetInstance().GetBuildingLevel(type);
            int maxLevel = BaseManager.GetInstance().GetConfig().GetMaxLevelOfBuilding(type);
            // For example, at level 2 with a maximum of 5 the row stays visible and offers level
            // 3. At level 5 it is hidden.
            if (level >= maxLevel)
            {
                gameObject.SetActive(false);
                return;
            }

            // Indexes the name array by the enum's integer value, so the array order has to match
            // the BuildingType order.
            textLabel.text = BaseManager.BUILDING_NAMES[(int)type];
            item.Init(shop, type, level + 1);
        }
    }
}
