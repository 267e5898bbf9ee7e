/*
 * Holds an action request: trigger and status flags, speed, and an action name.
 */
using UnityEngine;

public struct SetAction {
	public bool     trigger;
	public bool     status;
	public float    speed;
	public string   action;
	public bool     wait;       // self trigger only
}
