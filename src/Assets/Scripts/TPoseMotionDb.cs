/*
 * Plain data holders: poseDb describes a named pose by node and frame counts, frame time, pose
 * data and per-node arrays; sequenceposeDb lists pose ids with a speed and type each.
 */
using UnityEngine;

// pose and motion formalization
public class poseDb
{
	public string posename;
	public int numberofnode;
	public int numberofframe;
	public float frametime;
	public ManData posedatamem;
	public ManData posedata;
	
	public moveCoeff[] movecoeff;

	public int[] flag;
	public int[] frx;
	public int[] fry;
	public int[] frz;
	public int[] fmx;
	public int[] fmy;
	public int[] fmz;
	public bool[] frelative;
}

public class sequenceposeDb
{
	public string sequenceposename;
	public int numberofdata;
	public int[] poseid;
	public float[] speed;
	public string[] type;
}
