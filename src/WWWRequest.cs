using System.Collections;
using UnityEngine;

/// <summary>
/// An enumerator that lasts until its WWW is done, for yielding on a download.
/// </summary>
public class WWWRequest : IEnumerator
{
    private WWW mWWW;

    public WWWRequest(WWW www)
    {
        mWWW = www;
    }

    public object Current
    {
        get { return null; }
    }

    public bool MoveNext()
    {
        return !mWWW.isDone;
    }

    public void Reset()
    {
    }
}
