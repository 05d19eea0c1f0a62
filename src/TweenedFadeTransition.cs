using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Fades a widget's alpha from one value to another over the time, after the delay, then calls
/// back. A zero time sets the end value and calls back at once. A newer fade on the same widget
/// replaces this one: it stops where it is and doesn't call back.
/// </summary>
public class TweenedFadeTransition
{
    private UIWidget mWidget;
    private float mFrom;
    private float mTo;
    private float mDuration;
    private float mDelay;
    private Action mOnComplete;
    private static readonly Dictionary<UIWidget, TweenedFadeTransition> sLatest = new Dictionary<UIWidget, TweenedFadeTransition>();

    public TweenedFadeTransition(UIWidget widget, float from, float to, float duration, float delay, Action onComplete)
    {
        mWidget = widget;
        mFrom = from;
        mTo = to;
        mDuration = duration;
        mDelay = delay;
        mOnComplete = onComplete;
        sLatest[widget] = this;
        widget.StartCoroutine(Fade());
    }

    private bool IsReplaced
    {
        get
        {
            TweenedFadeTransition latest;
            return !sLatest.TryGetValue(mWidget, out latest) || latest != this;
        }
    }

    private IEnumerator Fade()
    {
        mWidget.alpha = mFrom;
        if (mDelay > 0)
        {
            yield return new WaitForSeconds(mDelay);
            if (IsReplaced) yield break;
        }
        for (float t = 0; t < mDuration; t += Time.deltaTime)
        {
            mWidget.alpha = Mathf.Lerp(mFrom, mTo, t / mDuration);
            yield return null;
            if (IsReplaced) yield break;
        }
        sLatest.Remove(mWidget);
        mWidget.alpha = mTo;
        if (mOnComplete != null)
        {
            mOnComplete();
        }
    }
}
