public class MenuManager : DRAVATROSingleManager<MenuManager>
{
    public UIWidget FreeCashAvailable;

    /// <summary>Updates the indicator once the remote config answers.</summary>
    private void Start()
    {
        RemoteConfig.Instance.Retreive((bool ok) => UpdateFreeCashAvailable());
    }

    /// <summary>
    /// Shows the free-cash indicator while the remote config allows free cash and a reward is
    /// still to be had.
    /// </summary>
    public void UpdateFreeCashAvailable()
    {
        PlayerData data = DRAVATROSingletone<PlayerData>.Instance;
        bool rewardLeft = !data.FreeCashConnectedTOFB || !data.FreeCashInvitedFB || !data.FreeCashLikedFB || !data.FreeCashRatedUS
            || DRAVATRORewardedVideoManager.Instance.IsVideoAvaliable();
        FreeCashAvailable.gameObject.SetActive(RemoteConfig.Instance.ShowFreeCash && rewardLeft);
    }
}
