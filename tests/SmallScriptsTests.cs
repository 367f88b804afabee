/*
 * Tests each small script on its own by calling Engine.Reset and then stepping fixed 0.02 second
 * frames. Parallel runs are disabled for the assembly, so the shared static Engine is never reset
 * or stepped by two tests at once. The tests read GUI.Drawn, transforms and font sizes to check
 * the FPS box, the two label animations and the drop-in turn.
 */
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The small scripts on their own, through the frame step: FPS counter, floating labels, drop-in trigger.
public class SmallScriptsTests
{
	static void Frames(int count)
	{
		// At 0.02 seconds a frame, 50 frames make one second.
		for (int i = 0; i < count; i++)
			Engine.Step(0.02f);
	}

	static GameObject Label()
	{
		Engine.Reset();
		// The label starts at the screen centre, 0.5 by 0.5.
		var label = new GameObject("ptsPrefab(Clone)");
		label.AddComponent<GUIText>();
		label.AddComponent<GuiTextScript>();
		label.transform.position = new Vector3(0.5f, 0.5f, 0);
		return label;
	}

	[Fact]
	public void FpsCounterShowsTheMeanFrameRateEveryHalfSecond()
	{
		Engine.Reset();
		new GameObject("Main Camera").AddComponent<FpsScript>();
		// 24 frames make 0.48 seconds, still before the half second, so the box is empty. Two more
		// frames pass it and show 1 / 0.02, which is 50.00.
		Frames(24);
		Assert.Contains("box \"\"", GUI.Drawn);
		Frames(2);
		Assert.Contains("box \"50.00\"", GUI.Drawn);
	}

	[Fact]
	public void StartMovingRisesWhileFadingThenDestroysTheLabel()
	{
		GameObject label = Label();
		label.GetComponent<GuiTextScript>().StartMoving();
		float top = 0;
		for (int frame = 0; frame < 100 && label; frame++)
		{
			// The height is read before each step, so top ends as the last height before the label
			// was destroyed, about 0.075 above the start.
			top = label.transform.position.y;
			Frames(1);
		}
		Assert.False(label);
		Assert.InRange(top, 0.574f, 0.577f);
	}

	[Fact]
	public void SizeUpGrowsThenShrinksThenDestroysTheLabel()
	{
		GameObject label = Label();
		label.GetComponent<GuiTextScript>().SizeUp();
		GUIText text = label.GetComponent<GUIText>();
		int biggest = 0;
		for (int frame = 0; frame < 100 && label; frame++)
		{
			Frames(1);
			biggest = text.fontSize > biggest ? text.fontSize : biggest;
		}
		Assert.False(label);
		// The font peaks above 4.5 percent of the screen width and finishes below 2.5 percent.
		Assert.True(biggest > Screen.width * 0.045f);
		Assert.True(text.fontSize < Screen.width * 0.025f);
		Assert.Equal(TextAnchor.UpperCenter, text.anchor);
	}

	[Fact]
	public void DropInTurnsTheRootOfWhatEntersToFaceStraightDownWithItsTopAlongWorldForward()
	{
		Engine.Reset();
		var rider = new GameObject("Player");
		rider.transform.position = new Vector3(10, 1, 0);
		var wheel = new GameObject("Wheel");
		wheel.transform.parent = rider.transform;
		// The collider sits on a child, yet both the rider and the wheel end up facing down, so it
		// is the root that is turned.
		new GameObject("DropIn").AddComponent<DropInScript>().OnTriggerEnter(wheel.AddComponent<SphereCollider>());
		Assert.True(rider.transform.forward == Vector3.down);
		Assert.True(wheel.transform.forward == Vector3.down);
		Assert.True(rider.transform.up == Vector3.forward);
	}
}
