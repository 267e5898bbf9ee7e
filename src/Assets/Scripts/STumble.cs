/*
 * Holds one tumble's state: trigger and status flags, x, y and z angles, a speed ratio, a time
 * value, offset and previous values, a stop flag and three nodes.
 */
using UnityEngine;

public struct STumble {
	public bool     trigger;
	public bool     status;
	public float    rx;			// Angle(x)
	public float    ry;			// Angle(y)
	public float    rz;			// Angle(z)
	public float    speed;		// ratio
	public float    t;			// time
	public float    diffx;
	public float    diffz;
	public float    prediffrx;
	public float    prediffrz;
	public bool     flagstop;
	public Node     root;		// motionRoot
	public Node     preroot;
	public Node     diffroot;
	public bool     wait;       // self trigger only
}
