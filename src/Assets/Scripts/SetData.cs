/*
 * Holds a position, a rotation kept as a Vector3, a filename and a visibility flag.
 */
using UnityEngine;

public struct SetData {
	public Vector3 position;
	public Vector3 rotation;
	public string filename;
	public bool isVisible;
}
