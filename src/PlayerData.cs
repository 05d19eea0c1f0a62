/// <summary>
/// The player's saved values, each kept encrypted in PlayerPrefs through PlayerPrefsCryp.
/// </summary>
public class PlayerData : DRAVATROSingletone<PlayerData>, IPlayerPurchaseData
{
    /// <summary>
    /// Passed to every PlayerPrefsCryp call in this class, so all values are written and read with
    /// this one key.
    /// </summary>
    private const string mPassword = "DRAVATROPlayerData";

    /// <summary>
    /// Holds no state of its own: every property goes to PlayerPrefsCryp on each access, so any two
    /// instances see the same values.
    /// </summary>
    public PlayerData()
    {
    }

    private bool GetBool(string name, bool defaultValue)
    {
        // Bools are kept as ints, true as 1 and false as 0, and the default is passed through the
        // same mapping; any stored value other than 0 reads back as true.
        return PlayerPrefsCryp.GetInt(name, defaultValue ? 1 : 0, mPassword) != 0;
    }

    private void SetBool(string name, bool value)
    {
        PlayerPrefsCryp.SetInt(name, value ? 1 : 0, mPassword);
    }

    private int GetInt(string name, int defaultValue)
    {
        return PlayerPrefsCryp.GetInt(name, defaultValue, mPassword);
    }

    private void SetInt(string name, int value)
    {
        PlayerPrefsCryp.SetInt(name, value, mPassword);
    }

    /// <summary>
    /// Each property reads or writes its key on every access, with nothing cached, and the key
    /// string equals the property name; most defaults are false or 0, but AdsEnabled defaults to
    /// true.
    /// </summary>
    public bool PrivacyPolicyAccepted { get { return GetBool("PrivacyPolicyAccepted", false); } set { SetBool("PrivacyPolicyAccepted", value); } }
    public bool AdsEnabled { get { return GetBool("AdsEnabled", true); } set { SetBool("AdsEnabled", value); } }
    public bool CashDoubler { get { return GetBool("CashDoubler", false); } set { SetBool("CashDoubler", value); } }
    /// <summary>
    /// Cash += x elsewhere is a separate read and then a write of this key.
    /// </summary>
    public int Cash { get { return GetInt("Cash", 0); } set { SetInt("Cash", value); } }
    public int LanguageIndex { get { return GetInt("LanguageIndex", 0); } set { SetInt("LanguageIndex", value); } }
    public int TotalRaceInstance { get { return GetInt("TotalRaceInstance", 0); } set { SetInt("TotalRaceInstance", value); } }
    public int SurvivalRaceCount { get { return GetInt("SurvivalRaceCount", 0); } set { SetInt("SurvivalRaceCount", value); } }
    public int InviteFriendsEventRaceInstanceCount { get { return GetInt("InviteFriendsEventRaceInstanceCount", 0); } set { SetInt("InviteFriendsEventRaceInstanceCount", value); } }
    public bool ConnectedToFacebook { get { return GetBool("ConnectedToFacebook", false); } set { SetBool("ConnectedToFacebook", value); } }
    public int FacebookLikeStatus { get { return GetInt("FacebookLikeStatus", 0); } set { SetInt("FacebookLikeStatus", value); } }
    public int FacebookInviteStatus { get { return GetInt("FacebookInviteStatus", 0); } set { SetInt("FacebookInviteStatus", value); } }
    public int XYInstallStatus { get { return GetInt("XYInstallStatus", 0); } set { SetInt("XYInstallStatus", value); } }
    public bool FreeCashConnectedTOFB { get { return GetBool("FreeCashConnectedTOFB", false); } set { SetBool("FreeCashConnectedTOFB", value); } }
    public bool FreeCashInvitedFB { get { return GetBool("FreeCashInvitedFB", false); } set { SetBool("FreeCashInvitedFB", value); } }
    public bool FreeCashLikedFB { get { return GetBool("FreeCashLikedFB", false); } set { SetBool("FreeCashLikedFB", value); } }
    public bool FreeCashGooglePlused { get { return GetBool("FreeCashGooglePlused", false); } set { SetBool("FreeCashGooglePlused", value); } }
    public bool FreeCashRatedUS { get { return GetBool("FreeCashRatedUS", false); } set { SetBool("FreeCashRatedUS", value); } }
    /// <summary>
    /// Floats use PlayerPrefsCryp's float calls directly, and both volume levels default to 1.
    /// </summary>
    public float MusicLevel { get { return PlayerPrefsCryp.GetFloat("MusicLevel", 1f, mPassword); } set { PlayerPrefsCryp.SetFloat("MusicLevel", value, mPassword); } }
    public float SoundLevel { get { return PlayerPrefsCryp.GetFloat("SoundLevel", 1f, mPassword); } set { PlayerPrefsCryp.SetFloat("SoundLevel", value, mPassword); } }

    public void SetAchievementPercentage(string key, float percentage)
    {
        // The stored key is "Achievement" followed by the given key, so the key "Win" is saved as
        // "AchievementWin" in the same store as the other values.
        PlayerPrefsCryp.SetFloat("Achievement" + key, percentage, mPassword);
    }

    public float GetAchievementPercentage(string key)
    {
        // An achievement that was never set reads as 0.
        return PlayerPrefsCryp.GetFloat("Achievement" + key, 0f, mPassword);
    }

    public int GetLanguageIndex()
    {
        // Satisfies IPlayerPurchaseData by forwarding to the stored LanguageIndex.
        return LanguageIndex;
    }

    /// <summary>
    /// "cash" is the only consumable: its amount is added to Cash.
    /// </summary>
    public void AddConsumable(string name, int amount)
    {
        // The match is case-sensitive, so any other name, including "Cash", changes nothing.
        if (name == "cash")
        {
            // Reads Cash and writes back the sum. A negative amount lowers it, and C#'s default
            // unchecked arithmetic wraps a sum past int.MaxValue.
            Cash += amount;
        }
    }

    /// <summary>
    /// "removeAds" turns ads off and "cashDoubler" keeps the doubler.
    /// </summary>
    public void PurchaseNonConsumable(string name)
    {
        // Unknown names are ignored, and buying either item again just rewrites the same flag.
        if (name == "removeAds")
        {
            AdsEnabled = false;
        }
        else if (name == "cashDoubler")
        {
            CashDoubler = true;
        }
    }
}
