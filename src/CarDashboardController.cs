/*
 * Unity dashboard component exposing an RPM sprite, inspector-tunable RPM limits (100 to 8000 by
 * default) and fill-fraction limits.
 */
using UnityEngine;

public class CarDashboardController : MonoBehaviour {
		public UISprite Rpm;
		float mRPM;
		float mRpmSlope;
		int mGear;
		int mSpeed;
		public float MaxRpmValue = 8000f;
		public float MinRpmValue = 100f;
		
		public float MaxRpmFillValue = 0.75f;
		public float MinRpmFillValue = 0.01f;
	
		// Use this for initialization
		void Start () {
				
		
		}

		void Update () {

		}
}
