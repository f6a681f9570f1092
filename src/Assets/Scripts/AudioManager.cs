/*
 * Plays the game's music and sound effects from AudioSource objects assigned in the inspector, and
 * cross-fades the background music when BossManager's boss-fight events fire. One instance
 * registers itself in Awake and is reached through GetInstance. GetSound maps each Sfx value to a
 * source, and PlaySound plays it unless the manager is paused. Boss-hit sounds, merge sounds and
 * boss-fight tracks each rotate through a fixed cycle kept in a field, so repeated events sound
 * different. Music changes go through SwitchBackgroundMusic, which cancels any switch still
 * running and starts a coroutine that, after an optional delay, fades the current track out and
 * the new one in.
 */
using System.Collections;
using System.Collections.Generic;
using TankMerger.Audio;
using UnityEngine;

namespace TankMerger
{
    /// <summary>
    /// Must sit on a GameObject whose children hold the AudioSources, because Awake gathers them
    /// with GetComponentsInChildren so that SetPause can reach them.
    /// </summary>
    public class AudioManager : MonoBehaviour
    {
        /// <summary>
        /// Every member has a case in GetSound. A member added without a case makes GetSound return
        /// null, and PlaySound then skips it without any sound.
        /// </summary>
        public enum Sfx { ItemBoxAppears, ArmyShooting, SushiGiftAppears, SushiGiftReward, ItemBoxOpened, SushiPurchase, SushiMerge01, SushiMerge02, SushiNewUnlock, SushiMoveToBelt, SushiPopup, 
            SushiMergerGreeting, SushiInvalid, SushiUfoAppears, SushiCollectPurse, SushiSwap, SushiCoinsReward, ItemCoinAppears, CollectUfo, BossDestroyed, BossHit01, BossHit02, BossHit03,
            BossHitHard01, BossHitHard02, BossHitHard03, BossHitExtremelyHard01, BossHitExtremelyHard02, BossHitExtremelyHard03, BossHitExtremelyHard04 }

        /// <summary>
        /// Order matters only through GetNextBossFightMusic, which cycles 01, 02, 03 and back. The
        /// cursor field starts at BossFight01 because that is the enum's default value.
        /// </summary>
        public enum Music { BossFight01, BossFight02, BossFight03 }
        
        /// <summary>
        /// Only the sources that SetPause(true) actually paused. SetPause(false) replays exactly
        /// these, so sources that were idle stay silent.
        /// </summary>
        private List<AudioSource> pausedAudios = new List<AudioSource>();

        /// <summary>
        /// Cursor of the two-step merge-sound alternation handed out by GetNextMergeSound.
        /// </summary>
        private Sfx nextMergeSound = Sfx.SushiMerge01;
        /// <summary>
        /// Cursors for the three boss-hit cycles. Each Get...Sound method returns the current value
        /// and advances it, wrapping back to 01 after the last variant.
        /// </summary>
        private Sfx nextBossHitSound = Sfx.BossHit01;
        private Sfx nextBossHitHardSound = Sfx.BossHitHard01;
        private Sfx nextBossHitExtremelyHardSound = Sfx.BossHitExtremelyHard01;
        
        private const int STREAM_MUSIC = 3;

        /// <summary>
        /// Set by the first AudioManager to wake; any later copy destroys itself.
        /// </summary>
        private static AudioManager instance;

        /// <summary>
        /// Main theme: it is the starting background track and the one restored after every boss
        /// fight ends, whether the fight is won, lost or cancelled.
        /// </summary>
        public AudioSource music;
        public AudioSource musicOfBossFight01;
        public AudioSource musicOfBossFight02;
        public AudioSource musicOfBossFight03;
        public AudioSource sfxArmyShooting;
        public AudioSource sfxItemBoxAppears;
        public AudioSource sfxSushiGiftAppears;
        public AudioSource sfxSushiGiftReward;
        public AudioSource sfxItemBoxOpened;
        public AudioSource sfxSushiPurchase;
        public AudioSource sfxSushiMerge01;
        public AudioSource sfxSushiMerge02;
        public AudioSource sfxSushiNewUnlock;
        public AudioSource sfxSushiMoveToBelt;
        public AudioSource sfxSushiPopup;
        public AudioSource sfxSushiMergerGreeting;
        public AudioSource sfxSushiInvalid;
        public AudioSource sfxSushiUfoAppears;
        public AudioSource sfxSushiCollectPurse;
        public AudioSource sfxSushiSwap;
        public AudioSource sfxSushiCoinsReward;
        public AudioSource sfxItemCoinAppears;
        public AudioSource sfxCollectUfo;
        public AudioSource sfxBossDestroyed;
        public AudioSource sfxBossHit01;
        public AudioSource sfxBossHit02;
        public AudioSource sfxBossHit03;
        public AudioSource sfxBossHitHard01;
        public AudioSource sfxBossHitHard02;
        public AudioSource sfxBossHitHard03;
        public AudioSource sfxBossHitExtremelyHard01;
        public AudioSource sfxBossHitExtremelyHard02;
        public AudioSource sfxBossHitExtremelyHard03;
        public AudioSource sfxBossHitExtremelyHard04;
        
        [SerializeField] private Audio.AudioSettings audioSettings;

        /// <summary>
        /// Durations in seconds. Each fade-in value also acts as a start delay, because
        /// SwitchingBackgroundMusicCoroutine passes the fade-in duration to FadeIn as its delay as
        /// well.
        /// </summary>
        [SerializeField] private float mainThemeFadeInDuration = .5f;
        [SerializeField] private float mainThemeFadeInDurationAfterLostBossFight = 3f;
        [SerializeField] private float mainThemeFadeInDurationAfterWonBossFight = 5f;
        [SerializeField] private float mainThemeFadeOutDuration = .5f;
        
        [SerializeField] private float bossFightMusicFadeInDuration = .5f;
        [SerializeField] private float bossFightMusicFadeOutOnWonDuration = 5;
        [SerializeField] private float bossFightMusicFadeOutOnLossDuration = 2;
        [SerializeField] private float bossFightMusicFadeOutOnEscape = .5f;
        
        /// <summary>
        /// Wait before any music fade starts after a won fight. During this wait the BossDestroyed
        /// sound plays over the boss track, which keeps running.
        /// </summary>
        [SerializeField] private float afterBossDestroyedSwitchingBackgroundMusicDelay = 3f;

        /// <summary>
        /// Bounds of the random pitch for extremely hard hits. With the defaults, each such hit
        /// plays up to 3% lower or 3% higher than normal.
        /// </summary>
        [SerializeField] private float minBossHitExtremelyHardPitch = .97f;
        [SerializeField] private float maxBossHitExtremelyHardPitch = 1.03f;

        /// <summary>
        /// Taken once in Awake, so a source added as a child later is not paused by SetPause.
        /// </summary>
        private AudioSource[] allAudios;

        private bool paused;

        /// <summary>
        /// The track treated as current. It is replaced as soon as the fades start, not when they
        /// finish.
        /// </summary>
        private AudioSource backgroundMusic;

        private Music nextBossFightMusic;

        /// <summary>
        /// Handles to the running coroutines and to the source being faded out, kept so
        /// StopOngoingBackgroundMusicSwitching can cancel a switch in progress. They are not
        /// cleared when a coroutine finishes.
        /// </summary>
        private IEnumerator currentFadeOut;
        private IEnumerator currentFadeIn;
        private AudioSource currentFadeOutMusic;
        private IEnumerator currentSwitching;

        void Awake()
        {
            // A second manager removes its own GameObject and returns before subscribing, so only
            // the first instance reacts to boss events.
            if (instance != null)
            {
                Destroy(gameObject);
                Debug.Log("Destroying duplicate audio manager");
                return;
            }
            
            instance = this;
            
            allAudios = GetComponentsInChildren<AudioSource>();

            backgroundMusic = music;

            // These handlers are the only callers of SwitchBackgroundMusic, so only boss-fight
            // events change the background track.
            BossManager.OnBossFightStarted += OnBossFightStarted;
            BossManager.OnBossFightCancelled += OnBossFightCancelled;
            BossManager.OnBossFightWon += OnBossFightWon;
            BossManager.OnBossFightLost += OnBossFightLost;
            BossManager.OnBossHit += OnBossHit;
            BossManager.OnBossHitHard += OnBossHitHard;
            BossManager.OnBossHitExtremelyHard += OnBossHitExtremelyHard;
        }

        private void OnBossHit()
        {
            PlaySound(GetNextBossHitSound());
        }

        /// <summary>
        /// Returns the current regular-hit variant and advances the cursor: three calls give
        /// BossHit01, BossHit02 and BossHit03, and the fourth gives BossHit01 again. The initial
        /// value of result is used only if the cursor matches none of the cases.
        /// </summary>
        private Sfx GetNextBossHitSound()
        {
            Sfx result = Sfx.BossHit01;
            switch (nextBossHitSound)
            {
                case Sfx.BossHit01:
                    nextBossHitSound = Sfx.BossHit02;
                    result = Sfx.BossHit01;
                    break;
                case Sfx.BossHit02:
                    nextBossHitSound = Sfx.BossHit03;
                    result = Sfx.BossHit02;
                    break;
                case Sfx.BossHit03:
                    nextBossHitSound = Sfx.BossHit01;
                    result = Sfx.BossHit03;
                    break;
            }

            return result;
        }

        private void OnBossHitHard()
        {
            PlaySound(GetNextBossHitHardSound());
        }    
        
        /// <summary>
        /// Same rotation as GetNextBossHitSound, over the three hard-hit variants.
        /// </summary>
        private Sfx GetNextBossHitHardSound()
        {
            Sfx result = Sfx.BossHitHard01;
            switch (nextBossHitHardSound)
            {
                case Sfx.BossHitHard01:
                    nextBossHitHardSound = Sfx.BossHitHard02;
                    result = Sfx.BossHitHard01;
                    break;
                case Sfx.BossHitHard02:
                    nextBossHitHardSound = Sfx.BossHitHard03;
                    result = Sfx.BossHitHard02;
                    break;
                case Sfx.BossHitHard03:
                    nextBossHitHardSound = Sfx.BossHitHard01;
                    result = Sfx.BossHitHard03;
                    break;
            }

            return result;
        }    
        
        /// <summary>
        /// Extremely hard hits get a random pitch on top of the four-step variant rotation.
        /// </summary>
        private void OnBossHitExtremelyHard()
        {
            PlaySound(GetNextBossHitExtremelyHardSound(), GetBossHitExtremelyHardPitch());
        }

        /// <summary>
        /// Uses the float overload, so any pitch between the two bounds can occur, for example
        /// 1.012 with the defaults.
        /// </summary>
        private float GetBossHitExtremelyHardPitch()
        {
            return Random.RandomRange(minBossHitExtremelyHardPitch, maxBossHitExtremelyHardPitch);
        }
        
        /// <summary>
        /// Four-step rotation: 01, 02, 03, 04, then back to 01.
        /// </summary>
        private Sfx GetNextBossHitExtremelyHardSound()
        {
            Sfx result = Sfx.BossHitExtremelyHard01;
            switch (nextBossHitExtremelyHardSound)
            {
                case Sfx.BossHitExtremelyHard01:
                    nextBossHitExtremelyHardSound = Sfx.BossHitExtremelyHard02;
                    result = Sfx.BossHitExtremelyHard01;
                    break;
                case Sfx.BossHitExtremelyHard02:
                    nextBossHitExtremelyHardSound = Sfx.BossHitExtremelyHard03;
                    result = Sfx.BossHitExtremelyHard02;
                    break;
                case Sfx.BossHitExtremelyHard03:
                    nextBossHitExtremelyHardSound = Sfx.BossHitExtremelyHard04;
                    result = Sfx.BossHitExtremelyHard03;
                    break;
                case Sfx.BossHitExtremelyHard04:
                    nextBossHitExtremelyHardSound = Sfx.BossHitExtremelyHard01;
                    result = Sfx.BossHitExtremelyHard04;
                    break;
            }

            return result;
        }

        /// <summary>
        /// With the defaults, the boss track fades out over 0.5 s. At the same time the main theme
        /// waits 0.5 s and then fades in over 0.5 s.
        /// </summary>
        private void OnBossFightCancelled()
        {
            SwitchBackgroundMusic(music, mainThemeFadeInDuration, bossFightMusicFadeOutOnEscape, 0f);
        }

        /// <summary>
        /// With the defaults, the boss track fades out over 2 s. The main theme waits 3 s and then
        /// fades in over 3 s, both timings counted from the loss.
        /// </summary>
        private void OnBossFightLost()
        {
            SwitchBackgroundMusic(music, mainThemeFadeInDurationAfterLostBossFight, bossFightMusicFadeOutOnLossDuration, 0f);
        }

        /// <summary>
        /// The destroyed sound plays at once. With the defaults, the switch then waits 3 s and the
        /// boss track fades out over 5 s. The main theme waits a further 5 s before fading in over
        /// 5 s, so it starts 8 s after the win.
        /// </summary>
        private void OnBossFightWon()
        {
            PlaySound(Sfx.BossDestroyed);
            SwitchBackgroundMusic(music, mainThemeFadeInDurationAfterWonBossFight, bossFightMusicFadeOutOnWonDuration, 
                afterBossDestroyedSwitchingBackgroundMusicDelay);
        }

        /// <summary>
        /// Cancels any earlier switch first, so its fades do not keep changing volumes alongside
        /// the new ones. The new coroutine is stored so that a later call can cancel it in turn.
        /// </summary>
        private void SwitchBackgroundMusic(AudioSource newBackgroundMusic, float fadeInDuration, float fadeOutDuration, 
            float switchingBackgroundMusicDelay)
        {
            StopOngoingBackgroundMusicSwitching();
            
            currentSwitching = SwitchingBackgroundMusicCoroutine(newBackgroundMusic, fadeInDuration, fadeOutDuration,
                switchingBackgroundMusicDelay);
            StartCoroutine(currentSwitching);
        }

        private IEnumerator SwitchingBackgroundMusicCoroutine(AudioSource newBackgroundMusic, float fadeInDuration,
            float fadeOutDuration, float switchingBackgroundMusicDelay)
        {
            // The wait comes before any change, so during the delay the old track keeps playing
            // and cancelling leaves nothing half-faded.
            yield return new WaitForSeconds(switchingBackgroundMusicDelay);
            
            // The outgoing source is remembered so that a later cancellation can stop it outright
            // instead of leaving it at partial volume.
            currentFadeOutMusic = backgroundMusic;
            currentFadeOut = FadeOut(backgroundMusic, fadeOutDuration);
            // The fade-in duration is passed again as the delay, so the new track stays silent for
            // that long. With equal durations it starts just as the fade-out finishes.
            currentFadeIn = FadeIn(newBackgroundMusic, fadeInDuration, fadeInDuration);
            
            StartCoroutine(currentFadeOut);
            StartCoroutine(currentFadeIn);
            // The new track is made current while its fades are still running, so PlayMusic or the
            // next switch already treats it as the background track.
            backgroundMusic = newBackgroundMusic;
        }

        /// <summary>
        /// Stops the pending delay and both fades. The outgoing source is stopped outright, while
        /// the incoming one keeps playing at whatever volume its fade had reached.
        /// </summary>
        private void StopOngoingBackgroundMusicSwitching()
        {
            if (currentSwitching != null)
            {
                StopCoroutine(currentSwitching);
            }

            if (currentFadeOut != null)
            {
                StopCoroutine(currentFadeOut);
                currentFadeOutMusic.Stop();
            }

            if (currentFadeIn != null)
            {
                StopCoroutine(currentFadeIn);
            }
        }
        
        /// <summary>
        /// Sets the volume from elapsed time as 1 minus the fraction of the duration gone, so the
        /// fade starts from full volume whatever level the source had. For example, with 2 s the
        /// volume is 0.75 after 0.5 s. The loop ends at volume 0 or once the summed frame times
        /// reach the duration, and the source is then stopped. A zero duration skips the loop and
        /// stops the source at once.
        /// </summary>
        private IEnumerator FadeOut(AudioSource fadeOutMusic, float fadeOutDuration)
        {
            float totalTime = 0f;
            float startTime = Time.time;
            while (fadeOutMusic.volume > 0 && totalTime < fadeOutDuration)
            {
                yield return null;
                totalTime += Time.deltaTime;
                fadeOutMusic.volume = 1 - (Time.time - startTime) / fadeOutDuration;
            }
            fadeOutMusic.Stop();
        }

        /// <summary>
        /// After the delay, starts the source from silence and raises the volume linearly with
        /// elapsed time. For example, with 0.5 s the volume is 0.5 after 0.25 s. The loop stops at
        /// volume 1 or once the summed frame times reach the duration.
        /// </summary>
        private IEnumerator FadeIn(AudioSource fadeInMusic, float fadeInDuration, float delay)
        {
            yield return new WaitForSeconds(delay);
            
            float totalTime = 0f;
            float startTime = Time.time;
            fadeInMusic.volume = 0f;
            fadeInMusic.Play();
            while (fadeInMusic.volume < 1 && totalTime < fadeInDuration)
            {
                yield return null;
                totalTime += Time.deltaTime;
                fadeInMusic.volume = (Time.time - startTime) / fadeInDuration;
            }
        }

        /// <summary>
        /// With the defaults, the main theme fades out over 0.5 s. The next boss track waits 0.5 s
        /// and then fades in over 0.5 s.
        /// </summary>
        private void OnBossFightStarted()
        {
            SwitchBackgroundMusic(GetNextBossFightMusic(), bossFightMusicFadeInDuration, mainThemeFadeOutDuration, 0f);
        }

        /// <summary>
        /// Returns this fight's track and advances the cursor, so fights cycle through 01, 02, 03
        /// and back. The result stays null only if the cursor matches none of the three cases.
        /// </summary>
        private AudioSource GetNextBossFightMusic()
        {
            AudioSource result = null;
            switch (nextBossFightMusic)
            {
                case Music.BossFight01:
                    nextBossFightMusic = Music.BossFight02;
                    result = musicOfBossFight01;
                    break;
                case Music.BossFight02:
                    nextBossFightMusic = Music.BossFight03;
                    result = musicOfBossFight02;
                    break;
                case Music.BossFight03:
                    nextBossFightMusic = Music.BossFight01;
                    result = musicOfBossFight03;
                    break;
            }

            return result;
        }

        void Start()
        {
            // Runs in Start, which comes after every Awake in the scene.
            audioSettings.Init();

            int volume = GetDeviceVolume();
            Debug.LogWarning("Device volume: " + volume);
        }

        /// <summary>
        /// Null before the first Awake; afterwards always the first manager, even when duplicates
        /// existed.
        /// </summary>
        public static AudioManager GetInstance()
        {
            return instance;
        }

        /// <summary>
        /// Plays whichever source is currently the background track, which follows the latest
        /// boss-fight switch.
        /// </summary>
        public void PlayMusic(bool play = true)
        {
            backgroundMusic.Play();
        }

        /// <summary>
        /// Does nothing while paused or when no source is mapped. A looping source that is already
        /// playing is left alone. Any other source is given the pitch and played again.
        /// </summary>
        public void PlaySound(Sfx sfx, float pitch = 1f)
        {
            if (paused) return;
            
            AudioSource soundToplay = GetSound(sfx);
            if(soundToplay != null)
            {
                if(!(soundToplay.isPlaying && soundToplay.loop))
                {
                    soundToplay.pitch = pitch;
                    soundToplay.Play();
                }
            }
        }

        /// <summary>
        /// A repeated call with the same value returns early, so a second pause cannot clear the
        /// list of paused sources.
        /// </summary>
        public void SetPause(bool value)
        {
            if (value == paused)
            {
                return;
            }

            paused = value;
            if (paused)
            {
                // Rebuilt on each pause, so the list holds only the sources playing at this
                // moment.
                pausedAudios.Clear();
                for (int i = 0; i < allAudios.Length; i++)
                {
                    if (allAudios[i].isPlaying)
                    {
                        allAudios[i].Pause();
                        pausedAudios.Add(allAudios[i]);
                    }
                }
            }
            else
            {
                for (int i = 0; i < pausedAudios.Count; i++)
                {
                    pausedAudios[i].Play();
                }
                pausedAudios.Clear();
            }
        }

        /// <summary>
        /// Maps each Sfx to its inspector field. A value with no case returns null, and so does a
        /// field left unassigned.
        /// </summary>
        public AudioSource GetSound(Sfx soundId)
        {
            switch (soundId)
            {
                case Sfx.ArmyShooting:
                    return sfxArmyShooting;
                case Sfx.ItemBoxAppears:
                    return sfxItemBoxAppears;
                case Sfx.SushiGiftAppears:
                    return sfxSushiGiftAppears;
                case Sfx.SushiGiftReward:
                    return sfxSushiGiftReward;
                case Sfx.ItemBoxOpened:
                    return sfxItemBoxOpened;
                case Sfx.SushiPurchase:
                    return sfxSushiPurchase;
                case Sfx.SushiMerge01:
                    return sfxSushiMerge01;
                case Sfx.SushiMerge02:
                    return sfxSushiMerge02;
                case Sfx.SushiNewUnlock:
                    return sfxSushiNewUnlock;
                case Sfx.SushiMoveToBelt:
                    return sfxSushiMoveToBelt;
                case Sfx.SushiPopup:
                    return sfxSushiPopup;
                case Sfx.SushiMergerGreeting:
                    return sfxSushiMergerGreeting;
                case Sfx.SushiInvalid:
                    return sfxSushiInvalid;
                case Sfx.SushiUfoAppears:
                    return sfxSushiUfoAppears;
                case Sfx.SushiCollectPurse:
                    return sfxSushiCollectPurse;
                case Sfx.SushiSwap:
                    return sfxSushiSwap;
                case Sfx.SushiCoinsReward:
                    return sfxSushiCoinsReward;
                case Sfx.ItemCoinAppears:
                    return sfxItemCoinAppears;
                case Sfx.CollectUfo:
                    return sfxCollectUfo;
                case Sfx.BossDestroyed:
                    return sfxBossDestroyed;
                case Sfx.BossHit01:
                    return sfxBossHit01;
                case Sfx.BossHit02:
                    return sfxBossHit02;
                case Sfx.BossHit03:
                    return sfxBossHit03;
                case Sfx.BossHitHard01:
                    return sfxBossHitHard01;
                case Sfx.BossHitHard02:
                    return sfxBossHitHard02;
                case Sfx.BossHitHard03:
                    return sfxBossHitHard03;
                case Sfx.BossHitExtremelyHard01:
                    return sfxBossHitExtremelyHard01;
                case Sfx.BossHitExtremelyHard02:
                    return sfxBossHitExtremelyHard02;
                case Sfx.BossHitExtremelyHard03:
                    return sfxBossHitExtremelyHard03;
                case Sfx.BossHitExtremelyHard04:
                    return sfxBossHitExtremelyHard04;
            }

            return null;
        }

        /// <summary>
        /// Returns the current merge sound and flips the cursor, so calls give 01, 02, 01 and so
        /// on. Any cursor value other than SushiMerge01 flips back to SushiMerge01.
        /// </summary>
        internal Sfx GetNextMergeSound()
        {
            var result = nextMergeSound;
            nextMergeSound = (nextMergeSound == Sfx.SushiMerge01) ? Sfx.SushiMerge02 : Sfx.SushiMerge01;

            return result;
        }

        private static int GetDeviceVolume()
        {
            int devVol = -1;
            DeviceSupportsReadingVolume();
            return devVol;
        }

        public static int IsDeviceMuted()
        {
            return -1;
        }

        /// <summary>
        /// True when the Android SDK level reported by Utils is 23 or higher.
        /// </summary>
        public static bool DeviceSupportsReadingVolume()
        {
            return Utils.GetAndroidSdkLevel() >= 23;
        }

        private static AndroidJavaObject deviceAudio
        {
            get
            {
                if (systemAudioService == null)
                {
                    AndroidJavaObject currActivity = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
                    string audioService = currActivity.GetStatic<string>("AUDIO_SERVICE");
                    systemAudioService = currActivity.Call<AndroidJavaObject>("getSystemService", new object[] { audioService });
                }
                return systemAudioService;
            }
        }

        private static AndroidJavaObject systemAudioService;

        /// <summary>
        /// Hands out the same settings object that Start initialised.
        /// </summary>
        public Audio.AudioSettings GetAudioSettings()
        {
            return audioSettings;
        }
    }
}
