/*
 * Holds one camera instruction as a value type: two targets with their E_CAMERA_TARGET kinds,
 * camera type, transition, position, rotation and adjustment values, and flags; assigning it
 * copies every field.
 */
using UnityEngine;

public struct STwoshot {
	public bool     trigger;
	public bool     status;
	public float    rx;
	public float    ry;
	public float    rz;
	public float    t;
	public float    r;
	public float    x;
	public float    y;
	public float    z;
	public float    vangle;
	public float    speed;
	public E_PARSER_PARAMETER_TYPE  speedType;
	/// <summary>
	/// Declared as object, so a value-type target is boxed, and copies of this struct share the
	/// same referenced target.
	/// </summary>
	public object   target1;
	public object   target2;
	public E_CAMERA_TARGET    targettype1;
	public E_CAMERA_TARGET    targettype2;
	public bool     dolly;
	public E_CAMERA_TYPE     type;
	public E_CAMERA_TRANSITION   transition;
	public bool     track;
	public float    adjx;
	public float    adjy;
	public float    adjz;
	public float    adjrx;
	public float    adjry;
	public float    adjrz;
	public float    adjvangle;
	public float    adjpan;
	public float    adjtilt;
	public float    adjzoom;
	public float    prerx;
	public float    prery;
	public float    prerz;
	public float    rxoffset;
	public float    hoseix;
	public float    hoseiy;
	public bool     wait;       // self trigger only
}
