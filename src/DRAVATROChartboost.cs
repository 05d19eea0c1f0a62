/*
 * Wraps the Chartboost SDK's interstitial and rewarded-video calls behind DRAVATROAdsInterface,
 * always at the default location. Load and show methods call the SDK and record pending requests
 * in flags. SDK events, subscribed in Start, clear those flags and pass results back through
 * stored callbacks or the base class's rewarded-video events. Automatic caching is turned off in
 * Start, so ads are fetched only when a Load method asks. A rewarded video's result is decided on
 * dismiss from two flags, set by the display and complete events, and both flags are reset
 * afterwards.
 */
using System;
using UnityEngine;

public class DRAVATROChartboost : DRAVATROAdsInterface
{
    /// <summary>
    /// Holds the callback from the most recent LoadInterstitialAd call; the cache and failure
    /// events invoke it, so only the latest caller hears the result.
    /// </summary>
    private Action<bool> mOnInterstitialLoadAction;
    private Action mOnInterstitialDismissAction;
    private Action mOnInterstitialShowedAction;

    /// <summary>
    /// True while an interstitial cache request is outstanding; the cache, fail and dismiss events
    /// clear it. While it is set, further LoadInterstitialAd calls only replace the callback.
    /// </summary>
    private bool mInterstisialsAdRequested;
    private bool mRewardedVideoAdRequested;
    /// <summary>
    /// Set by didCompleteRewardedVideo and read on dismiss to choose between a watched (true) and a
    /// not-watched (false) result.
    /// </summary>
    private bool mRewardedVideoWatched;
    /// <summary>
    /// Gate for the dismiss handler: a dismiss that arrives while this is false raises no watched
    /// event at all.
    /// </summary>
    private bool mReardedVideoDisplayed;
    private DelayedInvoke mRewardedVideoDisplayedInvoke;

    private static DRAVATROChartboost mInstance = null;

    public override void LoadInterstitialAd(Action<bool> onLoad)
    {
        // Stored before the pending-request check, so a call made while a request is in flight
        // takes over the callback that the eventual cache or failure event invokes.
        mOnInterstitialLoadAction = onLoad;

        if (mInterstisialsAdRequested)
        {
            return;
        }

        // If an interstitial is already cached, nothing is requested and onLoad hears true at once.
        if (IsInterstialAdReady())
        {
            if (onLoad != null) { onLoad(true); }
            return;
        }

        // Caching must be requested explicitly because Start turns off the SDK's automatic
        // caching.
        ChartboostSDK.Chartboost.cacheInterstitial(ChartboostSDK.CBLocation.Default);

        mInterstisialsAdRequested = true;
    }

    public override void ShowInterstitialAd(Action onShow, Action onDismiss)
    {
        mOnInterstitialDismissAction = onDismiss;
        mOnInterstitialShowedAction = onShow;

        // Both callbacks are stored even when nothing is ready; in that case nothing is shown and
        // this call fires neither of them.
        if (IsInterstialAdReady())
        {
            ChartboostSDK.Chartboost.showInterstitial(ChartboostSDK.CBLocation.Default);
        }
    }

    public override bool IsInterstialAdReady()
    {
        return ChartboostSDK.Chartboost.hasInterstitial(ChartboostSDK.CBLocation.Default);
    }

    public override void LoadRewardedVideoAd()
    {
        DRAVATROUtils.Instance.Log("DRAVATROChartboosts Try To Load Video");
        // Only one rewarded-video cache request runs at a time; didCacheRewardedVideo or
        // didFailToLoadRewardedVideo clears the flag.
        if (mRewardedVideoAdRequested)
        {
            DRAVATROUtils.Instance.Log("DRAVATROChartboosts Try To Load Video Already Requested");
            return;
        }

        ChartboostSDK.Chartboost.cacheRewardedVideo(ChartboostSDK.CBLocation.Default);

        mRewardedVideoAdRequested = true;
    }

    public override void ShowRewardedVideoAd()
    {
        // If no video is cached, the call does nothing and no watched event is raised.
        if (IsRewardedVideoAdReady())
        {
            DRAVATROUtils.Instance.Log("DRAVATROChartboosts Showing Video");
            ChartboostSDK.Chartboost.showRewardedVideo(ChartboostSDK.CBLocation.Default);
            // The displayed flag is set in didDisplayRewardedVideo, or half a second after showing
            // if that never comes. The dismiss cancels the delayed set.
            mRewardedVideoDisplayedInvoke = new DelayedInvoke(this, 0.5f, () => 
            {
                mReardedVideoDisplayed = true;
            });
        }
    }

    public override bool IsRewardedVideoAdReady()
    {
        return ChartboostSDK.Chartboost.hasRewardedVideo(ChartboostSDK.CBLocation.Default);
    }

    public static DRAVATROChartboost Instance
    {
        get
        {
            if (mInstance == null)
            {
                // Prefers a component already in the scene; only if none exists is a new
                // GameObject created and named after the class.
                mInstance = FindObjectOfType(typeof(DRAVATROChartboost)) as DRAVATROChartboost;

                if (mInstance == null)
                {
                    mInstance = new GameObject().AddComponent<DRAVATROChartboost>();
                    mInstance.gameObject.name = mInstance.GetType().Name;
                }
            }

            return mInstance;
        }
    }

    void Start()
    {
        // Keeps the object, and with it the event subscriptions made next, alive across scene
        // loads.
        DontDestroyOnLoad(gameObject);
        ChartboostSDK.Chartboost.setAutoCacheAds(false);
        // Handlers are attached here, so this object does not see SDK events that arrive before
        // Start runs.
        SubscribeEvents();
    }

    private void SubscribeEvents()
    {
        ChartboostSDK.Chartboost.didInitialize += didInitialize;
        ChartboostSDK.Chartboost.didFailToLoadInterstitial += didFailToLoadInterstitial;
        ChartboostSDK.Chartboost.didCacheInterstitial += didCacheInterstitial;
        ChartboostSDK.Chartboost.didDismissInterstitial += didDismissInterstitial;
        ChartboostSDK.Chartboost.didDisplayInterstitial += didDisplayInterstitial;
        ChartboostSDK.Chartboost.didFailToLoadRewardedVideo += didFailToLoadRewardedVideo;
        ChartboostSDK.Chartboost.didCacheRewardedVideo += didCacheRewardedVideo;
        ChartboostSDK.Chartboost.didDismissRewardedVideo += didDismissRewardedVideo;
        ChartboostSDK.Chartboost.didCompleteRewardedVideo += didCompleteRewardedVideo;
        ChartboostSDK.Chartboost.didDisplayRewardedVideo += didDisplayRewardedVideo;
    }

    private void ClearEvents()
    {
        ChartboostSDK.Chartboost.didInitialize -= didInitialize;
        ChartboostSDK.Chartboost.didFailToLoadInterstitial -= didFailToLoadInterstitial;
        ChartboostSDK.Chartboost.didCacheInterstitial -= didCacheInterstitial;
        ChartboostSDK.Chartboost.didDismissInterstitial -= didDismissInterstitial;
        ChartboostSDK.Chartboost.didFailToLoadRewardedVideo -= didFailToLoadRewardedVideo;
        ChartboostSDK.Chartboost.didCacheRewardedVideo -= didCacheRewardedVideo;
        ChartboostSDK.Chartboost.didDismissRewardedVideo -= didDismissRewardedVideo;
        ChartboostSDK.Chartboost.didCompleteRewardedVideo -= didCompleteRewardedVideo;
        ChartboostSDK.Chartboost.didDisplayRewardedVideo -= didDisplayRewardedVideo;
    }



    void didInitialize(bool status)
    {
        DRAVATROUtils.Instance.Log(string.Format("DRAVATROChartboosts.didInitialize: {0}", status));
    }

    void didFailToLoadInterstitial(ChartboostSDK.CBLocation location, ChartboostSDK.CBImpressionError error)
    {
        DRAVATROUtils.Instance.Log(string.Format("DRAVATROChartboosts.didFailToLoadInterstitial: {0} at location {1}", error, location));
        // Clearing the flag lets the next LoadInterstitialAd issue a fresh request.
        mInterstisialsAdRequested = false;
        if (mOnInterstitialLoadAction != null) { mOnInterstitialLoadAction(false); }
    }

    void didCacheInterstitial(ChartboostSDK.CBLocation location)
    {
        DRAVATROUtils.Instance.Log("DRAVATROChartboosts.didCacheInterstitial: " + location);
        mInterstisialsAdRequested = false;
        if (mOnInterstitialLoadAction != null) { mOnInterstitialLoadAction(true); }
    }

    void didDismissInterstitial(ChartboostSDK.CBLocation location)
    {
        DRAVATROUtils.Instance.Log("DRAVATROChartboosts.didDismissInterstitial: " + location);
        // Clearing the request flag here as well lets a new load be requested straight after an ad
        // closes.
        mInterstisialsAdRequested = false;
        if (mOnInterstitialDismissAction != null) { mOnInterstitialDismissAction(); }
    }

    void didDisplayInterstitial(ChartboostSDK.CBLocation location)
    {
        DRAVATROUtils.Instance.Log("DRAVATROChartboosts.didDisplayInterstitial: " + location);
        if (mOnInterstitialShowedAction != null) { mOnInterstitialShowedAction(); }
    }

    void didFailToLoadRewardedVideo(ChartboostSDK.CBLocation location, ChartboostSDK.CBImpressionError error)
    {
        DRAVATROUtils.Instance.Log(string.Format("DRAVATROChartboosts.didFailToLoadRewardedVideo: {0} at location {1}", error, location));
        mRewardedVideoAdRequested = false;
        // The base class's load event reports the failure, since LoadRewardedVideoAd takes no
        // per-call callback.
        ThrowOnRewardedVideoLoadEvent(false);
    }

    void didCacheRewardedVideo(ChartboostSDK.CBLocation location)
    {
        DRAVATROUtils.Instance.Log("DRAVATROChartboosts.didCacheRewardedVideo: " + location);
        mRewardedVideoAdRequested = false;
        ThrowOnRewardedVideoLoadEvent(true);
    }

    void didDisplayRewardedVideo(ChartboostSDK.CBLocation location)
    {
        DRAVATROUtils.Instance.Log("DRAVATROChartboosts.didDisplayRewardedVideo: " + location);
        mReardedVideoDisplayed = true;
    }

    void didDismissRewardedVideo(ChartboostSDK.CBLocation location)
    {
        DRAVATROUtils.Instance.Log("DRAVATROChartboosts.didDismissRewardedVideo: " + location);

        // Example: display, then complete, then dismiss raises watched(true). Display then dismiss
        // without completion raises watched(false). A dismiss with neither flag set raises
        // nothing.
        if (mReardedVideoDisplayed)
        {
            DRAVATROUtils.Instance.Log("DRAVATROChartboosts.didDismissRewardedVideo after displayerd: " + location);

            if (mRewardedVideoWatched)
            {
                mRewardedVideoWatched = false;
                ThrowOnRewardedVideoWatchedEvent(true);
            }
            else
            {
                ThrowOnRewardedVideoWatchedEvent(false);
            }
        }
        // Both flags are reset on every dismiss, so the next video starts clean.
        if (mRewardedVideoDisplayedInvoke != null) { mRewardedVideoDisplayedInvoke.Cancel(); }
        mReardedVideoDisplayed = false;
        mRewardedVideoWatched = false;
    }

    void didCompleteRewardedVideo(ChartboostSDK.CBLocation location, int reward)
    {
        DRAVATROUtils.Instance.Log(string.Format("DRAVATROChartboosts.didCompleteRewardedVideo: reward {0} at location {1}", reward, location));
        // The reward amount is only logged; the watched result is raised later, on dismiss.
        mRewardedVideoWatched = true;
    }
}
