/*
 * Asset holding one sprite set per tank tier, with body animation frames, cannon, shadow and an
 * animation name, looked up by tier index.
 */
using UnityEngine;

namespace TankMerger
{
    [CreateAssetMenu(fileName = "TanksImagesConfig.asset", menuName = "Dorrania/Config/TanksImagesConfig")]
    public class TanksImagesConfig : ScriptableObject
    {
        [System.Serializable]
        public class ImageSet
        {
            public Sprite[] imageBodyFrames;
            public Sprite imageCanon;
            public Sprite imageShadow;
            public string shootingAnimName = "shooting";
        }

        public ImageSet[] imageSets;

        public ImageSet GetImageSet(int tier)
        {
            // Only the upper bound is checked: a tier past the end logs an error and falls back to
            // set 0.
            if (tier >= imageSets.Length)
            {
                Debug.LogError($"There's no images set for tier {tier}. :(");
                return imageSets[0];
            }
            return imageSets[tier];
        }
    }
}
