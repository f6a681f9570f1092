/*
 * Drives one boss sprite on the board. It tweens the boss in from a hidden spot, flashes it when
 * hit, and tweens it out either as a plain retreat or as a defeat with repeated explosions.
 * SetActivated starts these transitions, and the tween-finished callbacks clear the tween fields
 * that the IsAnimating queries read. A defeat pays the current boss reward in two halves through
 * SpawnFloatingCoins, once partway through the exit and once when it finishes.
 */
using UnityEngine;
using TankMerger;
using UnityEngine.UI;

namespace TankMerger
{
	public class BossController : MonoBehaviour
	{
		public Transform positionActive;
		public Transform positionHiddenRetreating;
		public Transform positionHiddenDefeated;

		public Transform[] explosionsPositions;

		public Transform mainCannonPosition;

		public Image mainSprite;

		private Tween tweenAppearance;
		private Tween tweenRetreat;

		/// <summary>
		/// Seconds until the next random explosion during the defeat exit.
		/// </summary>
		private float explosionTimer = 0;
		/// <summary>
		/// Set when a defeat exit starts and cleared when the exit tween finishes; it separates a
		/// defeat from a plain retreat.
		/// </summary>
		private bool defeated = false;

		private void Update()
		{
			if (IsAnimatingDefeat())
			{
				explosionTimer -= Time.deltaTime;
				if (explosionTimer <= 0.0f)
				{
					// Explosions come every 0.1 to 0.5 seconds while the defeat exit runs.
					explosionTimer = Random.Range(0.1f, 0.5f);
					SpawnExplosion();
					AnimateDamage();
				}
			}

			float flashAmount = mainSprite.material.GetFloat("_FlashAmount");
			// The hit flash fades at 5 units per second, so a 0.5 flash clears in 0.1 seconds.
			// During a defeat the full black flash is left in place.
			if(flashAmount > 0 && !IsAnimatingDefeat())
			{
				flashAmount = Mathf.MoveTowards(flashAmount, 0, Time.deltaTime * 5.0f);
				mainSprite.material.SetFloat("_FlashAmount", flashAmount);
			}
		}

		public void SetActivated(bool value, float tweenTime, bool animateDefeat)
		{
			// Calls that match the current active state, or that arrive while an exit is running,
			// do nothing.
			if (value == gameObject.activeSelf || IsAnimatingRetreat())
			{
				return;
			}

			var interpolation = Tween.InterpolationType.Smooth;
			// Removes any running tweens on the boss first, so old position or scale tweens cannot
			// fight the new ones.
			TweenManager.GetInstance().RemoveTweensFromTransform(transform, false);

			// The appearance starts from the same hidden spot that the matching exit ends at.
			var disappearedPos = animateDefeat ? positionHiddenDefeated.position : positionHiddenRetreating.position;
			var ENLARGED_SCALE = Vector3.one * 1.3f;
			var ORIGINAL_SCALE = Vector3.one;

			if (value)
			{
				mainSprite.material.SetColor("_FlashColor", Color.white);
				mainSprite.material.SetFloat("_FlashAmount", 0.0f);

				tweenAppearance = TweenManager.GetInstance().AddTween(transform,
																	   Tween.Type.Position,
																	   disappearedPos, positionActive.position,
																	   tweenTime,
																	   interpolation,
																	   Tween.RepeatMode.Once,
																	   0.0f,
																	   OnAppearanceTweenFinished);

				// The boss shrinks from 1.3 to normal scale while moving in, and the game world
				// shakes for the same duration.
				TweenManager.GetInstance().AddTween(transform,
													Tween.Type.Scale,
													ENLARGED_SCALE, ORIGINAL_SCALE,
													tweenTime,
													interpolation,
													Tween.RepeatMode.Once);

				gameObject.SetActive(value);
				GameController.GetInstance().ShakeGameWorld(30, tweenTime, true);
			}
			else
			{
				tweenRetreat = TweenManager.GetInstance().AddTween(transform,
															Tween.Type.Position,
															transform.position, disappearedPos,
															tweenTime,
															interpolation,
															Tween.RepeatMode.Once,
															0.0f,
															OnDisappearanceTweenFinished);

				TweenManager.GetInstance().AddTween(transform,
													Tween.Type.Scale,
													ORIGINAL_SCALE, ENLARGED_SCALE,
													tweenTime,
													interpolation,
													Tween.RepeatMode.Once);

				if (animateDefeat)
				{
					AnimateDefeat(tweenTime);
				}
			}
		}

		public void AnimateDamage()
		{
			if (IsAnimatingDefeat())
			{
				return;
			}

			mainSprite.material.SetFloat("_FlashAmount", 0.5f);

			// One hit in five (integer range 0 to 4) also spawns an explosion and shakes the boss.
			if (Random.Range(0, 5) == 0)
			{
				SpawnExplosion();
				ShakeManager.Shake(transform, 20, 0.25f, true, true);
			}
		}

		private void SpawnExplosion()
		{
			var pos = GetRandomExplosionPos();
			ParticlesManager.GetInstance().PlayExplosionParticle(pos);
		}

		private void AnimateDefeat(float animTime)
		{
			GameController.GetInstance().FlashScreen();

			mainSprite.material.SetColor("_FlashColor", Color.black);
			mainSprite.material.SetFloat("_FlashAmount", 1.0f);

			GameController.GetInstance().ShakeGameWorld(50, animTime, true);
			ShakeManager.Shake(transform, 30, animTime, false, true);

			defeated = true;

			// Pays the first half of the reward at 60% of the exit, which is 3.3 seconds for the
			// 5.5 second win exit. OnDisappearanceTweenFinished pays the second half.
			Invoke("SpawnFloatingCoins", animTime * 0.6f);
		}

		public bool IsAnimatingAppearance()
		{
			// True from the start of the appearance tween until its finish callback clears it.
			return tweenAppearance != null;
		}

		public bool IsAnimatingDefeat()
		{
			return IsAnimatingRetreat() && defeated;
		}

		public bool IsAnimatingRetreat()
		{
			return tweenRetreat != null && !tweenRetreat.IsFinished();
		}

		public bool IsAnimatingOnScene()
		{
			return IsAnimatingAppearance() || IsAnimatingDefeat() || IsAnimatingRetreat();
		}

		private void OnAppearanceTweenFinished(Tween tween)
		{
			tweenAppearance = null;
		}

		/// <summary>
		/// Hides the boss and, after a defeat, spawns coins again to pay the second half of the
		/// reward. Resetting defeated afterwards ends IsAnimatingDefeat.
		/// </summary>
		private void OnDisappearanceTweenFinished(Tween tween)
		{
			gameObject.SetActive(false);
			tweenRetreat = null;

			if (defeated)
			{
				SpawnFloatingCoins();
			}
			defeated = false;
		}

		private Vector3 GetRandomExplosionPos()
		{
			// The integer range excludes its upper bound, so any index of a non-empty array can be
			// picked.
			var i = Random.Range(0, explosionsPositions.Length);
			return explosionsPositions[i].position;
		}

		private void SpawnFloatingCoins()
		{
			GameController.GetInstance().FlashScreen();
			GameController.GetInstance().ShakeGameWorld(100, 1.0f, true);

			BossManager.GetInstance().PlayExplosionParticles();

			for (int i = 0; i <  5; i++)
			{
				SpawnExplosion();
			}

			for (int i = 0; i <  20; i++)
			{
				ParticlesManager.GetInstance().SpawnBouncyCoin(GetRandomExplosionPos());
			}

			// Adds half the boss reward per call; the scheduled call and the finish callback
			// together pay the full reward.
			BossManager.GetInstance().AddRewardMoneyForCurrentBoss(0.5f);
		}
	}
}
