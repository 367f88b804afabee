using System;
using System.Linq;
using UnityEngine;

// Drives the example's scene as its input script does.
static class Ride
{
	public static RideScene Start(params string[] lines) => new RideScene().Play(lines);

	// A scene whose rider rides from that place, heading and speed.
	public static RideScene From(float x, float z, float heading, float speed)
	{
		RideScene scene = Start("frames 2");
		scene.Player.transform.position = new Vector3(x, 0.679f, z);
		scene.Player.transform.eulerAngles = new Vector3(0, heading, 0);
		scene.Player.Speed = speed;
		return scene;
	}

	public static RideScene Play(this RideScene scene, params string[] lines)
	{
		foreach (string line in lines)
			scene.Run(line);
		return scene;
	}

	public static string[] Labels() => UnityEngine.Object.FindObjectsOfType<GUIText>().Select(label => label.text).ToArray();

	// The trick points of this fly, as the points label shows them.
	public static int Points(this RideScene scene) =>
		scene.Player.PointsLabel ? int.Parse(scene.Player.PointsLabel.GetComponent<GUIText>().text) : 0;

	// Steps single frames holding the keys until the rider is on the ground; returns the highest y reached.
	public static float Land(this RideScene scene, string keys = "", Action eachFrame = null)
	{
		float top = scene.Player.transform.position.y;
		for (int frame = 0; frame < 400 && !scene.Player.Grounded; frame++)
		{
			eachFrame?.Invoke();
			scene.Run("frames 1 " + keys);
			top = Math.Max(top, scene.Player.transform.position.y);
		}
		return top;
	}

	// A charged jump at riding speed: the rider is just off the ground.
	public static RideScene Jump(this RideScene scene) => scene.Play("frames 30 Up", "frames 28 Up Space", "frames 2 Up");
}
