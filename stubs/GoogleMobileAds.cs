// Stand-in for the Google Mobile Ads SDK: no ad is loaded or shown. A banner only tracks whether
// it is visible, an interstitial closes at once, a rewarded ad grants its reward at once.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public enum AdPosition { Bottom }

    public class BannerView
    {
        readonly string _adUnitId;

        public BannerView(string adUnitId, AdPosition position) { _adUnitId = adUnitId; Position = position; }

        public AdPosition Position { get; }
        public bool Visible { get; private set; }

        public void Show() { Visible = true; Debug.Log("Ad: banner " + _adUnitId + " shown at " + Position); }
        public void Hide() { Visible = false; Debug.Log("Ad: banner " + _adUnitId + " hidden"); }
        public void Destroy() { Visible = false; }
    }

    public class InterstitialAd
    {
        readonly string _adUnitId;

        public InterstitialAd(string adUnitId) { _adUnitId = adUnitId; }

        public event EventHandler<EventArgs> OnAdClosed;

        public void Show()
        {
            Debug.Log("Ad: interstitial " + _adUnitId + " (not shown) closed");
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }
    }

    public class RewardedAd
    {
        readonly string _adUnitId;

        public RewardedAd(string adUnitId) { _adUnitId = adUnitId; }

        public event EventHandler<EventArgs> OnUserEarnedReward;

        public void Show()
        {
            Debug.Log("Ad: rewarded " + _adUnitId + " (not shown) rewarded");
            OnUserEarnedReward?.Invoke(this, EventArgs.Empty);
        }
    }
}
