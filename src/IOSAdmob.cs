/*
 * Supplies the iOS ad unit ids for the shared AdMob wrapper by copying the app, banner,
 * interstitial and rewarded ids from the GameLoader singleton.
 */
using UnityEngine;
public class IOSAdmob : DRAVATROAdmob
{
    protected override void RetreiveAdUnitIDs()
    {
        mAppID = DRAVATROSingleManager<GameLoader>.Instance.mAdmobAppIDIOS;
        mBannerID = DRAVATROSingleManager<GameLoader>.Instance.mAdmobBannerIOS;
        mInterstitialID = DRAVATROSingleManager<GameLoader>.Instance.mAdmobInterstitialIOS;
        mRewardedVidoeID = DRAVATROSingleManager<GameLoader>.Instance.mAdmobRewardedIOS;
    }

}
