// Stand-in for the AdMob plugin (namespace GoogleMobileAds.Api), an ad service that can't be had here.
// A request fills on a later frame; a shown ad opens on the next frame and closes after a few
// seconds, and must be loaded again. MobileAds.NoFill makes requests fail; MobileAds.CloseVideoEarly
// closes a rewarded video before its reward.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public enum Gender { Unknown, Male, Female }
    public enum AdPosition { Top, Bottom }

    public class AdSize
    {
        public static AdSize Banner { get { return new AdSize(); } }
    }

    public class AdRequest
    {
        public class Builder
        {
            /// <summary>
            /// Each builder call here ignores its argument and Build gives an empty request, unlike
            /// the AdMob plugin, whose builder carries keywords, targeting and extras into the
            /// request it builds.
            /// </summary>
            public Builder AddKeyword(string keyword) { return this; }
            public Builder SetGender(Gender gender) { return this; }
            public Builder SetBirthday(DateTime birthday) { return this; }
            public Builder TagForChildDirectedTreatment(bool tagForChildDirectedTreatment) { return this; }
            public Builder AddExtra(string key, string value) { return this; }
            public AdRequest Build() { return new AdRequest(); }
        }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public static class MobileAds
    {
        public static bool NoFill;
        public static bool CloseVideoEarly;
        internal const float PlaySeconds = 3f;
        internal const float EarlyCloseSeconds = 1f;

        /// <summary>
        /// Does nothing in this stub, unlike the AdMob plugin, which starts the SDK for that app
        /// id.
        /// </summary>
        public static void Initialize(string appId) { }

        internal static AdFailedToLoadEventArgs NoFillArgs() { return new AdFailedToLoadEventArgs { Message = "No fill" }; }
    }

    /// <summary>OnScreen holds the banners being shown.</summary>
    public class BannerView
    {
        public static readonly List<BannerView> OnScreen = new List<BannerView>();
        bool mDestroyed;

        /// <summary>
        /// The ad unit id, size and position are ignored in this stub, unlike the AdMob plugin,
        /// which requests ads for that unit and places the banner at that size and position.
        /// </summary>
        public BannerView(string adUnitId, AdSize adSize, AdPosition position) { }
        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        public void LoadAd(AdRequest request)
        {
            Engine.Enqueue(() =>
            {
                if (mDestroyed) return;
                if (MobileAds.NoFill) { if (OnAdFailedToLoad != null) OnAdFailedToLoad(this, MobileAds.NoFillArgs()); }
                else if (OnAdLoaded != null) OnAdLoaded(this, EventArgs.Empty);
            });
        }

        public void Show() { if (!mDestroyed && !OnScreen.Contains(this)) OnScreen.Add(this); }
        public void Hide() { OnScreen.Remove(this); }
        public void Destroy() { Hide(); mDestroyed = true; }
    }

    public class InterstitialAd
    {
        bool mLoaded;
        bool mDestroyed;

        public InterstitialAd(string adUnitId) { }
        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;

        public void LoadAd(AdRequest request)
        {
            Engine.Enqueue(() =>
            {
                if (mDestroyed) return;
                if (MobileAds.NoFill) { if (OnAdFailedToLoad != null) OnAdFailedToLoad(this, MobileAds.NoFillArgs()); return; }
                mLoaded = true;
                if (OnAdLoaded != null) OnAdLoaded(this, EventArgs.Empty);
            });
        }

        public bool IsLoaded() { return mLoaded; }

        public void Show()
        {
            if (!mLoaded) return;
            mLoaded = false;
            Engine.Enqueue(() =>
            {
                if (OnAdOpening != null) OnAdOpening(this, EventArgs.Empty);
                Engine.Schedule(MobileAds.PlaySeconds, () => { if (OnAdClosed != null) OnAdClosed(this, EventArgs.Empty); });
            });
        }

        public void Destroy() { mDestroyed = true; mLoaded = false; }
    }

    public class RewardBasedVideoAd
    {
        static RewardBasedVideoAd sInstance;
        bool mLoaded;

        public static RewardBasedVideoAd Instance { get { return sInstance ?? (sInstance = new RewardBasedVideoAd()); } }
        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;

        public void LoadAd(AdRequest request, string adUnitId)
        {
            Engine.Enqueue(() =>
            {
                if (MobileAds.NoFill) { if (OnAdFailedToLoad != null) OnAdFailedToLoad(this, MobileAds.NoFillArgs()); return; }
                mLoaded = true;
                if (OnAdLoaded != null) OnAdLoaded(this, EventArgs.Empty);
            });
        }

        public bool IsLoaded() { return mLoaded; }

        /// <summary>The video plays from the next frame; it rewards, then closes.</summary>
        public void Show()
        {
            if (!mLoaded) return;
            mLoaded = false;
            bool early = MobileAds.CloseVideoEarly;
            Engine.Enqueue(() => Engine.Schedule(early ? MobileAds.EarlyCloseSeconds : MobileAds.PlaySeconds, () =>
            {
                if (!early && OnAdRewarded != null) OnAdRewarded(this, EventArgs.Empty);
                if (OnAdClosed != null) OnAdClosed(this, EventArgs.Empty);
            }));
        }
    }
}
