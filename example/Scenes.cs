// The host's scenes, built in code from the game's classes and wired as their fields and their
// GameObject.Find names require. Art and sound are blank placeholders.
using UnityEngine;

public static class Scenes
{
	/// <summary>
	/// These prefabs are set by BuildPrefabs and read by Manager and Editor, which hand them to
	/// levelParser and levelEditor, so BuildPrefabs must run before either scene is built.
	/// </summary>
	public static GameObject bike, meshNode, spawnPoint, finishPoint, ziplockBag, drawLine, lineContainer;

	static GameObject Make (string name, Transform parent = null, float x = 0, float y = 0, float z = 0)
	{
		var g = new GameObject (name);
		// The parent is set before the local position, so x, y and z are offsets from the parent;
		// a null parent leaves the object at the root.
		g.transform.parent = parent;
		g.transform.localPosition = new Vector3 (x, y, z);
		return g;
	}

	static T Add<T> (GameObject g) where T : Component { return g.AddComponent<T> (); }
	/// <summary>
	/// This is a child that only carries a MeshRenderer; no mesh or material is given, so it stands
	/// in for art.
	/// </summary>
	static GameObject Shown (string name, Transform parent)
	{
		var g = Make (name, parent);
		Add<MeshRenderer> (g);
		return g;
	}

	static GameObject Debris (string name, bool body)
	{
		var g = Make (name);
		// The tag lets levelParser.respawn destroy every spawned piece of debris by tag; with
		// body, the piece also gets a Rigidbody and a SphereCollider.
		g.tag = "dynamicObject";
		if (body) { Add<Rigidbody> (g); Add<SphereCollider> (g); }
		return g;
	}

	/// <summary>The prefabs, kept out of the scenes until they are instantiated.</summary>
	public static void BuildPrefabs ()
	{
		Engine.Prefabs (() => {
			// levelParser.buildMesh makes one instance of this per mesh in the level file and
			// fills its MeshFilter and MeshCollider with the same mesh.
			meshNode = Make ("LOLmeshNode");
			Add<meshNodeScript> (meshNode); Add<MeshFilter> (meshNode); Add<MeshCollider> (meshNode); Add<MeshRenderer> (meshNode);
			spawnPoint = Make ("spawnPoint");
			Add<MeshRenderer> (spawnPoint);
			finishPoint = Make ("finishPoint");
			var goal = Add<finish> (finishPoint);
			var box = Add<BoxCollider> (finishPoint);
			box.isTrigger = true;
			// The goal is a trigger box 4 wide, 8 tall and 4 deep around the finish point.
			box.size = new Vector3 (4, 8, 4);
			Add<AudioSource> (finishPoint);
			goal.spinner = Shown ("spinner", finishPoint.transform).transform;

			var popup = Make ("checkpointText");
			Add<SpriteText> (popup); Add<checkpointText> (popup); Add<MeshRenderer> (popup);
			ziplockBag = Make ("ziplock");
			var bag = Add<ziplock> (ziplockBag);
			var sphere = Add<SphereCollider> (ziplockBag);
			sphere.isTrigger = true;
			// The pickup is a trigger sphere of radius 2; levelParser sets gravityDir on each
			// instance from the file.
			sphere.radius = 2;
			bag.glowGO = Shown ("glow", ziplockBag.transform);
			bag.glow = bag.glowGO.transform;
			bag.geUp = Shown ("geUp", ziplockBag.transform); bag.geDn = Shown ("geDn", ziplockBag.transform);
			bag.geRt = Shown ("geRt", ziplockBag.transform); bag.geLt = Shown ("geLt", ziplockBag.transform);
			// Every ziplock instance refers to this popup object for its checkpoint text.
			bag.checkpointText = popup;

			drawLine = Make ("drawLine");
			Add<LineRenderer> (drawLine);
			lineContainer = Make ("lineContainer");

			// The name matters: levelParser.respawn, virtualButtonHandlerCS and Host.Show search
			// for "FishBike(Clone)", the name expected for an instance of this prefab.
			bike = Make ("FishBike");
			Add<Rigidbody> (bike);
			Add<SphereCollider> (bike).radius = 1.5f;
			Add<AudioSource> (bike);
			var rb = Add<rubberbike> (bike);
			var input = Add<InputManager> (bike);
			var wheels = new GameObject[2];
			for (int i = 0; i < 2; i++) {
				// The front arm "fWA" (i = 0) sits at local (0, -4, 3) and the rear arm "rWA" at
				// (0, -4, -3); world z is the level's x axis, so the front wheel is ahead along
				// the level.
				var arm = Make (i == 0 ? "fWA" : "rWA", bike.transform, 0, -4, i == 0 ? 3 : -3);
				Add<ConfigurableJoint> (arm);
				var hub = Make (i == 0 ? "F WHEEL" : "B WHEEL", arm.transform);
				// The chain is arm, hub, Wheel, and the hub names are what the path lookups below
				// depend on.
				wheels [i] = Make ("Wheel", hub.transform);
				Add<Rigidbody> (wheels [i]);
				Add<SphereCollider> (wheels [i]).radius = 1.5f;
				var wheel = Add<rubberWheel> (wheels [i]);
				wheel.powerLight = Add<Light> (wheels [i]);
				wheel.bikeSpeaker = Add<AudioSource> (wheels [i]);
				// isRear is true only for the second wheel, the one under rWA.
				wheel.isRear = i == 1;
				Shown ("wheelSprite", wheels [i].transform);
			}
			// The paths resolve to the hub objects "F WHEEL" and "B WHEEL", not to the Wheel
			// children that carry rubberWheel.
			rb.wheel1Transform = bike.transform.Find ("fWA/F WHEEL");
			rb.wheel2Transform = bike.transform.Find ("rWA/B WHEEL");
			Add<LineRenderer> (Make ("shockA", bike.transform));
			Add<LineRenderer> (Make ("shockB", bike.transform));
			var nudgie = Make ("nudgie", bike.transform);
			Shown ("bodySprite", nudgie.transform);
			var bowl = Make ("fishBowl", nudgie.transform, 0, 3, 0);
			var fish = Make ("fishGO", bowl.transform);
			Shown ("bowlFish", fish.transform);
			// One transform, the bowl 3 units above nudgie, fills all three bowl fields.
			rb.bowlPart = rb.bowlTransform = rb.bowlMarker = bowl.transform;
			rb.fishSprite = fish.transform;
			rb.sparkRenderer = Shown ("spark", bike.transform).renderer;
			// The spark starts hidden.
			rb.sparkRenderer.enabled = false;
			rb.idleAudioSource = Add<AudioSource> (Make ("idleSound", bike.transform));
			rb.nudgeAudioSource = Add<AudioSource> (Make ("nudgeSound", bike.transform));
			rb.soundFXSource = Add<AudioSource> (Make ("soundFX", bike.transform));
			rb.waterSplash = Debris ("splash", false);
			// Of these debris prefabs, only looseWheel and fishFlopper get a body.
			rb.wheel = Debris ("looseWheel", true);
			rb.gibsNuts = Debris ("gibsNuts", false);
			rb.gibsSprings = Debris ("gibsSprings", false);
			rb.bowlGibs = Debris ("bowlGibs", false);
			rb.fishFlopper = Debris ("fishFlopper", true);
			var flopper = Add<floppyFish> (rb.fishFlopper);
			Add<AudioSource> (rb.fishFlopper);
			flopper.flopSprite1 = Shown ("flopSprite1", rb.fishFlopper.transform);
			flopper.flopSprite2 = Shown ("flopSprite2", rb.fishFlopper.transform);
			// The flopper starts showing only its first sprite.
			flopper.flopSprite2.active = false;
			flopper.waterSplash = rb.waterSplash;
			input.bike = bike;
			input.wheels = wheels;
		});
	}

	static void GlobalManager ()
	{
		var g = Make ("globalManager");
		Add<AudioSource> (g);
		Add<globalManager> (g);
	}

	/// <summary>"panelManger" with its panels; the first is brought in.</summary>
	static GameObject Panels (params string[] names)
	{
		// The name "panelManger" is spelled as levelParser.respawn searches for it.
		var panels = Make ("panelManger");
		// Only the first named panel starts active; the others are inactive until BringIn.
		foreach (var name in names) Make (name, panels.transform).active = name == names [0];
		// current names the active panel, so the first BringIn knows which panel to hide.
		Add<UIPanelManager> (panels).current = names [0];
		return panels;
	}

	static SpriteText Text (string name, Transform parent) { return Add<SpriteText> (Make (name, parent)); }

	/// <summary>What the game scene and the editor share: the manager, panels, level node and play camera.</summary>
	static gameplayManager Manager (bool inEditor)
	{
		// playingPanel comes first, so a run starts on it.
		var panels = Panels ("playingPanel", "pausePanel", "winPanel", "deadPanel", "failPanel");
		Transform win = panels.transform.Find ("winPanel"), fail = panels.transform.Find ("failPanel"), pause = panels.transform.Find ("pausePanel");

		// levelParser looks the manager up by the name "_manager".
		var managerObject = Make ("_manager");
		var gm = Add<gameplayManager> (managerObject);
		var ghosts = Add<GhostManager> (managerObject);
		Add<AudioSource> (managerObject);
		// With inEditor set, levelParser.Start skips respawn, so the editor builds no level on
		// load.
		gm.inEditor = inEditor;
		gm.playtimeCreditsEnabled = true;
		gm.winTimeDisplay = Text ("winTime", win);
		gm.winBestTimeDisplay = Text ("winBestTime", win);
		gm.lvlNumberDisplay = Text ("winLevel", win);
		gm.currencyCountWin = Text ("winCredits", win);
		gm.newBestIcon = Shown ("newBestIcon", win);
		gm.lvlNumberDisplayFail = Text ("failLevel", fail);
		gm.currencyCountFail = Text ("failCredits", fail);
		gm.skipButtonGO = Make ("skipButton", fail);
		gm.skipButton = Add<UIButton> (gm.skipButtonGO);
		gm.lvlNumberDisplayPause = Text ("pauseLevel", pause);
		gm.currencyCountPause = Text ("pauseCredits", pause);
		gm.optionsLite = Make ("optionsLite").transform;
		gm.winLite = Make ("winLite").transform;
		gm.loseLite = Make ("loseLite").transform;
		gm.nudgeButton1 = Shown ("nudgeButton1", null);
		gm.nudgeButton2 = Shown ("nudgeButton2", null);
		gm.flipButton = Shown ("flipButton", null);
		gm.flipSmall = Shown ("flipSmall", null);
		gm.buttonSample = Shown ("buttonSample", null).renderer;
		gm.buttonSample.sharedMaterial = new Material ();
		gm.ambientSoundSource = Add<AudioSource> (Make ("ambient"));
		gm.loadScreen = Make ("loading");
		gm.menuStuff = Make ("menuStuff");
		gm.finIcon = Shown ("finIcon", null);
		gm.woohoo1 = new AudioClip ();
		gm.woohoo2 = new AudioClip ();
		// The ghost orb is a root object at x = -20.
		ghosts.ghostOrb = Make ("ghostOrb", null, -20).transform;
		var ghost = Add<GhostBike> (Make ("ghostBike", ghosts.ghostOrb));
		ghost.shockA = Add<LineRenderer> (Make ("ghostShockA", ghost.transform));
		ghost.shockB = Add<LineRenderer> (Make ("ghostShockB", ghost.transform));
		// The ghost's wheels take the same offsets as the bike's wheel arms, (0, -4, ±3).
		ghost.wheelA = Make ("ghostWheelA", ghost.transform, 0, -4, -3).transform;
		ghost.wheelB = Make ("ghostWheelB", ghost.transform, 0, -4, 3).transform;

		// The parser's own children are the level: clearLevel destroys them all on respawn, and
		// the prefabs handed over here are what readFile instantiates under it.
		var parser = Add<levelParser> (Make ("levelNode"));
		parser.meshNode = meshNode;
		parser.spawnPoint = spawnPoint;
		parser.finishPoint = finishPoint;
		parser.ziplockBag = ziplockBag;
		parser.bike = bike;

		var pointer = Make ("camPointer");
		var cam = Make ("gameCam", pointer.transform, 60, 15, 8);
		// Euler(0, -90, 0) turns forward (0, 0, 1) into (-1, 0, 0), so the camera, 60 units out on
		// x from its pointer, looks back at the level plane x = 0.
		cam.transform.localRotation = Quaternion.Euler (0, -90, 0);
		// Only the game scene's play camera is MainCamera; in the editor, editorCam takes that
		// tag.
		if (!inEditor) cam.tag = "MainCamera";
		Add<Camera> (cam);
		Add<gameCamScript> (cam).camPointer = pointer.transform;

		foreach (var side in new [] { "nudgeEffectLeft", "nudgeEffectRight" }) {
			var pulse = Add<nudgeEffect> (Shown (side, null));
			// isLeft is true only for the left effect.
			pulse.isLeft = side == "nudgeEffectLeft";
			pulse.transform.localScale = new Vector3 (0.4f, 1, 0.4f);
		}
		return gm;
	}

	/// <summary>Scene 0.</summary>
	public static void Menu ()
	{
		GlobalManager ();
		var panels = Panels ("mainMenuPanel", "levelSelectPanel", "levelSelectPanel2", "settingsPanel");

		var menu = Make ("menu");
		var input = Add<ControllerMenuInput> (menu);
		var purchases = Add<PurchaseManager> (menu);
		Add<levelPicker> (menu);
		input.panelMgr = panels.GetComponent<UIPanelManager> ();
		input.buttonHighlight = Shown ("buttonHighlight", null).transform;
		// This is the same position as the level 1 button below, so the highlight starts on it.
		input.buttonHighlight.position = new Vector3 (-3.800975f, 4.217713f, -3.56102f);
		input.uiSounds = Make ("uiSounds");
		Add<uiSoundPlayer> (input.uiSounds);
		Add<AudioSource> (input.uiSounds);
		input.muteButton = Add<UIStateToggleBtn> (Make ("muteButton", panels.transform.Find ("settingsPanel")));
		purchases.buyPanel = Make ("buyPanel", panels.transform.Find ("levelSelectPanel"));
		purchases.priceText = Add<TextMesh> (Make ("price", purchases.buyPanel.transform));
		purchases.buyPanel2 = Make ("buyPanel2", panels.transform.Find ("levelSelectPanel2"));
		purchases.priceText2 = Add<TextMesh> (Make ("price2", purchases.buyPanel2.transform));

		for (int level = 1; level <= globalManager.lvlCount; level++) {
			// Levels 1 to 10 fill slots 0 to 9 of the first page and levels from 11 start again on
			// the second; slot % 5 is the column and slot / 5 the row, 1.875 apart. Level 7 gives
			// slot 6, at (-1.925975, 2.342713).
			int slot = level <= 10 ? level - 1 : level - 11;
			var page = panels.transform.Find (level <= 10 ? "levelSelectPanel" : "levelSelectPanel2");
			var button = Make ("level" + level, page, -3.800975f + 1.875f * (slot % 5), 4.217713f - 1.875f * (slot / 5));
			// Data holds the level number.
			Add<UIButton> (button).Data = level;
			Add<BoxCollider> (button).size = new Vector3 (1.5f, 1.5f, 0.5f);
		}
	}

	/// <summary>Scene 1.</summary>
	public static void Game ()
	{
		// A globalManager is made only when none is found by name, so there is never a second one
		// while one is present.
		if (!GameObject.Find ("globalManager")) GlobalManager ();
		Manager (false);
		Add<SpriteText> (Make ("timer"));
		Add<SpriteText> (Make ("ziplockCount"));
		Add<virtualButtonHandlerCS> (Make ("virtualButtonHandler"));
		var fps = Make ("FPSCounter");
		Add<SpriteText> (fps);
		Add<FPSCounter> (fps).showBetaBuild = false;
		var sky = Shown ("cloud", null);
		sky.transform.position = new Vector3 (-30, 40, 0);
		var drift = Add<cloud> (sky);
		// The cloud starts at (-30, 40, 0) and is limited to x between -50 and 250.
		drift.minX = -50;
		drift.maxX = 250;
	}

	/// <summary>The level editor, loaded by name.</summary>
	public static void Editor ()
	{
		Manager (true);
		// The editor camera uses the same turn as the play camera, 50 units out on x, and is
		// orthographic with half-height 30.
		var view = Make ("editorCam", null, 50, 0, 50);
		view.transform.localRotation = Quaternion.Euler (0, -90, 0);
		view.tag = "MainCamera";
		var cam = Add<Camera> (view);
		cam.orthographic = true;
		cam.orthographicSize = 30;
		Add<editorCamera> (view);

		var editor = Add<levelEditor> (Make ("editor"));
		editor.drawLine = drawLine;
		editor.lineContainer = lineContainer;
		editor.spawnPoint = spawnPoint;
		editor.finishPoint = finishPoint;
		editor.ziplockBag = ziplockBag;
		editor.editorCam = cam;
		// This lookup relies on Manager having made "gameCam" above.
		editor.playCam = GameObject.Find ("gameCam").camera;
		editor.completeShape = new Texture2D ();
		Add<LineRenderer> (Make ("nextLine"));
		Add<LineRenderer> (Make ("lastLine"));
		Shown ("cardboardBike", null);
		// The backdrop is a thin trigger box spanning y and z, one unit behind the level plane x =
		// 0 as seen from the cameras on +x.
		var backdrop = Add<BoxCollider> (Make ("backdrop", null, -1));
		backdrop.size = new Vector3 (1, 100000, 100000);
		backdrop.isTrigger = true;
	}
}
