/*
 * Drives a Unity camera from script commands. Move, Closeup, Twoshot, Catch and Revolve each work
 * out a target pose (position x, y, z, rotations rx, ry, rz and vertical field of view vangle) and
 * store it in a record on cammove, then raise its trigger and status flags; when the script is
 * being skipped, they write the pose straight into camdata instead. Each frame, Update sets vrate
 * from the frame time, and calccamera turns pending triggers into one active motion and steps it
 * with Servo, Uniform, Humanlike or Revolve. setcamdata2unitynode then copies camdata onto a
 * parent object and the Camera. The stepping methods share camdataTmp, the single status flag and
 * composemove, which writes back only the axes that initmove marked as given. initialize must run
 * before any other call, because it creates cammove, camdata and the parent object that everything
 * else uses.
 */
using System;
using UnityEngine;

/// <summary>
/// 仮想カメラコンポーネントです.
/// カメラのオブジェクトにアタッチします.
/// </summary>
public class TCamera : MonoBehaviour
{
	[HideInInspector] public CamMove cammove;			// 移動方法記録
	public CamData camdata;					// 現在カメラ状態
	public CamData camdataTmp;				// 現在カメラ状態のテンポラリ

	[HideInInspector] public bool isActive;					// 再生中かどうか(セーブで使用)
	/// <summary>
	/// Set true by initServo, initUniform, initHumanlike and initRevolve, and set false by the
	/// stepping method once it reaches its target. calccamera reads it after each step to end the
	/// motion that just ran, so every motion kind shares this one flag.
	/// </summary>
	[HideInInspector] public bool status;					// 移動完了チェック
	/// <summary>
	/// Revolve state: rt0 is the starting heading in radians from the camera toward the centre,
	/// rdist the horizontal x-z radius, rthe the angle swept so far, rsx and rsz the starting x and
	/// z, and rdifthe the signed step per 60 fps frame.
	/// </summary>
	private float rt0, rdist, rthe, rsx, rsz, rdifthe;		// Revolveの要素
	/// <summary>
	/// rdest is the end angle in radians with the sign of the requested ry flipped; rry is the
	/// camera yaw when the revolve began.
	/// </summary>
	private float rdest, rry;								// Revolveの要素
	/// <summary>
	/// Humanlike state per axis, here and on the next lines: acc is the speed gain per frame, thr
	/// the distance beyond which the axis travels at its own speed, max the speed cap, stp =
	/// max/thr the approach gain inside thr, sp the current speed and dist the remaining distance
	/// last measured.
	/// </summary>
	private float xacc, xthr, xstp, xmax, spx, xdist;		// SERVO2の要素
	private float yacc, ythr, ystp, ymax, spy, ydist;		// SERVO2の要素
	private float zacc, zthr, zstp, zmax, spz, zdist;		// SERVO2の要素
	private float rxacc, rxthr, rxstp, rxmax, sprx, rxdist;	// SERVO2の要素
	private float ryacc, rythr, rystp, rymax, spry, rydist;	// SERVO2の要素
	private float rzacc, rzthr, rzstp, rzmax, sprz, rzdist;	// SERVO2の要素
	private float facc, fthr, fstp, fmax, spf, fdist;		// SERVO2の要素
	/// <summary>
	/// Fixed Uniform steps per 60 fps frame, set by initUniform; the field of view step is taken in
	/// log(tan(vangle/2)) space.
	/// </summary>
	private float udifx, udify, udifz, udifrx, udifry, udifrz, udiff;						// UNIFORMの要素
	/// <summary>
	/// Remaining distance to the Uniform target after this frame's step.
	/// </summary>
	private float diffx, diffy, diffz, diffrx, diffry, diffrz, difff;						// UNIFORMの要素
	/// <summary>
	/// Change in absolute remaining distance since the previous frame; a positive value means the
	/// axis has passed its target.
	/// </summary>
	private float diff2x, diff2y, diff2z, diff2rx, diff2ry, diff2rz, diff2f;				// UNIFORMの要素
	/// <summary>
	/// Absolute remaining distance from the previous frame, seeded with 1e10 so the first frame
	/// counts as overshoot only if the distance exceeds 1e10.
	/// </summary>
	private float prediffx, prediffy, prediffz, prediffrx, prediffry, prediffrz, predifff;	// UNIFORMの要素
	/// <summary>
	/// Set to 1 once an axis has reached or passed its target in Uniform; the move finishes when
	/// all seven are 1.
	/// </summary>
	private int flagxx, flagyy, flagzz, flagrxx, flagryy, flagrzz, flagff;					// UNIFORM終了判定
	/// <summary>
	/// Field of view from the latest Closeup or Twoshot. The two tracking methods use a tenth of it
	/// as the pitch dead zone, and CalcTwoshottracking also scales adjtilt by it.
	/// </summary>
	private float destf;		// カメラ情報の補正用
	/// <summary>
	/// Horizontal angle 2·atan(1.3333334·tan(vangle/2)) derived from that field of view; used as
	/// the yaw dead zone and to scale adjpan.
	/// </summary>
	private float destfh;		// カメラ情報の補正用
	/// <summary>
	/// Seconds since a Servo or Humanlike motion started. 0 means idle, and Update adds frame time
	/// only while the value is nonzero.
	/// </summary>
	private float m_timer;		// カメラ性能計測用
	/// <summary>
	/// Parent object created by initialize; setcamdata2unitynode applies camdata to its transform,
	/// not to the camera's own transform.
	/// </summary>
	private GameObject thisparent;

	/// <summary>
	/// Upper and lower clamps for camdata.vangle, applied every frame in setcamdata2unitynode.
	/// </summary>
	[HideInInspector]
	public float CAMERA_VANGLE_MAX = 179.0f; // カメラ視野角絞りの最大値.
	[HideInInspector]
	public float CAMERA_VANGLE_MIN = 1.0f; // カメラ視野角絞りの最小値.
	/// <summary>
	/// Recomputed in Update as deltaTime × 60: 1 at 60 frames per second and 2 at 30, so per-frame
	/// steps grow with frame time.
	/// </summary>
	[HideInInspector]
	public float vrate = 1.0f;		// フレームレート定数(非負の実数)

	/// <summary>
	/// メンバ変数の初期化.
	/// </summary>
	public void initialize (string tname)
	{
		// Fresh command and pose records. Every command method and Update read these, so
		// initialize has to run first.
		cammove = new CamMove ();
		camdata = new CamData ();
		camdataTmp = new CamData ();

		// The Camera component starts disabled, and no method in this class enables it again.
		GetComponent<Camera>().enabled = false;		// deactivate the camera
		// Builds a parent named tname at the camera's current world position and moves the camera
		// to the parent's origin, so a pose written to the parent places the camera exactly.
		thisparent = new GameObject ();
		thisparent.transform.position = this.gameObject.transform.position;
		thisparent.name = tname;
		this.gameObject.transform.parent = thisparent.transform;
		this.gameObject.transform.localPosition = new Vector3 (0, 0, 0);
		m_timer = 0;
	} // initialize

	/// <summary>
	/// ステータスをクリアにする.
	/// </summary>
	public void clearStatus()
	{
		// Clears only the status flags. Track flags and pending triggers stay set, so a raised
		// trigger still starts its motion on the next calccamera.
		cammove.closeup.status = false;
		cammove.move.status = false;
		cammove.revolve.status = false;
		cammove.scatch.status = false;
		cammove.twoshot.status = false;
	} // clearStatus


	/// <summary>
	/// カメラの座標・回転・視野を設定.
	/// </summary>
	/// <returns>The position.</returns>
	/// <param name="x">The x coordinate.</param>
	/// <param name="y">The y coordinate.</param>
	/// <param name="z">The z coordinate.</param>
	/// <param name="rx">座標Xで指定した点を回転させる.</param>
	/// <param name="ry">座標Yで指定した点を回転させる.</param>
	/// <param name="rz">座標Zで指定した点を回転させる.</param>
	/// <param name="vangle">視野を指定する.</param>
	public void Position(float x, float y, float z, float rx, float ry, float rz, float vangle)
	{
		// Writes the pose directly without touching any cammove record.
		camdata.x = x;
		camdata.y = y;
		camdata.z = z;
		camdata.rx = rx;
		camdata.ry = ry;
		camdata.rz = rz;
		camdata.vangle = vangle;
		// The stepping methods only ever clear status, so a motion that is still active takes one
		// more step from this pose and then ends.
		status = false;
	} // Position

	/// <summary>
	/// カメラを特定座標に移動移動させる.
	/// </summary>
	/// <returns>The move.</returns>
	/// <param name="x">The x coordinate.</param>
	/// <param name="y">The y coordinate.</param>
	/// <param name="z">The z coordinate.</param>
	/// <param name="rx">座標Xで指定した点を回転させる.</param>
	/// <param name="ry">座標Zで指定した点を回転させる.</param>
	/// <param name="rz">座標Zで指定した点を回転させる.</param>
	/// <param name="vangle">視野を指定する.</param>
	/// <param name="flagx">1:xの移動あり,0:xの移動無し.</param>
	/// <param name="flagy">1:yの移動あり,0:yの移動無し.</param>
	/// <param name="flagz">1:zの移動あり,0:zの移動無し.</param>
	/// <param name="flagrx">1:rxの移動あり,0:rxの移動無し.</param>
	/// <param name="flagry">1:ryの移動あり,0:ryの移動無し.</param>
	/// <param name="flagrz">1:rzの移動あり,0:rzの移動無し.</param>
	/// <param name="flagvangle">1:視野の移動あり,0:視野の移動無し.</param>
	/// <param name="speed">カメラの移動速度.</param>
	/// <param name="speedType">カメラの移動速度種類.</param>
	/// <param name="type">カメラの移動方法種類.</param>
	/// <param name="transition">カメラの移動の補間方法.</param>
	/// <param name="skipscript">スクリプトスキップState.</param>
	public void Move(float x, float y, float z, float rx, float ry, float rz, float vangle,
					E_PARSER_PARAMETER_IS flagx, E_PARSER_PARAMETER_IS flagy, E_PARSER_PARAMETER_IS flagz,
					E_PARSER_PARAMETER_IS flagrx, E_PARSER_PARAMETER_IS flagry, E_PARSER_PARAMETER_IS flagrz,
					E_PARSER_PARAMETER_IS flagvangle, float speed, E_PARSER_PARAMETER_TYPE speedType,
					E_CAMERA_TYPE type, E_CAMERA_TRANSITION transition, bool skipscript)
	{
		// Raising the trigger makes the next calccamera cancel every other motion and run
		// initServo, initUniform or initHumanlike for this one.
		cammove.move.trigger = true;
		cammove.move.status = true;
		cammove.move.x = flagx == E_PARSER_PARAMETER_IS.EPPI_OMITTED ? camdata.x : x;	// 省略した軸は今の値 (uniform の到達判定が既定値を待たないように)
		cammove.move.y = flagy == E_PARSER_PARAMETER_IS.EPPI_OMITTED ? camdata.y : y;
		cammove.move.z = flagz == E_PARSER_PARAMETER_IS.EPPI_OMITTED ? camdata.z : z;
		cammove.move.rx = flagrx == E_PARSER_PARAMETER_IS.EPPI_OMITTED ? camdata.rx : rx;
		cammove.move.ry = flagry == E_PARSER_PARAMETER_IS.EPPI_OMITTED ? camdata.ry : ry;
		cammove.move.rz = flagrz == E_PARSER_PARAMETER_IS.EPPI_OMITTED ? camdata.rz : rz;
		cammove.move.vangle = flagvangle == E_PARSER_PARAMETER_IS.EPPI_OMITTED ? camdata.vangle : vangle;
		cammove.move.speed = speed;
		cammove.move.speedType = speedType;
		cammove.move.type = type;
		cammove.move.transition = transition;
		// Records which axes were given. Servo and Humanlike aim omitted axes at their current
		// value, and composemove never writes omitted axes back.
		initmove (flagx, flagy, flagz, flagrx, flagry, flagrz, flagvangle, speed, speedType);
		// When the script is skipped, the given axes jump straight to the target and both flags
		// are cleared, so calccamera has nothing to start.
		if (skipscript) {
			if (flagx != E_PARSER_PARAMETER_IS.EPPI_OMITTED) {
				camdata.x = cammove.move.x;
			}
			if (flagy != E_PARSER_PARAMETER_IS.EPPI_OMITTED) {
				camdata.y = cammove.move.y;
			}
			if (flagz != E_PARSER_PARAMETER_IS.EPPI_OMITTED) {
				camdata.z = cammove.move.z;
			}
			if (flagrx != E_PARSER_PARAMETER_IS.EPPI_OMITTED) {
				camdata.rx = cammove.move.rx;
			}
			if (flagry != E_PARSER_PARAMETER_IS.EPPI_OMITTED) {
				camdata.ry = cammove.move.ry;
			}
			if (flagrz != E_PARSER_PARAMETER_IS.EPPI_OMITTED) {
				camdata.rz = cammove.move.rz;
			}
			if (flagvangle != E_PARSER_PARAMETER_IS.EPPI_OMITTED) {
				camdata.vangle = cammove.move.vangle;
			}
			cammove.move.trigger = false;
			cammove.move.status = false;
		}
	} // Move

	/// <summary>
	/// Stores the wait flag on the move record; in this class it is only read back by getMoveAsync.
	/// </summary>
	public void setMoveAsync(bool wait) {
		cammove.move.wait = wait;
	}

	public bool getMoveAsync() {
		return cammove.move.wait;
	}

	/// <summary>
	/// True from a Move call until the motion reaches its target, is stopped, or is replaced by
	/// another command.
	/// </summary>
	public bool getStatusMove() {
		return cammove.move.status;
	}

	/// <summary>
	/// World position of the camera object. initialize placed it at the parent's origin, so it
	/// follows camdata once setcamdata2unitynode has run.
	/// </summary>
	public void getPosition(ref float dx, ref float dy, ref float dz) {
		dx = this.gameObject.transform.position.x;
		dy = this.gameObject.transform.position.y;
		dz = this.gameObject.transform.position.z;
	} // getPosition

	/// <summary>
	/// カメラの移動を止める.
	/// </summary>
	/// <returns>The stop.</returns>
	public void Stop()
	{
		// Clears the status and track flags of every motion but not the triggers, so a command
		// issued earlier in the same frame still starts on the next calccamera.
		cammove.twoshot.status = false;
		cammove.move.status = false;
		cammove.closeup.status = false;
		cammove.scatch.status = false;
		cammove.scatch.track = false;
		cammove.closeup.track = false;
		cammove.twoshot.track = false;
		cammove.revolve.status = false;
	} // Stop

	/// <summary>
	/// カメラをクローズアップさせる.
	/// </summary>
	/// <returns>The closeup.</returns>
	/// <param name="target">The object character or prop.</param>
	/// <param name="targettype">Target Type.</param>
	/// <param name="speed">The move speed.</param>
	/// <param name="speedType">Speed Type.</param>
	/// <param name="dolly">The move mode.</param>
	/// <param name="track">The track setting.</param>
	/// <param name="type">The move type.</param>
	/// <param name="transition">The move transition.</param>
	/// <param name="adjx">Adjust X.</param>
	/// <param name="adjy">Adjust Y.</param>
	/// <param name="adjz">Adjust Z.</param>
	/// <param name="adjrx">Adjust RotationX.</param>
	/// <param name="adjry">Adjust RotationY.</param>
	/// <param name="adjrz">Adjust RotationZ.</param>
	/// <param name="adjvangle">Adjust FieldOfView.</param>
	/// <param name="adjpan">Adjust Pan.</param>
	/// <param name="adjtilt">Adjust Tilt.</param>
	/// <param name="adjzoom">Adjust Zoom.</param>
	/// <param name="skipscript">Script Skip State.</param>
	public void Closeup(
						object target, E_CAMERA_TARGET targettype, float speed, E_PARSER_PARAMETER_TYPE speedType,
						bool dolly,	bool track, E_CAMERA_TYPE type, E_CAMERA_TRANSITION transition,
						float adjx, float adjy, float adjz, float adjrx, float adjry, float adjrz, 
						float adjvangle, float adjpan, float adjtilt, float adjzoom, bool skipscript)
	{
		float h1rotX = 0;
		float p1tlfx = 0, p1tlfy = 0, p1tlfz = 0, p1brtx = 0, p1brty = 0, p1brtz = 0;
		float tarposx, tarposy, tarposz;
		float mposx, mposy, mposz;
		Vector3 lBase = Vector3.zero;
		Vector3 rBase = Vector3.zero;
		Vector3 zTgt  = Vector3.zero;
		Vector3 nBase = Vector3.zero;
		Vector3 tlf = Vector3.zero;
		Vector3 brt = Vector3.zero;
		float distxz;
		float czcitaY, czcitaX;
		float hldirX;
		float trgtdist, trgtdist2;
		float trbase;
		float tht;
		// Inputs are kept on the record so CalcCloseuptracking can re-aim at the same target on
		// every frame while track is set.
		cammove.closeup.target = target;
		cammove.closeup.targettype = targettype;
		cammove.closeup.speed = speed;
		cammove.closeup.speedType = speedType;
		cammove.closeup.dolly = dolly;
		cammove.closeup.track = track;
		cammove.closeup.type = type;
		cammove.closeup.adjx = adjx;
		cammove.closeup.adjy = adjy;
		cammove.closeup.adjz = adjz;
		cammove.closeup.adjrx = adjrx;
		cammove.closeup.adjry = adjry;
		cammove.closeup.adjrz = adjrz;
		cammove.closeup.adjvangle = adjvangle;
		cammove.closeup.adjpan = adjpan;
		cammove.closeup.adjtilt = adjtilt;
		cammove.closeup.adjzoom = adjzoom;
		// Marks every axis as given, so composemove writes the full pose back while the close-up
		// runs.
		initmove (E_PARSER_PARAMETER_IS.EPPI_SPECIFIED, E_PARSER_PARAMETER_IS.EPPI_SPECIFIED, E_PARSER_PARAMETER_IS.EPPI_SPECIFIED,
				  E_PARSER_PARAMETER_IS.EPPI_SPECIFIED, E_PARSER_PARAMETER_IS.EPPI_SPECIFIED, E_PARSER_PARAMETER_IS.EPPI_SPECIFIED,
				  E_PARSER_PARAMETER_IS.EPPI_SPECIFIED, speed, speedType);
		// Reads the target's bounds as six reference points: a character reports its head points,
		// and a prop's box corners are spread into the same six slots. Any other type returns
		// before a trigger is raised.
		switch (targettype) {
			case E_CAMERA_TARGET.ECT_CHARACTER:
				// trbase is the dolly distance from the target centre, trgtdist widens the framed
				// half-height and hldirX scales the pitch offset; a prop uses 1 and 0 for the last
				// two.
				trbase = 2;
				hldirX = 0.27f;
				trgtdist = 1.65f;
				TCharacter tc1;
				// A target that is not a TCharacter makes this cast throw.
				tc1 = (TCharacter)target;	// キャラ
				tc1.getHeadAlignment (ref lBase, ref rBase, ref zTgt, ref nBase, ref tlf, ref brt, ref h1rotX);
				break;
			case E_CAMERA_TARGET.ECT_PROP:
				trbase = 2;
				hldirX = 0;
				trgtdist = 1;
				TProp tp1;
				tp1 = (TProp)target;	// プロップ
				tp1.getAlignment (ref p1tlfx, ref p1tlfy, ref p1tlfz, ref p1brtx, ref p1brty, ref p1brtz, ref h1rotX);
				// Maps the box corners onto the six slots so the projection below treats a prop
				// like a head. lBase and brt are opposite corners, and their midpoint is the
				// centre.
				lBase.x = p1tlfx;
				lBase.y = p1tlfy;
				lBase.z = p1tlfz;
				rBase.x = p1tlfx;
				rBase.y = p1brty;
				rBase.z = p1brtz;
				zTgt.x = p1brtx;
				zTgt.y = p1tlfy;
				zTgt.z = p1tlfz;
				nBase.x = p1tlfx;
				nBase.y = p1tlfy;
				nBase.z = p1brtz;
				tlf.x = p1brtx;
				tlf.y = p1brty;
				tlf.z = p1tlfz;
				brt.x = p1brtx;
				brt.y = p1brty;
				brt.z = p1brtz;
				break;
			default:
				return;
		}
		// 対象のセンター
		tarposx = (lBase.x + brt.x) * 0.5f;
		// The centre is the midpoint of the opposite corners lBase and brt.
		tarposy = (lBase.y + brt.y) * 0.5f;
		tarposz = (lBase.z + brt.z) * 0.5f;
		cammove.closeup.tx = tarposx;
		cammove.closeup.ty = tarposy;
		cammove.closeup.tz = tarposz;
		// カメラ位置 
		if (dolly) {
			// Dolly places the camera trbase units from the centre along the target heading
			// h1rotX, at the centre's height (0.017453289 is π/180). For example, h1rotX 90 puts
			// the camera 2 units along +x.
			mposx = tarposx + trbase * Mathf.Sin (0.017453289f * h1rotX);
			mposy = tarposy;
			mposz = tarposz + trbase * Mathf.Cos (0.017453289f * h1rotX);
		} else {
			// Without dolly, the camera stays where it is and only turns and zooms.
			mposx = camdata.x;
			mposy = camdata.y;
			mposz = camdata.z;
		}
		// Full 3-D distance from the camera to the centre, used to turn the height difference into
		// a pitch angle.
		distxz = Mathf.Sqrt ((mposx - tarposx) * (mposx - tarposx) + (mposy - tarposy) * (mposy - tarposy) + (mposz - tarposz) * (mposz - tarposz));
		// Yaw toward the centre in degrees (57.29579 is 180/π). A centre straight ahead in −z
		// gives 0, and one along +x at equal z gives −90.
		czcitaY = -57.29579f * Mathf.Atan2 (tarposx - mposx, mposz - tarposz);
		// Pitch is asin(height difference / distance), positive when the camera is above the
		// centre. A camera sitting on the centre makes distxz zero and the result NaN.
		czcitaX = 57.29579f * Mathf.Asin ((mposy - tarposy) / distxz);
		Matrix4x4 mm;
		mm = Matrix4x4.identity;
		// mm is built by TMath from the pitch, the negated yaw and the negated camera position;
		// the six points are then passed through it and divided by their z.
		TMath.setRotationMatrixX (ref mm, czcitaX);
		TMath.setRotationMatrixY (ref mm, -czcitaY);
		TMath.setTranslationMatrix (ref mm, -mposx, -mposy, -mposz);
		Vector3 Point0r;
		Point0r = new Vector3 ();
		Vector3 Point1r;
		Point1r = new Vector3 ();
		Vector3 Point2r;
		Point2r = new Vector3 ();
		Vector3 Point3r;
		Point3r = new Vector3 ();
		Vector3 Point4r;
		Point4r = new Vector3 ();
		Vector3 Point5r;
		Point5r = new Vector3 ();
		// Copies the six reference points so they can be transformed in place.
		Point0r.x = lBase.x;
		Point0r.y = lBase.y;
		Point0r.z = lBase.z;
		Point1r.x = rBase.x;
		Point1r.y = rBase.y;
		Point1r.z = rBase.z;
		Point2r.x = zTgt.x;
		Point2r.y = zTgt.y;
		Point2r.z = zTgt.z;
		Point3r.x = nBase.x;
		Point3r.y = nBase.y;
		Point3r.z = nBase.z;
		Point4r.x = tlf.x;
		Point4r.y = tlf.y;
		Point4r.z = tlf.z;
		Point5r.x = brt.x;
		Point5r.y = brt.y;
		Point5r.z = brt.z;
		TMath.transformVect (mm, ref Point0r);
		TMath.transformVect (mm, ref Point1r);
		TMath.transformVect (mm, ref Point2r);
		TMath.transformVect (mm, ref Point3r);
		TMath.transformVect (mm, ref Point4r);
		TMath.transformVect (mm, ref Point5r);
		// The arrays hold eight entries, but only the first six are filled and scanned.
		float[] per_x = new float[8];
		float[] per_y = new float[8];
		// Perspective divide: each point becomes x/z and y/z, its offset on a plane one unit along
		// the view axis.
		per_x [0] = Point0r.x / Point0r.z;
		per_y [0] = Point0r.y / Point0r.z;
		per_x [1] = Point1r.x / Point1r.z;
		per_y [1] = Point1r.y / Point1r.z;
		per_x [2] = Point2r.x / Point2r.z;
		per_y [2] = Point2r.y / Point2r.z;
		per_x [3] = Point3r.x / Point3r.z;
		per_y [3] = Point3r.y / Point3r.z;
		per_x [4] = Point4r.x / Point4r.z;
		per_y [4] = Point4r.y / Point4r.z;
		per_x [5] = Point5r.x / Point5r.z;
		per_y [5] = Point5r.y / Point5r.z;
		float paa, pab, pac;
		// Seeds the running maximum (paa for x, pac for y) and minimum (pab, pad) with ±1e10 so
		// the first point replaces them.
		paa = pac = -10000000000.0f;
		float pad;
		pab = pad = 10000000000.0f;
		for (int i = 0; i < 6; i++) {
			if (per_x [i] > paa)
				paa = per_x [i];
			if (per_x [i] < pab)
				pab = per_x [i];
			if (per_y [i] > pac)
				pac = per_y [i];
			if (per_y [i] < pad)
				pad = per_y [i];
		}
		float muabs;
		// muabs is the largest horizontal offset on either side and mdabs the largest vertical
		// one, so the frame is sized symmetrically about the view axis.
		if (Mathf.Abs(pab) > Mathf.Abs(paa)) {
			muabs = Mathf.Abs(pab);
		} else {
			muabs = Mathf.Abs(paa);
		}
		float mdabs;
		if (Mathf.Abs(pad) > Mathf.Abs(pac)) {
			mdabs = Mathf.Abs(pad);
		} else {
			mdabs = Mathf.Abs(pac);
		}
		float dhalf;
		// dhalf is the half-height to frame. It is the vertical extent, unless the horizontal one
		// divided by 1.3333334 is larger. For example, muabs 0.4 and mdabs 0.2 give 0.267 < 0.4,
		// so dhalf = 0.4/1.333 = 0.3.
		if (mdabs * 1.3333334f > muabs) {
			dhalf = mdabs;
		} else {
			dhalf = muabs / 1.3333334f;
		}
		// trgtdist adds margin; for a character, 0.3 becomes 0.495.
		dhalf *= trgtdist;
		// atan2(1, dhalf) equals 90° − atan(dhalf), so this stores 180° − 2·atan(dhalf); the zoom
		// step below takes the complement again. For example, dhalf 0.5 gives 126.87°.
		trgtdist2 = 57.29579f * Mathf.Atan2 (1, dhalf) * 2;
		// Pitch offset atan(dhalf·hldirX) in degrees, kept in rxoffset so tracking can reapply it;
		// it is 0 for props because hldirX is 0.
		tht = 57.29579f * Mathf.Atan2 (dhalf * hldirX, 1);
		cammove.closeup.rxoffset = tht;
		cammove.closeup.rx = czcitaX + tht;
		cammove.closeup.ry = czcitaY;
		cammove.closeup.rz = 0;
		cammove.closeup.x = mposx;
		cammove.closeup.y = mposy;
		cammove.closeup.z = mposz;
		cammove.closeup.vangle = trgtdist2;
		// The pre values hold the aim before any adjustment; CalcCloseuptracking compares a fresh
		// aim against them to decide whether to re-aim.
		cammove.closeup.prerx = cammove.closeup.rx;
		cammove.closeup.prery = cammove.closeup.ry;
		cammove.closeup.prerz = cammove.closeup.rz;
		// Each adj value is a plain offset added to the computed pose.
		cammove.closeup.x += adjx;	// adjustment
		cammove.closeup.y += adjy;
		cammove.closeup.z += adjz;
		cammove.closeup.rx += adjrx;
		cammove.closeup.ry += adjry;
		cammove.closeup.rz += adjrz;
		cammove.closeup.vangle += adjvangle;
		// Net result is 2·atan(dhalf/adjzoom) when adjvangle is 0. For dhalf 0.5, adjzoom 1 turns
		// 126.87° back into 53.13° and adjzoom 2 gives 28.07°, while adjzoom 0 yields 180°. destf
		// keeps the result for tracking.
		cammove.closeup.vangle = destf = 114.59156f * Mathf.Atan2(1, Mathf.Tan(0.5f * Mathf.Deg2Rad * cammove.closeup.vangle) * adjzoom);

		// Tilt and pan shift the aim by fractions of the view: adjtilt multiplies the vertical
		// angle, and adjpan multiplies the horizontal angle destfh.
		cammove.closeup.rx += cammove.closeup.vangle * adjtilt;
		destfh = 114.59156f * Mathf.Atan2(1.3333334f * Mathf.Tan(0.5f * Mathf.Deg2Rad * cammove.closeup.vangle), 1);
		cammove.closeup.ry -= destfh * adjpan;
		// Adds 180 to the yaw; CalcCloseuptracking and CalcCatch add the same 180 to their yaw.
		cammove.closeup.ry += 180;
		// Normally the pose is handed to calccamera through the trigger; when skipping, it is
		// written straight into camdata. track was stored above in both cases, so tracking still
		// runs after a skip.
		if (!skipscript) {
			cammove.closeup.trigger = true;
			cammove.closeup.status = true;
			cammove.move.type = type;
			cammove.move.speed = speed;
			cammove.closeup.transition = transition;
		} else {
			camdata.x = cammove.closeup.x;
			camdata.y = cammove.closeup.y;
			camdata.z = cammove.closeup.z;
			camdata.rx = cammove.closeup.rx;
			camdata.ry = cammove.closeup.ry;
			camdata.rz = cammove.closeup.rz;
			camdata.vangle = cammove.closeup.vangle;
			cammove.closeup.status = false;
		}
	} // Closeup

	public void setCloseupAsync(bool wait) {
		cammove.closeup.wait = wait;
	}

	public bool getCloseupAsync() {
		return cammove.closeup.wait;
	}

	public bool getStatusCloseup() {
		return cammove.closeup.status;
	}

	/// <summary>
	/// カメラを２ショットにする.
	/// </summary>
	/// <returns>The twoshot.</returns>
	/// <param name="target1">Target1.</param>
	/// <param name="target2">Target2.</param>
	/// <param name="targettype1">Target Type1.</param>
	/// <param name="targettype2">Target Type2.</param>
	/// <param name="speed">The move speed.</param>
	/// <param name="speedType">Speed Type.</param>
	/// <param name="dolly">The move mode.</param>
	/// <param name="track">The track setting.</param>
	/// <param name="type">The move type.</param>
	/// <param name="transition">The move transition.</param>
	/// <param name="adjx">Adjust X.</param>
	/// <param name="adjy">Adjust Y.</param>
	/// <param name="adjz">Adjust Z.</param>
	/// <param name="adjrx">Adjust RotationX.</param>
	/// <param name="adjry">Adjust RotationY.</param>
	/// <param name="adjrz">Adjust RotationZ.</param>
	/// <param name="adjvangle">Adjust FieldOfView.</param>
	/// <param name="adjpan">Adjust Pan.</param>
	/// <param name="adjtilt">Adjust Tilt.</param>
	/// <param name="adjzoom">Adjust Zoom.</param>
	/// <param name="skipscript">Script Skip State.</param>
	public void Twoshot(
						object target1, object target2, E_CAMERA_TARGET targettype1, E_CAMERA_TARGET targettype2,
						float speed, E_PARSER_PARAMETER_TYPE speedType,
						bool dolly, bool track,
						E_CAMERA_TYPE type, E_CAMERA_TRANSITION transition,
			 			float adjx, float adjy, float adjz, float adjrx, float adjry, float adjrz, 
			 			float adjvangle, float adjpan, float adjtilt, float adjzoom, bool skipscript)
	{
		float h1rotX = 0;
		float p1tlfx = 0, p1tlfy = 0, p1tlfz = 0, p1brtx = 0, p1brty = 0, p1brtz = 0;
		float h2rotX = 0;
		float p2tlfx = 0, p2tlfy = 0, p2tlfz = 0, p2brtx = 0, p2brty = 0, p2brtz = 0;
		Vector3 lBase1 = Vector3.zero;
		Vector3 rBase1 = Vector3.zero;
		Vector3 zTgt1  = Vector3.zero;
		Vector3 nBase1 = Vector3.zero;
		Vector3 tlf1 = Vector3.zero;
		Vector3 brt1 = Vector3.zero;
		Vector3 lBase2 = Vector3.zero;
		Vector3 rBase2 = Vector3.zero;
		Vector3 zTgt2  = Vector3.zero;
		Vector3 nBase2 = Vector3.zero;
		Vector3 tlf2 = Vector3.zero;
		Vector3 brt2 = Vector3.zero;
		// Inputs are kept on the record so CalcTwoshottracking can re-aim at both targets on every
		// frame while track is set.
		cammove.twoshot.target1 = target1;
		cammove.twoshot.target2 = target2;
		cammove.twoshot.targettype1 = targettype1;
		cammove.twoshot.targettype2 = targettype2;
		cammove.twoshot.speed = speed;
		cammove.twoshot.speedType = speedType;
		cammove.twoshot.dolly = dolly;
		cammove.twoshot.track = track;
		cammove.twoshot.type = type;
		cammove.twoshot.adjx = adjx;
		cammove.twoshot.adjy = adjy;
		cammove.twoshot.adjz = adjz;
		cammove.twoshot.adjrx = adjrx;
		cammove.twoshot.adjry = adjry;
		cammove.twoshot.adjrz = adjrz;
		cammove.twoshot.adjvangle = adjvangle;
		cammove.twoshot.adjpan = adjpan;
		cammove.twoshot.adjtilt = adjtilt;
		cammove.twoshot.adjzoom = adjzoom;
		initmove (E_PARSER_PARAMETER_IS.EPPI_SPECIFIED, E_PARSER_PARAMETER_IS.EPPI_SPECIFIED, E_PARSER_PARAMETER_IS.EPPI_SPECIFIED,
				  E_PARSER_PARAMETER_IS.EPPI_SPECIFIED, E_PARSER_PARAMETER_IS.EPPI_SPECIFIED, E_PARSER_PARAMETER_IS.EPPI_SPECIFIED,
				  E_PARSER_PARAMETER_IS.EPPI_SPECIFIED, speed, speedType);
		// Both targets are read the same way as in Closeup; an unsupported type for either returns
		// before a trigger is raised.
		switch (targettype1) {
			case E_CAMERA_TARGET.ECT_CHARACTER:
				TCharacter tc1;
				tc1 = (TCharacter)target1;	// キャラ
				tc1.getHeadAlignment (ref lBase1, ref rBase1, ref zTgt1, ref nBase1, ref tlf1, ref brt1, ref h1rotX);
				break;
			case E_CAMERA_TARGET.ECT_PROP:
				TProp tp1;
				tp1 = (TProp)target1;	// プロップ
				tp1.getAlignment (ref p1tlfx, ref p1tlfy, ref p1tlfz, ref p1brtx, ref p1brty, ref p1brtz, ref h1rotX);
				lBase1.x = p1tlfx;
				lBase1.y = p1tlfy;
				lBase1.z = p1tlfz;
				rBase1.x = p1tlfx;
				rBase1.y = p1brty;
				rBase1.z = p1brtz;
				zTgt1.x = p1brtx;
				zTgt1.y = p1tlfy;
				zTgt1.z = p1tlfz;
				nBase1.x = p1tlfx;
				nBase1.y = p1tlfy;
				nBase1.z = p1brtz;
				tlf1.x = p1brtx;
				tlf1.y = p1brty;
				tlf1.z = p1tlfz;
				brt1.x = p1brtx;
				brt1.y = p1brty;
				brt1.z = p1brtz;
				break;
			default:
				return;
		}
		switch (targettype2) {
			case E_CAMERA_TARGET.ECT_CHARACTER:
				TCharacter tc2;
				tc2 = (TCharacter)target2;	// キャラ
				tc2.getHeadAlignment (ref lBase2, ref rBase2, ref zTgt2, ref nBase2, ref tlf2, ref brt2, ref h2rotX);
				break;
			case E_CAMERA_TARGET.ECT_PROP:
				TProp tp2;
				tp2 = (TProp)target2;	// プロップ
				tp2.getAlignment (ref p2tlfx, ref p2tlfy, ref p2tlfz, ref p2brtx, ref p2brty, ref p2brtz, ref h2rotX);
				lBase2.x = p2tlfx;
				lBase2.y = p2tlfy;
				lBase2.z = p2tlfz;
				rBase2.x = p2tlfx;
				rBase2.y = p2brty;
				rBase2.z = p2brtz;
				zTgt2.x = p2brtx;
				zTgt2.y = p2tlfy;
				zTgt2.z = p2tlfz;
				nBase2.x = p2tlfx;
				nBase2.y = p2tlfy;
				nBase2.z = p2brtz;
				tlf2.x = p2brtx;
				tlf2.y = p2brty;
				tlf2.z = p2tlfz;
				brt2.x = p2brtx;
				brt2.y = p2brty;
				brt2.z = p2brtz;
				break;
			default:
				return;
		}
		float hax, hay, haz;
		float fbx, fby, fbz;
		float _tarposx, tlfw, tlfh;
		float tarposx, tarposy, tarposz, mposx, mposy, mposz;
		float czcitaY, czcitaX;
		hax = (lBase1.x + brt1.x) * 0.5f;		// 1つ目の対象のセンター
		hay = (lBase1.y + brt1.y) * 0.5f;
		haz = (lBase1.z + brt1.z) * 0.5f;
		fbx = (lBase2.x + brt2.x) * 0.5f;		// 2つ目の対象のセンター
		fby = (lBase2.y + brt2.y) * 0.5f;
		fbz = (lBase2.z + brt2.z) * 0.5f;
		// BASE
		tarposx = (hax + fbx) * 0.5f;
		// The framing base is the midpoint between the two target centres.
		tarposy = (hay + fby) * 0.5f;
		tarposz = (haz + fbz) * 0.5f;
		// tlfw is the distance between the two centres, and tlfh the larger y extent (brt.y −
		// lBase.y) of the two targets; both size the dolly position.
		tlfw = Mathf.Sqrt ((hax - fbx) * (hax - fbx) + (hay - fby) * (hay - fby) + (haz - fbz) * (haz - fbz));
		float ty1, ty2;
		ty1 = brt1.y - lBase1.y;
		ty2 = brt2.y - lBase2.y;
		if (ty1 > ty2) {
			tlfh = ty1;
		} else {
			tlfh = ty2;
		}
		// Dolly puts the camera 2·tlfw along +z from the midpoint and 0.3·tlfh below it. For
		// example, centres 1 apart and a height of 0.25 give an offset of (0, −0.075, +2).
		if (dolly) {
			mposx = tarposx;
			mposy = tarposy - 0.3f * tlfh;
			mposz = tarposz + 2 * tlfw;
		} else {
			mposx = camdata.x;
			mposy = camdata.y;
			mposz = camdata.z;
		}
		// Same yaw and pitch construction as Closeup, aimed at the midpoint.
		_tarposx = Mathf.Sqrt ((mposx - tarposx) * (mposx - tarposx) + (mposy - tarposy) * (mposy - tarposy) + (mposz - tarposz) * (mposz - tarposz));
		czcitaY = -57.29579f * Mathf.Atan2 (tarposx - mposx, mposz - tarposz);
		czcitaX = 57.29579f * Mathf.Asin ((mposy - tarposy) / _tarposx);
		Matrix4x4 mm;
		mm = Matrix4x4.identity;
		TMath.setRotationMatrixX (ref mm, czcitaX);
		TMath.setRotationMatrixY (ref mm, -czcitaY);
		TMath.setTranslationMatrix (ref mm, -mposx, -mposy, -mposz);
		Vector3 Point0r;
		Point0r = new Vector3 ();
		Vector3 Point1r;
		Point1r = new Vector3 ();
		Vector3 Point2r;
		Point2r = new Vector3 ();
		Vector3 Point3r;
		Point3r = new Vector3 ();
		Vector3 Point4r;
		Point4r = new Vector3 ();
		Vector3 Point5r;
		Point5r = new Vector3 ();
		Vector3 Point6r;
		Point6r = new Vector3 ();
		Vector3 Point7r;
		Point7r = new Vector3 ();
		Vector3 Point8r;
		Point8r = new Vector3 ();
		Vector3 Point9r;
		Point9r = new Vector3 ();
		Vector3 Point10r;
		Point10r = new Vector3 ();
		Vector3 Point11r;
		Point11r = new Vector3 ();
		// All twelve points, six per target, are projected so the frame covers both targets.
		Point0r.x = lBase1.x;
		Point0r.y = lBase1.y;
		Point0r.z = lBase1.z;
		Point1r.x = rBase1.x;
		Point1r.y = rBase1.y;
		Point1r.z = rBase1.z;
		Point2r.x = zTgt1.x;
		Point2r.y = zTgt1.y;
		Point2r.z = zTgt1.z;
		Point3r.x = nBase1.x;
		Point3r.y = nBase1.y;
		Point3r.z = nBase1.z;
		Point4r.x = tlf1.x;
		Point4r.y = tlf1.y;
		Point4r.z = tlf1.z;
		Point5r.x = brt1.x;
		Point5r.y = brt1.y;
		Point5r.z = brt1.z;
		Point6r.x = lBase2.x;
		Point6r.y = lBase2.y;
		Point6r.z = lBase2.z;
		Point7r.x = rBase2.x;
		Point7r.y = rBase2.y;
		Point7r.z = rBase2.z;
		Point8r.x = zTgt2.x;
		Point8r.y = zTgt2.y;
		Point8r.z = zTgt2.z;
		Point9r.x = nBase2.x;
		Point9r.y = nBase2.y;
		Point9r.z = nBase2.z;
		Point10r.x = tlf2.x;
		Point10r.y = tlf2.y;
		Point10r.z = tlf2.z;
		Point11r.x = brt2.x;
		Point11r.y = brt2.y;
		Point11r.z = brt2.z;
		TMath.transformVect (mm, ref Point0r);
		TMath.transformVect (mm, ref Point1r);
		TMath.transformVect (mm, ref Point2r);
		TMath.transformVect (mm, ref Point3r);
		TMath.transformVect (mm, ref Point4r);
		TMath.transformVect (mm, ref Point5r);
		TMath.transformVect (mm, ref Point6r);
		TMath.transformVect (mm, ref Point7r);
		TMath.transformVect (mm, ref Point8r);
		TMath.transformVect (mm, ref Point9r);
		TMath.transformVect (mm, ref Point10r);
		TMath.transformVect (mm, ref Point11r);
		float[] per_x = new float[12];
		float[] per_y = new float[12];
		per_x [0] = Point0r.x / Point0r.z;
		per_y [0] = Point0r.y / Point0r.z;
		per_x [1] = Point1r.x / Point1r.z;
		per_y [1] = Point1r.y / Point1r.z;
		per_x [2] = Point2r.x / Point2r.z;
		per_y [2] = Point2r.y / Point2r.z;
		per_x [3] = Point3r.x / Point3r.z;
		per_y [3] = Point3r.y / Point3r.z;
		per_x [4] = Point4r.x / Point4r.z;
		per_y [4] = Point4r.y / Point4r.z;
		per_x [5] = Point5r.x / Point5r.z;
		per_y [5] = Point5r.y / Point5r.z;
		per_x [6] = Point6r.x / Point6r.z;
		per_y [6] = Point6r.y / Point6r.z;
		per_x [7] = Point7r.x / Point7r.z;
		per_y [7] = Point7r.y / Point7r.z;
		per_x [8] = Point8r.x / Point8r.z;
		per_y [8] = Point8r.y / Point8r.z;
		per_x [9] = Point9r.x / Point9r.z;
		per_y [9] = Point9r.y / Point9r.z;
		per_x [10] = Point10r.x / Point10r.z;
		per_y [10] = Point10r.y / Point10r.z;
		per_x [11] = Point11r.x / Point11r.z;
		per_y [11] = Point11r.y / Point11r.z;
		float paa, pab, pac, pad;
		paa = pac = -10000000000.0f;
		pab = pad = 10000000000.0f;
		// Running extremes over both targets; the seeds are the same ±1e10 as in Closeup.
		for (int i = 0; i < 12; i++) {
			if (per_x [i] > paa)
				paa = per_x [i];
			if (per_x [i] < pab)
				pab = per_x [i];
			if (per_y [i] > pac)
				pac = per_y [i];
			if (per_y [i] < pad)
				pad = per_y [i];
		}
		float ewid, ehei;
		// Total projected width and height of the two targets together, measured edge to edge
		// rather than from the axis.
		ewid = Mathf.Abs (paa - pab);
		ehei = Mathf.Abs (pac - pad);
		float dosa;
		int pret;
		pret = 1;
		// pret 1 means height governs (height × 1.3333334 exceeds width) and pret 2 means width
		// governs; dosa is the governing extent.
		if (ehei * 1.3333334f > ewid) {
			pret = 1;
			dosa = ehei;
		} else {
			pret = 2;
			dosa = ewid;
		}
		float ctrltxa;
		ctrltxa = 0;
		float tetaX, tetaITI, m1dist, P1dist, P2dist;
		tetaX = tetaITI = m1dist = P1dist = P2dist = 0;
		float ctrltxb, ctrltxc, fov1, fov2;
		ctrltxb = ctrltxc = fov1 = fov2 = 0;
		float itxa, itxbm;
		itxa = itxbm = 0;
		// Width case: P2dist and P1dist are the ray lengths to the left (pab) and right (paa)
		// edges on the unit plane, and m1dist is the gap between them, so the law of cosines gives
		// the horizontal angle fov2. For example, pab −0.5 and paa 0.5 give 1.118 each, cos 0.6
		// and fov2 53.13°.
		if (pret == 2) {
			m1dist = dosa;
			P2dist = Mathf.Sqrt (pab * pab + 1);
			P1dist = Mathf.Sqrt (paa * paa + 1);
			itxa = (P2dist * P2dist + P1dist * P1dist - m1dist * m1dist) / (2 * P2dist * P1dist);
			fov2 = 57.29579f * Mathf.Acos (itxa);
			fov1 = 114.59156f * Mathf.Atan2 (Mathf.Tan (0.5f * Mathf.Deg2Rad * fov2) / 1.3333334f, 1);
			// tetaX turns the yaw to the middle of the horizontal span, atan(pab) + fov2/2; in the
			// symmetric example this is −26.57° + 26.57° = 0.
			tetaX = 57.29579f * Mathf.Atan2 (pab, 1) + fov2 * 0.5f;
			ctrltxb = Mathf.Tan (0.017453289f * fov1);
			itxbm = -pad - pac;
			// ctrltxc combines tan(fov1) with itxbm, the negated sum of the top and bottom
			// offsets, in closed form. Its arctangent tetaITI is subtracted from half of fov1 to
			// give the pitch correction ctrltxa.
			ctrltxc = (-2 + ctrltxb * itxbm + Mathf.Sqrt (4 + ctrltxb * itxbm + 4 * ctrltxb * ctrltxb)) / (2 * ctrltxb);
			tetaITI = 57.29579f * Mathf.Atan2 (ctrltxc, 1);
			ctrltxa = fov1 * 0.5f - tetaITI;
		} else {
			// Height case mirrors the width case with the vertical edges pad and pac: fov1 is the
			// vertical angle, fov2 the horizontal one via the 1.3333334 factor, and the roles of
			// the yaw and pitch corrections swap.
			m1dist = dosa;
			P2dist = Mathf.Sqrt (pad * pad + 1);
			P1dist = Mathf.Sqrt (pac * pac + 1);
			itxa = (P2dist * P2dist + P1dist * P1dist - m1dist * m1dist) / (2 * P2dist * P1dist);
			fov1 = 57.29579f * Mathf.Acos (itxa);
			fov2 = 114.59156f * Mathf.Atan2 (1.3333334f * Mathf.Tan (0.5f * Mathf.Deg2Rad * fov1), 1);
			ctrltxa = 57.29579f * Mathf.Atan2 (pad, 1) + fov1 * 0.5f;
			ctrltxb = Mathf.Tan (0.017453289f * fov2);
			itxbm = -pab - paa;
			ctrltxc = (-2 + ctrltxb * itxbm + Mathf.Sqrt (4 + ctrltxb * itxbm + 4 * ctrltxb * ctrltxb)) / (2 * ctrltxb);
			tetaITI = 57.29579f * Mathf.Atan2 (ctrltxc, 1);
			tetaX = fov2 * 0.5f - tetaITI;
		}
		// Widens the vertical angle by dividing its half-angle tangent by 0.75, so 53.13° becomes
		// 2·atan(0.5/0.75) = 67.38°.
		fov1 = 114.59156f * Mathf.Atan2 (Mathf.Tan (0.5f * Mathf.Deg2Rad * fov1) / 0.75f, 1);
		float tetaXkei;
		// Pitch offset of 13% of that angle. It is kept with the yaw and pitch corrections so
		// CalcTwoshottracking can reapply all three.
		tetaXkei = fov1 * 0.13f;
		cammove.twoshot.rxoffset = tetaXkei;
		cammove.twoshot.hoseix = tetaX;
		cammove.twoshot.hoseiy = ctrltxa;
		cammove.twoshot.rx = czcitaX + ctrltxa + tetaXkei;
		cammove.twoshot.ry = czcitaY + tetaX;
		// Here the 180 is added before the adjustments, while Closeup adds it after them; the sum
		// is the same.
		cammove.twoshot.ry += 180;
		cammove.twoshot.rz = 0;
		cammove.twoshot.x = mposx;
		cammove.twoshot.y = mposy;
		cammove.twoshot.z = mposz;
		cammove.twoshot.vangle = fov1;
		cammove.twoshot.x += adjx;
		cammove.twoshot.y += adjy;
		cammove.twoshot.z += adjz;
		cammove.twoshot.rx += adjrx;
		cammove.twoshot.ry += adjry;
		cammove.twoshot.rz += adjrz;
		cammove.twoshot.vangle += adjvangle;
		// Unlike Closeup, zoom divides the half-angle tangent directly: adjzoom 2 on 67.38° gives
		// 2·atan(0.333) = 36.87°, and adjzoom 0 gives 180°.
		cammove.twoshot.vangle = destf = 114.59156f * Mathf.Atan2(Mathf.Tan(0.5f * Mathf.Deg2Rad * cammove.twoshot.vangle) / adjzoom, 1);
		cammove.twoshot.rx += cammove.twoshot.vangle * adjtilt;
		// destfh is the horizontal angle from the zoomed vertical one, kept for pan here and for
		// the yaw dead zone in tracking.
		destfh = 114.59156f * Mathf.Atan2(1.3333334f * Mathf.Tan(0.5f * Mathf.Deg2Rad * cammove.twoshot.vangle), 1);
		cammove.twoshot.ry -= destfh * adjpan;
		// Trigger and skip handling match Closeup; the track flag stored above still drives
		// CalcTwoshottracking either way.
		if (!skipscript) {
			cammove.twoshot.trigger = true;
			cammove.twoshot.status = true;
			cammove.twoshot.speed = speed;
			cammove.twoshot.type = type;
			cammove.twoshot.transition = transition;
		} else {
			camdata.x = cammove.twoshot.x;
			camdata.y = cammove.twoshot.y;
			camdata.z = cammove.twoshot.z;
			camdata.rx = cammove.twoshot.rx;
			camdata.ry = cammove.twoshot.ry;
			camdata.rz = cammove.twoshot.rz;
			camdata.vangle = cammove.twoshot.vangle;
			cammove.twoshot.trigger = false;
			cammove.twoshot.status = false;
		}
	} // Twoshot

	public void setTwoshotAsync(bool wait) {
		cammove.twoshot.wait = wait;
	}

	public bool getTwoshotAsync() {
		return cammove.twoshot.wait;
	}

	public bool getStatusTwoshot() {
		return cammove.twoshot.status;
	}

	/// <summary>
	/// カメラをキャラクターやプロップを一通り映す.
	/// </summary>
	/// <returns>The catch.</returns>
	/// <param name="target">The object character or prop.</param>
	/// <param name="targettype">Target Type.</param>
	/// <param name="dolly">The move mode.</param>
	/// <param name="speed">The move speed.</param>
	/// <param name="speedType">Speed Type.</param>
	/// <param name="track">The track setting.</param>
	/// <param name="adjx">Adjust X.</param>
	/// <param name="adjy">Adjust Y.</param>
	/// <param name="adjz">Adjust Z.</param>
	/// <param name="adjrx">Adjust RotationX.</param>
	/// <param name="adjry">Adjust RotationY.</param>
	/// <param name="adjrz">Adjust RotationZ.</param>
	/// <param name="adjvangle">Adjust FieldOfView.</param>
	/// <param name="skipscript">Script Skip State.</param>
	public void Catch(
						object target, E_CAMERA_TARGET targettype, bool dolly,
						float speed, E_PARSER_PARAMETER_TYPE speedType, bool track,
						float adjx, float adjy, float adjz, float adjrx, float adjry, float adjrz, 
						float adjvangle, bool skipscript)
	{
		// The trigger is raised up front, so calccamera reruns initCalcCatch, initServo and
		// CalcCatch and rebuilds this target from the pose of that frame.
		cammove.scatch.trigger = true;
		cammove.scatch.status = true;
		cammove.scatch.speed = speed;
		cammove.scatch.speedType = speedType;
		cammove.scatch.target = target;
		cammove.scatch.targettype = targettype;
		cammove.scatch.dolly = dolly;
		cammove.scatch.track = track;
		cammove.scatch.adjx = adjx;
		cammove.scatch.adjy = adjy;
		cammove.scatch.adjz = adjz;
		cammove.scatch.adjrx = adjrx;
		cammove.scatch.adjry = adjry;
		cammove.scatch.adjrz = adjrz;
		cammove.scatch.adjvangle = adjvangle;
		initmove (E_PARSER_PARAMETER_IS.EPPI_SPECIFIED, E_PARSER_PARAMETER_IS.EPPI_SPECIFIED, E_PARSER_PARAMETER_IS.EPPI_SPECIFIED,
				  E_PARSER_PARAMETER_IS.EPPI_SPECIFIED, E_PARSER_PARAMETER_IS.EPPI_SPECIFIED, E_PARSER_PARAMETER_IS.EPPI_SPECIFIED,
				  E_PARSER_PARAMETER_IS.EPPI_SPECIFIED, speed, speedType);
		// Seeds the catch target from the current pose; CalcCatch then turns it toward the target
		// and adds the adjustments.
		initCalcCatch (cammove.scatch.target);
		initServo ();
		CalcCatch (cammove.scatch.target, cammove.scatch.dolly, cammove.scatch.adjx, cammove.scatch.adjy, 
				   cammove.scatch.adjz, cammove.scatch.adjrx, cammove.scatch.adjry, cammove.scatch.adjrz, cammove.scatch.adjvangle);
		// Skipping copies the result into camdata and clears both flags so calccamera does not
		// redo it.
		if (skipscript) {
			camdata.x = cammove.scatch.x;
			camdata.y = cammove.scatch.y;
			camdata.z = cammove.scatch.z;
			camdata.rx = cammove.scatch.rx;
			camdata.ry = cammove.scatch.ry;
			camdata.rz = cammove.scatch.rz;
			camdata.vangle = cammove.scatch.vangle;
			cammove.scatch.status = false;
			cammove.scatch.trigger = false;
		}
	} // Catch

	/// <summary>
	/// Stores the wait flag on the catch record; in this class it is only read back by
	/// getCatchAsync.
	/// </summary>
	public void setCatchAsync(bool wait) {
		cammove.scatch.wait = wait;
	}

	public bool getCatchAsync() {
		return cammove.scatch.wait;
	}

	public bool getStatusCatch() {
		return cammove.scatch.status;
	}

	/// <summary>
	/// カメラを公転させる.
	/// </summary>
	/// <returns>The revolve.</returns>
	/// <param name="x">The x coordinate.</param>
	/// <param name="y">The y coordinate.</param>
	/// <param name="z">The z coordinate.</param>
	/// <param name="ry">公転角度を指定する.</param>
	/// <param name="speed">The revolve speed.</param>
	/// <param name="m_SkipScript">Script Skip State.</param>
	public void Revolve(float x, float y, float z, float ry, float speed, bool m_SkipScript)
	{
		// Only records the orbit point, angle and speed. The next calccamera calls initRevolve
		// with the camera's current position, and the orbit changes x, z and yaw but never y.
		cammove.revolve.trigger = true;
		cammove.revolve.status = true;
		cammove.revolve.x = x;
		cammove.revolve.y = y;
		cammove.revolve.z = z;
		cammove.revolve.ry = ry;
		cammove.revolve.speed = speed;

	} // Revolve

	/// <summary>
	/// Uses the centre of the target's bounds as the orbit point.
	/// </summary>
	public void Revolve(object target, E_CAMERA_TARGET targettype, float ry, float speed, bool m_SkipScript)
	{
		float tlfx = 0, tlfy = 0, tlfz = 0, brtx = 0, brty = 0, brtz = 0, rotX = 0;
		Vector3 lBase = Vector3.zero;
		Vector3 rBase = Vector3.zero;
		Vector3 zTgt  = Vector3.zero;
		Vector3 nBase = Vector3.zero;
		Vector3 tlf = Vector3.zero;
		Vector3 brt = Vector3.zero;

		// The trigger is raised before the type check, so an unsupported type still starts an
		// orbit around the point stored by the previous Revolve.
		cammove.revolve.trigger = true;
		cammove.revolve.status = true;
		cammove.revolve.ry = ry;
		cammove.revolve.speed = speed;
		switch (targettype) {
			case E_CAMERA_TARGET.ECT_CHARACTER:
				TCharacter tc;
				tc = (TCharacter)target;	// キャラ
				tc.getHeadAlignment (ref lBase, ref rBase, ref zTgt, ref nBase, ref tlf, ref brt, ref rotX);
				break;
			case E_CAMERA_TARGET.ECT_PROP:
				TProp tp;
				tp = (TProp)target;	// プロップ
				tp.getAlignment (ref tlfx, ref tlfy, ref tlfz, ref brtx, ref brty, ref brtz, ref rotX);
				lBase.x = tlfx;
				lBase.y = tlfy;
				lBase.z = tlfz;
				rBase.x = tlfx;
				rBase.y = brty;
				rBase.z = brtz;
				zTgt.x = brtx;
				zTgt.y = tlfy;
				zTgt.z = tlfz;
				nBase.x = tlfx;
				nBase.y = tlfy;
				nBase.z = brtz;
				tlf.x = brtx;
				tlf.y = brty;
				tlf.z = tlfz;
				brt.x = brtx;
				brt.y = brty;
				brt.z = brtz;
				break;
			default:
				return;
		}
		cammove.revolve.x = (lBase.x + brt.x) * 0.5f;
		cammove.revolve.y = (lBase.y + brt.y) * 0.5f;
		cammove.revolve.z = (lBase.z + brt.z) * 0.5f;

	} // Revolve

	/// <summary>
	/// Stores the wait flag on the revolve record; in this class it is only read back by
	/// getRevolveAsync.
	/// </summary>
	public void setRevolveAsync(bool wait) {
		cammove.revolve.wait = wait;
	}

	public bool getRevolveAsync() {
		return cammove.revolve.wait;
	}

	public bool getStatusRevolve() {
		return cammove.revolve.status;
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	void Update ()
	{
		// The pose is stepped first and then pushed to the transform, so a command issued before
		// this Update shows in the same frame.
		vrate = Time.deltaTime * 60.0f;
		calccamera ();
		setcamdata2unitynode ();
		// m_timer counts up only after initServo or initHumanlike seeded it with a nonzero frame
		// time; finishing resets it to 0.
		if (m_timer != 0) {
			m_timer += Time.deltaTime;
		}
	} // Update

	/// <summary>
	/// setcamdata2unitynodeメソッドcamdataを入れたtransform情報にセットにセットする.
	/// </summary>
	public void setcamdata2unitynode ()
	{
		// set the transform values to unity nodes
		thisparent.transform.localPosition = new Vector3 (camdata.x, camdata.y, camdata.z);

		// 回転はZ、X、Yの順で回す You-Pitch-Roll
		thisparent.transform.localRotation = Quaternion.AngleAxis (camdata.ry, new Vector3 (0.0f, 1.0f, 0.0f)) *
		                                     Quaternion.AngleAxis (camdata.rx, new Vector3 (1.0f, 0.0f, 0.0f)) *
		                                     Quaternion.AngleAxis (camdata.rz, new Vector3 (0.0f, 0.0f, 1.0f));

		// vangle
		if (camdata.vangle != camdata.vangle) {
			// Only NaN differs from itself, so a NaN field of view falls back to the minimum.
			camdata.vangle = CAMERA_VANGLE_MIN;
		}
		// Clamped to the range CAMERA_VANGLE_MIN to CAMERA_VANGLE_MAX, 1 to 179 by default. The
		// value is written back to camdata, so motions continue from it.
		if (camdata.vangle > CAMERA_VANGLE_MAX) {
			camdata.vangle = CAMERA_VANGLE_MAX;	// limit
		}
		if (camdata.vangle < CAMERA_VANGLE_MIN) {
			camdata.vangle = CAMERA_VANGLE_MIN;	// limit
		}
		GetComponent<Camera> ().fieldOfView = camdata.vangle;
		// Forced to 0.3 on every frame, so a nearClipPlane set by EditCamera lasts only until the
		// next Update.
		GetComponent<Camera> ().nearClipPlane = 0.3f;
	} // setcamdata2unitynode

	/// <summary>
	/// calccameraメソッドカメラ座標の再計算を行うメソッド.
	/// </summary>
	public void calccamera ()
	{
		// Triggers are handled in a fixed order (move, closeup, twoshot, catch, revolve), and each
		// clears the others' status. When several fire in one frame, the last one in that order is
		// left running.
		if (cammove.move.trigger) {
			cammove.move.trigger = false;
			cammove.closeup.status = false;
			cammove.twoshot.status = false;
			cammove.scatch.status = false;
			cammove.closeup.track = false;
			cammove.twoshot.track = false;
			cammove.scatch.track = false;
			cammove.revolve.status = false;
			// An immediate transition jumps to the target and ends the motion here; the init below
			// still runs but no step follows, because move.status is already false.
			if (cammove.move.transition == E_CAMERA_TRANSITION.ECT_IMMEDIATE) {
				camdata.x = cammove.move.x;
				camdata.y = cammove.move.y;
				camdata.z = cammove.move.z;
				camdata.rx = cammove.move.rx;
				camdata.ry = cammove.move.ry;
				camdata.rz = cammove.move.rz;
				camdata.vangle = cammove.move.vangle;
				cammove.move.status = false;
			}
			// Each init seeds the state of the chosen stepping method; the speed for Servo and
			// Humanlike is read again on every frame below.
			if (cammove.move.type == E_CAMERA_TYPE.ECT_SERVO) {
				initServo ();
			} else if (cammove.move.type == E_CAMERA_TYPE.ECT_UNIFORM) {
				initUniform (cammove.move.x, cammove.move.y, cammove.move.z, cammove.move.rx, cammove.move.ry,
						cammove.move.rz, cammove.move.vangle, cammove.move.speed, cammove.move.speedType);
			} else if (cammove.move.type == E_CAMERA_TYPE.ECT_HUMANLIKE) {
				initHumanlike (cammove.move.x, cammove.move.y, cammove.move.z, cammove.move.rx, cammove.move.ry,
						cammove.move.rz, cammove.move.vangle);
			}
		}
		// Unlike the move trigger, this one leaves closeup.track as Closeup set it, so tracking
		// can run alongside the close-up.
		if (cammove.closeup.trigger) {
			cammove.closeup.trigger = false;
			cammove.closeup.status = true;
			cammove.move.status = false;
			cammove.twoshot.status = false;
			cammove.scatch.status = false;
			cammove.scatch.track = false;
			cammove.twoshot.track = false;
			cammove.revolve.status = false;
			if (cammove.closeup.transition == E_CAMERA_TRANSITION.ECT_IMMEDIATE) {
				// The zeroed values are replaced at once, so the pose ends up as the close-up
				// target.
				camdata.x = 0;
				camdata.y = 0;
				camdata.z = 0;
				camdata.rx = 0;
				camdata.ry = 0;
				camdata.rz = 0;
				camdata.vangle = destf;
				cammove.closeup.status = false;
				camdata.x = cammove.closeup.x;
				camdata.y = cammove.closeup.y;
				camdata.z = cammove.closeup.z;
				camdata.rx = cammove.closeup.rx;
				camdata.ry = cammove.closeup.ry;
				camdata.rz = cammove.closeup.rz;
				camdata.vangle = cammove.closeup.vangle;
				cammove.closeup.status = false;
			}
			if (cammove.closeup.type == E_CAMERA_TYPE.ECT_SERVO) {
				initServo ();
			} else if (cammove.closeup.type == E_CAMERA_TYPE.ECT_UNIFORM) {
				initUniform (cammove.closeup.x, cammove.closeup.y, cammove.closeup.z, cammove.closeup.rx, cammove.closeup.ry,
						cammove.closeup.rz, cammove.closeup.vangle, cammove.closeup.speed, cammove.closeup.speedType);
			} else if (cammove.closeup.type == E_CAMERA_TYPE.ECT_HUMANLIKE) {
				initHumanlike (cammove.closeup.x, cammove.closeup.y, cammove.closeup.z, cammove.closeup.rx, cammove.closeup.ry,
						cammove.closeup.rz, cammove.closeup.vangle);
			}
		}
		// Same pattern for the two-shot; twoshot.track is left as Twoshot set it.
		if (cammove.twoshot.trigger) {
			cammove.twoshot.trigger = false;
			cammove.twoshot.status = true;
			cammove.move.status = false;
			cammove.closeup.status = false;
			cammove.scatch.status = false;
			cammove.scatch.track = false;
			cammove.closeup.track = false;
			cammove.revolve.status = false;
			if (cammove.twoshot.transition == E_CAMERA_TRANSITION.ECT_IMMEDIATE) {
				camdata.x = cammove.twoshot.x;
				camdata.y = cammove.twoshot.y;
				camdata.z = cammove.twoshot.z;
				camdata.rx = cammove.twoshot.rx;
				camdata.ry = cammove.twoshot.ry;
				camdata.rz = cammove.twoshot.rz;
				camdata.vangle = cammove.twoshot.vangle;
				cammove.twoshot.status = false;
			}
			if (cammove.twoshot.type == E_CAMERA_TYPE.ECT_SERVO) {
				initServo ();
			} else if (cammove.twoshot.type == E_CAMERA_TYPE.ECT_UNIFORM) {
				initUniform (cammove.twoshot.x, cammove.twoshot.y, cammove.twoshot.z, cammove.twoshot.rx, cammove.twoshot.ry,
						cammove.twoshot.rz, cammove.twoshot.vangle, cammove.twoshot.speed, cammove.twoshot.speedType);
			} else if (cammove.twoshot.type == E_CAMERA_TYPE.ECT_HUMANLIKE) {
				initHumanlike (cammove.twoshot.x, cammove.twoshot.y, cammove.twoshot.z, cammove.twoshot.rx, cammove.twoshot.ry,
						cammove.twoshot.rz, cammove.twoshot.vangle);
			}
		}
		// Catch always uses Servo, whatever type was given elsewhere, and rebuilds its target from
		// the current camdata.
		if (cammove.scatch.trigger) {
			cammove.scatch.trigger = false;
			cammove.scatch.status = true;
			cammove.closeup.status = false;
			cammove.twoshot.status = false;
			cammove.move.status = false;
			cammove.closeup.track = false;
			cammove.twoshot.track = false;
			cammove.revolve.status = false;
			initCalcCatch (cammove.scatch.target);
			initServo ();
			CalcCatch (cammove.scatch.target, cammove.scatch.dolly, cammove.scatch.adjx, cammove.scatch.adjy, 
					   cammove.scatch.adjz, cammove.scatch.adjrx, cammove.scatch.adjry, cammove.scatch.adjrz, cammove.scatch.adjvangle);
		}
		// The orbit starts from the current camera position and yaw.
		if (cammove.revolve.trigger) {
			cammove.revolve.trigger = false;
			cammove.revolve.status = true;
			cammove.closeup.status = false;
			cammove.twoshot.status = false;
			cammove.move.status = false;
			cammove.closeup.track = false;
			cammove.twoshot.track = false;
			cammove.scatch.status = false;
			cammove.scatch.track = false;
			initRevolve (camdata.x, camdata.y, camdata.z, cammove.revolve.x, cammove.revolve.y, cammove.revolve.z, cammove.revolve.ry, cammove.revolve.speed);
		}
		// Tracking re-aims every frame and eases toward the fresh aim with a fixed Servo speed of
		// 0.2, a 2% step per 60 fps frame. It never clears track, so it runs until another command
		// or Stop does.
		if (cammove.closeup.track) {
			CalcCloseuptracking ();
			Servo (cammove.closeup.x, cammove.closeup.y, cammove.closeup.z, cammove.closeup.rx, cammove.closeup.ry,
					cammove.closeup.rz, cammove.closeup.vangle, 0.2f);
		}
		if (cammove.twoshot.track) {
			CalcTwoshottracking ();
			Servo (cammove.twoshot.x, cammove.twoshot.y, cammove.twoshot.z, cammove.twoshot.rx, cammove.twoshot.ry,
					cammove.twoshot.rz, cammove.twoshot.vangle, 0.2f);
		}
		// Catch tracking recomputes the aim every frame and eases with the catch speed; arrival
		// ends the catch status but leaves track set.
		if (cammove.scatch.track) {
			CalcCatch (cammove.scatch.target, cammove.scatch.dolly, cammove.scatch.dolly ? cammove.scatch.adjx : 0, 0, 
					   0, cammove.scatch.adjrx, cammove.scatch.adjry, cammove.scatch.adjrz, 0);	// x y z vangle の調整は一度だけ (dolly の x は毎回計算し直す)
			Servo (cammove.scatch.x, cammove.scatch.y, cammove.scatch.z, cammove.scatch.rx, cammove.scatch.ry,
					cammove.scatch.rz, cammove.scatch.vangle, cammove.scatch.speed);
			if (!status) {
				cammove.scatch.status = false;
			}
		}
		// SERVO もしくは　UNIFORM もしくは　HUMANLIKE
		if ((cammove.scatch.status) && (!cammove.scatch.track)) {
			Servo (cammove.scatch.x, cammove.scatch.y, cammove.scatch.z, cammove.scatch.rx, cammove.scatch.ry,
					cammove.scatch.rz, cammove.scatch.vangle, cammove.scatch.speed);
			if (!status) {
				cammove.scatch.status = false;
			}
		}
		// Each active motion takes one step with its own method; status being false after that
		// step ends the motion.
		if (cammove.move.status) {
			if (cammove.move.type == E_CAMERA_TYPE.ECT_SERVO) {
				Servo (cammove.move.x, cammove.move.y, cammove.move.z, cammove.move.rx, cammove.move.ry,
						cammove.move.rz, cammove.move.vangle, cammove.move.speed);
			} else if (cammove.move.type == E_CAMERA_TYPE.ECT_UNIFORM) {
				Uniform (cammove.move.x, cammove.move.y, cammove.move.z, cammove.move.rx, cammove.move.ry,
						cammove.move.rz, cammove.move.vangle, cammove.move.speedType);
			} else if (cammove.move.type == E_CAMERA_TYPE.ECT_HUMANLIKE) {
				Humanlike (cammove.move.x, cammove.move.y, cammove.move.z, cammove.move.rx, cammove.move.ry,
						cammove.move.rz, cammove.move.vangle, cammove.move.speed);
			}
			if (!status) {
				cammove.move.status = false;
			}
		}
		if (cammove.closeup.status) {
			if (cammove.closeup.type == E_CAMERA_TYPE.ECT_SERVO) {
				Servo (cammove.closeup.x, cammove.closeup.y, cammove.closeup.z, cammove.closeup.rx, cammove.closeup.ry,
						cammove.closeup.rz, cammove.closeup.vangle, cammove.closeup.speed);
			} else if (cammove.closeup.type == E_CAMERA_TYPE.ECT_UNIFORM) {
				Uniform (cammove.closeup.x, cammove.closeup.y, cammove.closeup.z, cammove.closeup.rx, cammove.closeup.ry,
						cammove.closeup.rz, cammove.closeup.vangle, cammove.closeup.speedType);
			} else if (cammove.closeup.type == E_CAMERA_TYPE.ECT_HUMANLIKE) {
				Humanlike (cammove.closeup.x, cammove.closeup.y, cammove.closeup.z, cammove.closeup.rx, cammove.closeup.ry,
						cammove.closeup.rz, cammove.closeup.vangle, cammove.closeup.speed);
			}
			if (!status) {
				cammove.closeup.status = false;
			}
		}
		if (cammove.twoshot.status) {
			if (cammove.twoshot.type == E_CAMERA_TYPE.ECT_SERVO) {
				Servo (cammove.twoshot.x, cammove.twoshot.y, cammove.twoshot.z, cammove.twoshot.rx, cammove.twoshot.ry,
						cammove.twoshot.rz, cammove.twoshot.vangle, cammove.twoshot.speed);
			} else if (cammove.twoshot.type == E_CAMERA_TYPE.ECT_UNIFORM) {
				Uniform (cammove.twoshot.x, cammove.twoshot.y, cammove.twoshot.z, cammove.twoshot.rx, cammove.twoshot.ry,
						cammove.twoshot.rz, cammove.twoshot.vangle, cammove.twoshot.speedType);
			} else if (cammove.twoshot.type == E_CAMERA_TYPE.ECT_HUMANLIKE) {
				Humanlike (cammove.twoshot.x, cammove.twoshot.y, cammove.twoshot.z, cammove.twoshot.rx, cammove.twoshot.ry,
						cammove.twoshot.rz, cammove.twoshot.vangle, cammove.twoshot.speed);
			}
			if (!status) {
				cammove.twoshot.status = false;
			}
		}
		// Revolve uses the same shared status, set by initRevolve and cleared once the sweep
		// passes rdest.
		if (cammove.revolve.status) {
			Revolve ();
			if (!status) {
				cammove.revolve.status = false;
			}
		}
	} // calccamera

	/// <summary>
	/// initmoveメソッド、ムーブメントの初期化をするメソッド.
	/// </summary>
	/// <param name="flagx">1:xの移動あり,0:xの移動無し.</param>
	/// <param name="flagy">1:yの移動あり,0:yの移動無し.</param>
	/// <param name="flagz">1:zの移動あり,0:zの移動無し.</param>
	/// <param name="flagrx">1:rxの移動あり,0:rxの移動無し.</param>
	/// <param name="flagry">1:ryの移動あり,0:ryの移動無し.</param>
	/// <param name="flagrz">1:rzの移動あり,0:rzの移動無し.</param>
	/// <param name="flagvangle">1:視野の移動あり,0:視野の移動無し.</param>
	/// <param name="time">スピード.</param>
	/// <param name="speedType">スピードの種類.</param>
	private void initmove (E_PARSER_PARAMETER_IS flagx, E_PARSER_PARAMETER_IS flagy, E_PARSER_PARAMETER_IS flagz, 
						   E_PARSER_PARAMETER_IS flagrx, E_PARSER_PARAMETER_IS flagry, E_PARSER_PARAMETER_IS flagrz, 
						   E_PARSER_PARAMETER_IS flagvangle, float time, E_PARSER_PARAMETER_TYPE speedType)
	{
		// Only records flags and timing: Move passes the real flags, and the framing commands mark
		// every axis as given.
		cammove.flagx = flagx;
		cammove.flagy = flagy;
		cammove.flagz = flagz;
		cammove.flagrx = flagrx;
		cammove.flagry = flagry;
		cammove.flagrz = flagrz;
		cammove.flagvangle = flagvangle;
		cammove.speedType = speedType;
		cammove.time = time;
	} // initmove

	/// <summary>
	/// composemoveメソッド、この前の状態から移動方法(初期化で指定したもの)に合わせてカメラ情報を更新するメソッド.
	/// </summary>
	private void composemove ()
	{
		// Copies back only the axes not marked omitted, so an omitted axis keeps whatever camdata
		// holds.
		if (cammove.flagx != E_PARSER_PARAMETER_IS.EPPI_OMITTED) {
			camdata.x = camdataTmp.x;
		}
		if (cammove.flagy != E_PARSER_PARAMETER_IS.EPPI_OMITTED) {
			camdata.y = camdataTmp.y;
		}
		if (cammove.flagz != E_PARSER_PARAMETER_IS.EPPI_OMITTED) {
			camdata.z = camdataTmp.z;
		}
		if (cammove.flagrx != E_PARSER_PARAMETER_IS.EPPI_OMITTED) {
			camdata.rx = camdataTmp.rx;
		}
		if (cammove.flagry != E_PARSER_PARAMETER_IS.EPPI_OMITTED) {
			camdata.ry = camdataTmp.ry;
		}
		if (cammove.flagrz != E_PARSER_PARAMETER_IS.EPPI_OMITTED) {
			camdata.rz = camdataTmp.rz;
		}
		if (cammove.flagvangle != E_PARSER_PARAMETER_IS.EPPI_OMITTED) {
			camdata.vangle = camdataTmp.vangle;
		}
	} // composemove

	private void initServo()
	{
		// Servo needs no precomputed state; this only marks the motion active and starts m_timer.
		status = true;
		m_timer = Time.deltaTime;
	}

	/// <summary>
	/// SERVOメソッド、SERVO(滑らかに変化する移動方法)でカメラ情報を更新するメソッド.
	/// </summary>
	private void Servo (float x, float y, float z, float rx, float ry, float rz, float f, float speed)
	{
		float difx, dify, difz, difrx, difry, difrz;
		float speedcoeffi = 0.1f;

		// The step works on camdataTmp starting from camdata; composemove at the end moves the
		// given axes back into camdata.
		camdataTmp = camdata;

		// Omitted axes aim at their current value, so their difference is 0 and never holds up the
		// arrival test.
		if (cammove.flagx == E_PARSER_PARAMETER_IS.EPPI_OMITTED) {
			x = camdataTmp.x;
		}
		if (cammove.flagy == E_PARSER_PARAMETER_IS.EPPI_OMITTED) {
			y = camdataTmp.y;
		}
		if (cammove.flagz == E_PARSER_PARAMETER_IS.EPPI_OMITTED) {
			z = camdataTmp.z;
		}
		if (cammove.flagrx == E_PARSER_PARAMETER_IS.EPPI_OMITTED) {
			rx = camdataTmp.rx;
		}
		if (cammove.flagry == E_PARSER_PARAMETER_IS.EPPI_OMITTED) {
			ry = camdataTmp.ry;
		}
		if (cammove.flagrz == E_PARSER_PARAMETER_IS.EPPI_OMITTED) {
			rz = camdataTmp.rz;
		}
		if (cammove.flagvangle == E_PARSER_PARAMETER_IS.EPPI_OMITTED) {
			f = camdataTmp.vangle;
		}
		// Fraction of the remaining distance covered this frame: speed 1 at 60 fps gives 0.1, or
		// 10% per frame. Speed 10 or more, or a long frame, caps it at 1, which lands on the
		// target in one step.
		speedcoeffi = speed * 0.1f * vrate;
		if (speedcoeffi > 1) {
			speedcoeffi = 1;
		}
		difx = x - camdataTmp.x;
		dify = y - camdataTmp.y;
		difz = z - camdataTmp.z;
		difrx = rx - camdataTmp.rx;
		difry = ry - camdataTmp.ry;
		difrz = rz - camdataTmp.rz;
		camdataTmp.x = camdataTmp.x + difx * speedcoeffi;
		camdataTmp.y = camdataTmp.y + dify * speedcoeffi;
		camdataTmp.z = camdataTmp.z + difz * speedcoeffi;
		camdataTmp.rx = camdataTmp.rx + difrx * speedcoeffi;
		camdataTmp.ry = camdataTmp.ry + difry * speedcoeffi;
		camdataTmp.rz = camdataTmp.rz + difrz * speedcoeffi;
		float pf, fy4, dif4f;
		// The field of view is eased in log(tan(vangle/2)) space (0.0087266 is π/360) and
		// converted back with 2·atan(exp) in degrees (114.59 is 360/π); equal steps there are
		// equal ratios of the half-angle tangent.
		pf = (float)System.Math.Log (System.Math.Tan (0.0087266f * f));
		fy4 = (float)System.Math.Log (System.Math.Tan (0.0087266f * camdataTmp.vangle));
		dif4f = pf - fy4;
		fy4 += dif4f * speedcoeffi;
		camdataTmp.vangle = 114.59f * (float)System.Math.Atan (System.Math.Exp (fy4));
		// Arrival is tested on the differences measured before this step, with tolerances of 0.001
		// for position, 0.1 degree for rotation and 0.01 for the log-tan field of view. The pose
		// is not snapped, so camdata ends within those tolerances of the target.
		if ((System.Math.Abs (difx) < 0.001f) && (System.Math.Abs (dify) < 0.001f) && (System.Math.Abs (difz) < 0.001f)
			 && (System.Math.Abs (difrx) < 0.1f) && (System.Math.Abs (difry) < 0.1f) && (System.Math.Abs (difrz) < 0.1f)
			 && (System.Math.Abs (dif4f) < 0.01f)) {
			status = false;
			m_timer = 0;
		}
		composemove ();
	} // Servo

	/// <summary>
	/// ServoFollowメソッド.
	/// </summary>
	private void ServoFollow (float rx, float ry, float rz, float speed)
	{
		// Rotation-only form of Servo: it eases rx, ry and rz with the same fraction and tests rx
		// against 0.001 and rz against 0.01; composemove still applies the axis flags on
		// write-back.
		float difrx, difry, difrz;
		float speedcoeffi = 0.1f;
		camdataTmp = camdata;
		speedcoeffi = speed * 0.1f * vrate;
		if (speedcoeffi > 1) {
			speedcoeffi = 1;
		}
		difrx = rx - camdataTmp.rx;
		difry = ry - camdataTmp.ry;
		difrz = rz - camdataTmp.rz;
		camdataTmp.rx = camdataTmp.rx + difrx * speedcoeffi;
		camdataTmp.ry = camdataTmp.ry + difry * speedcoeffi;
		camdataTmp.rz = camdataTmp.rz + difrz * speedcoeffi;
		if ((System.Math.Abs (difrx) < 0.001f) && (System.Math.Abs (difry) < 0.1f) && (System.Math.Abs (difrz) < 0.01f)) {
			status = false;
			m_timer = 0;
		}
		composemove ();
	} // ServoFollow

	/// <summary>
	/// initUniformメソッド、UNIFORM(多少不自然)移動の方法の初期化メソッド.
	/// </summary>
	private void initUniform (float x, float y, float z, float rx, float ry, float rz,
							   float f, float time, E_PARSER_PARAMETER_TYPE speedType)
	{
		// time is the duration in seconds: 0 becomes 0.001 and a negative value becomes 1, then ×
		// 60 gives the step count at 60 fps. For example, time 2 gives 120 steps, so moving x from
		// 0 to 6 gives udifx 0.05.
		float dify4 = time;

		if (dify4 == 0) {
			dify4 = 0.001f;
		}
		if (dify4 < 0) {
			dify4 = 1.0f;
		}
		dify4 *= 60.0f;

		// difx,dify,difz,difrx,difry,difrz,
		udifx = (x - camdata.x) / dify4;
		udify = (y - camdata.y) / dify4;
		udifz = (z - camdata.z) / dify4;
		udifrx = (rx - camdata.rx) / dify4;
		udifry = (ry - camdata.ry) / dify4;
		udifrz = (rz - camdata.rz) / dify4;
		// difvangle
		float pf, pff;
		// The field of view step uses the same log-tan space as Servo.
		pf = (float)System.Math.Log (System.Math.Tan (0.0087266f * f));
		pff = (float)System.Math.Log (System.Math.Tan (0.0087266f * camdata.vangle));
		udiff = (pf - pff) / dify4;

		// 到達チェッカー
		flagxx = flagyy = flagzz = 0;
		flagrxx = flagryy = flagrzz = 0;
		flagff = 0;

		prediffx = prediffy = prediffz = 10000000000.0f;
		prediffrx = prediffry = prediffrz = 10000000000.0f;
		predifff = 10000000000.0f;

		// Unlike initServo and initHumanlike, this leaves m_timer unchanged.
		status = true;
	} // initUniform

	/// <summary>
	/// UNIFORMメソッド、UNIFORM(多少不自然)の計算方法でカメラ情報を更新するメソッド.
	/// </summary>
	private void Uniform (float x, float y, float z, float rx, float ry, float rz, float f,
						   E_PARSER_PARAMETER_TYPE speedType)
	{
		// Advances every axis by its fixed step scaled by vrate. Uniform ignores the omitted-axis
		// flags and relies on the target of an omitted axis equalling its current value, which
		// gives a zero step.
		camdataTmp = camdata;

		camdataTmp.x = camdataTmp.x + udifx * vrate;
		camdataTmp.y = camdataTmp.y + udify * vrate;
		camdataTmp.z = camdataTmp.z + udifz * vrate;
		camdataTmp.rx = camdataTmp.rx + udifrx * vrate;
		camdataTmp.ry = camdataTmp.ry + udifry * vrate;
		camdataTmp.rz = camdataTmp.rz + udifrz * vrate;
		diffx = x - camdataTmp.x;
		diffy = y - camdataTmp.y;
		diffz = z - camdataTmp.z;
		diffrx = rx - camdataTmp.rx;
		diffry = ry - camdataTmp.ry;
		diffrz = rz - camdataTmp.rz;

		// Compares this frame's remaining distance with the previous one; if it grew, the axis has
		// passed its target.
		diff2x = Mathf.Abs (diffx) - prediffx;
		diff2y = Mathf.Abs (diffy) - prediffy;
		diff2z = Mathf.Abs (diffz) - prediffz;
		diff2rx = Mathf.Abs (diffrx) - prediffrx;
		diff2ry = Mathf.Abs (diffry) - prediffry;
		diff2rz = Mathf.Abs (diffrz) - prediffrz;
		prediffx = Mathf.Abs (diffx);
		prediffy = Mathf.Abs (diffy);
		prediffz = Mathf.Abs (diffz);
		prediffrx = Mathf.Abs (diffrx);
		prediffry = Mathf.Abs (diffry);
		prediffrz = Mathf.Abs (diffrz);

		// An axis flagged on an earlier frame is pinned to its target, overriding the step just
		// taken.
		if (flagxx == 1) {
			camdataTmp.x = x;
		}
		if (flagyy == 1) {
			camdataTmp.y = y;
		}
		if (flagzz == 1) {
			camdataTmp.z = z;
		}
		if (flagrxx == 1) {
			camdataTmp.rx = rx;
		}
		if (flagryy == 1) {
			camdataTmp.ry = ry;
		}
		if (flagrzz == 1) {
			camdataTmp.rz = rz;
		}
		// An axis within one step of its target is flagged now and pinned on the next frame; an
		// axis with a zero step, already at its target, is flagged at once.
		if (Mathf.Abs (diffx) <= (Mathf.Abs (udifx) * vrate)) {
			flagxx = 1;
		}
		if (Mathf.Abs (diffy) <= (Mathf.Abs (udify) * vrate)) {
			flagyy = 1;
		}
		if (Mathf.Abs (diffz) <= (Mathf.Abs (udifz) * vrate)) {
			flagzz = 1;
		}
		if (Mathf.Abs (diffrx) <= (Mathf.Abs (udifrx) * vrate)) {
			flagrxx = 1;
		}
		if (Mathf.Abs (diffry) <= (Mathf.Abs (udifry) * vrate)) {
			flagryy = 1;
		}
		if (Mathf.Abs (diffrz) <= (Mathf.Abs (udifrz) * vrate)) {
			flagrzz = 1;
		}
		// Overshoot snaps the axis to its target immediately and flags it.
		if (diff2x > 0) {
			camdataTmp.x = x;
			flagxx = 1;
		}
		if (diff2y > 0) {
			camdataTmp.y = y;
			flagyy = 1;
		}
		if (diff2z > 0) {
			camdataTmp.z = z;
			flagzz = 1;
		}
		if (diff2rx > 0) {
			camdataTmp.rx = rx;
			flagrxx = 1;
		}
		if (diff2ry > 0) {
			camdataTmp.ry = ry;
			flagryy = 1;
		}
		if (diff2rz > 0) {
			camdataTmp.rz = rz;
			flagrzz = 1;
		}

		// Same arrival logic for the field of view, carried out in log-tan space before converting
		// back.
		float pf, pff;
		pf = (float)System.Math.Log (System.Math.Tan (0.0087266f * f));
		pff = (float)System.Math.Log (System.Math.Tan (0.0087266f * camdataTmp.vangle));
		pff += udiff * vrate;
		difff = pf - pff;
		diff2f = Mathf.Abs (difff) - predifff;
		predifff = Mathf.Abs (difff);

		if (flagff == 1) {
			pff = pf;
		}
		if (Mathf.Abs (difff) <= (Mathf.Abs (udiff) * vrate)) {
			flagff = 1;
		}
		if (diff2f > 0) {
			pff = pf;
			flagff = 1;
		}
		camdataTmp.vangle = 114.59f * (float)System.Math.Atan (System.Math.Exp (pff));

		// Once all seven flags are set, the exact target is written, including f for the field of
		// view, and status ends the motion.
		if ((flagxx == 1) && (flagyy == 1) && (flagzz == 1) && (flagrxx == 1) && (flagryy == 1)
			 && (flagrzz == 1) && (flagff == 1)) {
			camdataTmp.x = x;
			camdataTmp.y = y;
			camdataTmp.z = z;
			camdataTmp.rx = rx;
			camdataTmp.ry = ry;
			camdataTmp.rz = rz;
			camdataTmp.vangle = f;
			status = false;
		}
		composemove ();
	} // Uniform

	/// <summary>
	/// HUMANLIKEメソッド、HUMANLIKE(人に追われている)移動方法との初期化メソッド.
	/// </summary>
	private void initHumanlike (float x, float y, float z, float rx, float ry, float rz, float f)
	{

		// coe scales each axis by how far it has to go. For x, y and z it is 1 beyond 0.6, 0.1
		// within 0.1 and 1.8·d − 0.08 in between, which meets both ends; for example, 0.35 gives
		// 0.55.
		float kk = 1.8f;
		float nn = 0.1f - kk * 0.1f;
		float coe;
		float dxz;

		dxz = 0;
		dxz = x - camdata.x;
		if (System.Math.Abs (dxz) > 0.6f) {
			coe = 1;
		} else if (System.Math.Abs (dxz) > 0.1f) {
			coe = kk * System.Math.Abs (dxz) + nn;
		} else {
			coe = 0.1f;
		}
		// Longer moves get a lower acceleration but a larger threshold and top speed; coe 1 gives
		// acc 0.00015, thr 0.2 and max 0.015. stp = max/thr is 0.075 for every coe, because coe
		// cancels.
		xacc = 0.00015f / coe;
		xthr = 0.2f * coe;
		xmax = 0.015f * coe;
		xstp = xmax / xthr;
		spx = 0;

		dxz = 0;
		dxz = y - camdata.y;
		if (System.Math.Abs (dxz) > 0.6f) {
			coe = 1;
		} else if (System.Math.Abs (dxz) > 0.1f) {
			coe = kk * System.Math.Abs (dxz) + nn;
		} else {
			coe = 0.1f;
		}
		yacc = 0.00015f / coe;
		ythr = 0.2f * coe;
		ymax = 0.015f * coe;
		ystp = ymax / ythr;
		spy = 0;

		dxz = 0;
		dxz = z - camdata.z;
		if (System.Math.Abs (dxz) > 0.6f) {
			coe = 1;
		} else if (System.Math.Abs (dxz) > 0.1f) {
			coe = kk * System.Math.Abs (dxz) + nn;
		} else {
			coe = 0.1f;
		}
		zacc = 0.00015f / coe;
		zthr = 0.2f * coe;
		zmax = 0.015f * coe;
		zstp = zmax / zthr;
		spz = 0;

		// Rotation uses degrees: coe is 1 beyond 30, 0.1 within 5 and 0.036·d − 0.08 in between,
		// which meets both ends, and stp works out to 0.035.
		kk = 0.036f;
		nn = 0.1f - kk * 5;
		dxz = 0;
		dxz = rx - camdata.rx;
		if (System.Math.Abs (dxz) > 30) {
			coe = 1;
		} else if (System.Math.Abs (dxz) > 5) {
			coe = kk * System.Math.Abs (dxz) + nn;
		} else {
			coe = 0.1f;
		}
		rxacc = 0.0025f / coe;
		rxthr = 10 * coe;
		rxmax = 0.35f * coe;
		rxstp = rxmax / rxthr;
		sprx = 0;

		dxz = 0;
		dxz = ry - camdata.ry;
		if (System.Math.Abs (dxz) > 30) {
			coe = 1;
		} else if (System.Math.Abs (dxz) > 5) {
			coe = kk * System.Math.Abs (dxz) + nn;
		} else {
			coe = 0.1f;
		}
		ryacc = 0.0025f / coe;
		rythr = 10 * coe;
		rymax = 0.35f * coe;
		rystp = rymax / rythr;
		spry = 0;

		dxz = 0;
		dxz = rz - camdata.rz;
		if (System.Math.Abs (dxz) > 30) {
			coe = 1;
		} else if (System.Math.Abs (dxz) > 5) {
			coe = kk * System.Math.Abs (dxz) + nn;
		} else {
			coe = 0.1f;
		}
		rzacc = 0.0025f / coe;
		rzthr = 10 * coe;
		rzmax = 0.35f * coe;
		rzstp = rzmax / rzthr;
		sprz = 0;

		float pf, pff;
		pf = (float)System.Math.Log (System.Math.Tan (0.0087266f * f));
		pff = (float)System.Math.Log (System.Math.Tan (0.0087266f * camdata.vangle));
		// The field of view works on the log-tan difference, with coe equal to that difference
		// between 0.1 and 1; stp works out to 0.05.
		kk = 1.0f;
		nn = 0.1f - kk * 0.1f;
		dxz = pf - pff;
		if (System.Math.Abs (dxz) > 1) {
			coe = 1;
		} else if (System.Math.Abs (dxz) > 0.1f) {
			coe = kk * System.Math.Abs (dxz) + nn;
		} else {
			coe = 0.1f;
		}
		facc = 0.00015f / coe;
		fthr = 0.3f * coe;
		fmax = 0.015f * coe;
		fstp = fmax / fthr;
		spf = 0;

		// Every speed starts at 0 above, so axes beyond their threshold accelerate from rest.
		status = true;
		m_timer = Time.deltaTime;

	} // initHumanlike

	/// <summary>
	/// HUMANLIKEメソッド、HUMANLIKE(人に追われている)の計算方法でカメラ情報を更新するメソッド.
	/// </summary>
	private void Humanlike (float x, float y, float z, float rx, float ry, float rz, float f,
							float speed)
	{
		// Omitted axes aim at their current value, as in Servo.
		camdataTmp = camdata;

		if (cammove.flagx == E_PARSER_PARAMETER_IS.EPPI_OMITTED) {
			x = camdataTmp.x;
		}
		if (cammove.flagy == E_PARSER_PARAMETER_IS.EPPI_OMITTED) {
			y = camdataTmp.y;
		}
		if (cammove.flagz == E_PARSER_PARAMETER_IS.EPPI_OMITTED) {
			z = camdataTmp.z;
		}
		if (cammove.flagrx == E_PARSER_PARAMETER_IS.EPPI_OMITTED) {
			rx = camdataTmp.rx;
		}
		if (cammove.flagry == E_PARSER_PARAMETER_IS.EPPI_OMITTED) {
			ry = camdataTmp.ry;
		}
		if (cammove.flagrz == E_PARSER_PARAMETER_IS.EPPI_OMITTED) {
			rz = camdataTmp.rz;
		}
		if (cammove.flagvangle == E_PARSER_PARAMETER_IS.EPPI_OMITTED) {
			f = camdataTmp.vangle;
		}
		float spa;
		float coefix, coefiy, coefiz, coefirx, coefiry, coefirz, coefif;
		// spa = speed × 1.5 × vrate multiplies the travel speed outside the threshold. Inside it,
		// the approach fraction is stp × spa capped at 1; speed 1 at 60 fps gives 0.1125 of the
		// remaining x distance per frame.
		spa = coefix = coefiy = coefiz = coefirx = coefiry = coefirz = coefif = speed * 1.5f * vrate;
		coefix = xstp * coefix;
		coefiy = ystp * coefiy;
		coefiz = zstp * coefiz;
		coefirx = rxstp * coefirx;
		coefiry = rystp * coefiry;
		coefirz = rzstp * coefirz;
		coefif = fstp * coefif;
		if (coefix > 1) {
			coefix = 1;
		}
		if (coefiy > 1) {
			coefiy = 1;
		}
		if (coefiz > 1) {
			coefiz = 1;
		}
		if (coefirx > 1) {
			coefirx = 1;
		}
		if (coefiry > 1) {
			coefiry = 1;
		}
		if (coefirz > 1) {
			coefirz = 1;
		}
		if (coefif > 1) {
			coefif = 1;
		}

		// Far from its target, an axis moves at its current speed and gains acc per frame up to
		// max; within thr it switches to the proportional approach. The speed is not reset when
		// the axis crosses into thr.
		xdist = x - camdataTmp.x;
		if (System.Math.Abs (xdist) > xthr) {
			if (xdist > 0) {
				camdataTmp.x = camdataTmp.x + spx * spa;
			} else {
				camdataTmp.x = camdataTmp.x - spx * spa;
			}
			spx = spx + xacc;
			if (spx > xmax) {
				spx = xmax;
			}
		} else {
			camdataTmp.x = camdataTmp.x + xdist * coefix;
		}

		ydist = y - camdataTmp.y;
		if (System.Math.Abs (ydist) > ythr) {
			if (ydist > 0) {
				camdataTmp.y = camdataTmp.y + spy * spa;
			} else {
				camdataTmp.y = camdataTmp.y - spy * spa;
			}
			spy = spy + yacc;
			if (spy > ymax) {
				spy = ymax;
			}
		} else {
			camdataTmp.y = camdataTmp.y + ydist * coefiy;
		}

		zdist = z - camdataTmp.z;
		if (System.Math.Abs (zdist) > zthr) {
			if (zdist > 0) {
				camdataTmp.z = camdataTmp.z + spz * spa;
			} else {
				camdataTmp.z = camdataTmp.z - spz * spa;
			}
			spz = spz + zacc;
			if (spz > zmax) {
				spz = zmax;
			}
		} else {
			camdataTmp.z = camdataTmp.z + zdist * coefiz;
		}
		rxdist = rx - camdataTmp.rx;
		if (System.Math.Abs (rxdist) > rxthr) {
			if (rxdist > 0) {
				camdataTmp.rx = camdataTmp.rx + sprx * spa;
			} else {
				camdataTmp.rx = camdataTmp.rx - sprx * spa;
			}
			sprx = sprx + rxacc;
			if (sprx > rxmax) {
				sprx = rxmax;
			}
		} else {
			camdataTmp.rx = camdataTmp.rx + rxdist * coefirx;
		}

		rydist = ry - camdataTmp.ry;
		if (System.Math.Abs (rydist) > rythr) {
			if (rydist > 0) {
				camdataTmp.ry = camdataTmp.ry + spry * spa;
			} else {
				camdataTmp.ry = camdataTmp.ry - spry * spa;
			}
			spry = spry + ryacc;
			if (spry > rymax) {
				spry = rymax;
			}
		} else {
			camdataTmp.ry = camdataTmp.ry + rydist * coefiry;
		}

		rzdist = rz - camdataTmp.rz;
		if (System.Math.Abs (rzdist) > rzthr) {
			if (rzdist > 0) {
				camdataTmp.rz = camdataTmp.rz + sprz * spa;
			} else {
				camdataTmp.rz = camdataTmp.rz - sprz * spa;
			}
			sprz = sprz + rzacc;
			if (sprz > rzmax) {
				sprz = rzmax;
			}
		} else {
			camdataTmp.rz = camdataTmp.rz + rzdist * coefirz;
		}

		float pf, pff;
		pf = (float)System.Math.Log (System.Math.Tan (0.0087266f * f));
		pff = (float)System.Math.Log (System.Math.Tan (0.0087266f * camdataTmp.vangle));
		fdist = pf - pff;
		if (System.Math.Abs (fdist) > fthr) {
			if (fdist > 0) {
				pff = pff + spf * spa;
			} else {
				pff = pff - spf * spa;
			}
			spf = spf + facc;
			if (spf > fmax) {
				spf = fmax;
			}
		} else {
			pff = pff + fdist * coefif;
		}
		camdataTmp.vangle = 114.59f * (float)System.Math.Atan (System.Math.Exp (pff));

		// Arrival uses the distances measured before this step with Servo's tolerances, then
		// writes the exact target.
		if ((System.Math.Abs (xdist) < 0.001f) && (System.Math.Abs (ydist) < 0.001f) && (System.Math.Abs (zdist) < 0.001f) &&
			(System.Math.Abs (rxdist) < 0.1f) && (System.Math.Abs (rydist) < 0.1f) && (System.Math.Abs (rzdist) < 0.1f) && (System.Math.Abs (fdist) < 0.01f)) {
			camdataTmp.x = x;
			camdataTmp.y = y;
			camdataTmp.z = z;
			camdataTmp.rx = rx;
			camdataTmp.ry = ry;
			camdataTmp.rz = rz;
			camdataTmp.vangle = f;
			status = false;
			m_timer = 0;
		}
		composemove ();
	} // Humanlike

	/// <summary>
	/// CalcCloseuptrackingメソッドクローズアップの追跡.
	/// </summary>
	public void CalcCloseuptracking ()
	{
		float h3rotX = 0;
		float p3tlfx = 0, p3tlfy = 0, p3tlfz = 0, p3brtx = 0, p3brty = 0, p3brtz = 0;
		Vector3 lBase3 = Vector3.zero;
		Vector3 rBase3 = Vector3.zero;
		Vector3 zTgt3  = Vector3.zero;
		Vector3 nBase3 = Vector3.zero;
		Vector3 tlf3 = Vector3.zero;
		Vector3 brt3 = Vector3.zero;
		float tarposx, tarposy, tarposz;
		float mposx, mposy, mposz;
		float distxz;
		float czcitaX, czcitaY;
		// Props fill only lBase and brt here, which is all the centre needs; an unsupported type
		// leaves the close-up aim as it was.
		if(cammove.closeup.targettype == E_CAMERA_TARGET.ECT_CHARACTER){
			TCharacter tc;
			tc = (TCharacter)cammove.closeup.target;	// キャラ
			tc.getHeadAlignment (ref lBase3, ref rBase3, ref zTgt3, ref nBase3, ref tlf3, ref brt3, ref h3rotX);
		} else if (cammove.closeup.targettype == E_CAMERA_TARGET.ECT_PROP) {
			TProp tp;
			tp = (TProp)cammove.closeup.target;	// プロップ
			tp.getAlignment (ref p3tlfx, ref p3tlfy, ref p3tlfz, ref p3brtx, ref p3brty, ref p3brtz, ref h3rotX);
			lBase3.x = p3tlfx;
			lBase3.y = p3tlfy;
			lBase3.z = p3tlfz;
			brt3.x = p3brtx;
			brt3.y = p3brty;
			brt3.z = p3brtz;
		} else {return;}
		tarposx = (lBase3.x + brt3.x) * 0.5f;		//ターゲットのセンター
		tarposy = (lBase3.y + brt3.y) * 0.5f;
		tarposz = (lBase3.z + brt3.z) * 0.5f;
		// Aims from the camera's current position; the position target stored by Closeup does not
		// change while tracking.
		mposx = camdata.x;
		mposy = camdata.y;
		mposz = camdata.z;
		distxz = Mathf.Sqrt ((mposx - tarposx) * (mposx - tarposx) + (mposy - tarposy) * (mposy - tarposy) + (mposz - tarposz) * (mposz - tarposz));
		czcitaY = -57.29579f * Mathf.Atan2 (tarposx - mposx, mposz - tarposz);
		czcitaX = 57.29579f * Mathf.Asin ((mposy - tarposy) / distxz);
		float tht;
		tht = cammove.closeup.rxoffset;
		// Dead zone: the stored aim is replaced only when the fresh pitch differs by more than
		// destf/10 or the fresh yaw by more than destfh/10. For a 50° view these are 5° and about
		// 6.4°, so small movements of the target leave the aim unchanged.
		if (Mathf.Abs (cammove.closeup.prerx - czcitaX - tht) > destf * 0.1f || Mathf.Abs (cammove.closeup.prery - czcitaY) > destfh * 0.1f) {
			cammove.closeup.prerx = czcitaX + tht;
			cammove.closeup.prery = czcitaY;
		}
		// Rebuilds rx and ry from the stored aim with the same 180 yaw offset, adjustments, tilt
		// and pan as Closeup, so the formula matches the one used when the close-up started.
		cammove.closeup.rx = cammove.closeup.prerx;
		cammove.closeup.ry = cammove.closeup.prery + 180;
		cammove.closeup.rx += cammove.closeup.adjrx;
		cammove.closeup.ry += cammove.closeup.adjry;
		cammove.closeup.rx += cammove.closeup.vangle * cammove.closeup.adjtilt;
		cammove.closeup.ry -= destfh * cammove.closeup.adjpan;
	} // CalcCloseuptracking

	/// <summary>
	///  CalcTwoshottrackingメソッド、頭トラッキング.
	/// </summary>
	private void CalcTwoshottracking ()
	{
		float h3rotX = 0;
		float p3tlfx = 0, p3tlfy = 0, p3tlfz = 0, p3brtx = 0, p3brty = 0, p3brtz = 0;
		Vector3 lBase3 = Vector3.zero;
		Vector3 rBase3 = Vector3.zero;
		Vector3 zTgt3  = Vector3.zero;
		Vector3 nBase3 = Vector3.zero;
		Vector3 tlf3 = Vector3.zero;
		Vector3 brt3 = Vector3.zero;
		float h4rotX = 0;
		float p4tlfx = 0, p4tlfy = 0, p4tlfz = 0, p4brtx = 0, p4brty = 0, p4brtz = 0;
		Vector3 lBase4 = Vector3.zero;
		Vector3 rBase4 = Vector3.zero;
		Vector3 zTgt4  = Vector3.zero;
		Vector3 nBase4 = Vector3.zero;
		Vector3 tlf4 = Vector3.zero;
		Vector3 brt4 = Vector3.zero;

		float hax, hay, haz;
		float fbx, fby, fbz;
		float tarposx, tarposy, tarposz, mposx, mposy, mposz, distxz;
		float czcitaY, czcitaX;

		// Reads both targets as Twoshot does; an unsupported type for either leaves the two-shot
		// aim as it was.
		if(cammove.twoshot.targettype1 == E_CAMERA_TARGET.ECT_CHARACTER){
			TCharacter tc;
			tc = (TCharacter)cammove.twoshot.target1;	// キャラ
			tc.getHeadAlignment (ref lBase3, ref rBase3, ref zTgt3, ref nBase3, ref tlf3, ref brt3, ref h3rotX);
		} else if (cammove.twoshot.targettype1 == E_CAMERA_TARGET.ECT_PROP) {
			TProp tp;
			tp = (TProp)cammove.twoshot.target1;	// プロップ
			tp.getAlignment (ref p3tlfx, ref p3tlfy, ref p3tlfz, ref p3brtx, ref p3brty, ref p3brtz, ref h3rotX);
			lBase3.x = p3tlfx;
			lBase3.y = p3tlfy;
			lBase3.z = p3tlfz;
			rBase3.x = p3tlfx;
			rBase3.y = p3brty;
			rBase3.z = p3brtz;
			zTgt3.x = p3brtx;
			zTgt3.y = p3tlfy;
			zTgt3.z = p3tlfz;
			nBase3.x = p3tlfx;
			nBase3.y = p3tlfy;
			nBase3.z = p3brtz;
			tlf3.x = p3brtx;
			tlf3.y = p3brty;
			tlf3.z = p3tlfz;
			brt3.x = p3brtx;
			brt3.y = p3brty;
			brt3.z = p3brtz;
		} else {return;}
		if(cammove.twoshot.targettype2 == E_CAMERA_TARGET.ECT_CHARACTER){
			TCharacter tc;
			tc = (TCharacter)cammove.twoshot.target2;	// キャラ
			tc.getHeadAlignment (ref lBase4, ref rBase4, ref zTgt4, ref nBase4, ref tlf4, ref brt4, ref h4rotX);
		} else if (cammove.twoshot.targettype2 == E_CAMERA_TARGET.ECT_PROP) {
			TProp tp;
			tp = (TProp)cammove.twoshot.target2;	// プロップ
			tp.getAlignment (ref p4tlfx, ref p4tlfy, ref p4tlfz, ref p4brtx, ref p4brty, ref p4brtz, ref h4rotX);
			lBase4.x = p4tlfx;
			lBase4.y = p4tlfy;
			lBase4.z = p4tlfz;
			rBase4.x = p4tlfx;
			rBase4.y = p4brty;
			rBase4.z = p4brtz;
			zTgt4.x = p4brtx;
			zTgt4.y = p4tlfy;
			zTgt4.z = p4tlfz;
			nBase4.x = p4tlfx;
			nBase4.y = p4tlfy;
			nBase4.z = p4brtz;
			tlf4.x = p4brtx;
			tlf4.y = p4brty;
			tlf4.z = p4tlfz;
			brt4.x = p4brtx;
			brt4.y = p4brty;
			brt4.z = p4brtz;
		} else {return;}
		hax = (lBase3.x + brt3.x) * 0.5f;		// 1つ目の対象のセンター
		hay = (lBase3.y + brt3.y) * 0.5f;
		haz = (lBase3.z + brt3.z) * 0.5f;
		fbx = (lBase4.x + brt4.x) * 0.5f;		// 2つ目の対象のセンター
		fby = (lBase4.y + brt4.y) * 0.5f;
		fbz = (lBase4.z + brt4.z) * 0.5f;
		tarposx = (hax + fbx) * 0.5f;
		tarposy = (hay + fby) * 0.5f;
		tarposz = (haz + fbz) * 0.5f;
		// Aims from the current camera position at the midpoint of the two centres.
		mposx = camdata.x;
		mposy = camdata.y;
		mposz = camdata.z;
		distxz = Mathf.Sqrt ((mposx - tarposx) * (mposx - tarposx) + (mposy - tarposy) * (mposy - tarposy) + (mposz - tarposz) * (mposz - tarposz));
		czcitaY = -57.29579f * Mathf.Atan2 (tarposx - mposx, mposz - tarposz);
		czcitaX = 57.29579f * Mathf.Asin ((mposy - tarposy) / distxz);
		float tht, thyh, tchh;
		tht = cammove.twoshot.rxoffset;
		thyh = cammove.twoshot.hoseix;
		tchh = cammove.twoshot.hoseiy;
		// Same dead zone as the close-up, with the stored corrections hoseiy, hoseix and rxoffset
		// added to the fresh aim before comparing.
		if (Mathf.Abs (cammove.twoshot.prerx - czcitaX - tchh - tht) > destf * 0.1f || Mathf.Abs (cammove.twoshot.prery - czcitaY - thyh) > destfh * 0.1f) {
			cammove.twoshot.prerx = czcitaX + tchh + tht;
			cammove.twoshot.prery = czcitaY + thyh;
		}
		cammove.twoshot.rx = cammove.twoshot.prerx;
		cammove.twoshot.ry = cammove.twoshot.prery + 180;
		cammove.twoshot.rx += cammove.twoshot.adjrx;
		cammove.twoshot.ry += cammove.twoshot.adjry;
		// Tilt here scales destf rather than twoshot.vangle; both hold the zoomed angle from
		// Twoshot unless a later Closeup has changed destf.
		cammove.twoshot.rx += destf * cammove.twoshot.adjtilt;
		cammove.twoshot.ry -= destfh * cammove.twoshot.adjpan;
	} // CalcTwoshottracking

	/// <summary>
	/// initCalcCatchメソッド
	/// </summary>
	public void initCalcCatch (object target)
	{
		float d2tlfx = 0, d2tlfy = 0, d2tlfz = 0, d2brtx = 0, d2brty = 0, d2brtz = 0;
		float scsy = 0;
		// The type check only decides whether the catch target is reset; an unsupported type
		// returns and leaves it as it was.
		if(cammove.scatch.targettype == E_CAMERA_TARGET.ECT_CHARACTER){
			TCharacter tc;
			tc = (TCharacter)target;
			Vector3 lBase = Vector3.zero;
			Vector3 rBase = Vector3.zero;
			Vector3 zTgt  = Vector3.zero;
			Vector3 nBase = Vector3.zero;
			Vector3 tlf = Vector3.zero;
			Vector3 brt = Vector3.zero;
			tc.getHeadAlignment (ref lBase, ref rBase, ref zTgt, ref nBase, ref tlf, ref brt, ref scsy);
		} else if (cammove.scatch.targettype == E_CAMERA_TARGET.ECT_PROP) {
			TProp tp;
			tp = (TProp)target;
			tp.getAlignment (ref d2tlfx, ref d2tlfy, ref d2tlfz, ref d2brtx, ref d2brty, ref d2brtz, ref scsy);
		} else {return;}
		// The catch target starts at the current pose; CalcCatch then turns and offsets it.
		cammove.scatch.x = camdata.x;
		cammove.scatch.y = camdata.y;
		cammove.scatch.z = camdata.z;
		cammove.scatch.rx = camdata.rx;
		cammove.scatch.ry = camdata.ry;
		cammove.scatch.rz = camdata.rz;
		cammove.scatch.vangle = camdata.vangle;
	} // initCalcCatch

	/// <summary>
	/// CalcCatchメソッド
	/// </summary>
	public void CalcCatch (object target, bool dolly, float adjx, float adjy, float adjz, float adjrx,
						   float adjry, float adjrz, float adjvangle)
	{
		float vrotX = 0;
		float p6tlfx = 0, p6tlfy = 0, p6tlfz = 0, p6brtx = 0, p6brty = 0, p6brtz = 0;
		Vector3 lBase = Vector3.zero;
		Vector3 rBase = Vector3.zero;
		Vector3 zTgt  = Vector3.zero;
		Vector3 nBase = Vector3.zero;
		Vector3 tlf = Vector3.zero;
		Vector3 brt = Vector3.zero;
		float trgtposx, trgtposy, trgtposz;
		float mposx, mposy, mposz, distxz;
		// Centre of the target's bounds: from the head points for a character and from the box
		// corners for a prop.
		if(cammove.scatch.targettype == E_CAMERA_TARGET.ECT_CHARACTER){
			TCharacter tc;
			tc = (TCharacter)target;
			tc.getHeadAlignment (ref lBase, ref rBase, ref zTgt, ref nBase, ref tlf, ref brt, ref vrotX);
			trgtposx = (lBase.x + brt.x) * 0.5f;
			trgtposy = (lBase.y + brt.y) * 0.5f;
			trgtposz = (lBase.z + brt.z) * 0.5f;
		} else if (cammove.scatch.targettype == E_CAMERA_TARGET.ECT_PROP) {
			TProp tp;
			tp = (TProp)target;
			tp.getAlignment (ref p6tlfx, ref p6tlfy, ref p6tlfz, ref p6brtx, ref p6brty, ref p6brtz, ref vrotX);
			trgtposx = (p6tlfx + p6brtx) * 0.5f;
			trgtposy = (p6tlfy + p6brty) * 0.5f;
			trgtposz = (p6tlfz + p6brtz) * 0.5f;
		} else {return;}
		// Aims from the current camera position as in Closeup: the yaw is shifted by 180, the
		// pitch comes from asin of the height difference over the distance, and rz is reset to 0.
		mposx = camdata.x;
		mposy = camdata.y;
		mposz = camdata.z;
		distxz = Mathf.Sqrt ((mposx - trgtposx) * (mposx - trgtposx) + (mposy - trgtposy) * (mposy - trgtposy) + (mposz - trgtposz) * (mposz - trgtposz));
		cammove.scatch.ry = -57.29579f * Mathf.Atan2 (trgtposx - mposx, mposz - trgtposz);
		cammove.scatch.ry += 180;
		cammove.scatch.rx = 57.29579f * Mathf.Asin ((mposy - trgtposy) / distxz);
		cammove.scatch.rz = 0;
		// With dolly, the target x becomes the centre's x, so the camera slides until it is level
		// with the target in x; without it, the position target stays as initCalcCatch left it.
		if (cammove.scatch.dolly) {
			cammove.scatch.x = cammove.scatch.x + (trgtposx - cammove.scatch.x);
		} else {
			//ドリー指定なし
		}
		// Position and field of view adjustments add onto the stored target on every call, while
		// rx, ry and rz were recomputed above, so the rotation adjustments do not pile up.
		cammove.scatch.x += adjx;
		cammove.scatch.y += adjy;
		cammove.scatch.z += adjz;
		cammove.scatch.rx += adjrx;
		cammove.scatch.ry += adjry;
		cammove.scatch.rz += adjrz;
		cammove.scatch.vangle += adjvangle;
	} // CalcCatch

	/// <summary>
	/// initRevolveメソッド
	/// </summary>
	private void initRevolve (float sx, float sy, float sz, float tx, float ty, float tz, float ry, float speed)
	{
		// rt0 uses the same sign convention as the yaw in Closeup, but in radians; rdist ignores
		// height, so the orbit is flat.
		rsx = sx;
		rsz = sz;
		rt0 = -Mathf.Atan2 (tx - sx, sz - tz);
		rdist = Mathf.Sqrt ((sx - tx) * (sx - tx) + (sz - tz) * (sz - tz));
		rthe = 0;
		// The requested ry in degrees becomes rdest in radians with its sign flipped, and rdifthe
		// takes the matching sign. For example, ry 90 at speed 1 gives rdest −1.5708 and steps of
		// −0.01 per 60 fps frame, ending after 158 frames.
		rdest = -ry * 3.1415927f / 180;
		// rry keeps the starting yaw so Revolve can add the swept angle to it.
		rry = camdata.ry;
		if (rdest > 0) {
			rdifthe = speed * 0.01f;
		} else {
			rdifthe = -speed * 0.01f;
		}
		status = true;
	} // initRevolve
	
	/// <summary>
	/// Revolveメソッド
	/// </summary>
	private void Revolve ()
	{
		float xx, zz;
		// xx and zz are offsets on a circle of radius rdist that passes through the start (both
		// are 0 when rthe is 0), rotated by rt0 into world x and z; y is never changed.
		xx = rdist * Mathf.Sin (rthe);
		zz = -rdist * (1f - Mathf.Cos (rthe));
		camdata.x = rsx + xx * Mathf.Cos (rt0) + zz * Mathf.Sin (rt0);
		camdata.z = rsz - xx * Mathf.Sin (rt0) + zz * Mathf.Cos (rt0);
		// The yaw follows the swept angle and is wrapped into −180 to 180: 370 becomes 10, 200
		// becomes −160 and −200 becomes 160.
		camdata.ry = rry + 57.29579f * rthe;
		if (camdata.ry > 0) {
			int i = (int)(camdata.ry / 360);
			camdata.ry = camdata.ry - i * 360;
			if (camdata.ry > 180) {
				camdata.ry = camdata.ry - 360;
			}
		} else {
			int i = (int)(camdata.ry / 360);
			camdata.ry = camdata.ry - i * 360;
			if (camdata.ry < -180) {
				camdata.ry = camdata.ry + 360;
			}
		}
		// The pose for this frame was computed before the angle advances, and the sweep ends on
		// the frame rthe passes rdest. With ry 0 the first frame ends it; with speed 0 and a
		// nonzero ry it never ends.
		rthe = rthe + rdifthe * vrate;
		if (rdest > 0) {
			if (rthe > rdest) {
				status = false;
			}
		} else {
			if (rthe <= rdest) {
				status = false;
			}
		}
	} // Revolve

	/// <summary>
	/// Edits the camera.
	/// </summary>
	/// <returns>The camera.</returns>
	/// <param name="mode">Mode.</param>
	/// <param name="size">Size.</param>
	/// <param name="nearClipPlane">Near clip plane.</param>
	/// <param name="farClipPlane">Far clip plane.</param>
	public void EditCamera(string mode, float size, float nearClipPlane, float farClipPlane) {
		// orthographicSize is set in both modes. Only the exact string "orthographic" switches the
		// projection; anything else, including null, selects perspective.
		Camera camera = GetComponent<Camera>();
		camera.orthographicSize = size;
		camera.nearClipPlane = nearClipPlane;
		camera.farClipPlane = farClipPlane;
		if (mode == "orthographic") {
			camera.orthographic = true;
		} else {
			camera.orthographic = false;
		}
	} // EditCamera

}
