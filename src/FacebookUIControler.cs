/*
 * Drives the Facebook panel: it fades the panel in and out, mirrors the login state of the
 * DRAVATROFacebook singleton in the connected and disconnected widgets, and turns that wrapper's
 * connect, invite and like results into one-time cash rewards stored in PlayerData. Button
 * handlers subscribe to the wrapper's result events just before starting an action. The invite and
 * like handlers unsubscribe themselves, and the connection and info handlers are removed on
 * disconnect and in OnDestroy. Each path that hides the ad banner sets mBannerHided, so the next
 * invite result or Hide can restore the banner when ads are enabled. The public events pass
 * outcomes on to other screens, such as the free cash menu.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// Reached through FacebookUIControler.Instance, which FreeCashController uses to call Connect and
/// the invite handler and to subscribe to the result events.
/// </summary>
public class FacebookUIControler : DRAVATROSingleManager<FacebookUIControler>
{ 
    /// <summary>
    /// While false, LogToScreen does nothing, so every debug message in this class stays off
    /// screen.
    /// </summary>
    private bool mLogToScreenEnabled = false;

    /// <summary>
    /// Raised at the end of the like result handler with the value from CheckLike, after any reward
    /// has been applied.
    /// </summary>
    public event System.Action<bool> PlayerLikeResult;
    public event System.Action<bool> PlayerInviteResult;
    /// <summary>
    /// Raised only for a successful connection; a false result updates the widgets but does not
    /// raise it.
    /// </summary>
    public event System.Action<bool> PlayerConnectedResult;
    /// <summary>
    /// Raised after each cash increase in this class, so listeners can refresh the cash they
    /// display.
    /// </summary>
    public event System.Action OnCashChangedEvent;

    public UIWidget FacebookMenuRoot;
    public UIWidget ConnectedWidget;
    public UIWidget DisConnectedWidget;


    /// <summary>
    /// Scores, Names and Images are parallel lists indexed by leaderboard row; the fill loop bounds
    /// rows by Scores.Count alone, so Names and Images need at least as many entries.
    /// </summary>
    public List<UILabel> Scores;
    public List<UILabel> Names;
    public List<UITexture> Images;
    public UILabel LoginLabel;

    /// <summary>
    /// Set whenever this panel hides the ad banner and cleared when it shows it again, so the
    /// banner is restored once, and only if this class hid it.
    /// </summary>
    private bool mBannerHided = false;

    /// <summary>
    /// Shows the panel and syncs the widgets to the current login state at once. It then subscribes
    /// to the wrapper events and, if logged in, requests player info, whose arrival fills the
    /// leaderboard; onComplete goes to the fade tween.
    /// </summary>
    public void FadeInFacebookMenuRoot(float time, float delay, System.Action onComplete)
    {
        LogToScreen("DRAVATROFacebook.Instance.IsLogIn : " + DRAVATROFacebook.Instance.IsLogIn.ToString());

        this.Show();
        // Called directly so the right widgets show before any event arrives; when already logged
        // in, this also runs the connected branch, including the permission message and the
        // connect bonus test.
        this.OnPlayerFacebookConnectionResult(DRAVATROFacebook.Instance.IsLogIn);

        // These handlers are added again on every fade in and removed only on disconnect or
        // destroy; the wrapper's events skip a handler already subscribed.
        DRAVATROFacebook.Instance.PlayerConnectionResultEvent += this.OnPlayerFacebookConnectionResult;
        DRAVATROFacebook.Instance.PlayerInfoLoadedEvent += this.OnFacebookPlayerInfoLoaded;


        if (DRAVATROFacebook.Instance.IsLogIn)
        {
            // The answer comes through PlayerInfoLoadedEvent, so that subscription has to be made
            // before this request.
            DRAVATROFacebook.Instance.LoadPlayerInfo();
        }

        new TweenedFadeTransition(this.FacebookMenuRoot, 0f, 1f, time, delay, onComplete);
    } // FacebookMenuRoot FadeIn

    public void FadeOutFacebookMenuRoot(float time, float delay, System.Action onComplete)
    {
        // Hide runs when the fade reaches zero; it deactivates the root, resets DialogState and
        // may restore the banner.
        new TweenedFadeTransition(this.FacebookMenuRoot, 1f, 0f, time, delay, this.Hide);
    } // FacebookMenuRoot FadeOut

    public void OnFacebookCloseButtonClicked()
    {
        this.FadeOutFacebookMenuRoot(Config.Menu.MenuTransitionTime, 0f, null);
        this.PlayButtonSound(0);
    }

    /// <summary>
    /// Works as a login/logout toggle, matching LoginLabel, which shows LogIn or LogOut.
    /// </summary>
    public void OnFacebookConnectButtonClicked()
    {
        if (!DRAVATROFacebook.Instance.IsLogIn)
        {
            this.Connect();
        } else
        {

            // Removed before Disconnect, so nothing the wrapper raises afterwards reaches this
            // panel until Connect or a fade in subscribes again; the widgets are then set to
            // logged out by calling the handler directly.
            DRAVATROFacebook.Instance.PlayerConnectionResultEvent -= this.OnPlayerFacebookConnectionResult;
            DRAVATROFacebook.Instance.PlayerInfoLoadedEvent -= this.OnFacebookPlayerInfoLoaded;

            DRAVATROFacebook.Instance.LikePageResultEvent -= this.OnPlayerLikeResult;


            DRAVATROFacebook.Instance.Disconnect();
            this.OnPlayerFacebookConnectionResult(false);
        }

        this.PlayButtonSound(0);
    }

    /// <summary>
    /// Also called by FreeCashController. The result returns through PlayerConnectionResultEvent,
    /// so both handlers are subscribed before the wrapper's Connect starts.
    /// </summary>
    public void Connect()
    {
        DRAVATROAdmob.Instance.HideBanner();
        mBannerHided = true;

        LogToScreen("Attempting to connect facebook");

        DRAVATROFacebook.Instance.PlayerConnectionResultEvent += this.OnPlayerFacebookConnectionResult;
        DRAVATROFacebook.Instance.PlayerInfoLoadedEvent += this.OnFacebookPlayerInfoLoaded;

        DRAVATROFacebook.Instance.Connect();
    }

    public void OnFacebookInviteFriendsButtonClicked()
    {
        DRAVATROAdmob.Instance.HideBanner();
        mBannerHided = true;

        // Subscribed per invite; OnPlayerInviteFriendResult removes itself when the result
        // arrives.
        DRAVATROFacebook.Instance.InviteFriendsResultEvent += this.OnPlayerInviteFriendResult;
        DRAVATROFacebook.Instance.InviteFriends();


    }// OnFacebookInviteFriendsButtonClicked

    public void OnFacebookLikeButtonCliked()
    {
        LogToScreen("OnFacebookLikeButtonCliked ");

        DRAVATROAdmob.Instance.HideBanner();
        mBannerHided = true;

        // Status 1 marks the like as pending: it is checked 5 seconds later here, and again 1
        // second after the next successful login if it is still 1.
        DRAVATROSingletone<PlayerData>.Instance.FacebookLikeStatus = 1;
        DRAVATROFacebook.Instance.LikePage();

        // The check runs on a timer rather than on a result event from LikePage.
        new DelayedInvoke(this, 5f, this.CheckFacebookLikedStatus);
    }

    public void CheckFacebookLikedStatus()
    {
        // The like result is handled only after a check has been requested here;
        // OnPlayerLikeResult unsubscribes when it arrives.
        DRAVATROFacebook.Instance.LikePageResultEvent += this.OnPlayerLikeResult;
        DRAVATROFacebook.Instance.CheckLike();
    }

    /// <summary>
    /// Restores the banner first, then grants the invite bonus once, guarded by FreeCashInvitedFB,
    /// and stores the race count at that moment in InviteFriendsEventRaceInstanceCount.
    /// FacebookInviteStatus becomes 2 on a reward and 0 on a declined first invite; once the bonus
    /// is earned, only a message is shown.
    /// </summary>
    private void OnPlayerInviteFriendResult(bool invited)
    {

        if (mBannerHided)
        {
            mBannerHided = false;

            if (DRAVATROSingletone<PlayerData>.Instance.AdsEnabled)
            {
                DRAVATROAdmob.Instance.ShowBanner();
            }
        }

        DRAVATROFacebook.Instance.InviteFriendsResultEvent -= this.OnPlayerInviteFriendResult;

        if (!DRAVATROSingletone<PlayerData>.Instance.FreeCashInvitedFB)
        {
            if (invited)
            {
                DRAVATROSingletone<PlayerData>.Instance.FreeCashInvitedFB = true;
                DRAVATROSingletone<PlayerData>.Instance.InviteFriendsEventRaceInstanceCount = DRAVATROSingletone<PlayerData>.Instance.TotalRaceInstance;
                DRAVATROMessageBox.Instance.Show(DRAVATROMessageBox.EType.Ok, 0.1f, 0f, "Thanks for inviting friends, you earned " + Config.FreeCash.InviteFriendsBonus + " free cash.", null, null, null);
                // Example: with Cash at 100 and an InviteFriendsBonus of 50, Cash becomes 150
                // before OnCashChangedEvent fires.
                DRAVATROSingletone<PlayerData>.Instance.Cash += Config.FreeCash.InviteFriendsBonus;
                if (this.OnCashChangedEvent != null)
                {
                    this.OnCashChangedEvent();
                }

                DRAVATROSingletone<PlayerData>.Instance.FacebookInviteStatus = 2;
            }
            else
            {
                DRAVATROMessageBox.Instance.Show(DRAVATROMessageBox.EType.Ok, 0.1f, 0f, "Opps... It seems you don't invited your friends, may be you will invite them later.", null, null, null);
                DRAVATROSingletone<PlayerData>.Instance.FacebookInviteStatus = 0;
            }
        }
        else
        {
            if (invited)
            {
                DRAVATROMessageBox.Instance.Show(DRAVATROMessageBox.EType.Ok, 0.1f, 0f, "Thanks... Invite more friends and challenge with them.", null, null, null);
            }
            else
            {
                DRAVATROMessageBox.Instance.Show(DRAVATROMessageBox.EType.Ok, 0.1f, 0f, "Invite your friends and challenge with them.", null, null, null);
            }
        }

        // Raised for every result, rewarded or not, after PlayerData is updated, so listeners read
        // the new flags.
        if (this.PlayerInviteResult != null)
        {
            this.PlayerInviteResult(invited);
        }




    }

    /// <summary>
    /// Only the first true result sets FreeCashLikedFB and adds LikeFBPageBonus, recording status
    /// 2. Every other outcome sets FacebookLikeStatus to 0, which ends the pending state set by the
    /// like button.
    /// </summary>
    private void OnPlayerLikeResult(bool liked)
    {
        // Removed first, so a later CheckLike answer is ignored unless CheckFacebookLikedStatus
        // subscribes again.
        DRAVATROFacebook.Instance.LikePageResultEvent -= this.OnPlayerLikeResult;

        if (!DRAVATROSingletone<PlayerData>.Instance.FreeCashLikedFB)
        {
            if (liked)
            {
                DRAVATROSingletone<PlayerData>.Instance.FreeCashLikedFB = true;
                DRAVATROMessageBox.Instance.Show(DRAVATROMessageBox.EType.Ok, 0.1f, 0f, "Congratulations. You earned " + Config.FreeCash.LikeFBPageBonus + " free cash.", null, null, null);
                DRAVATROSingletone<PlayerData>.Instance.Cash += Config.FreeCash.LikeFBPageBonus;

                if (this.OnCashChangedEvent != null)
                {
                    this.OnCashChangedEvent();
                }

                DRAVATROSingletone<PlayerData>.Instance.FacebookLikeStatus = 2;
            }
            else
            {
                DRAVATROSingletone<PlayerData>.Instance.FacebookLikeStatus = 0;
            }
        }
        else
        {
            if (liked)
            {
                DRAVATROMessageBox.Instance.Show(DRAVATROMessageBox.EType.Ok, 0.1f, 0f, "Thanks to like our page again. You had earned free cash before.", null, null, null);
                DRAVATROSingletone<PlayerData>.Instance.FacebookLikeStatus = 0;
            }
            else
            {
                DRAVATROSingletone<PlayerData>.Instance.FacebookLikeStatus = 0;
            }
        }


        if (this.PlayerLikeResult != null)
        {
            this.PlayerLikeResult(liked);
        }


    }

    /// <summary>
    /// Shared by the connect and disconnect paths and the wrapper event. It toggles the two widget
    /// sets, stores the state in PlayerData and sets the login button text. Only a true result runs
    /// the permission message, the pending like check, the one-time connect bonus and
    /// PlayerConnectedResult.
    /// </summary>
    private void OnPlayerFacebookConnectionResult(bool connected)
    {
        this.ConnectedWidget.gameObject.SetActive(connected);
        this.DisConnectedWidget.gameObject.SetActive(!connected);

        DRAVATROSingletone<PlayerData>.Instance.ConnectedToFacebook = connected;

        if (!connected)
        {
            this.LoginLabel.text = DRAVATROLocalisation.Instance.LogIn();
        }
        else
        {
            this.LoginLabel.text = DRAVATROLocalisation.Instance.LogOut();

            bool checkPersimission = true;
            if (checkPersimission)
            {
                // if it's not contain "publish_actions" means that, 
                // we can not append scores to user facebook page/timeline
                if (!DRAVATROFacebook.Instance.UserGrants.Contains("publish_actions"))
                {
                    // Shown on every successful connection result while the grant is missing,
                    // including the sync call made on each fade in.
                    DRAVATROMessageBox.Instance.Show(
                        DRAVATROMessageBox.EType.Ok, 0.1f, 1f,
                        "Sorry Message: \nYours and friends scores is not working yet. Because we could not get permission from facebook, then we released the game early without this permission. We are working on it. Thank you for understanding.",
                        null, null, null
                        );
                }
            }

            // A like still pending from before login (status 1) is checked 1 second after
            // connecting.
            if (DRAVATROSingletone<PlayerData>.Instance.FacebookLikeStatus == 1)
            {
                new DelayedInvoke(this, 1f, this.CheckFacebookLikedStatus);
            }

            // FreeCashConnectedTOFB limits the connect bonus to one grant across logins and
            // repeated syncs.
            if (!DRAVATROSingletone<PlayerData>.Instance.FreeCashConnectedTOFB)
            {
                DRAVATROSingletone<PlayerData>.Instance.FreeCashConnectedTOFB = true;
                DRAVATROMessageBox.Instance.Show(DRAVATROMessageBox.EType.Ok, 0.1f, 0f, "Congratulations. You earned " + Config.FreeCash.ConnectFBPageBonus + " free cash.", null, null, null);
                DRAVATROSingletone<PlayerData>.Instance.Cash += Config.FreeCash.ConnectFBPageBonus;
                if (this.OnCashChangedEvent != null)
                {
                    this.OnCashChangedEvent();
                }
            }

            if (this.PlayerConnectedResult != null)
            {
                this.PlayerConnectedResult(connected);
            }
        }

    }

    /// <summary>
    /// Fills the leaderboard rows from AllFacebookInfoSortedList on a zero-delay invoke, in list
    /// order.
    /// </summary>
    private void OnFacebookPlayerInfoLoaded()
    {
        this.LogToScreen("On Facebook Player Info Loaded");


        DRAVATROFacebook.DRAVATROFacebookPlayerInfo myInfo = DRAVATROFacebook.Instance.GetMyInfo();



        // The list is passed as the invoke's argument, so the property is read when this call is
        // made, not when the lambda runs.
        DelayedInvoke.GetNewInstance().InvokeLater<List<DRAVATROFacebook.DRAVATROFacebookPlayerInfo>>(
            this,
            0f,
            (_friendsInfos) =>
            {


                // Example: with 3 entries and 5 Score labels, rows 0 to 2 are filled and rows 3
                // and 4 keep their previous text.
                for (var i = 0;
                    i < _friendsInfos.Count && i < this.Scores.Count;
                    i++
                )
                {
                    DRAVATROFacebook.DRAVATROFacebookPlayerInfo friendInfo = _friendsInfos[i];

                    this.Names[i].text = friendInfo.PlayerName;
                    this.Scores[i].text = friendInfo.PlayerScore.ToString();



                    this.Images[i].mainTexture = friendInfo.ProfileImage;
                }
            },
            DRAVATROFacebook.Instance.AllFacebookInfoSortedList);
    }



    #region MONO BEHAVIOR Componnents
    void Awake()
    {
        // Hands the wrapper the shared logger in Awake, ahead of Start and of any button handler
        // that calls the wrapper.
        DRAVATROFacebook.Instance.Logger = DRAVATROLogger.Instance;
    }

    // Use this for initialization
    void Start()
    {
        // Starts hidden; this also sets DialogState to Nothing and restores the banner if it is
        // flagged.
        this.Hide();
    }

    void OnDestroy()
    {
        // Removes the handlers that may still be attached, so the singleton wrapper stops calling
        // into this panel.
        DRAVATROFacebook.Instance.PlayerConnectionResultEvent -= this.OnPlayerFacebookConnectionResult;
        DRAVATROFacebook.Instance.PlayerInfoLoadedEvent -= this.OnFacebookPlayerInfoLoaded;
        DRAVATROFacebook.Instance.LikePageResultEvent -= this.OnPlayerLikeResult;
    }
    #endregion MONO BEHAVIOR

    #region Control Dialog Status

    /// <summary>
    /// Resets DialogState, deactivates the root and parks it at Config.Menu.DownPos; the banner
    /// comes back only when this panel hid it and ads are enabled.
    /// </summary>
    private void Hide()
    {
        DRAVATROSingleManager<GameLoader>.Instance.DialogState = GameLoader.EDialogState.Nothing;

        this.FacebookMenuRoot.gameObject.SetActive(false);
        this.FacebookMenuRoot.transform.localPosition = Config.Menu.DownPos;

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
    /// Sets DialogState to FacebookUI and moves the root back to the origin, undoing the position
    /// that Hide stored.
    /// </summary>
    private void Show()
    {
        DRAVATROSingleManager<GameLoader>.Instance.DialogState = GameLoader.EDialogState.FacebookUI;

        this.FacebookMenuRoot.gameObject.SetActive(true);
        this.FacebookMenuRoot.transform.localPosition = new Vector3(0, 0, 0);
    }
    #endregion Control Dialog Status

    private void PlayButtonSound(int type)
    {
        DRAVATROSingleManager<SoundController>.Instance.PlayButtonSound();
    }

    /// <summary>
    /// stackDepth selects the stack frame whose method prefixes the message; 1 is the caller of
    /// LogToScreen.
    /// </summary>
    private void LogToScreen
    (
        string msg,
        int stackDepth = 1
        )
    {
        if (mLogToScreenEnabled)
        {
            System.Diagnostics.StackFrame sf = new System.Diagnostics.StackFrame(stackDepth, true);
            DRAVATROLogger.Instance.LogToScreen(this.GetType().Name + sf.GetMethod() + " : " + msg);
        }
    }
}
