/*
 * Holds walk state. It has a bool trigger and a separate int trigger2, step counters, x, y and z
 * values, mode and speed, and stride, raise, updown, waistlevel and swing amounts for body, arms,
 * hips and head.
 */
using UnityEngine;

public struct SWalk {
	public bool     trigger;
	public bool     status;
	public int      trigger2;
	public int      flagstep;
	public float    x;
	public float    y;
	public float    z;
	public int  	step;
	public int      mode;
	public float	speed;
	public float    stride;
	public float    raise;
	public float    updown;
	public float    bodyswing;
	public float    armswing;
	public float    hipswing;
	public float    headswing;
	public float    waistlevel;
	public bool     wait;       // self trigger only
}
