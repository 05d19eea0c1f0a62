/*
 * Checks the free-cash menu on top of MenuTest's scene; the constructor adds a FreeCashController
 * with its reward widgets and marks the Facebook like as claimed. A reward's widget is shown once
 * that reward has been claimed. While the menu is open, visibility is refreshed on a five-second
 * cycle. Actions either pay directly or go through the message box, and amounts are read back from
 * PlayerData.Cash. Timers are checked by running just short of and just past each delay.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class FreeCashTests : MenuTest
{
    FreeCashController Menu;

    public FreeCashTests()
    {
        // The like is marked claimed so FBLike starts visible.
        Data.FreeCashLikedFB = true;
        Menu = Make<FreeCashController>("FreeCash", f =>
        {
            f.FreeCashMenuRoot = W<UIWidget>(); f.FBLogin = W<UIWidget>(); f.FBInvite = W<UIWidget>(); f.FBLike = W<UIWidget>();
            f.GPPlus = W<UIWidget>(); f.RateUs = W<UIWidget>(); f.WatchVideo = W<UIWidget>(); f.XYWidgetIncentivized = W<UIWidget>();
        });
        Engine.Step();
    }

    [Fact]
    public void OpeningShowsClaimedRewardsAndRefreshesEveryFiveSeconds()
    {
        // Visibility is set from PlayerData immediately; the dialog state is checked after the
        // fade.
        Menu.FadeIn(0.3f, 0f, null);
        Assert.True(On(Menu.FreeCashMenuRoot));
        Assert.True(On(Menu.FBLike));
        Assert.False(On(Menu.FBLogin));
        Assert.False(On(Menu.RateUs));
        Engine.Run(0.5f);
        Assert.Equal(GameLoader.EDialogState.FreeCash, GameLoader.Instance.DialogState);

        // A flag changed at 0.5 s is not shown at 4.5 s but is by 5.1 s, which matches the
        // five-second refresh.
        Data.FreeCashRatedUS = true;
        Engine.Run(4f);
        Assert.False(On(Menu.RateUs));
        Engine.Run(0.6f);
        Assert.True(On(Menu.RateUs));
    }

    [Fact]
    public void EveryWatchedVideoPaysTheBonus()
    {
        // Each watched video pays WatchVideoBonus; the 1 s and 4 s runs around each click cover
        // the video flow, and the second video doubles the total.
        Engine.Run(1f);
        Menu.OnWatchVideoButtonClicked();
        Engine.Run(4f);
        Assert.Equal(Config.FreeCash.WatchVideoBonus, Data.Cash);
        Engine.Run(1f);
        Menu.OnWatchVideoButtonClicked();
        Engine.Run(4f);
        Assert.Equal(2 * Config.FreeCash.WatchVideoBonus, Data.Cash);
    }

    [Fact]
    public void CloseHidesStopsTheRefreshAndBringsTheBannerBack()
    {
        // Connect clears the banner request. Close resets the dialog state and shows MenuManager's
        // FreeCashAvailable at once, and the banner is requested after the fade.
        Menu.FadeIn(0f, 0f, null);
        Menu.OnFacebookConnectButtonClicked();
        Assert.False(BannerRequested);
        Menu.OnCloseButtonClicked();
        Assert.Equal(GameLoader.EDialogState.Nothing, GameLoader.Instance.DialogState);
        Assert.True(On(MenuManager.Instance.FreeCashAvailable));
        Engine.Run(0.5f);
        Assert.False(On(Menu.FreeCashMenuRoot));
        Assert.True(BannerRequested);

        // The refresh has stopped: a flag change reaches no widget even 6 s after close.
        Data.FreeCashInvitedFB = true;
        Engine.Run(6f);
        Assert.False(On(Menu.FBInvite));
    }

    [Fact]
    public void RateDialogShowsUntilRatedUnlessAlwaysAndOkOpensTheStore()
    {
        // ShowRateDialog uses OK and Cancel; Cancel opens nothing and leaves the rated flag false.
        Menu.FadeIn(0f, 0f, null);
        Menu.ShowRateDialog();
        Assert.Equal("Like this game? Please rate to support future updates!", Message);
        Assert.True(On(Box.OkCancelButtons));
        Box.OnCancelButtonClicked();
        Engine.Run(0.2f);
        Assert.Empty(Engine.OpenedURLs);
        Assert.False(Data.FreeCashRatedUS);

        // OK opens the store link once, marks the game rated and shows RateUs.
        Menu.ShowRateDialog();
        CloseBox();
        Assert.Equal("market://details?id=com.dravatro.racing", Engine.OpenedURLs.Single());
        Assert.True(Data.FreeCashRatedUS);
        Assert.True(On(Menu.RateUs));

        // Once rated, ShowRateDialog shows nothing while ShowRateDialogAlways still asks. The
        // RateUs button opens the store a second time.
        Menu.ShowRateDialog();
        Assert.Null(Message);
        Menu.ShowRateDialogAlways();
        Assert.NotNull(Message);
        Menu.OnRateUsButtonClicked();
        Assert.Equal(2, Engine.OpenedURLs.Count);
    }

    [Fact]
    public void InviteAsksToLogInFirstThenConnectAndInvitePay()
    {
        // Not logged in, so invite first asks to log in. OK logs in and pays the 10000 connect
        // bonus, and FBLogin is shown.
        Menu.FadeIn(0f, 0f, null);
        Menu.OnFacebookInviteFriendsButtonClicked();
        Assert.Equal("To invite your friends you should log in to Facebook", Message);
        Assert.True(On(Box.OkCancelButtons));
        CloseBox();
        Engine.Run(0.1f);
        Assert.True(DRAVATROFacebook.Instance.IsLogIn);
        Assert.True(On(Menu.FBLogin));
        Assert.Equal(10000, Data.Cash);

        // With a recipient, the invite pays 5000 more, giving a total of 15000.
        Service.inviteRecipients.Add("f1");
        Menu.OnFacebookInviteFriendsButtonClicked();
        Engine.Run(0.1f);
        Assert.True(On(Menu.FBInvite));
        Assert.Equal(15000, Data.Cash);
    }

    [Fact]
    public void LikePageTriesTheAppThenTheBrowserAndPaysTwoSecondsLater()
    {
        // Like not yet claimed. The app URL is tried first and the browser link 1.02 s later; the
        // cash arrives between 2.92 s and 3.12 s.
        Data.FreeCashLikedFB = false;
        Menu.FadeIn(0f, 0f, null);
        Menu.OnFacebookLikeButtonCliked();
        Assert.Equal(new[] { "fb://page/100000000000001" }, Engine.OpenedURLs);
        Engine.Run(1.02f);
        Assert.Equal("https://www.facebook.com/100000000000001", Engine.OpenedURLs.Last());
        Engine.Run(1.9f);
        Assert.Equal(0, Data.Cash);
        Engine.Run(0.2f);
        Assert.Equal(5000, Data.Cash);
        Assert.True(On(Menu.FBLike));

        // Once the like is claimed, clicking again opens no further URL.
        Menu.OnFacebookLikeButtonCliked();
        Assert.Equal(2, Engine.OpenedURLs.Count);

        // When the application pauses after the app URL, the browser fallback is skipped and the
        // 5000 is still paid.
        Data.FreeCashLikedFB = false;
        Menu.OnFacebookLikeButtonCliked();
        Engine.PauseApplication(true);
        Engine.Run(3.1f);
        Assert.Equal("fb://page/100000000000001", Engine.OpenedURLs.Last());
        Assert.Equal(10000, Data.Cash);

        // A double click pays only once, taking cash from 10000 to 15000.
        Data.FreeCashLikedFB = false;
        Menu.OnFacebookLikeButtonCliked();
        Menu.OnFacebookLikeButtonCliked();
        Engine.Run(3.1f);
        Assert.Equal(15000, Data.Cash);
    }

    [Fact]
    public void XYInstallIsGrantedWhenInstalledClearedOnlyAtGameLoadAndTheOfferStaysPastItsDate()
    {
        // With SurvivalRaceCount at 5, the incentivized XY install is not enabled.
        Data.SurvivalRaceCount = 5;
        Assert.False(Menu.IncentivizedXYInstallIsEnabled());

        // The click opens Config.X_Y_APP_LINK and sets status 1. While the app is not installed,
        // status is still 1 after 10 s, and only CheckXYInstallStatus(true) clears it to 0.
        Menu.OnInstallXYButtonClicked();
        Assert.Equal(Config.X_Y_APP_LINK, Engine.OpenedURLs.Single());
        Assert.Equal(1, Data.XYInstallStatus);
        Engine.Run(10.1f);
        Assert.Equal(1, Data.XYInstallStatus);
        Menu.CheckXYInstallStatus(true);
        Assert.Equal(0, Data.XYInstallStatus);

        // Once the plugin answers that the app is installed, status becomes 2 within 10 s of the
        // click, 20000 is paid and a message is shown.
        AndroidJavaClass.Answers["com.ari.tool.UnityAndroidTool.isAppInstalled"] = true;
        Menu.OnInstallXYButtonClicked();
        Engine.Run(10.1f);
        Assert.Equal(2, Data.XYInstallStatus);
        Assert.Equal(20000, Data.Cash);
        Assert.Equal("Congratulations. You earned 20000 free cash.", Message);
    }
}
