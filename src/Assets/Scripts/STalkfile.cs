using UnityEngine;

public struct STalkfile {
	public bool     trigger;
	public bool     status;
	public float    lipsync;
	public Node     head;		// idleHeadTop
	public Node     jaw;		// faceJaw
	public bool     wait;       // self trigger only
}
