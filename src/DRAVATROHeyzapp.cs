/*
 * Wraps the Heyzap SDK's interstitial and incentivized ads behind DRAVATROAdsInterface. The first
 * access to Instance calls Initialize, which starts the SDK with GameLoader's key and automatic
 * fetching turned off. Initialize then registers display listeners that turn the SDK's state
 * strings into stored callbacks and the base class's rewarded-video events. Every public method
 * does nothing or returns false until that initialization has run.
 */
using System;
using UnityEngine;

public class DRAVATROHeyzapp : DRAVATROAdsInterface
{
    private Action<bool> mOnInterstitialLoadAction;
    private Action mOnInterstitialDismissAction;
    private Action mOnInterstitialShowedAction;

    private bool mInitialized;
    private bool mInterstisialsAdRequested;
    private bool mIncentivizedVideoAdRequested;

    private static DRAVATROHeyzapp mInstance = null;

    #region Methods
    public override void LoadInterstitialAd(Action<bool> onLoad)
    {
        // Each call starts a new fetch and replaces the stored callback. The listener invokes that
        // callback once, on the next available or fetch_failed state, and then clears it.
        if (!mInitialized) { return; }

        mOnInterstitialLoadAction = onLoad;
        Heyzap.HZInterstitialAd.Fetch("default");
        mInterstisialsAdRequested = true;
    }
    
    public override void ShowInterstitialAd(Action onShow, Action onDismiss)
    {
        if (!mInitialized) { return; }

        mOnInterstitialDismissAction = onDismiss;
        mOnInterstitialShowedAction = onShow;

        // Both callbacks are stored even when no ad is available, in which case nothing is shown.
        if (IsInterstialAdReady())
        {            
            Heyzap.HZInterstitialAd.ShowWithOptions(new Heyzap.HZShowOptions() { Tag = "default" });
        }
    }

    public override bool IsInterstialAdReady()
    {
        if (!mInitialized) { return false; }
        // All interstitial calls use the "default" tag, so fetch, availability and show all refer
        // to the same ad.
        return Heyzap.HZInterstitialAd.IsAvailable("default");
    }

    public override void LoadRewardedVideoAd()
    {
        if (!mInitialized) { return; }

        // Only one incentivized fetch runs at a time; the listener clears the flag on available or
        // fetch_failed.
        if (mIncentivizedVideoAdRequested) { return; }

        DRAVATROUtils.Instance.Log("DRAVATROHeyzap LoadRewardedVideoAd ");
        Heyzap.HZIncentivizedAd.Fetch();
        mIncentivizedVideoAdRequested = true;
    }

    public override void ShowRewardedVideoAd()
    {
        if (!mInitialized) { return; }

        if (IsRewardedVideoAdReady())
        {
            DRAVATROUtils.Instance.Log("DRAVATROHeyzap ShowRewardedVideoAd ");
            Heyzap.HZIncentivizedAd.Show();
        }
    }

    public override bool IsRewardedVideoAdReady()
    {
        if (!mInitialized) { return false; }
        return Heyzap.HZIncentivizedAd.IsAvailable();
    }
    #endregion

    #region Instance
     

    public static DRAVATROHeyzapp Instance
    {
        get
        {
            if (mInstance == null)
            {
                mInstance = FindObjectOfType(typeof(DRAVATROHeyzapp)) as DRAVATROHeyzapp;

                if (mInstance == null)
                {
                    mInstance = new GameObject().AddComponent<DRAVATROHeyzapp>();
                    mInstance.gameObject.name = mInstance.GetType().Name;
                }

                // Initialize is called only here, so its first Instance access is what makes the
                // wrapper usable.
                if (mInstance != null)
                {
                    mInstance.Initialize();
                }
            }

            return mInstance;
        }
    }
    #endregion

    #region Private


    private void Initialize()
    {
        if (mInitialized) { return; }
         

        DontDestroyOnLoad(gameObject);
        // Automatic fetching is disabled, so ads load only through the explicit Fetch calls in the
        // Load methods.
        Heyzap.HeyzapAds.Start(DRAVATROSingleManager<GameLoader>.Instance.mHeyzapKey, Heyzap.HeyzapAds.FLAG_DISABLE_AUTOMATIC_FETCHING);

        Heyzap.HZInterstitialAd.SetDisplayListener((string adState, string adTag) =>
        {
            DRAVATROUtils.Instance.Log("DRAVATROHeyzap HZInterstitialAd Callback " + adState);

            if (adState.Equals("show"))
            {
                if (mOnInterstitialShowedAction != null) { mOnInterstitialShowedAction(); }
            }

            if (adState.Equals("hide"))
            {
                if (mOnInterstitialDismissAction != null) { mOnInterstitialDismissAction(); }
            }

            if (adState.Equals("click"))
            {
                
            }

            if (adState.Equals("failed"))
            {
                
            }

            if (adState.Equals("available"))
            {
                mInterstisialsAdRequested = false;
                if (mOnInterstitialLoadAction != null) { mOnInterstitialLoadAction(true); }
                // Cleared so that a later state change cannot reuse a callback meant for an
                // earlier fetch.
                mOnInterstitialLoadAction = null;
            }

            if (adState.Equals("fetch_failed"))
            {
                mInterstisialsAdRequested = false;
                if (mOnInterstitialLoadAction != null) { mOnInterstitialLoadAction(false); }
                mOnInterstitialLoadAction = null;
            }


            if (adState.Equals("audio_starting"))
            {
                                
            }

            if (adState.Equals("audio_finished"))
            {
                
            }
        });

        Heyzap.HZIncentivizedAd.SetDisplayListener((string adState, string adTag) =>
        {
            DRAVATROUtils.Instance.Log("DRAVATROHeyzap HZIncentivizedAd Callback " + adState);

            if (adState.Equals("show"))
            {
               
            }

            if (adState.Equals("hide"))
            {
                
            }

            if (adState.Equals("click"))
            {
                
            }

            if (adState.Equals("failed"))
            {
                
            }

            if (adState.Equals("available"))
            {
                mIncentivizedVideoAdRequested = false;
                ThrowOnRewardedVideoLoadEvent(true);
            }

            if (adState.Equals("fetch_failed"))
            {
                mIncentivizedVideoAdRequested = false;
                ThrowOnRewardedVideoLoadEvent(false);
            }

            // The watched result comes from these two states; show and hide are ignored for
            // incentivized ads.
            if (adState.Equals("incentivized_result_complete"))
            {
                ThrowOnRewardedVideoWatchedEvent(true);
            }

            if (adState.Equals("incentivized_result_incomplete"))
            {
                ThrowOnRewardedVideoWatchedEvent(false);
            }
        });

        // Set last, after both listeners are registered, so the public methods stay inert until
        // events can be received.
        mInitialized = true;

    }
    #endregion
}
