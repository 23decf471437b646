/*
 * Wraps the static Chartboost SDK for three ad kinds, interstitials, rewarded videos and More
 * Apps, all at the default location. While enabled it listens to the SDK's static callbacks and
 * raises them again as parameterless C# events. The SDK's location, error and reward values are
 * dropped. Load methods ask the SDK to cache an ad, and the results arrive later through the
 * did... handlers. The Is...Loaded methods query the SDK directly, and AdService calls them before
 * the show methods.
 */
using UnityEngine;
using ChartboostSDK;

public delegate void ChartboostInterstitialAdFailedToReceiveHandler();
public delegate void ChartboostInterstitialAdDismissedHandler();
public delegate void ChartboostInterstitialAdClickedHandler();
public delegate void ChartboostRewardedVideoAdFailedToReceiveHandler();
public delegate void ChartboostRewardedVideoAdDismissedHandler();
public delegate void ChartboostRewardedVideoAdCompletedHandler();
public delegate void ChartboostMoreAppsFailedToReceiveHandler();
public delegate void ChartboostMoreAppsDismissedHandler();
public delegate void ChartboostMoreAppsClickedHandler();

public class ChartboostService : MonoBehaviour
{
	public event ChartboostInterstitialAdFailedToReceiveHandler chartboostInterstitialAdFailedToReceive;
    public event ChartboostInterstitialAdDismissedHandler chartboostInterstitialAdDismissed;
    public event ChartboostInterstitialAdClickedHandler chartboostInterstitialAdClicked;

    public event ChartboostRewardedVideoAdFailedToReceiveHandler chartboostRewardedVideoAdFailedToReceive;
    public event ChartboostRewardedVideoAdDismissedHandler chartboostRewardedVideoAdDismissed;
    public event ChartboostRewardedVideoAdCompletedHandler chartboostRewardedVideoAdCompleted;

    public event ChartboostMoreAppsFailedToReceiveHandler chartboostMoreAppsFailedToReceive;
    public event ChartboostMoreAppsDismissedHandler chartboostMoreAppsDismissed;
    public event ChartboostMoreAppsClickedHandler chartboostMoreAppsClicked;

    public bool ageGate = false;
    /// <summary>
    /// Read once in Start and passed to the SDK; changing it later in the inspector does not reach
    /// the SDK.
    /// </summary>
    public bool autoCache = false;
    public bool debug = false;
	private bool interstitialAdLoaded = false;
	private bool rewardedVideoAdLoaded = false;
	private bool moreAppsLoaded = false;

	void Start () 
	{
		// Start runs after OnEnable, so the handlers are attached before the caching mode is set.
		Chartboost.setAutoCacheAds(autoCache);
	}

	void OnEnable() 
	{
		// These SDK events are static and outlive this component. Subscribing here and removing
		// the same handlers in OnDisable stops the SDK from calling into a disabled or destroyed
		// instance.
		Chartboost.didCacheInterstitial +=didCacheInterstitial;
		Chartboost.didFailToLoadInterstitial +=didFailToLoadInterstitial;
		Chartboost.didClickInterstitial += didClickInterstitial;
		Chartboost.didDismissInterstitial +=didDismissInterstitial;

		Chartboost.didCacheRewardedVideo +=didCacheRewardedVideo;
		Chartboost.didFailToLoadRewardedVideo +=didFailToLoadRewardedVideo;
		Chartboost.didCompleteRewardedVideo += didCompleteRewardedVideo;
		Chartboost.didDismissRewardedVideo +=didDismissRewardedVideo;

		Chartboost.didCacheMoreApps +=HandledidCacheMoreApps;
		Chartboost.didFailToLoadMoreApps +=HandledidFailToLoadMoreApps;
		Chartboost.didClickMoreApps += HandledidClickMoreApps;
		Chartboost.didDismissMoreApps +=HandledidDismissMoreApps;
    }

    void OnDisable() 
	{
		Chartboost.didCacheInterstitial -=didCacheInterstitial;
		Chartboost.didFailToLoadInterstitial -=didFailToLoadInterstitial;
		Chartboost.didClickInterstitial -= didClickInterstitial;
		Chartboost.didDismissInterstitial -=didDismissInterstitial;

		Chartboost.didCacheRewardedVideo -=didCacheRewardedVideo;
		Chartboost.didFailToLoadRewardedVideo -=didFailToLoadRewardedVideo;
		Chartboost.didCompleteRewardedVideo -= didCompleteRewardedVideo;
		Chartboost.didDismissRewardedVideo -=didDismissRewardedVideo;

		Chartboost.didCacheMoreApps -=HandledidCacheMoreApps;
		Chartboost.didFailToLoadMoreApps -=HandledidFailToLoadMoreApps;
		Chartboost.didClickMoreApps -= HandledidClickMoreApps;
		Chartboost.didDismissMoreApps -=HandledidDismissMoreApps;
    }

    #region Interstitial
	public bool IsInterstitialAdLoaded()
    {
    	// Readiness comes from the SDK on every call rather than from state kept here, so ads
    	// cached automatically are counted as well as ones requested by LoadInterstitialAd.
    	bool hasInterstitial = Chartboost.hasInterstitial(CBLocation.Default);
        if(debug)
		{
			Debug.Log("ChartboostService - InterstitialLoaded:");
			Debug.Log(hasInterstitial);
		}
        return hasInterstitial;
	}

	public void LoadInterstitialAd()
    {
    	if(!interstitialAdLoaded)
		  {
		   if(debug)
			Debug.Log("ChartboostService - LoadInterstitialAd");
		   // The request is asynchronous; its outcome arrives through didCacheInterstitial or
		   // didFailToLoadInterstitial.
		   Chartboost.cacheInterstitial(CBLocation.Default);
		  }
    }	

    /// <summary>
    /// Success is only logged; readiness is read back through IsInterstitialAdLoaded instead of
    /// being recorded.
    /// </summary>
    void didCacheInterstitial(CBLocation location)
    {
        if(debug)
		{
			Debug.Log("ChartboostService - ReceiveAdInterstitial");
			Debug.Log("CBLocation:");
			Debug.Log(location);
		}
    }

    void didFailToLoadInterstitial(CBLocation location, CBImpressionError error)
    {
		if(debug)
		{
			Debug.Log("ChartboostService - OnFailedToReceiveAdInterstitial");
			Debug.Log("CBLocation:");
			Debug.Log(location);
			Debug.Log("Error:");
			Debug.Log(error);
		}
    	// Subscribers learn only that loading failed, not where or why. AdService reacts by trying
    	// AdMob.
    	if (chartboostInterstitialAdFailedToReceive != null)
        {
        	chartboostInterstitialAdFailedToReceive();
        }
    }

    public void ShowInterstitialAd()
	{
		if(debug)
			Debug.Log("ChartboostService - ShowInterstitialAd");
		// No readiness check is made here; AdService checks IsInterstitialAdLoaded before calling
		// this.
		Chartboost.showInterstitial(CBLocation.Default);
	}

    void didClickInterstitial(CBLocation location)
    {
        if(debug)
		{
			Debug.Log("ChartboostService - didClickInterstitial");
			Debug.Log("CBLocation:");
			Debug.Log(location);
		}
        if (chartboostInterstitialAdClicked != null)
        {
        	chartboostInterstitialAdClicked();
        }
    }

    void didDismissInterstitial(CBLocation location)
    {
    	// This is the signal AdService raises again as its own interstitialAdDismissed event.
    	if (chartboostInterstitialAdDismissed != null)
        {
        	chartboostInterstitialAdDismissed();
        }
    }
    #endregion

    #region REWARDEDVIDEO


	public bool IsRewardedVideoAdLoaded()
    {
    	bool hasRewardedVideo = Chartboost.hasRewardedVideo(CBLocation.Default);
        if(debug)
		{
			Debug.Log("ChartboostService - RewardVideoLoaded:");
			Debug.Log(hasRewardedVideo);
		}
        return hasRewardedVideo;
	}

	public void LoadRewardedVideoAd()
    {
    	if(!rewardedVideoAdLoaded)
		  {
		   if(debug)
			Debug.Log("ChartboostService - LoadRewardedVideoAd");
		   Chartboost.cacheRewardedVideo(CBLocation.Default);
		  }
    }	

    void didCacheRewardedVideo(CBLocation location)
    {
        if(debug)
		{
			Debug.Log("ChartboostService - ReceiveAdRewardedVideo");
			Debug.Log("CBLocation:");
			Debug.Log(location);
		}
    }

    void didFailToLoadRewardedVideo(CBLocation location, CBImpressionError error)
    {
		if(debug)
		{
			Debug.Log("ChartboostService - OnFailedToReceiveAdRewardedVideo");
			Debug.Log("CBLocation:");
			Debug.Log(location);
			Debug.Log("Error:");
			Debug.Log(error);
		}
        if (chartboostRewardedVideoAdFailedToReceive != null)
        {
        	chartboostRewardedVideoAdFailedToReceive();
        }
    }

    public void ShowRewardedVideoAd()
	{
		if(debug)
			Debug.Log("ChartboostService - ShowRewardedVideoAd");
		Chartboost.showRewardedVideo(CBLocation.Default);
	}

    /// <summary>
    /// The SDK's reward amount is not passed on; subscribers receive only the fact that the video
    /// completed.
    /// </summary>
    void didCompleteRewardedVideo(CBLocation location, int reward)
    {
        if(debug)
		{
			Debug.Log("ChartboostService - didCompleteRewardedVideo");
			Debug.Log("CBLocation:");
			Debug.Log(location);
		}
        if (chartboostRewardedVideoAdCompleted != null)
        {
        	chartboostRewardedVideoAdCompleted();
        }
    }

    void didDismissRewardedVideo(CBLocation location)
    {
    	if(debug)
		{
			Debug.Log("ChartboostService - didDismissRewardedVideo");
			Debug.Log("CBLocation:");
			Debug.Log(location);
		}
    	// AdService does not subscribe to this event; rewarded-video dismissal reaches it only
    	// from Unity Ads.
    	if (chartboostRewardedVideoAdDismissed != null)
        {
        	chartboostRewardedVideoAdDismissed();
        }
    }
    #endregion

    #region MOREAPPS

    public bool IsMoreAppsLoaded()
    {
    	// More Apps follows the same query, cache and callback pattern as the other two ad kinds.
    	// There is no show method for it in this class.
    	bool hasMoreApps = Chartboost.hasMoreApps(CBLocation.Default);
        if(debug)
		{
			Debug.Log("ChartboostService - MoreAppsLoaded:");
			Debug.Log(hasMoreApps);
		}
        return hasMoreApps;
	}

	public void LoadMoreApps()
    {
    	if(!moreAppsLoaded)
		  {
		   if(debug)
			Debug.Log("ChartboostService - LoadMoreApps");
		   Chartboost.cacheMoreApps(CBLocation.Default);
		  }
    }	

    void HandledidCacheMoreApps(CBLocation location)
    {
        if(debug)
		{
			Debug.Log("ChartboostService - ReceiveMoreApps");
			Debug.Log("CBLocation:");
			Debug.Log(location);
		}
    }

    void HandledidFailToLoadMoreApps(CBLocation location, CBImpressionError error)
    {
		if(debug)
		{
			Debug.Log("ChartboostService - OnFailedToReceiveMoreApps");
			Debug.Log("CBLocation:");
			Debug.Log(location);
			Debug.Log("Error:");
			Debug.Log(error);
		}
    	if (chartboostMoreAppsFailedToReceive != null)
        {
        	chartboostMoreAppsFailedToReceive();
        }
    }

    void HandledidClickMoreApps(CBLocation location)
    {
        if(debug)
		{
			Debug.Log("ChartboostService - ClickedMoreApps");
			Debug.Log("CBLocation:");
			Debug.Log(location);
		}
    	if (chartboostMoreAppsClicked != null)
        {
        	chartboostMoreAppsClicked();
        }
    }

    void HandledidDismissMoreApps(CBLocation location)
    {
        if(debug)
		{
			Debug.Log("ChartboostService - MoreAppsDismissed");
			Debug.Log("CBLocation:");
			Debug.Log(location);
		}
        if (chartboostMoreAppsDismissed != null)
        {
        	chartboostMoreAppsDismissed();
        }
    }
    #endregion
}
