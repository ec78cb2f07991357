// The start: a console host that does the engine's part and no more. It builds the two levels in code, as
// their scenes would hold them, runs the frames, sends the player's car OnCollisionEnter when it first
// touches a traffic car, as the physics would, and takes one command a line from standard input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using TransformCar;
using UnityEngine;

/// <summary>
/// Its static fields point at the objects of the scene built last. Menu and Race fill them after
/// NewScene resets them, and Frame, Click and Show read them.
/// </summary>
public static class Example
{
	// The showroom's selectedCar, as the menu scene sets it.
	public static string showroomCar = "01";
	/// <summary>
	/// Cars is set by both levels. Envs, Ctrls and Cameras are set only by Race, so they are null
	/// in the menu, and Show tests Envs before it prints all three.
	/// </summary>
	public static GameObject[] Cars, Envs, Ctrls, Cameras;
	public static InGameNotifier Notifier;
	public static InApp Store;
	static string prefs;
	static List<UIRect> ui;
	static List<UIButton> buttons;
	/// <summary>
	/// Holds the race's traffic and oncoming cars, which Frame tests for contact. The list is empty
	/// in the menu.
	/// </summary>
	static List<MonoBehaviour> traffic;
	/// <summary>
	/// Holds the traffic cars that are in contact with the player's car now, so one contact gives
	/// one crash however many frames it lasts. A car that moves apart or goes inactive leaves the
	/// set and can crash again later.
	/// </summary>
	static readonly HashSet<MonoBehaviour> touching = new HashSet<MonoBehaviour> ();

	public static void Main ()
	{
		Launch ("playerprefs.txt");
		Console.WriteLine ("Level 0 Menu loaded");
		string line;
		// Input ends at end of stream or at a line that trims to quit. A line such as "quit now"
		// still goes to Run, which reports it as an unknown command.
		while ((line = Console.ReadLine ()) != null && line.Trim () != "quit") {
			// Null separators split on any whitespace, and empty entries are dropped, so a blank
			// line gives no words and is skipped.
			string[] words = line.Split ((char[])null, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0)
				continue;
			// Only parse and index errors are caught. "frames" with no count is out of range,
			// "frames x" is a format error and "load 5" is out of range in the level list. Each of
			// these prints "Can't do" and the loop goes on; any other exception ends the program.
			try {
				Run (words);
			} catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentOutOfRangeException) {
				Console.WriteLine ("Can't do: " + line.Trim ());
			}
		}
	}

	// A fresh phone whose PlayerPrefs are in prefsFile, with the menu loaded.
	public static void Launch (string prefsFile)
	{
		prefs = prefsFile;
		// Reset drops the scene and the level list first, so a second Launch does not append Menu
		// and Race behind the old pair. The order of the AddLevel calls fixes their numbers, 0 and
		// 1.
		Engine.Reset (prefsFile);
		Engine.AddLevel ("Menu", Menu);
		Engine.AddLevel ("Race", Race);
		Engine.LoadLevel (0);
	}

	static void Run (string[] words)
	{
		switch (words [0]) {
		case "mode":
			Shared.Instance.mode = int.Parse (words [1]);
			Console.WriteLine ("Mode " + Shared.Instance.mode);
			break;
		case "car":
			showroomCar = words [1];
			Console.WriteLine ("Showroom car " + showroomCar + " from the next load 0");
			break;
		case "load":
			Engine.LoadLevel (int.Parse (words [1]));
			Console.WriteLine ("Level " + words [1] + " " + Application.loadedLevelName + " loaded");
			break;
		case "frames":
			// Each frame adds timeScale/60 seconds, so "frames 60" is one second at timeScale 1
			// and adds no time while paused. A count of 0 or less runs no frame and only prints
			// the time.
			for (int i = int.Parse (words [1]); i > 0; i--)
				Frame ();
			Console.WriteLine ("Time " + Time.time.ToString ("0.00") + " s");
			break;
		case "press":
			Engine.Press (words [1]);
			break;
		case "hold":
			Engine.Hold (words [1]);
			break;
		case "release":
			Engine.Release (words [1]);
			break;
		case "axis":
			// The value is parsed with the invariant culture, so 0.5 reads as a half whatever the
			// system locale.
			Engine.SetAxis (words [1], float.Parse (words [2], CultureInfo.InvariantCulture));
			break;
		case "click":
			// Each word after the method name must be an integer, so "click name 2 3" looks for a
			// public name(int, int).
			Click (words [1], words.Skip (2).Select (word => (object)int.Parse (word)).ToArray ());
			break;
		case "show":
			Show ();
			break;
		default:
			Console.WriteLine ("Unknown command: " + words [0]);
			break;
		}
	}

	// One frame, then a crash for each traffic car that the player's car has just come to touch.
	public static void Frame ()
	{
		// The frame runs first, so the contact test sees positions after this frame's Update and
		// LateUpdate. If the frame loaded a level, traffic and Cars already belong to the new
		// scene.
		Engine.Frames (1);
		TransformCarController car = PlayerCar ();
		if (car == null)
			return;
		Vector3 b = car.transform.position;
		foreach (MonoBehaviour other in traffic) {
			Vector3 a = other.transform.position;
			// Contact is a box: under 1.6 across and under 4 along the road, with height ignored.
			// Lane centres are 1.913 or 2.214 apart, so only a car in the player's own lane can
			// touch. For example, a lane 2 car at z 45 touches a player at x -1.107 once the
			// player's z is above 41.
			if (!other.gameObject.activeInHierarchy || Math.Abs (a.x - b.x) >= 1.6f || Math.Abs (a.z - b.z) >= 4) {
				touching.Remove (other);
			} else if (touching.Add (other)) {
				Console.WriteLine ("Crash: " + car.gameObject.name + " hits " + other.gameObject.name);
				car.gameObject.SendMessage ("OnCollisionEnter");
			}
		}
	}

	// A public method of InGameNotifier or InApp, as its UI button calls it.
	static void Click (string name, object[] args)
	{
		// InGameNotifier is searched before InApp, so a name both declare goes to the notifier.
		foreach (MonoBehaviour target in new MonoBehaviour[] { Notifier, Store }) {
			// A match must be a public method declared on the class itself, with one int parameter
			// for each argument. Inherited methods and other parameter types do not match.
			MethodInfo method = target == null ? null : target.GetType ().GetMethod (name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly, null, args.Select (arg => typeof (int)).ToArray (), null);
			if (method == null)
				continue;
			// An exception inside the method arrives wrapped in TargetInvocationException. Its
			// message is logged as an error line, and the command loop goes on.
			try {
				method.Invoke (target, args);
			} catch (TargetInvocationException e) {
				Debug.LogError (e.InnerException.Message);
			}
			return;
		}
		Console.WriteLine ("No button here calls " + name + " with " + args.Length + " number(s)");
	}

	static void Show ()
	{
		Console.WriteLine ("Level " + Application.loadedLevelName + ", mode " + Shared.Instance.mode + ", time " + Time.time.ToString ("0.00") + " s" + (Time.timeScale == 0 ? ", paused" : ""));
		Console.WriteLine ("Shown: " + string.Join (", ", ui.Where (Visible).Select (rect => rect is UILabel ? rect.gameObject.name + " \"" + ((UILabel)rect).text + "\"" : rect.gameObject.name)));
		if (Notifier != null)
			Console.WriteLine ("Toggles: " + string.Join (", ", new UIRect[] { Notifier.sound, Notifier.music, Notifier.control01, Notifier.control02 }.Select (toggle => toggle.gameObject.name + (toggle.transform.localScale.x > 0 ? " on" : " off"))));
		Console.WriteLine ("Buttons off: " + Names (buttons.Where (button => !button.enabled).Select (button => button.gameObject)));
		TransformCarController car = PlayerCar ();
		// speed is velo, the z step of one frame at 60 frames a second, so 0.5 is 30 units a
		// second at timeScale 1.
		Console.WriteLine ("Car " + car.gameObject.name + ": speed " + car.velo.ToString ("0.000") + ", x " + car.transform.position.x.ToString ("0.00") + ", health " + car.health + ", distance " + car.distanceCovered.ToString ("0.0"));
		if (Envs != null)
			Console.WriteLine ("Environment " + Names (Envs.Where (env => env.activeSelf)) + ", controls " + Names (Ctrls.Where (ctrl => ctrl.activeSelf)) + ", camera " + Names (Cameras.Where (camera => camera.activeSelf)));
		Console.WriteLine ("Prefs: " + (File.Exists (prefs) ? string.Join (", ", File.ReadAllLines (prefs)) : "none"));
	}

	static string Names (IEnumerable<GameObject> objects)
	{
		return objects.Any () ? string.Join (", ", objects.Select (go => go.name)) : "none";
	}

	// Shown when the object is on, scaled up, and neither it nor a panel or widget above it is faded out.
	static bool Visible (UIRect rect)
	{
		// The walk goes from the widget up through each parent, and one hidden step hides it. For
		// example, a label of alpha 1 under PauseScreen, whose alpha is 0, is not shown.
		for (Transform t = rect.transform; t != null; t = t.parent) {
			UIRect above = t.gameObject.GetComponent<UIRect> ();
			if (!t.gameObject.activeInHierarchy || t.localScale.x == 0 || (above != null && above.alpha <= 0))
				return false;
		}
		return true;
	}

	public static TransformCarController PlayerCar ()
	{
		// Returns the first active car in creation order, so with several active the lowest number
		// wins. In the menu it returns a showroom car whose controller is disabled.
		return Cars.Where (car => car.activeSelf).Select (car => car.GetComponent<TransformCarController> ()).FirstOrDefault ();
	}

	static void NewScene ()
	{
		Envs = Ctrls = Cameras = null;
		Notifier = null;
		ui = new List<UIRect> ();
		buttons = new List<UIButton> ();
		traffic = new List<MonoBehaviour> ();
		touching.Clear ();
	}

	// Level 0: the showroom and the store.
	public static void Menu ()
	{
		NewScene ();
		CarSelector selector = new GameObject ("CarSelector").AddComponent<CarSelector> ();
		// This is set during loading, before any Awake, because LoadLevel wakes the scene only
		// after this builder returns.
		selector.selectedCar = showroomCar;
		selector.cars = Cars = Row ("Car", 7);
		foreach (GameObject car in Cars) {
			car.transform.parent = selector.transform;
			// On show, not driven: the wheels read its speed.
			TransformCarController body = car.AddComponent<TransformCarController> ();
			// Disabled before waking, so the car never gets Update and keeps speed 0. No OnDisable
			// is sent, since the component is not awake yet.
			body.enabled = false;
			GameObject wheel = new GameObject ("Wheel");
			wheel.transform.parent = car.transform;
			wheel.AddComponent<CarWheel> ().car = body;
		}
		Store = Shop (1, Button ("AdsBt"));
	}

	// Level 1: the race.
	public static void Race ()
	{
		NewScene ();
		GameObject game = new GameObject ("InGameNotifier");
		game.AddComponent<AudioSource> ();
		// There are two AudioSources on one object, and GetComponent<AudioSource> there finds the
		// first one, not the horn.
		AudioSource horn = game.AddComponent<AudioSource> ();
		InGameNotifier notifier = Notifier = game.AddComponent<InGameNotifier> ();
		notifier.hornAudio = horn;

		ChangeCar change = new GameObject ("ChangeCar").AddComponent<ChangeCar> ();
		change.Cars = Cars = Row ("Car", 7);
		change.gui = new GameObject ("CarGUI").AddComponent<CarGUI> ();
		change.DummyCameraTarget = new GameObject ("CameraTarget1").AddComponent<DummyTarget> ();
		change.DummyCameraTarget2 = new GameObject ("CameraTarget2").AddComponent<DummyTarget> ();
		notifier.PlayerCars = Cars.Select (car => car.AddComponent<TransformCarController> ()).ToArray ();
		foreach (GameObject car in Cars)
			car.transform.position = new Vector3 (TransformCarControllerAI.LaneX [1], 0, 0);

		// Both sets start in lanes 1 to 4, at z 30, 45, 60 and 75.
		notifier.AICars = Traffic ("AICar");
		notifier.AICars2Way = Traffic ("AICar2Way");
		// Oncoming pairs 0-1 and 2-3, in lanes 1 and 2; the second of a pair starts further off.
		notifier.AICars2WayOp = new[] { 1, 1, 2, 2 }.Select ((lane, i) => {
			TransformCarControllerAI2Way car = new GameObject ("Oncoming0" + (i + 1)).AddComponent<TransformCarControllerAI2Way> ();
			car.lane = lane;
			car.startAhead = i % 2 == 0 ? 80 : 120;
			traffic.Add (car);
			return car;
		}).ToArray ();

		notifier.Cameras = Cameras = Row ("Camera", 3);
		Cameras [0].SetActive (false);
		Cameras [2].SetActive (false);
		ChangeControl control = new GameObject ("ChangeControl").AddComponent<ChangeControl> ();
		control.Ctrls = notifier.Ctrls = Ctrls = new[] { new GameObject ("Tilt"), new GameObject ("Analog") };
		ChangeEnv change2 = new GameObject ("ChangeEnv").AddComponent<ChangeEnv> ();
		change2.Envs = Envs = Row ("Env", 3);

		notifier.count3 = Widget<UI2DSprite> ("count3", 0);
		notifier.count2 = Widget<UI2DSprite> ("count2", 0);
		notifier.count1 = Widget<UI2DSprite> ("count1", 0);
		notifier.go = Widget<UI2DSprite> ("go", 0);
		notifier.distance = Label ("distance", "0");
		notifier.speed = Label ("speed", "0");
		notifier.score = Label ("score", "0");
		notifier.healthPanel = Widget<UIPanel> ("healthPanel", 1);
		notifier.health = Label ("health", "100", 1, notifier.healthPanel);
		notifier.timer = Widget<UIPanel> ("timer", 0);
		notifier.timerLabel = Label ("timerLabel", "60s", 1, notifier.timer);
		notifier.topSpeedLabel = Label ("topSpeedLabel", "", 0);
		notifier.labelTween = notifier.topSpeedLabel.gameObject.AddComponent<UIPlayTween> ();
		notifier.overtakeLabel = Label ("overtakeLabel", "0", 0);
		notifier.labelTween2 = notifier.overtakeLabel.gameObject.AddComponent<UIPlayTween> ();
		notifier.sp = Widget<UI2DSprite> ("sp", 1);
		notifier.brake = Widget<UI2DSprite> ("brake", 1);
		notifier.tweenPos1 = new GameObject ("tweenPos1").AddComponent<TweenPosition> ();
		notifier.tweenPos2 = new GameObject ("tweenPos2").AddComponent<TweenPosition> ();
		notifier.pause = Button ("pause");
		notifier.cameraButton = Button ("cameraButton");
		notifier.adsBt = Button ("adsBt");
		notifier.carTexture = new GameObject ("carTexture").AddComponent<VehicleRenderers> ();
		notifier.carSelected = new GameObject ("carSelected").AddComponent<ButtonsNotifier> ();

		notifier.PauseScreen = Widget<UIPanel> ("PauseScreen", 0);
		// The toggles have alpha 1 but sit under PauseScreen at alpha 0, so Show hides them until
		// that panel's alpha rises.
		notifier.sound = Widget<UI2DSprite> ("sound", 1, notifier.PauseScreen);
		notifier.music = Widget<UI2DSprite> ("music", 1, notifier.PauseScreen);
		notifier.control01 = Widget<UI2DSprite> ("control01", 1, notifier.PauseScreen);
		notifier.control02 = Widget<UI2DSprite> ("control02", 1, notifier.PauseScreen);
		notifier.popup = Widget<UIPanel> ("popup", 0);
		notifier.popupAds = Widget<UIPanel> ("popupAds", 0);
		UIPanel over = notifier.GameOverScreen = Widget<UIPanel> ("GameOverScreen", 0);
		notifier.GameOverDistance = Label ("GameOverDistance", "0", 1, over);
		notifier.GameOverDistanceMoney = Label ("GameOverDistanceMoney", "0", 1, over);
		notifier.totalSpeed = Label ("totalSpeed", "0", 1, over);
		notifier.totalSpeedMoney = Label ("totalSpeedMoney", "0", 1, over);
		notifier.overtake = Label ("overtake", "0", 1, over);
		notifier.overtakeMoney = Label ("overtakeMoney", "0", 1, over);
		notifier.totalMoney = Label ("totalMoney", "0", 1, over);
		// The race store starts at alpha 0 and uses the notifier's adsBt instead of a second ads
		// button.
		notifier.obj = Store = Shop (0, notifier.adsBt);
	}

	// The store, its coin labels on a panel; the race's store shares the race's ads button.
	static InApp Shop (float alpha, UIButton adsBt)
	{
		InApp store = new GameObject ("InApp").AddComponent<InApp> ();
		store.p = Widget<UIPanel> ("StorePanel", alpha);
		string coins = Shared.Instance.currency.ToString ();
		store.l1 = Label ("coins1", coins, 1, store.p);
		store.l2 = Label ("coins2", coins, 1, store.p);
		store.l3 = Label ("coins3", coins, 1, store.p);
		store.AdsBt = adsBt;
		store.multiplierBt = Button ("multiplierBt", store.p);
		return store;
	}

	public static GameObject[] Row (string prefix, int count)
	{
		// The 0 is literal, so Row("Car", 7) gives Car01 to Car07, and a tenth item would be
		// Car010.
		return Enumerable.Range (1, count).Select (i => new GameObject (prefix + "0" + i)).ToArray ();
	}

	// One car a lane, ahead of the player.
	static TransformCarControllerAI[] Traffic (string prefix)
	{
		return Enumerable.Range (1, 4).Select (lane => {
			TransformCarControllerAI car = new GameObject (prefix + "0" + lane).AddComponent<TransformCarControllerAI> ();
			car.lane = lane;
			car.transform.position = new Vector3 (TransformCarControllerAI.LaneX [lane - 1], 0, 15 + 15 * lane);
			traffic.Add (car);
			return car;
		}).ToArray ();
	}

	/// <summary>
	/// The new() constraint is needed because AddComponent builds the component with new T().
	/// </summary>
	static T Widget<T> (string name, float alpha, UIRect parent = null) where T : UIRect, new()
	{
		T widget = new GameObject (name).AddComponent<T> ();
		widget.alpha = alpha;
		if (parent != null)
			widget.transform.parent = parent.transform;
		ui.Add (widget);
		return widget;
	}

	static UILabel Label (string name, string text, float alpha = 1, UIRect parent = null)
	{
		UILabel label = Widget<UILabel> (name, alpha, parent);
		label.text = text;
		return label;
	}

	// A button with its sprite.
	static UIButton Button (string name, UIRect parent = null)
	{
		// The button lies on a UI2DSprite of alpha 1, so it is listed in ui and is shown while its
		// parents are.
		UIButton button = Widget<UI2DSprite> (name, 1, parent).gameObject.AddComponent<UIButton> ();
		buttons.Add (button);
		return button;
	}
}
