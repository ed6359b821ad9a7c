/*
 * Reads every connected controller during a level and routes input by state: gameplay, pause, win,
 * or lose and pre-lose. Other objects change the state through SetMenuLocation with integer codes,
 * and commands go out by SendMessage to objects looked up by name (_manager, levelNode,
 * panelManger) and to the bike and wheels. Update handles presses and menus, while FixedUpdate
 * handles held inputs (accelerate, brake, nudge) in any state and mirrors them into static flags
 * on virtualButtonHandlerCS. Fire2 respawns in every state.
 */
using UnityEngine;
using System.Collections;

public class InputManager : MonoBehaviour {
	
	public GameObject[] wheels;
	public GameObject bike;
	public GameObject lvlParser;
	
	int controllerCount;
	
	enum MenuLocation{
		Gameplay, Pause, Win, Lose, PreLose, None
	}
	MenuLocation currentMenuLocation;
	
	public Renderer nudgeEffectRight;
	public Renderer nudgeEffectLeft;
	public float nudgeDeadZone = 0.05f;
	/// <summary>
	/// Static, so shared by all instances; set by codes 4 and 5 of SetMenuLocation.
	/// </summary>
	public static bool canSkip = false;
	
	// Use this for initialization
	void Start () {
		
		currentMenuLocation = MenuLocation.Gameplay;	
	}
	
	void FindLevelParser(){
		lvlParser = GameObject.Find("levelNode");
	}
	
	/// <summary>
	/// Codes: 1 win, 2 pre-lose, 3 lose, 4 and 5 set canSkip, 6 pause; any other value does
	/// nothing.
	/// </summary>
	public void SetMenuLocation(int index){
		if(index == 1){ //win
			StartCoroutine(TransitionToPanel(MenuLocation.Win));
		}else if(index == 2){ //prelose
			StartCoroutine(TransitionToPanel(MenuLocation.PreLose));
		}else if(index == 3){ //lose
			StartCoroutine(TransitionToPanel(MenuLocation.Lose));
		}else if(index == 4){ //canSkip = true
			canSkip = true;
		}else if(index == 5){ //canSkip = false
			canSkip = false;
		}else if(index == 6){ //pause
			StartCoroutine(TransitionToPanel(MenuLocation.Pause));
		}
	}
	
	// Update is called once per frame
	void Update () {
		
		controllerCount = OuyaBridge.devices.Length;
		
		if(currentMenuLocation == MenuLocation.Gameplay){
			
			GameplayUpdate();
			
		}else if(currentMenuLocation == MenuLocation.Pause){
				
			PauseUpdate();
				
		}else if(currentMenuLocation == MenuLocation.Win){
				
			WinUpdate();
				
		}else if(currentMenuLocation == MenuLocation.Lose ||
			currentMenuLocation == MenuLocation.PreLose){
				
			LoseUpdate();
				
		}
		
		// Runs after the state handler whatever the state is, None included.
		bool yIsDown = false;
		
		for(int i=1; i < controllerCount+1; i++){
			
		
			if(OuyaInput.GetButtonDown("Joy" + i + " Fire2")){
				yIsDown = true;
			}
		}
		
		if(yIsDown){
			Respawn();
		}
	}
	
	void Respawn(){
		
		// levelNode is looked up on first use and cached in lvlParser.
		if(lvlParser == null){
			FindLevelParser();
		}
		
		lvlParser.SendMessage("respawn");
		
	}
	
	/// <summary>
	/// One frame of None comes before the new state, so the press that started the change is not
	/// read by the new state's handler.
	/// </summary>
	IEnumerator TransitionToPanel(MenuLocation newLocation){
		
		currentMenuLocation = MenuLocation.None;
		yield return null;
		
		currentMenuLocation = newLocation;
	}
	
	void PauseUpdate(){
		
		bool aIsDown = false;
		bool startIsDown = false;
		
		for(int i=1; i < controllerCount+1; i++){
			
			if(OuyaInput.GetButtonDown("Joy" + i + " Jump")){
				aIsDown = true;
			}
		
			// There is no else, so Jump and Fire1 pressed together send loadMenu and also resume.
			if(OuyaInput.GetButtonDown("Joy" + i + " Fire1") ||
				OuyaInput.GetButtonDown("Joy" + i + " System")){
				startIsDown = true;
			}
		}
		
		if(aIsDown){
			ToMenuScene();
		}
		if(startIsDown){
			ResumeGame();
		}
	}
	
	void ToMenuScene(){
		
		GameObject.Find("_manager").SendMessage("loadMenu");
	}
	
	void ResumeGame(){
		
		GameObject.Find("_manager").SendMessage("unpauseGame");
		UIPanelManager panels = GameObject.Find("panelManger").GetComponent<UIPanelManager>();
		panels.BringIn("playingPanel");
		
		// The state is set directly, with no None frame in between.
		currentMenuLocation = MenuLocation.Gameplay;
		
	}
	
	void WinUpdate(){
		
		bool aIsDown = false;
		bool oIsDown = false;
		
		for(int i=1; i < controllerCount+1; i++){
			
			if(OuyaInput.GetButtonDown("Joy" + i + " Jump")){
				aIsDown = true;
			}
		
			if(OuyaInput.GetButtonDown("Joy" + i + " Fire1")){
				oIsDown = true;
			}
		}
		
		if(aIsDown){
			ToMenuScene();
		}
		if(oIsDown){
			NextLevel();
		}
	}
	
	void NextLevel(){
		
		GameObject.Find("levelNode").SendMessage("nextLevel");
	}
	
	void LoseUpdate(){
		
		bool aIsDown = false;
		bool wIsDown = false;
		bool xIsDown = false;
		bool yIsDown = false;
		
		for(int i=1; i < controllerCount+1; i++){
			
			if(OuyaInput.GetButtonDown("Joy" + i + " Jump")){
				aIsDown = true;
			}
		
			if(OuyaInput.GetButtonDown("Joy" + i + " Fire1")){
				// The same Fire1 press shows the fail panel in pre-lose and respawns in lose.
				if(currentMenuLocation == MenuLocation.PreLose){
					xIsDown = true;
				}else if(currentMenuLocation == MenuLocation.Lose){
					wIsDown = true;
				}
			}
			if(OuyaInput.GetButtonDown("Joy" + i + " Fire3")){
				yIsDown = true;
			}
		}
		
		// Fire3 skips the level in both lose states, whatever canSkip holds.
		if(yIsDown){
			SkipLevel();
		}
		
		if(aIsDown){
			ToMenuScene();
		}
		if(wIsDown){
			Respawn();
		}
		if(xIsDown){
			BringFail();
		}
	}
	
	void BringFail(){
		UIPanelManager panels = GameObject.Find("panelManger").GetComponent<UIPanelManager>();
		panels.BringIn("failPanel");
		StartCoroutine(TransitionToPanel(MenuLocation.Lose));
	}
	
	void SkipLevel(){
		
		GameObject.Find("levelNode").SendMessage("skipLevel");
	}
	
	void OnPauseButton(){
		
		GameObject.Find("_manager").SendMessage("pauseGame");
		
		UIPanelManager panels = GameObject.Find("panelManger").GetComponent<UIPanelManager>();
		panels.BringIn("pausePanel");
		
		StartCoroutine(TransitionToPanel(MenuLocation.Pause));
	}
	
	void GameplayUpdate(){
		
		bool antiFlip1IsDown = false,
			pauseIsDown = false,
			antiFlip2IsDown = false;
		
		for(int i=1; i < controllerCount+1; i++){
			
			// While the bike has no wheel, the loop body is skipped and the flags stay false, so
			// antiFlipFunction is still sent below.
			if(wheels[0] == null){
				
				continue;
			}
		
			if(OuyaInput.GetButtonDown("Joy" + i + " System")){
				pauseIsDown = true;
			}
		
			if(OuyaInput.GetButtonDown("Joy" + i + " LeftBumper") ||
				OuyaInput.GetButtonDown("Joy" + i + " RightBumper") ||
				OuyaInput.GetButtonDown("Joy" + i + " Jump")){
				antiFlip1IsDown = true;
			}
			
			// Called inside the loop, and it loops over every controller itself, so with two
			// controllers it runs twice per frame.
			VisualEffects();
		
		}
		
		// Exactly one of the two messages goes to the bike every gameplay frame.
		if(antiFlip1IsDown){
			bike.SendMessage("flipFunction");
		}else{
			bike.SendMessage("antiFlipFunction");
		}
		
		if(pauseIsDown){
			OnPauseButton();
		}
	}
	
	void VisualEffects(){
		
		bool atLeastOneButton = false;
		bool onlyNudgeRight = false;
		bool onlyNudgeLeft = false;
		
		for(int i=1; i < controllerCount+1; i++){
			
			//elements flash when pressed
			if(OuyaInput.GetButtonDown("Joy" + i + " LeftBumper") ||
				OuyaInput.GetButtonDown("Joy" + i + " RightBumper") ||
				OuyaInput.GetButtonDown("Joy" + i + " Jump") ||
				OuyaInput.GetButtonDown("Joy" + i + " Fire1") ||
				OuyaInput.GetButtonDown("Joy" + i + " RightTrigger") ||
				OuyaInput.GetButtonDown("Joy" + i + " Fire3") ||
				OuyaInput.GetButtonDown("Joy" + i + " LeftTrigger")){
				
				atLeastOneButton = true;
				
			}
			
			if(OuyaInput.GetAxis("Joy" + i + " Axis 1") < -nudgeDeadZone){
				onlyNudgeLeft = true;
			}
			
			if(OuyaInput.GetAxis("Joy" + i + " Axis 1") > nudgeDeadZone){
				onlyNudgeRight = true;
			}
			
			if(OuyaInput.GetButton("Joy" + i + " DPadLeft")){
				onlyNudgeLeft = true;
			}
			
			if(OuyaInput.GetButton("Joy" + i + " DPadRight")){
				onlyNudgeRight = true;
			}
		}
		
			if(atLeastOneButton){
				
				bike.SendMessage("bowlSpark");
			}
			
			// Both renderers are found by name together, whenever the right one is null.
			if(nudgeEffectRight == null){
				nudgeEffectRight = GameObject.Find("nudgeEffectRight").renderer;
				nudgeEffectLeft = GameObject.Find("nudgeEffectLeft").renderer;
			}
			
			// Each effect is shown only while its direction is held this frame and is turned off
			// otherwise.
			if(onlyNudgeRight){
				nudgeEffectRight.enabled = true;
			}else{
				nudgeEffectRight.enabled = false;
			}
			
			if(onlyNudgeLeft){
				nudgeEffectLeft.enabled = true;
			}else{
				nudgeEffectLeft.enabled = false;
			}
	}
	
	void FixedUpdate () {
		
		// Does not check currentMenuLocation, so held inputs still drive the bike while paused or
		// on the win and lose panels.
		if(wheels[0] == null){
			return;
		}
		
		bool aIsDown = false,
		rightDpadIsDown = false,
		leftDpadIsDown = false,
		brakeIsDown = false;
		float nudgeValue = 0;
		
		for(int i=1; i < controllerCount+1; i++){
			
			// There is no dead zone here, and the last controller with a nonzero stick wins: Joy1
			// at -0.5 and Joy2 at 0.3 give 0.3.
			if(OuyaInput.GetAxis("Joy" + i + " Axis 1") < 0){
				nudgeValue = OuyaInput.GetAxis("Joy" + i + " Axis 1");
			}
			
			if(OuyaInput.GetAxis("Joy" + i + " Axis 1") > 0){
				nudgeValue = OuyaInput.GetAxis("Joy" + i + " Axis 1");
			}
			
			if(OuyaInput.GetButton("Joy" + i + " DPadLeft")){
				leftDpadIsDown = true;
			}
			
			if(OuyaInput.GetButton("Joy" + i + " DPadRight")){
				rightDpadIsDown = true;
			}
			
			if(OuyaInput.GetButton("Joy" + i + " Fire1") || 
				OuyaInput.GetButton("Joy" + i + " RightTrigger")){
				
				aIsDown = true;
			}
			
			if(OuyaInput.GetButton("Joy" + i + " Fire3") || 
				OuyaInput.GetButton("Joy" + i + " LeftTrigger")){
				
				brakeIsDown = true;
			}
			
		}
		
		if(aIsDown){
			// Both indexes are used, so wheels must hold at least two entries.
			wheels[0].SendMessage("accelerate");
			wheels[1].SendMessage("accelerate");
			
			// The static flags are written only when their value changes.
			if(!virtualButtonHandlerCS.isAccelerating){
				virtualButtonHandlerCS.isAccelerating = true;
			}
		}else{
			if(virtualButtonHandlerCS.isAccelerating){
				virtualButtonHandlerCS.isAccelerating = false;
			}
		}
		
		if(leftDpadIsDown){
			bike.SendMessage("continuousNudgeLeft");
		}
		
		if(nudgeValue != 0f){
			bike.SendMessage("continuousNudgeController", nudgeValue);
		}
		
		if(rightDpadIsDown){
			bike.SendMessage("continuousNudgeRight");
		}
		
		if(brakeIsDown){
			// Setting angular velocity to zero every physics step locks the wheels, after any
			// accelerate message sent earlier in the same step.
			wheels[0].rigidbody.angularVelocity = Vector3.zero;
			wheels[1].rigidbody.angularVelocity = Vector3.zero;
			
			if(!virtualButtonHandlerCS.isBraking){
				virtualButtonHandlerCS.isBraking = true;
			}
		}else{
			if(virtualButtonHandlerCS.isBraking){
				virtualButtonHandlerCS.isBraking = false;
			}
		}
	}
}
