/*
 * Keeps one music player alive across scene loads; the first instance sets the static hasPlayed
 * and later copies destroy themselves. It plays the menu track in scene 0 and a random track
 * elsewhere. Update starts or stops playback to follow the static muteInt.
 */
using UnityEngine;

[System.Serializable]
public class globalManager : MonoBehaviour {
	
	[System.NonSerialized]
	public static int lvlCount = 21 ;
	[System.NonSerialized]
	public static bool orthoCamera = false ;
	
	[System.NonSerialized]
	public static bool hasPlayed ;
	public bool didPlay ;
	
	
	[System.NonSerialized]
	public static int muteInt ;
	
	public bool pubLiteVersion ;
	[System.NonSerialized]
	public static bool liteVersion = false ;
	
	
	[System.NonSerialized]
	public static bool gameIsPaused = false ;

	
	public AudioSource menuSound1 ;
	public AudioSource menuSound2 ;
	public AudioSource menuSound3 ;

	
	/// <summary>
	/// Code after Destroy still runs, so a duplicate also copies its pubLiteVersion into
	/// liteVersion.
	/// </summary>
	public void Awake () {
		Object.DontDestroyOnLoad(transform.gameObject);
		if (hasPlayed) {
			Destroy (gameObject) ;
		}
		hasPlayed = true ;
		liteVersion = pubLiteVersion ;
	}
	
	public void Start () {
		PlayMusic () ;
	}

	public void SetMuteInt (int newInt) {
		muteInt = newInt ;
	}
	

	public void OnLevelWasLoaded () {
		PlayMusic () ;
	}
	
	public void PlayMusic () {
		Resources.UnloadUnusedAssets() ;
		if (Application.loadedLevel == 0) {
			audio.volume = .5f ;
			audio.clip = Resources.Load("music/menu", typeof(AudioClip)) as AudioClip;
		} else {
			PlayRandomMusic () ;
		}
		audio.Play () ;
	}
	
	public void PlayRandomMusic () {
		audio.volume = .25f ;
		// Random.Range(0, 6) yields 0 to 5, so the path ends in 1 to 6.
		audio.clip = Resources.Load("music/"+(1+Random.Range(0, 6)), typeof(AudioClip)) as AudioClip;
	}
	
	public void muteMusic () {
		audio.volume = 0 ;
	}
	
	public void unmuteMusic () {
		// Unmuting restores the volume PlayMusic gives the scene's track, only when muteInt is 0.
		if (muteInt == 0) {
			audio.volume = Application.loadedLevel == 0 ? .5f : .25f ;
		}
	}
	
	/// <summary>
	/// Any muteInt above 0 stops playback, and Play after Stop restarts the clip.
	/// </summary>
	public void Update () {
		didPlay = hasPlayed ;
		if (muteInt > 0) {
			if (audio.isPlaying) {
				audio.Stop () ;
			}
		} else {
			if (!audio.isPlaying) {
				audio.Play();
			}
		}
	}
	
	
}
