/*
 * Declares the enums and plain structs that the rest of the program shares: command and state
 * codes, joint and node numbering, parser parameter kinds, and data records for camera, light,
 * characters, props and models. Every struct here is a value type with public fields and no
 * methods. Assigning one, or reading one out of an array, copies all of its fields, including
 * nested structs such as the many inside ManMove, CamMove and PropMove. Reference fields (strings,
 * arrays, Hashtables, GameObjects) are copied as references, so the copies share those objects.
 * Many command structs carry a trigger, status and wait bool set beside their numeric parameters.
 * A default struct holds zeros, false and nulls, which maps each enum field to its 0 member.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// NOTHING is pinned to 0, so it is the value of a default DRAWING_TYPE; OPENBASE, SETTEXT and
/// SETIMAGE follow as 1, 2 and 3.
/// </summary>
public enum DRAWING_TYPE{
	NOTHING=0,
		OPENBASE,
		SETTEXT,
		SETIMAGE
}

public enum E_CAMERA_STYLE{
	ECS_NORMAL=0,
	ECS_REVOLVE
}
/// <summary>
/// ECT_SERVO is 0, so SMove.type and SCloseup.type read as ECT_SERVO until something assigns them.
/// </summary>
public enum E_CAMERA_TYPE{
	ECT_SERVO=0,
	ECT_UNIFORM,
	ECT_HUMANLIKE
}
public enum E_CAMERA_TRANSITION{
	ECT_IMMEDIATE=0,
	ECT_CONTINUOUS
}
/// <summary>
/// E_CAMERA_TYPE, E_CAMERA_TRANSITION and this enum all use an ECT_ prefix, but members are scoped
/// to their own enum, so the names do not clash.
/// </summary>
public enum E_CAMERA_TARGET{
	ECT_CHARACTER=0,
	ECT_PROP
}
/// <summary>
/// last is not an expression but closes the list: with ECET_NEUTRAL at 0 and twelve members after
/// it, last equals 13, the count of the real expressions, so it can bound a loop or size an array.
/// Inserting an expression before it raises that number.
/// </summary>
public enum E_CHARACTER_EXPRESSION_TYPE{
	ECET_NEUTRAL=0,
	ECET_HAPPY,
	ECET_FEAR,
	ECET_ANGRY,
	ECET_SAD,
	ECET_SURPRISE,
	ECET_DISGUST,
	ECET_HATENA,
	ECET_KOMATTA,
	ECET_MAITTA,
	ECET_LAUGH,
	ECET_COOL,
	ECET_KIAI,
	last
}
/// <summary>
/// ECMT_SERVO is 0 and so is the default SMoveC.type.
/// </summary>
public enum E_CHARACTER_MOVE_TYPE{
	ECMT_SERVO=0,
	ECMT_UNIFORM,
	ECMT_GRAVITY,
	ECMT_THROW
}
public enum E_CHARACTER_LOOK_TYPE{
	ECLT_NORMAL=0,
	ECLT_FACEONLY,
	ECLT_EYEONLY,
	ECLT_WITHEYE
}
/// <summary>
/// Repeats the four look-type names with the same values 0 to 3 under an ECGT_ prefix; the two
/// enums are distinct types, so converting between them needs a cast.
/// </summary>
public enum E_CHARACTER_GAZE_TYPE{
	ECGT_NORMAL=0,
		ECGT_FACEONLY,
		ECGT_EYEONLY,
		ECGT_WITHEYE
}

/// <summary>
/// Both animation enums start idle at 0 without explicit values, so idle has the same number in
/// each; this one runs to openmouth = 5.
/// </summary>
public enum E_COMMAND_ANIMATIONS{
	idle,
	headsync,
	look,
	gaze,
	shake,
	openmouth
}
public enum E_DEFAULT_ANIMATIONS{
	idle,
	walk
}
/// <summary>
/// Point is 0, so a default LightData.lightType is Point.
/// </summary>
public enum LIGHT_TYPE{
	Point=0,
		Flat,
		Spot,
		Ambient
}
/// <summary>
/// DUMMY at 0 is what a default SMachine.command holds; WALK through REACH count 1 to 9.
/// </summary>
public enum E_SMACHINE_COMMAND{
	DUMMY=0,
		WALK,
		WALKONESTEP,
		STEP,
		STOP,
		SIT,
		STAND,
		JUMP,
		MOCAP,
		REACH
}
/// <summary>
/// IDLING at 0 is the default SMachine.state; the rest count up in order to STOPWALKINGREACH = 15,
/// so inserting a state shifts every later number.
/// </summary>
public enum E_SMACHINE_STATE{
	IDLING=0,
		WALKING,
		STARTWALKING,
		STOPPING,
		STOPWALKING,
		STEPPING,
		STOPSTTEPING,
		STARTSITTING,
		SITTING,
		STARTSTANDING,
		STARTJUMPING,
		JUMPING,
		FINISHJUMPING,
		PLAYBACKMOCAP,
		STOPWALKINGABOUTTOREACH,
		STOPWALKINGREACH
}
public enum E_SMACHINE_LEGMOVE{
	LEFT=0,
		RIGHT
}


/// <summary>
/// EPPT_NOTHING is set to -1 so that EPPT_STRING lands on 0 and the list counts up to
/// EPPT_STRING_SYSTEM = 11. A zero-filled struct, such as a default Parameter, CamMove or SMovepos,
/// therefore reads as EPPT_STRING, not EPPT_NOTHING, unless the field is set.
/// </summary>
public enum E_PARSER_PARAMETER_TYPE{
	EPPT_NOTHING=-1,
	EPPT_STRING=0,
	EPPT_STRING_TRANSPARENT,
	EPPT_NUMBER,
	EPPT_NUMBER_PERCENT,
	EPPT_NUMBER_SECOND,
	EPPT_NUMBER_DECIBEL,
	EPPT_NUMBER_PIX,
	EPPT_NUMBER_HEX,
	EPPT_NUMBER_HEX_INFER,
	EPPT_NUMBER_FRAME,
	EPPT_NUMBER_SYSTEM,
	EPPT_STRING_SYSTEM
}
/// <summary>
/// EPPI_SPECIFIED is 0, so every field of this type in a default struct, for example the seven
/// flags in CamMove or flagx to flagz in SMovepos, reads as specified until EPPI_DEFAULT,
/// EPPI_OMITTED or EPPI_SYSTEM is written.
/// </summary>
public enum E_PARSER_PARAMETER_IS{
	EPPI_SPECIFIED=0,
	EPPI_DEFAULT,
	EPPI_OMITTED,
	EPPI_SYSTEM
}
/// <summary>
/// Root is 0 and RestOfAll closes the list at 20, one past RightEye; values follow declaration
/// order, so reordering members changes every value after the change.
/// </summary>
public enum E_JOINT{
	Root=0,
	LeftThigh,
	LeftShin,
	LeftFoot,
	RightThigh,
	RightShin,
	RightFoot,
	Hip,
	Chest,
	LeftUpperArm,
	LeftLowerArm,
	LeftHand,
	RightUpperArm,
	RightLowerArm,
	RightHand,
	Neck,
	Head,
	Jaw,
	LeftEye,
	RightEye,
	RestOfAll
}

/// <summary>
/// Values follow declaration order: root 0, rtoe 18, beginHeadBone 19, reye 24, beginExpressionBone
/// 25, RightIOuterBrow 39 and last 40. The two begin markers sit between groups, so a node's group
/// can be found by comparing against them; for example neck (20) is above beginHeadBone and below
/// beginExpressionBone. The markers and last take numbers too, so an array sized by last also has
/// slots at 19 and 25.
/// </summary>
public enum E_NODE{
	root=0,
		hip,
		chest,
		lcollar,
		lshoulder,
		lelbow,
		lwrist,
		rcollar,
		rshoulder,
		relbow,
		rwrist,
		lhip,
		lknee,
		lankle,
		ltoe,
		rhip,
		rknee,
		rankle,
		rtoe,
		beginHeadBone,		// below bones are used in SCharacter::nBone.
		neck,
		head,
		jaw,
		leye,
		reye,
		beginExpressionBone,	// below are expression moved
		LeftLipCorner,
		LeftLipLower,
		LeftLipUpper,
		RightLipCorner,
		RightLipLower,
		RightLipUpper,
		RightEyelidLower,
		RightEyelidUpper,
		LeftEyelidLower,
		LeftEyelidUpper,
		LeftInnerBrow,
		LeftIOuterBrow,
		RightInnerBrow,
		RightIOuterBrow,
		last
}
/// <summary>
/// These EPPT_ names belong to this enum only: EPPT_POSITION is 0 here but is a different type from
/// E_PARSER_PARAMETER_TYPE.EPPT_STRING, so the two cannot be mixed without a cast.
/// </summary>
public enum E_MOVETYPE{
	EPPT_POSITION,
		EPPT_ROTATION,
		EPPT_SCALE
}
/// <summary>
/// CHARACTER is 0 and so is the default SLook.targettype.
/// </summary>
public enum E_LOOK_TARGETTYPE{
	CHARACTER=0,
		PROP,
		CAMERA,
		LOOKFORWARD
}
public enum E_MODELTYPE{
	character,
		staticObj
}
public enum IMAGE_FILE_TYPE{
	psd=0,
		tiff,
		jpg,
		tga,
		png,
		gif,
		bmp,
		iff,
		pict
}
public enum MOVIE_FILE_TYPE{
	mov=0,
		mpg,
		mpeg,
		mp4,
		avi,
		asf
}
/// <summary>
/// open 0 and close 1 match the int meanings given on ManData.blink.
/// </summary>
public enum E_BLINK{
	open=0,
		close
}


/// <summary>
/// A default CamData places the camera at the origin with zero rotation and a zero vangle.
/// </summary>
public struct CamData {
	public float x;		// position of camera
	public float y;		// position of camera
	public float z;		// position of camera
	public float rx;		// rotation of camera
	public float ry;		// rotation of camera
	public float rz;		// rotation of camera
	public float vangle;	// angle of veiw
};
/// <summary>
/// Groups one sub-struct per camera command beside a shared flag set named after CamData's seven
/// fields, a time and a speedType. By default all seven flags are EPPI_SPECIFIED, time is 0 and
/// speedType is EPPT_STRING.
/// </summary>
public struct CamMove {
	public SPosition position;
	public SMove move;
	public STwoshot twoshot;
	public SCloseup closeup;
	public SCatch scatch;
	public SRevolve revolve;

	public E_PARSER_PARAMETER_IS flagx,flagy,flagz,flagrx,flagry,flagrz,flagvangle;
	public float time;
	public E_PARSER_PARAMETER_TYPE speedType;
};
/// <summary>
/// A default Color is (0,0,0,0), transparent black, so a light built from a zeroed LightData has no
/// color until one is set.
/// </summary>
public struct LightData {
	public Vector3 position;
	public Vector3 rotation;
	public Color color;
	public LIGHT_TYPE lightType;
};

/// <summary>
/// Holds one state struct per character command, so assigning a ManMove copies the whole command
/// state of a character at once. Most members carry their own trigger and status flags, but STalk
/// has none and SAutogesture has only status.
/// </summary>
public struct ManMove {
	public STalk   talk;
	public SGesture gesture;
	public SGaze   gaze;        // gaze
	public SShake   shake;
	public SSwing swing;       // waist
	public STumble tumble;
	public SOpenmouth openmouth; // openmouth
	public STurn turn;        // turn
	public SBow bow;            // bow
	public SMachine smachine;	// character control state machine
	public SWalk walk;		//
	public SStop stop;		// stop walking
	public SSit sit;		//
	public SStand stand;		//
	public SJump jump;		// jumping
	public SStep step;		// circumnexal motion
	public SExpression expression;	// expression
	public SWatch watch;		// gaze
	public SAction action;		// action
	public STalkfile talkfile;	// read a file and speaks
	public SLook look;		// look
	public SBlink blink;		// close eyes
	public SMoveC move;		//
	public SPose pose;		// pose
	public SSequencepose sequencepose;		// sequence-pose
	public SMocap mocap;		// motion data
	public SAutogesture autogesture;		// 仮定法がきたときのオートジェスチャー起動用

};
/// <summary>
/// node is null in a default ManData and has to be allocated before indexing.
/// </summary>
public struct ManData {
	public Node[] node;
	public string name;
	public int blink;	// 0 Open 1 Close(目を閉じる時は200msecで閉じる)
};

/// <summary>
/// The Hashtables and ArrayLists are untyped, so reads return object and need a cast. In a default
/// ModelDB these, both arrays and prefab are null, and the four bools are false.
/// </summary>
public struct ModelDB {
	public string name;
	public GameObject prefab;
	public Hashtable bonename;
	public SExpressionData[] expressionNode;
	public SBlinkData[] blinkNode;
	public bool t_pose;
	public bool lipsync_jaw_move;
	public bool dont_use_bobmary_engine;
	public bool blend_shape;
	public Hashtable commandAnimations;
	public Hashtable bobmaryparam;
	public ArrayList blendShapesIndex;
	public ArrayList blendShapesName;
	public int IndexOfClosedEyesBlendShape;
};
public struct MovieData{
	public bool trigger;
	public bool status;
	public bool wait;
};
/// <summary>
/// A zeroed PAttach has scale 0 and sw false; target and joint are strings and start null.
/// </summary>
public struct PAttach{
	public bool  trigger;
	public bool  status;
	public string target;
	public E_CAMERA_TARGET targettype;
	public string joint;
	public bool sw;
	public float x,y,z;
	public float  rx,ry,rz;
	public float  scale;
}
/// <summary>
/// PMove carries both the three sub-structs and its own flat position, rotation, scale and speed
/// fields; the two sets are separate storage.
/// </summary>
public struct PMove{
	public SMovepos movepos;
	public SMoverot moverot;
	public SMovescale movescale;
	
	public bool  trigger;
	public bool  status;
	public float  rx,ry,rz;
	public float  t,r;
	public float x,y,z;
	public float  sx,sy,sz;
	public float  tspeed,rspeed,sspeed;
	public bool wait;
}
/// <summary>
/// A zeroed Node has scale 0 on every axis and q = (0,0,0,0), which is not the identity rotation
/// (0,0,0,1). Code that creates Nodes has to set q and the scale itself if it depends on them.
/// </summary>
public struct Node {
	public float rx;		// rotation
	public float ry;
	public float rz;
	
	public float mx;		// move
	public float my;
	public float mz;
	
	public float sx;		// scale
	public float sy;
	public float sz;
	
	public Quaternion q;	// quaternion
};
/// <summary>
/// Holds both a string slot and a float slot. A default Parameter has type EPPT_STRING and pis
/// EPPI_SPECIFIED, because both enums are 0 there.
/// </summary>
public struct Parameter {
	public string name;
	public string cval;
	public float fval;
	public E_PARSER_PARAMETER_TYPE type;
	public E_PARSER_PARAMETER_IS pis;
};

public struct PropAction{
	public bool  trigger;
	public bool  status;
	public float speed;
	public string action;
	public bool wait;
}
public struct PropDB {
	public string name;
	public GameObject prefab;
};
/// <summary>
/// A default PropData has a zero scale vector, isVisible false and a null filename.
/// </summary>
public struct PropData {
	public Vector3 position;
	public Vector3 rotation;
	public Vector3 scale;
	public string filename;
	public bool isVisible;
};
public struct PropEvent {
	public string objname;
	public string url;
};
/// <summary>
/// SMovepos, SMoverot and SMovescale appear both directly here and inside move; they are
/// independent copies, so writing one does not change the other.
/// </summary>
public struct PropMove {
	public PropAction action;
	public PAttach attach;
	public PMove move;
	public SMovepos movepos;
	public SMoverot moverot;
	public SMovescale movescale;

};
/// <summary>
/// Carries two flag pairs: trigger/status and triggerkuru/statuskuru, plus
/// ActIsWaitingForSkpScptOff as a third bool.
/// </summary>
public struct SAction{
	public bool  trigger;
	public bool  status;
	public bool ActIsWaitingForSkpScptOff;
	public float speed;
	public string action;
	public string warpmode;
	public string action4bobmary;
	public float length;
	public float degree;
	public float layer;
	public bool wait;
	public bool triggerkuru,statuskuru;
	public float rothead;
};
public struct SAutogesture{
	public bool status;
	public string type;
};

/// <summary>
/// Besides trigger and status there is a second pair, triggerclose and statusclose, and two float
/// timers that all start at 0.
/// </summary>
public struct SBlink{
	public bool  trigger;
	public bool  status;
	public bool  sw;
	public float  frequency;
	public float  timeclosing;
	public float  random;
	public float  timer1;
	public float  timer2;	
	public bool triggerclose;
	public bool statusclose;
}; 
public struct SBlinkData{
	public Hashtable bonename;
};
/// <summary>
/// chest and head are whole Node values, so a copied SBow keeps its own joint data.
/// </summary>
public struct SBow{
	public bool  trigger;
	public bool  status;
	public float  speed;
	public float  level;
	public float  ff;
	public float  kk;
	public Node   chest;
	public Node   head;
	public string type;
	public bool wait;
}; // for curtecy

/// <summary>
/// target is typed object, so any reference fits and a reader has to cast it back; targettype
/// defaults to ECT_CHARACTER.
/// </summary>
public struct SCatch{
	public bool  trigger;
	public bool status;
	public float  rx;
	public float  ry;
	public float  rz;
	public float  t;
	public float  r;
	public float  x;
	public float  y;
	public float  z;
	public float  vangle;
	public float speed;
	public E_PARSER_PARAMETER_TYPE speedType;

	public object target;	
	public E_CAMERA_TARGET targettype;

	public bool  dolly;
	public bool  track;

	public float adjx;
	public float adjy;
	public float adjz;
	public float adjrx;
	public float adjry;
	public float adjrz;
	public float adjvangle;

	public bool wait;
}; 
/// <summary>
/// Shares SCatch's core fields and adds a camera type, a transition, pan/tilt/zoom adjustments and
/// pre-rotation and target coordinates. type defaults to ECT_SERVO and transition to ECT_IMMEDIATE.
/// </summary>
public struct SCloseup{
	public bool  trigger;
	public bool status;
	public float  rx;
	public float  ry;
	public float  rz;
	public float  t;
	public float  r;
	public float  x;
	public float  y;
	public float  z;
	public float  vangle;
	public float speed;
	public E_PARSER_PARAMETER_TYPE speedType;

	public object target;	
	public E_CAMERA_TARGET targettype;
	
	public bool  dolly;
	public E_CAMERA_TYPE type;
	public E_CAMERA_TRANSITION transition;
	public bool  track;
	
	public float adjx;
	public float adjy;
	public float adjz;
	public float adjrx;
	public float adjry;
	public float adjrz;
	public float adjvangle;
	public float adjpan;
	public float adjtilt;
	public float adjzoom;
	
	public float prerx;
	public float prery;
	public float prerz;
	public float rxoffset;
	public float tx;
	public float ty;
	public float tz;

	public bool wait;
};

/// <summary>
/// Both Quaternion arrays start null; pmocap and psmachine are Node values, with the zero
/// quaternion noted on Node.
/// </summary>
public struct SComp{
	public Quaternion[] qmocaps;
	public Quaternion[] qtvmls;
	public float r0,r1,r2;
	public Node pmocap;
	public Node psmachine;
	public float Timer0;
	public float Timer1;
	public float Timer2;
	public int overlap0;
	public int overlap1;
	public int overlap2;
	public int status0;
	public int status1;
	public int swalk;
	public int swatch;
	public int smocap;
	public int twalk;
	public int twatch;
	public int tmocap;
};

/// <summary>
/// Both an enum type and a string type2 are present; type defaults to ECET_NEUTRAL.
/// </summary>
public struct SExpression{
	public bool  trigger;
	public bool  isStarted;
	public bool  status;
	public float  speed;
	public float  degree;
	public E_CHARACTER_EXPRESSION_TYPE type;
	public string type2;	
	public bool wait;
	public int id;
};
/// <summary>
/// Although the field shares its name with SBlinkData's, bonename here is a Node array, not a
/// Hashtable.
/// </summary>
public struct SExpressionData{
	public Node[] bonename;
};
public struct SGaze{
	public bool trigger;
	public bool status;
	public float rx,ry,rz;
	public float speed;
	public string type;
	public bool wait;
	public string currentAnimationName;
};
/// <summary>
/// Holds separate speed and degree pairs for stress, arm, swing, twist and pitch, each alongside
/// its own timer field, plus Node copies of six upper-body joints.
/// </summary>
public struct SGesture{
	public bool trigger;
	public bool status;
	public bool sw;
	public float speed;
	public float degree;
	public string type;
	public int itype;
	public bool talking;
	public float t4,t5,t6,t7,t8,t9,t10,t11;
	public float dstress;
	public float degreestress;
	public float speedstress;
	public float degreearm1,degreearm2;
	public float speedarm;
	public float t1;
	public float speedswing;
	public float degreeswing;
	public float t2;
	public float speedtwist;
	public float degreetwist;
	public float t3;
	public float speedpitch;
	public float degreepitch;
	public Node   chest;	// character chest
	public Node   head;	// character head
	public Node   lshoulder;	//
	public Node   rshoulder;	//
	public Node   lelbow;	//
	public Node   relbow;	//
}; // for gesture
/// <summary>
/// Holds target x, z, d and y, the matching from values, height and spin, all floats starting at 0.
/// </summary>
public struct SJump{
	public bool  trigger;
	public bool  status;
	public float  speed;
	public float  x;
	public float  z;
	public float  d;
	public float  y;
	public float  fromx;
	public float  fromz;
	public float  fromd;
	public float  fromy;
	public float  height;
	public float  spin;
	public bool wait;
}; // for jumping

/// <summary>
/// target is typed object, as in SCatch; targettype decides nothing here by itself and defaults to
/// CHARACTER.
/// </summary>
public struct SLook {
	public bool trigger;
	public bool status;
	public object target;
	public E_LOOK_TARGETTYPE	targettype;
	public float  prefacey;
	public float  fixview;
	public int	turnhead;
	public float speed;
	public bool track;
	public bool firsttime;
	public string type;	
	public bool wait;
	public string currentAnimationName;
};
/// <summary>
/// A default SMachine is IDLING, DUMMY and LEFT, since all three enums are 0 there. The twelve
/// joints are Node values held inside the struct.
/// </summary>
public struct SMachine{		// use node array
	public float	speed;	// walking speed in 1/speed sec
	public float    stride; // stride
	public float    raise; // foot raise
	public float    xstep; // where to step
	public float    zstep; // where to step
	public float    xreach; // where to reach
	public float    zreach; // where to reach
	public float    updown; // up down of body
	public float    bodyswing; // body swing  radius
	public float    armswing; // arm swing  radius
	public float    hipswing; // hip swing  radius
	public float    headswing; // head swing  radius
	public float    waistlevel; // waist level
	public E_SMACHINE_STATE    state; // state of walking sequence
	public E_SMACHINE_COMMAND    command; // command of walking sequence
	public E_SMACHINE_LEGMOVE    legmove; // whether left foot is moved or right foot is moved
	public float	t;
	public float prehz;
	public float prehx;
	public float preglevel;
	public int flagpickupafter;
	public int numstep;

	public Node	lhip;	// character left  hip
	public Node	lknee;	// character left  knee
	public Node	lankle;	// character left  ankle
	public Node	rhip;	// character right hip
	public Node	rknee;	// character right knee
	public Node	rankle;	// character right ankle
	public Node	lshoulder;	// character left shoulder
	public Node	rshoulder;	// character right shoulder
	public Node	head;	// character head
	public Node	chest;	// character chest
	public Node	hip;	// character pelvis
	public Node root;	// character root
};


/// <summary>
/// type defaults to ECMT_SERVO; the six flags default to EPPI_SPECIFIED, and the velocity, bounce
/// and gravity fields start at 0.
/// </summary>
public struct SMoveC{
	public bool trigger;
	public bool status;

	public float   x;
	public float   y;
	public float   z;
	public float rx;
	public float  ry,rz;
	public float speed;
	public E_PARSER_PARAMETER_IS flagx;
	public E_PARSER_PARAMETER_IS flagy;
	public E_PARSER_PARAMETER_IS flagz;
	public E_PARSER_PARAMETER_IS flagrx;
	public E_PARSER_PARAMETER_IS flagry;
	public E_PARSER_PARAMETER_IS flagrz;

	public float vx,vy,vz;
	public float v0;
	public float ylevel;
	public float bounce;
	public float gravity;

	public E_CHARACTER_MOVE_TYPE type;
	public bool wait;
};

public struct SMove {
	public bool trigger;
	public bool status;
	public float   rx;
	public float   ry;
	public float   rz;
	public float   t;
	public float   r;
	public float   x;
	public float   y;
	public float   z;
	public float   vangle;
	public float speed;
	public E_PARSER_PARAMETER_TYPE speedType;
	
	public E_CAMERA_TYPE type;
	public E_CAMERA_TRANSITION transition;
	public bool wait;
};
/// <summary>
/// SMovepos, SMoverot and SMovescale share a layout: a target, a time, per-axis flags and a
/// speedType that defaults to EPPT_STRING.
/// </summary>
public struct SMovepos{
	public bool trigger;
	public bool status;
	public float   tx;
	public float   ty;
	public float   tz;
	public float   ttime;
	public E_PARSER_PARAMETER_IS flagx;
	public E_PARSER_PARAMETER_IS flagy;
	public E_PARSER_PARAMETER_IS flagz;
	public E_PARSER_PARAMETER_TYPE speedType;
	public bool wait;
};
public struct SMoverot{
	public bool trigger;
	public bool status;
	public float   rx;
	public float   ry;
	public float   rz;
	public float   rtime;
	public E_PARSER_PARAMETER_IS flagx;
	public E_PARSER_PARAMETER_IS flagy;
	public E_PARSER_PARAMETER_IS flagz;
	public E_PARSER_PARAMETER_TYPE speedType;
	public bool wait;
};
public struct SMovescale{
	public bool trigger;
	public bool status;
	public float   scale;
	public float   stime;
	public E_PARSER_PARAMETER_IS flags;
	public E_PARSER_PARAMETER_TYPE speedType;
	public bool wait;
};

/// <summary>
/// jointignored starts null, and mdat is a nested ManData whose own node array also starts null.
/// </summary>
public struct SMocap{
	public bool trigger;
	public bool status;
	public int trigger2;
	public int status2;
	public int id;
	public float preresettime;
	public float resettime;
	public string stopmode;
	public float  yscale;
	public float  xzscale;
	public float speed;
	public int repeat;
	public int from;
	public int to;
	public bool ydiff;
	public float timer;
	public ManData mdat;
	public float memylevel;
	public float diffx,diffz;
	public float t;
	public float waist;
	public float prehx,prehy,prehz;
	public float prehrx,prehry,prehrz;
	public float  rx0;
	public float  ry0;
	public float  rz0;
	public int swap;
	public bool skipscript;
	public bool[] jointignored;
	public bool wait;
}; // after mocap walking

/// <summary>
/// Like SMocap, it nests a ManData by value; trigger and status are bools while status2 and overlap
/// are ints.
/// </summary>
public struct SMocapplay{
	public bool trigger;
	public bool status;
	public int status2;
	public int overlap;
	public int id;
	public ManData mdat;
	public float totaltime;
	public float t;	// position
	public float waist;		// angle of waist
	public float prehx,prehy,prehz;
	public float diffx,diffz;
	public float Timer;
	public float memylevel;
	public int from;
	public int to;
	public bool ydiff;
};
public struct SOpenmouth{
	public bool  trigger;
	public bool  status;
	public float  speed;
	public float  degree;
	public float  jaw;
	public float  head;
	public float  mouthopen;
	public bool wait;
} ; // open mouth

public struct SPosition{
	public int movecommand; // 0: use trigger to move smoothly, 1: use position to move immediately
	public float   rx;
	public float   ry;
	public float   rz;
	public float   t;
	public float   r;
	public float   x;
	public float   y;
	public float   z;
	// used for case command is 1
	public float   vangle;
	/// <summary>
	/// These int values are the same as those of E_CAMERA_TRANSITION (ECT_IMMEDIATE 0,
	/// ECT_CONTINUOUS 1), but the field is not typed by that enum.
	/// </summary>
	public int	transition; // 0: immedieate 1:continuous
	public bool status;
};
/// <summary>
/// mandata is a nested ManData by value, with a node array that starts null.
/// </summary>
public struct SPose
{					// 右手を挙げろ ねこぱんち よいしょ変なポーズ
	public bool trigger;
	public bool status;
	public string posetype;
	public int poseid; // 0 bandamasl 
	public float speed;
	public string type;
	public bool wait;
	public ManData mandata;
};
public struct SRevolve {	// make a circle around (x,y,z)
	public bool trigger;
	public bool status;
	public float   x;
	public float   y;
	public float 	z;
	public float	ry;	// vertical axix
	public float	speed;
	public bool wait;
};
public struct SSequencepose{
	public bool trigger;
	public bool status;
	public int triggerpose;
	public int sequenceposeid; // 0 bandamasl 
	public float speed;
	public string type; // nomove, onestep, steps, stepslowfast, banzai
	public int num;
	public bool wait;
};

/// <summary>
/// head and chest are Node values held in the struct.
/// </summary>
public struct SShake{
	public bool  trigger;
	public bool  status;
	public bool sw;
	public float  degree;
	public float random;
	public bool wait;
	public Node head;
	public Node chest;
};

public struct SSit{
	public bool  trigger;
	public bool  status;
	public float  hiplevel;
	public float  hipposition;
	public float  speed;
	public bool wait;
}; // sit
public struct SStand{
	public bool  trigger;
	public bool  status;
	public float  speed;
	public bool wait;
}; // stand
public struct SStep{
	public bool  trigger;
	public bool  status;
	public float  x;
	public float  y;
	public float  z;
	public float  speed;

	// constant parameters
	public float  raise; // foot raise
	public string type;
	public float updown;
	public float bodyswing;
	public float armswing;
	public float hipswing;
	public float headswing;
	public float waistlevel;
	public bool wait;
};
public struct SStop{
	public bool  trigger;
	public bool  status;
	public bool wait;
};  // stop walking
/// <summary>
/// Besides chest and root it keeps preroot and diffroot as separate Node values; type and pretype
/// are strings.
/// </summary>
public struct SSwing {	// yaw and roll
	public bool trigger;
	public bool status;
	public bool flagfinish;
	public bool sw;
	public float  degree; // degree of waist swing
	public float  speed;
	public float  t1;
	public float  t2;
	public float  t3;
	public string type;
	public string pretype;
	public Node chest;
	public Node root;
	public Node preroot;
	public Node diffroot;
};

public struct PropMovepos{
	public bool  trigger;
	public bool  status;
	public float  tx;
	public float  ty;
	public float  tz;
	public float  ttime;
	public bool wait;
} ;
public struct PropOrbit{
	public bool  trigger;
	public bool  status;
	public float  rx;
	public float  ry;
	public float  rz;
	
	public float  x;
	public float  y;
	public float  z;
	public float  turn;
} ; // rotation of axix
public struct PropRotz{
	public bool  trigger;
	public bool  status;
	public float  angle;
} ; // rotation of axix
/// <summary>
/// Unlike most command structs it has no trigger or status fields. text and the string fields start
/// null and every numeric field starts at 0.
/// </summary>
public struct STalk{
	public string text;
	public bool wait;
	public float jaw;
	public float head;
	public float lipsync;
	public int pretrig;
	public int trig2;
	public float pretimetrighead;
	public float pretimetrighead2;
	public float speed;
	public float pitch;
	public float intonation;
	public float volume;
	public float param0;
	public float param1;
	public float param2;
	public string paramtype;
	public float voicequality;
	public float styleid;
	public float lpause;
	public float mpause;
	public float spause;
	public float npause;
	public string dicid;
};
