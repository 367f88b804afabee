/*
 * Controls a bike rider each frame: it reads keyboard or touch input, moves the transform by hand
 * along the ground, rails, vert copings, walls and transitions, and switches the Rigidbody to
 * kinematic while it scripts motion, handing control back to physics for jumps and air. Update is
 * the hub, choosing between a lock phase (LockForMove with MoveTowards), slide or manual,
 * transition, and ground or air handling; VertSlide, VertAir, Slide and StartTranny are entry
 * points that set up those states. PointsForTrick matches the Animator's current state hash
 * against TrickStates and grows TrickPointsThisFly, shown through ptsPrefab labels, while Land
 * decides from model yaw and flip progress whether a landing holds. EndTrickLine then banks or
 * drops the points with MenuToMap, and Fall resets almost all state and can swap in a ragdoll.
 * Start is a coroutine that waits one frame before it finds BalanceMeter under the camera.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class PlayerScript : MonoBehaviour
{
	/// <summary>
	/// Static, so shared by every PlayerScript; GetOrLooseSpeed multiplies both the throttle gain
	/// and the coasting loss (Acceleration*0.06, 0.9 per second) by it.
	/// </summary>
	static float Acceleration = 15;
	/// <summary>
	/// Degrees of yaw per second at full HorInp while grounded; Update's ground branch multiplies
	/// it by HorInp and deltaTime.
	/// </summary>
	static float Handling = 100;
	/// <summary>
	/// Speed lost per second at full reverse input, applied only while Speed is not negative; the
	/// touch brake's VerInp of -0.2 gives 10 per second.
	/// </summary>
	static float Brake = 50;
	/// <summary>
	/// Lerp factor per second used by RetOp to pull pitch and roll toward level in the air.
	/// </summary>
	static float RetOpILuftFart = 2;
	/// <summary>
	/// Selects the keyboard and axis path rather than the touch path in GetHorAndVerInp,
	/// CheckForJump, CheckForTricks and the coping drop check in Update.
	/// </summary>
	public bool OnPC = true;
	/// <summary>
	/// Replaced in GetExtraSkills by 290 plus 10 per level, so 250 only holds before Start runs;
	/// jump force is mass*JumpPower*(1.5-JumpCharge).
	/// </summary>
	private float JumpPower = 250;
	/// <summary>
	/// Replaced in GetExtraSkills by 18 plus 0.9 per level; throttle gain fades toward it and speed
	/// above it bleeds off in GetOrLooseSpeed.
	/// </summary>
	private float TopSpeed = 18;
	
	/// <summary>
	/// Degrees per second of Model yaw at full HorInp in the air, before FlipHorAndFlipVer's boost;
	/// replaced by GetExtraSkills with 300 plus 15 per level.
	/// </summary>
	private float SpinSpeed = 300;
	
	float AcceptAngle = 45; //How easily you can land without falling when uphill, hills can stack to max +30 - 35 degrees
	
	/// <summary>
	/// Forward travel in units per second used with Translate; GetOrLooseSpeed keeps it at 0.01 or
	/// more on the ground, while Update's blocked-wall case negates it just before a fall.
	/// </summary>
	public float Speed = 1;
	/// <summary>
	/// Filled by GetHorAndVerInp, both in -1..1; HorInp is smoothed through PrevHorInp on PC and
	/// with tilt steering, but not with the touch turn buttons.
	/// </summary>
	private float HorInp, VerInp;
	
	/// <summary>
	/// Layers hit by every ground, slope, wall, coping and alignment raycast in this class.
	/// </summary>
	public LayerMask GroundMask;
	
	/// <summary>
	/// Recomputed each frame by IsGrounded in Update, and set false when a rail or coping is joined
	/// or during vert flight.
	/// </summary>
	public bool Grounded;
	/// <summary>
	/// Grounded as it was at the end of the previous Update; a false-to-true change triggers Land,
	/// a true-to-false change runs the takeoff reset.
	/// </summary>
	private bool GroundLastFrame = true;
	
	/// <summary>
	/// Visual child; local yaw 0 means riding forward and 180 fakie. It spins in the air
	/// independently of _transform, and Land reads that yaw to judge the landing.
	/// </summary>
	public Transform Model;
	
	Animator Anim;
	/// <summary>
	/// Origin of the forward probe rays in IsSlope and IsSlopeVert, shifted sideways by
	/// SlopeOffset.
	/// </summary>
	public Transform SlopeObj;
	private float SlopeOffset = 0.2f; //Flips between 0.2f and -0.2f to scan both sides of the bike.
	
	/// <summary>
	/// PressTrick is set by SetTrickVar and cleared at the start of each touch pass in
	/// CheckForTricks; Land crashes the rider if it or PressingTrick is set on touchdown.
	/// </summary>
	private bool FlipVer = false, PressTrick = false;
	private int PressingTrick; //If the player is pressing a trick, used to inform the animator
	
	bool PressingSpecial = false; //Shows players big circle if true
	
	private int CurrentTrick; //The trick the players pressing now
	private float CurrentTrickHeld; //If it's possible, this is for how long it's been held. Counts up if held more.
	/// <summary>
	/// Animator state names, hashed in Start into TrickStates; index i corresponds to CurrentTrick
	/// value i+1.
	/// </summary>
	public string[] TrickStateNames = new string[18];
	/// <summary>
	/// Full-path hashes compared by PointsForTrick and Land; only the first TrickStateNames.Length
	/// entries are filled by Start, the rest stay 0.
	/// </summary>
	private int[] TrickStates = new int[41];
	
	/// <summary>
	/// Points of the current trick line; PointsLabelUpdate shows it, EndTrickLine banks or drops it
	/// and ReleasePoints zeroes it.
	/// </summary>
	private int TrickPointsThisFly;
	
	/// <summary>
	/// Indexed like TrickStates. For the double entries (indices 12..15 and 28) PointsForTrick
	/// parses the name text as the index of the base trick.
	/// </summary>
	public string[] TrickNames = new string[18];
	public int[] TrickPoints = new int[18];
	public bool[] IsGrab = new bool[18];
	
	public Texture2D[] TrickTextures = new Texture2D[8];
	public Texture2D SelectText;
	public Texture2D JumpCircle1Text;
	public Texture2D JumpCircle2Text;
	public Texture2D JumpCircle3Text;
	public Texture2D JumpCircle4Text;
	public Texture2D[] CircleHighLight = new Texture2D[6];
	public Texture2D FlipForwTexture;
	public Texture2D FlipBackTexture;
	/// <summary>
	/// Written as a ring at DoneTricksCount by NewLastDoneTrick and cleared by ResetVariety.
	/// </summary>
	int[] LastDoneTricks = new int[5]; //The last tricks that have been done, 0 is when there is no trick
	int DoneTricksCount;
	/// <summary>
	/// Found by object name in Start; receives banked points, falls, challenge attempts and, in
	/// GameMode 1, released trick names.
	/// </summary>
	Transform MenToMap;
	
	/// <summary>
	/// PointsLabel is the live points label of the current line, made by NewPoints and set to null
	/// by ReleasePoints once it starts moving away.
	/// </summary>
	[HideInInspector]
	public Transform PointsLabel;
	public GameObject ptsPrefab;
	/// <summary>
	/// Label showing the chained trick name; ShowTrickName extends it while it exists and
	/// ReleaseTrickName lets it go.
	/// </summary>
	Transform CurrentPtsPrefab;
	
	/// <summary>
	/// Time of the last takeoff or jump; Land uses it for air time and to tell a quick hop from
	/// landing mid-trick.
	/// </summary>
	float InAirSince;
	/// <summary>
	/// Signed Model yaw in degrees spun during this jump; past plus or minus 2000 the rider falls,
	/// and Land uses it for the perfect-landing test.
	/// </summary>
	float FlippedThisJump;
	/// <summary>
	/// Number of half turns already paid 100 points in FlipHorAndFlipVer; ChangeTrickName shows
	/// FlippedTmp*180 as the spin prefix.
	/// </summary>
	float FlippedTmp;
	string CurTrickName = ""; //Used to show as one continuing trick name
	
	/// <summary>
	/// Hashes of fixed base-layer states, compared with fullPathHash in IsState; fly and idle
	/// states make PointsForTrick clear the current trick.
	/// </summary>
	[System.NonSerialized]
	private static int FlyState = Animator.StringToHash("Base Layer.Fly");
	[System.NonSerialized]
	private static int RegularState = Animator.StringToHash("Base Layer.SitIdle");
	[System.NonSerialized]
	private static int Regular2State = Animator.StringToHash("Base Layer.BikeIdle");
	[System.NonSerialized]
	private static int StateDropLeft = Animator.StringToHash("Base Layer.DropDownLeft");
	[System.NonSerialized]
	private static int StateDropRight = Animator.StringToHash("Base Layer.DropDownRight");
	
	public Texture2D JumpTexture, SpecialTexture, SpecialSelect;
	public Texture2D ForwText, BackText, LeftText, RightText, Man1Text, Man2Text;
	int FingerOnSpeed; //0 = none, 1=up, 2=down
	int FingerOnTurn; //0 = none, 1=left, 2=right
	public Texture2D DropDownText;
	
	[System.NonSerialized]
	private static Vector3 CenterOfMass = new Vector3(0, -0.5f, 0);
	
	/// <summary>
	/// VertPoint is the peak of a vert air and LandPoint its touchdown; VertPoint equal to
	/// Vector3.zero means no vert flight is running, which many guards test.
	/// </summary>
	Vector3 VertPoint, LandPoint;
	/// <summary>
	/// False while flying toward VertPoint, true on the leg toward LandPoint.
	/// </summary>
	bool HitVertPoint;
	int VertTurnTowards;
	/// <summary>
	/// Rail or coping being ridden, null otherwise; while set the Rigidbody is kinematic and Update
	/// moves the rider along it.
	/// </summary>
	Transform Sliding;
	float LastY;
	/// <summary>
	/// Ranges -1..1; reaching either end ends the slide or manual in Update.
	/// </summary>
	float Balance;
	/// <summary>
	/// Sign of the current drift of Balance; BalanceCalc flips it when input crosses Balance.
	/// </summary>
	int BalanceDir = 1;
	/// <summary>
	/// Drift rate, raised 0.2 per second by BalanceCalc from 0.4 up to SkillsBalance, and reset to
	/// 0.4 after slides, manuals, landings and falls.
	/// </summary>
	float BalanceSpeed = 0.4f;
	
	/// <summary>
	/// Holding jump counts it down to 0.45 in 0.55 s; CheckForJump scales jump force by
	/// 1.5-JumpCharge, so from 0.5 to 1.05.
	/// </summary>
	public float JumpCharge = 1; //Used for jump diameter, crouch time
	/// <summary>
	/// Count of consecutive double-type trick states in PointsForTrick; GetStringForDouble turns it
	/// into the name prefix, and fly or idle states reset it.
	/// </summary>
	int Doubler;
	//Counter for doubles, triples, quadruples etc. One more = double, 2 more = triple
	
	float LastVertTime;
	/// <summary>
	/// Camera children found in Start; BalanceFront's yaw is 90*Balance.
	/// </summary>
	Transform BalanceMeter, BalanceFront;
	
	bool Falling; //Bool called when you crash.
	/// <summary>
	/// 0 none, 1 and 2 the two manual types; set by the manual keys or button halves and by
	/// PointsForTrick for manual states, mirrored into the Animator's Manual integer.
	/// </summary>
	int Manual;
	public Vector3[] BalanceMeterPos=new Vector3[2],
	BalanceMeterEul=new Vector3[2];
	//0 is for normal meter pos/eul, 1 is for manual pos/eul
	
	bool StopManual;
	SoundScript Sounds;
	/// <summary>
	/// Throttles Land's downhill speed bonus to once per second.
	/// </summary>
	float LastLandSpeedAdd;
	/// <summary>
	/// True while riding with Model at yaw 180; mirrored into the Animator's Switch bool and used
	/// for the camera offset and the wheel direction.
	/// </summary>
	bool RunningFakie;
	int ControlWith;
	//0 = accelerometer controls, 1 = buttons
	
	int TricksInLine = 0; //For chained tricks
	
	float SlideTime;
	/// <summary>
	/// 0 free; 1 while moving onto a rail, when Update runs only slide input and waits for
	/// MoveTowards; MoveTowards also treats 2 as a landing that returns to physics.
	/// </summary>
	int LockForMove;
	/// <summary>
	/// Target Model yaw for MoveTowards in whole degrees: 0, 180, 360 or the current yaw.
	/// </summary>
	int LockWantedRot;
	Vector3 LockWantedPos;
	/// <summary>
	/// Divisor for vert height in VertAir; 3 minus 0.11 per skill level, so higher levels fly
	/// higher.
	/// </summary>
	float SkillsVertAir = 3;
	/// <summary>
	/// Upper limit of BalanceSpeed; 2.5 minus 0.15 per level, so higher levels drift slower.
	/// </summary>
	float SkillsBalance;
	
	Transform _transform;
	Rigidbody _rigidbody;
	float JumpTime ; //Time you jumped
	
	int GlitchCount; //If stuck with a glitch for > 10 frames, fall
	/// <summary>
	/// Frames in a row with near-zero velocity while airborne; over 20 nudges the rider right and
	/// forces a fall.
	/// </summary>
	int GlitchCount2;
	int JumpFrom; //0 = from ground, 1 = from slide, 2 = from manual
	public GameObject RagDollPfb;
	/// <summary>
	/// LastTranny is the time a transition started; Update ends the transition 0.5 s later.
	/// ExtraJumpForBank backdates it by 0.5 s.
	/// </summary>
	[HideInInspector]
	public float LastTranny;
	/// <summary>
	/// Trannying is the ramp of the running transition, null otherwise; while set Update scripts
	/// the motion.
	/// </summary>
	[HideInInspector]
	public Transform Trannying;
	/// <summary>
	/// Update pitches by TrannyTurn*2 degrees per second during a transition.
	/// </summary>
	float TrannyTurn;
	
	/// <summary>
	/// Seconds spent manualing, sliding and grabbing since the last reset, sent to MenuToMap by
	/// ChallengeCheck.
	/// </summary>
	float ChallengeManualedFor, ChallengeSlidedFor, ChallengeGrabbedFor;
	/// <summary>
	/// Points of the last banked line, also passed to the challenge check.
	/// </summary>
	float LastTrickPoints;
	
	/// <summary>
	/// SlidePos and SlideDist bound how far Update lets the rider slide; SlideSide keeps the rail
	/// side when chaining rails of the same root.
	/// </summary>
	Vector3 SlidePos;
	float SlideDist;
	int SlideSide;
	
	string SpeedText = "0";
	int LastSpeed = 50;

	/// <summary>
	/// Text drawn by OnGUI when more than one trick is in the line.
	/// </summary>
	string TricksInLineText;
	/// <summary>
	/// Screen size refreshed each Update; every touch and GUI rectangle is built from it.
	/// </summary>
	float _ScreenWidth, _ScreenHeight;
	bool RaycastFlag, RaycastFlag2;
	
	/// <summary>
	/// Pivot between _transform and Model used for flips; its local x rotation carries the flip
	/// visual.
	/// </summary>
	Transform SaltoObj;
	/// <summary>
	/// Flip rate in degrees per second (350 plus 20 per level) and the degrees turned in the
	/// current flip.
	/// </summary>
	float SaltoSpeed= 350, SaltoRotated;
	/// <summary>
	/// 0 no flip, 1 forward, -1 backward; the sign of SaltoObj's rotation.
	/// </summary>
	float SaltoDir = 0;
	/// <summary>
	/// True when a second flip was queued near the end of the first; Update restarts the count once
	/// 360 is reached.
	/// </summary>
	bool SaltoDouble;
	/// <summary>
	/// Flips started this jump; speeds later flips up and sets the name prefix.
	/// </summary>
	int SaltoTimes;
	
	/// <summary>
	/// Whether a flip button is held this frame, for the OnGUI highlights.
	/// </summary>
	bool PressingFlipForw = false, PressingFlipBack = false;
	
	/// <summary>
	/// Screen-fraction layout for the touch controls: x is scaled by width, y by height, and both
	/// sizes by width so buttons stay square. Indices in use: 0 trick circle and jump, 1 special
	/// and drop, 2 and 3 flips, 4 and 5 speed, 6 and 7 turn, 9 manual, 12 points label, 13 trick
	/// name, 14 line counter, 15 bonus words.
	/// </summary>
	[HideInInspector]
	public Vector2[] GUIPositions= {new Vector2(0.68f, 0.45f), new Vector2(0.84f, 0.22f), new Vector2(0.56f, 0.22f), new Vector2(0.7f, 0.22f), new Vector2(0.02f, 0.45f), new Vector2(0.02f, 0.72f), new Vector2(0.16f, 0.72f), new Vector2(0.3f, 0.72f),
		Vector2.zero, new Vector2(0.16f, 0.45f), Vector2.zero, Vector2.zero, new Vector2(0.5f, 0.1f), new Vector2(0.5f, 0.2f), new Vector2(0.02f, 0.02f), new Vector2(0.4f, 0.3f)},
	GUISizes= {new Vector2(0.3f, 0.3f), new Vector2(0.12f, 0.12f), new Vector2(0.12f, 0.12f), new Vector2(0.12f, 0.12f), new Vector2(0.12f, 0.12f), new Vector2(0.12f, 0.12f), new Vector2(0.12f, 0.12f), new Vector2(0.12f, 0.12f),
		Vector2.zero, new Vector2(0.12f, 0.12f), Vector2.zero, Vector2.zero, Vector2.zero, Vector2.zero, new Vector2(0.3f, 0.08f)};
	
	[HideInInspector]
	public Color GUIColor = Color.white;
	
	/// <summary>
	/// From PlayerPrefs; 0 means vert flight needs the jump held (JumpCharge below 1), any other
	/// value only needs no braking.
	/// </summary>
	int ToFlyOut;
	public Transform EyeTransform;
	/// <summary>
	/// Read from PlayerPrefs in Start; chooses the eye-parented camera or SmoothFollow.
	/// </summary>
	bool FirstPerson = true;
	Transform MainCam, RagEye;
	public GameObject[] UnHoodedShirts = new GameObject[2]; //Shirt1 and shirt2 when hoody is removed
	private float PrevHorInp;
	
	/// <summary>
	/// Set by IsSlope on a glancing wall hit in the air; Update keeps the rider 0.6..0.65 from the
	/// wall until the side ray misses.
	/// </summary>
	bool WallRiding;
	int WallRideSide; //1 = right side, -1 = left side

	/// <summary>
	/// Caches components, hashes trick state names and reads control and camera settings from
	/// PlayerPrefs, then waits one frame before it looks up BalanceMeter under the main camera. In
	/// first person the camera is parented to the eye and the head, hats and hood are hidden, with
	/// hoodless shirts shown instead; in third person a new child object, shifted right by
	/// CamTargetX, becomes the SmoothFollow target. Skill levels and the mute flag are applied
	/// last.
	/// </summary>
	public virtual IEnumerator Start (){
		Anim = Model.GetComponent<Animator>();
		FirstPerson = PlayerPrefs.GetInt("IsCamFirstPerson")>0;
		_ScreenWidth = Screen.width;
		_ScreenHeight = Screen.height;
		_transform = transform;
		_rigidbody = GetComponent<Rigidbody>();
		
		SaltoObj = _transform.Find("SaltoObj");
		
		// TrickStates is filled only up to TrickStateNames.Length, so the names must line up index
		// for index with the trick numbering used elsewhere.
		for (int i=0; i<TrickStateNames.Length; i++)
			TrickStates[i] = Animator.StringToHash("Base Layer." + TrickStateNames[i]); //Sets the normal trick state numbers
		Sounds = _transform.Find("Sounds").GetComponent<SoundScript>();
		//Set center of mass
		_rigidbody.centerOfMass = CenterOfMass;
		MenToMap = GameObject.Find("MenuToMapPfb(Clone)").transform;
		ControlWith = PlayerPrefs.GetInt("ControlWith");
		ToFlyOut = PlayerPrefs.GetInt("ToFlyOut");
		MainCam = GameObject.FindGameObjectWithTag("MainCamera").transform;
		// Until this frame passes BalanceMeter is null.
		yield return null;
		BalanceMeter = MainCam.Find("BalanceMeter");
		BalanceFront = BalanceMeter.Find("BalanceFront");
		BalanceMeter.gameObject.SetActive(false);
			
		
		if (FirstPerson)
		{
			FirstPersonCamSetup();
			Model.Find("Head").gameObject.SetActive(false);
			
			GameObject[] HatTags = GameObject.FindGameObjectsWithTag("HatTag");
			for (int i=0; i<HatTags.Length; i++)
				HatTags[i].SetActive(false);
			
			// Model.Find must find both hood children, since .gameObject is read before the check;
			// each active hood is replaced by its matching UnHoodedShirts entry.
			GameObject tmptrans = Model.Find("Chest-Hood").gameObject;
			if (tmptrans)
				if (tmptrans.active)
				{
					tmptrans.SetActive(false);
					UnHoodedShirts[0].SetActive(true);
				}
			tmptrans = Model.Find("Chest-NewHoodie").gameObject;
			if (tmptrans)
				if (tmptrans.active)
				{
					tmptrans.SetActive(false);
					UnHoodedShirts[1].SetActive(true);
				}
		}
		else
		{
			// The new object starts at the rider's pose and stays parented, so the follow target
			// moves and turns with the rider.
			GameObject go = new GameObject();
			go.transform.parent = _transform;
			go.transform.position = _transform.position;
			go.transform.rotation = _transform.rotation;
			float tmpfloat = PlayerPrefs.GetFloat("CamTargetX");
			go.transform.position += _transform.right * tmpfloat;
			MainCam.GetComponent<SmoothFollow>().target = go.transform;
			tmpfloat = PlayerPrefs.GetFloat("CamDistance");
			MainCam.GetComponent<SmoothFollow>().distance = tmpfloat;
			tmpfloat = PlayerPrefs.GetFloat("CamHeight");
			MainCam.GetComponent<SmoothFollow>().height = tmpfloat;
			tmpfloat = PlayerPrefs.GetFloat("CamDamping");
			// The same CamDamping value is used for height and rotation damping.
			MainCam.GetComponent<SmoothFollow>().heightDamping = tmpfloat;
			MainCam.GetComponent<SmoothFollow>().rotationDamping = tmpfloat;
		}
		
		GetExtraSkills();
		int Muted = PlayerPrefs.GetInt("Mute");
		if (Muted == 1)
			AudioListener.volume=0;
		else
			AudioListener.volume=1;
	}
			
	/// <summary>
	/// Disables SmoothFollow and parents the camera to EyeTransform so it follows the head
	/// animation; SetCamFirstPerson then sets the local offset.
	/// </summary>
	public virtual void FirstPersonCamSetup(){ //Setup camera for first person view.
		if (Falling) return; //If falling, the camera gets setup after the waitforseconds
		MainCam.GetComponent<SmoothFollow>().enabled=false;
		MainCam.position = EyeTransform.position;
		MainCam.parent = EyeTransform;
		SetCamFirstPerson();
	}
	
	public virtual void SetCamFirstPerson(){ //Set Maincam transform depending on what angle the player is in.
		if (Falling) return; //If falling, the camera gets setup after the waitforseconds
		MainCam.localPosition = new Vector3(0, 0.1f, -0.246f);
		MainCam.localEulerAngles = new Vector3(27,0,0);
			// Fakie uses a second offset, but only when grounded, sliding or wall riding; fakie in
			// the air keeps the forward view.
			if (RunningFakie)
				if (Grounded || Sliding || (!Grounded && WallRiding))
				{ //Cam is supposed to update if you're running backwards
					MainCam.localPosition = new Vector3(-0.014f, 0.014f, -0.119f);
					MainCam.localEulerAngles = new Vector3(37,260,330);
				}
	}
	
	/// <summary>
	/// Parents the camera to the ragdoll's eye, lifted 0.15 in world y and matching its rotation,
	/// so it tumbles with the body.
	/// </summary>
	public virtual void SetCamRagDoll(){
		MainCam.position = RagEye.position;
		MainCam.parent = RagEye;
		MainCam.position = RagEye.position;
		Vector3 CamPos = MainCam.position;
		CamPos.y += 0.15f;
		MainCam.position = CamPos;
		MainCam.rotation = RagEye.rotation;
	}
	
	/// <summary>
	/// Applies six PlayerPrefs skill levels. At level 5 each: JumpPower 340, SkillsVertAir 2.45,
	/// SpinSpeed 375, SkillsBalance 1.75, TopSpeed 22.5, SaltoSpeed 450.
	/// </summary>
	public virtual void GetExtraSkills(){
		int Level = PlayerPrefs.GetInt("Skills0");
		JumpPower = (290 + (Level*10));
		
		Level = PlayerPrefs.GetInt("Skills1");
		SkillsVertAir = 3 - Level*0.11f;
		
		Level = PlayerPrefs.GetInt("Skills2");
		SpinSpeed = 300 + Level*15;
		
		Level = PlayerPrefs.GetInt("Skills3");
		SkillsBalance = 2.5f - Level*0.15f;
		Level = PlayerPrefs.GetInt("Skills4");
		TopSpeed = 18 + Level*0.9f;
		
		
		Level = PlayerPrefs.GetInt("Skills5");
		SaltoSpeed = 350 + Level*20f;
	}
	
	/// <summary>
	/// Swaps the animated Model for a ragdoll instance at the same pose: clothing children active
	/// on Model are enabled by name on the ragdoll, bones are copied across and pushed forward by
	/// Speed, and helper bones are reparented to limbs. Bones are paired by index in
	/// GetComponentsInChildren order, so both rig/root hierarchies must list transforms in the same
	/// order and the ragdoll must have at least as many.
	/// </summary>
	public virtual void DoRagDoll(){
		Transform RigRoot = Model.Find("rig/root").transform;
		Component[] ModelRootComps = RigRoot.GetComponentsInChildren(typeof(Transform));
		Transform ModelSteer = Model.Find("rig/Steer").transform;
		Transform RagTrans = ((GameObject)Instantiate(RagDollPfb, Model.position, Model.rotation)).transform;
		if (FirstPerson)
			RagEye = RagTrans.Find("rig/root/ORG-hips/ORG-spine/ORG-chest/ORG-neck/Eyes");
		for (int i=0; i<Model.childCount; i++)
			if (Model.GetChild(i).gameObject.activeInHierarchy)
				if (!Model.GetChild(i).name.Equals("rig"))
					RagTrans.Find(Model.GetChild(i).name).gameObject.SetActive(true);
		if (FirstPerson)
			SetCamRagDoll();
		Model.gameObject.SetActive(false);
		Component[] RagRootComps = RagTrans.Find("rig/root").GetComponentsInChildren(typeof(Transform));
		
		// Each ragdoll bone takes the pose of the model bone at the same index; bones with a
		// Rigidbody get forward force 200*Speed.
		for (int i=0; i<ModelRootComps.Length; i++)
		{
			RagRootComps[i].transform.position = ModelRootComps[i].transform.position;
			RagRootComps[i].transform.rotation = ModelRootComps[i].transform.rotation;
			if (RagRootComps[i].GetComponent<Rigidbody>())
				RagRootComps[i].GetComponent<Rigidbody>().AddForce(_transform.forward*200*Speed);
			if (RagRootComps[i].GetComponent(typeof(CharacterJoint)))
			{
				RagRootComps[i].GetComponent<CharacterJoint>().enablePreprocessing=false;
				RagRootComps[i].GetComponent<CharacterJoint>().enableProjection=true;
			}
		}
		// The bike gets a larger push, 250*Speed, than the body parts.
		RagTrans.Find("rig/Bike").GetComponent<Rigidbody>().AddForce(_transform.forward*250*Speed);
		RagTrans.Find("rig/root/MCH-hips_rh_ns_ch").parent = RagTrans.Find("rig/root/ORG-hips/ORG-thigh_L");
		RagTrans.Find("rig/root/MCH-hips_rh_ns_ch_001").parent = RagTrans.Find("rig/root/ORG-hips/ORG-thigh_R");
		RagTrans.Find("rig/root/MCH-shoulder_rh_ns_ch_L").parent = RagTrans.Find("rig/root/ORG-hips/ORG-spine/ORG-chest/ORG-shoulder_L/ORG-upper_arm_L");
		RagTrans.Find("rig/root/MCH-shoulder_rh_ns_ch_R").parent = RagTrans.Find("rig/root/ORG-hips/ORG-spine/ORG-chest/ORG-shoulder_R/ORG-upper_arm_R");
		RagTrans.Find("rig/root/DEF-hips").parent = RagTrans.Find("rig/root/ORG-hips");
		
		
		// The bike and its steering part are posed to match the model's bike.
		RagTrans.Find("rig/Bike/Bike").position=Model.Find("rig/Bike").position;
		RagTrans.Find("rig/Bike/Bike").rotation=Model.Find("rig/Bike").rotation;
		RagTrans.Find("rig/Bike/Bike/Steer").position=ModelSteer.position;
		RagTrans.Find("rig/Bike/Bike/Steer").rotation=ModelSteer.rotation;
	}
	
	/// <summary>
	/// Crash handling. Returns at once if a fall is running, otherwise clears animator parameters,
	/// manual, balance, wall ride, flip, speed and variety, and drops the current line as a loss.
	/// With rag true it spawns the ragdoll, tells MenuToMap, and after 1.5 s shows the model again,
	/// rebuilds the first-person camera and destroys the ragdoll by its clone name. With rag false
	/// in third person the model blinks instead.
	/// </summary>
	public virtual IEnumerator Fall(bool rag){
		if (Falling) yield break;
		Anim.SetFloat("Turn",0);
		Anim.SetFloat("Speed",0);
		Anim.SetBool("Fly",false);
		Anim.SetInteger("Trick",0);
		Anim.SetInteger("Slide",0);
		Anim.SetInteger("Manual",0);
		Anim.Play("SitIdle");
		Manual=0;
		if (rag)
			DoRagDoll();
		ChallengeReset();
		RunningFakie=false;
		BalanceMeter.gameObject.SetActive(false);
		// Falling is set before ReleaseTrickName and EndTrickLine run; SetCamFirstPerson and
		// FirstPersonCamSetup return early while it is set.
		Falling=true;
		ReleaseTrickName();
		ResetVariety();
		// landed false turns the points label red and banks nothing.
		EndTrickLine(false, false, 1);
		Balance = 0;
		BalanceSpeed = 0.4f;
		CurrentTrick=0;
		_rigidbody.isKinematic=false;
		JumpCharge=1;
		WallRiding=false;
		WallRideSide=0;
		Anim.SetInteger("WallRide",WallRideSide);
		VertPoint=Vector3.zero;
		ResetSalto();
		Model.localEulerAngles=Vector3.zero;
		Speed = 0;
		if (rag)
		{
			MenToMap.GetComponent<MenuToMap>().Fallen();
			yield return new WaitForSeconds(1.5f);
			Model.gameObject.SetActive(true);
			// Falling must be cleared before FirstPersonCamSetup, which returns early while
			// falling.
			Falling=false;
			if (FirstPerson)
				FirstPersonCamSetup();
			Destroy(GameObject.Find("RagDollPfb(Clone)"));
		}
		else if (!FirstPerson)
		{
			// Five toggles 0.1 s apart blink the model for half a second; the odd count would
			// leave it hidden, so it is shown again after the loop.
			for (int i=0; i<5; i++)
			{
				Model.gameObject.SetActive(!Model.gameObject.activeInHierarchy);
				yield return new WaitForSeconds(0.1f);
			}
		}
		Model.gameObject.SetActive(true);
		Falling=false;
	}
	
	/// <summary>
	/// Attaches the rider sideways onto a coping. It refuses while another lock is running, within
	/// 0.4 s of jumping off a slide or of the last vert, during vert flight or a fall, when
	/// grounded unless fromramp, and mid-flip; a trick in progress makes the rider fall off
	/// instead. Otherwise it turns the rider along the coping, snaps Model to 0 or 180, sets the
	/// Rigidbody kinematic and leaves LockForMove at 1 with a target on the coping, which Update
	/// reaches through MoveTowards.
	/// </summary>
	public virtual void VertSlide(Transform from, bool fromramp, float angle){ //If fromramp = true, it's landing on vert from air
		if (LockForMove>0 && !Sliding) //If you're currently barely on a slide get to it
			return;
		
		if (JumpFrom == 1 && Time.time - JumpTime < 0.4f) //If have just let go of a slide, wait a while before re-attaching to a slide
			return;
		
		if (VertPoint != Vector3.zero) //If already moving over to hit spot, return
			return;
		if (Falling) //If falling return
			return;
		if (!fromramp && Grounded)
			return;
		
		if (Time.time < LastVertTime + 0.4f) //If last vert was less than 0.4 seconds ago, return
			return;
		
		if (SaltoDouble || (SaltoRotated>30 && SaltoRotated < 330)) //If it's a double flipping, return
			return;
		ResetSalto();
		
		// Yaw difference folded into -180..180. For rider yaw 350 and coping yaw 10 it is 340,
		// folded to -20, so Direction is -1.
		float DirFloat = (_transform.eulerAngles.y - from.eulerAngles.y);
		if (DirFloat > 180)
			DirFloat -= 360;
		if (DirFloat < -180)
			DirFloat += 360;
		int Direction = 1;
		if (DirFloat < 0) //If rightways to rail
			Direction = -1;
		
		//Get angle to rail
		if (!fromramp)
		{
			// The rider must be within 35 degrees of the coping's right axis (flipped for
			// Direction -1), measured after giving forward the same y.
			Vector3 tmp = from.right;
			if (Direction == -1)
				tmp = from.right*-1;
			
			Vector3 tmp2 = _transform.forward;
			
			tmp2.y = tmp.y;
			tmp2 = tmp2.normalized;
			angle = Vector3.Angle(tmp2, tmp);
			if (angle > 35) //How wide of an angle you can ride the rail with
				return;
		}
		if (DoingTrick() || Anim.GetInteger ("Trick") != 0)
		{
			FallOffSlide(1);
			return;
		}
		// PrevSliding is read before Sliding is replaced, so the sound, meter and name reset run
		// only when joining from off a rail.
		Transform PrevSliding = Sliding;
		
		if (!PrevSliding  && !IsState (FlyState)) {
			Anim.SetBool ("Fly",true);
			Anim.Play ("Fly");
		}
		if (!PrevSliding)
		{
			Sounds.SlideLoop(true);
			BalanceMeter.gameObject.SetActive(true);
			BalanceMeter.localPosition = BalanceMeterPos[0];
			BalanceMeter.localEulerAngles = BalanceMeterEul[0];
			ReleaseTrickName();
			FlippedThisJump = 0;
		}
		Sliding = from;
		_rigidbody.isKinematic=true;
		Vector3 Target = _transform.position;
		Target.y = from.position.y;
		// EdgePos is half the collider's x size from the coping centre along -right. HalfDist is
		// the straight-line distance from the rider, at coping height, to that point, and
		// NewTarget lies that far from EdgePos along right, 0.65 up, so a rider off to the side is
		// placed farther along.
		Vector3 EdgePos = from.position;
		//If vertical, hit by collider corner
		EdgePos += from.right *-1* from.GetComponent<BoxCollider>().size.x/2;
		
		float HalfDist = Vector3.Distance(Target, EdgePos);
		Vector3 NewTarget = EdgePos + from.right * HalfDist;
		if (from.GetComponent<CopingScript>().AmICorner)
			NewTarget+=from.forward *0.1f;
		NewTarget.y += 0.65f;
		_transform.LookAt(_transform.position + from.right * Direction, Vector3.up);
		// Model facing is snapped to whichever of 0 or 180 it is nearer, which picks the Slide
		// animation value and LockWantedRot below.
		if ((Model.localEulerAngles.y > 90 && Model.localEulerAngles.y < 270) || (Model.localEulerAngles.y < -90 && Model.localEulerAngles.y > -270))
			Model.localEulerAngles=new Vector3(0,180,0);
		else
			Model.localEulerAngles=Vector3.zero;
		Grounded = false;
		GroundLastFrame = false;
		if (Model.localEulerAngles == Vector3.zero)
		{
			Anim.SetInteger("Slide",1);
			LockWantedRot=0;
		}
		else
		{
			Anim.SetInteger("Slide",2);
			LockWantedRot=180;
		}
		LockWantedPos=NewTarget;
		LockForMove=1;
		// Update ends the slide when horizontal distance from the coping centre exceeds half its x
		// size plus 1.5; for size 4 that is 3.5.
		SlideDist = from.GetComponent<BoxCollider>().size.x*0.5f;
		SlidePos = from.position;
		SlideDist += 1.5f;
	}
	
	/// <summary>
	/// Starts a vert air from a coping while grounded. It ends any manual, turns the rider's up
	/// onto the coping's forward axis and measures the drift from the coping's up. A drift over 40
	/// degrees either way becomes a coping slide through VertSlide; otherwise it sets a peak
	/// VertPoint and a LandPoint across the ramp, makes the Rigidbody kinematic for MoveOnVert, and
	/// bends both points on corner copings. Without the fly-out input held it cancels straight away
	/// with a 30-degree pitch so physics carries the rider.
	/// </summary>
	public virtual void VertAir(Transform from){
		if (LockForMove>0)
			return;
		
		if (!Grounded)
			return;
		if (VertPoint != Vector3.zero) //If already moving over to hit spot, return
			return;
		
		if (Time.time < LastVertTime + 0.5f) //If last vert was less than half a second ago, return
			return;

		if (Manual > 0)
		{
			Manual=0;
			Anim.SetInteger("Manual",0);
			EndTrickLine(true, false, 1);
		}
			
		HitVertPoint=false;
		BalanceMeter.gameObject.SetActive(false);
		Manual=0;
		Anim.SetInteger("Manual",0);
		
		_transform.rotation = Quaternion.FromToRotation(_transform.up, from.forward) * _transform.rotation;
		
		float DriftAngle = Vector3.Angle(from.up, _transform.forward); //If 90 degrees, the player is perpendicular to the vert ramp, we need to fix this so the player rides the ramp.
		
		Transform GoTurnhelp = new GameObject().transform;
		GoTurnhelp.position = _transform.position;
		GoTurnhelp.rotation = from.rotation;
		// Two test poses rotated by +DriftAngle and -DriftAngle. Whichever is closer to the real
		// heading gives the sign of the drift.
		GoTurnhelp.RotateAround(GoTurnhelp.position, from.forward, DriftAngle);
		Vector3 GoTurnPlus = _transform.position + GoTurnhelp.up * 3;
		GoTurnhelp.rotation = from.rotation;
		GoTurnhelp.RotateAround(GoTurnhelp.position, from.forward, -DriftAngle);
		Vector3 GoTurnMinus = _transform.position + GoTurnhelp.up * 3;
		
		Vector3 AheadPoint = _transform.position + _transform.forward * 3;
		float DistToPlus = Vector3.Distance(AheadPoint, GoTurnPlus);
		float DistToMinus = Vector3.Distance(AheadPoint, GoTurnMinus);
		// Correcter records the drift side as plus or minus 1 and sets which way along the
		// coping's right LandPoint lies.
		float Correcter = 1;
		if (DistToPlus <= DistToMinus)
		{
			DriftAngle = -DriftAngle;
			Correcter = -1;
		}
		
		Destroy(GoTurnhelp.gameObject);
	
		// Only a drift over 40 degrees, in either sign, diverts to a slide.
		if (DriftAngle > 40)
		{
			Destroy(GoTurnhelp.gameObject);
			VertSlide(from, true, DriftAngle);
		}
		else if (DriftAngle < -40)
		{
			Destroy(GoTurnhelp.gameObject);
			VertSlide(from, true, DriftAngle);
		}
		else
		{
			// The rider is pushed 0.3 off the coping face first.
			_transform.position += from.forward * 0.3f;
			Vector3 MoveVert = _transform.position ;
			
			// Peak distance is Speed/SkillsVertAir+1 along the new forward, which points up the
			// ramp: Speed 12 with SkillsVertAir 3 gives 5 units.
			MoveVert += _transform.forward * ((Speed/SkillsVertAir) + 1);
			VertPoint = MoveVert;
			
			Vector3 tmp = VertPoint;
			tmp.y = _transform.position.y;
			// Distance is the horizontal part of the trip to the peak; LandPoint is twice that
			// along the coping's right, 0.5 lower.
			float Distance = Vector3.Distance(_transform.position, tmp);
			
			LandPoint = _transform.position + from.right * Correcter * Distance * 2;
			LandPoint.y -= 0.5f;
			
			_rigidbody.isKinematic=true;
			Anim.SetBool ("Fly",true);
			
			float CornerAngle = from.GetComponent<CopingScript>().CornerAngle;
			
			if (CornerAngle > 0)
			{
				// A holder at the rider's position parents copies of both points, so one rotation
				// turns the whole path around the rider.
				GameObject FromPoint = new GameObject();
				FromPoint.transform.position = VertPoint;
				GameObject ToPoint = new GameObject();
				ToPoint.transform.position = LandPoint;
				GameObject Player = new GameObject();
				Player.transform.position = _transform.position;
				GameObject Holder = new GameObject();
				Holder.transform.position = Player.transform.position;
				FromPoint.transform.parent = Holder.transform;
				ToPoint.transform.parent = Holder.transform;
				Player.transform.parent = Holder.transform;
				// Val is the corner angle, or 90-CornerAngle when Correcter is positive, scaled by
				// landing distance less 0.5 clamped to 0..7. CornerAngle 30 with Correcter -1 and
				// a 4 unit landing distance gives 30/7*3.5 = 15 degrees.
				float Val = CornerAngle;
				
				if (Correcter > 0)
					Val = 90 - CornerAngle;
				
				float Dist = Vector3.Distance(_transform.position, LandPoint);
				Dist-=0.5f;
				if (Dist < 0)
					Dist = 0;
				if (Dist > 7)
					Dist = 7;
				Val = (Val / 7) * Dist;
				
				
				// The rider turns by the same amount so it faces along the bent path.
				Holder.transform.Rotate(Vector3.up*Val*-Correcter, Space.World);
				_transform.Rotate(Vector3.up*Val*-Correcter, Space.World);
				
				VertPoint = FromPoint.transform.position;
				LandPoint = ToPoint.transform.position;
				
				Destroy(Holder);
			}
			
			// The flight stays only while the fly-out input is held; otherwise the points are
			// cleared at once, LastVertTime blocks another vert for 0.5 s, and a 30-degree pitch
			// about the rider's right is left to physics.
			if (ToFlyOut == 0)
			{
				if (JumpCharge < 1) //If player is holding jump button, keep flying
				{
				}
				else
				{
					
					HitVertPoint=false;
					VertPoint=Vector3.zero;
					LandPoint=Vector3.zero;
					_rigidbody.isKinematic=false;
					LastVertTime = Time.time;
					_transform.Rotate(Vector3.right * 30);
				}
			}
			else
			{
				if (VerInp >= 0) //If player isnt braking, keep flying
				{
				}
				else
				{
					HitVertPoint=false;
					VertPoint=Vector3.zero;
					LandPoint=Vector3.zero;
					_rigidbody.isKinematic=false;
					LastVertTime = Time.time;
					_transform.Rotate(Vector3.right * 30);
				}
			}
		}
	}

	/// <summary>
	/// Side test: the sign of (fwd x targetDir) . up, so 1 when targetDir is to the right of fwd
	/// with up as up, -1 to the left, 0 when parallel. fwd (0,0,1), target (1,0,0), up (0,1,0)
	/// gives 1.
	/// </summary>
	public static float AngleDir (Vector3 fwd, Vector3 targetDir, Vector3 up) {
		Vector3 perp = Vector3.Cross(fwd, targetDir);
		float dir = Vector3.Dot(perp, up);
		
		if (dir > 0f) {
			return 1f;
		} else if (dir < 0f) {
			return -1f;
		} else {
			return 0f;
		}
	}
	
	/// <summary>
	/// Fills HorInp and VerInp and the FingerOnSpeed and FingerOnTurn flags that OnGUI highlights.
	/// On PC the axes are read directly; on touch, tilt or the turn buttons steer, and the speed
	/// buttons set VerInp to 1 or -0.2, which falls back to 0 with no finger on them.
	/// </summary>
	public virtual void GetHorAndVerInp(){
		if (OnPC)
		{
			HorInp = Input.GetAxis("Horizontal");
			VerInp = Input.GetAxis("Vertical");
			
			// Each call keeps 85 percent of the last value, so full right from rest reads 0.15,
			// then 0.2775, then about 0.386; the response depends on frame rate.
			HorInp = HorInp*0.15f + PrevHorInp*0.85f;
			PrevHorInp = HorInp;
			
			if (VerInp == 0)
				FingerOnSpeed=0;
			if (VerInp > 0)
				FingerOnSpeed=1;
			if (VerInp < 0)
				FingerOnSpeed=2;
			
			
			if (HorInp == 0)
				FingerOnTurn=0;
			if (HorInp > 0)
				FingerOnTurn=2;
			if (HorInp < 0)
				FingerOnTurn=1;
		}
		else
		{
			if (ControlWith == 0) //Default touch tilt
			{
				HorInp = Input.acceleration.x;
				// Tilt is tripled and clamped, so a third of full sideways acceleration already
				// gives full steer, then smoothed like the PC axis.
				HorInp = Mathf.Clamp(HorInp*3, -1, 1);
				HorInp = HorInp*0.15f + PrevHorInp*0.85f;
				PrevHorInp = HorInp;
			}
				
			FingerOnSpeed=0;
			FingerOnTurn=0;
			bool FoundSpeed=false;
			bool FoundTurn=false;
			if (Input.touchCount > 0)
			{
				Vector2 pos;
				for (int i = 0; i < Input.touchCount; i++)
				{
					pos = Input.GetTouch(i).position;
					// Touch positions have y up from the bottom while GUI rectangles have y down
					// from the top, so y is flipped before every Contains test.
					pos.y = Screen.height - pos.y; //Flip coordinates
					
					
					// Button rectangles use width for both sizes, so they stay square on any
					// aspect ratio.
					if (new Rect(_ScreenWidth* GUIPositions[4].x,_ScreenHeight* GUIPositions[4].y,_ScreenWidth* GUISizes[4].x,_ScreenWidth* GUISizes[4].y).Contains(pos))
					{
						FingerOnSpeed=1;
						VerInp = 1;
						FoundSpeed=true;
					}
					if (new Rect(_ScreenWidth* GUIPositions[5].x,_ScreenHeight* GUIPositions[5].y,_ScreenWidth* GUISizes[5].x,_ScreenWidth* GUISizes[5].y).Contains(pos))
					{
						FingerOnSpeed=2;
						VerInp = -0.2f;
						FoundSpeed=true;
					}
					
					if (ControlWith == 1)
					{
						if (new Rect(_ScreenWidth* GUIPositions[6].x,_ScreenHeight* GUIPositions[6].y,_ScreenWidth* GUISizes[6].x,_ScreenWidth* GUISizes[6].y).Contains(pos))
						{
							FingerOnTurn=1;
							if (HorInp > 0)
								HorInp=0;
							// Holding a turn button ramps HorInp 3 per second, full lock in about
							// 0.33 s; a value on the other side is zeroed first so the turn
							// reverses without delay.
							HorInp -= Time.deltaTime*3;
							if (HorInp < -1)
								HorInp=-1;
					
							FoundTurn=true;
						}
						if (new Rect(_ScreenWidth* GUIPositions[7].x,_ScreenHeight* GUIPositions[7].y,_ScreenWidth* GUISizes[7].x,_ScreenWidth* GUISizes[7].y).Contains(pos))
						{
							FingerOnTurn=2;
							if (HorInp < 0)
								HorInp=0;
							HorInp += Time.deltaTime*3;
							if (HorInp > 1)
								HorInp=1;
							FoundTurn=true;
						}
					}
				}
			}
			
			// With button steering, no turn touch this frame snaps HorInp to 0.
			if (ControlWith == 1)
				if (!FoundTurn)
					HorInp = 0;
			
			if (!FoundSpeed)
				VerInp = 0;
		}
	}
	
	/// <summary>
	/// Runs on every jump before the jump force. Roll (z) and pitch (x) are folded to -180..180. A
	/// roll over 25 degrees that beats the pitch counts as a bank: the rider gets a sideways push
	/// along its flattened up, 350*mass*roll/100, and a yaw of up to 30 degrees set by the pitch.
	/// Otherwise a steep nose-up pitch at low speed counts as a transition.
	/// </summary>
	public virtual void ExtraJumpForBank(){ //Checks for Bank jumps before actually jumping from a bank.
		float ForwardError = _transform.localEulerAngles.z;
		if (ForwardError > 180)
			ForwardError -= 360;
		float TiltError = _transform.localEulerAngles.x;
		if (TiltError > 180)
			TiltError -= 360;
		
		float Intensity = ForwardError;
		if (Intensity < 0)
			Intensity *= -1;
		float Intensity2 = TiltError;
		if (Intensity2 < 0)
			Intensity2 *= -1;
		
		if (Intensity > 25 && Intensity > Intensity2)
		{
			Vector3 Dir = _transform.up;
			Dir.y = 0;
			Dir = Dir.normalized;
			
			float Intens = (Intensity/100);
			_rigidbody.AddForce(Dir * _rigidbody.mass * 350 * Intens);
			
			float ToSide = -1;
			
			if (ForwardError < 0)
				ToSide = 1;
			float Turn = Intensity2;
			if (Turn > 30)
				Turn = 30;
			_transform.Rotate(Vector3.up*Turn*ToSide, Space.World);
		}
		else
			if ((TiltError < -70 && Speed < 20) || (TiltError < -50 && Speed < 15) || (TiltError < -30 && Speed < 10) || (TiltError < -15 && Speed < 5))
		{
			//Tranny
			LastTranny=Time.time-0.5f;
			// The pitch-speed table accepts -70 under speed 20, -50 under 15, -30 under 10 and -15
			// under 5. Beyond -50 the rider is moved back and up 0.3, stopped and launched;
			// LaunchPower for Speed 12 and JumpPower 340 is 7+4.8*0.68, about 10.26, times
			// 30*mass. Smaller pitches only get an upward JumpPower/2.5*mass.
			if (TiltError < -50)
			{
				_transform.Translate(Vector3.forward*-0.3f);
				_transform.Translate(Vector3.up*0.3f);
				_rigidbody.velocity = Vector3.zero;
				Vector3 Dir = _transform.up;
				Dir.y = 0;
				Dir = Dir.normalized;
				float Intens = (Intensity2/100);
				_rigidbody.AddForce(Dir * _rigidbody.mass * 350 * Intens);
				
				float LaunchPower = 7 + (Speed/2.5f) * (0.2f*JumpPower/100);
				_rigidbody.AddForce(Vector3.up * _rigidbody.mass * 30 * LaunchPower);
			}
			else
			{
				_rigidbody.AddForce(Vector3.up * _rigidbody.mass * JumpPower/2.5f);
			}
			// Speed drops to 0.1 and Grounded is cleared, so the rest of this frame treats the
			// rider as airborne.
			Grounded=false;
			Speed=0.1f;
		
		}
	}
	
	/// <summary>
	/// On PC, releasing Space jumps and holding it charges; on touch the first finger inside the
	/// trick circle charges while held and jumps when its phase ends. Force is
	/// mass*JumpPower*(1.5-JumpCharge): a tap gives 0.5, a hold of 0.55 s or more gives 1.05. A
	/// jump off a rail first stops the slide and sets speed, a wall-ride jump pushes off the wall
	/// and returns before the upward force, and every jump passes through ExtraJumpForBank.
	/// </summary>
	public virtual void CheckForJump(){ //Checks if you wanna jump or not.
		if (Falling) return;
		if (OnPC)
		{
			if (Input.GetKeyUp(KeyCode.Space))
			{
				// LockForMove is cleared before StopSlide, which does nothing while a lock is
				// running.
				LockForMove=0;
				float Charges = 1.5f - JumpCharge;
				JumpFrom = 0;
				if (Manual > 0)
					JumpFrom = 2;
				
				
				if (Sliding)
				{
					// HowToFall holds the slide animation value before StopSlide resets it; the
					// listed values get an extra 0.2 lift on top of the first.
					int HowToFall = Anim.GetInteger("Slide");
					JumpFrom = 1;
					_transform.position += Vector3.up*0.2f;
					StopSlide(Sliding);
					switch (HowToFall)
					{
					case 3:
					case 4:
					case 7:
					case 8:
					case 9:
					case 10:
					case 13:
					case 14:
					case 15:
					case 16:
						_transform.position += Vector3.up*0.2f;
						break;
					}
					// Speed is raised to at least 4 and then by 1, so leaving a rail gives at
					// least 5; steering beyond 0.2 yaws up to 20 degrees.
					if (Speed <= 4)
						Speed = 4;
					Speed++;
					if (HorInp > 0.2f || HorInp < -0.2f)
						_transform.Rotate(Vector3.up*HorInp*20);
				}
				
				ExtraJumpForBank();
				
				if (WallRiding)
				{
					// Velocity is cleared, a small push goes along the rider's right, and the
					// rider yaws 15 degrees away from the wall side before wall state is reset.
					_rigidbody.velocity=Vector3.zero;
					_rigidbody.AddForce(_transform.right * _rigidbody.mass * 0.7f);
					_transform.Rotate(Vector3.up*15*-WallRideSide);
					
					WallRiding=false;
					WallRideSide=0;
					Anim.SetInteger("WallRide",WallRideSide);
					Anim.SetBool("Switch",false);
					RunningFakie=false;
					if (FirstPerson)
						SetCamFirstPerson();
					JumpTime=Time.time;
					Sounds.OneSound(0);
					InAirSince=Time.time;
					return;
				}
				else
				{
					// The rider is raised 0.2 along its up before the force, and InAirSince
					// restarts for Land's air-time checks.
					_transform.position += _transform.up*0.2f;
					_rigidbody.AddForce(_transform.up * _rigidbody.mass * JumpPower * Charges);
					JumpTime=Time.time;
					Sounds.OneSound(0);
					InAirSince=Time.time;
					Anim.Play("Jump");
				}
			}	
			// Charging lowers JumpCharge by deltaTime to a floor of 0.45; any frame without the
			// key resets it to 1.
			if (Input.GetKey(KeyCode.Space))
			{
				if (JumpCharge > 0.45f)
				{
					JumpCharge -= Time.deltaTime;
					if (JumpCharge < 0.45f)
						JumpCharge = 0.45f;
				}
			}
			else
				JumpCharge = 1;
		}
		else
		{
			bool JumpAccept = false;
			for (int i = 0; i < Input.touchCount; i++)
			{
				Vector2 pos = Input.GetTouch(i).position;
				pos.y = Screen.height - pos.y; //Flip coordinates
				// Only the first touch found in the circle counts, because of the break below;
				// with no touch there the charge resets to 1.
				if (new Rect(_ScreenWidth* GUIPositions[0].x,_ScreenHeight* GUIPositions[0].y,_ScreenWidth* GUISizes[0].x,_ScreenWidth* GUISizes[0].y).Contains(pos))
				{
					JumpAccept = true;
					
					if (Input.GetTouch(i).phase == TouchPhase.Ended)
					{
						// Here HowToFall is read before StopSlide as well; the steps mirror the PC
						// branch.
						int HowToFall = Anim.GetInteger("Slide");
						LockForMove=0;
						float Charges = 1.5f - JumpCharge;
						JumpFrom = 0;
						if (Manual > 0)
							JumpFrom = 2;
						if (Sliding)
						{
							JumpFrom = 1;
							StopSlide(Sliding);
							_transform.position += Vector3.up*0.2f;
							switch (HowToFall)
							{
							case 3:
							case 4:
							case 7:
							case 8:
							case 9:
							case 10:
							case 13:
							case 14:
							case 15:
							case 16:
								_transform.position += Vector3.up*0.2f;
								break;
							}
							if (Speed <= 4)
								Speed = 4;
							
							Speed++;
							if (HorInp > 0.2f || HorInp < -0.2f)
								_transform.Rotate(Vector3.up*HorInp*20);
						}
						
						ExtraJumpForBank();
						
						if (WallRiding)
						{
							_rigidbody.velocity=Vector3.zero;
							_rigidbody.AddForce(_transform.right * _rigidbody.mass * 0.7f);
							_transform.Rotate(Vector3.up*15*-WallRideSide);
							
							WallRiding=false;
							WallRideSide=0;
							Anim.SetInteger("WallRide",WallRideSide);
							Anim.SetBool("Switch",false);
							RunningFakie=false;
							if (FirstPerson)
								SetCamFirstPerson();
							JumpTime=Time.time;
							Sounds.OneSound(0);
							InAirSince=Time.time;
							return;
						}
						else
						{
							_transform.position += _transform.up*0.2f;
							_rigidbody.AddForce(_transform.up * _rigidbody.mass * JumpPower * Charges);
							JumpTime=Time.time;
							Sounds.OneSound(0);
							InAirSince=Time.time;
							Anim.Play("Jump");
						}
					}
					else
					{
						if (JumpCharge > 0.45f)
						{
							JumpCharge -= Time.deltaTime;
							if (JumpCharge < 0.45f)
								JumpCharge = 0.45f;
						}
					}
					break;
				}
			}
			if (!JumpAccept)
				JumpCharge = 1;
		}
	}
	
	/// <summary>
	/// Spins Model about its up axis in the air from HorInp and adds the degrees to
	/// FlippedThisJump. During vert flight input always spins; elsewhere a centred stick eases the
	/// model back toward forward or fakie. Every new half turn counted adds 100 points and
	/// refreshes the name, and more than 2000 degrees of total spin crashes.
	/// </summary>
	public virtual void FlipHorAndFlipVer () {
		float HalfTurns = FlippedThisJump/180;
		if (HalfTurns < 0)
			HalfTurns *= -1;
		if (HalfTurns > 5)
			HalfTurns=5;
		// Spin speeds up the more you have already turned, capped at 5 half turns. 540 degrees
		// gives HalfTurns 3 and a factor of 1.375; 900 degrees or more gives 1.625.
		float SpinBoost = 1 + HalfTurns*0.125f;
		float Turn1 = Time.deltaTime * HorInp * SpinSpeed * SpinBoost;
		
		// In vert flight there is no easing toward 0 or 180.
		if (VertPoint != Vector3.zero)
		{
			Model.Rotate(Vector3.up * Turn1);
			FlippedThisJump+=Turn1;
		}
		if (VertPoint == Vector3.zero)
		{
			// With the stick inside 0.15, a model yaw in 5..175 or 185..355 turns at 0.3*SpinSpeed
			// toward the nearer of 0 and 180: 60 turns down toward 0, 120 up toward 180, 200 down
			// toward 180, 300 up toward 360.
			if (HorInp < 0.15f && HorInp > -0.15f) //Centering the flips
			{
				float Turn2 = Model.localEulerAngles.y;
					
				if (((Turn2 > 5 && Turn2 < 175) || (Turn2 > 185 && Turn2 < 355)))
				{
					float dir=1;
					if (Turn2 < 90)
						dir = -1;
					if (Turn2 >= 90 && Turn2 < 175)
						dir = 1;
					if (Turn2 > 185 && Turn2 < 270)
						dir = -1;
					if (Turn2 >= 270 && Turn2 < 355)
						dir = 1;
					Turn1 = Time.deltaTime * SpinSpeed *0.3f*dir;
					Model.Rotate(Vector3.up * Turn1);
					FlippedThisJump+= Turn1;
				}
			}
			else
			{
				Model.Rotate(Vector3.up * Turn1);
				FlippedThisJump+=Turn1;
			}
		}
		if (FlippedThisJump > 2000 || FlippedThisJump < -2000) //If total rotation is higher than 2000, then fall!
		{
			 StartCoroutine (Fall(false)); //This is when the player falls from doing a bunch of flips with no grab.
		}
		else
		{
			float AbsFlipped = FlippedThisJump;
			if (AbsFlipped < 0)
				AbsFlipped *= -1;
			int HalfTurnCount = 0, Multiple=0;
			// Counts half turns, rounding to the nearest 180. For 280 degrees: Multiple=180 gives
			// 280>=90, count 1; Multiple=360 gives 280>=270, count 2; the loop then stops. So 280
			// already counts as a 360. Each count above FlippedTmp pays 100 points, once per half
			// turn.
			while (Multiple <= AbsFlipped)
			{
				Multiple+=180;
				if (AbsFlipped >= Multiple-90)
					HalfTurnCount++;
			}
			if (HalfTurnCount > FlippedTmp) //If you've done another 180 degrees, get more points
			{
				FlippedTmp+=1;
				TrickPointsThisFly += 100;
				PointsLabelUpdate();
				ShowTrickName("");
			}
		}
	}
	
	/// <summary>
	/// Air drag on Speed: 3 per second above 1, 5 per second above 15.
	/// </summary>
	public virtual void SpeedWhenFlying(){ //Loses speed when flying (friction)
		if (Speed > 1)
			Speed -= Time.deltaTime*3;
		if (Speed > 15)
			Speed -= Time.deltaTime*2;
	}
	
	/// <summary>
	/// Ground speed update. Throttle gain fades as Speed nears TopSpeed: SpeedFinder is
	/// (TopSpeed-Speed)*0.04, so with TopSpeed 18 full throttle adds 6 per second at Speed 8 and
	/// 0.6 at Speed 17. Coasting or manualing moves Speed toward 0 by 0.9 per second, and braking
	/// skips the slope and over-speed steps.
	/// </summary>
	public virtual void GetOrLooseSpeed(){ //Accelerate forwards/backwards
		float SpeedFinder = TopSpeed - Speed;
		SpeedFinder *= 0.04f;
		if (SpeedFinder < 0)
			SpeedFinder = 0;
		bool Braking=false;
		if (Manual == 0)
		{
			if (VerInp > 0 && Speed >= 0)
				Speed += VerInp*Time.deltaTime * Acceleration*SpeedFinder;
			if (VerInp == 0)
			{
				if (Speed >= 0)
					Speed -= Time.deltaTime * Acceleration *0.06f;
				else
					Speed += Time.deltaTime * Acceleration *0.06f;
			}
				
			if (VerInp < 0)
			{ //Initial breaking forwards, and force back
				Braking=true;
				if (Speed >= 0)
					Speed -= (-VerInp)*Time.deltaTime * Brake;
			}
		}
		else
		{
			if (Speed >= 0)
				Speed -= Time.deltaTime * Acceleration *0.06f;
			else
				Speed += Time.deltaTime * Acceleration *0.06f;
		}
		// Anything under 0.1 becomes 0.01, so Speed stays positive here.
		if (Speed < 0.1f)
			Speed=0.01f;
		if (Braking)
			return;
		// Above TopSpeed, speed bleeds at 0.7 per second, 2.7 beyond +10 and 8.7 beyond +15.
		SpeedFromAngle();
		if (Speed > TopSpeed)
			Speed -= Time.deltaTime*0.7f;
		
		if (Speed > TopSpeed+10)
			Speed -= Time.deltaTime*2;
		if (Speed > TopSpeed + 15)
			Speed -= Time.deltaTime*6;
	}
	
	/// <summary>
	/// Pitch x is folded to -180..180; positive pitch tilts the forward axis down. Beyond 4 degrees
	/// it adds pitch, clamped to 30, times 0.5 per second downhill or 0.4 uphill, 0.35 either way
	/// on a rail, where 1.5 per second is also lost; a 20 degree downhill adds 10 per second. If
	/// Speed goes negative it becomes 1 and the rider switches to fakie on the ground, stops on a
	/// flat rail, or switches direction on an uphill rail.
	/// </summary>
	public virtual void SpeedFromAngle(){ //Speed gained from grades
		float SpeedAngle = _transform.localEulerAngles.x;
		if (SpeedAngle > 180)
			SpeedAngle -= 360;
			
		float Turn1;
		if (Sliding)
		{
			Turn1 = Time.deltaTime*1.5f;
			Speed -= Turn1;
		}
		bool Zero = true;
		if (SpeedAngle > 4)
		{
			Zero = false;
			if (SpeedAngle > 30)
				SpeedAngle = 30;
			if (Sliding)
				Speed += SpeedAngle*Time.deltaTime *0.35f;
			else
				Speed += SpeedAngle*Time.deltaTime *0.5f;
		}
		else if (SpeedAngle < -4)
		{
			Zero = false;
			if (SpeedAngle < -30)
				SpeedAngle = -30;
			if (Sliding)
				Speed += SpeedAngle*Time.deltaTime *0.35f;
			else
				Speed += SpeedAngle*Time.deltaTime * 0.4f;
		}
		if (Speed<0)
		{
			Speed = 1;
			if (!Sliding)
			{
				SwitchDir(true);
				if (FirstPerson)
						SetCamFirstPerson();
			}
			else
			{
				if (Sliding)
				{
					if (Zero)
						Speed=0;
				}
				if (Sliding && !Zero) //Switch dir when sliding uphill
					SwitchDir(false);
			}
		}
	}
	
	/// <summary>
	/// Reverses travel by turning _transform 180 degrees. On the ground it ends a manual and
	/// toggles Model between 0 and 180 with RunningFakie, so the rider's world facing stays put;
	/// elsewhere Model turns 180 too, and on a rail the target yaw flips and the BikeRail collider
	/// shrinks for 0.2 s. The Slide animation value is swapped for its switch partner: 1 and 2, 3
	/// and 4, and each of 5..10 with the value 6 higher. A call while Falling only clears fakie
	/// state.
	/// </summary>
	public virtual void SwitchDir(bool ground){ //Do fakie
	if (Falling)
	{
		Model.localEulerAngles=Vector3.zero;
		RunningFakie=false;
		Anim.SetBool("Switch",false);
	}
	else
	{
		_transform.Rotate(Vector3.up * 180, Space.Self);
		
		if (ground)
		{
			if (Manual != 0)
			{
				Manual = 0;
				Anim.SetInteger("Manual",0);
				EndTrickLine(true, false, 1);
				CurrentTrick = 0;
				ReleaseTrickName();
				BalanceMeter.gameObject.SetActive(false);
				if (RunningFakie)
					Anim.Play ("FakieIdle");
				else
					Anim.Play ("SitIdle");
			}
			if (RunningFakie)
			{
				Model.localEulerAngles=Vector3.zero;
				Anim.SetBool("Switch",false);
				RunningFakie=false;
			}
			else
			{
				Model.localEulerAngles=new Vector3(0,180,0);
				Anim.SetBool("Switch",true);
				RunningFakie=true;
			}
			if (FirstPerson)
				SetCamFirstPerson();
		}
		else
		{
			Model.Rotate(Vector3.up*180);
			
			if (Sliding)
			{
				LockWantedRot+=180;
				if (LockWantedRot > 360)
					LockWantedRot-=360;
				// The BikeRail collider is cut to 0.1 deep centred at -0.65 for 0.2 s;
				// ResetBikeRail restores 1 and 0.2, so the two places must stay in step.
				Vector3 hm = _transform.Find("BikeRail").GetComponent<BoxCollider>().size;
				hm.z = 0.1f;
				_transform.Find("BikeRail").GetComponent<BoxCollider>().size=hm;
				hm = _transform.Find("BikeRail").GetComponent<BoxCollider>().center;
				hm.z = -0.65f;
				_transform.Find("BikeRail").GetComponent<BoxCollider>().center=hm;
				Invoke("ResetBikeRail", 0.2f);
			}
			
			if (Anim.GetInteger("Slide") == 1)
			{
				Anim.SetInteger("Slide",2);
				Anim.SetBool("Switch",true);
				RunningFakie=true;
				if (FirstPerson)
						SetCamFirstPerson();
				
			}
			else if (Anim.GetInteger("Slide") == 2)
			{
				Anim.SetInteger("Slide",1);
				Anim.SetBool("Switch",false);
				RunningFakie=false;
				if (FirstPerson)
						SetCamFirstPerson();
			}
			else if (Anim.GetInteger("Slide") == 3)
			{
				Anim.SetInteger("Slide",4);
				Anim.SetBool("Switch",false);
				RunningFakie=false;
				if (FirstPerson)
						SetCamFirstPerson();
			}
			else if (Anim.GetInteger("Slide") == 4)
			{
				Anim.SetInteger("Slide",3);
				Anim.SetBool("Switch",false);
				RunningFakie=false;
				if (FirstPerson)
						SetCamFirstPerson();
			}
			else if (Anim.GetInteger("Slide") == 5)
			{
				Anim.SetInteger("Slide",11);
				Anim.SetBool("Switch",true);
				RunningFakie=true;
				if (FirstPerson)
						SetCamFirstPerson();
			}
			else if (Anim.GetInteger("Slide") == 6)
			{
				Anim.SetInteger("Slide",12);
				Anim.SetBool("Switch",true);
				RunningFakie=true;
				if (FirstPerson)
						SetCamFirstPerson();
			}
			else if (Anim.GetInteger("Slide") == 7)
			{
				Anim.SetInteger("Slide",13);
				Anim.SetBool("Switch",true);
				RunningFakie=true;
				if (FirstPerson)
						SetCamFirstPerson();
			}
			else if (Anim.GetInteger("Slide") == 8)
			{
				Anim.SetInteger("Slide",14);
				Anim.SetBool("Switch",true);
				RunningFakie=true;
				if (FirstPerson)
						SetCamFirstPerson();
			}
			else if (Anim.GetInteger("Slide") == 9)
			{
				Anim.SetInteger("Slide",15);
				Anim.SetBool("Switch",true);
				RunningFakie=true;
				if (FirstPerson)
						SetCamFirstPerson();
			}
			else if (Anim.GetInteger("Slide") == 10)
			{
				Anim.SetInteger("Slide",16);
				Anim.SetBool("Switch",true);
				RunningFakie=true;
				if (FirstPerson)
						SetCamFirstPerson();
			}
			else if (Anim.GetInteger("Slide") == 11)
			{
				Anim.SetInteger("Slide",5);
				Anim.SetBool("Switch",false);
				RunningFakie=false;
				if (FirstPerson)
						SetCamFirstPerson();
			}
			else if (Anim.GetInteger("Slide") == 12)
			{
				Anim.SetInteger("Slide",6);
				Anim.SetBool("Switch",false);
				RunningFakie=false;
				if (FirstPerson)
						SetCamFirstPerson();
			}
			else if (Anim.GetInteger("Slide") == 13)
			{
				Anim.SetInteger("Slide",7);
				Anim.SetBool("Switch",false);
				RunningFakie=false;
				if (FirstPerson)
						SetCamFirstPerson();
			}
			else if (Anim.GetInteger("Slide") == 14)
			{
				Anim.SetInteger("Slide",8);
				Anim.SetBool("Switch",false);
				RunningFakie=false;
				if (FirstPerson)
						SetCamFirstPerson();
			}
			else if (Anim.GetInteger("Slide") == 15)
			{
				Anim.SetInteger("Slide",9);
				Anim.SetBool("Switch",false);
				RunningFakie=false;
				if (FirstPerson)
						SetCamFirstPerson();
			}
			else if (Anim.GetInteger("Slide") == 16)
			{
				Anim.SetInteger("Slide",10);
				Anim.SetBool("Switch",false);
				RunningFakie=false;
				if (FirstPerson)
						SetCamFirstPerson();
			}
		}
		
	}
	}
	
	/// <summary>
	/// Invoked by name 0.2 s after a rail switch, so renaming it breaks the Invoke string.
	/// </summary>
	public virtual void ResetBikeRail()
	{
		Vector3 hm = _transform.Find("BikeRail").GetComponent<BoxCollider>().size;
		hm.z = 1;
		_transform.Find("BikeRail").GetComponent<BoxCollider>().size=hm;
		hm = _transform.Find("BikeRail").GetComponent<BoxCollider>().center;
		hm.z = 0.2f;
		_transform.Find("BikeRail").GetComponent<BoxCollider>().center=hm;
	}
	
	/// <summary>
	/// Returns Model's world rotation with the current flip removed: SaltoObj is turned back by
	/// SaltoRotated*SaltoDir, the rotation read, then the turn restored, so nothing changes on
	/// return.
	/// </summary>
	public virtual Quaternion GetModelRot()
	{
		Quaternion ReturnQuat;
		if (SaltoRotated == 0)
			ReturnQuat = Model.rotation;
		else
		{
			SaltoObj.Rotate(Vector3.right * SaltoRotated * SaltoDir * -1);
			ReturnQuat = Model.rotation;
			SaltoObj.Rotate(Vector3.right * SaltoRotated * SaltoDir);
		}
		return ReturnQuat;
	}
	
	/// <summary>
	/// Scripted vert flight in two legs. Toward VertPoint the step is 2.2*distance per second, so
	/// the rider slows near the peak, 11 per second at 5 units; within 1 unit it turns to face
	/// LandPoint, keeping SaltoObj's world rotation. On the way down the step grows with distance
	/// from the peak, and within 1 unit of LandPoint physics resumes and the rider snaps to the
	/// ground. A hit ahead on the way down aborts the flight into a ragdoll fall.
	/// </summary>
	public virtual void MoveOnVert(){ //Move towards a position set with VertAir
		if (!HitVertPoint)
		{
			float Dist = Vector3.Distance(_transform.position, VertPoint);
			float Step = Time.deltaTime * Dist*2.2f;
			Vector3 Dir = VertPoint - _transform.position;
			_transform.Translate(Dir.normalized*Step, Space.World);
			
			if (Dist < 1)
			{
				HitVertPoint=true;
				
				Quaternion SaltoRot = SaltoObj.rotation;
				_transform.LookAt(LandPoint, _transform.up);
				SaltoObj.rotation = SaltoRot;
			}
		}
		else if (!IsSlopeVert()) //If slope ahead, break off vert
		{
			HitVertPoint=false;
			VertPoint=Vector3.zero;
			LandPoint=Vector3.zero;
			_rigidbody.isKinematic=false;
			LastVertTime = Time.time;
			StartCoroutine(Fall(true));
			
		}
		else
		{
			float Dist = Vector3.Distance(_transform.position, LandPoint);
			float DistFromVertPoint = Vector3.Distance(_transform.position, VertPoint);
			float Step = Time.deltaTime * DistFromVertPoint*2.2f;
			Vector3 Dir = LandPoint - _transform.position;
			_transform.Translate(Dir.normalized*Step, Space.World);
			
			if (Dist < 1)
			{
				HitVertPoint=false;
				VertPoint=Vector3.zero;
				LandPoint=Vector3.zero;
				_rigidbody.isKinematic=false;
				LastVertTime = Time.time;
				SuperAllignWithGround();
			}
		}
	}
	
	/// <summary>
	/// Moves Balance only while the meter is showing. Drift per second is
	/// BalanceDir*BalanceSpeed*|input-Balance|, using at least 0.4 for the distance; input is
	/// HorInp on a rail and VerInp in a manual. The drift reverses once input reaches or passes
	/// Balance on the side it moves toward: Balance 0.3 rising turns when input is 0.3 or more,
	/// -0.3 falling when input is -0.3 or less.
	/// </summary>
	public virtual void BalanceCalc(){ //Shows the meter for trick hold control
		if (!BalanceMeter.gameObject.activeInHierarchy)
			return;

		BalanceSpeed += Time.deltaTime/5;
		BalanceSpeed = Mathf.Clamp(BalanceSpeed, 0.4f, SkillsBalance);
		
		float tmp;
		
		if (Sliding)
			tmp = HorInp; //If sliding, check horinp
		else
		{
			tmp = VerInp; //If not sliding, check verinp
			// The touch brake gives VerInp -0.2, so it is scaled by 5 to reach -1.
			if (!OnPC && tmp<0)
				tmp *= 5;
		}
		
		float LoseOrit = tmp - Balance;
		if (LoseOrit < 0)
			LoseOrit*=-1;
		if (LoseOrit < 0.4f)
			LoseOrit = 0.4f;
		
		Balance += BalanceDir*Time.deltaTime*BalanceSpeed*LoseOrit;
		Balance = Mathf.Clamp(Balance, -1, 1);
		
		Anim.SetFloat("Balance",Balance);
		
		float FrontAng=90*Balance;
		BalanceFront.localEulerAngles = new Vector3(0, FrontAng, 0);
		
		// On touch the rail input is inverted for the direction test only, after the meter is
		// drawn.
		if (!OnPC && Sliding)
			tmp*=-1;
		
		if (Balance >= 0)
		{
			if (BalanceDir == 1)
			{
				if (tmp >= Balance)
					BalanceDir=-1;
			}
			else
			{
				if (tmp <= Balance)
					BalanceDir=1;
			}
		}
		else
		{
			if (BalanceDir == -1)
			{
				if (tmp <= Balance)
					BalanceDir=1;
			}
			else
			{
				if (tmp >= Balance)
					BalanceDir=-1;
			}
		}
	}
	
	/// <summary>
	/// For 0.8 s StopManual blocks a new manual in CheckForTricks.
	/// </summary>
	public virtual IEnumerator StopMan(){ //To time the stopmanual animation
		Anim.SetBool("StopManual",true);
		StopManual=true;
		yield return new WaitForSeconds(0.8f);
		Anim.SetBool("StopManual",false);
		StopManual=false;
	}
	
	/// <summary>
	/// Lock phase step. The rider moves toward LockWantedPos at max(Speed, 2) per second, and on a
	/// rail the target creeps forward at a fifth of that, so the rider keeps rolling along it.
	/// Model yaw turns toward LockWantedRot at 300 degrees per second, 600 when more than 30 off,
	/// never past the target. Returns true once the position is reached; the lock is cleared only
	/// when rotation is also done.
	/// </summary>
	public virtual bool MoveTowards(){ //Moves to the locked position and rotation, similar to vert movement
		bool ReturnBool = false;
		if (_transform.position != LockWantedPos)
		{
			float ExtraForward = Speed;
			if (ExtraForward < 2)
				ExtraForward = 2;
			
			if (Sliding)
				LockWantedPos+=_transform.forward*Time.deltaTime*ExtraForward*0.2f;
			_transform.position = Vector3.MoveTowards(_transform.position, LockWantedPos, Time.deltaTime * ExtraForward);
		}
		else
		{
			ReturnBool = true;
		}
		bool RotationDone = false;
		// Yaw is compared as whole degrees, with a target of 360 treated as 0.
		int M = (int)Model.localEulerAngles.y;
		int MW = LockWantedRot;
		if (MW == 360)
			MW=0;
		if (LockForMove != 2 && M != MW)
		{
			float MoveTowardsTurnSpeed;
			float Diff = Model.localEulerAngles.y - LockWantedRot;
			if (Diff < 0)
				Diff*=-1;
			MoveTowardsTurnSpeed = Time.deltaTime*300;
			if (Diff > 30)
				MoveTowardsTurnSpeed*=2;
			MoveTowardsTurnSpeed = Mathf.Clamp(MoveTowardsTurnSpeed, 0, Diff);
			float Negative = 1;
			// Target 0 or 360 turns down from under 180, target 180 turns down from above 180; any
			// other target turns up.
			if (LockWantedRot == 0 || LockWantedRot == 360)
				if (Model.localEulerAngles.y < 180)
					Negative = -1;
			if (LockWantedRot == 180)
				if (Model.localEulerAngles.y > 180)
					Negative = -1;
			
			MoveTowardsTurnSpeed *= Negative;
			float ModelTurn = Model.localEulerAngles.y + MoveTowardsTurnSpeed;
			Model.localEulerAngles = new Vector3(0, ModelTurn, 0);
		}
		else
		{
			RotationDone=true;
		}
		
		if (RotationDone)
		{
			if (ReturnBool)
			{
				// Lock 2 returns to physics and snaps to the ground as a landing.
				if (LockForMove == 2)
				{
					_rigidbody.isKinematic=false;
					AllignWithGround();
					Grounded = true;
					Balance = 0;
					SuperAllignWithGround();
				}
				LockForMove=0;
				LockWantedPos = Vector3.zero;
				Model.localEulerAngles = new Vector3(0,Model.localEulerAngles.y, 0);
				// After the lock, a rider more than the rail collider's z and x size plus 1 from
				// its centre is let off the rail.
				if (Sliding)
				{
					float dist = Vector3.Distance(_transform.position,Sliding.position);
					if (dist > Sliding.GetComponent<BoxCollider>().size.z + 1 && dist > Sliding.GetComponent<BoxCollider>().size.x + 1)
						StopSlide(Sliding);
				}
			}
		}
		return ReturnBool;
	}
	
	/// <summary>
	/// Starts a scripted transition unless one is running or the rider is sliding, manualing or
	/// dropping in. TrannyTurn is 90 plus the current pitch from flat, and Update then for 0.5 s
	/// moves 8 forward and 4 up per second while pitching TrannyTurn*2 degrees per second: at 30
	/// degrees pitch that is 240 per second, 120 degrees in all. A Transition label is spawned and
	/// sent moving.
	/// </summary>
	public virtual void StartTranny(Transform tranny){ //Start transition and check for clear takeoff
		if (Trannying)
			return;
		if (Sliding)
			return;
		if (IsState(StateDropLeft) || IsState(StateDropRight))
			return;
		if (Manual > 0)
			return;
		Trannying=tranny;
		LastTranny=Time.time;
		_rigidbody.isKinematic=true;
		TrannyTurn=90;
		Vector3 FlatForward = _transform.forward*5;
		FlatForward.y = 0;
		float RotAngle = Vector3.Angle(FlatForward, transform.forward);
		TrannyTurn+=RotAngle;
		
		Vector3 Pos = new Vector3(0.6f, 0.4f, 0);
		 Transform Label = ((GameObject)Instantiate(ptsPrefab, Pos, Quaternion.identity)).transform;
		Label.GetComponent<GUIText>().fontSize = (int)(_ScreenWidth*0.04f);
		Label.GetComponent<GUIText>().text = "Transition";
		Label.GetComponent<GuiTextScript>().StartMoving();
	}
	
	/// <summary>
	/// Click volume follows Speed/TopSpeed; ClickLoop gets false only while grounded with VerInp
	/// exactly 1.
	/// </summary>
	public virtual void HandleSound(){
		float SpeedNum = Speed/TopSpeed;
		Sounds.ClickSoundVol(SpeedNum);
		if (VerInp == 1 && Grounded)
			Sounds.ClickLoop(false);
		else
			Sounds.ClickLoop(true);
	}
	
	/// <summary>
	/// Per-frame driver. N toggles a 0.05 time scale; during the first 30 s an object named AdPfb
	/// is told to drop its banner and is destroyed after 25 s; a time scale of 0 stops everything
	/// else. Then in order: the lock phase, scoring and sound, the slide or manual branch, which
	/// returns early while sliding, and finally transition or ground and air handling with flips,
	/// wall riding and the landing check.
	/// </summary>
	public virtual void Update(){
			//Slow motion
		if (Input.GetKeyUp(KeyCode.N))
			if (Time.timeScale == 1)
				Time.timeScale = 0.05f;
			else
				Time.timeScale = 1;
		_ScreenWidth = Screen.width;
		_ScreenHeight = Screen.height;
		
		if (Time.time < 30)
		{
			GameObject Ad = GameObject.Find("AdPfb");
			if (Ad)
				Ad.SendMessage("DestroySmartBanner");
			
			if (Time.time > 25 && Ad)
				Destroy(Ad);
		}
		
		if (Time.timeScale == 0) //When playing movies
			return;
		
		// While locked, only slide input and balance run, and nothing below executes until
		// MoveTowards reports the position reached; a balance of plus or minus 1 throws the rider
		// off at once.
		if (LockForMove > 0)
		{
			if (LockForMove == 1) //Locked because you wanna slide
			{
				GetHorAndVerInp();
				SpeedFromAngle();
				BalanceCalc();
				CheckForJump();
				if (Balance == 1 || Balance == -1)
				{
					FallOffSlide((int)Balance);
					return;
				}
				PointsForTrick();
			}
			if (!MoveTowards())
				return;
		}
		PointsForTrick();
		HandleSound();
		#region sliding
		if (Sliding != null || Manual > 0 ) //sliding or manual
		{
			GetHorAndVerInp();
			BalanceCalc();
			if (Sliding) //slide
			{
				float HowFast = Speed/TopSpeed;
				Sounds.SlideSoundVol(HowFast);
				
				// SlidePos takes the rider's height so only horizontal distance counts against
				// SlideDist; going past it releases the rail into the air.
				SlidePos.y = _transform.position.y;
				float DistFromSlidePos = Vector3.Distance(_transform.position,SlidePos);
				if (DistFromSlidePos > SlideDist)
				{
					ForceStopSlide();
					return;
				}
				if (OnPC)
				{
					// On rails of layer 12, Y on PC or the button at slot 1 on touch drops in.
					if (Sliding.gameObject.layer == 12 && Input.GetKeyDown(KeyCode.Y))
					{
						DropDown();
						return;
					}
				}
				else
				{
					if (Sliding.gameObject.layer == 12) //is the rail a coping that you can drop on?
						for (int i = 0; i < Input.touchCount; i++)
							if (Input.GetTouch(i).phase == TouchPhase.Began)
							{
								Rect rec= new Rect(_ScreenWidth* GUIPositions[1].x,_ScreenHeight* GUIPositions[1].y,_ScreenWidth* GUISizes[1].x,_ScreenWidth* GUISizes[1].y);
								if (rec.Contains(new Vector2(Input.GetTouch(i).position.x, Screen.height - Input.GetTouch(i).position.y)))
								{
									DropDown();
									return;
								}
							}
				}
				SpeedFromAngle();
				CheckForJump();
				// The slide branch moves the rider and returns, so ground, air and landing code
				// are skipped while on a rail.
				_transform.Translate(Vector3.forward * Time.deltaTime * Speed);
				if (Balance == 1 || Balance == -1)
					FallOffSlide((int)Balance);
				// A hit ahead while sliding releases the rail and crashes.
				if (!IsSlopeVert())
				{
					ForceStopSlide();
					StartCoroutine(Fall (true));
				}
				return;
			}
			else //manual
			{
				// In a manual, Balance -1 ends Manual 1 and +1 ends Manual 2 cleanly, with the
				// stop animation and a banked line; the other end is a crash.
				if (Balance == 1 || Balance == -1)
				{
					if ((Manual == 1 && Balance == -1) || (Manual == 2 && Balance == 1))
					{
						StartCoroutine(StopMan());
						Manual = 0;
						Anim.SetInteger("Manual",0);
						Balance=0;
						BalanceSpeed = 0.4f;
						
						BalanceMeter.gameObject.SetActive(false);
						ReleaseTrickName();
						EndTrickLine(true, false, 1);
						
						ChallengeCheck();
					}
					else
						StartCoroutine(Fall (true)); //When you lose balance
				}
			}
		}
		else //both are null
		{
			if (BalanceMeter)
				if (BalanceMeter.gameObject.activeInHierarchy)
					BalanceMeter.gameObject.SetActive(false);
		}
		#endregion
		GetHorAndVerInp();
		// Falling zeroes input after it is read, so the animator and steering get none.
		if (Falling)
		{
			HorInp=0;
			VerInp=0;
		}
		if (!Falling)
		{
			Anim.SetFloat("Turn", HorInp);
			Anim.SetFloat("Speed", VerInp);
			Anim.SetFloat("Crouch",JumpCharge);
			
			float WheelSpeed = Speed;
			if (RunningFakie)
				WheelSpeed *= -1;
			Anim.SetFloat("WheelSpeed", WheelSpeed);
		}
		
		// During a transition tricks and spins still run, but Grounded and GroundLastFrame are not
		// updated.
		if (Trannying)
		{
			CheckForTricks();
			FlipHorAndFlipVer();
			_transform.Translate(Vector3.forward*8*Time.deltaTime);
			_transform.Translate(Vector3.up*4*Time.deltaTime, Space.World);
			_transform.Rotate(Vector3.right * Time.deltaTime*TrannyTurn*2);
			
			if (LastTranny + 0.5f < Time.time)
			{
				_rigidbody.isKinematic=false;
				Trannying=null;
			}
		}
		else
		{
			// Outside vert flight the rider moves forward if IsSlope finds the way rideable. A
			// blocked way above speed 11 crashes; slower, the rider is set to speed 3, switched to
			// fakie and pushed back 20 units per second for the frame.
			if (VertPoint == Vector3.zero)
				if (IsSlope())
					_transform.Translate(Vector3.forward * Speed * Time.deltaTime);
				else
				{
					if (Speed > 11)
					{
						Speed =-Speed;
						_transform.Rotate(Vector3.up * 180);
						StartCoroutine (Fall(true));
						return;
					}
					Speed=3;
					SwitchDir(true);
					if (FirstPerson)
						SetCamFirstPerson();
					VerInp=0;
					
					_transform.Translate(Vector3.forward* -1 * Time.deltaTime*20);
				}
			
			Grounded = IsGrounded();
			
			// Vert flight overrides the ground probe so no landing is seen mid-air.
			if (VertPoint != Vector3.zero) //If vert going on
			{
				MoveOnVert();
				Grounded = false;
			}
			// On the first grounded frame velocities are cleared and Land runs; while a points
			// label exists and no manual runs, the line is banked on each grounded frame.
			if (Grounded && VertPoint == Vector3.zero)
			{
				if (!GroundLastFrame)
				{
					_rigidbody.angularVelocity=Vector3.zero;
					_rigidbody.velocity=Vector3.zero;
					Land();
				}
				if (PointsLabel)
					if (Manual == 0)
						EndTrickLine(true, false, 1);
				if (Speed >= 0)
					CheckForJump();
				GetOrLooseSpeed();
				// Roll beyond 8 degrees yaws the rider by -roll degrees per second above speed
				// 0.5, so roll 20 gives -20 per second. Steering adds HorInp*Handling, reversed
				// when Speed is negative.
				float objectAng = _transform.eulerAngles.z;
				if (objectAng > 180)
					objectAng -= 360;
				float GroundTurn = 0;
				if (objectAng > 8 || objectAng < -8)
					if (Speed > 0.5f)
						GroundTurn = Time.deltaTime*-objectAng;
				if (Speed >= 0)
					GroundTurn += HorInp*Time.deltaTime * Handling;
				else
					GroundTurn += HorInp*Time.deltaTime * Handling * -1;
				
				if (GroundTurn != 0)
					_transform.Rotate(Vector3.up * GroundTurn);
			}
			if (!Grounded)
			{
				// Takeoff edge: resets the charge, meter, spin counters and manual, and starts the
				// air timer.
				if (GroundLastFrame)
				{
					if (FirstPerson)
						SetCamFirstPerson();
					JumpCharge=1;
					
					if (BalanceMeter)
						BalanceMeter.gameObject.SetActive(false);
					
					Anim.SetBool("Fly",true);
					
					if (Manual == 0) //Keeps ongoing challenge if leaving slide for manual
						ReleaseTrickName();
					
					InAirSince = Time.time;
					FlippedThisJump=0;
					FlippedTmp=0;
					Anim.SetInteger("Manual",0);
					Manual=0;
					if (!_rigidbody.isKinematic)
						_rigidbody.angularVelocity=Vector3.zero;
					
				}
				if (!_rigidbody.isKinematic) _rigidbody.angularVelocity=Vector3.zero;
				SpeedWhenFlying();
				
				
				//if velocity.y doesnt change, theres a glitch if bank/vert and you cant do tricks or break control
				if (_rigidbody.velocity.y < 0 && _rigidbody.velocity.y > -0.2f && _rigidbody.velocity.magnitude < 0.1f)
				{
					// More than 20 such frames in a row moves the rider 1 unit right and crashes.
					GlitchCount2++;
					if (GlitchCount2 > 20)
					{
						GlitchCount2=0;
						_transform.Translate(Vector3.right);
						StartCoroutine(Fall(true));
						return;
					}
				}
				else
					GlitchCount2=0;
					
				// Rising faster than 0.1 for more than 10 frames, outside the first second of play
				// and the first second after a jump, is treated as stuck and crashes.
				if (_rigidbody.velocity.y <= 0.1f || Time.time <= 1 || Time.time - JumpTime <= 1)
					GlitchCount = 0;
				else
				{
					GlitchCount++;
					if (GlitchCount > 10)
					{
						GlitchCount =0;
						StartCoroutine(Fall(true));
						return;
					}
				}
					
				// Leveling runs only outside vert flight.
				if (VertPoint == Vector3.zero)
					RetOp();
				
				if (WallRiding)
				{
					Vector3 Pos = _transform.position;
					Pos+=_transform.forward*0.4f;
					
					RaycastHit FirstHit;
					
					// A ray from 0.4 ahead toward the wall side, 0.95 long, keeps the rider
					// 0.6..0.65 from the wall: at 0.8 it moves 0.15 closer, at 0.5 it moves 0.1
					// away. A miss ends the wall ride.
					if (Physics.Raycast(Pos, _transform.right *WallRideSide, out FirstHit, 0.95f, GroundMask))
					{
						if (FirstHit.distance > 0.65f)
						{
							_transform.Translate(Vector3.right * WallRideSide * -(0.65f-FirstHit.distance));
						}
						
						if (FirstHit.distance < 0.6f)
						{
							_transform.Translate(Vector3.right * -WallRideSide * (0.6f-FirstHit.distance));
						}
					}
					else
					{
						WallRiding=false;
						WallRideSide=0;
						
						Anim.SetInteger("WallRide",WallRideSide);
						Anim.SetBool("Switch",false);
						RunningFakie=false;
						if (FirstPerson)
							SetCamFirstPerson();
					}
					CheckForJump();
				}
				else
				FlipHorAndFlipVer();
			}
			
			CheckForTricks(); //To show your inputs over the touch controls
			
			// Flip progress. Each later flip in a jump is 20 percent faster, capped at double:
			// SaltoTimes 2 gives 1.2, 6 or more gives 2. At 360 a queued double restarts the
			// count, otherwise SaltoDir goes to 0 and the rotation stops.
			if (SaltoDir != 0)
			{
				float RotModifier = 1; //Modifier for Salto rotation
				RotModifier+=(SaltoTimes-1)*0.2f;
				
				if (RotModifier > 2)
					RotModifier = 2;
				SaltoRotated+=Time.deltaTime*SaltoSpeed*RotModifier;
				
				if (SaltoRotated < 360)
					SaltoObj.Rotate(Vector3.right * Time.deltaTime*SaltoSpeed*RotModifier*SaltoDir);
				else if (SaltoDouble)
				{
					SaltoRotated=0;
					SaltoDouble=false;
				}
				else
					SaltoDir=0;
			}
			
			GroundLastFrame=Grounded;
			
			// On the ground any current trick other than 17, 18, 30, 31 and 38..41 crashes.
			if (Grounded)
				if (CurrentTrick != 0 && CurrentTrick != 17 && CurrentTrick != 18 && CurrentTrick != 30 && CurrentTrick != 31 && CurrentTrick != 38 && CurrentTrick != 39 && CurrentTrick != 40 && CurrentTrick != 41)
					StartCoroutine(Fall(true));
			
		}
	}
	
	/// <summary>
	/// Lerps toward a rotation that keeps only the yaw, by deltaTime*2 each frame.
	/// </summary>
	public virtual void RetOp(){ //Set Rotation on x and z to zero after being in air for a while.
		Vector3 Rot = _transform.forward;
		Rot.y = 0;
		Rot = Rot.normalized;
		Quaternion NewRot = Quaternion.LookRotation(Rot);
		_transform.rotation = Quaternion.Lerp(_transform.rotation, NewRot, Time.deltaTime*RetOpILuftFart);
	}
	
	/// <summary>
	/// Clears flip state. If SaltoObj is not aligned with the rider, Model's world rotation is
	/// saved and put back after zeroing SaltoObj, so the flipped look stays on Model.
	/// </summary>
	public virtual void ResetSalto(){
		if (SaltoObj.right != _transform.right)
		{
			Quaternion ModelRot = Model.rotation;
			SaltoObj.localEulerAngles=Vector3.zero;
			Model.rotation=ModelRot;
		}
		SaltoObj.localEulerAngles=Vector3.zero;
		SaltoDir= 0;
		SaltoRotated=0;
		SaltoDouble=false;
		SaltoTimes=0;
	}
	
	/// <summary>
	/// Runs on the first grounded frame. A fall in progress only zeroes rotations and a held trick
	/// button crashes. Otherwise it aligns to the ground and checks in order: an animator state not
	/// allowed on landing after 0.5 s in the air, an unfinished flip, and whether Model's yaw lies
	/// in the forward or fakie window. A hit adjusts speed for slope and yaw and ends the line as
	/// sketchy, perfect or plain; a miss crashes.
	/// </summary>
	public virtual void Land() {//Land on ground
		if (Falling)
		{
			SaltoObj.localEulerAngles=Vector3.zero;
			Model.localEulerAngles=Vector3.zero;
		}
		else if ((PressTrick) || PressingTrick > 0) //Crash when pressing a trick button
		{
			StartCoroutine(Fall (true));
		}
		
		else
		{
			AllignWithGround();
			ReleaseTrickName();
			Sounds.OneSound(1);
			// The allowed states are fly, idle, drop-down and the trick states at indices 16, 17
			// and 37..40; any other state crashes unless the rider has been in the air under 0.5
			// s.
			if (!IsState(FlyState) && !IsState(TrickStates[16]) && !IsState(TrickStates[17]) && !IsState(TrickStates[37]) && !IsState(TrickStates[38]) && !IsState(TrickStates[39]) && !IsState(TrickStates[40]))
			if (!IsState(RegularState) && !IsState(Regular2State) && !IsState(StateDropLeft) && !IsState(StateDropRight))  
			if (InAirSince <= 0 || Time.time-InAirSince >= 0.5f) //Landing in the middle of a trick
			{
				StartCoroutine(Fall (true));
				return; 
			}
			
			Anim.SetBool("Fly",false); //Landing
			Anim.SetInteger("Slide",0);
			
			WallRiding=false;
			WallRideSide=0;
			Anim.SetInteger("WallRide",WallRideSide);
			
			// A flip counts only within 30 degrees of complete: SaltoRotated 30..330, a pending
			// double, or a flip started but under 30 degrees all crash.
			if ((SaltoDouble || (SaltoRotated > 30 && SaltoRotated < 330) || (SaltoDir != 0 && (SaltoRotated > 0 && SaltoRotated < 30))))
			
				StartCoroutine(Fall(true));
			else
			{
				
				ResetSalto();
				
				float M = Model.localEulerAngles.y;
				
				bool Missed = true;
				
				float Pitch=_transform.localEulerAngles.x;
				if (Pitch > 180)
					Pitch -= 360;
				float Roll=_transform.localEulerAngles.z;
				if (Roll > 180)
					Roll -= 360;
				// Roll beyond 25 degrees with pitch above -15 yaws by a fifth of the roll the
				// other way: roll 30 turns -6 degrees.
				if (Roll > 25 || Roll < -25)
					if (Pitch > -15)
						_transform.Rotate(Vector3.up * Roll*-0.2f);//Correct y rotation
				
				// AcceptAngle is saved before the slope bonus below changes it. It is restored after the
				// window checks.
				float SavedAcceptAngle = AcceptAngle;
				// Slope bonus: pitch beyond 10 either way, outside 0.8 s after a vert, widens the
				// window by the pitch clamped to 20..30; any uphill pitch clamps to 20, pitch 28
				// adds 28.
				if (Pitch > 10 || Pitch < -10)
					if (Time.time > LastVertTime + 0.8f)
			{
					float SlopeBonus = Mathf.Clamp(Pitch, 20, 30);
					AcceptAngle += SlopeBonus;
				}
					
				// AirTime is time in the air less 0.5, at least 0.1, doubled: 1.5 s gives 2.
				float AirTime = Time.time - InAirSince;
				AirTime -=0.5f;
				if (AirTime < 0.1f)
					AirTime = 0.1f;
				AirTime *= 2;
				// Downhill landing bonus, at most once per second: clamp(pitch,10,20)*0.1*AirTime,
				// cut to 30 percent right after a vert, capped at 4, then halved above half and
				// again above three quarters of TopSpeed. Pitch 15 with AirTime 2 adds 3.
				if (Pitch > 10 && Time.time > LastLandSpeedAdd + 1)
				{
					float DownSlope = Mathf.Clamp(Pitch, 10, 20);
					float SpeedAdd = DownSlope * 0.1f*AirTime;
					if (Time.time < LastVertTime + 0.8f)
						SpeedAdd*=0.3f;
					if (SpeedAdd > .4f*10)
						SpeedAdd = .4f*10;
					if (Speed > TopSpeed*0.5f)
						SpeedAdd*=0.5f;
					if (Speed > TopSpeed*0.75f)
						SpeedAdd*=0.5f;
					Speed += SpeedAdd;
					LastLandSpeedAdd=Time.time;
				}
				// Uphill landing costs clamp(-pitch,10,40)*0.9*AirTime: pitch -20 with AirTime 2
				// loses 36, leaving at least 1.
				if (Pitch < -10)
				{
					float UpSlope = Mathf.Clamp(-Pitch, 10, 40);
					float SpeedLoss = UpSlope*0.3f*AirTime*1.5f;
					SpeedLoss *= 2;
					Speed -= SpeedLoss;
					if (Speed < 1)
						Speed = 1;
				}
				
				
				// The landing window widens as the rider gets slower. At TopSpeed 18 and Speed 8
				// it grows by 18, then is clamped to 45..89.5. AcceptAngle is put back from
				// SavedAcceptAngle further down, so the widening only lasts for this landing.
				float SlowWidening= (TopSpeed - Speed)*1.8f;
				
				AcceptAngle+= SlowWidening;
				// Above TopSpeed the widening is negative, but the clamp keeps at least 45
				// degrees.
				AcceptAngle = Mathf.Clamp(AcceptAngle, 45, 89.5f);
				
				float YawOff = M;
				if (YawOff < 0)
					YawOff*=-1;
				if (YawOff >= 180)
					YawOff = 360 - YawOff;
				if (YawOff >= 90)
					YawOff = 180 - YawOff;
				// YawOff folds the model yaw into 0..90 degrees away from forward or fakie.
				// Landing 30 degrees off keeps 70 percent of speed; landing square keeps all of
				// it.
				Speed = (Speed/100) * (100 - YawOff);
				// Margin is how far inside the window the yaw fell.
				float Margin = (AcceptAngle - YawOff);
				int PerfLanding=1;
				
				// Forward window: yaw under AcceptAngle or over 360-AcceptAngle. With AcceptAngle
				// 63 and yaw 50, travel turns 50 degrees to follow the model and Margin 13 makes
				// it sketchy. As AcceptAngle is at most 89.5 the forward and fakie windows cannot
				// overlap, and a yaw of 90 or 270 misses both.
				if (M < AcceptAngle || M > 360-AcceptAngle)
				{
					Missed = false;
					Vector3 Eulers = _transform.eulerAngles;
					Eulers.y += M;
					_transform.eulerAngles = Eulers;
					// A slow uphill landing, Speed 6 or less with pitch below -10, turns the rider
					// around to roll back the other way.
					if (Speed <= 6 && Pitch < -10)
					{
						_transform.forward = _transform.forward * -1;
						Model.localEulerAngles = new Vector3(0, 180, 0);
						RunningFakie=true;
						Anim.SetBool("Switch",true);
					}
					else
					{
						Model.localEulerAngles = Vector3.zero;
						RunningFakie=false;
						Anim.SetBool("Switch",false);
					}
					// Margin is how far inside the window the landing was. Less than 20 degrees of
					// margin plays a sketchy animation and ends the line at the sketchy rate.
					if (Margin < 20)
					{
						if (M > 180)
							Anim.Play ("SketchyRight");
						else
							Anim.Play ("SketchyLeft");
						Balance = 0;
						BalanceSpeed = 0.4f;
						EndTrickLine(true, false, 2);
					}
				}
				// Fakie landing window: yaw within AcceptAngle of 180. If neither window matched,
				// Missed stays true and the rider falls.
				if (M < 180+AcceptAngle && M > 180-AcceptAngle)
				{
					Vector3 Eulers = _transform.eulerAngles;
					// In the fakie window travel turns by yaw+180 and Model stays at 180 unless
					// the slow uphill case applies.
					Eulers.y += M+180;
					_transform.eulerAngles = Eulers;
					Missed = false;
					if (Speed <= 6 && Pitch < -10)
					{
						_transform.forward = _transform.forward * -1;
						Model.localEulerAngles = Vector3.zero;
						RunningFakie=false;
						Anim.SetBool("Switch",false);
					}
					else
					{
						Model.localEulerAngles = new Vector3(0, 180, 0);
						RunningFakie=true;
						Anim.SetBool("Switch",true);
					}
					if (Margin < 20)
					{
						if (M > 180)
							Anim.Play ("SketchyFakieLeft");
						else
							Anim.Play ("SketchyFakieRight");
						Balance = 0;
						BalanceSpeed = 0.4f;
						EndTrickLine(true, false, 2);
					}
				}
				// AcceptAngle - Margin equals YawOff. Landing within 10 degrees of straight after
				// more than 90 degrees of spin passes 0, which EndTrickLine treats as a perfect
				// landing.
				if (AcceptAngle - Margin < 10)
					if (FlippedThisJump > 90 || FlippedThisJump < -90)
						PerfLanding=0; //Landed straight after flipping, counts as a perfect landing
				// AcceptAngle is restored before the fall decision, so no landing leaves it
				// changed.
				AcceptAngle = SavedAcceptAngle;
				if (Missed)
					StartCoroutine(Fall (true)); //If too sketchy, fall
				else
				{
					if (FirstPerson)
						SetCamFirstPerson();
					
					// A manual carried into the landing keeps its line open; only without one are
					// balance and the line closed and the challenge checked.
					if (Manual == 0)
					{
						Balance = 0;
						BalanceSpeed = 0.4f;
						EndTrickLine(true, false, PerfLanding);
						JumpFrom=0;
						ChallengeCheck();
					}
					FlippedThisJump=0;
					FlippedTmp=0;
					
				}
			}
		}
	}
	
	/// <summary>
	/// Sends the challenge timers, absolute spin and last line points to MenuToMap's ChallengeTry
	/// coroutine, then zeroes them.
	/// </summary>
	public virtual void ChallengeCheck(){ //Finish challenge tricks!
		float FlippedAbs=FlippedThisJump;
		if (FlippedAbs < 0)
			FlippedAbs *= -1;
		StartCoroutine(MenToMap.GetComponent<MenuToMap>().ChallengeTry(ChallengeManualedFor, ChallengeSlidedFor, FlippedAbs, ChallengeGrabbedFor, LastTrickPoints));
		ChallengeReset();
	}
	
	public virtual void ChallengeReset(){
		ChallengeSlidedFor=0;
		ChallengeManualedFor=0;
		ChallengeGrabbedFor=0;
		FlippedThisJump=0;
	}
	
	/// <summary>
	/// Turns up toward the ground normal hit by a 2 unit ray down from 1 above the rider; position
	/// is untouched.
	/// </summary>
	public virtual void AllignWithGround(){ //Align bike slightly with the ground
		RaycastHit Hit;
		Vector3 Ray1 = _transform.position + Vector3.up;
		
		Ray ray = new Ray(Ray1, Vector3.down);
		if (Physics.Raycast(ray, out Hit, 2, GroundMask))
		_transform.rotation = Quaternion.FromToRotation(_transform.up, Hit.normal) * _transform.rotation;
	}
	
	/// <summary>
	/// Aligns to the surface under a ray along -up from 0.5 up and 0.4 ahead, 2.5 long, then pulls
	/// the rider down when the hit is over 1.2 away: at 1.5 it moves 0.3 along -up. It does not
	/// push up.
	/// </summary>
	public virtual void SuperAllignWithGround(){
		RaycastHit Hit;
		Vector3 Ray1 = _transform.position + transform.up*0.5f;
		Ray1 += _transform.forward * 0.4f;
		Ray ray = new Ray(Ray1, -_transform.up);
		if (Physics.Raycast(ray, out Hit, 2.5f, GroundMask))
		{
			_transform.rotation = Quaternion.FromToRotation(_transform.up, Hit.normal) * _transform.rotation;
			if (Hit.distance > 1.2f)
			{
				float Dist = Hit.distance - 1.2f;
				_transform.position -= _transform.up * Dist;
			}
		}
	}
	
	/// <summary>
	/// PressTrick stays true until the next touch pass in CheckForTricks clears it.
	/// </summary>
	public virtual void SetTrickVar(int val){ //Sets Pressintrick, pressitrick and trick in animator
		
		PressTrick = true;
		PressingTrick = val;
		Anim.SetInteger("Trick", val);
	}
	
	/// <summary>
	/// Closes a line with at least 1 point. Landed lines are scaled by PerfLanding: 2 is sketchy
	/// and keeps 90 percent (1000 becomes 900), 0 over 500 points is perfect and gains 10 percent
	/// (1000 becomes 1100), 1 is plain; then points and line length go to MenuToMap and the label
	/// turns green. A lost line only turns it red. TricksInLine restarts at 0 either way.
	/// </summary>
	public virtual void EndTrickLine(bool landed, bool perfect, int PerfLanding){
		if (TrickPointsThisFly < 1)
			return;
		if (landed)
		{
			if (PerfLanding==2) //Sketchy landing
			{
				TrickPointsThisFly=(int)(TrickPointsThisFly * 0.9f);
				SpawnTrickName("Sketchy");
				PointsLabelUpdate();
			}
			if (TrickPointsThisFly > 500 && PerfLanding==0) //Perfect landing
			{
				TrickPointsThisFly=(int)(TrickPointsThisFly * 1.1f);
				SpawnTrickName("Perfect");
				PointsLabelUpdate();
			}
			LastTrickPoints = TrickPointsThisFly;
			MenToMap.GetComponent<MenuToMap>().AddPoints(TrickPointsThisFly, TricksInLine);
			ReleasePoints(Color.green);
		}
		else
		{
			ReleasePoints(Color.red);
		}
		
		TricksInLine = 0;
	}
	
	/// <summary>
	/// No label appears under 50 points; above 15000 the rider crashes; otherwise the label is
	/// updated or created.
	/// </summary>
	public virtual void PointsLabelUpdate(){ //Update trick pts
		if (TrickPointsThisFly < 50)
			return;
		if (TrickPointsThisFly > 15000) //Unrealistic trick, SO you crash!
		{
			StartCoroutine(Fall(false));
		}
		else if (PointsLabel)
		{
			PointsLabel.GetComponent<GUIText>().text = TrickPointsThisFly.ToString();
		}
		else
		{
			NewPoints();
		}
	}
	
	/// <summary>
	/// GUIText positions are viewport fractions with y up, so the layout's top-down y becomes 1-y.
	/// </summary>
	public virtual void NewPoints(){ //Spawns new trick pts
		Vector2 Pos = new Vector2(GUIPositions[12].x, 1-GUIPositions[12].y);
		PointsLabel = ((GameObject)Instantiate(ptsPrefab, new Vector3(Pos.x, Pos.y, 0), Quaternion.identity)).transform;
		PointsLabel.GetComponent<GUIText>().fontSize = (int)(_ScreenWidth*0.04f);
		PointsLabel.GetComponent<GUIText>().text = TrickPointsThisFly.ToString();
		PointsLabel.GetComponent<GUIText>().color=Color.green;
	}
	
	/// <summary>
	/// Hands the label to GuiTextScript to move away, forgets it and zeroes the points; with no
	/// label nothing happens, points included.
	/// </summary>
	public virtual void ReleasePoints(Color col){
		if (!PointsLabel)
			return;
		PointsLabel.GetComponent<GUIText>().color=col;
		PointsLabel.GetComponent<GuiTextScript>().StartMoving();
		PointsLabel = null;
		TrickPointsThisFly = 0;
		
	}
	
	/// <summary>
	/// Reads trick, special, flip and manual input. On touch everything is rebuilt from this
	/// frame's touches; on PC from held keys. Flips start only in the air, off a rail and not wall
	/// riding: the first press starts one for 250 points, and a press after 315 degrees queues one
	/// double for another 250.
	/// </summary>
	public virtual void CheckForTricks(){ //Assigns airtricks to their rightful numbers depending on what you're currently holding
		if (!OnPC)
		{
			PressTrick = false;	PressingSpecial=false;
			// Special stays on while last frame's trick was a special one (7..12), even if the
			// special button is released.
			if (PressingTrick > 6)
				PressingSpecial=true;
			PressingTrick = 0;
			int TheTrick = 0;
			
			PressingFlipForw=false; PressingFlipBack=false;
			
			for (int i = 0; i < Input.touchCount; i++) //Looks for all touches
			{
				Vector2 pos = Input.GetTouch(i).position;
				pos.y = Screen.height-pos.y; //Flip coordinates
				if (!PressingSpecial)
					if (new Rect(_ScreenWidth* GUIPositions[1].x,_ScreenHeight*GUIPositions[1].y, _ScreenWidth* GUISizes[1].x, _ScreenWidth*GUISizes[1].y).Contains(pos))
					PressingSpecial=true;
				
				if (!Grounded && !Sliding)
				{
					if (!WallRiding)
					{
						if (new Rect(_ScreenWidth* GUIPositions[2].x,_ScreenHeight*GUIPositions[2].y, _ScreenWidth* GUISizes[2].x, _ScreenWidth*GUISizes[2].y).Contains(pos))
						{
							PressingFlipForw=true;
						}
						if (new Rect(_ScreenWidth* GUIPositions[3].x,_ScreenHeight*GUIPositions[3].y, _ScreenWidth* GUISizes[3].x, _ScreenWidth*GUISizes[3].y).Contains(pos))
						{
							PressingFlipBack=true;
						}
					}
					if (PressingFlipForw || PressingFlipBack)
						if (SaltoDir == 0)
					{
						if (PressingFlipBack)
							SaltoDir = -1;
						else
							SaltoDir = 1;
						SaltoObj.rotation = _transform.rotation;
						SaltoRotated=0;
						SaltoTimes++;
						ShowTrickName("Salto");
						TrickPointsThisFly+=250;
						PointsLabelUpdate();
					}
					else if (SaltoRotated > 315 && !SaltoDouble)
					{
						SaltoTimes++;
						SaltoDouble = true;
						ShowTrickName("Salto");
						TrickPointsThisFly+=250;
						PointsLabelUpdate();
					}
				}
				
				if (TheTrick == 0)
					if (new Rect(_ScreenWidth* GUIPositions[0].x,_ScreenHeight* GUIPositions[0].y,_ScreenWidth* GUISizes[0].x,_ScreenWidth* GUISizes[0].y).Contains(pos))
				{
					// Circle centre; the y size uses width like the rectangle. Touches within 7.5
					// percent of width from it pick no trick.
					Vector2 Centre = new Vector2(_ScreenWidth* GUIPositions[0].x+_ScreenWidth* GUISizes[0].x*0.5f, _ScreenHeight* GUIPositions[0].y+_ScreenWidth* GUISizes[0].y*0.5f);
					
					float FromCentre = Vector2.Distance(pos, Centre);
					if (FromCentre > _ScreenWidth*0.075f)
					{
						Vector2 Offset = pos-Centre;
						// Vector2.Angle is unsigned, so x picks the side and the angle from
						// straight up picks the third: top 3 or 4, middle 2 or 5, bottom 1 or 6. A
						// touch straight right of centre (90) gives 5; special adds 6.
						float SectorAngle = Vector2.Angle(Vector2.up, Offset);
						if (pos.x < Centre.x) //Left
						{
							if (SectorAngle < 60)
								TheTrick = 3;
							else if (SectorAngle < 120)
								TheTrick = 2;
							else
								TheTrick = 1;
						}
						else //Right
						{
							if (SectorAngle < 60)
								TheTrick = 4;
							else if (SectorAngle < 120)
								TheTrick = 5;
							else
								TheTrick = 6;
						}
					}
				}
				if (new Rect(_ScreenWidth* GUIPositions[9].x,_ScreenHeight* GUIPositions[9].y,_ScreenWidth* GUISizes[9].x,_ScreenWidth* GUISizes[9].y).Contains(pos))
				{
					// y grows downward after the flip, so the lower half starts Manual 1 and the
					// upper half Manual 2.
					if (pos.y > _ScreenHeight * GUIPositions[9].y + _ScreenWidth*GUISizes[9].y*0.5f)
					{
						// break leaves the touch loop, so later touches are not read this frame.
						if (Falling || Sliding || Manual != 0 || StopManual)
							break;
						Manual=1;
						Anim.SetInteger("Manual",1);
						if (FirstPerson)
							SetCamFirstPerson();
					}
					else
					{
						if (Falling || Sliding || Manual != 0 || StopManual)
							break;
						Manual=2;
						Anim.SetInteger("Manual",2);
						if (FirstPerson)
							SetCamFirstPerson();
					}
				}
			}
			if (TheTrick != 0)
			{
				if (PressingSpecial)
				{
					TheTrick+=6;
				}
				SetTrickVar (TheTrick); //To animator
			}
			
			
			// With no trick sector touched the Animator trick is cleared.
			if (!PressTrick) //Set trick to nothing if no buttons are being pressed
				Anim.SetInteger("Trick", 0);
		}
		else
		{
			// R and T start Manual 1 and 2 under the same guards as the touch button.
			if (Input.GetKey (KeyCode.R))
			{
				if (Falling || Sliding || Manual != 0 || StopManual)
				{} else { //to make it so you cant manual if manualing
				Manual=1;
				
				Anim.SetInteger("Manual",1);
				
				if (FirstPerson)
						SetCamFirstPerson();
				}
			}
			if (Input.GetKey (KeyCode.T))
			{
				if (Falling || Sliding || Manual != 0 || StopManual)
				{} else {
				Manual=2;
				
				Anim.SetInteger("Manual",2);
				
				if (FirstPerson)
						SetCamFirstPerson();
				}
			}
			
			// Keys 1..9, 0, O and P set tricks 1..12 while held and clear on release; when several
			// are held, the last one checked this frame wins.
			if (Input.GetKey (KeyCode.Alpha1))
			{
				Anim.SetInteger("Trick", 1);
				PressingTrick=1;
				
			}
			if (PressingTrick == 1 && !Input.GetKey (KeyCode.Alpha1))
			{
				Anim.SetInteger("Trick", 0);
				PressingTrick=0;
			}
			
			if (Input.GetKey (KeyCode.Alpha2))
			{
				Anim.SetInteger("Trick", 2);
				PressingTrick=2;
			}
			if (Input.GetKeyUp (KeyCode.Alpha2))
			{
				Anim.SetInteger("Trick", 0);
				PressingTrick=0;
			}
			if (Input.GetKey (KeyCode.Alpha3))
			{
				Anim.SetInteger("Trick", 3);
				PressingTrick=3;
			}
			if (Input.GetKeyUp (KeyCode.Alpha3))
			{
				Anim.SetInteger("Trick", 0);
				PressingTrick=0;
			}
			if (Input.GetKey (KeyCode.Alpha4))
			{
				Anim.SetInteger("Trick", 4);
				PressingTrick=4;
			}
			if (Input.GetKeyUp (KeyCode.Alpha4))
			{
				Anim.SetInteger("Trick", 0);
				PressingTrick=0;
			}
			if (Input.GetKey (KeyCode.Alpha5))
			{
				Anim.SetInteger("Trick", 5);
				PressingTrick=5;
			}
			if (Input.GetKeyUp (KeyCode.Alpha5))
			{
				Anim.SetInteger("Trick", 0);
				PressingTrick=0;
			}
			if (Input.GetKey (KeyCode.Alpha6))
			{
				Anim.SetInteger("Trick", 6);
				PressingTrick=6;
			}
			if (Input.GetKeyUp (KeyCode.Alpha6))
			{
				Anim.SetInteger("Trick", 0);
				PressingTrick=0;
			}
			if (Input.GetKey (KeyCode.Alpha7))
			{
							Anim.SetInteger("Trick", 7);
							PressingTrick=7;
			}
			if (Input.GetKeyUp (KeyCode.Alpha7))
			{
							Anim.SetInteger("Trick", 0);
							PressingTrick=0;
			}
			if (Input.GetKey (KeyCode.Alpha8))
			{
							Anim.SetInteger("Trick", 8);
							PressingTrick=8;
			}
			if (Input.GetKeyUp (KeyCode.Alpha8))
			{
							Anim.SetInteger("Trick", 0);
							PressingTrick=0;
			}
			
			// Special is derived here, before keys 9, 0, O and P are read, so those affect it on
			// the next frame.
			if (PressingTrick > 6)
				PressingSpecial = true;
			else
				PressingSpecial = false;
			
			if (Input.GetKey (KeyCode.Alpha9))
			{
							Anim.SetInteger("Trick", 9);
							PressingTrick=9;
			}
			if (Input.GetKeyUp (KeyCode.Alpha9))
			{
							Anim.SetInteger("Trick", 0);
							PressingTrick=0;
			}
			if (Input.GetKey (KeyCode.Alpha0))
			{
							Anim.SetInteger("Trick", 10);
							PressingTrick=10;
			}
			if (Input.GetKeyUp (KeyCode.Alpha0))
			{
							Anim.SetInteger("Trick", 0);
							PressingTrick=0;
			}
			if (Input.GetKey (KeyCode.O))
			{
							Anim.SetInteger("Trick", 11);
							PressingTrick=11;
			}
			if (Input.GetKeyUp (KeyCode.O))
			{
							Anim.SetInteger("Trick", 0);
							PressingTrick=0;
			}
			if (Input.GetKey (KeyCode.P))
			{
							Anim.SetInteger("Trick", 12);
							PressingTrick=12;
			}
			if (Input.GetKeyUp (KeyCode.P))
			{
							Anim.SetInteger("Trick", 0);
							PressingTrick=0;
			}
			
			
			
			PressingFlipBack=false;PressingFlipForw=false;
			
			// H starts a back flip and Y a forward flip; wall riding skips flips.
			if (!Grounded && !Sliding)
			{
				if (WallRiding)
					return;
				
				if (Input.GetKey (KeyCode.H) || Input.GetKey (KeyCode.Y))
				{
					if (Input.GetKey (KeyCode.H))
						PressingFlipBack = true;
					else
						PressingFlipForw = true;
					
					if (SaltoDir == 0)
					{
						if (Input.GetKey (KeyCode.H))
							SaltoDir = -1;
						else
							SaltoDir = 1;
						SaltoRotated=0;
						SaltoTimes++;
						ShowTrickName("Salto");
						TrickPointsThisFly+=250;
						PointsLabelUpdate();
					}
					else if (SaltoRotated > 315 && !SaltoDouble)
					{
						SaltoTimes++;
						
						SaltoDouble = true;
						ShowTrickName("Salto");
						TrickPointsThisFly+=250;
						PointsLabelUpdate();
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Records a trick in the five-slot ring and checks for variety. The bonus is paid only when
	/// every slot holds a trick and no two match, and only in GameMode 0: 200 points and a cleared
	/// ring, so the next bonus needs five new distinct tricks.
	/// </summary>
	public virtual void NewLastDoneTrick(int trick){
		LastDoneTricks[DoneTricksCount] = trick;
		
		bool NotDone = true;
		for (int i=0; i < LastDoneTricks.Length; i++)
		{
			if (LastDoneTricks[i] == 0)
			{
				NotDone=false;
				break;
			}
			if (i == LastDoneTricks.Length-1)
			{
				break;
			}
			for (int x = i+1; x < LastDoneTricks.Length; x++)
			{
				if (LastDoneTricks[i] == LastDoneTricks[x])
				{
					
					NotDone=false;
					break;
				}
			}
			
		}
		
		DoneTricksCount++;
		if (DoneTricksCount >= LastDoneTricks.Length)
			DoneTricksCount=0;
		if (NotDone)
		{
			if (MenToMap.GetComponent<MenuToMap>().GameMode == 0)
			{
				ResetVariety();
				SpawnTrickName("Variety");
				TrickPointsThisFly+=200;
			}
		}
	}
	
	/// <summary>
	/// Casts 0.85 along -up from 0.4 ahead, then from 0.25 behind. A hit tilts the rider toward the
	/// ground normal at 30 degrees per second and raises it in world y so the hit distance is at
	/// least 0.679: at 0.6 it rises 0.079.
	/// </summary>
	public virtual bool IsGrounded(){ //Checks if grounded. Returns true if so.
		Vector3 centerRay = _transform.position;
		centerRay += _transform.forward*0.4f;
		RaycastHit Hit;
		if (Physics.Raycast(centerRay, -_transform.up, out Hit, 0.85f, GroundMask))
		{
			Quaternion GroundRot = Quaternion.FromToRotation(_transform.up, Hit.normal) * _transform.rotation;
			_transform.rotation = Quaternion.RotateTowards(_transform.rotation, GroundRot, Time.deltaTime*30);
			if (Hit.distance < 0.679f)
			{
				Vector3 Pos = _transform.position;
				Pos.y += 0.679f-Hit.distance;
				_transform.position = Pos;
			}
			return true;
		}
		else
		{
			centerRay = _transform.position;
			centerRay += _transform.forward*-0.25f;
			if (Physics.Raycast(centerRay, -_transform.up, out Hit, 0.85f, GroundMask))
			{
				Quaternion GroundRot = Quaternion.FromToRotation(_transform.up, Hit.normal) * _transform.rotation;
				_transform.rotation = Quaternion.RotateTowards(_transform.rotation, GroundRot, Time.deltaTime*30);
				if (Hit.distance < 0.679f)
				{
					Vector3 Pos = _transform.position;
					Pos.y += 0.679f-Hit.distance;
					_transform.position = Pos;
				}
				return true;
			}
			
			return false;
		}
	}
	
	/// <summary>
	/// Casts 1.5 forward from SlopeObj, alternating 0.2 left and right each call through
	/// SlopeOffset, which IsSlope shares, so consecutive calls from either method probe opposite
	/// sides.
	/// </summary>
	public virtual bool IsSlopeVert(){ //True if no slope ahead
		RaycastHit Hit;
		Vector3 Start = SlopeObj.position + SlopeObj.right * SlopeOffset;
		
		if (SlopeOffset == 0.2f)
			SlopeOffset = -0.2f;
		else
			SlopeOffset = 0.2f;
		return !Physics.Raycast(Start, _transform.forward, out Hit, 1.5f, GroundMask); //A hit is a slope ahead
	}
	
	/// <summary>
	/// Tests the way ahead with a ray 1.5 forward from 0.2 below SlopeObj. No hit, a light layer-17
	/// body (mass under 10, pushed and capped at speed 13), or a surface whose normal y is within
	/// 0.8 of the rider's up y is rideable. A steeper hit turns the rider along it and returns true
	/// when glancing, maybe starting a wall ride, or turns the rider around and returns false when
	/// head-on.
	/// </summary>
	public virtual bool IsSlope(){ //True if the way ahead can be ridden
		
		RaycastHit Hit;
		Vector3 Start = SlopeObj.position + SlopeObj.right * SlopeOffset;
		Start += _transform.up * -0.2f;
		
		if (SlopeOffset == 0.2f)
				SlopeOffset = -0.2f;
		else
			SlopeOffset = 0.2f;
		
		if (Physics.Raycast(Start, _transform.forward, out Hit, 1.5f, GroundMask))
		{
			Rigidbody Rig = null;
			if (Hit.transform.gameObject.layer == 17) //Climb
			{
				Rig = Hit.transform.GetComponent<Rigidbody>();
				if (Rig.mass < 10)
				{
					Rig.AddForceAtPosition(transform.forward * Rig.mass * 4*Speed, Hit.point);
					if (Rig.velocity.magnitude > 13)
						Rig.velocity = Rig.velocity.normalized * 13;
					return true;
				}
			}
			
			// A 30 degree ramp met while level gives 1-0.866 = 0.134, rideable; a vertical wall
			// gives 1.
			float UpDiff = (_transform.up - Hit.normal).y;
			if (UpDiff < 0)
				UpDiff *= -1;
			
			if (UpDiff < 0.8f)
			{
				return true;
			}
			
			Vector3 fwd = Hit.normal;
			fwd.y = 0;
			fwd = fwd.normalized;
			
			// Facing a flat floor while on its side, the rider's rotation is zeroed and the way
			// counts as blocked.
			if (Hit.normal.y > 0.9f && _transform.up.y < 0.1f)
			{
				_transform.eulerAngles = Vector3.zero;
				return false;
			}
			
			// Angle between the flattened wall normal and forward: 180 is straight into the wall,
			// under 145 a glancing hit.
			float WallAngle = Vector3.Angle(fwd, _transform.forward);
			if (WallAngle < 145)
			{
				if (Rig)
				if (Rig.mass < 20)
					Rig.AddForceAtPosition(transform.forward * Rig.mass * 22*Speed, Hit.point);
				else
					Rig.AddForceAtPosition(transform.forward * Rig.mass * 12*Speed, Hit.point);
				
				// WallAngle - 90 is the turn needed to run parallel. The cross product gives its
				// side.
				WallAngle -= 90;
				Vector3 Cross2 = Vector3.Cross(fwd, _transform.forward);
				if (Cross2.y < 0)
					WallAngle = -WallAngle;
				
				_transform.Rotate(Vector3.up * -WallAngle);
				// Glancing costs 20 percent of speed.
				Speed *= (1-0.2f);
				// A wall ride starts in the air with no trick, no fall, no flip in its middle and
				// a turn over 15 degrees; it gives back 25 percent speed and lifts with 150*mass.
				// WallRideSide follows the turn sign, and a fakie model uses WallRide plus or
				// minus 2.
				if (!Grounded && !Falling && !WallRiding && Anim.GetInteger("Trick") == 0)
					if (WallAngle > 15 || WallAngle < -15)
					if (SaltoRotated == 0 || SaltoRotated > 330)
				{
					
					WallRiding=true;
					WallRideSide=1;
					if (WallAngle < 0)
						WallRideSide=-1;
					Speed *= (1+0.25f);
					_rigidbody.AddForce(Vector3.up*_rigidbody.mass*150);
					Vector3 Pos = _transform.position;
					Pos+=_transform.forward*0.4f;
					RaycastHit FirstHit;
					if (Physics.Raycast(Pos, _transform.right *WallRideSide, out FirstHit, 1.2f, GroundMask))
					{
						if (FirstHit.distance > 0.65f)
						{
							_transform.Translate(Vector3.right * WallRideSide * -(0.65f-FirstHit.distance));
						}
					}
					if ((Model.localEulerAngles.y > 90 && Model.localEulerAngles.y < 270) || (Model.localEulerAngles.y < -90 && Model.localEulerAngles.y > -270))
								{
						 Model.localEulerAngles = new Vector3(0, 180, 0);
								RunningFakie=true;
								Anim.SetBool("Switch",true);
						
						if (WallRideSide == 1)
							Anim.SetInteger("WallRide",2);
						else
							Anim.SetInteger("WallRide",-2);
						
								
							}
					else
					{
						
								Model.localEulerAngles = Vector3.zero;
								RunningFakie=false;
								Anim.SetBool("Switch",false);
						Anim.SetInteger("WallRide",WallRideSide);
							}
					if (FirstPerson)
						SetCamFirstPerson();
				}
				return true;
			}
			else
			{
				if (Rig)
				if (Rig.mass < 20)
				{
					if (Speed > 11)
					{
						Rig.AddForceAtPosition(transform.forward * Rig.mass * 2.5f*Speed, Hit.point);
						if (Rig.velocity.magnitude > 13)
							Rig.velocity = Rig.velocity.normalized * 8;
						return true;
					}
					else
						Rig.AddForceAtPosition(transform.forward * Rig.mass * 8*Speed, Hit.point);
				}
				else
					Rig.AddForceAtPosition(transform.forward * Rig.mass * 2*Speed, Hit.point);
				// Head-on: the rider faces Model's forward. Model forward within 90 degrees of the
				// wall normal makes the rider turn 180 with Model at 0; otherwise Model goes to
				// 180.
				WallAngle = Vector3.Angle(fwd, Model.forward);
				if (WallAngle < 90)
				{
					_transform.forward = Model.forward;
					_transform.Rotate(Vector3.up * 180);
						RunningFakie=true;
						Model.localEulerAngles = Vector3.zero;
				}
				else
				{
					_transform.forward = Model.forward;
								RunningFakie=false;
				Model.localEulerAngles = new Vector3(0, 180, 0);
				}
				return false;
			}
		}
		return true; //No slope.
	}
	
	/// <summary>
	/// Compares the full-path hash of base layer 0's current state.
	/// </summary>
	public virtual bool IsState(int state){ //True if current animation and args state is the same
		return Anim.GetCurrentAnimatorStateInfo(0).fullPathHash == state;
	}
	
	/// <summary>
	/// True when the base layer's current state has the tag Trick; the hash is computed on each
	/// call.
	/// </summary>
	public virtual bool DoingTrick(){ //True if curr state is tagged trick
		return Anim.GetCurrentAnimatorStateInfo(0).tagHash == Animator.StringToHash("Trick");
	}
	
	/// <summary>
	/// Drops from a coping into the ramp. The animation side depends on whether the rider faces
	/// along the coping's right and on Model yaw, and a fakie model is reset to 0. The rider takes
	/// the coping's rotation pitched 80 degrees, moves 1.5 up and 0.5 forward, leaves the rail, and
	/// physics resumes after SuperAllignWithGround; corner copings add 0.35 up.
	/// </summary>
	public virtual void DropDown(){ //Drop down from coping
		if (!Sliding)
			return;
		CurrentTrick = 0;
		LockForMove=0;
		if (_transform.forward == Sliding.right)
			if (Model.localEulerAngles == Vector3.zero)
				Anim.Play ("DropDownLeft");
			else
		{
			Model.localEulerAngles = Vector3.zero;
			Anim.Play ("DropDownRight");
		}
		else
			if (Model.localEulerAngles == Vector3.zero)
			Anim.Play ("DropDownRight");
		else
		{
			Model.localEulerAngles = Vector3.zero;
			Anim.Play ("DropDownLeft");
		}
		
		_transform.rotation = Sliding.rotation;
		_transform.Rotate(Vector3.right * 80);
		_transform.position += _transform.up*1.5f;
		_transform.position += _transform.forward * 0.5f;
		
		CopingScript CopeScript = Sliding.GetComponent<CopingScript>();
		
		BalanceMeter.gameObject.SetActive(false);
		
		StopSlide(Sliding);
		_rigidbody.isKinematic=false;
		SuperAllignWithGround();
		if (CopeScript)
		if (CopeScript.AmICorner)
			_transform.position+=_transform.up*0.35f;
	}
	
	/// <summary>
	/// dir is the balance end, -1 or 1. On a coping, losing balance toward the side that matches
	/// the coping's forward drops in instead; otherwise the rider leaves the rail, moves 1 unit
	/// along right*dir and crashes. LockForMove is cleared first so StopSlide can detach.
	/// </summary>
	public virtual void FallOffSlide(int dir){ //Fall and stop slide bc balance is zero or maximum.
		LockForMove=0;
		if (Sliding)
			if (Sliding.gameObject.layer == 12)
			if (_transform.right*dir == Sliding.forward)
			{ //Drop down instead
				
			DropDown();
			return;
		}
		BalanceMeter.gameObject.SetActive(false);
		StopSlide(Sliding);
		_transform.position += _transform.right*dir;
		StartCoroutine(Fall (true));
		
	}
	
	/// <summary>
	/// Attaches the rider to a rail. It refuses within 0.4 s of jumping off one, during vert flight
	/// or a fall, when grounded with rightonly, when crossing at 65..115 degrees, and when chaining
	/// to a rail angled 30..170 from the current one; a mid-flip or a held trick crashes. It then
	/// sets the rail state, picks a Slide animation value from Model's yaw relative to the rail and
	/// the manual type, and locks a target beside the rail for MoveTowards.
	/// </summary>
	public virtual void Slide(Transform trans, float railwidth, bool rightonly){
		if (JumpFrom == 1 && Time.time - JumpTime < 0.4f) //If jumped from, wait before attaching to a slide
			return;
		if (VertPoint != Vector3.zero) //If already moving over to hit spot, return
			return;
		if (Falling) //If falling return
			return;

		if (rightonly && Grounded)
			return;
		
		if (LockForMove > 0) //If currently moving
			LockForMove=0;
		if (SaltoDouble || (SaltoRotated > 30 && SaltoRotated < 330)) //If it's mid flip, fall
		{
			StartCoroutine(Fall(true)); //made sliding salto a crash
			return;
		}
		ResetSalto();
		
		float DirFloat = (_transform.eulerAngles.y - trans.eulerAngles.y);
		if (DirFloat > 180)
			DirFloat -= 360;
		if (DirFloat < -180)
			DirFloat += 360;
		if ((DirFloat > 65 && DirFloat < 115) || (DirFloat > -115 && DirFloat < -65)) //If wrong way to rail
			return;
		bool IsSliding = false;
		Transform PrevSliding = null;
		if (Sliding != null)
		{
			IsSliding = true;
			PrevSliding = Sliding;
			Vector3 PrevForward = PrevSliding.forward;
			PrevForward.y = trans.forward.y;
			float angle = Vector3.Angle(PrevForward, trans.forward);
			if (angle > 30 && angle < 170)
			{
				print ("angled = "+angle);
				return;
			}
		}
		if (!IsSliding && !IsState (FlyState))
		{
			Anim.SetBool ("Fly",true);
			Anim.Play ("Fly");
		}
		
		if (DoingTrick() || Anim.GetInteger ("Trick") != 0)
		{
			FallOffSlide(1);
			return;
		}
		if (!IsSliding)
		{
			ReleaseTrickName();
			FlippedThisJump=0;
			SlideTime = Time.time;
		}
		Sounds.SlideLoop(true);
		BalanceMeter.gameObject.SetActive(true);
		BalanceMeter.localPosition = BalanceMeterPos[0];
		BalanceMeter.localEulerAngles = BalanceMeterEul[0];
		Grounded = false;
		GroundLastFrame = false;
		Sliding = trans;
		_rigidbody.isKinematic=true;
		float zValue = trans.GetComponent<BoxCollider>().size.z;
		float xValue = trans.GetComponent<BoxCollider>().size.x;
		if (xValue > zValue)
			zValue = xValue;
		// SlidePos is half the longer collider size along the rail's forward from its pivot, and
		// Update releases the rail past that half size plus 1.5: size 6 gives SlidePos 3 ahead and
		// a limit of 4.5.
		SlideDist = zValue * 0.5f;
		SlidePos = trans.position+trans.forward*SlideDist;
		SlideDist += 1.5f;
		// ModelYaw is read before the rider is turned along the rail, and ModRot saves Model's
		// rotation without flip so it can be put back afterwards.
		float ModelYaw = Model.eulerAngles.y - trans.eulerAngles.y;
		Quaternion ModRot = GetModelRot();
		
		// AlongRail is how far along the rail the target goes: the rider's distance to the rail
		// pivot less 0.2.
		float AlongRail = Vector3.Distance(_transform.position, trans.position);
		AlongRail-=0.2f;
		int RailDir = 1;
		// Riding against the rail's forward sets RailDir -1 and faces the rider the other way.
		if (DirFloat > 90 || DirFloat < -90)
		{
			RailDir = -1;
			_transform.rotation = trans.rotation;
			_transform.Rotate(Vector3.up * 180);
		}
		else
			_transform.rotation = trans.rotation;
		if (!IsSliding)
		Model.rotation = ModRot;
		
		// Side is which side of the rail the rider is on, from AngleDir against a point 10 back;
		// rightonly forces 1, and chaining to a rail of the same root keeps the previous side.
		Vector3 DirV3 = trans.position+_transform.forward*-10;
		Vector3 DirVec3 = _transform.position - DirV3;
		float Side = AngleDir(trans.forward, DirVec3, Vector3.up);
		if (Side == 0)
			Side = 1;
		if (rightonly)
			Side = 1;
		if (IsSliding && PrevSliding.root == trans.root)
			Side = SlideSide;
		SlideSide = (int)Side;
		int FromTrick = 0;
		
		// ModelYaw is the model yaw relative to the rail, in 0..360, with 180 taken off when
		// riding the rail backwards. Around 0 is forward, around 180 is switch, and 30..150 and
		// 210..330 are sideways.
		if (ModelYaw < 0)
			ModelYaw +=360;
		if (RailDir == -1)
			ModelYaw -= 180;
		if (ModelYaw < 0)
			ModelYaw +=360;
		int ToTrick = 0;
		
		// Near forward: 1, or 5 and 6 from a manual.
		if (ModelYaw > 330 || ModelYaw < 30)
		{
			FromTrick = 1;
			
			if (Manual == 1)
				FromTrick = 5;
			if (Manual == 2)
				FromTrick = 6;
		}
		// Near switch: 2, or 11 and 12 from a manual, ridden fakie.
		if (ModelYaw > 150 && ModelYaw < 210)
		{
			FromTrick = 2;
			if (Manual == 1)
				FromTrick = 11;
			if (Manual == 2)
				FromTrick = 12;
			ToTrick = 1;
		}
		// Sideways, 30..150: 3 by default. With Manual 1 or rightonly it is 10 below 90 and 9
		// above, with Manual 2 8 and 7; ToTrick 1 adds 6 and rides switch. Manual 1 at ModelYaw
		// 60, RailDir 1, Side 1 gives 16.
		if (ModelYaw > 30 && ModelYaw < 150)
		{
			FromTrick = 3;
			ToTrick = 2;
			
			if (FirstPerson)
						if (Manual == 0)
						if (!rightonly)
							Model.localEulerAngles = new Vector3(0, 90, 0);
			
			if (Manual == 1 || rightonly)
			{
				if (ModelYaw < 90) //Between 30 and 90. One Hand
				{
					FromTrick = 10;
					if (RailDir == -1)
						ToTrick = 0;
					else
						ToTrick = 1;
					if (Side == -1)
						ToTrick = 0;
				}
				else //Between 90 and 150. One hand
				{
					FromTrick = 9;
					if (RailDir == -1 && Side == 1)
						ToTrick = 1;
					else
						ToTrick = 0;
				}
				if (ToTrick == 1)
					FromTrick+=6;
			}
			if (Manual == 2)
			{
				if (ModelYaw < 90) //Between 30 and 90. One Hand
				{
					FromTrick = 8;
					if (RailDir == -1 && Side == 1)
						ToTrick = 0;
					else
						ToTrick = 1;
					if (Side == -1)
						ToTrick = 0;
				}
				else //Between 90 and 150. One hand
				{
					FromTrick = 7;
					if (RailDir == -1 && Side == 1)
						ToTrick = 1;
					else
						ToTrick = 0;
				}
				if (ToTrick == 1)
					FromTrick+=6;
			}
		}
		// The 210..330 range mirrors 30..150, with base value 4 and the model at 270 in first
		// person.
		if (ModelYaw > 210 && ModelYaw < 330)
		{
			FromTrick = 4;
			ToTrick = 2;
			
			if (FirstPerson)
						if (Manual == 0)
						if (!rightonly)
							Model.localEulerAngles = new Vector3(0, 270, 0);
			
			if (Manual == 1 || rightonly)
			{
				if (ModelYaw < 270) //Between 210 and 270. One Hand
				{
					FromTrick = 10;
					if (RailDir == -1 && Side == 1)
						ToTrick = 0;
					else
						ToTrick = 1;
					if (Side == -1)
						ToTrick = 0;
				}
				else //Between 270 and 330. One hand
				{
					FromTrick = 9;
					if (RailDir == -1 && Side == 1)
						ToTrick = 1;
					else
						ToTrick = 0;
				}
				if (ToTrick == 1)
					FromTrick+=6;
			}
			if (Manual == 2)
			{
				if (ModelYaw < 270) //Between 210 and 270. One Hand
				{
					FromTrick = 8;
					if (RailDir == -1 && Side == 1)
						ToTrick = 0;
					else
						ToTrick = 1;
					if (Side == -1)
						ToTrick = 0;
				}
				else //Between 270 and 330. One hand
				{
					FromTrick = 7;
					if (RailDir == -1 && Side == 1)
						ToTrick = 1;
					else
						ToTrick = 0;
				}
				if (ToTrick == 1)
					FromTrick+=6;
			}
		}
		if (ToTrick == 1) //Switch - Getting on rail while scooting hard
		{
			RunningFakie=true;
			Anim.SetBool("Switch",true);
		}
		else
		{
			RunningFakie=false;
			Anim.SetBool("Switch",false);
		}
		// When chaining, the current Slide value is kept and ToTrick 3 leaves LockWantedRot
		// unchanged.
		if (IsSliding)
		{
			FromTrick = Anim.GetInteger ("Slide");
			ToTrick = 3;
		}
		
		// ToTrick 0 targets yaw 0, or 360 from above 180 so MoveTowards turns up toward it; 1
		// targets 180; 2 keeps the current yaw.
		if (ToTrick != 3)
		{
			if (ToTrick == 0)
			{
				LockWantedRot=0;
				if (Model.localEulerAngles.y > 180)
					LockWantedRot=360;
			}
			if (ToTrick == 1)
				LockWantedRot=180;
			if (ToTrick == 2)
				LockWantedRot=(int)Model.localEulerAngles.y;
		}
		Anim.SetInteger("Slide",FromTrick);
		
		// Target: AlongRail along the rail, 0.4 up, and railwidth to the side, but only 0.02 for
		// the sideways values 3 and 4.
		Vector3 AddZ = trans.position+trans.forward*AlongRail;
		AddZ.y += 0.4f;
		if (FromTrick == 3 || FromTrick == 4)
			AddZ += trans.right*0.02f*Side;
		else
			AddZ += trans.right * railwidth*Side;
		LockWantedPos = AddZ;
		LockForMove=1;
		// On first contact speed keeps CurveRadius percent, from |DirFloat| with 180 mapped to 0:
		// 0 keeps 100, 5 keeps 95, 40 keeps 60+10 = 70, 170 keeps 30+10 = 40. It is then made
		// positive and clamped to 1..TopSpeed.
		if (!IsSliding)
		{
			float RadiusModifier = DirFloat;
			if (RadiusModifier < 0)
				RadiusModifier*=-1;
			if (RadiusModifier >= 180)
				RadiusModifier-=180;
			float CurveRadius = 100-RadiusModifier;
			if (CurveRadius < 90)
				CurveRadius+=10;
			Speed = Speed/100*CurveRadius;
			
			if (Speed < 0) //Speed inverted when thrown off from slide. If this isnt checked, player will go in reverse
				Speed*=-1;
			Speed = Mathf.Clamp(Speed, 1, TopSpeed);
		}
		if (FirstPerson)
			SetCamFirstPerson();
	}
	
	/// <summary>
	/// Leaves the rail with no guards, unlike StopSlide.
	/// </summary>
	public virtual void ForceStopSlide(){ //Force player off slide to airwards.
		Manual = 0;
		Anim.SetInteger("Manual",0);
		ReleaseTrickName();
		Sounds.SlideLoop(false);
		BalanceMeter.gameObject.SetActive(false);
		Anim.SetInteger("Slide", 0);
		Sliding = null;
		_rigidbody.isKinematic = false;
		LockForMove=0;
	}
	
	/// <summary>
	/// Skipped while a lock runs or in a grounded manual. It ends any manual, and rail state is
	/// cleared only when trans is the rail being ridden.
	/// </summary>
	public virtual void StopSlide(Transform trans){ //called when you manage to leave a slide without crashing
		if (LockForMove > 0)
			return;
		
		if (Manual != 0)
			if (Grounded)
			return;
		
		
		Manual = 0;
		Anim.SetInteger("Manual",0);
		if (!Sliding)
			return;
		if (trans == Sliding)
		{	
			ReleaseTrickName();
			Sounds.SlideLoop(false);
			BalanceMeter.gameObject.SetActive(false);
			Anim.SetInteger("Slide", 0);
			Sliding = null;
			_rigidbody.isKinematic = false;
			
		}
		if (FirstPerson)
						SetCamFirstPerson();
	}
	
	public virtual void ResetVariety(){
		DoneTricksCount=0;
		for (int i=0; i < LastDoneTricks.Length; i++)
			LastDoneTricks[i] = 0;
	}
	
	/// <summary>
	/// Scores the Animator's current state each frame. Fly and idle states clear the current trick
	/// and doubles. Otherwise the first TrickStates entry matching the state is used: entering it
	/// adds its points once, starts the meter for manual states, extends doubles and records it for
	/// variety; staying in a grab state adds points per second.
	/// </summary>
	public virtual void PointsForTrick(){
		if (IsState (FlyState) || IsState (RegularState) || IsState (Regular2State))
		{
			Doubler = 0;
			CurrentTrick = 0;
			CurrentTrickHeld = 0;
		}
		else
		{
			for (int i = 0; i < TrickStates.Length; i++)
			{
				if (IsState (TrickStates[i]))
				{
					if (CurrentTrick != i+1)
					{
						switch(i)
						{
							// Indices 16, 17, 29 and 30 are manual states: they start Manual 1 or
							// 2 if none runs and show the meter in its manual pose.
							case 16:
							case 17:
							case 29:
							case 30:
								if (Manual == 0)
								{
									if (i == 16 || i == 29)
										Manual=1;
									if (i == 17 || i == 30)
										Manual=2;
									Anim.SetInteger("Manual",Manual);
									JumpFrom = 2;
								}
								
								BalanceMeter.gameObject.SetActive(true);
								BalanceMeter.localPosition = BalanceMeterPos[1];
								BalanceMeter.localEulerAngles = BalanceMeterEul[1];
								
								
								ChallengeManualedFor=0; //For challenge
								break;
						}
						
						ChallengeGrabbedFor=0;
						
						bool FoundDubs = false;
						
						int BeforeRightString = i; //If you've got double,triple, quadruple etc
						// Double states (12..15 and 28) count up Doubler, and TrickNames holds the
						// base trick's index as text, which int.Parse turns into the index used
						// for the name and points.
						if ((i >= 12 && i < 16) || i == 28) //double, triple quad.....
						{
							Doubler++;
							FoundDubs=true;
							BeforeRightString = int.Parse(TrickNames[i]);
						}
						
						// A no-grab trick (index 0, 4 or 25) entered right after its double state
						// (12, 13 or 28) also counts as a double.
						if ((i < 9 && !IsGrab[i]) || i == 25) //no grab tricks
						{
							int NoGrab = 0;
							if (i == 0)
								NoGrab = 12;
							if (i == 4)
								NoGrab = 13;
							if (i == 25)
								NoGrab = 28;
							if (CurrentTrick == NoGrab+1)
							{
								Doubler++;
								FoundDubs=true;
							}
						}
						bool Sketchy= false;
						if ((i > 7 && i < 12) || (i > 17 && i < 24) || (i > 30))
						{
							ChallengeSlidedFor=0;
							if (JumpFrom == 1) //Previous trick was slide, and you just jumped, this is sketchy! Only gets counted as trick line and not as points because sketchyness already added to points.
							{
								TricksInLine--;
								Sketchy = true;
							}
						}
						
						if (i == 16 || i == 17 || i == 29 || i == 30)
						{
							if (JumpFrom == 2) //Doing manual after manual
							{
								TricksInLine--;
								Sketchy = true;
							}
						}
						TricksInLineText = "Trick Line: "+TricksInLine+"x";
						CurrentTrick = i+1;
						CurrentTrickHeld = 0;
						// A double renames the chain and adds the base trick's points, without a
						// variety record.
						if (FoundDubs)
						{
							ChangeTrickName(Doubler, TrickNames[BeforeRightString]);
							TrickPointsThisFly+= TrickPoints[BeforeRightString];
							PointsLabelUpdate();
							break;
						}
						else
						{
							if (!Sketchy) //If already sketchy, then no need to add points!
							TrickPointsThisFly+= TrickPoints[i];
							
							
							ShowTrickName(TrickNames[i]);
							
							NewLastDoneTrick(CurrentTrick);
						}
					}
					else
					{
						// Each frame in a held grab: slides and manuals add TrickPoints*deltaTime
						// and count challenge time; other grabs add
						// TrickPoints*deltaTime*(held+1), growing with hold time. Each gain is
						// truncated to an int, so at 60 fps a 100-point grab starts at 1 point per
						// frame rather than 1.67.
						if (IsGrab[CurrentTrick-1]) //Grab, add to time held
						{
							CurrentTrickHeld += Time.deltaTime;
							if (CurrentTrick > 8 && CurrentTrick < 13 ||
								(CurrentTrick > 16 && CurrentTrick < 25)
								|| CurrentTrick > 29)
							{
								TrickPointsThisFly += (int)(TrickPoints[i]*Time.deltaTime);
									if (CurrentTrick == 17 || CurrentTrick == 18 || CurrentTrick == 30 || CurrentTrick == 31)
									ChallengeManualedFor+=Time.deltaTime;
									else if (CurrentTrick > 8 && CurrentTrick < 13 ||
										(CurrentTrick > 18 && CurrentTrick < 25) ||
										CurrentTrick > 31 )
									ChallengeSlidedFor+=Time.deltaTime;
							}
							else
							{
								TrickPointsThisFly += (int)(TrickPoints[i]*Time.deltaTime*(CurrentTrickHeld+1));
									ChallengeGrabbedFor+=Time.deltaTime;
							}
						}
						
					}
					PointsLabelUpdate();
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// Extends the live name label when one exists, otherwise starts a new one.
	/// </summary>
	public virtual void ShowTrickName(string name){
		if (CurrentPtsPrefab)
			ChangeTrickName(0, name);
		else
			SpawnTrickName(name);
	}
	
	/// <summary>
	/// Variety, Sketchy and Perfect each get their own growing label at layout slot 15, shifted
	/// right by 0.1, in green or red. Any other name starts a new chain label at slot 13 and counts
	/// one more trick in the line.
	/// </summary>
	public virtual void SpawnTrickName(string trickname){ //Calls a ptsprefab for current trick
		Vector3 Pos = new Vector3(GUIPositions[13].x, 1-GUIPositions[13].y, 0);
		if (trickname.Equals("Variety"))
		{
			Transform Label;
			
			Pos = new Vector3(GUIPositions[15].x, 1-GUIPositions[15].y, 0);
			Pos.x+=0.1f;
			Label = ((GameObject)Instantiate(ptsPrefab, Pos, Quaternion.identity)).transform;
			Label.GetComponent<GUIText>().fontSize = (int)(_ScreenWidth*0.04f);
			Label.GetComponent<GUIText>().text = trickname;
			Label.GetComponent<GUIText>().color = Color.green;
			Label.GetComponent<GuiTextScript>().SizeUp();
		}
		else if (trickname.Equals("Sketchy"))
		{
			Transform Label;
			
			Pos = new Vector3(GUIPositions[15].x, 1-GUIPositions[15].y, 0);
			Pos.x+=0.1f;
			Label = ((GameObject)Instantiate(ptsPrefab, Pos, Quaternion.identity)).transform;
			Label.GetComponent<GUIText>().fontSize = (int)(_ScreenWidth*0.04f);
			Label.GetComponent<GUIText>().text = trickname;
			Label.GetComponent<GUIText>().color = Color.red;
			Label.GetComponent<GuiTextScript>().SizeUp();
		}
		else if (trickname.Equals("Perfect"))
		{
			Transform Label;
			
			Pos = new Vector3(GUIPositions[15].x, 1-GUIPositions[15].y, 0);
			Pos.x+=0.1f;
			Label = ((GameObject)Instantiate(ptsPrefab, Pos, Quaternion.identity)).transform;
			Label.GetComponent<GUIText>().fontSize = (int)(_ScreenWidth*0.04f);
			Label.GetComponent<GUIText>().text = trickname;
			Label.GetComponent<GUIText>().color = Color.green;
			Label.GetComponent<GuiTextScript>().SizeUp();
		}
		else
		{
			TricksInLine++;
			TricksInLineText = "Trick Line: "+TricksInLine+"x";
			CurTrickName="";
			CurrentPtsPrefab = ((GameObject)Instantiate(ptsPrefab, Pos, Quaternion.identity)).transform;
			CurrentPtsPrefab.GetComponent<GUIText>().fontSize = (int)(_ScreenWidth*0.03f);
			CurrentPtsPrefab.GetComponent<GUIText>().color = GUIColor;
			
			ChangeTrickName(0, trickname);
		}
	}
	
	/// <summary>
	/// Builds the chained name. After a manual a fresh label starts, keeping FlippedTmp. Otherwise
	/// names join with " to ", and a double replaces the last name with its prefixed form: "A to B"
	/// with doubler 1 for B becomes "A to Double B", then doubler 2 makes "A to Triple B". Empty
	/// and Salto names only refresh the prefixes: FlippedTmp 2 and SaltoTimes 2 give "360 Double
	/// Flip A to Triple B".
	/// </summary>
	public virtual void ChangeTrickName(int doubler, string trickname){
		if (CurTrickName.EndsWith("Manual"))
		{
			float KeptTmp = FlippedTmp;
			ReleaseTrickName();
			FlippedTmp = KeptTmp;
			SpawnTrickName(trickname);
		}
		else
		{
		string doublestring;
			string prevdoublestring;
		if (trickname != "" && trickname != "Salto")
		{
			doublestring = GetStringForDouble (doubler)+trickname;
			
			if (CurTrickName != "")
			{
				if (CurTrickName.EndsWith(trickname))
				{
					if (CurTrickName.Contains(" to "))
					{
						if (doubler == 0)
							CurTrickName+=" to "+doublestring;
						else
						{
							prevdoublestring = GetStringForDouble(doubler-1)+trickname;
							CurTrickName = CurTrickName.Substring(0, CurTrickName.Length-prevdoublestring.Length) + doublestring;
						}
					}
					else if (doubler == 0)
						CurTrickName+=" to "+doublestring;
					else
						CurTrickName = doublestring;
				}
				else
					CurTrickName+=" to "+doublestring;
			}
			else
				CurTrickName = doublestring;
		}
		
		
		
		
		string FlipPrefix="";
		if (SaltoTimes > 0)
			FlipPrefix = GetStringForDouble(SaltoTimes-1) + "Flip ";
		
		float SpinDegrees = FlippedTmp*180;
		string SpinPrefix = "";
		if (SpinDegrees > 0)
			SpinPrefix = SpinDegrees+" ";
		
		
		
		CurrentPtsPrefab.GetComponent<GUIText>().text = SpinPrefix + FlipPrefix + CurTrickName;
		}
	}
	
	/// <summary>
	/// In GameMode 1 the final name text goes to MenuToMap; the label is then sent moving and
	/// dropped, and FlippedTmp restarts for the next chain.
	/// </summary>
	public virtual void ReleaseTrickName(){
		if (CurrentPtsPrefab == null)
			return;
		if (MenToMap.GetComponent<MenuToMap>().GameMode == 1)
			MenToMap.GetComponent<MenuToMap>().TrickNameReleased(CurrentPtsPrefab.GetComponent<GUIText>().text);
		CurrentPtsPrefab.GetComponent<GuiTextScript>().StartMoving();
		CurrentPtsPrefab=null;
		FlippedTmp=0;
	}
	
	/// <summary>
	/// 1..14 give Double up to Quindecuple; 0 or any other value gives an empty string, which is
	/// how single tricks and single flips get no prefix.
	/// </summary>
	public virtual string GetStringForDouble(int val){
		switch (val)
			{
				case 1:
			{
			
			return "Double ";
		
			}
				case 2:
			{
				return "Triple ";
		}
				case 3:
			{
				return "Quadruple ";
		}
				case 4:
			{
			return "Quintuple ";
		}
				case 5:
			{
				return "Sextuple ";
		}
				case 6:
			{
				return "Septuple ";
		}
				case 7:
			{
				return "Octuple ";
		}
				case 8:
			{
				return "Nonuple ";
		}
				case 9:
			{
				return "Decuple ";
		}
				case 10:
			{
				 return "Undecuple ";
		}
				case 11:
			{
				return "Duocuple ";
		}
				case 12:
			{
				return "Tredecuple ";
		}
				case 13:
			{
				return "Quattuordecuple ";
		}
				case 14:
			{
					return "Quindecuple ";
		}
		
				default:
					return "";
			
			}
	}
	
	/// <summary>
	/// Returns before Start has cached Anim; otherwise puts the rider forward, sitting idle, with
	/// cleared animator inputs.
	/// </summary>
	public virtual void ResetPlayer()
	{
		if (!Anim)
			return;
		RunningFakie=false;
		Model.localEulerAngles=Vector3.zero;
		Anim.SetFloat("Turn",0);
		Anim.SetBool("Switch",false);
		Anim.SetFloat("Speed",0);
		Anim.SetBool("Fly",false);
		Anim.SetInteger("Trick",0);
		Anim.SetInteger("Slide",0);
		Anim.SetInteger("Manual",0);
		Anim.SetFloat("Crouch",1);
		Manual=0;
		JumpCharge=1;
		Anim.Play("SitIdle");
	}
	
	/// <summary>
	/// Draws the line counter when more than one trick is chained, and the touch controls every
	/// frame whatever OnPC says. Highlights are drawn before their icons so icons sit on top. In
	/// the air off rails and walls it shows special, flip and trick circle buttons with the held
	/// sector highlighted; otherwise the jump circle, a charge ring, and either the speed buttons
	/// or, on a layer-12 rail, the drop button.
	/// </summary>
	public virtual void OnGUI(){ //Gui
		GUI.skin.label.fontSize = (int)(_ScreenWidth*0.035f);
		Color ColorMemory = GUI.color;
		GUI.color = GUIColor;
		if (TricksInLine > 1)
		{
			TextAnchor CenterMem = GUI.skin.label.alignment;
			GUI.skin.label.alignment = TextAnchor.UpperLeft;
			GUI.skin.label.fontSize = (int)(_ScreenWidth*0.025f);
			GUI.Label(new Rect(_ScreenWidth* GUIPositions[14].x, _ScreenHeight* GUIPositions[14].y, _ScreenWidth* GUISizes[14].x, _ScreenHeight* GUISizes[14].y), TricksInLineText);
			GUI.skin.label.alignment = CenterMem;
			GUI.skin.label.fontSize = (int)(_ScreenWidth*0.035f);
		}
		GUI.color = ColorMemory;
		if (ControlWith == 1)
		{
			if (FingerOnTurn == 1)
				GUI.DrawTexture(new Rect(_ScreenWidth* GUIPositions[6].x,_ScreenHeight* GUIPositions[6].y,_ScreenWidth* GUISizes[6].x,_ScreenWidth* GUISizes[6].y), SelectText);
			if (FingerOnTurn == 2)
				GUI.DrawTexture(new Rect(_ScreenWidth* GUIPositions[7].x,_ScreenHeight* GUIPositions[7].y,_ScreenWidth* GUISizes[7].x,_ScreenWidth* GUISizes[7].y), SelectText);
			
		
			
			GUI.DrawTexture(new Rect(_ScreenWidth* GUIPositions[6].x,_ScreenHeight* GUIPositions[6].y,_ScreenWidth* GUISizes[6].x,_ScreenWidth* GUISizes[6].y), LeftText);
			GUI.DrawTexture(new Rect(_ScreenWidth* GUIPositions[7].x,_ScreenHeight* GUIPositions[7].y,_ScreenWidth* GUISizes[7].x,_ScreenWidth* GUISizes[7].y), RightText);
		
		}
		
		if (Sliding == null)
		{
			
			// Manual 2 lights the upper half and Manual 1 the lower, matching CheckForTricks.
			if (Manual == 2)
				GUI.DrawTexture(new Rect(_ScreenWidth* GUIPositions[9].x,_ScreenHeight* GUIPositions[9].y,_ScreenWidth* GUISizes[9].x,_ScreenWidth* GUISizes[9].y*0.5f), SelectText);
			if (Manual == 1)
				GUI.DrawTexture(new Rect(_ScreenWidth* GUIPositions[9].x,_ScreenHeight* GUIPositions[9].y+_ScreenWidth*GUISizes[9].y*0.5f,_ScreenWidth* GUISizes[9].x,_ScreenWidth* GUISizes[9].y*0.5f), SelectText);
				
				
			
			GUI.DrawTexture(new Rect(_ScreenWidth* GUIPositions[9].x,_ScreenHeight* GUIPositions[9].y,_ScreenWidth* GUISizes[9].x,_ScreenWidth* GUISizes[9].y), Man1Text);
		}
		
		if (!Grounded && !Sliding && !WallRiding)
		{
			if (PressingSpecial)
				GUI.DrawTexture(new Rect(_ScreenWidth* GUIPositions[1].x,_ScreenHeight* GUIPositions[1].y,_ScreenWidth* GUISizes[1].x,_ScreenWidth* GUISizes[1].y), SpecialSelect);
			
			GUI.DrawTexture(new Rect(_ScreenWidth* GUIPositions[1].x,_ScreenHeight* GUIPositions[1].y,_ScreenWidth* GUISizes[1].x,_ScreenWidth* GUISizes[1].y), SpecialTexture);
			
			if (PressingFlipForw)
				GUI.DrawTexture(new Rect(_ScreenWidth* GUIPositions[2].x,_ScreenHeight* GUIPositions[2].y,_ScreenWidth* GUISizes[2].x,_ScreenWidth* GUISizes[2].y), SelectText);
			if (PressingFlipBack)
				GUI.DrawTexture(new Rect(_ScreenWidth* GUIPositions[3].x,_ScreenHeight* GUIPositions[3].y,_ScreenWidth* GUISizes[3].x,_ScreenWidth* GUISizes[3].y), SelectText);
			
			
			GUI.DrawTexture(new Rect(_ScreenWidth* GUIPositions[2].x,_ScreenHeight* GUIPositions[2].y,_ScreenWidth* GUISizes[2].x,_ScreenWidth* GUISizes[2].y), FlipForwTexture);
			GUI.DrawTexture(new Rect(_ScreenWidth* GUIPositions[3].x,_ScreenHeight* GUIPositions[3].y,_ScreenWidth* GUISizes[3].x,_ScreenWidth* GUISizes[3].y), FlipBackTexture);
		
		
		if (PressingTrick != 0)
		{
			Texture2D Text = null;
			// Normal and special tricks share highlights: 1 and 7 use slot 0, through 6 and 12
			// using slot 5.
			if (PressingTrick == 1 || PressingTrick == 7)
				Text = CircleHighLight[0];
			if (PressingTrick == 2 || PressingTrick == 8)
				Text = CircleHighLight[1];
			if (PressingTrick == 3 || PressingTrick == 9)
				Text = CircleHighLight[2];
			if (PressingTrick == 4 || PressingTrick == 10)
				Text = CircleHighLight[3];
			if (PressingTrick == 5 || PressingTrick == 11)
				Text = CircleHighLight[4];
			if (PressingTrick == 6 || PressingTrick == 12)
				Text = CircleHighLight[5];
			GUI.DrawTexture(new Rect(_ScreenWidth* GUIPositions[0].x,_ScreenHeight* GUIPositions[0].y,_ScreenWidth* GUISizes[0].x,_ScreenWidth* GUISizes[0].y), Text);
		}
		if (!PressingSpecial)
			GUI.DrawTexture(new Rect(_ScreenWidth* GUIPositions[0].x,_ScreenHeight* GUIPositions[0].y,_ScreenWidth* GUISizes[0].x,_ScreenWidth* GUISizes[0].y), JumpCircle3Text);
			else
		GUI.DrawTexture(new Rect(_ScreenWidth* GUIPositions[0].x,_ScreenHeight* GUIPositions[0].y,_ScreenWidth* GUISizes[0].x,_ScreenWidth* GUISizes[0].y), JumpCircle4Text);
			
		}
		else
		{
			GUI.DrawTexture(new Rect(_ScreenWidth* GUIPositions[0].x,_ScreenHeight* GUIPositions[0].y,_ScreenWidth* GUISizes[0].x,_ScreenWidth* GUISizes[0].y), JumpCircle1Text);
		// The charge ring's side is 0.3 of width times 1.45-JumpCharge, from just over 0.45 when
		// charging starts to 1.0 at full charge, offset by Place to stay centred in the circle.
		if (JumpCharge < 1)
		{
			float TopPx = _ScreenWidth*0.3f;
			TopPx*=JumpCharge;
			float Place = (_ScreenWidth*0.3f-TopPx)/2;
			
			TopPx = _ScreenWidth*0.3f;
			float Charged = 1.45f-JumpCharge;
							TopPx*=Charged;
							Place = (_ScreenWidth*0.3f-TopPx)/2;
			
			GUI.DrawTexture(new Rect(_ScreenWidth* GUIPositions[0].x+Place,_ScreenHeight* GUIPositions[0].y+Place,_ScreenWidth* GUISizes[0].x*Charged,_ScreenWidth* GUISizes[0].x*Charged), JumpCircle2Text);
		}
		if (!Sliding)
		{
			if (FingerOnSpeed == 1)
				GUI.DrawTexture(new Rect(_ScreenWidth* GUIPositions[4].x,_ScreenHeight* GUIPositions[4].y,_ScreenWidth* GUISizes[4].x,_ScreenWidth* GUISizes[4].y), SelectText);
			if (FingerOnSpeed == 2)
				GUI.DrawTexture(new Rect(_ScreenWidth* GUIPositions[5].x,_ScreenHeight* GUIPositions[5].y,_ScreenWidth* GUISizes[5].x,_ScreenWidth* GUISizes[5].y), SelectText);
			
			
			
			GUI.DrawTexture(new Rect(_ScreenWidth* GUIPositions[4].x,_ScreenHeight* GUIPositions[4].y,_ScreenWidth* GUISizes[4].x,_ScreenWidth* GUISizes[4].y), ForwText);
			GUI.DrawTexture(new Rect(_ScreenWidth* GUIPositions[5].x,_ScreenHeight* GUIPositions[5].y,_ScreenWidth* GUISizes[5].x,_ScreenWidth* GUISizes[5].y), BackText);
		}
		else if (Sliding.gameObject.layer == 12)
			GUI.DrawTexture(new Rect(_ScreenWidth* GUIPositions[1].x,_ScreenHeight* GUIPositions[1].y,_ScreenWidth* GUISizes[1].x,_ScreenWidth* GUISizes[1].y), DropDownText);
		}
	}
	
	public virtual void Main(){
	}
	
}
