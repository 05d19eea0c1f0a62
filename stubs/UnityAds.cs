// Stand-in for Unity Ads (namespace UnityEngine.Advertisements), an ad service that can't be had here.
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
        public static bool isSupported { get { return true; } }
        public static bool debugMode { get; set; }
        public static void Initialize(string appId) { }
        public static bool IsReady(string zoneId) { return false; }
        public static void Show(string zoneId, ShowOptions options) { }
    }
}
