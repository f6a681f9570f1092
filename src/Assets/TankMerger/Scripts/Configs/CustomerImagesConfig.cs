/*
 * Finds a customer image set by name with a linear scan and returns the first match. When nothing
 * matches it falls back to the first entry, and an empty array throws.
 */
using UnityEngine;

namespace TankMerger
{
    [CreateAssetMenu(fileName = "CustomerImagesConfig.asset", menuName = "Dorrania/Config/CustomerImagesConfig")]
    public class CustomerImagesConfig : ScriptableObject
    {
        public MissionsManager.CustomerImageSet[] imagesMappings;

        public MissionsManager.CustomerImageSet GetSetByName(string name)
        {
            for (int i = 0; i < imagesMappings.Length; ++i)
            {
                if (imagesMappings[i].name == name)
                {
                    return imagesMappings[i];
                }
            }

            return imagesMappings[0];
        }
    }
}
