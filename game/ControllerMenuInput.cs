/*
 * Runs the controller-driven front menu. Each frame, Update reads currentMenuLocation and calls
 * the matching handler for the home, settings or level-select panel, and each handler polls every
 * connected controller. Handlers change panels through panelMgr and then start TransitionToPanel,
 * which sets the None state for one second so that no handler runs during the change. On the
 * level-select pages a highlight transform steps over a button grid; Fire1 raycasts from the
 * highlight to the level button behind it and loads that level after a short delay if the
 * PlayerPrefs unlock values allow it. The mute setting in PlayerPrefs is mirrored to muteButton
 * and to the globalManager object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ControllerMenuInput : MonoBehaviour {
	
	/// <summary>
	/// Refreshed from OuyaBridge.devices at the start of every Update; the input loops poll
	/// joystick names "Joy1" to "JoyN", so a count of 2 reads Joy1 and Joy2, and a count of 0 reads
	/// no buttons at all.
	/// </summary>
	int controllerCount;
	
	enum MenuLocation{
		Home, LevelSelect1, LevelSelect2, Settings, None
	}
	/// <summary>
	/// While this is None, Update calls no handler, so all menu input is ignored.
	/// </summary>
	MenuLocation currentMenuLocation;
	
	public UIPanelManager panelMgr;
	public Transform buttonHighlight;
	List<Vector3> buttonPositions;
	
	public GameObject uiSounds;
	
	public UIStateToggleBtn muteButton;
	
	//joystick variables
	bool hasReleasedJoystickUp = true;
	bool hasReleasedJoystickRight = true;
	bool hasReleasedJoystickDown = true;
	bool hasReleasedJoystickLeft = true;
	
	/// <summary>
	/// One grid step in world units; the bounds in GoRight, GoLeft, GoUp and GoDown are set against
	/// this step and highlightA1Pos.
	/// </summary>
	float movementAmount = 1.875f;
	/// <summary>
	/// A stick value beyond plus or minus 0.4 counts as a press.
	/// </summary>
	float menuAnalogDeadzone = 0.4f;
	/// <summary>
	/// Start position of the highlight on the grid, applied again by SetControllerPanel and
	/// InitializeHighlight.
	/// </summary>
	Vector3 highlightA1Pos = new Vector3(-3.800975f, 4.217713f, -3.56102f);
	// Use this for initialization
	void Start () {
		
		currentMenuLocation = MenuLocation.Home;
		// The highlight stays hidden until TransitionToPanel reaches a level-select page.
		buttonHighlight.renderer.enabled = false;
		ConfigureMute();
	}
	
	/// <summary>
	/// Index 1 or 2 opens level-select page one or two; any other index only moves the highlight
	/// back to its start position.
	/// </summary>
	public void SetControllerPanel(int index){
		
		buttonHighlight.position = highlightA1Pos;
		
		Debug.Log("setting panel: " + index);
		if(index == 1){
			StartCoroutine(TransitionToPanel(MenuLocation.LevelSelect1));
		}else if(index == 2){
			StartCoroutine(TransitionToPanel(MenuLocation.LevelSelect2));
		}
	}
	
	IEnumerator TransitionToPanel(MenuLocation newLocation){
		
		// WaitForSeconds uses scaled time, so a time scale of 0 would leave the coroutine waiting
		// forever; setting it to 1 lets the one-second wait finish.
		Time.timeScale = 1;
		buttonHighlight.renderer.enabled = false;
		
		// StartCoroutine runs this code up to the first yield at once, so the state is None before
		// the caller's next line runs.
		currentMenuLocation = MenuLocation.None;
		yield return new WaitForSeconds(1f);
		
		currentMenuLocation = newLocation;
		
		// Home and settings leave the highlight hidden.
		if(newLocation == MenuLocation.LevelSelect1 ||
			newLocation == MenuLocation.LevelSelect2){
				buttonHighlight.renderer.enabled = true;
				
			}
	}
	
	void Update () {
		
		controllerCount = OuyaBridge.devices.Length;
		
		if(currentMenuLocation == MenuLocation.LevelSelect1 ||
			currentMenuLocation == MenuLocation.LevelSelect2){
			
			LevelSelectInput();
			
		}else if(currentMenuLocation == MenuLocation.Settings){
				
			SettingsInput();
				
		}else if(currentMenuLocation == MenuLocation.Home){
			
			HomeInput();
		}
		
		
	}
	
	void LevelSelectInput(){
		
		// Flags are gathered from every source before any action runs, so each action fires at
		// most once per frame even when several controllers press it.
		bool aIsDown = false, 
		leftIsDown = false, 
		rightIsDown = false, 
		upIsDown = false, 
		downIsDown = false, 
		oIsDown = false,
		lbIsDown = false,
		rbIsDown = false,
		luIsDown = false;
		
		//joystick controls with deadZone
		if(OuyaInput.GetAxis("Joy1 Axis 1") < -menuAnalogDeadzone && hasReleasedJoystickLeft){
			// Only Joy1's stick is read, while the D-pad and buttons below are read from every
			// controller.
			leftIsDown = true;
			hasReleasedJoystickLeft = false;
		}else if(OuyaInput.GetAxis("Joy1 Axis 1") > -menuAnalogDeadzone && hasReleasedJoystickLeft == false){
			hasReleasedJoystickLeft = true;
		}
		
		if(OuyaInput.GetAxis("Joy1 Axis 1") > menuAnalogDeadzone && hasReleasedJoystickRight){
			rightIsDown = true;
			hasReleasedJoystickRight = false;
		}else if(OuyaInput.GetAxis("Joy1 Axis 1") < menuAnalogDeadzone && hasReleasedJoystickRight == false){
			hasReleasedJoystickRight = true;
		}
		
		if(OuyaInput.GetAxis("Joy1 Axis 2") > menuAnalogDeadzone && hasReleasedJoystickUp){
			upIsDown = true;
			hasReleasedJoystickUp = false;
		}else if(OuyaInput.GetAxis("Joy1 Axis 2") < menuAnalogDeadzone && hasReleasedJoystickUp == false){
			hasReleasedJoystickUp = true;
		}
		
		if(OuyaInput.GetAxis("Joy1 Axis 2") < -menuAnalogDeadzone && hasReleasedJoystickDown){
			downIsDown = true;
			hasReleasedJoystickDown = false;
		}else if(OuyaInput.GetAxis("Joy1 Axis 2") > -menuAnalogDeadzone && hasReleasedJoystickDown == false){
			hasReleasedJoystickDown = true;
		}
		
		// Fire1 confirms, Fire2 buys, Jump goes back, and triggers or bumpers change page.
		for(int i=1; i < controllerCount+1; i++){
		
			if(OuyaInput.GetButtonDown("Joy" + i + " Fire1")){
				aIsDown = true;
			}
			if(OuyaInput.GetButtonDown("Joy" + i + " Fire2")){
				luIsDown = true;
			}
			if(OuyaInput.GetButtonDown("Joy" + i + " DPadLeft")){
				leftIsDown = true;
			}
			if(OuyaInput.GetButtonDown("Joy" + i + " DPadRight")){
				rightIsDown = true;
			}
			if(OuyaInput.GetButtonDown("Joy" + i + " DPadUp")){
				upIsDown = true;
			}
			if(OuyaInput.GetButtonDown("Joy" + i + " DPadDown")){
				downIsDown = true;
			}
			if(OuyaInput.GetButtonDown("Joy" + i + " Jump")){
				oIsDown = true;
			}
			if(OuyaInput.GetButtonDown("Joy" + i + " LeftTrigger") ||
				OuyaInput.GetButtonDown("Joy" + i + " LeftBumper")){
					lbIsDown = true;
				}
			if(OuyaInput.GetButtonDown("Joy" + i + " RightTrigger") ||
				OuyaInput.GetButtonDown("Joy" + i + " RightBumper")){
					rbIsDown = true;
				}
				
		}
		
		// CheckButtonPress runs before the moves, so the raycast uses the highlight position from
		// before this frame's step.
		if(aIsDown){
			CheckButtonPress();
		}
		if(leftIsDown){
			GoLeft();
		}
		if(rightIsDown){
			GoRight();
		}
		if(upIsDown){
			GoUp();
		}
		if(downIsDown){
			GoDown();
		}
		if(oIsDown){
			// After this call the state is already None, so a bumper pressed in the same frame
			// fails the page checks in LevelPanelRight and LevelPanelLeft.
			LevelSelectToHome();
		}
		if(rbIsDown){
			LevelPanelRight();
		}
		if(lbIsDown){
			LevelPanelLeft();
		}
		if(luIsDown){
			BuyProduct();
		}
	}
	
	void BuyProduct(){
		// Sent to this same GameObject, so another component on it must handle PurchaseProduct.
		gameObject.SendMessage("PurchaseProduct", "mainunlock");
	}
	
	void LevelPanelRight(){
		// Works only from page one; the right bumper does nothing on page two.
		if(currentMenuLocation == MenuLocation.LevelSelect1){
			panelMgr.BringIn("levelSelectPanel2");
			StartCoroutine(TransitionToPanel(MenuLocation.LevelSelect2));
			PlayMenuSound();
		}
	}
	
	void LevelPanelLeft(){
		if(currentMenuLocation == MenuLocation.LevelSelect2){
			panelMgr.BringIn("levelSelectPanel");
			StartCoroutine(TransitionToPanel(MenuLocation.LevelSelect1));
			PlayMenuSound();
		}
	}
	
	void LevelSelectToHome(){
		panelMgr.BringIn("mainMenuPanel");
		StartCoroutine(TransitionToPanel(MenuLocation.Home));
		PlayMenuSound();
	}
	
	void GoRight(){
		
		// Starting from x -3.80, steps of 1.875 give -1.93, -0.05, 1.82 and 3.70; the last one
		// stops further moves, so there are five columns.
		if(buttonHighlight.position.x < 2.5f){
			buttonHighlight.Translate(Vector3.right * movementAmount, Space.World);
		}
	}
	
	void GoLeft(){
		
		if(buttonHighlight.position.x > -2.5f){
			buttonHighlight.Translate(Vector3.right * -movementAmount, Space.World);
		}
	}
	
	void GoUp(){
		
		if(buttonHighlight.position.y < 3.3f){
			buttonHighlight.Translate(Vector3.up * movementAmount, Space.World);
		}
	}
	
	void GoDown(){
		
		// Starting from y 4.22, steps go to 2.34 and then 0.47; GoUp refuses at 4.22 because it
		// needs y below 3.3, so there are three rows.
		if(buttonHighlight.position.y > 1.2f){
			buttonHighlight.Translate(Vector3.up * -movementAmount, Space.World);
		}
	}
	
	/// <summary>
	/// Creates the list on the first call and stores each point moved by -15.208941 on x and +0.2
	/// on z.
	/// </summary>
	public void AddButtonLocation(Vector3 newPos){
		
		if(buttonPositions == null){
			buttonPositions = new List<Vector3>();
		}
		
		newPos += (Vector3.right * -15.208941f);
		newPos += (Vector3.forward * 0.2f);
		
		
		buttonPositions.Add(newPos);
	}
	
	public void InitializeHighlight(){
	
		buttonHighlight.position = highlightA1Pos;
	}
	
	void CheckButtonPress(){
		
		Debug.Log("Check button");
		
		// The ray starts 2 units behind the highlight on z and points along +z; mask value 1 hits
		// only layer 0.
		Ray oneRay = new Ray(buttonHighlight.position + (Vector3.forward * -2), Vector3.forward);
		RaycastHit oneHit;
		
		LayerMask onlyButtons = 1;
		
		if(Physics.Raycast(oneRay, out oneHit, 2000f, onlyButtons)){
			// The level loads 0.5 seconds later, through DelayedLevelLoad.
			StartCoroutine(DelayedLevelLoad(oneHit.transform));
		}else{
			Debug.Log("didn't hit anything with button highlight");
		}
	}
	
	void PlayMenuSound(){
		uiSounds.SendMessage("PlaySelectSound");
	}
	
	IEnumerator DelayedLevelLoad(Transform target){
		yield return new WaitForSeconds(0.5f);
		LoadLevel(target);
	}
	
	void LoadLevel(Transform target){
		
		UIButton selectedButton = target.gameObject.GetComponent<UIButton>();
		// The button's Data must hold a boxed int for this cast to work.
		int lvl = (int)selectedButton.Data;
		
		int unlockedLevel = PlayerPrefs.GetInt("levelUnlocked");
		
		// Level 1 is always allowed; PlayerPrefs.GetInt returns 0 for a missing key. Example:
		// levelUnlocked 12 without HasMainUnlock lets level 10 load, while level 11 passes this
		// check and is stopped by the next one.
		if(lvl <= unlockedLevel || lvl == 1){

			if(PlayerPrefs.GetInt("HasMainUnlock") == 0 && lvl > 10){
				return;
			}
			
			PlayMenuSound();
			gameObject.SendMessage("pickLevel", lvl);

		}
	}
	
	void HomeInput(){
		
		bool oIsDown = false, 
		startIsDown = false;
		
		for(int i=1; i < controllerCount+1; i++){
		
			if(OuyaInput.GetButtonDown("Joy" + i + " Fire1")){
				startIsDown = true;
			}
			if(OuyaInput.GetButtonDown("Joy" + i + " Fire2")){
				oIsDown = true;
			}

		}
		
		// The else-if means Fire1 wins when Fire1 and Fire2 are pressed in the same frame.
		if(startIsDown){
			HomeToLevelSelect();
		}else if(oIsDown){
			HomeToSettings();
		}
		
	}
	
	void HomeToSettings(){
		PlayMenuSound();
		panelMgr.BringIn("settingsPanel");
		StartCoroutine(TransitionToPanel(MenuLocation.Settings));
	}
	
	void HomeToLevelSelect(){
		PlayMenuSound();
		panelMgr.BringIn("levelSelectPanel");
		StartCoroutine(TransitionToPanel(MenuLocation.LevelSelect1));
	}
	
	void SettingsInput(){
		
		bool yIsDown = false, 
		oIsDown = false;
		
		for(int i=1; i < controllerCount+1; i++){
		
			if(OuyaInput.GetButtonDown("Joy" + i + " Fire3")){
				yIsDown = true;
			}
			if(OuyaInput.GetButtonDown("Joy" + i + " Jump")){
				oIsDown = true;
			}

		}
		
		// Jump (back) wins over the Fire3 mute toggle.
		if(oIsDown){
			SettingsToHome();
		}else if(yIsDown){
			ToggleMute();
		}
		
	}
	
	void SettingsToHome(){
		
		panelMgr.BringIn("mainMenuPanel");
		StartCoroutine(TransitionToPanel(MenuLocation.Home));
		PlayMenuSound();
	}
	
	void ToggleMute(){
		
		// 1 minus the value flips 0 to 1 and 1 to 0.
		PlayerPrefs.SetInt("muteSetting", 1 - PlayerPrefs.GetInt("muteSetting"));
		ConfigureMute();
	}
	
	void ConfigureMute(){
		
		// Creates the key as 0 (unmuted) on first use, so that the reads below and ToggleMute
		// start from a known value.
		if(!PlayerPrefs.HasKey("muteSetting")){
			PlayerPrefs.SetInt("muteSetting", 0);
		}
		
		if(PlayerPrefs.GetInt("muteSetting") == 0){
			muteButton.SetToggleState("muteNone");
		}else{
			muteButton.SetToggleState("muteMusic");
		}
		
		GameObject.Find("globalManager").SendMessage("SetMuteInt", PlayerPrefs.GetInt("muteSetting"));
	}
}
