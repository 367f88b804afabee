/*
 * Checks the riding rules end to end by starting a ride, feeding scripted input through Play or
 * Run, and then reading points, falls, labels and the rider's pose. The LandAt helper drives one
 * jump and hooks a callback into Land that forces the landing yaw and speed just before touchdown.
 * The landing-window cases depend on it to choose the angle the bike meets the ground at.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The rules that the jobs rest on, related cases grouped.
public class RulesTests
{
	/// <summary>
	/// A trick played in the air, so that a clean landing has points to pay out.
	/// </summary>
	static readonly string[] Tailwhip = {"frames 3 1", "frames 2"};

	// Jumps, does the given air moves, and lands with the model's yaw and the speed held at the given values.
	static RideScene LandAt(float yaw, params string[] air)
	{
		RideScene scene = Ride.Start().Jump().Play(air);
		Rigidbody body = scene.Player.GetComponent<Rigidbody>();
		scene.Land("", () =>
		{
			// The callback does nothing while the body still rises or sits above 1.3. After that
			// it rewrites the yaw and speed on each call, which holds them until contact.
			if (body.velocity.y >= 0 || scene.Player.transform.position.y > 1.3f)
				return;
			scene.Player.Model.localEulerAngles = new Vector3(0, yaw, 0);
			scene.Player.Speed = 12;
		});
		return scene;
	}

	[Fact]
	public void LandingWindowsPayForwardAndFakieSketchyAtNinetyPercentPerfectAtHundredTenAndCrashOutside()
	{
		// Yaw 20 pays the full 300 and snaps the model to zero. Yaw 160 counts as fakie and snaps
		// it to 180.
		RideScene scene = LandAt(20, Tailwhip);
		Assert.Equal(300, scene.Menu.Points);
		Assert.True(scene.Player.Model.localEulerAngles == Vector3.zero);

		scene = LandAt(160, Tailwhip);
		Assert.Equal(300, scene.Menu.Points);
		Assert.Equal(180, scene.Player.Model.localEulerAngles.y, 1);

		// Yaw 45 pays 90 percent, 270 of 300, and shows Sketchy. Yaw 90 crashes with no points.
		scene = LandAt(45, Tailwhip);
		Assert.Equal(270, scene.Menu.Points);
		Assert.Contains("Sketchy", Ride.Labels());

		scene = LandAt(90, Tailwhip);
		Assert.Equal(0, scene.Menu.Points);
		Assert.Equal(1, scene.Menu.Falls);

		// Spinning right while doing two tricks and landing at yaw 2 pays 825, which is 750 times
		// 1.1.
		scene = LandAt(2, "frames 3 1 Right", "frames 2 Right", "frames 3 5 Right", "frames 2 Right", "frames 35 Right");
		Assert.Equal(825, scene.Menu.Points);
		Assert.Contains("Perfect", Ride.Labels());
	}

	[Fact]
	public void TrickNamesChainAndARepeatRaisesTheLastOne()
	{
		RideScene scene = Ride.Start().Jump().Play("frames 3 2", "frames 2", "frames 3 1");
		Assert.Contains("Superman to Tailwhip", Ride.Labels());
		scene.Play("frames 22 1");
		Assert.Contains("Superman to Double Tailwhip", Ride.Labels());
		scene.Play("frames 20 1");
		Assert.Contains("Superman to Triple Tailwhip", Ride.Labels());
		// Counts 0 and 15 give no prefix, 1 gives "Double " and 14 gives "Quindecuple ".
		Assert.Equal(new[] {"", "Double ", "Quindecuple ", ""}, new[] {0, 1, 14, 15}.Select(scene.Player.GetStringForDouble));
	}

	[Fact]
	public void HalfTurnsCountFromNinetyDegreesPastTheLast()
	{
		RideScene scene = Ride.Start().Jump();
		float at180 = 0, at360 = 0;
		// Stops after 60 frames or once 360 appears, and keeps the yaw at which each label first
		// shows.
		for (int frame = 0; frame < 60 && at360 == 0; frame++)
		{
			scene.Run("frames 1 Right");
			string[] labels = Ride.Labels();
			if (at180 == 0 && labels.Contains("180 "))
				at180 = scene.Player.Model.localEulerAngles.y;
			if (labels.Contains("360 "))
				at360 = scene.Player.Model.localEulerAngles.y;
		}
		// The 180 is credited near 90 degrees and the 360 near 270, which is 90 degrees past each
		// half turn already passed.
		Assert.InRange(at180, 90, 100);
		Assert.InRange(at360, 270, 282);
		Assert.Equal(200, scene.Points());
	}

	[Fact]
	public void TheBalanceMeterReversesOnceTheInputCatchesUp()
	{
		// Up then Down tips the balance, and Up brings it back. Holding Up keeps the rider on,
		// while holding Down instead ends in a fall.
		RideScene scene = Ride.Start("frames 50 Up", "frames 5 Up R", "frames 25 Down");
		float leaning = scene.Anim.GetFloat("Balance");
		Assert.True(leaning > 0.1f);
		scene.Play("frames 5 Up");
		Assert.True(scene.Anim.GetFloat("Balance") < leaning);
		scene.Play("frames 200 Up");
		Assert.Equal(0, scene.Menu.Falls);
		Assert.True(scene.Menu.Points > 0);

		scene = Ride.Start("frames 50 Up", "frames 5 Up R", "frames 200 Down");
		Assert.Equal(1, scene.Menu.Falls);
	}

	[Fact]
	public void SpeedAboveTheTopBleedsOffInTiers()
	{
		RideScene scene = Ride.Start("frames 2");
		// Each tier is a speed and its loss per second, checked over one frame of
		// RideScene.FrameTime to three decimals.
		foreach (var (speed, perSecond) in new[] {(40f, 8.7f), (30f, 2.7f), (20f, 0.7f)})
		{
			scene.Player.Speed = speed;
			scene.Run("frames 1 Up");
			Assert.Equal(speed - perSecond * RideScene.FrameTime, scene.Player.Speed, 3);
		}
	}

	[Fact]
	public void BankJumpsPushOutOfTheBankAndSlowTransitionJumpsTurnTheRiderBack()
	{
		RideScene scene = Ride.Start("frames 2");
		// Rolled 30 degrees at speed 8, the jump pushes velocity x below -3.
		scene.Player.transform.eulerAngles = new Vector3(0, 0, 30);
		scene.Player.Speed = 8;
		scene.Play("frames 1 Space", "frames 2");
		Assert.True(scene.Player.GetComponent<Rigidbody>().velocity.x < -3);

		scene = Ride.Start("frames 2");
		// Pitched -20 at speed 3, the jump cuts the speed to 1 and turns the rider to face
		// negative z.
		scene.Player.transform.eulerAngles = new Vector3(-20, 0, 0);
		scene.Player.Speed = 3;
		scene.Play("frames 1 Space", "frames 2");
		Assert.Equal(1, scene.Player.Speed);
		Assert.True(scene.Player.transform.forward.z < -0.9f);
	}

	[Fact]
	public void LandingMidFlipCrashesAndAFallWithoutRagdollBlinksTheModel()
	{
		RideScene scene = Ride.Start("frames 30 Up", "frames 1 Up Space", "frames 2 Up", "frames 3 Y");
		scene.Land();
		Assert.Equal(1, scene.Menu.Falls);

		scene = Ride.Start("frames 2");
		scene.Player.StartCoroutine(scene.Player.Fall(false));
		int blinks = 0;
		// The loop counts changes in activeSelf. Because last starts false, a model that is
		// visible on the first frame counts as one change, so five changes ending visible means
		// two hide-and-show pairs after it.
		for (bool shown = false, last = false; blinks < 10 && scene.Menu.Falls == 0 && Time.time < 2; last = shown)
		{
			scene.Run("frames 1");
			shown = scene.Player.Model.gameObject.activeSelf;
			blinks += shown != last ? 1 : 0;
		}
		Assert.Equal(5, blinks);
		Assert.True(scene.Player.Model.gameObject.activeSelf);
		Assert.False(GameObject.Find("RagDollPfb(Clone)"));
		Assert.Equal(0, scene.Menu.Falls);
	}
}
