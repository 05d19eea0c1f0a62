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
        GameObject.Find("PrivacyDialog").GetComponent<PrivacyDialog>().OnAcceptButtonClicked();
        Engine.Run(3f);
        Assert.Null(GameObject.Find("PrivacyRoot"));
        Assert.True(PlayerData.Instance.PrivacyPolicyAccepted);
        Assert.True(RemoteConfig.Instance.IsRetrieved);
        Assert.NotNull(GameObject.Find("DRAVATROInterstitialAdManager"));
        Assert.Single(GoogleMobileAds.Api.BannerView.OnScreen);
        Assert.True(inventoryLoaded);

        Restart();
        MenuScene.Build(data);
        Engine.Run(0.5f);
        Assert.Null(GameObject.Find("PrivacyRoot"));
        Assert.NotNull(GameObject.Find("DRAVATROInterstitialAdManager"));
        Assert.Empty(Engine.Exceptions);
    }
}
