// Stand-in for the HUF framework's ads module (HUF.Ads.API: HAds). No ad network; it keeps the
// personalized ads consent that the game gives.
namespace HUF.Ads.API
{
    public static class HAds
    {
        private static bool? consent;

        // The consent last given (null before any).
        public static bool? GetConsent() { return consent; }

        public static void SetConsent(bool value) { consent = value; }

        internal static void ResetState() { consent = null; }
    }
}
