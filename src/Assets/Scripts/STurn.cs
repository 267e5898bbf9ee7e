/*
 * Holds turn state: trigger and status flags, d, dabs, speed, and type and mode strings.
 */
using UnityEngine;

public struct STurn {
	public bool     trigger;
	public bool     status;
	public float    d;
	public float    dabs;
	public float    speed;
	public string   type;
	public string   mode;
	public bool     wait;       // self trigger only
}
