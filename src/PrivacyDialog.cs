/*
 * Drives a fading privacy-consent panel: a caller opens it with FadeInUI and passes callbacks for
 * accepting and for reading the policy, which the buttons then invoke. Showing and hiding both
 * reset the root widget's alpha and position before starting a tween. Only hiding deactivates the
 * object, and it does so once the fade-out finishes. The open flag flips as soon as a transition
 * starts, not when it ends.
 */
using System;
using UnityEngine;

public class PrivacyDialog : MonoBehaviour
{
    public UIWidget RootWidget;
    public UIWidget FilterSprite;    
    public Transform SoundController;

    private Action mAcceptAction;
    private Action mReadPrivacy;
    private float mTransititionTime = 0.1f;
    private bool mOpened = false;

    void Start()
    {
        // A zero-length hide on start leaves the panel inactive until FadeInUI is called.
        HideWidget(0, 0);
    }

    public void OnQuitButtonClicked()
    {
        PlayButtonSound();

        new DelayedInvoke(this, 0.5f, () =>
        {
            Application.Quit();
        });
    }

    public void OnAcceptButtonClicked()
    {
        PlayButtonSound();

        // The accept callback runs only after the fade-out completes, using the duration last
        // passed to FadeInUI, or 0.1 seconds if it was never called.
        HideWidget(mTransititionTime, 0, () =>
        {
            if (mAcceptAction != null)
                mAcceptAction();
        });
    }

    public void OnPrivacyPolicyButtonClicked()
    {
        PlayButtonSound();

        if (mReadPrivacy != null)
            mReadPrivacy();
    }

    public bool IsOpen()
    {
        return mOpened;
    }

    public void FadeInUI(float time, float delay, Action onComplete, Action onAccept, Action onReadPrivacy)
    {
        mAcceptAction = onAccept;
        mReadPrivacy = onReadPrivacy;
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
        RootWidget.alpha = 1;
        RootWidget.transform.localPosition = new Vector3(0, 0, 0);

        new TweenedFadeTransition(RootWidget, 1, 0, duration, delay, () =>
        {
            RootWidget.gameObject.SetActive(false);

            if (onComplete != null)
                onComplete();
        });

        // Set when the fade starts, so IsOpen already reports closed while the panel is still
        // fading out.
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
    }
}
