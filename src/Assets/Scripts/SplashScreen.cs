/*
 * Runs at launch. It stores the first-run epoch time if none is stored, adds one to a session
 * counter in PlayerPrefs, then additively loads the init scene or the GDPR scene depending on the
 * stored consent. It listens for scene loads and unloads the splash scene once the gameplay scene
 * has loaded, unsubscribing when destroyed.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using TankMerger.Initialization;

namespace TankMerger
{
    public class SplashScreen : MonoBehaviour
    {
        private void Awake()
        {
            SceneManager.sceneLoaded += OnLoadScene;
        }

        private void OnDestroy()
        {
            SceneManager.sceneLoaded -= OnLoadScene;
        }

        private void Start()
        {
            // -1 means no time is stored yet, so the time is written only on the first run.
            var firstRunTime = PlayerPrefs.GetInt(Reg.PREFS_KEY_FIRST_RUN_TIME, -1);

            if (firstRunTime == -1)
            {
                firstRunTime = Utils.GetEpochTime();
                PlayerPrefs.SetInt(Reg.PREFS_KEY_FIRST_RUN_TIME, firstRunTime);
            }

            var sessionNumber = PlayerPrefs.GetInt(Reg.PREFS_KEY_SESSIONS_COUNT, 0);
            PlayerPrefs.SetInt(Reg.PREFS_KEY_SESSIONS_COUNT, sessionNumber + 1);

            if (Consents.GetGdprConsent())
            {
                SceneManager.LoadSceneAsync(SceneNames.INIT, LoadSceneMode.Additive);
            }
            else
            {
                SceneManager.LoadSceneAsync(SceneNames.GDPR, LoadSceneMode.Additive);
            }
        }

        private void OnLoadScene(Scene scene, LoadSceneMode mode)
        {
            if (scene.name == SceneNames.GAMEPLAY)
            {
                SceneManager.UnloadSceneAsync(SceneNames.SPLASH);
            }
        }
    }
}
