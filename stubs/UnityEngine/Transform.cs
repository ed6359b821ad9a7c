// Stand-in for the Unity engine's Transform (not the engine): local and world placement through the
// parent chain, found by name paths.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Keeps each object's placement relative to its parent and derives world position and rotation
	/// by walking up the parent chain. Setting parent keeps world position and rotation but leaves
	/// localScale unchanged, unlike Unity, which also keeps the world scale.
	/// </summary>
	public class Transform : Component
	{
		internal Transform parentTransform;
		internal List<Transform> children = new List<Transform> ();
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		/// <summary>Setting the parent keeps the world position and rotation, as Unity does.</summary>
		public Transform parent {
			get { return parentTransform; }
			set {
				Vector3 p = position;
				Quaternion r = rotation;
				if (parentTransform) parentTransform.children.Remove (this);
				parentTransform = value;
				if (value) value.children.Add (this);
				position = p;
				rotation = r;
			}
		}

		public Transform root { get { return parentTransform ? parentTransform.root : this; } }

		public Vector3 position {
			get { return parentTransform ? parentTransform.TransformPoint (localPosition) : localPosition; }
			set { localPosition = parentTransform ? parentTransform.InverseTransformPoint (value) : value; }
		}

		public Quaternion rotation {
			get { return parentTransform ? parentTransform.rotation * localRotation : localRotation; }
			set { localRotation = parentTransform ? Quaternion.Inverse (parentTransform.rotation) * value : value; }
		}

		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler (value); } }

		public Vector3 TransformPoint (Vector3 p)
		{
			Vector3 local = localPosition + localRotation * Vector3.Scale (localScale, p);
			return parentTransform ? parentTransform.TransformPoint (local) : local;
		}

		public Vector3 InverseTransformPoint (Vector3 p)
		{
			if (parentTransform) p = parentTransform.InverseTransformPoint (p);
			Vector3 v = Quaternion.Inverse (localRotation) * (p - localPosition);
			return new Vector3 (v.x / localScale.x, v.y / localScale.y, v.z / localScale.z);
		}

		public void Translate (Vector3 v) { Translate (v, Space.Self); }
		public void Translate (Vector3 v, Space space) { position += space == Space.Self ? rotation * v : v; }
		public void Rotate (Vector3 eulers) { localRotation = localRotation * Quaternion.Euler (eulers); }
		public void Rotate (float x, float y, float z) { Rotate (new Vector3 (x, y, z)); }

		/// <summary>Finds a descendant by a path of names such as "a/b/c".</summary>
		public Transform Find (string path)
		{
			Transform t = this;
			foreach (var part in path.Split ('/')) {
				t = t.children.FirstOrDefault (c => c.gameObject.name == part);
				if (t == null) return null;
			}
			return t;
		}

		internal IEnumerable<Transform> Hierarchy ()
		{
			yield return this;
			foreach (var c in children.ToArray ())
				foreach (var d in c.Hierarchy ()) yield return d;
		}
	}
}
