/*
 * Holds the game's UI strings in two languages, keyed by language index, and serves them through
 * one getter per phrase. Callers get the shared object from DRAVATROSingletone.Instance, must call
 * Init once to fill the tables, and may call SetLanguage to choose which key every getter reads.
 * Template getters put a caller value into a stored phrase, and the tip and quit getters pick one
 * message at random from a list. Every getter looks up the stored language index directly, so
 * calling one before Init, or after setting an index with no entry, throws.
 */
using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// The base class's new() constraint is what lets Instance build this class lazily, so it has to
/// keep a public parameterless constructor.
/// </summary>
public class DRAVATROLocalisation : DRAVATROSingletone<DRAVATROLocalisation>
{
	bool mInitiated;
	/// <summary>
	/// Starts at 0, so without a SetLanguage call the getters return the key-0 strings; Init only
	/// adds keys 0 and 1.
	/// </summary>
	int mLanguage;
	Dictionary<int, string> mLaps;
	Dictionary<int, string> mReverse;
	Dictionary<int, string> mForward;
	Dictionary<int, string> mDrift;
	
	Dictionary<int, string> mDriftCapital;
	Dictionary<int, string> mDriftAsLongAsYouCan;
	Dictionary<int, string> mGO;
	Dictionary<int, string> mSec;
	Dictionary<int, string> mDriveXLapss;
	Dictionary<int, string> mInXSeconds;
	Dictionary<int, string> mDoXDrift;
	Dictionary<int, string> mEarnXMoney;
	
	Dictionary<int, string> mSignIn;
	Dictionary<int, string> mSignOut;
	
	Dictionary<int, string> mLogIn;
	Dictionary<int, string> mLogOut;
	
	Dictionary<int, string> mRateUSYes;
	Dictionary<int, string> mRateUSLater;
	Dictionary<int, string> mRateUSNo;
	Dictionary<int, string> mRateUSText;
	Dictionary<int, string> mFirstUpWins;
	Dictionary<int, string> mDoYouWantToPlayAnotherFreeGame;
	Dictionary<int, string> mCompleted;
	/// <summary>
	/// Each list element is one message, with its own dictionary mapping language index to text, so
	/// the list index picks the message and the dictionary key picks the language.
	/// </summary>
	List<Dictionary<int, string>> mLoadingMessageList;
	List<Dictionary<int, string>> mQuitMessageList;
	
	
	/// <summary>
	/// Builds nothing; every table stays null until Init runs.
	/// </summary>
	public DRAVATROLocalisation ()
	{
	}
	
	public void Init ()
	{
		// Repeated calls return here, so the table contents are not rebuilt.
		if (mInitiated) {
			return;
		}

		mLaps = new Dictionary<int, string> ();
		mReverse = new Dictionary<int, string> ();
		mForward = new Dictionary<int, string> ();
		mDrift = new Dictionary<int, string> ();
		mDriftCapital = new Dictionary<int, string> ();
		mDriftAsLongAsYouCan = new Dictionary<int, string> ();
		mGO = new Dictionary<int, string> ();
		mSec = new Dictionary<int, string> ();
		mDriveXLapss = new Dictionary<int, string> ();
		mInXSeconds = new Dictionary<int, string> ();
		mDoXDrift = new Dictionary<int, string> ();
		mEarnXMoney = new Dictionary<int, string> ();
		mSignIn = new Dictionary<int, string> ();
		mSignOut = new Dictionary<int, string> ();
		mLogIn = new Dictionary<int, string> ();
		mLogOut = new Dictionary<int, string> ();
		mRateUSYes = new Dictionary<int, string> ();
		mRateUSLater = new Dictionary<int, string> ();
		mRateUSNo = new Dictionary<int, string> ();
		mRateUSText = new Dictionary<int, string> ();
		mFirstUpWins = new Dictionary<int, string> ();
		mDoYouWantToPlayAnotherFreeGame = new Dictionary<int, string> ();
		mCompleted = new Dictionary<int, string> ();
		mLoadingMessageList = new List<Dictionary<int, string>> ();
		mQuitMessageList = new List<Dictionary<int, string>> ();

		//laps
		mLaps.Add (0, "LAPS");
		mLaps.Add (1, "TUR");

		//Reverse
		mReverse.Add (0, "REVERSE");
		mReverse.Add (1, "GERI YON");

		//Forward
		mForward.Add (0, "FORWARD");
		mForward.Add (1, "ILERI YON");

		//drift
		mDriftCapital.Add (0, "DRIFT");
		mDriftCapital.Add (1, "YANLAMA");

		mDrift.Add (0, "Drift");
		mDrift.Add (1, "Yanlama");

		//drift For As Long As You Can
		mDriftAsLongAsYouCan.Add (0, "Drift as long as you can !!!");
		mDriftAsLongAsYouCan.Add (1, "Gidebildigin surece kaydir !!!");

		//go
		mGO.Add (0, "GO !!!");
		mGO.Add (1, "BASLA !!!");

		//sec
		mSec.Add (0, "sec.");
		mSec.Add (1, "sn.");

		//Drive X Laps
		mDriveXLapss.Add (0, "DRIVE * LAPS");
		// The two languages put the number in different places, so each template marks the slot
		// with "*" for the template getters to fill.
		mDriveXLapss.Add (1, "* TUR SUR");

		//In X Seconds
		mInXSeconds.Add (0, "IN * TIME");
		mInXSeconds.Add (1, "* SUREN VAR");

		//Do X Drift
		mDoXDrift.Add (0, "DO * DRIFT");
		mDoXDrift.Add (1, "* KAYDIR");

		//Eearn X Money
		mEarnXMoney.Add (0, "EARN * CASH!!!");
		mEarnXMoney.Add (1, "EARN * CASH!!!");

		//sign in/out
		mSignIn.Add (0, "Sign in");
		mSignIn.Add (1, "Baglan");
		mSignOut.Add (0, "Sign out");
		mSignOut.Add (1, "Cikis");

		//log in/out
		mLogIn.Add (0, "Log in");
		mLogIn.Add (1, "Baglan");
		mLogOut.Add (0, "Log out");
		mLogOut.Add (1, "Cikis");
			
		//Rate US
		mRateUSYes.Add (0, "Rate US");
		mRateUSYes.Add (1, "Oy Verin");
		mRateUSLater.Add (0, "Later");
		mRateUSLater.Add (1, "Hatirlat"); 
		mRateUSNo.Add (0, "No, Thanks");
		mRateUSNo.Add (1, "Hayir, Tesekkurler");
		mRateUSText.Add (0, "Like this game? Please rate to support future updates!");
		mRateUSText.Add (1, "Oyunumuza oy verir misiniz?");
		mFirstUpWins.Add (0, "First Up Wins!!!"); 
		mFirstUpWins.Add (1, "Once Varan kazanir");
		mCompleted.Add (0, "Completed");
		mCompleted.Add (1, "Tamamlandi");
		mDoYouWantToPlayAnotherFreeGame.Add (0, "Do you want to play another free game or app?");
		mDoYouWantToPlayAnotherFreeGame.Add (1, "12");

		//race loading messages
		mLoadingMessageList = new List<Dictionary<int, string>> ();
		mLoadingMessageList.Add (new Dictionary<int, string> ());
		mLoadingMessageList.Add (new Dictionary<int, string> ());
		mLoadingMessageList.Add (new Dictionary<int, string> ());
		mLoadingMessageList.Add (new Dictionary<int, string> ());
		mLoadingMessageList.Add (new Dictionary<int, string> ());
			
		// These five tips are reused by position in GetGarageHelp, so changing their order or
		// count changes the garage help text.
		mLoadingMessageList [0].Add (0, "A stiff suspension enhence gripping on hard surfaces like asphalt, whereas a stiff suspension causes to jump vehicle in bumpy surfaces which results worse grip.");
		mLoadingMessageList [0].Add (1, "Yumusak Suspansiyyon falan filan");

		mLoadingMessageList [1].Add (0, "With a soft suspesion or soft anti roll bars, vehicle tends to unstable and unbalanced. So if you want a drifty vehicle, you should soften them.");
		mLoadingMessageList [1].Add (1, "hohohohoho");

		mLoadingMessageList [2].Add (0, "Increasing vehicle height provides more suspension distance on bumpy surfaces, which causes better absorption of jump effects. Wheras increasing vehicle height has a roll over risk on speedy hard turns");
		mLoadingMessageList [2].Add (1, "hohohohoho");

		mLoadingMessageList [3].Add (0, "Anti roll bars resists roll over forces. You can stiffen anti roll bars if your car tends to roll over. But with stiff anti roll bars, vehicle tends to understeer. You can not drift well with stiff anti roll bars.");
		mLoadingMessageList [3].Add (1, "hohohohoho");

		mLoadingMessageList [4].Add (0, "Short gear ratios results good acceleration but limits top speed. If you reach maximum revs in top gear, you can increase gear ratio to increase top speed.");
		mLoadingMessageList [4].Add (1, "hohohohoho");
		
		//quit messages
		mQuitMessageList = new List<Dictionary<int, string>> ();
		// The count of entries added here is the range GetQuitMessage draws from.
		mQuitMessageList.Add (new Dictionary<int, string> ());
		mQuitMessageList.Add (new Dictionary<int, string> ());
		mQuitMessageList.Add (new Dictionary<int, string> ());
		mQuitMessageList.Add (new Dictionary<int, string> ());
		mQuitMessageList.Add (new Dictionary<int, string> ());
		mQuitMessageList.Add (new Dictionary<int, string> ());
		mQuitMessageList.Add (new Dictionary<int, string> ());
		mQuitMessageList.Add (new Dictionary<int, string> ());
			
		mQuitMessageList [0].Add (0, "Leaving? You must be kidding.");
		mQuitMessageList [0].Add (1, "hohohohoho");

		mQuitMessageList [1].Add (0, "For boring works and studies get outta here");
		mQuitMessageList [1].Add (1, "hohohohoho");

		mQuitMessageList [2].Add (0, "Please don't leave...");
		mQuitMessageList [2].Add (1, "hohohohoho");

		mQuitMessageList [3].Add (0, "Go ahead. I don't care!");
		mQuitMessageList [3].Add (1, "hohohohoho");

		mQuitMessageList [4].Add (0, "You want to quit. Ok I understand. Drive safely in traffic and be careful to the motorcycles");
		mQuitMessageList [4].Add (1, "hohohohoho");

		mQuitMessageList [5].Add (0, "Exit to Android ?");
		mQuitMessageList [5].Add (1, "hohohohoho");
			
		mQuitMessageList [6].Add (0, "Support developer. For better updates, tell friends about this game");
		mQuitMessageList [6].Add (1, "hohohohoho");

		mQuitMessageList [7].Add (0, "Support developer. For better updates, tell friends about this game");
		mQuitMessageList [7].Add (1, "hohohohoho");	
			
		// Set only after every table is filled.
		mInitiated = true;
	}	
	
	public void SetLanguage (int language)
	{
		// The value is not checked, and only 0 and 1 have entries, so any other index makes every
		// later getter throw KeyNotFoundException.
		mLanguage = language;
	}

	public string Laps ()
	{
		// The getters below share one pattern: an index lookup on the current language, which
		// throws NullReferenceException if Init has not run.
		return mLaps [mLanguage];
	}

	public string Forward ()
	{
		return mForward [mLanguage];
	}

	public string Reverse ()
	{
		return mReverse [mLanguage];
	}

	public string Drift (bool capital = true)
	{
		// The default of true returns the all-caps form, for example "DRIFT" rather than "Drift"
		// with language 0.
		if (capital) {
			return mDriftCapital [mLanguage];
		} else {
			return mDrift [mLanguage];
		}
	}

	public string DiftAsLongAsYouCan ()
	{
		return mDriftAsLongAsYouCan [mLanguage];
	}
	
	public string GO ()
	{
		return mGO [mLanguage];
	}

	public string Sec ()
	{
		return mSec [mLanguage];
	}		

	// messages
	public string DriveXLaps (string x)
	{
		// Replace swaps every "*" for x, for example x = "3" gives "DRIVE 3 LAPS" with language 0
		// and "3 TUR SUR" with language 1.
		string message = mDriveXLapss [mLanguage].Replace ("*", x);
		return message;
	}
	
	public string InXSeconds (string x)
	{
		string message = mInXSeconds [mLanguage].Replace ("*", x);
		return message;
	}
	
	public string DoXDrift (string x)
	{
		string message = mDoXDrift [mLanguage].Replace ("*", x);
		return message;
	}
	
	public string FirstUpWins ()
	{
		return mFirstUpWins [mLanguage];
	}
	
	public string Completed ()
	{
		return mCompleted [mLanguage];
	}
	
	public string DoYouWantToPlayAnotherFreeGame ()
	{
		return mDoYouWantToPlayAnotherFreeGame [mLanguage];
	}
	
	public string EarnXMoney (string x)
	{
		// Both language entries hold the same template, so the result here does not change with
		// the language.
		string message = mEarnXMoney [mLanguage].Replace ("*", x);
		return message;
	}
	
	public string SignIn ()
	{
		return mSignIn [mLanguage];
	}
	
	public string SignOut ()
	{
		return mSignOut [mLanguage];
	}
	
	public string LogIn ()
	{
		return mLogIn [mLanguage];
	}
	
	public string LogOut ()
	{
		return mLogOut [mLanguage];
	}

	public string RateUSYes ()
	{
		return mRateUSYes [mLanguage];
	}
	
	public string RateUSLater ()
	{
		return mRateUSLater [mLanguage];
	}
	
	public string RateUSNo ()
	{
		return mRateUSNo [mLanguage];
	}
	
	public string RateUSText ()
	{
		return mRateUSText [mLanguage];
	}

	public string GetRaceTip ()
	{
		// The integer overload of Random.Range excludes its upper bound, so with five tips the
		// index is 0 to 4.
		int rand = Random.Range (0, mLoadingMessageList.Count);
		return mLoadingMessageList [rand] [mLanguage];
	}

	public string GetQuitMessage ()
	{
		int rand = Random.Range (0, mQuitMessageList.Count);
		// With eight entries the index is 0 to 7; entries 6 and 7 hold the same text, so that
		// message is returned about one time in four.
		return mQuitMessageList [rand] [mLanguage];
	}

	public string GetGarageHelp ()
	{
		// Joins the first five tips in order, each starting with a tab and separated by blank
		// lines; it needs at least five tips in the list.
		return "\t" + mLoadingMessageList [0] [mLanguage]
			+ "\n\n\t" + mLoadingMessageList [1] [mLanguage]
				+ "\n\n\t" + mLoadingMessageList [2] [mLanguage]
				+ "\n\n\t" + mLoadingMessageList [3] [mLanguage]
				+ "\n\n\t" + mLoadingMessageList [4] [mLanguage];
	}
}
