/*
 * Value-type record of one joint's names, offsets, channel count and channels.
 */
using UnityEngine;

public struct BvhJoint
{
	public string name;
	public int inode;
	public string tvmlMappedName;
	public float offx,offy,offz;
	public int numchannels;
	public int[] channels;
}
