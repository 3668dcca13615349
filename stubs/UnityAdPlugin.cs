// Stand-in for the ad plug-in, which wraps the native ad SDKs: no network and no ads. It prints what it is asked to
// do and answers each initialisation at once through the registered callback, with SuccessDontRepeat.
using System;
using UnityEngine;

/// <summary>
/// Initialises ad frameworks and shows their ads.
/// </summary>
public static class UnityAdPlugin
{
	/// <summary>
	/// The supported ad frameworks.
	/// </summary>
	public enum AdFramework
	{
		Chartboost,
		Jumptap,
		Flurry,
		TabJoy,
		RevMob
	}

	/// <summary>
	/// The results of an initialisation.
	/// </summary>
	public enum Result
	{
		SuccessDontRepeat
	}

	/// <summary>
	/// The name of the object receiving the callbacks.
	/// </summary>
	private static string callbackObjectName;

	/// <summary>
	/// The name of the method receiving the callbacks.
	/// </summary>
	private static string callbackMethodName;

	/// <summary>
	/// Sets the receiver of the initialisation results.
	/// </summary>
	public static void RegisterCallback(string objectName, string methodName)
	{
		callbackObjectName = objectName;
		callbackMethodName = methodName;
	}

	/// <summary>
	/// Initialises a framework and answers "framework=result" to the receiver.
	/// </summary>
	public static void InitAdFramework(AdFramework framework, string[] identifiers)
	{
		Console.WriteLine("  ad: init " + framework + " (" + string.Join(", ", identifiers) + ")");
		GameObject.Find(callbackObjectName).SendMessage(callbackMethodName, (int) framework + "=" + (int) Result.SuccessDontRepeat);
	}

	/// <summary>
	/// Shows an ad of the framework.
	/// </summary>
	public static void ShowAd(AdFramework framework)
	{
		Console.WriteLine("  ad: show " + framework);
	}
}
