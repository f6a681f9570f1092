/*
 * Runs the remote-config startup in order: Firebase init, then a fetch, then the fetched values
 * are applied to each listed config, and finally the caller's callback runs. If the fetch fails,
 * the callback still runs but no remote values are applied, so the game goes ahead with the
 * configs already registered in HConfigs. Initializer uses this callback to load the gameplay
 * scene.
 */
using HUF.RemoteConfigs.API;
using HUF.RemoteConfigsFirebase.API;
using HUF.Utils.Configs.API;
using TankMerger.Configs;
using TankMerger.Enemies;

namespace TankMerger.Initialization
{
    public class RemoteConfigsInitializer
    {
        /// <summary>
        /// Runs once per fetch result, whether the fetch succeeded or failed.
        /// </summary>
        public delegate void OnConfigFetchFinished();

        private OnConfigFetchFinished onFetchFinished;

        ~RemoteConfigsInitializer()
        {
            HRemoteConfigs.OnInitComplete -= OnInitComplete;
            HRemoteConfigs.OnFetchComplete -= OnFetchComplete;
            HRemoteConfigs.OnFetchFail -= OnFetchFail;

            this.onFetchFinished = null;
        }

        public void InitConfigs(OnConfigFetchFinished onFetchFinishedCallback)
        {
            // Added with +=, so each call to InitConfigs adds another callback and subscribes the
            // handlers again.
            this.onFetchFinished += onFetchFinishedCallback;

            HRemoteConfigs.OnInitComplete += OnInitComplete;
            HRemoteConfigs.OnFetchComplete += OnFetchComplete;
            HRemoteConfigs.OnFetchFail += OnFetchFail;

            // Init has to come after the subscriptions so that OnInitComplete catches the
            // completion event.
            HRemoteConfigsFirebase.Init();
        }

        /// <summary>
        /// The fetch starts only after init completes, which makes the order init, fetch, apply.
        /// </summary>
        private void OnInitComplete() { HRemoteConfigs.Fetch(); }

        private void OnFetchComplete()
        {
            ApplyConfig<AppVersionConfig>();
            ApplyConfig<BossConfig>();
            ApplyConfig<EnemiesConfig>();
            ApplyConfig<MergeEconomyConfig>();
            ApplyConfig<RedeemableCodesConfig>();
            ApplyConfig<SuperSushiMergeGameplayConfig>();
            ApplyConfig<SuperSushiMergeMissionsConfig>();
            ApplyConfig<UnlockConfig>();
            ApplyConfig<ExperimentGroupConfig>();

            // The callback is invoked only after every config has been applied, so its listeners
            // see the remote values.
            this.onFetchFinished.Invoke();
        }

        private void ApplyConfig<T>() where T : AbstractConfig
        {
            // Takes the config instance registered in HConfigs and passes it to
            // HRemoteConfigs.ApplyConfig to receive the fetched values.
            T config = HConfigs.GetConfig<T>();
            HRemoteConfigs.ApplyConfig(ref config);
        }

        private void OnFetchFail() { this.onFetchFinished.Invoke(); }
    }
}
