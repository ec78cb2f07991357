using UnityEngine;

/// <summary>
/// Game state shared by the scenes. Currency, the car stats, unlocks, remove-ads and the multiplier are
/// kept in PlayerPrefs; mode, Steeringmode and isFBLogIn last while the game runs.
/// </summary>
public class Shared
{
	static Shared instance;
	static readonly string[] velocityDefaults = { "0.5", "0.55", "0.6", "0.65", "0.7", "0.75", "0.8" };
	static readonly string[] handlingDefaults = { "0.05", "0.055", "0.06", "0.065", "0.07", "0.075", "0.08" };
	static readonly string[] brakingDefaults = { "0.01", "0.011", "0.012", "0.013", "0.014", "0.015", "0.016" };
	// 1 one-way traffic, 2 two-way traffic, 3 timed; the menu sets it.
	public int mode = 1;
	// 1 tilt, 2 analog stick.
	public int Steeringmode = 1;
	public bool isFBLogIn;
	public float currency = PlayerPrefs.GetFloat ("Currency", 0);
	public string[] carVelocity;
	public string[] carHandling;
	public string[] carBraking;

	public static Shared Instance {
		get {
			if (instance == null)
				instance = new Shared ();
			return instance;
		}
	}

	// Read at each access, so a scene reload sees what ChangeEnv saved.
	public string env {
		get { return PlayerPrefs.GetString ("SelectedEnv", "01"); }
	}

	public void SaveScore ()
	{
		PlayerPrefs.SetFloat ("Currency", currency);
	}

	public void LoadCarVelocity ()
	{
		carVelocity = LoadStats ("CarVelocity", velocityDefaults);
	}

	public void LoadCarHandling ()
	{
		carHandling = LoadStats ("CarHandling", handlingDefaults);
	}

	public void LoadCarBraking ()
	{
		carBraking = LoadStats ("CarBraking", brakingDefaults);
	}

	// One entry a car, saved as "CarVelocity01".."CarVelocity07" and so on.
	string[] LoadStats (string key, string[] defaults)
	{
		string[] stats = new string[defaults.Length];
		for (int i = 0; i < stats.Length; i++)
			stats [i] = PlayerPrefs.GetString (key + "0" + (i + 1), defaults [i]);
		return stats;
	}

	public void unlockAll ()
	{
		for (int i = 1; i <= 7; i++)
			PlayerPrefs.SetInt ("UnlockCar0" + i, 1);
	}

	public void unlockDone (int done)
	{
		PlayerPrefs.SetInt ("UnlockDone", done);
	}

	public void removeAdsDone (int done)
	{
		PlayerPrefs.SetInt ("RemoveAds", done);
	}

	public int isRemoveAdsDone ()
	{
		return PlayerPrefs.GetInt ("RemoveAds", 0);
	}

	public void setMultiplier (bool on)
	{
		PlayerPrefs.SetInt ("Multiplier", on ? 1 : 0);
	}

	public bool isMultiplier ()
	{
		return PlayerPrefs.GetInt ("Multiplier", 0) == 1;
	}
}
