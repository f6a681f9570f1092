/*
 * A buyable upgrade card in the base shop. Init stores the target building and reads the name and
 * price for the requested level from the base config. Update enables the buy button each frame
 * only while the player can afford it. A successful purchase levels up the building, hides the
 * shop popup and rebuilds its rows.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace TankMerger
{
    public class BaseShopItem : MonoBehaviour
    {
        public Image imageIcon;
        public TextMeshProUGUI textName;
        public TextMeshProUGUI textPrice;
        public Button buttonBuy;

        private PopupBaseShop shop;
        private HInt price;
        private BaseManager.BuildingType buildingType;

        public void Init(PopupBaseShop shop, BaseManager.BuildingType buildingType, int level)
        {
            this.shop = shop;
            this.buildingType = buildingType;

            BaseConfig.BuildingLevel description = BaseManager.GetInstance().GetConfig().GetBuildingDescForLevel(buildingType, level);
            // The icon always uses the level 0 image of the building type, whatever level is
            // offered.
            imageIcon.sprite = BaseManager.GetInstance().GetImagesConfig().GetImageForLevel(buildingType, 0);
            this.textName.text = description.name;
            price = new HInt(description.price);
            textPrice.text = price.Repr();
        }

        private void Update()
        {
            buttonBuy.interactable = GameController.GetInstance().HasMoney(price);
        }

        public void OnClickBuy()
        {
            // Nothing changes unless SpendMoney succeeds, so a click that races a drop in money
            // leaves the building untouched.
            if (GameController.GetInstance().SpendMoney(price))
            {
                BaseManager.GetInstance().LevelUpBuilding(buildingType);
                PopupsManager.GetInstance().HidePopup(shop.gameObject);
                // Refresh runs after the level-up, so every row is rebuilt from the new levels,
                // and a building that just reached its maximum disappears.
                shop.Refresh();
            }
        }
    }
}
