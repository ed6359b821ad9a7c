// One short test for each job of the game, played through the host.
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Plays each job of the game end to end: a level is built and timed, then driven by controller,
/// keys and touch. Pickups, the finish, crashes, pausing and the ghost replay follow, then the
/// menu's level choice and store, the editor's save and test, and music, the frame counter,
/// leaderboards, cameras and scenery. Each test boots a scene and steps it through host commands.
/// </summary>
public class JobTests : Play
{
	/// <summary>
	/// Gives the names of live objects parented directly to levelNode, in Engine.Live order, so the
	/// expected arrays also fix the build order.
	/// </summary>
	static string[] LevelObjects () { return Engine.Live ().Where (g => g.transform.parent == Find ("levelNode").transform).Select (g => g.name).ToArray (); }

	[Fact]
	public void PlayingALevelBuildsItAndRunsTheTimer ()
	{
		Boot ("game", "1");
		Do ("wait 10");
		// Level 1 builds one mesh, a spawn point, one pickup and a finish, and the bike starts at
		// (0, 6, 0).
		Assert.Equal (new [] { "LOLmeshNode(Clone)", "spawnPoint(Clone)", "ziplock(Clone)", "finishPoint(Clone)" }, LevelObjects ());
		Assert.Equal ("1", Text ("ziplockCount"));
		Assert.Equal (new Vector3 (0, 6, 0), Bike.transform.position);
		Do ("wait 50");
		Assert.StartsWith ("00:01.1", Text ("timer"));
	}

	[Fact]
	public void TheControllerDrivesBrakesAndNudges ()
	{
		Boot ("game", "1");
		Do ("wait 2", "hold Joy1 Fire1", "wait 3");
		// The rear wheel spins up about y while Fire1 is held, and Fire3 brakes it to zero.
		var rear = Bike.transform.Find ("rWA/B WHEEL/Wheel").rigidbody;
		Assert.True (rear.angularVelocity.y > 0);
		Do ("release Joy1 Fire1", "hold Joy1 Fire3", "wait 1", "release Joy1 Fire3");
		Assert.Equal (Vector3.zero, rear.angularVelocity);
		Do ("hold RightArrow", "wait 1", "release RightArrow");
		// The right arrow spins the bike forward about x, and a full left on axis 1 spins it
		// backward.
		Assert.True (Bike.rigidbody.angularVelocity.x > 0);
		Do ("axis Joy1 Axis 1 -1", "wait 2");
		Assert.True (Bike.rigidbody.angularVelocity.x < 0);
	}

	[Fact]
	public void APickupCountsDownGivesACreditTurnsGravityAndShowsTheTime ()
	{
		Boot ("game", "2");
		Do ("wait 2");
		// At (30, 4) the bike takes level 2's first pickup. One is left, a credit is paid, gravity
		// turns to +20 on y and a checkpoint shows the time as 00:00.xx.
		MoveBike (30, 4);
		Assert.Equal ("1", Text ("ziplockCount"));
		Assert.Equal (1, PlayerPrefs.GetInt ("currency"));
		Assert.Equal (20, Physics.gravity.y);
		Assert.Matches (@"^00:00\.\d\d$", Text ("checkpointText(Clone)"));
		Assert.True (Find ("ziplock(Clone)").GetComponent<ziplock> ().geDn.active);
		// The second pickup at (55, 12) turns gravity back to -20 and leaves no pickup in the
		// level.
		MoveBike (55, 12);
		Assert.Equal (-20, Physics.gravity.y);
		Assert.Null (Find ("ziplock(Clone)"));
	}

	[Fact]
	public void FinishingShowsAndStoresTheTime ()
	{
		Boot ("game", "1");
		Do ("wait 2");
		FinishLevel ();
		Assert.Equal ("winPanel", Panel);
		Assert.Equal (Manager.FormatTime (PlayerPrefs.GetFloat ("lvl1bestTime")), Text ("winTime"));
		Assert.Equal (Text ("winTime"), Text ("winBestTime"));
		// Level 1's finish shows 6 credits, unlocks level 2 and saves a ghost recording.
		Assert.Equal ("Credits: 6c", Text ("winCredits"));
		Assert.Equal (2, PlayerPrefs.GetInt ("levelUnlocked"));
		Assert.NotEmpty (PlayerPrefsX.GetVector2Array ("Level1GhostRecording"));
	}

	[Fact]
	public void ACrashThrowsTheFishOutAndFailsTenSecondsLater ()
	{
		Boot ("game", "1");
		// The crash comes 510 steps into play. The panel must hold for 490 steps and change within
		// the next 10, so the fail panel comes 500 steps later, 10 s at 0.02 s a step.
		Do ("wait 510");
		Crash ();
		Assert.Equal ("deadPanel", Panel);
		Assert.NotNull (Find ("crashedBike"));
		var fish = Find ("fishFlopper(Clone)");
		Do ("wait 3");
		// Three steps after the crash, the fish is flopping.
		Assert.True (fish.transform.Find ("flopSprite2").gameObject.active);
		Do ("wait 490");
		Assert.Equal ("deadPanel", Panel);
		Do ("wait 10");
		Assert.Equal ("failPanel", Panel);
		Assert.Equal (1, PlayerPrefs.GetInt ("currency"));
	}

	[Fact]
	public void RespawnAndNextLevelRestartTheRun ()
	{
		Boot ("game", "1");
		Do ("wait 2");
		MoveBike (30, 4);
		// Fire2 respawns, resetting the pickup count and the start position.
		Do ("tap Joy1 Fire2", "wait 2");
		Assert.Equal ("1", Text ("ziplockCount"));
		Assert.Equal (new Vector3 (0, 6, 0), Bike.transform.position);
		FinishLevel ();
		// Fire1 on the win panel loads level 2 with its two pickups, unpaused.
		Do ("wait 2", "tap Joy1 Fire1", "wait 2");
		Assert.Equal ("2", levelParser.levelName);
		Assert.Equal ("2", Text ("ziplockCount"));
		Assert.Equal ("playingPanel", Panel);
		Assert.Equal (1, Time.timeScale);
		Crash ();
		Do ("wait 1", "tap Joy1 Fire1", "wait 1");
		Assert.Equal ("failPanel", Panel);
		// After a crash, the fail panel shows the skip button.
		Assert.True (Manager.skipButtonGO.active);
	}

	[Fact]
	public void PauseResumeAndBackToTheMenu ()
	{
		Boot ("game", "2");
		// The System button pauses with time stopped, showing level 2 and 0 credits. Fire1
		// resumes, and Jump on the pause panel returns to the menu.
		Do ("wait 2", "tap Joy1 System", "wait 2");
		Assert.Equal ("pausePanel", Panel);
		Assert.Equal ("2", Text ("pauseLevel"));
		Assert.Equal ("Credits: 0c", Text ("pauseCredits"));
		Assert.Equal (0, Time.timeScale);
		Do ("tap Joy1 Fire1", "wait 2");
		Assert.Equal ("playingPanel", Panel);
		Assert.Equal (1, Time.timeScale);
		Do ("tap Joy1 System", "wait 2", "tap Joy1 Jump", "wait 2");
		Assert.Equal (0, Application.loadedLevel);
		Assert.NotNull (Find ("mainMenuPanel"));
	}

	[Fact]
	public void TheBestRunIsReplayedOnTheGhostOrb ()
	{
		Boot ("game", "1");
		Do ("wait 2");
		FinishLevel ();
		var run = PlayerPrefsX.GetVector2Array ("Level1GhostRecording");
		Do ("tap Joy1 Fire2", "wait 1");
		// A recorded point (x, y) is replayed at world (-20, y, x). After 100 steps the orb is at
		// the last point, and the rear shock's line ends at the rear ghost wheel.
		Assert.Equal (new Vector3 (-20, run [0].y, run [0].x), Find ("ghostOrb").transform.position);
		Do ("wait 100");
		Assert.Equal (new Vector3 (-20, run.Last ().y, run.Last ().x), Find ("ghostOrb").transform.position);
		Assert.Equal (Find ("ghostWheelB").transform.localPosition, Get<LineRenderer> ("ghostShockB").positions [1]);
	}

	[Fact]
	public void TheMenuPicksAnUnlockedLevelByController ()
	{
		Boot ("menu");
		Do ("wait 2", "tap Joy1 Fire1", "wait 55");
		Assert.Equal ("levelSelectPanel", Panel);
		// From level 1, right selects locked level 2, where Fire1 loads nothing; left then returns
		// to level 1, which loads scene 1 as level "1".
		Do ("tap Joy1 DPadRight", "tap Joy1 Fire1", "wait 30");
		Assert.Equal (0, Application.loadedLevel);
		Do ("tap Joy1 DPadLeft", "tap Joy1 Fire1", "wait 30");
		Assert.Equal (1, Application.loadedLevel);
		Assert.Equal ("1", levelParser.levelName);
	}

	[Fact]
	public void TheUnlockShowsItsPriceAndTheStoreAnswersUnpaid ()
	{
		Boot ("menu");
		Do ("wait 2", "tap Joy1 Fire1", "wait 55");
		Assert.Equal ("$2.99", Get<TextMesh> ("price").text);
		// Fire2 asks the store for the unlock, but HasMainUnlock stays 0, so level 11 still
		// returns to the menu without building a bike.
		Do ("tap Joy1 Fire2", "wait 2");
		Assert.Equal (new [] { "mainunlock" }, OuyaBridge.purchaseRequests);
		Assert.Equal (0, PlayerPrefs.GetInt ("HasMainUnlock"));
		Boot ("game", "11");
		Do ("wait 2");
		Assert.Equal (0, Application.loadedLevel);
		Assert.Null (Bike);
	}

	[Fact]
	public void TheEditorSavesALevelThatIsTestedAndReopened ()
	{
		Boot ("editor");
		DrawLevel ();
		Assert.Equal (new [] { "LOLmeshNode(Clone)", "spawnPoint(Clone)" }, LevelObjects ());
		// Testing places the bike at (0, 10/3, 30) ≈ (0, 3.333, 30), and OK ends the test and
		// removes it. Reopening MyLevel rebuilds the same two objects.
		Do ("click Test Level", "wait 2");
		Assert.Equal (new Vector3 (0, 10f / 3, 30), Bike.transform.position);
		Do ("click OK!", "wait 2");
		Assert.Null (Bike);
		Boot ("editor");
		Do ("wait 2", "type 1 MyLevel", "click OK!", "wait 2");
		Assert.Equal (new [] { "LOLmeshNode(Clone)", "spawnPoint(Clone)" }, LevelObjects ());
	}

	[Fact]
	public void TheEditorCameraPansAndZoomsWithKeys ()
	{
		Boot ("editor");
		// Five steps of zooming out and five of panning right leave size 40 and z 52.
		Do ("wait 1", "hold RightShift", "wait 5", "release RightShift", "hold RightArrow", "wait 5");
		Assert.Equal (40, Camera.main.orthographicSize);
		Assert.Equal (52, Camera.main.transform.position.z, 3);
	}

	[Fact]
	public void OneMusicManagerPlaysAndMuteStopsIt ()
	{
		Boot ("menu");
		Do ("wait 2");
		var music = Get<AudioSource> ("globalManager");
		// Resources.Load names each placeholder after its path, so the clip's name is the path
		// "music/menu".
		Assert.Equal ("music/menu", music.clip.name);
		// Fire2, then Fire3 after the page turns, leaves the toggle in its mute-music state with
		// the music stopped. Reloading the menu keeps a single global manager.
		Do ("tap Joy1 Fire2", "wait 55", "tap Joy1 Fire3", "wait 2");
		Assert.Equal ("muteMusic", Get<UIStateToggleBtn> ("muteButton").state);
		Assert.False (music.isPlaying);
		Application.LoadLevel (0);
		Do ("wait 3");
		Assert.Single (Engine.Live (), g => g.name == "globalManager");
	}

	[Fact]
	public void TheFpsCounterShowsTheFrameRate ()
	{
		Boot ("game", "1");
		Do ("wait 30");
		// With Time.deltaTime at 0.02 s, 1 / 0.02 gives 50.00 frames per second.
		Assert.Contains ("FPS:50.00", Text ("FPSCounter"));
	}

	[Fact]
	public void TheLeaderboardsGetTheBestAndTotalTimes ()
	{
		Boot ("game", "1");
		Do ("wait 2");
		FinishLevel ();
		long best = (long)(PlayerPrefs.GetFloat ("lvl1bestTime") * 100);
		Assert.Equal (best, GameCenterBinding.lastScores ["bestTime_Lvl1"]);
		// The total is expected to be the best plus 8 × 18000 hundredths, with one hundredth
		// allowed for float rounding.
		Assert.InRange (GameCenterBinding.lastScores ["TW_bestTime_total"], best + 8 * 18000 - 1, best + 8 * 18000 + 1);
	}

	[Fact]
	public void ClassicControlsShowTheNudgeButtons ()
	{
		Boot ("game", "1");
		// These prefs are set before the first step. Classic control shows the nudge buttons
		// instead of the flip button, and 0.5 transparency becomes the button material's alpha.
		PlayerPrefs.SetString ("controlMethod", "classic");
		PlayerPrefs.SetFloat ("controlsTransparency", 0.5f);
		Do ("wait 2");
		Assert.True (Find ("nudgeButton1").active);
		Assert.Null (Find ("flipSmall"));
		Assert.Equal (0.5f, Manager.buttonSample.sharedMaterial.color.a);
	}

	[Fact]
	public void TheSceneryMoves ()
	{
		// Seed 1 keeps the cloud's random start the same between runs. Within five steps the cloud
		// and the pulse change and the checkpoint text rises, and 300 steps later the text is
		// gone.
		Random.seed = 1;
		Boot ("game", "1");
		Do ("wait 2");
		float cloudZ = Find ("cloud").transform.position.z, pulse = Find ("nudgeEffectLeft").transform.localScale.x;
		MoveBike (30, 4);
		float textY = Find ("checkpointText(Clone)").transform.position.y;
		Do ("wait 5");
		Assert.NotEqual (cloudZ, Find ("cloud").transform.position.z);
		Assert.NotEqual (pulse, Find ("nudgeEffectLeft").transform.localScale.x);
		Assert.True (Find ("checkpointText(Clone)").transform.position.y > textY);
		Do ("wait 300");
		Assert.Null (Find ("checkpointText(Clone)"));
	}

	[Fact]
	public void TheGameCameraFollowsTheBikeAndFlipsWithIt ()
	{
		Boot ("game", "1");
		Do ("wait 3");
		var cam = Get<gameCamScript> ("gameCam");
		Assert.Equal (21, cam.transform.position.y, 3);
		// Jump turns the bike, so the camera looks left with local z below -7.9, and holding C
		// sets the lowest zoom to 15.
		Do ("tap Joy1 Jump", "wait 100");
		Assert.False (cam.lookingRight);
		Assert.True (cam.transform.localPosition.z < -7.9f);
		Do ("hold C", "wait 10");
		Assert.Equal (15, cam.minZoom, 3);
		Boot ("game", "2");
		Do ("wait 3");
		MoveBike (30, 4);
		Do ("wait 100");
		cam = Get<gameCamScript> ("gameCam");
		// After level 2's pickup turns gravity up, the camera is upside down and looks right.
		Assert.True (cam.upsideDown && cam.lookingRight);
		Assert.True (cam.transform.localPosition.z < -7.9f);
	}

	[Fact]
	public void TouchQuartersDriveTheBike ()
	{
		Boot ("game", "1");
		// On the 1280-pixel screen, touch x 1200 is in the right quarter and accelerates, and x
		// 100 is in the left and brakes. Lifting the touch ends the brake.
		Do ("wait 2", "touch 1200 300", "wait 3");
		var rear = Bike.transform.Find ("rWA/B WHEEL/Wheel").rigidbody;
		Assert.True (virtualButtonHandlerCS.isAccelerating);
		Assert.True (rear.angularVelocity.y > 0);
		Do ("touch 100 300", "wait 2");
		Assert.True (virtualButtonHandlerCS.isBraking);
		Assert.Equal (Vector3.zero, rear.angularVelocity);
		Do ("untouch", "wait 1");
		Assert.False (virtualButtonHandlerCS.isBraking);
	}
}
