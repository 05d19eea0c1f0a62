// Stand-in for the Heyzap plugin (namespace Heyzap), an ad service that can't be had here.
using System;

namespace Heyzap
{
    public static class HeyzapAds
    {
        public const int FLAG_DISABLE_AUTOMATIC_FETCHING = 1;
        public static void Start(string publisherId, int options) { }
    }

    public class HZShowOptions
    {
        public string Tag { get; set; }
    }

    public static class HZInterstitialAd
    {
        public static void Fetch(string tag) { }
        public static void ShowWithOptions(HZShowOptions showOptions) { }
        public static bool IsAvailable(string tag) { return false; }
        public static void SetDisplayListener(Action<string, string> listener) { }
    }

    public static class HZIncentivizedAd
    {
        public static void Fetch() { }
        public static void Show() { }
        public static bool IsAvailable() { return false; }
        public static void SetDisplayListener(Action<string, string> listener) { }
    }
}
