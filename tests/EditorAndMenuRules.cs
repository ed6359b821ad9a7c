// The rules of the level editor, the menu and the store.
using System;
using System.IO;
using System.Linq;
using System.Xml;
using UnityEngine;
using Xunit;

/// <summary>
/// Checks the level editor's drawing, saving and camera, and the menu's level grid, page turns and
/// store. It drives the immediate-mode GUI by button label and text-field number, and reads the
/// saved level XML from the data folder.
/// </summary>
public class EditorAndMenuRules : Play
{
	/// <summary>
	/// Each point moves the mouse there and taps the left button; the two steps after the last tap
	/// let the editor act.
	/// </summary>
	static void Draw (params string[] points) { foreach (var p in points) Do ("mouse " + p, "tap Mouse0"); Do ("wait 2"); }

	string Saved { get { return File.ReadAllText (Path.Combine (data, "Levels", "MyLevel.xml")); } }

	[Fact]
	public void AShapeClosesOnlyNearItsFirstPointWithThreePoints ()
	{
		Boot ("editor");
		// "type 1 MyLevel" fills the first text field of the next GUI pass, and OK! is then
		// pressed twice, a step apart.
		Do ("wait 2", "type 1 MyLevel", "click OK!", "wait 1", "click OK!", "wait 1");
		// The third point is two pixels from the first, but only two points are down, so nothing
		// closes and no file is written. The fourth, near the first with three points down, closes
		// the shape and saves three vertices, the closing click not among them.
		Draw ("300 300", "900 300", "302 298");
		Assert.False (File.Exists (Path.Combine (data, "Levels", "MyLevel.xml")));
		Draw ("302 302");
		Assert.Equal (3, new XmlDocument { InnerXml = Saved }.SelectNodes ("/level/mesh[meshID=\"1\"]/vert").Count);
	}

	[Fact]
	public void AReopenedLevelKeepsOneHeaderNumbersOnAndDeletesByID ()
	{
		Boot ("editor");
		DrawLevel ();
		Boot ("editor");
		Do ("wait 2", "type 1 MyLevel", "click OK!", "wait 1", "click Rename author", "wait 1", "type 1 You", "click OK!", "wait 1");
		Draw ("300 140", "900 140", "900 0", "300 0", "302 142");
		var level = new XmlDocument { InnerXml = Saved };
		// Reopening the level and adding a second shape must number the meshes 1 and 2 and write a
		// single <level header line.
		Assert.Equal (new [] { "1", "2" }, level.SelectNodes ("/level/mesh/meshID").Cast<XmlNode> ().Select (n => n.InnerText));
		Assert.Single (Saved.Split ('\n'), line => line.StartsWith ("<level "));
		// The click at 600,70 lies inside the second shape (x 300–900, y 0–140), so mesh 2 is
		// selected and deleted, leaving only mesh 1 in the file.
		Do ("mouse 600 70", "tap Mouse0", "wait 1", "click Del Selected Mesh 2", "wait 2");
		Assert.Equal (new [] { "1" }, new XmlDocument { InnerXml = Saved }.SelectNodes ("/level/mesh/meshID").Cast<XmlNode> ().Select (n => n.InnerText));
	}

	[Fact]
	public void PlacingASecondSpawnClosesTheGuiArea ()
	{
		Boot ("editor");
		DrawLevel ();
		// Debug.Log writes to the console, so output is captured here and restored in finally even
		// if a step throws.
		var console = Console.Out;
		var log = new StringWriter ();
		Console.SetOut (log);
		try {
			Do ("click Place Spawn", "wait 2");
		} finally {
			Console.SetOut (console);
		}
		Assert.Contains ("already placed spawn", log.ToString ());
		// GUI.EndBehaviour logs "GUI Error" when BeginArea and EndArea don't balance, so the
		// refusal path must close its area too.
		Assert.DoesNotContain ("GUI Error", log.ToString ());
	}

	[Fact]
	public void TheEditorZoomStopsAtItsLimits ()
	{
		Boot ("editor");
		// Two hundred steps reach each end: zooming out stops at 300 and zooming in at 5.
		Do ("hold RightShift", "wait 200", "release RightShift");
		Assert.Equal (300, Get<editorCamera> ("editorCam").orthoSize);
		Do ("hold Slash", "wait 200");
		Assert.Equal (5, Get<editorCamera> ("editorCam").orthoSize);
		// Mouse y counts from the bottom, so 620 is 100 pixels from the top in GUI space, over the
		// editor's GUI.
		Do ("mouse 450 620", "wait 1");
		Assert.True (MainEditor.hoverGUI);
	}

	/// <summary>
	/// Confirming on the main menu and waiting 55 steps lands on the first level-select page.
	/// </summary>
	static void ToLevelSelect () { Do ("wait 2", "tap Joy1 Fire1", "wait 55"); }

	[Fact]
	public void TheHighlightStopsAtTheGrid ()
	{
		Boot ("menu");
		ToLevelSelect ();
		Do ("tap Joy1 DPadUp", "tap Joy1 DPadLeft");
		// Six steps right and down overrun the grid, yet the highlight ends four columns right and
		// two rows down, 1.875 apart: x ≈ 3.699, y ≈ 0.468.
		for (int i = 0; i < 6; i++) Do ("tap Joy1 DPadRight", "tap Joy1 DPadDown");
		var p = Find ("buttonHighlight").transform.position;
		Assert.Equal (-3.800975f + 4 * 1.875f, p.x, 3);
		Assert.Equal (4.217713f - 2 * 1.875f, p.y, 3);
	}

	[Fact]
	public void LevelsAboveTheUnlockedOneAndPastTenWithoutThePurchaseAreRefused ()
	{
		Boot ("menu");
		PlayerPrefs.SetInt ("levelUnlocked", 21);
		ToLevelSelect ();
		Do ("tap Joy1 RightBumper", "wait 55", "tap Joy1 Fire1", "wait 30");
		// Level 11 is unlocked by progress but refused without the purchase, so scene 0 stays.
		// With HasMainUnlock set, it loads as level "11".
		Assert.Equal (0, Application.loadedLevel);
		PlayerPrefs.SetInt ("HasMainUnlock", 1);
		Do ("tap Joy1 Fire1", "wait 30");
		Assert.Equal ("11", levelParser.levelName);
		Assert.Equal (1, Application.loadedLevel);
	}

	[Fact]
	public void PagesTurnOnlyFromTheMatchingPage ()
	{
		Boot ("menu");
		ToLevelSelect ();
		Do ("tap Joy1 LeftBumper", "wait 55");
		Assert.Equal ("levelSelectPanel", Panel);
		// A second right bumper on page 2 and a left bumper on page 1 do nothing; only the left
		// bumper on page 2 turns back.
		Do ("tap Joy1 RightBumper", "wait 55", "tap Joy1 RightBumper", "wait 55");
		Assert.Equal ("levelSelectPanel2", Panel);
		Do ("tap Joy1 LeftBumper", "wait 55");
		Assert.Equal ("levelSelectPanel", Panel);
	}

	[Fact]
	public void ThePriceShowsOnceProductsArriveAndAReportedPurchaseUnlocks ()
	{
		Boot ("menu");
		OuyaBridge.products.Clear ();
		ToLevelSelect ();
		// With no products the price reads "Fetching\nPrice", and once a 199-cent product arrives
		// it reads "$1.99".
		Assert.Equal ("Fetching\nPrice", Get<TextMesh> ("price").text);
		OuyaBridge.products.Add (new OuyaBridge.Product { identifier = "mainunlock", priceInCents = 199 });
		OuyaBridge.RequestProducts ();
		Assert.Equal ("$1.99", Get<TextMesh> ("price").text);
		OuyaBridge.RaiseProductPurchased ("mainunlock");
		Do ("wait 2");
		Assert.Equal (1, PlayerPrefs.GetInt ("HasMainUnlock"));
		ToLevelSelect ();
		// After a reported purchase, the level-select page no longer holds a buy panel.
		Assert.Null (Find ("buyPanel"));
	}
}
