/*
 * Makes a slider that springs back to CenterValue after release. Pressing the background sets a
 * target at the touch point, and Update eases the value toward it at LerpToSideSpeed. Once the gap
 * is small, dragging makes the value follow the touch directly. Releasing restores the center
 * target at LerpToCenterSpeed. Holding the thumb pauses easing until it is let go.
 */
using UnityEngine;

public class UICenteredSlider : UISlider {
	public float CenterValue = 0.5f;
	public float LerpToCenterSpeed = 0.1f;
	public float LerpToSideSpeed = 0.7f;

	float _mLerpToTargetSpeed;
	bool _mDontLerpToTarget;
	/// <summary>
	/// Eased progress fed to Mathf.Lerp; each press and each unsnapped drag resets it to zero.
	/// </summary>
	float _mLerpIterator;
	float _mTargetValue;
	/// <summary>
	/// Stays true from the first snap until background release, so the drag keeps following the
	/// touch.
	/// </summary>
	bool _mSnapToThumb;
	
	protected override void OnStart () {
		base.OnStart();

		_mTargetValue = CenterValue;
		_mLerpToTargetSpeed = LerpToCenterSpeed;

		// The background object is used only if it has a collider; otherwise this object gets the
		// handlers.
		GameObject go = mBG != null && mBG.collider != null ? mBG.gameObject : gameObject;
		UIEventListener listener = UIEventListener.Get(go);
		if (listener.onPress != null)
		{
			// Base handlers are removed so a press does not run both the base and these methods.
			listener.onPress -= base.OnPressBackground;
			listener.onDrag -= base.OnDragBackground;
		}
		listener.onPress += OnPressBackground;
		listener.onDrag += OnDragBackground;

		if (thumb != null && thumb.collider != null &&
		    (mFG == null || thumb != mFG.cachedTransform))
		{
			UIEventListener foreground = UIEventListener.Get(thumb.gameObject);
			if (foreground.onPress != null)
				foreground.onPress -= base.OnPressForeground;
			if (foreground.onDrag != null)
				foreground.onDrag -= base.OnDragForeground;
			foreground.onPress += OnPressForeground;
			foreground.onDrag += OnDragForeground;
		}
	}

	public void Update() {
		if (mIsDirty) ForceUpdate();
		// Easing is skipped while the thumb is held or snapped, so it does not pull against the
		// touch.
		if (!_mDontLerpToTarget)
			value = LerpToTarget(value, _mTargetValue, _mLerpToTargetSpeed);
	}
	
	protected void OnPressBackground (GameObject go, bool isPressed) {
		
		if (UICamera.currentScheme == UICamera.ControlScheme.Controller) return;
		mCam = UICamera.currentCamera;
		_mTargetValue = ScreenToValue(UICamera.lastTouchPosition);
		_mLerpToTargetSpeed = LerpToSideSpeed;
		if(!isPressed) {
			if (onDragFinished != null) onDragFinished();
			_mLerpToTargetSpeed = LerpToCenterSpeed;
			_mTargetValue = CenterValue;
			_mSnapToThumb = false;
			_mDontLerpToTarget = false;
		}

		_mLerpIterator = 0f;
	}

	protected void OnDragBackground (GameObject go, Vector2 delta)
	{
		if (UICamera.currentScheme == UICamera.ControlScheme.Controller) return;
		mCam = UICamera.currentCamera;
		_mTargetValue = ScreenToValue(UICamera.lastTouchPosition);
		_mLerpToTargetSpeed = LerpToSideSpeed;
		
		// With value 0.50 and touch at 0.52, the gap 0.02 is under 0.05, so the value snaps.
		if( Mathf.Abs(_mTargetValue - value) < 0.05f || _mSnapToThumb ) {
			_mSnapToThumb = true;
			_mDontLerpToTarget = true;
			
			value = ScreenToValue(UICamera.lastTouchPosition);
		}
		else if(!_mSnapToThumb) {
			_mDontLerpToTarget = false;
			_mLerpIterator = 0f;
		}
	}


	protected void OnPressForeground (GameObject go, bool isPressed)
	{
		if (UICamera.currentScheme == UICamera.ControlScheme.Controller) return;
		
		if (isPressed)
		{
			// With value 0.6 and touch at 0.55, mOffset is 0.05, so dragging does not jump the
			// thumb.
			mOffset = (mFG == null) ? 0f : value - ScreenToValue(UICamera.lastTouchPosition);
		}
		else if (onDragFinished != null)
		{
			onDragFinished();
		}
		_mDontLerpToTarget = isPressed;
		_mLerpIterator = 0f;
	}
	
	protected void OnDragForeground (GameObject go, Vector2 delta)
	{
		if (UICamera.currentScheme == UICamera.ControlScheme.Controller) return;
		mCam = UICamera.currentCamera;
		value = mOffset + ScreenToValue(UICamera.lastTouchPosition);
	}
	float LerpToTarget(float start, float end, float maxTime) {
		float diff = Mathf.Abs(start - end);
		
		// Dividing by the remaining distance makes the step rate scale inversely with it, so a
		// short gap closes in about as much time as a long one. At the target there is no step.
		if (diff > 0f) _mLerpIterator += Time.deltaTime * maxTime / diff;
		// Mathf.Lerp clamps the progress at 1, so progress past 1 returns end.
		return Mathf.Lerp(start, end, _mLerpIterator);
	}
}
