// Stand-in for the Google Mobile Ads SDK's ad formats (GoogleMobileAds.Api), as the game's AdMob class uses them:
// there is no ad network here, so a requested ad loads at once as a blank ad, and each loaded ad shows once. A shown
// rewarded ad plays to its end and raises OnUserEarnedReward in the next frame (a blank reward: no type, amount 0);
// an interstitial shows and closes; the blank banner shows and hides with nothing to draw.
using System;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    public class Reward : EventArgs
    {
        public string Type;
        public double Amount;
    }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize();
    }

    public enum AdPosition { Bottom }

    public class RewardedAd
    {
        public event EventHandler<Reward> OnUserEarnedReward;
        bool _loaded;
        public RewardedAd(string adUnitId) { }
        public void LoadAd(AdRequest request) { _loaded = true; }
        public bool IsLoaded() => _loaded;
        public void Show()
        {
            if (!_loaded) return;
            _loaded = false;
            UnityEngine.Engine.NextFrame(() => OnUserEarnedReward?.Invoke(this, new Reward()));
        }
    }

    public class InterstitialAd
    {
        bool _loaded;
        public InterstitialAd(string adUnitId) { }
        public void LoadAd(AdRequest request) { _loaded = true; }
        public bool IsLoaded() => _loaded;
        public void Show() { _loaded = false; }
        public void Destroy() { _loaded = false; }
    }

    public class BannerView
    {
        public BannerView(string adUnitId, AdSize adSize, AdPosition position) { }
        public void LoadAd(AdRequest request) { }
        public void Show() { }
        public void Hide() { }
    }
}
