// Stand-in for the Unity engine's services (not the engine): time, input fed by the host, screen,
// random numbers, logging, in-memory player prefs, placeholder resources and scene loading.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class Time
	{
		public static float time, deltaTime = 0.02f, timeScale = 1;
	}

	public struct Touch
	{
		public Vector2 position;
	}

	/// <summary>Keys, mouse buttons, the mouse, touches and the accelerometer, as the host sets them.</summary>
	public static class Input
	{
		static HashSet<KeyCode> held = new HashSet<KeyCode> (), fresh = new HashSet<KeyCode> (), pressed = new HashSet<KeyCode> ();
		public static Vector3 mousePosition, acceleration;
		public static Touch[] touches = new Touch[0];
		public static int touchCount { get { return touches.Length; } }
		public static bool GetKey (KeyCode key) { return held.Contains (key); }
		public static bool GetKeyDown (KeyCode key) { return pressed.Contains (key); }
		public static bool GetMouseButtonDown (int button) { return pressed.Contains (KeyCode.Mouse0 + button); }

		/// <summary>A key that goes down counts as pressed in the next frame.</summary>
		public static void SetKey (KeyCode key, bool down) { if (!down) held.Remove (key); else if (held.Add (key)) fresh.Add (key); }
		internal static void BeginFrame () { pressed = fresh; fresh = new HashSet<KeyCode> (); }
		internal static void Reset ()
		{
			held.Clear (); fresh.Clear (); pressed.Clear ();
			mousePosition = acceleration = Vector3.zero;
			touches = new Touch[0];
		}
	}

	public static class Screen
	{
		public static int width = 1280, height = 720;
	}

	public static class Random
	{
		static System.Random generator = new System.Random ();
		public static int seed { set { generator = new System.Random (value); } }
		public static int Range (int min, int max) { return max <= min ? min : generator.Next (min, max); }
		public static float Range (float min, float max) { return min + (float)generator.NextDouble () * (max - min); }
	}

	public static class Debug
	{
		public static void Log (object message) { Console.WriteLine (message); }
		public static void LogError (object message) { Console.WriteLine ("Error: " + message); }
		public static void DrawLine (Vector3 start, Vector3 end, Color color) { }
	}

	/// <summary>Player prefs kept in memory for the run.</summary>
	public static class PlayerPrefs
	{
		public static SortedDictionary<string, object> values = new SortedDictionary<string, object> ();
		public static bool HasKey (string key) { return values.ContainsKey (key); }
		static T Get<T> (string key, T otherwise) { object v; return values.TryGetValue (key, out v) && v is T ? (T)v : otherwise; }
		public static int GetInt (string key) { return Get (key, 0); }
		public static float GetFloat (string key) { return Get (key, 0f); }
		public static string GetString (string key) { return Get (key, ""); }
		public static void SetInt (string key, int value) { values [key] = value; }
		public static void SetFloat (string key, float value) { values [key] = value; }
		public static void SetString (string key, string value) { values [key] = value; }
		public static void DeleteAll () { values.Clear (); }
	}

	public static class Resources
	{
		/// <summary>Art and sound are not shipped: a blank placeholder named by its path.</summary>
		public static Object Load (string path, Type type)
		{
			var o = (Object)Activator.CreateInstance (type);
			o.name = path;
			return o;
		}
		public static void UnloadUnusedAssets () { }
	}

	public static class Application
	{
		public static string dataPath = "";
		public static int loadedLevel;
		public static void LoadLevel (int index) { Engine.pendingLevel = index; }
		public static void LoadLevel (string name) { Engine.LoadLevel (name); }
	}
}
