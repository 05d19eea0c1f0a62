// Stand-in for the Facebook SDK (FB, FBResult) and Stan's Assets' SPFacebook wrapper, a sign-in
// service that can't be had here.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class FB
{
    public static bool IsLoggedIn { get { return false; } }
    public static string AppId { get { return string.Empty; } }
    public static string UserId { get { return string.Empty; } }
}

public class FBResult
{
    public string Error { get; set; }
    public string Text { get; set; }
}

public class FB_APIResult
{
    public bool IsSucceeded { get; set; }
    public string responce { get; set; }
}

public enum FacebookProfileImageSize { square, large }

public class FacebookUserInfo
{
    public string id { get; set; }
    public string name { get; set; }
    public Texture2D GetProfileImage(FacebookProfileImageSize size) { return null; }
    public void LoadProfileImage(FacebookProfileImageSize size) { }
    public void addEventListener(string eventName, Action handler) { }
    public void removeEventListener(string eventName, Action handler) { }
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

    public event Action OnInitCompleteAction;
    public event Action<bool> OnFocusChangedAction;
    public event Action<FBResult> OnAuthCompleteAction;
    public event Action<FBResult> OnUserDataRequestCompleteAction;
    public event Action<FBResult> OnFriendsDataRequestCompleteAction;
    public event Action<FB_APIResult> OnPlayerScoresRequestCompleteAction;
    public event Action<FB_APIResult> OnAppScoresRequestCompleteAction;
    public event Action<FB_APIResult> OnSubmitScoreRequestCompleteAction;
    public event Action<FB_APIResult> OnDeleteScoresRequestCompleteAction;

    public FacebookUserInfo userInfo { get { return new FacebookUserInfo(); } }
    public List<FacebookUserInfo> friendsList { get { return new List<FacebookUserInfo>(); } }
    public Dictionary<string, FBScore> userScores { get { return new Dictionary<string, FBScore>(); } }
    public Dictionary<string, FBScore> appScores { get { return new Dictionary<string, FBScore>(); } }

    public void Init() { }
    public void Login(string scopes) { }
    public void Logout() { }
    public void LoadUserData() { }
    public void LoadFriendsData() { }
    public void LoadPlayerScores() { }
    public void LoadAppScores() { }
    public void SubmitScore(int score) { }
    public void DeletePlayerScores() { }
    public int GetCurrentPlayerIntScoreByAppId(string appId) { return 0; }
    public int GetScoreByUserId(string userId) { return 0; }
}
