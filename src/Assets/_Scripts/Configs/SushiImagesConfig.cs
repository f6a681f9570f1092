/*
 * Asset that maps names to sprites, with a linear name lookup that falls back to the first entry.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TankMerger
{
    [CreateAssetMenu(fileName = "SushiImagesConfig.asset", menuName = "Dorrania/Config/SushiImagesConfig")]
    public class SushiImagesConfig : ScriptableObject
    {
        [SerializeField] private List<ImageMapping> imagesMappings;

        public Sprite GetImageByName(string name)
        {
            foreach (ImageMapping mapping in imagesMappings)
            {
                if (mapping.name == name)
                    return mapping.image;
            }
            // If no name matches, the first mapping's sprite is returned, so the list needs at
            // least one entry or this indexing throws.
            return imagesMappings[0].image;
        }
    }
}
