using System;
using UnityEngine;

/// <summary>
/// A panel with a message, and an OK button or OK and Cancel buttons. Show writes the message, shows
/// the buttons of its type and fades in; a button fades it out, then calls that button's action.
/// </summary>
public class DRAVATROMessageBox : DRAVATROSingleManager<DRAVATROMessageBox>
{
    public enum EType { Ok = 1, OkCancel = 2 }

    public UIWidget MenuRoot;
    public UILabel MessageLabel;
    public UIWidget OkButton;
    public UIWidget OkCancelButtons;

    private Action mOnOk;
    private Action mOnCancel;
    private float mTransitionTime = 0.1f;

    void Awake()
    {
        MenuRoot.gameObject.SetActive(false);
    }

    public void Show(EType type, float time, float delay, string message, Action onShown, Action onOk, Action onCancel)
    {
        mOnOk = onOk;
        mOnCancel = onCancel;
        mTransitionTime = time;

        MessageLabel.text = message;
        OkButton.gameObject.SetActive(type == EType.Ok);
        OkCancelButtons.gameObject.SetActive(type == EType.OkCancel);
        MenuRoot.gameObject.SetActive(true);

        new TweenedFadeTransition(MenuRoot, 0, 1, time, delay, onShown);
    }

    public void OnOkButtonClicked()
    {
        Close(mOnOk);
    }

    public void OnCancelButtonClicked()
    {
        Close(mOnCancel);
    }

    private void Close(Action action)
    {
        DRAVATROSingleManager<SoundController>.Instance.PlayButtonSound();
        mOnOk = null;
        mOnCancel = null;
        new TweenedFadeTransition(MenuRoot, 1, 0, mTransitionTime, 0, () =>
        {
            MenuRoot.gameObject.SetActive(false);
            if (action != null)
            {
                action();
            }
        });
    }
}
