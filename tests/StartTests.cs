/*
 * Builds the menu scene from the data folder twice. Between the two builds, Restart starts a new
 * world but keeps the saved data. On the first start the privacy dialog is fully visible, and no
 * interstitial ad manager exists until the player accepts. Accepting stores the flag, retrieves
 * the remote config, creates the ad manager, shows one banner and loads the purchase inventory
 * within 3 s. The second start uses a config file given by URL, skips the dialog and shows no
 * free-cash notice.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class StartTests : WorldTest
{
    [Fact]
    public void FirstStartAsksForConsentThenStartsTheServicesAndASecondStartDoesNot()
    {
        string data = Path.Combine(AppContext.BaseDirectory, "data");
        MenuScene.Build(data);
        Engine.Run(0.5f);
        GameObject consent = GameObject.Find("PrivacyRoot");
        Assert.NotNull(consent);
        Assert.Equal(1f, consent.GetComponent<UIWidget>().alpha);
        Assert.Null(GameObject.Find("DRAVATROInterstitialAdManager"));

        bool inventoryLoaded = false;
        DRAVATROPurchaseManager.Instance.OnInventoryLoadedEvent += loaded => inventoryLoaded = loaded;
        // The inventory handler is subscribed before accepting, so the load that follows
        // acceptance is seen.
        GameObject.Find("PrivacyDialog").GetComponent<PrivacyDialog>().OnAcceptButtonClicked();
        Engine.Run(3f);
        Assert.Null(GameObject.Find("PrivacyRoot"));
        Assert.True(PlayerData.Instance.PrivacyPolicyAccepted);
        Assert.True(RemoteConfig.Instance.IsRetrieved);
        Assert.NotNull(GameObject.Find("DRAVATROInterstitialAdManager"));
        Assert.Single(GoogleMobileAds.Api.BannerView.OnScreen);
        Assert.True(inventoryLoaded);

        Restart();
        string config = Path.Combine(Engine.DataPath, "config.txt");
        // The file goes under the data path that Restart keeps, and is passed to the second build
        // as a file URL.
        File.WriteAllText(config, "40;30;30:25;25;25;25:0;1;0;1");
        MenuScene.Build(data, "file://" + config);
        Engine.Run(0.5f);
        Assert.Null(GameObject.Find("PrivacyRoot"));
        Assert.Null(GameObject.Find("FreeCashAvailable"));
        Assert.NotNull(GameObject.Find("DRAVATROInterstitialAdManager"));
        Assert.Empty(Engine.Exceptions);
    }
}
