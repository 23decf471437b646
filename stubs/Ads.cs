// Stand-ins for the ad network SDKs: Chartboost (ChartboostSDK) and Google AdMob (GoogleMobileAds.Api).
// An ad is there once it has been asked for (cache/load) while the network has one to fill it (hasFill);
// showing it raises the SDK's own events: dismissed for an interstitial, completed then dismissed for a
// rewarded video.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ChartboostSDK
{
	public enum CBImpressionError { NoAdFound, NetworkFailure }

	public class CBLocation
	{
		readonly string name;
		CBLocation(string name) { this.name = name; }
		public static readonly CBLocation Default = new CBLocation("Default");
		public override string ToString() => name;
	}

	public static class Chartboost
	{
		public static bool hasFill = true;
		static bool autoCache;
		static readonly HashSet<string> cached = new HashSet<string>();

		public static event Action<CBLocation> didCacheInterstitial, didClickInterstitial, didDismissInterstitial;
		public static event Action<CBLocation> didCacheRewardedVideo, didDismissRewardedVideo;
		public static event Action<CBLocation> didCacheMoreApps, didClickMoreApps, didDismissMoreApps;
		public static event Action<CBLocation, CBImpressionError> didFailToLoadInterstitial, didFailToLoadRewardedVideo, didFailToLoadMoreApps;
		public static event Action<CBLocation, int> didCompleteRewardedVideo;

		public static void setAutoCacheAds(bool value) { autoCache = value; }

		static void Cache(string kind, CBLocation location, Action<CBLocation> done, Action<CBLocation, CBImpressionError> failed)
		{
			// Caching answers within the same call here, whereas the Chartboost SDK caches over
			// the network and raises didCache or didFailToLoad later.
			if (!hasFill || Application.internetReachability == NetworkReachability.NotReachable)
			{
				if (failed != null) failed(location, CBImpressionError.NoAdFound);
				return;
			}
			cached.Add(kind + location);
			if (done != null) done(location);
		}

		static bool Take(string kind, CBLocation location)
		{
			if (!cached.Remove(kind + location)) return false;
			PlayerLoop.Print("ad", "Chartboost " + kind + " shown");
			return true;
		}

		public static bool hasInterstitial(CBLocation location) => cached.Contains("interstitial" + location);
		public static bool hasRewardedVideo(CBLocation location) => cached.Contains("rewarded video" + location);
		public static bool hasMoreApps(CBLocation location) => cached.Contains("more apps" + location);
		public static void cacheInterstitial(CBLocation location) => Cache("interstitial", location, didCacheInterstitial, didFailToLoadInterstitial);
		public static void cacheRewardedVideo(CBLocation location) => Cache("rewarded video", location, didCacheRewardedVideo, didFailToLoadRewardedVideo);
		public static void cacheMoreApps(CBLocation location) => Cache("more apps", location, didCacheMoreApps, didFailToLoadMoreApps);

		public static void showInterstitial(CBLocation location)
		{
			if (!Take("interstitial", location)) return;
			if (didDismissInterstitial != null) didDismissInterstitial(location);
			if (autoCache) cacheInterstitial(location);
		}

		public static void showRewardedVideo(CBLocation location)
		{
			if (!Take("rewarded video", location)) return;
			// Every rewarded video that is shown completes here; the SDK raises completion only
			// when the video is watched to the end.
			if (didCompleteRewardedVideo != null) didCompleteRewardedVideo(location, 1);
			if (didDismissRewardedVideo != null) didDismissRewardedVideo(location);
			if (autoCache) cacheRewardedVideo(location);
		}

		internal static void Reset() { hasFill = true; autoCache = false; cached.Clear(); }
	}
}

namespace GoogleMobileAds.Api
{
	public class AdRequest
	{
		public class Builder { public AdRequest Build() => new AdRequest(); }
	}

	public class InterstitialAd
	{
		public static bool hasFill = true;
		readonly string adUnitId;
		bool loaded;
		public event EventHandler<EventArgs> OnAdLoaded, OnAdFailedToLoad, OnAdClosed;

		public InterstitialAd(string adUnitId) { this.adUnitId = adUnitId; }
		public bool IsLoaded() => loaded;
		public void Destroy() { loaded = false; }

		public void LoadAd(AdRequest request)
		{
			// The load result and its event arrive within the call here; the AdMob SDK reports
			// them later, when the request returns.
			loaded = hasFill && Application.internetReachability != NetworkReachability.NotReachable;
			EventHandler<EventArgs> handler = loaded ? OnAdLoaded : OnAdFailedToLoad;
			if (handler != null) handler(this, EventArgs.Empty);
		}

		public void Show()
		{
			if (!loaded) return;
			loaded = false;
			PlayerLoop.Print("ad", "AdMob interstitial " + adUnitId + " shown");
			// The ad closes as soon as it is shown, whereas in the SDK OnAdClosed comes when the
			// user closes the full-screen ad.
			if (OnAdClosed != null) OnAdClosed(this, EventArgs.Empty);
		}

		internal static void Reset() { hasFill = true; }
	}
}
