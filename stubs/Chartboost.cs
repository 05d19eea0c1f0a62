// Stand-in for the Chartboost plugin (namespace ChartboostSDK), an ad service that can't be had here.
// A cache request fills on a later frame; a shown ad is displayed on the next frame and dismissed
// after a few seconds, and must be cached again (automatically only while auto caching is on).
// Chartboost.NoFill makes cache requests fail; Chartboost.CloseVideoEarly dismisses a rewarded
// video before it completes.
using System;
using UnityEngine;

namespace ChartboostSDK
{
    public class CBLocation
    {
        public static CBLocation Default { get { return new CBLocation(); } }
        public override string ToString() { return "Default"; }
    }

    public enum CBImpressionError { Internal, NoAdFound }

    public static class Chartboost
    {
        public static bool NoFill;
        public static bool CloseVideoEarly;
        const float PlaySeconds = 3f;
        const float EarlyCloseSeconds = 1f;

        static bool sAutoCacheAds = true;
        static bool sHasInterstitial;
        static bool sHasRewardedVideo;

        public static event Action<bool> didInitialize;
        public static event Action<CBLocation, CBImpressionError> didFailToLoadInterstitial;
        public static event Action<CBLocation> didCacheInterstitial;
        public static event Action<CBLocation> didDismissInterstitial;
        public static event Action<CBLocation> didDisplayInterstitial;
        public static event Action<CBLocation, CBImpressionError> didFailToLoadRewardedVideo;
        public static event Action<CBLocation> didCacheRewardedVideo;
        public static event Action<CBLocation> didDisplayRewardedVideo;
        public static event Action<CBLocation> didDismissRewardedVideo;
        public static event Action<CBLocation, int> didCompleteRewardedVideo;

        public static void setAutoCacheAds(bool autoCacheAds) { sAutoCacheAds = autoCacheAds; }

        /// <summary>
        /// Nothing is fetched: a queued step marks the ad cached, or fails with NoAdFound if NoFill
        /// is set, whereas Chartboost downloads an ad from its servers.
        /// </summary>
        public static void cacheInterstitial(CBLocation location)
        {
            Engine.Enqueue(() =>
            {
                if (NoFill) { if (didFailToLoadInterstitial != null) didFailToLoadInterstitial(location, CBImpressionError.NoAdFound); return; }
                sHasInterstitial = true;
                if (didCacheInterstitial != null) didCacheInterstitial(location);
            });
        }

        public static void showInterstitial(CBLocation location)
        {
            if (!sHasInterstitial) return;
            sHasInterstitial = false;
            Engine.Enqueue(() =>
            {
                if (didDisplayInterstitial != null) didDisplayInterstitial(location);
                // No ad appears on screen; it is dismissed after a fixed PlaySeconds, whereas in
                // Chartboost the user closes it.
                Engine.Schedule(PlaySeconds, () =>
                {
                    if (didDismissInterstitial != null) didDismissInterstitial(location);
                    if (sAutoCacheAds) cacheInterstitial(location);
                });
            });
        }

        /// <summary>
        /// The location is ignored, whereas Chartboost checks the cache for that location.
        /// </summary>
        public static bool hasInterstitial(CBLocation location) { return sHasInterstitial; }

        public static void cacheRewardedVideo(CBLocation location)
        {
            Engine.Enqueue(() =>
            {
                if (NoFill) { if (didFailToLoadRewardedVideo != null) didFailToLoadRewardedVideo(location, CBImpressionError.NoAdFound); return; }
                sHasRewardedVideo = true;
                if (didCacheRewardedVideo != null) didCacheRewardedVideo(location);
            });
        }

        /// <summary>The video is displayed on the next frame; it completes, then is dismissed.</summary>
        public static void showRewardedVideo(CBLocation location)
        {
            if (!sHasRewardedVideo) return;
            sHasRewardedVideo = false;
            bool early = CloseVideoEarly;
            Engine.Enqueue(() =>
            {
                if (didDisplayRewardedVideo != null) didDisplayRewardedVideo(location);
                Engine.Schedule(early ? EarlyCloseSeconds : PlaySeconds, () =>
                {
                    if (!early && didCompleteRewardedVideo != null) didCompleteRewardedVideo(location, 0);
                    if (didDismissRewardedVideo != null) didDismissRewardedVideo(location);
                    if (sAutoCacheAds) cacheRewardedVideo(location);
                });
            });
        }

        public static bool hasRewardedVideo(CBLocation location) { return sHasRewardedVideo; }
    }
}
