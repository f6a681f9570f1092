/*
 * Config asset holding time and count thresholds for interstitials, with one set for the first ad
 * and one for every later ad, plus two switches; each value is a private serialized field exposed
 * read-only.
 */
using HUF.Utils.Configs.API;
using UnityEngine;

namespace TankMerger
{
    [CreateAssetMenu(fileName = "InterstitialAdsConfig", menuName = "HFramework/Ads/InterstitialAdsConfig")]
    public class InterstitialAdsConfig : AbstractConfig
    {
        [SerializeField] private InterstitialShowParameters firstAdShowParameters;
        [SerializeField] private InterstitialShowParameters nextAdsShowParameters;
        /// <summary>
        /// Both switches default to true on a new asset, and only the inspector can change them
        /// because the properties have no setters.
        /// </summary>
        [SerializeField] private bool allAdsResetCounter = true;
        [SerializeField] private bool isRestartAdEnabled = true;

        public InterstitialShowParameters FirstAdShowParameters   { get { return firstAdShowParameters;  } }
        public InterstitialShowParameters NextAdsShowParameters   { get { return nextAdsShowParameters;  } }
        public bool AllAdsResetCounter                            { get { return allAdsResetCounter;     } }
        public bool IsRestartAdEnabled                            { get { return isRestartAdEnabled;     } }
    }

    [System.Serializable]
    public struct InterstitialShowParameters
    {
        [SerializeField] private float timeBeforeAdShown;
        [SerializeField] private int deathsBeforeAdShown;

        public float TimeBeforeAdShown          { get { return timeBeforeAdShown;     } }
        /// <summary>
        /// Exposes the serialized deathsBeforeAdShown field under a wider name; both refer to the
        /// same stored value.
        /// </summary>
        public int DeathsAndLevelsBeforeAdShown { get { return deathsBeforeAdShown;   } }
    }
}
