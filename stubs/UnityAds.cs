// Stand-in for Unity Ads (namespace UnityEngine.Advertisements), an ad service that can't be had here.
// There is no load call: after Initialize, and again after each show, the zones become ready on a
// later frame. A shown video plays a few seconds, then calls back Finished. Advertisement.NoFill
// keeps the zones from getting ready; Advertisement.CloseVideoEarly makes a video end Skipped.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        public static bool NoFill;
        public static bool CloseVideoEarly;
        const float PlaySeconds = 3f;
        const float EarlyCloseSeconds = 1f;

        static bool sReady;

        public static bool isSupported { get { return true; } }
        public static bool debugMode { get; set; }

        public static void Initialize(string appId) { GetReady(); }

        public static bool IsReady(string zoneId) { return sReady; }

        public static void Show(string zoneId, ShowOptions options)
        {
            if (!sReady) return;
            sReady = false;
            bool early = CloseVideoEarly;
            Engine.Enqueue(() => Engine.Schedule(early ? EarlyCloseSeconds : PlaySeconds, () =>
            {
                if (options != null && options.resultCallback != null) options.resultCallback(early ? ShowResult.Skipped : ShowResult.Finished);
                GetReady();
            }));
        }

        static void GetReady() { Engine.Enqueue(() => sReady = !NoFill); }
    }
}
