/*
 * Holds watch state: a status flag, rx, ry, rz, ry4turn, speed, type, and head, chest and eye
 * nodes.
 */
using UnityEngine;

public struct SWatch {
	public bool     status;
	public float    rx;
	public float    ry;
	public float    rz;
	public float    ry4turn;
	public float    speed;
	public string   type;
	public Node head;
	public Node chest;
	public Node leye;
	public Node reye;
}
