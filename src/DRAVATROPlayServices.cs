/*
 * Reports an achievement as 100 percent complete through Unity's Social API, then logs whether the
 * report succeeded.
 */
using UnityEngine;

public class DRAVATROPlayServices : DRAVATROSingleManager<DRAVATROPlayServices>
{
    public void UnlockAchievment(string achievementId)
    {
        Social.ReportProgress(achievementId, 100.0, (bool success) =>
        {
            DRAVATROUtils.Instance.Log("DRAVATROPlayServices UnlockAchievment " + achievementId + " " + success);
        });
    }
}
