/*
 * Asset mapping each building type and level to a sprite. GetImageForLevel picks the sprite array
 * for the type and clamps the level to that array's last image.
 */
using UnityEngine;

namespace TankMerger
{
    [CreateAssetMenu(fileName = "BaseImagesConfig.asset", menuName = "Dorrania/Config/BaseImagesConfig")]
    public class BaseImagesConfig : ScriptableObject
    {
        public Sprite[] baseImages;

        public Sprite[] factoryImages;

        public Sprite[] labImages;

        public Sprite[] barracksImages;

        public Sprite[] radioStationImages;

        public Sprite[] supportStationImages;

        public Sprite GetImageForLevel(BaseManager.BuildingType type, int level)
        {
            // Stays null for a type the switch does not cover, which then throws at the Length
            // read below.
            Sprite[] arrays = null;

            switch (type)
            {
                case BaseManager.BuildingType.Base:
                    arrays = baseImages;
                    break;
                case BaseManager.BuildingType.Factory:
                    arrays = factoryImages;
                    break;
                case BaseManager.BuildingType.Lab:
                    arrays = labImages;
                    break;
                case BaseManager.BuildingType.Barracks:
                    arrays = barracksImages;
                    break;
                case BaseManager.BuildingType.RadioStation:
                    arrays = radioStationImages;
                    break;
                case BaseManager.BuildingType.SupportStation:
                    arrays = supportStationImages;
                    break;
            }

            // Only the top is clamped: with four sprites, level 9 shows index 3, while a negative
            // level is out of range.
            var index = Mathf.Min(arrays.Length - 1, level);
            return arrays[index];
        }
    }
}
