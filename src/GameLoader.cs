using System;
using UnityEngine;

/// <summary>
/// The menu scene's start. Holds the inspector values (ad unit ids, keys, links) and, on Start,
/// initialises the localisation, asks for privacy consent until it is given, then sets the
/// services going.
/// </summary>
public class GameLoader : DRAVATROSingleManager<GameLoader>
{
    public enum EDialogState { Nothing, ExitGame, FacebookUI, FreeCash }
    public enum EMenuState { MainMenu, Privacy }
    public enum ERaceMode { SinglePlayer, Multiplayer }

    public string mAdmobAppIDAndroid;
    public string mAdmobBannerAndroid;
    public string mAdmobInterstitialAndroid;
    public string mAdmobRewardedAndroid;
    public string mAdmobAppIDIOS;
    public string mAdmobBannerIOS;
    public string mAdmobInterstitialIOS;
    public string mAdmobRewardedIOS;
    public string mUnityAdsIDAndroid;
    public string mHeyzapKey;
    public string mDRAVATROCrosspromotionLink;
    public string mPrivacyPolicyLink;
    public bool iAmSecondVehicleOnStart;

    public PrivacyDialog mPrivacyDialog;
    public FreeCashController mFreeCashController;

    private EDialogState mDialogState = EDialogState.Nothing;
    private EMenuState mMenuState = EMenuState.MainMenu;

    public EDialogState DialogState { get { return mDialogState; } set { mDialogState = value; } }
    public EMenuState MenuState { get { return mMenuState; } set { mMenuState = value; } }
    public string PrivacyPolciyLink { get { return mPrivacyPolicyLink; } }

    /// <summary>
    /// The current hour as one number, yyyyMMddHH.
    /// </summary>
    public int TodayDate { get { return int.Parse(DateTime.Now.ToString("yyyyMMddHH")); } }

    void Start()
    {
        DRAVATROLocalisation.Instance.Init();
        DRAVATROLocalisation.Instance.SetLanguage(DRAVATROSingletone<PlayerData>.Instance.GetLanguageIndex());

        // One frame later, so the dialogs have hidden themselves in their own Start first.
        new DelayedInvoke(this, 0f, () =>
        {
            if (DRAVATROSingletone<PlayerData>.Instance.PrivacyPolicyAccepted)
            {
                StartServices();
            }
            else
            {
                mPrivacyDialog.FadeInUI(0.3f, 0f, null, () =>
                {
                    DRAVATROSingletone<PlayerData>.Instance.PrivacyPolicyAccepted = true;
                    StartServices();
                }, () =>
                {
                    Application.OpenURL(PrivacyPolciyLink);
                });
            }
        });
    }

    private void StartServices()
    {
        DRAVATROInterstitialAdManager.Instance.LoadInterstitial();
        DRAVATRORewardedVideoManager.Instance.LoadVideo();
        if (DRAVATROSingletone<PlayerData>.Instance.AdsEnabled)
        {
            DRAVATROAdmob.Instance.ShowBanner();
        }
        DRAVATROPurchaseManager.Instance.Initialize();
        DRAVATROCrossPromotionUI.Instance.LoadInterstitialAd(null);
        mFreeCashController.CheckXYInstallStatus(true);
    }
}
