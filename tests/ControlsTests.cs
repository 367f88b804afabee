/*
 * Plays the example's scene through Ride's script lines with touch input on: touches at HUD screen
 * points, tilt, stored prefs and held keys. Each test then checks the rider, the animator's
 * parameters, the items in GUI.Drawn and engine statics such as Time.timeScale and
 * AudioListener.volume. Most tests keep playing one scene, so each assertion depends on every
 * frame played before it.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// One test a job of the controls, settings and services around the rider.
public class ControlsTests
{
	// Screen points (pixels from the bottom left of the 800 x 480 screen) on the HUD's buttons.
	const string SpeedButton = "touch@64,216", BrakeButton = "touch@64,90", JumpCircle = "touch@664,144", TrickCircleLeft = "touch@584,194",
		ManualLower = "touch@176,190", ManualUpper = "touch@176,240", DropInButton = "touch@720,326";

	[Fact]
	public void TouchButtonsTiltAndTheTrickCircleDriveTheRiderAndTheHudShowsThem()
	{
		RideScene scene = Ride.Start("touchscreen", "frames 50 " + SpeedButton);
		Assert.InRange(scene.Player.Speed, 8, 9.5f);
		Assert.Contains("SelectText", GUI.Drawn);
		Assert.Contains("ForwText", GUI.Drawn);
		float riding = scene.Player.Speed;
		scene.Play("frames 5 " + BrakeButton);
		// Five frames on the touch brake take only 0.9 to 1.1 off the speed, while five frames of
		// the Down key in RiderTests take 4.8 to 5.2.
		Assert.InRange(scene.Player.Speed, riding - 1.1f, riding - 0.9f);
		scene.Play("frames 25 tilt@0.3");
		Assert.True(scene.Player.transform.forward.x > 0.3f);
		// On a fresh scene the upper manual button sets Manual to 2, where the lower one below
		// sets 1.
		Assert.Equal(2, Ride.Start("touchscreen", "frames 2", "frames 5 " + ManualUpper).Anim.GetInteger("Manual"));

		scene = Ride.Start("touchscreen", "frames 50 " + SpeedButton, "frames 5 " + ManualLower);
		Assert.Equal(1, scene.Anim.GetInteger("Manual"));
		// Twenty frames on the jump circle, then two released, must leave the rider in the air,
		// where the left trick circle sets Trick to 1 and draws its highlight.
		scene.Play("frames 20 " + JumpCircle, "frames 2");
		Assert.False(scene.Player.Grounded);
		scene.Play("frames 3 " + TrickCircleLeft);
		Assert.Equal(1, scene.Anim.GetInteger("Trick"));
		Assert.Contains("label \"Trick Line: 2x\"", GUI.Drawn);
		Assert.Contains("CircleHighLight0", GUI.Drawn);
	}

	[Fact]
	public void TouchingTheDropInButtonOnACopingDropsIn()
	{
		// A jump made on the touch circle leads into the coping line, and twenty frames on the
		// coping must draw DropDownText.
		RideScene scene = Ride.Start("touchscreen", "frames 50 " + SpeedButton, "frames 20 " + SpeedButton + " " + JumpCircle,
			"frames 12", "coping", "frames 20");
		Assert.Contains("DropDownText", GUI.Drawn);
		scene.Play("frames 1 " + DropInButton);
		Assert.True(scene.Player.transform.forward.y < -0.9f);
	}

	[Fact]
	public void TheTurnButtonsSteerWithControlWithOne()
	{
		// With ControlWith 1, the point 176,90, below the manual buttons, steers left while the
		// speed button is held.
		RideScene scene = Ride.Start("pref ControlWith 1", "touchscreen", "frames 50 touch@64,216 touch@176,90");
		Assert.True(scene.Player.transform.forward.x < -0.3f);
		Assert.Contains("LeftText", GUI.Drawn);
	}

	[Fact]
	public void SettingsPlaceTheCameraSkillsRaiseTheJumpAndMuteSilences()
	{
		// With the rider heading along +z, a distance pref of 4 and a height of 1.5 must put the
		// camera 3.9 to 4.1 behind and 1 to 1.6 above.
		RideScene scene = Ride.Start("pref CamDistance 4", "pref CamHeight 1.5", "pref CamDamping 3", "frames 100 Up");
		Vector3 behind = scene.Player.transform.position - scene.Camera.position;
		Assert.InRange(behind.z, 3.9f, 4.1f);
		Assert.InRange(-behind.y, 1, 1.6f);
		Assert.Equal(1, AudioListener.volume);

		scene = Ride.Start("pref IsCamFirstPerson 1", "pref Skills0 5", "pref Mute 1", "frames 2");
		Assert.Equal(scene.Player.EyeTransform, scene.Camera.parent);
		Assert.False(scene.Player.Model.Find("Head").gameObject.activeSelf);
		Assert.False(scene.Player.Model.Find("Hat").gameObject.activeSelf);
		Assert.False(scene.Player.Model.Find("Chest-Hood").gameObject.activeSelf);
		Assert.True(scene.Player.Model.Find("Shirt1").gameObject.activeSelf);
		Assert.Equal(0, AudioListener.volume);
		// Skills0 5 must lift the charged jump's peak to 3.3 to 3.6, against 2.6 to 2.9 in
		// RiderTests, which sets no Skills0.
		Assert.InRange(scene.Jump().Land("Up"), 3.3f, 3.6f);
	}

	[Fact]
	public void NTogglesSlowMotion()
	{
		// N held two frames and then released for one toggles slow motion, so toggling twice must
		// end at a time scale of 1.
		Ride.Start("frames 2 N", "frames 1");
		Assert.Equal(0.05f, Time.timeScale);
		Ride.Start().Play("frames 2 N", "frames 1", "frames 2 N", "frames 1");
		Assert.Equal(1, Time.timeScale);
	}

	[Fact]
	public void TheAdBannerIsDroppedAndItsObjectGoneAfterTwentyFiveSeconds()
	{
		RideScene scene = Ride.Start("frames 1");
		Assert.False(scene.Ad.BannerShown);
		// 1241 frames in, AdPfb must still exist, and 20 frames later it must be gone, so its
		// removal falls in that window.
		scene.Play("frames 1240");
		Assert.True(GameObject.Find("AdPfb"));
		scene.Play("frames 20");
		Assert.False(GameObject.Find("AdPfb"));
	}

	[Fact]
	public void SoundsPlayTheJumpAndLandingTheSlideLoopAndTheWheelClick()
	{
		RideScene scene = Ride.Start("frames 30 Up");
		Assert.False(scene.Sounds.ClickSource.isPlaying);
		scene.Play("frames 30");
		Assert.True(scene.Sounds.ClickSource.isPlaying);
		// The two values are compared to one decimal place: at a speed of 9, the click volume must
		// round to 0.5.
		Assert.Equal(scene.Player.Speed / 18, scene.Sounds.ClickSource.volume, 1);
		scene.Jump();
		Assert.Equal("jump", scene.Sounds.OneShotSource.OneShots.Last().name);
		Assert.True(scene.Sounds.OneShotSource.isPlaying);
		scene.Land();
		Assert.Equal("land", scene.Sounds.OneShotSource.OneShots.Last().name);
		scene.Play("rail", "frames 10");
		Assert.True(scene.Sounds.SlideSource.isPlaying && scene.Sounds.SlideSource.loop);
	}
}
