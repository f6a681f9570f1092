/*
 * Builds the settings popup's list of on/off options and routes each toggle change to the matching
 * setting plus an options analytics event. Start caches the audio settings object and then spawns
 * four toggles from one prefab into the content container, in the order personalized ads,
 * notifications, sound, music, each seeded with its current stored value. Because this happens in
 * Start rather than OnEnable, the toggles are created once and reused on later openings, while the
 * popup sound and the OptionsClicked event repeat on every opening.
 */
using TankMerger.Audio;
using TankMerger.Initialization;
using TankMerger.UI;
using UnityEngine;
using UnityEngine.UI;

namespace TankMerger 
{
    public class PopupSettings : Popup
    {
        [SerializeField] private RectTransform content;
        [SerializeField] private CasualToggle toggleOptionPrefab;

        [SerializeField] private Sprite soundSprite;
        [SerializeField] private Sprite musicSprite;
        [SerializeField] private Sprite adsConsentSprite;
        [SerializeField] private Sprite notificationsSprite;

        [SerializeField] private AboutWindow aboutWindow;
        
        private TankMerger.Audio.AudioSettings settings;

        private void Start()
        {
            // Init has to run first, since the sound and music toggles read their starting values
            // from the cached settings.
            Init();
            SpawnOptions();
        }
        
        private void OnEnable()
        {
            base.OnEnable();
            AudioManager.GetInstance().PlaySound(AudioManager.Sfx.SushiPopup);
            LogEvent(AnalyticsManager.OptionsEvent.OptionsClicked);
        }

        private void Init()
        {
            settings = AudioManager.GetInstance().GetAudioSettings();
        }

        private void SpawnOptions()
        {
            SpawnToggle(Consents.GetPersonalizedAdsConsent(), adsConsentSprite,
                "Personalize Ads", ClickAdsConsentToggle);
            SpawnToggle(NotificationController.AreNotificationsEnabledInSettings(), notificationsSprite,
                "Notifications", ClickNotificationToggle);
            SpawnToggle(settings.GetSfxEnabled(), soundSprite, "Sound", ClickSoundToggle);
            SpawnToggle(settings.GetMusicEnabled(), musicSprite, "Music", ClickMusicToggle);
        }

        private void SpawnToggle(bool value, Sprite sprite, string description, UnityEngine.Events.UnityAction<bool> onClick)
        {
            // Each option is a fresh prefab copy parented under content, so its place in the list
            // follows the call order in SpawnOptions.
            var toggleOption = Instantiate(toggleOptionPrefab, content);
            toggleOption.Setup(value, sprite, description);
            toggleOption.OnClick += onClick;
        }

        private void ClickNotificationToggle(bool value)
        {
            NotificationController.SetNotificationsEnabled(value);
            // Notification changes are logged by calling AnalyticsManager itself instead of
            // LogEvent, with the same arguments LogEvent would pass.
            AnalyticsManager.LogOptionsEvent(value ? AnalyticsManager.OptionsEvent.NotificationsTurnedOn
                : AnalyticsManager.OptionsEvent.NotificationsTurnedOff,-1);
        }

        private void ClickAdsConsentToggle(bool value)
        {
            Consents.SetPersonalizedAdsConsent(value);
            LogEvent(value ? AnalyticsManager.OptionsEvent.PersonalizedAdsTurnedOn : AnalyticsManager.OptionsEvent.PersonalizedAdsTurnedOff);
        }

        private void ClickMusicToggle(bool value)
        {
            settings.SetMusicEnabled(value);
            LogEvent(value ? AnalyticsManager.OptionsEvent.MusicTurnedOn : AnalyticsManager.OptionsEvent.MusicTurnedOff);
        }

        private void ClickSoundToggle(bool value)
        {
            settings.SetSfxEnabled(value);
            LogEvent(value ? AnalyticsManager.OptionsEvent.SoundTurnedOn : AnalyticsManager.OptionsEvent.SoundTurnedOff);
        }

        public void ClickAboutButton()
        {
            aboutWindow.gameObject.SetActive(true);
            LogEvent(AnalyticsManager.OptionsEvent.AboutClicked);
        }

        /// <summary>
        /// Every options event from this popup goes out with -1 as the second argument.
        /// </summary>
        private void LogEvent(AnalyticsManager.OptionsEvent eventType)
        {
            AnalyticsManager.LogOptionsEvent(eventType, -1);
        }
    }
}
