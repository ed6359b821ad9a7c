// Stand-in for the Unity engine's object model (not the engine): objects, components, messages,
// coroutines and the frame loop that the host drives. Nothing is rendered and nothing moves by itself.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Game objects live in one static list that Engine owns. The host registers scene builder
	/// actions and drives Engine.Frame, which runs Start, FixedUpdate and physics, Update,
	/// coroutines, repeating invokes and OnGUI, then destroys queued objects and loads any pending
	/// scene. Prefabs stay in that list, but Live skips them until Instantiate copies them.
	/// </summary>
	public class Object
	{
		internal bool destroyed;
		string objectName = "";
		public virtual string name { get { return objectName; } set { objectName = value; } }

		static bool Alive (Object o) { return !ReferenceEquals (o, null) && !o.destroyed; }
		public static implicit operator bool (Object o) { return Alive (o); }
		public static bool operator == (Object a, Object b) { return Alive (a) || Alive (b) ? ReferenceEquals (a, b) : true; }
		public static bool operator != (Object a, Object b) { return !(a == b); }
		public override bool Equals (object o) { return o is Object ? this == (Object)o : o == null && !Alive (this); }
		public override int GetHashCode () { return base.GetHashCode (); }

		public static void Destroy (Object o) { if (Alive (o)) Engine.destroyQueue.Add (o); }
		public static void DontDestroyOnLoad (Object o) { ((o as Component) ? ((Component)o).gameObject : (GameObject)o).transform.root.gameObject.keep = true; }
		/// <summary>
		/// A Component passed here throws an invalid cast, unlike Unity, which clones the
		/// component's game object and returns the copied component.
		/// </summary>
		public static Object Instantiate (Object original) { return Engine.Instantiate ((GameObject)original, null); }
		public static Object Instantiate (Object original, Vector3 position, Quaternion rotation)
		{
			return Engine.Instantiate ((GameObject)original, t => { t.position = position; t.rotation = rotation; });
		}
	}

	public sealed class GameObject : Object
	{
		internal List<Component> components = new List<Component> ();
		internal bool activeSelf = true, isPrefab, keep;
		public string tag = "Untagged";
		public int layer;
		public Transform transform { get; internal set; }

		public GameObject (string name) : this (name, true) { }
		internal GameObject (string name, bool withTransform)
		{
			this.name = name;
			isPrefab = Engine.buildingPrefab;
			Engine.objects.Add (this);
			if (withTransform) Attach (new Transform ());
		}

		internal void Attach (Component c) { c.go = this; components.Add (c); if (c is Transform) transform = (Transform)c; }

		/// <summary>
		/// Setting this only flips the flag, so OnEnable and OnDisable are not called, unlike
		/// Unity, which sends them when an object is activated or deactivated.
		/// </summary>
		public bool active { get { return activeSelf; } set { activeSelf = value; } }
		public bool activeInHierarchy { get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
		internal bool live { get { return !destroyed && !isPrefab; } }

		public Component AddComponent (Type type)
		{
			var c = (Component)Activator.CreateInstance (type);
			Attach (c);
			if (!isPrefab) Engine.Awaken (new [] { c });
			return c;
		}
		public T AddComponent<T> () where T : Component { return (T)AddComponent (typeof(T)); }

		public Component GetComponent (Type type) { return components.FirstOrDefault (c => !c.destroyed && type.IsInstanceOfType (c)); }
		public T GetComponent<T> () where T : Component { return (T)GetComponent (typeof(T)); }
		public Component GetComponentInChildren (Type type) { return GetComponentsInChildren (type).FirstOrDefault (); }
		public T[] GetComponentsInChildren<T> () where T : Component { return GetComponentsInChildren (typeof(T)).Cast<T> ().ToArray (); }
		internal IEnumerable<Component> GetComponentsInChildren (Type type)
		{
			return transform.Hierarchy ().Where (t => t.gameObject.activeInHierarchy).SelectMany (t => t.gameObject.components).Where (c => !c.destroyed && type.IsInstanceOfType (c));
		}

		public Renderer renderer { get { return GetComponent<Renderer> (); } }
		public AudioSource audio { get { return GetComponent<AudioSource> (); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody> (); } }
		public Camera camera { get { return GetComponent<Camera> (); } }

		/// <summary>Calls the method on every behaviour of this object; a missing argument is dropped.</summary>
		public void SendMessage (string methodName) { Send (methodName, null, false, true); }
		public void SendMessage (string methodName, object value) { Send (methodName, value, true, true); }
		internal void Send (string methodName, object value, bool hasValue, bool requireReceiver)
		{
			bool received = false;
			foreach (var b in components.OfType<MonoBehaviour> ().ToArray ()) {
				MethodInfo m = Engine.FindMethod (b.GetType (), methodName);
				if (m == null || b.destroyed) continue;
				received = true;
				var ps = m.GetParameters ();
				object[] args = ps.Length == 0 ? null : new [] { hasValue ? Engine.Convert (value, ps [0].ParameterType) : null };
				Engine.CallMethod (b, m, args);
			}
			if (!received && requireReceiver) Debug.LogError ("SendMessage " + methodName + " has no receiver!");
		}

		/// <summary>
		/// Only exact names match here, while Unity also accepts a slash-separated path through the
		/// hierarchy.
		/// </summary>
		public static GameObject Find (string name) { return Engine.Live ().FirstOrDefault (g => g.name == name && g.activeInHierarchy); }
		public static GameObject[] FindGameObjectsWithTag (string tag) { return Engine.Live ().Where (g => g.tag == tag && g.activeInHierarchy).ToArray (); }
	}

	public class Component : Object
	{
		internal GameObject go;
		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public override string name { get { return go.name; } set { go.name = value; } }
		public Renderer renderer { get { return go.renderer; } }
		public AudioSource audio { get { return go.audio; } }
		public Rigidbody rigidbody { get { return go.rigidbody; } }
		public Camera camera { get { return go.camera; } }
		public Component GetComponent (Type type) { return go.GetComponent (type); }
		public T GetComponent<T> () where T : Component { return go.GetComponent<T> (); }
		public Component GetComponentInChildren (Type type) { return go.GetComponentInChildren (type); }
		public T[] GetComponentsInChildren<T> () where T : Component { return go.GetComponentsInChildren<T> (); }
		/// <summary>
		/// This is a shallow copy of every field, private ones included. Instantiate then remaps
		/// object references, arrays and List&lt;Transform&gt;. Other lists and reference fields
		/// stay shared with the original, unlike Unity, which copies serialized data.
		/// </summary>
		internal virtual Component Copy () { return (Component)MemberwiseClone (); }
	}

	public class Behaviour : Component
	{
		/// <summary>
		/// This is a plain field: changing it calls neither OnEnable nor OnDisable, unlike Unity.
		/// </summary>
		public bool enabled = true;
	}

	public sealed class WaitForSeconds
	{
		internal float seconds;
		public WaitForSeconds (float seconds) { this.seconds = seconds; }
	}

	public sealed class Coroutine
	{
		internal IEnumerator routine;
		internal MonoBehaviour owner;
		internal bool done;
		internal int frame;
		internal float resumeAt;
		internal Coroutine waitFor;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;
		public Coroutine StartCoroutine (IEnumerator routine) { return Engine.StartCoroutine (this, routine); }
		public void InvokeRepeating (string methodName, float time, float repeatRate)
		{
			Engine.invokes.Add (new Engine.Invocation { owner = this, method = methodName, next = Time.time + time, rate = repeatRate });
		}
		public void CancelInvoke () { Engine.invokes.RemoveAll (i => i.owner == this); }
		public static void print (object message) { Debug.Log (message); }
		internal override Component Copy ()
		{
			var c = (MonoBehaviour)base.Copy ();
			c.awoken = c.started = false;
			return c;
		}
	}

	/// <summary>The frame loop, scenes and prefabs, driven by the host.</summary>
	public static class Engine
	{
		internal static List<GameObject> objects = new List<GameObject> ();
		internal static List<Object> destroyQueue = new List<Object> ();
		internal static List<Coroutine> coroutines = new List<Coroutine> ();
		internal static List<Invocation> invokes = new List<Invocation> ();
		internal static List<MonoBehaviour> awakeQueue;
		internal static bool buildingPrefab;
		internal static int frameCount;
		static Dictionary<int, string> sceneNames = new Dictionary<int, string> ();
		static Dictionary<int, Action> sceneBuilders = new Dictionary<int, Action> ();
		internal static int? pendingLevel;
		static Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo> ();

		internal class Invocation { public MonoBehaviour owner; public string method; public float next, rate; }

		/// <summary>Forgets every object, scene, coroutine, input and time, as a new run of the game starts.</summary>
		public static void Reset ()
		{
			objects.Clear (); destroyQueue.Clear (); coroutines.Clear (); invokes.Clear ();
			sceneNames.Clear (); sceneBuilders.Clear ();
			pendingLevel = null; frameCount = 0; awakeQueue = null;
			Time.time = 0; Time.timeScale = 1; Time.deltaTime = 0.02f;
			Input.Reset (); GUI.Reset (); Physics.Reset ();
			Application.loadedLevel = 0;
		}

		public static void AddScene (int index, string name, Action builder) { sceneNames [index] = name; sceneBuilders [index] = builder; }

		/// <summary>Builds prefabs: objects kept out of the scene until it is instantiated.</summary>
		public static void Prefabs (Action build)
		{
			buildingPrefab = true;
			try { build (); } finally { buildingPrefab = false; }
		}

		public static IEnumerable<GameObject> Live () { return objects.Where (g => g.live).ToArray (); }

		internal static void LoadLevel (string name)
		{
			foreach (var s in sceneNames) if (s.Value == name) { pendingLevel = s.Key; return; }
			Debug.LogError ("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
		}

		/// <summary>Destroys all but the kept objects, builds the scene (the Awake of every component it adds waits until it is
		/// built) and tells the survivors.</summary>
		public static void LoadScene (int index)
		{
			pendingLevel = null;
			var survivors = Live ().Where (g => g.transform.root.gameObject.keep).ToList ();
			foreach (var g in Live ().Except (survivors)) DestroyNow (g);
			coroutines.RemoveAll (c => !c.owner);
			invokes.RemoveAll (i => !i.owner);
			Application.loadedLevel = index;
			awakeQueue = new List<MonoBehaviour> ();
			try { sceneBuilders [index] (); } finally {
				var built = awakeQueue;
				awakeQueue = null;
				Awaken (built.ToArray ());
			}
			foreach (var g in survivors)
				foreach (var b in g.components.OfType<MonoBehaviour> ().ToArray ()) {
					MethodInfo m = FindMethod (b.GetType (), "OnLevelWasLoaded");
					if (m != null) CallMethod (b, m, m.GetParameters ().Length == 0 ? null : new object[] { index });
				}
		}

		internal static void Awaken (IEnumerable<Component> list)
		{
			// Awake and OnEnable run here even for disabled behaviours and inactive objects,
			// unlike Unity, which waits until the object is active and calls OnEnable only on
			// enabled behaviours.
			foreach (var b in list.OfType<MonoBehaviour> ()) {
				if (awakeQueue != null) { awakeQueue.Add (b); continue; }
				if (b.awoken || b.destroyed) continue;
				b.awoken = true;
				Call (b, "Awake");
				if (!b.destroyed) Call (b, "OnEnable");
			}
		}

		internal static GameObject Instantiate (GameObject original, Action<Transform> place)
		{
			var map = new Dictionary<Object, Object> ();
			var made = new List<Component> ();
			GameObject root = null;
			foreach (var t in original.transform.Hierarchy ()) {
				var g = new GameObject (t.gameObject.name, false) { tag = t.gameObject.tag, layer = t.gameObject.layer, activeSelf = t.gameObject.activeSelf, isPrefab = false };
				if (root == null) root = g;
				map [t.gameObject] = g;
				foreach (var c in t.gameObject.components.Where (c => !c.destroyed)) {
					var copy = c.Copy ();
					g.Attach (copy);
					map [c] = copy;
					made.Add (copy);
				}
			}
			foreach (var c in made) Remap (c, map);
			root.transform.parentTransform = null;
			root.name = original.name + "(Clone)";
			if (place != null) place (root.transform);
			Awaken (made);
			return root;
		}

		static void Remap (object o, Dictionary<Object, Object> map)
		{
			for (Type t = o.GetType (); t != null && t != typeof(object); t = t.BaseType)
				foreach (var f in t.GetFields (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					object v = f.GetValue (o);
					if (v is Object && map.ContainsKey ((Object)v)) f.SetValue (o, map [(Object)v]);
					else if (v is Array) {
						var a = (Array)((Array)v).Clone ();
						for (int i = 0; i < a.Length; i++)
							if (a.GetValue (i) is Object && map.ContainsKey ((Object)a.GetValue (i))) a.SetValue (map [(Object)a.GetValue (i)], i);
						f.SetValue (o, a);
					} else if (v is List<Transform>) f.SetValue (o, ((List<Transform>)v).Select (x => (Transform)map [x]).ToList ());
				}
		}

		/// <summary>One frame of 0.02 s game time, scaled by Time.timeScale.</summary>
		public static void Frame ()
		{
			frameCount++;
			Time.deltaTime = 0.02f * Time.timeScale;
			Time.time += Time.deltaTime;
			Input.BeginFrame ();
			RunStarts ();
			if (Time.timeScale > 0) {
				CallAll ("FixedUpdate");
				Physics.Step ();
			}
			CallAll ("Update");
			RunCoroutines ();
			RunInvokes ();
			GUI.BeginPass ();
			foreach (var b in Behaviours ()) {
				Call (b, "OnGUI");
				GUI.EndBehaviour ();
			}
			FlushDestroys ();
			if (pendingLevel.HasValue) LoadScene (pendingLevel.Value);
		}

		static IEnumerable<MonoBehaviour> Behaviours ()
		{
			return Live ().Where (g => g.activeInHierarchy).SelectMany (g => g.components.OfType<MonoBehaviour> ()).Where (b => b.enabled && b.started && !b.destroyed).ToArray ();
		}

		static void RunStarts ()
		{
			MonoBehaviour[] fresh;
			while ((fresh = Live ().Where (g => g.activeInHierarchy).SelectMany (g => g.components.OfType<MonoBehaviour> ()).Where (b => b.enabled && !b.started && !b.destroyed).ToArray ()).Length > 0)
				foreach (var b in fresh) {
					b.started = true;
					Call (b, "Start");
				}
		}

		static void CallAll (string method) { foreach (var b in Behaviours ()) if (!b.destroyed) Call (b, method); }

		internal static MethodInfo FindMethod (Type type, string name)
		{
			string key = type.FullName + "." + name;
			MethodInfo m;
			if (!methods.TryGetValue (key, out m)) {
				for (Type t = type; m == null && t != typeof(MonoBehaviour); t = t.BaseType)
					m = t.GetMethods (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where (x => x.Name == name).OrderBy (x => x.GetParameters ().Length).FirstOrDefault ();
				methods [key] = m;
			}
			return m;
		}

		static void Call (MonoBehaviour b, string name)
		{
			MethodInfo m = FindMethod (b.GetType (), name);
			if (m != null) CallMethod (b, m, null);
		}

		internal static void CallMethod (MonoBehaviour b, MethodInfo m, object[] args)
		{
			object result;
			try {
				result = m.Invoke (b, args);
			} catch (TargetInvocationException e) {
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture (e.InnerException).Throw ();
				throw;
			}
			if (result is IEnumerator) StartCoroutine (b, (IEnumerator)result);
		}

		internal static object Convert (object value, Type type)
		{
			if (value == null || type.IsInstanceOfType (value)) return value;
			return System.Convert.ChangeType (value, type, System.Globalization.CultureInfo.InvariantCulture);
		}

		internal static Coroutine StartCoroutine (MonoBehaviour owner, IEnumerator routine)
		{
			var c = new Coroutine { routine = routine, owner = owner };
			Step (c);
			if (!c.done) coroutines.Add (c);
			return c;
		}

		static void Step (Coroutine c)
		{
			c.waitFor = null;
			c.resumeAt = 0;
			c.frame = frameCount;
			if (!c.routine.MoveNext ()) { c.done = true; return; }
			object y = c.routine.Current;
			if (y is WaitForSeconds) c.resumeAt = Time.time + ((WaitForSeconds)y).seconds;
			else if (y is Coroutine) c.waitFor = (Coroutine)y;
			else if (y is IEnumerator) c.waitFor = StartCoroutine (c.owner, (IEnumerator)y);
		}

		static void RunCoroutines ()
		{
			foreach (var c in coroutines.ToArray ()) {
				// Only a destroyed owner or object ends a coroutine here, while Unity also stops
				// it when the object is deactivated.
				if (!c.owner || !c.owner.gameObject) c.done = true;
				if (c.done || c.frame == frameCount || Time.time < c.resumeAt || (c.waitFor != null && !c.waitFor.done)) continue;
				Step (c);
			}
			coroutines.RemoveAll (c => c.done);
		}

		static void RunInvokes ()
		{
			foreach (var i in invokes.ToArray ()) {
				if (!i.owner) { invokes.Remove (i); continue; }
				if (Time.time + 1e-4f < i.next || !invokes.Contains (i)) continue;
				i.next += i.rate;
				Call (i.owner, i.method);
			}
		}

		static void FlushDestroys ()
		{
			var queue = destroyQueue.ToArray ();
			destroyQueue.Clear ();
			foreach (var o in queue) {
				if (o.destroyed) continue;
				if (o is GameObject) DestroyNow ((GameObject)o);
				else {
					var c = (Component)o;
					if (c is MonoBehaviour && c.gameObject.activeInHierarchy) Call ((MonoBehaviour)c, "OnDisable");
					c.destroyed = true;
					c.gameObject.components.Remove (c);
				}
			}
		}

		/// <summary>
		/// OnDestroy is sent neither here nor in FlushDestroys, unlike Unity, which calls it on
		/// destroyed behaviours.
		/// </summary>
		static void DestroyNow (GameObject g)
		{
			if (g.transform.parent) g.transform.parent.children.Remove (g.transform);
			foreach (var t in g.transform.Hierarchy ().ToArray ()) {
				foreach (var b in t.gameObject.components.OfType<MonoBehaviour> ().ToArray ())
					if (!b.destroyed && b.awoken && t.gameObject.activeInHierarchy) Call (b, "OnDisable");
				foreach (var c in t.gameObject.components) c.destroyed = true;
				t.gameObject.destroyed = true;
				objects.Remove (t.gameObject);
			}
		}
	}
}
