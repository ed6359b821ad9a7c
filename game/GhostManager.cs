/*
 * Records the player's bike on a timed InvokeRepeating loop, saves the body path to PlayerPrefs
 * under keys built from the current level name, and replays it by moving ghostOrb. SetCurrentLevel
 * should be called before recording or saving, because every key includes the level name.
 * StartRecording also starts playback whenever a saved ghost exists for the level.
 */
using UnityEngine;
using System.Collections.Generic;

public class GhostManager : MonoBehaviour {

	
	//record pieces
	List<Vector2> activeBodyPositions;
	List<Vector2> activeBodyAngles;
	List<Vector2> activeWheelAPositions;
	List<Vector2> activeWheelBPositions;
	Transform activeBody;
	Transform activeWheelA;
	Transform activeWheelB;
	bool isRecording;
	public Transform ghostBody;
	public Transform ghostWheelA;
	public Transform ghostWheelB;
	int recordInt;
	string currentLevelName = string.Empty;
	/// <summary>
	/// One interval drives both Record and Play, so playback moves one sample per tick at the rate
	/// it was recorded.
	/// </summary>
	float recordingTick = 1f/30f; //cycles over "tick" per second
	
	//save
	Vector2[] savedBodyPositions;
	List<Vector2> savedBodyAngles;
	List<Vector2> savedWheelAPositions;
	List<Vector2> savedWheelBPositions;
	
	//playback
	bool isPlaying;
	int playInt;
	public Transform ghostOrb;
	float newestPlayback;
	
	//debug
	public GameObject pathMarker;
	//interpolate
	Vector3[] savedBodyPositionsSmoothed;
	Vector3[] savedBodyAnglesSmoothed;
	Vector3[] savedWheelAPositionsSmoothed;
	Vector3[] savedWheelBPositionsSmoothed;
	float smoothFactor = 3f;
	int fixedStep = 2;
	
	public void SetCurrentLevel (string lvlName){
		currentLevelName = lvlName;
	}
	
	public void StartRecording (Transform target){
		
		activeBody = target;
		activeWheelA = target.Find("rWA/B WHEEL/Wheel/wheelSprite");
		activeWheelB = target.Find("fWA/F WHEEL/Wheel/wheelSprite");
		
		// CancelInvoke with no arguments stops every repeating invoke on this behaviour, including
		// an earlier Record or Play, so a restart never runs doubled ticks.
		CancelInvoke();
		
		activeBodyPositions = new List<Vector2>();
		activeBodyAngles = new List<Vector2>();
		activeWheelAPositions = new List<Vector2>();
		activeWheelBPositions = new List<Vector2>();
		
		isRecording = true;
		recordInt = 0;
		InvokeRepeating("Record", 0, recordingTick);
		
		// The version key only exists once SaveRecording has run for this level.
		if(PlayerPrefs.HasKey("Level" + currentLevelName + "GhostVersion")){
			PlayRecording();
		}
		
	}
	
	void Record(){
		
		// Recording ends by itself when the target or a wheel has been destroyed.
		if(activeBody == null || activeWheelA == null || activeWheelB == null){
			StopRecording();
			return;
		}
		
		// Samples keep z as x and y as y; world x is not recorded.
		activeBodyPositions.Add(new Vector2(activeBody.position.z, activeBody.position.y));
		activeBodyAngles.Add(new Vector2(activeBody.eulerAngles.x, activeBody.eulerAngles.y));
		activeWheelAPositions.Add(new Vector2(activeWheelA.position.z, activeWheelA.position.y));
		activeWheelBPositions.Add(new Vector2(activeWheelB.position.z, activeWheelB.position.y));
		
	}
	
	public void StopRecording(){
		
		isRecording = false;
		// This also stops a running Play loop, since both share CancelInvoke.
		CancelInvoke();
	}
	
	public void SaveRecording(){
		
		Vector2[] recording = new Vector2[activeBodyPositions.Count];
		
		//saves the whole record
		for(int Iterator = 0; Iterator < activeBodyPositions.Count; Iterator++){
			recording[Iterator] = activeBodyPositions[Iterator];
		}
		
		//save record version number (1)
		PlayerPrefs.SetString("Level" + currentLevelName + "GhostName", OuyaBridge.activeGamerUuid);
		
		PlayerPrefs.SetFloat("Level" + currentLevelName + "GhostVersion", 1f);
		// Only body positions are written; the angle and wheel lists stay in memory.
		PlayerPrefsX.SetVector2Array("Level" + currentLevelName + "GhostRecording", recording);
		
	}
	
	public void PlayRecording(){
		
		savedBodyPositions = PlayerPrefsX.GetVector2Array("Level" + currentLevelName + "GhostRecording");
		
		isPlaying = true;
		playInt = 0;
		
		InvokeRepeating("Play", 0, recordingTick);
		
		Debug.Log("Play Replay");
		
	}
	
	void Play(){
		
		// Past the last sample the orb stays where it is, although Play keeps being invoked.
		if(playInt + 1 > savedBodyPositions.Length){
			return;
		}
		
		// A sample (12, 3) places the orb at (-20, 3, 12), putting the stored z and y back into
		// their axes.
		ghostOrb.position = new Vector3(-20f, savedBodyPositions[playInt].y, savedBodyPositions[playInt].x);
		
		playInt += 1;
	}
	
	void FixedUpdate () {
		
	}
}
