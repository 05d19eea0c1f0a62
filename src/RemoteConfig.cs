/*
 * Holds per-network integer values for interstitial and rewarded ads plus four feature flags.
 * Retreive first sets built-in defaults, then DownloadCoroutine overwrites them from text fetched
 * from the URL in rrdadsan. A static flag lets the download start only once per process; later
 * callers either get the finished result at once or are queued on mOnReady. DownloadCoroutine
 * parses the reply, commits each group that parses completely, marks the work finished and fires
 * the queued callbacks. A timeout set in Retreive reports false to the first caller if the
 * download has not finished by then.
 */
using System;
using System.Collections;
using System.Globalization;
using UnityEngine;

public class RemoteConfig : DRAVATROSingleManager<RemoteConfig>
{
	private int mAdmobInterstitial;

	private int mChartboostInterstitial;

	private int mHeyzapInterstitial;

	private int mAdmobRewarded;

	private int mChartboostRewarded;

	private int mHeyzapRewarded;

	private int mUnityAdsRewarded;

	private bool mShowFreeCash;

	private bool mShowRateUsInFreeCash;

	private bool mIncentivizePosting;

	private bool mCanContinueWithVideoAd;

	private bool mIsFinished;

	private bool mIsRetreived;

	public string rrdadsis;

	public string rrdadsan;

	/// <summary>
	/// Because this flag is static, only the first Retreive call of the process resets defaults and
	/// downloads. Every later call, on any instance, takes the early-return path.
	/// </summary>
	private static bool mRetrieveOnce = true;

	private static Action<bool> xp;

	/// <summary>
	/// Holds the callbacks waiting for the download. DownloadCoroutine invokes them with
	/// mIsRetreived when it finishes, then clears them so each runs once from that path.
	/// </summary>
	private event Action<bool> mOnReady;

	public int AdmobInterstitial
	{
		get
		{
			return this.mAdmobInterstitial;
		}
	}

	public int ChartboostInterstitial
	{
		get
		{
			return this.mChartboostInterstitial;
		}
	}

	public int HeyzapInterstitial
	{
		get
		{
			return this.mHeyzapInterstitial;
		}
	}

	public int AdmobRewarded
	{
		get
		{
			return this.mAdmobRewarded;
		}
	}

	public int ChartboostRewarded
	{
		get
		{
			return this.mChartboostRewarded;
		}
	}

	public int UnityAdsRewarded
	{
		get
		{
			return this.mUnityAdsRewarded;
		}
	}

	public int HeyzapRewarded
	{
		get
		{
			return this.mHeyzapRewarded;
		}
	}

	public bool ShowFreeCash
	{
		get
		{
			return this.mShowFreeCash;
		}
	}

	public bool ShowRateUsInFreeCash
	{
		get
		{
			return this.mShowRateUsInFreeCash;
		}
	}

	public bool IncentivizePosting
	{
		get
		{
			return this.mIncentivizePosting;
		}
	}

	public bool CanContinueWithVideoAd
	{
		get
		{
			return this.mCanContinueWithVideoAd;
		}
	}

	public bool IsRetrieved
	{
		get
		{
			return this.mIsRetreived;
		}
	}

	private void Awake()
	{
		UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
		// Awake starts the download with a 15 second timeout and only logs the outcome; other code
		// can still call Retreive to be notified.
		this.Retreive(delegate(bool ok)
		{
			DRAVATROSingletone<DRAVATROUtils>.Instance.Log("Remote Config Retreived RemoteConfig " + ok.ToString());
		}, 15f);
	}

	public void Retreive(Action<bool> done, float timeOut = 10f)
	{
		// On later calls, a finished download reports mIsRetreived at once, which is false if the
		// request failed or parsing was incomplete; otherwise done waits on mOnReady.
		if (!RemoteConfig.mRetrieveOnce)
		{
			if (this.mIsFinished)
			{
				if (done != null)
				{
					done(this.mIsRetreived);
				}
			}
			else if (done != null)
			{
				this.mOnReady += done;
			}
			return;
		}
		// These defaults stay in effect unless the matching group of the downloaded text parses
		// completely.
		this.mAdmobInterstitial = 100;
		this.mChartboostInterstitial = 0;
		this.mHeyzapInterstitial = 0;
		this.mAdmobRewarded = 100;
		this.mChartboostRewarded = 0;
		this.mHeyzapRewarded = 0;
		this.mUnityAdsRewarded = 0;
		this.mShowFreeCash = true;
		this.mShowRateUsInFreeCash = false;
		this.mIncentivizePosting = false;
		this.mCanContinueWithVideoAd = true;
		RemoteConfig.mRetrieveOnce = false;
		this.mOnReady += done;
		this.mIsFinished = false;
		this.mIsRetreived = false;
		base.StartCoroutine(this.DownloadCoroutine());
		// The timeout reports false only while the download is unfinished, but done stays
		// subscribed to mOnReady, so it is called again with the real result if the download
		// finishes later. With timeOut 15 and a reply after 20 seconds, done receives false, then
		// the parsed outcome.
		new DelayedInvoke(this, timeOut, delegate
		{
			if (!this.mIsFinished && done != null)
			{
				done(false);
			}
		});
	}

	private IEnumerator DownloadCoroutine()
	{
		WWW www = new WWW(rrdadsan);
		yield return StartCoroutine(new WWWRequest(www));
		// If the request ends without isDone, nothing is set and no callback fires from here;
		// mIsFinished stays false and only the timeout reports.
		if (www.isDone)
		{
			if (string.IsNullOrEmpty(www.error) && www.bytesDownloaded > 0)
			{
				int _admobInterstitial = 40;
				int _heyzapInterstitial = 30;
				int _chartboostInterstitial = 30;
				int _admobRewarded = 25;
				int _chartboostRewarded = 25;
				int _heyzapRewarded = 25;
				int _unityAdsRewarded = 25;
				bool interstitialsParsed = false;
				bool rewardedParsed = false;
				bool flagsParsed = false;
				string txt = www.text;
				if (!string.IsNullOrEmpty(txt))
				{
					txt = txt.Trim();
					// The expected text is three groups split by ':' with ';' between values. For
					// example, 40;30;30:25;25;25;25:1;0;0;1 gives interstitials 40/30/30 and 25
					// for each rewarded value, turns free cash on, rate-us off, incentivized
					// posting off and video-ad continue on. Empty entries are dropped, so
					// 40;;30;30 still reads as three interstitial values, and a leading ':' shifts
					// no group.
					string[] categories = txt.Split(new string[] { ":" }, StringSplitOptions.RemoveEmptyEntries);
					if (categories.Length > 0)
					{
						string[] values = categories[0].Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
						if (values.Length > 0)
						{
							int value = 60;
							if (int.TryParse(values[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
							{
								_admobInterstitial = value;
								if (values.Length > 1)
								{
									value = 20;
									if (int.TryParse(values[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
									{
										_chartboostInterstitial = value;
										if (values.Length > 2)
										{
											value = 20;
											if (int.TryParse(values[2], NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
											{
												_heyzapInterstitial = value;
												// The three locals are copied to the fields only if
												// all three parse; one bad entry leaves every
												// interstitial field at its earlier value, and the
												// same holds for the four rewarded values.
												interstitialsParsed = true;
											}
										}
									}
								}
							}
						}
						if (categories.Length > 1)
						{
							values = categories[1].Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
							if (values.Length > 0)
							{
								int value = 25;
								if (int.TryParse(values[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
								{
									_admobRewarded = value;
									if (values.Length > 1)
									{
										value = 25;
										if (int.TryParse(values[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
										{
											_chartboostRewarded = value;
											if (values.Length > 2)
											{
												value = 25;
												if (int.TryParse(values[2], NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
												{
													_heyzapRewarded = value;
													if (values.Length > 3)
													{
														value = 25;
														if (int.TryParse(values[3], NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
														{
															_unityAdsRewarded = value;
															rewardedParsed = true;
														}
													}
												}
											}
										}
									}
								}
							}
							if (categories.Length > 2)
							{
								values = categories[2].Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
								if (values.Length > 0)
								{
									int value = 0;
									// Unlike the weights, each flag is set as soon as it parses,
									// even if a later flag in the group fails. flagsParsed only
									// affects mIsRetreived.
									if (int.TryParse(values[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
									{
										if (value > 0)
										{
											this.mShowFreeCash = true;
										}
										else
										{
											this.mShowFreeCash = false;
										}
										if (values.Length > 1)
										{
											value = 0;
											if (int.TryParse(values[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
											{
												if (value > 0)
												{
													this.mShowRateUsInFreeCash = true;
												}
												else
												{
													this.mShowRateUsInFreeCash = false;
												}
												if (values.Length > 2)
												{
													value = 0;
													if (int.TryParse(values[2], NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
													{
														if (value > 0)
														{
															this.mIncentivizePosting = true;
														}
														else
														{
															this.mIncentivizePosting = false;
														}
														if (values.Length > 3)
														{
															value = 0;
															if (int.TryParse(values[3], NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
															{
																if (value > 0)
																{
																	this.mCanContinueWithVideoAd = true;
																}
																else
																{
																	this.mCanContinueWithVideoAd = false;
																}
																flagsParsed = true;
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
				if (interstitialsParsed)
				{
					this.mAdmobInterstitial = _admobInterstitial;
					this.mChartboostInterstitial = _chartboostInterstitial;
					this.mHeyzapInterstitial = _heyzapInterstitial;
				}
				if (rewardedParsed)
				{
					this.mAdmobRewarded = _admobRewarded;
					this.mChartboostRewarded = _chartboostRewarded;
					this.mHeyzapRewarded = _heyzapRewarded;
					this.mUnityAdsRewarded = _unityAdsRewarded;
				}
				// mIsRetreived needs all three groups; a partial reply keeps whichever groups were
				// committed and whichever flags were set, but still reports false.
				if (interstitialsParsed && rewardedParsed && flagsParsed)
				{
					this.mIsRetreived = true;
				}
				mIsFinished = true;
				if (this.mOnReady != null)
				{
					this.mOnReady(this.mIsRetreived);
					this.mOnReady = null;
				}
			}
			else
			{
				// A request error or an empty body counts as finished but not retrieved, so
				// callers get false and the defaults from Retreive remain.
				this.mIsRetreived = false;
				this.mIsFinished = true;
				if (this.mOnReady != null)
				{
					this.mOnReady(this.mIsRetreived);
					this.mOnReady = null;
				}
			}
		}
	}
}
