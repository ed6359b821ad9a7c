// The rules that play rests on: the manager, pickups, the finish, the level parser and the panels'
// controller states.
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Checks the manager's rules for time, credits, gravity, pickups and the finish, the parser's
/// moves between levels, and the panels reached by crashing, failing and winning. Most tests call
/// the manager directly and read player prefs.
/// </summary>
public class GameRules : Play
{
	[Fact]
	public void FormatTimeCutsToHundredths ()
	{
		Boot ("game", "1");
		// 125.678 s is 2 minutes 5.678 seconds; the hundredths are cut, not rounded, so .678 shows
		// as .67.
		Assert.Equal ("02:05.67", Manager.FormatTime (125.678f));
	}

	[Fact]
	public void GiveCurrencyPaysPlayTimeUpToTheCapAndSetsTheSkipButton ()
	{
		Boot ("game", "1");
		Do ("wait 2");
		Manager.timeTaken = 47;
		// 47 s of play pay 4 credits from none, too few for the skip button. From 998 the pay
		// reaches 1002 and enables it, and the next pay pulls a total above the cap back to 1000.
		Manager.giveCurrency (1);
		Assert.Equal (4, PlayerPrefs.GetInt ("currency"));
		Assert.Equal (UIButton.CONTROL_STATE.DISABLED, Manager.skipButton.controlState);
		PlayerPrefs.SetInt ("currency", 998);
		Manager.giveCurrency (1);
		Assert.Equal (1002, PlayerPrefs.GetInt ("currency"));
		Assert.Equal (UIButton.CONTROL_STATE.NORMAL, Manager.skipButton.controlState);
		Manager.giveCurrency (1);
		Assert.Equal (1000, PlayerPrefs.GetInt ("currency"));
	}

	[Fact]
	public void GravityTurnsToEachDirectionAndIgnoresOthers ()
	{
		Boot ("game", "1");
		Do ("wait 2");
		// Each direction sets gravity to 20 along one axis: up +y, down -y, left -z, right +z. Up
		// also turns the camera upside down, and down turns it back, while an unknown name such as
		// "sideways" keeps the last gravity.
		Manager.changeGravity ("up");
		Assert.Equal (new Vector3 (0, 20, 0), Physics.gravity);
		Assert.True (Manager.gameCamera.upsideDown);
		Manager.changeGravity ("left");
		Assert.Equal (new Vector3 (0, 0, -20), Physics.gravity);
		Manager.changeGravity ("right");
		Assert.Equal (new Vector3 (0, 0, 20), Physics.gravity);
		Manager.changeGravity ("sideways");
		Assert.Equal (new Vector3 (0, 0, 20), Physics.gravity);
		Manager.changeGravity ("down");
		Assert.Equal (new Vector3 (0, -20, 0), Physics.gravity);
		Assert.False (Manager.gameCamera.upsideDown);
	}

	[Fact]
	public void APickupCountsOnceAndCreditsStopAtTheCap ()
	{
		Boot ("game", "3");
		Do ("wait 2");
		var bags = Engine.Live ().Where (g => g.name == "ziplock(Clone)").Select (g => g.GetComponent<ziplock> ()).ToArray ();
		// Collecting the same bag twice counts once: 2 of level 3's bags remain, and one credit is
		// paid.
		bags [0].collected ();
		bags [0].collected ();
		Assert.Equal (2, Manager.ziplockLeft);
		Assert.Equal (1, PlayerPrefs.GetInt ("currency"));
		PlayerPrefs.SetInt ("currency", 1005);
		// From 1005, another bag brings the credits down to the 1000 cap.
		bags [1].collected ();
		Assert.Equal (1000, PlayerPrefs.GetInt ("currency"));
	}

	[Fact]
	public void TheFinishRefusesWhilePickupsRemain ()
	{
		Boot ("game", "1");
		Do ("wait 2");
		// Reaching the finish with the pickup still out keeps play going and stores no best time.
		MoveBike (115, 4);
		Assert.Equal ("playingPanel", Panel);
		Assert.False (PlayerPrefs.HasKey ("lvl1bestTime"));
	}

	[Fact]
	public void ABetterTimeIsStoredAndShownAsTheNewBest ()
	{
		Boot ("game", "1");
		PlayerPrefs.SetFloat ("lvl1bestTime", 100);
		PlayerPrefs.SetInt ("levelUnlocked", 5);
		Do ("wait 2");
		// A run under a second beats the stored 100 s. It is stored and shown as the best, and
		// reported to the leaderboard in hundredths, while the unlock stays at 5 rather than
		// dropping to 2.
		FinishLevel ();
		Assert.Equal (Text ("winTime"), Text ("winBestTime"));
		Assert.True (PlayerPrefs.GetFloat ("lvl1bestTime") < 1);
		Assert.True (Find ("newBestIcon").active);
		Assert.Equal ((long)(PlayerPrefs.GetFloat ("lvl1bestTime") * 100), GameCenterBinding.lastScores ["bestTime_Lvl1"]);
		Assert.Equal (5, PlayerPrefs.GetInt ("levelUnlocked"));
	}

	[Fact]
	public void AWorseTimeKeepsTheBest ()
	{
		Boot ("game", "1");
		PlayerPrefs.SetFloat ("lvl1bestTime", 0.01f);
		Do ("wait 2");
		FinishLevel ();
		Assert.Equal ("00:00.01", Text ("winBestTime"));
		Assert.Equal (0.01f, PlayerPrefs.GetFloat ("lvl1bestTime"));
		// A slower run keeps 0.01 s, shows no new-best icon and reports no score.
		Assert.Null (Find ("newBestIcon"));
		Assert.Empty (GameCenterBinding.lastScores);
	}

	/// <summary>
	/// nextLevel is called on the parser directly, and one step then lets the load happen.
	/// </summary>
	static void NextLevel () { Get<levelParser> ("levelNode").nextLevel (); Do ("wait 1"); }

	[Fact]
	public void NextLevelStopsAtTheUnlockAndAtTheLastLevel ()
	{
		Boot ("game", "10");
		Do ("wait 2");
		// From level 10, next goes to the menu without HasMainUnlock and to level 11 (scene 1)
		// with it; from 21 it goes to the menu.
		NextLevel ();
		Assert.Equal (0, Application.loadedLevel);
		Boot ("game", "10");
		PlayerPrefs.SetInt ("HasMainUnlock", 1);
		Do ("wait 2");
		NextLevel ();
		Assert.Equal ("11", levelParser.levelName);
		Assert.Equal (1, Application.loadedLevel);
		levelParser.levelName = "21";
		NextLevel ();
		Assert.Equal (0, Application.loadedLevel);
	}

	[Fact]
	public void SkipLevelNeedsAHundredCredits ()
	{
		Boot ("game", "1");
		PlayerPrefs.SetInt ("currency", 99);
		Do ("wait 2");
		Crash ();
		// Fire3 on the fail screen skips the level. 99 credits are refused, while 150 pay 100,
		// leaving 50, and load and unlock level 2.
		Do ("wait 1", "tap Joy1 Fire3", "wait 1");
		Assert.Equal ("1", levelParser.levelName);
		PlayerPrefs.SetInt ("currency", 150);
		Do ("tap Joy1 Fire3", "wait 1");
		Assert.Equal ("2", levelParser.levelName);
		Assert.Equal (50, PlayerPrefs.GetInt ("currency"));
		Assert.Equal (2, PlayerPrefs.GetInt ("levelUnlocked"));
	}

	[Fact]
	public void ASkipThatTheLockStopsKeepsTheCredits ()
	{
		Boot ("game", "10");
		PlayerPrefs.SetInt ("currency", 100);
		Do ("wait 2");
		Crash ();
		// A skip from level 10 without the purchase goes to the menu but charges nothing and
		// unlocks nothing.
		Do ("wait 1", "tap Joy1 Fire3", "wait 1");
		Assert.Equal (0, Application.loadedLevel);
		Assert.Equal (100, PlayerPrefs.GetInt ("currency"));
		Assert.Equal (0, PlayerPrefs.GetInt ("levelUnlocked"));
	}

	[Fact]
	public void AMissingLevelFileBuildsNothing ()
	{
		Boot ("game", "99");
		Do ("wait 2");
		// Level 99 has no file, so neither a bike nor a spawn point is built.
		Assert.Null (Bike);
		Assert.Null (Find ("spawnPoint(Clone)"));
	}

	[Fact]
	public void TheLosePanelsTakeFailThenRespawnAndTheWinPanelGoesToTheMenu ()
	{
		Boot ("game", "1");
		Do ("wait 2");
		Crash ();
		// After a crash, Fire1 goes to the fail panel and then respawns; on the win panel, Jump
		// returns to the menu.
		Do ("wait 1", "tap Joy1 Fire1", "wait 1");
		Assert.Equal ("failPanel", Panel);
		Do ("tap Joy1 Fire1", "wait 1");
		Assert.Equal ("playingPanel", Panel);
		Assert.NotNull (Bike);
		FinishLevel ();
		Do ("wait 1", "tap Joy1 Jump", "wait 1");
		Assert.Equal (0, Application.loadedLevel);
	}

	[Fact]
	public void AGhostIsKeptPerLevelAndRecordingStopsWithTheBike ()
	{
		Boot ("game", "1");
		Do ("wait 2");
		FinishLevel ();
		// After the finish, Fire1 moves to level 2, which has no recording, so the ghost orb rests
		// at (-20, 0, 0).
		Do ("wait 1", "tap Joy1 Fire1", "wait 20");
		Assert.Equal (new Vector3 (-20, 0, 0), Find ("ghostOrb").transform.position);
		Crash ();
		var ghosts = Get<GhostManager> ("_manager");
		Do ("wait 2");
		ghosts.SaveRecording ();
		int samples = PlayerPrefsX.GetVector2Array ("Level2GhostRecording").Length;
		// Once the bike has crashed, 30 more steps add no samples to level 2's saved recording.
		Do ("wait 30");
		ghosts.SaveRecording ();
		Assert.Equal (samples, PlayerPrefsX.GetVector2Array ("Level2GhostRecording").Length);
	}
}
