/*
 * Wraps the Unity Ads SDK as one rewarded-video provider that reports through the base class
 * events. The Instance getter finds or creates the component and runs Init, which starts the SDK.
 * Readiness is then polled in Update and raised as a load event, and a shown video's outcome
 * returns through HandleShowResult as a watched event. Interstitials are not offered.
 */
using System;
 using UnityEngine;
using UnityEngine.Advertisements;

public class DRAVATROUnityAds : DRAVATROAdsInterface
{
    
    int mPollingFrameCnt;

	static DRAVATROUnityAds mInstance = null;

	/// <summary>
	/// Interstitials are unsupported: loading reports false at once, showing only logs, and
	/// readiness is always false.
	/// </summary>
	public override void LoadInterstitialAd(Action<bool> onLoad)
	{
        DRAVATROUtils.Instance.Log("DRAVATRO Ads UnityAdss LoadInterstitialAd");
        if(onLoad != null)
            onLoad(false);
    }
	
	public override void ShowInterstitialAd(Action onShow, Action onDismiss)
	{
        DRAVATROUtils.Instance.Log("DRAVATRO Ads UnityAdss ShowInterstitialAd");
    }
	
	public override bool IsInterstialAdReady()
	{
		return false;
	}

	/// <summary>
	/// Only logs; availability comes from the SDK's own readiness, which Update polls.
	/// </summary>
	public override void LoadRewardedVideoAd()
	{
        DRAVATROUtils.Instance.Log("DRAVATRO Ads UnityAdss LoadRewardedVideoAd");
    }

	public override void ShowRewardedVideoAd()
	{
        if (IsRewardedVideoAdReady())
        {
            DRAVATROUtils.Instance.Log("DRAVATRO Ads UnityAdss Showing Video");
           
            ShowOptions options = new ShowOptions();
            options.resultCallback = HandleShowResult;
            // HandleShowResult receives the outcome, which is how the watched event reaches the
            // manager.
            Advertisement.Show("rewardedVideoZone", options);
        }
    }

	public override  bool IsRewardedVideoAdReady()
	{
        return Advertisement.IsReady ("rewardedVideoZone");
	}

    /// <summary>
    /// Finished maps to true, while Skipped and Failed both map to false, so only a completed video
    /// counts as watched.
    /// </summary>
    void HandleShowResult(ShowResult result)
    {
        if (result == ShowResult.Finished)
        {
            DRAVATROUtils.Instance.Log("DRAVATRO Ads UnityAdss Video completed - Offer a reward to the player");
            ThrowOnRewardedVideoWatchedEvent(true);
        }
        else if (result == ShowResult.Skipped)
        {
            DRAVATROUtils.Instance.Log("DRAVATRO Ads UnityAdss Video was skipped - Do NOT reward the player");
            ThrowOnRewardedVideoWatchedEvent(false);
        }
        else if (result == ShowResult.Failed)
        {
            DRAVATROUtils.Instance.Log("DRAVATRO Ads UnityAdss Video failed to show");
            ThrowOnRewardedVideoWatchedEvent(false);
        }
    }

	public static DRAVATROUnityAds Instance
	{
		get
		{
			// Init runs only when this getter first fills mInstance, whether an existing component
			// was found or a new one was made.
			if(mInstance == null)
			{
				mInstance = FindObjectOfType(typeof(DRAVATROUnityAds)) as DRAVATROUnityAds;
				if( mInstance == null )
				{
					mInstance = new GameObject().AddComponent<DRAVATROUnityAds>();
					mInstance.gameObject.name = mInstance.GetType().Name;
				}

				if(mInstance != null)
				{
					mInstance.Init();
				}
			}
			return mInstance;
		}
	}

    void Init()
    {
        if (Advertisement.isSupported)
        {
		   Advertisement.debugMode = true;
            Advertisement.Initialize(DRAVATROSingleManager<GameLoader>.Instance.mUnityAdsIDAndroid);
            DRAVATROUtils.Instance.Log("DRAVATRO Ads UnityAdss Init");
        }

        // Runs even when the SDK is unsupported, so the object outlives scene loads either way.
        DontDestroyOnLoad(gameObject);
	}
	
	void Start ()
    {
	}
	
	void Update ()
    {
        mPollingFrameCnt++;
        // The counter passes 200 on every 201st frame, so the current readiness, true or false, is
        // reported about every 201 frames.
        if (mPollingFrameCnt > 200)
        {
            mPollingFrameCnt = 0;

            ThrowOnRewardedVideoLoadEvent(IsRewardedVideoAdReady());
        }
    }
}
