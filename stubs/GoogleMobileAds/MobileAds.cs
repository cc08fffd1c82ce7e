// Stand-in for the Google Mobile Ads SDK (GoogleMobileAds.Api): there is no ad network here; the ads are blank (Needs.AdMob.cs).
namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        static string _appId;
        static bool _muted;
        public static void Initialize(string appId) { _appId = appId; }
        public static void SetApplicationMuted(bool muted) { _muted = muted; }
    }
}
