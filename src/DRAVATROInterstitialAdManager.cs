/*
 * Chooses the order in which three ad networks are tried for interstitials, weighted by
 * RemoteConfig percentages, loads them one after another and shows the first one that is ready.
 * LoadInterstitial rebuilds the list, so ShowInterstitial and CanShowInterstital find nothing
 * until it has run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
 
public class DRAVATROInterstitialAdManager : DRAVATROSingleManager<DRAVATROInterstitialAdManager>
{
    private List<DRAVATROAdsInterface> AdsServiceList;

    private bool mInitiated;

    #region Methods

    public void LoadInterstitial()
    {
        if (!mInitiated) { return; }

        if (AdsServiceList.Count > 0)
        {
            AdsServiceList.Clear();
        }

        // Example: with AdmobInterstitial 40 and ChartboostInterstitial 30, rolls 0 to 39 put
        // Admob first, 40 to 69 put Chartboost first, and 70 to 99 put Heyzap first; the other two
        // follow in the fixed orders below.
        int roll = UnityEngine.Random.Range(0, 100);

        if (roll < DRAVATROSingleManager<RemoteConfig>.Instance.AdmobInterstitial)
        {
            AdsServiceList.Add(DRAVATROAdmob.Instance);
            AdsServiceList.Add(DRAVATROChartboost.Instance);
            AdsServiceList.Add(DRAVATROHeyzapp.Instance);
        }
        else if (roll < DRAVATROSingleManager<RemoteConfig>.Instance.AdmobInterstitial + DRAVATROSingleManager<RemoteConfig>.Instance.ChartboostInterstitial)
        {
            AdsServiceList.Add(DRAVATROChartboost.Instance);
            AdsServiceList.Add(DRAVATROAdmob.Instance);
            AdsServiceList.Add(DRAVATROHeyzapp.Instance);
        }
        else
        {
            AdsServiceList.Add(DRAVATROHeyzapp.Instance);
            AdsServiceList.Add(DRAVATROAdmob.Instance);
            AdsServiceList.Add(DRAVATROChartboost.Instance);
        }

        // Loads are staggered: the second network is asked after 5 s only if the first is not
        // ready, and the third after another 5 s only if the second is not ready.
        AdsServiceList[0].LoadInterstitialAd(null);

        new DelayedInvoke(this, 5f, () =>
        {
            // The delayed checks index the list as it is when they fire, so calling
            // LoadInterstitial again within 10 s changes which services they check.
            if (!AdsServiceList[0].IsInterstialAdReady())
            {
                AdsServiceList[1].LoadInterstitialAd(null);

                new DelayedInvoke(this, 5f, () =>
                {
                    if (!AdsServiceList[1].IsInterstialAdReady())
                    {
                        AdsServiceList[2].LoadInterstitialAd(null);
                    }
                });
            }
        });
    }

    public void ShowInterstitial(Action onShow, Action onDismiss)
    {
        if (!mInitiated) { return; }
        
        bool anyLoaded = false;

        for (int i = 0; i < AdsServiceList.Count; i++)
        {
            // List order is priority order, so when several networks are ready, the one placed
            // first by the roll is shown.
            if (AdsServiceList[i].IsInterstialAdReady())
            {
                AdsServiceList[i].ShowInterstitialAd(onShow, onDismiss);
                anyLoaded = true;
                i = AdsServiceList.Count; break;
            }
        }

        if (!anyLoaded)
        {
            // onDismiss is called directly when no ad is ready, so a caller waiting for it is
            // released.
            if (onDismiss != null)
            {
                onDismiss();
            }
        }
    }

    public bool CanShowInterstital()
    {
        if (!mInitiated) { return false; }

        for (int i = 0; i < AdsServiceList.Count; i++)
        {
            if (AdsServiceList[i].IsInterstialAdReady())
            {
                return true;
            }
        }

        return false;
    }
    #endregion

    #region Unity

    protected void Awake()
    {
        AdsServiceList = new List<DRAVATROAdsInterface>();

        DRAVATROSingleManager<RemoteConfig>.Instance.Retreive((bool ok) =>
        {
            DRAVATROUtils.Instance.Log("Remote Config Retreived DRAVATROInterstitialAdManager ");
        }, 15f);

        // Set without waiting for the config retrieval, whose callback only logs; LoadInterstitial
        // uses whatever percentages RemoteConfig holds at the moment it runs.
        mInitiated = true;
    }

    #endregion
}
