// Replacement for the UnityScript runtime: the growable Array and parseInt that the game's scripts
// call.
using System;
using System.Collections.Generic;

namespace UnityScript.Lang
{
	/// <summary>A list of any values that grows when an index past its end is set.</summary>
	public class Array
	{
		List<object> items = new List<object> ();
		public int length { get { return items.Count; } }
		public void Clear () { items.Clear (); }

		public object this [int index] {
			get { return items [index]; }
			set {
				while (items.Count <= index) items.Add (null);
				items [index] = value;
			}
		}

		/// <summary>A typed array of the items; vectors convert between two and three components.</summary>
		public System.Array ToBuiltin (Type type)
		{
			var result = System.Array.CreateInstance (type, items.Count);
			for (int i = 0; i < items.Count; i++) {
				object v = items [i];
				if (type == typeof(UnityEngine.Vector2) && v is UnityEngine.Vector3) v = (UnityEngine.Vector2)(UnityEngine.Vector3)v;
				if (type == typeof(UnityEngine.Vector3) && v is UnityEngine.Vector2) v = (UnityEngine.Vector3)(UnityEngine.Vector2)v;
				result.SetValue (v, i);
			}
			return result;
		}
	}

	public static class UnityBuiltins
	{
		/// <summary>The leading whole number of the text, or 0 where there is none.</summary>
		public static int parseInt (string value)
		{
			int n = 0, i = 0;
			string s = value.Trim ();
			bool negative = s.StartsWith ("-");
			if (negative) i = 1;
			for (; i < s.Length && char.IsDigit (s [i]); i++) n = n * 10 + (s [i] - '0');
			return negative ? -n : n;
		}
	}
}
