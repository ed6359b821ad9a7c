// The start: builds the scenes in code, loads the one asked for and plays it from typed commands.
using System;
using System.IO;
using System.Linq;
using UnityEngine;

public static class Host
{
	public static void Main (string[] args)
	{
		Boot (args);
		string line;
		// Each line of standard input is then run as one command until the input ends.
		while ((line = Console.ReadLine ()) != null) {
			try {
				Command (line);
			} catch (Exception e) {
				// A failing command prints its exception type and message after "! " and the loop
				// goes on, so one bad line does not end the session.
				Console.WriteLine ("! " + e.GetType ().Name + ": " + e.Message);
			}
		}
	}

	/// <summary>Starts a new run: `menu`, `game N` or `editor`, with `--data DIR` for Application.dataPath.</summary>
	public static void Boot (params string[] args)
	{
		// Every static that a run can change is reset here, so a second Boot in the same process
		// starts from the same state as the first.
		Engine.Reset ();
		PlayerPrefs.DeleteAll ();
		OuyaInput.Reset ();
		OuyaBridge.Reset ();
		GameCenterBinding.lastScores.Clear ();
		levelParser.levelName = "1";
		globalManager.hasPlayed = globalManager.liteVersion = globalManager.gameIsPaused = false;
		globalManager.muteInt = 0;
		gameplayManager.hasCrashed = rubberWheel.brakePlaying = FPSCounter.refresh = InputManager.canSkip = false;
		virtualButtonHandlerCS.isAccelerating = virtualButtonHandlerCS.isBraking = false;
		virtualButtonHandlerCS.isRotatingLeft = virtualButtonHandlerCS.isRotatingRight = false;
		// The store lists the game's one product.
		OuyaBridge.products.Add (new OuyaBridge.Product { identifier = "mainunlock", name = "Main Unlock", priceInCents = 299 });

		int data = Array.IndexOf (args, "--data");
		// The word after --data names the data folder, made absolute; without the option it is
		// "game" under the current directory.
		Application.dataPath = Path.GetFullPath (data >= 0 ? args [data + 1] : "game");
		// Prefabs come first, because Manager and Editor in Scenes copy the static prefab fields
		// into levelParser and levelEditor while a scene is built.
		Scenes.BuildPrefabs ();
		Engine.AddScene (0, "Menu", Scenes.Menu);
		Engine.AddScene (1, "Game", Scenes.Game);
		Engine.AddScene (2, "Editor", Scenes.Editor);
		// A first argument starting with -- is an option, not a scene, so `--data dir` alone
		// starts the menu.
		string scene = args.Length > 0 && !args [0].StartsWith ("--") ? args [0] : "menu";
		// This is the same gate as levelParser.nextLevel: `game 12` without HasMainUnlock in prefs
		// falls back to the menu, while `game 10` plays.
		if (scene == "game" && UnityScript.Lang.UnityBuiltins.parseInt (args [1]) > 10 && PlayerPrefs.GetInt ("HasMainUnlock") == 0) {
			Console.WriteLine ("level " + args [1] + " needs the main unlock: the menu loads instead");
			scene = "menu";
		}
		if (scene == "game") levelParser.levelName = args [1];
		// The indexes match the AddScene calls above; any scene word other than game or editor
		// loads the menu.
		Engine.LoadScene (scene == "game" ? 1 : scene == "editor" ? 2 : 0);
	}

	static void Frames (int count)
	{
		for (int i = 0; i < count; i++) {
			// BeginFrame comes before each frame, so a button set down between frames counts as
			// pressed in exactly the next one.
			OuyaInput.BeginFrame ();
			Engine.Frame ();
		}
	}

	static void Hold (string name, bool down)
	{
		KeyCode key;
		// A name that parses as a KeyCode goes to Input, and Enum.TryParse also accepts a number
		// here; any other name is an OUYA button.
		if (Enum.TryParse (name, out key)) Input.SetKey (key, down);
		else OuyaInput.SetButton (name, down);
	}

	/// <summary>Runs one command line of the host.</summary>
	public static void Command (string line)
	{
		int hash = line.IndexOf ('#');
		// Everything from # on is a comment.
		if (hash >= 0) line = line.Substring (0, hash);
		var words = line.Split (new [] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) return;
		// These are the words after the command, joined by single spaces, so a name with spaces
		// survives any spacing in the input.
		string rest = string.Join (" ", words.Skip (1));
		// Numbers use the invariant culture; a missing word or a bad number throws, which Main
		// reports.
		Func<int, float> number = i => float.Parse (words [i], System.Globalization.CultureInfo.InvariantCulture);
		switch (words [0]) {
		case "wait": Frames ((int)number (1)); break;
		case "hold": Hold (rest, true); break;
		case "release": Hold (rest, false); break;
		// The key is down for exactly one frame, then up.
		case "tap": Hold (rest, true); Frames (1); Hold (rest, false); break;
		// All words between the command and the last one make the axis name, and the last word is
		// its value: `axis LX 0.5` sets axes["LX"] to 0.5.
		case "axis": OuyaInput.axes [string.Join (" ", words.Skip (1).Take (words.Length - 2))] = number (words.Length - 1); break;
		case "tilt": Input.acceleration = new Vector3 (number (1), number (2), number (3)); break;
		case "mouse": Input.mousePosition = new Vector3 (number (1), number (2), 0); break;
		case "touch": Input.touches = new [] { new Touch { position = new Vector2 (number (1), number (2)) } }; break;
		case "untouch": Input.touches = new Touch[0]; break;
		case "click": GUI.click = rest; break;
		case "type": GUI.typeField = (int)number (1); GUI.typeText = string.Join (" ", words.Skip (2)); break;
		// The last two numbers are z then y, and the words between them and the command are the
		// name: `move spawnPoint(Clone) 10 2` puts it at (0, 2, 10), on the level plane x = 0.
		case "move": Move (string.Join (" ", words.Take (words.Length - 2).Skip (1)), number (words.Length - 2), number (words.Length - 1)); break;
		case "show": Show (); break;
		default: Console.WriteLine ("unknown command: " + words [0]); break;
		}
	}

	static void Move (string name, float z, float y)
	{
		var target = GameObject.Find (name);
		if (!target) Console.WriteLine ("no object " + name);
		else target.transform.position = new Vector3 (0, y, z);
	}

	/// <summary>Prints what a player would see.</summary>
	static void Show ()
	{
		// Only objects active in the hierarchy count as seen.
		var live = Engine.Live ().Where (g => g.activeInHierarchy).ToArray ();
		foreach (var panels in live.Select (g => g.GetComponent<UIPanelManager> ()).Where (p => p))
			Console.WriteLine ("panel: " + panels.current);
		foreach (var g in live) {
			var sprite = g.GetComponent<SpriteText> ();
			var mesh = g.GetComponent<TextMesh> ();
			if (sprite) Console.WriteLine ("text " + g.name + ": " + sprite.Text.Replace ("\n", " | "));
			if (mesh) Console.WriteLine ("text " + g.name + ": " + mesh.text.Replace ("\n", " | "));
		}
		if (GUI.widgets.Count > 0) Console.WriteLine ("gui: " + string.Join ("  ", GUI.widgets));
		// The bike is either the live clone or, after a crash, the object named crashedBike.
		var bike = GameObject.Find ("FishBike(Clone)") ?? GameObject.Find ("crashedBike");
		if (bike) Console.WriteLine ("bike: " + bike.name + " at " + bike.transform.position);
		Console.WriteLine ("gravity: " + Physics.gravity);
		Console.WriteLine ("prefs: " + string.Join (", ", PlayerPrefs.values.Select (p => p.Key + "=" + p.Value)));
	}
}
