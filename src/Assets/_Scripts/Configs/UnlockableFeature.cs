/*
 * An unlock tier, plus a tutorial switch and level.
 */
using System;

namespace TankMerger.Configs
{
    [Serializable]
    public class UnlockableFeature
    {
        public int unlockTier;
        public bool tutorialEnabled;
        public int tutorialLevel;
    }
}
