/*
 * Provides the shared menu scene for the Facebook and free-cash tests, and checks the Facebook
 * wrapper and menu against the scripted SPFacebook service. The MenuTest constructor builds a
 * disabled GameLoader, localisation, MenuManager, message box and Facebook menu, then steps once.
 * Tests seed Service with friends, scores, liked pages, invite recipients or granted scopes before
 * acting. Rewards are read back from PlayerData, the box text through Message, and the banner flag
 * by reflection on DRAVATROAdmob.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>The menu scene's parts these tests need: game loader (not started), message box,
/// Facebook menu, menu manager, each with its inspector widgets.</summary>
public abstract class MenuTest : WorldTest
{
    protected DRAVATROMessageBox Box;
    protected FacebookUIControler Fb;
    protected static PlayerData Data { get { return PlayerData.Instance; } }
    protected static SPFacebook Service { get { return SPFacebook.instance; } }

    protected MenuTest()
    {
        // Disabled so the loader's own Unity startup callbacks do not run during these tests.
        Make<GameLoader>("GameLoader", g => g.enabled = false);
        // Strings are loaded up front because the assertions compare English message text.
        DRAVATROLocalisation.Instance.Init();
        // The free-cash close test checks that FreeCashAvailable is shown, so it must be wired
        // here.
        Make<MenuManager>("MenuManager", m => m.FreeCashAvailable = W<UIWidget>());
        Box = Make<DRAVATROMessageBox>("MessageBox", b =>
        {
            b.MenuRoot = W<UIWidget>(); b.MessageLabel = W<UILabel>(); b.OkButton = W<UIWidget>(); b.OkCancelButtons = W<UIWidget>();
        });
        Fb = Make<FacebookUIControler>("FacebookUI", f =>
        {
            f.FacebookMenuRoot = W<UIWidget>(); f.ConnectedWidget = W<UIWidget>(); f.DisConnectedWidget = W<UIWidget>(); f.LoginLabel = W<UILabel>();
            // Three rows each of names, scores and images, matching the three-entry board asserted
            // later.
            f.Names = new List<UILabel> { W<UILabel>(), W<UILabel>(), W<UILabel>() };
            f.Scores = new List<UILabel> { W<UILabel>(), W<UILabel>(), W<UILabel>() };
            f.Images = new List<UITexture> { W<UITexture>(), W<UITexture>(), W<UITexture>() };
        });
        // One step runs component startup before each test body.
        Engine.Step();
    }

    /// <summary>
    /// Unparented component on a new GameObject named after its type.
    /// </summary>
    protected static T W<T>() where T : Component { return new GameObject(typeof(T).Name).AddComponent<T>(); }

    protected static bool On(Component c) { return c.gameObject.activeSelf; }

    /// <summary>The message box's text while it is open, else null.</summary>
    protected string Message { get { return On(Box.MenuRoot) ? Box.MessageLabel.text : null; } }

    /// <summary>
    /// OK then 0.2 s lets the box finish fading out, after which Message reads null again.
    /// </summary>
    protected void CloseBox()
    {
        Box.OnOkButtonClicked();
        Engine.Run(0.2f);
    }

    /// <summary>
    /// Reads the private mLoadBannerRequested field by reflection, so renaming that field breaks
    /// these tests at run time, not at compile time.
    /// </summary>
    protected static bool BannerRequested
    {
        get { return (bool)typeof(DRAVATROAdmob).GetField("mLoadBannerRequested", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(DRAVATROAdmob.Instance); }
    }
}

public class FacebookTests : MenuTest
{
    [Fact]
    public void WrapperConnectsBeforeAndAfterInitKeepsScoresAndLoadsPlayerAndFriends()
    {
        DRAVATROFacebook fb = DRAVATROFacebook.Instance;
        List<bool> connections = new List<bool>();
        int loaded = 0;
        // Connection results and player-info loads are counted through the wrapper's events.
        fb.PlayerConnectionResultEvent += connections.Add;
        fb.PlayerInfoLoadedEvent += () => loaded++;
        Service.friendsList.Add(new FacebookUserInfo("f1", "Ann"));
        Service.scores["f1"] = 300;

        // Connect reports nothing on the first step and true on the second, so login completes one
        // frame later.
        fb.Connect();
        Engine.Step();
        Assert.Empty(connections);
        Engine.Step();
        Assert.Equal(new[] { true }, connections);
        Assert.True(fb.IsLogIn);
        // Player info is not loaded on the step after login, only after the short run.
        Engine.Step();
        Assert.Equal(0, loaded);
        Engine.Run(0.1f);
        Assert.Equal(1, loaded);

        // Submitting 120 and reloading shows it as the player's score, and friend Ann carries the
        // seeded 300.
        fb.SubmitScore(120);
        Engine.Step();
        fb.LoadPlayerInfo();
        Engine.Step();
        Assert.Equal(2, loaded);
        Assert.Equal("Local Player", fb.GetMyInfo().PlayerName);
        Assert.Equal(120, fb.GetMyInfo().PlayerScore);
        Assert.NotNull(fb.GetMyInfo().ProfileImage);
        Assert.Equal("Ann", fb.GetFriendsInfo()["f1"].PlayerName);
        Assert.Equal(300, fb.GetFriendsInfo()["f1"].PlayerScore);

        // After DeleteScore and a reload the player's score is 0.
        fb.DeleteScore();
        Engine.Step();
        fb.LoadPlayerInfo();
        Engine.Run(0.1f);
        Assert.Equal(3, loaded);
        Assert.Equal(0, fb.GetMyInfo().PlayerScore);

        // Disconnect reports false synchronously and leaves FB.IsLoggedIn false. A reconnect
        // reports true after a single step, one step sooner than the first login.
        fb.Disconnect();
        Assert.Equal(new[] { true, false }, connections);
        Assert.False(FB.IsLoggedIn);
        fb.Connect();
        Engine.Step();
        Assert.Equal(new[] { true, false, true }, connections);
    }

    [Fact]
    public void MenuShowsLoginStateFillsTheBoardDisconnectsAndHides()
    {
        Service.friendsList.Add(new FacebookUserInfo("f1", "Ann"));
        Service.friendsList.Add(new FacebookUserInfo("f2", "Bob"));
        Service.scores["f1"] = 300;
        Service.scores["f2"] = 50;
        Service.scores["local-user"] = 100;
        int connected = 0;
        Fb.PlayerConnectedResult += c => connected++;

        // Before login the disconnected widget and the "Log in" label show, and the dialog state
        // becomes FacebookUI at once.
        Fb.FadeInFacebookMenuRoot(0.3f, 0f, null);
        Assert.True(On(Fb.FacebookMenuRoot));
        Assert.True(On(Fb.DisConnectedWidget));
        Assert.False(On(Fb.ConnectedWidget));
        Assert.Equal("Log in", Fb.LoginLabel.text);
        Assert.Equal(GameLoader.EDialogState.FacebookUI, GameLoader.Instance.DialogState);

        // Connect while logged out logs in; no banner is requested while the menu is open.
        Fb.OnFacebookConnectButtonClicked();
        Assert.False(BannerRequested);
        Engine.Run(0.1f);
        Assert.True(On(Fb.ConnectedWidget));
        Assert.False(On(Fb.DisConnectedWidget));
        Assert.Equal("Log out", Fb.LoginLabel.text);
        Assert.Equal(1, connected);

        // Fading out hides the root, requests the banner again and resets the dialog state.
        Fb.FadeOutFacebookMenuRoot(0.3f, 0f, null);
        Engine.Run(0.5f);
        Assert.False(On(Fb.FacebookMenuRoot));
        Assert.True(BannerRequested);
        Assert.Equal(GameLoader.EDialogState.Nothing, GameLoader.Instance.DialogState);

        Fb.FadeInFacebookMenuRoot(0.3f, 0f, null);
        Engine.Run(0.5f);
        // The board is sorted by score, highest first: Ann 300, the local player 100, Bob 50. The
        // local player's image slot is filled.
        Assert.Equal(new[] { "Ann", "Local Player", "Bob" }, Fb.Names.Select(l => l.text));
        Assert.Equal(new[] { "300", "100", "50" }, Fb.Scores.Select(l => l.text));
        Assert.NotNull(Fb.Images[1].mainTexture);

        // Clicking while logged in logs out and clears ConnectedToFacebook. A later Connect from
        // outside the menu still raises PlayerConnectedResult but does not switch the widgets
        // back.
        Fb.OnFacebookConnectButtonClicked();
        Assert.True(On(Fb.DisConnectedWidget));
        Assert.False(On(Fb.ConnectedWidget));
        Assert.False(DRAVATROFacebook.Instance.IsLogIn);
        Assert.False(Data.ConnectedToFacebook);
        DRAVATROFacebook.Instance.Connect();
        Engine.Run(0.1f);
        Assert.True(On(Fb.DisConnectedWidget));
        Assert.Equal(2, connected);
    }

    [Fact]
    public void ConnectPaysOnceChecksAPendingLikeAndWarnsOnlyWithoutPublishActions()
    {
        // Status 1 marks a pending like, and the page is already liked. Connecting pays the 10000
        // connect bonus at once; a second later the like is confirmed, giving 15000 and status 2.
        Data.FacebookLikeStatus = 1;
        Service.likedPages.Add("100000000000001");
        Fb.Connect();
        Engine.Run(0.1f);
        Assert.Equal("Congratulations. You earned 10000 free cash.", Message);
        Assert.True(Data.FreeCashConnectedTOFB);
        Engine.Run(1f);
        Assert.Equal(15000, Data.Cash);
        Assert.Equal(2, Data.FacebookLikeStatus);
        CloseBox();

        // While publish_actions is granted, opening the menu shows no message. Once it is removed,
        // opening warns and pays nothing.
        Fb.FadeInFacebookMenuRoot(0f, 0f, null);
        Engine.Run(0.1f);
        Assert.Null(Message);
        Service.grantedScopes.Remove("publish_actions");
        Fb.FadeInFacebookMenuRoot(0f, 0f, null);
        Assert.StartsWith("Sorry Message", Message);
        Assert.Equal(15000, Data.Cash);
    }

    [Fact]
    public void InvitePaysOnceThenOnlyThanksOrAsks()
    {
        // The connect bonus is already marked as paid, so only invite cash counts. The race count
        // of 7 is copied when an invite pays.
        Data.FreeCashConnectedTOFB = true;
        Data.TotalRaceInstance = 7;
        Fb.Connect();
        Engine.Run(0.1f);

        // With no recipients a reproach is shown and nothing is paid. One recipient pays 5000 and
        // sets invite status 2. Later invites only thank, and an empty one afterwards only asks.
        Fb.OnFacebookInviteFriendsButtonClicked();
        Engine.Run(0.1f);
        Assert.StartsWith("Opps... It seems you don't invited", Message);
        Assert.Equal(0, Data.Cash);

        Service.inviteRecipients.Add("f1");
        Fb.OnFacebookInviteFriendsButtonClicked();
        Engine.Run(0.1f);
        Assert.Equal("Thanks for inviting friends, you earned 5000 free cash.", Message);
        Assert.Equal(5000, Data.Cash);
        Assert.Equal(2, Data.FacebookInviteStatus);
        Assert.Equal(7, Data.InviteFriendsEventRaceInstanceCount);

        Fb.OnFacebookInviteFriendsButtonClicked();
        Engine.Run(0.1f);
        Assert.StartsWith("Thanks... Invite more friends", Message);
        Service.inviteRecipients.Clear();
        Fb.OnFacebookInviteFriendsButtonClicked();
        Engine.Run(0.1f);
        Assert.Equal("Invite your friends and challenge with them.", Message);
        Assert.Equal(5000, Data.Cash);
    }

    [Fact]
    public void LikeIsCheckedAfterFiveSecondsAndPaysOnce()
    {
        Data.FreeCashConnectedTOFB = true;
        Fb.Connect();
        Engine.Run(0.1f);

        // Like opens the page in the browser and sets status 1. 5 s later the check finds no like,
        // resets to 0 and pays nothing.
        Fb.OnFacebookLikeButtonCliked();
        Assert.Equal("https://www.facebook.com/100000000000001", Engine.OpenedURLs.Last());
        Assert.Equal(1, Data.FacebookLikeStatus);
        Engine.Run(5.1f);
        Assert.Equal(0, Data.FacebookLikeStatus);
        Assert.Equal(0, Data.Cash);

        // With the page liked, the same flow pays 5000 and sets status 2.
        Service.likedPages.Add("100000000000001");
        Fb.OnFacebookLikeButtonCliked();
        Engine.Run(5.1f);
        Assert.Equal("Congratulations. You earned 5000 free cash.", Message);
        Assert.Equal(2, Data.FacebookLikeStatus);
        Assert.Equal(5000, Data.Cash);

        // A manual check after payment thanks again and resets status to 0 without paying twice.
        Fb.CheckFacebookLikedStatus();
        Engine.Run(0.1f);
        Assert.StartsWith("Thanks to like our page again", Message);
        Assert.Equal(0, Data.FacebookLikeStatus);
        Assert.Equal(5000, Data.Cash);
    }

    [Fact]
    public void ShareReachesTheAndroidPlugin()
    {
        // The recorded AndroidJavaClass call shows the plugin method and the order of the three
        // arguments.
        DRAVATROSharingManager.Share("Head", "Subject", "Text");
        Assert.Equal(new[] { "com.ari.tool.UnityAndroidTool.share(Head, Subject, Text)" }, AndroidJavaClass.Calls);
    }
}
