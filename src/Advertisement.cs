using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

/// <summary>
/// Inheriting from MonoBehaviour to enable the use of coroutines
/// </summary>
public class Advertisement : MonoBehaviour 
{
	/// <summary>
	/// Mapping of advertisement frameworks to their ad network specific identifiers.
	/// </summary>
	private static Dictionary<UnityAdPlugin.AdFramework, string[]> identifiers;
	
	/// <summary>
	/// Count of application starts.
	/// </summary>
	private int appStartCount;
	
	/// <summary>
	/// Whether an ad has been initiated on after application starts count has been reached.
	/// </summary>
	private bool displayedOnAppCount;
	
	/// <summary>
	/// Count of finished levels.
	/// </summary>
	private int levelsPlayedCount;
	
	/// <summary>
	/// How often the app has to be started before an ad is shown.
	/// </summary>
	public int showAdOnStartCount = 4;
	
	/// <summary>
	/// How often levels have to be played before an ad is shown.
	/// </summary>
	public int showAdOnLevelsPlayed = 20;
	
	static Advertisement()
	{
		// Keys of this table decide which frameworks initAdFrameworks starts; a framework missing
		// here is never initialized by this class.
		identifiers = new Dictionary<UnityAdPlugin.AdFramework, string[]>();
		// Each array is passed as-is to UnityAdPlugin.InitAdFramework, so its order and length
		// must match what that framework expects.
		identifiers[UnityAdPlugin.AdFramework.Chartboost] = new string[] { "CHARTBOOST_APP_ID", "CHARTBOOST_APP_SIGNATURE" };
		identifiers[UnityAdPlugin.AdFramework.Jumptap] = new string[] { "JUMPTAP_PUBLISHER_ID" };
		identifiers[UnityAdPlugin.AdFramework.Flurry] = new string[] { "FLURRY_API_KEY" };
		identifiers[UnityAdPlugin.AdFramework.TabJoy] = new string[] { "TAPJOY_APP_ID", "TAPJOY_SECRET_KEY" };	
		identifiers[UnityAdPlugin.AdFramework.RevMob] = new string[] { "REVMOB_APP_ID" };
	}

	/// <summary>
	/// Gets a value indicating whether this instance is initialization completed.
	/// </summary>
	/// <value>
	/// <c>true</c> if this instance is initialization completed; otherwise, <c>false</c>.
	/// </value>
	public bool IsInitializationComplete
	{
		get;
		private set;
	}
	
	/// <summary>
	/// Sets up callback method and initializes registered ad frameworks.
	/// </summary>
	void Start () 
	{
		// The callback is registered before any framework is initialized so that no init result
		// arrives before a receiver exists.
		UnityAdPlugin.RegisterCallback(gameObject.name, "AdFrameworkInitializedCallback");
		StartCoroutine(initAdFrameworks());
		
		// Requires a GameController on the same GameObject; without one the cast yields null and
		// the subscription below throws.
		GameController controller = (GameController)GetComponent(typeof(GameController));
		controller.OnLevelEnd += OnLevelEnd;
	
		if (PlayerPrefs.HasKey("app_start_count"))
		{
			appStartCount = PlayerPrefs.GetInt("app_start_count");
		}
		else
		{
			appStartCount = 0;
		}
		
		if(PlayerPrefs.HasKey("levels_played_count"))
		{
			levelsPlayedCount = PlayerPrefs.GetInt("levels_played_count");
		}
		else
		{
			levelsPlayedCount = 0;
		}
		
		// Counting happens once per Start, so the saved count grows by one per app start,
		// beginning at 1 on a fresh install.
		UpdateAppStarts();
	}

	/// <summary>
	/// Updates the app starts count and saves it.
	/// </summary>
	void UpdateAppStarts()
	{
		appStartCount++;
		PlayerPrefs.SetInt("app_start_count", appStartCount);
	}
	
	/// <summary>
	/// Updates the levels played count and saves it.
	/// </summary>
	void UpdateLevelsPlayed()
	{
		levelsPlayedCount++;
		PlayerPrefs.SetInt("levels_played_count", levelsPlayedCount);
	}
	
	/// <summary>
	/// Raises the level end event.
	/// </summary>
	/// <param name="levelId">The identifier of the finished level.</param>
	/// <param name="goalReached">Whether the level was finished successfully.</param>
	/// <param name="wasFinalLevel">Whether the level was the final level of the game.</param>
	public void OnLevelEnd(int levelId, bool goalReached, bool wasFinalLevel)
	{
		// A won final level never counts toward the level total and never triggers an ad, so the
		// outro is not interrupted.
		if(goalReached && wasFinalLevel)
		{
			return;
		}
		
		UpdateLevelsPlayed();
		// With the default of 20 an ad shows at levels 20, 40, 60 and so on; a
		// showAdOnLevelsPlayed of zero would throw on the modulo.
		if(levelsPlayedCount % showAdOnLevelsPlayed == 0)
		{
			ShowAd();
		}
		else if(!displayedOnAppCount && appStartCount % showAdOnStartCount == 0)
		{
			ShowAd();
			displayedOnAppCount = true;
		}
	}
	
	/// <summary>
	/// Iterates over registered ad frameworks and initializes them.
	/// </summary>
	IEnumerator initAdFrameworks()
	{
		foreach (UnityAdPlugin.AdFramework framework in identifiers.Keys)
		{
			initAdFramework(framework);
			// Only one framework is initialized per frame, spreading the native setup calls across
			// frames.
			yield return new WaitForEndOfFrame();
		}
		
		// Set after the last framework call, not when their callbacks arrive, so it does not mean
		// the frameworks reported success.
		IsInitializationComplete = true;
	}
	
	/// <summary>
	/// Shows chartboost and revmob ads.
	/// </summary>
	static void ShowAd()
	{
		UnityAdPlugin.ShowAd(UnityAdPlugin.AdFramework.Chartboost);
		UnityAdPlugin.ShowAd(UnityAdPlugin.AdFramework.RevMob);
	}

	/// <summary>
	/// Initializes a supported advertisement framework.
	/// </summary>
	/// <param name='framework'>
	/// The advertisement framework to initialize.
	/// </param>
	void initAdFramework(UnityAdPlugin.AdFramework framework)
	{
		string[] identifiers = getIdentifiersForAdFramework(framework);
		if (identifiers != null)
		{
			string dontInitAgainKey = "AdFramework_" + framework+ "_dontInitAgain";
			// A framework that once answered SuccessDontRepeat is skipped on every later start,
			// using the flag stored by AdFrameworkInitializedCallback.
			if (!PlayerPrefs.HasKey(dontInitAgainKey) || PlayerPrefs.GetInt(dontInitAgainKey) != 1) 
			{
				UnityAdPlugin.InitAdFramework(framework, identifiers);
			}
		}
		else
		{
			Debug.LogError("Keine Identifier für AdFramework " + framework + " hinterlegt!");
		}
	}
	
	/// <summary>
	/// Ad framework initialized callback.
	/// </summary>
	/// <param name='message'>
	/// Message.
	/// </param>
	void AdFrameworkInitializedCallback(string message)
	{
		// Messages are expected as "frameworkNumber=resultNumber"; a message without '=' is
		// ignored, but a non-numeric part throws in Convert.ToInt32.
		string[] messageParts = message.Split(new char[]{'='});
		if (messageParts.Length > 1)
		{
			UnityAdPlugin.AdFramework framework = (UnityAdPlugin.AdFramework) Convert.ToInt32(messageParts[0]);
			UnityAdPlugin.Result result = (UnityAdPlugin.Result) Convert.ToInt32(messageParts[1]);
			
			if (result == UnityAdPlugin.Result.SuccessDontRepeat)
			{
				// Must build the same key string as initAdFramework, or the skip check there never
				// sees this flag.
				string dontInitAgainKey = "AdFramework_" + framework+ "_dontInitAgain";
				PlayerPrefs.SetInt(dontInitAgainKey, 1);
			}
		}
	}
	
	/// <summary>
	/// Gets the identifiers for ad framework.
	/// </summary>
	/// <returns>
	/// The identifiers for ad framework.
	/// </returns>
	/// <param name='adFramework'>
	/// The ad framework to request identifiers for.
	/// </param>
	string[] getIdentifiersForAdFramework(UnityAdPlugin.AdFramework adFramework)
	{
		if (identifiers.ContainsKey(adFramework))
		{
			return identifiers[adFramework];			
		}
		else
		{
			return null;
		}
	}
}
