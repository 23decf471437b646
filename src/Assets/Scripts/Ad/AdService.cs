/*
 * Puts several ad networks behind one component. It finds the Chartboost, AdMob, Unity Ads and
 * SpiderAds service components on named child objects and requests interstitial and video ads at
 * start. When an ad is shown, it picks the network by a fixed priority. Callbacks from the child
 * services are routed to this class's handlers and raised again as its own four public events, so
 * callers listen to one object. Rewarded-video calls wrap the video-interstitial path, and show
 * calls log Unity Analytics custom events per network plus an overall one.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

public delegate void InterstitialAdDismissedHandler();
public delegate void VideoInterstitialAdCompletedHandler();
public delegate void RewardedVideoAdCompletedHandler();
public delegate void RewardedVideoAdDismissedHandler();

public class AdService : MonoBehaviour
{
	// refs
    private ChartboostService chartboostService;
    private AdMobService admobService;
    private UnityAdsService unityAdsService;
    private SpiderAdsService spiderAdsService;
    public event InterstitialAdDismissedHandler interstitialAdDismissed;
    public event VideoInterstitialAdCompletedHandler videoInterstitialAdCompleted;
    public event RewardedVideoAdCompletedHandler rewardedVideoAdCompleted;
    public event RewardedVideoAdDismissedHandler rewardedVideoAdDismissed;
	/// <summary>
	/// Inspector switches that decide which networks are asked to load ads; some readiness and show
	/// checks below consult a network whether or not its switch is on.
	/// </summary>
	public bool chartboostInterstitialAd;
	public bool chartboostRewaredVideoAd;
	public bool admobInterstitialAd;
	public bool unityVideoInterstitials;
	public bool debug;

	// load refs at startup
    void Awake()
    {
        // Each lookup needs a child with this exact name. Unity runs Awake before OnEnable on the
        // same object, so these references are set before the events are subscribed.
        chartboostService=transform.Find("ChartboostService").GetComponent<ChartboostService>();
        admobService=transform.Find("AdMobService").GetComponent<AdMobService>();
        unityAdsService=transform.Find("UnityAdsService").GetComponent<UnityAdsService>();
        spiderAdsService=transform.Find("SpiderAdsService").GetComponent<SpiderAdsService>();
    }

    void Start()
    {
    	LoadInterstitialAds();
    	LoadRewardedVideoAd();
    }

	// register all events
	void OnEnable()
	{
		// A Chartboost interstitial failure falls back to AdMob. Chartboost rewarded completion
		// raises rewardedVideoAdCompleted. Unity Ads completion raises
		// videoInterstitialAdCompleted, and a Unity Ads skip or failure raises
		// rewardedVideoAdDismissed.
		if(chartboostService!=null)
		{
			chartboostService.chartboostInterstitialAdDismissed += OnInterstitialAdDismissed;
			chartboostService.chartboostInterstitialAdFailedToReceive += OnFailedToReceiveChartboostInterstitialAd;
			chartboostService.chartboostRewardedVideoAdFailedToReceive += OnFailedToReceiveChartboostVideoInterstitialAd;
			chartboostService.chartboostRewardedVideoAdCompleted += OnRewardedVideoAdCompleted;
        }

        if(admobService!=null)
		{
			admobService.adMobInterstitialAdDismissed += OnInterstitialAdDismissed;
        }

        if(unityAdsService!=null)
		{
			unityAdsService.unityAdsRewardedVideoAdCompleted += OnVideoInterstitialAdCompleted;
			unityAdsService.unityAdsRewardedVideoAdDismissed += OnRewardedVideoAdDismissed;
        }

        if(spiderAdsService!=null)
		{
			spiderAdsService.SpiderAdsInterstitialAdDismissed += OnInterstitialAdDismissed;
        }
	}

	// unregister all events
	void OnDisable()
	{
		// Removes exactly the handlers added in OnEnable, so no child service keeps a delegate to
		// this component after it is disabled.
		if(chartboostService!=null)
		{
			chartboostService.chartboostInterstitialAdDismissed -= OnInterstitialAdDismissed;
			chartboostService.chartboostInterstitialAdFailedToReceive -= OnFailedToReceiveChartboostInterstitialAd;
			chartboostService.chartboostRewardedVideoAdFailedToReceive -= OnFailedToReceiveChartboostVideoInterstitialAd;
			chartboostService.chartboostRewardedVideoAdCompleted -= OnRewardedVideoAdCompleted;
        }

        if(admobService!=null)
		{
			admobService.adMobInterstitialAdDismissed -= OnInterstitialAdDismissed;
        }

        if(unityAdsService!=null)
		{
			unityAdsService.unityAdsRewardedVideoAdCompleted -= OnVideoInterstitialAdCompleted;
			unityAdsService.unityAdsRewardedVideoAdDismissed -= OnRewardedVideoAdDismissed;
        }

        if(spiderAdsService!=null)
		{
			spiderAdsService.SpiderAdsInterstitialAdDismissed -= OnInterstitialAdDismissed;
        }
	}

	#region Chartboost Service
	public ChartboostService GetchartboostService()
	{
		return chartboostService;
	}	
	#endregion

	#region Spider Ads Service
	public SpiderAdsService GetSpiderAdsService()
	{
		return spiderAdsService;
	}	
	#endregion

	#region Interstitial Ad

	/// <summary>
	/// Each enabled network is asked to cache an ad unless it already reports one ready, so both
	/// can hold an ad at once and ShowInterstitialAd has a fallback.
	/// </summary>
	public void LoadInterstitialAds()
	{
		if(debug)
			Debug.Log("Adservice - Load Interstitials");
		
		if(chartboostInterstitialAd == true)
		{
			if(!chartboostService.IsInterstitialAdLoaded())
			{
				chartboostService.LoadInterstitialAd();
			}
		}
		
		if(admobInterstitialAd == true)
		{
			if(!admobService.IsInterstitialAdLoaded())
			{
				admobService.LoadInterstitialAd();
			}
        }
	}


	// called if failed to receive Chartboost InterstitialAd
	void OnFailedToReceiveChartboostInterstitialAd()
    {
        // Fallback for a failed Chartboost interstitial: request an AdMob one if AdMob is enabled
        // and has none ready.
        if(admobInterstitialAd == true)
		{
			if(!admobService.IsInterstitialAdLoaded())
			{
				admobService.LoadInterstitialAd();
			}
        }
    }

    // show next available interstitial ad
	public void ShowInterstitialAd()
    {
        // Priority is Chartboost, then AdMob, then SpiderAds. The first two are picked by
        // readiness alone, not by their switches, and SpiderAds is used whenever neither has an ad
        // ready. Example: Chartboost empty and AdMob ready, so AdMob shows and
        // newShowInterstitialAdMob plus newShowInterstitialAll are logged.
        if(chartboostService.IsInterstitialAdLoaded())
        {
	        if(debug)
				Debug.Log("chartboostService show");
	        chartboostService.ShowInterstitialAd();
	        Analytics.CustomEvent("newShowInterstitialChartboost", new Dictionary<string, object>
	        {
			    { "1_interstitial", true},
			});
        }
        
        else if(admobService.IsInterstitialAdLoaded())
		{
			if(debug)
				Debug.Log("admobService show");
 			admobService.ShowInterstitialAd();
 			Analytics.CustomEvent("newShowInterstitialAdMob", new Dictionary<string, object>
	        {
			    { "1_interstitial", true},
			});
       	}
       	else
       	{
			if(debug)
				Debug.Log("spiderAdsService show");
 			spiderAdsService.ShowAd();
 			Analytics.CustomEvent("newShowInterstitialOwn", new Dictionary<string, object>
	        {
			    { "1_interstitial", true},
			});
       	}

       	// Logged once per call whichever branch ran, so it counts every interstitial show request.
       	Analytics.CustomEvent("newShowInterstitialAll", new Dictionary<string, object>
        {
		    { "1_interstitial", true},
		});
    }

    // invokes InterstitialAdDismissed event
    void OnInterstitialAdDismissed()
    {
        if (interstitialAdDismissed != null)
        {
            interstitialAdDismissed();
        }
    }	
	#endregion

	#region Video Interstitial Ad

	public void LoadVideoInterstitialAds()
	{
		// When Chartboost video is switched on, the Unity Ads branch is never reached.
		if(chartboostRewaredVideoAd == true)
		{
			if(!chartboostService.IsRewardedVideoAdLoaded())
			{
				chartboostService.LoadRewardedVideoAd();
			}
		}

		else if(unityVideoInterstitials == true)
		{
			if(!unityAdsService.IsRewardedVideoAdLoaded())
			{
			}
		}
	}

    // called if failed to receive Chartboost video interstitial ad
	void OnFailedToReceiveChartboostVideoInterstitialAd()
    {
        if(unityVideoInterstitials == true)
		{
			if(!unityAdsService.IsRewardedVideoAdLoaded())
			{
			}
		}
    }

	// check if any video interstitial ad is loaded 
	public bool IsVideoInterstitialAdLoaded()
    {
        // Chartboost is checked regardless of chartboostRewaredVideoAd, while Unity Ads is checked
        // only when unityVideoInterstitials is on.
        if(chartboostService.IsRewardedVideoAdLoaded())
			return true;

		if(unityVideoInterstitials == true)
		{
			if (unityAdsService.IsRewardedVideoAdLoaded())
				return true;
		}
		return false;
	}	

    // show available video interstitial ad
	public void ShowVideoInterstitialAd()
    {
        if(!IsVideoInterstitialAdLoaded())
            return;
        // Same order as IsVideoInterstitialAdLoaded, so the network that let the guard pass is the
        // one shown; Unity Ads is checked again because the else branch is reached only with
        // Chartboost empty.
        if(chartboostService.IsRewardedVideoAdLoaded())
        {
        	chartboostService.ShowRewardedVideoAd();
        	Analytics.CustomEvent("newShowRewardedVideoChartboost", new Dictionary<string, object>
	        {
			    { "1_rewardedVideo", true},
			});
       	}
		else if(unityVideoInterstitials == true)
		{
			if (unityAdsService.IsRewardedVideoAdLoaded())
			{
    			unityAdsService.ShowRewardedVideoAd();
    			Analytics.CustomEvent("newShowRewardedVideoUnityAds", new Dictionary<string, object>
		        {
				    { "1_rewardedVideo", true},
				});
			}
       	}
       	Analytics.CustomEvent("newShowRewardedVideoAll", new Dictionary<string, object>
        {
		    { "1_rewardedVideo", true},
		});
    }

    // invokes VideoInterstitialAdCompleted event
    void OnVideoInterstitialAdCompleted()
    {
        if (videoInterstitialAdCompleted != null)
        {
            videoInterstitialAdCompleted();
        }
    }
	#endregion

	#region Rewarded Video Ad

	public void LoadRewardedVideoAd()
    {
		if(debug)
			Debug.Log("Adservice - Load Rewarded Video");
		// Rewarded video has no request of its own; it shares the video-interstitial loading path.
		LoadVideoInterstitialAds();
		
    }

    // check if rewarded video ad is loaded
    public bool IsRewardedVideoAdLoaded()
    {
    	return IsVideoInterstitialAdLoaded();
	}	

    // show rewared video ad
    public void ShowRewardedVideoAd()
    {
    	// A rewarded video and a video interstitial are the same ad here. Which completion event
    	// fires depends on the network that played it, as wired in OnEnable.
    	ShowVideoInterstitialAd();
    }

    // invokes rewardedVideoAdCompleted event
    void OnRewardedVideoAdCompleted()
    {
        if (rewardedVideoAdCompleted != null)
        {
            rewardedVideoAdCompleted();
        }
    }

    // invokes rewardedVideoAdDismissed event
    void OnRewardedVideoAdDismissed()
    {
        if (rewardedVideoAdDismissed != null)
        {
            rewardedVideoAdDismissed();
        }
    }
	#endregion
}
