using UnityEngine;

public delegate void SpiderAdsInterstitialAdDismissedHandler();
public delegate void SpiderAdsInterstitialAdShowHandler();

/// <summary>
/// In-house fallback ad. ShowAd and CloseAd only raise events, so display is left to subscribers.
/// Each event needs at least one subscriber before it is raised.
/// </summary>
public class SpiderAdsService : MonoBehaviour
{
	public event SpiderAdsInterstitialAdDismissedHandler SpiderAdsInterstitialAdDismissed;
	public event SpiderAdsInterstitialAdShowHandler SpiderAdsInterstitialAdShow;

	// called when the user attempts to show an interstitial
	public void ShowAd()
	{
		SpiderAdsInterstitialAdShow();
	}

	// called when closing ad
	public void CloseAd()
	{
		SpiderAdsInterstitialAdDismissed();
	}
}
