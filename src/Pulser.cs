/*
 * Produces a repeating on/off signal driven by frame time: Start loads a countdown of high plus
 * low interval, and each Output call subtracts Time.deltaTime and reports true while the remainder
 * is above the low interval. When the countdown reaches zero one pulse is used and the countdown
 * reloads, until the pulse count runs out and the pulser stops. Each call consumes one frame's
 * time, so Output should be called once per frame.
 */
using UnityEngine;



public class Pulser
{
		float mValue;
		float mHighInterval;
		float mLowInterval;
		int mTotalPulseCount;
		int mPulseCount;
		bool mStart;

		public Pulser ()
		{
				mStart = false;
				mValue = 0;
				// With a count of -1 a started pulser runs exactly one pulse, because the
				// decremented count is never above zero.
				mTotalPulseCount = -1;
		}

		public Pulser (float lowInterval, float highInterval, int count)
		{
				mLowInterval = lowInterval;
				mHighInterval = highInterval;
				mStart = false;
				mValue = 0;
				mTotalPulseCount = count;
		}

		public float HighInterval {
				get {
						return this.mHighInterval;
				}
				set {
						mHighInterval = value;
				}
		}


		public float LowInterval {
				get {
						return this.mLowInterval;
				}
				set {
						this.mLowInterval = value;
				}
		}

		public float Value {
				get {
						return this.mValue;
				}
		}

		public int TotalPulseCount {
				get {
						return this.mTotalPulseCount;
				}
				set {
						mTotalPulseCount = value;
				}

		}

		public int CurrentPulseCount {
				get {
						// Counts pulses already used: with a total of 3 and one remaining this
						// returns 2.
						return mTotalPulseCount - mPulseCount;
				}
		}

		public bool IsRunning {
				get {
						return mStart;
				}
		}

		public void Start ()
		{
				mValue = mLowInterval + mHighInterval;
				mPulseCount = mTotalPulseCount;
				mStart = true;
		}

		public void Pause ()
		{
				mStart = false;
		}

		public void Stop ()
		{
				mValue = mLowInterval + mHighInterval;
				mPulseCount = mTotalPulseCount;
				mStart = false;
		}

		public void Reset ()
		{
				// Restarts only the current pulse; the remaining count and running state stay as
				// they are.
				mValue = mLowInterval + mHighInterval;
		}

		public bool Output ()
		{
				bool output = false;
				if (this.mStart == true) {
						this.mValue = this.mValue - Time.deltaTime;
			
						// With high 0.3 and low 0.2 the value starts at 0.5, so output is true for
						// 0.3 seconds, then false until it reaches zero.
						if (this.mValue > this.mLowInterval) {
								output = true;
						} else if (this.mValue > 0) {
								output = false;
						} else {
								this.mPulseCount--;
								if (this.mPulseCount > 0) {
										this.mValue = this.mLowInterval + this.mHighInterval;
										this.mStart = true;
								} else {
										this.mStart = false;

								}

						}



				}
				return output;
		}

}
