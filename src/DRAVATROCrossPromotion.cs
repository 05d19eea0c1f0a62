/*
 * Supplies the content of an in-house promotion for another game: title, name, explanation, store
 * URL, package name, image and show settings. LoadInterstitialAd downloads a remote text file,
 * whose address Awake reads from GameLoader, and parses it into an AdData. It then fetches the
 * image through URLLoader's cache and copies the parsed fields over the inspector defaults. A
 * timeout started alongside the download races the coroutine, and mAdFileParseFinished decides
 * which one reports. The content getters return empty values until mAdIsReady is set, and
 * DRAVATROCrossPromotionUI checks that flag before drawing its panel.
 */
using System.Collections;
using System;
using UnityEngine;

public class DRAVATROCrossPromotion : DRAVATROSingleManager<DRAVATROCrossPromotion>
{
    /// <summary>
    /// These public fields act as defaults when the remote file cannot be fully parsed; a
    /// successful load overwrites them.
    /// </summary>
    public string mGameURL = "https://play.google.com/store/apps/details?id=com.selnelor.RacingLimits"; 
    public string mGameName = "RACING LIMITS";
    public string mTitle = "FROM THE CREATORS OF RALLY RACER DIRT";
    public string mExplanation = "RACING LIMITS is a multiplayer racing game of overtaking and racing in usual traffic.";
    public string mPackageName = "com.selnelor.RacingLimits";

    public Texture2D mTexture;

    private string mAdFileLink = string.Empty; 
    private string mCheckConnectionLink = string.Empty;

    private bool mAdIsReady;
    private bool mAdFileParseFinished;
    /// <summary>
    /// Set by the first LoadInterstitialAd that starts a download and never cleared, so each object
    /// makes at most one download.
    /// </summary>
    private bool mDownloadOnce;

    /// <summary>
    /// Overwritten from the remote file only when all eight fields parse.
    /// </summary>
    public int mShowPercentage = 50;
    public int mShowCountRemaining = 1;

    private static DRAVATROCrossPromotion mInstance = null;

    #region Methods

    public void LoadInterstitialAd(Action<bool> onLoad)
    {
        if (IsInterstialAdReady())
        {
            if (onLoad != null) { onLoad(true); }
            return;
        }

        // Calls made while the first download is still running, or after it ended without
        // readiness, return without ever calling onLoad.
        if (mDownloadOnce)
        {
            return;
        }

        mDownloadOnce = true;

        ParseAdFile((AdData adData) =>
        {
            // IsParsed is true only when all eight fields were read and both numbers parsed; a
            // partial file is treated like a failed one.
            if (adData.IsParsed)
            {
                // The cache file name is the last path segment of the image URL; for example, a
                // texture URL ending in /promo.png is cached as promo.png.
                string fileName = System.IO.Path.GetFileName(adData.mTextureURL);

                DRAVATROSingleManager<URLLoader>.Instance.LoadTextureCached(adData.mTextureURL, fileName, (Texture2D texture) =>
                {
                    // Fields are copied only once the image is in hand. If the image fails, onLoad
                    // hears false, mAdIsReady stays false, and mDownloadOnce prevents another
                    // attempt.
                    if (texture != null)
                    {
                        mTexture = texture;

                        mTitle = adData.mTitle;
                        mGameName = adData.mGameName;
                        mExplanation = adData.mExplanation;
                        mGameURL = adData.mGameURL;
                        mPackageName = adData.mAppPackageName;

                        mShowPercentage = adData.mShowPercentage;
                        mShowCountRemaining = adData.mShowCountRemaining;

                        mAdIsReady = true;

                        if (onLoad != null) { onLoad(true); }
                    }
                    else if (onLoad != null) { onLoad(false); }

                }, false);
            }
            else
            {
                // On a timeout, a network error or a partial file, the promotion is still marked
                // ready with the current field values, so onLoad hears true.
                mAdIsReady = true;
                if (onLoad != null) { onLoad(true); }
            }

        }, 10f);

    }

    public bool IsInterstialAdReady()
    {
        return mAdIsReady;
    }

    public string GetPackageName()
    {
        if (!IsInterstialAdReady()) { return string.Empty; }
        return mPackageName;
    }

    public string GetGameURL()
    {
        if (!IsInterstialAdReady()) { return string.Empty; }
        return mGameURL;
    }

    public string GetTitle()
    {
        if (!IsInterstialAdReady()) { return string.Empty; }
        return mTitle;
    }

    public string GetGameName()
    {
        if (!IsInterstialAdReady()) { return string.Empty; }
        return mGameName;
    }

    public string GetExplanation()
    {
        if (!IsInterstialAdReady()) { return string.Empty; }
        return mExplanation;
    }

    public int GetShowPercentage()
    {
        return mShowPercentage;
    }

    /// <summary>
    /// Negative values are ignored, so this setter never lowers the count below zero.
    /// </summary>
    public int ShowCountRemaining
    {
        set
        {
            if (value >= 0)
            {
                mShowCountRemaining = value;
            }
        }
        get
        {
            return mShowCountRemaining;
        }
    }

    public Texture2D GetTexture()
    {
        if (!IsInterstialAdReady()) { return null; }
        return mTexture;
    }

    #endregion

    #region Instance

    public bool IsAppInstalled { get; set; }
    #endregion

    #region Unity

    protected void Awake()
    {
        DontDestroyOnLoad(gameObject);
        // The file link is read here, so GameLoader's instance must be reachable when this object
        // awakes, before any load starts.
        mAdFileLink = DRAVATROSingleManager<GameLoader>.Instance.mDRAVATROCrosspromotionLink;
    }

    protected void Start()
    {
    }
     
    #endregion

    #region Private

    private class AdData
    {
        public bool IsParsed;
        public string mGameURL;
        public string mTextureURL;
        public string mTitle;
        public string mGameName;
        public string mExplanation;
        public string mAppPackageName;

        public int mShowPercentage;
        public int mShowCountRemaining;

        /// <summary>
        /// These defaults never reach the manager: LoadInterstitialAd ignores any AdData whose
        /// IsParsed is false.
        /// </summary>
        public AdData()
        {
            IsParsed = false;
            mGameURL = string.Empty;
            mTextureURL = string.Empty;
            mTitle = string.Empty;
            mGameName = string.Empty;
            mExplanation = string.Empty;
            mAppPackageName = string.Empty;
            mShowPercentage = 100;
            mShowCountRemaining = 4;
        }
    }

    /// <summary>
    /// Whichever comes first wins, the coroutine or the timeout. A download that finishes after the
    /// timeout is dropped.
    /// </summary>
    private void ParseAdFile(Action<AdData> onDone, float timeOut = 10)
    {
        // Reset before both racers start; whichever sets it first calls onDone, and the other then
        // does nothing.
        mAdFileParseFinished = false;
        StartCoroutine(ParseAdFileCoroutine(onDone));

        new DelayedInvoke(this, timeOut, () =>
        {
            if (!mAdFileParseFinished && onDone != null)
            {
                mAdFileParseFinished = true;
                onDone(new AdData());
            }
        });
    }


    private IEnumerator ParseAdFileCoroutine(Action<AdData> done)
    {
        WWW www = new WWW(mAdFileLink);
        AdData addata = new AdData(); 

        yield return StartCoroutine(new WWWRequest(www));

        // The timeout has already reported, so this late result is discarded.
        if (mAdFileParseFinished) { yield break; }

        // If the request is not done here, neither branch runs and only the timeout will call
        // done.
        if (www.isDone)
        {
            if (string.IsNullOrEmpty(www.error) && www.bytesDownloaded > 0)
            { 
                bool allFieldsParsed = false;

                string text = www.text;

                if (!(string.IsNullOrEmpty(text)))
                { 
                    // Line breaks are removed rather than used as separators, so text spread over
                    // several lines joins into one field; only semicolons divide fields.
                    text = text.Replace(Environment.NewLine, string.Empty);
                    text = text.Replace("\n", string.Empty);
                    text = text.Trim();
                    // Example: "u;t;Title;Name;Text;pkg;50;2" gives eight fields, a show
                    // percentage of 50, a show count of 2 and IsParsed true. Empty entries are
                    // dropped, so "a;;b" yields two fields and later fields shift left.
                    string[] lines = text.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);

                    if (lines.Length > 0)
                    {
                        addata.mGameURL = lines[0];

                        if (lines.Length > 1)
                        {
                            addata.mTextureURL = lines[1];

                            if (lines.Length > 2)
                            {
                                addata.mTitle = lines[2]; 
                                
                                if (lines.Length > 3)
                                {                             
                                    addata.mGameName = lines[3];
                                    
                                    if (lines.Length > 4)
                                    {
                                        addata.mExplanation = lines[4];

                                        if (lines.Length > 5)
                                        {
                                            addata.mAppPackageName = lines[5];

                                            if (lines.Length > 6)
                                            {
                                                int r = 100;

                                                // Invariant culture keeps number parsing independent
                                                // of the device locale. A non-numeric value stops
                                                // parsing here and leaves IsParsed false.
                                                if (int.TryParse(lines[6], System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out r))
                                                {
                                                    addata.mShowPercentage = r;

                                                    if (lines.Length > 7)
                                                    {
                                                        r = 3;
                                                        if (int.TryParse(lines[7], System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out r))
                                                        {
                                                            addata.mShowCountRemaining = r;
                                                            allFieldsParsed = true;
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

                // Set before calling done, so a timeout that fires after this point does nothing.
                mAdFileParseFinished = true;

                if (allFieldsParsed)
                {
                    addata.IsParsed = true; 
                }

                if (done != null)
                {
                    done(addata);
                }
            }
            else
            {
                mAdFileParseFinished = true;
                addata.IsParsed = false;

                if (done != null)
                {
                    done(addata);
                }
            }
        }
    }
    #endregion
}
