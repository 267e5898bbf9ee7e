/*
 * Plays TVML scripts on a Unity object: each frame Update runs script lines through RunLine until
 * a line waits, the scripts end, or playback is paused or stopped. RunLine skips comments, parses
 * the line with tvmlparser, checks it against a template from tvmlparser.doittmpl, and hands it to
 * Dispatch. Dispatch looks up the named target with Lookup and calls the matching character,
 * camera, prop, set, light, movie, sound, drawing, subtitle or direct object, reading parameters
 * through S, F, P and Spec. A line that must wait stores a condition, and optionally a release
 * action, on the current PlayState; Update stays on that line until the condition turns false.
 * Interrupted scripts and push markers share one stack. initialize must resolve the components
 * before anything plays; ResetScene, which playScript calls, does this on first use.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

/// <summary>
/// TVMLエンジン
/// 毎フレーム、待ちになるまでスクリプトを1行ずつ tvmlparser で解釈し、各DBのオブジェクトへ振り分ける。
/// wait=yes は各オブジェクトの setXxxAsync / getXxxAsync / getStatusXxx の組で待つ。
/// TCameraDB は Awake で付ける (TCameraDB.Awake が tvmlengine を探すので RequireComponent にはしない)。
/// </summary>
[RequireComponent(typeof(tvmlparser), typeof(TCharacterDB), typeof(TPropDB))]
[RequireComponent(typeof(TSetDB), typeof(TLightDB), typeof(TSoundDB))]
[RequireComponent(typeof(TMovieDB), typeof(TDrawingDB), typeof(TDirect))]
[RequireComponent(typeof(TSubtitle), typeof(TSuper), typeof(TMocap))]
public class tvmlengine : MonoBehaviour
{
	/// <summary>
	/// Static so other components can reach the camera database; Awake and initialize both go
	/// through Need, so they return the same component.
	/// </summary>
	public static TCameraDB cameradb;

	tvmlparser parser;
	TCharacterDB characterdb;
	TPropDB propdb;
	TSetDB setdb;
	TLightDB lightdb;
	TSoundDB sounddb;
	TMovieDB moviedb;
	TDrawingDB drawingdb;
	TDirect tdirect;
	TSubtitle subtitle;
	TSuper tsuper;
	TMocap mocapdb;		// openmocap の共有モーションDB

	// 再生状態 (push/pop と割り込みで同じスタックに積む)
	class PlayState
	{
		/// <summary>
		/// A push marker shares this array with the state it came from, and Update relies on that
		/// reference equality to discard leftover markers.
		/// </summary>
		public string[] lines;
		public int index;			// 次に実行する行
		public bool comment;		// /* */ の中
		/// <summary>
		/// While this is set and returns true, Update keeps re-checking it and runs no further
		/// line; it is cleared once it returns false or throws.
		/// </summary>
		public Func<bool> waitCond;	// 待ち条件
		public Action waitRelease;	// FF で待ちを外す
	}
	/// <summary>
	/// Null before the first script, which makes Update and stepForwardLine do nothing.
	/// </summary>
	PlayState cur;
	/// <summary>
	/// Holds states saved by interrupts and push markers; playScript, stop, direct:end and
	/// initialize empty it.
	/// </summary>
	Stack<PlayState> stack = new Stack<PlayState>();

	/// <summary>
	/// Guards the one-time setup in initialize, so the super layer and the dummy camera are set up
	/// on the first call only.
	/// </summary>
	bool initialized;
	bool playing;
	bool paused;
	bool skip;			// skipscript(switch=on)
	bool fromhere;		// playfromhere() までの読み飛ばし
	/// <summary>
	/// Set by camera:autoswitching and reported by getCameraAutoswitchingSwitch; ResetScene turns
	/// it off.
	/// </summary>
	bool autoswitching;
	/// <summary>
	/// One-based row of the line that ran last.
	/// </summary>
	int lineNumber;
	/// <summary>
	/// Counts Update calls; NextFrame compares against it to wait exactly one frame.
	/// </summary>
	int frame;
	/// <summary>
	/// Values: -1 means nothing pending, 0 means a caption was just set, and a positive value is
	/// the number of lines started since then.
	/// </summary>
	int captionLines = -1;	// 字幕を出してからの行数 (LineNumberListner 用)
	Color? bgcolor;			// cgenv:bgcolor (後から作るカメラにも適用)
	/// <summary>
	/// Name of the placeholder camera that DummyCamera adds after every camera reset.
	/// </summary>
	const string DUMMYCAMERA = "tvml:dummycamera";
	/// <summary>
	/// Name of the full-screen drawing base used by title:on; its text element is TITLE + ":text".
	/// </summary>
	const string TITLE = "tvml:title";

	/// <summary>
	/// Props whose TMove throw trajectory UpdateThrow advances each frame; an entry is dropped once
	/// the throw ends or the prop is gone.
	/// </summary>
	List<TProp> throwing = new List<TProp>();
	/// <summary>
	/// Parts attached by changeparts, keyed "name/joint"; ResetParts destroys them by that key.
	/// </summary>
	Dictionary<string, GameObject> parts = new Dictionary<string, GameObject>();

	// 現在の行
	Doit d;
	/// <summary>
	/// d holds the parser's result for the current line, and t holds the template with the same
	/// event and command; the parameter helpers index both arrays with the same position.
	/// </summary>
	Doit t;		// そのテンプレート

	// E_JOINT の順に対応する骨 (changeparts)
	static readonly E_NODE[] jointnode = {
		E_NODE.root, E_NODE.lhip, E_NODE.lknee, E_NODE.lankle, E_NODE.rhip, E_NODE.rknee, E_NODE.rankle, E_NODE.hip,
		E_NODE.chest, E_NODE.lshoulder, E_NODE.lelbow, E_NODE.lwrist, E_NODE.rshoulder, E_NODE.relbow, E_NODE.rwrist,
		E_NODE.neck, E_NODE.head, E_NODE.jaw, E_NODE.leye, E_NODE.reye, E_NODE.root };

	/// <summary>
	/// The camera database is fetched or added here, when the component is created, instead of
	/// waiting for initialize.
	/// </summary>
	void Awake()
	{
		cameradb = Need<TCameraDB>();
	}

	/// <summary>
	/// Fetches or adds every database component, does the one-time setup, and resets the play
	/// state. It leaves scene objects alone, so it can be called again safely as a reset of
	/// playback only.
	/// </summary>
	public void initialize()
	{
		parser = Need<tvmlparser>();
		characterdb = Need<TCharacterDB>();
		cameradb = Need<TCameraDB>();
		propdb = Need<TPropDB>();
		setdb = Need<TSetDB>();
		lightdb = Need<TLightDB>();
		sounddb = Need<TSoundDB>();
		moviedb = Need<TMovieDB>();
		drawingdb = Need<TDrawingDB>();
		tdirect = Need<TDirect>();
		subtitle = Need<TSubtitle>();
		tsuper = Need<TSuper>();
		mocapdb = Need<TMocap>();
		if (!initialized) {
			initialized = true;
			tsuper.initialize();
			DummyCamera();
		}
		playing = false;
		paused = false;
		lineNumber = 0;
		cur = null;
		stack.Clear();
	}

	/// <summary>
	/// Returns the component already on this object or adds one, so repeated calls give the same
	/// instance.
	/// </summary>
	T Need<T>() where T : Component
	{
		T c = GetComponent<T>();
		if (c == null) c = gameObject.AddComponent<T>();
		return c;
	}

	// カメラ0番はダミー (TCameraDB.addCamera)。最初のカメラが切り替えられなくなるのを防ぐ
	void DummyCamera()
	{
		// An empty camera database is initialized first; if caminstance is still null afterwards,
		// the camera resource did not load and no dummy is added.
		if (cameradb.numcam == 0) cameradb.initialize();
		if (cameradb.caminstance == null) { TError.Log(gameObject, "Error: Resources \"Camera\" could not load"); return; }
		cameradb.id_ActiveCamera = 0;
		cameradb.addCamera(DUMMYCAMERA);
	}

	/// <summary>
	/// The full rectangle goes to the camera database, while the super and drawing layers receive
	/// only the width and height.
	/// </summary>
	public void setPlayerViewPortRect(float x, float y, float w, float h)
	{
		cameradb.X = x;
		cameradb.Y = y;
		cameradb.Width = w;
		cameradb.Height = h;
		cameradb.CameraRectIsChanged = true;
		tsuper.SetViewPortRect(w, h);
		drawingdb.UpdateServer(w, h);
	}

	public void setDataSearchPath(string path)
	{
		// A static field, so a single search path is shared by everything that resolves files
		// through TFilePath.
		TFilePath.datasearchpath = path;
	}

	/// <summary>
	/// Clears the scene, throws away any interrupted or running scripts, and starts this script at
	/// its first line with skipscript off.
	/// </summary>
	public void playScript(string script)
	{
		ResetScene();
		stack.Clear();
		Use(NewState(script));
		TError.ResetError();
		playing = true;
		paused = false;
		skip = false;
		// When any line begins with playfromhere(, every earlier line runs in skip mode until
		// direct:playfromhere clears fromhere; Multiline makes ^ match at the start of each line.
		fromhere = Regex.IsMatch(script, @"^\s*playfromhere\s*\(", RegexOptions.Multiline);
	}

	// 割り込み: 今の再生状態を積んで割り込みスクリプトを最後まで流し、終われば戻る
	public void interruptScriptThenReturnToMain(string script)
	{
		// Only a playing script is saved. Otherwise the interrupt runs by itself and nothing is
		// resumed when it ends.
		if (playing && cur != null) stack.Push(cur);
		// The paused flag and both skip flags are left unchanged, so an interrupt that arrives
		// while paused waits for play().
		Use(NewState(script));
		playing = true;
	}

	/// <summary>
	/// Clears the pause only; after stop or direct:end playing is false, so a new playScript is
	/// needed.
	/// </summary>
	public void play() { paused = false; }

	public void pause() { paused = true; }

	/// <summary>
	/// Ends playback and clears the status of every object so nothing is left running or waited on;
	/// the objects themselves stay in the scene.
	/// </summary>
	public void stop()
	{
		playing = false;
		paused = false;
		stack.Clear();
		// The wait is dropped without calling its release action.
		if (cur != null) { cur.waitCond = null; cur.waitRelease = null; }
		// Each character is also sent Stop(1.0f, false); clearing a character's status is wrapped
		// in Safe so one failure does not stop the loop.
		for (int i = 0; i < characterdb.GetNumberOfCharacters(); i++) { Safe(characterdb.getCharacterByid(i).clearStatus); characterdb.getCharacterByid(i).Stop(1.0f, false); }
		for (int i = 0; i < propdb.numprop; i++) { TProp p = propdb.getPropByid(i); if (p != null) p.clearStatus(); }
		for (int i = 0; i < setdb.numset; i++) setdb.getSetByid(i).clearStatus();
		if (sounddb.AudioServer != null) foreach (TSound s in sounddb.AudioServer) s.clearStatus();
		for (int i = 0; i < moviedb.nummovie; i++) moviedb.getMovieByid(i).clearStatus();
		foreach (TDrawing dr in drawingdb.DrawingServer) dr.clearStatus();
		if (cameradb.caminstance != null) foreach (TCamera cam in cameradb.caminstance) cam.clearStatus();
		tdirect.clearStatus();
		throwing.Clear();
	}

	// FF: 今の待ちを外して次の行へ
	public void stepForwardLine()
	{
		// Does nothing when no line is waiting.
		if (cur == null || cur.waitCond == null) return;
		// The release (for example the Async flag reset or TDirect.clearStatus) runs before the
		// condition is dropped, so the next Update goes on to the following line.
		if (cur.waitRelease != null) cur.waitRelease();
		cur.waitCond = null;
		cur.waitRelease = null;
	}

	public bool getStatusPlay() { return playing; }

	public int getLineNumber() { return lineNumber; }

	/// <summary>
	/// Reports the combined flag, so it is also true while the script is skipping ahead to
	/// playfromhere.
	/// </summary>
	public bool getSkipScript() { return Skip; }

	public bool getCameraAutoswitchingSwitch() { return autoswitching; }

	/// <summary>
	/// The skip state is passed along so the camera database knows the switch happens during
	/// skipped lines.
	/// </summary>
	public void switchCamera(string name)
	{
		cameradb.switchCamera(name, Skip);
	}

	/// <summary>
	/// True in either skip mode; every sk and Skip argument in this class uses this combined value.
	/// </summary>
	bool Skip { get { return skip || fromhere; } }

	PlayState NewState(string script)
	{
		PlayState s = new PlayState();
		// CRLF becomes LF first so it is not split twice: "a\r\nb" gives ["a","b"], whereas
		// splitting on both characters directly would give ["a","","b"]. A lone CR also ends a
		// line, and index starts at 0.
		s.lines = script.Replace("\r\n", "\n").Split('\n', '\r');
		return s;
	}

	void Use(PlayState s)
	{
		cur = s;
		// TError is given the lines and the row before index (-1 for a fresh state), so its
		// messages point into the script now running.
		TError.SetTVMLData(s.lines);
		TError.SetPlayRow(s.index - 1);
	}

	// ------------------------------------------------------------ main loop
	void Update()
	{
		frame++;
		// 字幕の後に行が進んだら次のフレームで表示時間を数え始める (同じフレームでは字幕がまだ描かれていない)
		if (captionLines > 0) { captionLines = -1; Safe(() => subtitle.LineNumberListner(1)); }
		// Throws and error flushing run every frame, even while paused or stopped.
		UpdateThrow();
		FlushError();
		if (!playing || paused || cur == null) return;
		// Runs as many lines as it can in one frame and leaves the loop only when a line waits,
		// the scripts end, or playback is paused or ended; a script without waits can finish
		// within a single frame.
		while (playing && !paused) {
			if (cur.waitCond != null) {
				bool w = false;
				// A condition that throws is logged and treated as finished.
				try { w = cur.waitCond(); } catch (Exception e) { TError.Log(gameObject, "Error: wait failed", e); }
				if (w) break;
				cur.waitCond = null;
				cur.waitRelease = null;
			}
			if (cur.index >= cur.lines.Length) {
				while (stack.Count > 0 && stack.Peek().lines == cur.lines) stack.Pop();	// pop されなかった push の印は捨てる
				// Example: main calls push (the marker shares main's lines), then an interrupt
				// pushes main's state on top. When the interrupt ends, main's state is popped and
				// resumed. When main later ends, its own marker matches cur.lines and is thrown
				// away. continue lets the resumed state's wait be checked first.
				if (stack.Count > 0) { Use(stack.Pop()); continue; }
				playing = false;
				break;
			}
			try {
				// index moves past the line before it runs. A throwing line is therefore skipped
				// on the next pass, a push saves the following line, and a wait set by the line
				// holds before the next one.
				RunLine(cur.index++);
			} catch (Exception e) {
				TError.Log(gameObject, "Error: " + cur.lines[cur.index - 1].Trim(), e);
			}
			// Errors are flushed after every line while TError's play row still points at that
			// line.
			FlushError();
		}
		FlushError();
	}

	void RunLine(int row)
	{
		string text = cur.lines[row].Trim();
		lineNumber = row + 1;
		TError.SetPlayRow(row);
		// Counts every started line, including comments and blank ones.
		if (captionLines >= 0) captionLines++;

		// コメントはここで読み飛ばす (/* */ の中かどうかは再生状態ごとに持つ)
		if (cur.comment) { cur.comment = !text.EndsWith("*/"); return; }
		if (text.StartsWith("//")) return;
		if (text.StartsWith("/*")) { cur.comment = !(text.Length >= 4 && text.EndsWith("*/")); return; }

		// The untrimmed line goes to the parser; a null result means there is nothing to run.
		d = parser.Parser(cur.lines[row]);
		if (d == null) return;

		// パーサと同じ切り方でイベント名とコマンド名を取り、そのテンプレートを探して返ってきた命令と照合する
		string ev = "direct", rest = text;
		// The text before the first colon is the event, with "direct" as the default; for
		// "character:bow(name=A)", ev is "character" and cmd is "bow". If there is no "(", the
		// Substring call below throws, and Update logs that.
		int pos = rest.IndexOf(':');
		if (pos != -1) { ev = rest.Substring(0, pos).Trim(); rest = rest.Substring(pos + 1).Trim(); }
		pos = rest.IndexOf('(');
		string cmd = rest.Substring(0, pos).Trim();
		t = null;
		// Linear search through the templates; the first one with the same event and command wins.
		for (int j = 0; j < tvmlparser.doittmpl.Length; j++) {
			Doit tp = tvmlparser.doittmpl[j];
			if (tp != null && tp.eventname == ev && tp.commandname == cmd) { t = tp; break; }
		}
		// Rejected when no template exists, or when the parser returned a different command from
		// the one read from the text.
		if (t == null || d.eventname != ev || d.commandname != cmd) {
			TError.Log(gameObject, string.Format("Parse Error : \r\ntvml:{0}\r\nError : \r\n「{1}:{2}」 is not a command.", text, ev, cmd));
			return;
		}
		// 引数なしの「wait()」はパーサが誤ってエラーを出すが既定値で実行できる
		if (rest.Substring(pos + 1).Trim() == ")") TError.ResetError();
		Dispatch(ev, cmd);
	}

	// TError のメッセージを行と行番号つきでログファイルに追記する (tvmlplayer が開始時に空にするファイル)
	void FlushError()
	{
		// Messages build up in TError and are drained after each line and once per frame.
		string e = TError.GetError();
		if (string.IsNullOrEmpty(e)) return;
		TError.ResetError();
		Debug.Log(e);
		try {
			// The path is built by adding a backslash and a file name to the temp folder; a failed
			// write is ignored because the message has already gone to Debug.Log.
			System.IO.File.AppendAllText(System.IO.Path.GetTempPath() + "\\tvmlplayerLog.txt", e + "\r\n");
		} catch (Exception) {
		}
	}

	/// <summary>
	/// Logs an exception as "Error: engine" instead of letting it abort the caller, so a reset or
	/// stop can carry on with the remaining objects.
	/// </summary>
	void Safe(Action a)
	{
		try { a(); } catch (Exception e) { TError.Log(gameObject, "Error: engine", e); }
	}

	void Err(string message)
	{
		TError.Log(gameObject, "Error: " + message);
	}

	// ------------------------------------------------------------ parameters
	// cval/fval はテンプレートの型で読む (他方は前の行の残り)。"*" "&" が省略されたときはどちらも不定
	int Idx(string n)
	{
		// Linear search by name through the template; returns -1 when the command has no such
		// parameter.
		for (int k = 0; k < t.numparameter; k++) { if (t.parameter[k].name == n) return k; }
		return -1;
	}

	E_PARSER_PARAMETER_IS P(string n)
	{
		int k = Idx(n);
		// A parameter missing from the template counts as omitted.
		return k < 0 ? E_PARSER_PARAMETER_IS.EPPI_OMITTED : d.parameter[k].pis;
	}

	bool Spec(string n) { return P(n) == E_PARSER_PARAMETER_IS.EPPI_SPECIFIED; }

	bool IsNum(int k)
	{
		// Both number kinds count, and both read fval.
		return t.parameter[k].type == E_PARSER_PARAMETER_TYPE.EPPT_NUMBER || t.parameter[k].type == E_PARSER_PARAMETER_TYPE.EPPT_NUMBER_SYSTEM;
	}

	string S(string n)
	{
		int k = Idx(n);
		if (k < 0) return string.Empty;
		// A number is formatted with the invariant culture, so 1.5 becomes "1.5" whatever the
		// system locale.
		if (IsNum(k)) return F(n).ToString(CultureInfo.InvariantCulture);
		// An omitted system string reads as empty; other strings return cval even when omitted,
		// and a null becomes empty.
		if (t.parameter[k].type == E_PARSER_PARAMETER_TYPE.EPPT_STRING_SYSTEM && !Spec(n)) return string.Empty;
		return d.parameter[k].cval ?? string.Empty;
	}

	float F(string n)
	{
		int k = Idx(n);
		float v = 0f;
		if (k < 0) return v;
		// A string parameter is parsed as an invariant float and yields 0 if it is not a number. S
		// and F call each other only for the opposite type, so they never loop.
		if (!IsNum(k)) { float.TryParse(S(n), NumberStyles.Float, CultureInfo.InvariantCulture, out v); return v; }
		// An omitted system number reads as 0 rather than fval.
		if (t.parameter[k].type == E_PARSER_PARAMETER_TYPE.EPPT_NUMBER_SYSTEM && !Spec(n)) return v;
		return d.parameter[k].fval;
	}

	// 単位つきの速度 ("3s" は秒)
	E_PARSER_PARAMETER_TYPE U(string n)
	{
		// Gives the unit type the parser recorded for a specified value, and plain number when
		// omitted; speed and time use it to tell frames or seconds apart.
		return Spec(n) ? d.parameter[Idx(n)].type : E_PARSER_PARAMETER_TYPE.EPPT_NUMBER;
	}

	/// <summary>
	/// Exact, case-sensitive match: only "on" is true.
	/// </summary>
	bool B(string n) { return S(n) == "on"; }

	bool W { get { return S("wait") == "yes"; } }

	Vector3 V(string x, string y, string z) { return new Vector3(F(x), F(y), F(z)); }

	/// <summary>
	/// Alpha is always 1.
	/// </summary>
	Color Col() { return new Color(F("r"), F("g"), F("b"), 1f); }

	// "on" "off" "-6dB" または数値 → 線形の音量
	float Level(string s)
	{
		if (s == "on") return 1f;
		if (s == "off") return 0f;
		float v;
		// Decibels are converted as 10^(v/20): "-6dB" gives about 0.50 and "0dB" gives 1. An
		// unparsable dB value becomes 0 dB, which is 1, while a bare unparsable value gives 0.
		if (s.EndsWith("dB")) { float.TryParse(s.Substring(0, s.Length - 2), NumberStyles.Float, CultureInfo.InvariantCulture, out v); return Mathf.Pow(10f, v / 20f); }
		float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out v);
		return v;
	}

	// ------------------------------------------------------------ wait record
	void Hold(Func<bool> cond, Action release)
	{
		// No wait is recorded while skipping, so skipped lines never hold the loop.
		if (Skip) return;
		// Stored on cur, so the wait belongs to the script state that ran this line.
		cur.waitCond = cond;
		cur.waitRelease = release;
	}

	// Async/Status の組: setXxxAsync(W) して getXxxAsync() && getStatusXxx() の間その行に留まる
	void Async(Action<bool> set, Func<bool> get, Func<bool> status)
	{
		set(W);
		// set(W) has already run, so with wait=no get() is false and nothing holds. The release
		// clears the flag so that stepForwardLine lets the line go.
		Hold(() => get() && status(), () => set(false));
	}

	// 読み込みは skipscript 中も待つ
	void Block(Func<bool> cond)
	{
		// Unlike Hold this ignores Skip and sets no release, so stepForwardLine drops the
		// condition without notifying the object.
		cur.waitCond = cond;
		cur.waitRelease = null;
	}

	// 次のフレームまで待つ
	void NextFrame()
	{
		// Example: set at frame 10, the condition holds until Update raises frame to 11 on the
		// next frame.
		int f = frame;
		Block(() => frame == f);
	}

	// ------------------------------------------------------------ lookups
	TCharacter c;
	/// <summary>
	/// These hold the target found by Lookup for the current line and keep their values between
	/// lines; creating commands assign them inside Dispatch where they need one.
	/// </summary>
	TCamera cam;
	TProp p;
	TSet st;
	TLight l;
	TMovie m;
	TSound snd;
	TDrawing dr;

	bool Found(object o, string kind, string n)
	{
		// Returns whether the object exists, logging "<kind> "<name>" is not found" when it does
		// not.
		if (o == null) Err(kind + " \"" + n + "\" is not found");
		return o != null;
	}

	// カメラは名前で暗黙に作る
	TCamera Cam(string n)
	{
		// Any camera command other than switch, autoswitching and delete creates a missing camera,
		// and a new camera takes the stored background colour.
		if (cameradb.getCameraByname(n) == null) {
			cameradb.addCamera(n);
			if (bgcolor != null) cameradb.getCameraByname(n).GetComponent<Camera>().backgroundColor = (Color)bgcolor;
		}
		return cameradb.getCameraByname(n);
	}

	// プロップは open のときに作る (読み込みに失敗した同名のものは消しておく)
	TProp PropOpen(string n)
	{
		TProp tp = propdb.getPropByname(n);
		// An existing prop is returned unchanged, so opening it again reuses the same object.
		if (tp != null) return tp;
		propdb.Delete(n);
		propdb.addProp(n);
		return propdb.getPropByname(n);
	}

	// カメラやアタッチの対象: キャラクタかプロップ
	object Target(string n, out E_CAMERA_TARGET tt)
	{
		// A character wins over a prop of the same name, and tt tells the caller which kind was
		// returned.
		tt = E_CAMERA_TARGET.ECT_CHARACTER;
		TCharacter tc = characterdb.getCharacterByname(n);
		if (tc != null) return tc;
		tt = E_CAMERA_TARGET.ECT_PROP;
		TProp tp = propdb.getPropByname(n);
		if (tp != null) return tp;
		Err("target \"" + n + "\" is not found");
		return null;
	}

	// 名前で命令の対象を引く。作る命令と名前のない命令は除く
	bool Lookup(string ev, string cmd)
	{
		// Returns false, after logging, only when an existing target is required but missing;
		// Dispatch then skips the line. Events not listed here, such as direct or title, always
		// pass.
		string n = S("name");
		switch (ev) {
		case "character":
			if (cmd == "openmodel" || cmd == "casting" || cmd == "openmocap" || cmd == "openparts" || cmd == "delete") return true;
			c = characterdb.getCharacterByname(n);
			return Found(c, ev, n);
		case "camera":
			if (cmd == "switch" || cmd == "autoswitching" || cmd == "delete") return true;
			cam = Cam(n);
			return Found(cam, ev, n);
		case "prop":
		// webcam commands act on the prop that carries the webcam plate, so they look up the prop.
		case "webcam":
			if (cmd.StartsWith("open")) return true;
			p = propdb.getPropByname(n);
			return Found(p, "prop", n);
		case "set":
			if (cmd == "openmodel") return true;
			st = setdb.getSetByname(n);
			return Found(st, ev, n);
		case "light":
			if (cmd == "delete") return true;
			// Every light command except switch creates a missing light; switch needs the light to
			// exist already.
			if (cmd != "switch" && lightdb.getLightByname(n) == null) lightdb.addLight(n);
			l = lightdb.getLightByname(n);
			return Found(l, ev, n);
		case "movie":
			if (cmd == "open" || cmd == "playfile" || cmd == "wait_playfile") return true;
			m = moviedb.getMovieByname(n);
			return Found(m, ev, n);
		case "sound":
			if (cmd == "open" || cmd == "delete") return true;
			snd = sounddb.Search(n);
			return Found(snd, ev, n);
		case "drawing":
			if (cmd == "openbase" || cmd == "settext" || cmd == "setimage" || cmd == "delete") return true;
			dr = drawingdb.Search(n);
			return Found(dr, ev, n);
		}
		return true;
	}

	// ------------------------------------------------------------ dispatch
	void Dispatch(string ev, string cmd)
	{
		if (!Lookup(ev, cmd)) return;
		string n = S("name");
		// The skip state is read once, before any command here can change it.
		bool sk = Skip;
		object tg;
		E_CAMERA_TARGET tt;

		// Each case key is "event:command"; any other key falls through to default and is logged.
		switch (ev + ":" + cmd) {
		// ---- character
		case "character:openmodel":
			characterdb.addModel(S("model"), S("filename"), S("assetname"));
			// Holds while getStatusAddModel is true, and does so in skip mode as well.
			Block(characterdb.getStatusAddModel);
			break;
		case "character:casting": {
			ModelDB? md = characterdb.getModelByname(S("model"));
			if (md == null || md.Value.prefab == null) { Err("model \"" + S("model") + "\" is not loaded"); break; }
			// Deleting first means casting an existing name replaces that character.
			characterdb.Delete(n);
			characterdb.addCharacter(n, S("model"));
			c = characterdb.getCharacterByname(n);
			c.m_pPose = c.GetComponent<TPose>();	// 配役したら原点に立たせる (position がなくても動けるように)
			c.Position(0f, 0f, 0f, 0f, 0f, 0f, 1f, "standing");
			NextFrame();	// TCharacter.Start / TTS.Start は次のフレーム
			break;
		}
		case "character:setvoice":
			// Flags telling the character whether adjlevel and adjlpf were left out follow the
			// values themselves.
			c.SetVoice(n, S("voicetype"), F("adjlevel"), F("adjlpf"), !Spec("adjlevel"), !Spec("adjlpf"), F("speed"), F("pitch"), F("intonation"),
				F("volume"), F("param0"), F("param1"), F("param2"), S("paramtype"), F("voicequality"), F("styleid"),
				F("lpause"), F("mpause"), F("spause"), F("npause"), S("dicid"));
			break;
		case "character:visible":
			c.Visible(B("switch"));
			// Both the renderer visibility and the active flag are switched.
			c.setActive(B("switch"));
			break;
		case "character:position":
			c.Position(F("x"), F("y"), F("z"), F("rx"), F("ry"), F("rz"), F("scale"), S("posture"));
			break;
		case "character:talk": {
			if (sk) break;	// 読み飛ばし中は話さない
			// 省略された値は setvoice の値を使う (マスクのビット)
			short mask = 0;
			// Example: giving only speed and volume leaves bits 2, 4, 16 and 128 set, so the mask
			// is 150.
			if (!Spec("speed")) mask |= 1;
			if (!Spec("pitch")) mask |= 2;
			if (!Spec("intonation")) mask |= 4;
			if (!Spec("volume")) mask |= 8;
			if (!Spec("param0")) mask |= 16;
			if (!Spec("paramtype")) mask |= 128;
			c.Talk(n, S("text"), (int)F("texttype"), F("lipsync"), F("speed"), F("pitch"), F("intonation"), F("volume"), F("param0"),
				S("paramtype"), F("texttype"), mask, F("voicequality"), F("styleid"), F("lpause"), F("mpause"), F("spause"), F("npause"), S("dicid"));
			// The caption is set before the wait so it shows while the line holds.
			Caption();
			Async(c.setTalkAsync, c.getTalkAsync, c.getStatusTalk);
			break;
		}
		case "character:talkfile":
			if (sk) break;
			c.Talkfile(S("filename"), F("lipsync"));
			Caption();
			Async(c.setTalkfileAsync, c.getTalkfileAsync, c.getStatusTalkfile);
			break;
		case "character:gesture":
			c.Gesture(B("switch"), S("type"), F("degree"), F("speed"));
			break;
		case "character:walk":
			// A step count is used only when step is given without x or z; otherwise the character
			// walks to the point x, y, z.
			if (Spec("step") && !Spec("x") && !Spec("z")) {
				c.Walk((int)F("step"), F("speed"), F("stride"), F("raise"), F("updown"), F("bodyswing"), F("armswing"), F("headswing"), F("waistlevel"), sk,
					!Spec("stride"), !Spec("raise"), !Spec("updown"), !Spec("bodyswing"), !Spec("armswing"), !Spec("headswing"), !Spec("waistlevel"));
			} else {
				c.Walk(F("x"), F("y"), F("z"), F("speed"), F("stride"), F("raise"), F("updown"), F("bodyswing"), F("armswing"), F("headswing"), F("waistlevel"), sk,
					!Spec("stride"), !Spec("raise"), !Spec("updown"), !Spec("bodyswing"), !Spec("armswing"), !Spec("headswing"), !Spec("waistlevel"));
			}
			Async(c.setWalkAsync, c.getWalkAsync, c.getStatusWalk);
			break;
		case "character:step":
			c.Step(F("x"), F("y"), F("z"), F("speed"), F("raise"), S("type"), F("updown"), F("bodyswing"), F("armswing"), F("headswing"), F("waistlevel"), sk,
				!Spec("raise"), !Spec("updown"), !Spec("bodyswing"), !Spec("armswing"), !Spec("headswing"), !Spec("waistlevel"));
			Async(c.setStepAsync, c.getStepAsync, c.getStatusStep);
			break;
		case "character:stop":
			c.Stop(1.0f, sk);
			// Stop receives the skip state, so while skipping it can take effect without
			// animating.
			Async(c.setStopAsync, c.getStopAsync, c.getStatusStop);
			break;
		case "character:sit":
			c.Sit(F("speed"), F("hiplevel"), F("hipposition"), sk, !Spec("hiplevel"), !Spec("hipposition"));
			Async(c.setSitAsync, c.getSitAsync, c.getStatusSit);
			break;
		case "character:stand":
			c.Stand(F("speed"), sk);
			Async(c.setStandAsync, c.getStandAsync, c.getStatusStand);
			break;
		case "character:jump":
			c.Jump(F("x"), F("y"), F("z"), F("d"), F("height"), F("speed"), F("spin"), S("mode"), sk);
			Async(c.setJumpAsync, c.getJumpAsync, c.getStatusJump);
			break;
		case "character:turn":
			c.Turn(F("d"), F("speed"), S("type"), S("mode"), sk);
			Async(c.setTurnAsync, c.getTurnAsync, c.getStatusTurn);
			break;
		case "character:bow":
			c.Bow(F("speed"), F("level"), S("type"), sk);
			Async(c.setBowAsync, c.getBowAsync, c.getStatusBow);
			break;
		case "character:tumble":
			c.Tumble(F("rx"), F("rz"), F("speed"), sk);
			Async(c.setTumbleAsync, c.getTumbleAsync, c.getStatusTumble);
			break;
		case "character:byebye":
			Byebye();
			// Byebye is carried out as a sequence pose, so it waits on the sequence pose flags.
			Async(c.setSequenceposeAsync, c.getSequenceposeAsync, c.getStatusSequencepose);
			break;
		case "character:look":
			// Look records its own wait.
			Look();
			break;
		case "character:gaze":
			c.Gaze(F("rx"), F("ry"), F("rz"), F("speed"), S("type"), sk);
			Async(c.setGazeAsync, c.getGazeAsync, c.getStatusGaze);
			break;
		case "character:shake":
			c.Shake(B("switch"), F("degree"));
			break;
		case "character:swing":
			c.Swing(B("switch"), F("speed"), F("degree"), S("type"));
			break;
		case "character:pose":
			c.Pose(S("pose"), F("speed"), S("type"), sk);
			Async(c.setPoseAsync, c.getPoseAsync, c.getStatusPose);
			break;
		case "character:definepose":
			// 指定した軸は値を使う(0)、指定しない軸は制御しない(2)
			c.Definepose(S("pose"), S("joint"), F("rx"), F("ry"), F("rz"), F("mx"), F("my"), F("mz"),
				Spec("rx") ? 0 : 2, Spec("ry") ? 0 : 2, Spec("rz") ? 0 : 2, Spec("mx") ? 0 : 2, Spec("my") ? 0 : 2, Spec("mz") ? 0 : 2, S("relative") == "on");
			break;
		case "character:sequencepose":
			c.Sequencepose(S("sequencepose"), F("speed"), sk);
			Async(c.setSequenceposeAsync, c.getSequenceposeAsync, c.getStatusSequencepose);
			break;
		case "character:definesequencepose":
			c.Definesequencepose(S("sequencepose"), S("pose"), F("speed"), S("type"));
			break;
		case "character:action":
			c.Action(S("action"), F("layer"), S("wrapmode"), F("speed"), F("degree"), sk);
			Async(c.setActionAsync, c.getActionAsync, c.getStatusAction);
			break;
		case "character:openmocap":
			// A negative result from Openmocap means the motion did not load.
			if (mocapdb.Openmocap(S("motion"), S("filename")) < 0) Err("motion \"" + S("filename") + "\" could not load");
			break;
		case "character:mocap":
			c.Mocap(mocapdb, S("motion"), F("preresettime"), F("resettime"), S("stopmode"), F("yscale"), F("xzscale"), F("speed"),
				(int)F("repeat"), (int)F("from"), (int)F("to"), S("ydiff") == "on", S("jointignored"), sk);
			Async(c.setMocapAsync, c.getMocapAsync, c.getStatusMocap);
			break;
		case "character:openmouth":
			c.OpenMouth(B("switch"), F("degree"), F("speed"), sk);
			Async(c.setOpenMouthAsync, c.getOpenMouthAsync, c.getStatusOpenMouth);
			break;
		case "character:expression":
			c.Expression(S("type"), F("degree"), F("speed"), sk);
			Async(c.setExpressionAsync, c.getExpressionAsync, c.getStatusExpression);
			break;
		case "character:blink":
			c.Blink(B("switch"), F("frequency"));
			break;
		case "character:autogesture":
			c.Autogesture(B("switch"), S("type"));
			break;
		case "character:openparts":
			// 部品はモデルとして TCharacterDB に読み込む (名前は part)
			characterdb.addModel(S("part"), S("filename"), string.Empty);
			// Blocks like openmodel until the part has loaded.
			Block(characterdb.getStatusAddModel);
			break;
		case "character:changeparts":
			ChangeParts();
			break;
		case "character:resetparts":
			ResetParts(n, S("joint"));
			break;
		case "character:move":
			if (S("type") == "throw") {
				c.MoveThrow(F("vx"), F("vy"), F("vz"), F("v0"), F("ylevel"), F("bounce"), F("gravity"));
			} else {
				// Anything other than servo or gravity moves uniformly. P passes whether each axis
				// was given, so the character can tell which axes to move.
				E_CHARACTER_MOVE_TYPE mt = S("type") == "servo" ? E_CHARACTER_MOVE_TYPE.ECMT_SERVO : S("type") == "gravity" ? E_CHARACTER_MOVE_TYPE.ECMT_GRAVITY : E_CHARACTER_MOVE_TYPE.ECMT_UNIFORM;
				c.Move(F("x"), F("y"), F("z"), F("rx"), F("ry"), F("rz"), F("speed"), mt, P("x"), P("y"), P("z"), P("rx"), P("ry"), P("rz"), sk);
			}
			Async(c.setMoveAsync, c.getMoveAsync, c.getStatusMove);
			break;
		case "character:delete":
			characterdb.Delete(n);
			break;
		// These waits have no release, so stepForwardLine drops them without touching the
		// character.
		case "character:wait_talk": Hold(c.getStatusTalk, null); break;
		case "character:wait_talkfile": Hold(c.getStatusTalkfile, null); break;
		case "character:wait_walk": Hold(c.getStatusWalk, null); break;
		case "character:wait_step": Hold(c.getStatusStep, null); break;
		case "character:wait_stop": Hold(c.getStatusStop, null); break;
		case "character:wait_stand": Hold(c.getStatusStand, null); break;
		case "character:wait_sit": Hold(c.getStatusSit, null); break;
		case "character:wait_jump": Hold(c.getStatusJump, null); break;
		case "character:wait_turn": Hold(c.getStatusTurn, null); break;
		case "character:wait_bow": Hold(c.getStatusBow, null); break;
		case "character:wait_look": Hold(c.getStatusLook, null); break;
		case "character:wait_gaze": Hold(c.getStatusGaze, null); break;
		case "character:wait_pose": Hold(c.getStatusPose, null); break;
		case "character:wait_sequencepose": Hold(c.getStatusSequencepose, null); break;
		case "character:wait_action": Hold(c.getStatusAction, null); break;
		case "character:wait_byebye": Hold(c.getStatusSequencepose, null); break;	// byebye は sequencepose で動く
		case "character:wait_tumble": Hold(c.getStatusTumble, null); break;
		case "character:wait_openmouth": Hold(c.getStatusOpenMouth, null); break;
		case "character:wait_mocap": Hold(c.getStatusMocap, null); break;
		case "character:wait_expression": Hold(c.getStatusExpression, null); break;
		case "character:wait_move": Hold(c.getStatusMove, null); break;

		// ---- camera
		case "camera:switch":
			switchCamera(n);
			break;
		case "camera:position":
			cam.Position(F("x"), F("y"), F("z"), F("rx"), F("ry"), F("rz"), F("vangle"));
			break;
		case "camera:move":
			// U reports the unit of speed, for example seconds or frames.
			cam.Move(F("x"), F("y"), F("z"), F("rx"), F("ry"), F("rz"), F("vangle"), P("x"), P("y"), P("z"), P("rx"), P("ry"), P("rz"), P("vangle"),
				F("speed"), U("speed"), CamType(), Transition(), sk);
			Async(cam.setMoveAsync, cam.getMoveAsync, cam.getStatusMove);
			break;
		case "camera:wait_move": Hold(cam.getStatusMove, null); break;
		case "camera:closeup":
			// Target has already logged the error when it returns null.
			if ((tg = Target(S("target"), out tt)) == null) break;
			cam.Closeup(tg, tt, F("speed"), U("speed"), B("dolly"), B("track"), CamType(), Transition(), F("adjx"), F("adjy"), F("adjz"),
				F("adjrx"), F("adjry"), F("adjrz"), F("adjvangle"), F("adjpan"), F("adjtilt"), F("adjzoom"), sk);
			Async(cam.setCloseupAsync, cam.getCloseupAsync, cam.getStatusCloseup);
			break;
		case "camera:wait_closeup": Hold(cam.getStatusCloseup, null); break;
		case "camera:twoshot": {
			E_CAMERA_TARGET tt2;
			object tg2;
			// target2 is looked up only after target1 is found.
			if ((tg = Target(S("target1"), out tt)) == null || (tg2 = Target(S("target2"), out tt2)) == null) break;
			cam.Twoshot(tg, tg2, tt, tt2, F("speed"), U("speed"), B("dolly"), B("track"), CamType(), Transition(), F("adjx"), F("adjy"), F("adjz"),
				F("adjrx"), F("adjry"), F("adjrz"), F("adjvangle"), F("adjpan"), F("adjtilt"), F("adjzoom"), sk);
			Async(cam.setTwoshotAsync, cam.getTwoshotAsync, cam.getStatusTwoshot);
			break;
		}
		case "camera:wait_twoshot": Hold(cam.getStatusTwoshot, null); break;
		case "camera:catch":
			if ((tg = Target(S("target"), out tt)) == null) break;
			cam.Catch(tg, tt, B("dolly"), F("speed"), U("speed"), B("track"), F("adjx"), F("adjy"), F("adjz"), F("adjrx"), F("adjry"), F("adjrz"), F("adjvangle"), sk);
			Async(cam.setCatchAsync, cam.getCatchAsync, cam.getStatusCatch);
			break;
		case "camera:wait_catch": Hold(cam.getStatusCatch, null); break;
		case "camera:revolve":
			// With a target it orbits that character or prop; otherwise it orbits the point x, y,
			// z.
			if (Spec("target")) {
				if ((tg = Target(S("target"), out tt)) == null) break;
				cam.Revolve(tg, tt, F("ry"), F("speed"), sk);
			} else {
				cam.Revolve(F("x"), F("y"), F("z"), F("ry"), F("speed"), sk);
			}
			Async(cam.setRevolveAsync, cam.getRevolveAsync, cam.getStatusRevolve);
			break;
		case "camera:wait_revolve": Hold(cam.getStatusRevolve, null); break;
		case "camera:editcamera":
			cam.EditCamera(S("mode"), F("size"), F("nearClipPlane"), F("farClipPlane"));
			break;
		case "camera:stop":
			cam.Stop();
			break;
		case "camera:autoswitching": {
			// Each switch-on resets the automation; switching off only clears the flag and leaves
			// the component, which ResetScene destroys.
			autoswitching = B("switch");
			if (!autoswitching) break;
			TAutomation au = GetComponent<TAutomation>();
			if (au == null) au = gameObject.AddComponent<TAutomation>();
			au.ResetAuto();
			break;
		}
		case "camera:delete":
			cameradb.Delete(n);
			break;

		// ---- prop
		case "prop:openmodel":
			// Reuses a prop of the same name or creates one, then blocks until the model has
			// loaded.
			p = PropOpen(n);
			p.OpenModel(S("filename"), S("assetname"));
			Block(p.getStatusOpenmodel);
			break;
		case "prop:visible":
			p.setActive(B("switch"));	// Visible() は TProp.Update が毎フレーム上書きする
			break;
		case "prop:openimageplate":
			p = PropOpen(n);
			p.OpenImagePlate(n, S("filename"), F("hsize"), F("vsize"), S("aspect"));
			Block(p.getStatusOpenimageplate);
			break;
		case "prop:openmovieplate": {
			TMovie mv = moviedb.getMovieByname(S("moviename"));
			// The movie has to be opened before it can be placed on a plate; this command records
			// no wait.
			if (!Found(mv, "movie", S("moviename"))) break;
			p = PropOpen(n);
			p.OpenMoviePlate(n, ref mv, F("hsize"), F("vsize"));
			break;
		}
		case "prop:openwebcamplate":
			p = PropOpen(n);
			// A devicename of two quote characters is taken as an empty name.
			p.OpenWebCamPlate(n, F("hsize"), F("vsize"), S("devicename") == "\"\"" ? string.Empty : S("devicename"));
			break;
		case "prop:openanimationplate":
			p = PropOpen(n);
			p.OpenAnimationPlate(S("jsonfile"), F("hsize"), F("vsize"), S("aspect"), F("fps"));
			Block(p.getStatusOpenAnimationimageplate);
			break;
		case "prop:position":
			p.SetPosition(V("x", "y", "z"));
			p.SetRotation(V("rx", "ry", "rz"));
			p.SetScale(F("scale"));
			break;
		case "prop:move": {
			// TProp.Move は処理されないので位置・回転・拡大を別々に動かす
			TProp pp = p;
			bool w = W;
			pp.Movepos(F("x"), F("y"), F("z"), P("x"), P("y"), P("z"), F("tspeed"), U("tspeed"), sk);
			pp.Moverot(F("rx"), F("ry"), F("rz"), P("rx"), P("ry"), P("rz"), F("rspeed"), U("rspeed"), sk);
			pp.Movescale(F("scale"), P("scale"), F("sspeed"), U("sspeed"), sk);
			pp.setMoveposAsync(w);
			pp.setMoverotAsync(w);
			pp.setMovescaleAsync(w);
			// Holds while any of the three movements is both awaited and still running; the
			// release clears all three flags.
			Hold(() => (pp.getMoveposAsync() && pp.getStatusMovepos()) || (pp.getMoverotAsync() && pp.getStatusMoverot()) || (pp.getMovescaleAsync() && pp.getStatusMovescale()),
				() => { pp.setMoveposAsync(false); pp.setMoverotAsync(false); pp.setMovescaleAsync(false); });
			break;
		}
		case "prop:wait_move": {
			// Copied for the same reason as in prop:move; this waits on the movements whether or
			// not they were started with wait=yes.
			TProp pp = p;
			Hold(() => pp.getStatusMovepos() || pp.getStatusMoverot() || pp.getStatusMovescale(), null);
			break;
		}
		case "prop:throw": {
			// TProp に投げる処理はないので、TCharacter.MoveThrow と同じく TMove で軌道を計算し、毎フレーム位置を置く
			TMove tm = p.GetComponent<TMove>();
			// The trajectory starts from the prop's current local position.
			Vector3 from = p.transform.localPosition;
			tm.initThrow(from.x, from.y, from.z, F("vx"), F("vy"), F("vz"), F("v0"), F("ylevel"), F("bounce"), F("gravity"));
			// Contains prevents a second entry; throwing again simply re-initializes the same
			// TMove.
			if (!throwing.Contains(p)) throwing.Add(p);
			// Waits only with wait=yes, and has no release.
			if (W) Hold(tm.statusThrow, null);
			break;
		}
		case "prop:wait_throw":
			// prop:throw の TMove の状態で待つ
			Hold(p.GetComponent<TMove>().statusThrow, null);
			break;
		case "prop:attach": {
			if ((tg = Target(S("target"), out tt)) == null) break;
			E_JOINT jt;
			// A missing or unknown joint attaches to Root.
			if (!Joint(S("joint"), out jt)) jt = E_JOINT.Root;
			p.Attach(tg, tt, jt, B("switch"), F("x"), F("y"), F("z"), F("rx"), F("ry"), F("rz"), F("scale"));
			break;
		}
		case "prop:action":
			p.Action(S("action"));
			Async(p.setActionAsync, p.getActionAsync, p.getStatusAction);
			break;
		case "prop:animationplay":
			p.AnimationPlay(B("switch"));
			break;
		case "prop:wait_action": Hold(p.getStatusAction, null); break;
		case "prop:delete":
			propdb.Delete(n);
			break;
		case "prop:attachurl":
			// TProp に URL を持つ場所がない
			Err("prop:attachurl is not supported");
			break;

		// ---- set
		case "set:openmodel":
			// Unlike props, a set is created only when missing and is never deleted first.
			if (setdb.getSetByname(n) == null) setdb.addSet(n);
			st = setdb.getSetByname(n);
			st.OpenModel(S("filename"), S("assetname"));
			Block(st.getStatusOpenmodel);
			break;
		case "set:position":
			st.SetPosition(V("x", "y", "z"));
			break;
		case "set:action":
			st.Action(S("action"), F("speed"));
			Async(st.setActionAsync, st.getActionAsync, st.getStatusAction);
			break;
		case "set:wait_action": Hold(st.getStatusAction, null); break;
		case "set:change":
			// isActive を付け替える (TSet.Update が表示に反映する)
			for (int i = 0; i < setdb.numset; i++) setdb.getSetByid(i).isActive = false;
			// Only the chosen set stays active.
			st.isActive = true;
			break;

		// ---- light
		case "light:flat":
			// A flat light is passed a zero position and uses only the vx, vy, vz direction.
			l.Flat(Col(), Vector3.zero, V("vx", "vy", "vz"), F("intensity"));
			break;
		case "light:point":
			l.Point(Col(), V("x", "y", "z"), F("constant"), F("linear"), F("quadratic"), F("intensity"), F("range"));
			break;
		case "light:spot":
			l.Spot(Col(), V("x", "y", "z"), V("vx", "vy", "vz"), F("constant"), F("linear"), F("quadratic"), F("intensity"), F("spotangle"));
			break;
		case "light:ambient":
			l.Ambient(Col());
			break;
		case "light:switch":
			l.Switch(B("switch"));
			break;
		case "light:delete":
			lightdb.Delete(n);
			break;

		// ---- movie
		case "movie:open":
			// An existing movie with the same name is removed before loading, and the line blocks
			// until the file has loaded.
			moviedb.Delete(n);
			moviedb.addMovie(n, S("filename"));
			m = moviedb.getMovieByname(n);
			Block(m.getStatusMovieFileLoad);
			break;
		case "movie:play":
			// Playing a movie that is not loaded logs an error and starts nothing.
			if (!m.checkAvailability()) { Err("movie \"" + n + "\" is not loaded"); break; }
			m.Play((int)F("repeat"), sk);
			Async(m.setMovieAsync, m.getMoviePlayAsync, m.getStatusMovie);
			break;
		case "movie:stop": m.Stop(); break;
		case "movie:pause": m.Pause(); break;
		case "movie:resume": m.Resume(); break;
		case "movie:wait_play": {
			TMovie mv = m;
			float until = F("time");
			// A negative time waits for the whole playback; time=5 lets the line go once
			// getPlayedTime reaches 5 or playback ends.
			Hold(() => mv.getStatusMovie() && (until < 0f || mv.getPlayedTime() < until), null);
			break;
		}
		case "movie:playfile":
		case "movie:goto":
		case "movie:wait_playfile":
			// TMovie には画面に出す場所もシークもない
			Err("movie:" + cmd + " is not supported");
			break;

		// ---- webcam (プロップの板ポリに付いた TWebCamera)
		case "webcam:play":
		case "webcam:pause":
		case "webcam:resume":
		case "webcam:stop": {
			// The webcam is searched among the prop's children.
			TWebCamera wc = p.gameObject.GetComponentInChildren<TWebCamera>();
			if (!Found(wc, "webcam", n)) break;
			if (cmd == "play") wc.Play();
			else if (cmd == "pause") wc.Pause();
			else if (cmd == "resume") wc.Resume();
			else wc.Stop();
			break;
		}

		// ---- title: 全面のベースに背景色、その上に文字 (drawing のしくみで出す)
		case "title:on":
			// bg=white and bg=black become hex colours, and any other value is passed through
			// unchanged.
			drawingdb.OpenBase(TITLE, "0%", "0%", string.Empty, "100%", "100%", "100", S("bg") == "white" ? "#ffffff" : S("bg") == "black" ? "#000000" : S("bg"));
			drawingdb.SetText(TITLE + ":text", S("text"), TITLE, "0%", "0%", string.Empty, "100%", "100%", "center", "clip", "ja", "transparent", "100%");
			drawingdb.Search(TITLE + ":text").DrawingText.GetComponent<GUIText>().color = S("bg") == "white" ? Color.black : Color.white;	// 白地に白文字にしない
			drawingdb.Search(TITLE).Display("on");
			break;
		case "title:off":
			// Removes the title base by name.
			drawingdb.Delete(TITLE);
			break;

		// ---- super
		case "super:on":
			tsuper.SuperOn(F("x"), F("y"), S("text"));
			break;
		case "super:off":
			tsuper.SuperOff();
			break;

		// ---- sound
		case "sound:open":
			// Creates the audio with no wait.
			sounddb.CreateNewAudio(n, S("filename"));
			break;
		case "sound:play":
			snd.Play(F("from"), F("to"), F("repeat"));
			Async(snd.setPlayAsync, snd.getPlayAsync, snd.getStatusPlay);
			break;
		case "sound:stop": snd.Stop(); break;
		case "sound:pause": snd.Pause(); break;
		case "sound:resume": snd.Resume(); break;
		case "sound:goto":
			// The time is passed as an invariant-culture string.
			snd.Goto(F("time").ToString(CultureInfo.InvariantCulture));
			break;
		case "sound:fade":
			snd.Fade(Level(S("level")), F("speed"));
			Async(snd.setFadeAsync, snd.getFadeAsync, snd.getStatusFade);
			break;
		case "sound:level":
			snd.Level(Level(S("level")));
			break;
		case "sound:delete":
			sounddb.Delete(n);
			break;
		case "sound:wait_play": Hold(snd.getStatusPlay, null); break;
		case "sound:wait_fade": Hold(snd.getStatusFade, null); break;

		// ---- drawing (座標と大きさは文字列のまま渡す)
		case "drawing:openbase":
			// layer is truncated to an int, so 2.7 becomes "2".
			drawingdb.OpenBase(n, S("x"), S("y"), S("refmode"), S("height"), S("width"), ((int)F("layer")).ToString(), S("color"));
			break;
		case "drawing:settext":
			drawingdb.SetText(n, S("text"), S("parent"), S("x"), S("y"), S("refmode"), S("height"), S("width"), S("align"), S("overtext"),
				S("language"), S("basecolor"), S("halftone"));
			break;
		case "drawing:setimage": {
			drawingdb.SetImage(n, S("filename"), S("parent"), S("x"), S("y"), S("refmode"), S("height"), S("width"), S("align"), S("aspect"));
			TDrawing di = drawingdb.Search(n);
			Block(() => di != null && !di.GetStatusTexture());	// GetStatusTexture は読み込み済みで true
			break;
		}
		case "drawing:display":
			// Passes the switch string as given.
			dr.Display(S("switch"));
			break;
		case "drawing:position":
			// 位置だけを即座に動かす (roll と layer を受ける方法はない)
			dr.Move(S("x"), S("y"), 1f, true);
			break;
		case "drawing:move":
			// The speed and skip state go to Move, and Async makes the line wait for it when
			// wait=yes.
			dr.Move(S("x"), S("y"), F("speed"), sk);
			Async(dr.setMoveAsync, dr.getMoveAsync, dr.getStatusMove);
			break;
		case "drawing:fade":
			dr.Fade(S("transparent"), F("speed"), sk);
			Async(dr.setFadeAsync, dr.getFadeAsync, dr.getStatusFade);
			break;
		case "drawing:wait_move": Hold(dr.getStatusMove, null); break;
		case "drawing:stop":
			dr.Stop();
			break;
		case "drawing:delete":
			drawingdb.Delete(n);
			break;

		// ---- cgenv
		case "cgenv:bgcolor":
			// 全カメラの背景色を変え、後から作るカメラのために覚えておく
			bgcolor = Col();
			// The colour is also stored in bgcolor so that Cam applies it to cameras created
			// later.
			foreach (TCamera tc in cameradb.caminstance) tc.GetComponent<Camera>().backgroundColor = (Color)bgcolor;
			break;
		case "cgenv:loadscene":
			// ここにはシーンを読み込む手段がない
			Err("cgenv:loadscene is not supported: no scene can be loaded here (name=" + n + ")");
			break;

		// ---- direct
		case "direct:wait": {
			if (sk) break;
			float time = F("time");
			// Example: 60 frames becomes 60 / 30 = 2 seconds.
			if (U("time") == E_PARSER_PARAMETER_TYPE.EPPT_NUMBER_FRAME) time /= 30f;	// フレーム指定は 30fps として秒に直す
			tdirect.wait(time);
			// stepForwardLine clears TDirect through the release action.
			Hold(tdirect.GetStatusWait, tdirect.clearStatus);
			break;
		}
		case "direct:setcaption": {
			// switch=off only hides the subtitle and leaves captionReady unchanged.
			if (!B("switch")) { subtitle.Off(); break; }
			subtitle.Initialize();
			SubtitleAttribute sa = new SubtitleAttribute();
			sa.Displaytime = ((int)F("displaytime")).ToString();	// Convert.ToInt16 で読まれる
			sa.Color = S("color");
			sa.Font = S("font");
			sa.FontSize = S("fontsize");
			sa.X = S("x");
			sa.Y = S("y");
			sa.Height = S("height");
			sa.Width = S("width");
			sa.Border = S("border");
			// Converted to an int string in the same way as displaytime.
			sa.BorderWidth = ((int)F("borderwidth")).ToString();
			sa.BorderColor = S("bordercolor");
			subtitle.SetSubtitleParameter(sa);
			subtitle.On();
			// From here on, talk and talkfile captions are shown.
			captionReady = true;
			break;
		}
		case "direct:skipscript":
			// Changes only skipscript and keeps any pending playfromhere.
			SetSkip(B("switch"), fromhere);
			break;
		case "direct:playfromhere":
			// Ends only the skip up to playfromhere; SetSkip restores the paused objects once both
			// flags are off.
			SetSkip(skip, false);
			break;
		case "direct:end":
			// Saved states are dropped as well, so an interrupted main script does not resume.
			playing = false;
			stack.Clear();
			break;
		case "direct:reset":
			ResetScene();
			break;
		case "direct:captionout":
			subtitle.Off();
			break;
		case "direct:push": {
			// 今の位置 (push の次の行) を積む。pop でそこへ戻る
			PlayState s = new PlayState();
			s.lines = cur.lines;
			s.index = cur.index;
			// The marker shares cur.lines, and its index already points past the push because
			// RunLine advanced it before running.
			stack.Push(s);
			break;
		}
		case "direct:pop":
			// 積んだ位置へ戻る (一度戻った後の pop では積まれていないので何もしない)
			if (stack.Count > 0) Use(stack.Pop());
			break;

		// ---- developper
		case "developper:runmethod": {
			// 名前のオブジェクトにメソッドを SendMessage で送る
			GameObject go = GameObject.Find(n);
			// GameObject.Find only finds active objects.
			if (!Found(go, "object", n)) break;
			// SendMessage calls the method on every component of that object that has it.
			go.SendMessage(S("method"));
			break;
		}
		default:
			// Reached by a template command that has no case here.
			Err(ev + ":" + cmd + " is not handled");
			break;
		}
	}

	/// <summary>
	/// Set by direct:setcaption with switch on and cleared by ResetScene; it also decides whether
	/// ResetScene resets the subtitle.
	/// </summary>
	bool captionReady;

	// talk/talkfile の caption=。setcaption の後だけ出る
	void Caption()
	{
		// Does nothing for an empty caption or before setcaption has run.
		if (S("caption") == string.Empty || !captionReady) return;
		subtitle.SetDialog(S("caption"));
		// Starts the line count that Update uses to begin timing the caption.
		captionLines = 0;
	}

	E_CAMERA_TYPE CamType()
	{
		string s = S("type");
		// An empty or unknown type gives servo.
		return s == "uniform" ? E_CAMERA_TYPE.ECT_UNIFORM : s == "humanlike" ? E_CAMERA_TYPE.ECT_HUMANLIKE : E_CAMERA_TYPE.ECT_SERVO;
	}

	E_CAMERA_TRANSITION Transition()
	{
		// Anything other than "immediate" gives a continuous transition.
		return S("transition") == "immediate" ? E_CAMERA_TRANSITION.ECT_IMMEDIATE : E_CAMERA_TRANSITION.ECT_CONTINUOUS;
	}

	bool Joint(string s, out E_JOINT j)
	{
		j = E_JOINT.Root;
		// IsDefined with a string checks exact enum names, so "Root" is accepted and "root" or "0"
		// is not; j stays Root on failure.
		if (string.IsNullOrEmpty(s) || !Enum.IsDefined(typeof(E_JOINT), s)) return false;
		j = (E_JOINT)Enum.Parse(typeof(E_JOINT), s);
		return true;
	}

	// look の対象: キャラクタ、プロップ、"camera" (今のカメラ)、カメラ名、"lookforward"
	void Look()
	{
		string tn = S("target");
		float sp = F("speed");
		string ty = S("type");
		bool tr = B("track");
		TCharacter tc = characterdb.getCharacterByname(tn);
		TProp tp = tc == null ? propdb.getPropByname(tn) : null;
		// The name "camera" means the active camera; any other name is looked up as a camera.
		TCamera tcam = tn == "camera" ? cameradb.getActiveCamera() : cameradb.getCameraByname(tn);
		// Order of precedence: character, then prop, then camera, then "lookforward", which passes
		// null.
		if (tc != null) c.Look(tc, sp, ty, tr, Skip);
		else if (tp != null) c.Look(tp, sp, ty, tr, Skip);
		else if (tcam != null) c.Look(tcam, sp, ty, tr, Skip);
		else if (tn == "lookforward") c.Look((System.Object)null, sp, ty, tr, Skip);
		else { Err("look target \"" + tn + "\" is not found"); return; }
		Async(c.setLookAsync, c.getLookAsync, c.getStatusLook);
	}

	// byebye: 手を挙げて前腕を振る2つのポーズを definepose で作り、sequencepose で交互に流して default に戻す
	void Byebye()
	{
		string hand = S("hand") == "left" ? "Left" : "Right";
		float sg = hand == "Left" ? -1f : 1f;
		// The name includes the hand and the degree, so each combination is defined once and
		// reused; for example "byebye:Right:1".
		string seq = "byebye:" + hand + ":" + F("degree").ToString(CultureInfo.InvariantCulture);
		if (c.m_pPose.getSequenceposeID(seq) == -1) {
			for (int i = 0; i < 2; i++) {
				c.Definepose(seq + i, hand + "UpperArm", 0f, 0f, sg * 80f, 0f, 0f, 0f, 0, 0, 0, 2, 2, 2, false);
				// Example with degree 1 and the right hand: the upper arm is at 80, and the
				// forearm is at 45 in pose 0 and 95 in pose 1; the left hand negates every angle.
				c.Definepose(seq + i, hand + "LowerArm", 0f, 0f, sg * (70f + (i * 2 - 1) * 25f * F("degree")), 0f, 0f, 0f, 0, 0, 0, 2, 2, 2, false);
			}
			// Six steps alternate pose 0 and pose 1, and a final step returns to the default pose.
			for (int k = 0; k < 6; k++) c.Definesequencepose(seq, seq + (k % 2), F("speed"), "servo");
			c.Definesequencepose(seq, "default", F("speed"), "servo");
		}
		c.Sequencepose(seq, F("speed"), Skip);
	}

	// changeparts: openparts で読んだモデルを複製し、関節の骨に付ける (TCharacter.addChild、TProp.Attach と同じ)
	void ChangeParts()
	{
		E_JOINT j;
		ModelDB? md = characterdb.getModelByname(S("part"));
		// The joint is checked before the part, so a bad joint is reported first.
		if (!Joint(S("joint"), out j)) { Err("joint \"" + S("joint") + "\" is not a joint"); return; }
		if (md == null || md.Value.prefab == null) { Err("part \"" + S("part") + "\" is not opened"); return; }
		// Any part already on this joint is removed first.
		ResetParts(S("name"), S("joint"));
		GameObject go = Instantiate(md.Value.prefab);
		// jointnode is indexed by the joint's enum value. When the bone is missing the new copy is
		// destroyed, so nothing is left in the scene.
		if (!c.addChild(jointnode[(int)j], go)) { Destroy(go); Err("joint \"" + S("joint") + "\" has no bone"); return; }
		parts[S("name") + "/" + S("joint")] = go;
	}

	// resetparts: 付けた部品を外す (joint=All ですべて)
	void ResetParts(string name, string joint)
	{
		// The keys are copied so entries can be removed during the loop. The "/" after the name
		// keeps "A" from matching parts of "AB".
		foreach (string key in new List<string>(parts.Keys)) {
			if (key.StartsWith(name + "/") && (joint == "All" || key == name + "/" + joint)) {
				if (parts[key] != null) Destroy(parts[key]);
				parts.Remove(key);
			}
		}
	}

	// prop:throw の軌道を進める
	void UpdateThrow()
	{
		// Walks backwards so RemoveAt does not skip the next entry.
		for (int i = throwing.Count - 1; i >= 0; i--) {
			TProp tp = throwing[i];
			TMove tm = tp == null ? null : tp.GetComponent<TMove>();
			// Dropped once the prop is destroyed, it has no TMove, or its throw has finished.
			if (tm == null || !tm.statusThrow()) { throwing.RemoveAt(i); continue; }
			float x = 0f, y = 0f, z = 0f;
			tm.Throw(ref x, ref y, ref z);
			// The computed position replaces the prop's position every frame.
			tp.SetPosition(new Vector3(x, y, z));
		}
	}

	// skipscript / playfromhere。読み飛ばしが終わったら、その間に止めていたものを戻す
	void SetSkip(bool on, bool here)
	{
		bool was = Skip;
		skip = on;
		fromhere = here;
		// Only the change from skipping to not skipping restores anything; turning skip on, or
		// staying off, returns here.
		if (!was || Skip) return;
		// The active camera is activated again, movies leave skip mode, and characters whose
		// action was held back by the skip restart it as a loop.
		if (cameradb.caminstance != null && cameradb.caminstance.Count > 0) cameradb.activateCamera();
		for (int i = 0; i < moviedb.nummovie; i++) moviedb.getMovieByid(i).SkipScript(false);
		for (int i = 0; i < characterdb.GetNumberOfCharacters(); i++) {
			TCharacter tc = characterdb.getCharacterByid(i);
			if (tc.manmove.action.ActIsWaitingForSkpScptOff) tc.Action(tc.manmove.action.action, 1.0f, "loop", tc.manmove.action.speed, 1.0f, false);
		}
	}

	// 場面を空にする (reset と新しい playScript の前)
	void ResetScene()
	{
		// On the first use this also resolves the components, so playScript can be called before
		// initialize.
		if (!initialized) initialize();
		for (int i = 0; i < characterdb.GetNumberOfCharacters(); i++) {
			// 消えるまでの間に動かないように (共有のモーションDBも空にするため)
			TCharacter tc = characterdb.getCharacterByid(i);
			Safe(tc.clearStatus);
			// Disabled so the character does not run while it waits to be destroyed.
			tc.enabled = false;
		}
		Safe(characterdb.deleteAllCharacters);
		characterdb.modeldb.Clear();	// deleteAllModels は TLoadModels を消してしまうので使わない
		// The dummy camera is added again after all cameras are deleted.
		Safe(() => { cameradb.deleteAllCameras(); DummyCamera(); });
		Safe(propdb.deleteAllProps);
		Safe(setdb.deleteAllSets);
		Safe(lightdb.deleteAllLights);
		Safe(sounddb.Reset);
		Safe(moviedb.deleteAllMovies);
		Safe(drawingdb.Reset);
		// The subtitle is reset only if setcaption has run since the last reset.
		if (captionReady) Safe(subtitle.Reset);
		Safe(() => { tsuper.deleteAll(); tsuper.initialize(); });
		// Called outside Safe, so an exception here ends the reset, and the fields below keep
		// their old values.
		mocapdb.deleteAllMocap();
		tdirect.clearStatus();
		TAutomation au = GetComponent<TAutomation>();
		// Autoswitching is removed with the scene, and the flags below return to their starting
		// values.
		if (au != null) Destroy(au);
		autoswitching = false;
		captionReady = false;
		captionLines = -1;
		bgcolor = null;
		throwing.Clear();
		parts.Clear();
	}
}
