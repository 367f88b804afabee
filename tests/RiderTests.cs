/*
 * Rides the example's scene through Ride's helpers. Start and From build a scene, Jump charges a
 * jump that leaves the ground, Land steps until the rider is down and returns the peak, and Points
 * and Labels read the HUD. Each test keeps playing one scene between assertions, so each check
 * depends on every frame played before it.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// One test a job of the rider, on the example's scene and input.
public class RiderTests
{
	[Fact]
	public void RidingSpeedsUpBrakesCoastsSteersAndSlowsUphill()
	{
		RideScene scene = Ride.Start("frames 50 Up");
		float riding = scene.Player.Speed;
		Assert.InRange(riding, 8, 9.5f);
		scene.Play("frames 5 Down");
		Assert.InRange(scene.Player.Speed, riding - 5.2f, riding - 4.8f);
		float braked = scene.Player.Speed;
		scene.Play("frames 50");
		Assert.InRange(scene.Player.Speed, braked - 1, braked - 0.8f);
		scene.Play("frames 25 Up Right");
		Assert.True(scene.Player.transform.forward.x > 0.3f);

		// Starting at x 30, z 8, heading along +z at 12, the rider must climb above y 1.5 within
		// 75 frames and end below 12 − 1.35 − 2 = 8.65.
		scene = Ride.From(30, 8, 0, 12).Play("frames 75");
		Assert.True(scene.Player.transform.position.y > 1.5f);
		Assert.True(scene.Player.Speed < 12 - 1.5f * 0.9f - 2);
	}

	[Fact]
	public void AWallAheadTurnsTheRiderFakieAtSpeedThreeOrCrashesAboveEleven()
	{
		RideScene scene = Ride.From(0, -8, 180, 6);
		// Heading 180 faces −z; frames run one at a time until the body turns toward +z, giving up
		// after 200.
		for (int frame = 0; frame < 200 && scene.Player.transform.forward.z < 0; frame++)
			scene.Run("frames 1");
		Assert.True(scene.Player.transform.forward.z > 0.99f);
		// The body now faces +z while the model still faces −z, so the rider goes backward at 2.9
		// to 3.
		Assert.True(scene.Player.Model.forward.z < -0.99f);
		Assert.InRange(scene.Player.Speed, 2.9f, 3);

		// Facing −z again with the model straightened, a speed of 14 plus Up must end in exactly
		// one fall.
		scene.Player.transform.eulerAngles = new Vector3(0, 180, 0);
		scene.Player.Model.localEulerAngles = Vector3.zero;
		scene.Player.Speed = 14;
		scene.Play("frames 100 Up");
		Assert.Equal(1, scene.Menu.Falls);
	}

	[Fact]
	public void AChargedJumpGoesHigherThanATapAndLands()
	{
		RideScene scene = Ride.Start().Jump();
		Assert.False(scene.Player.Grounded);
		float charged = scene.Land("Up");
		// A tap holds Space for one frame instead of Jump's 28, and its peak must stay well under
		// the charged one's.
		float tap = Ride.Start("frames 30 Up", "frames 1 Up Space", "frames 2 Up").Land("Up");
		Assert.InRange(charged, 2.6f, 2.9f);
		Assert.InRange(tap, 1.2f, 1.45f);
		Assert.Equal(0, scene.Menu.Falls);
	}

	[Fact]
	public void SpinsPayAHundredAHalfTurnAndFlipsPayTwoFifty()
	{
		RideScene scene = Ride.Start().Jump().Play("frames 25 Right");
		// Twenty-five frames of Right in the air make a half turn, labelled "180 " and banked as
		// 100; a flip on Y then adds 250, for 350 in all.
		Assert.Contains("180 ", Ride.Labels());
		scene.Land();
		Assert.Equal(100, scene.Menu.Points);

		scene.Jump().Play("frames 2 Y");
		Assert.Contains("Flip ", Ride.Labels());
		Assert.Equal(250, scene.Points());
		scene.Land();
		Assert.Equal(350, scene.Menu.Points);
		Assert.Equal(0, scene.Menu.Falls);

		// R held for ten frames starts a manual, and the label's points at takeoff must be banked
		// together with the half turn's 100.
		scene = Ride.Start("frames 30 Up", "frames 10 Up R", "frames 40", "frames 28 Up Space", "frames 2 Up");
		int manual = scene.Points();
		scene.Play("frames 25 Right").Land();
		Assert.Equal(manual + 100, scene.Menu.Points);
	}

	[Fact]
	public void AirTricksAreNamedPaidAndCountedForVarietyOrReportedInModeOne()
	{
		// Keys 2, 3, 4, 5 and 1 are each held two frames with two released between, chaining five
		// tricks in one air.
		string[] fiveTricks = {"frames 2 2", "frames 2", "frames 2 3", "frames 2", "frames 2 4", "frames 2", "frames 2 5", "frames 2", "frames 2 1", "frames 2"};
		RideScene scene = Ride.Start().Jump().Play("frames 2 2");
		Assert.Contains("Superman", Ride.Labels());

		scene = Ride.Start().Jump().Play(fiveTricks);
		Assert.Contains("Superman to Can Can to No Hander to Barspin to Tailwhip", Ride.Labels());
		Assert.Contains("Variety", Ride.Labels());
		int points = scene.Points();
		// The line must pay 150 × 3 + 250 + 300 + 200 = 1200, with at most 20 more.
		Assert.InRange(points, 150 * 3 + 250 + 300 + 200, 150 * 3 + 250 + 300 + 200 + 20);
		scene.Land();
		Assert.Equal(points, scene.Menu.Points);

		scene = Ride.Start("mode 1").Jump().Play(fiveTricks);
		Assert.DoesNotContain("Variety", Ride.Labels());
		scene.Land();
		Assert.Equal(new[] {"Superman to Can Can to No Hander to Barspin to Tailwhip"}, scene.Menu.ReleasedTricks);
	}

	[Fact]
	public void LandingPaysTheLineAndFloatsItGreenWhileACrashTurnsItRed()
	{
		RideScene scene = Ride.Start().Jump().Play("frames 5 1", "frames 2");
		int points = scene.Points();
		Transform label = scene.Player.PointsLabel;
		scene.Land();
		Assert.Equal(points, scene.Menu.Points);
		Assert.Equal(1, scene.Menu.LongestLine);
		Assert.Equal(Color.green.g, label.GetComponent<GUIText>().color.g);
		float y = label.position.y;
		scene.Play("frames 10");
		Assert.True(label.position.y > y);

		scene = Ride.Start().Jump().Play("frames 5 1", "frames 2");
		label = scene.Player.PointsLabel;
		// Holding key 2 until touchdown crashes the landing: nothing is banked, one fall counts,
		// and the label turns red with no green.
		scene.Land("2");
		Assert.Equal(0, scene.Menu.Points);
		Assert.Equal(1, scene.Menu.Falls);
		Assert.Equal(Color.red.r, label.GetComponent<GUIText>().color.r);
		Assert.Equal(0, label.GetComponent<GUIText>().color.g);
	}

	[Fact]
	public void ACrashSpawnsTheRagdollWithTheClothesAndBringsTheRiderBack()
	{
		RideScene scene = Ride.From(0, 0, 180, 15);
		for (int frame = 0; frame < 200 && scene.Menu.Falls == 0; frame++)
			scene.Run("frames 1 Up");
		// The stub's Instantiate appends "(Clone)" and Find matches only active objects, so this
		// finds the live ragdoll.
		GameObject ragDoll = GameObject.Find("RagDollPfb(Clone)");
		Assert.True(ragDoll);
		Assert.True(ragDoll.transform.Find("Chest-Hood").gameObject.activeSelf);
		Assert.False(ragDoll.transform.Find("Chest-NewHoodie").gameObject.activeSelf);
		Assert.False(scene.Player.Model.gameObject.activeSelf);
		Assert.Equal(0, scene.Player.Speed);
		scene.Play("frames 74");
		Assert.True(GameObject.Find("RagDollPfb(Clone)"));
		scene.Play("frames 2");
		Assert.False(GameObject.Find("RagDollPfb(Clone)"));
		Assert.True(scene.Player.Model.gameObject.activeSelf);
	}

	[Fact]
	public void AManualShowsTheMeterPaysPerSecondAndStopsCleanOrCrashesAtTheOtherEnd()
	{
		RideScene scene = Ride.Start("frames 50 Up", "frames 5 Up R");
		Assert.Equal("Manual", scene.Anim.StateName);
		Assert.True(GameObject.Find("BalanceMeter"));
		int points = scene.Points();
		scene.Play("frames 50");
		// Fifty more manual frames add 95 to 105 points; 100 frames later the manual has ended
		// without a fall, banked over 100 and removed the meter.
		Assert.InRange(scene.Points(), points + 95, points + 105);
		scene.Play("frames 100");
		Assert.Equal(0, scene.Menu.Falls);
		Assert.True(scene.Menu.Points > points + 100);
		Assert.False(GameObject.Find("BalanceMeter"));

		scene = Ride.Start("frames 50 Up", "frames 5 Up T", "frames 200");
		Assert.Equal(1, scene.Menu.Falls);
	}

	[Fact]
	public void ARailGrindMovesOntoTheRailPaysAndJumpsOffWithSpeed()
	{
		RideScene scene = Ride.Start("frames 80 Up", "rail", "frames 20 Up");
		Vector3 onRail = scene.Player.transform.position;
		Assert.InRange(onRail.y, 0.69f, 0.71f);
		Assert.InRange(onRail.x, 0.04f, 0.06f);
		Assert.Contains("Feeble Grind", Ride.Labels());
		int points = scene.Points();
		// The first rail ends 12 past its z, and after a second rail line the rider must pass 1.5
		// beyond that end, still sliding, 115 to 130 points richer.
		float firstEnd = scene.Rail.position.z + 12;
		scene.Play("rail", "frames 60 Up");
		Assert.True(scene.Player.transform.position.z > firstEnd + 1.5f);
		Assert.True(scene.Sounds.SlideSource.isPlaying);
		Assert.InRange(scene.Points(), points + 115, points + 130);
		scene.Play("frames 1 Space");
		// A speed of 2 forced right after jumping off must be back at 5, to one decimal, one frame
		// later.
		scene.Player.Speed = 2;
		scene.Play("frames 1");
		Assert.Equal(5, scene.Player.Speed, 1);
		scene.Land();
		Assert.True(scene.Menu.Points > points);

		// Steering Right and Left in turn for 20 frames each, the grind must end grounded and
		// silent, with 240 to 260 banked.
		scene = Ride.Start("frames 60 Up", "rail", "frames 20", "frames 20 Right", "frames 20 Left", "frames 20 Right", "frames 20 Left");
		Assert.True(scene.Player.Grounded);
		Assert.False(scene.Sounds.SlideSource.isPlaying);
		Assert.InRange(scene.Menu.Points, 240, 260);

		scene = Ride.Start("frames 8 Up", "rail", "frames 300");
		Assert.Equal(1, scene.Menu.Falls);
	}

	[Fact]
	public void ACopingWithJumpHeldOrToFlyOutFliesUpToThePeakAndBackDownOrDropsInOnY()
	{
		RideScene scene = Ride.Start("frames 50 Up", "frames 5 Up Space", "coping");
		float start = scene.Player.transform.position.y;
		float top = start;
		for (int frame = 0; frame < 60; frame++)
		{
			scene.Run("frames 1 Space");
			top = System.Math.Max(top, scene.Player.transform.position.y);
		}
		Assert.True(top > start + 3);
		Assert.True(scene.Player.transform.position.y < top - 1);
		scene.Play("frames 60");
		Assert.True(scene.Player.Grounded);
		Assert.Equal(0, scene.Menu.Falls);
		// start is still the first scene's coping height: with ToFlyOut 1, Up alone must rise over
		// 2 above it, while without the pref the rider stays under 1 above.
		scene = Ride.Start("pref ToFlyOut 1", "frames 50 Up", "coping", "frames 30 Up");
		Assert.True(scene.Player.transform.position.y > start + 2);
		scene = Ride.Start("frames 50 Up", "coping", "frames 30 Up");
		Assert.True(scene.Player.transform.position.y < start + 1);

		scene = Ride.Start().Jump().Play("frames 10", "coping", "frames 20");
		Assert.True(scene.Sounds.SlideSource.isPlaying);
		// After a jump onto the coping, the rider slides facing the coping's right axis, and Y
		// then drops it in nose down and stops the slide.
		Assert.True(scene.Player.transform.forward == scene.Coping.right);
		scene.Play("frames 1 Y");
		Assert.True(scene.Player.transform.forward.y < -0.9f);
		Assert.False(scene.Sounds.SlideSource.isPlaying);
	}

	[Fact]
	public void ATransitionLiftsAndPitchesTheRiderOverAndShowsItsLabel()
	{
		RideScene scene = Ride.Start("frames 30 Up", "tranny", "frames 12");
		Assert.Contains("Transition", Ride.Labels());
		// 0.679 is the ride height that From uses, so the transition must lift the rider over 0.3
		// and pitch it nose down.
		Assert.True(scene.Player.transform.position.y > 0.679f + 0.3f);
		Assert.True(scene.Player.transform.forward.y < -0.6f);
		Assert.True(scene.Player.GetComponent<Rigidbody>().isKinematic);
		scene.Play("frames 15");
		Assert.False(scene.Player.GetComponent<Rigidbody>().isKinematic);
	}

	[Fact]
	public void AGlancingWallHitInTheAirRidesTheWallUntilTheJump()
	{
		// Heading 250 aims the rider at about (−0.94, 0, −0.34), and the glancing hit must leave
		// it wall riding on side −1, facing exactly −x.
		RideScene scene = Ride.From(0, -12.5f, 250, 8).Play("frames 10 Up Space", "frames 14 Up");
		Assert.Equal(-1, scene.Anim.GetInteger("WallRide"));
		Assert.True(scene.Player.transform.forward == new Vector3(-1, 0, 0));
		scene.Play("frames 2 Space", "frames 1");
		Assert.Equal(0, scene.Anim.GetInteger("WallRide"));
	}

	[Fact]
	public void ResetPlayerPutsTheRiderForwardAndIdle()
	{
		RideScene scene = Ride.Start("frames 50 Up", "frames 5 Up T");
		scene.Player.Model.localEulerAngles = new Vector3(0, 180, 0);
		scene.Play("reset");
		Assert.True(scene.Player.Model.localEulerAngles == Vector3.zero);
		Assert.Equal("SitIdle", scene.Anim.StateName);
		Assert.Equal(0, scene.Anim.GetInteger("Manual"));
		Assert.Equal(1, scene.Player.JumpCharge);
	}

	[Fact]
	public void AChallengeIsDoneOnceALandingReachesItsTargetAndNotBefore()
	{
		// A one-trick landing banks 300 and must leave the challenge undone, while a later
		// two-trick landing completes it.
		RideScene scene = Ride.Start("challenge 0 0 0 0 400").Jump().Play("frames 3 1", "frames 2");
		scene.Land();
		Assert.Equal(300, scene.Menu.Points);
		Assert.False(scene.Menu.ChallengeDone);
		scene.Jump().Play("frames 3 1", "frames 2", "frames 3 2", "frames 2");
		scene.Land();
		Assert.True(scene.Menu.ChallengeDone);
	}
}
