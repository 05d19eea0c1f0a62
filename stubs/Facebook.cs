// Stand-in for the Facebook SDK (FB, FBResult) and Stan's Assets' SPFacebook wrapper, a sign-in
// service that can't be had here. It holds one local user: Init finds no session, Login succeeds with
// the scopes asked, the user's data has a name and a blank picture, and scores are kept here. Friends,
// who an app request reaches and the pages the user likes are only what a test puts in the public lists.
// Every answer comes on a later frame.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class FB
{
    public static bool IsLoggedIn { get { return SPFacebook.instance.mLoggedIn; } }
    public static string AppId { get { return "local-app"; } }
    public static string UserId { get { return IsLoggedIn ? SPFacebook.instance.userInfo.id : string.Empty; } }
}

public class FBResult
{
    public string Error { get; set; }
    public string Text { get; set; }
}

/// <summary>The answer to an app request: the ids of the friends it reached.</summary>
public class FBAppRequestResult : FBResult
{
    public List<string> Recipients = new List<string>();
}

public class FB_APIResult
{
    public bool IsSucceeded { get; set; }
    public string responce { get; set; }
}

public enum FacebookProfileImageSize { square, large }

public class FacebookUserInfo
{
    readonly Dictionary<FacebookProfileImageSize, Texture2D> mImages = new Dictionary<FacebookProfileImageSize, Texture2D>();
    readonly Dictionary<string, Action> mListeners = new Dictionary<string, Action>();

    public FacebookUserInfo(string id, string name)
    {
        this.id = id;
        this.name = name;
    }

    public string id { get; private set; }
    public string name { get; private set; }

    /// <summary>Null until LoadProfileImage has brought the picture.</summary>
    public Texture2D GetProfileImage(FacebookProfileImageSize size)
    {
        Texture2D image;
        return mImages.TryGetValue(size, out image) ? image : null;
    }

    /// <summary>On a later frame keeps a blank placeholder picture and raises "profile_image_loaded".</summary>
    public void LoadProfileImage(FacebookProfileImageSize size)
    {
        Engine.Enqueue(() =>
        {
            mImages[size] = new Texture2D(50, 50);
            Action handlers;
            if (mListeners.TryGetValue("profile_image_loaded", out handlers) && handlers != null) handlers();
        });
    }

    public void addEventListener(string eventName, Action handler)
    {
        Action handlers;
        mListeners.TryGetValue(eventName, out handlers);
        mListeners[eventName] = handlers + handler;
    }

    public void removeEventListener(string eventName, Action handler)
    {
        Action handlers;
        if (mListeners.TryGetValue(eventName, out handlers)) mListeners[eventName] = handlers - handler;
    }
}

public class FBScore
{
    public string UserId;
    public string AppId;
    public int value;
}

public class SPFacebook
{
    static SPFacebook sInstance;
    public static SPFacebook instance { get { return sInstance ?? (sInstance = new SPFacebook()); } }

    internal bool mLoggedIn;

    public event Action OnInitCompleteAction;
    public event Action<bool> OnFocusChangedAction;
    public event Action<FBResult> OnAuthCompleteAction;
    public event Action<FBResult> OnUserDataRequestCompleteAction;
    public event Action<FBResult> OnFriendsDataRequestCompleteAction;
    public event Action<FBAppRequestResult> OnAppRequestCompleteAction;
    public event Action<FB_APIResult> OnPlayerScoresRequestCompleteAction;
    public event Action<FB_APIResult> OnAppScoresRequestCompleteAction;
    public event Action<FB_APIResult> OnSubmitScoreRequestCompleteAction;
    public event Action<FB_APIResult> OnDeleteScoresRequestCompleteAction;
    public event Action<FB_APIResult> OnPageLikeCheckCompleteAction;

    public FacebookUserInfo userInfo = new FacebookUserInfo("local-user", "Local Player");

    // Set by tests: the user's friends, who an app request reaches, the pages the user likes.
    public List<FacebookUserInfo> friendsList = new List<FacebookUserInfo>();
    public List<string> inviteRecipients = new List<string>();
    public List<string> likedPages = new List<string>();

    /// <summary>The scopes the last login granted; a test may take some away.</summary>
    public List<string> grantedScopes = new List<string>();

    /// <summary>Each user's score in this app, by user id (a test may give friends theirs).</summary>
    public Dictionary<string, int> scores = new Dictionary<string, int>();

    /// <summary>The player's scores by app id, as the last LoadPlayerScores found them.</summary>
    public Dictionary<string, FBScore> userScores = new Dictionary<string, FBScore>();

    /// <summary>This app's scores by user id, as the last LoadAppScores found them.</summary>
    public Dictionary<string, FBScore> appScores = new Dictionary<string, FBScore>();

    public void Init()
    {
        Engine.Enqueue(() => { if (OnInitCompleteAction != null) OnInitCompleteAction(); });
    }

    public void Login(string scopes)
    {
        Engine.Enqueue(() =>
        {
            mLoggedIn = true;
            grantedScopes = new List<string>(scopes.Split(','));
            if (OnAuthCompleteAction != null) OnAuthCompleteAction(new FBResult());
        });
    }

    public void Logout()
    {
        mLoggedIn = false;
        grantedScopes.Clear();
    }

    public void LoadUserData()
    {
        Engine.Enqueue(() => { if (OnUserDataRequestCompleteAction != null) OnUserDataRequestCompleteAction(Result()); });
    }

    public void LoadFriendsData()
    {
        Engine.Enqueue(() => { if (OnFriendsDataRequestCompleteAction != null) OnFriendsDataRequestCompleteAction(Result()); });
    }

    /// <summary>Asks the friends to play; the answer lists the ones in inviteRecipients.</summary>
    public void AppRequest(string message)
    {
        Engine.Enqueue(() =>
        {
            FBAppRequestResult result = new FBAppRequestResult();
            result.Error = Result().Error;
            if (mLoggedIn) result.Recipients.AddRange(inviteRecipients);
            if (OnAppRequestCompleteAction != null) OnAppRequestCompleteAction(result);
        });
    }

    /// <summary>Asks whether the user likes the page; IsPageLiked reads the answer.</summary>
    public void CheckPageLike(string pageId)
    {
        Engine.Enqueue(() => { if (OnPageLikeCheckCompleteAction != null) OnPageLikeCheckCompleteAction(ApiResult()); });
    }

    public bool IsPageLiked(string pageId)
    {
        return mLoggedIn && likedPages.Contains(pageId);
    }

    public void LoadPlayerScores()
    {
        Engine.Enqueue(() =>
        {
            userScores = new Dictionary<string, FBScore>();
            int score;
            if (mLoggedIn && scores.TryGetValue(userInfo.id, out score)) userScores[FB.AppId] = Score(userInfo.id, score);
            if (OnPlayerScoresRequestCompleteAction != null) OnPlayerScoresRequestCompleteAction(ApiResult());
        });
    }

    public void LoadAppScores()
    {
        Engine.Enqueue(() =>
        {
            appScores = new Dictionary<string, FBScore>();
            if (mLoggedIn) foreach (KeyValuePair<string, int> s in scores) appScores[s.Key] = Score(s.Key, s.Value);
            if (OnAppScoresRequestCompleteAction != null) OnAppScoresRequestCompleteAction(ApiResult());
        });
    }

    public void SubmitScore(int score)
    {
        Engine.Enqueue(() =>
        {
            if (mLoggedIn) scores[userInfo.id] = score;
            if (OnSubmitScoreRequestCompleteAction != null) OnSubmitScoreRequestCompleteAction(ApiResult());
        });
    }

    public void DeletePlayerScores()
    {
        Engine.Enqueue(() =>
        {
            if (mLoggedIn) scores.Remove(userInfo.id);
            if (OnDeleteScoresRequestCompleteAction != null) OnDeleteScoresRequestCompleteAction(ApiResult());
        });
    }

    public int GetCurrentPlayerIntScoreByAppId(string appId)
    {
        FBScore score;
        return userScores.TryGetValue(appId, out score) ? score.value : 0;
    }

    public int GetScoreByUserId(string userId)
    {
        FBScore score;
        return appScores.TryGetValue(userId, out score) ? score.value : 0;
    }

    FBResult Result()
    {
        FBResult result = new FBResult();
        if (!mLoggedIn) result.Error = "Not logged in";
        return result;
    }

    FB_APIResult ApiResult()
    {
        FB_APIResult result = new FB_APIResult();
        result.IsSucceeded = mLoggedIn;
        if (!mLoggedIn) result.responce = "Not logged in";
        return result;
    }

    FBScore Score(string userId, int value)
    {
        FBScore score = new FBScore();
        score.UserId = userId;
        score.AppId = FB.AppId;
        score.value = value;
        return score;
    }
}
