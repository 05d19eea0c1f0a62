/*
 * Chooses which of four ad providers serves rewarded videos and relays their results. Awake
 * subscribes to every provider's load and watched events, then waits for remote config. Its
 * callback sets mInitiated and starts the first load; until then, LoadVideo and ShowVideo do
 * nothing and IsVideoAvaliable returns false. LoadVideo orders the providers by a weighted random
 * draw and loads them in a timed chain. ShowVideo plays from the first ready provider in that
 * order, and OnVideoWatched reloads and hands the result to the stored caller callback.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class DRAVATRORewardedVideoManager : DRAVATROSingleManager<DRAVATRORewardedVideoManager>
{
    /// <summary>
    /// Holds the callback given to ShowVideo until a provider reports a watched result; it stays
    /// set if no provider was ready to show.
    /// </summary>
    Action<bool> mVideoWathced;
    /// <summary>
    /// Provider order from the latest LoadVideo; index 0 is loaded first and tried first by
    /// ShowVideo.
    /// </summary>
    List<DRAVATROAdsInterface> AdsServiceList;
    bool mInitiated = false;

    public event Action OnVideoReadyEvent;
    public event Action OnVideoWatchedEvent;

    void Awake()
    {
        AdsServiceList = new List<DRAVATROAdsInterface>();

        DRAVATROAdmob.Instance.OnRewardedVideoLoadEvent += OnVideoLoaded;
        DRAVATROUnityAds.Instance.OnRewardedVideoLoadEvent += OnVideoLoaded;
        DRAVATROChartboost.Instance.OnRewardedVideoLoadEvent += OnVideoLoaded;
        DRAVATROHeyzapp.Instance.OnRewardedVideoLoadEvent += OnVideoLoaded;

        DRAVATROAdmob.Instance.OnRewardedVideoWatchedEvent += OnVideoWatched;
        DRAVATROUnityAds.Instance.OnRewardedVideoWatchedEvent += OnVideoWatched;
        DRAVATROChartboost.Instance.OnRewardedVideoWatchedEvent += OnVideoWatched;
        DRAVATROHeyzapp.Instance.OnRewardedVideoWatchedEvent += OnVideoWatched;

        // The callback ignores ok, so mInitiated is set and loading starts whether or not the
        // config was retrieved.
        RemoteConfig.Instance.Retreive((bool ok) =>
        {
            DRAVATROUtils.Instance.Log("Remote Config Retreived DRAVATRORewardedVideoManager ");
            mInitiated = true;

            LoadVideo();
        }, 3f);

    }

    void OnDestroy()
    {
        // Handlers subscribed in Awake are removed here, whether or not the config has arrived.
        DRAVATROAdmob.Instance.OnRewardedVideoLoadEvent -= OnVideoLoaded;
        DRAVATROUnityAds.Instance.OnRewardedVideoLoadEvent -= OnVideoLoaded;
        DRAVATROChartboost.Instance.OnRewardedVideoLoadEvent -= OnVideoLoaded;
        DRAVATROHeyzapp.Instance.OnRewardedVideoLoadEvent -= OnVideoLoaded;

        DRAVATROAdmob.Instance.OnRewardedVideoWatchedEvent -= OnVideoWatched;
        DRAVATROUnityAds.Instance.OnRewardedVideoWatchedEvent -= OnVideoWatched;
        DRAVATROChartboost.Instance.OnRewardedVideoWatchedEvent -= OnVideoWatched;
        DRAVATROHeyzapp.Instance.OnRewardedVideoWatchedEvent -= OnVideoWatched;
    }

    public void LoadVideo()
    {
        if (!mInitiated)
            return;

        // The list is rebuilt on every call, so each load uses a freshly drawn order.
        if (AdsServiceList.Count > 0)
            AdsServiceList.Clear();

        // Integer Range excludes its upper bound, giving 0 to 99, and the branches compare the
        // draw to running totals of the config weights. With Admob 40, UnityAds 30 and Heyzap 20,
        // draws 0-39 put Admob first, 40-69 UnityAds, 70-89 Heyzap and 90-99 Chartboost, which
        // takes the rest of 100.
        int probability = UnityEngine.Random.Range(0, 100);
        if (probability < RemoteConfig.Instance.AdmobRewarded)
        {
            AdsServiceList.Add(DRAVATROAdmob.Instance);
            AdsServiceList.Add(DRAVATROUnityAds.Instance);
            AdsServiceList.Add(DRAVATROChartboost.Instance);
            AdsServiceList.Add(DRAVATROHeyzapp.Instance);
        }
        else if (probability < RemoteConfig.Instance.AdmobRewarded + RemoteConfig.Instance.UnityAdsRewarded)
        {
            AdsServiceList.Add(DRAVATROUnityAds.Instance);
            AdsServiceList.Add(DRAVATROChartboost.Instance);
            AdsServiceList.Add(DRAVATROAdmob.Instance);
            AdsServiceList.Add(DRAVATROHeyzapp.Instance);
        }
        else if (probability < RemoteConfig.Instance.AdmobRewarded + RemoteConfig.Instance.UnityAdsRewarded + RemoteConfig.Instance.HeyzapRewarded)
        {
            AdsServiceList.Add(DRAVATROHeyzapp.Instance);
            AdsServiceList.Add(DRAVATROUnityAds.Instance);
            AdsServiceList.Add(DRAVATROChartboost.Instance);
            AdsServiceList.Add(DRAVATROAdmob.Instance);
        }
        else
        {
            AdsServiceList.Add(DRAVATROChartboost.Instance);
            AdsServiceList.Add(DRAVATROUnityAds.Instance);
            AdsServiceList.Add(DRAVATROHeyzapp.Instance);
            AdsServiceList.Add(DRAVATROAdmob.Instance);
        }

        DRAVATROUtils.Instance.Log("DRAVATRO Ads Load Rewarded Video");
        AdsServiceList[0].LoadRewardedVideoAd();
        // If the first provider is still not ready after the delay, the second is loaded, and
        // after another delay the third; the fourth is never loaded here and can only be shown if
        // it becomes ready by itself.
        new DelayedInvoke(this, 5, () =>
        {
            if (!AdsServiceList[0].IsRewardedVideoAdReady())
            {
                AdsServiceList[1].LoadRewardedVideoAd();

                new DelayedInvoke(this, 5, () =>
                {
                    if (!AdsServiceList[1].IsRewardedVideoAdReady())
                        AdsServiceList[2].LoadRewardedVideoAd();
                });
            }
        });
    }

    public void ShowVideo(Action<bool> watched = null)
    {
        if (!mInitiated)
            return;

        mVideoWathced = watched;

        DRAVATROUtils.Instance.Log("DRAVATRO Ads Show Rewarded Video");
        // Providers are tried in the drawn order, so the favoured one is shown when ready, else
        // the next ready one; if none is ready nothing is shown and this call produces no result.
        for (int i = 0; i < AdsServiceList.Count; i++)
        {
            if(AdsServiceList[i].IsRewardedVideoAdReady())
            {
                AdsServiceList[i].ShowRewardedVideoAd();
                i = AdsServiceList.Count;
                // Reloading right after the show draws a new order, so the next ShowVideo may
                // favour a different provider.
                LoadVideo();
                break;
            }

        }

    }

    public bool IsVideoAvaliable()
    {
        if (!mInitiated)
            return false;

        // All four providers are checked regardless of the drawn order, matching what ShowVideo
        // can reach with its full scan.
        return DRAVATROUnityAds.Instance.IsRewardedVideoAdReady() ||  DRAVATROChartboost.Instance.IsRewardedVideoAdReady() ||  DRAVATROAdmob.Instance.IsRewardedVideoAdReady() || DRAVATROHeyzapp.Instance.IsRewardedVideoAdReady();
    }

	/// <summary>
	/// Only successful loads are forwarded; since the Unity Ads provider reports readiness
	/// repeatedly, listeners may get this event many times for one video.
	/// </summary>
	private void OnVideoLoaded(bool loaded)
    {
        if (loaded)
        {
            if (OnVideoReadyEvent != null)
            {
                OnVideoReadyEvent();
            }
        }
    }

    void OnVideoWatched(bool wathced)
    {
        // The next load starts before any listener runs, for every result including skipped or
        // failed ones.
        LoadVideo();

        // OnVideoWatchedEvent fires only for a completed video, while the stored callback below
        // receives both true and false.
        if (wathced)
        {
            if (OnVideoWatchedEvent != null)
            {
                OnVideoWatchedEvent();
            }
        }

        // Cleared before the call so a result from a later show does not reach an old callback,
        // and a callback that shows another video keeps the new one.
        Action<bool> videoWathced = mVideoWathced;
        mVideoWathced = null;
        if (videoWathced != null)
            videoWathced(wathced);
    }
}
