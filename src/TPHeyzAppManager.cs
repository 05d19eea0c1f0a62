using UnityEngine;
using System;
using System.Diagnostics;

/// <summary>
/// Static-only wrapper around the Heyzap SDK; all state is process-wide, so every caller shares one
/// set of flags, listeners and events.
/// </summary>
public class TPHeyzAppManager {
	
	private static bool mServiceInititated = false;
	
	private static bool mInterstisialsAdRequested = false;
	private static bool mIncentivizedVideoAdRequested = false;
	
	private static ISBKScreenLogger mLogger = null;
	private static bool mLogScreenEnabled  = false;
	
	public static event Action<bool> OnInterstitialLoadEvent;
	public static event Action OnInterstitialOpenedEvent;
	public static event Action OnInterstitialClosedEvent;
	
	public static event Action<bool> OnIncentivizedVideoLoadEvent;
	public static event Action OnIncentivizedVideoAdCompleted;
	
	public string mKey;
	
	//****************************************************
	public static ISBKScreenLogger Logger
	{
	    // Null assignments are ignored, so once set the logger can be replaced but never cleared.
	    set
	    {
	        if (value != null){
	            mLogger = value;
	        }
	    }
	}

	/// <summary>
	/// Idempotent: the SDK is started and listeners are attached only once until DisableAds resets
	/// the flag, after which Init starts the SDK and sets the listeners again.
	/// </summary>
	public static void Init () {
		if (mServiceInititated == true) {
			return;
		}
		
		Heyzap.HeyzapAds.Start (DRAVATROSingleManager<GameLoader>.Instance.mHeyzapKey, Heyzap.HeyzapAds.FLAG_DISABLE_AUTOMATIC_FETCHING); // Starts Heyzap
		// --------------------------Listeners for Interstitial Ads------------------------------ //
		Heyzap.HZInterstitialAd.SetDisplayListener( 
			(adState, adTag) => { // Listen to all possible states for an ad
	    	 	if (adState.Equals ("show")) {
					if (OnInterstitialOpenedEvent != null){
						OnInterstitialOpenedEvent();
					}
	     	 		//track ad displaying event
	        	}
	        	if (adState.Equals ("hide")) {
	        		//track ad closeded event
					if (OnInterstitialClosedEvent != null){
						OnInterstitialClosedEvent();
					}
	        	}
	        	if (adState.Equals ("click")) {
	          	  //track ad clicked event
	        	}
	        	if (adState.Equals ("failed")) {
	       			//track ad error event, that includes fetch faild/ buffering errors
	        	}
	        	if (adState.Equals ("available")) { 
					LogToScreen("HZ Intertitial Ad available", 1);
					mInterstisialsAdRequested = false;
					if (OnInterstitialLoadEvent != null){
						OnInterstitialLoadEvent(true);
					}
	        	}
	        	// The only path that raises OnInterstitialLoadEvent(false), since "failed" here does
	        	// nothing.
	        	if (adState.Equals ("fetch_failed")) {  //aqui quando e fetch_failed mudei de bloco
					LogToScreen("HZ Intertitial Ad fetch_failed", 1);
					mInterstisialsAdRequested = false;
					if (OnInterstitialLoadEvent != null){
						OnInterstitialLoadEvent(false);
					}
	        	}
	        	if(adState.Equals ("audio_starting")) {
					//displaying an ad with audio!!, mute soundeffects and background sounds
	        	}
	        	if (adState.Equals ("audio_finished")) {
					//displaying an ad with audio finished
	        	}
			} );
			
		// -------------------Listeners for Incentivized Video Ads------------------------------------ //
		Heyzap.HZIncentivizedAd.SetDisplayListener( 
			(adState, adTag) => { // Listen to all possible states for an ad
	    	 	if (adState.Equals ("show")) {
	     	 		//track ad displaying event
	        	}
	        	if (adState.Equals ("hide")) {
	        		//track ad closeded event
	        	}
	        	if (adState.Equals ("click")) {
	          	  //track ad clicked event
	        	}
	        	if (adState.Equals ("failed")) {
	       			//track ad error event, that includes fetch faild/ buffering errors
	        	}
	        	if (adState.Equals ("available")) { 
					LogToScreen("HZIncentivizedAd available", 1);
					mIncentivizedVideoAdRequested = false;
					if (OnIncentivizedVideoLoadEvent != null){
						OnIncentivizedVideoLoadEvent(true);
					}
	        	}
	        	if (adState.Equals ("fetch_failed")) { 
					LogToScreen("HZIncentivizedAd not available", 1);  
					mIncentivizedVideoAdRequested = false;
					if (OnIncentivizedVideoLoadEvent != null){
						OnIncentivizedVideoLoadEvent(false);
					}
				}
	        	// Subscribers grant the reward here; "incentivized_result_incomplete" raises
	        	// nothing, so no reward is given for an unfinished video.
	        	if (adState.Equals ("incentivized_result_complete")) {
					LogToScreen("incentivized_result_complete", 1);  
					//video da banana deve ser entregue ao usuario
					if (OnIncentivizedVideoAdCompleted != null){
						OnIncentivizedVideoAdCompleted();
					}
	        	}
	        	if (adState.Equals ("incentivized_result_incomplete")) {
					//o usuario nao vera o video da bana
	        	}
	        	
			} );
		
		mServiceInititated = true; // inits service	
	}
	
	/// <summary>
	/// Assigning null removes every subscriber at once, including ones added by other objects, so
	/// callers must resubscribe afterwards.
	/// </summary>
	public static void ClearAllEvents() {
		OnInterstitialLoadEvent = null;
		OnInterstitialOpenedEvent = null;
		OnInterstitialClosedEvent = null;
		OnIncentivizedVideoLoadEvent = null;
		OnIncentivizedVideoAdCompleted = null;
	}
	
	public static void ClearIncentivizedEvents() {
		OnIncentivizedVideoLoadEvent = null;
		OnIncentivizedVideoAdCompleted = null;
	}
	
	/// <summary>
	/// Does not stop the SDK; it drops all subscribers and makes the Show, Load and IsReady calls
	/// no-ops until Init runs again.
	/// </summary>
	public static void DisableAds() {
		if (mServiceInititated == false) {
			return;
		}
		ClearAllEvents();
		mServiceInititated = false;
	}
	
	//------------------------- Code for Interstitial ads ------------------------------- //
	public static void ShowInterstitialAd (string tag = "default")  {
		if (mServiceInititated == false) {
			return;
		}
		LogToScreen("ShowInterstitialAd called", 1);
		
		LogToScreen("ShowInterstitialAd, mServiceInititated == true", 1);
		// Showing is gated on availability per tag, so a tag that was never fetched just logs and
		// returns.
		if(IsInterstialAdReady(tag)){
			Heyzap.HZInterstitialAd.ShowWithOptions (new Heyzap.HZShowOptions (){Tag = tag}); // only shows if "available"
		}
		else{
			LogToScreen("HZ Interstitial not available", 1);
		}
	}
	
	public static void LoadInterstitialAd (string tag = "default")  {
		if (mServiceInititated == false) {
			return;
		}
		
		// Unlike the video loader, interstitial fetches are not deduplicated: the requested flag
		// is set but never checked.
		Heyzap.HZInterstitialAd.Fetch (tag); // fetches Ad
		mInterstisialsAdRequested = true;
		LogToScreen("LoadInterstitialAd called", 1);
	}
	
	public static bool IsInterstialAdReady (string tag = "default")  {
		if (mServiceInititated == false) {
			return false;
		}
		return Heyzap.HZInterstitialAd.IsAvailable (tag); // checks if Ad "available"
	}
	
	//---------------------------------Code fo Incentivized Video Ads----------------------------------- //
	public static void ShowIncentivizedVideoAd ()  {
		if (mServiceInititated == false) {
			return;
		}
		LogToScreen("ShowIncentivizedVideoAd called", 1);
		
		LogToScreen("ShowIncentivizedVideoAd, mServiceInititated == true", 1);
		if(IsIncentivizedVideoAdReady()){
			Heyzap.HZIncentivizedAd.Show (); // only shows if "available"
		}
		else{
			LogToScreen("ShowIncentivizedVideoAd not available", 1);
		}
	}
	
	public static void LoadIncentivizedVideoAd ()  {
		LogToScreen("LoadVideoAd called ++++++", 1);
		// A second call while a fetch is pending returns early; the flag is cleared only by the
		// "available" or "fetch_failed" callbacks, so if neither arrives no further fetch is ever
		// issued.
		if (mServiceInititated == false ||  mIncentivizedVideoAdRequested == true) {
			return;
		}
		Heyzap.HZIncentivizedAd.Fetch ();  // fetches Ad
		mIncentivizedVideoAdRequested = true;
		LogToScreen("LoadVideoAd called", 1);
	}
	
	public static bool IsIncentivizedVideoAdReady ()  { 
		if (mServiceInititated == false) {
			return false;
		}
		return Heyzap.HZIncentivizedAd.IsAvailable (); // checks if Ad "available"
	}
	
	//-------------------------Log on Screen------------------------------------
	private static void LogToScreen (string msg, int stackDepth = 1) {
		// mLogScreenEnabled is never set true here, so output appears only if it is changed in
		// code.
		if (mLogScreenEnabled == true && mLogger != null){
			StackFrame frame = new StackFrame(stackDepth, true);
	        mLogger.LogToScreen("TPHeyzAppManager." + frame.GetMethod().ToString() + " : " + msg);
		}
	}
}
