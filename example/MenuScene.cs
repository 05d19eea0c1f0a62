/*
 * Assembles the menu scene entirely in code, with no scene file. Build makes each top-level object
 * through Add, then hangs its child widgets under it through Widget and Label and stores them in
 * the component's fields. It links the loader to the privacy dialog and the free-cash controller,
 * and the final loop switches the collected objects on. Links default to absolute file URLs into
 * dataFolder, made by FileURL. Build returns the GameLoader, the object that starts everything
 * else once it runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Builds the menu scene in code, as Unity would load it: each object is created inactive, its
/// inspector fields are set, then it is activated (GameLoader first).
/// </summary>
public static class MenuScene
{
    /// <summary>The links point at the files in dataFolder unless a URL is given.</summary>
    public static GameLoader Build(string dataFolder, string remoteConfigURL = null, string crossPromotionURL = null)
    {
        // Collects only the top-level objects made by Add; these are the ones the final loop
        // activates, while child widgets wake with their parents.
        List<GameObject> objects = new List<GameObject>();

        GameLoader loader = Add<GameLoader>(objects, "GameLoader", null);
        loader.mAdmobAppIDAndroid = "admob-app-android";
        loader.mAdmobBannerAndroid = "admob-banner-android";
        loader.mAdmobInterstitialAndroid = "admob-interstitial-android";
        loader.mAdmobRewardedAndroid = "admob-rewarded-android";
        loader.mAdmobAppIDIOS = "admob-app-ios";
        loader.mAdmobBannerIOS = "admob-banner-ios";
        loader.mAdmobInterstitialIOS = "admob-interstitial-ios";
        loader.mAdmobRewardedIOS = "admob-rewarded-ios";
        loader.mUnityAdsIDAndroid = "unity-ads-android";
        loader.mHeyzapKey = "heyzap-publisher-key";
        // A given URL replaces only the cross-promotion link; the privacy policy link always
        // points at privacy-policy.txt in dataFolder.
        loader.mDRAVATROCrosspromotionLink = crossPromotionURL ?? FileURL(dataFolder, "crosspromotion.txt");
        loader.mPrivacyPolicyLink = FileURL(dataFolder, "privacy-policy.txt");

        RemoteConfig remote = Add<RemoteConfig>(objects, "RemoteConfig", null);
        // The remote-config URL, or the local remoteconfig.txt, goes into RemoteConfig's rrdadsan
        // field, the one field Build sets on that component.
        remote.rrdadsan = remoteConfigURL ?? FileURL(dataFolder, "remoteconfig.txt");

        PrivacyDialog privacy = Add<PrivacyDialog>(objects, "PrivacyDialog", null);
        // The root widget is a child of the dialog object and the filter sprite a child of the
        // root, so deactivating the root hides the sprite and the text too.
        privacy.RootWidget = Widget<UIWidget>("PrivacyRoot", privacy.transform);
        privacy.FilterSprite = Widget<UISprite>("PrivacyFilter", privacy.RootWidget.transform);
        Label("PrivacyText", privacy.RootWidget.transform, "We use your data to show ads. Accept, read the policy or quit.");
        // GameLoader shows this dialog from its Start while consent is missing; PrivacyDialogGame
        // below is built but not linked to the loader.
        loader.mPrivacyDialog = privacy;

        PrivacyDialogGame privacyGame = Add<PrivacyDialogGame>(objects, "PrivacyDialogGame", null);
        privacyGame.RootWidget = Widget<UIWidget>("PrivacyGameRoot", privacyGame.transform);
        privacyGame.FilterSprite = Widget<UISprite>("PrivacyGameFilter", privacyGame.RootWidget.transform);

        ExitGameManager exit = Add<ExitGameManager>(objects, "ExitDialog", null);
        exit.MenuRoot = Widget<UIWidget>("ExitRoot", exit.transform);
        Label("ExitText", exit.MenuRoot.transform, "Quit the game?");

        FreeCashController freeCash = Add<FreeCashController>(objects, "FreeCashMenu", null);
        // The assignment inside the parentheses stores the root widget on the controller and
        // yields it, so its transform becomes the parent of every button and label that follows.
        Transform freeCashRoot = (freeCash.FreeCashMenuRoot = Widget<UIWidget>("FreeCashRoot", freeCash.transform)).transform;
        freeCash.FBLoginButton = Widget<UIButton>("FBLoginButton", freeCashRoot);
        freeCash.FBInviteButton = Widget<UIButton>("FBInviteButton", freeCashRoot);
        freeCash.FBLikeButton = Widget<UIButton>("FBLikeButton", freeCashRoot);
        freeCash.GooglePlusButton = Widget<UIButton>("GooglePlusButton", freeCashRoot);
        freeCash.RateUsButton = Widget<UIButton>("RateUsButton", freeCashRoot);
        freeCash.WatchVideoButton = Widget<UIButton>("WatchVideoButton", freeCashRoot);
        freeCash.FBLogin = Label("FBLoginClaimed", freeCashRoot, "Facebook connect: claimed");
        freeCash.FBInvite = Label("FBInviteClaimed", freeCashRoot, "Invite friends: claimed");
        freeCash.FBLike = Label("FBLikeClaimed", freeCashRoot, "Like page: claimed");
        freeCash.GPPlus = Label("GPPlusClaimed", freeCashRoot, "Google+: claimed");
        freeCash.RateUs = Label("RateUsClaimed", freeCashRoot, "Rate us: claimed");
        freeCash.WatchVideo = Label("WatchVideoUnavailable", freeCashRoot, "Watch video: no video yet");
        freeCash.XYWidgetIncentivized = Label("XYOffer", freeCashRoot, "Install XY for free cash");
        loader.mFreeCashController = freeCash;

        FacebookUIControler facebook = Add<FacebookUIControler>(objects, "FacebookMenu", null);
        Transform facebookRoot = (facebook.FacebookMenuRoot = Widget<UIWidget>("FacebookRoot", facebook.transform)).transform;
        facebook.ConnectedWidget = Label("FacebookConnected", facebookRoot, "Connected");
        facebook.DisConnectedWidget = Label("FacebookDisconnected", facebookRoot, "Not connected");
        facebook.LoginLabel = Label("FacebookLoginLabel", facebookRoot, string.Empty);
        // The three lists are filled in step, so index i in Names, Scores and Images belongs to
        // the same row.
        facebook.Scores = new List<UILabel>();
        facebook.Names = new List<UILabel>();
        facebook.Images = new List<UITexture>();
        // Three rows: i = 0, 1, 2 gives objects Name0, Score0, Picture0 through Name2, Score2,
        // Picture2.
        for (int i = 0; i < 3; i++)
        {
            facebook.Names.Add(Label("Name" + i, facebookRoot, string.Empty));
            facebook.Scores.Add(Label("Score" + i, facebookRoot, string.Empty));
            facebook.Images.Add(Widget<UITexture>("Picture" + i, facebookRoot));
        }

        DRAVATROCrossPromotionUI crossPromotion = Add<DRAVATROCrossPromotionUI>(objects, "CrossPromotion", null);
        crossPromotion.MenuRoot = Widget<UIWidget>("CrossPromotionRoot", crossPromotion.transform);
        crossPromotion.OtherGameTexture = Widget<UITexture>("OtherGameTexture", crossPromotion.MenuRoot.transform);
        crossPromotion.Title = Label("Title", crossPromotion.MenuRoot.transform, string.Empty);
        crossPromotion.GameName = Label("GameName", crossPromotion.MenuRoot.transform, string.Empty);
        crossPromotion.Explanation = Label("Explanation", crossPromotion.MenuRoot.transform, string.Empty);

        DRAVATROMessageBox messageBox = Add<DRAVATROMessageBox>(objects, "MessageBox", null);
        messageBox.MenuRoot = Widget<UIWidget>("MessageRoot", messageBox.transform);
        messageBox.MessageLabel = Label("Message", messageBox.MenuRoot.transform, string.Empty);
        // OkButton and OkCancelButtons are labels here; the message box only switches their active
        // state, which works on any widget.
        messageBox.OkButton = Label("OkButton", messageBox.MenuRoot.transform, "[OK]");
        messageBox.OkCancelButtons = Label("OkCancelButtons", messageBox.MenuRoot.transform, "[OK] [Cancel]");

        UIManager ui = Add<UIManager>(objects, "UIManager", null);
        ui.WhitePanel = Widget<UIWidget>("WhitePanel", ui.transform);
        // Alpha 0 leaves the white panel active but invisible at start.
        ui.WhitePanel.alpha = 0f;

        MenuManager menu = Add<MenuManager>(objects, "MenuManager", null);
        menu.FreeCashAvailable = Label("FreeCashAvailable", menu.transform, "FREE CASH!");

        SoundController sound = Add<SoundController>(objects, "SoundController", null);
        // Lengths are sample counts at 44100 Hz: 4410 gives 0.1 s, 441000 gives 10 s of
        // two-channel music, 44100 gives 1 s for each car-pass clip.
        sound.ButtonClip = AudioClip.Create("button", 4410, 1, 44100, false);
        sound.MusicClip = AudioClip.Create("music", 441000, 2, 44100, false);
        sound.CarPassClip = AudioClip.Create("carpass", 44100, 1, 44100, false);
        sound.CarPassClip2 = AudioClip.Create("carpass2", 44100, 1, 44100, false);

        // List order is creation order; each object's Awake and OnEnable run as it turns on, while
        // the objects after it are still inactive.
        foreach (GameObject go in objects)
        {
            go.SetActive(true);
        }
        return loader;
    }

    static string FileURL(string folder, string file)
    {
        // The path is resolved against the current directory and turned into an absolute file URI,
        // so the links work wherever they are later read from.
        return new Uri(Path.GetFullPath(Path.Combine(folder, file))).AbsoluteUri;
    }

    /// <summary>
    /// The new object is inactive, so the component added here does not run Awake until Build
    /// activates it. With a null list the object is not collected, and Build would never switch it
    /// on.
    /// </summary>
    static T Add<T>(List<GameObject> objects, string name, Transform parent) where T : Component
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        go.transform.parent = parent;
        if (objects != null)
        {
            objects.Add(go);
        }
        return go.AddComponent<T>();
    }

    /// <summary>
    /// Widgets are created active, but they stay dormant while their parent is inactive and wake
    /// together with it.
    /// </summary>
    static T Widget<T>(string name, Transform parent) where T : Component
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent;
        return go.AddComponent<T>();
    }

    /// <summary>
    /// Show prints a label's text only when it is non-empty, so labels made with an empty string
    /// appear by name alone.
    /// </summary>
    static UILabel Label(string name, Transform parent, string text)
    {
        UILabel label = Widget<UILabel>(name, parent);
        label.text = text;
        return label;
    }
}
