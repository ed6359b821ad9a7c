// Stand-in for the Unity engine's cameras, renderers, text, lights, sound and immediate-mode GUI (not
// the engine): they keep the state the game gives them; nothing is drawn and no sound is made.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Material : Object
	{
		public Color color = Color.white;
		public Vector2 mainTextureScale = new Vector2 (1, 1);
	}

	public class Texture2D : Object { }
	public class AudioClip : Object { }

	public class Camera : Behaviour
	{
		public bool orthographic;
		public float orthographicSize = 5, fieldOfView = 60;

		public static Camera main {
			get { return Engine.Live ().Where (g => g.tag == "MainCamera" && g.activeInHierarchy).Select (g => g.camera).FirstOrDefault (c => c && c.enabled); }
		}

		/// <summary>A ray through a screen pixel (from the bottom left), for either projection.</summary>
		public Ray ScreenPointToRay (Vector3 pixel)
		{
			float nx = (pixel.x - Screen.width / 2f) / (Screen.height / 2f), ny = (pixel.y - Screen.height / 2f) / (Screen.height / 2f);
			Quaternion r = transform.rotation;
			Vector3 right = r * Vector3.right, up = r * Vector3.up, forward = r * Vector3.forward;
			if (orthographic) return new Ray (transform.position + (right * nx + up * ny) * orthographicSize, forward);
			float t = (float)Math.Tan (fieldOfView * Mathf.Deg2Rad / 2);
			return new Ray (transform.position, forward + (right * nx + up * ny) * t);
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material sharedMaterial;
		Material instance;

		/// <summary>The renderer's own copy of its shared material, made on first use.</summary>
		public Material material {
			get {
				if (instance == null) {
					instance = new Material ();
					if (sharedMaterial != null) { instance.color = sharedMaterial.color; instance.mainTextureScale = sharedMaterial.mainTextureScale; }
				}
				return instance;
			}
		}

		/// <summary>Nothing is drawn: a renderer counts as seen while it is enabled and active.</summary>
		public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
		internal override Component Copy () { var r = (Renderer)base.Copy (); r.instance = null; return r; }
	}

	public class MeshRenderer : Renderer { }

	public class LineRenderer : Renderer
	{
		public Vector3[] positions = new Vector3[2];
		public void SetPosition (int index, Vector3 position) { positions [index] = position; }
	}

	public class TextMesh : Component
	{
		public string text = "";
		public float characterSize = 1;
	}

	public class Light : Behaviour
	{
		public float intensity = 1;
		public Color color = Color.white;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1, pitch = 1;
		public bool mute;
		bool playing;
		public bool isPlaying { get { return playing; } }
		public void Play () { playing = true; }
		public void Stop () { playing = false; }
		public void PlayOneShot (AudioClip clip) { PlayOneShot (clip, 1); }
		public void PlayOneShot (AudioClip clip, float volumeScale) { }
	}

	public sealed class GUILayoutOption { }

	public sealed class Event
	{
		public static Event current { get { return new Event (); } }
		/// <summary>GUI space: y counts from the top, and inside a GUILayout area from the area's corner.</summary>
		public Vector2 mousePosition { get { return new Vector2 (Input.mousePosition.x - GUI.area.x, Screen.height - Input.mousePosition.y - GUI.area.y); } }
	}

	/// <summary>Immediate-mode GUI. The host presses a button by label or types into the n-th text field of the next pass; each pass lists what it drew.</summary>
	public static class GUI
	{
		public static Color contentColor;
		public static string click, typeText;
		public static int typeField;
		public static List<string> widgets = new List<string> ();
		static string pressing, typing;
		static int typingField, fields;
		internal static int areas;
		internal static Rect area;

		internal static void Reset () { click = typeText = pressing = typing = null; typeField = 0; widgets.Clear (); areas = 0; }
		internal static void BeginPass ()
		{
			pressing = click; typing = typeText; typingField = typeField;
			click = typeText = null;
			widgets = new List<string> ();
			fields = 0;
		}
		internal static void EndBehaviour ()
		{
			if (areas != 0) Debug.LogError ("GUI Error: You are pushing more GUIClips than you are popping. Make sure they are balanced");
			areas = 0;
			area = new Rect ();
		}
		internal static bool Press (string label)
		{
			if (pressing != label) return false;
			pressing = null;
			return true;
		}
		internal static string Type (string text)
		{
			fields++;
			if (typing == null || fields != typingField) return text;
			string t = typing;
			typing = null;
			return t;
		}
		public static void Label (Rect position, Texture2D image) { widgets.Add ("[icon]"); }
	}

	public static class GUILayout
	{
		public static void BeginArea (Rect area) { GUI.areas++; GUI.area = area; }
		public static void EndArea () { GUI.areas--; GUI.area = new Rect (); }
		public static void Space (float pixels) { }
		public static GUILayoutOption Width (float width) { return new GUILayoutOption (); }
		public static void Label (string text) { GUI.widgets.Add (text); }
		public static bool Button (string text, params GUILayoutOption[] options) { GUI.widgets.Add ("[" + text + "]"); return GUI.Press (text); }
		public static bool Toggle (bool value, string text) { GUI.widgets.Add ("[" + (value ? "x" : " ") + "] " + text); return GUI.Press (text) ? !value : value; }
		public static string TextField (string text, int maxLength)
		{
			text = GUI.Type (text);
			if (text.Length > maxLength) text = text.Substring (0, maxLength);
			GUI.widgets.Add ("[text: " + text + "]");
			return text;
		}
	}
}
