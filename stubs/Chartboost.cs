// Stand-in for the Chartboost plugin (namespace ChartboostSDK), an ad service that can't be had here.
using System;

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
        public static event Action<bool> didInitialize;
        public static event Action<CBLocation, CBImpressionError> didFailToLoadInterstitial;
        public static event Action<CBLocation> didCacheInterstitial;
        public static event Action<CBLocation> didDismissInterstitial;
        public static event Action<CBLocation> didDisplayInterstitial;
        public static event Action<CBLocation, CBImpressionError> didFailToLoadRewardedVideo;
        public static event Action<CBLocation> didCacheRewardedVideo;
        public static event Action<CBLocation> didDismissRewardedVideo;
        public static event Action<CBLocation, int> didCompleteRewardedVideo;

        public static void setAutoCacheAds(bool autoCacheAds) { }
        public static void cacheInterstitial(CBLocation location) { }
        public static void showInterstitial(CBLocation location) { }
        public static bool hasInterstitial(CBLocation location) { return false; }
        public static void cacheRewardedVideo(CBLocation location) { }
        public static void showRewardedVideo(CBLocation location) { }
        public static bool hasRewardedVideo(CBLocation location) { return false; }
    }
}
