using UnityEngine;

/// <summary>
/// Receives the menu's pickLevel and loads the game scene on that level.
/// </summary>
public class levelPicker : MonoBehaviour {
	
	public void pickLevel (int lvl) {
		levelParser.levelName = "" + lvl;
		Application.LoadLevel(1);
	}
}
