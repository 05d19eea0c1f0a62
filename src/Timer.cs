/*
 * Counts down from Interval in real seconds; Tick, called once per frame, reports expiry once and
 * either stops or reloads if AutoStart is set.
 */
using UnityEngine;

public class Timer
{
	
	float mValue, mInterval;
	bool mAutoStart;
	bool mPaused;
	bool mStart;
	string mName;
	
	#region Properties

	/// <summary>
	/// Leaves the interval at 0, so it must be set before Start.
	/// </summary>
	public Timer (string name)
	{
		mPaused = false;
		mName = name;
		mAutoStart = false;
		mStart = false;
		mValue = 0;
	}
	
	public Timer (float interval, bool start, string name)
	{
		mPaused = false;
		mName = name;
		mInterval = interval;
		mAutoStart = false;
		mStart = start;
		mValue = interval;
	}

	public string Name {
		get { return mName; }
	}

	public bool AutoStart {
		get { return mAutoStart; }
		set { mAutoStart = value; }
	}

	public float Interval {
		get { return mInterval; }
		set {
			mInterval = value; 
			mValue = value;
		}
	}

	public float Value {
		get { return mValue; }
	}
	
	public bool IsRunning {
		get {
			return mStart;
		}
	}
	
	public bool IsPaused {
		get {
			return mPaused;
		}
	}
	#endregion
	//-----------CONTROL---------------
	public void Start ()
	{
		if (!mStart) {
			// A paused timer resumes from its remaining value instead of reloading.
			if (!mPaused) {
				mValue = mInterval;
			} 
			mPaused = false;
			mStart = true;
		}
	}	
	
	public void Pause ()
	{
		mPaused = true;
		mStart = false;
	}
	
	public void Stop ()
	{
		mPaused = false;
		mStart = false;
	}
	
	public void Reset ()
	{
		mValue = mInterval;
	}
	//---------------------triggers~UPDATE-----------------
	public bool Tick ()
	{
				
		if (mStart && Time.timeScale > 0) {
			// Time.deltaTime is scaled, so dividing by timeScale gives real time: timeScale 0.5
			// and deltaTime 0.01 subtract 0.02; at timeScale 0 the timer holds.
			mValue -= Time.deltaTime / Time.timeScale;
			if (mValue < 0) {
				if (mAutoStart) {
					mValue = mInterval;
					mStart = true;
				} else {
					mStart = false;
				}

				return true;
			}
		}
		return false;
	}
}
