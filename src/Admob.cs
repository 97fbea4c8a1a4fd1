using System;
using UnityEngine;
using GoogleMobileAds.Api;

/// <summary>
/// Ads for the whole game, kept across scenes: a banner while dialogs are open, an interstitial
/// between some levels and a rewarded video that buys a help replay.
/// </summary>
public class Admob : MonoBehaviour
{
	static Admob _instance = null;

	BannerView _banner;

	public static Admob Instance
	{
		get { return _instance; }
	}

	void Awake()
	{
		// The first instance survives scene loads; later copies destroy themselves.
		if (_instance == null)
		{
			_instance = this;
			DontDestroyOnLoad(gameObject);
		}
		else
		{
			Destroy(gameObject);
		}
	}

	public void ShowBanner(AdPosition position)
	{
		// A banner only sits at the position it was made for, so another position needs a new one.
		if (_banner != null && _banner.Position != position)
		{
			_banner.Destroy();
			_banner = null;
		}
		if (_banner == null)
		{
			_banner = new BannerView(Configs.ADMOB_ANDROID_BANNER_ID, position);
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

	public void ShowInterstital(Action onClosed)
	{
		var ad = new InterstitialAd(Configs.ADMOB_ANDROID_INTERST_ID);
		ad.OnAdClosed += (sender, args) => onClosed?.Invoke();
		ad.Show();
	}

	public void ShowVideo(Action onRewarded)
	{
		// Only an earned reward calls back; closing the video early gives nothing.
		var ad = new RewardedAd(Configs.ADMOB_ANDROID_VIDEO_ID);
		ad.OnUserEarnedReward += (sender, args) => onRewarded?.Invoke();
		ad.Show();
	}
}
