// Test helper: boots the host on a temporary copy of the level folder and drives it with the host's
// own commands.
using System;
using System.IO;
using System.Linq;
using UnityEngine;

[assembly: Xunit.CollectionBehavior (DisableTestParallelization = true)]

public class Play : IDisposable
{
	protected string data = Path.Combine (Path.GetTempPath (), "levels-" + Guid.NewGuid ().ToString ("N"));

	public Play ()
	{
		string source = AppContext.BaseDirectory;
		while (!Directory.Exists (Path.Combine (source, "game", "Levels"))) source = Path.GetDirectoryName (source);
		Directory.CreateDirectory (Path.Combine (data, "Levels"));
		foreach (var file in Directory.GetFiles (Path.Combine (source, "game", "Levels")))
			File.Copy (file, Path.Combine (data, "Levels", Path.GetFileName (file)));
	}

	public void Dispose () { Directory.Delete (data, true); }

	protected void Boot (params string[] args) { Host.Boot (args.Concat (new [] { "--data", data }).ToArray ()); }

	protected static void Do (params string[] commands) { foreach (var c in commands) Host.Command (c); }

	protected static GameObject Find (string name) { return GameObject.Find (name); }

	protected static T Get<T> (string name) where T : Component { return GameObject.Find (name).GetComponent<T> (); }

	protected static string Text (string name) { return Get<SpriteText> (name).Text; }

	protected static string Panel { get { return Get<UIPanelManager> ("panelManger").current; } }

	protected static gameplayManager Manager { get { return Get<gameplayManager> ("_manager"); } }

	protected static GameObject Bike { get { return Find ("FishBike(Clone)"); } }

	/// <summary>Puts the bike at (z, y) and runs a physics step.</summary>
	protected static void MoveBike (float z, float y) { Do ("move FishBike(Clone) " + z + " " + y, "wait 1"); }

	/// <summary>Takes every pickup of the level, then rides onto the finish.</summary>
	protected static void FinishLevel ()
	{
		foreach (var bag in Engine.Live ().Where (g => g.name == "ziplock(Clone)").ToArray ()) MoveBike (bag.transform.position.z, bag.transform.position.y);
		var goal = Find ("finishPoint(Clone)").transform.position;
		MoveBike (goal.z, goal.y);
	}

	/// <summary>Names a new editor level, draws a shape and places its spawn.</summary>
	protected static void DrawLevel ()
	{
		Do ("wait 2", "type 1 MyLevel", "click OK!", "wait 1", "type 1 Me", "click OK!", "wait 1");
		foreach (var point in new [] { "300 300", "900 300", "900 150", "300 150", "302 302" }) Do ("mouse " + point, "tap Mouse0");
		Do ("wait 2", "click Place Spawn", "wait 1", "mouse 400 400", "tap Mouse0", "wait 2");
	}

	/// <summary>Drops the bike into the ground.</summary>
	protected static void Crash () { MoveBike (10, 0); }
}
