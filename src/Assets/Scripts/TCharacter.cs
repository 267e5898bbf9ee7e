/*
 * Drives one animated character: command methods such as Walk, Look, Talk, Pose or Mocap only
 * store parameters in manmove and set a trigger. Each Update runs calc methods in a fixed order.
 * These consume the triggers, advance each channel and clear its status when it is done, and
 * callers poll that status through the getStatus methods. composemove then sums all channel
 * offsets into mandata and builds one quaternion per joint, merged with the motion-capture
 * rotations. LateUpdate writes these to the bone transforms and to a wrapper parent. initialize
 * must run, after model is set, before the first Update.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Unity adds any of these components that are missing when the script is attached. Start fetches
/// TTS and TPose from them. initialize adds two more TMove instances and another TAnimCreate of its
/// own, and keeps references to those.
/// </summary>
[RequireComponent(typeof(TMove))]
[RequireComponent(typeof(TAnimCreate))]
[RequireComponent(typeof(AudioSource))]
[RequireComponent(typeof(Animation))]
[RequireComponent(typeof(TTS))]
[RequireComponent(typeof(TPose))]
[RequireComponent(typeof(TMocap))]

public class TCharacter : MonoBehaviour
{
    /// <summary>
    /// Supplies bone names, the numeric body parameters, blend-shape names and indices, and the
    /// flags that choose jaw, expression and arm handling. It must be assigned before initialize,
    /// which reads it throughout. Every parameter key read there must exist and hold a boxed float,
    /// or the unboxing cast throws.
    /// </summary>
    public ModelDB model;

	/// <summary>
	/// Holds one record per command channel. The public command methods fill a record and set its
	/// trigger. The calc methods turn the trigger into a running status. The getStatus and get/set
	/// Async methods expose status and wait to the caller.
	/// </summary>
	public ManMove manmove;
	/// <summary>
	/// The composed pose that is written to the bones each frame. node[0] is the root, with world
	/// position, rotation in degrees and scale. The other nodes hold joint angles in degrees plus
	/// the final quaternion q, which composemove fills.
	/// </summary>
	public ManData mandata;
	/// <summary>
	/// Filled by defaultpose with leg angles from the leg solver and arm angles from the model
	/// parameters. Position hands this object's node array to manmove.pose and registers it with
	/// TPose as the pose named "default".
	/// </summary>
	public ManData defaultposedata;	//default pose data
    /// <summary>
    /// Bone transforms indexed by the integer value of E_NODE, found by name in initialize. Slots
    /// whose bone name is absent from the hierarchy stay null, and the body and face loops skip
    /// null slots.
    /// </summary>
    public Transform[] unitynode;

	/// <summary>
	/// Two playback slots. calcmocap starts each new clip in the slot named by manmove.mocap.swap
	/// and then flips swap, so the other slot still holds the previous clip to crossfade from.
	/// </summary>
	SMocapplay [] mocapplay;		//2

	/// <summary>
	/// Blend buffers shared by calcmocap and composemove. qmocaps holds per-joint motion-capture
	/// rotations, which are identity when no clip plays, and qtvmls holds the procedural rotations.
	/// pmocap is the mocap root offset. r0 and r1 decide whether root height follows mocap or the
	/// procedural value.
	/// </summary>
	SComp comp;
	/// <summary>
	/// Zero until the first clip starts. calcmocap then seeds slot 1's height, so the first
	/// crossfade blends from the character's current hip height instead of from an empty slot.
	/// </summary>
	int firstmocapuse;

	//--------animation parameter----------
	float glevel;
	float anim_sit_hiplevel;
	float anim_sit_hipposition;
	/// <summary>
	/// Hip height of a fully straight leg. Root height is always derived as a hip height minus this
	/// value plus glevel. For example, foot 0.08, lower leg 0.4 and upper leg 0.42 give 0.9, so a
	/// standing hip level of 0.88 puts root my at −0.02 above the ground level.
	/// </summary>
	float anim_root_level;
	float anim_initpose_hiplevel;
	float anim_length_foot;
	float anim_length_legUpper;
	float anim_length_legLower;
	float anim_walk_stride;
	float anim_walk_raise;
	float anim_walk_updown;
	float anim_walk_waistlevel;
	float anim_lipsync_jaw;
	float anim_lipsync_head;
	float anim_lipsync_jaw_limit;
	float anim_lipsync_head_limit;
	float anim_openmouth_degree;
	float anim_initpose_l_shoulder_rotx;
	float anim_initpose_r_shoulder_rotx;
	float anim_initpose_l_shoulder_roty;
	float anim_initpose_r_shoulder_roty;
	float anim_initpose_l_shoulder_rotz;
	float anim_initpose_r_shoulder_rotz;
	float anim_initpose_l_elbow_rotx;
	float anim_initpose_r_elbow_rotx;
	float anim_initpose_l_wrist_roty;
	float anim_initpose_r_wrist_roty;
	//---------------------------------

	float vrate = 1.0f;
	/// <summary>
	/// Global multiplier applied to the speed argument of most command methods before the speed is
	/// stored. It is 1.0 and nothing in this class changes it.
	/// </summary>
	float Speed_all = 1.0f;

	/// <summary>
	/// Factors that turn a stored command speed into a per-frame fraction or amplitude. Look and
	/// Gaze use 0.2 and Turn uses 0.3. Shake amplitude is scaled by 1.5. The walk, step, sit, stand
	/// and jump state machine uses Default_walkstopsit_speed.
	/// </summary>
	float Default_watch_speed = 0.2f;
	float Default_turn_speed = 0.3f;
	float Default_shake_degree = 1.5f;

	float Default_walkstopsit_speed = 0.0494f;

    bool isActive = true;

    public SExpressionData[] expressionNode;

	/// <summary>
	/// 180/π and π/180. They convert between Mathf's radians and the degrees in which all node
	/// angles are stored.
	/// </summary>
	public float RADTODEG = 57.2957795f;
	public float DEGTORAD = 0.0174532925f;

    /// <summary>
    /// State of a bone-driven expression. expressionEnd flags, by node number, each face bone that
    /// has reached its target. expressionTimer counts down from expressionTime as a timeout.
    /// expressionSpeedAdj is the Lerp factor faceMophing applies each frame.
    /// </summary>
    int endMophingcount;
    bool[] expressionEnd;
    float expressionTimer;
    float expressionTime;
    float expressionSpeedAdj;
    /// <summary>
    /// The expression lists hold one vector per face bone, from LeftLipCorner to RightIOuterBrow in
    /// node order. expressionDefaultVertices holds the rest positions captured the first time a
    /// bone expression runs. Every later target is measured from these rest positions.
    /// </summary>
    ArrayList expressionCurrentVect;
    ArrayList expressionTargets;
    bool expressionFirstCalled;
    ArrayList expressionDefaultVertices;
    /// <summary>
    /// Read by composeblink. Entry 0 maps node numbers to open-eye bone positions and entry 1 maps
    /// them to closed-eye positions. The entry is picked by mandata.blink.
    /// </summary>
    public SBlinkData[] blinkNode;
    float val;
	public TTS tts;
    public TPose m_pPose;
    public TMocap m_pMocap;
	
    /// <summary>
    /// One blendshapeDb per model blend shape, in the model's order. Each carries the target
    /// degree, current weight, speed and an active flag, used by calcexpressionBlendshape and
    /// blendShape.
    /// </summary>
    public ArrayList blendshapedb;
    public int numBlendshape;

    /// <summary>
    /// Wrapper object created in initialize; the character is re-parented under it. The root
    /// position and scale are written to it each frame, and so is the root rotation when no hip
    /// bone is mapped. delete destroys it.
    /// </summary>
    GameObject thisparent;
	
    int speechtext;

    public Hashtable commandAnimations;
    /// <summary>
    /// Extra TMove helpers added in initialize. m_MoveM interpolates the root position or runs a
    /// throw, and m_MoveR interpolates the root rotation, so each keeps its own interpolation
    /// state.
    /// </summary>
    TMove m_MoveM;
	TMove m_MoveR;
    TAnimCreate m_animCreate;

    bool m_calcDone;

	/// <summary>
	/// Table size for the looping noise used by the normal swing. noise_pp holds the value at each
	/// integer point, which is always zero. noise_vv holds random slopes, which GetNoise
	/// interpolates.
	/// </summary>
	int NOISE_LENGTH=256;
	int noise_length;
	float[] noise_pp;
	float[] noise_vv;
	
	/// <summary>
	/// Fetches and initialises the TTS component, then looks up TPose and adds one when absent.
	/// Position and the pose commands call m_pPose, so Start must have run before them.
	/// </summary>
	void Start ()
	{
		tts = GetComponent<TTS>();
		tts.initializeTTS();

		m_pPose=GetComponent<TPose>();
		if(m_pPose  == null) {
			gameObject.AddComponent<TPose>();
			m_pPose=GetComponent<TPose>();
		}	
	}
	
	/// <summary>
	/// Builds all per-character state for a model assigned beforehand: the 50-slot node arrays, the
	/// two mocap slots and the identity rotation buffers. It also creates the extra TMove helpers,
	/// the blend-shape table, the noise table, the body parameters, the wrapper parent named tname
	/// and the bone table.
	/// </summary>
	public void initialize (string tname)
	{
		manmove = new ManMove();
		mandata = new ManData();
		mandata.node = new Node[50];
		manmove.mocap.jointignored = new bool[50];
		manmove.mocap.mdat = new ManData();
		manmove.mocap.mdat.node = new Node[50];
		// Two mocap slots, each with its own 50-node buffer that TMocap fills in calcmocap.
		mocapplay = new SMocapplay[2];
		for (int i=0;i<2;i++){
			mocapplay[i].mdat = new ManData();
			mocapplay[i].mdat.node = new Node[50];
		}
		// Both rotation buffers start as identity. composemove multiplies them, so the procedural
		// pose passes through unchanged until a clip plays.
		comp = new SComp();
		comp.qmocaps = new Quaternion[50];
		for (int i=0;i<50;i++){
			comp.qmocaps[i] = Quaternion.identity;
		}
		comp.qtvmls = new Quaternion[50];
		for (int i=0;i<50;i++){
			comp.qtvmls[i] = Quaternion.identity;
		}
		comp.pmocap = new Node();
		comp.psmachine = new Node();
		firstmocapuse = 0;
		
		defaultposedata = new ManData();
		defaultposedata.node = new Node[50];
		unitynode = new Transform[50];

        expressionEnd = new bool[50];
        expressionCurrentVect = new ArrayList();
        expressionTargets = new ArrayList();
        expressionFirstCalled = true;
        expressionDefaultVertices = new ArrayList();

        // The wrapper is created here and positioned at the end, and the character is parented to
        // it then. LateUpdate writes the root translation and scale to the wrapper.
        thisparent = new GameObject();
        commandAnimations = new Hashtable();

		manmove.pose.mandata = new ManData();
		manmove.pose.mandata.node = new Node[50];
		// These are added on top of the TMove that RequireComponent supplies. The translation and
		// rotation interpolations need separate state because Move runs both at once.
		m_MoveM = gameObject.AddComponent<TMove>();
		m_MoveR = gameObject.AddComponent<TMove>();
        m_animCreate = gameObject.AddComponent<TAnimCreate>();

        m_calcDone = false;
		
		thisparent.name  = tname;

        // Any clips already on the Animation component are stopped and set to play once on layer
        // 1. Action later sets wrap mode and layer per call.
        if (gameObject.GetComponent<Animation>() != null)
        {
            GetComponent<Animation>().Stop();
            foreach (AnimationState state in GetComponent<Animation>())
            {
                state.wrapMode = WrapMode.Once;
                state.layer = 1;
            }
        }

        //blendshape
        blendshapedb = new ArrayList();
        numBlendshape = 0;
        // Copies each model blend shape's name and renderer index. numBlendshape is the bound for
        // the name search in ExpressionBlendshape and for the weight loops.
        for (int i = 0; i < model.blendShapesIndex.Count; i++)
        {
            blendshapeDb bs=new blendshapeDb();           
            bs.name = (string)(model.blendShapesName[i]);
            bs.index = (int)(model.blendShapesIndex[i]);
            blendshapedb.Add(bs);
            numBlendshape++;
        }
		
		//noise for auto gesture
		noise_length = NOISE_LENGTH;
		// Noise tables for the normal swing. InitNoise gives them random slopes and zero values.
		noise_pp = new float[NOISE_LENGTH];
		noise_vv = new float[NOISE_LENGTH];
		InitNoise();

        // Each value is unboxed from model.bobmaryparam, and a missing key unboxes null and throws
        // NullReferenceException. Position later reloads the length and walk parameters multiplied
        // by its scale argument.
        anim_sit_hiplevel = (float)(model.bobmaryparam["sit_hiplevel"]);
        anim_sit_hipposition = (float)(model.bobmaryparam["sit_hipposition"]);
        anim_initpose_hiplevel = (float)(model.bobmaryparam["initpose_hiplevel"]);
        anim_walk_waistlevel = (float)(model.bobmaryparam["walk_waistlevel"]);
        anim_length_foot = (float)(model.bobmaryparam["length_foot"]);
        anim_length_legUpper = (float)(model.bobmaryparam["length_legUpper"]);
        anim_length_legLower = (float)(model.bobmaryparam["length_legLower"]);
        anim_walk_stride = (float)(model.bobmaryparam["walk_stride"]);
        anim_walk_raise = (float)(model.bobmaryparam["walk_raise"]);
        anim_walk_updown = (float)(model.bobmaryparam["walk_updown"]);

		// Recomputed whenever the leg lengths change, because every root-height formula subtracts
		// it.
		anim_root_level = anim_length_foot + anim_length_legUpper + anim_length_legLower;

        anim_lipsync_jaw = (float)(model.bobmaryparam["lipsync_jaw"]);
        anim_lipsync_head = (float)(model.bobmaryparam["lipsync_head"]);
        anim_lipsync_jaw_limit = (float)(model.bobmaryparam["lipsync_jaw_limit"]);
        anim_lipsync_head_limit = (float)(model.bobmaryparam["lipsync_head_limit"]);
        anim_openmouth_degree = (float)(model.bobmaryparam["openmouth_degree"]);

        anim_initpose_l_shoulder_rotx = (float)(model.bobmaryparam["initpose_l_shoulder_rotx"]);
        anim_initpose_r_shoulder_rotx = (float)(model.bobmaryparam["initpose_r_shoulder_rotx"]);
        anim_initpose_l_shoulder_roty = (float)(model.bobmaryparam["initpose_l_shoulder_roty"]);
        anim_initpose_r_shoulder_roty = (float)(model.bobmaryparam["initpose_r_shoulder_roty"]);
        anim_initpose_l_shoulder_rotz = (float)(model.bobmaryparam["initpose_l_shoulder_rotz"]);
        anim_initpose_r_shoulder_rotz = (float)(model.bobmaryparam["initpose_r_shoulder_rotz"]);
        anim_initpose_l_elbow_rotx = (float)(model.bobmaryparam["initpose_l_elbow_rotx"]);
        anim_initpose_r_elbow_rotx = (float)(model.bobmaryparam["initpose_r_elbow_rotx"]);
        anim_initpose_l_wrist_roty = (float)(model.bobmaryparam["initpose_l_wrist_roty"]);
        anim_initpose_r_wrist_roty = (float)(model.bobmaryparam["initpose_r_wrist_roty"]);

		// Ground level under the character. Position sets it from its y argument, jumps lift and
		// land it, and throws and Move reset it when they end. Root height is always computed
		// relative to it.
		glevel = 0.0f;

		// The wrapper is placed at the character before parenting. Setting transform.parent keeps
		// the world position, so the character stays in place at zero offset from the wrapper.
		thisparent.transform.position = transform.position;//last		
		transform.parent = thisparent.transform;//last

        // Scans every transform under the character and stores, for each node, the one whose name
        // matches the model's bone name. When two transforms share a name, the later one in
        // GetComponentsInChildren order wins. A key missing from model.bonename yields null, which
        // never equals a transform name, so that slot stays empty.
        Transform[] unityAll = GetComponentsInChildren<Transform>();
        foreach (Transform t in unityAll)
        {
            if (t.name == (string)(model.bonename["hip"]))
            {
                unitynode[(int)E_NODE.hip] = t;
            }
            if (t.name == (string)(model.bonename["jaw"]))
            {
                unitynode[(int)E_NODE.jaw] = t;
            }
            if (t.name == (string)(model.bonename["head"]))
            {
                unitynode[(int)E_NODE.head] = t;
            }
            if (t.name == (string)(model.bonename["neck"]))
            {
                unitynode[(int)E_NODE.neck] = t;
            }
            if (t.name == (string)(model.bonename["chest"]))
            {
                unitynode[(int)E_NODE.chest] = t;
            }
            if (t.name == (string)(model.bonename["lcollar"]))
            {
                unitynode[(int)E_NODE.lcollar] = t;
            }
            if (t.name == (string)(model.bonename["lshoulder"]))
            {
                unitynode[(int)E_NODE.lshoulder] = t;
            }
            if (t.name == (string)(model.bonename["lelbow"]))
            {
                unitynode[(int)E_NODE.lelbow] = t;
            }
            if (t.name == (string)(model.bonename["lwrist"]))
            {
                unitynode[(int)E_NODE.lwrist] = t;
            }
            if (t.name == (string)(model.bonename["rcollar"]))
            {
                unitynode[(int)E_NODE.rcollar] = t;
            }
            if (t.name == (string)(model.bonename["rshoulder"]))
            {
                unitynode[(int)E_NODE.rshoulder] = t;
            }
            if (t.name == (string)(model.bonename["relbow"]))
            {
                unitynode[(int)E_NODE.relbow] = t;
            }
            if (t.name == (string)(model.bonename["rwrist"]))
            {
                unitynode[(int)E_NODE.rwrist] = t;
            }
            if (t.name == (string)(model.bonename["lhip"]))
            {
                unitynode[(int)E_NODE.lhip] = t;
            }
            if (t.name == (string)(model.bonename["lknee"]))
            {
                unitynode[(int)E_NODE.lknee] = t;
            }
            if (t.name == (string)(model.bonename["lankle"]))
            {
                unitynode[(int)E_NODE.lankle] = t;
            }
            if (t.name == (string)(model.bonename["rhip"]))
            {
                unitynode[(int)E_NODE.rhip] = t;
            }
            if (t.name == (string)(model.bonename["rknee"]))
            {
                unitynode[(int)E_NODE.rknee] = t;
            }
            if (t.name == (string)(model.bonename["rankle"]))
            {
                unitynode[(int)E_NODE.rankle] = t;
            }
            if (t.name == (string)(model.bonename["leye"]))
            {
                unitynode[(int)E_NODE.leye] = t;
            }
            if (t.name == (string)(model.bonename["reye"]))
            {
                unitynode[(int)E_NODE.reye] = t;
            }
            if (t.name == (string)(model.bonename["LeftLipCorner"]))
            {
                unitynode[(int)E_NODE.LeftLipCorner] = t;
            }
            if (t.name == (string)(model.bonename["LeftLipLower"]))
            {
                unitynode[(int)E_NODE.LeftLipLower] = t;
            }
            if (t.name == (string)(model.bonename["LeftLipUpper"]))
            {
                unitynode[(int)E_NODE.LeftLipUpper] = t;
            }

            if (t.name == (string)(model.bonename["RightLipCorner"]))
            {
                unitynode[(int)E_NODE.RightLipCorner] = t;
            }
            if (t.name == (string)(model.bonename["RightLipLower"]))
            {
                unitynode[(int)E_NODE.RightLipLower] = t;
            }
            if (t.name == (string)(model.bonename["RightLipUpper"]))
            {
                unitynode[(int)E_NODE.RightLipUpper] = t;
            }

            if (t.name == (string)(model.bonename["RightEyelidLower"]))
            {
                unitynode[(int)E_NODE.RightEyelidLower] = t;
            }
            if (t.name == (string)(model.bonename["RightEyelidUpper"]))
            {
                unitynode[(int)E_NODE.RightEyelidUpper] = t;
            }
            if (t.name == (string)(model.bonename["LeftEyelidLower"]))
            {
                unitynode[(int)E_NODE.LeftEyelidLower] = t;
            }
            if (t.name == (string)(model.bonename["LeftEyelidUpper"]))
            {
                unitynode[(int)E_NODE.LeftEyelidUpper] = t;
            }

            if (t.name == (string)(model.bonename["LeftInnerBrow"]))
            {
                unitynode[(int)E_NODE.LeftInnerBrow] = t;
            }
            if (t.name == (string)(model.bonename["LeftIOuterBrow"]))
            {
                unitynode[(int)E_NODE.LeftIOuterBrow] = t;
            }

            if (t.name == (string)(model.bonename["RightInnerBrow"]))
            {
                unitynode[(int)E_NODE.RightInnerBrow] = t;
            }
            if (t.name == (string)(model.bonename["RightIOuterBrow"]))
            {
                unitynode[(int)E_NODE.RightIOuterBrow] = t;
            }
        }      	
	}
	
	/// <summary>
	/// Destroying the wrapper also destroys the character, because Unity destroys a GameObject's
	/// children with it.
	/// </summary>
	public void delete()
	{
		if(thisparent != null){
			Destroy(thisparent);//last	
		}	
	}
	
	/// <summary>
	/// Clears the status flag of the listed channels and stops speech. Tumble, swing, shake, blink,
	/// gesture and watch keep their state. Trigger flags are not cleared, so a command issued
	/// before this call still starts its channel on the next Update.
	/// </summary>
	public void clearStatus()
	{
		manmove.action.status = false;
		manmove.bow.status = false;
		manmove.expression.status = false;
		manmove.gaze.status = false;
		manmove.jump.status = false;
		manmove.look.status = false;
		manmove.mocap.status = false;
		manmove.move.status = false;
		manmove.openmouth.status = false;
		manmove.pose.status = false;
		manmove.sequencepose.status = false;
		manmove.sit.status = false;
		manmove.stand.status = false;
		manmove.step.status = false;
		manmove.stop.status = false;
		manmove.talkfile.status = false;
		manmove.turn.status = false;
		manmove.walk.status = false;

		tts.stopTTS();
	}

    public void setActive(bool onoff)
    {
        isActive = onoff;
    }

    public bool getActive()
    {
        return isActive;
    }

	/// <summary>
	/// Places the character. x and z go straight to the root, y becomes the ground level glevel,
	/// and the root height is derived from the posture. A negative scale means 1. The length
	/// parameters are reloaded multiplied by scale, so the leg solver and the default stride match
	/// the scaled body. Finally the default pose is registered with TPose under the name "default".
	/// </summary>
	public void Position(float x, float y, float z, float rx, float ry, float rz, float scale, string posture)
	{
		mandata.node[0].mx = x;
		glevel = y;
		mandata.node[0].mz = z;
		mandata.node[0].rx = rx;
		mandata.node[0].ry = ry;
		mandata.node[0].rz = rz;
		if (scale < 0.0f) scale = 1.0f;
		mandata.node[0].sx = scale;
		mandata.node[0].sy = scale;
		mandata.node[0].sz = scale;
		// Tumble restarts from the given tilt with no pending root offset, so a later Tumble
		// interpolates from these angles.
		manmove.tumble.root.rx = rx;
		manmove.tumble.root.rz = rz;
		manmove.tumble.preroot.mx = 0.0f;
		manmove.tumble.preroot.my = 0.0f;
		manmove.tumble.preroot.mz = 0.0f;
		manmove.tumble.preroot.rx = 0.0f;
		manmove.tumble.preroot.rz = 0.0f;
		anim_sit_hiplevel = (float)model.bobmaryparam["sit_hiplevel"]*scale;
		anim_sit_hipposition = (float)model.bobmaryparam["sit_hipposition"]*scale;
		anim_initpose_hiplevel = (float)model.bobmaryparam["initpose_hiplevel"]*scale;
		anim_walk_waistlevel = (float)model.bobmaryparam["walk_waistlevel"]*scale;
		anim_length_foot = (float)model.bobmaryparam["length_foot"]*scale;
		anim_length_legUpper = (float)model.bobmaryparam["length_legUpper"]*scale;
		anim_length_legLower = (float)model.bobmaryparam["length_legLower"]*scale;
		anim_walk_stride = (float)model.bobmaryparam["walk_stride"]*scale;
		anim_walk_raise = (float)model.bobmaryparam["walk_raise"]*scale;
		anim_walk_updown = (float)model.bobmaryparam["walk_updown"]*scale;
		anim_root_level = anim_length_foot + anim_length_legUpper + anim_length_legLower;
		// defaultpose receives the sitting hip position negated and uses it only when the posture
		// is "sitting".
		defaultpose(posture, anim_sit_hiplevel, -anim_sit_hipposition);
		// A posture other than "standing" or "sitting" leaves the state machine and the root
		// height as they were.
		if (posture == "standing") {
			manmove.smachine.state = E_SMACHINE_STATE.STOPPING;
			manmove.smachine.command = E_SMACHINE_COMMAND.DUMMY;
			mandata.node[0].my = anim_initpose_hiplevel - anim_root_level + glevel;
		}
		if (posture == "sitting") {
			manmove.smachine.state = E_SMACHINE_STATE.SITTING;
			manmove.smachine.command = E_SMACHINE_COMMAND.DUMMY;
			manmove.sit.hiplevel = anim_sit_hiplevel;
			manmove.sit.hipposition = anim_sit_hipposition;
			// Sitting shifts the root by hipposition along the facing direction (sin ry, cos ry).
			// For example, ry 90 and hipposition 0.2 add 0.2 to x and nothing to z.
			mandata.node[0].mx = mandata.node[0].mx + manmove.sit.hipposition*Mathf.Sin(mandata.node[0].ry*DEGTORAD);
			mandata.node[0].my = manmove.sit.hiplevel - anim_root_level + glevel + anim_length_foot;
			mandata.node[0].mz = mandata.node[0].mz + manmove.sit.hipposition*Mathf.Cos(mandata.node[0].ry*DEGTORAD);
		}
		manmove.watch.status = false;
		// From here manmove.pose and defaultposedata share the same node array, so joint writes
		// through either name change both.
		manmove.pose.mandata = defaultposedata;
		int poseid = m_pPose.makePoseID("default");
		m_pPose.setMandata(poseid, defaultposedata);
		m_pPose.setFlagForDefaultpose(poseid);
	}

	/// <summary>
	/// Speaks text through TTS. Each set bit of usedefaultmask takes the value stored by SetVoice
	/// instead of the argument: 1 speed, 2 pitch, 4 intonation, 8 volume, 16 param0, 128 paramtype.
	/// For example, mask 5 keeps the stored speed and intonation and passes the given pitch, volume
	/// and param0. lipSync scales how far calctalk moves jaw and head with the speech level.
	/// </summary>
	public void Talk (string name, string text, int textType, float lipSync, float speed, float pitch, float intonation, float volume, float param0, string paramtype, float texttype, short usedefaultmask, float voicequality, float styleid, float lpause, float mpause, float spause, float npause, string dicid)
	{

		float _speed = ((usedefaultmask & 1) == 0) ? speed : manmove.talk.speed;
		float _pitch = ((usedefaultmask & 2) == 0) ? pitch : manmove.talk.pitch;
		float _intonation = ((usedefaultmask & 4) == 0) ? intonation : manmove.talk.intonation;
		float _volume = ((usedefaultmask & 8) == 0) ? volume : manmove.talk.volume;
		float _param0 = ((usedefaultmask & 16) == 0) ? param0 : manmove.talk.param0;
		string _paramtype = ((usedefaultmask & 128) == 0) ? paramtype : manmove.talk.paramtype;

		tts.setParam(true, _paramtype, _speed, _pitch, _intonation, _volume, _param0);
		tts.speakTTS(text, textType);
		manmove.talk.lipsync = lipSync;
	}

	public void setTalkAsync(bool wait)
	{
		manmove.talk.wait = wait;
	}
	
	public bool getTalkAsync()
	{
		return manmove.talk.wait;
	}

	public bool getStatusTalk()
	{
		// Reports false when TTS has not been fetched yet, which happens before Start.
		return (tts == null) ? false : tts.IsActive();
	}

	public void stopTalk()
	{
		tts.stopTTS();
	}
	
	/// <summary>
	/// Sets a fixed gaze direction in degrees. calchead copies it into the watch channel on the
	/// next Update and turns Look tracking off. skipscript stores speed 1000, so after the watch
	/// scaling the per-frame fraction clamps to 1 and the head lands on its share of the angles at
	/// once.
	/// </summary>
	public void Gaze (float rx, float ry, float rz, float speed, string type, bool skipscript)
	{
		manmove.gaze.trigger = true;
		manmove.gaze.status = true;
		manmove.gaze.rx = rx;
		manmove.gaze.ry = ry;
		manmove.gaze.rz = rz;
		manmove.gaze.type = type;
		m_calcDone=false;
		if(!skipscript){
			manmove.gaze.speed = speed;
		}else{
			manmove.gaze.speed = 1000;
		}
	}
	
	public void setGazeAsync(bool wait)
	{
		manmove.gaze.wait = wait;
	}
	
	public bool getGazeAsync()
	{
		return manmove.gaze.wait;
	}

	public bool getStatusGaze()
	{
		return manmove.gaze.status;
	}

	/// <summary>
	/// Looks for a clip with exactly this name by enumerating the Animation component's states.
	/// </summary>
	bool isAnimationAttached(string action)
    {
        foreach (AnimationState state in GetComponent<Animation>())
        {
            if (state.name == action)
            {
                return true;
            }
        }

        return false;
    }
	
    /// <summary>
    /// Plays a Unity animation clip by name. The names "kuruon" and "kuruoff" are handled first and
    /// never reach the Animation component: they start and stop the continuous yaw spin that
    /// calchead applies to pose node 21, and "kuruoff" also zeroes that yaw. A clip name not found
    /// on the component does nothing.
    /// </summary>
    public void Action (string action, float layer, string wrapmode, float speed, float degree, bool SkipScript)
	{
        if (action == "kuruon")
        {
            manmove.action.triggerkuru = true;
            manmove.action.statuskuru = true;
            return;
        }

        if (action == "kuruoff")
        {
            manmove.action.triggerkuru = false;
            manmove.action.statuskuru = false;
            manmove.pose.mandata.node[21].ry = 0;
            return;
        }

        // Cleared on every call, so only a looping clip requested while skipping leaves it set.
        manmove.action.ActIsWaitingForSkpScptOff = false;

		if (isAnimationAttached(action)){
			// While skipping, only a looping clip is remembered, by name, speed and wrap mode. A
			// non-looping clip is neither played nor stored.
			if (SkipScript == true){
				if (wrapmode == "loop"){
					manmove.action.ActIsWaitingForSkpScptOff = SkipScript;
					manmove.action.action = action;
					manmove.action.speed = speed;
					manmove.action.warpmode = wrapmode;
				}
			} else {
				GetComponent<Animation>()[action].speed = speed;
				GetComponent<Animation>()[action].layer = (int)layer;
				if (wrapmode == "loop") {
					GetComponent<Animation>()[action].wrapMode = WrapMode.Loop;
				}
				else {
					// Non-looping clips are recorded in action4bobmary. While such a clip plays,
					// setmandata2unitynode stops writing body joint rotations, so the clip alone
					// drives them.
					if (wrapmode == "clampforever") {
						GetComponent<Animation>()[action].wrapMode = WrapMode.ClampForever;
						manmove.action.action4bobmary = action;
					} else {
						GetComponent<Animation>()[action].wrapMode = WrapMode.Once;
						manmove.action.action4bobmary = action;
					}
				}
				// The clip length is stored before playback starts so it is known while the clip
				// runs.
				manmove.action.length = GetComponent<Animation>()[action].length;
				// With QueueMode.PlayNow a copy of the clip starts at once, fading in over one
				// second, instead of waiting for other clips. The returned state gets the
				// requested speed, while manmove.action.speed is reset to 1.
				GetComponent<Animation>().CrossFadeQueued(action, 1.0f, QueueMode.PlayNow).speed = speed;
				manmove.action.trigger = true;
				manmove.action.status = true;
				manmove.action.speed = 1.0f;
				manmove.action.action = action;
			}
		}
	}
	
	public void setActionAsync (bool wait)
	{
		manmove.action.wait = wait;
	}
	
	public bool getActionAsync()
	{
		return manmove.action.wait;
	}
	
	public bool getStatusAction ()
	{
		// Refreshes the status from the Animation component before returning it, so the status
		// turns false when the clip stops by itself.
		manmove.action.status = GetComponent<Animation>().IsPlaying(manmove.action.action);
		return manmove.action.status;
	}

	public bool getStatusAction4bobmary ()
	{
		return GetComponent<Animation>().IsPlaying(manmove.action.action4bobmary);
	}
	
	public void Visible (bool onoff)
	{
		// Shows or hides every renderer under the character without touching animation or channel
		// state.
		Renderer[] unityall = GetComponentsInChildren<Renderer>();
		foreach (Renderer r in unityall)
		{
			r.enabled = onoff;
		}
	}
	
	/// <summary>
	/// calcbody turns sw into status on the next Update. While the shake is on, the chest gets a
	/// fresh random rx and ry each frame within ±0.75 × degree (a random value from −0.5 to 0.5,
	/// times degree, times 1.5).
	/// </summary>
	public void Shake (bool sw, float degree)
	{
		manmove.shake.trigger = true;
		manmove.shake.status = true;
		manmove.shake.sw = sw;
		manmove.shake.degree = degree;
	}

    //type は normal か dance
	public void Swing (bool sw, float speed, float degree, string type)
	{
		// The stored speed includes Speed_all. pretype is reset to "normal" here and calcbody
		// overwrites it with the running type. The fade-out after switching off reads pretype to
		// choose between decaying chest angles and decaying root sway.
		speed = speed * Speed_all;
		manmove.swing.sw = sw;
		manmove.swing.trigger = true;
		manmove.swing.status = true;
		manmove.swing.speed = speed;
		manmove.swing.degree = degree;
		manmove.swing.type = type;
		manmove.swing.pretype = "normal";
	}
	
	/// <summary>
	/// Tilts the whole body toward absolute root angles rx and rz in degrees. calcbody eases the
	/// tilt in and turns it into a root offset. skipscript stores speed 1000.
	/// </summary>
	public void Tumble (float rx, float rz, float speed, bool skipscript)
	{
		speed = speed * Speed_all;
		manmove.tumble.trigger = true;
		manmove.tumble.status = true;
		manmove.tumble.rx = rx;
		manmove.tumble.rz = rz;
		if(!skipscript){
			manmove.tumble.speed = speed;
		}else{
			manmove.tumble.speed = 1000;
		}
	}
	
	public void setTumbleAsync (bool wait)
	{
		manmove.tumble.wait = wait;
	}
	
	public bool getTumbleAsync()
	{
		return manmove.tumble.wait;
	}
	
	public bool getStatusTumble ()
	{
		return manmove.tumble.status;
	}
	
	/// <summary>
	/// Switching off sets the target degree to 0. calchead then eases the mouth shut and snaps its
	/// offsets to exactly zero once the gaps are tiny.
	/// </summary>
	public void OpenMouth (bool sw, float degree, float speed, bool skipscript)
	{
		speed = speed * Speed_all;
		manmove.openmouth.trigger = true;
		manmove.openmouth.status = true;
		if (sw == false) {
			manmove.openmouth.degree = 0.0f;
		}else {
			manmove.openmouth.degree = degree;
		}
		if(!skipscript){
			manmove.openmouth.speed = speed;
		}else{
			manmove.openmouth.speed = 1000;
		}
	}
	
	public void setOpenMouthAsync (bool wait)
	{
		manmove.openmouth.wait = wait;
	}
	
	public bool getOpenMouthAsync()
	{
		return manmove.openmouth.wait;
	}
	
	public bool getStatusOpenMouth ()
	{
		return manmove.openmouth.status;
	}
	
	/// <summary>
	/// Rotates the root yaw. With mode "relative", d is added to the current yaw when calcbody
	/// consumes the trigger; any other mode treats d as an absolute yaw.
	/// </summary>
	public void Turn (float d, float speed, string type, string mode, bool skipscript)
	{
		speed = speed * Speed_all;
		manmove.turn.trigger = true;
		manmove.turn.status = true;
		manmove.turn.d = d;
		manmove.turn.type = type;
		manmove.turn.mode = mode;
		if(!skipscript){
			manmove.turn.speed = speed;
		}else{
			manmove.turn.speed = 1000;
		}
	}
	
	public void setTurnAsync (bool wait)
	{
		manmove.turn.wait = wait;
	}
	
	public bool getTurnAsync()
	{
		return manmove.turn.wait;
	}
	
	public bool getStatusTurn ()
	{
		return manmove.turn.status;
	}
	
	/// <summary>
	/// With skipscript nothing is triggered, so no bow happens and the bow status is left as it
	/// was.
	/// </summary>
	public void Bow (float speed, float level, string type, bool skipscript)
	{
		speed = speed * Speed_all;
		if(!skipscript){
			manmove.bow.trigger = true;
			manmove.bow.status = true;
			manmove.bow.speed = speed;
			manmove.bow.level = level;
			manmove.bow.type = type;
		}
	}
	
	public void setBowAsync (bool wait)
	{
		manmove.bow.wait = wait;
	}
	
	public bool getBowAsync()
	{
		return manmove.bow.wait;
	}
	
	public bool getStatusBow ()
	{
		return manmove.bow.status;
	}

    /// <summary>
    /// Routes by model.blend_shape. Blend-shape models look the type up as a blend-shape name. Bone
    /// models map a fixed list of names to E_CHARACTER_EXPRESSION_TYPE, and any other name falls
    /// back to neutral.
    /// </summary>
    public void Expression(string type, float degree, float speed, bool skipscript)
    {
        if (model.blend_shape == true)
        {
            ExpressionBlendshape(type, degree, speed, skipscript);
        }
        else
        {
            E_CHARACTER_EXPRESSION_TYPE parseExp;
            if (type == "neutral") parseExp = E_CHARACTER_EXPRESSION_TYPE.ECET_NEUTRAL;
            else if (type == "happy") parseExp = E_CHARACTER_EXPRESSION_TYPE.ECET_HAPPY;
            else if (type == "fear") parseExp = E_CHARACTER_EXPRESSION_TYPE.ECET_FEAR;
            else if (type == "angry") parseExp = E_CHARACTER_EXPRESSION_TYPE.ECET_ANGRY;
            else if (type == "sad") parseExp = E_CHARACTER_EXPRESSION_TYPE.ECET_SAD;
            else if (type == "surprise") parseExp = E_CHARACTER_EXPRESSION_TYPE.ECET_SURPRISE;
            else if (type == "disgust") parseExp = E_CHARACTER_EXPRESSION_TYPE.ECET_DISGUST;
            else if (type == "hatena") parseExp = E_CHARACTER_EXPRESSION_TYPE.ECET_HATENA;
            else if (type == "komatta") parseExp = E_CHARACTER_EXPRESSION_TYPE.ECET_KOMATTA;
            else if (type == "maitta") parseExp = E_CHARACTER_EXPRESSION_TYPE.ECET_MAITTA;
            else if (type == "laugh") parseExp = E_CHARACTER_EXPRESSION_TYPE.ECET_LAUGH;
            else if (type == "cool") parseExp = E_CHARACTER_EXPRESSION_TYPE.ECET_COOL;
            else if (type == "kiai") parseExp = E_CHARACTER_EXPRESSION_TYPE.ECET_KIAI;
            else parseExp = E_CHARACTER_EXPRESSION_TYPE.ECET_NEUTRAL;
            ExpressionBone(parseExp, degree, speed, skipscript);
        }             
    }

    //blendshapeを使ってexpresionを行う場合に使う
    public void ExpressionBlendshape(string type, float degree, float speed, bool skipscript)
    {
        // Finds the blend shape whose name equals type by linear search. If none matches, id ends
        // equal to numBlendshape and the call returns without changing any state. skipscript
        // stores speed 100000, which calcexpressionBlendshape clamps to a per-frame fraction of 1,
        // so the full weight is applied in one frame.
        speed = speed * Speed_all;
        int id = 0;
        for (id = 0; id < numBlendshape; id++)
        {
            if (((blendshapeDb)blendshapedb[id]).name == type)
            {
                break;
            }
        }
        if (id == numBlendshape) return;
        manmove.expression.id = id;
        manmove.expression.trigger = true;
        manmove.expression.status = true;
        manmove.expression.degree = degree;
        manmove.expression.speed = speed;
        if (skipscript)
        {
            manmove.expression.speed = 100000.0f;
        }
    }

    public void deleteBlendshapeAll()
    {

    }

    //ボーンを動かしてexpression
    public void ExpressionBone(E_CHARACTER_EXPRESSION_TYPE type, float degree, float speed, bool skipscript)
    {
        // Starts a bone expression. expressionEnd is replaced with a fresh array, so every face
        // bone counts as unfinished. The Lerp factor becomes speed × 0.1, or 100000 when skipping,
        // which Vector3.Lerp clamps to 1. A 100-second timeout is set for faceMophing.
        speed = speed * Speed_all;
        manmove.expression.trigger = true;
        manmove.expression.isStarted = true;
        manmove.expression.status = true;
        manmove.expression.type = type;
        manmove.expression.degree = degree;
        manmove.expression.speed = speed;
        endMophingcount = 0;
        expressionEnd = new bool[50];
        expressionSpeedAdj = manmove.expression.speed;
        expressionSpeedAdj = manmove.expression.speed * 0.1f;
        if (skipscript)
        {
            expressionSpeedAdj = 100000.0f;
        }
        expressionTime = 100.0f;
        expressionTimer = expressionTime;       
    }
	
	public void setExpressionAsync (bool wait)
	{
		manmove.expression.wait = wait;
	}
	
	public bool getExpressionAsync()
	{
		return manmove.expression.wait;
	}
	
	public bool getStatusExpression ()
	{
		return manmove.expression.status;
	}

	/// <summary>
	/// Stores the default voice parameters that Talk falls back to through its mask. It opens a new
	/// voice only when voiceType is not "#", then passes the parameters to TTS with a first flag of
	/// false, where Talk passes true.
	/// </summary>
	public void SetVoice (
		string name, 
		string voiceType, 
		float adjustLevel, 
		float adjustLpf,
		bool useDefaultAdjustLevel, 
		bool useDefaultAdjustlpf,
		float speed,
		float pitch,
		float intonation,
		float volume, 
		float param0,
		float param1,
		float param2,
		string paramtype,
		float voicequality, 
		float styleid, 
		float lpause, 
		float mpause, 
		float spause, 
		float npause, 
		string dicid
	 ){
		manmove.talk.speed = speed;
		manmove.talk.pitch = pitch;
		manmove.talk.intonation = intonation;
		manmove.talk.volume = volume;
		manmove.talk.param0 = param0;
		manmove.talk.param1 = param1;
		manmove.talk.param2 = param2;
		manmove.talk.paramtype = paramtype;

		if (voiceType != "#"){
			tts.openTTS(voiceType, (int)styleid, adjustLevel, adjustLpf, useDefaultAdjustLevel, useDefaultAdjustlpf);
		}

		tts.setParam(false, paramtype, speed, pitch, intonation, volume, param0);
	}

	/// <summary>
	/// Plays an audio file through a TTS coroutine. lipsync scales the jaw and head response in
	/// calctalk as with Talk, and getStatusTalkfile reports the same TTS activity.
	/// </summary>
	public void Talkfile (string filename, float lipsync)
	{
		StartCoroutine(tts.PlayFile(filename));
		manmove.talk.lipsync = lipsync;
	}
	
	public void setTalkfileAsync (bool wait)
	{
		manmove.talkfile.wait = wait;
	}
	
	public bool getTalkfileAsync()
	{
		return manmove.talkfile.wait;
	}
	
	public bool getStatusTalkfile ()
	{
		return (tts.IsActive());
	}

	/// <summary>
	/// Aims head, chest or eyes at a prop. calchead reads the target position every frame when
	/// track is true, otherwise only once. The four Look overloads differ only in the target type
	/// they record, which selects how calchead obtains the position.
	/// </summary>
	public void Look (TProp target, float speed, string type, bool track, bool skipscript)
	{
        speed = speed * Speed_all;
		manmove.look.trigger = true;
		manmove.look.status = true;
        manmove.look.target = target;
        manmove.look.targettype = E_LOOK_TARGETTYPE.PROP;
		manmove.look.type = type;
		manmove.look.track = track;
		if(!skipscript){
			manmove.look.speed = speed;
		}else{
			manmove.look.speed = 1000;
		}
		m_calcDone = false;
	}
	
	public void Look (TCharacter target, float speed, string type, bool track, bool skipscript)
	{
        speed = speed * Speed_all;
		manmove.look.trigger = true;
		manmove.look.status = true;
        manmove.look.target = target;
        manmove.look.targettype = E_LOOK_TARGETTYPE.CHARACTER;
		manmove.look.type = type;
		manmove.look.track = track;
		if(!skipscript){
			manmove.look.speed = speed;
		}else{
			manmove.look.speed = 1000;
		}
		m_calcDone = false;
	}
	
	public void Look (TCamera target, float speed, string type, bool track, bool skipscript)
	{
        speed = speed * Speed_all;
		manmove.look.trigger = true;
		manmove.look.status = true;
        manmove.look.target = target;
        manmove.look.targettype = E_LOOK_TARGETTYPE.CAMERA;
		manmove.look.type = type;
		manmove.look.track = track;
		if(!skipscript){
			manmove.look.speed = speed;
		}else{
			manmove.look.speed = 1000;
		}
        m_calcDone = false;
    }
	
	/// <summary>
	/// Overload for any other target. targettype LOOKFORWARD makes calchead aim straight ahead with
	/// zero watch angles, whatever target holds.
	/// </summary>
	public void Look (System.Object target, float speed, string type, bool track, bool skipscript)
	{
        speed = speed * Speed_all;
		manmove.look.trigger = true;
		manmove.look.status = true;
        manmove.look.target = target;
        manmove.look.targettype = E_LOOK_TARGETTYPE.LOOKFORWARD;
		manmove.look.type = type;
		manmove.look.track = track;
		if(!skipscript){
			manmove.look.speed = speed;
		}else{
			manmove.look.speed = 1000;
		}
		m_calcDone = false;
	}
	
	public void setLookAsync (bool wait)
	{
		manmove.look.wait = wait;
	}
	
	public bool getLookAsync()
	{
		return manmove.look.wait;
	}
	
	public bool getStatusLook ()
	{
		return manmove.look.status;
	}
	
	/// <summary>
	/// The closed-eye time is fixed at 0.05 s. frequency scales how fast the chance of the next
	/// blink grows in the blink timer of the expression methods.
	/// </summary>
	public void Blink (bool sw, float frequency)
	{
		manmove.blink.sw = sw;
		manmove.blink.trigger = true;
		manmove.blink.status = true;
		manmove.blink.frequency = frequency;
		manmove.blink.timeclosing = 0.05f;
	}

	/// <summary>
	/// Walks to a world point. Each useDefault flag picks the model parameter (stride, raise,
	/// updown, waist level) or zero (body, arm and head swing) instead of the argument. skipscript
	/// teleports instead: the root turns to face the target, jumps onto it, and the state machine
	/// is put straight into standing.
	/// </summary>
	public void Walk (float x, float y, float z, float speed, float stride, float raise, float updown, float bodyswing, float armswing, float headswing, float waistlevel, bool skipscript,
		bool useDefaultStride,
		bool useDefaultRaise,
		bool useDefaultUpdown,
		bool useDefaultBodyswing,
		bool useDefaultArmswing,
		bool useDefaultHeadswing,
		bool useDefaultWaistlevel 
	)
	{
        speed = speed * Speed_all;
		manmove.walk.mode = 0;  //to target pos
		if(!skipscript){
			manmove.walk.trigger = true;
			manmove.walk.status = true;
			manmove.walk.x = x;
			manmove.walk.y = y;
			manmove.walk.z = z;
			manmove.walk.speed = speed;
			if (useDefaultStride) {
				manmove.walk.stride = anim_walk_stride;
			} else {
				manmove.walk.stride = stride;
			}
			if (useDefaultRaise) {
				manmove.walk.raise = anim_walk_raise;
			} else {
				manmove.walk.raise = raise;
			}
			if (useDefaultUpdown) {
				manmove.walk.updown = anim_walk_updown;
			} else {
				manmove.walk.updown = updown;
			}
			if (useDefaultBodyswing) {
				manmove.walk.bodyswing = 0;
			} else {
				manmove.walk.bodyswing = bodyswing;
			}
			if (useDefaultArmswing) {
				manmove.walk.armswing = 0;
			} else {
				manmove.walk.armswing = armswing;
			}
			if (useDefaultHeadswing) {
				manmove.walk.headswing = 0;
			} else {
				manmove.walk.headswing = headswing;
			}
			if (useDefaultWaistlevel) {
				manmove.walk.waistlevel = anim_walk_waistlevel;
			} else {
				manmove.walk.waistlevel = waistlevel;
			}
		} else {
			manmove.walk.status = false;
			float xx = x - mandata.node[0].mx;
			float zz = z - mandata.node[0].mz;
			// Heading from the current position to the target, in degrees. The ±360 correction
			// keeps the new yaw within 180 degrees of the current one. For example, current yaw
			// 170 and heading −170 give 190, a 20-degree turn instead of 340.
			float d = (Mathf.Atan2(xx, zz)) * RADTODEG;
			float dd = d - (mandata.node[0].ry);	
			if (dd < -180) d = d + 360;
			else if (dd > 180) d = d - 360;
			mandata.node[0].ry = d;
			mandata.node[0].mx = x;
			mandata.node[0].mz = z;
			manmove.smachine.state = E_SMACHINE_STATE.STOPPING;
			manmove.smachine.command = E_SMACHINE_COMMAND.DUMMY;
		}
	}

	/// <summary>
	/// Walks a number of steps instead of walking to a point. A negative count walks backwards,
	/// because calcwalk negates both stride and count. skipscript does not teleport here; it only
	/// raises the speed to 1000, so each state-machine phase runs at the clamped maximum rate.
	/// </summary>
	public void Walk (int step, float speed, float stride, float raise, float updown, float bodyswing, float armswing, float headswing, float waistlevel, bool skipscript,
		bool useDefaultStride,
		bool useDefaultRaise,
		bool useDefaultUpdown,
		bool useDefaultBodyswing,
		bool useDefaultArmswing,
		bool useDefaultHeadswing,
		bool useDefaultWaistlevel 
	)
	{
        speed = speed * Speed_all;
		manmove.walk.mode = 1;  //to target step
		manmove.walk.trigger = true;
		manmove.walk.status = true;
		manmove.walk.step = step;
		manmove.walk.speed = speed;
		if (useDefaultStride) {
			manmove.walk.stride = anim_walk_stride;
		} else {
			manmove.walk.stride = stride;
		}
		if (useDefaultRaise) {
			manmove.walk.raise = anim_walk_raise;
		} else {
			manmove.walk.raise = raise;
		}
		if (useDefaultUpdown) {
			manmove.walk.updown = anim_walk_updown;
		} else {
			manmove.walk.updown = updown;
		}
		if (useDefaultBodyswing) {
			manmove.walk.bodyswing = 0;
		} else {
			manmove.walk.bodyswing = bodyswing;
		}
		if (useDefaultArmswing) {
			manmove.walk.armswing = 0;
		} else {
			manmove.walk.armswing = armswing;
		}
		if (useDefaultHeadswing) {
			manmove.walk.headswing = 0;
		} else {
			manmove.walk.headswing = headswing;
		}
		if (useDefaultWaistlevel) {
			manmove.walk.waistlevel = anim_walk_waistlevel;
		} else {
			manmove.walk.waistlevel = waistlevel;
		}
		if(skipscript){
			manmove.walk.speed = 1000;
		}
	}
	
	public void setWalkAsync (bool wait)
	{
		manmove.walk.wait = wait;
	}

	public bool getWalkAsync()
	{
		return manmove.walk.wait;
	}
	
	public bool getStatusWalk()
	{
		return manmove.walk.status;
	}
	
	/// <summary>
	/// Takes one step to a world point. Types "normal" and "cross" choose opposite legs for the
	/// same target. skipscript teleports the root to x and z without changing its yaw.
	/// </summary>
	public void Step (float x, float y, float z, float speed, float raise, string type, float updown, float bodyswing, float armswing, float headswing, float waistlevel, bool skipscript,
		bool useDefaultRaise,
		bool useDefaultUpdown,
		bool useDefaultBodyswing,
		bool useDefaultArmswing,
		bool useDefaultHeadswing,
		bool useDefaultWaistlevel 
	)
	{
        speed = speed * Speed_all;
		if(!skipscript){
			manmove.step.trigger = true;
			manmove.step.status = true;
			manmove.step.x = x;
			manmove.step.y = y;
			manmove.step.z = z;
			manmove.step.speed = speed;
			manmove.step.type = type;
			if (useDefaultRaise) {
				manmove.step.raise = anim_walk_raise;
			} else {
				manmove.step.raise = raise;
			}
			if (useDefaultUpdown) {
				manmove.step.updown = anim_walk_updown;
			} else {
				manmove.step.updown = updown;
			}
			if (useDefaultBodyswing) {
				manmove.step.bodyswing = 0;
			} else {
				manmove.step.bodyswing = bodyswing;
			}
			if (useDefaultArmswing) {
				manmove.step.armswing = 0;
			} else {
				manmove.step.armswing = armswing;
			}
			if (useDefaultHeadswing) {
				manmove.step.headswing = 0;
			} else {
				manmove.step.headswing = headswing;
			}
			if (useDefaultWaistlevel) {
				manmove.step.waistlevel = anim_walk_waistlevel;
			} else {
				manmove.step.waistlevel = waistlevel;
			}
		} else {
			manmove.step.status = false;
			mandata.node[0].mx = x;
			mandata.node[0].mz = z;
			manmove.smachine.state = E_SMACHINE_STATE.STOPPING;
			manmove.smachine.command = E_SMACHINE_COMMAND.DUMMY;
		}
	}
	
	public void setStepAsync (bool wait)
	{
		manmove.step.wait = wait;
	}
	
	public bool getStepAsync()
	{
		return manmove.step.wait;
	}
	
	public bool getStatusStep ()
	{
		return manmove.step.status;
	}
	
	/// <summary>
	/// Without skipscript, the state machine is commanded to stop after its current phase. With
	/// skipscript the state becomes standing at once and no stop channel runs.
	/// </summary>
	public void Stop(float speed, bool skipscript)
	{
        speed = speed * Speed_all;
		if(!skipscript){
			manmove.stop.trigger = true;
			manmove.stop.status = true;
		} else {
			manmove.stop.status = false;
			manmove.smachine.state = E_SMACHINE_STATE.STOPPING;
			manmove.smachine.command = E_SMACHINE_COMMAND.DUMMY;
		}
	}
	
	public void setStopAsync (bool wait)
	{
		manmove.stop.wait = wait;
	}
	
	public bool getStopAsync()
	{
		return manmove.stop.wait;
	}

	public bool getStatusStop ()
	{
		return manmove.stop.status;
	}

	/// <summary>
	/// Hip level and hip position default to the scaled model parameters. The state machine lowers
	/// the hip linearly over one phase. skipscript stores speed 1000 instead of placing the
	/// character seated.
	/// </summary>
	public void Sit (float speed, float hiplevel, float hipposition, bool skipscript,
		bool useDefaultHiplevel,
		bool useDefaultHipposition)
	{
        speed = speed * Speed_all;
		manmove.sit.trigger = true;
		manmove.sit.status = true;
		if (useDefaultHiplevel) {
			manmove.sit.hiplevel = anim_sit_hiplevel;
		} else {
			manmove.sit.hiplevel = hiplevel;
		}
		if (useDefaultHipposition) {
			manmove.sit.hipposition = anim_sit_hipposition;
		} else {
			manmove.sit.hipposition = hipposition;
		}

		if(!skipscript){
			manmove.sit.speed = speed;
		}else{
			manmove.sit.speed = 1000;
		}
	}
	
	public void setSitAsync (bool wait)
	{
		manmove.sit.wait = wait;
	}
	
	public bool getSitAsync()
	{
		return manmove.sit.wait;
	}
	
	public bool getStatusSit ()
	{
		return manmove.sit.status;
	}
	
	/// <summary>
	/// From sitting, the state machine raises the hip linearly over one phase. From standing the
	/// command makes no state change.
	/// </summary>
	public void Stand (float speed, bool skipscript)
	{
        speed = speed * Speed_all;
		manmove.stand.trigger = true;
		manmove.stand.status = true;
		if (!skipscript) {
			manmove.stand.speed = speed;
		}else{
			manmove.stand.speed = 1000;
		}
	}
	
	public void setStandAsync (bool wait)
	{
		manmove.stand.wait = wait;
	}
	
	public bool getStandAsync()
	{
		return manmove.stand.wait;
	}
	
	public bool getStatusStand ()
	{
		return manmove.stand.status;
	}

	/// <summary>
	/// Sets the landing point. "absolute" takes x, y, z and d as given. "relative" adds them to the
	/// current root x and z, the ground level and the yaw. Any other mode is treated as absolute.
	/// height is the rise above the starting ground level at mid-jump.
	/// </summary>
	public void Jump (float x, float y, float z, float d, float height, float speed, float spin, string mode, bool skipscript)
	{
        speed = speed * Speed_all;
		manmove.jump.trigger = true;
		manmove.jump.status = true;
		if (mode == "absolute") {
			manmove.jump.x = x;
			manmove.jump.y = y;
			manmove.jump.z = z;
			manmove.jump.d = d;
		} else {
			if (mode == "relative") {
				manmove.jump.x = mandata.node[0].mx + x;
				manmove.jump.y = glevel + y;
				manmove.jump.z = mandata.node[0].mz + z;
				manmove.jump.d = mandata.node[0].ry + d;
			} else {
				manmove.jump.x = x;
				manmove.jump.y = y;
				manmove.jump.z = z;
				manmove.jump.d = d;
			}
		}
		manmove.jump.height = height;
		manmove.jump.spin = spin;
		if(!skipscript){
			manmove.jump.speed = speed;
		}else{
			manmove.jump.speed = 1000;
		}
	}
	
	public void setJumpAsync (bool wait)
	{
		manmove.jump.wait = wait;
	}
	
	public bool getJumpAsync()
	{
		return manmove.jump.wait;
	}
	
	public bool getStatusJump ()
	{
		return manmove.jump.status;
	}

	/// <summary>
	/// Starts a ballistic move of the root. calcbody hands the current root position and these
	/// values to TMove.initThrow, follows the throw each frame, and sets glevel to ylevel when the
	/// throw ends.
	/// </summary>
	public void MoveThrow(float vx, float vy, float vz, float v0, float ylevel, float bounce, float gravity)
    {
		manmove.move.trigger = true;
		manmove.move.status = true;
		manmove.move.type = E_CHARACTER_MOVE_TYPE.ECMT_THROW;
		manmove.move.vx = vx;
		manmove.move.vy = vy;
		manmove.move.vz = vz;
		manmove.move.v0 = v0;
		manmove.move.ylevel = ylevel;
		manmove.move.bounce = bounce;
		manmove.move.gravity = gravity;
        return;
	}

	/// <summary>
	/// Moves and rotates the root. An axis whose flag is EPPI_OMITTED is never written. skipscript
	/// sets the given axes at once and leaves the channel idle. Otherwise calcbody starts the
	/// position and rotation helpers, with speed passed as EPPT_NUMBER_SECOND.
	/// </summary>
	public void Move (
		float x, 
		float y, 
		float z, 
		float rx, 
		float ry, 
		float rz, 
		float speed, 
		E_CHARACTER_MOVE_TYPE type, 
		E_PARSER_PARAMETER_IS   flagx,
		E_PARSER_PARAMETER_IS   flagy,
		E_PARSER_PARAMETER_IS   flagz,
		E_PARSER_PARAMETER_IS   flagrx,
		E_PARSER_PARAMETER_IS   flagry,
		E_PARSER_PARAMETER_IS   flagrz,
		bool skipscript)
	{
		manmove.move.x = x;
		manmove.move.y = y;
		manmove.move.z = z;
		manmove.move.rx = rx;
		manmove.move.ry = ry;
		manmove.move.rz = rz;
		manmove.move.flagx = flagx;
		manmove.move.flagy = flagy;
		manmove.move.flagz = flagz;
		manmove.move.flagrx = flagrx;
		manmove.move.flagry = flagry;
		manmove.move.flagrz = flagrz;
		manmove.move.speed = speed;
		manmove.move.type = type;

		if(skipscript){
			manmove.move.trigger = false;
			manmove.move.status = false;
			if(manmove.move.flagx != E_PARSER_PARAMETER_IS.EPPI_OMITTED){
				mandata.node[0].mx = x;
			}
			if(manmove.move.flagy != E_PARSER_PARAMETER_IS.EPPI_OMITTED){
				mandata.node[0].my = y;
			}
			if(manmove.move.flagz != E_PARSER_PARAMETER_IS.EPPI_OMITTED){
				mandata.node[0].mz = z;
			}
			if(manmove.move.flagrx != E_PARSER_PARAMETER_IS.EPPI_OMITTED){
				mandata.node[0].rx = rx;
			}
			if(manmove.move.flagry != E_PARSER_PARAMETER_IS.EPPI_OMITTED){
				mandata.node[0].ry = ry;
			}
			if(manmove.move.flagrz != E_PARSER_PARAMETER_IS.EPPI_OMITTED){
				mandata.node[0].rz = rz;
			}
		}else{
			manmove.move.trigger = true;
			manmove.move.status = true;
		}
	}
	
	public void setMoveAsync(bool w)
	{
		manmove.move.wait = w;
	}
	
	public bool getMoveAsync()
	{
		return manmove.move.wait;
	}
	
	public bool getStatusMove ()
	{
		return manmove.move.status;
	}
	
	/// <summary>
	/// Unknown pose names are ignored without changing any state. When skipping, uniform and
	/// gravity poses get speed 0 and servo poses get 1000. calcpose turns a servo speed into a
	/// per-frame fraction that clamps at 1.
	/// </summary>
	public void Pose (string pose, float speed, string type, bool skipscript)
	{
        speed = speed * Speed_all;
        int poseid = m_pPose.getPoseID(pose);
        if (poseid != -1)
        {
            manmove.pose.posetype = "SPECIFIEDPOSE";
            manmove.pose.poseid = poseid;
            manmove.pose.trigger = true;
            manmove.pose.status = true;
        }else{
			return;
		}
		manmove.pose.type = type;

		if (!skipscript) {
			manmove.pose.speed = speed;
		} else if (type == "uniform" || type == "gravity") {
			manmove.pose.speed = 0;
		} else {
			manmove.pose.speed = 1000;
		}
    }
	
	public void setPoseAsync (bool w)
	{
		manmove.pose.wait = w;
	}
	
	public bool getPoseAsync()
	{
		return manmove.pose.wait;
	}
	
	public bool getStatusPose ()
	{
		return manmove.pose.status;
	}

	/// <summary>
	/// Adds one joint's data to a named pose, creating the pose id on first use. The current
	/// mandata is passed along with the relative flag to TPose.addData.
	/// </summary>
	public void Definepose (string pose, string joint, float rx, float ry, float rz, float mx, float my, float mz, int flagrx, int flagry, int flagrz, int flagmx, int flagmy, int flagmz, bool relative)
	{
		int poseid;
		poseid = m_pPose.getPoseID(pose);
		if(poseid == -1){
			poseid = m_pPose.makePoseID(pose);
		}
		m_pPose.addData(poseid, joint, rx, ry, rz, mx, my, mz, flagrx, flagry, flagrz, flagmx, flagmy, flagmz, mandata, relative);
	}
	
	public void deletePoseAll ()
	{
		m_pPose.deleteAllPose();
	}
	
	/// <summary>
	/// Unknown sequence names are ignored. calcpose then plays the sequence's poses one after
	/// another, each scaled by speed.
	/// </summary>
	public void Sequencepose (string sequencepose, float speed, bool skipscript)
	{
        speed = speed * Speed_all;
        int sequenceposeid = m_pPose.getSequenceposeID(sequencepose);
        if (sequenceposeid != -1)
        {
            manmove.sequencepose.sequenceposeid = sequenceposeid;
            manmove.sequencepose.trigger = true;
            manmove.sequencepose.status = true;
        }
        else
        {
            return;
        }

        if (skipscript == false)
        {
            manmove.sequencepose.speed = speed;
        }
        else
        {
            manmove.sequencepose.speed = 1000;
        }
    }

    public void setSequenceposeAsync(bool w)
	{
		manmove.sequencepose.wait = w;
	}
	
	public bool getSequenceposeAsync()
	{
		return manmove.sequencepose.wait;
	}
	
	public bool getStatusSequencepose ()
	{
		return manmove.sequencepose.status;
	}
	
	/// <summary>
	/// The sequence name is registered even when the pose name is unknown; only the entry is
	/// skipped then.
	/// </summary>
	public void Definesequencepose (string sequencepose, string pose, float speed, string type)
	{
		int sequenceposeid;
		sequenceposeid = m_pPose.getSequenceposeID(sequencepose);
		if(sequenceposeid == -1){
			sequenceposeid = m_pPose.makeSequenceposeID(sequencepose);
		}
		int poseid;
		poseid = m_pPose.getPoseID(pose);
		if(poseid == -1){
			return;
		}
        m_pPose.addSequenceposeData(sequenceposeid, poseid, speed, type);
    }

	public void deleteSequenceposeAll ()
	{
		m_pPose.deleteAllSequencepose();
	}
	
    /// <summary>
    /// Starts a clip from the given TMocap, which replaces m_pMocap; any other object type makes
    /// the cast throw InvalidCastException. from and to are clamped to the clip's frames. With 100
    /// frames, from −5 gives 0, to 150 gives 99, and a negative to means the last frame, 99.
    /// jointignored names a single joint or "LowerBody", whose rotations are zeroed during
    /// playback.
    /// </summary>
    public void Mocap (System.Object mocapdb, string motion, float preresettime, float resettime, string stopmode, float yscale, float xzscale, float speed, int repeat, int from, int to, bool ydiff, string jointignored, bool skipscript)
	{
        speed = speed * Speed_all;
        m_pMocap = (TMocap)mocapdb;
        int id = m_pMocap.getMocapID(motion);
        if (id != -1){
			manmove.mocap.trigger = true;
			manmove.mocap.status = true;
			manmove.mocap.id = id;
			manmove.mocap.preresettime = preresettime;
			manmove.mocap.resettime = resettime;
			manmove.mocap.stopmode = stopmode;
			manmove.mocap.yscale = yscale;
			manmove.mocap.xzscale = xzscale;
			manmove.mocap.speed = speed;
			manmove.mocap.repeat = repeat;
			manmove.mocap.skipscript = skipscript;
			int total = m_pMocap.getFrameCount(id);
			if (from < 0) manmove.mocap.from = 0;
			else if (from >= total) manmove.mocap.from = total - 1;
			else manmove.mocap.from = from;
			if (to < 0) manmove.mocap.to = total - 1;
			else if (to >= total) manmove.mocap.to = total - 1;
			else manmove.mocap.to = to;
			manmove.mocap.ydiff = ydiff;
			for (int i=0;i<40;i++){
				manmove.mocap.jointignored[i] = false;
			}
			if (jointignored == "Root") manmove.mocap.jointignored[(int)E_NODE.root] = true;
			if (jointignored == "LeftThigh") manmove.mocap.jointignored[(int)E_NODE.lhip] = true;
			if (jointignored == "LeftShin") manmove.mocap.jointignored[(int)E_NODE.lknee] = true;
			if (jointignored == "LeftFoot") manmove.mocap.jointignored[(int)E_NODE.lankle] = true;
			if (jointignored == "RightThigh") manmove.mocap.jointignored[(int)E_NODE.rhip] = true;
			if (jointignored == "RightShin") manmove.mocap.jointignored[(int)E_NODE.rknee] = true;
			if (jointignored == "RightFoot") manmove.mocap.jointignored[(int)E_NODE.rankle] = true;
			if (jointignored == "Chest") manmove.mocap.jointignored[(int)E_NODE.chest] = true;
			if (jointignored == "LeftUpperArm") manmove.mocap.jointignored[(int)E_NODE.lshoulder] = true;
			if (jointignored == "LeftLowerArm") manmove.mocap.jointignored[(int)E_NODE.lelbow] = true;
			if (jointignored == "LeftHand") manmove.mocap.jointignored[(int)E_NODE.lwrist] = true;
			if (jointignored == "RightUpperArm") manmove.mocap.jointignored[(int)E_NODE.rshoulder] = true;
			if (jointignored == "RightLowerArm") manmove.mocap.jointignored[(int)E_NODE.relbow] = true;
			if (jointignored == "RightHand") manmove.mocap.jointignored[(int)E_NODE.rwrist] = true;
			if (jointignored == "Neck") manmove.mocap.jointignored[(int)E_NODE.neck] = true;
			if (jointignored == "Head") manmove.mocap.jointignored[(int)E_NODE.head] = true;
			if (jointignored == "Jaw") manmove.mocap.jointignored[(int)E_NODE.jaw] = true;
			if (jointignored == "LowerBody") {
				manmove.mocap.jointignored[(int)E_NODE.root] = true;
				manmove.mocap.jointignored[(int)E_NODE.lhip] = true;
				manmove.mocap.jointignored[(int)E_NODE.lknee] = true;
				manmove.mocap.jointignored[(int)E_NODE.lankle] = true;
				manmove.mocap.jointignored[(int)E_NODE.rhip] = true;
				manmove.mocap.jointignored[(int)E_NODE.rknee] = true;
				manmove.mocap.jointignored[(int)E_NODE.rankle] = true;
			}
		}else{
			return;
		}
	}
	
	public void setMocapAsync (bool w)
	{
		manmove.mocap.wait = w;
	}
	
	public bool getMocapAsync()
	{
		return manmove.mocap.wait;
	}
	
	public bool getStatusMocap ()
	{
		return manmove.mocap.status;
	}
	
	/// <summary>
	/// Speech-driven body motion. calctalk scans type for keywords, so "stress arm" enables both.
	/// degree scales every gesture amplitude and speed every rate.
	/// </summary>
	public void Gesture (bool sw, string type, float degree, float speed)
	{
        speed = speed * Speed_all;
		manmove.gesture.trigger = true;
		manmove.gesture.status = true;
		manmove.gesture.sw = sw;
		manmove.gesture.degree = degree;
		manmove.gesture.speed = speed;
		manmove.gesture.type = type;
	}
	
	/// <summary>
	/// Only stores the switch and type; GetAutogestureSwitch reads them back.
	/// </summary>
	public void Autogesture (bool sw, string type)
	{
		manmove.autogesture.status = sw;
		manmove.autogesture.type = type;
	}
	
	public bool GetAutogestureSwitch(){
		return manmove.autogesture.status;
	}

	/// <summary>
	/// The order matters. The head, body and walk steps write into manmove.pose.mandata and the
	/// root. calcpose may then move joints toward a pose, and calcmocap fills the rotation buffer.
	/// The face steps run next, and composemove sums everything into mandata last, ready for
	/// LateUpdate.
	/// </summary>
	void Update ()
	{
		// Frame-rate factor: 1.0 at 60 fps and 2.0 at 30 fps. Per-frame increments and approach
		// fractions are multiplied by it, so motion speed does not depend on frame rate.
		vrate = Time.deltaTime * 60.0f;
		
		calctalk();
		calchead();
		calcbody();
		calcwalk();
		
		calcpose();
		calcmocap();
		calcexpression();
        faceMophing();
        blendShape();
        composeblink();
		
		composemove();
	}

	/// <summary>
	/// Runs after Unity has evaluated Animation clips for the frame, so the rotations written here
	/// replace the clip values on the joints it touches.
	/// </summary>
	void LateUpdate()
	{
		setmandata2unitynode();
	}

	/// <summary>
	/// Turns speech into motion. The lip-sync level drives jaw and head offsets, and the gesture
	/// channel derives chest, head and arm offsets from the lip-sync and audio levels. composemove
	/// adds all of these.
	/// </summary>
	public void calctalk ()
	{	
		// The lip-sync level is refreshed only while audio plays. Otherwise the previous
		// tts.lipsync value stays in use.
		if(GetComponent<AudioSource>().isPlaying){
			tts.GetLipsync();
		}
		// Jaw and head offsets scale with the speech level. For example, jaw parameter 10, level
		// 0.5 and talk lipsync 1 give 5. If the magnitude exceeds the magnitude of the configured
		// limit, the limit value itself is used, with its own sign.
		manmove.talk.jaw = anim_lipsync_jaw * tts.lipsync * manmove.talk.lipsync;
		manmove.talk.head = anim_lipsync_head * tts.lipsync * manmove.talk.lipsync;
		if(Mathf.Abs(manmove.talk.jaw)>Mathf.Abs(anim_lipsync_jaw_limit)){
			manmove.talk.jaw = anim_lipsync_jaw_limit;
		}
		if(Mathf.Abs(manmove.talk.head)>Mathf.Abs(anim_lipsync_head_limit)){
			manmove.talk.head = anim_lipsync_head_limit;
		}

		// Converts the gesture settings once per trigger. Fixed multiples of degree and speed give
		// each sub-motion's amplitude and rate. Each keyword found in type sets a bit: stress 1,
		// arm 2, tiltleft 4, tiltright 8, swing 16, twist 32, pitch 64. For example, "stress
		// twist" gives 0x21. A null type selects stress and arm, 0x03.
		if (manmove.gesture.trigger) {
			manmove.gesture.trigger = false;
			manmove.gesture.itype = 0;
			manmove.gesture.degreestress = 4.0f * manmove.gesture.degree;
			manmove.gesture.speedstress = 0.03f * manmove.gesture.speed;
			manmove.gesture.degreearm1 = 60.0f * manmove.gesture.degree;
			manmove.gesture.degreearm2 = 60.0f * manmove.gesture.degree;
			manmove.gesture.speedarm = 0.05f * manmove.gesture.speed;
			manmove.gesture.speedswing = 0.05f * manmove.gesture.speed;
			manmove.gesture.degreeswing = 8.0f * manmove.gesture.degree;
			manmove.gesture.speedtwist = 0.15f * manmove.gesture.speed;
			manmove.gesture.degreetwist = 15.0f * manmove.gesture.degree;
			manmove.gesture.speedpitch = 0.075f * manmove.gesture.speed;
			manmove.gesture.degreepitch = 20.0f * manmove.gesture.degree;
			if (manmove.gesture.type != null) {
				if (manmove.gesture.type.IndexOf("stress") != -1) {
					manmove.gesture.itype = manmove.gesture.itype | 0x00000001;
				}
				if (manmove.gesture.type.IndexOf("arm") != -1) {
					manmove.gesture.itype = manmove.gesture.itype | 0x00000002;
				}
				if (manmove.gesture.type.IndexOf("tiltleft") != -1) {
					manmove.gesture.itype = manmove.gesture.itype | 0x00000004;
				}
				if (manmove.gesture.type.IndexOf("tiltright") != -1) {
					manmove.gesture.itype = manmove.gesture.itype | 0x00000008;
				}
				if (manmove.gesture.type.IndexOf("swing") != -1) {
					manmove.gesture.itype = manmove.gesture.itype | 0x00000010;
				}
				if (manmove.gesture.type.IndexOf("twist") != -1) {
					manmove.gesture.itype = manmove.gesture.itype | 0x00000020;
				}
				if (manmove.gesture.type.IndexOf("pitch") != -1) {
					manmove.gesture.itype = manmove.gesture.itype | 0x00000040;
				}
			} else {
				manmove.gesture.itype = manmove.gesture.itype | 0x00000003;
			}
		}
		if (manmove.gesture.sw) {
			float SL0 = 0.01f;
			// Stress: when lipsync rises above 0.01 the chest pitch target becomes degreestress,
			// and when it falls back the target becomes 0. t4 eases toward that target, and the
			// head gets the opposite angle through t5.
			if ((manmove.gesture.itype & 0x00000001) != 0) {	//stress
				bool talkingnow;
				if (tts.lipsync > SL0) {
					talkingnow = true;
				}else {
					talkingnow = false;
				}
				if (manmove.gesture.talking == false & talkingnow == true) {
					manmove.gesture.dstress = manmove.gesture.degreestress;
				} else if (manmove.gesture.talking == true & talkingnow == false) {
					manmove.gesture.dstress = 0.0f;
				}
				manmove.gesture.talking = talkingnow;
				// Per-frame easing fraction, clamped to 1 so a large speed or a low frame rate
				// cannot overshoot. For example, speed 1 gives 0.03 per 60-fps frame.
				float speedstress = manmove.gesture.speedstress * vrate;
				if (speedstress > 1.0f) speedstress = 1.0f;
				float diff4 = manmove.gesture.t4 - manmove.gesture.dstress;
				manmove.gesture.t4 = manmove.gesture.t4 - speedstress * diff4;
				manmove.gesture.t5 = -manmove.gesture.t4;
			} else {
				// Unselected sub-motions decay by 20% per frame toward zero.
				manmove.gesture.t4 = manmove.gesture.t4 * 0.8f;
				manmove.gesture.t5 = manmove.gesture.t5 * 0.8f;
			}
			// Tilt uses the same speech-onset rule as stress, but reads the audio level and drives
			// sideways chest roll. Left eases t6 toward +dstress and right eases t7 toward
			// −dstress. Both share the talking and dstress fields with stress.
			if ((manmove.gesture.itype & 0x00000004) != 0) {	//tiltleft
				bool talkingnow;
				if (tts.audioLevel > SL0) {
					talkingnow = true;
				}else {
					talkingnow = false;
				}
				if (manmove.gesture.talking == false & talkingnow == true) {
					manmove.gesture.dstress = manmove.gesture.degreestress;
				} else if (manmove.gesture.talking == true & talkingnow == false) {
					manmove.gesture.dstress = 0.0f;
				}
				manmove.gesture.talking = talkingnow;
				float speedstress = manmove.gesture.speedstress * vrate;
				if (speedstress > 1.0f) speedstress = 1.0f;
				float diff6 = manmove.gesture.t6 - (manmove.gesture.dstress);
				manmove.gesture.t6 = manmove.gesture.t6 - speedstress * diff6;
			} else {
				manmove.gesture.t6 = manmove.gesture.t6 * 0.8f;
			}
			if ((manmove.gesture.itype & 0x00000008) != 0) {	//tiltright
				bool talkingnow;
				if (tts.audioLevel > SL0) {
					talkingnow = true;
				}else {
					talkingnow = false;
				}
				if (manmove.gesture.talking == false & talkingnow == true) {
					manmove.gesture.dstress = manmove.gesture.degreestress;
				} else if (manmove.gesture.talking == true & talkingnow == false) {
					manmove.gesture.dstress = 0.0f;
				}
				manmove.gesture.talking = talkingnow;
				float speedstress = manmove.gesture.speedstress * vrate;
				if (speedstress > 1.0f) speedstress = 1.0f;
				float diff7 = manmove.gesture.t7 - (-manmove.gesture.dstress);
				manmove.gesture.t7 = manmove.gesture.t7 - speedstress * diff7;
			} else {
				manmove.gesture.t7 = manmove.gesture.t7 * 0.8f;
			}
			// Arm targets follow the audio level directly. The shoulders roll by level ×
			// degreearm1, with opposite signs left and right, and the elbows bend by level ×
			// degreearm2.
			if ((manmove.gesture.itype & 0x00000002) != 0) {	//arm
				float speedarm = manmove.gesture.speedarm * vrate;
				if (speedarm > 1.0f) speedarm = 1.0f;
				float target8 = tts.audioLevel * manmove.gesture.degreearm1;
				float target9 = -tts.audioLevel * manmove.gesture.degreearm1;
				float target10 = -tts.audioLevel * manmove.gesture.degreearm2;
				float target11 = -tts.audioLevel * manmove.gesture.degreearm2;
				float diff8 = manmove.gesture.t8 - target8;
				float diff9 = manmove.gesture.t9 - target9;
				float diff10 = manmove.gesture.t10 - target10;
				float diff11 = manmove.gesture.t11 - target11;
				manmove.gesture.t8 = manmove.gesture.t8 - speedarm * diff8;
				manmove.gesture.t9 = manmove.gesture.t9 - speedarm * diff9;
				manmove.gesture.t10 = manmove.gesture.t10 - speedarm * diff10;
				manmove.gesture.t11 = manmove.gesture.t11 - speedarm * diff11;
			} else {
				manmove.gesture.t8 = manmove.gesture.t8 * 0.8f;
				manmove.gesture.t9 = manmove.gesture.t9 * 0.8f;
				manmove.gesture.t10 = manmove.gesture.t10 * 0.8f;
				manmove.gesture.t11 = manmove.gesture.t11 * 0.8f;
			}
			// swing, twist and pitch are oscillators that run roughly between −1 and 1. The rate
			// flips sign once the value passes either bound. The value advances by rate × vrate
			// while the audio level is at least 0.1, and decays by 20% per frame when it is
			// quieter.
			if ((manmove.gesture.itype & 0x00000010) != 0) {	//swing
				if (manmove.gesture.t1 > 1) {
					manmove.gesture.speedswing = -manmove.gesture.speedswing;
				}
				if (manmove.gesture.t1 < -1) {
					manmove.gesture.speedswing = -manmove.gesture.speedswing;
				}
				if (tts.audioLevel < 0.1) {
					manmove.gesture.t1 = manmove.gesture.t1 * 0.8f;
				} else {
					manmove.gesture.t1 = manmove.gesture.t1 + vrate * manmove.gesture.speedswing;
				}
			} else {
				manmove.gesture.t1 = manmove.gesture.t1 * 0.8f;
			}
			if ((manmove.gesture.itype & 0x00000020) != 0) {	//twist
				if (manmove.gesture.t2 > 1) {
					manmove.gesture.speedtwist = -manmove.gesture.speedtwist;
				}
				if (manmove.gesture.t2 < -1) {
					manmove.gesture.speedtwist = -manmove.gesture.speedtwist;
				}
				if (tts.audioLevel < 0.1) {
					manmove.gesture.t2 = manmove.gesture.t2 * 0.8f;
				} else {
					manmove.gesture.t2 = manmove.gesture.t2 + vrate * manmove.gesture.speedtwist;
				}
			} else {
				manmove.gesture.t2 = manmove.gesture.t2 * 0.8f;
			}
			if ((manmove.gesture.itype & 0x00000040) != 0) {	//pitch
				if (manmove.gesture.t3 > 1) {
					manmove.gesture.speedpitch = -manmove.gesture.speedpitch;
				}
				if (manmove.gesture.t3 < -1) {
					manmove.gesture.speedpitch = -manmove.gesture.speedpitch;
				}
				if (tts.audioLevel < 0.1) {
					manmove.gesture.t3 = manmove.gesture.t3 * 0.8f;
				} else {
					manmove.gesture.t3 = manmove.gesture.t3 + vrate * manmove.gesture.speedpitch;
				}
			} else {
				manmove.gesture.t3 = manmove.gesture.t3 * 0.8f;
			}
			// Final gesture offsets, which composemove adds to chest, head, shoulders and elbows.
			// The oscillator parts are multiplied by the current audio level, so they vanish in
			// silence.
			manmove.gesture.chest.ry = manmove.gesture.degreetwist * tts.audioLevel * manmove.gesture.t2;
			manmove.gesture.chest.rx = manmove.gesture.degreepitch * tts.audioLevel * manmove.gesture.t3 + manmove.gesture.t4;
			manmove.gesture.chest.rz = manmove.gesture.degreeswing * tts.audioLevel * manmove.gesture.t1 + manmove.gesture.t6 + manmove.gesture.t7;
			manmove.gesture.head.rx = manmove.gesture.t5;
			manmove.gesture.lshoulder.rz = manmove.gesture.t8;
			manmove.gesture.rshoulder.rz = manmove.gesture.t9;
			manmove.gesture.lelbow.rx = manmove.gesture.t10;
			manmove.gesture.relbow.rx = manmove.gesture.t11;
		}
	}

	/// <summary>
	/// Head-related channels: the spin started by "kuruon", Look and Gaze through a shared watch
	/// channel that eases head and chest toward a direction, mouth opening, and bowing. Look and
	/// Gaze both write manmove.watch, and Gaze is processed after Look, so a Gaze triggered in the
	/// same frame wins.
	/// </summary>
	public void calchead ()
	{
		//--look

        if (manmove.action.triggerkuru == true) {
            manmove.action.triggerkuru = false;
            if (manmove.action.statuskuru == true) {
                manmove.action.rothead = 0;
            }
        }
        // The spin adds 20 degrees of yaw per 60-fps frame (vrate × 40 × 0.5) to pose node 21 and
        // keeps growing without wrapping.
        if (manmove.action.statuskuru == true) {
            manmove.action.rothead += vrate * 40.0f * 0.5f;
            manmove.pose.mandata.node[21].ry = manmove.action.rothead;
        }


        // On a new Look, disablePoseMove is called on the running pose for the joints this watch
        // type turns. normal frees chest and head, faceonly the head, witheye chest, head and both
        // eyes, eyeonly the eyes.
        if (manmove.look.trigger) {
			manmove.look.trigger = false;
			manmove.look.status = true;
			manmove.look.firsttime = true;
			manmove.watch.status = true;
			manmove.watch.type = manmove.look.type;
			manmove.watch.speed = manmove.look.speed * Default_watch_speed;
			comp.swatch = 1;
			comp.twatch = 1;
            if (manmove.pose.status) {
                if (manmove.watch.type == "normal")
                {
                    m_pPose.disablePoseMove(manmove.pose.poseid, (int)E_NODE.chest);
                    m_pPose.disablePoseMove(manmove.pose.poseid, (int)E_NODE.head);
                }
                else if (manmove.watch.type == "faceonly")
                {
                    m_pPose.disablePoseMove(manmove.pose.poseid, (int)E_NODE.head);
                }
                else if (manmove.watch.type == "witheye")
                {
                    m_pPose.disablePoseMove(manmove.pose.poseid, (int)E_NODE.chest);
                    m_pPose.disablePoseMove(manmove.pose.poseid, (int)E_NODE.head);
                    m_pPose.disablePoseMove(manmove.pose.poseid, (int)E_NODE.leye);
                    m_pPose.disablePoseMove(manmove.pose.poseid, (int)E_NODE.reye);
                }
                else if (manmove.watch.type == "eyeonly")
                {
                    m_pPose.disablePoseMove(manmove.pose.poseid, (int)E_NODE.leye);
                    m_pPose.disablePoseMove(manmove.pose.poseid, (int)E_NODE.reye);
                }
            }
		}
		
		// While tracking, the target angles are recomputed every frame; otherwise only on the
		// first frame after the trigger.
		if(manmove.look.track || manmove.look.firsttime){
			float targetz = 0.0f; float targety = targetz; float targetx = targety;
			if(manmove.look.targettype == E_LOOK_TARGETTYPE.LOOKFORWARD){
				manmove.watch.rx = 0.0f;
				manmove.watch.ry = 0.0f;
				manmove.watch.rz = 0.0f;
			}else{
                if (manmove.look.target == null) {
                    targetx = 0.0f;
                    targety = 0.0f;
                    targetz = 0.0f;
                } else if (manmove.look.targettype == E_LOOK_TARGETTYPE.PROP) {
                    ((TProp)manmove.look.target).getPosition(ref targetx, ref targety, ref targetz);
                } else if (manmove.look.targettype == E_LOOK_TARGETTYPE.CAMERA) {
                    ((TCamera)manmove.look.target).getPosition(ref targetx, ref targety, ref targetz);
                    // The camera target is aimed 0.15 below its reported position.
                    targety = targety - 0.15f;
                } else if (manmove.look.targettype == E_LOOK_TARGETTYPE.CHARACTER) {
                    TCharacter target = (TCharacter)manmove.look.target;
                    target.getPosition(E_NODE.head, ref targetx, ref targety, ref targetz);
                }
                float headz = 0.0f; float heady = headz; float headx = heady;
				getPosition(E_NODE.head, ref headx, ref heady, ref headz);
				float dx = targetx - headx;
				float dy = targety - heady;
				float dz = targetz - headz;
				// Yaw from head to target in the horizontal plane, relative to the root yaw and
				// wrapped into (−180, 180). For example, a target straight along +x with root yaw
				// 30 gives 90 − 30 = 60.
				float ry = RADTODEG * (Mathf.Atan2(dx, dz))-mandata.node[0].ry;
				if(ry >= 180.0f) ry = ry - 360.0f;
				if(ry <= -180.0f) ry = ry + 360.0f;
                // fixview keeps the previous yaw. If the new yaw differs from it by more than 330
                // degrees, the yaw has crossed the ±180 seam and is negated for this frame.
                float dr = ry - manmove.look.fixview;
                if (dr < -330.0f) {
                    ry = -ry;
                }else if (dr > 330.0f) {
                    ry = -ry;
                }else {
                    dr = ry;
                }
                manmove.look.fixview = ry;
				float rry = ry;
				// Pitch comes from the height difference over the horizontal distance, with its
				// sign reversed for targets within 10 degrees of straight behind. The watch angles
				// change only when the target is more than 0.2 away horizontally, so a target
				// almost directly above or below the head leaves them as they were.
				float wrx = Mathf.Sqrt(dx*dx + dz*dz);
                float rx;
                if ((Mathf.Abs(ry - 180.0f) < 10.0f) || (Mathf.Abs(ry - -180.0f) < 10.0f ))
                {
                    rx = RADTODEG * (Mathf.Atan2(dy, wrx));
                }
                else
                {
                    rx = -RADTODEG * (Mathf.Atan2(dy, wrx));
                }
                if (wrx > 0.2f) {
					manmove.watch.rx = rx - mandata.node[0].rx;
					manmove.watch.ry = rry;
					manmove.watch.rz = 0;
				}
			}
			manmove.look.firsttime = false;
		}
		
		// Gaze copies its angles straight into watch and turns tracking off, so a running Look
		// stops following its target.
		if(manmove.gaze.trigger){
			manmove.gaze.trigger = false;
			manmove.watch.rx = manmove.gaze.rx;
			manmove.watch.ry = manmove.gaze.ry;
			manmove.watch.rz = manmove.gaze.rz;
			manmove.watch.status = true;
			manmove.watch.type = manmove.gaze.type;
			manmove.watch.speed = manmove.gaze.speed * Default_watch_speed;
			manmove.look.track = false;
			comp.swatch = 1;
			comp.twatch = 1;
            if (manmove.pose.status) {
                if (manmove.watch.type == "normal")
                {
                    m_pPose.disablePoseMove(manmove.pose.poseid, (int)E_NODE.chest);
                    m_pPose.disablePoseMove(manmove.pose.poseid, (int)E_NODE.head);
                }
                else if (manmove.watch.type == "faceonly")
                {
                    m_pPose.disablePoseMove(manmove.pose.poseid, (int)E_NODE.head);
                }
                else if (manmove.watch.type == "witheye")
                {
                    m_pPose.disablePoseMove(manmove.pose.poseid, (int)E_NODE.chest);
                    m_pPose.disablePoseMove(manmove.pose.poseid, (int)E_NODE.head);
                    m_pPose.disablePoseMove(manmove.pose.poseid, (int)E_NODE.leye);
                    m_pPose.disablePoseMove(manmove.pose.poseid, (int)E_NODE.reye);
                }
                else if (manmove.watch.type == "eyeonly")
                {
                    m_pPose.disablePoseMove(manmove.pose.poseid, (int)E_NODE.leye);
                    m_pPose.disablePoseMove(manmove.pose.poseid, (int)E_NODE.reye);
                }
            }
		}

		// Each frame the head and chest close a fraction of the gap to their share of the watch
		// angles. The head takes rrx of every angle and the chest rry. With normal (0.6 and 0.4),
		// a 50-degree yaw ends as 30 on the head and 20 on the chest. Deltas are added to pose
		// nodes 21 and 2, while watch.head and watch.chest keep the running totals.
		if(manmove.watch.status){
			float speedwatch = manmove.watch.speed * vrate;
			if (speedwatch > 1.0f) speedwatch = 1.0f;
            float rry, rrx;
            if (manmove.watch.type == "normal")
            {
                rry = 0.4f;
                rrx = 0.6f;
            }
            else if (manmove.watch.type == "faceonly")
            {
                rry = 0.0f;
                rrx = 1.0f;
            }
            else if (manmove.watch.type == "eyeonly")
            {
                rry = 0.0f;
                rrx = 0.0f;
            }
            else if (manmove.watch.type == "witheye")
            {
                rry = 0.35f;
                rrx = 0.5f;
            }
            else
            {
                rry = 0.4f;
                rrx = 0.6f;
            }
            float diffrx = manmove.watch.rx * rrx - manmove.watch.head.rx;
			float deltadiff = diffrx * speedwatch;
			manmove.pose.mandata.node[21].rx = manmove.pose.mandata.node[21].rx + deltadiff;
			manmove.watch.head.rx = manmove.watch.head.rx + deltadiff;
			float diffry = manmove.watch.ry * rrx - manmove.watch.head.ry;
			deltadiff = diffry * speedwatch;
			manmove.pose.mandata.node[21].ry = manmove.pose.mandata.node[21].ry + deltadiff;
			manmove.watch.head.ry = manmove.watch.head.ry + deltadiff;
			float diffrz = manmove.watch.rz * rrx - manmove.watch.head.rz;
			deltadiff = diffrz * speedwatch;
			manmove.pose.mandata.node[21].rz = manmove.pose.mandata.node[21].rz + deltadiff;
			manmove.watch.head.rz = manmove.watch.head.rz + deltadiff;

			float diff2 = manmove.watch.rx * rry - manmove.watch.chest.rx;
			float deltadiff2 = diff2 * speedwatch;
			manmove.watch.chest.rx = manmove.watch.chest.rx + deltadiff2;
			manmove.pose.mandata.node[2].rx = manmove.pose.mandata.node[2].rx + deltadiff2;
			float diff3 = manmove.watch.ry * rry - manmove.watch.chest.ry;
			float deltadiff3 = diff3*speedwatch;
			manmove.watch.chest.ry = manmove.watch.chest.ry + deltadiff3;
			manmove.pose.mandata.node[2].ry = manmove.pose.mandata.node[2].ry + deltadiff3;
			float diff4 = manmove.watch.rz * rry - manmove.watch.chest.rz;
			float deltadiff4 = diff4 * speedwatch;
			manmove.watch.chest.rz = manmove.watch.chest.rz + deltadiff4;
			manmove.pose.mandata.node[2].rz = manmove.pose.mandata.node[2].rz + deltadiff4;
            // Look and Gaze report finished once every remaining gap is under half a degree. watch
            // itself stays active and keeps holding the direction.
            if (
                   Math.Abs(diffrx) < 0.5f
                && Math.Abs(diffry) < 0.5f
                && Math.Abs(diffrz) < 0.5f
                && Math.Abs(diff2) < 0.5f
                && Math.Abs(diff3) < 0.5f
                && Math.Abs(diff4) < 0.5f
            ) {
                manmove.look.status = false;
                manmove.gaze.status = false;
            }
        }

		//--mouth open

		if (manmove.openmouth.trigger) {
			manmove.openmouth.trigger = false;
			manmove.openmouth.status = true;
		}
		// The mouth eases jaw and head toward degree × lipsync parameter × openmouth parameter,
		// closing speed × 0.4 × vrate of the gap per frame, clamped to 1. When all gaps are below
		// 0.001 the channel ends. If the target was zero, the offsets are set exactly to zero.
		if (manmove.openmouth.status) {
			float speedopenmouth = manmove.openmouth.speed * 0.4f * vrate;
			if (speedopenmouth > 1.0f) speedopenmouth = 1.0f;
			float degree = manmove.openmouth.degree;
			float diffjaw = degree * anim_lipsync_jaw * anim_openmouth_degree - manmove.openmouth.jaw;
			float diffhead = degree * anim_lipsync_head * anim_openmouth_degree - manmove.openmouth.head;
			float diffmouthopen = degree - manmove.openmouth.mouthopen;
			manmove.openmouth.jaw = manmove.openmouth.jaw + diffjaw * speedopenmouth;
			manmove.openmouth.head = manmove.openmouth.head + diffhead * speedopenmouth;
			manmove.openmouth.mouthopen = manmove.openmouth.mouthopen + diffmouthopen * speedopenmouth;
			if (Math.Abs(diffjaw) < 0.001f && Math.Abs(diffhead) < 0.001f && Math.Abs(diffmouthopen) < 0.001f) {
				if (manmove.openmouth.degree == 0.0f) {
					manmove.openmouth.jaw = 0.0f;
					manmove.openmouth.head = 0.0f;
					manmove.openmouth.mouthopen = 0.0f;
				}
				manmove.openmouth.status = false;
			}
		}

		if (manmove.bow.trigger) {
			manmove.bow.trigger = false;
			manmove.bow.status = true;
			manmove.bow.kk = 0.0f;
			manmove.bow.ff = 0.0f;
		}
		// Bow timeline: ff counts from 0 to 60 at speed × vrate per frame. kk rises linearly to
		// degreemaxhead at ff 30 and falls back to 0 at 60, so speed 1 at 60 fps takes one second.
		// A "normal" bow puts 0.57 × level on the head and three quarters of that on the chest;
		// other types put level on the head only.
		if (manmove.bow.status) {
			float degreemaxhead;
			if (manmove.bow.type == "normal") {
				degreemaxhead = manmove.bow.level * 0.57f;
			} else {
				degreemaxhead = manmove.bow.level * 1.0f;
			}
			float speedbow60deg = manmove.bow.speed * vrate;
			manmove.bow.ff = manmove.bow.ff + speedbow60deg;
			if (manmove.bow.ff >= 30.0f) {
				manmove.bow.kk = (60.0f - manmove.bow.ff) / 30.0f * degreemaxhead;
			} else {
				manmove.bow.kk = manmove.bow.ff / 30.0f * degreemaxhead;
			}
			manmove.bow.head.rx = manmove.bow.kk;
			if (manmove.bow.type == "normal") {
				manmove.bow.chest.rx = 0.75f * manmove.bow.kk;
			}
			if (manmove.bow.ff >= 60.0f) {
				manmove.bow.status = false;
				manmove.bow.head.rx = 0.0f;
				manmove.bow.chest.rx = 0.0f;
			}
		}
	}
	
	//get Transform.position
	public void getPosition(E_NODE nodeNum, ref float sx, ref float sy, ref float sz)
	{
        // Reads the world position of a node's bone, resolved through model.bonename and
        // TAnimCreate. If the bone is missing, the ref arguments keep what the caller passed in,
        // which the callers here set to zero.
        string nodeNumName = Enum.GetName(typeof(E_NODE), nodeNum);
        Transform tr = m_animCreate.getBoneNodeByNodeName((string)(model.bonename[nodeNumName]));
        if (tr != null) {
            sx = tr.transform.position.x;
            sy = tr.transform.position.y;
            sz = tr.transform.position.z;
        }
    }

	/// <summary>
	/// Returns six points around the head for alignment. They come from the head collider's world
	/// bounds when it has one, otherwise from a 0.2 box raised 0.09 above the head bone. If the
	/// head bone is not found, a box 0.8 above the character is used. ry returns the root yaw.
	/// </summary>
	public void getHeadAlignment(ref Vector3 v0, ref Vector3 v1, ref Vector3 v2, ref Vector3 v3, ref Vector3 v4, ref Vector3 v5, ref float ry)
	{
        Vector3 pos;
        pos.x = transform.position.x;
        pos.y = transform.position.y + 0.8f;
        pos.z = transform.position.z;
        Vector3 extents;
        extents.x = 0.2f;
        extents.y = 0.2f;
        extents.z = 0.2f;
        string nodeNumName = Enum.GetName(typeof(E_NODE), E_NODE.head);
        Transform[] unityall = GetComponentsInChildren<Transform>();
        foreach (Transform t in unityall)
        {
            if (t.name == (string)(model.bonename[nodeNumName]))
            {
                if (t.GetComponent<Collider>() != null)
                {
                    pos = t.GetComponent<Collider>().bounds.center;
                    extents = t.GetComponent<Collider>().bounds.extents;
                }else{
                   	pos = t.transform.position;
                    pos.y = pos.y + 0.09f;
                    extents.x = 0.2f;
				  	extents.y = 0.2f;
				  	extents.z = 0.2f;
                }
            }
        }
        Vector3 aa = extents;
		Vector3 aa0 = aa;
		Vector3 aa1 = aa;
		Vector3 aa2 = aa;
		aa2.x = -aa2.x;
		aa1.z = -aa1.z;
		aa0.x = -aa0.x;
		aa0.z = -aa0.z;
		Vector3 aa_ = -aa;
		Vector3 _aa = aa_;
		Vector3 aa_x = aa_;
		Vector3 aa_z = aa_;
		aa_x.x = -aa_x.x;
		aa_z.z = -aa_z.z;
		_aa.x = -_aa.x;
		_aa.z = -_aa.z;
        // With extents (ex, ey, ez) the sums reduce to the six face centres of the axis-aligned
        // box. v0 = pos − (0, ey, 0) and v5 = pos + (0, ey, 0). v1 and v2 are pos ± (ex, 0, 0). v3
        // and v4 are pos ± (0, 0, ez).
        v0 = pos + (aa_ + _aa) / 2.0f;
		v3 = pos + (aa   + aa_z) / 2.0f;
		v1 = pos + (aa   + aa_x) / 2.0f;
		v2 = pos + (aa_  + aa2 ) / 2.0f;

		v4 = pos + (aa1  + aa_ ) / 2.0f;
		v5 = pos + (aa   + aa0 ) / 2.0f;
		ry = mandata.node[0].ry;
	}

    /// <summary>
    /// Attaches obj to a joint's bone and resets its local rotation, position and scale, so it sits
    /// exactly at the bone. Returns false and leaves obj alone when the bone is not found.
    /// </summary>
    public bool addChild(E_NODE joint, GameObject obj)
    {
        string nodeNumName = Enum.GetName(typeof(E_NODE), joint);
        string boneName = (string)(model.bonename[nodeNumName]);
        Transform tr = m_animCreate.getBoneNodeByNodeName(boneName); 
        if(tr != null){
			obj.transform.parent = tr;
			obj.transform.localRotation = Quaternion.identity;
			obj.transform.localPosition = Vector3.zero;
			obj.transform.localScale = Vector3.one;
			return true;
		}
		return false;
    }
	
	/// <summary>
	/// Detaching sets the parent to null, so the object moves to the scene root and is not
	/// destroyed with the character.
	/// </summary>
	public void removeChild(GameObject obj)
	{
		if(obj == null)return;
		obj.transform.parent = null;
	}

	/// <summary>
	/// Whole-body channels: shake and swing, which write chest or root-sway offsets, Turn, which
	/// writes root yaw, tumble, which writes per-frame root rotation and offset differences, and
	/// Move or MoveThrow, which drive the root through the TMove helpers. Locals dx to drz receive
	/// the helpers' output.
	/// </summary>
	public void calcbody ()
	{
		float dx = 0.0f, dy = 0.0f, dz = 0.0f, drx = 0.0f, dry = 0.0f, drz = 0.0f;
		
		if (manmove.shake.trigger) {
			manmove.shake.trigger = false;
			if (manmove.shake.sw) {
				manmove.shake.status = true;
			}else {
				manmove.shake.status = false;
			}
		}
		// A fresh random offset each frame; switching off zeroes it at once instead of easing.
		if (manmove.shake.status) {
			float r1 = UnityEngine.Random.value - 0.5f;
			manmove.shake.chest.rx = r1 * manmove.shake.degree * Default_shake_degree;
			r1 = UnityEngine.Random.value - 0.5f;
			manmove.shake.chest.ry = -r1 * manmove.shake.degree * Default_shake_degree;
		}
		if (!manmove.shake.status) {
			manmove.shake.chest.rx = 0.0f;
			manmove.shake.chest.ry = 0.0f;
		}
		
		if (manmove.swing.trigger) {
			manmove.swing.trigger = false;
			manmove.swing.t1 = 0.0f;
			manmove.swing.t2 = 0.0f;
			if (manmove.swing.sw) {
				manmove.swing.status = true;
				manmove.swing.flagfinish = false;
			}else {
				manmove.swing.status = false;
				manmove.swing.flagfinish = true;
			}
		}
		// The normal swing advances two noise times per 60-fps frame: t1 by 0.006 × speed and t2
		// by 0.002 × speed. r0 = 50 × degree × noise(t2) varies the amplitude slowly. The three
		// chest angles read the same noise at offsets 0, 10 and 20, so they move independently.
		if (manmove.swing.status) {
			if(manmove.swing.type == "normal"){
				manmove.swing.t1 = manmove.swing.t1 + 0.003f * manmove.swing.speed * vrate * 2.0f;
				manmove.swing.t2 = manmove.swing.t2 + 0.001f * manmove.swing.speed * vrate * 2.0f;
				float r0 = 50.0f * manmove.swing.degree * GetNoise(manmove.swing.t2);
				manmove.swing.chest.rx = r0 * GetNoise(manmove.swing.t1);
				manmove.swing.chest.ry = r0 * GetNoise(manmove.swing.t1 + 10.0f);
				manmove.swing.chest.rz = r0 * GetNoise(manmove.swing.t1 + 20.0f);
			}else if (manmove.swing.type == "dance") {
				// Dance sway: t1 advances 0.16 × speed per 60-fps frame. The root sways sideways
				// by 0.05 × degree and rolls ±4 × degree degrees. It bobs between 0 and 0.06 ×
				// degree at twice that frequency. Only the per-frame differences (diffroot) reach
				// the root in composemove.
				manmove.swing.t1 = manmove.swing.t1 + 0.08f * manmove.swing.speed * vrate * 2.0f;
				manmove.swing.t2 = manmove.swing.t2 + 0.0001f * vrate;
				manmove.swing.root.mx = 0.05f * manmove.swing.degree * Mathf.Sin(manmove.swing.t1);
				manmove.swing.root.my = 0.03f * manmove.swing.degree * (1+Mathf.Sin(2*manmove.swing.t1-(Mathf.PI/2)));
				manmove.swing.root.rz = -4.0f * manmove.swing.degree * Mathf.Sin(manmove.swing.t1);
				manmove.swing.diffroot.rz = manmove.swing.root.rz - manmove.swing.preroot.rz;
				manmove.swing.diffroot.mx = manmove.swing.root.mx - manmove.swing.preroot.mx;
				manmove.swing.diffroot.my = manmove.swing.root.my - manmove.swing.preroot.my;
				manmove.swing.preroot.rz = manmove.swing.root.rz;
				manmove.swing.preroot.mx = manmove.swing.root.mx;
				manmove.swing.preroot.my = manmove.swing.root.my;
			}
			manmove.swing.pretype = manmove.swing.type;
		}

		// After switching off, the last type's offsets decay by 10% per frame. A normal swing ends
		// once all chest angles are under 0.1 degree and are then zeroed.
		if (manmove.swing.flagfinish) {
			if(manmove.swing.pretype == "normal"){
				manmove.swing.chest.rx = manmove.swing.chest.rx * 0.9f;
				manmove.swing.chest.ry = manmove.swing.chest.ry * 0.9f;
				manmove.swing.chest.rz = manmove.swing.chest.rz * 0.9f;
				if (Math.Abs(manmove.swing.chest.rx) < 0.1f && Math.Abs(manmove.swing.chest.ry) < 0.1f && Math.Abs(manmove.swing.chest.rz) < 0.1f) {
					manmove.swing.chest.rx = 0.0f;
					manmove.swing.chest.ry = 0.0f;
					manmove.swing.chest.rz = 0.0f;
					manmove.swing.flagfinish = false;
				}
			}else if (manmove.swing.pretype == "dance") {
				manmove.swing.root.mx = manmove.swing.root.mx * 0.9f;
				manmove.swing.root.my = manmove.swing.root.my * 0.9f;
				manmove.swing.root.rz = manmove.swing.root.rz * 0.9f;
				manmove.swing.diffroot.rz = manmove.swing.root.rz - manmove.swing.preroot.rz;
				manmove.swing.diffroot.mx = manmove.swing.root.mx - manmove.swing.preroot.mx;
				manmove.swing.diffroot.my = manmove.swing.root.my - manmove.swing.preroot.my;
				manmove.swing.preroot.rz = manmove.swing.root.rz;
				manmove.swing.preroot.mx = manmove.swing.root.mx;
				manmove.swing.preroot.my = manmove.swing.root.my;
				// Once the dance sway is negligible, the per-frame differences and history are
				// zeroed. Any residual offset below these thresholds stays on the root.
				if(Math.Abs(manmove.swing.root.mx) < 0.001f && Math.Abs(manmove.swing.root.my) < 0.001f && Math.Abs(manmove.swing.root.rz) < 0.1f) {
					manmove.swing.diffroot.mx = 0.0f;
					manmove.swing.diffroot.my = 0.0f;
					manmove.swing.diffroot.rz = 0.0f;
					manmove.swing.preroot.mx = 0.0f;
					manmove.swing.preroot.my = 0.0f;
					manmove.swing.preroot.rz = 0.0f;
					manmove.swing.flagfinish = false;
				}
			}
		}
		
		// Relative mode fixes the absolute target yaw once, when the trigger is consumed, so the
		// target does not move while the body turns.
		if (manmove.turn.trigger) {
			manmove.turn.trigger = false;
			manmove.turn.status = true;
			if (manmove.turn.mode == "relative") {
				manmove.turn.dabs = manmove.turn.d + mandata.node[0].ry;
			} else if (manmove.turn.mode == "absolute") {
				manmove.turn.dabs = manmove.turn.d;
			}else{
				manmove.turn.dabs = manmove.turn.d;
			}
		}
		// Each frame closes speed × 0.3 × vrate of the gap, clamped to 1. For example, speed 1 at
		// 60 fps turns a 90-degree gap by 27 degrees first, then 18.9, and ends below half a
		// degree. The target is not wrapped: from 170 to −170 the yaw passes through 0, a
		// 340-degree turn.
		if (manmove.turn.status) {
			float speedturn = manmove.turn.speed * Default_turn_speed * vrate;
			if (speedturn > 1.0f) speedturn = 1.0f;
			float diff = manmove.turn.dabs - mandata.node[0].ry;
			mandata.node[0].ry = mandata.node[0].ry + diff * speedturn;
			if (Math.Abs(diff) < 0.5f) {
				manmove.turn.status = false;
			}
		}

		// diffx and diffz hold the remaining tilt. The previous errors start very large, so the
		// first frame always counts as getting closer. t restarts at zero.
		if (manmove.tumble.trigger) {
			manmove.tumble.trigger = false;
			manmove.tumble.status = true;
			manmove.tumble.diffx = manmove.tumble.root.rx - manmove.tumble.rx;
			manmove.tumble.diffz = manmove.tumble.root.rz - manmove.tumble.rz;
			manmove.tumble.t = 0.0f;
			manmove.tumble.prediffrx = 1.0e10f; 
			manmove.tumble.prediffrz = 1.0e10f;
			manmove.tumble.flagstop = false;
		}
		// Each frame the tilt moves by 0.0001 × speed × initial gap × t², with t growing by 1.5 ×
		// vrate, so motion starts slowly and accelerates. The root offset is where a point
		// anim_root_level above the origin ends up after this tilt and the current yaw, minus its
		// upright height.
		if (manmove.tumble.status) {
			manmove.tumble.root.rx = manmove.tumble.root.rx - 0.0001f * manmove.tumble.speed * manmove.tumble.diffx * manmove.tumble.t * manmove.tumble.t;
			manmove.tumble.root.rz = manmove.tumble.root.rz - 0.0001f * manmove.tumble.speed * manmove.tumble.diffz * manmove.tumble.t * manmove.tumble.t;
			manmove.tumble.t = manmove.tumble.t + 1.5f * vrate;
			Quaternion q = Quaternion.Euler(manmove.tumble.root.rx,mandata.node[0].ry,manmove.tumble.root.rz);
			Matrix4x4 m = Matrix4x4.identity;
			m.SetTRS(
				new Vector3(0.0f,0.0f,0.0f),
				q,
				new Vector3(1,1,1));
			Vector3 bb = new Vector3();
			bb.x = 0;
			bb.y = anim_root_level;
			bb.z = 0;
			bb = m.MultiplyVector(bb);
			manmove.tumble.root.mx = bb.x;
			manmove.tumble.root.my = bb.y - anim_root_level;
			manmove.tumble.root.mz = bb.z;
			float ar = Mathf.Abs(manmove.tumble.rx - manmove.tumble.root.rx);
			float az = Mathf.Abs(manmove.tumble.rz - manmove.tumble.root.rz);
			float dprx = manmove.tumble.prediffrx - ar;
			float dprz = manmove.tumble.prediffrz - az;
			manmove.tumble.prediffrx = ar;
			manmove.tumble.prediffrz = az;
			// Stopping takes two frames. First the tilt snaps to the target and flagstop is set;
			// on the next frame the differences are zeroed and the channel ends. Because & binds
			// tighter than |, the snap happens when both errors are under 1 degree, or when either
			// error grew since the last frame.
			if (manmove.tumble.flagstop == true) {
				manmove.tumble.flagstop = false;
				manmove.tumble.diffroot.rx = 0;
				manmove.tumble.diffroot.rz = 0;
				manmove.tumble.diffroot.mx = 0;
				manmove.tumble.diffroot.my = 0;
				manmove.tumble.diffroot.mz = 0;
				manmove.tumble.status = false;
				manmove.tumble.root.rx = manmove.tumble.rx;
				manmove.tumble.root.rz = manmove.tumble.rz;
			} else if (Mathf.Abs(ar) < 1 & Mathf.Abs(az) < 1 | dprx < 0 | dprz < 0) {
				manmove.tumble.root.rx = manmove.tumble.rx;
				manmove.tumble.root.rz = manmove.tumble.rz;
				q = Quaternion.Euler(manmove.tumble.root.rx,mandata.node[0].ry,manmove.tumble.root.rz);
				m = Matrix4x4.identity;
				m.SetTRS(
					new Vector3(0.0f,0.0f,0.0f),
					q,
					new Vector3(1,1,1));
				bb = new Vector3();
				bb.x = 0;
				bb.y = anim_root_level;
				bb.z = 0;
				bb = m.MultiplyVector(bb);
				manmove.tumble.root.mx = bb.x;
				manmove.tumble.root.my = bb.y - anim_root_level;
				manmove.tumble.root.mz = bb.z;
				manmove.tumble.diffroot.rx = manmove.tumble.root.rx - manmove.tumble.preroot.rx;
				manmove.tumble.diffroot.rz = manmove.tumble.root.rz - manmove.tumble.preroot.rz;
				manmove.tumble.preroot.rx = manmove.tumble.root.rx;
				manmove.tumble.preroot.rz = manmove.tumble.root.rz;
				manmove.tumble.diffroot.mx = manmove.tumble.root.mx - manmove.tumble.preroot.mx;
				manmove.tumble.diffroot.my = manmove.tumble.root.my - manmove.tumble.preroot.my;
				manmove.tumble.diffroot.mz = manmove.tumble.root.mz - manmove.tumble.preroot.mz;
				manmove.tumble.preroot.mx = manmove.tumble.root.mx;
				manmove.tumble.preroot.my = manmove.tumble.root.my;
				manmove.tumble.preroot.mz = manmove.tumble.root.mz;
				manmove.tumble.flagstop = true;
			} else {
				// Only changes since the previous frame reach composemove through diffroot, so the
				// tilt adds onto the root rotation instead of replacing it.
				manmove.tumble.diffroot.rx = manmove.tumble.root.rx - manmove.tumble.preroot.rx;
				manmove.tumble.diffroot.rz = manmove.tumble.root.rz - manmove.tumble.preroot.rz;
				manmove.tumble.preroot.rx = manmove.tumble.root.rx;
				manmove.tumble.preroot.rz = manmove.tumble.root.rz;
				manmove.tumble.diffroot.mx = manmove.tumble.root.mx - manmove.tumble.preroot.mx;
				manmove.tumble.diffroot.my = manmove.tumble.root.my - manmove.tumble.preroot.my;
				manmove.tumble.diffroot.mz = manmove.tumble.root.mz - manmove.tumble.preroot.mz;
				manmove.tumble.preroot.mx = manmove.tumble.root.mx;
				manmove.tumble.preroot.my = manmove.tumble.root.my;
				manmove.tumble.preroot.mz = manmove.tumble.root.mz;
			}
		}
		// Each helper starts from the root's current position or rotation. A throw uses only
		// m_MoveM.
		if (manmove.move.trigger) {
			manmove.move.trigger = false;
			manmove.move.status = true;
			if(manmove.move.type == E_CHARACTER_MOVE_TYPE.ECMT_THROW){
				m_MoveM.initThrow(
					mandata.node[0].mx,
					mandata.node[0].my,
					mandata.node[0].mz,
					manmove.move.vx,
					manmove.move.vy,
					manmove.move.vz,
					manmove.move.v0,
					manmove.move.ylevel,
					manmove.move.bounce,
					manmove.move.gravity
				);
			}else{
				m_MoveM.initMove(
					mandata.node[0].mx, 
					mandata.node[0].my, 
					mandata.node[0].mz, 
					manmove.move.x, 
					manmove.move.y, 
					manmove.move.z, 
					manmove.move.speed, 
					E_PARSER_PARAMETER_TYPE.EPPT_NUMBER_SECOND,
					E_MOVETYPE.EPPT_POSITION
				);
				
				m_MoveR.initMove(
					mandata.node[0].rx, 
					mandata.node[0].ry, 
					mandata.node[0].rz, 
					manmove.move.rx, 
					manmove.move.ry, 
					manmove.move.rz, 
					manmove.move.speed, 
					E_PARSER_PARAMETER_TYPE.EPPT_NUMBER_SECOND,
					E_MOVETYPE.EPPT_ROTATION
				);
			}
		}
		if (manmove.move.status) {
			if(manmove.move.type == E_CHARACTER_MOVE_TYPE.ECMT_THROW){
				m_MoveM.Throw( 
					ref dx, 
					ref dy, 
					ref dz
				);

				mandata.node[0].mx = dx;
				mandata.node[0].my = dy;
				mandata.node[0].mz = dz;

				// When the throw ends, the landing height becomes the ground level.
				if(m_MoveM.statusThrow() == false){
					manmove.move.status = false;
                    glevel = manmove.move.ylevel;
				}

			}else{

				m_MoveM.MoveNext(
					ref dx, 
					ref dy, 
					ref dz
				);
				m_MoveR.MoveNext(
					ref drx, 
					ref dry, 
					ref drz
				);

				if(manmove.move.flagx != E_PARSER_PARAMETER_IS.EPPI_OMITTED){mandata.node[0].mx= dx;}
				if(manmove.move.flagy != E_PARSER_PARAMETER_IS.EPPI_OMITTED){mandata.node[0].my= dy;}
				if(manmove.move.flagz != E_PARSER_PARAMETER_IS.EPPI_OMITTED){mandata.node[0].mz= dz;}
				if(manmove.move.flagrx != E_PARSER_PARAMETER_IS.EPPI_OMITTED){mandata.node[0].rx= drx;}
				if(manmove.move.flagry != E_PARSER_PARAMETER_IS.EPPI_OMITTED){mandata.node[0].ry= dry;}
				if(manmove.move.flagrz != E_PARSER_PARAMETER_IS.EPPI_OMITTED){mandata.node[0].rz= drz;}

				// The channel ends only when both the position and the rotation helper have
				// finished. The ground level then becomes the root's height.
				if(m_MoveM.statusMove() == false && m_MoveR.statusMove() == false){
					manmove.move.status = false;
					glevel = mandata.node[0].my;
				}
			}
		}
	}

	/// <summary>
	/// Translates walk, step, stop, sit, stand and jump commands into state-machine commands. It
	/// steers toward a walk target, decides when walking stops and runs smachine. Each channel ends
	/// once the machine reaches the resting state the channel aimed for.
	/// </summary>
	public void calcwalk ()
	{
		float x, z, d, dd;
				
		if (manmove.step.trigger) {
			manmove.step.trigger = false;
			manmove.step.status = true;
			manmove.smachine.command = E_SMACHINE_COMMAND.STEP;
			// The world offset to the target is turned into the body's frame. zstep lies along the
			// facing direction (sin ry, cos ry) and xstep across it. For example, yaw 90 and a
			// target 1 further along +x give zstep 1 and xstep 0. "normal" and "cross" pick
			// opposite legs for the same xstep.
			float t0 = manmove.step.x - mandata.node[0].mx;
			float t1 = manmove.step.z - mandata.node[0].mz;
			float t3 = Mathf.Sin(DEGTORAD*(mandata.node[0].ry));
			float t4 = Mathf.Cos(DEGTORAD*(mandata.node[0].ry));
			manmove.smachine.xstep = t0*t4 - t1*t3;
			manmove.smachine.zstep = t0*t3 + t1*t4;
			if (manmove.step.type == "normal") {
				if (manmove.smachine.xstep <= 0.0f) {
					manmove.smachine.legmove = E_SMACHINE_LEGMOVE.LEFT;
				} else {
					manmove.smachine.legmove = E_SMACHINE_LEGMOVE.RIGHT;
				}
			}
			if (manmove.step.type == "cross") {
				if (manmove.smachine.xstep > 0.0f) {
					manmove.smachine.legmove = E_SMACHINE_LEGMOVE.LEFT;
				} else {
					manmove.smachine.legmove = E_SMACHINE_LEGMOVE.RIGHT;
				}
			}
			manmove.smachine.speed = manmove.step.speed * Default_walkstopsit_speed;
			manmove.smachine.raise = manmove.step.raise;
			manmove.smachine.updown = manmove.step.updown;
			manmove.smachine.bodyswing = manmove.step.bodyswing;
			manmove.smachine.armswing = manmove.step.armswing;
			manmove.smachine.hipswing = manmove.step.hipswing;
			manmove.smachine.headswing = manmove.step.headswing;
			manmove.smachine.waistlevel = manmove.step.waistlevel;
		}
		
		// Gives walking, rather than mocap, the root-height weighting in composemove. A target
		// within one stride becomes a single step, and a farther target starts continuous walking.
		if (manmove.walk.trigger) {
			manmove.walk.trigger = false;
			manmove.walk.status = true;
			comp.swalk = 1;
			comp.smocap = 0;
			if (manmove.walk.mode == 0) {	//to target pos
				x = manmove.walk.x - mandata.node[0].mx;
				z = manmove.walk.z - mandata.node[0].mz;
				d = Mathf.Sqrt(x * x + z * z);
				if (d <= manmove.walk.stride) {	//step
					manmove.walk.flagstep = 1;
					manmove.smachine.command = E_SMACHINE_COMMAND.STEP;
					float t0 = manmove.walk.x - mandata.node[0].mx;
					float t1 = manmove.walk.z - mandata.node[0].mz;
					float t3 = Mathf.Sin(DEGTORAD*(mandata.node[0].ry));
					float t4 = Mathf.Cos(DEGTORAD*(mandata.node[0].ry));
					manmove.smachine.xstep = t0*t4 - t1*t3;
					manmove.smachine.zstep = t0*t3 + t1*t4;
				} else {	//walk
					manmove.walk.flagstep = 0;
					manmove.smachine.command = E_SMACHINE_COMMAND.WALK;
					manmove.smachine.flagpickupafter = 0;
					manmove.smachine.stride = manmove.walk.stride;
				}
			} else {	//step
				manmove.walk.flagstep = 0;
				manmove.smachine.flagpickupafter = 0;
				// A negative count flips both stride and count, so −3 walks three steps backwards.
				if (manmove.walk.step > 0) {
					manmove.smachine.stride = manmove.walk.stride;
				} else {
					//negative step number --> inverse mode
					manmove.smachine.stride = -manmove.walk.stride;
					manmove.walk.step = -manmove.walk.step;
				}
				if (manmove.walk.step == 1) {
					manmove.smachine.command = E_SMACHINE_COMMAND.WALKONESTEP;
				}else{
					manmove.smachine.command = E_SMACHINE_COMMAND.WALK;
				}
			}
			// numstep counts completed steps; the stop decision below compares against it.
			manmove.smachine.numstep = 0;
			manmove.smachine.speed = manmove.walk.speed * Default_walkstopsit_speed;
			manmove.smachine.raise = manmove.walk.raise;
			manmove.smachine.updown = manmove.walk.updown;
			manmove.smachine.bodyswing = manmove.walk.bodyswing;
			manmove.smachine.armswing = manmove.walk.armswing;
			manmove.smachine.hipswing = manmove.walk.hipswing;
			manmove.smachine.headswing = manmove.walk.headswing;
			manmove.smachine.waistlevel = manmove.walk.waistlevel;
		}
		
		//automatic change step or stop
		if (manmove.walk.flagstep == 0) {
			// In point mode the yaw moves toward the target heading each frame, by kk times the
			// angle difference, where kk = per-frame speed × stride × 3. Once within one stride,
			// the command becomes REACH so the machine plans the last step onto the target. In
			// step mode, STOP is commanded once numstep reaches step − 1, or 1 for a single step.
			if (manmove.walk.status) {
				if (manmove.walk.mode == 0) {	//to target pos
					float speedwalk = manmove.smachine.speed * vrate;
					if (speedwalk > 0.9f) speedwalk = 0.9f;
					float kk = speedwalk * manmove.walk.stride * 3.0f;
					x = manmove.walk.x - mandata.node[0].mx;
					z = manmove.walk.z - mandata.node[0].mz;
					d = Mathf.Sqrt(x * x + z * z);
					dd = Mathf.Atan2(x, z) * RADTODEG;
					float qq = dd - mandata.node[0].ry;
					if (qq < -180) dd = dd + 360;
					else if (qq > 180) dd = dd - 360;
					if (d > manmove.walk.stride) {
						float da = -kk * (mandata.node[0].ry - dd);
						mandata.node[0].ry = mandata.node[0].ry + da;
					} else {
						manmove.smachine.command = E_SMACHINE_COMMAND.REACH;
						manmove.smachine.flagpickupafter = 1;
					}
				} else {
					if (manmove.walk.step == 1) {
						if (manmove.smachine.numstep == 1) {
							manmove.smachine.command = E_SMACHINE_COMMAND.STOP;
							manmove.smachine.flagpickupafter = 1;
						}
					} else if (manmove.walk.step - 1 <= manmove.smachine.numstep) {
						manmove.smachine.command = E_SMACHINE_COMMAND.STOP;
						manmove.smachine.flagpickupafter = 1;
					}	
				}
			}
	
			//after picked up and putdown the feet are stopped, so finish walking
			if (manmove.smachine.flagpickupafter == 1) {
				if (manmove.smachine.state == E_SMACHINE_STATE.STOPPING || manmove.smachine.state == E_SMACHINE_STATE.SITTING) {
					manmove.walk.status = false;
					manmove.smachine.flagpickupafter = 0;
				}
			}
		}

		// Stop cancels walking at once; the legs finish their current phase before resting.
		if (manmove.stop.trigger) {
			manmove.stop.trigger = false;
			manmove.stop.status = true;
			manmove.smachine.command = E_SMACHINE_COMMAND.STOP;
			manmove.walk.status = false;
			manmove.smachine.flagpickupafter = 0;
		}

		if (manmove.sit.trigger) {
			manmove.sit.trigger = false;
			manmove.sit.status = true;
			manmove.smachine.command = E_SMACHINE_COMMAND.SIT;
			manmove.smachine.speed = manmove.sit.speed * Default_walkstopsit_speed;
			manmove.walk.status = false;
			manmove.smachine.flagpickupafter = 0;
		}
		
		if (manmove.stand.trigger) {
			manmove.stand.trigger = false;
			manmove.stand.status = true;
			manmove.smachine.command = E_SMACHINE_COMMAND.STAND;
			manmove.smachine.speed = manmove.stand.speed * Default_walkstopsit_speed;
		}
		
		// Records the take-off point and cancels walking and stepping. The jump phases run at half
		// the normal state-machine speed.
		if (manmove.jump.trigger) {
			manmove.jump.trigger = false;
			manmove.jump.status = true;
			manmove.smachine.command = E_SMACHINE_COMMAND.JUMP;
			manmove.smachine.speed = manmove.jump.speed * Default_walkstopsit_speed * 0.5f;
			manmove.jump.fromx = mandata.node[0].mx;
			manmove.jump.fromy = glevel;
			manmove.jump.fromz = mandata.node[0].mz;
			manmove.jump.fromd = mandata.node[0].ry;
			manmove.walk.status = false;
			manmove.smachine.flagpickupafter = 0;
			manmove.step.status = false;
		}

		// After the machine runs, each channel is ended only if the machine has reached the
		// resting state that channel was waiting for.
		smachine();
		
		if (manmove.walk.flagstep == 1 && manmove.smachine.state == E_SMACHINE_STATE.STOPPING) {
			manmove.walk.status = false;
		}
		if (manmove.stop.status && manmove.smachine.state == E_SMACHINE_STATE.STOPPING) {
			manmove.walk.status = false;
			manmove.stop.status = false;
		}

		if (manmove.step.status && manmove.smachine.state == E_SMACHINE_STATE.STOPPING) {
			manmove.walk.status = false;
			manmove.step.status = false;
		}

		if (manmove.sit.status && manmove.smachine.state == E_SMACHINE_STATE.SITTING) {
			manmove.sit.status = false;
		}

		if (manmove.stand.status && manmove.smachine.state == E_SMACHINE_STATE.STOPPING) {
			manmove.stand.status = false;
		}

		if (manmove.jump.status && manmove.smachine.state == E_SMACHINE_STATE.STOPPING) {
			manmove.jump.status = false;
		}
	}
	
	/// <summary>
	/// Leg state machine driven by a phase t from 0 to 1. A command turns a resting state into a
	/// starting state. Each state's formulas give, from t, the hip height, the hip forward and
	/// sideways offsets, the swing foot's forward offset and lift, and the arm, chest, hip and head
	/// swings. A two-bone solver turns these into leg angles, and the root moves by the change in
	/// hip offset.
	/// </summary>
	public void smachine ()
	{
        float t, x, y, z, e, f, ry, hm, hr, fr, tw, xmove, ttmz, totalzmove, totalxmove, xstep, zstep, sithiplevel, sithipposition;
		float dmz, dzl, dxw, dff, dfk, dzm, dxr, drx, dry, drz, dts, dtt;
		float drx_lshoulder = 0.0f;
		float drx_rshoulder = 0.0f;
		float dry_chest = 0.0f;
		float dry_hip = 0.0f;
		float dry_head = 0.0f;

		t = manmove.smachine.t;
		// hm is the walking hip height and hr the standing one, both measured above the ankle by
		// subtracting the foot length.
		hm = manmove.smachine.waistlevel - anim_length_foot;
		hr = anim_initpose_hiplevel - anim_length_foot;
		tw = manmove.smachine.speed;
		fr = manmove.smachine.raise;
		ttmz = manmove.smachine.stride;
		const float pi = (Mathf.PI / 1.0f);
		const float halfpi = (Mathf.PI / 2.0f);
		sithiplevel = manmove.sit.hiplevel;
		sithipposition = manmove.sit.hipposition;
        float uppdown, bodyswingamplitude, armswingamplitude, hipswingamplitude, headswingamplitude;
		uppdown = manmove.smachine.updown;
		bodyswingamplitude = manmove.smachine.bodyswing;
		armswingamplitude = manmove.smachine.armswing;
		hipswingamplitude = manmove.smachine.hipswing;
		headswingamplitude = manmove.smachine.headswing;
		xstep = manmove.smachine.xstep;
		zstep = manmove.smachine.zstep;
		totalzmove = manmove.smachine.zreach;
		totalxmove = manmove.smachine.xreach;
		x = mandata.node[0].mx;
		y = mandata.node[0].my;
		z = mandata.node[0].mz;
		// Phase increment per frame, clamped to 0.9 so every phase lasts at least two frames. For
		// example, walk speed 1 gives 0.0494 at 60 fps, about 20 frames per phase.
		tw = tw * vrate;
		if (tw > 0.9f) tw = 0.9f;
		// Commands take effect only from a resting state. From STOPPING, walks, sits, steps and
		// jumps start. From SITTING, walk, one-step, stand, step and jump first go through
		// STARTSTANDING; the original command then starts from STOPPING on a later frame.
		if (manmove.smachine.command == E_SMACHINE_COMMAND.WALK && manmove.smachine.state == E_SMACHINE_STATE.STOPPING) {
			manmove.smachine.state = E_SMACHINE_STATE.STARTWALKING;
		}
		if (manmove.smachine.command == E_SMACHINE_COMMAND.WALKONESTEP && manmove.smachine.state == E_SMACHINE_STATE.STOPPING) {
			manmove.smachine.state = E_SMACHINE_STATE.STARTWALKING;
		}
		if (manmove.smachine.command == E_SMACHINE_COMMAND.SIT && manmove.smachine.state == E_SMACHINE_STATE.STOPPING) {
			manmove.smachine.state = E_SMACHINE_STATE.STARTSITTING;
		}
		if (manmove.smachine.command == E_SMACHINE_COMMAND.STEP && manmove.smachine.state == E_SMACHINE_STATE.STOPPING) {
			manmove.smachine.state = E_SMACHINE_STATE.STEPPING;
		}
		if (manmove.smachine.command == E_SMACHINE_COMMAND.JUMP && manmove.smachine.state == E_SMACHINE_STATE.STOPPING) {
			manmove.smachine.state = E_SMACHINE_STATE.STARTJUMPING;
		}
		if (manmove.smachine.command == E_SMACHINE_COMMAND.WALK && manmove.smachine.state == E_SMACHINE_STATE.SITTING) {
			manmove.smachine.state = E_SMACHINE_STATE.STARTSTANDING;
		}
		if (manmove.smachine.command == E_SMACHINE_COMMAND.WALKONESTEP && manmove.smachine.state == E_SMACHINE_STATE.SITTING) {
			manmove.smachine.state = E_SMACHINE_STATE.STARTSTANDING;
		}
		if (manmove.smachine.command == E_SMACHINE_COMMAND.STAND && manmove.smachine.state == E_SMACHINE_STATE.SITTING) {
			manmove.smachine.state = E_SMACHINE_STATE.STARTSTANDING;
		}
		if (manmove.smachine.command == E_SMACHINE_COMMAND.STEP && manmove.smachine.state == E_SMACHINE_STATE.SITTING) {
			manmove.smachine.state = E_SMACHINE_STATE.STARTSTANDING;
		}
		if (manmove.smachine.command == E_SMACHINE_COMMAND.JUMP && manmove.smachine.state == E_SMACHINE_STATE.SITTING) {
			manmove.smachine.state = E_SMACHINE_STATE.STARTSTANDING;
		}
		xmove = f = 0.0f;
		float ab = 1.3f;
		// cb scales a sine stretched by ab = 1.3 so that in WALKING the swing foot runs from
		// exactly −stride/2 at t 0 to +stride/2 at t 1.
		float cb = -1.0f / (Mathf.Sin(halfpi / ab));
		switch (manmove.smachine.state) {
		case E_SMACHINE_STATE.WALKING:
			// The hip rises to dmz × (1 + updown) at t 0.5 and falls back. dfk is half of dzl, so
			// the hip moves from −stride/4 to +stride/4 while the foot covers a full stride. All
			// swings run from +½ to −½ of their amplitude.
			dmz = hm;
			e = fr * (Mathf.Sin(t * pi));
			dzl = -ttmz / 2.0f * (cb * Mathf.Sin((t - 0.5f) * pi / ab));
			dxw = 0.0f;
			if (t < 0.5) {
				dff = dmz * (1.0f + uppdown * 2.0f * t);
			} else {
				dff = dmz * (1.0f + uppdown * (2.0f - 2.0f * t));
			}
			dfk = 0.5f * dzl;
			dzm = armswingamplitude * (0.5f - t);
			dxr = armswingamplitude * (t - 0.5f);
			drx = bodyswingamplitude * (t - 0.5f);
			dry = bodyswingamplitude * (0.5f - t);
			drz = hipswingamplitude * (t - 0.5f);
			dts = hipswingamplitude * (0.5f - t);
			dtt = headswingamplitude * (t - 0.5f);
			ry = headswingamplitude * (0.5f - t);
			break;
		case E_SMACHINE_STATE.STARTWALKING:
			// First step: the hip goes from standing to walking height, the swing foot moves from
			// 0 to half a stride, and the hip from 0 to a quarter stride. The swings grow from 0
			// to half their amplitude.
			dmz = hr + (hm - hr) * (Mathf.Sin(t * pi * 0.5f));
			e = fr * (Mathf.Sin(t * pi));
			dzl = 0.25f * ttmz * (1.0f - Mathf.Cos(t * pi));
			dxw = 0.0f;
			dff = dmz;
			dfk = 0.5f * dzl;
			dzm = -armswingamplitude * 0.5f * (t);
			dxr = armswingamplitude * 0.5f * (t);
			drx = bodyswingamplitude * 0.5f * (t);
			dry = -bodyswingamplitude * 0.5f * (t);
			drz = hipswingamplitude * 0.5f * (t);
			dts = -hipswingamplitude * 0.5f * (t);
			dtt = headswingamplitude * 0.5f * (t);
			ry = -headswingamplitude * 0.5f * (t);
			break;
		case E_SMACHINE_STATE.STOPWALKING:
			// The step after the last walking step: the foot comes from −stride/2 back under the
			// body while the hip returns to standing height and the swings fade to zero.
			dmz = hm + (hr - hm) * (Mathf.Sin(t * pi * 0.5f));
			e = fr * (Mathf.Sin(t * pi));
			dzl = -0.25f * ttmz * (1.0f + Mathf.Cos(t * pi));
			dxw = 0.0f;
			dff = dmz;
			dfk = 0.5f * dzl;
			dzm = armswingamplitude * 0.5f * (1.0f - t);
			dxr = armswingamplitude * 0.5f * (t - 1.0f);
			drx = bodyswingamplitude * 0.5f * (t - 1.0f);
			dry = bodyswingamplitude * 0.5f * (1.0f - t);
			drz = hipswingamplitude * 0.5f * (t - 1.0f);
			dts = hipswingamplitude * 0.5f * (1.0f - t);
			dtt = headswingamplitude * 0.5f * (t - 1.0f);
			ry = headswingamplitude * 0.5f * (1.0f - t);
			break;
		case E_SMACHINE_STATE.STOPWALKINGABOUTTOREACH:
			// Last full step toward a target: the foot goes from −stride/2 to −stride/2 + zreach
			// forward and from 0 to xreach sideways, so the closing step can land on the target.
			dmz = hm;
			e = fr * (Mathf.Sin(t * pi));
			dzl = -ttmz / 2.0f + 0.5f * totalzmove * (1.0f - Mathf.Cos(t * pi));
			xmove = 0.5f * totalxmove * (1.0f - Mathf.Cos(t * pi));
			dxw = 0.0f;
			dff = dmz * (1.0f + uppdown * (Mathf.Sin(t * pi)));
			dfk = 0.5f * dzl;
			f = 0.5f * xmove;
			dzm = armswingamplitude * (0.5f - t);
			dxr = armswingamplitude * (t - 0.5f);
			drx = bodyswingamplitude * (t - 0.5f);
			dry = bodyswingamplitude * (0.5f - t);
			drz = hipswingamplitude * (t - 0.5f);
			dts = hipswingamplitude * (0.5f - t);
			dtt = headswingamplitude * (t - 0.5f);
			ry = headswingamplitude * (0.5f - t);
			break;
		case E_SMACHINE_STATE.STOPWALKINGREACH:
			// Closing step to the target: the foot starts zreach − stride/2 behind and ends under
			// the body, while the hip returns to standing height.
			dmz = hm + (hr - hm) * (Mathf.Sin(t * pi * 0.5f));
			e = fr * (Mathf.Sin(t * pi));
			dzl = -(totalzmove - ttmz / 2.0f) * (1.0f + Mathf.Cos(t * pi)) / 2.0f;
			xmove = -0.5f * totalxmove * (1.0f + Mathf.Cos(t * pi));
			dxw = 0.0f;
			dff = dmz;
			dfk = 0.5f * dzl;
			f = 0.5f * xmove;
			dzm = armswingamplitude * 0.5f * (1.0f - t);
			dxr = armswingamplitude * 0.5f * (t - 1.0f);
			drx = bodyswingamplitude * 0.5f * (t - 1.0f);
			dry = bodyswingamplitude * 0.5f * (1.0f - t);
			drz = hipswingamplitude * 0.5f * (t - 1.0f);
			dts = hipswingamplitude * 0.5f * (1.0f - t);
			dtt = headswingamplitude * 0.5f * (t - 1.0f);
			ry = headswingamplitude * 0.5f * (1.0f - t);
			break;
		case E_SMACHINE_STATE.STEPPING:
			// A single step: the foot moves from 0 to zstep forward and xstep sideways, the hip
			// moves half as far, and the hip lowers to walking height.
			dmz = hr + (hm - hr) * Mathf.Sin(t * pi * 0.5f);
			e = fr * Mathf.Sin(t * pi);
			dzl = 0.5f * (zstep * (1.0f - Mathf.Cos(t * pi)));
			xmove = 0.5f * (xstep * (1.0f - Mathf.Cos(t * pi)));
			dxw = 0.0f;
			dff = dmz;
			dfk = 0.5f * dzl;
			f = 0.5f * xmove;
			dzm = -armswingamplitude * 0.5f * (t);
			dxr = armswingamplitude * 0.5f * (t);
			drx = bodyswingamplitude * 0.5f * (t);
			dry = -bodyswingamplitude * 0.5f * (t);
			drz = hipswingamplitude * 0.5f * (t);
			dts = -hipswingamplitude * 0.5f * (t);
			dtt = headswingamplitude * 0.5f * (t);
			ry = -headswingamplitude * 0.5f * (t);
			break;
		case E_SMACHINE_STATE.STOPSTTEPING:
			// Second half of a single step: the other foot joins from −zstep, −xstep, and the hip
			// returns to standing height.
			dmz = hm + (hr - hm) * (Mathf.Sin(t * pi * 0.5f));
			e = fr * Mathf.Sin(t * pi);
			dzl = -0.5f * (zstep * (1.0f + Mathf.Cos(t * pi)));
			xmove = -0.5f * (xstep * (1.0f + Mathf.Cos(t * pi)));
			dxw = 0.0f;
			dff = dmz;
			dfk = 0.5f * dzl;
			f = 0.5f * xmove;
			dzm = armswingamplitude * 0.5f * (1.0f - t);
			dxr = armswingamplitude * 0.5f * (t - 1.0f);
			drx = bodyswingamplitude * 0.5f * (t - 1.0f);
			dry = bodyswingamplitude * 0.5f * (1.0f - t);
			drz = hipswingamplitude * 0.5f * (t - 1.0f);
			dts = hipswingamplitude * 0.5f * (1.0f - t);
			dtt = headswingamplitude * 0.5f * (t - 1.0f);
			ry = headswingamplitude * 0.5f * (1.0f - t);
			break;
		case E_SMACHINE_STATE.STOPPING:
			// Standing still: tw is zeroed so t does not advance, and the method returns before
			// writing leg angles.
			dmz = hr;
			e = 0.0f;
			dzl = 0.0f;
			dxw = 0.0f;
			dff = dmz;
			dfk = 0.0f;
			tw = 0.0f;
			drx = 0.0f;
			dry = 0.0f;
			drz = 0.0f;
			dts = 0.0f;
			dzm = 0.0f;
			dxr = 0.0f;
			dtt = 0.0f;
			ry = 0.0f;
			break;
		case E_SMACHINE_STATE.STARTSITTING:
			// Linear descent from standing height to the sitting hip level, while the hip moves by
			// sithipposition × t.
			dmz = hr + (sithiplevel - hr) * t;
			e = 0.0f;
			dzl = 0.0f;
			dxw = 0.0f;
			dff = dmz;
			dfk = sithipposition * t;
			drx = 0.0f;
			dry = 0.0f;
			drz = 0.0f;
			dts = 0.0f;
			dzm = 0.0f;
			dxr = 0.0f;
			dtt = 0.0f;
			ry = 0.0f;
			break;
		case E_SMACHINE_STATE.SITTING:
			dmz = sithiplevel;
			e = 0.0f;
			dzl = 0.0f;
			dxw = 0.0f;
			dff = dmz;
			dfk = sithipposition;
			tw = 0.0f;
			drx = 0.0f;
			dry = 0.0f;
			drz = 0.0f;
			dts = 0.0f;
			dzm = 0.0f;
			dxr = 0.0f;
			dtt = 0.0f;
			ry = 0.0f;
			break;
		case E_SMACHINE_STATE.STARTSTANDING:
			dmz = sithiplevel + (hr - sithiplevel) * t;
			e = 0.0f;
			dzl = 0.0f;
			dxw = 0.0f;
			dff = dmz;
			dfk = sithipposition * (1.0f - t);
			drx = 0.0f;
			dry = 0.0f;
			drz = 0.0f;
			dts = 0.0f;
			dzm = 0.0f;
			dxr = 0.0f;
			dtt = 0.0f;
			ry = 0.0f;
			break;
		case E_SMACHINE_STATE.JUMPING:
			// Jump arc. For the first half, glevel = start + height × sin(tπ); for the second
			// half, it runs from the peak down to the landing ground level. With height 0.5 and
			// level ground, t 0.25 gives 0.354, t 0.5 gives 0.5 and t 1 gives 0. x, z and yaw
			// interpolate linearly from take-off to landing.
			dmz = hr;
			e = 0.0f;
			dzl = 0.0f;
			dxw = 0.0f;
			dff = dmz;
			dfk = 0.0f;
			drx = 0.0f;
			dry = 0.0f;
			drz = 0.0f;
			dts = 0.0f;
			dzm = 0.0f;
			dxr = 0.0f;
			dtt = 0.0f;
			ry = 0.0f;
			if (t < 0.5f) {
				glevel = manmove.smachine.preglevel + manmove.jump.height * (Mathf.Sin(t * pi));
			} else {
				glevel = manmove.jump.y + (manmove.smachine.preglevel + manmove.jump.height - manmove.jump.y) * (Mathf.Sin(t * pi));
			}
			x = t * manmove.jump.x + (1.0f - t) * manmove.jump.fromx;
			z = t * manmove.jump.z + (1.0f - t) * manmove.jump.fromz;
			mandata.node[0].ry = t * manmove.jump.d + (1.0f - t) * manmove.jump.fromd;
			break;
		case E_SMACHINE_STATE.STARTJUMPING:
			// Crouch before take-off: the hip drops from hr to hr/2. The ground level at take-off
			// is remembered every frame of this phase.
			manmove.smachine.preglevel = glevel;
			e = 0.0f;
			dzl = 0.0f;
			dxw = 0.0f;
			dfk = 0.0f;
			drx = 0.0f;
			dry = 0.0f;
			drz = 0.0f;
			dts = 0.0f;
			dzm = 0.0f;
			dxr = 0.0f;
			dtt = 0.0f;
			ry = 0.0f;
			dff = dmz = hr + (hr * 0.5f - hr) * t;
			break;
		case E_SMACHINE_STATE.FINISHJUMPING:
			// Landing runs three times faster and pins the landing point and yaw. The hip dips
			// from hr to hr/2 at t 0.5 and back up to hr.
			tw = tw * 3.0f;
			glevel = manmove.jump.y;
			x = manmove.jump.x;
			z = manmove.jump.z;
			mandata.node[0].ry = manmove.jump.d;
			e = 0.0f;
			dzl = 0.0f;
			dxw = 0.0f;
			dfk = 0.0f;
			if (t < 0.5f) {
				dff = dmz = hr + 2.0f * (hr * 0.5f - hr) * t;
			} else {
				dff = dmz = 2.0f * hr * 0.5f - hr + 2.0f * (hr - hr * 0.5f) * t;
			}
			drx = 0.0f;
			dry = 0.0f;
			drz = 0.0f;
			dts = 0.0f;
			dzm = 0.0f;
			dxr = 0.0f;
			dtt = 0.0f;
			ry = 0.0f;
			break;
		default:
			dmz = hr;
			e = 0.0f;
			dzl = 0.0f;
			dxw = 0.0f;
			dff = dmz;
			dfk = 0.0f;
			drx = 0.0f;
			dry = 0.0f;
			drz = 0.0f;
			dts = 0.0f;
			dzm = 0.0f;
			dxr = 0.0f;
			dtt = 0.0f;
			ry = 0.0f;
			break;
		}
		// Two-bone leg solver on the hip-to-ankle vector (ddd forward, ddf vertical). By the law
		// of cosines, C is the knee bend from straight, acos((D − l1² − l2²)/(2·l1·l2)). B is the
		// ankle pitch: the vector's angle minus the lower-leg angle, less 90. When a cosine
		// reaches 1 (leg straight or beyond reach) that angle is 0. The second pass solves the
		// swing foot, shifted forward by dzl and raised by e.
		float l1 = anim_length_legUpper;
		float l2 = anim_length_legLower;
		float D;
		float ddd = -dxw + dfk;
		float ddf = (dff);
		float ddft = f;
		float ddg = -dxw + dzl;
		float ddh = (e);
		D = (ddd * ddd) + (ddf * ddf);
		float Do = Mathf.Sqrt(D);
		float alpha;
		float d0;
		d0 = (l2 * l2 + D - l1 * l1) / (2.0f * Do * l2);
		if (d0 < 1.0f) {
			alpha = Mathf.Acos(d0);
		} else {
			alpha = 0.0f;
		}
		float B = RADTODEG*(Mathf.Atan2(ddf,ddd) - alpha) - 90.0f;
		d0 = (-l1*l1 - l2*l2 + D)/(2*l1*l2);
		if (d0 < 1.0f) {
			alpha = Mathf.Acos(d0);
		} else {
			alpha = 0.0f;
		}
		float C = (RADTODEG*alpha);
		ddd = (ddd-ddg);
		ddf = (ddf-ddh);
		D = ddd*ddd + ddf*ddf;
		Do = Mathf.Sqrt(D);
		d0 = (l2*l2 + D - l1*l1)/(2.0f*Do*l2);
		if (d0 < 1.0f) {
			d0 = Mathf.Acos(d0);
		} else {
			d0 = 0.0f;
		}
		float B2 = (RADTODEG*(Mathf.Atan2(ddf,ddd) - d0 )- 90.0f);
		d0 = (-l1*l1 - l2*l2 + D)/(2.0f*l1*l2);
		if (d0 < 1.0f) {
			d0 = Mathf.Acos(d0);
		} else {
			d0 = 0.0f;
		}
		float C2 = RADTODEG*d0;
		// B3 and A3 are the same sideways roll, atan2(f, dff). Each leg gets it with opposite
		// signs at hip and ankle, so the two rolls cancel along the leg.
		float B3 = RADTODEG*(Mathf.Atan2(ddft,dff));
		float A3 = RADTODEG*(Mathf.Atan2(ddft,dff));
		float drx_lhip = 0.0f, dry_lhip = 0.0f, drz_lhip = 0.0f;
		float drx_lknee = 0.0f;
		float drx_lankle = 0.0f, dry_lankle = 0.0f, drz_lankle = 0.0f;
		float drx_rhip = 0.0f, dry_rhip = 0.0f, drz_rhip = 0.0f;
		float drx_rknee = 0.0f;
		float drx_rankle = 0.0f, dry_rankle = 0.0f, drz_rankle = 0.0f;
		// legmove names the moving leg, which gets the swing angles B2 and C2; the other leg gets
		// the stance angles. Each hip's pitch is minus the sum of its ankle and knee pitch, so the
		// three sum to zero. Arm, chest, hip and head swings are mirrored between the two cases.
		switch (manmove.smachine.legmove) {
		case E_SMACHINE_LEGMOVE.LEFT:
			drx_lankle = B2;
			drz_lankle = -B3;
			drx_lknee = C2;
			drx_lhip = -drx_lankle - drx_lknee;
			drz_lhip = B3;
			drx_rankle = B;
			drz_rankle = A3;
			drx_rknee = C;
			drx_rhip = -drx_rankle - drx_rknee;
			drz_rhip = -A3;
			dry_chest = drx;
			drx_lshoulder = -dzm;
			drx_rshoulder = -dxr;
			dry_hip = drz;
			dry_head = dtt;
			break;
		case E_SMACHINE_LEGMOVE.RIGHT:
			drx_lankle = B;
			drz_lankle = A3;
			drx_lknee = C;
			drx_lhip = -drx_lankle - drx_lknee;
			drz_lhip = -A3;
			drx_rankle = B2;
			drz_rankle = -B3;
			drx_rknee = C2;
			drx_rhip = -drx_rankle - drx_rknee;
			drz_rhip = B3;
			dry_chest = dry;
			drx_lshoulder = -dxr;
			drx_rshoulder = -dzm;
			dry_hip = dts;
			dry_head = ry;
			break;
		}
		// The root moves by the change in hip offset since the last frame, turned by the yaw into
		// world x and z. prehz and prehx hold last frame's offsets. They are reset at each phase
		// change to the next phase's starting value, for example −stride/4 for WALKING, so the hip
		// does not jump.
		float dhm = dfk - manmove.smachine.prehz;
		float dhx = f - manmove.smachine.prehx;
		float deltax = dhm * Mathf.Sin(mandata.node[0].ry*DEGTORAD) + dhx * Mathf.Cos(mandata.node[0].ry*DEGTORAD);
		float deltaz = dhm * Mathf.Cos(mandata.node[0].ry*DEGTORAD) - dhx * Mathf.Sin(mandata.node[0].ry*DEGTORAD);
		manmove.smachine.prehz = dfk;
		manmove.smachine.prehx = f;
		x = x + deltax;
		// Root height follows the hip height, measured from the ground level.
		y = dff + anim_length_foot - anim_root_level + glevel;
		z = z + deltaz;
		t = t + tw;
		// Past 1, t restarts at 0 (the overshoot is dropped), the legs alternate, and the state
		// advances according to the current command.
		if (t > 1.0f) {
			t = 0.0f;
			//stride history
			if (manmove.smachine.legmove == E_SMACHINE_LEGMOVE.LEFT) {
				manmove.smachine.legmove = E_SMACHINE_LEGMOVE.RIGHT;
			} else if (manmove.smachine.legmove == E_SMACHINE_LEGMOVE.RIGHT) {
				manmove.smachine.legmove = E_SMACHINE_LEGMOVE.LEFT;
			}
			// After the first step: WALK continues walking, WALKONESTEP stops, REACH plans the
			// closing steps, and anything else stops. For REACH, the remaining offset to the walk
			// target is turned into the body frame and a quarter stride is added forward.
			if (manmove.smachine.state == E_SMACHINE_STATE.STARTWALKING) {
				manmove.smachine.numstep = manmove.smachine.numstep + 1;
				if (manmove.smachine.command == E_SMACHINE_COMMAND.WALK) {
					manmove.smachine.state = E_SMACHINE_STATE.WALKING;
					manmove.smachine.prehz = -ttmz / 4.0f;
					manmove.smachine.prehx = 0;
				} else if (manmove.smachine.command == E_SMACHINE_COMMAND.WALKONESTEP) {
					manmove.smachine.state = E_SMACHINE_STATE.STOPWALKING;
					manmove.smachine.prehz = -ttmz / 4.0f;
					manmove.smachine.prehx = 0;
				} else if (manmove.smachine.command == E_SMACHINE_COMMAND.REACH) {
					manmove.smachine.state = E_SMACHINE_STATE.STOPWALKINGABOUTTOREACH;
					manmove.smachine.prehz = -ttmz / 4.0f;
					manmove.smachine.prehx = 0;
					float t0 = manmove.walk.x - mandata.node[0].mx;
					float t1 = manmove.walk.z - mandata.node[0].mz;
					float t3 = Mathf.Sin(DEGTORAD * (mandata.node[0].ry));
					float t4 = Mathf.Cos(DEGTORAD * (mandata.node[0].ry));
					manmove.smachine.xreach = t0 * t4 - t1 * t3;
					manmove.smachine.zreach = t0 * t3 + t1 * t4 + ttmz / 4.0f;
				} else {
					manmove.smachine.state = E_SMACHINE_STATE.STOPWALKING;
					manmove.smachine.prehz = 0;
					manmove.smachine.prehx = 0;
				}
			} else if (manmove.smachine.state == E_SMACHINE_STATE.STOPWALKING) {
				manmove.smachine.state = E_SMACHINE_STATE.STOPPING;
				manmove.smachine.prehz = 0;
				manmove.smachine.prehx = 0;
			} else if (manmove.smachine.state == E_SMACHINE_STATE.STOPWALKINGABOUTTOREACH) {
				manmove.smachine.state = E_SMACHINE_STATE.STOPWALKINGREACH;
				manmove.smachine.prehz = ttmz / 4.0f - totalzmove / 2.0f;
				manmove.smachine.prehx = -totalxmove / 2.0f;
			} else if (manmove.smachine.state == E_SMACHINE_STATE.STOPWALKINGREACH) {
				manmove.smachine.state = E_SMACHINE_STATE.STOPPING;
				manmove.smachine.prehz = 0;
				manmove.smachine.prehx = 0;
			} else if (manmove.smachine.state == E_SMACHINE_STATE.WALKING) {
				manmove.smachine.numstep = manmove.smachine.numstep + 1;
				if (manmove.smachine.command == E_SMACHINE_COMMAND.WALK) {
					manmove.smachine.state = E_SMACHINE_STATE.WALKING;
					manmove.smachine.prehz = -ttmz / 4.0f;
					manmove.smachine.prehx = 0;
				} else if (manmove.smachine.command == E_SMACHINE_COMMAND.REACH) {
					manmove.smachine.state = E_SMACHINE_STATE.STOPWALKINGABOUTTOREACH;
					manmove.smachine.prehz = -ttmz / 4.0f;
					manmove.smachine.prehx = 0;
					float t0 = manmove.walk.x - mandata.node[0].mx;
					float t1 = manmove.walk.z - mandata.node[0].mz;
					float t3 = Mathf.Sin(DEGTORAD * (mandata.node[0].ry));
					float t4 = Mathf.Cos(DEGTORAD * (mandata.node[0].ry));
					manmove.smachine.xreach = t0 * t4 - t1 * t3;
					manmove.smachine.zreach = t0 * t3 + t1 * t4 + ttmz / 4.0f;
				} else {
					manmove.smachine.state = E_SMACHINE_STATE.STOPWALKING;
					manmove.smachine.prehz = -ttmz / 4.0f;
					manmove.smachine.prehx = 0;
				}
			} else if (manmove.smachine.state == E_SMACHINE_STATE.STEPPING) {
				// The second half of a single step starts where the first left the hip: half of
				// zstep and xstep.
				manmove.smachine.prehz = -zstep / 2.0f;
				manmove.smachine.prehx = -xstep / 2.0f;
				manmove.smachine.state = E_SMACHINE_STATE.STOPSTTEPING;
			} else if (manmove.smachine.state == E_SMACHINE_STATE.STOPSTTEPING) {
				manmove.smachine.prehx = 0;
				manmove.smachine.prehz = 0;
				manmove.smachine.state = E_SMACHINE_STATE.STOPPING;
				if (manmove.smachine.command == E_SMACHINE_COMMAND.STEP) {
					manmove.smachine.command = E_SMACHINE_COMMAND.DUMMY;
				}
			} else if (manmove.smachine.state == E_SMACHINE_STATE.STARTSITTING) {
				// On reaching the seat, the root is placed at sitting height and the sitting
				// default pose is rebuilt. The leg joints are then set to this frame's solver
				// angles.
				manmove.smachine.state = E_SMACHINE_STATE.SITTING;
				y = sithiplevel - anim_root_level + glevel + anim_length_foot;
				float sitdiff = sithipposition - manmove.smachine.prehz;
				mandata.node[0].mx = x + sitdiff * Mathf.Sin(mandata.node[0].ry*DEGTORAD);
				mandata.node[0].mz = z + sitdiff * Mathf.Cos(mandata.node[0].ry*DEGTORAD);
				manmove.smachine.prehz = sithipposition;
				manmove.smachine.prehx = 0;
				defaultpose("sitting", sithiplevel, -sithipposition);
				manmove.pose.mandata.node[11].rx = defaultposedata.node[11].rx;
				manmove.pose.mandata.node[11].ry = defaultposedata.node[11].ry;
				manmove.pose.mandata.node[11].rz = defaultposedata.node[11].rz;
				manmove.pose.mandata.node[12].rx = defaultposedata.node[12].rx;
				manmove.pose.mandata.node[12].ry = defaultposedata.node[12].ry;
				manmove.pose.mandata.node[12].rz = defaultposedata.node[12].rz;
				manmove.pose.mandata.node[13].rx = defaultposedata.node[13].rx;
				manmove.pose.mandata.node[13].ry = defaultposedata.node[13].ry;
				manmove.pose.mandata.node[13].rz = defaultposedata.node[13].rz;
				manmove.pose.mandata.node[15].rx = defaultposedata.node[15].rx;
				manmove.pose.mandata.node[15].ry = defaultposedata.node[15].ry;
				manmove.pose.mandata.node[15].rz = defaultposedata.node[15].rz;
				manmove.pose.mandata.node[16].rx = defaultposedata.node[16].rx;
				manmove.pose.mandata.node[16].ry = defaultposedata.node[16].ry;
				manmove.pose.mandata.node[16].rz = defaultposedata.node[16].rz;
				manmove.pose.mandata.node[17].rx = defaultposedata.node[17].rx;
				manmove.pose.mandata.node[17].ry = defaultposedata.node[17].ry;
				manmove.pose.mandata.node[17].rz = defaultposedata.node[17].rz;
				mandata.node[0].mx = x;
				mandata.node[0].my = y;
				mandata.node[0].mz = z;
				manmove.pose.mandata.node[11].rx = drx_lhip;
				manmove.pose.mandata.node[11].ry = dry_lhip;
				manmove.pose.mandata.node[11].rz = drz_lhip;
				manmove.pose.mandata.node[12].rx = drx_lknee;
				manmove.pose.mandata.node[13].rx = drx_lankle;
				manmove.pose.mandata.node[13].ry = dry_lankle;
				manmove.pose.mandata.node[13].rz = drz_lankle;
				manmove.pose.mandata.node[15].rx = drx_rhip;
				manmove.pose.mandata.node[15].ry = dry_rhip;
				manmove.pose.mandata.node[15].rz = drz_rhip;
				manmove.pose.mandata.node[16].rx = drx_rknee;
				manmove.pose.mandata.node[17].rx = drx_rankle;
				manmove.pose.mandata.node[17].ry = dry_rankle;
				manmove.pose.mandata.node[17].rz = drz_rankle;
				manmove.smachine.lshoulder.rx = drx_lshoulder;
				manmove.smachine.rshoulder.rx = drx_rshoulder;
				manmove.smachine.chest.ry = dry_chest;
				manmove.smachine.hip.ry = dry_hip;
				manmove.smachine.head.ry = dry_head;
			} else if (manmove.smachine.state == E_SMACHINE_STATE.STARTSTANDING) {
				// Standing up ends with the root at standing height; the state becomes STOPPING,
				// which rebuilds the standing legs below.
				y = anim_initpose_hiplevel - anim_root_level + glevel;
				mandata.node[0].mx = x;
				mandata.node[0].my = y;
				mandata.node[0].mz = z;
				manmove.smachine.state = E_SMACHINE_STATE.STOPPING;
				manmove.smachine.prehz = 0;
				manmove.smachine.prehx = 0;
			} else if (manmove.smachine.state == E_SMACHINE_STATE.STARTJUMPING) {
				manmove.smachine.state = E_SMACHINE_STATE.JUMPING;
				manmove.smachine.prehz = 0;
				manmove.smachine.prehx = 0;
			} else if (manmove.smachine.state == E_SMACHINE_STATE.JUMPING) {
				x = manmove.jump.x;
				// Touch-down: the root is placed at the landing x, z and at standing hip height
				// above the new ground level.
				y = hr + anim_length_foot - anim_root_level + glevel;
				z = manmove.jump.z;
				manmove.smachine.state = E_SMACHINE_STATE.FINISHJUMPING;
				manmove.smachine.prehz = 0;
				manmove.smachine.prehx = 0;
			} else if (manmove.smachine.state == E_SMACHINE_STATE.FINISHJUMPING) {
				manmove.smachine.state = E_SMACHINE_STATE.STOPPING;
				manmove.smachine.prehz = 0;
				manmove.smachine.prehx = 0;
				if (manmove.smachine.command == E_SMACHINE_COMMAND.JUMP) {
					manmove.smachine.command = E_SMACHINE_COMMAND.DUMMY;
				}
				y = hr + anim_length_foot - anim_root_level + glevel;
				mandata.node[0].my = y;
			}
			// Whenever the machine comes to rest, the standing default pose is rebuilt and its leg
			// angles are copied into the pose data. A finished walk, step, stand or jump therefore
			// ends with the same standing legs.
			if (manmove.smachine.state == E_SMACHINE_STATE.STOPPING) {
				defaultpose("standing", 0.0f, 0.0f);
				y = anim_initpose_hiplevel - anim_root_level + glevel;
				manmove.pose.mandata.node[11].rx = defaultposedata.node[11].rx;
				manmove.pose.mandata.node[11].ry = defaultposedata.node[11].ry;
				manmove.pose.mandata.node[11].rz = defaultposedata.node[11].rz;
				manmove.pose.mandata.node[12].rx = defaultposedata.node[12].rx;
				manmove.pose.mandata.node[12].ry = defaultposedata.node[12].ry;
				manmove.pose.mandata.node[12].rz = defaultposedata.node[12].rz;
				manmove.pose.mandata.node[13].rx = defaultposedata.node[13].rx;
				manmove.pose.mandata.node[13].ry = defaultposedata.node[13].ry;
				manmove.pose.mandata.node[13].rz = defaultposedata.node[13].rz;
				manmove.pose.mandata.node[15].rx = defaultposedata.node[15].rx;
				manmove.pose.mandata.node[15].ry = defaultposedata.node[15].ry;
				manmove.pose.mandata.node[15].rz = defaultposedata.node[15].rz;
				manmove.pose.mandata.node[16].rx = defaultposedata.node[16].rx;
				manmove.pose.mandata.node[16].ry = defaultposedata.node[16].ry;
				manmove.pose.mandata.node[16].rz = defaultposedata.node[16].rz;
				manmove.pose.mandata.node[17].rx = defaultposedata.node[17].rx;
				manmove.pose.mandata.node[17].ry = defaultposedata.node[17].ry;
				manmove.pose.mandata.node[17].rz = defaultposedata.node[17].rz;
			}
		}
		manmove.smachine.t = t;
		// Resting states return here, so the legs keep the pose set at the transition or by
		// Position instead of solver output.
		if (manmove.smachine.state == E_SMACHINE_STATE.STOPPING) {
			return;
		}
		if (manmove.smachine.state == E_SMACHINE_STATE.SITTING) {
			return;
		}
		// Moving states write the root position, the six leg joints (left 11–13, right 15–17) and
		// the swing offsets that composemove adds to shoulders, chest, hip and head.
		mandata.node[0].mx = x;
		mandata.node[0].my = y;
		mandata.node[0].mz = z;
		manmove.pose.mandata.node[11].rx = drx_lhip;
		manmove.pose.mandata.node[11].ry = dry_lhip;
		manmove.pose.mandata.node[11].rz = drz_lhip;
		manmove.pose.mandata.node[12].rx = drx_lknee;
		manmove.pose.mandata.node[13].rx = drx_lankle;
		manmove.pose.mandata.node[13].ry = dry_lankle;
		manmove.pose.mandata.node[13].rz = drz_lankle;
		manmove.pose.mandata.node[15].rx = drx_rhip;
		manmove.pose.mandata.node[15].ry = dry_rhip;
		manmove.pose.mandata.node[15].rz = drz_rhip;
		manmove.pose.mandata.node[16].rx = drx_rknee;
		manmove.pose.mandata.node[17].rx = drx_rankle;
		manmove.pose.mandata.node[17].ry = dry_rankle;
		manmove.pose.mandata.node[17].rz = drz_rankle;
		manmove.smachine.lshoulder.rx = drx_lshoulder;
		manmove.smachine.rshoulder.rx = drx_rshoulder;
		manmove.smachine.chest.ry = dry_chest;
		manmove.smachine.hip.ry = dry_hip;
		manmove.smachine.head.ry = dry_head;
	}

	//        /// \param sithiplevel is defined by sit command, used when "sitting" posture is specified
	//        /// \param sithipposition is defined by sit command, used when "sitting" posture is specified
	public void defaultpose (string posture, float sithiplevel, float sithipposition)
	{
		// Solves the same two-bone leg for a rest pose. Standing puts the hip straight above the
		// ankle at standing height; sitting uses the given hip level and offset. Both legs get
		// identical angles, and the arms take their rest angles directly from the model
		// parameters. The root height is set from the posture and glevel.
		float hp = anim_initpose_hiplevel - anim_length_foot;
		float d, e;
		if (posture == "sitting") {
			d = sithiplevel;
			e = sithipposition;
			defaultposedata.node[0].my = anim_sit_hiplevel - anim_root_level + glevel;
		}else {
			d = hp;
			e = 0;
			defaultposedata.node[0].my = anim_initpose_hiplevel - anim_root_level + glevel;
		}
		float l1 = anim_length_legUpper;
		float l2 = anim_length_legLower;
		float hx = 0.0f; float hy = 0.0f;
		float D;
		// The callers pass the sitting hip position negated, so ddd ends up equal to +hipposition.
		float ddd = -e + hx;
		float ddf = d;
		D = ddd * ddd + ddf * ddf;
		float Do = Mathf.Sqrt(D);
		float d0;
		d0 = (l2 * l2 + D - l1 * l1) / (2.0f * Do * l2);
		if (d0 < 1.0f) {
			d0 = Mathf.Acos(d0);
		} else {
			d0 = 0.0f;
		}
		float B = RADTODEG*(Mathf.Atan2(ddf,ddd) - d0)-90.0f;
		d0 = (-l1*l1 - l2*l2 + D)/(2.0f*l1*l2);
		if (d0 < 1.0f) {
			d0 = Mathf.Acos(d0);
		} else {
			d0 = 0.0f;
		}
		float C = RADTODEG*d0;
		// hy is always zero, so B3 is 0 for a positive hip level and the legs get no sideways
		// roll.
		float B3 = (RADTODEG*(Mathf.Atan2(hy,ddf)));

		float drx_hip = -B - C;
		defaultposedata.node[11].rx = drx_hip;
		defaultposedata.node[11].ry = 0.0f;
		defaultposedata.node[11].rz = B3;
		defaultposedata.node[12].rx = C;
		defaultposedata.node[13].rx = B;
		defaultposedata.node[13].ry = 0.0f;
		defaultposedata.node[13].rz = -B3;
		defaultposedata.node[15].rx = drx_hip;
		defaultposedata.node[15].ry = 0.0f;
		defaultposedata.node[15].rz = B3;
		defaultposedata.node[16].rx = C;
		defaultposedata.node[17].rx = B;
		defaultposedata.node[17].ry = 0.0f;
		defaultposedata.node[17].rz = -B3;
		defaultposedata.node[4].rx = anim_initpose_l_shoulder_rotx;
		defaultposedata.node[8].rx = anim_initpose_r_shoulder_rotx;
		defaultposedata.node[4].ry = anim_initpose_l_shoulder_roty;
		defaultposedata.node[8].ry = anim_initpose_r_shoulder_roty;
		defaultposedata.node[4].rz = anim_initpose_l_shoulder_rotz;
		defaultposedata.node[8].rz = anim_initpose_r_shoulder_rotz;
		defaultposedata.node[5].rx = anim_initpose_l_elbow_rotx;
		defaultposedata.node[9].rx = anim_initpose_r_elbow_rotx;
		defaultposedata.node[6].ry = anim_initpose_l_wrist_roty;
		defaultposedata.node[10].ry = anim_initpose_r_wrist_roty;
	}

	/// <summary>
	/// Runs sequence poses and pose interpolation. A sequence feeds its entries one at a time into
	/// the pose channel and advances when the current pose finishes. A pose trigger stores the
	/// starting pose in TPose, stops the watch channel if the pose drives a watched joint, and sets
	/// up uniform or gravity motion. While a pose is active, one of three TPose movers advances
	/// root and joints each frame.
	/// </summary>
	public void calcpose ()
	{
		int poseid;
		if (manmove.sequencepose.trigger) {
			manmove.sequencepose.trigger = false;
			manmove.sequencepose.status = true;
			manmove.sequencepose.num = 0;
			manmove.sequencepose.triggerpose = 1;
		}
		if (manmove.sequencepose.status) {
			if (manmove.sequencepose.triggerpose == 1) {
				manmove.sequencepose.triggerpose = 0;
				manmove.pose.poseid = m_pPose.getPoseidFromSequencepose(manmove.sequencepose.sequenceposeid, manmove.sequencepose.num);
				manmove.pose.type = m_pPose.getPosetypeFromSequencepose(manmove.sequencepose.sequenceposeid, manmove.sequencepose.num);
				manmove.pose.speed = m_pPose.getPosespeedFromSequencepose(manmove.sequencepose.sequenceposeid, manmove.sequencepose.num);
				// Servo entries multiply their speed by the sequence speed. Other types divide by
				// it, with the sequence speed kept at least 0.001; for example, entry speed 2 and
				// sequence speed 0.5 give 4.
				if(manmove.pose.type == "servo"){
					manmove.pose.speed = manmove.pose.speed*manmove.sequencepose.speed;
				}else{
					if(manmove.sequencepose.speed < 0.001f){
						manmove.sequencepose.speed = 0.001f;
					}
					manmove.pose.speed = manmove.pose.speed/manmove.sequencepose.speed;
				}

				manmove.pose.trigger = true;
				manmove.pose.status = true;
			}
			// When the current pose is done, the sequence moves to its next entry. After the last
			// entry the sequence status ends; the index still increments.
			if (!manmove.pose.status) {
				if (manmove.sequencepose.num == m_pPose.getNumberofdataFromSequencepose(manmove.sequencepose.sequenceposeid) - 1) {
					manmove.sequencepose.status = false;
				}
				manmove.sequencepose.num = manmove.sequencepose.num+1;
				manmove.sequencepose.triggerpose = 1;
			}
		}
		
        // Servo fraction per frame: speed × 0.2 × vrate, clamped to 1. The 1000 stored by a
        // skipped servo pose always clamps to 1.
        float kp = manmove.pose.speed * 0.2f * vrate;
		if (kp > 1.0f) kp = 1.0f;
		
        if (manmove.pose.trigger) {
			manmove.pose.trigger = false;
			manmove.pose.status = true;
			poseid = manmove.pose.poseid;
			m_pPose.storePose(poseid, mandata);
			// If the new pose drives a joint the current watch type turns, the watch channel is
			// switched off, so the pose takes over those joints.
			if (manmove.watch.type == "normal")
            {
                if (m_pPose.getPoseMove(poseid, (int)E_NODE.chest) == 1)
                {
                    manmove.watch.status = false;
                }
                if (m_pPose.getPoseMove(poseid, (int)E_NODE.head) == 1)
                {
                    manmove.watch.status = false;
                }
            }
            else if (manmove.watch.type == "faceonly")
            {
                if (m_pPose.getPoseMove(poseid, (int)E_NODE.head) == 1)
                {
                    manmove.watch.status = false;
                }
            }
            else if (manmove.watch.type == "witheye")
            {
                if (m_pPose.getPoseMove(poseid, (int)E_NODE.chest) == 1)
                {
                    manmove.watch.status = false;
                }
                if (m_pPose.getPoseMove(poseid, (int)E_NODE.head) == 1)
                {
                    manmove.watch.status = false;
                }
                if (m_pPose.getPoseMove(poseid, (int)E_NODE.leye) == 1)
                {
                    manmove.watch.status = false;
                }
                if (m_pPose.getPoseMove(poseid, (int)E_NODE.reye) == 1)
                {
                    manmove.watch.status = false;
                }
            }
            else if (manmove.watch.type == "eyeonly")
            {
                if (m_pPose.getPoseMove(poseid, (int)E_NODE.leye) == 1)
                {
                    manmove.watch.status = false;
                }
            }
			// Uniform and gravity motion are prepared once, from the current joints and root, with
			// the stored speed.
			if (manmove.pose.type == "uniform") {
				m_pPose.initMoveUniform(poseid, manmove.pose.mandata, manmove.pose.speed);
				m_pPose.initMoveUniformRootNode(poseid, mandata.node[0], manmove.pose.speed);
			} else if (manmove.pose.type == "gravity") {
				m_pPose.initMoveGravity(poseid, manmove.pose.mandata, manmove.pose.speed);
				m_pPose.initMoveGravityRootNode(poseid, mandata.node[0], manmove.pose.speed);
			}
        }

        if (manmove.pose.status) {
            poseid = manmove.pose.poseid;
            if(manmove.pose.type == "servo"){
				bool rootmoving = m_pPose.MoveRootNode(poseid, ref mandata.node[0], kp);
				bool jointsmoving = m_pPose.Move(poseid, ref manmove.pose.mandata, kp);
				// The pose stays active while either the root or any joint is still moving.
				manmove.pose.status = rootmoving || jointsmoving;
			}else if (manmove.pose.type == "uniform") {
				bool rootmoving = m_pPose.MoveUniformRootNode(poseid, ref mandata.node[0], manmove.pose.speed);
				bool jointsmoving = m_pPose.MoveUniform(poseid, ref manmove.pose.mandata, manmove.pose.speed);
				manmove.pose.status = rootmoving || jointsmoving;
			} else if (manmove.pose.type == "gravity") {
				bool rootmoving = m_pPose.MoveGravityRootNode(poseid, ref mandata.node[0], manmove.pose.speed);
				bool jointsmoving = m_pPose.MoveGravity(poseid, ref manmove.pose.mandata, manmove.pose.speed);
				manmove.pose.status = rootmoving || jointsmoving;
			}
        }
    }

	/// <summary>
	/// Plays motion-capture clips through two alternating slots. Each active slot samples its clip
	/// at elapsed time, zeroes ignored joints, and derives per-frame root movement. The slot
	/// started last is the output: it can fade in from the other slot, play normally, or blend to
	/// identity near its end. Results go to comp.qmocaps and comp.pmocap for composemove.
	/// </summary>
	public void calcmocap ()
	{
		float dx, dz, rr;
		// A new clip goes into the slot named by swap, and swap then flips for the next clip. The
		// root height above ground is recorded in both slots, so ydiff playback and crossfades
		// start from the current height.
		if (manmove.mocap.trigger) {
			manmove.mocap.trigger = false;
			comp.smocap = 1;
			comp.swalk = 0;
			int sw = manmove.mocap.swap;
			mocapplay[sw].trigger = true;
			mocapplay[sw].status = true;
			mocapplay[sw].t = 0.0f;
			mocapplay[sw].id = manmove.mocap.id;
			mocapplay[sw].totaltime = m_pMocap.getTotaltime(mocapplay[sw].id, manmove.mocap.from, manmove.mocap.to);
			mocapplay[sw].waist = anim_root_level;
			mocapplay[sw].prehx = 0;
			mocapplay[sw].prehz = 0;
			mocapplay[sw].Timer = Time.time;
			mocapplay[sw].from = manmove.mocap.from;
			mocapplay[sw].to = manmove.mocap.to;
			mocapplay[sw].ydiff = manmove.mocap.ydiff;
			mocapplay[0].memylevel = mandata.node[0].my - glevel;
			mocapplay[1].memylevel = mandata.node[0].my - glevel;
			if (firstmocapuse == 0) {
				mocapplay[1].memylevel = mocapplay[sw].memylevel;
				mocapplay[1].mdat.node[0].my = mocapplay[sw].memylevel;
				firstmocapuse = 1;
			}
			manmove.mocap.swap = 1 - manmove.mocap.swap;
		}
		if (mocapplay[0].status) {
			// Playback time is real time since the clip started. skipscript uses 100000, so TMocap
			// is asked for a time past the end.
			if(!manmove.mocap.skipscript){
				mocapplay[0].t = Time.time - mocapplay[0].Timer;
			}else{
				mocapplay[0].t = 100000;
			}
			int end0 = m_pMocap.getMotiondata(mocapplay[0].id, ref mocapplay[0].mdat, mocapplay[0].t, mocapplay[0].from, mocapplay[0].to, mocapplay[0].ydiff);
			for (int i=0;i<41;i++){
				if(manmove.mocap.jointignored[i]){
					mocapplay[0].mdat.node[i].rx = 0;
					mocapplay[0].mdat.node[i].ry = 0;
					mocapplay[0].mdat.node[i].rz = 0;
				}
			}
			// Root translation from the clip is multiplied by waist, the leg length recorded when
			// the clip started. Without ydiff the height is clip height × waist − anim_root_level;
			// with ydiff it is offset from the recorded starting height.
			mocapplay[0].mdat.node[0].mx = mocapplay[0].mdat.node[0].mx * (mocapplay[0].waist);
			mocapplay[0].mdat.node[0].mz = mocapplay[0].mdat.node[0].mz * (mocapplay[0].waist);
			if(!manmove.mocap.ydiff){
				mocapplay[0].mdat.node[0].my = mocapplay[0].mdat.node[0].my * (mocapplay[0].waist) - anim_root_level;
			}else{
				mocapplay[0].mdat.node[0].my = mocapplay[0].mdat.node[0].my * (mocapplay[0].waist) + mocapplay[0].memylevel;
			}
			// Per-frame root movement: the clip's step in x and z is turned by the root yaw into
			// world axes, with the clip's x entering with reversed sign. prehx and prehz keep last
			// frame's clip position.
			dx = mocapplay[0].mdat.node[0].mx - mocapplay[0].prehx;
			dz = mocapplay[0].mdat.node[0].mz - mocapplay[0].prehz;
			mocapplay[0].diffx = dz * Mathf.Sin(mandata.node[0].ry*DEGTORAD) - dx * Mathf.Cos(mandata.node[0].ry*DEGTORAD);
			mocapplay[0].diffz = dz * Mathf.Cos(mandata.node[0].ry*DEGTORAD) + dx * Mathf.Sin(mandata.node[0].ry*DEGTORAD);
			mocapplay[0].prehx = mocapplay[0].mdat.node[0].mx;
			mocapplay[0].prehz = mocapplay[0].mdat.node[0].mz;
			// getMotiondata returning 0 ends the slot. In "reset" mode the rotation buffer is also
			// set to identity and the slot's data is zeroed, so nothing of the clip remains.
			if (end0 == 0) {
				mocapplay[0].status = false;
				mocapplay[0].status2 = 0;
				if (manmove.mocap.stopmode == "reset") {
					mixmocapdataToZero(ref comp.qmocaps, mocapplay[0].mdat, 1.0f);
					comp.pmocap.mx = 0.0f;
					comp.pmocap.my = 0.0f;
					comp.pmocap.mz = 0.0f;	
					for (int i=0;i<41;i++){
						mocapplay[0].mdat.node[i].rx = mocapplay[0].mdat.node[i].ry = mocapplay[0].mdat.node[i].rz = 0.0f;
					}
					mocapplay[0].mdat.node[0].my = 0.0f;
					mocapplay[0].diffx = 0.0f;
					mocapplay[0].diffz = 0.0f;
				}
			}
		}
		
		if (mocapplay[1].status) {
			if(!manmove.mocap.skipscript){
				mocapplay[1].t = Time.time - mocapplay[1].Timer;
			}else{
				mocapplay[1].t = 100000;
			}
			int end1 = m_pMocap.getMotiondata(mocapplay[1].id, ref mocapplay[1].mdat, mocapplay[1].t, mocapplay[1].from, mocapplay[1].to, mocapplay[1].ydiff);
			for (int i=0;i<41;i++){
				if(manmove.mocap.jointignored[i]){
					mocapplay[1].mdat.node[i].rx = 0;
					mocapplay[1].mdat.node[i].ry = 0;
					mocapplay[1].mdat.node[i].rz = 0;
				}
			}
			mocapplay[1].mdat.node[0].mx = mocapplay[1].mdat.node[0].mx * (mocapplay[1].waist);
			mocapplay[1].mdat.node[0].mz = mocapplay[1].mdat.node[0].mz * (mocapplay[1].waist);
			if(!manmove.mocap.ydiff){
				mocapplay[1].mdat.node[0].my = mocapplay[1].mdat.node[0].my * (mocapplay[1].waist) - anim_root_level;
			}else{
				mocapplay[1].mdat.node[0].my = mocapplay[1].mdat.node[0].my * (mocapplay[1].waist) + mocapplay[1].memylevel;
			}
			dx = mocapplay[1].mdat.node[0].mx - mocapplay[1].prehx;
			dz = mocapplay[1].mdat.node[0].mz - mocapplay[1].prehz;
			mocapplay[1].diffx = dz * Mathf.Sin(mandata.node[0].ry*DEGTORAD) - dx * Mathf.Cos(mandata.node[0].ry*DEGTORAD);
			mocapplay[1].diffz = dz * Mathf.Cos(mandata.node[0].ry*DEGTORAD) + dx * Mathf.Sin(mandata.node[0].ry*DEGTORAD);
			mocapplay[1].prehx = mocapplay[1].mdat.node[0].mx;
			mocapplay[1].prehz = mocapplay[1].mdat.node[0].mz;
			if (end1 == 0) {
				mocapplay[1].status = false;
				mocapplay[1].status2 = 0;
				if (manmove.mocap.stopmode == "reset") {
					mixmocapdataToZero(ref comp.qmocaps, mocapplay[1].mdat, 1.0f);
					comp.pmocap.mx = 0.0f;
					comp.pmocap.my = 0.0f;
					comp.pmocap.mz = 0.0f;	
					for (int i=0;i<41;i++){
						mocapplay[1].mdat.node[i].rx = mocapplay[1].mdat.node[i].ry = mocapplay[1].mdat.node[i].rz = 0.0f;
					}
					mocapplay[1].mdat.node[0].my = 0.0f;
					mocapplay[1].diffx = 0.0f;
					mocapplay[1].diffz = 0.0f;
				}
			}
		}
		
		// The slot just started becomes the output slot. With a nonzero preresettime, and not
		// skipping, it fades in over the other slot.
		if (mocapplay[0].trigger) {
			mocapplay[0].trigger = false;
			mocapplay[0].status2 = 1;
			mocapplay[1].status2 = 0;
			if(!manmove.mocap.skipscript){
				if (manmove.mocap.preresettime != 0.0f) {
					mocapplay[0].overlap = 1;
				}else {
					mocapplay[0].overlap = 0;
				}
			}else{
				mocapplay[0].overlap = 0;
			}
		}
		
		// Output of slot 0, in priority order. First it fades in from slot 1 for preresettime
		// seconds; 0.5 s at t 0.25 gives an even mix. "remain" plays the clip as it is. Otherwise
		// the clip plays until resettime before its end and then blends to identity; with total 3
		// s and resettime 0.5 the blend goes from 0 at 2.5 s to 1 at 3 s.
		if (mocapplay[0].status2 == 1) {
			if (mocapplay[0].overlap == 1) {
				rr = mocapplay[0].t / manmove.mocap.preresettime;
				if (mocapplay[0].t >= manmove.mocap.preresettime) {
					mocapplay[0].overlap = 0;
					rr = 1.0f;
				}
				mixmocapdata(ref comp.qmocaps, mocapplay[0].mdat, mocapplay[1].mdat, 1.0f - rr);
				comp.pmocap.mx = rr * mocapplay[0].diffx + (1.0f - rr)*mocapplay[1].diffx;
				comp.pmocap.my = rr * mocapplay[0].mdat.node[0].my + (1.0f - rr)*mocapplay[1].memylevel;
				comp.pmocap.mz = rr * mocapplay[0].diffz + (1.0f - rr)*mocapplay[1].diffz;
			} else if (manmove.mocap.stopmode == "remain") {
				putmocapdata(ref comp.qmocaps, mocapplay[0].mdat);
				comp.pmocap.mx = mocapplay[0].diffx;
				comp.pmocap.my = mocapplay[0].mdat.node[0].my;
				comp.pmocap.mz = mocapplay[0].diffz;
			} else if (mocapplay[0].t < mocapplay[0].totaltime - manmove.mocap.resettime) {
				putmocapdata(ref comp.qmocaps, mocapplay[0].mdat);
				comp.pmocap.mx = mocapplay[0].diffx;
				comp.pmocap.my = mocapplay[0].mdat.node[0].my;
				comp.pmocap.mz = mocapplay[0].diffz;
			} else {
				rr = (mocapplay[0].t - (mocapplay[0].totaltime - manmove.mocap.resettime)) / manmove.mocap.resettime;
				mixmocapdataToZero(ref comp.qmocaps, mocapplay[0].mdat, rr);
				comp.pmocap.mx = (1.0f - rr) * mocapplay[0].diffx + rr * 0.0f;
				comp.pmocap.my = (1.0f - rr) * mocapplay[0].mdat.node[0].my;
				comp.pmocap.mz = (1.0f - rr) * mocapplay[0].diffz + rr * 0.0f;
			}
		}

		if (mocapplay[1].trigger) {
			mocapplay[1].trigger = false;
			mocapplay[1].status2 = 1;
			mocapplay[0].status2 = 0;
			if(!manmove.mocap.skipscript){
				if (manmove.mocap.preresettime != 0.0f) {
					mocapplay[1].overlap = 1;
				}else {
					mocapplay[1].overlap = 0;
				}
			}else{
				mocapplay[1].overlap = 0;
			}
		}
		
		// Same as slot 0 with the slots' roles swapped.
		if (mocapplay[1].status2 == 1) {
			if (mocapplay[1].overlap == 1) {
				rr = mocapplay[1].t / manmove.mocap.preresettime;
				if (mocapplay[1].t >= manmove.mocap.preresettime) {
					mocapplay[1].overlap = 0;
					rr = 1.0f;
				}
				mixmocapdata(ref comp.qmocaps, mocapplay[1].mdat, mocapplay[0].mdat, 1.0f - rr);
				comp.pmocap.mx = rr * mocapplay[1].diffx + (1.0f - rr)*mocapplay[0].diffx;
				comp.pmocap.my = rr * mocapplay[1].mdat.node[0].my + (1.0f - rr)*mocapplay[0].memylevel;
				comp.pmocap.mz = rr * mocapplay[1].diffz + (1.0f - rr)*mocapplay[0].diffz;
			} else if (manmove.mocap.stopmode == "remain") {
				putmocapdata(ref comp.qmocaps, mocapplay[1].mdat);
				comp.pmocap.mx = mocapplay[1].diffx;
				comp.pmocap.my = mocapplay[1].mdat.node[0].my;
				comp.pmocap.mz = mocapplay[1].diffz;
			} else if (mocapplay[1].t < mocapplay[1].totaltime - manmove.mocap.resettime) {

				putmocapdata(ref comp.qmocaps, mocapplay[1].mdat);
				comp.pmocap.mx = mocapplay[1].diffx;
				comp.pmocap.my = mocapplay[1].mdat.node[0].my;
				comp.pmocap.mz = mocapplay[1].diffz;

			} else {

				rr = (mocapplay[1].t - (mocapplay[1].totaltime - manmove.mocap.resettime)) / manmove.mocap.resettime;
				mixmocapdataToZero(ref comp.qmocaps, mocapplay[1].mdat, rr);
				comp.pmocap.mx = (1.0f - rr) * mocapplay[1].diffx + rr * 0.0f;
				comp.pmocap.my = (1.0f - rr) * mocapplay[1].mdat.node[0].my;
				comp.pmocap.mz = (1.0f - rr) * mocapplay[1].diffz + rr * 0.0f;
			}
		}

		// With no slot playing, root movement stops and the channel ends. The rotation buffer and
		// root height keep their last values.
		if (!mocapplay[0].status && !mocapplay[1].status){
			comp.pmocap.mx = 0;
			comp.pmocap.mz = 0;
			manmove.mocap.status = false;
		}
	}
	
    /// <summary>
    /// Converts the first 40 nodes' Euler angles to quaternions, composed Z then X then Y with z
    /// and y negated. All three mocap converters use this convention.
    /// </summary>
    public void putmocapdata(ref Quaternion[] result, ManData src)
    {
		for(int i=0;i<40;i++){
        	result[i] = Quaternion.AngleAxis(-src.node[i].rz, new Vector3(0, 0, 1)) * Quaternion.AngleAxis(src.node[i].rx, new Vector3(1, 0, 0)) * Quaternion.AngleAxis(-src.node[i].ry, new Vector3(0, 1, 0));
		}
    }
	
	/// <summary>
	/// Slerp between two clips' rotations per joint: rr 0 gives src0 and rr 1 gives src1.
	/// </summary>
	public void mixmocapdata(ref Quaternion[] result, ManData src0, ManData src1, float rr)
	{
		 Quaternion qq0, qq1;
		for(int i=0; i<40;i++){
			qq0 = Quaternion.AngleAxis(-src0.node[i].rz, new Vector3(0, 0, 1)) * Quaternion.AngleAxis(src0.node[i].rx, new Vector3(1, 0, 0)) * Quaternion.AngleAxis(-src0.node[i].ry, new Vector3(0, 1, 0));
			qq1 = Quaternion.AngleAxis(-src1.node[i].rz, new Vector3(0, 0, 1)) * Quaternion.AngleAxis(src1.node[i].rx, new Vector3(1, 0, 0)) * Quaternion.AngleAxis(-src1.node[i].ry, new Vector3(0, 1, 0));
			result[i] = Quaternion.Slerp(qq0,qq1,rr);
		}
	}

	/// <summary>
	/// Slerp toward identity, because the second quaternion is built from zero angles: rr 0 keeps
	/// the clip rotation and rr 1 gives no rotation.
	/// </summary>
	public void mixmocapdataToZero(ref Quaternion[] result, ManData src, float rr)
	{
		Quaternion qq0, qq1;
		for(int i=0;i<40;i++){
			qq0 = Quaternion.AngleAxis(-src.node[i].rz, new Vector3(0, 0, 1)) * Quaternion.AngleAxis(src.node[i].rx, new Vector3(1, 0, 0)) * Quaternion.AngleAxis(-src.node[i].ry, new Vector3(0, 1, 0));
			qq1 = Quaternion.AngleAxis(-0, new Vector3(0, 0, 1)) * Quaternion.AngleAxis(0, new Vector3(1, 0, 0)) * Quaternion.AngleAxis(-0, new Vector3(0, 1, 0));
			result[i] = Quaternion.Slerp(qq0,qq1,rr);
		}
	}
	
	/// <summary>
	/// Weights each quaternion toward identity by scaling x, y and z by its weight and mixing w
	/// with 1 − weight. Both are renormalised and then multiplied. For example, r0 = 0 turns src0
	/// into identity, so the result is src1 weighted by r1 alone.
	/// </summary>
	public Quaternion mixq2 (Quaternion src0, Quaternion src1, float r0, float r1)
	{
		Quaternion ans;
		src0.x = src0.x*r0;
		src0.y = src0.y*r0;
		src0.z = src0.z*r0;
		src0.w = r0*src0.w + (1.0f - r0);
		src1.x = src1.x*r1;
		src1.y = src1.y*r1;
		src1.z = src1.z*r1;
		src1.w = r1*src1.w + (1.0f - r1);
		float normalize = 1.0f/Mathf.Sqrt(
			src0.x*src0.x +
			src0.y*src0.y +
			src0.z*src0.z +
			src0.w*src0.w
		);
		src0.x = src0.x*normalize;
		src0.y = src0.y*normalize;
		src0.z = src0.z*normalize;
		src0.w = src0.w*normalize;

		normalize = 1.0f/Mathf.Sqrt(
			src1.x*src1.x +
			src1.y*src1.y +
			src1.z*src1.z +
			src1.w*src1.w
		);
		src1.x = src1.x*normalize;
		src1.y = src1.y*normalize;
		src1.z = src1.z*normalize;
		src1.w = src1.w*normalize;
		ans = (src0 * src1);
		return ans;
	}

    public void composemove()
    {
		// Joints 1–39 come from the pose data. The root, node 0, is not copied because the
		// channels write it directly.
		for (int i=1;i<40;i++){
			mandata.node[i] = manmove.pose.mandata.node[i];
		}
		
		// Models that slide the jaw take the speech and mouth offsets as translation; other models
		// take them as rotation about x.
		if (model.lipsync_jaw_move) {
        	mandata.node[(int)E_NODE.jaw].my = mandata.node[(int)E_NODE.jaw].my + manmove.talk.jaw + manmove.openmouth.jaw;
        } else {
           	mandata.node[(int)E_NODE.jaw].rx = mandata.node[(int)E_NODE.jaw].rx + manmove.talk.jaw + manmove.openmouth.jaw;
        }
        
        // Channel offsets are summed onto the pose angles. Each channel keeps its own offset, so
        // several can act at once; a bow and a shake, for example, both add to chest rx.
        mandata.node[(int)E_NODE.head].rx += manmove.talk.head + manmove.openmouth.head + manmove.bow.head.rx + manmove.gesture.head.rx;
        mandata.node[(int)E_NODE.head].ry += manmove.smachine.head.ry;
        mandata.node[(int)E_NODE.chest].rx += manmove.bow.chest.rx + manmove.gesture.chest.rx;
        mandata.node[(int)E_NODE.chest].ry += manmove.smachine.chest.ry + manmove.gesture.chest.ry;
        mandata.node[(int)E_NODE.chest].rz += manmove.gesture.chest.rz;
        mandata.node[(int)E_NODE.lshoulder].rz += -manmove.gesture.lshoulder.rz;
        mandata.node[(int)E_NODE.rshoulder].rz += -manmove.gesture.rshoulder.rz;
        mandata.node[(int)E_NODE.lshoulder].rx += manmove.smachine.lshoulder.rx;
        mandata.node[(int)E_NODE.rshoulder].rx += manmove.smachine.rshoulder.rx;
        mandata.node[(int)E_NODE.rshoulder].rx += manmove.gesture.rshoulder.rx;
        mandata.node[(int)E_NODE.rshoulder].ry += manmove.gesture.rshoulder.ry;
        mandata.node[(int)E_NODE.lelbow].rx += manmove.gesture.lelbow.rx;
        mandata.node[(int)E_NODE.relbow].rx += manmove.gesture.lelbow.rx;
        mandata.node[(int)E_NODE.lelbow].ry += -manmove.gesture.lelbow.rx;
        mandata.node[(int)E_NODE.relbow].ry += manmove.gesture.lelbow.rx;
        mandata.node[(int)E_NODE.chest].rx += manmove.shake.chest.rx;
        mandata.node[(int)E_NODE.chest].ry += manmove.shake.chest.ry;
        mandata.node[(int)E_NODE.chest].rz += manmove.shake.chest.rz;
        mandata.node[(int)E_NODE.chest].rx += manmove.swing.chest.rx;
        mandata.node[(int)E_NODE.chest].ry += manmove.swing.chest.ry;
        mandata.node[(int)E_NODE.chest].rz += manmove.swing.chest.rz;

        for (int i = 0; i < 40; i++)
        {
			// Procedural rotation composed Y then X then Z, then multiplied by the mocap rotation,
			// which is identity when no clip plays.
			comp.qtvmls[i] = Quaternion.AngleAxis(mandata.node[i].ry, new Vector3(0, 1, 0)) * Quaternion.AngleAxis(mandata.node[i].rx, new Vector3(1, 0, 0)) * Quaternion.AngleAxis(mandata.node[i].rz, new Vector3(0, 0, 1));
        }

        for (int i = 0; i < 40; i++)
        {
            mandata.node[i].q = comp.qtvmls[i] * comp.qmocaps[i];
        }

        // r0 and r1 choose whether root height follows mocap (r0 = 1) or the procedural value (r1
        // = 1). The overlap branches ramp them by 0.034 per call, about 30 calls for a full
        // handover.
        float recovertime = 0.5f;

		if (comp.smocap == 1) {
			if (comp.overlap0== 1) {
				comp.r0 = comp.r0 + 0.017f / recovertime;
				if (comp.r0 > 1.0) comp.r0 = 1.0f;
				comp.r1 = comp.r1 - 0.017f / recovertime;
				if (comp.r1 < 0.0) comp.r1 = 0.0f;
				if (comp.r0 == 1.0f && comp.r1 == 0.0f) {
					comp.overlap0 = 0;
					manmove.walk.status = false;
				}
			} else {
				comp.r0 = 1.0f;
				comp.r1 = 0.0f;
			}
		} else if (comp.swalk == 1) {
			if (comp.overlap1 == 1) {
				comp.r0 = comp.r0 - 0.017f / recovertime;
				if (comp.r0 < 0.0) comp.r0 = 0.0f;
				comp.r1 = comp.r1 + 0.017f / recovertime;
				if (comp.r1 > 1.0) comp.r1 = 1.0f;
				if (comp.r0 == 0.0f && comp.r1 == 1.0f) {
					comp.overlap1 = 0;
				}
			} else {
				comp.r0 = 0.0f;
				comp.r1 = 1.0f;
			}
		} else {
			comp.r0 = 0.0f;
			comp.r1 = 1.0f;
		}

		// Mocap root movement is added as a per-frame step in x and z, while height is replaced by
		// the r0/r1 mix. Tumble and dance sway add their per-frame differences afterwards.
		if(!manmove.mocap.jointignored[0]){
        	mandata.node[(int)E_NODE.root].mx += comp.pmocap.mx;
        	mandata.node[(int)E_NODE.root].mz += comp.pmocap.mz;
        	mandata.node[(int)E_NODE.root].my = comp.r0 * (comp.pmocap.my + glevel) + comp.r1 * mandata.node[(int)E_NODE.root].my;
        }
		
		mandata.node[(int)E_NODE.root].rx += manmove.tumble.diffroot.rx;
        mandata.node[(int)E_NODE.root].rz += manmove.tumble.diffroot.rz;

        mandata.node[(int)E_NODE.root].mx += manmove.tumble.diffroot.mx;
        mandata.node[(int)E_NODE.root].my += manmove.tumble.diffroot.my;
        mandata.node[(int)E_NODE.root].mz += manmove.tumble.diffroot.mz;

        mandata.node[(int)E_NODE.root].mx += manmove.swing.diffroot.mx;
        mandata.node[(int)E_NODE.root].my += manmove.swing.diffroot.my;
        mandata.node[(int)E_NODE.root].rz += manmove.swing.diffroot.rz;
	}

    /// <summary>
    /// Writes the composed pose to the scene. The root translation and scale go to the wrapper
    /// parent. Body joint rotations go to their bones unless a non-looping action clip plays. The
    /// root rotation goes to the hip bone, or to the wrapper when no hip bone is mapped, and the
    /// jaw is written last.
    /// </summary>
    public void setmandata2unitynode()
    {
        // Only the seventeen listed joints are set. Entries left unset hold the enum's zero value,
        // so the loop below also writes index 0 with that node's rotation.
        E_NODE[] nodeMatch = new E_NODE[100];
        nodeMatch.Initialize();
        nodeMatch.SetValue(E_NODE.neck, (int)E_NODE.neck);
        nodeMatch.SetValue(E_NODE.chest, (int)E_NODE.chest);
        nodeMatch.SetValue(E_NODE.head, (int)E_NODE.head);
        nodeMatch.SetValue(E_NODE.lcollar, (int)E_NODE.lcollar);
        nodeMatch.SetValue(E_NODE.lshoulder, (int)E_NODE.lshoulder);
        nodeMatch.SetValue(E_NODE.lelbow, (int)E_NODE.lelbow);
        nodeMatch.SetValue(E_NODE.lwrist, (int)E_NODE.lwrist);
        nodeMatch.SetValue(E_NODE.lhip, (int)E_NODE.lhip);
        nodeMatch.SetValue(E_NODE.lknee, (int)E_NODE.lknee);
        nodeMatch.SetValue(E_NODE.lankle, (int)E_NODE.lankle);

        nodeMatch.SetValue(E_NODE.rcollar, (int)E_NODE.rcollar);
        nodeMatch.SetValue(E_NODE.rshoulder, (int)E_NODE.rshoulder);
        nodeMatch.SetValue(E_NODE.relbow, (int)E_NODE.relbow);
        nodeMatch.SetValue(E_NODE.rwrist, (int)E_NODE.rwrist);
        nodeMatch.SetValue(E_NODE.rhip, (int)E_NODE.rhip);
        nodeMatch.SetValue(E_NODE.rknee, (int)E_NODE.rknee);
        nodeMatch.SetValue(E_NODE.rankle, (int)E_NODE.rankle);
        //all joints are not defined in here 

		thisparent.transform.localPosition = new Vector3(mandata.node[(int)E_NODE.root].mx, mandata.node[(int)E_NODE.root].my, mandata.node[(int)E_NODE.root].mz);
		thisparent.transform.localScale = new Vector3(mandata.node[(int)E_NODE.root].sx, mandata.node[(int)E_NODE.root].sy, mandata.node[(int)E_NODE.root].sz);
		
		// For models flagged t_pose, the arm rotations are re-expressed: Euler x and y are swapped
		// with one sign flipped, left and right mirrored. The shoulders gain a ±90-degree roll
		// about z.
		if (model.t_pose) 
		{
			float xtemp, ytemp, ztemp;
			int t;
			Quaternion flip = Quaternion.AngleAxis(90, new Vector3(0, 0, 1));
			Quaternion inv_flip = Quaternion.AngleAxis(-90, new Vector3(0, 0, 1));

			t = (int)E_NODE.lwrist;
			xtemp = mandata.node[t].q.eulerAngles.y;
			ytemp = -mandata.node[t].q.eulerAngles.x;
			ztemp = mandata.node[t].q.eulerAngles.z;
			mandata.node[t].q = Quaternion.AngleAxis(xtemp, new Vector3(1, 0, 0)) * Quaternion.AngleAxis(ytemp, new Vector3(0, 1, 0)) * Quaternion.AngleAxis(ztemp, new Vector3(0, 0, 1));
				
			t = (int)E_NODE.lelbow;
			xtemp = mandata.node[t].q.eulerAngles.y;
			ytemp = -mandata.node[t].q.eulerAngles.x;
			ztemp = mandata.node[t].q.eulerAngles.z;
			mandata.node[t].q = Quaternion.AngleAxis(xtemp, new Vector3(1, 0, 0)) * Quaternion.AngleAxis(ytemp, new Vector3(0, 1, 0)) * Quaternion.AngleAxis(ztemp, new Vector3(0, 0, 1));

			t = (int)E_NODE.lshoulder;
			xtemp = mandata.node[t].q.eulerAngles.y;
			ytemp = -mandata.node[t].q.eulerAngles.x;
			ztemp = mandata.node[t].q.eulerAngles.z;
			mandata.node[t].q = flip * Quaternion.AngleAxis(xtemp, new Vector3(1, 0, 0)) * Quaternion.AngleAxis(ytemp, new Vector3(0, 1, 0)) * Quaternion.AngleAxis(ztemp, new Vector3(0, 0, 1));

			t = (int)E_NODE.rwrist;
			xtemp = -mandata.node[t].q.eulerAngles.y;
			ytemp = mandata.node[t].q.eulerAngles.x;
			ztemp = mandata.node[t].q.eulerAngles.z;
			mandata.node[t].q = Quaternion.AngleAxis(xtemp, new Vector3(1, 0, 0)) * Quaternion.AngleAxis(ytemp, new Vector3(0, 1, 0)) * Quaternion.AngleAxis(ztemp, new Vector3(0, 0, 1));

			t = (int)E_NODE.relbow;
			xtemp = -mandata.node[t].q.eulerAngles.y;
			ytemp = mandata.node[t].q.eulerAngles.x;
			ztemp = mandata.node[t].q.eulerAngles.z;
			mandata.node[t].q = Quaternion.AngleAxis(xtemp, new Vector3(1, 0, 0)) * Quaternion.AngleAxis(ytemp, new Vector3(0, 1, 0)) * Quaternion.AngleAxis(ztemp, new Vector3(0, 0, 1));

			t = (int)E_NODE.rshoulder;
			xtemp = -mandata.node[t].q.eulerAngles.y;
			ytemp = mandata.node[t].q.eulerAngles.x;
			ztemp = mandata.node[t].q.eulerAngles.z;
			mandata.node[t].q = inv_flip * Quaternion.AngleAxis(xtemp, new Vector3(1, 0, 0)) * Quaternion.AngleAxis(ytemp, new Vector3(0, 1, 0)) * Quaternion.AngleAxis(ztemp, new Vector3(0, 0, 1));
		}
		
		// While a clip started with once or clampforever plays, the body joints are left to the
		// clip.
		if(!getStatusAction4bobmary ()){
			foreach (E_NODE nodeList in nodeMatch)
			{
				Transform tr = unitynode[(int)nodeList];
				if (tr != null){
				tr.transform.localRotation = mandata.node[(int)nodeList].q;
				}
			}
		}
		
		if(unitynode[(int)E_NODE.hip] != null){ 
			//if overwrite; hip.bvh immediately move this mandata (because hip.bvh have a receiver)
			unitynode[(int)E_NODE.hip].transform.localRotation = mandata.node[(int)E_NODE.root].q;
		}else{
			//if overwrite; change parent and hip.bvh immediatery move parent
			thisparent.transform.localRotation = mandata.node[(int)E_NODE.root].q;
		}
		// The jaw is written as position or rotation, matching how composemove applied the speech
		// offset.
		if (model.lipsync_jaw_move) {
			unitynode[(int)E_NODE.jaw].transform.localPosition = new Vector3(mandata.node[(int)E_NODE.jaw].mx, mandata.node[(int)E_NODE.jaw].my, mandata.node[(int)E_NODE.jaw].mz);
		} else {
			unitynode[(int)E_NODE.jaw].transform.localRotation = mandata.node[(int)E_NODE.jaw].q;
		}
	}

   	/// <summary>
   	/// The expression system follows model.blend_shape; each path also runs its own copy of the
   	/// blink timer.
   	/// </summary>
   	void calcexpression()
    {
        if (model.blend_shape == true)
        {
            calcexpressionBlendshape();
        }
        else
        {
            calcexpressionBone();
        }
    }

    //blendshapeによる表情付//
    void calcexpressionBlendshape()
    {

        // Expression degree 0–1 maps to blend weight 0–100, so 0.7 gives 70. Each active shape
        // closes speed × 0.2 × vrate of its gap per frame, clamped to 1. A shape goes inactive
        // once its gap, measured before the update, is under 0.1. Several shapes can fade at once,
        // but status follows only the most recently triggered one.
        float speedexpression;
        if (manmove.expression.trigger)
        {
            manmove.expression.trigger = false;
            manmove.expression.status = true;
            int id = manmove.expression.id;
            ((blendshapeDb)blendshapedb[id]).degree = manmove.expression.degree * 100.0f;
            ((blendshapeDb)blendshapedb[id]).speed = manmove.expression.speed;
            ((blendshapeDb)blendshapedb[id]).flag = true;
        }

        if (manmove.expression.status)
        {
            for (int i = 0; i < numBlendshape; i++)
            {
                if (((blendshapeDb)blendshapedb[i]).flag == false) continue;
                speedexpression = ((blendshapeDb)blendshapedb[i]).speed * 0.2f * vrate;
                if (speedexpression > 1.0f) speedexpression = 1.0f;
                ((blendshapeDb)blendshapedb[i]).diff = ((blendshapeDb)blendshapedb[i]).degree - ((blendshapeDb)blendshapedb[i]).weight;
                ((blendshapeDb)blendshapedb[i]).weight = ((blendshapeDb)blendshapedb[i]).weight + ((blendshapeDb)blendshapedb[i]).diff * speedexpression;
                if (Mathf.Abs(((blendshapeDb)blendshapedb[i]).diff) < 0.1f)
                {
                    ((blendshapeDb)blendshapedb[i]).flag = false;
                }
            }

            if (Mathf.Abs(((blendshapeDb)blendshapedb[manmove.expression.id]).diff) < 0.1f)
            {
                manmove.expression.status = false;
            }
        }

        // Blink timer. While the eyes are open, fe = ((t − f)/f + 1)/2 = t/(2f) grows with time
        // since the last blink, and the eyes close when the random draw falls below it; with
        // frequency 3, fe is 0.5 at 3 s and 1 at 6 s. The eyes stay closed for timeclosing, then a
        // new draw is taken and the timer restarts.
        if (manmove.blink.trigger)
        {
            manmove.blink.trigger = false;
            if (manmove.blink.sw == true)
            {
                manmove.blink.status = true;
                manmove.blink.timer1 = Time.fixedTime;

                manmove.blink.triggerclose = false;
                manmove.blink.statusclose = false;
                manmove.blink.random = TMath.Rand();
                mandata.blink = 0;
            }
            else
            {
                manmove.blink.status = false;

                manmove.blink.triggerclose = false;
                manmove.blink.statusclose = false;
                mandata.blink = 0;
            }
        }
        if (manmove.blink.status)
        {
            float t, fe;
            if (!manmove.blink.statusclose)
            {
                t = Time.fixedTime - manmove.blink.timer1;
                fe = ((t - manmove.blink.frequency) / manmove.blink.frequency + 1.0f) * 0.5f;
                if (manmove.blink.random < fe)
                {
                    manmove.blink.triggerclose = true;
                }
            }
            if (manmove.blink.triggerclose)
            {
                manmove.blink.triggerclose = false;
                manmove.blink.statusclose = true;
                manmove.blink.timer2 = Time.fixedTime;
                mandata.blink = 1;
            }
            if (manmove.blink.statusclose)
            {
                t = Time.fixedTime - manmove.blink.timer2;
                if (t > manmove.blink.timeclosing)
                {
                    manmove.blink.statusclose = false;
                    manmove.blink.random = TMath.Rand();
                    manmove.blink.timer1 = Time.fixedTime;
                    mandata.blink = 0;
                }
            }
        }
    }

    //blendshapeによる表情付//
    void blendShape()
    {
        // Pushes weights only for shapes still fading, so a finished shape keeps the last weight
        // it was given. The closed-eye shape is set to 100 or 0 every frame from mandata.blink.
        // The renderer is the first SkinnedMeshRenderer under the wrapper.
        if (model.blend_shape == false)
        {
            return;
        }
        SkinnedMeshRenderer renderer = thisparent.GetComponentInChildren<SkinnedMeshRenderer>();
        
        for (int i = 0; i < numBlendshape; i++)
        {
            if (((blendshapeDb)blendshapedb[i]).flag == false) continue;
            int index = ((blendshapeDb)blendshapedb[i]).index;
            float weight = ((blendshapeDb)blendshapedb[i]).weight;
            renderer.SetBlendShapeWeight(index, weight);
        }       

        if (mandata.blink == 1)
        {
            renderer.SetBlendShapeWeight(model.IndexOfClosedEyesBlendShape, 100.0f);
        }else if (mandata.blink == 0)
        {
            renderer.SetBlendShapeWeight(model.IndexOfClosedEyesBlendShape, 0.0f);
        }
    }

    //骨移動による表情付//
    void calcexpressionBone()
    {
        //--expression
        if (manmove.expression.trigger)
        {
            manmove.expression.trigger = false;
            manmove.expression.status = true;
            manmove.expression.isStarted = true;
        }
        // Builds one target position per face bone for the triggered expression. faceMophing then
        // moves the bones toward these targets over later frames. Errors in the expression data
        // are logged through TError, and the lists stay as far as they were filled.
        if (manmove.expression.status && manmove.expression.isStarted)
        {
            // Rest positions are captured only on the first expression, so later targets scale
            // from the rest pose and not from wherever the bones currently are.
            if (expressionFirstCalled)
            {
                expressionDefaultVertices.Clear();
                for (int i = (int)E_NODE.LeftLipCorner; i <= (int)E_NODE.RightIOuterBrow; i++)
                {
                    if (unitynode[i] != null)
                    {
                        Vector3 pos = new Vector3(unitynode[i].transform.localPosition.x, unitynode[i].transform.localPosition.y, unitynode[i].transform.localPosition.z);
                        expressionDefaultVertices.Add(pos);
                    }else{
                       expressionDefaultVertices.Add(Vector3.zero); 
                    }
                }
                expressionFirstCalled = false;
            }
            try
            {
                expressionCurrentVect.Clear();
                expressionTargets.Clear();

                object obj = null;
                // A missing entry for this expression type, or one with fewer than 14 bone
                // entries, is logged and leaves the target list empty.
                if ((object)expressionNode[(int)manmove.expression.type] == obj)
                {
                   throw new NullReferenceException();
                }
                if (expressionNode[(int)manmove.expression.type].bonename.Length < 14)
                {
                    throw new NullReferenceException();
                }

                        
                for (int i = (int)E_NODE.LeftLipCorner; i <= (int)E_NODE.RightIOuterBrow; i++)
                {
                    if (unitynode[i] != null)
                    {
                        Vector3 bn = new Vector3(unitynode[i].transform.localPosition.x, unitynode[i].transform.localPosition.y, unitynode[i].transform.localPosition.z);
                        int bti = i - (int)(E_NODE.LeftLipCorner);
                        Vector3 bt = (Vector3)expressionDefaultVertices[bti];
                        // bonename is indexed by node number. A zero vector means the bone keeps
                        // its current position.
                        Vector3 expression = new Vector3(expressionNode[(int)manmove.expression.type].bonename[i].mx, expressionNode[(int)manmove.expression.type].bonename[i].my, expressionNode[(int)manmove.expression.type].bonename[i].mz);
                        if (expression == Vector3.zero)
                        {
                            expressionCurrentVect.Add(bn);
                            expressionTargets.Add(bn);
                        }
                        else
                        {
                            // degree is capped at 1, and a negative degree is replaced by 1. Below
                            // 1, the target lies that fraction of the way from the rest position
                            // toward the stored position, so 0.5 puts it halfway. A stored
                            // position equal to the rest position is used as it is.
                            float adjustDistance = manmove.expression.degree;
                            if (adjustDistance < 0f) adjustDistance = 1.0f;
                            if (adjustDistance > 1.0f) adjustDistance = 1.0f;
                            if (adjustDistance > 1.0f || adjustDistance < 1.0f)
                            {
                                float distance = Mathf.Abs(Vector3.Distance(bt, expression));
                                if (distance > 0f || distance < 0f)
                                {
                                    float a = (expression.x - bt.x) / distance;
                                    float b = (expression.y - bt.y) / distance;
                                    float c = (expression.z - bt.z) / distance;
                                    Vector3 vTemp = new Vector3(a, b, c);
                                    float adjustedDistance = distance * adjustDistance;
                                    Vector3 afterVector = bt + vTemp * adjustedDistance;
                                    expressionTargets.Add(afterVector);
                                }
                                else
                                {
                                    expressionTargets.Add(expression);
                                }
                            }
                            else
                            {
                                expressionTargets.Add(expression);
                            }
                        }

                        expressionCurrentVect.Add(bn);
                    }else{
                       expressionCurrentVect.Add(Vector3.zero); 
                       expressionTargets.Add(Vector3.zero); 
                    }
                }
            }
            catch (NullReferenceException e)
            {
                TError.Log(gameObject, string.Format("キャラクターエラー : \r\nErrorMsg:\r\n{0}", e.Message), e);
            }
            catch (System.ArgumentNullException e)
            {
                TError.Log(gameObject, string.Format("キャラクターエラー : \r\nErrorMsg:\r\n{0}", e.Message), e);
            }
            catch (InvalidCastException e)
            {
                TError.Log(gameObject, string.Format("キャラクターエラー : \r\nErrorMsg:\r\n{0}", e.Message), e);
            }
            catch (ArgumentException e)
            {
                TError.Log(gameObject, string.Format("キャラクターエラー : \r\nErrorMsg:\r\n{0}", e.Message), e);
            }

        }

        // Same blink timer as the blend-shape path; here composeblink applies mandata.blink
        // through the blink bone positions.
        if (manmove.blink.trigger)
        {
            manmove.blink.trigger = false;
            if (manmove.blink.sw == true)
            {
                manmove.blink.status = true;
                manmove.blink.timer1 = Time.fixedTime;

                manmove.blink.triggerclose = false;
                manmove.blink.statusclose = false;
                manmove.blink.random = TMath.Rand();
                mandata.blink = 0;
            }
            else
            {
                manmove.blink.status = false;

                manmove.blink.triggerclose = false;
                manmove.blink.statusclose = false;
                mandata.blink = 0;
            }
        }
        if (manmove.blink.status)
        {
            float t, fe;
            if (!manmove.blink.statusclose)
            {
                t = Time.fixedTime - manmove.blink.timer1;
                fe = ((t - manmove.blink.frequency) / manmove.blink.frequency + 1.0f) * 0.5f;
                if (manmove.blink.random < fe)
                {
                    manmove.blink.triggerclose = true;
                }
            }
            if (manmove.blink.triggerclose)
            {
                manmove.blink.triggerclose = false;
                manmove.blink.statusclose = true;
                manmove.blink.timer2 = Time.fixedTime;
                mandata.blink = 1;
            }
            if (manmove.blink.statusclose)
            {
                t = Time.fixedTime - manmove.blink.timer2;
                if (t > manmove.blink.timeclosing)
                {
                    manmove.blink.statusclose = false;
                    manmove.blink.random = TMath.Rand();
                    manmove.blink.timer1 = Time.fixedTime;
                    mandata.blink = 0;
                }
            }
        }
    }

    //骨モーフィングでの表情付
    void faceMophing()
    {
        // Moves each unfinished face bone a fixed fraction expressionSpeedAdj toward its target
        // per frame; 0.1 closes 10% of the gap each frame. A bone is finished when its distance
        // before the move is under 0.001. Errors on a bone are logged and mark it finished. The
        // expression ends when 14 bones are finished or the 100-second timer runs out.
        if(model.blend_shape == true){
            return;
        }

        if (manmove.expression.isStarted)
        {
            expressionTimer -= Time.deltaTime;
        }
        if (manmove.expression.isStarted)
        {
            int endIndex = 0;
            for (int i = (int)E_NODE.LeftLipCorner; i <= (int)E_NODE.RightIOuterBrow; i++)
            {
                if (unitynode[i] != null)
                {
                    try
                    {
                        if(i > ((int)E_NODE.LeftLipCorner -1) && !expressionEnd[i])
                        {
                        Vector3 currentBoneVect = new Vector3(unitynode[i].transform.localPosition.x, unitynode[i].transform.localPosition.y, unitynode[i].transform.localPosition.z);
                        endIndex = i - (int)E_NODE.LeftLipCorner;
                        Vector3 targetVect = (Vector3)expressionTargets[endIndex];
                        float distance = Mathf.Abs(Vector3.Distance(targetVect, currentBoneVect));
                        if (distance > 0.0f || distance < 0.0f)
                        {
                            unitynode[i].transform.localPosition = Vector3.Lerp(currentBoneVect, targetVect, expressionSpeedAdj);
                            if (Mathf.Abs(Vector3.Distance(currentBoneVect, targetVect)) < 0.001f)
                            {
                                expressionEnd[i] = true;
                            }
                        }
                        else
                        {
                            expressionEnd[i] = true;
                        }
                    }
                    } catch (NullReferenceException e) 
                    {
                        TError.Log(gameObject, string.Format("フェイスモーフィングエラー : \r\nErrorMsg:\r\n{0}", e.Message), e);
                        expressionEnd[i] = true;
                    } catch (System.ArgumentNullException e)
                    {
                        TError.Log(gameObject, string.Format("フェイスモーフィングエラー : \r\nErrorMsg:\r\n{0}", e.Message), e);
                        expressionEnd[i] = true;
                    } catch (InvalidCastException e)
                    {
                        TError.Log(gameObject, string.Format("フェイスモーフィングエラー : \r\nErrorMsg:\r\n{0}", e.Message), e);
                        expressionEnd[i] = true;
                    } catch (ArgumentException e)
                    {
                        TError.Log(gameObject, string.Format("フェイスモーフィングエラー : \r\nErrorMsg:\r\n{0}", e.Message), e);
                        expressionEnd[i] = true;
                    }
                }
            }

            if (manmove.expression.isStarted)
            {
                // Counts finished flags across all 50 slots of expressionEnd.
                endMophingcount = 0;
                foreach (bool ee in expressionEnd)
                {
                    if (ee == true)
                    {
                        endMophingcount++;
                    }
                }
                // The finish count compared against; it equals the number of face bones initialize
                // maps.
                System.Int32 boneTargetLength = 14;
                if (endMophingcount == boneTargetLength || expressionTimer <= 0.0f)
                {
                    manmove.expression.isStarted = false;
                    endMophingcount = 0;
                    manmove.expression.status = false;
                    expressionEnd = new bool[50];
                }
            }
        }
    }

    /// <summary>
    /// Moves the eye bones listed in blinkNode to their open or closed positions, chosen by
    /// mandata.blink. The Lerp factor is Time.time, which Vector3.Lerp clamps to 1, so after the
    /// first second each bone is set straight onto its stored position. Any exception, such as a
    /// missing entry or an unmapped bone, is caught and ignored.
    /// </summary>
    void composeblink()
    {
        try
        {
            if (blinkNode[0].bonename != null && blinkNode[1].bonename != null)
            {
                int blinkNodeIndex = 0;
                if (mandata.blink == 1) { blinkNodeIndex = 1; } else { blinkNodeIndex = 0; }
                foreach (DictionaryEntry bb in blinkNode[blinkNodeIndex].bonename)
                {
                    Vector3 bn = new Vector3(unitynode[(int)bb.Key].transform.localPosition.x, unitynode[(int)bb.Key].transform.localPosition.y, unitynode[(int)bb.Key].transform.localPosition.z);
                    Node bt = (Node)bb.Value;
                    Vector3 blinkVect = new Vector3(bt.mx, bt.my, bt.mz);
                    float distance = Mathf.Abs(Vector3.Distance(blinkVect, bn));
                    if (distance != 0.0f)
                    {
                        unitynode[(int)bb.Key].transform.localPosition = Vector3.Lerp(bn, blinkVect, Time.time);
                    }
                }
            }
        }
        catch (System.Exception)
        {

        }
    }

	/// <summary>
	/// All values are zero and the slopes are 2 × TMath.Rand() − 1, so the curve passes through
	/// zero at every integer point and only the slopes shape it.
	/// </summary>
	void InitNoise()
	{
		for (int i=0;i<noise_length;i++){
			noise_pp[i] = 0;
			noise_vv[i] = 2.0f*TMath.Rand() - 1.0f;
		}
	}

	/// <summary>
	/// Wraps t into the table and interpolates between neighbouring points. t 3.25 uses points 3
	/// and 4 at 0.25. t −1.5 is shifted to 254.5 and uses points 254 and 255. t 255.5 uses 255 and
	/// wraps to 0.
	/// </summary>
	float GetNoise(float t)
	{
		int v0, v1;
		float v, n;
		
		v = t;
		while (v < 0){
			v = v + noise_length;
		}
		v0 = (int) v;
		v = v - v0;
		v0 = v0%noise_length;
		v1 = v0 + 1;
		if (v1 >= noise_length) v1 = 0;
		n = Hermite(v, noise_pp[v0], noise_vv[v0], noise_pp[v1], noise_vv[v1]);

		return n;
	}
	
	/// <summary>
	/// Cubic Hermite interpolation between values p0 and p1 with slopes v0 and v1, for t from 0 to
	/// 1. At t 0 it returns p0 and at t 1 it returns p1. With the zero values used here, t 0.5
	/// gives 0.125 × (v0 − v1).
	/// </summary>
	float Hermite(float t, float p0, float v0, float p1, float v1)
	{
		float t2, t3, h;
		
		t2 = t*t;
		t3 = t2*t;
		h =  p0*(2*t3 - 3*t2 + 1.0f) 
		   + v0*(t3 - 2*t2 + t) 
		   + p1*(-2*t3 + 3*t2) 
		   + v1*(t3 - t2);
  
  		return (h);
	}
}
