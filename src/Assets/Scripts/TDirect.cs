/*
 * Runs a simple countdown: wait(time) sets the remaining time and raises the flag, and Update
 * subtracts each frame's deltaTime and lowers it once the time reaches zero.
 */
using UnityEngine;

public class TDirect : MonoBehaviour
{
	//時間経過
	float t;
	//ウェイトを終えるまでの時間
	float until;
	//ウェイト中であるかどうか
	bool status;
	
	void Awake ()
	{
		initialize();
	}
	
	public void initialize ()
	{
		until = 0;
		status = false;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (t > until)
		{
			status = false;
		}
		
		if (!(status)) return;
		
		until -= Time.deltaTime;
		
		if (until <= 0) status = false;
	}
	
	public void wait (float time)
	{
		until = time;
		t = 0;
		status = true;
	}
	
	public bool GetStatusWait ()
	{
		return	status;
	}
	
	public void clearStatus ()
	{
		status = false;
	}
	
}
