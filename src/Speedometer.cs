/*
 * Rotates a widget about Z by a clamped speed times an angle-per-speed ratio, which Awake computes
 * and which stays zero until Awake runs.
 */
using UnityEngine;

public class Speedometer : MonoBehaviour {
	public UIWidget gross = null;
	private float mAngleDiff;
	private float mSpeedDiff;
	private float mAngleToSpeedRatio;
	private float mSpeed;
	
	public float minAngle = 135f;
	public float maxAngle = -135f;
	public float minSpeed = 0f;
	public float maxSpeed = 105f;
	
	public float Speed {
		set {
			mSpeed = Mathf.Clamp(value, minSpeed, maxSpeed);
			setVisuals();
		}
	}
	
	private void setVisuals() {
		if (gross != null) {
			// With the defaults, the ratio is -270/105, so a speed of 52.5 gives 135 - 135 = 0
			// degrees.
			float angle = minAngle + mSpeed * mAngleToSpeedRatio;
			gross.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, angle));		
		}
	}
	
	// Use this for initialization
	void Awake () {
		mAngleDiff = maxAngle - minAngle;
		mSpeedDiff = maxSpeed - minSpeed;
		if (mAngleDiff != 0f && mSpeedDiff != 0) {
			mAngleToSpeedRatio = mAngleDiff / mSpeedDiff;
		} else {
			// If either range is zero, the ratio falls back to 1 instead of dividing by zero.
			mAngleToSpeedRatio = 1f;
		}
	}	
}
