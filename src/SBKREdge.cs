/*
 * Detects a false-to-true change between successive calls.
 */
using UnityEngine;

public class SBKREdge {
		
		bool mVal;
		
		public SBKREdge ()
		{
				mVal = false;
		}
		
		public bool IsRised (bool val)
		{
				// The input is stored on every call, so only the first true after false returns
				// true.
				if (!mVal && val) {
						mVal = val;
						return true;
				} else {
						mVal = val;
						return false;
				}
		}
}
