// Stand-in for NGUI, the user-interface plugin: widgets keep their alpha, text and texture, a
// widget's screen extent is its width and height around its position, UIEventListener carries the
// press and drag that a host or test sends it, and UISlider holds a 0..1 value set from the touch.
using System;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public float alpha = 1f;
    public int width = 100;
    public int height = 100;

    public Transform cachedTransform { get { return transform; } }
}

public class UILabel : UIWidget
{
    public string text = string.Empty;
}

public class UISprite : UIWidget
{
    public string spriteName = string.Empty;
    public float fillAmount = 1f;
}

public class UITexture : UIWidget
{
    public Texture mainTexture;
}

public class UIButton : MonoBehaviour
{
    public bool isEnabled = true;
}

/// <summary>Receives NGUI's press and drag messages for its object and hands them to the delegates.</summary>
public class UIEventListener : MonoBehaviour
{
    public Action<GameObject, bool> onPress;
    public Action<GameObject, Vector2> onDrag;

    public static UIEventListener Get(GameObject go)
    {
        UIEventListener listener = go.GetComponent<UIEventListener>();
        return listener != null ? listener : go.AddComponent<UIEventListener>();
    }

    public void OnPress(bool isPressed) { if (onPress != null) onPress(gameObject, isPressed); }

    public void OnDrag(Vector2 delta) { if (onDrag != null) onDrag(gameObject, delta); }
}

public class UICamera : MonoBehaviour
{
    public enum ControlScheme { Mouse, Touch, Controller }

    public static ControlScheme currentScheme = ControlScheme.Touch;
    public static Camera currentCamera;
    public static Vector2 lastTouchPosition;
}

/// <summary>A horizontal slider over its background widget; the thumb follows the value.</summary>
public class UISlider : MonoBehaviour
{
    public Transform thumb;
    public Action onDragFinished;

    protected UIWidget mBG;
    protected UIWidget mFG;
    protected bool mIsDirty;
    protected Camera mCam;
    protected float mOffset;
    float mValue;

    public UIWidget backgroundWidget { get { return mBG; } set { mBG = value; } }
    public UIWidget foregroundWidget { get { return mFG; } set { mFG = value; } }

    public float value
    {
        get { return mValue; }
        set
        {
            float v = Mathf.Clamp01(value);
            if (v != mValue) { mValue = v; mIsDirty = true; }
        }
    }

    /// <summary>Moves the thumb to the value's place on the background.</summary>
    public void ForceUpdate()
    {
        mIsDirty = false;
        if (thumb != null && mBG != null)
        {
            Vector3 p = mBG.transform.position;
            thumb.position = new Vector3(p.x - mBG.width / 2f + mValue * mBG.width, p.y, p.z);
        }
    }

    protected float ScreenToValue(Vector2 screenPos)
    {
        if (mBG == null || mBG.width <= 0) return mValue;
        float left = mBG.transform.position.x - mBG.width / 2f;
        return Mathf.Clamp01((screenPos.x - left) / mBG.width);
    }

    void Start() { OnStart(); }

    protected virtual void OnStart()
    {
        GameObject bg = mBG != null && mBG.collider != null ? mBG.gameObject : gameObject;
        UIEventListener listener = UIEventListener.Get(bg);
        listener.onPress += OnPressBackground;
        listener.onDrag += OnDragBackground;
        if (thumb != null && thumb.collider != null)
        {
            UIEventListener fg = UIEventListener.Get(thumb.gameObject);
            fg.onPress += OnPressForeground;
            fg.onDrag += OnDragForeground;
        }
    }

    protected void OnPressBackground(GameObject go, bool isPressed)
    {
        mCam = UICamera.currentCamera;
        value = ScreenToValue(UICamera.lastTouchPosition);
        if (!isPressed && onDragFinished != null) onDragFinished();
    }

    protected void OnDragBackground(GameObject go, Vector2 delta)
    {
        mCam = UICamera.currentCamera;
        value = ScreenToValue(UICamera.lastTouchPosition);
    }

    protected void OnPressForeground(GameObject go, bool isPressed)
    {
        if (isPressed) mOffset = value - ScreenToValue(UICamera.lastTouchPosition);
        else if (onDragFinished != null) onDragFinished();
    }

    protected void OnDragForeground(GameObject go, Vector2 delta)
    {
        mCam = UICamera.currentCamera;
        value = mOffset + ScreenToValue(UICamera.lastTouchPosition);
    }
}
