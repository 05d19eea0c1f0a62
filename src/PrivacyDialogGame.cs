/*
 * Runs the in-game privacy settings panel, which fades in and out with the same widget tweens and
 * keeps the shared GameLoader menu state in step. Opening sets that state to Privacy, and any hide
 * sets it back to MainMenu. The withdraw button clears the player's acceptance flag and quits
 * after half a second. The policy button asks for confirmation before opening the policy link in
 * the browser.
 */
using System;
using UnityEngine;

public class PrivacyDialogGame : MonoBehaviour
{
    public UIWidget RootWidget;
    public UIWidget FilterSprite;    

    private bool mOpened = false;
    private float mTransititionTime = 0.1f;

    void Start()
    {
        HideWidget(0, 0);
    }

    public void OnCloseButtonClicked()
    {
        // Closing uses a fixed 0.3-second fade with an empty completion callback.
        HideWidget(0.3f, 0, () =>
        {
        });
        PlayButtonSound();
    }

    public void OnWithdrawButtonClicked()
    {
        PlayButtonSound();
        DRAVATROSingletone<PlayerData>.Instance.PrivacyPolicyAccepted = false;

        new DelayedInvoke(this, 0.5f, () =>
        {
            Application.Quit();
        });
    }

    public void OnPrivacyPolicyButtonClicked()
    {
        PlayButtonSound();

        // The link opens only from the first of the two callbacks passed to the OkCancel box; the
        // second does nothing.
        DRAVATROSingleManager<DRAVATROMessageBox>.Instance.Show(DRAVATROMessageBox.EType.OkCancel, 0.3f, 0,
                  "YOU ARE LEAVING GAME TO READ PRIVACY POLICY ON YOUR BROWSER\n\nDO YOU WANT TO CONTIUNE ? ", null, () =>
                  {
                      Application.OpenURL(DRAVATROSingleManager<GameLoader>.Instance.PrivacyPolciyLink);
                  }, () =>
                  {
                  });
    }

    public bool IsOpen()
    {
        return mOpened;
    }

    public void FadeInUI(float time, float delay, Action onComplete)
    {
        // Menu state is set before the fade starts, so it already reads Privacy during the whole
        // fade-in.
        DRAVATROSingleManager<GameLoader>.Instance.MenuState = GameLoader.EMenuState.Privacy;
        mTransititionTime = time;

        ShowWidget(time, delay, () =>
        {
            if (onComplete != null)
                onComplete();
        });
    }

    public void FadeOutUI(float time, float delay, Action onComplete)
    {
        HideWidget(time, delay, () =>
        {
            if (onComplete != null)
            {
                onComplete();
            }
        });
    }

    private void HideWidget(float duration, float delay, Action onComplete = null)
    {
        // Every hide, including the one in Start and closing through FadeOutUI, switches the menu
        // state back to MainMenu at once rather than after the fade.
        DRAVATROSingleManager<GameLoader>.Instance.MenuState = GameLoader.EMenuState.MainMenu;

        RootWidget.alpha = 1;
        RootWidget.transform.localPosition = new Vector3(0, 0, 0);

        new TweenedFadeTransition(RootWidget, 1, 0, duration, delay, () =>
        {
            RootWidget.gameObject.SetActive(false);

            if (onComplete != null)
                onComplete();
        });

        mOpened = false;
    }

    private void ShowWidget(float duration, float delay, Action onComplete = null)
    {
        RootWidget.alpha = 0;
        RootWidget.gameObject.SetActive(true);
        RootWidget.transform.localPosition = new Vector3(0, 0, 0);

        new TweenedFadeTransition(RootWidget, 0, 1, duration, delay, () =>
        {
            if (onComplete != null)
                onComplete();
        });

        mOpened = true;
    }

    private void PlayButtonSound()
    {
        DRAVATROSingleManager<SoundController>.Instance.PlayButtonSound();
    }
}
