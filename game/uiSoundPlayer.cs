using UnityEngine;

/// <summary>
/// Receives the menu's PlaySelectSound on the uiSounds object.
/// </summary>
public class uiSoundPlayer : MonoBehaviour {
	
	public void PlaySelectSound () {
		audio.Play();
	}
}
