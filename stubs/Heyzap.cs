// Stand-in for the Heyzap plugin (namespace Heyzap), an ad service that can't be had here.
// A fetch fills on a later frame and tells the display listener "available" (a failed fetch:
// "fetch_failed"); a shown ad sends "show" on the
// next frame and "hide" after a few seconds (a video first sends its result), and must be fetched
// again. HeyzapAds.NoFill makes fetches fail; HeyzapAds.CloseVideoEarly ends a video incomplete.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Heyzap
{
    public static class HeyzapAds
    {
        public const int FLAG_DISABLE_AUTOMATIC_FETCHING = 1;
        public static bool NoFill;
        public static bool CloseVideoEarly;
        internal const float PlaySeconds = 3f;
        internal const float EarlyCloseSeconds = 1f;

        /// <summary>The publisher id of the last Start.</summary>
        public static string PublisherId { get; private set; }

        public static void Start(string publisherId, int options) { PublisherId = publisherId; }
    }

    public class HZShowOptions
    {
        public string Tag { get; set; }
    }

    public static class HZInterstitialAd
    {
        static readonly HashSet<string> sAvailable = new HashSet<string>();
        static Action<string, string> sListener;

        public static void Fetch(string tag)
        {
            Engine.Enqueue(() =>
            {
                if (!HeyzapAds.NoFill) sAvailable.Add(tag);
                Tell(HeyzapAds.NoFill ? "fetch_failed" : "available", tag);
            });
        }

        public static void ShowWithOptions(HZShowOptions showOptions)
        {
            string tag = showOptions.Tag;
            if (!sAvailable.Remove(tag)) return;
            Engine.Enqueue(() =>
            {
                Tell("show", tag);
                Engine.Schedule(HeyzapAds.PlaySeconds, () => Tell("hide", tag));
            });
        }

        public static bool IsAvailable(string tag) { return sAvailable.Contains(tag); }

        public static void SetDisplayListener(Action<string, string> listener) { sListener = listener; }

        static void Tell(string state, string tag) { if (sListener != null) sListener(state, tag); }
    }

    public static class HZIncentivizedAd
    {
        const string Tag = "default";
        static bool sAvailable;
        static Action<string, string> sListener;

        public static void Fetch()
        {
            Engine.Enqueue(() =>
            {
                sAvailable = !HeyzapAds.NoFill;
                Tell(sAvailable ? "available" : "fetch_failed");
            });
        }

        /// <summary>The video plays from the next frame; it sends its result, then "hide".</summary>
        public static void Show()
        {
            if (!sAvailable) return;
            sAvailable = false;
            bool early = HeyzapAds.CloseVideoEarly;
            Engine.Enqueue(() =>
            {
                Tell("show");
                Engine.Schedule(early ? HeyzapAds.EarlyCloseSeconds : HeyzapAds.PlaySeconds, () =>
                {
                    Tell(early ? "incentivized_result_incomplete" : "incentivized_result_complete");
                    Tell("hide");
                });
            });
        }

        public static bool IsAvailable() { return sAvailable; }

        public static void SetDisplayListener(Action<string, string> listener) { sListener = listener; }

        static void Tell(string state) { if (sListener != null) sListener(state, Tag); }
    }
}
