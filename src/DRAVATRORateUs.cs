using System;
using UnityEngine;

public class DRAVATRORateUs : DRAVATROSingleManager<DRAVATRORateUs>
{
    public event Action<bool> PlayerRateResult;

    public void ShowRateDiaolg(bool always)
    {
    }

    public void Rate()
    {
    }
}
