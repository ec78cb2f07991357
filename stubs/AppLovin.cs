// Stand-in for AppLovin, the ad network: it keeps its settings and logs each interstitial it shows.
using UnityEngine;

public static class AppLovin
{
	public static string SdkKey { get; private set; }

	public static string AdListener { get; private set; }

	public static void SetSdkKey (string key)
	{
		SdkKey = key;
	}

	public static void InitializeSdk ()
	{
	}

	public static void SetUnityAdListener (string gameObjectName)
	{
		AdListener = gameObjectName;
	}

	public static void ShowInterstitial ()
	{
		Debug.Log ("AppLovin: interstitial shown");
	}
}
