/*
 * Keeps the level of each base building, shows each building's sprite for its level, and plays an
 * upgrade animation that slides and zooms the base map onto the upgraded building. Levels arrive
 * through SetBuildingsLevels. RefreshView redraws them on start, on enable, when the view is shown
 * and whenever a save is loaded. LevelUpBuilding raises a level, saves, and arms a slide timer.
 * Update then moves the map toward that building each frame, and when the timer runs out it plays
 * a flash and redraws the sprites.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using HUF.Utils.Classes;
using HUF.Utils.Configs.API;

namespace TankMerger
{
	public class BaseManager : MonoBehaviour
	{
		private const float MIN_CAMERA_DISTANCE_TO_ANIMATE_ZOOM = 0.1f;
		private const float UPGRADE_ANIM_MAP_ZOOM = 2.5f;

		private static BaseManager instance;

		public BaseConfig config;
		public BaseImagesConfig imagesConfig;

		public GameObject baseViewRoot;
		public Transform baseMap;
		public BuildingImage[] buildingsImages;
		/// <summary>
		/// Display names in the same order as BuildingType, so a BuildingType cast to int indexes
		/// its name.
		/// </summary>
		public static readonly string[] BUILDING_NAMES = { "BASE", "FACTORY", "TECH LAB", "BARRACKS", "RADIO STATION", "SUPPORT STATION" };

		public GameObject buttonShowBase;
		public GameObject buttonOpenBaseShop;

		/// <summary>
		/// Indexed by BuildingType cast to int. It stays null until SetBuildingsLevels runs, and
		/// RefreshView draws nothing until then.
		/// </summary>
		private int[] buildingsLevels;

		private float mapSlideTimer = 0;
		private Vector3 mapSlideStartPosition = Vector3.zero;
		private Transform zoomedBuilding;

		private const float ZOOM_TWEEN_TIME = 1.0f;

		public static BaseManager GetInstance()
		{
			return instance;
		}

		[Serializable]
		public enum BuildingType
		{
			Base,
			Factory,
			Lab,
			Barracks,
			RadioStation,
			SupportStation,
			End
		}

		[Serializable]
		public class BuildingImage
		{
			public Image image;
			public Transform center;
		}

		private void Awake()
		{
			instance = this;
		}

		private void Start()
		{
			config = HUF.Utils.Configs.API.HConfigs.GetConfig<BaseConfig>();

			SaveManager.OnSaveLoaded += RefreshView;
			RefreshView();
		}

		private void OnEnable()
		{
			RefreshView();
		}

		private void OnDestroy()
		{
			SaveManager.OnSaveLoaded -= RefreshView;
		}

		private void Update()
		{
			buttonShowBase.SetActive(true);
			// The shop button is hidden while the upgrade slide timer is still running.
			buttonOpenBaseShop.SetActive(!IsUpgradeAnimationRunning());

			if (mapSlideTimer > 0 && zoomedBuilding != null)
			{
				mapSlideTimer -= Time.deltaTime;

				// The flash and sprite refresh happen once, on the frame the timer crosses zero.
				// The lerp below still runs that frame with t equal to 1, so the map ends exactly
				// on its target.
				if (mapSlideTimer < 0)
				{
					mapSlideTimer = 0;
					ParticlesManager.GetInstance().PlayFlashParticle(zoomedBuilding.position);
					RefreshView();
				}

				Vector3 startPos = mapSlideStartPosition;
				// The target is recomputed every frame because the scale tween started alongside
				// it keeps moving the building.
				Vector3 targetPos = baseMap.position - GetBuildingDistanceFromScreenCenter(zoomedBuilding);
				float t = (1 - mapSlideTimer) / ZOOM_TWEEN_TIME;
				// Smoothstep easing: with the timer at 0.75, t is 0.25 and eases to 0.15625, while
				// at 0.5 it stays 0.5.
				t = t * t * (3 - 2 * t);
				baseMap.position = Vector3.Lerp(startPos, targetPos, t);
			}
		}

		public void ShowBaseView()
		{
			RefreshView();
			baseViewRoot.SetActive(true);
		}

		public void HideBaseView()
		{
			baseViewRoot.SetActive(false);
		}

		public bool IsBaseVisible()
		{
			return gameObject.activeSelf && baseViewRoot.activeSelf;
		}

		public BaseConfig GetConfig()
		{
			return config;
		}

		public BaseImagesConfig GetImagesConfig()
		{
			return imagesConfig;
		}

		public int GetBuildingLevel(BuildingType type)
		{
			return buildingsLevels[(int)type];
		}

		public bool LevelUpBuilding(BuildingType type)
		{
			var maxLevel = config.GetMaxLevelOfBuilding(type);
			// A building already at its max level is left unchanged and the call returns false.
			if (buildingsLevels[(int)type] < maxLevel)
			{
				buildingsLevels[(int)type]++;
				SaveManager.SaveGame();

				zoomedBuilding = buildingsImages[(int)type].center;
				// A full one-second slide plays if the building is farther from the screen center
				// than a tenth of the screen width (108 on a 1080-wide screen), or if the map
				// scale differs from 2.5 by more than 0.1. Otherwise a 0.01 timer fires the flash
				// and refresh on the next frame.
				bool wouldZoomInBecauseMovingTooFar = GetBuildingDistanceFromScreenCenter(zoomedBuilding).magnitude > Screen.width * MIN_CAMERA_DISTANCE_TO_ANIMATE_ZOOM;
				bool wouldZoomInBecauseOfScaleMultiplier = Mathf.Abs(baseMap.transform.localScale.x - UPGRADE_ANIM_MAP_ZOOM) > MIN_CAMERA_DISTANCE_TO_ANIMATE_ZOOM;
				mapSlideTimer = (wouldZoomInBecauseMovingTooFar || wouldZoomInBecauseOfScaleMultiplier) ? ZOOM_TWEEN_TIME : 0.01f;
				mapSlideStartPosition = baseMap.transform.position;

				if (wouldZoomInBecauseOfScaleMultiplier)
				{
					TweenManager.GetInstance().AddTween(baseMap,
														Tween.Type.Scale,
														baseMap.transform.localScale, Vector3.one * UPGRADE_ANIM_MAP_ZOOM,
														ZOOM_TWEEN_TIME,
														Tween.InterpolationType.Smooth,
														Tween.RepeatMode.Once);
				}

				return true;
			}
			return false;
		}

		public bool IsUpgradeAnimationRunning()
		{
			return mapSlideTimer > 0;
		}

		private void RefreshView()
		{
			if (buildingsLevels == null)
			{
				return;
			}

			for (int building = 0; building < (int)BuildingType.End; building++)
			{
				buildingsImages[building].image.sprite = imagesConfig.GetImageForLevel((BuildingType)building, buildingsLevels[building]);
			}
		}

		private Vector3 GetBuildingDistanceFromScreenCenter(Transform buldingTransform)
		{
			// Compares the transform position directly with pixel coordinates, so building
			// positions are treated as screen units.
			Vector3 screenCenter = new Vector3(Screen.width / 2, Screen.height / 2, 0);
			return buldingTransform.position - screenCenter;
		}

		public void OnClickOpenShop()
		{
			PopupsManager.GetInstance().ShowPopup(PopupsManager.Type.PopupBaseShop);
		}

		public int GetSlotsAvailable()
		{
			// The slot count depends only on the Base building's level at index 0.
			int baseLevel = buildingsLevels[0];
			int slots = EconomyManager.GetInstance().GetSlotsAvailableForLevel(baseLevel);
			return slots;
		}

		public int GetMinTankTier()
		{
			int labLevel = buildingsLevels[1];
			int minTier = 0;
			return minTier;
		}

		public int GetTapsNeededForGenerationNum()
		{
			int barracksLevel = buildingsLevels[2];
			int taps = GameController.GetInstance().GetGameplayConfig().tapsToGenerateBox;
			return taps;
		}

		public int GetMaxShopTier()
		{
			int radioStationLevel = buildingsLevels[(int)BuildingType.RadioStation];
			int perk = EconomyManager.GetInstance().GetMaxShopTier(radioStationLevel);
			return perk;
		}

		public float GetUFOAppearanceTimeMultiplier()
		{
			int supportStationLevel = buildingsLevels[4];
			float perk = 1.0f;
			return perk;
		}

		public float GetDamageMultiplier()
		{
			int supportStationLevel = buildingsLevels[5];
			float perk = 1.0f;
			return perk;
		}

		public int[] GetBuildingsLevels()
		{
			return buildingsLevels;
		}

		public void SetBuildingsLevels(int[] newLevels)
		{
			// Stores the given array itself, so GetBuildingsLevels and later level-ups share and
			// change the caller's array.
			buildingsLevels = newLevels;
		}
	}
}
