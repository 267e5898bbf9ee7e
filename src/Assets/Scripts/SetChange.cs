/*
 * Holds a change request: trigger and status flags plus a speed.
 */
using UnityEngine;

public struct SetChange {
	public bool     trigger;
	public bool     status;
	public float    speed;
	public bool     wait;       // self trigger only
}
