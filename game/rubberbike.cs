/*
 * Controls a physics bike that carries a fish bowl: each physics step it turns virtual-button,
 * tilt and arrow-key input into torque about the x axis, and each frame it moves the centre of
 * mass, stretches the two shock lines to the wheels and plays spark, shock and splash effects.
 * isAlive is the shared gate for this work. The first collision with anything other than the
 * finish point starts crash, which clears isAlive, swaps the bike for loose debris and a flopping
 * fish the camera follows, and later shows the fail panel. Awake must find the manager, panel and
 * camera objects before Start and crash use them.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class rubberbike : MonoBehaviour {
	
	/// <summary>
	/// Static, so every instance shares one value; Update rewrites it each frame while alive, in
	/// this body's local space, for use as the rigidbody's centre of mass.
	/// </summary>
	static public Vector3 bikeCenter = new Vector3 (0, 0, 0);
	public int damperSetting = 1;
	public int springSetting = 40;
	public ConfigurableJoint configJ1;
	public ConfigurableJoint configJ2;
	/// <summary>
	/// Impulse torque used only by uniNudge, the one-shot nudge of nudgeMode 0.
	/// </summary>
	public int nudgeForce = 100;
	public Vector3 angularVelocitytest = new Vector3 (0, 0, 0);
	public Transform nudgeTransform;
	public bool flipped = false;
	public Transform levelNode;
	public levelParser levelScript;
	
	public GameObject wheel;
	public LineRenderer shockA;
	public LineRenderer shockB;
	public Transform fWheel;
	public Transform rWheel;
	
	public bool isAlive = true;
	/// <summary>
	/// Set for nudgeCooldown seconds after each uniNudge so a held or repeated key press cannot
	/// fire another impulse sooner.
	/// </summary>
	public bool nudgeCooling = false;
	public float nudgeCooldown = 0.2f;
	public int nudgeMode = 1;
	public gameCamScript cameraScript;
	/// <summary>
	/// Copied into Time.timeScale in Start.
	/// </summary>
	public float timeValue = 1;
	/// <summary>
	/// Torque per call of continuousNudge; several input sources can each call it in one physics
	/// step, so the torques add up.
	/// </summary>
	public int nudgeForceContinuous = 10;
	public AudioSource nudgeAudioSource;
	
	public GameObject loadScreen;
	public AudioSource idleAudioSource;
	
	public bool preload = false;

	public GameObject gibsNuts;
	public GameObject gibsSprings;
	public GameObject fishFlopper;
	public GameObject bowlHalf1;
	public GameObject bowlHalf2;
	public GameObject bowlCork;
	public GameObject bowlGibs;
	public AudioClip smallSplash;
	public AudioClip crashSplashFX;
	public gameplayManager gameManager;
	public UIPanelManager panelMgrScript;
	public Transform bowlPart;
	
	//  --  TESLA STUFF  --
	public GameObject teslaParticles;
	public GameObject activeTeslaParticlesLeft;
	public GameObject activeTeslaParticlesRight;
	public Transform teslaPosLeft;
	public Transform teslaPosRight;
	//  --  END TESLA STUFF  --

	public bool hasFlipped = false;
	/// <summary>
	/// Tilt must pass ±0.05 on acc.y before FixedUpdate nudges; acc is only refreshed in
	/// FixedUpdate when controlMethod is "tilt".
	/// </summary>
	float nudgeDeadZone = 0.05f;
	Vector3 acc;
	public string controlMethod = "tilt";
	
	public Renderer sparkRenderer;
	public Transform sparkTransform;
	public AudioClip sparkSound;

	public Transform bowlTransform;
	public Transform wheel1Transform;
	public Transform wheel2Transform;

	//--Unbreakable Joint Stuff
	public Rigidbody anchor1;
	public Rigidbody anchor2;
	public Rigidbody wheelR1;
	public Rigidbody wheelR2;
	/// <summary>
	/// letGo and sawFail make Update show the fail panel once after death: letGo waits for all
	/// touches to lift, sawFail stops it from re-arming.
	/// </summary>
	public bool letGo=false;
	public bool sawFail=false;
	//-- END

	public GameObject nudgeEffectLeft;
	public GameObject nudgeEffectRight;

	public Transform fishSprite;
	public float smooth = 2.0F;
	/// <summary>
	/// Velocity from the previous fishSlosh call, used to measure the change in speed per step.
	/// </summary>
	public Vector3 m_previousVelocity = new Vector3(0,0,0);
	public Vector3 m_previousPosition = new Vector3(0,0,0);
	public GameObject waterSplash;
	public Transform bowlMarker;
	public bool canSplash = true;
	
	public AudioSource soundFXSource;
	public bool canGShock = true;
	public AudioClip gShockSoundFile;
	public AudioClip gShockSoundFile2;

	/// <summary>
	/// Each flag records whether its button was already down, so bowlSpark runs once per press and
	/// not every frame.
	/// </summary>
	bool nudgeLeftSparkBool;
	bool nudgeRightSparkBool;
	bool accelSparkBool;
	bool brakeSparkBool;
	public bool canYo = true;
	public AudioClip yoFX;

	/// <summary>
	/// Wheel positions in each shock's local space this frame; the OLD pair holds last frame's
	/// values for gShockSound.
	/// </summary>
	public Vector3 shockAwheelPos = new Vector3(0,0,0);
	public Vector3 shockBwheelPos = new Vector3(0,0,0);
	public Vector3 shockAwheelPosOLD = new Vector3(0,0,0);
	public Vector3 shockBwheelPosOLD = new Vector3(0,0,0);

	public AudioClip flipSound;

	//Flip Stuff
	public Material bodyMat;
	public Material bowlMat;
	public rubberWheel rubberWheelScript1;
	public rubberWheel rubberWheelScript2;

	/// <summary>
	/// Direction code used throughout: 1 is left (negative torque), 0 is right.
	/// </summary>
	public virtual void virtualNudgeL (){
		continuousNudge(1);
	}
	
	public virtual void virtualNudgeR (){
		continuousNudge(0);
	}
	
	public virtual void virtualFlip (){
		flip();
	}
	
	//Called every time there is a physics update
	public virtual void FixedUpdateCOMMENTED ()
	{
		if (!isAlive)
			return;

		//PC control scheme
		if(nudgeMode == 0){
			// Mode 0 fires one impulse per key press, blocked during cooldown; mode 1 applies
			// torque every step while the key is held.
			if (!nudgeCooling && isAlive) {
				if (Input.GetKeyDown (KeyCode.LeftArrow))
					StartCoroutine( uniNudge (1));
				if (Input.GetKeyDown (KeyCode.RightArrow))
					StartCoroutine(uniNudge (0));
			}
		}else if(nudgeMode == 1){
			//Continuous-mode on PC control scheme
			if (Input.GetKey (KeyCode.LeftArrow))
				continuousNudge (1);
			if (Input.GetKey (KeyCode.RightArrow))
				continuousNudge (0);
		}
	}

	/// <summary>
	/// The sign of axisInput picks the direction, and the clamped value scales the torque, cast to
	/// int. Example with nudgeForceContinuous 10: axisInput 0.35 gives 3.5, truncated to 3; under
	/// "classic", roller is forced to ±1, so 0.35 gives -10.
	/// </summary>
	public virtual void continuousNudgeController (float axisInput)
	{
		int forceToApply = 0;
		int dirr = 0;
		if (axisInput > 0)
			dirr = 1;
		
		if (dirr == 1)
			forceToApply = -nudgeForceContinuous;
		else
			forceToApply = nudgeForceContinuous;
		

		float roller = axisInput;
		if(roller > 1)
			roller = 1;
		if(roller < -1)
			roller = -1;
		
		if(controlMethod == "classic"){
			if(dirr == 1)roller = -1;else roller = 1;
		}
		
		if (dirr == 1) forceToApply = (int)(nudgeForceContinuous * roller); else forceToApply = (int)(nudgeForceContinuous * roller);

		
		rigidbody.AddTorque (forceToApply, 0, 0, ForceMode.Force);
		nudgeFXGain();
	}
		
	public virtual void continuousNudgeLeft ()
	{
		continuousNudge (1);
	}

	public virtual void continuousNudgeRight ()
	{
		continuousNudge (0);
	}
	
	/// <summary>
	/// However roller is first computed, it ends as -1 for dir 1 and 1 otherwise, so each call adds
	/// a torque of exactly ∓nudgeForceContinuous (for example -10 for left), then raises the nudge
	/// volume.
	/// </summary>
	public virtual void continuousNudge (int dir)
	{
		int forceToApply = 0;
		if (dir == 1)
			forceToApply = -nudgeForceContinuous;
		else
			forceToApply = nudgeForceContinuous;
		
		//compute rolling val
		float roller = acc.y/0.3f*1;
		if(roller > 1)
			roller = 1;
		if(roller < -1)
			roller = -1;
		
		if(dir == 1)roller = -1;else roller = 1;
		
		if (dir == 1) forceToApply = (int)(nudgeForceContinuous * roller); else forceToApply = (int)(nudgeForceContinuous * roller);

		rigidbody.AddTorque (forceToApply, 0, 0, ForceMode.Force);
		nudgeFXGain();
	}

	/// <summary>
	/// Each call raises the volume by 0.1 while it is below 2; mute setting 2 forces it to zero.
	/// </summary>
	public virtual void nudgeFXGain(){
		if (globalManager.muteInt == 2) {	//Mute all FX when Music:Off && SFX:Off
			nudgeAudioSource.volume = 0;			
		} else {
			if(nudgeAudioSource.volume < 2)
				nudgeAudioSource.volume = nudgeAudioSource.volume + 0.1f;
		}
	}
		
	/// <summary>
	/// The matching fade: 0.1 down per call, called every physics step when no virtual rotate
	/// button is held and every frame after death.
	/// </summary>
	public virtual void nudgeFXLower(){
		if (globalManager.muteInt == 2) {	//Mute all FX when Music:Off && SFX:Off
			nudgeAudioSource.volume = 0;			
		} else {
			if(nudgeAudioSource.volume > 0)
				nudgeAudioSource.volume = nudgeAudioSource.volume - 0.1f;
		}
	}
	
	/// <summary>
	/// Two FixedJoints lock the front and rear wheel rigidbodies to the body while the impulse is
	/// applied, and they are destroyed one frame later. Wheels are found by child path, so renaming
	/// them makes Find return null and the rigidbody access throw.
	/// </summary>
	public virtual IEnumerator uniNudge (int dir)
	{
		int forceToApply = 0;
		if (dir == 1)
			forceToApply = -nudgeForce;
		else
			forceToApply = nudgeForce;

		var fixedJoint1 = gameObject.AddComponent(typeof(FixedJoint)) as FixedJoint;
		fixedJoint1.connectedBody = transform.Find("fWA/F WHEEL").rigidbody;
		var fixedJoint2 = gameObject.AddComponent(typeof(FixedJoint)) as FixedJoint;
		fixedJoint2.connectedBody = transform.Find("rWA/B WHEEL").rigidbody;
		rigidbody.AddTorque (forceToApply, 0, 0, ForceMode.Impulse);
		yield return null;
		Destroy (fixedJoint1);
		Destroy (fixedJoint2);
		StartCoroutine (doNudgeCooldown ());
	}
	
	/// <summary>
	/// Waits one frame, then crashes with zero velocity, so the loose wheels and fish spawn at
	/// rest.
	/// </summary>
	public virtual IEnumerator preloadCrash ()
	{
		yield return null;
		StartCoroutine (crash (new Vector3 (0, 0, 0)));
	}

	/// <summary>
	/// Objects are looked up by scene name; if one is missing, its reference stays null and later
	/// calls on it throw.
	/// </summary>
	public virtual void Awake ()
	{
		//SCORE managed recordings
		GameObject.Find ("_manager").SendMessage ("StartRecording", transform);

		//find panelMgr script
		panelMgrScript = GameObject.Find ("panelManger").GetComponent (typeof(UIPanelManager)) as UIPanelManager;
		//find gameplayManager
		gameManager = GameObject.Find ("_manager").GetComponent (typeof(gameplayManager)) as gameplayManager;
		cameraScript = GameObject.Find ("gameCam").GetComponent (typeof(gameCamScript)) as gameCamScript;
		// Make sure we can find the loadScreen
		loadScreen = GameObject.Find ("loading");
	}
	
	//Called every time there is an update (after assigned vars)
	public virtual IEnumerator Start ()
	{
		if (globalManager.muteInt == 2) {
			Destroy(idleAudioSource);			
		}		
		// Replaces any value set in the inspector, so only the stored preference decides whether
		// tilt control runs.
		controlMethod = PlayerPrefs.GetString ("controlMethod");
		letGo = false;
		sawFail = false;
		Debug.Log ("rubberbike.js Start()");
		Time.timeScale = timeValue;
		hasFlipped = false;
		
		fWheel = transform.Find ("fWA/F WHEEL");
		rWheel = transform.Find ("rWA/B WHEEL");
		shockA = transform.Find ("shockA").GetComponent (typeof(LineRenderer)) as LineRenderer;
		shockB = transform.Find ("shockB").GetComponent (typeof(LineRenderer)) as LineRenderer;
		
		findSprites ();

		// These two anchors match the unflipped pair in flip; flip swaps between this pair and
		// another fixed pair.
		shockA.SetPosition (0, new Vector3 (0, -2.522222f, 1.493157f));
		shockB.SetPosition (0, new Vector3 (0, -3.653933f, -0.3613388f));
		nudgeCooling = false;
		levelScript = GameObject.Find ("levelNode").GetComponent (typeof(levelParser)) as levelParser;
			
		//Ensure that the loading screen is deactivated, but only if this is not a test level (called via in-game editor)
		// The loading screen is hidden only outside preload.
		if (loadScreen && !preload && loadScreen.active) {
			loadScreen.active = false;
		}
			
		//Perform test
		if (preload) {
			StartCoroutine (preloadCrash ());
		}
		
		//Wait one second before refreshing active FPS counter.
		yield return (new WaitForSeconds(1));
		
		// Runs one second after Start, since the coroutine waits first.
		FPSCounter.refresh = true;
	}
	
	//Crashed
	public virtual IEnumerator crash (Vector3 crashVelocity)
	{
		name = "crashedBike";
		if (!isAlive)
			yield break;
		
		isAlive = false;
		if(idleAudioSource)
			idleAudioSource.Stop ();
		audio.Stop();
				
		panelMgrScript.BringIn ("deadPanel");
		gameObject.SendMessage ("SetMenuLocation", 2);
		
		Instantiate (gibsNuts, transform.position, transform.rotation);
		Instantiate (gibsSprings, transform.position, transform.rotation);
		gameManager.stopTimer ();
		
		// Gravity is reset from the manager's setting so the debris falls under it.
		Physics.gravity = new Vector3 (0, -gameManager.gravitySetting, 0);
		// The collision velocity is reversed before use. For example, relativeVelocity (0, -8, 3)
		// launches the wheels and fish at (0, 8, -3).
		crashVelocity = new Vector3 (-crashVelocity.x, -crashVelocity.y, -crashVelocity.z);


		//2 wheels fly off
		Quaternion customRot = Quaternion.identity;
		customRot.eulerAngles = new Vector3 (270, 270, 0);
		
		
		// Loose wheel copies replace the real wheels at the same spots, and the originals are
		// destroyed. Update's shock code stops reaching them because isAlive is already false.
		var newWheel = Instantiate (wheel, fWheel.position, customRot) as GameObject;
		newWheel.rigidbody.velocity = crashVelocity;

		var newWheel2 = Instantiate (wheel, rWheel.position, customRot) as GameObject;
		newWheel2.rigidbody.velocity = crashVelocity;
		Destroy (fWheel.gameObject);
		Destroy (rWheel.gameObject);
		
		//bowl pieces and fish come out
		


		Instantiate (bowlGibs,this.bowlPart.position, Quaternion.Euler(0,0,0));
		var newFlopper = Instantiate (fishFlopper, this.bowlPart.position, Quaternion.Euler (270, 270, 0)) as GameObject;
		newFlopper.rigidbody.velocity = crashVelocity;
		// Integer Random.Range excludes the upper bound, so the spin is -30 to 29 on x.
		newFlopper.rigidbody.angularVelocity = new Vector3 (Random.Range (-30, 30), 0, 0);
		
		if (preload)
			newFlopper.audio.mute = true;
		
		Destroy (bowlPart.gameObject);
		var gameCamScript = GameObject.Find ("gameCam").GetComponent (typeof(gameCamScript)) as gameCamScript;
		
		
		//set target as flopper
		gameCamScript.camTarget = newFlopper.transform;

		
		// The dead panel appears at once; the fail panel follows after 10 seconds, unless Update
		// already raised it on a touch.
		yield return new WaitForSeconds (10);
		gameManager.giveCurrency (0);
		gameManager.updateCreditText ();
		panelMgrScript.BringIn ("failPanel");
		gameObject.SendMessage ("SetMenuLocation", 3);
	}
	
	
	//Something will cause the bike to "CRASH!"
	public virtual void OnCollisionEnter (Collision collision)
	{
		//check if a finish flag object exists within the bike..bye bye
		if (collision.gameObject.name == "finishPoint(Clone)")
			return;
		
		// Any collision on this body except the finish point counts as a crash.
		StartCoroutine (crash (collision.relativeVelocity));
	}
	
	//Called every physics update
	public virtual void FixedUpdate ()
	{
		
		//fish bowl with water effect
		fishSlosh();
		// fishSlosh runs before this guard but makes the same isAlive check itself.
		if (!isAlive)
			return;
		

		//virtual buttons
		//they are relative to the device screen and their position on the screen divides it in certain %'s
		if (virtualButtonHandlerCS.isRotatingLeft)
			continuousNudge (1);
		if (virtualButtonHandlerCS.isRotatingRight)
			continuousNudge (0);
		
		//controls based on tilt
		if (controlMethod == "tilt") {
			//3-axis accelerometer intake			
			acc = Input.acceleration;			
			// Below -0.05 nudges left (dir 1); above 0.05 nudges right.
			if (acc.y < -nudgeDeadZone)
				continuousNudge (1);
			if (acc.y > nudgeDeadZone)
				continuousNudge (0);
		}
		
		// Only the virtual buttons keep the volume up, so during tilt or key nudging each step's
		// +0.1 from nudgeFXGain is followed by a -0.1 here.
		if (!virtualButtonHandlerCS.isRotatingRight && !virtualButtonHandlerCS.isRotatingLeft)
			nudgeFXLower ();
		
		if (Input.GetKey (KeyCode.LeftArrow))
			continuousNudge (1);
		

		if (Input.GetKey (KeyCode.RightArrow))
			continuousNudge (0);

		
		//Tell Camera Script the velocity of the bike
		cameraScript.bikeVelocity = rigidbody.velocity.magnitude;
	}
	
	
	//Called from GameManager when player lets go of the screen.
	public virtual void woohoo ()
	{
		print ("yay");
	}



	/// <summary>
	/// Shows the spark sprite for 0.1 s. The renderer is checked again after the wait because it
	/// may have been destroyed in the meantime.
	/// </summary>
	public virtual IEnumerator bowlSpark ()
	{
		if (!soundFXSource)
			yield break;
		if(globalManager.muteInt != 2)
			soundFXSource.PlayOneShot (sparkSound);
		sparkRenderer.enabled = true;
		yield return new WaitForSeconds (0.1f);
		if (!sparkRenderer)
			yield break;
		sparkRenderer.enabled = false;
	}


	/// <summary>
	/// hasFlipped latches, so repeated calls flip once until antiFlipFunction clears the latch.
	/// </summary>
	public virtual void flipFunction(){
		if (!hasFlipped) {
			flip();
			StartCoroutine (bowlSpark ());
			hasFlipped = true;
		}
	}
	
	public virtual void antiFlipFunction(){
		if (hasFlipped) {
			hasFlipped = false;
		}
	}

	//Called on contact with water
	public virtual void bowlSplash(){
		if (!isAlive)
			return;
		
		Instantiate (waterSplash, bowlMarker.position, Quaternion.identity);
		if(globalManager.muteInt != 2){
			soundFXSource.clip = smallSplash;
			soundFXSource.Play ();
		}
	}
	
	/// <summary>
	/// On later crashes (static flag set) this makes sixteen splashes, two per frame over eight
	/// frames; the first time it makes one and sets the flag. bowlSplash does nothing once isAlive
	/// is false.
	/// </summary>
	public virtual IEnumerator crashSplash(){
		//in ocean
		if(gameplayManager.hasCrashed){
			bowlSplash();
			bowlSplash();
			
			yield return null;
			
			bowlSplash();
			bowlSplash();

			yield return null;
			
			bowlSplash();
			bowlSplash();

			yield return null;
			
			bowlSplash();
			bowlSplash();

			yield return null;
			
			bowlSplash();
			bowlSplash();

			yield return null;
			
			bowlSplash();
			bowlSplash();

			yield return null;
			
			bowlSplash();
			bowlSplash();

			yield return null;
			
			bowlSplash();
			bowlSplash();

			yield return null;
			
		}else{
			//do a single hard splash on every crash
			bowlSplash();
			gameplayManager.hasCrashed = true;
		}
	}

	/// <summary>
	/// canSplash limits this to one splash every 2 seconds.
	/// </summary>
	public virtual IEnumerator gSplash(){
		//in ocean
		if(!canSplash)
			yield break;
		
		bowlSplash();
		canSplash = false;
		
		// Suspend coroutine execution for the given amount of seconds using new WaitForSeconds
		yield return new WaitForSeconds(2);
		canSplash = true;

	}
	
	
	//slosh the fish bowl around
	public virtual void fishSlosh(){
		if (!isAlive)
			return;
		
		Vector3 vel = rigidbody.velocity;
		Vector3 deltaVelocity = vel - m_previousVelocity;
		m_previousVelocity = rigidbody.velocity;

		float gForce = deltaVelocity.magnitude / Time.deltaTime;
		if(gForce > 80)
			StartCoroutine(gSplash());
			
		if(rigidbody.angularVelocity.magnitude > 5)
		{
			StartCoroutine(playYoSound());
		}
		m_previousPosition = transform.position;
				
		Quaternion target = Quaternion.Euler(0, 0, 0);
		
		// Dampen towards the target rotation
		smooth = Mathf.Sqrt(gForce);
		fishSprite.rotation = Quaternion.Lerp(fishSprite.rotation, target,  Time.deltaTime * smooth);
		


	}


	public virtual void Update ()
	{
		// After death, letGo arms only once no finger is down, so a touch that was already held
		// through the crash cannot dismiss it.
		if (!isAlive && !sawFail && Input.touchCount == 0)
			letGo = true;

		if(!isAlive)
		   nudgeFXLower ();

		// Rising-edge checks: each of the four buttons sparks once when pressed and re-arms on
		// release.
		if(virtualButtonHandlerCS.isRotatingLeft){
			
			if(!nudgeLeftSparkBool){
				StartCoroutine (bowlSpark ());
				nudgeLeftSparkBool = true;
			}

		}else{
			if(nudgeLeftSparkBool)
				nudgeLeftSparkBool = false;
		}
		
		if(virtualButtonHandlerCS.isRotatingRight){
			
			if(!nudgeRightSparkBool){
				StartCoroutine (bowlSpark ());
				nudgeRightSparkBool = true;
			}
			
		}else{
			if(nudgeRightSparkBool)
				nudgeRightSparkBool = false;
		}

		if(virtualButtonHandlerCS.isAccelerating){
			
			if(!accelSparkBool){
				StartCoroutine (bowlSpark ());
				accelSparkBool = true;
			}
			
		}else{
			if(accelSparkBool)
				accelSparkBool = false;
		}

		if(virtualButtonHandlerCS.isBraking){
			
			if(!brakeSparkBool){
				StartCoroutine (bowlSpark ());
				brakeSparkBool = true;
			}
			
		}else{
			if(brakeSparkBool)
				brakeSparkBool = false;
		}
		
		
		// While paused, the idle loop is silenced and the main audio stopped; any other time scale
		// restores the idle volume to 1.
		if (Time.timeScale == 0) {
			if(idleAudioSource){			
				idleAudioSource.volume = 0;
				audio.Stop();
			}
		} else {
			if(idleAudioSource)	
				idleAudioSource.volume = 1;
		}

		//detect crash failure
		if (letGo && Input.touchCount > 0) {
			UIPanelManager panel = GameObject.Find ("panelManger").GetComponent (typeof(UIPanelManager)) as UIPanelManager;
			gameManager.giveCurrency (0);
			gameManager.updateCreditText ();
			panel.BringIn ("failPanel");
			sawFail = true;
			letGo = false;
		}
		
		
		if (!isAlive)
			return;

		// The centre of mass is the mean of the three local positions, lowered by 1.5. For
		// example, wheels at (0,-3,2) and (0,-3,-2) with the bowl at (0,3,0) average to (0,-1,0),
		// giving (0,-2.5,0).
		Vector3 newCenter = (wheel2Transform.localPosition + wheel1Transform.localPosition + bowlTransform.localPosition) / 3;
		bikeCenter = newCenter + new Vector3(0,-1.5f,0);
		
		rigidbody.centerOfMass = bikeCenter;		

		
		//Debug LINE TO CENTER OF MASS
		Debug.DrawLine (bowlTransform.position, transform.TransformPoint(bikeCenter), Color.green);
		Debug.DrawLine (wheel1Transform.position, transform.TransformPoint(bikeCenter), Color.green);
		Debug.DrawLine (wheel2Transform.position, transform.TransformPoint(bikeCenter), Color.green);
		
		//Nudge test
		if(nudgeMode == 0){
			if (!nudgeCooling) {
				if (Input.GetKeyDown (KeyCode.LeftArrow))
					StartCoroutine (uniNudge (1));
				if (Input.GetKeyDown (KeyCode.RightArrow))
					StartCoroutine (uniNudge (0));
			}
		}

		
		//NuJoints toggle
		if (Input.GetKeyDown (KeyCode.J)) {
			unfreezeJoints ();
		}

		if (isAlive) {
			// shockA ends at the rear wheel and shockB at the front one, each expressed in that
			// shock's own local space as the line end.
			shockAwheelPos = shockA.transform.InverseTransformPoint (rWheel.position);
			shockBwheelPos = shockB.transform.InverseTransformPoint (fWheel.position);
			
			shockA.SetPosition (1, shockAwheelPos);
			shockB.SetPosition (1, shockBwheelPos);
			gShockSound ();
		}
		
	}
		
	/// <summary>
	/// The first call, or any call where the old A position is exactly zero, only seeds the old
	/// values. After that, a shock end moving more than 0.6 in one frame plays a sound sized by the
	/// larger move.
	/// </summary>
	public virtual void gShockSound() {
		if (shockAwheelPosOLD == new Vector3(0,0,0)) {
			shockAwheelPosOLD = shockAwheelPos;
			shockBwheelPosOLD = shockBwheelPos;
		}
		else {
			float distanceShockA = Vector3.Distance(shockAwheelPos, shockAwheelPosOLD);
			float distanceShockB = Vector3.Distance(shockBwheelPos, shockBwheelPosOLD);
			
			float tolerance = 0.6f;
			if (distanceShockA > tolerance || distanceShockB > tolerance) {	
				float biggerDistance;
				if (distanceShockA > distanceShockB) {
					biggerDistance = distanceShockA;
				}
				else {
					biggerDistance = distanceShockB;
				}
				StartCoroutine(playGShockSound(biggerDistance));
			}
			
			shockAwheelPosOLD = shockAwheelPos;
			shockBwheelPosOLD = shockBwheelPos;
		}
	}
	
	public virtual IEnumerator playGShockSound(float dist) {
		if (!canGShock)
			yield break;
		if (globalManager.muteInt == 2)
			yield break;	//not playing GShock sounds
		
		// Volume is the amount over the tolerance. For example, a move of 0.9 plays at 0.3, using
		// the first clip for rolls 6–9 and the second for rolls 0–5.
		float dynaVolume = dist - 0.6f;
		int diceRoll = Random.Range(0,10);
		
		if (diceRoll > 5) {
			soundFXSource.PlayOneShot(gShockSoundFile, dynaVolume);
		} else {
			soundFXSource.PlayOneShot(gShockSoundFile2, dynaVolume);
		}
		
		
		
		
		// Blocks further shock sounds for 0.1 s.
		canGShock = false;
		yield return new WaitForSeconds(0.1f);
		canGShock = true;
	}
	
	public virtual IEnumerator playYoSound()
	{
		if(canYo==false)
			yield break;
		if (globalManager.muteInt == 2)
			yield break;	//not playing Yo sounds
		
		// At most one yo sound every 2 seconds.
		soundFXSource.PlayOneShot(yoFX);
		canYo = false;
		yield return new WaitForSeconds (2.0f);
		canYo = true;
	}
	
	/// <summary>
	/// Toggles between two states: material texture scale x of 1 or -1 mirrors body and bowl, the
	/// shock anchors switch pairs, and each wheel's isRear is inverted. It needs findSprites to
	/// have set the materials and wheel scripts.
	/// </summary>
	public virtual void flip ()
	{
		if (!isAlive)
			return;

		StartCoroutine(cameraScript.flipTransition());
		if(globalManager.muteInt != 2)
			soundFXSource.PlayOneShot(flipSound);
		if (flipped) {
			//change bodyu tecture
			bodyMat.mainTextureScale = new Vector2 (1, 1);
			//change bowl texture
			bowlMat.mainTextureScale = new Vector2 (1, 1);
			//change shock a and b
			shockA.SetPosition (0, new Vector3 (0, -2.522222f, 1.493157f));
			shockB.SetPosition (0, new Vector3 (0, -3.653933f, -0.3613388f));
			flipped = false;
		} else {
			//change bodyu tecture
			bodyMat.mainTextureScale = new Vector2 (-1, 1);
			//change bowl texture
			bowlMat.mainTextureScale = new Vector2 (-1, 1);
			//change shock a and b
			shockA.SetPosition(0, new Vector3(0, -4.107878f, 0.02945248f));
			shockB.SetPosition(0, new Vector3(0, -2.443504f, -2.395601f));
			flipped = true;
		}
		
		if (rubberWheelScript1.isRear)
			rubberWheelScript1.isRear = false;
		else
			rubberWheelScript1.isRear = true;
		
		if (rubberWheelScript2.isRear)
			rubberWheelScript2.isRear = false;
		else
			rubberWheelScript2.isRear = true;
		
	}
	
	public virtual void findSprites ()
	{
		// Called from Start; flip depends on these four references.
		rubberWheelScript1 = transform.Find ("fWA/F WHEEL/Wheel").GetComponent (typeof(rubberWheel)) as rubberWheel;
		rubberWheelScript2 = transform.Find ("rWA/B WHEEL/Wheel").GetComponent (typeof(rubberWheel)) as rubberWheel;
		bodyMat = transform.Find ("nudgie/bodySprite").renderer.material;
		bowlMat = transform.Find ("nudgie/fishBowl/fishGO/bowlFish").renderer.material;
	}

	public virtual void unfreezeJoints ()
	{
		ConfigurableJoint bikeFront = transform.Find ("fWA").GetComponent (typeof(ConfigurableJoint)) as ConfigurableJoint;
		ConfigurableJoint bikeBack = transform.Find ("rWA").GetComponent (typeof(ConfigurableJoint)) as ConfigurableJoint;
	}

	/// <summary>
	/// Started by uniNudge after its joints are removed, so the next impulse in mode 0 is possible
	/// nudgeCooldown seconds later (0.2 by default).
	/// </summary>
	public virtual IEnumerator doNudgeCooldown ()
	{
		nudgeCooling = true;
		yield return new WaitForSeconds (nudgeCooldown);
		nudgeCooling = false;
	}
}
