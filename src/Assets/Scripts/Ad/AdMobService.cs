/*
 * Wraps one AdMob interstitial ad. LoadInterstitialAd throws away any earlier ad and requests a
 * new one. ShowInterstitialAd shows the ad only when it has loaded. When the ad closes, the close
 * is passed on as adMobInterstitialAdDismissed. Callers must load an ad before they show it, and
 * load again after each show.
 */
using System;
using UnityEngine;
using GoogleMobileAds.Api;

public delegate void AdMobInterstitialAdDismissedHandler();

public class AdMobService : MonoBehaviour
{
	public event AdMobInterstitialAdDismissedHandler adMobInterstitialAdDismissed;

	public string interstitialAdUnitId;
	public bool debug = false;
	private InterstitialAd interstitial;

	#region Interstitial
	public bool IsInterstitialAdLoaded()
	{
		bool hasInterstitial = interstitial != null && interstitial.IsLoaded();
		if(debug)
		{
			Debug.Log("AdMobService - InterstitialLoaded:");
			Debug.Log(hasInterstitial);
		}
		return hasInterstitial;
	}

	public void LoadInterstitialAd()
	{
		if(debug)
			Debug.Log("AdMobService - LoadInterstitialAd");

		if(interstitial != null)
		{
			// Unsubscribing before Destroy means the discarded ad can no longer raise the
			// dismissal, and the new ad never gets two copies of the handler.
			interstitial.OnAdClosed -= HandleOnAdClosed;
			interstitial.Destroy();
		}
		interstitial = new InterstitialAd(interstitialAdUnitId);
		interstitial.OnAdClosed += HandleOnAdClosed;
		interstitial.LoadAd(new AdRequest.Builder().Build());
	}

	public void ShowInterstitialAd()
	{
		if(debug)
			Debug.Log("AdMobService - ShowInterstitialAd");
		if(IsInterstitialAdLoaded())
		{
			interstitial.Show();
		}
	}

	void HandleOnAdClosed(object sender, EventArgs args)
	{
		// The null check is needed because nobody may have subscribed; raising an event with no
		// subscribers would throw.
		if (adMobInterstitialAdDismissed != null)
		{
			adMobInterstitialAdDismissed();
		}
	}
	#endregion
}
