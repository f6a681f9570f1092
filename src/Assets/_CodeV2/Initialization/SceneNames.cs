/*
 * Names of the game's scenes, as used when loading and unloading them.
 */
namespace TankMerger.Initialization
{
    public static class SceneNames
    {
        public static readonly string GDPR = "GDPR";
        
        public static readonly string SPLASH = "Splash";
        
        public static readonly string INIT = "Init";
        
        public static readonly string GAMEPLAY = "Gameplay";
    }
}
