using Assets.MeldeFen.Common.Utils;
using GoogleMobileAds.Api;
using View.RewardedVideo;

namespace Assets.Scripts.Ads
{
    /// <summary>
    /// The game's AdMob placements: one rewarded video, one interstitial and a bottom banner. A
    /// video watched to the end is handed to MyRewardedVideoListener.
    /// </summary>
    public class AdMob : SimpleSingleton<AdMob>
    {
        private const string RewardedAdUnitId = "YOUR_ADMOB_REWARDED_AD_UNIT_ID";
        private const string InterstitialAdUnitId = "YOUR_ADMOB_INTERSTITIAL_AD_UNIT_ID";
        private const string BannerAdUnitId = "YOUR_ADMOB_BANNER_AD_UNIT_ID";

        private RewardedAd _rewardedAd;
        private InterstitialAd _interstitial;
        private BannerView _banner;

        public bool IsRewardedAdLoaded
        {
            get { return _rewardedAd != null && _rewardedAd.IsLoaded(); }
        }

        public bool IsInterstitialLoaded
        {
            get { return _interstitial != null && _interstitial.IsLoaded(); }
        }

        /// <summary>
        /// Starts loading a new rewarded video in place of the last one.
        /// </summary>
        public void CreateAndLoadRewardedAd()
        {
            _rewardedAd = new RewardedAd(RewardedAdUnitId);
            _rewardedAd.OnUserEarnedReward += (sender, reward) =>
                MyRewardedVideoListener.Instance.onRewardedVideoFinished((int) reward.Amount, reward.Type);
            _rewardedAd.LoadAd(new AdRequest.Builder().Build());
        }

        public void ShowRewardedAd()
        {
            if (IsRewardedAdLoaded)
            {
                _rewardedAd.Show();
            }
        }

        /// <summary>
        /// The banner is requested on first show and kept for later ones.
        /// </summary>
        public void ShowBanner()
        {
            if (_banner == null)
            {
                _banner = new BannerView(BannerAdUnitId, AdSize.Banner, AdPosition.Bottom);
                _banner.LoadAd(new AdRequest.Builder().Build());
            }
            _banner.Show();
        }

        public void HideBanner()
        {
            if (_banner != null)
            {
                _banner.Hide();
            }
        }

        /// <summary>
        /// Starts loading a new interstitial; the last one is released.
        /// </summary>
        public void RequestInterstitial()
        {
            if (_interstitial != null)
            {
                _interstitial.Destroy();
            }
            _interstitial = new InterstitialAd(InterstitialAdUnitId);
            _interstitial.LoadAd(new AdRequest.Builder().Build());
        }

        public void ShowInterstitial()
        {
            if (IsInterstitialLoaded)
            {
                _interstitial.Show();
            }
        }
    }
}
