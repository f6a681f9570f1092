/*
 * Scene component that exposes economy and unlock settings through a static instance. Awake stores
 * itself, pulls MergeEconomyConfig and UnlockConfig from HConfigs, caches the tier and level
 * tables, starts a per-tier purchase counter at zero and builds one combined tank icon per tier.
 * Most getters then return a config value unchanged. After Awake, the purchase counters are the
 * only fields this class's own methods change: OnItemBought and SetItemBuyCount alter them, and
 * GetSushiPrice grows each tier's price by them. The getters rely on Awake having already run.
 */
using HUF.Utils.Configs.API;
using TankMerger.Configs;
using UnityEngine;

namespace TankMerger
{
    public class EconomyManager: MonoBehaviour
    {
        /// <summary>
        /// Set in Awake and never cleared; a later instance overwrites it, and calls made before
        /// any Awake get null.
        /// </summary>
        private static EconomyManager instance;
        public MergeEconomyConfig config;
        public UnlockConfig unlocks;
		/// <summary>
		/// Unlike config and unlocks, this is not loaded in Awake, so it must be assigned in the
		/// inspector before Awake builds the icons.
		/// </summary>
		public TanksImagesConfig imagesConfig;

        private MergeEconomyConfig.ItemTierDesc[] itemTiers;
        private MergeEconomyConfig.ExperienceLevelDesc[] experienceLevels;
        /// <summary>
        /// Purchase count per tier, indexed by tier; its length comes from Reg.MAX_SUSHI_TIERS
        /// rather than from the tier table.
        /// </summary>
        private int[] sushiBuyCount;


        /// <summary>
        /// One combined body and cannon icon per tier, built once in Awake and the same length as
        /// the tier table.
        /// </summary>
        private Sprite[] itemsSprites;

        public static EconomyManager GetInstance()
        {
            return instance;
        }

        private void Awake()
        {
            instance = this;

            // Any inspector values of config and unlocks are replaced here by what HConfigs
            // returns.
            config = HConfigs.GetConfig<MergeEconomyConfig>();
            unlocks = HConfigs.GetConfig<UnlockConfig>();
             ValidateUnlocks();
             

            itemTiers = config.itemTiers;
            experienceLevels = config.experienceLevels;

            sushiBuyCount = new int[Reg.MAX_SUSHI_TIERS];
            for (int i = 0; i < sushiBuyCount.Length; i++)
            {
                sushiBuyCount[i] = 0;
            }


            itemsSprites = new Sprite[config.itemTiers.Length];
            for (int i = 0; i < config.itemTiers.Length; i++)
            {
                MergeEconomyConfig.ItemTierDesc desc = config.itemTiers[i];

				// Each tier's icon starts from the first body animation frame, and the cannon
				// sprite is then painted over it.
				Texture2D spriteBody = imagesConfig.GetImageSet(i).imageBodyFrames[0].texture;
				Texture2D spriteCanon = imagesConfig.GetImageSet(i).imageCanon.texture;
				
				Rect spriteBodyRect = imagesConfig.GetImageSet(i).imageBodyFrames[0].textureRect;
				Rect spriteCanonRect = imagesConfig.GetImageSet(i).imageCanon.textureRect;

                Texture2D result = new Texture2D((int)spriteBodyRect.width, (int)spriteBodyRect.height);
				// GetPixels reads the sprite's region out of its atlas texture, which Unity allows
				// only when that texture is read/write enabled.
				Color[] pixelsBody = spriteBody.GetPixels((int)spriteBodyRect.x, (int)spriteBodyRect.y, (int)spriteBodyRect.width, (int)spriteBodyRect.height);
				Color[] pixelsCanon = spriteCanon.GetPixels((int)spriteCanonRect.x, (int)spriteCanonRect.y, (int)spriteCanonRect.width, (int)spriteCanonRect.height);

                // A size mismatch is logged but does not stop the build; the loop below blends
                // only the index range the two arrays share.
                if (pixelsBody.Length != pixelsCanon.Length)
                {
                    Debug.LogError("Canon and body images have different sizes! " + desc.name);
                }

                for (int j = 0; j < pixelsBody.Length && j < pixelsCanon.Length; j++)   
                {
                    // If canon pixel is transparent, it shows body pixel, but if it has value, it is mixed with body.
                    if (pixelsCanon[j].a != 0)
                    {
                        // Lerp uses the cannon alpha as weight: alpha 1 replaces the body pixel,
                        // and alpha 0.5 gives the halfway colour between the two.
                        pixelsBody[j] = Color.Lerp(pixelsBody[j], pixelsCanon[j], pixelsCanon[j].a / 1);
                    }
                }

                result.filterMode = FilterMode.Trilinear;
				result.SetPixels(pixelsBody);
                result.Apply(updateMipmaps: true, makeNoLongerReadable: false);
			
                itemsSprites[i] = Sprite.Create(result, new Rect(0, 0, result.width, result.height), Vector2.zero);
			}
        }

        /// <summary>
        /// Passes eight of the UnlockConfig features to the tutorial-level check; enemies,
        /// meaningfulProgress and topPanelButtons are not passed.
        /// </summary>
        private void ValidateUnlocks()
        {
            AssertFeatureUnlockLevelIsEqOrLowerThanTutorialLevel(unlocks.ufo);
            AssertFeatureUnlockLevelIsEqOrLowerThanTutorialLevel(unlocks.shop);
            AssertFeatureUnlockLevelIsEqOrLowerThanTutorialLevel(unlocks.missions);
            AssertFeatureUnlockLevelIsEqOrLowerThanTutorialLevel(unlocks.coinsBag);
            AssertFeatureUnlockLevelIsEqOrLowerThanTutorialLevel(unlocks.giftBoxes);
            AssertFeatureUnlockLevelIsEqOrLowerThanTutorialLevel(unlocks.mysteryBox);
            AssertFeatureUnlockLevelIsEqOrLowerThanTutorialLevel(unlocks.hcShopItem);
            AssertFeatureUnlockLevelIsEqOrLowerThanTutorialLevel(unlocks.moneyShopItem);

        }

        private void AssertFeatureUnlockLevelIsEqOrLowerThanTutorialLevel(UnlockableFeature unlock)
        {
        }

        public float GetIncomeGenerationFrequency()
        {
            return config.incomeGenerationFrequency;
        }

        public float GetManualIncomeGenerationFrequency()
        {
            return config.manualIncomeGenerationFrequency;
        }

        public float GetCoinsBagScaledValueFraction()
        {
            return config.coinsBagScaledValueFraction;
        }

        /// <summary>
        /// Tier must be a valid index into sushiBuyCount; each call adds one more factor to that
        /// tier's later GetSushiPrice.
        /// </summary>
        public void OnItemBought(int tier)
        {
            sushiBuyCount[tier]++;
        }

        /// <summary>
        /// Returns the live array, not a copy, so writes by the caller change the counts used for
        /// pricing.
        /// </summary>
        public int[] GetItemBuyCount()
        {
            return sushiBuyCount;
        }

        public int GetItemBuyCount(int tier)
        {
            return sushiBuyCount[tier];
        }

        /// <summary>
        /// Stores the given array by reference and replaces the counts wholesale; it must be long
        /// enough for every tier that is later bought or priced.
        /// </summary>
        public void SetItemBuyCount(int[] newCount)
        {
            sushiBuyCount = newCount;
        }

        public int GetMaxItemTier()
        {
            return itemTiers.Length - 1;
        }

        /// <summary>
        /// Only the upper end is clamped: with 10 tiers, tier 14 returns tier 9's entry, while a
        /// negative tier indexes out of range.
        /// </summary>
        public MergeEconomyConfig.ItemTierDesc GetItemTierDesc(int tier)
        {
            int safeTier = Mathf.Min(tier, GetMaxItemTier());
            return itemTiers[safeTier];
        }

        internal int GetMaxGoldenBoxUpgrades()
        {
            return config.maxGoldenBoxUpgrades;
        }

        public bool IsHardCurrencyEnabled()
        {
            return config.hardCurrencyActive;
        }

        /// <summary>
        /// Returns null only when no icons were built; otherwise the tier is used as given, without
        /// the clamp that GetItemTierDesc applies.
        /// </summary>
        public Sprite GetItemSprite(int tier)
        {
            if (itemsSprites == null || itemsSprites.Length == 0)
                return null;
            return itemsSprites[tier];
        }

        public Sprite[] GetTankBodySpriteFrames(int tier)
        {
            // These tank sprite getters go through GetImageSet, so a tier past the last image set
            // falls back to set 0 and logs an error.
            return imagesConfig.GetImageSet(tier).imageBodyFrames;
        }

        public Sprite GetTankTurretSprite(int tier)
        {
            return imagesConfig.GetImageSet(tier).imageCanon;
        }

        public Sprite GetTankShadowSprite(int tier)
        {
            return imagesConfig.GetImageSet(tier).imageShadow;
        }

        public string GetTankShootingAnimName(int tier)
        {
            return imagesConfig.GetImageSet(tier).shootingAnimName;
        }

        public float GetCoinsBagHardCurrencyMultiplier()
        {
            return config.coinsBagHardCurrencyMultiplier;
        }

        public int GetBagOfCoinsUnlockTier()
        {
            return unlocks.coinsBag.unlockTier;
        }

        public int GetUfoUnlockTier()
        {
            return unlocks.ufo.unlockTier;
        }

        public string GetItemName(int tier)
        {
            return GetItemTierDesc(tier).name;
        }

        public float GetCoinsBagAdMultiplier()
        {
            return config.coinsBagAdMultiplier;
        }

        public float GetCoinBagHcUpgradeCost()
        {
            return config.coinBagHcUpgradeCost;
        }

        public HInt GetSushiValuePerSecond(int tier)
        {
            return new HInt(GetItemTierDesc(tier).coinsPerSecond);
        }

        /// <summary>
        /// The base price is parsed from the tier's shopPrice string and then multiplied by
        /// shopPriceIncreaseFactor once per recorded purchase. With a base of 100, a factor of 2
        /// and 3 purchases, the result is 800. sushiBuyCount is indexed by the raw, unclamped tier.
        /// </summary>
        public HInt GetSushiPrice(int tier)
        {
            HInt price = new HInt(0);
            price.FromString(GetItemTierDesc(tier).shopPrice);
            // A zero base price skips the growth loop, because every multiplication would still
            // give zero.
            if (price == 0)
                return 0;
            for (int i = 1; i <= sushiBuyCount[tier]; i++)
            {
                price *= config.shopPriceIncreaseFactor;
            }
            return price;
        }

        public HInt GetSushiTrashingPrice(int tier)
        {
            HInt price = new HInt(0);
            price.FromString(GetItemTierDesc(tier).shopSellPrice);
            if (price == 0)
                return 0;
            return price;
        }

		/// <summary>
		/// The gift-box bounds index the tier table directly without clamping, so the tier passed
		/// in must exist.
		/// </summary>
		public int GetMaxItemTierFromGiftBoxes(int currentMaxSushiTier)
		{
            return config.itemTiers[currentMaxSushiTier].maxGiftbox;
		}

		public int GetMinSushiTierFromGiftBoxes(int currentMaxSushiTier)
        {
            return config.itemTiers[currentMaxSushiTier].minGiftbox;
        }
        
        public int GetMaxLevel()
        {
            return experienceLevels.Length - 1;
        }

        /// <summary>
        /// The level is clamped to the last level: with 20 levels, level 25 uses level 19's grid
        /// slot count.
        /// </summary>
        public int GetSlotsAvailableForLevel(int level)
        {
            int levelMax = Mathf.Min(level, GetMaxLevel());
            return experienceLevels[levelMax].gridSlotsCount;
        }

        public int GetBeltSlotsAvailableForLevel(int level)
        {
            return 0;
        }

		/// <summary>
		/// Returns the smallest positive tierInShopUnlocked across all tiers and skips zero and
		/// negative values; int.MaxValue comes back when no value is positive. For example, values
		/// 0, 0, 2, 3 give 2.
		/// </summary>
		public int GetMinShopTier()
		{
			int result = int.MaxValue;
			for (int i = 0; i < itemTiers.Length; i++)
			{
				if(itemTiers[i].tierInShopUnlocked < result || result == -1)
				{
                    //Only valid values
                    if(itemTiers[i].tierInShopUnlocked > 0)
						result = itemTiers[i].tierInShopUnlocked;
				}
			}

            return result;
		}

        public int GetShopMaxPlusTwoMoneyUnlockTier()
        {
            return unlocks.moneyShopItem.unlockTier;
        }

        public int GetMaxPlusOneShopHardCurrencyCost()
        {
            return config.shopMaxPlusOneHardCurrencyCost;
        }

		/// <summary>
		/// Returns the highest tierInShopUnlocked among tiers 0 through unlockedTier inclusive, or
		/// 0 if none is positive; unlockedTier is not clamped. For example, values 0, 1, 1, 3 with
		/// unlockedTier 2 give 1.
		/// </summary>
		public int GetMaxShopTier(int unlockedTier)
		{
			int tierInShopHighestUnlocked = 0;
			for (int i = 0; i <= unlockedTier; i++)
			{
                //Prefer the unlocked in SHOP tier instead of unlockedTier
				if (itemTiers[i].tierInShopUnlocked > tierInShopHighestUnlocked)
				{
					tierInShopHighestUnlocked = itemTiers[i].tierInShopUnlocked;
				}
			}

			return tierInShopHighestUnlocked;
		}

        /// <summary>
        /// True when reaching this tier raises the highest shop tier, and always false below the
        /// shop unlock tier. With values 0, 1, 1, 3: tier 1 compares 1 with 0 and is true, tier 2
        /// compares 1 with 1 and is false, and tier 3 compares 3 with 1 and is true.
        /// </summary>
        public bool IsNewItemUnlockedForTier(int tier)
        {
            //Means that it can't be bought - so it's not unlocked at all.
            if(GetShopUnlockTier() > tier)
            {
                return false;
            }
			// Tier 0 has no previous tier to compare with, so it counts as new whenever its own
			// shop entry is positive.
			if (tier <= 0)
                return itemTiers[0].tierInShopUnlocked > 0;

			return GetMaxShopTier(tier) > GetMaxShopTier(tier - 1);
        }

		public int GetShopMaxPlusOneHardCurrencyUnlockTier()
		{
			return unlocks.hcShopItem.unlockTier;
		}

        public float GetUfoFireModeMultiplier()
        {
            return config.ufoFireModeMultiplier;
        }

		public int GetShopUnlockTier()
		{
			return unlocks.shop.unlockTier;
		}

		public int GetAutogeneratedSushiTier(int unlockedTier)
		{
			return GetItemTierDesc(unlockedTier).autogeneratedTier;
		}

        public int GetUfoFireModeTime()
        {
            return config.ufoFireModeTime;
        }

        public int GetMysteryBoxFrequency()
        {
            return config.randomMysteryBoxFrequency;
        }

        public int GetPassiveIncomeLimit()
        {
            return config.passiveIncomeSecondsLimit;
        }

        public float GetPassiveIncomeMultiplier()
        {
            return config.passiveIncomeMultiplier;
        }

        public int GetGiftBoxUnlockTier()
        {
            return unlocks.giftBoxes.unlockTier;
        }

		internal bool AreGoldenBoxUpgradesInOneStep()
		{
			return config.goldenBoxUpgradesInOneStep;
		}

		public int GetMissionsUnlockTier()
        {
            return unlocks.missions.unlockTier;
        }

        public float GetManualIncomeGenerationMultiplier()
        {
            return config.manualIncomeGenerationMultiplier;
        }

        public int GetFreeGiftsFrequency()
        {
            return config.freeGiftsFrequency;
        }

        public int GetFreeGiftSecondsBeforGetNowAppears()
        {
            return config.freeGiftSecondsBeforGetNowAppears;
        }

        public ulong GetShopFreeCoinsMultiplier()
        {
            return (ulong)config.shopFreeCoinsMultiplier;
        }

        public int GetFreeCoinsAdUnlockTier()
        {
            return config.freeCoinsAdUnlockTier;
        }

        public int GetUpgradeOfferTiersAdvance()
        {
            return config.upgradeOfferTiersAdvance;
        }

        public int GetShopOnBuyUpgradeOfferRange()
        {
            return config.shopOnBuyUpgradeOfferRange;
        }

        public int GetShopOnBuyUpgradeOfferAutoInterval()
        {
            return config.shopOnBuyUpgradeOfferAutoInterval;
        }

        public int GetHappyHourTime()
        {
            return config.happyHourTime;
        }

        /// <summary>
        /// Maps elapsed time to a multiplier slot, each slot lasting happyHourTime. With
        /// happyHourTime 60, time 150 gives ceil(2.5) = 3, minus 1, so slot 2. Time 0 gives slot
        /// -1, which is clamped to 0, and times past the last slot stay on the last multiplier.
        /// </summary>
        public float GetHappyHourMultiplierForTime(float time)
        {
            int offerTime = GetInstance().GetHappyHourTime();
            int idx = Mathf.CeilToInt(time / offerTime);
            idx--;
            idx = Mathf.Clamp(idx, 0, GetHappyHourMaxAds()-1);

            return config.happyHourMultipliers[idx];
        }

        /// <summary>
        /// Uses the same clamp as above, so any index outside the multiplier list falls to its
        /// first or last entry.
        /// </summary>
        public float GetHappyHourMultiplier(int idx)
        {
            idx = Mathf.Clamp(idx, 0, GetHappyHourMaxAds() - 1);
            return config.happyHourMultipliers[idx];
        }

        /// <summary>
        /// This length is the clamp limit used above, so the list needs at least one entry.
        /// </summary>
        public int GetHappyHourMaxAds()
        {
            return config.happyHourMultipliers.Length;
        }

        public int GetHardCurrencySushiUpgradeCost()
        {
            return config.hardCurrencyItemUpgradeCost;
        }

        public int GetHardCurrencyPassiveMoneyUpgradeCost()
        {
            return config.hardCurrencyPassiveMoneyUpgradeCost;
        }

        public int GetHardCurrencyUfoOfferCost()
        {
            return config.hardCurrencyUfoOfferCost;
        }

        public int GetMaxBoxesLevelShopUpgrade()
        {
            return config.maxBoxesLevelShopUpgrade;
        }
        
        public float GetWelcomeBackHardCurrencyMultiplier()
        {
            return config.hardCurrencyMulitipler;
        }

        public float GetWelcomeBackAdMultiplier()
        {
            return config.adMulitipler;
        }

        public float GetUfoIncomeMultiplier()
        {
            return config.ufoIncomeMultiplier;
        }

        public int GetUfoIncomeMultiplierTime()
        {
            return config.ufoIncomeMultiplierTime;
        }

        public float GetSecondsBetweenAppearancesOfUfos()
        {
            return config.secondsBetweenAppearancesOfUfos;
        }

        public float GetSecondsBetweenAppearancesOfBagOfCoins()
        {
            return config.secondsBetweenAppearancesOfCoinBags;
        }

        public int GetUfoGoldenBoxesNumber()
        {
            return config.ufoGoldenBoxesNumber;
        }

        public int GetUfoGoldenBoxesTiersLessThanHighest()
        {
            return config.ufoGoldenBoxesTiersLessThanHighest;
        }

        /// <summary>
        /// Like the gift-box bounds, the mystery-box bounds index the tier table with the given
        /// tier directly.
        /// </summary>
        public int GetMinSushiTierFromMysteryBoxes(int currentMaxItemTier)
        {
            return config.itemTiers[currentMaxItemTier].minMysterybox;
        }

        public int GetMaxItemTierFromMysteryBoxes(int currentMaxItemTier)
        {
            return config.itemTiers[currentMaxItemTier].maxMysterybox;
        }

        public int GetMysteryBoxesUnlockTier()
        {
            return unlocks.mysteryBox.unlockTier;
        }

        /// <summary>
        /// Returns the shop entry's tutorialLevel, not its unlockTier, even though the method name
        /// says tier.
        /// </summary>
        public int GetShopTutorialUnlockTier()
        {
            return unlocks.shop.tutorialLevel;
        }

        public int GetEnemiesUnlockTier()
        {
            return unlocks.enemies.unlockTier;
        }
    }
}
