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
            var firstRunTime = PlayerPrefs.GetInt("ssm_first_run_time", -1);

            if (firstRunTime == -1)
            {
                firstRunTime = Utils.GetEpochTime();
                PlayerPrefs.SetInt("ssm_first_run_time", firstRunTime);
            }

            var sessionNumber = PlayerPrefs.GetInt("ssm_sessions_count", 0);
            PlayerPrefs.SetInt("ssm_sessions_count", sessionNumber + 1);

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
