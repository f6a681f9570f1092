// Stand-in for the HUF framework: the one entry that puts all of its modules back to the state of a fresh
// start (as a relaunch of the app would), for tests that run the game more than once in one process:
// config instances (reloaded from Resources on next use), remote config subscribers, service and fetched
// values, consents, and callbacks still waiting for a frame.
namespace HUF
{
    public static class HufStandIn
    {
        public static void Reset()
        {
            HUF.Utils.Configs.API.HConfigs.ResetState();
            HUF.RemoteConfigs.API.HRemoteConfigs.ResetState();
            HUF.Analytics.API.HAnalytics.ResetState();
            HUF.AnalyticsFirebase.API.HAnalyticsFirebase.ResetState();
            HUF.Ads.API.HAds.ResetState();
        }
    }
}
