// Replacement for the PlayerPrefsX helper: arrays of Vector2 kept in PlayerPrefs as text.
using System.Globalization;
using System.Linq;
using UnityEngine;

public static class PlayerPrefsX
{
	public static void SetVector2Array (string key, Vector2[] values)
	{
		PlayerPrefs.SetString (key, string.Join (";", values.Select (v => v.x.ToString ("R", CultureInfo.InvariantCulture) + "," + v.y.ToString ("R", CultureInfo.InvariantCulture))));
	}

	/// <summary>An unknown key gives an empty array.</summary>
	public static Vector2[] GetVector2Array (string key)
	{
		string text = PlayerPrefs.GetString (key);
		if (text == "") return new Vector2[0];
		return text.Split (';').Select (p => p.Split (',')).Select (p => new Vector2 (float.Parse (p [0], CultureInfo.InvariantCulture), float.Parse (p [1], CultureInfo.InvariantCulture))).ToArray ();
	}
}
