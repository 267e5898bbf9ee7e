/*
 * Computes per-frame coordinate updates for four motion styles: servo easing toward a target,
 * straight-line interpolation (optionally checked as a rotation), a bouncing gravity projectile,
 * and an x-only accelerate-cruise-ease motion. Each style has an init method that stores start,
 * target and speed values in fields shared by all styles and sets status true. It also has a step
 * method that rewrites the caller's coordinates by ref, and a status query. Update advances timer,
 * which the init methods seed and completion zeroes. Because fields are shared, one component runs
 * only one motion at a time.
 */
using UnityEngine;

public class TMove : MonoBehaviour {

	// servo movement
	private bool status;
	private float ttx;
	private float tty;
	private float ttz;
	private float tspeed;
	private float tthre;

	// straight movement
	private float tsx;
	private float tsy;
	private float tsz;
	private float ttime;
	private float spx;
	private float spy;
	private float spz;

	// physics based movement
	private float gg;
	private float dist;
	private float bouncedeg;
	private float maxmy;
	private float ylevel;
	private float timer;

	// humanlike movement
	private int flag;
	private float hspeed;
	private float hk;
	private bool flagforever;

	private E_PARSER_PARAMETER_TYPE speedType;
	private E_MOVETYPE moveType;
	
	//interporlation with setlation
	Quaternion m_rot;

	void Update(){
		// A timer of exactly zero means idle; init methods seed it with Time.deltaTime so counting
		// starts, and finishing steps set it back to zero.
		if(timer!=0.0f){
			timer += Time.deltaTime;
		}
	}

	// servo movement
	public void initServo(float tx, float ty, float tz, float speed, float thre){
		ttx = tx;
		tty = ty;
		ttz = tz;
		tspeed = speed;
		tthre = thre;
		status = true;
	}

	// servo movement
	public void Servo(ref float mx, ref float my, ref float mz){
		// Each call moves a fraction tspeed of the remaining gap, measured before the move; e.g.
		// tspeed 0.5, thre 1, 0 to 10 gives 5, 7.5, 8.75, 9.375, then a gap of 0.625 snaps to 10.
		float dirx = ttx - mx;
		float diry = tty - my;
		float dirz = ttz - mz;
		mx += dirx * tspeed;
		my += diry * tspeed;
		mz += dirz * tspeed;
		if(Mathf.Abs(dirx)<tthre &&
		   Mathf.Abs(diry)<tthre && 
		   Mathf.Abs(dirz)<tthre){
			mx = ttx;
			my = tty;
			mz = ttz;
			status = false;
		}
	}

	// servo movement
	public bool statusServo(){
		return status;
	}
	
	// straight movement
	public void initMove(float sx, float sy, float sz, 
	                         float tx, float ty, float tz, 
	                         float time,
	                         E_PARSER_PARAMETER_TYPE speedType,
	                         E_MOVETYPE moveType){
		// Zero time is replaced to avoid dividing by zero below; negative time means move forever,
		// with time 1 as the unit.
		if(time == 0.0f) time = 0.001f;
		if(time < 0.0f) {
			time = 1.0f;
			this.flagforever = true;
		}else{
			this.flagforever = false;
		}
		tsx = sx;
		tsy = sy;
		tsz = sz;
		this.speedType = speedType;
		// Per-second mode makes spx the displacement per second (0 to 10 over 2 s gives 5/s);
		// otherwise time is a rate factor, so 0.5 also gives 5/s and arrival after 2 s.
		if(speedType==E_PARSER_PARAMETER_TYPE.EPPT_NUMBER_SECOND){
			float dirx = tx - sx;
			float diry = ty - sy;
			float dirz = tz - sz;
			spx = dirx/time;
			spy = diry/time;
			spz = dirz/time;
			ttime = time;
		}else{
			spx = (tx - sx) * time;
			spy = (ty - sy) * time;
			spz = (tz - sz) * time;
			ttime = time;
		}
		this.moveType = moveType;
		if(moveType==E_MOVETYPE.EPPT_ROTATION){
			m_rot = Quaternion.identity;
			// Target Euler angles become one orientation, yaw about up applied outermost, for the
			// angle test in MoveNext.
			m_rot = Quaternion.AngleAxis(ty, Vector3.up) * 
						Quaternion.AngleAxis(tx, Vector3.right) * Quaternion.AngleAxis(tz, Vector3.forward);
		}
		ttx = tx;
		tty = ty;
		ttz = tz;
		timer = Time.deltaTime;
		status = true;
	}
	
	// straight movement
	public void MoveNext(ref float mx, ref float my, ref float mz){
		float timer2;
		Quaternion rotnow = Quaternion.identity;
		timer2 = timer;
		// Position is linear in elapsed time from the start and is not clamped until a finish test
		// passes.
		mx = tsx + spx*timer2;
		my = tsy + spy*timer2;
		mz = tsz + spz*timer2;
		if(!flagforever){
			if(speedType==E_PARSER_PARAMETER_TYPE.EPPT_NUMBER_SECOND){
				// Finishing snaps to the target and zeroes timer so Update stops advancing it.
				if(timer2 > ttime){
					mx = ttx;
					my = tty;
					mz = ttz;
					status = false;
					timer = 0.0f;
				}
			}else{
				if(moveType == E_MOVETYPE.EPPT_ROTATION){
					rotnow = Quaternion.AngleAxis(my, Vector3.up) * 
							Quaternion.AngleAxis(mx, Vector3.right) * Quaternion.AngleAxis(mz, Vector3.forward);
				}
				// Rate mode ends within 0.1 per axis, or for rotations within 5 degrees of the
				// target orientation, so any Euler triple with the same orientation also matches.
				if((moveType!=E_MOVETYPE.EPPT_ROTATION && Mathf.Abs(ttx - mx) < 0.1f &&
			   		Mathf.Abs(tty - my) < 0.1f && 
			   		Mathf.Abs(ttz - mz) < 0.1f) ||
			    		(moveType == E_MOVETYPE.EPPT_ROTATION && Quaternion.Angle(rotnow, m_rot)<5.0f)){
					mx = ttx;
					my = tty;
					mz = ttz;
					status = false;
					timer = 0.0f;
				}
			}
		}else{
			// Forever mode never finishes or resets timer, so motion continues past the target.
			status = true;
		}
	}

	// straight movement
	public bool statusMove(){
		return status;
	}
	
	
	// physics based trajectry
	public void initThrow(float sx, float sy, float sz, 
	                      float vx, float vy, float vz, 
	                      float v0,
	                      float ylevel, float bounce, float gravity){
		tsx = sx;
		tsy = sy;
		tsz = sz;
		dist = Mathf.Sqrt(vx*vx + vy*vy + vz*vz);
		// A zero direction vector falls back to straight down.
		if(dist == 0.0f){
			vx = 0.0f;
			vy = -1.0f;
			vz = 0.0f;
			dist = 1.0f;
		}
		spx = v0 * (vx/dist);
		spy = v0 * (vy/dist);
		spz = v0 * (vz/dist);
		gg = 9.80665f * gravity;
		bouncedeg = bounce;
		this.ylevel = ylevel;
		maxmy = -100000.0f;
		timer = Time.deltaTime;
		status = true;
	}
	
	// physcis based trajectory
	public void Throw(ref float mx, ref float my, ref float mz){
		float timer = this.timer;
		mx = tsx + spx*timer;
		// Standard projectile formula, relative to the current segment's start point and time
		// since the last bounce.
		my = tsy + spy*timer - 0.5f*gg*timer*timer;
		mz = tsz + spz*timer;
		if(my > maxmy) maxmy = my;
		float tempspeed = spy - gg*timer;
		// On a descending crossing of ylevel, vertical speed is reflected and every component
		// scaled by 0.5*bounce; bounce 1 halves speed each time. The next segment restarts from
		// the impact point.
		if(my < ylevel && tempspeed<0){ 
			// If the segment never rose 0.001 above ylevel, the motion ends resting on ylevel.
			if(maxmy < 0.001 + ylevel){
				status = false; 
				my = ylevel;
			}
			spy = -(spy - gg*timer);
			spx *= 0.5f * bouncedeg;
			spy *= 0.5f * bouncedeg;
			spz *= 0.5f * bouncedeg;
			tsx = mx;
			tsy = my;
			tsz = mz;
			maxmy = -100000.0f;
			this.timer = Time.deltaTime;
		}
	}

	// physics based trajectry
	public bool statusThrow(){
		return status;
	}
	
	
	// humanlike movement
	public void initHumanlike(float sx, float sy, float sz, 
	                              float tx, float ty, float tz,
	                              float speed){
		tsx = sx;
		tsy = sy;
		tsz = sz;
		ttx = tx;
		tty = ty;
		ttz = tz;
		status = true;
		// Only x moves; spx becomes a sign used as the acceleration coefficient in Humanlike.
		if(tx - sx> 0.0f){
			spx = 1.0f;
		}else{
			spx = -1.0f;
		}
		timer = Time.deltaTime;
	}
	
	// humanlike movement
	public void Humanlike(ref float mx, ref float my, ref float mz){
		float timer = this.timer;
		// Phase is judged from the incoming position: within 0.7 of start accelerate, within 0.5
		// of target ease, else cruise.
		if(Mathf.Abs(tsx - mx)<0.7f){
			flag = 0;
		}else if(Mathf.Abs(ttx - mx)<0.5f){
			flag = 2;
		}else{
			flag = 1;
		}
		if(flag==0){
			mx = tsx + spx*timer*timer;
			// Velocity 2*sign*t and offset hk let cruise continue linearly from the last
			// accelerating point; reaching 0.7 at t≈0.84 gives speed ≈1.67.
			hspeed = 2.0f * spx*timer;
			hk = mx - tsx - hspeed*timer;
		}else if(flag==1){
			mx = tsx + hspeed*timer + hk;
		}else{
			// Easing closes 10% of the remaining gap per call, snapping once within 0.005.
			mx = mx + 0.1f*(ttx - mx);
		}
		if(Mathf.Abs(ttx-mx) < 0.005f){ 
			mx = ttx;
			status = false;
		}
	}

	// humanlike movement
	public bool statusHumanlike(){
		return status;
	}
}
