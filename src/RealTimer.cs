/*
 * Measures elapsed real time since startup instead of summing frame deltas, so Time.timeScale does
 * not affect it. Tick recomputes the elapsed time from a stored start stamp and returns true once
 * it reaches the interval, then restarts or stops depending on AutoStart.
 */
using UnityEngine;



public class RealTimer
{
		float mValue;
		float mStartTime;
		float mInterval;
		bool mAutoStart;
		bool mStart;
		string mName;

		public RealTimer (string name)
		{
				this.mName = name;
				this.mAutoStart = false;
				this.mStart = false;
				this.mValue = 0;
				this.mStartTime = 0;
		}

		public RealTimer (float interval, bool start, string name)
		{
				this.mName = name;
				this.mInterval = interval;
				this.mAutoStart = false;
				this.mStart = start;
				this.mValue = 0;
				this.mStartTime = Time.realtimeSinceStartup;
		}

		public string Name {
				get {
						return this.mName;
				}

		}

		public bool AutoStart {
				get {
						return this.mAutoStart;
				}
				set {
						this.mAutoStart = value;
				}
		}

		public float Interval {
				get {
						return this.mInterval;
				}
				set {
						this.mInterval = value;
				}
		}

		public float Value {
				get {
						return this.mValue;
				}
		}

		public bool IsRunning {
				get {
						return this.mStart;
				}
		}

		public void Start ()
		{
				// Calling Start while already running keeps the existing start stamp.
				if (!this.mStart) {
						this.mStartTime = Time.realtimeSinceStartup;
						this.mValue = 0;
						this.mStart = true;
				}
		}

		/// <summary>
		/// Pause and Stop do the same thing, and a later Start counts from zero again instead of
		/// resuming.
		/// </summary>
		public void Pause ()
		{
				this.mStart = false;
		}

		public void Stop ()
		{
				this.mStart = false;
		}

		public void Reset ()
		{
				// Only lasts until the next running Tick, which overwrites Value from the start
				// stamp.
				this.mValue = this.mInterval;
		}

		public bool Tick ()
		{
				if (this.mStart) {
						this.mValue = Time.realtimeSinceStartup - this.mStartTime;
						// Started at 10.0 seconds with interval 2, a tick at 12.1 gives 2.1 and
						// returns true.
						if (this.mValue >= this.mInterval) {
								if (this.mAutoStart) {
										this.mValue = 0;
										this.mStartTime = Time.realtimeSinceStartup;
										this.mStart = true;
								} else {
										this.mStart = false;
								}
								return true;
						}

				}
				return false;
		}

}
