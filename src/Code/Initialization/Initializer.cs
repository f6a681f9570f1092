/*
 * Startup singleton. In Awake it starts the remote-config fetch, initializes Firebase analytics
 * and passes the stored consents to analytics and ads. When the config callback arrives, which
 * RemoteConfigsInitializer sends on both fetch success and fetch failure, it loads the gameplay
 * scene additively.
 */
using HUF.AnalyticsFirebase.API;
using HUF.Analytics.API;
using HUF.RemoteConfigs.API;
using HUF.RemoteConfigsFirebase.API;
using HUF.Utils;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace TankMerger.Initialization
{
    public class Initializer : HSingleton<Initializer>
    {
        private RemoteConfigsInitializer configInitializer;
        private bool configsFetched;

        void Awake()
        {
            this.configInitializer = new RemoteConfigsInitializer();
            this.configInitializer.InitConfigs(MarkConfigsAsFetched);

            HAnalyticsFirebase.Init();

            GiveConsentsToServices();
        }

        private void GiveConsentsToServices()
        {
            // Analytics consent follows the GDPR flag, while ads consent uses the separate
            // personalized-ads flag.
            HAnalytics.SetConsent(Consents.GetGdprConsent());
            HUF.Ads.API.HAds.SetConsent(Consents.GetPersonalizedAdsConsent());
        }

        private void MarkConfigsAsFetched()
        {
            configsFetched = true;
            if (StartupFinished())
            {
                LoadGame();
            }
        }

        private void LoadGame() { SceneManager.LoadSceneAsync(SceneNames.GAMEPLAY, LoadSceneMode.Additive); }

        /// <summary>
        /// Startup counts as finished once the configs have been fetched.
        /// </summary>
        private bool StartupFinished() { return configsFetched; }
    }
}
