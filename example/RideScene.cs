// The engine's part of the game for this console: the scene as the map and prefabs would hold it
// (plain boxes, blank textures and clips), the animator controller, the input script and the frames.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// Built once per run: the constructor's Engine.Reset clears the engine's static object, coroutine
/// and invoke lists along with time, input and prefs, so building a second RideScene drops the
/// first one's objects. After that, Run takes one script line at a time, Frames steps the engine
/// and then Animate, and Report reads the results back.
/// </summary>
public class RideScene
{
	/// <summary>
	/// One frame is 1/50 s, the same as Time.fixedDeltaTime. With timeScale 1, "frames 50" advances
	/// Time.time by 1 s.
	/// </summary>
	public const float FrameTime = 0.02f;
	/// <summary>
	/// Player.GroundMask holds only layer 0, so the rail, trigger and coping layers sit outside the
	/// rider's ground checks. Child gives each child its parent's layer, so everything under the
	/// rider ends up on layer 8.
	/// </summary>
	const int GroundLayer = 0, PlayerLayer = 8, RailLayer = 10, TriggerLayer = 11, CopingLayer = 12;
	/// <summary>
	/// Each path's parent path comes earlier in the list, because Bones finds the parent with Find.
	/// Paths with no slash hang straight from the root passed in.
	/// </summary>
	static readonly string[] RigBones = {"ORG-hips", "ORG-hips/ORG-thigh_L", "ORG-hips/ORG-thigh_R", "ORG-hips/ORG-spine",
		"ORG-hips/ORG-spine/ORG-chest", "ORG-hips/ORG-spine/ORG-chest/ORG-neck", "ORG-hips/ORG-spine/ORG-chest/ORG-neck/Eyes",
		"ORG-hips/ORG-spine/ORG-chest/ORG-shoulder_L", "ORG-hips/ORG-spine/ORG-chest/ORG-shoulder_L/ORG-upper_arm_L",
		"ORG-hips/ORG-spine/ORG-chest/ORG-shoulder_R", "ORG-hips/ORG-spine/ORG-chest/ORG-shoulder_R/ORG-upper_arm_R",
		"MCH-hips_rh_ns_ch", "MCH-hips_rh_ns_ch_001", "MCH-shoulder_rh_ns_ch_L", "MCH-shoulder_rh_ns_ch_R", "DEF-hips"};
	/// <summary>
	/// Built under both the model and the ragdoll: all inactive on the ragdoll; on the model, Hat
	/// is tagged and the new hoodie and both shirts start inactive.
	/// </summary>
	static readonly string[] Clothes = {"Head", "Chest-Hood", "Chest-NewHoodie", "Hat", "Shirt1", "Shirt2"};
	// The trick table: 0-7 air tricks (0 and 4 no-grab), 8-11 slides, 12-15 repeat states naming their base
	// trick's index, 16-17 manuals.
	static readonly string[] TrickNames = {"Tailwhip", "Superman", "Can Can", "No Hander", "Barspin", "Table Top", "Seat Grab", "Turndown",
		"Feeble Grind", "Smith Grind", "Icepick Grind", "Crooked Grind", "0", "4", "0", "4", "Manual", "Nose Manual"};
	/// <summary>
	/// Parallel to TrickNames; both have 18 entries, one for each trick index.
	/// </summary>
	static readonly int[] TrickPoints = {300, 150, 150, 150, 250, 150, 150, 150, 100, 100, 100, 100, 0, 0, 0, 0, 100, 100};
	/// <summary>
	/// These are the animator parameters whose changes Animate watches and Choose reads.
	/// </summary>
	static readonly string[] Chosen = {"Fly", "Trick", "Manual", "Slide"};

	public readonly PlayerScript Player;
	public readonly Animator Anim;
	public readonly MenuToMap Menu;
	public readonly SoundScript Sounds;
	public readonly SmartBanner Ad;
	public readonly Transform Camera, Wall, Ramp, Rail, Coping, DropIn;
	/// <summary>
	/// The newest Animator counter Animate has dealt with. ChangedAt and PlayedAt draw on one
	/// counter, so they compare directly.
	/// </summary>
	long seen;
	/// <summary>
	/// Time.time when the current state began, whether a script or Animate played it.
	/// </summary>
	float stateSince;
	/// <summary>
	/// How many one-shots the last Report already listed, so each report shows only new ones.
	/// </summary>
	int heard;

	public RideScene()
	{
		Engine.Reset();
		Box("Ground", GroundLayer, new Vector3(0, -0.5f, 0), new Vector3(400, 1, 400));
		Wall = Box("Wall", GroundLayer, new Vector3(0, 2, -15), new Vector3(40, 4, 1));
		// A 20 degree kicker whose foot lies on the ground at z 15.
		Ramp = Box("Ramp", GroundLayer, new Vector3(30, 1.24f, 20), new Vector3(6, 1, 10));
		Ramp.eulerAngles = new Vector3(-20, 0, 0);
		// The rail's pivot is its start; its box runs 12 ahead of it.
		Rail = Box("Rail", RailLayer, new Vector3(-10, 0.3f, 0), new Vector3(0.1f, 0.1f, 12));
		Rail.GetComponent<BoxCollider>().center = new Vector3(0, 0, 6);
		Coping = Box("Coping", CopingLayer, new Vector3(10, 3, 0), new Vector3(10, 0.2f, 0.2f));
		Coping.gameObject.AddComponent<CopingScript>();
		DropIn = Box("DropIn", TriggerLayer, new Vector3(-20, 1, 0), new Vector3(2, 2, 2));
		DropIn.gameObject.AddComponent<DropInScript>();
		foreach (Transform trigger in new[] {Rail, Coping, DropIn})
			trigger.GetComponent<BoxCollider>().isTrigger = true;

		var camera = new GameObject("Main Camera") {tag = "MainCamera"};
		Camera = camera.transform;
		Camera.position = new Vector3(0, 2, -4);
		camera.AddComponent<SmoothFollow>();
		camera.AddComponent<FpsScript>();
		Child(Child(Camera, "BalanceMeter"), "BalanceFront");
		Menu = new GameObject("MenuToMapPfb(Clone)").AddComponent<MenuToMap>();
		Ad = new GameObject("AdPfb").AddComponent<SmartBanner>();

		var pts = new GameObject("ptsPrefab");
		pts.AddComponent<GUIText>();
		pts.AddComponent<GuiTextScript>();
		Engine.MakePrefab(pts);
		var ragDoll = new GameObject("RagDollPfb");
		Transform ragRig = Child(ragDoll.transform, "rig");
		Bones(Child(ragRig, "root"));
		foreach (string part in new[] {"root/ORG-hips", "root/ORG-hips/ORG-spine/ORG-chest", "root/ORG-hips/ORG-thigh_L", "root/ORG-hips/ORG-thigh_R"})
		{
			ragRig.Find(part).gameObject.AddComponent<Rigidbody>().mass = 10;
			ragRig.Find(part).gameObject.AddComponent<CharacterJoint>();
		}
		ragRig.Find("root/ORG-hips").gameObject.AddComponent<SphereCollider>().radius = 0.3f;
		Transform ragBike = Child(ragRig, "Bike");
		ragBike.gameObject.AddComponent<Rigidbody>().mass = 10;
		ragBike.gameObject.AddComponent<SphereCollider>().radius = 0.3f;
		Child(Child(ragBike, "Bike"), "Steer");
		foreach (string part in Clothes)
			Child(ragDoll.transform, part).gameObject.SetActive(false);
		Engine.MakePrefab(ragDoll);

		var rider = new GameObject("Player") {layer = PlayerLayer};
		// The wheel sphere's center sits at 0.679 - 0.179 = 0.5 above the ground.
		rider.transform.position = new Vector3(0, 0.679f, 0);
		rider.AddComponent<Rigidbody>().mass = 60;
		SphereCollider wheels = rider.AddComponent<SphereCollider>();
		wheels.center = new Vector3(0, -0.179f, 0);
		Player = rider.AddComponent<PlayerScript>();
		Transform model = Child(Child(rider.transform, "SaltoObj"), "Model");
		Anim = model.gameObject.AddComponent<Animator>();
		Transform rig = Child(model, "rig");
		Bones(Child(rig, "root"));
		Child(rig, "Steer");
		Child(rig, "Bike");
		foreach (string part in Clothes)
			Child(model, part);
		model.Find("Hat").gameObject.tag = "HatTag";
		model.Find("Chest-NewHoodie").gameObject.SetActive(false);
		Sounds = Child(rider.transform, "Sounds").gameObject.AddComponent<SoundScript>();
		Sounds.OneShotSource = Sounds.gameObject.AddComponent<AudioSource>();
		Sounds.SlideSource = Sounds.gameObject.AddComponent<AudioSource>();
		Sounds.ClickSource = Sounds.gameObject.AddComponent<AudioSource>();
		Sounds.Clips = new[] {new AudioClip {name = "jump"}, new AudioClip {name = "land"}};
		Sounds.SlideSource.clip = new AudioClip {name = "slide"};
		Sounds.ClickSource.clip = new AudioClip {name = "click"};
		BoxCollider bikeRail = Child(rider.transform, "BikeRail").gameObject.AddComponent<BoxCollider>();
		bikeRail.size = new Vector3(0.2f, 0.2f, 1);
		bikeRail.center = new Vector3(0, 0, 0.2f);
		Transform eye = Child(rider.transform, "Eye");
		eye.localPosition = new Vector3(0, 1, 0.2f);
		eye.gameObject.AddComponent<EyeScript>();

		Player.Model = model;
		Player.SlopeObj = Child(rider.transform, "SlopeObj");
		Player.SlopeObj.localPosition = new Vector3(0, -0.3f, 0.5f);
		Player.EyeTransform = eye;
		Player.GroundMask = 1 << GroundLayer;
		Player.ptsPrefab = pts;
		Player.RagDollPfb = ragDoll;
		Player.UnHoodedShirts = new[] {model.Find("Shirt1").gameObject, model.Find("Shirt2").gameObject};
		foreach (GameObject shirt in Player.UnHoodedShirts)
			shirt.SetActive(false);
		Player.TrickNames = TrickNames;
		Player.TrickPoints = TrickPoints;
		// Repeat states get their base trick's state name plus "Again" and their own index. For
		// example, 12 names "0" and becomes "TailwhipAgain12", and 13 names "4" and becomes
		// "BarspinAgain13". Every other name just loses its spaces, so "Can Can" becomes "CanCan".
		Player.TrickStateNames = TrickNames.Select((name, i) => i >= 12 && i < 16 ? TrickNames[int.Parse(name)].Replace(" ", "") + "Again" + i : name.Replace(" ", "")).ToArray();
		// False for 0, 4 and the repeat states 12-15; true for every other index, slides and
		// manuals included.
		Player.IsGrab = Enumerable.Range(0, 18).Select(i => i != 0 && i != 4 && (i < 12 || i > 15)).ToArray();
		// Air tricks 0-7 and repeat states 12-15 get the tag "Trick", so Play gives them that
		// tag's hash. Slides and manuals get the hash of "".
		foreach (int i in Enumerable.Range(0, 16).Where(i => i < 8 || i > 11))
			Anim.Tags[Player.TrickStateNames[i]] = "Trick";
		Player.BalanceMeterPos = new[] {new Vector3(0, -0.3f, 1), new Vector3(0.4f, 0, 1)};
		Player.BalanceMeterEul = new[] {Vector3.zero, new Vector3(0, 0, 90)};
		// Each public Texture2D field of PlayerScript gets a blank texture named after that field,
		// so GUI.DrawTexture puts the field name into the report's gui list.
		foreach (var field in typeof(PlayerScript).GetFields().Where(f => f.FieldType == typeof(Texture2D)))
			field.SetValue(Player, new Texture2D {name = field.Name});
		Player.CircleHighLight = Enumerable.Range(0, 6).Select(i => new Texture2D {name = "CircleHighLight" + i}).ToArray();
		// The first Play sets PlayedAt to 1, so the first Animate starts the 0.4 s clock here.
		Anim.Play("SitIdle");
	}

	static Transform Child(Transform parent, string name)
	{
		// The child takes its parent's layer and is reset to the parent's origin and rotation
		// after being parented.
		var go = new GameObject(name) {layer = parent.gameObject.layer};
		go.transform.parent = parent;
		go.transform.localPosition = Vector3.zero;
		go.transform.localRotation = Quaternion.identity;
		return go.transform;
	}

	static void Bones(Transform root)
	{
		foreach (string path in RigBones)
		{
			int slash = path.LastIndexOf('/');
			// Example: "ORG-hips/ORG-thigh_L" has its last slash at 8, so it goes under
			// root.Find("ORG-hips") with the name "ORG-thigh_L". For "DEF-hips" the slash index is
			// -1, so the parent is the root and Substring(0) gives the whole name.
			Child(slash < 0 ? root : root.Find(path.Substring(0, slash)), path.Substring(slash + 1));
		}
	}

	static Transform Box(string name, int layer, Vector3 position, Vector3 size)
	{
		var go = new GameObject(name) {layer = layer};
		go.transform.position = position;
		// The position is in world space and the box has no rotation; only Ramp is turned
		// afterwards.
		go.AddComponent<BoxCollider>().size = size;
		return go.transform;
	}

	/// <summary>Runs one line of an input script; after a "frames" line, returns what the game shows.</summary>
	public string Run(string line)
	{
		// Anything after '#' is dropped and runs of spaces collapse. "frames 50 Space
		// touch@100,200 # jump" becomes frames, 50, Space, touch@100,200. A blank or comment-only
		// line returns null, so nothing is printed.
		string[] words = line.Split('#')[0].Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0)
			return null;
		switch (words[0])
		{
			case "pref": PlayerPrefs.SetFloat(words[1], Number(words[2])); return null;
			case "mode": Menu.GameMode = int.Parse(words[1]); return null;
			case "touchscreen": Player.OnPC = false; return null;
			case "reset": Player.ResetPlayer(); return null;
			// ChallengeDone is cleared so the new targets can be reported as done again.
			case "challenge": Menu.ChallengeTargets = words.Skip(1).Select(Number).ToArray(); Menu.ChallengeDone = false; return null;
			// This is the only command that returns a report.
			case "frames": Frames(int.Parse(words[1]), words.Skip(2)); return Report();
			// Any other first word is taken as a contact; Contact throws on a name it does not
			// know.
			default: Contact(words[0]); return null;
		}
	}

	/// <summary>
	/// The invariant culture makes "0.5" parse the same whatever the machine's locale.
	/// </summary>
	static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

	void Frames(int count, IEnumerable<string> held)
	{
		var keys = new List<KeyCode>();
		var touches = new List<Vector2>();
		// Tilt, keys and touches are all replaced for each frames command, so a held input lasts
		// only for the command that names it.
		Input.acceleration = Vector3.zero;
		foreach (string word in held)
		{
			string[] at = word.Split('@');
			if (at[0] == "touch")
				touches.Add(new Vector2(Number(at[1].Split(',')[0]), Number(at[1].Split(',')[1])));
			else if (at[0] == "tilt")
				Input.acceleration = new Vector3(Number(at[1]), 0, 0);
			else
				keys.Add(Key(word));
		}
		// Input.EndFrame copies held into last, so a newly named key is "down" only on the batch's
		// first frame. A new finger is Began on the first frame and Stationary after that; a
		// finger no longer named reports Ended once.
		Input.Hold(keys);
		Input.Touches(touches);
		for (int i = 0; i < count; i++)
		{
			// Animate runs after the whole step, so it sees the parameters the scripts set this
			// frame. Its state shows in GetCurrentAnimatorStateInfo from the next frame on.
			Engine.Step(FrameTime);
			Animate();
		}
	}

	/// <summary>
	/// "3" gives Alpha3. "Up" matches UpArrow. "Space" fails as "SpaceArrow" and is then parsed as
	/// Space. Any other name throws.
	/// </summary>
	static KeyCode Key(string name) =>
		name.Length == 1 && char.IsDigit(name[0]) ? KeyCode.Alpha0 + (name[0] - '0')
		: Enum.TryParse(name + "Arrow", out KeyCode arrow) ? arrow : Enum.Parse<KeyCode>(name);

	// A trigger contact: the map is flat, so the object is brought to where the rider meets it, then its
	// trigger's call is made on the rider.
	void Contact(string what)
	{
		Transform rider = Player.transform;
		Vector3 ahead = rider.forward;
		ahead.y = 0;
		// The rider's heading is flattened to a horizontal unit vector; if it points straight up
		// or down, it becomes zero.
		ahead = ahead.normalized;
		Vector3 ground = rider.position;
		ground.y = 0;
		switch (what)
		{
			case "rail":
				// The rail's start goes one unit behind the rider at height 0.3, pointing ahead,
				// so the rider is 1 unit into its 12-long box. Slide is given half the box's
				// width, 0.05.
				Rail.position = ground - ahead + Vector3.up * 0.3f;
				Rail.rotation = Quaternion.LookRotation(ahead);
				Player.Slide(Rail, Rail.GetComponent<BoxCollider>().size.x / 2, false);
				break;
			// This guarded case must come before the plain "coping": a grounded rider gets a vert
			// air, and one in the air gets a coping slide.
			case "coping" when Player.Grounded:
				// The coping tops a vert 3 above the floor: the rider is brought up to it, as riding up the vert would.
				rider.position += Vector3.up * 3;
				// The coping is 0.5 ahead and faces back toward the rider.
				Coping.position = rider.position + ahead * 0.5f;
				Coping.rotation = Quaternion.LookRotation(-ahead);
				Player.VertAir(Coping);
				break;
			case "coping":
				Coping.position = rider.position + ahead * 2 - Vector3.up * 0.65f;
				// Its long local x axis then runs along ahead. For ahead (0,0,1), the forward is
				// Cross = (-1,0,0), and LookRotation maps local x to (0,0,1).
				Coping.rotation = Quaternion.LookRotation(Vector3.Cross(ahead, Vector3.up));
				Player.VertSlide(Coping, false, 0);
				break;
			case "tranny":
				Player.StartTranny(Ramp);
				break;
			case "dropin":
				// The trigger's method is called directly with the rider's wheel sphere.
				DropIn.GetComponent<DropInScript>().OnTriggerEnter(Player.GetComponent<SphereCollider>());
				break;
			default:
				throw new ArgumentException("unknown command: " + what);
		}
	}

	// The scene's animator controller, after the scripts each frame: the chosen parameters pick the state
	// when they change; otherwise a state, whether the scripts played it or not, lasts 0.4 s before the
	// parameters pick again, and a held no-grab trick alternates with its repeat state.
	void Animate()
	{
		// The newest change counter across the four Chosen parameters.
		long changed = Chosen.Max(Anim.ChangedAt);
		// If a script played a state since the last call, the 0.4 s clock restarts.
		if (Anim.PlayedAt > seen)
			stateSince = Time.time;
		string state = null;
		// The parameters pick only when they changed after both the last handled counter and the
		// last Play. A state a script played after the change stands.
		if (changed > seen && changed > Anim.PlayedAt)
			state = Choose();
		else if (Time.time - stateSince >= 0.4f)
			state = Repeat(Anim.StateName) ?? Choose();
		if (state != null && state != Anim.StateName)
		{
			// Play bumps PlayedAt, and seen then takes it in, so the check above does not count
			// this play as a script's.
			Anim.Play(state);
			stateSince = Time.time;
		}
		// The newest counter seen so far, including this call's own Play.
		seen = Math.Max(changed, Anim.PlayedAt);
	}

	string Choose()
	{
		string[] states = Player.TrickStateNames;
		// The order of precedence is slide, then manual, then not flying (SitIdle), then the
		// trick.
		int slide = Anim.GetInteger("Slide"), manual = Anim.GetInteger("Manual"), trick = Anim.GetInteger("Trick");
		if (slide > 0)
			return states[8 + (slide - 1) % 4];
		if (manual > 0)
			return states[15 + manual];
		if (!Anim.GetBool("Fly"))
			return "SitIdle";
		// Trick 9 gives (9-1)%8 = 0, Tailwhip. While flying, Trick 0 gives "Fly".
		return trick > 0 ? states[(trick - 1) % 8] : "Fly";
	}

	string Repeat(string state)
	{
		int index = Array.IndexOf(Player.TrickStateNames, state);
		// A repeat state maps back to its base trick's state.
		if (index >= 12 && index < 16)
			return Player.TrickStateNames[int.Parse(Player.TrickNames[index])];
		// Names not in the table (SitIdle, Fly), slides, manuals and grab tricks have no repeat,
		// so this returns null.
		if (index < 0 || index > 7 || Player.IsGrab[index])
			return null;
		int again = Enumerable.Range(12, 4).First(i => Player.TrickNames[i] == index.ToString());
		return Player.TrickStateNames[again];
	}

	/// <summary>The time, the rider, the score, the live labels, what OnGUI drew in the last frame, the camera,
	/// the sounds of the line, the ad, in game mode 1 the trick names MenuToMap received, and a challenge done.</summary>
	public string Report()
	{
		// Every GUIText the engine finds, its text in quotes plus a colour word.
		var labels = UnityEngine.Object.FindObjectsOfType<GUIText>().Select(label => $"\"{label.text}\"" + Colour(label.color));
		List<string> sounds = Sounds.OneShotSource.OneShots.Skip(heard).Select(clip => clip.name).ToList();
		// Only the one-shots since the previous report are listed; then the mark moves up.
		heard = Sounds.OneShotSource.OneShots.Count;
		// Looping sources are listed with their volume while they still play.
		foreach (AudioSource loop in new[] {Sounds.SlideSource, Sounds.ClickSource}.Where(source => source.isPlaying))
			sounds.Add(string.Format(CultureInfo.InvariantCulture, "{0} {1:F2}", loop.clip.name, loop.volume));
		if (AudioListener.volume == 0)
			sounds.Add("muted");
		string report = string.Format(CultureInfo.InvariantCulture,
			"{0,6:F2}s pos {1} rot {2} model {3:F0} speed {4:F1} {5} state {6} | score {7} line {8} crashes {9} | labels {10} | gui {11} | camera {12}{13} | sounds {14} | ad {15}",
			Time.time, Player.transform.position, Player.transform.eulerAngles, Player.Model.localEulerAngles.y, Player.Speed,
			Player.Grounded ? "ground" : "air", Anim.StateName, Menu.Points, Menu.LongestLine, Menu.Falls, string.Join(" ", labels),
			string.Join(", ", GUI.Drawn), Camera.position, Camera.parent == Player.EyeTransform ? " eye" : "", string.Join(", ", sounds),
			!Ad ? "gone" : Ad.BannerShown ? "shown" : "dropped");
		if (Menu.GameMode == 1)
			report += " | released " + string.Join(" ", Menu.ReleasedTricks.Select(name => $"\"{name}\""));
		if (Menu.ChallengeDone)
			report += " | challenge done";
		return report;
	}

	// The game's labels are white, green or red.
	static string Colour(Color colour) => colour.Equals(Color.green) ? " green" : colour.Equals(Color.red) ? " red" : "";
}
