/*
 * Checks the ad layer end to end. A remote config text, read from a file or URL, sets the
 * interstitial and rewarded network weights plus four flags. The interstitial waterfall,
 * rewarded-video manager, per-network adapters, Admob banner and Heyzap manager are then driven by
 * advancing time with Engine.Run and Engine.Step. Each test builds its objects through Scene,
 * flips the SDK classes' NoFill and CloseVideoEarly switches where it needs a failure, and asserts
 * on callbacks, readiness and logged text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using ChartboostSDK;
using GoogleMobileAds.Api;
using Heyzap;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

public class AdsTests : WorldTest
{
    /// <summary>The scene's GameLoader (its Start left out) and the RemoteConfig object, reading the
    /// text from a file, or the url when one is given.</summary>
    static RemoteConfig Scene(string config, string url = null)
    {
        // Disabling the loader keeps its Start from running. The Heyzap key is what the Heyzap
        // manager test later expects as the publisher id.
        Make<GameLoader>("GameLoader", g => { g.enabled = false; g.mHeyzapKey = "hz-key"; });
        if (url == null)
        {
            Directory.CreateDirectory(Engine.DataPath);
            url = Path.Combine(Engine.DataPath, "config.txt");
            File.WriteAllText(url, config);
            url = "file://" + url;
        }
        return Make<RemoteConfig>("RemoteConfig", r => r.rrdadsan = url);
    }

    static int[] Weights(RemoteConfig c)
    {
        // Order matters to the assertions: three interstitial weights, then four rewarded ones,
        // matching the config's first two colon-separated groups.
        return new[] { c.AdmobInterstitial, c.ChartboostInterstitial, c.HeyzapInterstitial, c.AdmobRewarded, c.ChartboostRewarded, c.HeyzapRewarded, c.UnityAdsRewarded };
    }

    static bool[] Flags(RemoteConfig c)
    {
        // Same order as the four 0/1 values of the config's third group.
        return new[] { c.ShowFreeCash, c.ShowRateUsInFreeCash, c.IncentivizePosting, c.CanContinueWithVideoAd };
    }

    [Fact]
    public void RemoteConfigReadsTheThreeGroupsAndAnswersQueuedAndLaterCallers()
    {
        // Groups are split by ':' with ';' inside them, so 0;1;1;0 becomes false, true, true,
        // false.
        RemoteConfig config = Scene("40;30;20:10;20;30;40:0;1;1;0\n");
        List<bool> answers = new List<bool>();
        // A caller queued before the download gets its answer only after time runs, while the
        // second call, made after retrieval, is answered at once.
        config.Retreive(answers.Add);
        Assert.Empty(answers);
        Engine.Run(0.1f);
        Assert.Equal(new[] { true }, answers);
        config.Retreive(answers.Add);
        Assert.Equal(new[] { true, true }, answers);
        Assert.True(config.IsRetrieved);
        Assert.Equal(new[] { 40, 30, 20, 10, 20, 30, 40 }, Weights(config));
        Assert.Equal(new[] { false, true, true, false }, Flags(config));
    }

    [Fact]
    public void RemoteConfigGroupThatDoesNotParseKeepsItsDefaults()
    {
        // The test expects the first group to fail on "x" and keep 100,0,0 and the second to
        // apply. The short third group sets three flags while the fourth keeps its default true,
        // and IsRetrieved stays false.
        RemoteConfig config = Scene("40;x;20:10;20;30;40:0;1;1");
        Engine.Run(0.1f);
        Assert.False(config.IsRetrieved);
        Assert.Equal(new[] { 100, 0, 0, 10, 20, 30, 40 }, Weights(config));
        Assert.Equal(new[] { false, true, true, true }, Flags(config));
    }

    [Fact]
    public void RemoteConfigFailedDownloadAnswersFalseWithTheDefaults()
    {
        // The test expects a missing file to answer false and keep every default: Admob at 100 in
        // both weight groups, and flags true, false, false, true.
        RemoteConfig config = Scene(null, "file:///nonexistent/remoteconfig.txt");
        List<bool> answers = new List<bool>();
        config.Retreive(answers.Add);
        Engine.Run(0.1f);
        Assert.Equal(new[] { false }, answers);
        Assert.Equal(new[] { 100, 0, 0, 100, 0, 0, 0 }, Weights(config));
        Assert.Equal(new[] { true, false, false, true }, Flags(config));
    }

    [Fact]
    public void RemoteConfigTimeoutAnswersTheFirstCallerFalse()
    {
        // A local server that never answers.
        TcpListener server = new TcpListener(IPAddress.Loopback, 0);
        server.Start();
        // Console output is captured because the logged line is the only sign of the timeout. The
        // writer is restored in finally so that later tests still print.
        TextWriter console = Console.Out;
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        try
        {
            RemoteConfig config = Scene(null, "http://127.0.0.1:" + ((IPEndPoint)server.LocalEndpoint).Port + "/");
            // Nothing is logged by 14.9 seconds and the false answer appears by 15.1, which
            // brackets a timeout near 15 seconds.
            Engine.Run(14.9f);
            Assert.DoesNotContain("Retreived RemoteConfig", log.ToString());
            Engine.Run(0.2f);
            Assert.Contains("Remote Config Retreived RemoteConfig False", log.ToString());
            Assert.Equal(new[] { 100, 0, 0, 100, 0, 0, 0 }, Weights(config));
        }
        finally
        {
            Console.SetOut(console);
            server.Stop();
        }
    }

    [Fact]
    public void InterstitialWaterfallFollowsTheWeightsAndShowsTheReadyNetwork()
    {
        // Chartboost holds all the interstitial weight, so it is asked first. When it doesn't
        // fill, Admob is ready between 4.9 and 5.1 seconds, and Heyzap is still not loaded at 10.3
        // seconds.
        Scene("0;100;0:100;0;0;0:1;1;1;1");
        Engine.Run(0.1f);
        Chartboost.NoFill = true;
        DRAVATROInterstitialAdManager.Instance.LoadInterstitial();
        Engine.Run(4.9f);
        Assert.False(DRAVATROAdmob.Instance.IsInterstialAdReady());
        Engine.Run(0.2f);
        Assert.True(DRAVATROAdmob.Instance.IsInterstialAdReady());
        Engine.Run(5.2f);
        Assert.False(DRAVATROHeyzapp.Instance.IsInterstialAdReady());

        List<string> calls = new List<string>();
        DRAVATROInterstitialAdManager.Instance.ShowInterstitial(() => calls.Add("show"), () => calls.Add("dismiss"));
        // The show callback fires only after two frames. Dismiss follows about three seconds
        // later, and the ad is then used up.
        Engine.Step();
        Engine.Step();
        Assert.Equal(new[] { "show" }, calls);
        Engine.Run(3.1f);
        Assert.Equal(new[] { "show", "dismiss" }, calls);
        Assert.False(DRAVATROInterstitialAdManager.Instance.CanShowInterstital());
    }

    [Fact]
    public void InterstitialWaterfallAsksTheThirdAfterTenSecondsAndDismissesAtOnceWhenNoneIsReady()
    {
        Scene("100;0;0:100;0;0;0:1;1;1;1");
        Engine.Run(0.1f);
        // Both Admob, the first choice, and Chartboost fail to fill, so nothing is ready at 9.9
        // seconds.
        MobileAds.NoFill = true;
        Chartboost.NoFill = true;
        DRAVATROInterstitialAdManager.Instance.LoadInterstitial();
        Engine.Run(9.9f);
        bool dismissed = false;
        // With nothing ready, dismiss runs synchronously, and a null show callback is accepted.
        DRAVATROInterstitialAdManager.Instance.ShowInterstitial(null, () => dismissed = true);
        Assert.True(dismissed);
        Engine.Run(0.3f);
        // Heyzap, the third network, is ready by 10.2 seconds, about ten seconds after loading
        // began.
        Assert.True(DRAVATROHeyzapp.Instance.IsInterstialAdReady());

        List<string> calls = new List<string>();
        DRAVATROInterstitialAdManager.Instance.ShowInterstitial(() => calls.Add("show"), () => calls.Add("dismiss"));
        Engine.Run(3.2f);
        Assert.Equal(new[] { "show", "dismiss" }, calls);
        // An empty Engine.Exceptions shows that neither the null callback nor the no-ad path
        // threw.
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void RewardedVideoLoadsAfterTheRemoteConfigAndReportsTheResult()
    {
        // Only Heyzap has rewarded weight. LoadVideo runs before the config is read, yet it ends
        // with Heyzap loaded and Admob not.
        Scene("100;0;0:0;0;100;0:1;1;1;1");
        DRAVATRORewardedVideoManager videos = DRAVATRORewardedVideoManager.Instance;
        videos.LoadVideo();
        int watchedEvents = 0;
        videos.OnVideoWatchedEvent += () => watchedEvents++;
        List<bool> results = new List<bool>();
        Engine.Run(0.1f);
        Assert.True(DRAVATROHeyzapp.Instance.IsRewardedVideoAdReady());
        Assert.False(DRAVATROAdmob.Instance.IsRewardedVideoAdReady());

        videos.ShowVideo(results.Add);
        // Showing takes the Heyzap video at once, so it is no longer available.
        Assert.False(HZIncentivizedAd.IsAvailable());
        Engine.Run(3.2f);
        Assert.Equal(new[] { true }, results);
        Assert.Equal(1, watchedEvents);

        // A video closed early reports false and doesn't raise OnVideoWatchedEvent, so the count
        // stays 1.
        HeyzapAds.CloseVideoEarly = true;
        videos.ShowVideo(results.Add);
        Engine.Run(1.2f);
        Assert.Equal(new[] { true, false }, results);
        Assert.Equal(1, watchedEvents);
    }

    [Fact]
    public void EveryNetworkReportsAFinishedVideoTrueAndAVideoClosedEarlyFalse()
    {
        // An empty config is enough here, because each network is loaded and shown directly.
        Scene("");
        DRAVATROAdsInterface[] networks = { DRAVATROAdmob.Instance, DRAVATROUnityAds.Instance, DRAVATROChartboost.Instance, DRAVATROHeyzapp.Instance };
        List<bool> results = new List<bool>();
        foreach (DRAVATROAdsInterface network in networks)
        {
            network.OnRewardedVideoWatchedEvent += results.Add;
        }
        foreach (bool early in new[] { false, true })
        {
            // All four switches are set together. Each pass then expects one result per network:
            // true for a finished video, false for an early close.
            MobileAds.CloseVideoEarly = Advertisement.CloseVideoEarly = Chartboost.CloseVideoEarly = HeyzapAds.CloseVideoEarly = early;
            foreach (DRAVATROAdsInterface network in networks)
            {
                network.LoadRewardedVideoAd();
                Engine.Run(0.1f);
                Assert.True(network.IsRewardedVideoAdReady());
                network.ShowRewardedVideoAd();
                Engine.Run(3.2f);
            }
            Assert.Equal(new[] { !early, !early, !early, !early }, results);
            results.Clear();
        }

        // Game time held while the video plays, as when the app pauses on a device.
        Chartboost.CloseVideoEarly = false;
        // The test expects Chartboost to report a finished video even with timeScale at 0.
        Time.timeScale = 0f;
        DRAVATROChartboost.Instance.LoadRewardedVideoAd();
        Engine.Run(0.1f);
        DRAVATROChartboost.Instance.ShowRewardedVideoAd();
        Engine.Run(3.2f);
        Assert.Equal(new[] { true }, results);
    }

    [Fact]
    public void BannerShowsOnLoadUnlessHiddenBeforeAndDestroyRemovesIt()
    {
        Scene("");
        DRAVATROAdmob admob = DRAVATROAdmob.Instance;
        // Hiding before the banner loads cancels the pending show. ShowBanner alone puts nothing
        // on screen until a later run finishes loading.
        admob.ShowBanner();
        admob.HideBanner();
        Engine.Run(0.1f);
        Assert.Empty(BannerView.OnScreen);

        admob.ShowBanner();
        Assert.Empty(BannerView.OnScreen);
        Engine.Run(0.1f);
        BannerView banner = Assert.Single(BannerView.OnScreen);

        admob.DestroyBanner();
        Assert.Empty(BannerView.OnScreen);
        admob.ShowBanner();
        Engine.Run(0.1f);
        // After DestroyBanner, a new ShowBanner yields a different BannerView.
        Assert.NotSame(banner, Assert.Single(BannerView.OnScreen));
    }

    /// <summary>
    /// Subscribes loggers to the Heyzap manager's static events and returns the list they fill,
    /// with each load result tagged by its bool.
    /// </summary>
    static List<string> HeyzapEvents()
    {
        List<string> events = new List<string>();
        TPHeyzAppManager.OnInterstitialLoadEvent += ok => events.Add("load " + ok);
        TPHeyzAppManager.OnInterstitialOpenedEvent += () => events.Add("opened");
        TPHeyzAppManager.OnInterstitialClosedEvent += () => events.Add("closed");
        TPHeyzAppManager.OnIncentivizedVideoLoadEvent += ok => events.Add("video " + ok);
        TPHeyzAppManager.OnIncentivizedVideoAdCompleted += () => events.Add("completed");
        return events;
    }

    [Fact]
    public void HeyzapManagerLoadsAndShowsUntilAdsAreDisabled()
    {
        Scene("");
        // Init takes the publisher id from the loader's mHeyzapKey, which Scene sets.
        TPHeyzAppManager.Init();
        Assert.Equal("hz-key", HeyzapAds.PublisherId);
        List<string> events = HeyzapEvents();
        TPHeyzAppManager.LoadInterstitialAd();
        TPHeyzAppManager.LoadIncentivizedVideoAd();
        Engine.Step();
        Assert.True(TPHeyzAppManager.IsInterstialAdReady() && TPHeyzAppManager.IsIncentivizedVideoAdReady());
        TPHeyzAppManager.ShowInterstitialAd();
        TPHeyzAppManager.ShowIncentivizedVideoAd();
        Engine.Run(3.2f);
        // One step completes both fetches. The interstitial opens and closes before the video's
        // completion is reported.
        Assert.Equal(new[] { "load True", "video True", "opened", "closed", "completed" }, events);

        TPHeyzAppManager.LoadInterstitialAd();
        Engine.Step();
        // After DisableAds, the manager reports no interstitial and ignores Show, though the SDK
        // still holds the ad; later video loads fetch nothing.
        TPHeyzAppManager.DisableAds();
        Assert.False(TPHeyzAppManager.IsInterstialAdReady());
        TPHeyzAppManager.ShowInterstitialAd();
        Assert.True(HZInterstitialAd.IsAvailable("default"));
        TPHeyzAppManager.LoadIncentivizedVideoAd();
        Engine.Step();
        Assert.False(HZIncentivizedAd.IsAvailable());

        // Calling Init again makes the interstitial fetched before the disable count as ready.
        TPHeyzAppManager.Init();
        Assert.True(TPHeyzAppManager.IsInterstialAdReady());
    }

    [Fact]
    public void HeyzapManagerReportsFailedFetchesAndNoRewardForAnIncompleteVideo()
    {
        Scene("");
        // With NoFill, both fetches fail within one step and report false.
        HeyzapAds.NoFill = true;
        TPHeyzAppManager.Init();
        List<string> events = HeyzapEvents();
        TPHeyzAppManager.LoadInterstitialAd();
        TPHeyzAppManager.LoadIncentivizedVideoAd();
        Engine.Step();
        Assert.Equal(new[] { "load False", "video False" }, events);

        HeyzapAds.NoFill = false;
        HeyzapAds.CloseVideoEarly = true;
        TPHeyzAppManager.LoadIncentivizedVideoAd();
        Engine.Step();
        TPHeyzAppManager.ShowIncentivizedVideoAd();
        Engine.Run(3.2f);
        // The video loads (true), but because it is closed early, no completed event is raised.
        Assert.Equal(new[] { "load False", "video False", "video True" }, events);
    }
}
