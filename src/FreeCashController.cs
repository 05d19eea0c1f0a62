/*
 * Runs the free cash menu, where the player earns cash by connecting to Facebook, inviting
 * friends, liking the page, rating, watching a rewarded video or installing another app. Facebook
 * connect and invite go through FacebookUIControler. In Start this class subscribes to its result
 * events only for rewards not yet earned, and each handler unsubscribes on success and refreshes
 * the widgets through UpdateStates. The like button here takes its own path: it opens the page
 * outside the game and grants the bonus itself. While the menu is open, UpdateStates reschedules
 * itself every 5 seconds; Hide stops that and restores a banner this class hid.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Diagnostics;

public class FreeCashController: MonoBehaviour
{
    public event System.Action OnCashChangedEvent;
    private bool mLogToScreenEnabled = false;

    public UIWidget FreeCashMenuRoot;
    public UIButton FBLoginButton;
    public UIButton FBInviteButton;
    public UIButton FBLikeButton;
    public UIButton GooglePlusButton;
    public UIButton RateUsButton;
    public UIButton WatchVideoButton;
    public UIWidget FBLogin;
    public UIWidget FBInvite;
    public UIWidget FBLike;
    public UIWidget GPPlus;
    public UIWidget RateUs;
    public UIWidget WatchVideo;

    /// <summary>
    /// Active only while IncentivizedXYInstallIsEnabled returns true, which is rechecked on each
    /// UpdateStates.
    /// </summary>
    public UIWidget XYWidgetIncentivized;

    /// <summary>
    /// Holds the pending UpdateStates call, so it can be cancelled before a new one is made or when
    /// the menu hides.
    /// </summary>
    private DelayedInvoke mUpdateStatesDelayedInvoke = null;
    /// <summary>
    /// True between Show and Hide; UpdateStates reschedules itself only while this is set.
    /// </summary>
    private bool mIsOpened = false;

    private bool mBannerHided = false;

    /// <summary>
    /// Show refreshes the widgets at once, but DialogState becomes FreeCash only after the fade
    /// finishes; the caller's onComplete runs after that, if given.
    /// </summary>
    public void FadeIn
    (
        float time,
        float delay,
        System.Action onComplete
        )
    {
        Show();

        new TweenedFadeTransition(
    this.FreeCashMenuRoot, 0f, 1f, time, delay,
            () =>
            {
                DRAVATROSingleManager<GameLoader>.Instance.DialogState = GameLoader.EDialogState.FreeCash;
                if (onComplete != null)
                {
                    onComplete();
                }
            }
            );
    } // FreeCashMenuRoot FadeIn

    public void FadeOut(float time, float delay, System.Action onComplete)
    {
        // Hide runs at the end of the fade and stops the refresh loop.
        new TweenedFadeTransition(this.FreeCashMenuRoot, 1f, 0f, time, delay, this.Hide);
    } // FreeCashMenuRoot FadeOut

    /// <summary>
    /// Passes false to ShowRateDiaolg, while ShowRateDialogAlways passes true to the same call.
    /// </summary>
    public void ShowRateDialog()
    {
        DRAVATROSingleManager<DRAVATRORateUs>.Instance.ShowRateDiaolg(false);
    }

    public void ShowRateDialogAlways()
    {
        DRAVATROSingleManager<DRAVATRORateUs>.Instance.ShowRateDiaolg(true);
    }

    public void OnCloseButtonClicked()
    {
        // DialogState is reset and the free cash availability in MenuManager is refreshed right
        // away, before the fade-out hides the panel.
        DRAVATROSingleManager<GameLoader>.Instance.DialogState = GameLoader.EDialogState.Nothing;
        DRAVATROSingleManager<MenuManager>.Instance.UpdateFreeCashAvailable();
        this.FadeOut(Config.Menu.MenuTransitionTime, 0f, null);
        this.PlayButtonSound(0);
    }

    public void OnRateUsButtonClicked()
    {
        DRAVATROSingleManager<DRAVATRORateUs>.Instance.Rate();
        this.PlayButtonSound(0);
    }

    public void OnGooglePlusButtonClicked()
    {
        this.PlayButtonSound(0);
    }

    /// <summary>
    /// Keeps its own banner flag, separate from FacebookUIControler's, so the banner is restored
    /// when this menu hides.
    /// </summary>
    public void OnFacebookConnectButtonClicked()
    {
        DRAVATROAdmob.Instance.HideBanner();
        mBannerHided = true;

        FacebookUIControler.Instance.Connect();
        this.PlayButtonSound(0);
    }

    public void OnFacebookInviteFriendsButtonClicked()
    {
        this.PlayButtonSound(0);

        // When logged out, the player is asked to log in instead. The lambda passed as the box's
        // second callback connects, and no invite follows from that path.
        if (!DRAVATROFacebook.Instance.IsLogIn)
        {
            DRAVATROMessageBox.Instance.Show(
                DRAVATROMessageBox.EType.OkCancel, .1f, 0f,
                "To invite your friends you should log in to Facebook",
                null,
                () =>
                {
                    DRAVATROAdmob.Instance.HideBanner();
                    mBannerHided = true;

                    FacebookUIControler.Instance.Connect();
                },
                null
                );
        }
        else
        {
            DRAVATROAdmob.Instance.HideBanner();
            mBannerHided = true;

            FacebookUIControler.Instance.OnFacebookInviteFriendsButtonClicked();
        }
    } // OnFacebookInviteFriendsButtonClicked

    public void OnFacebookLikeButtonCliked()
    {
        this.PlayButtonSound(0);

        // Does nothing once the like bonus is earned. The two flags arm OnApplicationPause to
        // record whether the game was paused after the app link opened.
        if (!DRAVATROSingletone<PlayerData>.Instance.FreeCashLikedFB)
        {
            this.mCheckLeftAppToFacebook = true;
            this.mLeftAppToFacebook = false;

            StartCoroutine(OpenFacebookPage());
        }
    }

    /// <summary>
    /// Tries the app link and waits 1 second. The browser link opens only if no pause was recorded
    /// in that second, and the bonus is scheduled either way.
    /// </summary>
    private IEnumerator OpenFacebookPage()
    {
        DRAVATROUtils.Instance.Log("FACEBOOK OpenFacebookPage called");
        UnityEngine.Application.OpenURL(FACEBOOK_APP_LINK);
        yield return new WaitForSeconds(1f);
        if (mLeftAppToFacebook)
        {
            DRAVATROUtils.Instance.Log("FACEBOOK OpenFacebookPage app opened");
            mLeftAppToFacebook = false;
        }
        else
        {
            DRAVATROUtils.Instance.Log("FACEBOOK OpenFacebookPage browser opened");
            UnityEngine.Application.OpenURL(FACEBOOK_BROWSER_LINK);
        }

        // The like reward is granted 2 seconds after the page opens, without any check that the
        // page was actually liked, unless an earlier tap's grant came first.
        new DelayedInvoke(this, 2f, () => {
        if (DRAVATROSingletone<PlayerData>.Instance.FreeCashLikedFB) { return; }
        DRAVATROSingletone<PlayerData>.Instance.FreeCashLikedFB = true;
        DRAVATROSingletone<PlayerData>.Instance.Cash += Config.FreeCash.LikeFBPageBonus;
        if (this.OnCashChangedEvent != null)
        {
            this.OnCashChangedEvent();
        }
        // Refreshes the widgets so the like entry follows the new FreeCashLikedFB value.
        this.UpdateStates();
        });

        // Disarms pause tracking, so a pause after this point is no longer recorded.
        mCheckLeftAppToFacebook = false;

        yield return null;
    }


    /// <summary>
    /// Set by OnApplicationPause while tracking is armed, then read and reset by OpenFacebookPage
    /// after its 1 second wait.
    /// </summary>
    private bool mLeftAppToFacebook = false;
    private bool mCheckLeftAppToFacebook = false;

    /// <summary>
    /// Records a pause only while armed, then disarms, so only the first pause after the link opens
    /// counts.
    /// </summary>
    void OnApplicationPause() {
        DRAVATROUtils.Instance.Log("FACEBOOK OnApplicationPause");
        if(mCheckLeftAppToFacebook)
        {
            DRAVATROUtils.Instance.Log("FACEBOOK OnApplicationPause 2");
            mLeftAppToFacebook = true;
            mCheckLeftAppToFacebook = false;
        }
    }

    /// <summary>
    /// The app link below is tried first; this one is used only as the fallback.
    /// </summary>
    private string FACEBOOK_BROWSER_LINK = "https://www.facebook.com/100000000000001";
    private string FACEBOOK_APP_LINK = "fb://page/100000000000001";

    public void OnWatchVideoButtonClicked()
    {
        this.PlayButtonSound(0);
        // The cash for the video is added in OnRewardedVideoWathced, raised by the video manager's
        // OnVideoWatchedEvent, and not by a callback passed here.
        DRAVATRORewardedVideoManager.Instance.ShowVideo(null);
    }

    /// <summary>
    /// XYInstallStatus 1 marks the install as pending; after 10 seconds,
    /// CheckXYInstallStatus(false) checks it.
    /// </summary>
    public void OnInstallXYButtonClicked()
    {
        if (Config.XYWidgetEnabled)
        {
            this.PlayButtonSound(0);
            UnityEngine.Application.OpenURL(Config.X_Y_APP_LINK);
            DRAVATROSingletone<PlayerData>.Instance.XYInstallStatus = 1;

            DelayedInvoke.GetNewInstance().InvokeLater<bool>(
                this,
                10f,
                this.CheckXYInstallStatus,
                false
                );
        }
    }

    /// <summary>
    /// Acts only on a pending install (status 1). An installed app grants XYInstallBonus and sets
    /// status 2, so the bonus is paid once. If the app is not installed, a call with false leaves
    /// status 1 so a later call can still pay, while true resets it to 0.
    /// </summary>
    public void CheckXYInstallStatus(
        bool calledNewGameLoad
        )
    {
        if (Config.XYWidgetEnabled &&
            DRAVATROSingletone<PlayerData>.Instance.XYInstallStatus == 1)
        {
            if (Common.IsAppInstalled(Config.X_Y_APP_ID))
            {
                DRAVATROMessageBox.Instance.Show(DRAVATROMessageBox.EType.Ok, 0.1f, 0.2f, "Congratulations. You earned " + Config.FreeCash.XYInstallBonus + " free cash.", null, null, null);

                DRAVATROSingletone<PlayerData>.Instance.Cash += Config.FreeCash.XYInstallBonus;
                if (this.OnCashChangedEvent != null)
                {
                    this.OnCashChangedEvent();
                }
                DRAVATROSingletone<PlayerData>.Instance.XYInstallStatus = 2;
            }
            else
            {
                if (calledNewGameLoad)
                {
                    DRAVATROSingletone<PlayerData>.Instance.XYInstallStatus = 0;
                }
            }
        }
    }

    /// <summary>
    /// Each reward widget is active when its PlayerData flag is set, and WatchVideo is active when
    /// no video is available.
    /// </summary>
    private void UpdateStates()
    {
        LogToScreen("Update States Called");

        this.GPPlus.gameObject.SetActive(DRAVATROSingletone<PlayerData>.Instance.FreeCashGooglePlused);
        this.RateUs.gameObject.SetActive(DRAVATROSingletone<PlayerData>.Instance.FreeCashRatedUS);
        this.FBLogin.gameObject.SetActive(DRAVATROSingletone<PlayerData>.Instance.FreeCashConnectedTOFB);
        this.FBInvite.gameObject.SetActive(DRAVATROSingletone<PlayerData>.Instance.FreeCashInvitedFB);
        this.FBLike.gameObject.SetActive(DRAVATROSingletone<PlayerData>.Instance.FreeCashLikedFB);
        this.WatchVideo.gameObject.SetActive(
            !DRAVATROSingleManager<DRAVATRORewardedVideoManager>.Instance.IsVideoAvaliable()
            );

        // Example: opened at 0 seconds, this reruns at 5, 10 and 15 seconds until Hide cancels it.
        // Cancelling the pending call first keeps a single loop when event handlers also call this
        // method.
        if (mIsOpened)
        {
            if (mUpdateStatesDelayedInvoke != null)
            {
                mUpdateStatesDelayedInvoke.Cancel();
            }

            mUpdateStatesDelayedInvoke =
        new DelayedInvoke(this, 5, UpdateStates);
        }

        this.XYWidgetIncentivized.gameObject.SetActive(IncentivizedXYInstallIsEnabled());
    }


    /// <summary>
    /// True only when the widget is enabled, SurvivalRaceCount exceeds MinimumPlayState - 1 (5 - 1
    /// = 4, so at least 5 races), TodayDate is below a fixed constant, XYInstallStatus is 0 or 1,
    /// and the app is not installed.
    /// </summary>
    public bool IncentivizedXYInstallIsEnabled()
    {
        if (Config.XYWidgetEnabled)
        {
            float MinimumPlayState = 5;

            if ((DRAVATROSingletone<PlayerData>.Instance.SurvivalRaceCount > (MinimumPlayState - 1)))
            {
                if (DRAVATROSingleManager<GameLoader>.Instance.TodayDate < 2015072001)
                {
                    if (DRAVATROSingletone<PlayerData>.Instance.XYInstallStatus == 0 || DRAVATROSingletone<PlayerData>.Instance.XYInstallStatus == 1)
                    {
                        if (!Common.IsAppInstalled(Config.X_Y_APP_ID))
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }
        else
        {
            return false;
        }

    }


    #region MONO BEHAVIOR Componnents
    void Awake()
    {
        // Sets the same logger that FacebookUIControler sets, so the order of the two Awake calls
        // does not change the result.
        DRAVATROFacebook.Instance.Logger = DRAVATROLogger.Instance;
    }
    // Use this for initialization
    void Start()
    {
        // Starts hidden, which also stops any refresh loop and restores a banner this class hid.
        this.Hide();

        // Subscriptions are made only for rewards not earned yet, and each handler drops its
        // subscription after a true result.
        if (!DRAVATROSingletone<PlayerData>.Instance.FreeCashConnectedTOFB)
        {
            FacebookUIControler.Instance.PlayerConnectedResult += OnPlayerConnectedToFacebook;
        }
        if (!DRAVATROSingletone<PlayerData>.Instance.FreeCashLikedFB)
        {
            FacebookUIControler.Instance.PlayerLikeResult += OnPlayerLikedFacebook;
        }

        if (!DRAVATROSingletone<PlayerData>.Instance.FreeCashInvitedFB)
        {
            FacebookUIControler.Instance.PlayerInviteResult += OnPlayerInvitedFriends;
        }

        if (!DRAVATROSingletone<PlayerData>.Instance.FreeCashRatedUS)
        {
            DRAVATROSingleManager<DRAVATRORateUs>.Instance.PlayerRateResult += OnPlayerRated;
        }

        // Always subscribed, because each watched video adds the bonus again.
        DRAVATROSingleManager<DRAVATRORewardedVideoManager>.Instance.OnVideoWatchedEvent += OnRewardedVideoWathced;
    }

    void OnDestroy()
    {

        // Removing a handler that is absent from FacebookUIControler's field-like events does
        // nothing, so these are removed without flag checks.
        FacebookUIControler.Instance.PlayerConnectedResult -= OnPlayerConnectedToFacebook;
        FacebookUIControler.Instance.PlayerInviteResult -= OnPlayerInvitedFriends;
        FacebookUIControler.Instance.PlayerLikeResult -= OnPlayerLikedFacebook;
        DRAVATROSingleManager<DRAVATRORateUs>.Instance.PlayerRateResult -= OnPlayerRated;

        DRAVATROSingleManager<DRAVATRORewardedVideoManager>.Instance.OnVideoWatchedEvent -= OnRewardedVideoWathced;
    }

    /// <summary>
    /// A failed connection keeps the subscription, so a later success still refreshes the widgets.
    /// </summary>
    void OnPlayerConnectedToFacebook(bool connected)
    {
        if (connected)
        {
            FacebookUIControler.Instance.PlayerConnectedResult -= OnPlayerConnectedToFacebook;
        }

        this.UpdateStates();
    }

    void OnPlayerInvitedFriends(bool invited)
    {
        if (invited)
        {
            FacebookUIControler.Instance.PlayerInviteResult -= OnPlayerInvitedFriends;
        }
        this.UpdateStates();
    }

    void OnPlayerLikedFacebook(bool liked)
    {
        if (liked)
        {
            FacebookUIControler.Instance.PlayerLikeResult -= OnPlayerLikedFacebook;
        }
        this.UpdateStates();
    }

    void OnPlayerRated(bool rated)
    {
        if (rated)
        {
            DRAVATROSingleManager<DRAVATRORateUs>.Instance.PlayerRateResult -= OnPlayerRated;
        }
        this.UpdateStates();
    }

    void OnRewardedVideoWathced()
    {
        // Adds WatchVideoBonus on every watched event; videos have no one-time flag.
        DRAVATROSingletone<PlayerData>.Instance.Cash += Config.FreeCash.WatchVideoBonus;
        if (this.OnCashChangedEvent != null)
        {
            this.OnCashChangedEvent();
        }
        this.UpdateStates();
    }

    #endregion MONO BEHAVIOR

    #region Control Dialog Status
    /// <summary>
    /// Cancels the pending refresh and clears mIsOpened, so the refresh loop ends when the menu
    /// hides.
    /// </summary>
    private void Hide()
    {
        if (mUpdateStatesDelayedInvoke != null)
        {
            mUpdateStatesDelayedInvoke.Cancel();
        }
        mIsOpened = false;

        this.FreeCashMenuRoot.gameObject.SetActive(false);
        this.FreeCashMenuRoot.transform.localPosition = Config.Menu.DownPos;

        if (mBannerHided)
        {
            mBannerHided = false;

            if (DRAVATROSingletone<PlayerData>.Instance.AdsEnabled)
            {
                DRAVATROAdmob.Instance.ShowBanner();
            }
        }
    }

    /// <summary>
    /// mIsOpened is set before UpdateStates, so that first call starts the 5 second refresh loop.
    /// </summary>
    private void Show()
    {
        mIsOpened = true; 
        this.FreeCashMenuRoot.gameObject.SetActive(true);
        this.FreeCashMenuRoot.transform.localPosition = new Vector3(0, 0, 0);
        this.UpdateStates();
    }
    #endregion Control Dialog Status

    private void PlayButtonSound(int type)
    {
        DRAVATROSingleManager<SoundController>.Instance.PlayButtonSound();
    }

    /// <summary>
    /// Always uses frame 1, the calling method, as the prefix of the message.
    /// </summary>
    private void LogToScreen(string msg)
    {
        if (mLogToScreenEnabled)
        {
            StackFrame sf = new StackFrame(1, true);
            DRAVATROLogger.Instance.LogToScreen(this.GetType().Name + sf.GetMethod() + " : " + msg);
        }
    }
}
