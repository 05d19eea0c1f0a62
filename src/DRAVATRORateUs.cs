using System;
using UnityEngine;

/// <summary>
/// Asks the player to rate the game, and opens the store page when they do.
/// </summary>
public class DRAVATRORateUs : DRAVATROSingleManager<DRAVATRORateUs>
{
    private const string STORE_LINK = "market://details?id=com.dravatro.racing";

    public event Action<bool> PlayerRateResult;

    /// <summary>
    /// Shows the rate-us text with OK and Cancel; OK rates. Not shown once rated, unless always.
    /// </summary>
    public void ShowRateDiaolg(bool always)
    {
        if (always || !DRAVATROSingletone<PlayerData>.Instance.FreeCashRatedUS)
        {
            DRAVATROMessageBox.Instance.Show(DRAVATROMessageBox.EType.OkCancel, 0.1f, 0f, DRAVATROLocalisation.Instance.RateUSText(), null, Rate, null);
        }
    }

    public void Rate()
    {
        Application.OpenURL(STORE_LINK);
        DRAVATROSingletone<PlayerData>.Instance.FreeCashRatedUS = true;
        if (PlayerRateResult != null)
        {
            PlayerRateResult(true);
        }
    }
}
