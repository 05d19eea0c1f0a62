/*
 * Supplies the Android ad unit ids for the shared AdMob wrapper by copying the app, banner,
 * interstitial and rewarded ids from the GameLoader singleton.
 */
using UnityEngine;
public class AndroidAdmob : DRAVATROAdmob
{
    protected override void RetreiveAdUnitIDs()
    {
        mAppID = DRAVATROSingleManager<GameLoader>.Instance.mAdmobAppIDAndroid;
        mBannerID = DRAVATROSingleManager<GameLoader>.Instance.mAdmobBannerAndroid;
        mInterstitialID = DRAVATROSingleManager<GameLoader>.Instance.mAdmobInterstitialAndroid;
        mRewardedVidoeID = DRAVATROSingleManager<GameLoader>.Instance.mAdmobRewardedAndroid;
    }
}
