/*
 * Runs one race scene, from countdown to payout. Start reads the chosen car and game mode, freezes
 * the car and turns on the AI traffic groups for that mode, then runs the StartRace countdown.
 * StartRace calls Begin, which loads the car's stats, picks the steering control and starts
 * repeating checks for overtakes and, in mode 3, the clock. LateUpdate then refreshes the HUD each
 * frame, tracks time at top speed and swaps the oncoming cars. When the car is marked destroyed,
 * UpdateGUI works out the reward once, saves it and reports it to the leaderboard. Pause-screen
 * handlers toggle sound, music and steering through PlayerPrefs and a private Closed/Open state.
 */
using System.Text;
using System.Collections.Generic;
using System.Collections;
using System;
using UnityEngine;
using Facebook;
using GooglePlayGames;
using UnityEngine.UI;

public class InGameNotifier : MonoBehaviour
{
	public TransformCarController[] PlayerCars;
	public TransformCarControllerAI[] AICars;
	public TransformCarControllerAI[] AICars2Way;
	public TransformCarControllerAI2Way[] AICars2WayOp;
	public UIPanel PauseScreen;
	public GameObject[] Cameras;
	/// <summary>
	/// Index into Cameras of the active view; OnChangeCameraClick moves it forward and wraps to 0,
	/// and Begin sets it to 1.
	/// </summary>
	private int CurrentActiveCamera;
	private TransformCarController CurrentCar;
	public UILabel distance;
	public UILabel speed;
	public UILabel score;
	public UILabel health;
	/// <summary>
	/// Health shown on the HUD; UpdateGUI lowers it by one per frame until it reaches the car's
	/// health, so damage counts down on screen.
	/// </summary>
	private int healthPer;
	private ToggleButtonStates soundstate;
	private ToggleButtonStates musicstate;
	private ToggleButtonStates tiltcontrolstate;
	public UI2DSprite sound;
	public UI2DSprite music;
	public UI2DSprite control01;
	public UI2DSprite control02;
	public UILabel GameOverDistance;
	public UILabel GameOverDistanceMoney;
	public UILabel totalSpeed;
	public UILabel totalSpeedMoney;
	public UILabel overtake;
	public UILabel overtakeMoney;
	public UILabel totalMoney;
	/// <summary>
	/// Lane from 1 to 4 that OverTakes finds from the car's x position; 0 means the car is between
	/// or outside the lane ranges.
	/// </summary>
	private int playerLane;
	private int overTakeCount;
	/// <summary>
	/// True while the car's velo is at or above MaxSpeed; timeStart marks when that stretch began.
	/// </summary>
	private bool isFast;
	private float timeStart;
	private float timeEnd;
	/// <summary>
	/// Total seconds spent at top speed in finished stretches; UpdateGUI adds any open stretch at
	/// game over.
	/// </summary>
	private float elapsedTime;
	public UIPanel GameOverScreen;
	public VehicleRenderers carTexture;
	public ButtonsNotifier carSelected;
	public UIButton pause;
	public UIButton cameraButton;
	public UILabel topSpeedLabel;
	public UIPlayTween labelTween;
	/// <summary>
	/// Flip-flop read by showLabel2: true means the overtake label still has to play forward, false
	/// means it has to play back.
	/// </summary>
	private bool isActive;
	public UILabel overtakeLabel;
	public UIPlayTween labelTween2;
	public string selectedCtrl;
	/// <summary>
	/// Set when the player switches steering on the pause screen; resuming then reloads the scene
	/// so the new control is used.
	/// </summary>
	private bool isControlSelected;
	public GameObject[] Ctrls;
	/// <summary>
	/// Makes sure the game-over payout in UpdateGUI runs once, even though the car stays destroyed
	/// for every later frame.
	/// </summary>
	private bool isGameEnd;
	public UIPanel popupAds;
	public InApp obj;
	/// <summary>
	/// Product index passed to obj.purchaseProd; it stays 0 until onAdsPurchaseClick sets it, so
	/// onAdsPurchaseYes buys nothing before that.
	/// </summary>
	private int SelectedPurchase;
	public UIButton adsBt;
	private Dictionary<string, string[]> feedProperties;
	public AudioSource[] audio;
	/// <summary>
	/// Music source (the first AudioSource on this object); its volume is the music toggle, while
	/// AudioListener.volume is the sound toggle.
	/// </summary>
	private AudioSource audioS;
	public UI2DSprite count3;
	public UI2DSprite count2;
	public UI2DSprite count1;
	public UI2DSprite go;
	/// <summary>
	/// Gates LateUpdate, so the HUD, enemy swaps and top-speed timing start only after the
	/// countdown.
	/// </summary>
	private bool isGameStarted;
	public UIPanel healthPanel;
	public UIPanel timer;
	public UILabel timerLabel;
	/// <summary>
	/// Mode 3 clock in seconds; runTimer takes 0.1 off each tick, so about 600 ticks pass before
	/// the run ends. Reloading the scene restores it to 60.
	/// </summary>
	private float timerCount = 60F;
	public UI2DSprite sp;
	public UI2DSprite brake;
	public TweenPosition tweenPos1;
	public TweenPosition tweenPos2;
	public AudioSource hornAudio;
	public UIPanel popup;
	
	/// <summary>
	/// Stores product 5 as the selected purchase and starts buying it at once.
	/// </summary>
	public void onAdsPurchaseClick ()
	{
		SelectedPurchase = 5;
		obj.purchaseProd (SelectedPurchase);
	}

	/// <summary>
	/// Hides the ads popup and, once a product has been chosen, repeats its purchase.
	/// </summary>
	public void onAdsPurchaseYes ()
	{
		popupAds.alpha = 0f;
		if (SelectedPurchase > 0)
			obj.purchaseProd (SelectedPurchase);
	}

	public void onAdsPurchaseNo ()
	{
		popupAds.alpha = 0f;
	}

	/// <summary>
	/// Opens the leaderboard that matches Shared.Instance.mode, and only when the local user is
	/// signed in.
	/// </summary>
	public void onLeaderBoard ()
	{
		if (Social.Active.localUser.authenticated) {
			if (Shared.Instance.mode == 1)
				((PlayGamesPlatform)Social.Active).ShowLeaderboardUI ("LEADERBOARD_ID_MODE_1");
			if (Shared.Instance.mode == 2)
				((PlayGamesPlatform)Social.Active).ShowLeaderboardUI ("LEADERBOARD_ID_MODE_2");
			if (Shared.Instance.mode == 3)
				((PlayGamesPlatform)Social.Active).ShowLeaderboardUI ("LEADERBOARD_ID_MODE_3");
			else
				PlayGamesPlatform.Activate ();
		}
	}

	/// <summary>
	/// Callback for Social.localUser.Authenticate from Start; it only logs the outcome.
	/// </summary>
	private void ProcessAuthentication (bool success)
	{
		if (success) {
			Debug.Log ("Authenticated, checking achievements");

		} else
			Debug.Log ("Failed to authenticate");
	}

	// Use this for initialization
	void Awake ()
	{
		// A missing "Controller" pref falls back to tilt; SetSelectedControl in Begin applies this
		// choice.
		selectedCtrl = PlayerPrefs.GetString ("Controller", "isTilt");
		// SetInit and OnHideUnity are the SDK's callbacks for init done and for the game being
		// hidden or shown.
		FB.Init (SetInit, OnHideUnity, null);
		// Must run before the volume checks below, because it loads soundstate and musicstate from
		// PlayerPrefs.
		SetPreferences ();
		audio = GetComponents<AudioSource> ();
		audioS = audio [0];
		audioS.Play ();
		// Lets the music ignore AudioListener.volume, so muting sound (listener volume 0) leaves
		// music alone and the two toggles stay separate.
		audioS.ignoreListenerVolume = true;
		if (musicstate == ToggleButtonStates.Closed) {
			audioS.volume = 0;
		}
		if (soundstate == ToggleButtonStates.Closed) {
			AudioListener.volume = 0;
		}
	}

	/// <summary>
	/// Posts the result in totalMoney as a feed story when already logged in; otherwise it asks for
	/// login first and LoginCallback posts after success.
	/// </summary>
	public void FBShares ()
	{
		if (Shared.Instance.isFBLogIn) {
			FB.Feed (
				string.Empty,
				"https://play.google.com/store/apps/details?id=com.example.toonracer",
				"I just scored " + totalMoney.text + " in Toon Racer for Android. Do you have what it takes to beat me?",
				string.Empty,
				string.Empty,
				"http://www.studio.example/toonracer/icon.png",
				string.Empty,
				string.Empty,
				string.Empty,
				string.Empty,
				feedProperties,
				Callback);
		} else {
			FB.Login ("email,publish_actions", LoginCallback);
		}
	}

	/// <summary>
	/// On success it marks the shared login flag, so the next FBShares posts straight away, and
	/// then posts the same feed story; on error it only logs.
	/// </summary>
	void LoginCallback (FBResult result)
	{
		Debug.Log ("call login: " + FB.UserId);
		FbDebug.Log ("call login: " + FB.UserId);
		Debug.Log ("login result: " + result.Text);
		FbDebug.Log ("login result: " + result.Text);
		if (result.Error != null) {
			Debug.LogError (result.Error);
		} else {
			Shared.Instance.isFBLogIn = true;
			FB.Feed (
				string.Empty,
				"https://play.google.com/store/apps/details?id=com.example.toonracer",
				"I just scored " + totalMoney.text + " in Toon Racer for Android. Do you have what it takes to beat me?",
				string.Empty,
				string.Empty,
				"http://www.studio.example/toonracer/icon.png",
				string.Empty,
				string.Empty,
				string.Empty,
				string.Empty,
				feedProperties,
				Callback);
		}
	}

	/// <summary>
	/// Freezes game time while the SDK covers the game and restores normal speed when the game is
	/// shown again.
	/// </summary>
	void OnHideUnity (bool isGameShown)
	{
		if (!isGameShown) {
			Time.timeScale = 0;
		} else {
			Time.timeScale = 1;
		}
	}

	void SetInit ()
	{
		enabled = true; // "enabled" is a property inherited from MonoBehaviour
	}

	void Callback (FBResult result)
	{
		if (!String.IsNullOrEmpty (result.Error)) {
		}
	}

	// Use this for initialization
	void Start ()
	{
		// Sign-in is asynchronous; ProcessAuthentication only logs the result, and onLeaderBoard
		// and the score report check authentication on their own.
		PlayGamesPlatform.Activate ();
		Social.localUser.Authenticate (ProcessAuthentication);
		AppLovin.SetSdkKey ("APPLOVIN_SDK_KEY");
		AppLovin.InitializeSdk ();
		AppLovin.SetUnityAdListener ("ApplovinListener");
		// Loads the per-car velocity, braking and handling strings that Begin parses after the
		// countdown.
		Shared.Instance.LoadCarVelocity ();
		Shared.Instance.LoadCarBraking ();
		Shared.Instance.LoadCarHandling ();

		// Saved car ids "01" to "07" map to PlayerCars[0] to [6], and a missing pref falls back to
		// "01"; this depends on the array holding at least seven cars.
		switch (PlayerPrefs.GetString ("SelectedCar", "01")) {
		case "01":
			CurrentCar = PlayerCars [0];
			break;
		case "02":
			CurrentCar = PlayerCars [1];
			break;
		case "03":
			CurrentCar = PlayerCars [2];
			break;
		case "04":
			CurrentCar = PlayerCars [3];
			break;
		case "05":
			CurrentCar = PlayerCars [4];
			break;
		case "06":
			CurrentCar = PlayerCars [5];
			break;
		case "07":
			CurrentCar = PlayerCars [6];
			break;
				
		}
		// Zeroes speed, steering and braking so the car can't move during the countdown; Begin
		// sets the real values afterwards.
		CurrentCar.MaxSpeed = 0;
		CurrentCar.MaxSteer = 0;
		CurrentCar.MinSpeed = 0;
		CurrentCar.brakeValue = 0;

		go.alpha = 0;
		count3.alpha = 0;
		count2.alpha = 0;
		count1.alpha = 0;
	
		// Mode 3 is the timed run: the health panel is hidden and the timer panel shown from the
		// start.
		if (Shared.Instance.mode == 3) {
			CurrentCar.isTimerActive = true;
			healthPanel.alpha = 0;
			timer.alpha = 1;
			timerLabel.text = "0s";
		}

		// Mode 2 starts with every AI group off; Begin turns on both two-way groups after the
		// countdown, and AICars stay off.
		if (Shared.Instance.mode == 2) {
			for (int i = 0; i < AICars.Length; i++) {
				AICars [i].gameObject.SetActive (false);
				AICars [i].enabled = false;
			}
			for (int i = 0; i < AICars2Way.Length; i++) {
				AICars2Way [i].gameObject.SetActive (false);
				AICars2Way [i].enabled = false;
			}
			for (int i = 0; i < AICars2WayOp.Length; i++) {
				AICars2WayOp [i].gameObject.SetActive (false);
				AICars2WayOp [i].enabled = false;
			}
		} else if (Shared.Instance.mode == 1 || Shared.Instance.mode == 3) {
			Debug.Log ("Level 1 or 3");
			for (int i = 0; i < AICars2Way.Length; i++) {
				AICars2Way [i].gameObject.SetActive (false);
				AICars2Way [i].enabled = false;
			}
			for (int i = 0; i < AICars2WayOp.Length; i++) {
				AICars2WayOp [i].gameObject.SetActive (false);
				AICars2WayOp [i].enabled = false;
			}
			for (int i = 0; i < AICars.Length; i++) {
				AICars [i].gameObject.SetActive (true);
				AICars [i].enabled = true;
			}
		} 
		// The countdown coroutine calls Begin when it ends, so everything in Begin happens about
		// 3.5 seconds after Start.
		StartCoroutine (StartRace ());
	}

	void Begin ()
	{
		isGameEnd = false;
		isControlSelected = false;
		// Starts at camera 1, so the first camera button press moves to index 2, or wraps to 0
		// when there are only two cameras.
		CurrentActiveCamera = 1;
		// Turns on the control object that matches selectedCtrl and sets the shared steering mode.
		SetSelectedControl ();
		switch (PlayerPrefs.GetString ("SelectedCar", "01")) {
		case "01":
			CurrentCar = PlayerCars [0];
			CurrentCar.MaxSpeed = float.Parse (Shared.Instance.carVelocity [0]);
			CurrentCar.MaxSteer = float.Parse (Shared.Instance.carHandling [0]);
			CurrentCar.brakeValue = float.Parse (Shared.Instance.carBraking [0]);
			break;
		case "02":
			CurrentCar = PlayerCars [1];
			CurrentCar.MaxSpeed = float.Parse (Shared.Instance.carVelocity [1]);
			CurrentCar.MaxSteer = float.Parse (Shared.Instance.carHandling [1]);
			CurrentCar.brakeValue = float.Parse (Shared.Instance.carBraking [1]);
			break;
		case "03":
			CurrentCar = PlayerCars [2];
			CurrentCar.MaxSpeed = float.Parse (Shared.Instance.carVelocity [2]);
			CurrentCar.MaxSteer = float.Parse (Shared.Instance.carHandling [2]);
			CurrentCar.brakeValue = float.Parse (Shared.Instance.carBraking [2]);
			break;
		case "04":
			CurrentCar = PlayerCars [3];
			CurrentCar.MaxSpeed = float.Parse (Shared.Instance.carVelocity [3]);
			CurrentCar.MaxSteer = float.Parse (Shared.Instance.carHandling [3]);
			CurrentCar.brakeValue = float.Parse (Shared.Instance.carBraking [3]);
			break;
		case "05":
			CurrentCar = PlayerCars [4];
			CurrentCar.MaxSpeed = float.Parse (Shared.Instance.carVelocity [4]);
			CurrentCar.MaxSteer = float.Parse (Shared.Instance.carHandling [4]);
			CurrentCar.brakeValue = float.Parse (Shared.Instance.carBraking [4]);
			break;
		case "06":
			CurrentCar = PlayerCars [5];
			CurrentCar.MaxSpeed = float.Parse (Shared.Instance.carVelocity [5]);
			CurrentCar.MaxSteer = float.Parse (Shared.Instance.carHandling [5]);
			CurrentCar.brakeValue = float.Parse (Shared.Instance.carBraking [5]);
			break;
		case "07":
			CurrentCar = PlayerCars [6];
			CurrentCar.MaxSpeed = float.Parse (Shared.Instance.carVelocity [6]);
			CurrentCar.MaxSteer = float.Parse (Shared.Instance.carHandling [6]);
			CurrentCar.brakeValue = float.Parse (Shared.Instance.carBraking [6]);
			break;
				
		}
		// Gives the car a floor speed once the race is live (it was 0 during the countdown) and
		// resets the distance and top-speed total for this run.
		CurrentCar.MinSpeed = 0.15f;
		CurrentCar.distanceCovered = 0f;
		elapsedTime = 0f;
		// Checks for overtakes every 0.7 s rather than every frame.
		InvokeRepeating ("OverTakes", 0f, 0.7f);
		healthPer = 100;
		// Mode 3 clock: runTimer runs every 0.1 s and takes 0.1 off timerCount each time.
		if (Shared.Instance.mode == 3) {
			CurrentCar.isTimerActive = true;
			healthPanel.alpha = 0;
			timer.alpha = 1;
			timerLabel.text = "0s";
			InvokeRepeating ("runTimer", 0, 0.1f);
		}
		// Turns on the mode 2 traffic that Start left off.
		if (Shared.Instance.mode == 2) {
			for (int i = 0; i < AICars2Way.Length; i++) {
				AICars2Way [i].gameObject.SetActive (true);
				AICars2Way [i].enabled = true;
			}
			for (int i = 0; i < AICars2WayOp.Length; i++) {
				AICars2WayOp [i].gameObject.SetActive (true);
				AICars2WayOp [i].enabled = true;
			}
		}
		isGameStarted = true;
		// Once removal of ads is bought (value 1), the ads button stops responding.
		if (Shared.Instance.isRemoveAdsDone () == 1) {
			adsBt.enabled = false;
		}
	}

	/// <summary>
	/// At 60 s and 0.1 s per tick the label reads "59.9s", "59.8s" and so on. When the count drops
	/// below zero the car is marked destroyed, and UpdateGUI treats that as the end of the run.
	/// </summary>
	public void runTimer ()
	{
		timerCount -= 0.1f;
		timerLabel.text = timerCount.ToString ("0.0") + "s";
		if (timerCount < 0) {
			timerLabel.text = "0.0s";
			CurrentCar.isDestroyed = true;
		}
	}

	/// <summary>
	/// Mode 2 only: AICars2WayOp works as two pairs, [0]/[1] and [2]/[3]. When the active car of a
	/// pair falls behind the player on z, it is turned off and its partner turned on. This needs at
	/// least four entries.
	/// </summary>
	private void updateEnemyCar ()
	{
		if (Shared.Instance.mode == 2) {
			// The activeSelf test makes only the visible car of the pair able to set off the swap,
			// so the pair can't swap back in the same frame.
			if (AICars2WayOp [0].transform.position.z < CurrentCar.transform.position.z && AICars2WayOp [0].gameObject.activeSelf) {
				AICars2WayOp [0].enabled = false;
				AICars2WayOp [0].gameObject.SetActive (false);
				AICars2WayOp [1].enabled = true;
				AICars2WayOp [1].gameObject.SetActive (true);
				Debug.Log ("Car 1 active");
			} else if (AICars2WayOp [1].transform.position.z < CurrentCar.transform.position.z && AICars2WayOp [1].gameObject.activeSelf) {
				AICars2WayOp [1].enabled = false;
				AICars2WayOp [1].gameObject.SetActive (false);
				AICars2WayOp [0].enabled = true;
				AICars2WayOp [0].gameObject.SetActive (true);
				Debug.Log ("Car 2 active");
			}

			if (AICars2WayOp [2].transform.position.z < CurrentCar.transform.position.z && AICars2WayOp [2].gameObject.activeSelf) {
				AICars2WayOp [2].enabled = false;
				AICars2WayOp [2].gameObject.SetActive (false);
				AICars2WayOp [3].enabled = true;
				AICars2WayOp [3].gameObject.SetActive (true);
				Debug.Log ("Car 3 active");
			} else if (AICars2WayOp [3].transform.position.z < CurrentCar.transform.position.z && AICars2WayOp [3].gameObject.activeSelf) {
				AICars2WayOp [3].enabled = false;
				AICars2WayOp [3].gameObject.SetActive (false);
				AICars2WayOp [2].enabled = true;
				AICars2WayOp [2].gameObject.SetActive (true);
				Debug.Log ("Car 4 active");
			}
		}
	}

	/// <summary>
	/// Shows 3, 2 and 1 for one second each and GO for half a second; each fades out over 0.5 s as
	/// the next appears.
	/// </summary>
	private IEnumerator StartRace ()
	{
		TweenPanelAlpha.Begin (count3.gameObject, 0, 1);
		yield return new WaitForSeconds (1);
		TweenPanelAlpha.Begin (count3.gameObject, 0.5f, 0);
		TweenPanelAlpha.Begin (count2.gameObject, 0, 1);
		yield return new WaitForSeconds (1);
		TweenPanelAlpha.Begin (count2.gameObject, 0.5f, 0);
		TweenPanelAlpha.Begin (count1.gameObject, 0, 1);
		yield return new WaitForSeconds (1);
		TweenPanelAlpha.Begin (count1.gameObject, 0.5f, 0);
		TweenPanelAlpha.Begin (go.gameObject, 0, 1);
		yield return new WaitForSeconds (0.5f);
		TweenPanelAlpha.Begin (go.gameObject, 0.5f, 0);
		// Begin sets isGameStarted again, so the race logic depends on this coroutine reaching
		// Begin.
		isGameStarted = true;
		Begin ();
	}

	public void OverTakes ()
	{
		// Maps x to a lane using fixed ranges; x in a gap, for example between -2.2696 and
		// -2.0485, gives lane 0, and no overtake can count in lane 0.
		if (CurrentCar.transform.position.x > -3.7723f && CurrentCar.transform.position.x < -2.2696f) {
			playerLane = 1;
		} else if (CurrentCar.transform.position.x > -2.0485f && CurrentCar.transform.position.x < -0.165f) {
			playerLane = 2;
		} else if (CurrentCar.transform.position.x > 0.165f && CurrentCar.transform.position.x < 2.0485f) {
			playerLane = 3;
		} else if (CurrentCar.transform.position.x > 2.2696f && CurrentCar.transform.position.x < 3.7723f) {
			playerLane = 4;
		} else {
			playerLane = 0;
		}

		// In modes 1 and 3 only AICars are checked; mode 2 checks both two-way groups below.
		if (Shared.Instance.mode == 1 || Shared.Instance.mode == 3) {
			for (int j = 0; j < AICars.Length; j++) {
				if (playerLane == 1 && AICars [j].lane == 2) {
					// An overtake counts when the AI car is in the next lane up, 1 to 1.8 units
					// away on x (player x minus AI x between -1.8 and -1), and 0 to 5 units behind
					// on z. Example: player at x -3.0 and z 50, AI car at x -1.6 and z 47 gives dx
					// -1.4 and dz -3, so it counts.
					if ((CurrentCar.transform.position.x - AICars [j].transform.position.x) > -1.8) {
						if ((CurrentCar.transform.position.x - AICars [j].transform.position.x) < -1) {
							if ((AICars [j].transform.position.z - CurrentCar.transform.position.z) < 0) {
								if ((AICars [j].transform.position.z - CurrentCar.transform.position.z) > -5) {
									overTakeCount = overTakeCount + 1;
									InvokeRepeating ("showLabel2", 0, 2.5f);
									isActive = true;
									overtakeLabel.text = overTakeCount.ToString ();
								}
							}
						}
					}
				}
				if (playerLane == 2 && AICars [j].lane == 3) {
					if ((CurrentCar.transform.position.x - AICars [j].transform.position.x) > -1.8) {
						if ((CurrentCar.transform.position.x - AICars [j].transform.position.x) < -1) {
							if ((AICars [j].transform.position.z - CurrentCar.transform.position.z) < 0) {
								if ((AICars [j].transform.position.z - CurrentCar.transform.position.z) > -5) {
									overTakeCount = overTakeCount + 1;
									InvokeRepeating ("showLabel2", 0, 2.5f);
									isActive = true;
									overtakeLabel.text = overTakeCount.ToString ();
								}
							}
						}
					}
				}
				if (playerLane == 3 && AICars [j].lane == 4) {
					if ((CurrentCar.transform.position.x - AICars [j].transform.position.x) > -1.8) {
						if ((CurrentCar.transform.position.x - AICars [j].transform.position.x) < -1) {
							if ((AICars [j].transform.position.z - CurrentCar.transform.position.z) < 0) {
								if ((AICars [j].transform.position.z - CurrentCar.transform.position.z) > -5) {
									overTakeCount = overTakeCount + 1;
									InvokeRepeating ("showLabel2", 0, 2.5f);
									isActive = true;
									overtakeLabel.text = overTakeCount.ToString ();
								}
							}
						}
					}
				}
			}
		} else if (Shared.Instance.mode == 2) {
			// Same window and lane rule as above, run over the AICars2Way group.
			for (int j = 0; j < AICars2Way.Length; j++) {
				if (playerLane == 1 && AICars2Way [j].lane == 2) {
					if ((CurrentCar.transform.position.x - AICars2Way [j].transform.position.x) > -1.8) {
						if ((CurrentCar.transform.position.x - AICars2Way [j].transform.position.x) < -1) {
							if ((AICars2Way [j].transform.position.z - CurrentCar.transform.position.z) < 0) {
								if ((AICars2Way [j].transform.position.z - CurrentCar.transform.position.z) > -5) {
									overTakeCount = overTakeCount + 1;
									InvokeRepeating ("showLabel2", 0, 2.5f);
									isActive = true;
									overtakeLabel.text = overTakeCount.ToString ();
								}
							}
						}
					}
				}
				if (playerLane == 2 && AICars2Way [j].lane == 3) {
					if ((CurrentCar.transform.position.x - AICars2Way [j].transform.position.x) > -1.8) {
						if ((CurrentCar.transform.position.x - AICars2Way [j].transform.position.x) < -1) {
							if ((AICars2Way [j].transform.position.z - CurrentCar.transform.position.z) < 0) {
								if ((AICars2Way [j].transform.position.z - CurrentCar.transform.position.z) > -5) {
									overTakeCount = overTakeCount + 1;
									InvokeRepeating ("showLabel2", 0, 2.5f);
									isActive = true;
									overtakeLabel.text = overTakeCount.ToString ();
								}
							}
						}
					}
				}
				if (playerLane == 3 && AICars2Way [j].lane == 4) {
					if ((CurrentCar.transform.position.x - AICars2Way [j].transform.position.x) > -1.8) {
						if ((CurrentCar.transform.position.x - AICars2Way [j].transform.position.x) < -1) {
							if ((AICars2Way [j].transform.position.z - CurrentCar.transform.position.z) < 0) {
								if ((AICars2Way [j].transform.position.z - CurrentCar.transform.position.z) > -5) {
									overTakeCount = overTakeCount + 1;
									InvokeRepeating ("showLabel2", 0, 2.5f);
									isActive = true;
									overtakeLabel.text = overTakeCount.ToString ();
								}
							}
						}
					}
				}
			}
			// Same test again for the AICars2WayOp group.
			for (int j = 0; j < AICars2WayOp.Length; j++) {
				if (playerLane == 1 && AICars2WayOp [j].lane == 2) {
					if ((CurrentCar.transform.position.x - AICars2WayOp [j].transform.position.x) > -1.8) {
						if ((CurrentCar.transform.position.x - AICars2WayOp [j].transform.position.x) < -1) {
							if ((AICars2WayOp [j].transform.position.z - CurrentCar.transform.position.z) < 0) {
								if ((AICars2WayOp [j].transform.position.z - CurrentCar.transform.position.z) > -5) {
									overTakeCount = overTakeCount + 1;
									InvokeRepeating ("showLabel2", 0, 2.5f);
									isActive = true;
									overtakeLabel.text = overTakeCount.ToString ();
								}
							}
						}
					}
				}
				if (playerLane == 2 && AICars2WayOp [j].lane == 3) {
					if ((CurrentCar.transform.position.x - AICars2WayOp [j].transform.position.x) > -1.8) {
						if ((CurrentCar.transform.position.x - AICars2WayOp [j].transform.position.x) < -1) {
							if ((AICars2WayOp [j].transform.position.z - CurrentCar.transform.position.z) < 0) {
								if ((AICars2WayOp [j].transform.position.z - CurrentCar.transform.position.z) > -5) {
									overTakeCount = overTakeCount + 1;
									InvokeRepeating ("showLabel2", 0, 2.5f);
									isActive = true;
									overtakeLabel.text = overTakeCount.ToString ();
								}
							}
						}
					}
				}
				if (playerLane == 3 && AICars2WayOp [j].lane == 4) {
					if ((CurrentCar.transform.position.x - AICars2WayOp [j].transform.position.x) > -1.8) {
						if ((CurrentCar.transform.position.x - AICars2WayOp [j].transform.position.x) < -1) {
							if ((AICars2WayOp [j].transform.position.z - CurrentCar.transform.position.z) < 0) {
								if ((AICars2WayOp [j].transform.position.z - CurrentCar.transform.position.z) > -5) {
									overTakeCount = overTakeCount + 1;
									InvokeRepeating ("showLabel2", 0, 2.5f);
									isActive = true;
									overtakeLabel.text = overTakeCount.ToString ();
								}
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Called every 2.5 s. The first call plays the tween forward and clears isActive. The second
	/// plays it back, sets isActive again and cancels the repeat, so the overtake label shows for
	/// about 2.5 s.
	/// </summary>
	void showLabel2 ()
	{
		labelTween2.Play (isActive);
		if (isActive == true) {
			isActive = false;
		} else {
			isActive = true;
			CancelInvoke ("showLabel2");
		}
	}

	/// <summary>
	/// Plays the top-speed label forward while isFast holds. Once the car slows, it cancels its own
	/// repeat and plays the label back.
	/// </summary>
	void showLabel ()
	{
		if (!isFast)
			CancelInvoke ("showLabel");
		labelTween.Play (isFast);
	}

	void LateUpdate ()
	{
		if (isGameStarted) {
			UpdateGUI ();
			updateEnemyCar ();
			// Top-speed timing: reaching MaxSpeed opens a stretch at Time.time, and dropping below
			// it closes the stretch and adds it to elapsedTime.
			if (CurrentCar.velo >= CurrentCar.MaxSpeed) {
				if (!isFast) {
					isFast = true;
					timeStart = Time.time;
				}
			} else {
				if (CurrentCar.velo < CurrentCar.MaxSpeed) {
					if (isFast) {
						isFast = false;
						timeEnd = Time.time;
						elapsedTime = elapsedTime + (timeEnd - timeStart);
						Debug.Log ("Invoked");
					}
				}

			}
			// While at top speed the label shows the length of the current stretch, such as
			// "03.5s" after 3.5 s.
			if (isFast) {
				InvokeRepeating ("showLabel", 0, 2.5f);
				timeEnd = Time.time;
				topSpeedLabel.text = (timeEnd - timeStart).ToString ("00.0") + "s";
			}
		}
	}

	/// <summary>
	/// Called from LateUpdate each frame once the race has started. It refreshes the HUD, and the
	/// first frame with the car destroyed runs the game-over payout.
	/// </summary>
	public void UpdateGUI ()
	{
		if (!CurrentCar.isDestroyed) {
			// The cast applies to distanceCovered before the division. For example 12345 becomes
			// 123.45 + 0.01 = 123.46, shown as "123.46". Distance and score stop changing once the
			// car is destroyed.
			distance.text = ((int)CurrentCar.distanceCovered / 100f + 0.01).ToString ("0.##");
			// Score is distance over 10, truncated: 12345 gives 1234.
			score.text = ((int)(CurrentCar.distanceCovered / 10)).ToString ();
		}
		// Speed shown is velo times 209, truncated to an integer.
		speed.text = ((int)(CurrentCar.velo * 209)).ToString ();
		if (healthPer > CurrentCar.health) {
			healthPer--;
			health.text = healthPer.ToString ();
		}

		// Runs once per run. It shows the game-over screen, works out the money from the text on
		// the screen and saves and reports it.
		if (CurrentCar.isDestroyed && !isGameEnd) {
			isGameEnd = true;
			healthPer = 0;
			health.text = healthPer.ToString ();
			GameOverScreen.alpha = 1;
			// In mode 2 all traffic is switched off once the run ends.
			if (Shared.Instance.mode == 2) {
				for (int i = 0; i < AICars.Length; i++) {
					AICars [i].gameObject.SetActive (false);
					AICars [i].enabled = false;
				}
				for (int i = 0; i < AICars2Way.Length; i++) {
					AICars2Way [i].gameObject.SetActive (false);
					AICars2Way [i].enabled = false;
				}
				for (int i = 0; i < AICars2WayOp.Length; i++) {
					AICars2WayOp [i].gameObject.SetActive (false);
					AICars2WayOp [i].enabled = false;
				}
			}

			// The interstitial is shown only while removal of ads hasn't been bought (value 0).
			if (Shared.Instance.isRemoveAdsDone () == 0) {
				AppLovin.ShowInterstitial ();
			}
			pause.enabled = false;
			cameraButton.enabled = false;
			GameOverDistance.text = distance.text + " KM";
			// Distance money is the shown km times 10, rounded to a whole number: "123.46" gives
			// "1235".
			GameOverDistanceMoney.text = ((float.Parse (distance.text) * 10)).ToString("f0");
			// A top-speed stretch still open when the run ends counts too.
			if (isFast)
				elapsedTime = elapsedTime + (Time.time - timeStart);
			totalSpeed.text = elapsedTime.ToString ("00.0") + " S";
			overtake.text = overTakeCount.ToString ();
			overtakeMoney.text = (overTakeCount * 20).ToString ();
			float p;
			// The money uses the time as shown to one decimal place, so it matches the label:
			// 12.34 s shows as "12.3" and pays about 123.
			if (float.TryParse (elapsedTime.ToString ("00.0"), out p))
				totalSpeedMoney.text = ((p) * 10).ToString();
			float t;
			// The three TryParse calls only check that every money label parses; t is then rebuilt
			// from them. Example: 1235 + 60 + 123 = 1418, doubled to 2836 with the multiplier,
			// added to the saved currency and written by SaveScore.
			if (float.TryParse (GameOverDistanceMoney.text, out t) && float.TryParse (overtakeMoney.text, out t) && float.TryParse (totalSpeedMoney.text, out t)) {
				t = float.Parse (GameOverDistanceMoney.text);
				t += float.Parse (overtakeMoney.text);
				t += float.Parse (totalSpeedMoney.text);
				if (Shared.Instance.isMultiplier ()) {
					t *= 2;
					totalMoney.text = t.ToString ();
					Shared.Instance.currency += t;
					Debug.Log ("Before save currency multiply: " + Shared.Instance.currency);
					Shared.Instance.SaveScore ();
					Debug.Log ("after save currency: " + Shared.Instance.currency);
				} else {
					totalMoney.text = t.ToString ();
					Shared.Instance.currency += t;
					Debug.Log ("brfore save currency: " + Shared.Instance.currency);
					Shared.Instance.SaveScore ();
					Debug.Log ("after save currency: " + Shared.Instance.currency);
				}
			}
			// The leaderboard gets the total money from the label, converted to an int and sent to
			// the board for the current mode.
			int intVal = Convert.ToInt32 (float.Parse (totalMoney.text));
			if (Social.localUser.authenticated) {
				if (Shared.Instance.mode == 1)
					Social.ReportScore (intVal, "LEADERBOARD_ID_MODE_1", 
						success => {
							Debug.Log (success ? "Reported score successfully" : "Failed to report score");
						});
				if (Shared.Instance.mode == 2)
					Social.ReportScore (intVal, "LEADERBOARD_ID_MODE_2", 
						success => {
							Debug.Log (success ? "Reported score successfully" : "Failed to report score");
						});
				if (Shared.Instance.mode == 3)
					Social.ReportScore (intVal, "LEADERBOARD_ID_MODE_3", 
						success => {
							Debug.Log (success ? "Reported score successfully" : "Failed to report score");
						});
			}
		}
	}
	//Camera switching
	public void OnChangeCameraClick ()
	{
		// Moves to the next camera and wraps: with 3 cameras, index 2 goes to 0. Exactly one
		// camera stays active.
		int index = CurrentActiveCamera + 1 >= Cameras.Length ? 0 : CurrentActiveCamera + 1;
		for (int i = 0; i < Cameras.Length; ++i)
			Cameras [i].SetActive (i == index);
		CurrentActiveCamera = index;
	}
	//Pause Screen
	public void OnPauseClick ()
	{
		// A time scale of 0 freezes the race, and the toggle sprites are scaled to show the
		// current sound and music state.
		Time.timeScale = 0;
		PauseScreen.alpha = 1;
		if (soundstate == ToggleButtonStates.Closed) {
			TweenScale.Begin (sound.gameObject, 0, Vector3.zero);
		} else {
			TweenScale.Begin (sound.gameObject, 0, Vector3.one);
		}
		if (musicstate == ToggleButtonStates.Closed) {
			TweenScale.Begin (music.gameObject, 0, Vector3.zero);
		} else {
			TweenScale.Begin (music.gameObject, 0, Vector3.one);
		}
	}

	public void OnPauseScreenRaceClick ()
	{
		// If the steering was changed while paused, the scene reloads so Awake and Begin pick up
		// the new setting; otherwise the game just resumes.
		if (isControlSelected) {
			Application.LoadLevelAsync (Application.loadedLevelName);
			isControlSelected = false;
			Time.timeScale = 1;
			SetSelectedControl ();
		} else {
			PauseScreen.alpha = 0;
			Time.timeScale = 1;
		}
	}

	public void OnGameOverScreenRaceClick ()
	{
		GameOverScreen.alpha = 0;
		// The sound toggle may have set the listener volume to 0, so it is restored before loading
		// scene 1.
		AudioListener.volume = 1;
		Application.LoadLevelAsync (1);
	}

	/// <summary>
	/// Honks and asks the nearest AI car ahead in the player's lane (z offset 0 or more) to change
	/// lane. Nothing happens in lane 0 or if that offset is 20 or more.
	/// </summary>
	public void OnHornPress ()
	{
		hornAudio.pitch = 1;
		hornAudio.Play ();
		TransformCarControllerAI targetCar = null;
		// Starting distance for the nearest-car search, larger than any real gap, so the first
		// matching car always replaces it.
		float minZ = 1000000f;
		int currPlayerLane;
		if (CurrentCar.transform.position.x > -3.7723f && CurrentCar.transform.position.x < -2.2696f) {
			currPlayerLane = 1;
		} else if (CurrentCar.transform.position.x > -2.0485f && CurrentCar.transform.position.x < -0.165f) {
			currPlayerLane = 2;
		} else if (CurrentCar.transform.position.x > 0.165f && CurrentCar.transform.position.x < 2.0485f) {
			currPlayerLane = 3;
		} else if (CurrentCar.transform.position.x > 2.2696f && CurrentCar.transform.position.x < 3.7723f) {
			currPlayerLane = 4;
		} else {
			currPlayerLane = 0;
		}
		// Modes 1 and 3 search AICars; mode 2 searches only AICars2Way.
		if (Shared.Instance.mode == 1 || Shared.Instance.mode == 3) {
			for (int i = 0; i < AICars.Length; i++) {
				if (AICars [i].lane == currPlayerLane && AICars [i].transform.position.z >= CurrentCar.transform.position.z) {
					if (AICars [i].transform.position.z - CurrentCar.transform.position.z < minZ) {
						minZ = AICars [i].transform.position.z - CurrentCar.transform.position.z;
						targetCar = AICars [i];
					}
				}
			}
		}
		if (Shared.Instance.mode == 2) {
			for (int i = 0; i < AICars2Way.Length; i++) {
				if (AICars2Way [i].lane == currPlayerLane && AICars2Way [i].transform.position.z >= CurrentCar.transform.position.z) {
					if (AICars2Way [i].transform.position.z - CurrentCar.transform.position.z < minZ) {
						minZ = AICars2Way [i].transform.position.z - CurrentCar.transform.position.z;
						targetCar = AICars2Way [i];
					}
				}
			}
		}

		// A car only changes lane if it is closer than 20 units; farther cars, or an empty lane,
		// get only the horn sound.
		if (targetCar != null && minZ < 20) {
			targetCar.DecideLaneChanging ();
		}
	}

	public void OnPauseScreenQuitClick ()
	{
		// Opens the quit confirmation and turns off the pause and camera buttons behind it; it
		// also writes the sound and music settings.
		popup.alpha = 1;
		PauseScreen.alpha = 0;
		pause.enabled = false;
		cameraButton.enabled = false;
		PlayerPrefs.SetString ("Sound", (soundstate == ToggleButtonStates.Open) ? "ON" : "OFF");
		PlayerPrefs.SetString ("Music", (musicstate == ToggleButtonStates.Open) ? "ON" : "OFF");
	}

	public void OnGameOverScreenQuitClick ()
	{
		AudioListener.volume = 1;
		Application.LoadLevelAsync (0);
	}

	public void PopupYesClick ()
	{
		// The game is still paused here, so time scale and volume are restored before scene 0
		// loads.
		AudioListener.volume = 1;
		Time.timeScale = 1;
		Application.LoadLevelAsync (0);
	}

	public void PopupNoClick ()
	{
		popup.alpha = 0;
		PauseScreen.alpha = 1;
		pause.enabled = true;
		cameraButton.enabled = true;
	}
	//PlayerPref on start for game settings
	public void SetPreferences ()
	{
		// A pref of "ON" (the default) casts 1 to Open and any other value casts 0 to Closed,
		// following the enum order Closed = 0, Open = 1.
		soundstate = (ToggleButtonStates)((PlayerPrefs.GetString ("Sound", "ON").Equals ("ON")) ? 1 : 0);
		musicstate = (ToggleButtonStates)((PlayerPrefs.GetString ("Music", "ON").Equals ("ON")) ? 1 : 0);
		tiltcontrolstate = (ToggleButtonStates)((PlayerPrefs.GetString ("Controller", "isTilt").Equals ("isTilt")) ? 1 : 0);
		if (soundstate == ToggleButtonStates.Closed) {
			TweenScale.Begin (sound.gameObject, 0, Vector3.zero);
		} else {
			TweenScale.Begin (sound.gameObject, 0, Vector3.one);
		}
		if (musicstate == ToggleButtonStates.Closed) {
			TweenScale.Begin (music.gameObject, 0, Vector3.zero);
		} else {
			TweenScale.Begin (music.gameObject, 0, Vector3.one);
		}
	
		// Open means tilt: control01 is shown and control02 hidden; any other saved controller
		// shows control02.
		if (tiltcontrolstate == ToggleButtonStates.Open) {
			TweenScale.Begin (control01.gameObject, 0, Vector3.one);
			TweenScale.Begin (control02.gameObject, 0, Vector3.zero);
		} else {
			TweenScale.Begin (control01.gameObject, 0, Vector3.zero);
			TweenScale.Begin (control02.gameObject, 0, Vector3.one);
		}
	}
	//Toggle button function in pauseScreen
	public void OnPauseSoundClick ()
	{
		// Flips the sound state, saves it as "ON"/"OFF" and mutes or unmutes through the global
		// listener volume, which the music source ignores.
		if (soundstate == ToggleButtonStates.Open) {
			TweenScale.Begin (sound.gameObject, 0, Vector3.zero);
			soundstate = ToggleButtonStates.Closed;
			PlayerPrefs.SetString ("Sound", (soundstate == ToggleButtonStates.Open) ? "ON" : "OFF");
			AudioListener.volume = 0;
		} else {
			TweenScale.Begin (sound.gameObject, 0, Vector3.one);
			soundstate = ToggleButtonStates.Open;
			PlayerPrefs.SetString ("Sound", (soundstate == ToggleButtonStates.Open) ? "ON" : "OFF");
			AudioListener.volume = 1;
		}
	}
	//Toggle Music
	public void OnPauseMusicClick ()
	{
		if (musicstate == ToggleButtonStates.Open) {	
			TweenScale.Begin (music.gameObject, 0, Vector3.zero);
			musicstate = ToggleButtonStates.Closed;
			PlayerPrefs.SetString ("Music", (musicstate == ToggleButtonStates.Open) ? "ON" : "OFF");
			audioS.volume = 0;
		} else {
			TweenScale.Begin (music.gameObject, 0, Vector3.one);
			musicstate = ToggleButtonStates.Open;
			PlayerPrefs.SetString ("Music", (musicstate == ToggleButtonStates.Open) ? "ON" : "OFF");
			audioS.volume = 1;
		}
	}
	//Toggle Control
	public void OnPauseControl01Click ()
	{
		Debug.Log ("OPC1C");
		// Both control buttons flip both the sprites and selectedCtrl. A selectedCtrl that is
		// neither "isTilt" nor "isAnalog" stays as it is.
		if (tiltcontrolstate == ToggleButtonStates.Closed) {
			TweenScale.Begin (control01.gameObject, 0, Vector3.one);
			TweenScale.Begin (control02.gameObject, 0, Vector3.zero);
			tiltcontrolstate = ToggleButtonStates.Open;
		} else {
			TweenScale.Begin (control01.gameObject, 0, Vector3.zero);
			TweenScale.Begin (control02.gameObject, 0, Vector3.one);
			tiltcontrolstate = ToggleButtonStates.Closed;
		}
		switch (selectedCtrl) {
		case "isTilt":
			selectedCtrl = "isAnalog";
			break;

		case "isAnalog":
			selectedCtrl = "isTilt";
			break;

		}
		// The choice is only saved here; it takes effect when resuming reloads the scene.
		PlayerPrefs.SetString ("Controller", selectedCtrl);
		isControlSelected = true;
	}

	public void OnPauseControl02Click ()
	{
		// Same flip as OnPauseControl01Click, starting from the opposite sprite state.
		if (tiltcontrolstate == ToggleButtonStates.Open) {
			TweenScale.Begin (control01.gameObject, 0, Vector3.zero);
			TweenScale.Begin (control02.gameObject, 0, Vector3.one);
			tiltcontrolstate = ToggleButtonStates.Closed;
		} else {
			TweenScale.Begin (control01.gameObject, 0, Vector3.one);
			TweenScale.Begin (control02.gameObject, 0, Vector3.zero);
			tiltcontrolstate = ToggleButtonStates.Open;
		}
		switch (selectedCtrl) {
		case "isTilt":
			selectedCtrl = "isAnalog";
			break;

		case "isAnalog":
			selectedCtrl = "isTilt";
			break;

		}
		PlayerPrefs.SetString ("Controller", selectedCtrl);
		isControlSelected = true;
	}

	private void SetSelectedControl ()
	{
		// Tilt sets steering mode 1 and shows Ctrls[0]; analog sets mode 2 and shows Ctrls[1]. Any
		// other string leaves both as they were.
		switch (selectedCtrl) {
		
		case "isTilt":
			Shared.Instance.Steeringmode = 1;
			Ctrls [0].SetActive (true);
			Ctrls [1].SetActive (false);
			break;
		case "isAnalog":
			Shared.Instance.Steeringmode = 2;
			Ctrls [0].SetActive (false);
			Ctrls [1].SetActive (true);
			break;
		}
	}

	public void nothingDone ()
	{

	}

	/// <summary>
	/// Order matters: SetPreferences casts 0 and 1 into these values, so Closed must stay first.
	/// </summary>
	private enum ToggleButtonStates
	{
		Closed,
		Open,
	}
}
