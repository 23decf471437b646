/*
 * Shows Unity Ads videos from the "rewardedVideo" placement and turns the SDK's show result into
 * events. A finished view raises the completed event, and a skip or a failure both raise the
 * dismissed event. The presented event fires right after Show is called, before any result
 * arrives.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public delegate void UnityAdsRewardedVideoAdPresentedHandler();
public delegate void UnityAdsRewardedVideoAdDismissedHandler();
public delegate void UnityAdsRewardedVideoAdCompletedHandler();

public class UnityAdsService : MonoBehaviour
{
	public event UnityAdsRewardedVideoAdPresentedHandler unityAdsRewardedVideoAdPresented;
    public event UnityAdsRewardedVideoAdDismissedHandler unityAdsRewardedVideoAdDismissed;
    public event UnityAdsRewardedVideoAdCompletedHandler unityAdsRewardedVideoAdCompleted;
    public bool debug = false;

    public bool IsRewardedVideoAdLoaded()
    {    
        if(debug)
		{    	
			Debug.Log("Unity Ads Service - rewarded video loaded:");
			Debug.Log(Advertisement.IsReady("rewardedVideo"));
        }

        return Advertisement.IsReady("rewardedVideo");
    }

    // show rewared video ad
	public void ShowRewardedVideoAd()
	{
		var options = new ShowOptions
        {
            resultCallback = HandleShowResult
        };

        // Show returns at once; the outcome comes later through HandleShowResult.
        Advertisement.Show("rewardedVideo", options);

        if (unityAdsRewardedVideoAdPresented != null)
        {
        	unityAdsRewardedVideoAdPresented();
        }
	}

    private void HandleShowResult(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                if(debug)
					Debug.Log("Unity Ads Service - The ad was successfully shown.");
                if (unityAdsRewardedVideoAdCompleted != null)
        		{
        			unityAdsRewardedVideoAdCompleted();
		        }
                break;
            case ShowResult.Skipped:
                if(debug)
					Debug.Log("Unity Ads Service - The ad was skipped before reaching the end.");
                if (unityAdsRewardedVideoAdDismissed != null)
		        {
		        	unityAdsRewardedVideoAdDismissed();
		        }
                break;
            // A failure is reported the same way as a skip, so listeners cannot tell the two
            // apart.
            case ShowResult.Failed:
                if(debug)
					Debug.LogError("Unity Ads Service - The ad failed to be shown.");
                if (unityAdsRewardedVideoAdDismissed != null)
		        {
		        	unityAdsRewardedVideoAdDismissed();
		        }
                break;
        }
    }
}
