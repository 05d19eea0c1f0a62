/*
 * Presents the cross-promotion as a UI panel under the DRAVATROAdsInterface contract, taking
 * readiness and all content from DRAVATROCrossPromotion. Showing fills the texture and labels,
 * activates MenuRoot and runs a fade transition whose callback raises OnOpened. Closing runs a
 * fade whose callback deactivates the panel, raises OnClosed and resets GameLoader's dialog state.
 * The rewarded-video members do nothing and report not ready.
 */
using System;
using UnityEngine;

public class DRAVATROCrossPromotionUI : DRAVATROAdsInterface
{
    public event Action OnOpened;
    public event Action OnClosed;

    public UIWidget MenuRoot;
    public UITexture OtherGameTexture;
    public UILabel Title;
    public UILabel GameName;
    public UILabel Explanation;

    private string mAdFileLink = string.Empty;
    private string mCheckConnectionLink = string.Empty;

    private bool mOpened;

    private static DRAVATROCrossPromotionUI mInstance = null;

    #region Methods

    /// <summary>
    /// When the promotion is already ready, onLoad hears true here; otherwise the call is passed to
    /// DRAVATROCrossPromotion, which makes only its first download attempt.
    /// </summary>
    public override void LoadInterstitialAd(Action<bool> onLoad)
    { 
        if (IsInterstialAdReady())
        {
            if (onLoad != null) { onLoad(true); }
            return;
        }

        DRAVATROSingleManager<DRAVATROCrossPromotion>.Instance.LoadInterstitialAd(onLoad);
    }

    /// <summary>
    /// Opens the panel at the origin; opening and closing are reported through the OnOpened and
    /// OnClosed events rather than the two callbacks passed here.
    /// </summary>
    public override void ShowInterstitialAd(Action onShow, Action onDismiss)
    {
        ShowInterstitialAd(new Vector3(0, 0, 0));
    }

    public override bool IsInterstialAdReady()
    {
        return DRAVATROSingleManager<DRAVATROCrossPromotion>.Instance.IsInterstialAdReady();
    }

    public override void LoadRewardedVideoAd()
    {

    }

    public override void ShowRewardedVideoAd()
    {

    }

    public override bool IsRewardedVideoAdReady()
    {
        return false;
    }

    public bool IsOpened()
    {
        return mOpened;
    }

    public void ShowInterstitialAd(Vector3 position)
    {
        // Silently does nothing until DRAVATROCrossPromotion has loaded.
        if (!IsInterstialAdReady()) { return; }

        ShowWidget(position);

        new TweenedFadeTransition(MenuRoot, 0, 1, 0.2f, 0, () => 
        {
            if (OnOpened != null)
            {
                OnOpened();
            }
        });
    }

    public void OnCloseButtonClicked()
    {
        Close(null);
    }

    public void Close(Action done)
    {
        // If the panel is not active, nothing happens and done is not called.
        if (MenuRoot.gameObject.activeInHierarchy)
        {
            new TweenedFadeTransition(MenuRoot, 1, 0, 0.2f, 0, () =>
            {
                HideWidget();

                if (OnClosed != null) { OnClosed(); }
                if (done != null) { done(); }

                // Runs last, after OnClosed and done, once the fade has finished.
                DRAVATROSingleManager<GameLoader>.Instance.DialogState = GameLoader.EDialogState.Nothing;
            });
        }
        
    }


    public void OnDownloadButtonClicked()
    {
        if (IsInterstialAdReady())
        {
            // Leaving the app needs confirmation; the store URL is read from
            // DRAVATROCrossPromotion only inside the message box callback.
            DRAVATROSingleManager<DRAVATROMessageBox>.Instance.Show(DRAVATROMessageBox.EType.OkCancel, 0.3f, 0f, "YOU ARE LEAVING GAME TO DOWNLOAD ANOTHER GAME FROM ADVERTISEMENT\n\nDO YOU WANT TO CONTIUNE ? ",
                            null,
                            () =>
                            {
                                Application.OpenURL(DRAVATROSingleManager<DRAVATROCrossPromotion>.Instance.GetGameURL());
                            },
                            () =>
                            {

                            });
        }
        
    }
    #endregion

    #region Instance

    public static DRAVATROCrossPromotionUI Instance
    {
        get
        {
            if (mInstance == null)
            {
                mInstance = FindObjectOfType(typeof(DRAVATROCrossPromotionUI)) as DRAVATROCrossPromotionUI;

                if (mInstance == null)
                {
                    mInstance = new GameObject().AddComponent<DRAVATROCrossPromotionUI>();
                    mInstance.gameObject.name = mInstance.GetType().Name;
                }
            }

            return mInstance;
        }
    }
    #endregion
     
    #region Unity

    protected void Awake()
    {       
        // MenuRoot must be assigned in the inspector, because it is hidden here before anything
        // can show it.
        MenuRoot.gameObject.SetActive(false);
      
        mAdFileLink = DRAVATROSingleManager<GameLoader>.Instance.mDRAVATROCrosspromotionLink;
    }

    #endregion

    #region Private

    private void HideWidget()
    {
        MenuRoot.gameObject.SetActive(false);
        // The panel is parked at Config.Menu.DownPos; ShowWidget always sets the position again
        // from its argument.
        MenuRoot.transform.localPosition = Config.Menu.DownPos;

        mOpened = false;
    }

    private void ShowWidget(Vector3 position)
    { 
        // Content is copied before activation. The getters would return empty text and a null
        // texture while not ready, which the readiness check in ShowInterstitialAd prevents.
        OtherGameTexture.mainTexture = DRAVATROSingleManager<DRAVATROCrossPromotion>.Instance.GetTexture();
        Title.text = DRAVATROSingleManager<DRAVATROCrossPromotion>.Instance.GetTitle(); 
        GameName.text = DRAVATROSingleManager<DRAVATROCrossPromotion>.Instance.GetGameName();
        Explanation.text = DRAVATROSingleManager<DRAVATROCrossPromotion>.Instance.GetExplanation(); 

        MenuRoot.gameObject.SetActive(true);
        MenuRoot.transform.localPosition = position;

        mOpened = true;
    }
     
    #endregion
}
