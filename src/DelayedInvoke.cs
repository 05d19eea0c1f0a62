using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Runs an action after a delay of game time, on its owner's coroutine; Cancel stops it.
/// </summary>
public class DelayedInvoke
{
    private bool mCancelled = false;

    private DelayedInvoke()
    {
    }

    public DelayedInvoke(MonoBehaviour owner, float delay, Action action)
    {
        owner.StartCoroutine(InvokeCoroutine(delay, action));
    }

    public static DelayedInvoke GetNewInstance()
    {
        return new DelayedInvoke();
    }

    public void InvokeLater<T>(MonoBehaviour owner, float delay, Action<T> action, T arg)
    {
        owner.StartCoroutine(InvokeCoroutine(delay, () => action(arg)));
    }

    public void Cancel()
    {
        mCancelled = true;
    }

    private IEnumerator InvokeCoroutine(float delay, Action action)
    {
        yield return new WaitForSeconds(delay);
        if (!mCancelled && action != null)
        {
            action();
        }
    }
}
