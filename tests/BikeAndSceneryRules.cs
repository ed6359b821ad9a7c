// The rules of the bike, its wheels, the cameras and the scenery.
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Checks the bike's controls, wheels and crash, the game camera's zoom, the frame counter and the
/// moving scenery. Each test boots the game scene, steps it with host commands and reads component
/// state directly.
/// </summary>
public class BikeAndSceneryRules : Play
{
	static rubberbike Rider { get { return Bike.GetComponent<rubberbike> (); } }
	/// <summary>
	/// Each wheel sits under its arm as "&lt;arm&gt;/Wheel", so "rWA/B WHEEL" and "fWA/F WHEEL"
	/// reach the two wheel components through Transform.Find.
	/// </summary>
	static rubberWheel Wheel (string arm) { return Bike.transform.Find (arm + "/Wheel").GetComponent<rubberWheel> (); }

	[Fact]
	public void ACrashRunsOnceAndATouchBringsTheFailPanelEarly ()
	{
		Boot ("game", "1");
		Do ("wait 2");
		Crash ();
		// Moving the wreck after the crash must not start a second crash: exactly one fish is
		// spawned.
		Do ("move crashedBike 20 0", "wait 1");
		Assert.Single (Engine.Live (), g => g.name == "fishFlopper(Clone)");
		// A touch before the usual delay brings the fail panel at once.
		Do ("touch 600 300", "wait 1");
		Assert.Equal ("failPanel", Panel);
	}

	[Fact]
	public void TheFishFlopsWhenFullyMuted ()
	{
		Boot ("game", "1");
		Do ("wait 2");
		globalManager.muteInt = 2;
		Crash ();
		Do ("wait 3");
		Assert.True (Find ("fishFlopper(Clone)").transform.Find ("flopSprite2").gameObject.active);
	}

	[Fact]
	public void ClassicNudgesAtFullForceWhereTiltScalesIt ()
	{
		Boot ("game", "1");
		Do ("wait 2");
		Rider.continuousNudgeController (0.25f);
		// The default method turns a quarter-strength nudge into 2 × 0.02 = 0.04, while classic
		// gives -10 × 0.02 = -0.2.
		Assert.Equal (2 * 0.02f, Bike.rigidbody.angularVelocity.x, 4);
		// Zeroing the spin keeps the first nudge out of the second reading.
		Bike.rigidbody.angularVelocity = Vector3.zero;
		Rider.controlMethod = "classic";
		Rider.continuousNudgeController (0.25f);
		Assert.Equal (-10 * 0.02f, Bike.rigidbody.angularVelocity.x, 4);
	}

	[Fact]
	public void TiltNudgesPastTheDeadZone ()
	{
		Boot ("game", "1");
		// A tilt of 0.04 on y leaves the bike unspun, so it lies inside the dead zone, while -0.5
		// spins it backward.
		Do ("wait 2", "tilt 0 0.04 0", "wait 1");
		Assert.Equal (0, Bike.rigidbody.angularVelocity.x);
		Do ("tilt 0 -0.5 0", "wait 1");
		Assert.True (Bike.rigidbody.angularVelocity.x < 0);
	}

	[Fact]
	public void AFlipSwapsTheRearWheelOncePerPress ()
	{
		Boot ("game", "1");
		Do ("wait 2", "hold Joy1 Jump", "wait 3");
		// Holding Jump flips only once: the front wheel becomes the rear, and the body texture is
		// mirrored by an x scale of -1.
		Assert.True (Rider.flipped);
		Assert.True (Wheel ("fWA/F WHEEL").isRear);
		Assert.False (Wheel ("rWA/B WHEEL").isRear);
		Assert.Equal (new Vector2 (-1, 1), Rider.bodyMat.mainTextureScale);
		// Jump must be released before the next tap flips the bike back.
		Do ("release Joy1 Jump", "wait 1", "tap Joy1 Jump", "wait 1");
		Assert.False (Rider.flipped);
		Assert.True (Wheel ("rWA/B WHEEL").isRear);
	}

	[Fact]
	public void TheDownArrowStopsTheWheels ()
	{
		Boot ("game", "1");
		Do ("wait 2", "hold Joy1 Fire1", "wait 3", "hold DownArrow", "wait 1");
		// After full throttle, the down arrow leaves the rear wheel with no spin at all.
		Assert.Equal (Vector3.zero, Wheel ("rWA/B WHEEL").rigidbody.angularVelocity);
	}

	[Fact]
	public void Accel2DrivesOnlyTheWheelOfItsSide ()
	{
		Boot ("game", "1");
		Do ("wait 2");
		var wheel = Wheel ("fWA/F WHEEL");
		wheel.isLeftWheel = true;
		// A left wheel ignores input 1 but takes input 2, spinning at 2 × 100 × 0.02 = 4 about y.
		wheel.accel2 (1);
		Assert.Equal (Vector3.zero, wheel.rigidbody.angularVelocity);
		wheel.accel2 (0);
		wheel.accel2 (2);
		Assert.Equal (2 * 100 * 0.02f, wheel.rigidbody.angularVelocity.y, 3);
	}

	[Fact]
	public void TheGoLightIsItsBlueAndABrakeWindsTheEngineDownSteadily ()
	{
		Boot ("game", "1");
		Do ("wait 2");
		var rear = Wheel ("rWA/B WHEEL");
		// 203/255 ≈ 0.796 for the green channel.
		Assert.Equal (203 / 255f, rear.goColor.g, 4);
		// On the 1280-pixel screen, x 1200 is in the right quarter and accelerates, and x 100 is
		// in the left and brakes. After braking, the pitch falls by 0.005 a step.
		Do ("touch 1200 300", "wait 50", "touch 100 300", "wait 3");
		float pitch = rear.bikeSpeaker.pitch;
		Do ("wait 1");
		Assert.Equal (pitch - 0.005f, rear.bikeSpeaker.pitch, 4);
	}

	[Fact]
	public void TheMiddleQuartersRotateTheBike ()
	{
		Boot ("game", "1");
		// x 400 lies in the second quarter (320–640) and rotates left; x 800 lies in the third
		// (640–960), where the new touch ends the left rotation and starts the right.
		Do ("wait 2", "touch 400 300", "wait 1");
		Assert.True (virtualButtonHandlerCS.isRotatingLeft);
		Do ("touch 800 300", "wait 1");
		Assert.False (virtualButtonHandlerCS.isRotatingLeft);
		Assert.True (virtualButtonHandlerCS.isRotatingRight);
	}

	[Fact]
	public void TheZoomFollowsSpeedUpToItsCap ()
	{
		Boot ("game", "1");
		Do ("wait 2");
		var cam = Get<gameCamScript> ("gameCam");
		cam.bikeVelocity = 100;
		cam.dynamicZoom ();
		// A speed of 100 is past the cap, so the expected zoom counts it as 40: 40/45 × 10 + 14 ≈
		// 22.889.
		Assert.Equal (40f / 45 * 10 + 14, cam.targetZoom, 3);
	}

	[Fact]
	public void TheBetaBuildFlagStopsTheFpsCounter ()
	{
		Boot ("game", "1");
		// Setting the flag before any step keeps the counter's text empty after 30 steps.
		Get<FPSCounter> ("FPSCounter").showBetaBuild = true;
		Do ("wait 30");
		Assert.Equal ("", Text ("FPSCounter"));
	}

	[Fact]
	public void ACloudWrapsAroundItsRange ()
	{
		// Seeding makes the cloud's random direction repeat between runs.
		Random.seed = 1;
		Boot ("game", "1");
		var sky = Get<cloud> ("cloud");
		// One unit past either edge of its range, the cloud wraps to the other edge: 251 becomes
		// -50 for direction 0, and -51 becomes 250 otherwise.
		sky.transform.position = new Vector3 (0, 40, sky.direction == 0 ? 251 : -51);
		Do ("wait 1");
		Assert.Equal (sky.direction == 0 ? -50 : 250, sky.transform.position.z);
	}

	[Fact]
	public void TheNudgeEffectPulsesBetweenItsBounds ()
	{
		Boot ("game", "1");
		float low = 1, high = 0;
		for (int i = 0; i < 100; i++) {
			Do ("wait 1");
			float x = Find ("nudgeEffectLeft").transform.localScale.x;
			low = System.Math.Min (low, x);
			high = System.Math.Max (high, x);
		}
		// Over 100 steps the scale must dip into 0.09–0.2 and rise into 0.6–0.71.
		Assert.InRange (low, 0.09f, 0.2f);
		Assert.InRange (high, 0.6f, 0.71f);
	}
}
