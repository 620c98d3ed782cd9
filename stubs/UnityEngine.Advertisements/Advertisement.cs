// Stand-in for the Unity Ads service: no network and no real ads, it prints that an ad was shown.
namespace UnityEngine.Advertisements
{
    public static class Advertisement
    {
        private static bool s_Initialized;

        public static void Initialize( string gameId, bool testMode )
        {
            s_Initialized = true;
            Debug.Log( $"Ads initialized: game id {gameId}, test mode {testMode}" );
        }

        /// <summary>
        /// An ad is ready once the service is initialized.
        /// </summary>
        public static bool IsReady() { return s_Initialized; }

        public static void Show() { Debug.Log( "Ad shown" ); }
    }
}
