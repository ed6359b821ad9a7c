/*
 * Runs a level session: an elapsed-time clock, HUD text for it and the remaining ziplock count,
 * world gravity, PlayerPrefs credits, and pause, resume and menu exits. Awake sets downward
 * gravity and finds the camera, HUD texts and globalManager by object name. Start then applies the
 * stored control layout and transparency. changeGravity drives the camera flip, and giveCurrency
 * with toggle 0 ends in resetTimer, which restarts the clock and sets gravity down.
 */
using System.Text;
using UnityEngine;

[System.Serializable]
public class gameplayManager : MonoBehaviour {
	
	public float timerTime ;
	public string timeToDisplay = string.Empty ;
	public float timeTaken ;
	/// <summary>
	/// Time.time at the last reset; Update derives timeTaken from it rather than accumulating.
	/// </summary>
	public float timerOffset;
	public bool isTiming = true ;
	public int startTime ;
	/// <summary>
	/// Counted down by each collected ziplock; Update shows finIcon at zero.
	/// </summary>
	public int ziplockLeft ; 
	public string currentGravityDirection = "down" ;
	public gameCamScript gameCamera ;
	[System.NonSerialized]
	public static bool hasCrashed ;
	
	public int gravitySetting = 20 ; // custom gravity power
	
	public SpriteText winTimeDisplay ;
	public SpriteText winBestTimeDisplay ;
	public SpriteText lvlNumberDisplay ;
	public SpriteText lvlNumberDisplayFail ;
	public SpriteText lvlNumberDisplayPause ;
	
	public Transform optionsLite ;
	public Transform winLite ;
	public Transform loseLite ;

	public string bestTimeToDisplay = "00:00:00" ;
	
	public GameObject nudgeButton1 ;
	public GameObject nudgeButton2 ;
	public GameObject flipButton ;
	public GameObject flipSmall ;
	
	public Renderer buttonSample ;
	
	public int lvlNumForTwitter ;
	public string lvlTimeForTwitter = "00:00.00";
	
	public globalManager globManager ;
	public UIButton skipButton ;
	public GameObject skipButtonGO;
	

	
	public bool playtimeCreditsEnabled ;
	public AudioSource ambientSoundSource;

	
	public GameObject loadScreen ;
	public GameObject menuStuff ;
	public GameObject finIcon ;
	
	public SpriteText EZGUITimer ;
	public SpriteText EZGUIziplock ;
	
	public SpriteText currencyCountFail ;
	public SpriteText currencyCountPause ;
	public SpriteText currencyCountWin ;
	
	public AudioClip woohoo1;
	public AudioClip woohoo2;
	
	public bool inEditor;
	
	public GameObject newBestIcon;


	
	/// <summary>
	/// Each call moves the three panels another 5 world units down, so repeated calls add up.
	/// </summary>
	public void lowerHUD () {
	var offset = 5;
	Vector3 tempPos = optionsLite.position ;
	tempPos.y = optionsLite.position.y - offset ;
	optionsLite.position = tempPos ;
	tempPos = winLite.position ;
	tempPos.y = winLite.position.y - offset ;
	winLite.position = tempPos ;
	tempPos = loseLite.position ;
	tempPos.y = loseLite.position.y - offset ;
	loseLite.position = tempPos ;
	}	
	
	public string getTime () {		                                
		return FormatTime(timeTaken);

	}
	
	public void Start () {
		setControlTrans () ;
		setButtons () ;
	}
	
	/// <summary>
	/// The first run stores tilt. classic shows both nudge buttons and the large flip, and tilt
	/// shows only the small flip. Any other stored value leaves all four as they were.
	/// </summary>
	public void setButtons () {
		if (inEditor) {
			return;
		}
		if (!PlayerPrefs.HasKey("controlMethod")) {
			PlayerPrefs.SetString("controlMethod","tilt");
		}
		if (PlayerPrefs.GetString("controlMethod") == "classic") {
			nudgeButton1.active = true ;
			nudgeButton2.active = true ;
			flipButton.active = true ;
			flipSmall.active = false ;		
		} else if (PlayerPrefs.GetString("controlMethod") == "tilt") {
			nudgeButton1.active = false ;
			nudgeButton2.active = false ;
			flipButton.active = false ;		
			flipSmall.active = true ;	
		}	
	}
	
	/// <summary>
	/// The stored transparency becomes the alpha of the shared material. Being a shared material,
	/// every renderer using it changes.
	/// </summary>
	public void setControlTrans () {
		if (inEditor) {
			return;
		}
		// A key never stored reads as 0, which makes the controls fully transparent.
		var tempAlpha = PlayerPrefs.GetFloat("controlsTransparency") ;
		var tempColor = buttonSample.sharedMaterial.color ;
		tempColor.a = tempAlpha;
		buttonSample.sharedMaterial.color = tempColor ;
	}
	
	public void updateLeaderboards (int lvlNum) {
		updateLeaderboardsLite (lvlNum) ;
	}
	
	/// <summary>
	/// Scores are hundredths of a second truncated by the cast, so 37.256 s reports 3725. The total
	/// over levels 1 to 9 counts each missing best as 180 s: with only level 1 at 40 s it is 40 + 8
	/// × 180 = 1480 s, sent as 148000.
	/// </summary>
	public void updateLeaderboardsLite (int lvlNum) {
		lvlNumForTwitter = lvlNum;
		
		var tempTime = PlayerPrefs.GetFloat("lvl"+lvlNum+"bestTime")*100;
		GameCenterBinding.reportScore((long)(tempTime), "bestTime_Lvl"+lvlNum);
		
		
		float tempTimeTotal = 0 ;
		for (var i = 1; i <= 9; i++) {
			if (PlayerPrefs.HasKey("lvl"+i+"bestTime")) {
				var tempTime2 = PlayerPrefs.GetFloat("lvl"+i+"bestTime");
				print ("added "+tempTime2+" to total time");
				tempTimeTotal += tempTime2;
			} else {
				tempTimeTotal += 180 ;
				print ("added default value 180 to total time");
			}
		}
		tempTimeTotal = tempTimeTotal * 100;
		GameCenterBinding.reportScore((long)tempTimeTotal, "TW_bestTime_total");
		print ("updated Lite leaderboards 1-9 with time "+tempTimeTotal);
	}
	
	/// <summary>
	/// Gravity has magnitude gravitySetting along y for up and down and along z for left and right,
	/// and only up and down flip the camera. The coroutine starts before upsideDown is written. Any
	/// other string changes only currentGravityDirection.
	/// </summary>
	public void changeGravity (string newDir) {
		currentGravityDirection = newDir ;
		if (newDir == "down") {
			Physics.gravity = new Vector3 (0,-gravitySetting,0);
			StartCoroutine(gameCamera.flipTransitionGravity());
			gameCamera.upsideDown = false ;
		} 
		if (newDir == "up") {
			Physics.gravity = new Vector3 (0,gravitySetting,0);
			StartCoroutine(gameCamera.flipTransitionGravity());
			gameCamera.upsideDown = true ;
		} 
		if (newDir == "left") {
			Physics.gravity = new Vector3 (0,0,-gravitySetting);
		}
		if (newDir == "right") {
			Physics.gravity = new Vector3 (0,0,gravitySetting);
		}
	}
	
	/// <summary>
	/// Without an object named timer this returns early, leaving EZGUITimer, EZGUIziplock and
	/// globManager unset; Update and the pause methods test for that.
	/// </summary>
	public void Awake () {
		Physics.gravity = new Vector3 (0,-gravitySetting,0);
		gameCamera = GameObject.Find ("gameCam").GetComponent (typeof(gameCamScript)) as gameCamScript;	
		
		var EZGUIObject = GameObject.Find ("timer");
		if (!EZGUIObject) {
			return;
		}
		EZGUITimer = EZGUIObject.GetComponent (typeof(SpriteText)) as SpriteText;
		EZGUIziplock = GameObject.Find ("ziplockCount").GetComponent (typeof(SpriteText)) as SpriteText;

		globManager = GameObject.Find ("globalManager").GetComponent (typeof(globalManager)) as globalManager;


	}
	
	

	
	public void hideSkipButton () {
		skipButtonGO.active = false ;
	}

	public void updateCreditText () {
		if (inEditor) {
			return;
		}
		currencyCountFail.Text = "Credits: "+PlayerPrefs.GetInt("currency")+"c";
		currencyCountWin.Text = "Credits: "+PlayerPrefs.GetInt("currency")+"c";
		currencyCountPause.Text = "Credits: "+PlayerPrefs.GetInt("currency")+"c";
	}
	
	/// <summary>
	/// Playtime credit is timeTaken / 10 truncated, e.g. 57.9 s gives 5. The 1000 limit is checked
	/// on the balance before adding, and a balance at or above it is set to exactly 1000. The skip
	/// button is enabled from 100 credits.
	/// </summary>
	public void giveCurrency (int toggle) {
		if (playtimeCreditsEnabled) {
			var tempCurrency = (int)(timeTaken / 10) ;
			if (!PlayerPrefs.HasKey("currency")) {
				PlayerPrefs.SetInt("currency",tempCurrency);
			} else {
				if (PlayerPrefs.GetInt("currency") < 1000) {
					PlayerPrefs.SetInt("currency",PlayerPrefs.GetInt("currency")+tempCurrency);
					print ("awarded "+tempCurrency+" credits for playtime");
				} else {
					print ("at max currency, can't award "+tempCurrency+" for playtime");
					PlayerPrefs.SetInt("currency",1000);
				}
			}
		}
		updateCreditText () ;
		if (!inEditor) {
			if (PlayerPrefs.GetInt("currency") >= 100) {
				skipButton.SetControlState(UIButton.CONTROL_STATE.NORMAL);
			} else {
				skipButton.SetControlState(UIButton.CONTROL_STATE.DISABLED);
			}
		}
		if (toggle == 0) {
			resetTimer () ;
		} 
	}
	
	/// <summary>
	/// Moving timerOffset to now makes Update count from zero again.
	/// </summary>
	public void resetTimer () {
		startTime = (int)(Time.time - timeTaken);
		timerOffset = Time.time;
		startTimer () ;
		changeGravity("down");
	}
	
	public void startTimer () {
		isTiming = true ;
	}
	
	public void stopTimer () {
		isTiming = false ;
	}
	
	/// <summary>
	/// A time scale of 0 stops Time.time, so the clock Update shows holds still until unpauseGame
	/// restores 1.
	/// </summary>
	public void pauseGame () {
		if (globManager) {
			globManager.muteMusic();
		}
		ambientSoundSource.volume = 0;
		(GameObject.Find ("FishBike(Clone)").GetComponent(typeof(AudioSource)) as AudioSource).mute = true ;
		Time.timeScale = 0 ;
	}
	
	public void loadMenu () {
		globManager.unmuteMusic();
		loadScreen.active = true ;
		if (!globalManager.liteVersion) {
			Application.LoadLevel("Menu");
		} else {
			Application.LoadLevel("Menu_Lite");
		}
	}
	
	public void unpauseGame () {
		(GameObject.Find ("FishBike(Clone)").GetComponent(typeof(AudioSource)) as AudioSource).mute = false ;
		print ("unpause game");
		var tempPanelManager = GameObject.Find ("panelManger").GetComponent (typeof(UIPanelManager)) as UIPanelManager ;
		tempPanelManager.BringIn("playingPanel");
		Time.timeScale = 1 ;
		if (globManager) {
			globManager.unmuteMusic();
		}
		ambientSoundSource.volume = 1;

	}
	/// <summary>
	/// Time scale is restored first because it carries into the loaded scene.
	/// </summary>
	public void goToMenu () {
		unpauseGame();
		loadScreen.active = true ;
		Destroy (menuStuff) ;
		Application.LoadLevel(0) ;
	}
	
	/// <summary>
	/// startTimer alone does not move timerOffset, so stopped time still counts when timing
	/// resumes; only resetTimer starts from zero.
	/// </summary>
	public void Update () {
		if (isTiming) {
			timeTaken = Time.time - timerOffset ;
			timeToDisplay = FormatTime (timeTaken);
			if (EZGUITimer) {
				EZGUITimer.Text = timeToDisplay;
				EZGUIziplock.Text = "" + ziplockLeft ;
			}
		}
		if (!inEditor) {
			if (ziplockLeft == 0) {
				finIcon.active = true;
			} else {
				finIcon.active = false ;
			}
		}
	}
	
	public void woohoo () {
		if (globalManager.muteInt == 2) {
			return;
		}
		// The integer upper bound is exclusive, so the result is 0 or 1 and each clip plays half
		// the time.
		var soundPicker = Random.Range (0,2);
		if (soundPicker == 1) {
			audio.PlayOneShot(woohoo1);
		} else {
			audio.PlayOneShot(woohoo2);
		}
	}	
	
	public void showNewBestIcon () {
		newBestIcon.active = true;
	}
	
	public void hideNewBestIcon () {
		newBestIcon.active = false;
	}
	
	
	
	/// <summary>
	/// The cast binds before the division: 125.678 s gives 2 minutes, 5 seconds and 12567 % 100 =
	/// 67, shown as 02:05.67. Minutes above 99 print three digits.
	/// </summary>
	public string FormatTime(float timeTaken) {
            int minutes = (int) timeTaken / 60 ;
            int seconds = (int) timeTaken % 60;
            int fraction = (int) (timeTaken * 100);
            fraction = fraction % 100;
            return string.Format ("{0:00}:{1:00}.{2:00}", minutes, seconds, fraction);
	}


	
}
