/*
 * Wraps the SPFacebook plugin singleton for the game: login and logout, loading the player's and
 * friends' names, profile images and scores, submitting or deleting scores, invites and page-like
 * checks. Connect hooks the plugin's long-lived callbacks and starts init only once, and defers
 * the login until OnInit if init has not finished. A successful login runs LoadPlayerInfo; the
 * user-data and player-score callbacks each set a flag, and CheckAndFirePlayerInfoLoadedEvent
 * raises PlayerInfoLoadedEvent once both are set. Friends are kept by id in a lazily created
 * dictionary whose scores are filled when app scores arrive, while one-off requests add a handler
 * per call that removes itself in its callback.
 */
using System.Collections.Generic;
using UnityEngine;

public class DRAVATROFacebook : DRAVATROSingleManager<DRAVATROFacebook> {
    /// <summary>
    /// Shared record for the player and each friend; the same instances are handed out by
    /// GetMyInfo, GetFriendsInfo and AllFacebookInfoSortedList.
    /// </summary>
    public class DRAVATROFacebookPlayerInfo {
        public Texture ProfileImage;
        public int PlayerScore;
        public string PlayerName;

        public DRAVATROFacebookPlayerInfo() {
            ProfileImage = null;
            // -1 marks a score not loaded yet, so in the descending sort such an entry ranks below
            // any score of zero or more.
            PlayerScore = -1;
            PlayerName = string.Empty;
        }
    }

    private bool mIsLogIn = false;
    private bool mIsInit = false;
    /// <summary>
    /// Set when Connect runs before the plugin finished init, so that OnInit starts the login once
    /// init completes.
    /// </summary>
    private bool mConnectWhenInit = false;
    /// <summary>
    /// Guards InitInternal so the handlers are added to the plugin events, and Init is called, a
    /// single time however often Connect is called.
    /// </summary>
    private bool mInitiatedInternal = false;
    private bool mIsUserInfoLoaded = false;
    private bool mIsFriendsInfoLoaded = false;
    /// <summary>
    /// This flag and mIsUserScoreLoaded are set by separate callbacks in either order; both must be
    /// true for PlayerInfoLoadedEvent, after which both are cleared so the next load waits again.
    /// </summary>
    private bool mIsUserDataLoaded = false;
    private bool mIsUserScoreLoaded = false;
    private bool mLogScreenEnabled = true;
    private const string FACEBOOK_PAGE_ID = "100000000000001";
    private const string FACEBOOK_PAGE_LINK = "https://www.facebook.com/" + FACEBOOK_PAGE_ID;
    private ISBKScreenLogger mLogger;
    private Dictionary<string, DRAVATROFacebookPlayerInfo> mFriendsFacebookInfo;
    private DRAVATROFacebookPlayerInfo mMyFacebookInfo;

    public event System.Action<bool> PlayerConnectionResultEvent {
        // A handler already in the invocation list is ignored, so subscribing the same method on
        // the same object twice still calls it once per raise; Delegate.Equals compares target and
        // method.
        add {
            bool isSameActionExist = false;
            if (null != _PlayerConnectionResultEvent) {
                System.Delegate[] aInvocationList = _PlayerConnectionResultEvent.GetInvocationList();
                foreach (System.Delegate delegateFunction in aInvocationList) {
                    if (delegateFunction.Equals(value)) {
                        isSameActionExist = true;
                    }
                }
            }
            if (!isSameActionExist) {
                _PlayerConnectionResultEvent += value;
            }
        } remove {
            if (null != _PlayerConnectionResultEvent) {
                _PlayerConnectionResultEvent -= value;
            }
        }
    }
    public event System.Action<bool> InviteFriendsResultEvent {
        add {
            bool isSameActionExist = false;
            if (null != _InviteFriendsResultEvent) {
                System.Delegate[] aInvocationList = _InviteFriendsResultEvent.GetInvocationList();
                foreach (System.Delegate delegateFunction in aInvocationList) {
                    if (delegateFunction.Equals(value)) {
                        isSameActionExist = true;
                    }
                }
            }
            if (!isSameActionExist) {
                _InviteFriendsResultEvent += value;
            }
        } remove {
            if (null != _InviteFriendsResultEvent) {
                _InviteFriendsResultEvent -= value;
            }
        }
    }
    public event System.Action PlayerInfoLoadedEvent {
        add {
            bool isSameActionExist = false;
            if (null != _PlayerInfoLoadedEvent) {
                System.Delegate[] aInvocationList = _PlayerInfoLoadedEvent.GetInvocationList();
                foreach (System.Delegate delegateFunction in aInvocationList) {
                    if (delegateFunction.Equals(value)) {
                        isSameActionExist = true;
                    }
                }
            }
            if (!isSameActionExist) {
                _PlayerInfoLoadedEvent += value;
            }
        } remove {
            if (null != _PlayerInfoLoadedEvent) {
                _PlayerInfoLoadedEvent -= value;
            }
        }
    }
    /// <summary>
    /// Backing delegates for the custom events above; the class raises these directly after a null
    /// check.
    /// </summary>
    private System.Action<bool> _PlayerConnectionResultEvent;
    private System.Action<bool> _InviteFriendsResultEvent;
    private System.Action _PlayerInfoLoadedEvent;

    #region SA default functions
    private void Awake() {
    }
    private void Start() {
    }
    void OnDestroy() {
    }
    #endregion

    // ---------------------------------------------------------------------------------
    public ISBKScreenLogger Logger {
        // Only a non-null value is stored, so an assigned logger cannot be cleared; there is no
        // getter.
        set {
            if (null != value) {
                mLogger = value;
            }
        }
    }
    public bool IsLogIn { get { return mIsLogIn; } }
    /// <summary>
    /// InitInternal must run first so the plugin callbacks, OnInit among them, are attached before
    /// Init is called. If init already finished, the login starts now; otherwise it is left to
    /// OnInit.
    /// </summary>
    public void Connect() {
        InitInternal();
        if (mIsInit) {
            ConnectInternal();
        } else {
            mConnectWhenInit = true;
        }
    }
    public void Disconnect() {
        mIsUserInfoLoaded = false;
        mIsLogIn = false;
        SPFacebook.instance.Logout();
        // The false result is raised at once, without waiting for any reply from the plugin.
        if (null != _PlayerConnectionResultEvent) {
            _PlayerConnectionResultEvent(false);
        }
    }
    public void SubmitScore(int score) {
        SPFacebook.instance.SubmitScore(score);
    }
    public void DeleteScore() {
        SPFacebook.instance.DeletePlayerScores();
    }
    /// <summary>
    /// Sends an app request to the friends; InviteFriendsResultEvent tells whether it reached anyone.
    /// </summary>
    public void InviteFriends() {
        SPFacebook.instance.OnAppRequestCompleteAction += OnAppRequestComplete;
        SPFacebook.instance.AppRequest("Come and race against me!");
    }
    public event System.Action<bool> LikePageResultEvent;
    /// <summary>
    /// The permissions the login granted.
    /// </summary>
    public List<string> UserGrants { get { return SPFacebook.instance.grantedScopes; } }
    /// <summary>
    /// The player and the friends, highest score first.
    /// </summary>
    public List<DRAVATROFacebookPlayerInfo> AllFacebookInfoSortedList {
        get {
            // A new list each call, built from the friends' values plus the player, but holding
            // the stored info objects, so editing an entry changes the kept data.
            List<DRAVATROFacebookPlayerInfo> list = new List<DRAVATROFacebookPlayerInfo>(GetFriendsInfo().Values);
            list.Add(GetMyInfo());
            // Comparing b to a sorts in descending order: scores 5, -1, 12 come out as 12, 5, -1.
            // List.Sort is not stable, so equal scores may come in any order.
            list.Sort((a, b) => b.PlayerScore.CompareTo(a.PlayerScore));
            return list;
        }
    }
    public void LikePage() {
        Application.OpenURL(FACEBOOK_PAGE_LINK);
    }
    /// <summary>
    /// Asks Facebook whether the user likes the game's page; LikePageResultEvent gets the answer.
    /// </summary>
    public void CheckLike() {
        SPFacebook.instance.OnPageLikeCheckCompleteAction += OnPageLikeChecked;
        SPFacebook.instance.CheckPageLike(FACEBOOK_PAGE_ID);
    }
    /// <summary>
    /// The data handler is added on each call and removed by OnUserDataLoaded, so one handler is
    /// pending per request. Scores are requested in parallel, and the event fires once both finish,
    /// in either order.
    /// Friends' data is requested too; their entries and scores fill in as it comes.
    /// </summary>
    public void LoadPlayerInfo() {
        SPFacebook.instance.OnFriendsDataRequestCompleteAction += OnFriendsDataLoaded;
        SPFacebook.instance.LoadFriendsData();
        SPFacebook.instance.OnUserDataRequestCompleteAction += OnUserDataLoaded;
        SPFacebook.instance.LoadUserData();
        LoadMyScore();
    }
    public DRAVATROFacebookPlayerInfo GetMyInfo() {
        // Created on first use, so callers never get null even before any data is loaded.
        if (null == mMyFacebookInfo) {
            mMyFacebookInfo = new DRAVATROFacebookPlayerInfo();
        }
        return mMyFacebookInfo;
    }
    public Dictionary<string, DRAVATROFacebookPlayerInfo> GetFriendsInfo() {
        if (null == mFriendsFacebookInfo) {
            mFriendsFacebookInfo = new Dictionary<string, DRAVATROFacebookPlayerInfo>();
        }
        return mFriendsFacebookInfo;
    }
    // ---------------------------------------------------------------------------------
    private void LogToScreen(string message) {
        if (mLogScreenEnabled && mLogger != null) {
            // Frame 1 is the method that called LogToScreen, so each message is prefixed with that
            // caller's signature, such as "DRAVATROFacebook.Void OnInit() : Is Log In : True".
            System.Diagnostics.StackFrame frame = new System.Diagnostics.StackFrame(1, true);
            mLogger.LogToScreen("DRAVATROFacebook." + frame.GetMethod().ToString() + " : " + message);

        }
    }
    // ---------------------------------------------------------------------------------
    private void LoadMyScore() {
        SPFacebook.instance.LoadPlayerScores();
    }
    private void LoadFriendsScores() {
        SPFacebook.instance.LoadAppScores();
    }
    // ---------------------------------------------------------------------------------
    private void InitInternal() {
        // These handlers stay attached for the object's life, unlike the per-request ones that
        // remove themselves. Init is called after they are added so the init result reaches
        // OnInit.
        if (!mInitiatedInternal) {
            SPFacebook.instance.OnInitCompleteAction += OnInit;
            SPFacebook.instance.OnFocusChangedAction += OnHide;
            SPFacebook.instance.OnAuthCompleteAction += OnLogin;
            SPFacebook.instance.OnPlayerScoresRequestCompleteAction += OnPlayerScoreRequestComplete;
            SPFacebook.instance.OnAppScoresRequestCompleteAction += OnAppScoreRequestComplete;
            SPFacebook.instance.OnSubmitScoreRequestCompleteAction += OnSubmitScoreRequestComplete;
            SPFacebook.instance.OnDeleteScoresRequestCompleteAction += OnDeleteScoreRequestComplete;
            SPFacebook.instance.Init();
            mInitiatedInternal = true;
        }
    }
    private void ConnectInternal() {
        // Asks for the email and publish_actions permissions; the outcome comes back through
        // OnLogin.
        SPFacebook.instance.Login("email,publish_actions");
    }
    private void CheckAndFirePlayerInfoLoadedEvent() {
        // Both parts must be loaded. The flags are cleared before the event is raised, so a
        // handler that calls LoadPlayerInfo again starts from a clean state.
        if (mIsUserScoreLoaded && mIsUserDataLoaded) {
            mIsUserScoreLoaded = false;
            mIsUserDataLoaded = false;
            if (null != _PlayerInfoLoadedEvent) {
                _PlayerInfoLoadedEvent();
            }
        }
    }
    private void OnInit() {
        LogToScreen("Is Log In : " + FB.IsLoggedIn);
        mIsInit = true;
        // The login state comes from the FB SDK after init, so a session that is already logged in
        // reports true here without a new login.
        mIsLogIn = FB.IsLoggedIn;
        if (mIsLogIn) {
            if (null != _PlayerConnectionResultEvent) {
                _PlayerConnectionResultEvent(true);
            }
        } else {
            // Only a Connect call made before init finished starts the login here; otherwise init
            // just records the logged-out state.
            if (mConnectWhenInit) {
                ConnectInternal();
            }
        }
    }
    private void OnHide(bool isGameShown) {
    }
    private void OnLogin(FBResult result) {
        // The event gets the real login state, so a cancelled or failed login raises false; player
        // info is loaded only when the login succeeded.
        mIsLogIn = FB.IsLoggedIn;
        LogToScreen("Is Log In : " + mIsLogIn);
        if (null != _PlayerConnectionResultEvent) {
            _PlayerConnectionResultEvent(mIsLogIn);
        }
        if (mIsLogIn) {
            LoadPlayerInfo();
        }
    }
    // ---------------------------------------------------------------------------------
    void OnPost(FBResult res) {
        if (res.Error == null) {
            Debug.Log("Posting complete");
            Debug.Log(res.Text);
        } else {
            Debug.Log("Oops, post failed, something was wrong");
        }
    }
    // ---------------------------------------------------------------------------------
    private void OnUserDataLoaded(FBResult result) {
        // Removed first, so this handler runs once per LoadPlayerInfo call and the next call adds
        // a fresh one.
        SPFacebook.instance.OnUserDataRequestCompleteAction -= OnUserDataLoaded;
        if (result.Error == null) {
            // A cached square image is used at once and marks the user data as loaded; otherwise a
            // listener is added and the image requested, and the flag waits for
            // OnUserProfileImageLoaded.
            if (SPFacebook.instance.userInfo.GetProfileImage(FacebookProfileImageSize.square) != null) {
                GetMyInfo().ProfileImage = SPFacebook.instance.userInfo.GetProfileImage(FacebookProfileImageSize.square);
                mIsUserDataLoaded = true;
                CheckAndFirePlayerInfoLoadedEvent();
            } else {
                SPFacebook.instance.userInfo.addEventListener("profile_image_loaded", OnUserProfileImageLoaded);
                SPFacebook.instance.userInfo.LoadProfileImage(FacebookProfileImageSize.square);
            }
            // The name is set in both branches, before the image may have arrived.
            GetMyInfo().PlayerName = SPFacebook.instance.userInfo.name;
        } else {
            Debug.Log("Opps, user data load failed, something was wrong");
        }
    }
    private void OnUserProfileImageLoaded() {
        // Removing the listener before any re-add keeps at most one attached. If the image is
        // still null, the load is requested again and this handler waits for the next event.
        SPFacebook.instance.userInfo.removeEventListener("profile_image_loaded", OnUserProfileImageLoaded);
        if (SPFacebook.instance.userInfo.GetProfileImage(FacebookProfileImageSize.square) != null) {
            GetMyInfo().ProfileImage = SPFacebook.instance.userInfo.GetProfileImage(FacebookProfileImageSize.square);
            mIsUserDataLoaded = true;
            CheckAndFirePlayerInfoLoadedEvent();
        } else {
            SPFacebook.instance.userInfo.addEventListener("profile_image_loaded", OnUserProfileImageLoaded);
            SPFacebook.instance.userInfo.LoadProfileImage(FacebookProfileImageSize.square);
        }
    }
    // ---------------------------------------------------------------------------------
    private void OnAppRequestComplete(FBAppRequestResult result) {
        SPFacebook.instance.OnAppRequestCompleteAction -= OnAppRequestComplete;
        if (null != _InviteFriendsResultEvent) {
            // True only when there is no error and at least one recipient was chosen; an empty
            // selection counts as a failure.
            _InviteFriendsResultEvent(result.Error == null && result.Recipients.Count > 0);
        }
    }
    private void OnPageLikeChecked(FB_APIResult result) {
        SPFacebook.instance.OnPageLikeCheckCompleteAction -= OnPageLikeChecked;
        if (null != LikePageResultEvent) {
            // False when the check itself failed; otherwise the plugin's stored like state for the
            // page.
            LikePageResultEvent(result.IsSucceeded && SPFacebook.instance.IsPageLiked(FACEBOOK_PAGE_ID));
        }
    }
    // ---------------------------------------------------------------------------------
    private void OnFriendsDataLoaded(FBResult result) {
        SPFacebook.instance.OnFriendsDataRequestCompleteAction -= OnFriendsDataLoaded;
        if (result.Error == null) {
            foreach (FacebookUserInfo friend in SPFacebook.instance.friendsList) {
                if (friend.GetProfileImage(FacebookProfileImageSize.square) != null) {
                    // An existing entry for the id is reused, so reloading friends updates names
                    // and images without adding duplicates.
                    if (!GetFriendsInfo().ContainsKey(friend.id)) {
                        GetFriendsInfo().Add(friend.id, new DRAVATROFacebookPlayerInfo());
                    }
                    GetFriendsInfo()[friend.id].ProfileImage = friend.GetProfileImage(FacebookProfileImageSize.square);
                } else {
                    if (!GetFriendsInfo().ContainsKey(friend.id)) {
                        GetFriendsInfo().Add(friend.id, new DRAVATROFacebookPlayerInfo());
                    }
                    // Only the load is requested here; the entry keeps its current image until a
                    // later friends load finds the image available.
                    friend.LoadProfileImage(FacebookProfileImageSize.square);
                }
                GetFriendsInfo()[friend.id].PlayerName = friend.name;
            }
            // App scores are requested after every friend has an entry, so
            // OnAppScoreRequestComplete has entries to fill by id.
            SPFacebook.instance.LoadAppScores();
        } else {
            Debug.Log("Opps, friends data load failed, something was wrong");
        }
    }

    private void OnFriendProfileImageLoaded() {
    }
    // ---------------------------------------------------------------------------------
    private void OnPlayerScoreRequestComplete(FB_APIResult result) {
        if (result.IsSucceeded) {
            string resultsString = "Player has scores in " + SPFacebook.instance.userScores.Count + " apps\n";
            resultsString += "Current Player Score = " + SPFacebook.instance.GetCurrentPlayerIntScoreByAppId(FB.AppId);
            Debug.Log(resultsString);
            // The player's score is the one stored for this app's id, then the score flag may
            // complete the player-info load.
            GetMyInfo().PlayerScore = SPFacebook.instance.GetCurrentPlayerIntScoreByAppId(FB.AppId);
            mIsUserScoreLoaded = true;
            CheckAndFirePlayerInfoLoadedEvent();
        } else {
            Debug.Log(result.responce);
        }
    }
    private void OnAppScoreRequestComplete(FB_APIResult result) {
        if (result.IsSucceeded) {
            string resultsString = "Loaded " + SPFacebook.instance.appScores.Count + " scores results\n";
            resultsString += "Current Player Score = " + SPFacebook.instance.GetScoreByUserId(FB.UserId);
            Debug.Log(resultsString);
            // Scores go only to friends already in the dictionary, each looked up by its id.
            foreach (KeyValuePair<string, DRAVATROFacebookPlayerInfo> fi in GetFriendsInfo()) {
                fi.Value.PlayerScore = SPFacebook.instance.GetScoreByUserId(fi.Key);
            }
        } else {
            Debug.Log(result.responce);
        }
    }
    private void OnSubmitScoreRequestComplete(FB_APIResult result) {
        if (result.IsSucceeded) {
            string resultsString = "Score successfully submited\n";
            resultsString += "Current Player Score = " + SPFacebook.instance.GetScoreByUserId(FB.UserId);
            Debug.Log(resultsString);
        } else {
            Debug.Log(result.responce);
        }
    }
    private void OnDeleteScoreRequestComplete(FB_APIResult result) {
        if (result.IsSucceeded) {
            string resultsString = "Score successfully deleted\n";
            resultsString += "Current Player Score = " + SPFacebook.instance.GetScoreByUserId(FB.UserId);
            Debug.Log(resultsString);
        } else {
            Debug.Log(result.responce);
        }
    }

}
