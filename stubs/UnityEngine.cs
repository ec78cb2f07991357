// Stand-in for the Unity engine (UnityEngine): the members the game's scripts call, run with Unity's life
// cycle, scaled time, invokes and coroutines; PlayerPrefs kept in a key=value file. Engine is the host side
// that the example and the tests use where the player would load scenes and touch the screen.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	public struct Vector3
	{
		public float x, y, z;

		public Vector3 (float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 zero { get { return new Vector3 (0, 0, 0); } }

		public static Vector3 one { get { return new Vector3 (1, 1, 1); } }
	}

	public struct Quaternion
	{
		public Vector3 eulerAngles;

		public static Quaternion Euler (Vector3 euler)
		{
			// Euler stores the angles unchanged. Unity converts them to a quaternion and reads
			// eulerAngles back in the range 0 to 360.
			Quaternion rotation;
			rotation.eulerAngles = euler;
			return rotation;
		}
	}

	public static class Time
	{
		public static float timeScale = 1;
		internal static double now;

		public static float deltaTime { get; internal set; }

		public static float time { get { return (float)now; } }
	}

	public static class Debug
	{
		public static void Log (object message)
		{
			Console.WriteLine (message);
		}

		public static void LogError (object message)
		{
			Console.WriteLine ("Error: " + message);
		}
	}

	public class Component
	{
		static readonly Dictionary<string, MethodInfo> messages = new Dictionary<string, MethodInfo> ();
		internal bool awake;

		public GameObject gameObject { get; internal set; }

		public Transform transform { get { return gameObject.transform; } }

		public T[] GetComponents<T> () where T : class
		{
			return gameObject.GetComponents<T> ();
		}

		// Calls a message method by name, private ones of base classes too; an exception is logged and the frame goes on.
		internal void Send (string message)
		{
			string key = GetType ().FullName + "." + message;
			MethodInfo method;
			if (!messages.TryGetValue (key, out method)) {
				for (Type type = GetType (); method == null && type != null; type = type.BaseType)
					method = type.GetMethod (message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				messages [key] = method;
			}
			if (method == null)
				return;
			try {
				method.Invoke (this, null);
			} catch (TargetInvocationException e) {
				Debug.LogError (e.InnerException);
			}
		}
	}

	public class Behaviour : Component
	{
		bool isEnabled = true;
		internal bool started;

		public bool enabled {
			get { return isEnabled; }
			set {
				if (isEnabled == value)
					return;
				isEnabled = value;
				if (awake && gameObject.activeInHierarchy)
					Send (value ? "OnEnable" : "OnDisable");
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		public void Invoke (string methodName, float time)
		{
			InvokeRepeating (methodName, time, 0);
		}

		public void InvokeRepeating (string methodName, float time, float repeatRate)
		{
			Engine.invokes.Add (new Engine.Call { owner = this, method = methodName, due = Time.now + time, repeat = repeatRate });
		}

		public void CancelInvoke (string methodName)
		{
			foreach (Engine.Call call in Engine.invokes.Where (c => c.owner == this && c.method == methodName).ToArray ()) {
				call.cancelled = true;
				Engine.invokes.Remove (call);
			}
		}

		public void StartCoroutine (IEnumerator routine)
		{
			// Nothing is returned, and any yield other than WaitForSeconds, null included, counts
			// as zero seconds and can resume in the same frame. Unity returns a Coroutine and
			// resumes after yield null on the next frame.
			Engine.Step (routine);
		}

		public static T FindObjectOfType<T> () where T : class
		{
			return Engine.objects.Where (go => go.activeInHierarchy).Select (go => go.GetComponent<T> ()).FirstOrDefault (c => c != null);
		}
	}

	public class Transform : Component
	{
		Transform parentTransform;
		readonly List<Transform> children = new List<Transform> ();

		/// <summary>
		/// Position and scale belong to each object alone: a child neither moves nor scales with
		/// its parent, unlike Unity's world position.
		/// </summary>
		public Vector3 position { get; set; }

		public Quaternion localRotation { get; set; }

		public Vector3 localScale { get; set; } = Vector3.one;

		public Transform parent {
			get { return parentTransform; }
			set {
				if (parentTransform != null)
					parentTransform.children.Remove (this);
				parentTransform = value;
				if (value != null)
					value.children.Add (this);
			}
		}

		internal IEnumerable<Transform> Children { get { return children; } }

		public Transform FindChild (string name)
		{
			return children.Find (child => child.gameObject.name == name);
		}
	}

	public class GameObject
	{
		public string name;
		internal readonly List<Component> components = new List<Component> ();
		bool active = true;

		public GameObject (string name)
		{
			this.name = name;
			Engine.objects.Add (this);
			transform = AddComponent<Transform> ();
		}

		public Transform transform { get; private set; }

		public GameObject gameObject { get { return this; } }

		public bool activeSelf { get { return active; } }

		public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		public void SetActive (bool value)
		{
			bool was = activeInHierarchy;
			active = value;
			if (Engine.loading || was == activeInHierarchy)
				return;
			if (value)
				Engine.Activate (this, false);
			else
				Engine.Deactivate (this, true);
		}

		public T AddComponent<T> () where T : Component, new()
		{
			T component = new T ();
			component.gameObject = this;
			components.Add (component);
			if (!Engine.loading && transform != null && activeInHierarchy)
				Engine.Activate (this, true);
			return component;
		}

		public T GetComponent<T> () where T : class
		{
			return components.OfType<T> ().FirstOrDefault ();
		}

		public T[] GetComponents<T> () where T : class
		{
			return components.OfType<T> ().ToArray ();
		}

		public void SendMessage (string methodName)
		{
			// A message that no component answers is dropped silently here, where Unity's
			// SendMessage logs an error by default. Only parameterless methods are called.
			foreach (Component component in components.ToArray ())
				component.Send (methodName);
		}
	}

	public class WaitForSeconds
	{
		internal readonly float seconds;

		public WaitForSeconds (float seconds)
		{
			this.seconds = seconds;
		}
	}

	public class AudioSource : Behaviour
	{
		public float volume = 1;
		public float pitch = 1;
		public bool ignoreListenerVolume;

		/// <summary>
		/// Play does nothing here, while Unity's Play starts the source's clip.
		/// </summary>
		public void Play ()
		{
		}
	}

	public static class AudioListener
	{
		public static float volume = 1;
	}

	public static class Application
	{
		public static string loadedLevelName { get { return Engine.levels [Engine.loadedLevel].Key; } }

		public static void LoadLevelAsync (int index)
		{
			// The level loads at the end of the current frame, and nothing is returned. Unity's
			// LoadLevelAsync returns an AsyncOperation and loads over later frames.
			Engine.pendingLevel = index;
		}

		public static void LoadLevelAsync (string name)
		{
			Engine.pendingLevel = Engine.levels.FindIndex (level => level.Key == name);
		}
	}

	public static class PlayerPrefs
	{
		static string file = "playerprefs.txt";
		static Dictionary<string, string> values;

		// Host side: the next read loads this file, as another phone would.
		public static void Open (string path)
		{
			file = path;
			values = null;
		}

		static Dictionary<string, string> Values {
			get {
				if (values == null) {
					values = new Dictionary<string, string> ();
					if (File.Exists (file))
						foreach (string line in File.ReadAllLines (file))
							if (line.Contains ("="))
								values [line.Substring (0, line.IndexOf ('='))] = line.Substring (line.IndexOf ('=') + 1);
				}
				return values;
			}
		}

		static void Set (string key, string value)
		{
			Values [key] = value;
			// Each set rewrites the whole file at once. Unity keeps changes in memory until
			// PlayerPrefs.Save or quitting.
			File.WriteAllLines (file, values.Select (pair => pair.Key + "=" + pair.Value));
		}

		public static string GetString (string key, string defaultValue)
		{
			string value;
			return Values.TryGetValue (key, out value) ? value : defaultValue;
		}

		public static void SetString (string key, string value)
		{
			Set (key, value);
		}

		public static int GetInt (string key, int defaultValue)
		{
			int value;
			return int.TryParse (GetString (key, null), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
		}

		public static void SetInt (string key, int value)
		{
			Set (key, value.ToString (CultureInfo.InvariantCulture));
		}

		public static float GetFloat (string key, float defaultValue)
		{
			float value;
			return float.TryParse (GetString (key, null), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
		}

		public static void SetFloat (string key, float value)
		{
			Set (key, value.ToString (CultureInfo.InvariantCulture));
		}
	}

	public static class Input
	{
		internal static HashSet<string> pressed = new HashSet<string> (), down = new HashSet<string> ();
		internal static readonly HashSet<string> held = new HashSet<string> ();
		internal static readonly Dictionary<string, float> axes = new Dictionary<string, float> ();

		public static bool GetButtonDown (string buttonName)
		{
			// A name never pressed reads false, and axes take their set value at once. Unity
			// throws for a button or axis missing from the Input Manager and eases keyboard axes
			// toward their value.
			return down.Contains (buttonName);
		}

		public static bool GetButton (string buttonName)
		{
			return held.Contains (buttonName) || down.Contains (buttonName);
		}

		public static float GetAxis (string axisName)
		{
			float value;
			return axes.TryGetValue (axisName, out value) ? value : 0;
		}
	}

	public static class Social
	{
		public static ISocialPlatform Active = new Local ();

		public static ILocalUser localUser { get { return Active.localUser; } }

		public static void ReportScore (long score, string board, Action<bool> callback)
		{
			Active.ReportScore (score, board, callback);
		}
	}

	// Host side: levels, frames and input, as the engine and the player would drive them.
	public static class Engine
	{
		internal class Call
		{
			public MonoBehaviour owner;
			public string method;
			public double due;
			public float repeat;
			public bool cancelled;
		}

		internal class Routine
		{
			public IEnumerator routine;
			public double resume;
		}

		internal static readonly List<KeyValuePair<string, Action>> levels = new List<KeyValuePair<string, Action>> ();
		internal static readonly List<GameObject> objects = new List<GameObject> ();
		internal static readonly List<Call> invokes = new List<Call> ();
		static readonly List<Routine> routines = new List<Routine> ();
		internal static bool loading;
		internal static int loadedLevel, pendingLevel = -1;

		// A fresh start: the scene dropped, no levels, time 0 at full speed, no input, PlayerPrefs from this file.
		public static void Reset (string prefsFile)
		{
			Drop ();
			levels.Clear ();
			pendingLevel = -1;
			Time.now = 0;
			Time.timeScale = 1;
			Input.pressed.Clear ();
			Input.held.Clear ();
			Input.axes.Clear ();
			AudioListener.volume = 1;
			Social.Active = new Local ();
			PlayerPrefs.Open (prefsFile);
		}

		// Levels are numbered in the order they are added; build makes the scene's objects.
		public static void AddLevel (string name, Action build)
		{
			levels.Add (new KeyValuePair<string, Action> (name, build));
		}

		// Drops the scene with its invokes and coroutines, builds the level, then wakes every active object.
		public static void LoadLevel (int index)
		{
			Action build = levels [index].Value;
			Drop ();
			loadedLevel = index;
			loading = true;
			build ();
			loading = false;
			foreach (GameObject go in objects.ToArray ())
				if (go.activeInHierarchy)
					Activate (go, true);
		}

		// The active objects get OnDisable, as when a scene is unloaded.
		static void Drop ()
		{
			// Only OnDisable is sent here. Unity also sends OnDestroy to the components of an
			// unloaded scene.
			foreach (GameObject go in objects.Where (o => o.activeInHierarchy).ToArray ())
				Deactivate (go, false);
			objects.Clear ();
			invokes.Clear ();
			routines.Clear ();
		}

		public static void Frames (int count)
		{
			for (int i = 0; i < count; i++)
				Frame ();
		}

		// The button is down for the next frame only.
		public static void Press (string button)
		{
			Input.pressed.Add (button);
		}

		public static void Hold (string button)
		{
			Input.pressed.Add (button);
			Input.held.Add (button);
		}

		public static void Release (string button)
		{
			Input.held.Remove (button);
		}

		public static void SetAxis (string axis, float value)
		{
			Input.axes [axis] = value;
		}

		static void Frame ()
		{
			// Every frame counts as one sixtieth of a second scaled by timeScale, so deltaTime is
			// 0 while paused. Unity measures each frame's real length.
			Time.deltaTime = Time.timeScale / 60f;
			Time.now += Time.deltaTime;
			Input.down = Input.pressed;
			Input.pressed = new HashSet<string> ();
			foreach (Behaviour behaviour in Running ())
				if (!behaviour.started) {
					behaviour.started = true;
					behaviour.Send ("Start");
				}
			foreach (Behaviour behaviour in Running ())
				if (behaviour.started)
					behaviour.Send ("Update");
			foreach (Call call in invokes.ToArray ())
				if (!call.cancelled && call.due <= Time.now + 1e-6) {
					if (call.repeat > 0)
						call.due += call.repeat;
					else
						invokes.Remove (call);
					call.owner.Send (call.method);
				}
			foreach (Routine routine in routines.ToArray ())
				if (routine.resume <= Time.now + 1e-6) {
					routines.Remove (routine);
					Step (routine.routine);
				}
			foreach (Behaviour behaviour in Running ())
				if (behaviour.started)
					behaviour.Send ("LateUpdate");
			Input.down.Clear ();
			if (pendingLevel >= 0) {
				int level = pendingLevel;
				pendingLevel = -1;
				LoadLevel (level);
			}
		}

		static IEnumerable<Behaviour> Running ()
		{
			return objects.ToArray ().Where (go => go.activeInHierarchy).SelectMany (go => go.components.OfType<Behaviour> ().ToArray ()).Where (b => b.awake && b.enabled);
		}

		// Runs a coroutine to its next yield and keeps it until that wait is over.
		internal static void Step (IEnumerator routine)
		{
			try {
				if (!routine.MoveNext ())
					return;
			} catch (Exception e) {
				Debug.LogError (e);
				return;
			}
			WaitForSeconds wait = routine.Current as WaitForSeconds;
			routines.Add (new Routine { routine = routine, resume = Time.now + (wait != null ? wait.seconds : 0) });
		}

		// Awake, then OnEnable, for the components of an object that has become active; woken ones only
		// get OnEnable again when the object itself was switched on (not woken), children included.
		internal static void Activate (GameObject go, bool woken)
		{
			foreach (Component component in go.components.ToArray ()) {
				if (!go.activeInHierarchy || (woken && component.awake))
					continue;
				if (!component.awake) {
					component.awake = true;
					component.Send ("Awake");
				}
				Behaviour behaviour = component as Behaviour;
				if (behaviour != null && behaviour.enabled && go.activeInHierarchy)
					behaviour.Send ("OnEnable");
			}
			if (!woken)
				foreach (Transform child in go.transform.Children.ToArray ())
					if (child.gameObject.activeSelf)
						Activate (child.gameObject, false);
		}

		internal static void Deactivate (GameObject go, bool children)
		{
			foreach (Behaviour behaviour in go.components.OfType<Behaviour> ().ToArray ())
				if (behaviour.awake && behaviour.enabled)
					behaviour.Send ("OnDisable");
			if (children)
				foreach (Transform child in go.transform.Children.ToArray ())
					if (child.gameObject.activeSelf)
						Deactivate (child.gameObject, true);
		}
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		bool authenticated { get; }

		void Authenticate (Action<bool> callback);
	}

	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }

		void ReportScore (long score, string board, Action<bool> callback);
	}

	// The platform in force until a plug-in activates its own: it signs nobody in and keeps no score.
	public class Local : ISocialPlatform, ILocalUser
	{
		public ILocalUser localUser { get { return this; } }

		public bool authenticated { get { return false; } }

		public void Authenticate (Action<bool> callback)
		{
			// This answers false and signs nobody in. Unity's local platform signs in a local user
			// and answers true.
			callback (false);
		}

		public void ReportScore (long score, string board, Action<bool> callback)
		{
			// No score is kept, and the answer is false. Unity's local platform stores the score
			// and answers true for a signed-in user.
			callback (false);
		}
	}
}

namespace UnityEngine.UI
{
	// The scripts name this namespace and use none of its types.
	public class Text : Behaviour
	{
	}
}
