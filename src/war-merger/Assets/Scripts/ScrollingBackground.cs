/*
 * Drives a moving backdrop of pooled UI images. Terrain is spawned from the terrain pool on
 * per-position timers, while ground and prop images come from the props pool on two randomized
 * interval timers. Each sprite is picked by weight from the current theme, and the weight totals
 * are recomputed whenever the theme object changes. Every frame, all active pooled children shift
 * along a direction rotated by the board angle and scaled to screen width. Props placed on the
 * road that come close to an occupied slot switch to a fallen sprite with a smoke effect;
 * discovering a new merge item advances the theme, and full-screen popups hide the images until
 * they close.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using HUF.Utils.Configs.API;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace TankMerger
{
    public class ScrollingBackground : MonoBehaviour
    {
        private const float GROUP_SPAWN_RADIUS = 0.25F;
        /// <summary>
        /// Screen width the movement speed is tuned for; Start divides the real screen width by it.
        /// </summary>
        private const float REFERENCE_SCREEN_WIDTH = 1080F;
        public BackgroundsConfig backgroundsConfig;
        public Transform[] terrainSpawnPositions;
        public Transform[] groundSpawnPositions;
        public Transform[] propsSpawnPositions;
        public Transform[] propsOnRoadSpawnPositions;

        public ObjectPool terrainPool;
        public ObjectPool propsPool;

        /// <summary>
        /// Intervals, in seconds, between ground and prop spawns; Start replaces the large initial
        /// values with randomized ones.
        /// </summary>
        private float nextGroundSpawnTime = 999F, nextPropSpawnTime = 999F;
        private float groundSpawnTimer, propsSpawnTimer;
        private Vector2 movementVector = Vector2.zero;
        private float movementSpeedFactor = 1F;

        /// <summary>
        /// Sums of sprite weights for the current theme. Each must match the array passed with it
        /// to GetRandomSpriteIndex, so they are rebuilt whenever the theme changes.
        /// </summary>
        private int totalTerrainWeigth, totalGroundWeigth, totalPropsWeigth;
        private List<float> terrainSpawnTimers = new List<float>();
        /// <summary>
        /// Theme the weight totals were built from; Update compares it by reference with the
        /// current theme.
        /// </summary>
        private BackgroundsConfig.Theme previousTheme;

        /// <summary>
        /// All images from both pools, collected once in Start and toggled by the popup handlers.
        /// </summary>
        private List<Image> fullImagesList;
        
        /// <summary>
        /// The popup and discovery events are static, so the matching removals in OnDestroy keep
        /// them from calling into a destroyed component.
        /// </summary>
        void Awake()
        {
            MergeItem.OnNewMergeItemDiscovered += SwitchBackgroundTheme;
            PopupsManager.OnFullScreenPopupShown += HideBackgroundElements;
            PopupsManager.OnFullScreenPopupHidden += ShowBackgroundElements;
        }

        void OnDestroy()
        {
            MergeItem.OnNewMergeItemDiscovered -= SwitchBackgroundTheme;
            PopupsManager.OnFullScreenPopupShown -= HideBackgroundElements;
            PopupsManager.OnFullScreenPopupHidden -= ShowBackgroundElements;
        }

        /// <summary>
        /// Only disables the Image components; the objects stay active, so movement and spawning
        /// continue while the images are hidden.
        /// </summary>
        private void HideBackgroundElements()
        {
            foreach (var image in fullImagesList)
            {
                image.enabled = false;
            }
        }
        
        private void ShowBackgroundElements()
        {
            foreach (var image in fullImagesList)
            {
                image.enabled = true;
            }
        }

        
        /// <summary>
        /// Steps to the next regular theme and wraps to 0 after the last; with 3 themes, index 2
        /// becomes 0. The tier argument is not used. While useSpecialTheme is set, GetCurrentTheme
        /// reads the special themes instead, so this change only shows once that flag is off.
        /// </summary>
        private void SwitchBackgroundTheme(int mergeItemTier)
        {
            backgroundsConfig.currentThemeIndex =
                (backgroundsConfig.currentThemeIndex + 1) % backgroundsConfig.themes.Count;
        }


        void Start()
        {
            backgroundsConfig = HConfigs.GetConfig<BackgroundsConfig>();

            Vector2 imageMovementVector = new Vector2(1F, 0F);
            // Rotates the unit vector (1, 0) by the board angle, which reduces to (cos, sin); at
            // 30 degrees the direction is about (0.866, 0.5).
            float angle = Reg.GAME_BOARD_ANGLE * Mathf.Deg2Rad;
            movementVector.x = imageMovementVector.x * Mathf.Cos(angle) - imageMovementVector.y * Mathf.Sin(angle);
            movementVector.y = imageMovementVector.x * Mathf.Sin(angle) + imageMovementVector.y * Mathf.Cos(angle);
            
            // Scales movement to the screen: a width of 1080 pixels gives 1, and 540 gives 0.5.
            movementSpeedFactor = Screen.width / REFERENCE_SCREEN_WIDTH;
            
            // Must run before CalculateNextSpawnTime and any SpawnImage call, since those read the
            // weights of the current theme.
            InitializeWeightedRandomNumberGenerators();
            
            nextGroundSpawnTime = CalculateNextSpawnTime(GetCurrentTheme().groundsSpawnInterval, GetCurrentTheme().groundsSpawnIntervalRandomness);
            nextPropSpawnTime = CalculateNextSpawnTime(GetCurrentTheme().propsSpawnInterval, GetCurrentTheme().propsSpawnIntervalRandomness);

            // Pre-fills the screen with up to 10 ground or prop images, each pushed farther along
            // the movement direction. Image i moves by 0.07 × i screen widths before the speed
            // factor, so the last one moves by 0.63. Images that could not be spawned are skipped.
            for (int i = 0; i < 10; i++)
            {
                Transform imageTrans = SpawnImage(UnityEngine.Random.Range(0, 2) == 0);
                if (imageTrans != null)
                {
                    MoveTransform(imageTrans, Screen.width * 0.07f * i);
                }
            }

            // Runs after the pre-fill so those images are included in the list.
            CollectFullImagesList();
        }
        
        private void CollectFullImagesList()
        {
            fullImagesList = terrainPool.GetAllObjectOfType<Image>();
            fullImagesList.AddRange(propsPool.GetAllObjectOfType<Image>());
        }

        private void InitializeWeightedRandomNumberGenerators()
        {
            totalTerrainWeigth = ComputeTotalWeight(GetCurrentTheme().terrain);
            totalGroundWeigth = ComputeTotalWeight(GetCurrentTheme().ground);
            totalPropsWeigth = ComputeTotalWeight(GetCurrentTheme().props);

            previousTheme = GetCurrentTheme();
        }

        private int ComputeTotalWeight(BackgroundsConfig.Theme.SpriteMetadata[] weightParams)
        {
            int totalWeigth = 0;
            for (int i = 0; i < weightParams.Length; i++)
            {
                totalWeigth += weightParams[i].weight;
            }

            return totalWeigth;
        }

        // Update is called once per frame
        void Update()
        {
            // Compares references, so editing the same theme object in place does not trigger a
            // rebuild. The rebuild runs before any spawn this frame, so sprite picks use totals
            // that match the new theme's arrays.
            if (previousTheme != GetCurrentTheme())
            {
                InitializeWeightedRandomNumberGenerators();
            }

            UpdateOnTerrainSpawnables();

            UpdateTerrainSpawning();

            UpdateMovement();
            
            UpdateCollisions();

        }

        private void UpdateCollisions()
        {
            // Without includeInactive, only active images under the props pool are returned, so
            // free pool entries are not checked. Every returned image is expected to carry a
            // BackgroundProp.
            Image[] activeProps = propsPool.gameObject.GetComponentsInChildren<Image>();
            
            foreach (var prop in activeProps)
            {
                UpdatePropCollisionsWithSlots(prop);
            }
        }

        private static void UpdatePropCollisionsWithSlots(Image prop)
        {
            BackgroundProp backgroundProp = prop.gameObject.GetComponent<BackgroundProp>();
            // Only props that are still on the road and marked as able to fall are tested.
            if (backgroundProp.IsOnRoad() && backgroundProp.CanFall())
            {
                UpdateOnRoadPropCollisionsWithSlots(prop, backgroundProp);
            }
        }

        /// <summary>
        /// Finds the nearest slot and treats the prop as hit when that slot holds an item and the
        /// distance is under 0.3 of the scaled sum of both heights. Example: with scale 1, prop
        /// height 100 and slot height 200, the sum is 300 and a hit needs a distance below 90. A
        /// hit swaps in the fallen sprite, plays smoke and clears the on-road flag, so each prop
        /// falls at most once.
        /// </summary>
        private static void UpdateOnRoadPropCollisionsWithSlots(Image prop, BackgroundProp backgroundProp)
        {
            Slot closestSlot = SlotsManager.GetInstance().GetClosestSlot(prop.rectTransform.position);
            float distance = Vector3.Distance(prop.transform.position, closestSlot.GetImage().transform.position);

            float extentSum = Utils.GetScreenSizeDelta(false).y * (prop.rectTransform.sizeDelta.y +
                closestSlot.GetImage().rectTransform.sizeDelta.y);
            if (!closestSlot.IsFree() && Mathf.Abs(distance) < 0.3 * extentSum)
            {
                prop.sprite = backgroundProp.GetFallenSprite();
                ParticlesManager.GetInstance().PlaySmokeParticle(prop.transform.position);
                backgroundProp.SetAsOnRoad(false);
            }
        }

        /// <summary>
        /// Timers count up and reset to 0 after a spawn, then draw a fresh randomized interval from
        /// the current theme. At most one ground image and one prop spawn per frame.
        /// </summary>
        private void UpdateOnTerrainSpawnables()
        {
            groundSpawnTimer += Time.deltaTime;
            propsSpawnTimer += Time.deltaTime;

            //ground
            if (groundSpawnTimer >= nextGroundSpawnTime)
            {
                groundSpawnTimer = 0;
                nextGroundSpawnTime = CalculateNextSpawnTime(GetCurrentTheme().groundsSpawnInterval, GetCurrentTheme().groundsSpawnIntervalRandomness);
                SpawnImage(true);
            }

            //props
            if (propsSpawnTimer >= nextPropSpawnTime)
            {
                propsSpawnTimer = 0;
                nextPropSpawnTime = CalculateNextSpawnTime(GetCurrentTheme().propsSpawnInterval, GetCurrentTheme().propsSpawnIntervalRandomness);
                SpawnImage(false);
            }
        }

        /// <summary>
        /// Keeps one countdown per terrain position. New timers start at a random point in [0,
        /// frequency) so positions do not spawn in step, and after a spawn a timer resets to the
        /// full frequency. If the pool has no free object, the timer still resets and that position
        /// waits a full cycle.
        /// </summary>
        private void UpdateTerrainSpawning()
        {
            while (terrainSpawnTimers.Count <= terrainSpawnPositions.Length)
            {
                terrainSpawnTimers.Add(UnityEngine.Random.Range(0F, GetCurrentTheme().terrainSpawnFrequency));
            }

            for (int i = 0; i < terrainSpawnPositions.Length; i++)
            {
                terrainSpawnTimers[i] -= Time.deltaTime;
                if (terrainSpawnTimers[i] <= 0)
                {
                    terrainSpawnTimers[i] = GetCurrentTheme().terrainSpawnFrequency;
                    GameObject freeObject = terrainPool.GetFreeObject();

                    if (freeObject != null)
                    {
                        Image image = freeObject.GetComponent<Image>();
                        int randIndex = GetRandomSpriteTerrainIndex();
                        image.sprite = GetCurrentTheme().terrain[randIndex].sprite;

                        image.transform.position = terrainSpawnPositions[i].position;
                        image.transform.localScale = GetRandomScale(GetCurrentTheme().terrain[randIndex].sizeScaleRange);
                    }
                }
            }
        }

        /// <summary>
        /// Collects the children of both pools and removes the pool roots, so the containers
        /// themselves stay still. Each active child moves by config speed × deltaTime, which
        /// MoveTransform then scales by the screen-width factor.
        /// </summary>
        private void UpdateMovement()
        {
            List<Transform> allChildrenTransforms = new List<Transform>();

            allChildrenTransforms.AddRange(propsPool.gameObject.GetComponentsInChildren<Transform>());
            allChildrenTransforms.AddRange(terrainPool.gameObject.GetComponentsInChildren<Transform>());
            allChildrenTransforms.Remove(propsPool.transform);
            allChildrenTransforms.Remove(terrainPool.transform);

            for (int i = 0; i < allChildrenTransforms.Count; i++)
            {
                if (allChildrenTransforms[i].gameObject.activeSelf)
                {
                    MoveTransform(allChildrenTransforms[i], backgroundsConfig.movementSpeed * Time.deltaTime);
                }
            }
        }

        private int GetRandomSpriteTerrainIndex()
        {
            return GetRandomSpriteIndex(GetCurrentTheme().terrain, totalTerrainWeigth);
        }

        /// <summary>
        /// Weighted pick: subtracts each weight from a random number in [0, total) until the number
        /// falls below a weight. Weights 3, 1, 2 (total 6) with a roll of 4: 4 ≥ 3 leaves 1, 1 ≥ 1
        /// leaves 0, and 0 &lt; 2 picks index 2. If no entry is chosen, the last index is returned.
        /// </summary>
        private int GetRandomSpriteIndex(BackgroundsConfig.Theme.SpriteMetadata[] array, int totalWeigth)
        {
            int randNumber = UnityEngine.Random.Range(0, totalWeigth);
            int randIndex = array.Length - 1;

            for (int i = 0; i < array.Length; i++)
            {
                if (randNumber < array[i].weight)
                {
                    randIndex = i;
                    break;
                }
                randNumber -= array[i].weight;
            }
            return randIndex;
        }

        private BackgroundsConfig.Theme GetCurrentTheme()
        {
            if (!backgroundsConfig.useSpecialTheme)
            {
                return backgroundsConfig.themes[backgroundsConfig.currentThemeIndex];
            }
            else
            {
                return backgroundsConfig.specialThemes[backgroundsConfig.currentSpecialThemeIndex];
            }
        }

        /// <summary>
        /// Both ground and prop images come from the props pool. When the pool has no free object,
        /// it logs a warning and returns null. SetNativeSize runs before scaling, so the scale
        /// range applies to the sprite's own size.
        /// </summary>
        private Transform SpawnImage(bool isGround)
        {
            GameObject freeObject = propsPool.GetFreeObject();
            if (freeObject == null)
            {
                UnityEngine.Debug.LogWarning("whoops, out of pool entries");
                return null;
            }

            var image = freeObject.GetComponent<Image>();
            BackgroundsConfig.Theme.SpriteMetadata spriteMetadata = GetRandomSpriteMetadata(isGround);
            image.sprite = spriteMetadata.sprite;
            image.SetNativeSize();

            Transform[] positionsArray = GetPositionsArray(isGround);

            int randIndex = GetRandomPositionIndex(positionsArray);
            image.transform.position = positionsArray[randIndex].position;

            OnPropUpdated(positionsArray, randIndex, image, spriteMetadata);

            return image.transform;
        }

        private BackgroundsConfig.Theme.SpriteMetadata GetRandomSpriteMetadata(bool isGround)
        {
            if (isGround)
            {
                int randIndex = GetRandomSpriteGroundIndex();
                return GetCurrentTheme().ground[randIndex];
            }

            int randPropsIndex = GetRandomSpritePropsIndex();
            return GetCurrentTheme().props[randPropsIndex];
        }

        /// <summary>
        /// The chosen array is identified by reference. Road props get their fall flag and fallen
        /// sprite for collisions plus the on-road scale range. Off-road props get the same fields
        /// with the on-road flag cleared, and ground images only get a scale.
        /// </summary>
        private void OnPropUpdated(Transform[] positionsArray, int index, Image image, BackgroundsConfig.Theme.SpriteMetadata spriteMetadata)
        {
            if (positionsArray == propsOnRoadSpawnPositions)
            {
                BackgroundProp backgroundProp = image.gameObject.GetComponent<BackgroundProp>();
                backgroundProp.SetAsOnRoad(true);
                backgroundProp.SetFallable(spriteMetadata.canFall);
                backgroundProp.SetFallenSprite(spriteMetadata.fallenSprite);
                
                image.transform.localScale = GetRandomScale(spriteMetadata.onRoadSizeScaleRange);
            }
            else if (positionsArray == propsSpawnPositions)
            {
                BackgroundProp backgroundProp = image.gameObject.GetComponent<BackgroundProp>();
                backgroundProp.SetAsOnRoad(false);
                backgroundProp.SetFallable(spriteMetadata.canFall);
                backgroundProp.SetFallenSprite(spriteMetadata.fallenSprite);
                
                image.transform.localScale = GetRandomScale(spriteMetadata.sizeScaleRange);
            }
            else
            {
                image.transform.localScale = GetRandomScale(spriteMetadata.sizeScaleRange);
            }
        }

        private Transform[] GetPositionsArray(bool isGround)
        {
            if (isGround)
            {
                return groundSpawnPositions;
            }

            // A prop goes on the road when the roll is at or below onRoadSpawningProbability; with
            // 0.3, about 30% of props do.
            if (!(UnityEngine.Random.value > GetCurrentTheme().onRoadSpawningProbability))
            {
                return propsOnRoadSpawnPositions;
            }
            
            return propsSpawnPositions;
        }

        private Vector3 GetRandomScale(Vector2 sizeScale)
        {
            return Vector3.one * UnityEngine.Random.Range(sizeScale.x, sizeScale.y);
        }

        private int GetRandomSpritePropsIndex()
        {
            return GetRandomSpriteIndex(GetCurrentTheme().props, totalPropsWeigth);
        }

        private int GetRandomSpriteGroundIndex()
        {
            return GetRandomSpriteIndex(GetCurrentTheme().ground, totalGroundWeigth);
        }

        /// <summary>
        /// Returns a time spread evenly around interval by ±interval × randomness. Example:
        /// interval 2 with randomness 0.25 gives 1.5 plus up to 1, so 1.5 to 2.5.
        /// </summary>
        private float CalculateNextSpawnTime(float interval, float randomness)
        {
            return interval - (interval * randomness) + UnityEngine.Random.Range(0F, interval * randomness * 2F);
        }

        private int GetRandomPositionIndex(Transform[] transforms)
        {
            return UnityEngine.Random.Range(0, transforms.Length);
        }

        private void MoveTransform(Transform trans, float distance)
        {
            // Converting to Vector2 drops z, so the position written back has z set to 0.
            Vector2 newPos = trans.position;
            newPos += movementVector * distance * movementSpeedFactor;

            trans.position = newPos;
        }
    }
}
