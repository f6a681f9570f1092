/*
 * Drives a timed rain mood. One countdown runs to the next rain spell and another to its end, and
 * a coroutine polls both once a second to switch the gradient image, the rain particles and the
 * backgrounds config's special theme on or off. The gradient's enabled flag records whether rain
 * is showing. Boss fight events can also start rain; while that rain is flagged the polling loop
 * stands aside, and the rain ends five seconds after the fight.
 */
using System.Collections;
using HUF.Utils.Configs.API;
using UnityEngine;
using UnityEngine.UI;

namespace TankMerger
{
	public class MoodManager : MonoBehaviour
	{
		/// <summary> This image displays backgrounds </summary>
        [SerializeField] private Image gradient;
		[SerializeField] private GameObject rainParticleSystem;

		[SerializeField] private CountdownTimer rainOccurenceTimer;
		[SerializeField] private CountdownTimer rainDurationTimer;

		[SerializeField] private SuperSushiMergeGameplayConfig gameplayConfig;

		private BackgroundsConfig backgroundsConfig;
		private readonly WaitForSeconds controlPeriod = new WaitForSeconds(1);
		private readonly WaitForSeconds rainAfterBossFightDelay = new WaitForSeconds(5);
		private readonly string rainThemeName = "Rain";

		// Dynamic flags
		// It's a bit spagetti, but it's better for performance because we don't populate this code all over the Update method of the GameController
		private bool rainDuringBossFight;
		private int bossFightCounter;

		private void Awake()
		{
			// Removes the whole object when moods are turned off in the gameplay config.
			if (!this.gameplayConfig.moodsEnabled)
			{
				Destroy(this.gameObject);
			}
		}

		private void Start()
		{
			this.backgroundsConfig = HConfigs.GetConfig<BackgroundsConfig>();

			// Check, if theme is set
			if (this.rainOccurenceTimer.GetSecondsLeft() == 0)
			{
				// Both timers at zero means nothing is pending, so a new wait is drawn. A nonzero
				// duration means rain was running, so it is shown again and given a freshly drawn
				// duration.
				if (this.rainDurationTimer.GetSecondsLeft() == 0) // Also not set up? Schedule next theme
				{
					ScheduleNextRainTheme();
				}
				else // important - if there's an ongoing "special theme", display it
				{
					TriggerRainTheme();
					ScheduleRainThemeEnd();
				}
			}

			RegisterCallbacks();
			StartCoroutine(this.ControlTimers());
		}

		private void RegisterCallbacks()
		{
			BossManager.OnBossFightStarted += TriggerRainThemeDuringBossFight;
			BossManager.OnBossFightFinished += EndRainThemeAfterBossFight;
		}

		private void OnDestroy()
		{
			// Unsubscribes from the static boss events so they stop calling into this destroyed
			// component.
			BossManager.OnBossFightStarted -= TriggerRainThemeDuringBossFight;
			BossManager.OnBossFightFinished -= EndRainThemeAfterBossFight;
		}

		private void TriggerRainThemeDuringBossFight()
		{
			this.bossFightCounter++;
			// Rain comes on every Nth fight; with triggerEachXBossFight of 3, fights 3 and 6 bring
			// rain.
			if (this.bossFightCounter % this.GetRainTheme().triggerEachXBossFight == 0)
			{
				this.rainDuringBossFight = true;
				this.TriggerRainTheme();
			}
		}
		
		private void EndRainThemeAfterBossFight()
		{
			StartCoroutine(FinishRainingAfterBossFightAfterDelay());
		}

		private IEnumerator FinishRainingAfterBossFightAfterDelay()
		{
			yield return rainAfterBossFightDelay;
			// A fight that did not start rain leaves the regular timers in charge.
			if (!this.rainDuringBossFight)
				yield break;
			DisableRainTheme();
			ScheduleNextRainTheme();
			this.rainDuringBossFight = false;
		}

		private void ScheduleNextRainTheme()
		{
			BackgroundsConfig.SpecialTheme rainTheme = this.GetRainTheme();
			// The float draw is cast to int, which truncates, so 87.9 becomes 87 seconds.
			this.rainOccurenceTimer.SetSecondsLeft((int) Random.Range(rainTheme.occurenceTimeRange.x, rainTheme.occurenceTimeRange.y));
		}

		private void ScheduleRainThemeEnd()
		{
			BackgroundsConfig.SpecialTheme rainTheme = this.GetRainTheme();
			this.rainDurationTimer.SetSecondsLeft((int) Random.Range(rainTheme.durationTimeRange.x, rainTheme.durationTimeRange.y));
		}

		private IEnumerator ControlTimers()
		{
			while (true)
			{
				yield return controlPeriod;
				
				if (this.rainDuringBossFight)
					continue;

				// If theme occurence time is reached
				if (this.rainOccurenceTimer.GetSecondsLeft() == 0 && !this.gradient.enabled)
				{
					// A disabled gradient with the occurrence timer spent starts rain; the else
					// branch ends rain once its duration runs out.
					TriggerRainTheme();
					ScheduleRainThemeEnd();
				}
				// If theme duration elapsed
				else if (this.gradient.enabled && this.rainDurationTimer.GetSecondsLeft() == 0)
				{
					DisableRainTheme();
					ScheduleNextRainTheme();
				}
			}
		}

		private void TriggerRainTheme()
		{
			this.gradient.enabled = true;
			this.rainParticleSystem.SetActive(true);
			this.backgroundsConfig.SetSpecialTheme(this.rainThemeName);
		}

		private void DisableRainTheme()
		{
			this.gradient.enabled = false;
			this.rainParticleSystem.SetActive(false);
			this.backgroundsConfig.EndSpecialTheme();
		}

		private BackgroundsConfig.SpecialTheme GetRainTheme()
		{
			foreach (BackgroundsConfig.SpecialTheme tempSpecialTheme in this.backgroundsConfig.specialThemes)
			{
				if (tempSpecialTheme.name == this.rainThemeName)
				{
					return tempSpecialTheme;
				}
			}

			// Null when no special theme is named Rain.
			return null;
		}
	}
}
