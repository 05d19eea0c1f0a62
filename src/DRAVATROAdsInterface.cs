/*
 * Base MonoBehaviour for ad providers: subclasses implement loading and showing of interstitials
 * and rewarded videos, and report rewarded video results through two bool events raised by the
 * protected helpers.
 */
using UnityEngine;
using System;

public abstract class DRAVATROAdsInterface : MonoBehaviour
{
    protected DRAVATROAdsInterface()
    {
    }

    public event Action<bool> OnRewardedVideoLoadEvent;
    public event Action<bool> OnRewardedVideoWatchedEvent;

    public abstract void LoadInterstitialAd(Action<bool> onLoad);
    public abstract void ShowInterstitialAd(Action onShow, Action onDismiss);
    public abstract bool IsInterstialAdReady();

    public abstract void LoadRewardedVideoAd();
    public abstract void ShowRewardedVideoAd();
    public abstract bool IsRewardedVideoAdReady();

    /// <summary>
    /// The event is raised only when it has subscribers, so a result reported with no listeners
    /// does nothing.
    /// </summary>
    protected void ThrowOnRewardedVideoLoadEvent(bool success)
    {
        if (OnRewardedVideoLoadEvent != null)
        {
            OnRewardedVideoLoadEvent(success);
        }
    }

    protected void ThrowOnRewardedVideoWatchedEvent(bool success)
    {
        if (OnRewardedVideoWatchedEvent != null)
        {
            OnRewardedVideoWatchedEvent(success);
        }
    }
}
