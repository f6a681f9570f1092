/*
 * Stores the GDPR and personalized-ads consent choices as boolean player prefs, both defaulting to
 * false. SetPersonalizedAdsConsent also passes the value to HAds at once. The two ...Pref setters
 * only store the value, and Initializer.GiveConsentsToServices later applies it.
 */
using HUF.Ads.API;
using HUF.Analytics.API;
using HUF.Utils.PlayerPrefs;

namespace TankMerger.Initialization
{
    public static class Consents
    {
        private static readonly string PREFS_GDPR_CONSENT = "GDPR_CONSENT";
        private static readonly string PREFS_ADS_CONSENT = "ADS_CONSENT";
        
        public static bool GetPersonalizedAdsConsent()
        {
            return HPlayerPrefs.GetBool(PREFS_ADS_CONSENT, false);
        }

        public static bool GetGdprConsent()
        {
            return HPlayerPrefs.GetBool(PREFS_GDPR_CONSENT, false);
        }

        public static void SetPersonalizedAdsConsent(bool value)
        {
            HAds.SetConsent(value);
            HPlayerPrefs.SetBool(PREFS_ADS_CONSENT, value);
        }

        public static void SetPersonalizedAdsConsentPref(bool value) { HPlayerPrefs.SetBool(PREFS_ADS_CONSENT, value); }

        public static void SetGdprConsentPref(bool value) { HPlayerPrefs.SetBool(PREFS_GDPR_CONSENT, value); }
    }
}
