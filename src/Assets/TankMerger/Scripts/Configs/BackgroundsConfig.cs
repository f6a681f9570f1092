/*
 * Config asset for scrolling background themes: a list of regular themes with a selected index,
 * and special themes that override them while a flag is set. Each theme groups weighted sprite
 * entries for terrain, ground and props with their spawn timings. Special themes add timing ranges
 * and a boss-fight trigger count. The two methods only toggle the flag and the index and never
 * change theme data.
 */
using System.Collections.Generic;
using HUF.Utils.Configs.API;
using UnityEngine;

namespace TankMerger
{
    [CreateAssetMenu(fileName = "BackgroundsConfig.asset", menuName = "Dorrania/Config/BackgroundsConfig")]
    [System.Serializable]
    public class BackgroundsConfig : AbstractConfig
    {
        public List<Theme> themes;
        public int currentThemeIndex;

        public List<SpecialTheme> specialThemes;
        public bool useSpecialTheme;
        public int currentSpecialThemeIndex;

        /// <summary>
        /// The loop does not stop at the first match, so if names repeat, the last match wins. An
        /// unknown name leaves both the flag and the index as they were.
        /// </summary>
        internal void SetSpecialTheme(string themeName)
        {
            for (int i = 0; i < specialThemes.Count; i++)
            {
                if (specialThemes[i].name == themeName)
                {
                    useSpecialTheme = true;
                    currentSpecialThemeIndex = i;
                }
            }
        }

        /// <summary>
        /// The special index is kept, so it still points at the last special theme after this call.
        /// </summary>
        internal void EndSpecialTheme()
        {
            useSpecialTheme = false;
        }

        public float movementSpeed = 200;

        [System.Serializable]
        public class Theme
        {
            [System.Serializable]
            public class SpriteMetadata
            {
                public Sprite sprite;
                public Vector2 sizeScaleRange;
                public Vector2 onRoadSizeScaleRange;
                public int weight;
                public bool canFall;
                public Sprite fallenSprite;
            }

            public string name;

            public SpriteMetadata[] terrain;
            public SpriteMetadata[] ground;
            public SpriteMetadata[] props;

            public float terrainSpawnFrequency = 1.0f;
            public float groundsSpawnInterval = 3;
            public float groundsSpawnIntervalRandomness = 1;
            public float propsSpawnInterval = 1;
            public float propsSpawnIntervalRandomness = 1;
            public float onRoadSpawningProbability = 0.3f;
        }

        [System.Serializable]
        public class SpecialTheme : Theme
        {
            public Vector2 occurenceTimeRange;
            public Vector2 durationTimeRange;
            public int triggerEachXBossFight;
        }
    }
}
