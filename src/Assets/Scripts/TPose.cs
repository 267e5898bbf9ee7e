/*
 * Stores named poses and pose sequences and drives a ManData figure toward a stored pose. A pose
 * is created with makePoseID and filled per joint by addData, setMandata or setFlagForDefaultpose;
 * storePose then resolves relative joints into the target posedata that every mover reads. Move
 * and MoveRootNode close a fixed fraction of the remaining gap on each call. The Uniform and
 * Gravity pairs first need an init call that stores coefficients and stamps timer1, and then
 * sample a linear or quadratic curve from the elapsed time. The ManData versions handle nodes 1 to
 * 40, the Node versions handle node 0, and sequences are lists of pose IDs with a speed and type
 * per step, read back by index.
 */
using UnityEngine;
using System.Collections;

public class TPose : MonoBehaviour {

	/// <summary>
	/// Pose records (poseDb) in creation order; a pose's ID is its index here, so IDs stay valid
	/// only until deleteAllPose or initialize.
	/// </summary>
	public ArrayList posedb;
	/// <summary>
	/// Sequence records (sequenceposeDb), indexed by the ID that makeSequenceposeID returns.
	/// </summary>
	public ArrayList sequenceposedb;

	/// <summary>
	/// Kept equal to posedb.Count; the lookups and the delete loop iterate up to this count.
	/// </summary>
	private int numPose;
	private int numSequencepose;
	/// <summary>
	/// Time.time stamped by the latest init call of either the Uniform or the Gravity kind, body or
	/// root. All timed movers share this one clock, so any init restarts elapsed time for all of
	/// them.
	/// </summary>
	private float timer1;

	enum E_PARSER_PARAMETER_IS 
	{ 
		EPPI_SPECIFIED = 0, 
		EPPI_DEFAULT, 
		EPPI_OMITTED 
	};
	
	/// <summary>
	/// Awake runs before any Start in Unity, so the lists exist before other scripts can call
	/// makePoseID or addData.
	/// </summary>
	void Awake()
	{
		//初期化
		initialize();
	}
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	
	/// <summary>
	/// Replaces both lists instead of clearing them and zeroes the counts, so every earlier pose
	/// and sequence ID becomes invalid.
	/// </summary>
	public void initialize()
	{
		posedb = new ArrayList();
		sequenceposedb = new ArrayList();
		numPose = 0;
		numSequencepose = 0;
			
	}
	
	public void deleteAllPose()
	{
		// Nulls each slot before Clear; afterwards the next makePoseID starts numbering again at
		// 0.
		for(int i = 0;i < numPose;i++){
			posedb[i] = null;
		}
		posedb.Clear();
		numPose = 0;
	}
	
	public void deleteAllSequencepose()
	{
		// Same reset for sequences; the next makeSequenceposeID returns 0.
		for(int i = 0;i < numSequencepose;i++){
			sequenceposedb[i] = null;
		}
		sequenceposedb.Clear();
		numSequencepose = 0;
	}
	
	
	/// <summary>
	/// Linear search that returns the first matching index, or -1 when no pose has the name.
	/// makePoseID does not reject duplicate names, so a later pose with the same name is never
	/// returned here.
	/// </summary>
	public int getPoseID(string tname)
	{
		for(int i = 0;i < numPose;i++){
			if(((poseDb)posedb[i]).posename == tname){
				return i;
			}
		}
		return -1;
	}
	
	/// <summary>
	/// Same first-match search over sequences, returning -1 when the name is absent.
	/// </summary>
	public int getSequenceposeID(string tname)
	{
		for(int i = 0;i < numSequencepose;i++){
			if(((sequenceposeDb)sequenceposedb[i]).sequenceposename == tname){
				return i;
			}
		}
		return -1;
	}
	
	
	/// <summary>
	/// Allocates a pose whose node, coefficient and per-axis flag arrays have 50 slots, though the
	/// other methods only walk slots 0 to 40. Those slots are cleared, so every joint starts
	/// undriven (flag 0) with all axes off and absolute. Returns the new index; for example, the
	/// third pose made after initialize gets ID 2.
	/// </summary>
	public int makePoseID(string tname)
	{
		poseDb pdb = new poseDb();
		pdb.posename = tname;
		pdb.posedatamem = new ManData();
		pdb.posedatamem.node = new Node[50];
		pdb.posedata = new ManData();
		pdb.posedata.node = new Node[50];
		pdb.movecoeff = new moveCoeff[50];
		pdb.flag = new int[50];
		pdb.frx = new int[50];
		pdb.fry = new int[50];
		pdb.frz = new int[50];
		pdb.fmx = new int[50];
		pdb.fmy = new int[50];
		pdb.fmz = new int[50];
		pdb.frelative = new bool[50];
		for(int i = 0;i <= 40;i++){
			pdb.flag[i] = 0;
			pdb.frx[i] = 0;pdb.fry[i] = 0;pdb.frz[i] = 0;
			pdb.fmx[i] = 0;pdb.fmy[i] = 0;pdb.fmz[i] = 0;
			pdb.frelative[i] = false;
		}
		
		// The ID equals the index Add used, because numPose tracks Count.
		posedb.Add(pdb);
		int id = numPose;
		numPose++;
		return id;
	}
	
	/// <summary>
	/// Sequence storage is fixed at 1000 steps; numberofdata is both the fill level and the next
	/// write index.
	/// </summary>
	public int makeSequenceposeID(string tname)
	{
		sequenceposeDb sdb = new sequenceposeDb();
		sdb.sequenceposename = tname;
		sdb.poseid = new int[1000];
		sdb.speed = new float[1000];
		sdb.type = new string[1000];
		sdb.numberofdata = 0;
		
		sequenceposedb.Add(sdb);
		int id = numSequencepose;
		numSequencepose++;
		return id;
	}
	
	/// <summary>
	/// Clearing the flag removes the joint from every mover and lets a later RestOfAll call in
	/// addData fill it.
	/// </summary>
	public void disablePoseMove(int id,int joint)
	{
		((poseDb)posedb[id]).flag[joint] = 0;
	}
	
	/// <summary>
	/// Copies position and rotation for nodes 0 to 40 into the pose's source values without
	/// touching any flags. storePose must run afterwards before the movers see the change.
	/// </summary>
	public void setMandata(int id,ManData mandata)
	{
		for(int i = 0;i <= 40;i++){
			((poseDb)posedb[id]).posedatamem.node[i].mx = mandata.node[i].mx;
			((poseDb)posedb[id]).posedatamem.node[i].my = mandata.node[i].my;
			((poseDb)posedb[id]).posedatamem.node[i].mz = mandata.node[i].mz;
			((poseDb)posedb[id]).posedatamem.node[i].rx = mandata.node[i].rx;
			((poseDb)posedb[id]).posedatamem.node[i].ry = mandata.node[i].ry;
			((poseDb)posedb[id]).posedatamem.node[i].rz = mandata.node[i].rz;
		}
	}
	
	/// <summary>
	/// Returns 1 when the joint is driven by this pose, 0 otherwise.
	/// </summary>
	public int getPoseMove(int id,int joint)
	{
		return ((poseDb)posedb[id]).flag[joint];
	}
	
	/// <summary>
	/// A step at or beyond numberofdata still reads the array default: 0 here, 0 for speed and null
	/// for type.
	/// </summary>
	public int getPoseidFromSequencepose(int id,int num)
	{
		return ((sequenceposeDb)sequenceposedb[id]).poseid[num];
	}
	
	public float getPosespeedFromSequencepose(int id,int num)
	{
		return ((sequenceposeDb)sequenceposedb[id]).speed[num];
	}
	
	public string getPosetypeFromSequencepose(int id,int num)
	{
		return ((sequenceposeDb)sequenceposedb[id]).type[num];
	}
	
	public int getNumberofdataFromSequencepose(int id)
	{
		return ((sequenceposeDb)sequenceposedb[id]).numberofdata;
	}
	
	/// <summary>
	/// Enables all six axes of nodes 1 to 40 as absolute targets and switches node 0 off
	/// completely, so the root movers leave node 0 alone for this pose.
	/// </summary>
	public void setFlagForDefaultpose(int id)
	{
		//ルートノードには適用しない///////////////////////////////////////////////////
		((poseDb)posedb[id]).flag[0] = 0;
		((poseDb)posedb[id]).frx[0] = 0;
		((poseDb)posedb[id]).fry[0] = 0;
		((poseDb)posedb[id]).frz[0] = 0;
		((poseDb)posedb[id]).fmx[0] = 0;
		((poseDb)posedb[id]).fmy[0] = 0;
		((poseDb)posedb[id]).fmz[0] = 0;
		((poseDb)posedb[id]).frelative[0] = false;
		/////////////////////////////////////////////////////////////////////////////
		for(int i = 1;i <= 40;i++){
			((poseDb)posedb[id]).flag[i] = 1;
			((poseDb)posedb[id]).frx[i] = 1;
			((poseDb)posedb[id]).fry[i] = 1;
			((poseDb)posedb[id]).frz[i] = 1;
			((poseDb)posedb[id]).fmx[i] = 1;
			((poseDb)posedb[id]).fmy[i] = 1;
			((poseDb)posedb[id]).fmz[i] = 1;
		((poseDb)posedb[id]).frelative[i] = false;
		}
	}
	
	
	
	// Joint: Root,LeftThigh,LeftShin,LeftFoot,RightThigh,RightShin,RightFoot,Chest,LeftUpperArm,LeftLowerArm,LeftHand,RightUpperArm,RightLowerArm,RightHand,Neck
	//        Head,Jaw,LeftEye,RightEye,RestOfAll
	public void addSequenceposeData(int id,int poseid,float speed,string type)
	{
		// Appends one step at index numberofdata. After 1000 steps the next call indexes past the
		// array and throws.
		int num;
		num = ((sequenceposeDb)sequenceposedb[id]).numberofdata;
		((sequenceposeDb)sequenceposedb[id]).poseid[num] = poseid;
		((sequenceposeDb)sequenceposedb[id]).speed[num] = speed;
		((sequenceposeDb)sequenceposedb[id]).type[num] = type;
		((sequenceposeDb)sequenceposedb[id]).numberofdata++;
	}
	
	/// <summary>
	/// Maps a joint name to its E_NODE index and sets that joint's six axes. Each flag picks the
	/// source for its axis: 1 copies from mandata, 2 switches the axis off and keeps its stored
	/// value, and any other value uses the explicit rx..mz argument. relative makes storePose add
	/// the figure's current value to this joint. A name that is neither listed nor RestOfAll
	/// returns with no change.
	/// </summary>
	public void addData(int id,string joint,float rx,float ry,float rz,float mx,float my,float mz,int flagrx,int flagry,int flagrz,int flagmx,int flagmy,int flagmz,ManData mandata,bool relative)
	{
		int jid;
		if(joint == "Root") jid = (int)E_NODE.root;
		else if(joint == "LeftThigh") jid = (int)E_NODE.lhip;
		else if(joint == "LeftShin") jid = (int)E_NODE.lknee;
		else if(joint == "LeftFoot") jid = (int)E_NODE.lankle;
		else if(joint == "RightThigh") jid = (int)E_NODE.rhip;
		else if(joint == "RightShin") jid = (int)E_NODE.rknee;
		else if(joint == "RightFoot") jid = (int)E_NODE.rankle;
		else if(joint == "Chest") jid = (int)E_NODE.chest;
		else if(joint == "LeftUpperArm") jid = (int)E_NODE.lshoulder;
		else if(joint == "LeftLowerArm") jid = (int)E_NODE.lelbow;
		else if(joint == "LeftHand") jid = (int)E_NODE.lwrist;
		else if(joint == "RightUpperArm") jid = (int)E_NODE.rshoulder;
		else if(joint == "RightLowerArm") jid = (int)E_NODE.relbow;
		else if(joint == "RightHand") jid = (int)E_NODE.rwrist;
		else if(joint == "Neck") jid = (int)E_NODE.neck;
		else if(joint == "Head") jid = (int)E_NODE.head;
		else if(joint == "Jaw") jid = (int)E_NODE.jaw;
		else if(joint == "LeftEye") jid = (int)E_NODE.leye;
		else if(joint == "RightEye") jid = (int)E_NODE.reye;
		else {
			// RestOfAll applies the same flag rules to every node from 0 to 40 that is still at
			// flag 0, so joints set by earlier addData calls keep their values. It leaves
			// frelative on those nodes as it was, which means it should be called last for a pose.
			if(joint == "RestOfAll"){ 
				for(int i = 0;i <= 40;i++){	
					// Flag 0 means no earlier call set this joint; it is set to 1 at the end, so a
					// second RestOfAll changes nothing.
					if(((poseDb)posedb[id]).flag[i] == 0){
						((poseDb)posedb[id]).frx[i] = ((poseDb)posedb[id]).fry[i] = ((poseDb)posedb[id]).frz[i] = ((poseDb)posedb[id]).fmx[i] = ((poseDb)posedb[id]).fmy[i] = ((poseDb)posedb[id]).fmz[i] = 1;
						if(flagrx == 1){
							((poseDb)posedb[id]).posedatamem.node[i].rx = mandata.node[i].rx;
						}else if(flagrx == 2){
							((poseDb)posedb[id]).frx[i] = 0;
						}else{
							((poseDb)posedb[id]).posedatamem.node[i].rx = rx;
						}
						if(flagry == 1){
							((poseDb)posedb[id]).posedatamem.node[i].ry = mandata.node[i].ry;
						}else if(flagry == 2){
							((poseDb)posedb[id]).fry[i] = 0;
						}else{
							((poseDb)posedb[id]).posedatamem.node[i].ry = ry;
						}
						if(flagrz == 1){
							((poseDb)posedb[id]).posedatamem.node[i].rz = mandata.node[i].rz;
						}else if(flagrz == 2){
							((poseDb)posedb[id]).frz[i] = 0;
						}else{
							((poseDb)posedb[id]).posedatamem.node[i].rz = rz;
						}
						if(flagmx == 1){
							((poseDb)posedb[id]).posedatamem.node[i].mx = mandata.node[i].mx;
						}else if(flagmx == 2){
							((poseDb)posedb[id]).fmx[i] = 0;
						}else{
							((poseDb)posedb[id]).posedatamem.node[i].mx = mx;
						}
						if(flagmy == 1){
							((poseDb)posedb[id]).posedatamem.node[i].my = mandata.node[i].my;
						}else if(flagmy == 2){
							((poseDb)posedb[id]).fmy[i] = 0;
						}else{
							((poseDb)posedb[id]).posedatamem.node[i].my = my;
						}
						if(flagmz == 1){
							((poseDb)posedb[id]).posedatamem.node[i].mz = mandata.node[i].mz;
						}else if(flagmz == 2){
							((poseDb)posedb[id]).fmz[i] = 0;
						}else{
							((poseDb)posedb[id]).posedatamem.node[i].mz = mz;
						}
						((poseDb)posedb[id]).flag[i] = 1;
					}
				}
			}
			// Both the RestOfAll path and an unknown name end here and skip the single-joint code
			// below.
			return;
		}
		((poseDb)posedb[id]).frx[jid] = ((poseDb)posedb[id]).fry[jid] = ((poseDb)posedb[id]).frz[jid] = ((poseDb)posedb[id]).fmx[jid] = ((poseDb)posedb[id]).fmy[jid] = ((poseDb)posedb[id]).fmz[jid] = 1;
		if(flagrx == 1){
			((poseDb)posedb[id]).posedatamem.node[jid].rx = mandata.node[jid].rx;
		}else if(flagrx == 2){
			((poseDb)posedb[id]).frx[jid] = 0;
		}else{
			((poseDb)posedb[id]).posedatamem.node[jid].rx = rx;
		}
		if(flagry == 1){
			((poseDb)posedb[id]).posedatamem.node[jid].ry = mandata.node[jid].ry;
		}else if(flagry == 2){
			((poseDb)posedb[id]).fry[jid] = 0;
		}else{
			((poseDb)posedb[id]).posedatamem.node[jid].ry = ry;
		}
		if(flagrz == 1){
			((poseDb)posedb[id]).posedatamem.node[jid].rz = mandata.node[jid].rz;
		}else if(flagrz == 2){
			((poseDb)posedb[id]).frz[jid] = 0;
		}else{
			((poseDb)posedb[id]).posedatamem.node[jid].rz = rz;
		}
		if(flagmx == 1){
			((poseDb)posedb[id]).posedatamem.node[jid].mx = mandata.node[jid].mx;
		}else if(flagmx == 2){
			((poseDb)posedb[id]).fmx[jid] = 0;
		}else{
			((poseDb)posedb[id]).posedatamem.node[jid].mx = mx;
		}
		if(flagmy == 1){
			((poseDb)posedb[id]).posedatamem.node[jid].my = mandata.node[jid].my;
		}else if(flagmy == 2){
			((poseDb)posedb[id]).fmy[jid] = 0;
		}else{
			((poseDb)posedb[id]).posedatamem.node[jid].my = my;
		}
		if(flagmz == 1){
			((poseDb)posedb[id]).posedatamem.node[jid].mz = mandata.node[jid].mz;
		}else if(flagmz == 2){
			((poseDb)posedb[id]).fmz[jid] = 0;
		}else{
			((poseDb)posedb[id]).posedatamem.node[jid].mz = mz;
		}
		((poseDb)posedb[id]).flag[jid] = 1;
		((poseDb)posedb[id]).frelative[jid] = relative;
	}
	
	/// <summary>
	/// Builds the target posedata from posedatamem for nodes 0 to 40. A relative joint gets its
	/// stored value plus dat's current value; for example, stored ry 30 with current ry 10 gives a
	/// target of 40. Other joints copy the stored value. Every mover reads posedata, so call this
	/// after the last addData and before any init or Move call.
	/// </summary>
	public void storePose(int id,ManData dat)
	{
		for(int i = 0;i <= 40;i++){
			if(((poseDb)posedb[id]).frelative[i] == true){
				((poseDb)posedb[id]).posedata.node[i].mx = ((poseDb)posedb[id]).posedatamem.node[i].mx + dat.node[i].mx;
				((poseDb)posedb[id]).posedata.node[i].my = ((poseDb)posedb[id]).posedatamem.node[i].my + dat.node[i].my;
				((poseDb)posedb[id]).posedata.node[i].mz = ((poseDb)posedb[id]).posedatamem.node[i].mz + dat.node[i].mz;
				((poseDb)posedb[id]).posedata.node[i].rx = ((poseDb)posedb[id]).posedatamem.node[i].rx + dat.node[i].rx;
				((poseDb)posedb[id]).posedata.node[i].ry = ((poseDb)posedb[id]).posedatamem.node[i].ry + dat.node[i].ry;
				((poseDb)posedb[id]).posedata.node[i].rz = ((poseDb)posedb[id]).posedatamem.node[i].rz + dat.node[i].rz;
			}else{
				((poseDb)posedb[id]).posedata.node[i].mx = ((poseDb)posedb[id]).posedatamem.node[i].mx;
				((poseDb)posedb[id]).posedata.node[i].my = ((poseDb)posedb[id]).posedatamem.node[i].my;
				((poseDb)posedb[id]).posedata.node[i].mz = ((poseDb)posedb[id]).posedatamem.node[i].mz;
				((poseDb)posedb[id]).posedata.node[i].rx = ((poseDb)posedb[id]).posedatamem.node[i].rx;
				((poseDb)posedb[id]).posedata.node[i].ry = ((poseDb)posedb[id]).posedatamem.node[i].ry;
				((poseDb)posedb[id]).posedata.node[i].rz = ((poseDb)posedb[id]).posedatamem.node[i].rz;
			}
		}
	}
	/// <summary>
	/// Moves node 0 toward its target by the fraction speed of the remaining gap per call; speed is
	/// not capped here. Returns false when the root is not driven, or when every gap measured
	/// before this step is under 0.5 for rotation and under 0.001 for position. True means keep
	/// calling.
	/// </summary>
	public bool MoveRootNode(int id,ref Node dat,float speed)
	{
		bool flag;
		float fsp = speed;
		flag = false;
		if(((poseDb)posedb[id]).flag[0] == 1){
			flag = true;
			float difx,dify,difz,difmx,difmy,difmz;
			
			// A disabled axis gets a zero gap, so it neither moves nor holds up completion.
			if(((poseDb)posedb[id]).frx[0] == 1) difx = dat.rx - ((poseDb)posedb[id]).posedata.node[0].rx;else difx = 0;
			dat.rx -= difx*fsp;
			if(((poseDb)posedb[id]).fry[0] == 1) dify = dat.ry - ((poseDb)posedb[id]).posedata.node[0].ry;else dify = 0;
			dat.ry -= dify*fsp;
			if(((poseDb)posedb[id]).frz[0] == 1) difz = dat.rz - ((poseDb)posedb[id]).posedata.node[0].rz;else difz = 0;
			dat.rz -= difz*fsp;
			if(((poseDb)posedb[id]).fmx[0] == 1) difmx = dat.mx - ((poseDb)posedb[id]).posedata.node[0].mx;else difmx = 0;
			dat.mx -= difmx*fsp;
			if(((poseDb)posedb[id]).fmy[0] == 1) difmy = dat.my - ((poseDb)posedb[id]).posedata.node[0].my;else difmy = 0;
			dat.my -= difmy*fsp;
			if(((poseDb)posedb[id]).fmz[0] == 1) difmz = dat.mz - ((poseDb)posedb[id]).posedata.node[0].mz;else difmz = 0;
			dat.mz -= difmz*fsp;
			if(Mathf.Abs(difx) < 0.5f && Mathf.Abs(dify) < 0.5f && Mathf.Abs(difz) < 0.5f && Mathf.Abs(difmx) < 0.001f && Mathf.Abs(difmy) < 0.001f && Mathf.Abs(difmz) < 0.001f){
				flag = false;
			}
		}
		return flag;
	}
	
	/// <summary>
	/// Applies the same per-call easing to nodes 1 to 40. For example, current 10, target 0 and
	/// speed 0.25 give 7.5 and then 5.625, shrinking by a quarter each call. Returns true while the
	/// pre-step gap of any driven joint exceeds 0.5 for rotation or 0.001 for position.
	/// </summary>
	public bool Move(int id,ref ManData dat,float speed)
	{
		int flag;
		float fsp = speed;
		// A fraction above 1 would carry the axis past its target, so it is capped; 1 reaches the
		// target in a single call.
		if(fsp > 1) fsp = 1;
		
		flag = 0;
		for(int i = 1;i <= 40;i++){
			if(((poseDb)posedb[id]).flag[i] == 1){
				float difx,dify,difz,difmx,difmy,difmz;
				
				if(((poseDb)posedb[id]).frx[i] == 1) difx = dat.node[i].rx - ((poseDb)posedb[id]).posedata.node[i].rx;else difx = 0;
				dat.node[i].rx -= difx*fsp;
				if(((poseDb)posedb[id]).fry[i] == 1) dify = dat.node[i].ry - ((poseDb)posedb[id]).posedata.node[i].ry;else dify = 0;
				dat.node[i].ry -= dify*fsp;
				if(((poseDb)posedb[id]).frz[i] == 1) difz = dat.node[i].rz - ((poseDb)posedb[id]).posedata.node[i].rz;else difz = 0;
				dat.node[i].rz -= difz*fsp;
				if(((poseDb)posedb[id]).fmx[i] == 1) difmx = dat.node[i].mx - ((poseDb)posedb[id]).posedata.node[i].mx;else difmx = 0;
				dat.node[i].mx -= difmx*fsp;
				if(((poseDb)posedb[id]).fmy[i] == 1) difmy = dat.node[i].my - ((poseDb)posedb[id]).posedata.node[i].my;else difmy = 0;
				dat.node[i].my -= difmy*fsp;
				if(((poseDb)posedb[id]).fmz[i] == 1) difmz = dat.node[i].mz - ((poseDb)posedb[id]).posedata.node[i].mz;else difmz = 0;
				dat.node[i].mz -= difmz*fsp;
				// One axis over its threshold marks the whole pose unfinished; rotation uses a
				// coarser limit than position.
				if(Mathf.Abs(difx) > 0.5f || Mathf.Abs(dify) > 0.5f || Mathf.Abs(difz) > 0.5f || Mathf.Abs(difmx) > 0.001f || Mathf.Abs(difmy) > 0.001f || Mathf.Abs(difmz) > 0.001f){
					flag |= 1;
				}
			}
		}
		if(flag == 1){
			return true;
		}else{
			return false;
		}
	}
	
	//------------------------------------------------------------
	// 時間に比例したモーション補間
	//------------------------------------------------------------
	
	public void initMoveUniform(int id,ManData dat,float time)
	{
		// Sets up a linear path for nodes 0 to 40: slope ua = (target - start)/time and intercept
		// ub = start, so ua*t + ub reaches posedata at t = time. For example, start 0, target 90
		// and time 2 give ua 45, and at t 1 the value is 45. A time of zero or less is replaced by
		// 0.0001 so the division stays finite.
		float spd = time;
		if(spd <= 0) spd = 0.0001f;
		
		float dif;
		for(int i = 0;i <= 40;i++){
			if(((poseDb)posedb[id]).flag[i] == 1){
				
				if(((poseDb)posedb[id]).frx[i] == 1){
					dif = ((poseDb)posedb[id]).posedata.node[i].rx - dat.node[i].rx;
					((poseDb)posedb[id]).movecoeff[i].rxua = dif/spd;
					((poseDb)posedb[id]).movecoeff[i].rxub = dat.node[i].rx;
				}
				
				if(((poseDb)posedb[id]).fry[i] == 1){
					dif = ((poseDb)posedb[id]).posedata.node[i].ry - dat.node[i].ry;
					((poseDb)posedb[id]).movecoeff[i].ryua = dif/spd;
					((poseDb)posedb[id]).movecoeff[i].ryub = dat.node[i].ry;
				}
				
				if(((poseDb)posedb[id]).frz[i] == 1){
					dif = ((poseDb)posedb[id]).posedata.node[i].rz - dat.node[i].rz;
					((poseDb)posedb[id]).movecoeff[i].rzua = dif/spd;
					((poseDb)posedb[id]).movecoeff[i].rzub = dat.node[i].rz;
				}
				
				
				if(((poseDb)posedb[id]).fmx[i] == 1){
					dif = ((poseDb)posedb[id]).posedata.node[i].mx - dat.node[i].mx;
					((poseDb)posedb[id]).movecoeff[i].mxua = dif/spd;
					((poseDb)posedb[id]).movecoeff[i].mxub = dat.node[i].mx;
				}
				
				if(((poseDb)posedb[id]).fmy[i] == 1){
					dif = ((poseDb)posedb[id]).posedata.node[i].my - dat.node[i].my;
					((poseDb)posedb[id]).movecoeff[i].myua = dif/spd;
					((poseDb)posedb[id]).movecoeff[i].myub = dat.node[i].my;
				}
				
				if(((poseDb)posedb[id]).fmz[i] == 1){
					dif = ((poseDb)posedb[id]).posedata.node[i].mz - dat.node[i].mz;
					((poseDb)posedb[id]).movecoeff[i].mzua = dif/spd;
					((poseDb)posedb[id]).movecoeff[i].mzub = dat.node[i].mz;
				}
				
			}
		}
		// Starts the clock that the timed movers measure t from.
		timer1 = Time.time;
	}
	
	/// <summary>
	/// Root version of the same setup. It reads node 0's start from a separate Node and overwrites
	/// node 0's uniform coefficients.
	/// </summary>
	public void initMoveUniformRootNode(int id,Node dat,float time)
	{
		float spd = time;
		if(spd <= 0) spd = 0.0001f;
		
		float dif;
		int i = 0;
		if(((poseDb)posedb[id]).flag[i] == 1){
			
			if(((poseDb)posedb[id]).frx[i] == 1){
				dif = ((poseDb)posedb[id]).posedata.node[i].rx - dat.rx;
				((poseDb)posedb[id]).movecoeff[i].rxua = dif/spd;
				((poseDb)posedb[id]).movecoeff[i].rxub = dat.rx;
			}
			
			if(((poseDb)posedb[id]).fry[i] == 1){
				dif = ((poseDb)posedb[id]).posedata.node[i].ry - dat.ry;
				((poseDb)posedb[id]).movecoeff[i].ryua = dif/spd;
				((poseDb)posedb[id]).movecoeff[i].ryub = dat.ry;
			}
			
			if(((poseDb)posedb[id]).frz[i] == 1){
				dif = ((poseDb)posedb[id]).posedata.node[i].rz - dat.rz;
				((poseDb)posedb[id]).movecoeff[i].rzua = dif/spd;
				((poseDb)posedb[id]).movecoeff[i].rzub = dat.rz;
			}
			
			
			if(((poseDb)posedb[id]).fmx[i] == 1){
				dif = ((poseDb)posedb[id]).posedata.node[i].mx - dat.mx;
				((poseDb)posedb[id]).movecoeff[i].mxua = dif/spd;
				((poseDb)posedb[id]).movecoeff[i].mxub = dat.mx;
			}
			
			if(((poseDb)posedb[id]).fmy[i] == 1){
				dif = ((poseDb)posedb[id]).posedata.node[i].my - dat.my;
				((poseDb)posedb[id]).movecoeff[i].myua = dif/spd;
				((poseDb)posedb[id]).movecoeff[i].myub = dat.my;
			}
			
			if(((poseDb)posedb[id]).fmz[i] == 1){
				dif = ((poseDb)posedb[id]).posedata.node[i].mz - dat.mz;
				((poseDb)posedb[id]).movecoeff[i].mzua = dif/spd;
				((poseDb)posedb[id]).movecoeff[i].mzub = dat.mz;
			}
			
		}
		timer1 = Time.time;
	}
	
	/// <summary>
	/// Samples the linear path at t, the seconds since the last init. For a time of 0.01 or less,
	/// the driven axes of nodes 1 to 40 jump straight to posedata. Pass the same time that was
	/// given to initMoveUniform, because the slopes were scaled by it.
	/// </summary>
	public bool MoveUniform(int id,ref ManData dat,float time)
	{
		bool flag;
		float now = 0;
		flag = true;
		now = Time.time - timer1;
		// Once elapsed time passes the duration, t is clamped to time so each axis lands exactly
		// on its target, and false reports that the move has finished.
		if((time-now) < 0){
			now = time;
			flag = false;
		}
		if(time > 0.01f){
			for(int i = 1;i <= 40;i++){
				if(((poseDb)posedb[id]).flag[i] == 1){
				
					if(((poseDb)posedb[id]).frx[i] == 1) dat.node[i].rx = ((poseDb)posedb[id]).movecoeff[i].rxua*now+((poseDb)posedb[id]).movecoeff[i].rxub;
					if(((poseDb)posedb[id]).fry[i] == 1) dat.node[i].ry = ((poseDb)posedb[id]).movecoeff[i].ryua*now+((poseDb)posedb[id]).movecoeff[i].ryub;
					if(((poseDb)posedb[id]).frz[i] == 1) dat.node[i].rz = ((poseDb)posedb[id]).movecoeff[i].rzua*now+((poseDb)posedb[id]).movecoeff[i].rzub;
				
					if(((poseDb)posedb[id]).fmx[i] == 1) dat.node[i].mx = ((poseDb)posedb[id]).movecoeff[i].mxua*now+((poseDb)posedb[id]).movecoeff[i].mxub;
					if(((poseDb)posedb[id]).fmy[i] == 1) dat.node[i].my = ((poseDb)posedb[id]).movecoeff[i].myua*now+((poseDb)posedb[id]).movecoeff[i].myub;
					if(((poseDb)posedb[id]).fmz[i] == 1) dat.node[i].mz = ((poseDb)posedb[id]).movecoeff[i].mzua*now+((poseDb)posedb[id]).movecoeff[i].mzub;
				}
			}
		}else{
			for(int i = 1;i <= 40;i++){
				if(((poseDb)posedb[id]).flag[i] == 1){
					
					if(((poseDb)posedb[id]).frx[i] == 1) dat.node[i].rx = ((poseDb)posedb[id]).posedata.node[i].rx;
					if(((poseDb)posedb[id]).fry[i] == 1) dat.node[i].ry = ((poseDb)posedb[id]).posedata.node[i].ry;
					if(((poseDb)posedb[id]).frz[i] == 1) dat.node[i].rz = ((poseDb)posedb[id]).posedata.node[i].rz;
					
					if(((poseDb)posedb[id]).fmx[i] == 1) dat.node[i].mx = ((poseDb)posedb[id]).posedata.node[i].mx;
					if(((poseDb)posedb[id]).fmy[i] == 1) dat.node[i].my = ((poseDb)posedb[id]).posedata.node[i].my;
					if(((poseDb)posedb[id]).fmz[i] == 1) dat.node[i].mz = ((poseDb)posedb[id]).posedata.node[i].mz;
				}
			}
		}
		return flag;
	}
	
	/// <summary>
	/// Root counterpart that writes node 0 into dat, with the same clamp, snap and return rules.
	/// </summary>
	public bool MoveUniformRootNode(int id,ref Node dat,float time)
	{
		bool flag;
		float now = 0;
		flag = true;
		now = Time.time - timer1;
		if((time-now) < 0){
			now = time;
			flag = false;
		}
		if(time > 0.01f){
			int i = 0;
				if(((poseDb)posedb[id]).flag[i] == 1){
				
					if(((poseDb)posedb[id]).frx[i] == 1) dat.rx = ((poseDb)posedb[id]).movecoeff[i].rxua*now+((poseDb)posedb[id]).movecoeff[i].rxub;
					if(((poseDb)posedb[id]).fry[i] == 1) dat.ry = ((poseDb)posedb[id]).movecoeff[i].ryua*now+((poseDb)posedb[id]).movecoeff[i].ryub;
					if(((poseDb)posedb[id]).frz[i] == 1) dat.rz = ((poseDb)posedb[id]).movecoeff[i].rzua*now+((poseDb)posedb[id]).movecoeff[i].rzub;
				
					if(((poseDb)posedb[id]).fmx[i] == 1) dat.mx = ((poseDb)posedb[id]).movecoeff[i].mxua*now+((poseDb)posedb[id]).movecoeff[i].mxub;
					if(((poseDb)posedb[id]).fmy[i] == 1) dat.my = ((poseDb)posedb[id]).movecoeff[i].myua*now+((poseDb)posedb[id]).movecoeff[i].myub;
					if(((poseDb)posedb[id]).fmz[i] == 1) dat.mz = ((poseDb)posedb[id]).movecoeff[i].mzua*now+((poseDb)posedb[id]).movecoeff[i].mzub;
				}
		}else{
			int i = 0;
				if(((poseDb)posedb[id]).flag[i] == 1){
					
					if(((poseDb)posedb[id]).frx[i] == 1) dat.rx = ((poseDb)posedb[id]).posedata.node[i].rx;
					if(((poseDb)posedb[id]).fry[i] == 1) dat.ry = ((poseDb)posedb[id]).posedata.node[i].ry;
					if(((poseDb)posedb[id]).frz[i] == 1) dat.rz = ((poseDb)posedb[id]).posedata.node[i].rz;
					
					if(((poseDb)posedb[id]).fmx[i] == 1) dat.mx = ((poseDb)posedb[id]).posedata.node[i].mx;
					if(((poseDb)posedb[id]).fmy[i] == 1) dat.my = ((poseDb)posedb[id]).posedata.node[i].my;
					if(((poseDb)posedb[id]).fmz[i] == 1) dat.mz = ((poseDb)posedb[id]).posedata.node[i].mz;
				}
		}
		return flag;
	}
	
	//------------------------------------------------------------
	// 重力を考慮したモーション補間
	//------------------------------------------------------------
	
	public void initMoveGravity(int id,ManData dat,float time)
	{
		// Quadratic path: ga = (target - start)/time² and gb = start, sampled as ga*t² + gb, so
		// the motion starts at rest and speeds up until t = time. For example, start 0, target 10
		// and time 2 give ga 2.5; t 1 gives 2.5 and t 2 gives 10. A zero square is replaced by
		// 1e-7 before dividing.
		float spd = time * time;
		if(spd <= 0) spd = 0.0000001f;
		
		float dif;
		for(int i = 0;i <= 40;i++){
			if(((poseDb)posedb[id]).flag[i] == 1){
				
				if(((poseDb)posedb[id]).frx[i] == 1){
					dif = ((poseDb)posedb[id]).posedata.node[i].rx - dat.node[i].rx;
					((poseDb)posedb[id]).movecoeff[i].rxga = dif/spd;
					((poseDb)posedb[id]).movecoeff[i].rxgb = dat.node[i].rx;
				}
				
				if(((poseDb)posedb[id]).fry[i] == 1){
					dif = ((poseDb)posedb[id]).posedata.node[i].ry - dat.node[i].ry;
					((poseDb)posedb[id]).movecoeff[i].ryga = dif/spd;
					((poseDb)posedb[id]).movecoeff[i].rygb = dat.node[i].ry;
				}
				
				if(((poseDb)posedb[id]).frz[i] == 1){
					dif = ((poseDb)posedb[id]).posedata.node[i].rz - dat.node[i].rz;
					((poseDb)posedb[id]).movecoeff[i].rzga = dif/spd;
					((poseDb)posedb[id]).movecoeff[i].rzgb = dat.node[i].rz;
				}
				
				
				if(((poseDb)posedb[id]).fmx[i] == 1){
					dif = ((poseDb)posedb[id]).posedata.node[i].mx - dat.node[i].mx;
					((poseDb)posedb[id]).movecoeff[i].mxga = dif/spd;
					((poseDb)posedb[id]).movecoeff[i].mxgb = dat.node[i].mx;
				}
				
				if(((poseDb)posedb[id]).fmy[i] == 1){
					dif = ((poseDb)posedb[id]).posedata.node[i].my - dat.node[i].my;
					((poseDb)posedb[id]).movecoeff[i].myga = dif/spd;
					((poseDb)posedb[id]).movecoeff[i].mygb = dat.node[i].my;
				}
				
				if(((poseDb)posedb[id]).fmz[i] == 1){
					dif = ((poseDb)posedb[id]).posedata.node[i].mz - dat.node[i].mz;
					((poseDb)posedb[id]).movecoeff[i].mzga = dif/spd;
					((poseDb)posedb[id]).movecoeff[i].mzgb = dat.node[i].mz;
				}
				
			}
		}
		timer1 = Time.time;
	}
	
	/// <summary>
	/// Root version of the quadratic setup, overwriting node 0's gravity coefficients from a
	/// separate Node.
	/// </summary>
	public void initMoveGravityRootNode(int id,Node dat,float time)
	{
		float spd = time * time;
		if(spd <= 0) spd = 0.0000001f;
		
		float dif;
		int i = 0;
		if(((poseDb)posedb[id]).flag[i] == 1){
			
			if(((poseDb)posedb[id]).frx[i] == 1){
				dif = ((poseDb)posedb[id]).posedata.node[i].rx - dat.rx;
				((poseDb)posedb[id]).movecoeff[i].rxga = dif/spd;
				((poseDb)posedb[id]).movecoeff[i].rxgb = dat.rx;
			}
			
			if(((poseDb)posedb[id]).fry[i] == 1){
				dif = ((poseDb)posedb[id]).posedata.node[i].ry - dat.ry;
				((poseDb)posedb[id]).movecoeff[i].ryga = dif/spd;
				((poseDb)posedb[id]).movecoeff[i].rygb = dat.ry;
			}
			
			if(((poseDb)posedb[id]).frz[i] == 1){
				dif = ((poseDb)posedb[id]).posedata.node[i].rz - dat.rz;
				((poseDb)posedb[id]).movecoeff[i].rzga = dif/spd;
				((poseDb)posedb[id]).movecoeff[i].rzgb = dat.rz;
			}
			
			
			if(((poseDb)posedb[id]).fmx[i] == 1){
				dif = ((poseDb)posedb[id]).posedata.node[i].mx - dat.mx;
				((poseDb)posedb[id]).movecoeff[i].mxga = dif/spd;
				((poseDb)posedb[id]).movecoeff[i].mxgb = dat.mx;
			}
			
			if(((poseDb)posedb[id]).fmy[i] == 1){
				dif = ((poseDb)posedb[id]).posedata.node[i].my - dat.my;
				((poseDb)posedb[id]).movecoeff[i].myga = dif/spd;
				((poseDb)posedb[id]).movecoeff[i].mygb = dat.my;
			}
			
			if(((poseDb)posedb[id]).fmz[i] == 1){
				dif = ((poseDb)posedb[id]).posedata.node[i].mz - dat.mz;
				((poseDb)posedb[id]).movecoeff[i].mzga = dif/spd;
				((poseDb)posedb[id]).movecoeff[i].mzgb = dat.mz;
			}
			
		}
		timer1 = Time.time;
	}
	
	/// <summary>
	/// Works like MoveUniform but squares the elapsed time before applying ga and gb; the snap,
	/// clamp and return rules are the same.
	/// </summary>
	public bool MoveGravity(int id,ref ManData dat,float time)
	{
		bool flag;
		float now = 0;
		flag = true;
		now = Time.time - timer1;
		if((time-now) < 0){
			now = time;
			flag = false;
		}
		// Squaring after the clamp keeps the final value at ga*time² + gb, which is the target.
		now *= now;
		if(time > 0.01f){
			for(int i = 1;i <= 40;i++){
				if(((poseDb)posedb[id]).flag[i] == 1){
				
					if(((poseDb)posedb[id]).frx[i] == 1) dat.node[i].rx = ((poseDb)posedb[id]).movecoeff[i].rxga*now+((poseDb)posedb[id]).movecoeff[i].rxgb;
					if(((poseDb)posedb[id]).fry[i] == 1) dat.node[i].ry = ((poseDb)posedb[id]).movecoeff[i].ryga*now+((poseDb)posedb[id]).movecoeff[i].rygb;
					if(((poseDb)posedb[id]).frz[i] == 1) dat.node[i].rz = ((poseDb)posedb[id]).movecoeff[i].rzga*now+((poseDb)posedb[id]).movecoeff[i].rzgb;
				
					if(((poseDb)posedb[id]).fmx[i] == 1) dat.node[i].mx = ((poseDb)posedb[id]).movecoeff[i].mxga*now+((poseDb)posedb[id]).movecoeff[i].mxgb;
					if(((poseDb)posedb[id]).fmy[i] == 1) dat.node[i].my = ((poseDb)posedb[id]).movecoeff[i].myga*now+((poseDb)posedb[id]).movecoeff[i].mygb;
					if(((poseDb)posedb[id]).fmz[i] == 1) dat.node[i].mz = ((poseDb)posedb[id]).movecoeff[i].mzga*now+((poseDb)posedb[id]).movecoeff[i].mzgb;
				}
			}
		}else{
			for(int i = 1;i <= 40;i++){
				if(((poseDb)posedb[id]).flag[i] == 1){
					
					if(((poseDb)posedb[id]).frx[i] == 1) dat.node[i].rx = ((poseDb)posedb[id]).posedata.node[i].rx;
					if(((poseDb)posedb[id]).fry[i] == 1) dat.node[i].ry = ((poseDb)posedb[id]).posedata.node[i].ry;
					if(((poseDb)posedb[id]).frz[i] == 1) dat.node[i].rz = ((poseDb)posedb[id]).posedata.node[i].rz;
					
					if(((poseDb)posedb[id]).fmx[i] == 1) dat.node[i].mx = ((poseDb)posedb[id]).posedata.node[i].mx;
					if(((poseDb)posedb[id]).fmy[i] == 1) dat.node[i].my = ((poseDb)posedb[id]).posedata.node[i].my;
					if(((poseDb)posedb[id]).fmz[i] == 1) dat.node[i].mz = ((poseDb)posedb[id]).posedata.node[i].mz;
				}
			}
		}
		return flag;
	}
	
	/// <summary>
	/// Root counterpart of MoveGravity that writes node 0 into dat.
	/// </summary>
	public bool MoveGravityRootNode(int id,ref Node dat,float time)
	{
		bool flag;
		float now = 0;
		flag = true;
		now = Time.time - timer1;
		if((time-now) < 0){
			now = time;
			flag = false;
		}
		now *= now;
		if(time > 0.01f){
			int i = 0;
				if(((poseDb)posedb[id]).flag[i] == 1){
				
					if(((poseDb)posedb[id]).frx[i] == 1) dat.rx = ((poseDb)posedb[id]).movecoeff[i].rxga*now+((poseDb)posedb[id]).movecoeff[i].rxgb;
					if(((poseDb)posedb[id]).fry[i] == 1) dat.ry = ((poseDb)posedb[id]).movecoeff[i].ryga*now+((poseDb)posedb[id]).movecoeff[i].rygb;
					if(((poseDb)posedb[id]).frz[i] == 1) dat.rz = ((poseDb)posedb[id]).movecoeff[i].rzga*now+((poseDb)posedb[id]).movecoeff[i].rzgb;
				
					if(((poseDb)posedb[id]).fmx[i] == 1) dat.mx = ((poseDb)posedb[id]).movecoeff[i].mxga*now+((poseDb)posedb[id]).movecoeff[i].mxgb;
					if(((poseDb)posedb[id]).fmy[i] == 1) dat.my = ((poseDb)posedb[id]).movecoeff[i].myga*now+((poseDb)posedb[id]).movecoeff[i].mygb;
					if(((poseDb)posedb[id]).fmz[i] == 1) dat.mz = ((poseDb)posedb[id]).movecoeff[i].mzga*now+((poseDb)posedb[id]).movecoeff[i].mzgb;
				}
		}else{
			int i = 0;
				if(((poseDb)posedb[id]).flag[i] == 1){
					
					if(((poseDb)posedb[id]).frx[i] == 1) dat.rx = ((poseDb)posedb[id]).posedata.node[i].rx;
					if(((poseDb)posedb[id]).fry[i] == 1) dat.ry = ((poseDb)posedb[id]).posedata.node[i].ry;
					if(((poseDb)posedb[id]).frz[i] == 1) dat.rz = ((poseDb)posedb[id]).posedata.node[i].rz;
					
					if(((poseDb)posedb[id]).fmx[i] == 1) dat.mx = ((poseDb)posedb[id]).posedata.node[i].mx;
					if(((poseDb)posedb[id]).fmy[i] == 1) dat.my = ((poseDb)posedb[id]).posedata.node[i].my;
					if(((poseDb)posedb[id]).fmz[i] == 1) dat.mz = ((poseDb)posedb[id]).posedata.node[i].mz;
				}
		}
		return flag;
	}
}
