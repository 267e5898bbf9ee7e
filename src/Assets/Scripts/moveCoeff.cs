/*
 * Holds twenty-four float coefficients in six groups of four, one group each for rx, ry, rz, mx,
 * my and mz, with ua, ub, ga and gb suffixes.
 */
using UnityEngine;

public struct moveCoeff {
	public float rxua;
	public float rxub;
	public float rxga;
	public float rxgb;
	
	public float ryua;
	public float ryub;
	public float ryga;
	public float rygb;
	
	public float rzua;
	public float rzub;
	public float rzga;
	public float rzgb;

	public float mxua;
	public float mxub;
	public float mxga;
	public float mxgb;
	
	public float myua;
	public float myub;
	public float myga;
	public float mygb;
	
	public float mzua;
	public float mzub;
	public float mzga;
	public float mzgb;
}
