using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Fades a widget's alpha from one value to another over the time, after the delay, then calls
/// back. A zero time sets the end value and calls back at once.
/// </summary>
public class TweenedFadeTransition
{
    private UIWidget mWidget;
    private float mFrom;
    private float mTo;
    private float mDuration;
    private float mDelay;
    private Action mOnComplete;

    public TweenedFadeTransition(UIWidget widget, float from, float to, float duration, float delay, Action onComplete)
    {
        mWidget = widget;
        mFrom = from;
        mTo = to;
        mDuration = duration;
        mDelay = delay;
        mOnComplete = onComplete;
        widget.StartCoroutine(Fade());
    }

    private IEnumerator Fade()
    {
        mWidget.alpha = mFrom;
        if (mDelay > 0)
        {
            yield return new WaitForSeconds(mDelay);
        }
        for (float t = 0; t < mDuration; t += Time.deltaTime)
        {
            mWidget.alpha = Mathf.Lerp(mFrom, mTo, t / mDuration);
            yield return null;
        }
        mWidget.alpha = mTo;
        if (mOnComplete != null)
        {
            mOnComplete();
        }
    }
}
