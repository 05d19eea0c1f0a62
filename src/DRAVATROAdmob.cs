/*
 * Wraps the Google Mobile Ads SDK as a persistent Unity component that handles a top banner,
 * interstitials and rewarded videos. The static Instance property finds or creates the component,
 * keeps it across scene loads and runs setup once. During setup a subclass fills the ad unit ids,
 * then the SDK, the banner view and the rewarded video handlers are set up. SDK event handlers
 * only raise flags; Update drains those flags each frame, clears the request guards and then runs
 * the caller's interstitial callbacks or raises the rewarded video events. Each interstitial is
 * destroyed after it fails to load or is closed, so the next LoadInterstitialAd builds a new one.
 */
using UnityEngine;
using GoogleMobileAds.Api;
using System;

public abstract class DRAVATROAdmob : DRAVATROAdsInterface
{
    protected BannerView mBannerView;
    protected InterstitialAd mInterstitialAD;
    /// <summary>
    /// Shared SDK rewarded video object taken during setup; the rewarded load and ready calls
    /// dereference it, so Instance must have run setup first.
    /// </summary>
    protected RewardBasedVideoAd mRewardBasedVideoAd;

    protected string mBannerID;
    protected string mAppID;
    protected string mInterstitialID;
    protected string mRewardedVidoeID;

    /// <summary>
    /// Stored by LoadInterstitialAd and ShowInterstitialAd; Update runs the matching callback when
    /// an SDK event arrives and clears it afterwards.
    /// </summary>
    Action<bool> mOnInterstitialLoadAction;
    Action mOnInterstitialDismissAction;
    Action mOnInterstitialShowedAction;

    /// <summary>
    /// Set by Instance after the first Initialize; Initialize returns early once it is true.
    /// </summary>
    static bool mInitialized = false;

    /// <summary>
    /// Request guards: true from a load call until Update handles that ad's next SDK event, so
    /// repeated load calls in between are ignored.
    /// </summary>
    bool mInterstisialsAdRequested;
    bool mRewardedVideoAdRequested;
    /// <summary>
    /// Records that the rewarded video granted its reward and is held until the close event decides
    /// which result to report.
    /// </summary>
    bool mRewardSucceeded;
    /// <summary>
    /// True while the banner should be visible; a load that finishes after HideBanner sees false
    /// and does not show the banner.
    /// </summary>
    bool mLoadBannerRequested;

    /// <summary>
    /// Set by the SDK event handlers and consumed by Update on the next frame.
    /// </summary>
    bool mRewardedVideoClosed;
    bool mRewardedVideoWatched;
    bool mRewardedVideoLoaded;
    bool mRewardedVideoLoadFailed;

    bool mInterstitialLoaded;
    bool mInterstitialLoadFailed;
    bool mInterstitialOpened;
    bool mInterstitialClosed;

    bool mBannerAdLoaded;

    /// <summary>
    /// Subclasses copy their platform's ad unit ids into the protected id fields; this runs before
    /// any SDK call.
    /// </summary>
    protected abstract void RetreiveAdUnitIDs();

    protected DRAVATROAdmob()
    {
    }

    private static DRAVATROAdmob mInstance = null;

    #region Interstitials

    public override void LoadInterstitialAd(Action<bool> onLoad)
    {
        // Stored before the guards, so a call made while a request is in flight replaces the
        // callback that will receive the result.
        mOnInterstitialLoadAction = onLoad;

        // While a request is in flight or an ad is already loaded, no second InterstitialAd is
        // created; an ad already loaded is reported at once.
        if (mInterstisialsAdRequested)
        {
            return;
        }

        if ((mInterstitialAD != null) && (mInterstitialAD.IsLoaded()))
        {
            if (onLoad != null) { onLoad(true); }
            return;
        }

        // A fresh InterstitialAd is built for each load because Update destroys the previous one
        // after it closes or fails.
        mInterstitialAD = new InterstitialAd(mInterstitialID);

        mInterstitialAD.OnAdLoaded += OnInterstisialsLoaded;
        mInterstitialAD.OnAdOpening += OnInterstisialsOpened;
        mInterstitialAD.OnAdFailedToLoad += OnInterstisialsLoadFailed;
        mInterstitialAD.OnAdClosed += OnInterstisialsClosed;
        mInterstitialAD.LoadAd(new AdRequest.Builder()
            .AddKeyword("game")
            .SetGender(Gender.Male)
            .SetBirthday(new DateTime(1989, 4, 18))
            .TagForChildDirectedTreatment(false)
            .AddExtra("color_bg", "9B30FF")
            .Build());
        // Stays true until Update sees a load, failure, open or close event for this ad.
        mInterstisialsAdRequested = true;
    }

    public override void ShowInterstitialAd(Action onShow, Action onDismiss)
    {
        // Callbacks are stored even when no ad is loaded; in that case nothing is shown and they
        // remain until Update clears them on the next interstitial event.
        mOnInterstitialDismissAction = onDismiss;
        mOnInterstitialShowedAction = onShow;
        if ((mInterstitialAD != null) && (mInterstitialAD.IsLoaded()))
        {
            mInterstitialAD.Show();
        }   
    }

    public override bool IsInterstialAdReady()
    {
        if (mInterstitialAD == null)
        {
            return false;
        }

        return mInterstitialAD.IsLoaded();
    }

    #endregion
    #region RewardedVideo
    public override void LoadRewardedVideoAd()
    {
        DRAVATROSingletone<DRAVATROUtils>.Instance.Log("DRAVATROAdmob Try To Load Video");
        // Allows one load at a time; Update clears the guard on the loaded, failed, rewarded or
        // closed event.
        if (mRewardedVideoAdRequested)
        {
            DRAVATROSingletone<DRAVATROUtils>.Instance.Log("DRAVATROAdmob Try To Load Video Already Requested");
            return;
        }

        // The ad unit id is passed with each request rather than when the object is created.
        mRewardBasedVideoAd.LoadAd(new AdRequest.Builder()
            .AddKeyword("game")
            .SetGender(Gender.Male)
            .SetBirthday(new DateTime(1989, 4, 18))
            .TagForChildDirectedTreatment(false)
            .AddExtra("color_bg", "9B30FF")
            .Build(), mRewardedVidoeID);
        mRewardedVideoAdRequested = true;
    }
    public override void ShowRewardedVideoAd()
    {
        if (mRewardBasedVideoAd != null)
        {
            DRAVATROSingletone<DRAVATROUtils>.Instance.Log("DRAVATROAdmob Try To Show Video");
            if (mRewardBasedVideoAd.IsLoaded())
            {
                DRAVATROSingletone<DRAVATROUtils>.Instance.Log("DRAVATROAdmob Try To Show Video Video Loaded");
                // Clearing the flag before showing keeps a reward from an earlier showing from
                // being reported for this one.
                mRewardSucceeded = false;
                mRewardBasedVideoAd.Show();
            }
        }
    }

    public override bool IsRewardedVideoAdReady()
    {
        return mRewardBasedVideoAd.IsLoaded();
    }
    #endregion

    public static DRAVATROAdmob Instance
    {
        get
        {
            if (mInstance == null)
            {
                // Prefers a component already in the scene; a new GameObject with the Android
                // subclass is made only when none exists.
                mInstance = FindObjectOfType(typeof(DRAVATROAdmob)) as DRAVATROAdmob;
                if (mInstance == null)
                {
					mInstance = new GameObject().AddComponent<AndroidAdmob>();
                    mInstance.gameObject.name = mInstance.GetType().Name;
                }

                // Persisting the object keeps the handlers, flags and Update running across scene
                // changes.
                mInstance.MakeDontDestroy();
                mInstance.Initialize();
                // Set after Initialize, so the first call passes the guard and later ones return
                // early.
                mInitialized = true;
            }
            return mInstance;
        }
    }

    void MakeDontDestroy()
    {
        DontDestroyOnLoad(gameObject);
    }

    private void Initialize()
    {
        if (mInitialized)
        {
            return;
        }

        // The ids must be in place before OnPostInitialize passes them to MobileAds.Initialize and
        // the BannerView constructor.
        RetreiveAdUnitIDs();

        OnPostInitialize();
    }

    protected void OnPostInitialize()
    {
        MobileAds.Initialize(mAppID);

        // The banner is created here but is not loaded or shown until ShowBanner.
        mBannerView = new BannerView(mBannerID, AdSize.Banner, AdPosition.Top);

        // RewardBasedVideoAd.Instance is a single SDK-wide object, so its handlers are attached
        // once here rather than on every load.
        mRewardBasedVideoAd = RewardBasedVideoAd.Instance;

        mRewardBasedVideoAd.OnAdLoaded += OnRewardVideoLoaded;
        mRewardBasedVideoAd.OnAdRewarded += OnRewardVideoWathced;
        mRewardBasedVideoAd.OnAdClosed += OnRewardVideoClosed;
        mRewardBasedVideoAd.OnAdFailedToLoad += OnRewardVideoFailedToLoaded;
    }

    public void ShowBanner()
    {
        if (mBannerView == null)
        {
            mBannerView = new BannerView(mBannerID, AdSize.Banner, AdPosition.Top);
        }
        // Handlers are attached on each call and removed either when Update handles the load or in
        // HideBanner.
        mBannerView.OnAdFailedToLoad += OnBannerFailToLoaded;
        mBannerView.OnAdLoaded += OnBannerAdLoaded;

        mBannerView.LoadAd(new AdRequest.Builder()
            .AddKeyword("game")
            .SetGender(Gender.Male)
            .SetBirthday(new DateTime(1989, 1, 1))
            .TagForChildDirectedTreatment(false)
            .AddExtra("color_bg", "9B30FF")
            .Build());
        // Update shows the loaded banner only while this is still true.
        mLoadBannerRequested = true;
        DRAVATROSingletone<DRAVATROUtils>.Instance.Log("DRAVATROAdmob LoadBanner");
    }

    public void HideBanner()
    {
        if (mBannerView != null)
        {
            mBannerView.OnAdLoaded -= OnBannerAdLoaded;
            mBannerView.OnAdFailedToLoad -= OnBannerFailToLoaded;
            mBannerView.Hide();
            DRAVATROSingletone<DRAVATROUtils>.Instance.Log("DRAVATROAdmob HideBanner");
        }
        // Cleared even when there is no view, so a pending load will not show the banner.
        mLoadBannerRequested = false;
    }

    public void DestroyBanner()
    {
        // Hiding first detaches the handlers and clears the show request, and only then is the
        // view destroyed and set to null.
        HideBanner();
        if (mBannerView != null)
        {
            mBannerView.Destroy();
            mBannerView = null;
        }
    }

    protected void OnBannerAdLoaded(object sender, EventArgs args)
    {
        DRAVATROSingletone<DRAVATROUtils>.Instance.Log("DRAVATROAdmob OnBannerAdLoaded");
        mBannerAdLoaded = true;
    }

    protected void OnBannerFailToLoaded(object sender, AdFailedToLoadEventArgs args)
    {
        // A failed load is only logged; no flag is set, so Update does nothing and the handlers
        // stay attached.
        DRAVATROSingletone<DRAVATROUtils>.Instance.Log("DRAVATROAdmob OnBannerFailToLoaded, " + args.Message);
    }

    protected void OnInterstisialsLoaded(object sender, EventArgs args)
    {
        DRAVATROSingletone<DRAVATROUtils>.Instance.Log("DRAVATROAdmob OnInterstisialsLoaded");
        mInterstitialLoaded = true;
    }

    protected void OnInterstisialsLoadFailed(object sender, EventArgs args)
    {
        DRAVATROSingletone<DRAVATROUtils>.Instance.Log("DRAVATROAdmob OnInterstisialsLoadFailed");
        mInterstitialLoadFailed = true;
    }

    protected void OnInterstisialsOpened(object sender, EventArgs args)
    {
        mInterstitialOpened = true;
    }

    protected void OnInterstisialsClosed(object sender, EventArgs args)
    {
        DRAVATROSingletone<DRAVATROUtils>.Instance.Log("DRAVATROAdmob OnInterstisialsClosed");
        mInterstitialClosed = true;
    }

    /// <summary>
    /// Requires mInterstitialAD to be non-null; it detaches the four handlers attached in
    /// LoadInterstitialAd, destroys the ad and nulls the field so IsInterstialAdReady reports
    /// false.
    /// </summary>
    protected void ResetInterstitial()
    {
        mInterstitialAD.OnAdLoaded -= OnInterstisialsLoaded;
        mInterstitialAD.OnAdOpening -= OnInterstisialsOpened;
        mInterstitialAD.OnAdFailedToLoad -= OnInterstisialsLoadFailed;
        mInterstitialAD.OnAdClosed -= OnInterstisialsClosed;
        mInterstitialAD.Destroy();
        mInterstitialAD = null;
    }

    protected void OnRewardVideoLoaded(object sender, EventArgs args)
    {
        DRAVATROSingletone<DRAVATROUtils>.Instance.Log("DRAVATROAdmob OnRewardVideoLoaded");
        mRewardedVideoLoaded = true;
    }
    protected void OnRewardVideoFailedToLoaded(object sender, EventArgs args)
    {
        DRAVATROSingletone<DRAVATROUtils>.Instance.Log("DRAVATROAdmob OnRewardVideoFailedToLoaded");
        mRewardedVideoLoadFailed = true;
    }
    protected void OnRewardVideoWathced(object sender, EventArgs args)
    {
        DRAVATROSingletone<DRAVATROUtils>.Instance.Log("DRAVATROAdmob OnRewardVideoWathced");
        // A reward only marks success here; the result is reported when the video closes.
        mRewardedVideoWatched = true;
    }
    protected void OnRewardVideoClosed(object sender, EventArgs args)
    {
        DRAVATROSingletone<DRAVATROUtils>.Instance.Log("DRAVATROAdmob OnRewardVideoClosed");
        mRewardedVideoClosed = true;
    }

    /// <summary>
    /// Runs each frame on Unity's main loop and turns handler flags into callbacks and events, so
    /// game code runs inside a frame update; several events arriving between two frames are all
    /// handled in one pass, in this order.
    /// </summary>
    void Update()
    {
        if (mInterstitialLoaded)
        {
            mInterstitialLoaded = false;
            mInterstisialsAdRequested = false;

            if (mOnInterstitialLoadAction != null)
            {
                mOnInterstitialLoadAction(true);
            }

            // Show and dismiss callbacks are dropped here, so ShowInterstitialAd must be called
            // after the load result is reported for them to take effect.
            mOnInterstitialShowedAction = null;
            mOnInterstitialDismissAction = null;
            mOnInterstitialLoadAction = null;
        }

        if (mInterstitialLoadFailed)
        {
            mInterstitialLoadFailed = false;
            mInterstisialsAdRequested = false;

            if (mOnInterstitialLoadAction != null)
            {
                mOnInterstitialLoadAction(false);
            }
            mOnInterstitialShowedAction = null;
            mOnInterstitialDismissAction = null;
            mOnInterstitialLoadAction = null;

            // The failed ad is destroyed so the next LoadInterstitialAd builds a new one.
            ResetInterstitial();
        }

        if (mInterstitialOpened)
        {
            mInterstitialOpened = false;
            mInterstisialsAdRequested = false;

            if (mOnInterstitialShowedAction != null)
            {
                mOnInterstitialShowedAction();
            }
            // The dismiss callback is kept for the close event that follows.
            mOnInterstitialLoadAction = null;
            mOnInterstitialShowedAction = null;
        }

        if (mInterstitialClosed)
        {
            mInterstitialClosed = false;
            mInterstisialsAdRequested = false;

            if (mOnInterstitialDismissAction != null)
            {
                mOnInterstitialDismissAction();
            }
            mOnInterstitialShowedAction = null;
            mOnInterstitialDismissAction = null;
            mOnInterstitialLoadAction = null;

            // The closed ad is destroyed, so another interstitial needs a new LoadInterstitialAd
            // call.
            ResetInterstitial();
        }

        if (mRewardedVideoLoaded)
        {
            mRewardedVideoLoaded = false;
            mRewardedVideoAdRequested = false;

            mRewardSucceeded = false;

            ThrowOnRewardedVideoLoadEvent(true);
        }

        if (mRewardedVideoLoadFailed)
        {
            mRewardedVideoLoadFailed = false;
            mRewardedVideoAdRequested = false;

            mRewardSucceeded = false;

            ThrowOnRewardedVideoLoadEvent(false);
        }

        // This block comes before the close block, so a reward and a close in the same frame
        // report success: the flag is set true here and read just below.
        if (mRewardedVideoWatched)
        {
            mRewardedVideoWatched = false;
            mRewardedVideoAdRequested = false;
            mRewardSucceeded = true;
        }

        if (mRewardedVideoClosed)
        {
            mRewardedVideoClosed = false;
            mRewardedVideoAdRequested = false;

            // Example: a video closed early raises no reward event, so mRewardSucceeded stays
            // false and listeners receive false.
            if (mRewardSucceeded)
            {
                mRewardSucceeded = false;
                ThrowOnRewardedVideoWatchedEvent(true);
            }
            else
            {
                ThrowOnRewardedVideoWatchedEvent(false);
            }
        }

        if (mBannerAdLoaded)
        {
            mBannerAdLoaded = false;
            // The view may have been destroyed between the load event and this frame.
            if (mBannerView != null)
            {
                mBannerView.OnAdLoaded -= OnBannerAdLoaded;
				mBannerView.OnAdFailedToLoad -= OnBannerFailToLoaded;

                // A HideBanner call made during loading cleared this flag, so the banner stays
                // hidden.
                if (mLoadBannerRequested)
                {
                    mBannerView.Show();
                }
            }
        }
    }
}
