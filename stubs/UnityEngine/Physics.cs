// Stand-in for the Unity engine's physics (not the engine): bodies keep the velocities they are given,
// nothing is simulated. Each step finds colliders that start, keep or stop overlapping and sends the
// trigger and collision messages; rays hit spheres, boxes and mesh triangles.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Rigidbody and the colliders only hold data. Physics.Step, called from the frame loop, pairs
	/// colliders of different root objects where at least one has a body, tests their bounds, and
	/// compares the result with the previous step's pairs to choose the messages.
	/// </summary>
	public class Rigidbody : Component
	{
		public Vector3 velocity, angularVelocity, centerOfMass;
		const float fixedStep = 0.02f;

		public void AddForce (Vector3 force) { AddForce (force, ForceMode.Force); }
		/// <summary>
		/// Mass is ignored, and every mode but Force adds the value straight to velocity, unlike
		/// Unity, which divides by mass for Force and Impulse and scales Acceleration by the step.
		/// </summary>
		public void AddForce (Vector3 force, ForceMode mode) { velocity += mode == ForceMode.Force ? force * fixedStep : force; }
		public void AddForce (float x, float y, float z) { AddForce (new Vector3 (x, y, z)); }
		public void AddTorque (Vector3 torque) { AddTorque (torque, ForceMode.Force); }
		public void AddTorque (Vector3 torque, ForceMode mode) { angularVelocity += mode == ForceMode.Force ? torque * fixedStep : torque; }
		public void AddTorque (float x, float y, float z) { AddTorque (new Vector3 (x, y, z)); }
		public void AddTorque (float x, float y, float z, ForceMode mode) { AddTorque (new Vector3 (x, y, z), mode); }
		public void AddRelativeTorque (Vector3 torque) { AddTorque (transform.rotation * torque); }
	}

	public class FixedJoint : Component
	{
		public Rigidbody connectedBody;
	}

	public class ConfigurableJoint : Component { }

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public int[] triangles = new int[0];
	}

	public class MeshFilter : Component
	{
		public Mesh mesh;
	}

	public class Collision
	{
		public Vector3 relativeVelocity;
		public Collider collider;
		public GameObject gameObject { get { return collider.gameObject; } }
	}

	public abstract class Collider : Component
	{
		public bool isTrigger;

		public Rigidbody attachedRigidbody {
			get {
				for (Transform t = transform; t; t = t.parent)
					if (t.rigidbody) return t.rigidbody;
				return null;
			}
		}

		internal abstract void Bounds (out Vector3 min, out Vector3 max);
		internal abstract bool Raycast (Ray ray, out float distance);

		internal float Scale ()
		{
			float s = 1;
			for (Transform t = transform; t; t = t.parent) s *= Math.Max (Math.Abs (t.localScale.x), Math.Max (Math.Abs (t.localScale.y), Math.Abs (t.localScale.z)));
			return s;
		}

		internal static bool RayBox (Ray ray, Vector3 min, Vector3 max, out float distance)
		{
			float near = 0, far = float.MaxValue;
			distance = 0;
			for (int i = 0; i < 3; i++) {
				float o = ray.origin [i], d = ray.direction [i];
				if (Math.Abs (d) < 1e-6f) {
					if (o < min [i] || o > max [i]) return false;
					continue;
				}
				float t1 = (min [i] - o) / d, t2 = (max [i] - o) / d;
				near = Math.Max (near, Math.Min (t1, t2));
				far = Math.Min (far, Math.Max (t1, t2));
				if (near > far) return false;
			}
			distance = near;
			return true;
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;

		internal override void Bounds (out Vector3 min, out Vector3 max)
		{
			Vector3 c = transform.TransformPoint (center), r = Vector3.one * radius * Scale ();
			min = c - r; max = c + r;
		}

		internal override bool Raycast (Ray ray, out float distance)
		{
			Vector3 oc = ray.origin - transform.TransformPoint (center);
			float r = radius * Scale (), b = Vector3.Dot (oc, ray.direction), disc = b * b - (Vector3.Dot (oc, oc) - r * r);
			distance = disc < 0 ? 0 : Math.Max (0, -b - (float)Math.Sqrt (disc));
			return disc >= 0 && -b + Math.Sqrt (disc) >= 0;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center, size = Vector3.one;

		internal override void Bounds (out Vector3 min, out Vector3 max)
		{
			min = new Vector3 (float.MaxValue, float.MaxValue, float.MaxValue);
			max = -min;
			for (int i = 0; i < 8; i++) {
				Vector3 p = transform.TransformPoint (center + Vector3.Scale (size / 2, new Vector3 ((i & 1) * 2 - 1, (i & 2) - 1, (i & 4) / 2 - 1)));
				min = Vector3.Min (min, p);
				max = Vector3.Max (max, p);
			}
		}

		internal override bool Raycast (Ray ray, out float distance)
		{
			Vector3 min, max;
			Bounds (out min, out max);
			return RayBox (ray, min, max, out distance);
		}
	}

	public class MeshCollider : Collider
	{
		public Mesh sharedMesh;

		internal IEnumerable<Vector3[]> Triangles ()
		{
			if (sharedMesh == null) yield break;
			var v = sharedMesh.vertices.Select (p => transform.TransformPoint (p)).ToArray ();
			var t = sharedMesh.triangles;
			for (int i = 0; i + 2 < t.Length; i += 3) yield return new [] { v [t [i]], v [t [i + 1]], v [t [i + 2]] };
		}

		internal override void Bounds (out Vector3 min, out Vector3 max)
		{
			min = new Vector3 (float.MaxValue, float.MaxValue, float.MaxValue);
			max = -min;
			foreach (var tri in Triangles ())
				foreach (var p in tri) { min = Vector3.Min (min, p); max = Vector3.Max (max, p); }
		}

		internal override bool Raycast (Ray ray, out float distance)
		{
			distance = float.MaxValue;
			foreach (var tri in Triangles ()) {
				Vector3 e1 = tri [1] - tri [0], e2 = tri [2] - tri [0], p = Vector3.Cross (ray.direction, e2);
				float det = Vector3.Dot (e1, p);
				if (Math.Abs (det) < 1e-8f) continue;
				Vector3 s = ray.origin - tri [0], q = Vector3.Cross (s, e1);
				float u = Vector3.Dot (s, p) / det, v = Vector3.Dot (ray.direction, q) / det, d = Vector3.Dot (e2, q) / det;
				if (u >= 0 && v >= 0 && u + v <= 1 && d >= 0) distance = Math.Min (distance, d);
			}
			return distance < float.MaxValue;
		}

		/// <summary>Separating-axis test of a box against each triangle.</summary>
		internal bool Overlaps (Vector3 min, Vector3 max)
		{
			Vector3 c = (min + max) / 2, h = (max - min) / 2;
			foreach (var tri in Triangles ()) {
				Vector3[] v = { tri [0] - c, tri [1] - c, tri [2] - c };
				Vector3[] e = { v [1] - v [0], v [2] - v [1], v [0] - v [2] };
				var axes = new List<Vector3> { Vector3.right, Vector3.up, Vector3.forward, Vector3.Cross (e [0], e [1]) };
				foreach (var edge in e) foreach (var a in axes.Take (3).ToArray ()) axes.Add (Vector3.Cross (a, edge));
				if (axes.All (a => a.magnitude < 1e-6f || Touches (v, h, a))) return true;
			}
			return false;
		}

		static bool Touches (Vector3[] v, Vector3 h, Vector3 a)
		{
			float p0 = Vector3.Dot (v [0], a), p1 = Vector3.Dot (v [1], a), p2 = Vector3.Dot (v [2], a);
			float r = h.x * Math.Abs (a.x) + h.y * Math.Abs (a.y) + h.z * Math.Abs (a.z);
			return Math.Min (p0, Math.Min (p1, p2)) <= r && Math.Max (p0, Math.Max (p1, p2)) >= -r;
		}
	}

	public static class Physics
	{
		public static Vector3 gravity;
		static Dictionary<Tuple<Collider, GameObject, bool>, Collider> touching = new Dictionary<Tuple<Collider, GameObject, bool>, Collider> ();

		internal static void Reset () { gravity = new Vector3 (0, -9.81f, 0); touching.Clear (); }

		static Collider[] Colliders ()
		{
			return Engine.Live ().Where (g => g.activeInHierarchy).SelectMany (g => g.components.OfType<Collider> ()).Where (c => !c.destroyed).ToArray ();
		}

		static bool Overlap (Collider a, Collider b)
		{
			Vector3 amin, amax, bmin, bmax;
			a.Bounds (out amin, out amax);
			b.Bounds (out bmin, out bmax);
			if (amin.x > bmax.x || bmin.x > amax.x || amin.y > bmax.y || bmin.y > amax.y || amin.z > bmax.z || bmin.z > amax.z) return false;
			if (a is MeshCollider && b is MeshCollider) return false;
			if (a is MeshCollider) return ((MeshCollider)a).Overlaps (bmin, bmax);
			if (b is MeshCollider) return ((MeshCollider)b).Overlaps (amin, amax);
			// Spheres and boxes count as touching when their bounding boxes meet, unlike Unity,
			// which tests their exact shapes.
			return true;
		}

		/// <summary>Each collider hears once of each other root object that it starts, keeps or stops touching.</summary>
		internal static void Step ()
		{
			var cols = Colliders ();
			var now = new Dictionary<Tuple<Collider, GameObject, bool>, Collider> ();
			foreach (var a in cols)
				foreach (var b in cols) {
					GameObject root = b.transform.root.gameObject;
					if (root == a.transform.root.gameObject || (!a.attachedRigidbody && !b.attachedRigidbody)) continue;
					var key = Tuple.Create (a, root, a.isTrigger || b.isTrigger);
					if (!now.ContainsKey (key) && Overlap (a, b)) now [key] = b;
				}
			var before = touching;
			touching = now;
			foreach (var p in now) {
				// Triggers get only OnTriggerEnter; OnTriggerStay and OnTriggerExit are never
				// sent, unlike Unity.
				if (p.Key.Item3) {
					if (!before.ContainsKey (p.Key)) Tell (p.Key.Item1, "OnTriggerEnter", p.Value);
				} else Tell (p.Key.Item1, before.ContainsKey (p.Key) ? "OnCollisionStay" : "OnCollisionEnter", Hit (p.Key.Item1, p.Value));
			}
			foreach (var p in before)
				if (!p.Key.Item3 && !now.ContainsKey (p.Key) && p.Key.Item1 && p.Value) Tell (p.Key.Item1, "OnCollisionExit", Hit (p.Key.Item1, p.Value));
		}

		static Collision Hit (Collider self, Collider other)
		{
			Rigidbody a = self.attachedRigidbody, b = other.attachedRigidbody;
			return new Collision { collider = other, relativeVelocity = (a ? a.velocity : Vector3.zero) - (b ? b.velocity : Vector3.zero) };
		}

		static void Tell (Collider c, string message, object info)
		{
			if (!c) return;
			c.gameObject.Send (message, info, true, false);
			Rigidbody r = c.attachedRigidbody;
			if (r && r.gameObject != c.gameObject) r.gameObject.Send (message, info, true, false);
		}

		/// <summary>
		/// The mask -1 includes every layer, unlike Unity, whose default mask skips the Ignore
		/// Raycast layer.
		/// </summary>
		public static bool Raycast (Ray ray, out RaycastHit hit) { return Raycast (ray, out hit, float.MaxValue, -1); }

		public static bool Raycast (Ray ray, out RaycastHit hit, float distance, int layerMask)
		{
			hit = new RaycastHit { distance = float.MaxValue };
			foreach (var c in Colliders ()) {
				float d;
				if ((layerMask & (1 << c.gameObject.layer)) == 0 || !c.Raycast (ray, out d) || d > distance || d >= hit.distance) continue;
				hit = new RaycastHit { collider = c, distance = d, point = ray.origin + ray.direction * d };
			}
			return hit.collider != null;
		}
	}
}
