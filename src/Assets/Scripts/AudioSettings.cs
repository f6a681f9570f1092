/*
 * Keeps two on/off switches, music and sound effects, read from PlayerPrefs by Init and written
 * back by each setter, and mutes AudioManager's sources to match after every change. If Init runs
 * before an AudioManager exists, Apply returns early, and the loaded switches only reach the
 * sources once a setter is called.
 */
using System;
using UnityEngine;

namespace TankMerger.Audio
{
    // The player's sound and music switches, kept in the prefs and applied to AudioManager's sources
    [Serializable]
    public class AudioSettings
    {
        private const string PREFS_KEY_MUSIC_ENABLED = "settings_music_enabled";
        private const string PREFS_KEY_SFX_ENABLED = "settings_sfx_enabled";

        private bool musicEnabled = true;
        private bool sfxEnabled = true;

        public void Init()
        {
            // A missing key reads as 1, so both switches start on for a new player.
            musicEnabled = PlayerPrefs.GetInt(PREFS_KEY_MUSIC_ENABLED, 1) != 0;
            sfxEnabled = PlayerPrefs.GetInt(PREFS_KEY_SFX_ENABLED, 1) != 0;
            Apply();
        }

        public bool GetMusicEnabled()
        {
            return musicEnabled;
        }

        public bool GetSfxEnabled()
        {
            return sfxEnabled;
        }

        public void SetMusicEnabled(bool value)
        {
            musicEnabled = value;
            PlayerPrefs.SetInt(PREFS_KEY_MUSIC_ENABLED, value ? 1 : 0);
            Apply();
        }

        public void SetSfxEnabled(bool value)
        {
            sfxEnabled = value;
            PlayerPrefs.SetInt(PREFS_KEY_SFX_ENABLED, value ? 1 : 0);
            Apply();
        }

        private void Apply()
        {
            AudioManager audioManager = AudioManager.GetInstance();
            if (audioManager == null)
            {
                return;
            }

            // The true argument includes inactive children, so sources that get enabled later
            // already carry the right mute state.
            foreach (AudioSource source in audioManager.GetComponentsInChildren<AudioSource>(true))
            {
                // Exactly four music sources follow the music switch, and every other source
                // counts as a sound effect; with music off and sfx on, the boss music is muted and
                // a click sound is not.
                source.mute = IsMusic(audioManager, source) ? !musicEnabled : !sfxEnabled;
            }
        }

        private static bool IsMusic(AudioManager audioManager, AudioSource source)
        {
            return source == audioManager.music ||
                   source == audioManager.musicOfBossFight01 ||
                   source == audioManager.musicOfBossFight02 ||
                   source == audioManager.musicOfBossFight03;
        }
    }
}
