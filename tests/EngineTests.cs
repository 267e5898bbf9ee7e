using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine's start, the camera:, light:, set: and prop: commands and the main loop rules,
// played through the interative scene (TestScene.Play) and read back from the objects and the log file.
public class EngineTests
{
	const string Cam = "camera: position(name=c1, x=0, y=1, z=5, ry=180)\ncamera: switch(name=c1)\n";
	const string Box = "prop: openmodel(name=box, filename=Setprops/newnormal/newnormal)\n";

	/// <summary>
	/// Files for a run go in the temp folder and are written again on each call.
	/// </summary>
	static string Data { get { return Path.Combine(Path.GetTempPath(), "enginedata"); } }

	// a 4x2 PNG
	static string Png()
	{
		Directory.CreateDirectory(Data);
		string png = Path.Combine(Data, "red.png");
		File.WriteAllBytes(png, Convert.FromBase64String(
			"iVBORw0KGgoAAAANSUhEUgAAAAQAAAACCAIAAADwyuo0AAAAEElEQVR4nGP4z8AARwzIHABvqgf5gNwAKAAAAABJRU5ErkJggg=="));
		return png;
	}

	static Camera CamOf(string name)
	{
		Transform t = TestScene.Find(name);
		// Returns null when the named object is gone, so a deleted camera reads as null.
		return t == null ? null : t.GetComponentInChildren<Camera>();
	}

	// the script's camera stands where position put it and move with wait=yes holds the next line for its time
	[Fact]
	public void CameraPositionThenMoveWithWait()
	{
		// The prop line is a marker: its not-found error reaches the log only once that line runs,
		// which shows when the wait ended.
		tvmlengine e = TestScene.Play(Cam + "camera: move(name=c1, x=2, speed=1s, type=uniform, wait=yes)\nprop: position(name=nosuch, x=1)\n");
		TestScene.Run(0.1f);
		Camera c = CamOf("c1");
		Assert.True(c.enabled);
		Assert.Equal(5f, c.transform.position.z, 2);
		Assert.Equal(180f, c.transform.rotation.eulerAngles.y, 1);
		Assert.DoesNotContain("nosuch", TestScene.Log);
		float t = TestScene.RunUntil(() => TestScene.Log.Contains("nosuch"), 3);
		Assert.InRange(t, 0.6f, 1.5f);
		Assert.Equal(2f, c.transform.position.x, 1);
		Assert.False(e.getStatusPlay());
	}

	// closeup, twoshot, catch and revolve aim the camera at prop targets; editcamera, stop, switch and delete
	[Fact]
	public void CameraTargetsAndEditing()
	{
		string plates = Cam + "prop: openimageplate(name=p1, filename=" + Png() + ", hsize=1, vsize=1)\nprop: position(name=p1, x=3, y=1, z=0)\n" +
			"prop: openimageplate(name=p2, filename=" + Png() + ", hsize=1, vsize=1)\nprop: position(name=p2, x=-3, y=1, z=0)\n";
		TestScene.PlayToEnd(plates + "camera: closeup(name=c1, target=p1, speed=0.5s, type=uniform, wait=yes)\n");
		Transform c = CamOf("c1").transform;
		// closeup puts c1 2 in front of p1 along z, still looking along -z.
		Assert.Equal(new Vector3(3, 1, 2), c.position);
		Assert.Equal(180f, c.rotation.eulerAngles.y, 1);
		// Each PlayToEnd replays Cam and the plates, so every shot starts from c1 at 0,1,5.
		TestScene.PlayToEnd(plates + "camera: twoshot(name=c1, target1=p1, target2=p2, speed=0.5s, type=uniform, wait=yes)\n");
		// twoshot centres on x = (3 + -3) / 2 = 0 and backs off past z=5.
		Assert.Equal(0f, CamOf("c1").transform.position.x, 2);
		Assert.True(CamOf("c1").transform.position.z > 5f);
		TestScene.PlayToEnd(plates + "camera: catch(name=c1, target=p1, speed=0.5s, wait=yes)\ncamera: stop(name=c1)\n");
		// Looking from 0,1,5 to p1 at 3,1,0: atan2(3, -5) is about 149 degrees.
		Assert.Equal(149f, CamOf("c1").transform.rotation.eulerAngles.y, 0);
		TestScene.PlayToEnd(plates + "camera: revolve(name=c1, target=p1, ry=90, speed=1s, wait=yes)\n" +
			"camera: editcamera(name=c1, mode=orthographic, size=4)\n");
		// revolve keeps the distance from p1: sqrt(3*3 + 5*5) = sqrt(34).
		Assert.Equal(Math.Sqrt(34), Vector3.Distance(CamOf("c1").transform.position, new Vector3(3, 1, 0)), 1);
		Assert.InRange(CamOf("c1").transform.rotation.eulerAngles.y, 88f, 92f);
		Assert.True(CamOf("c1").orthographic);
		// c2 is switched to before c1 is deleted, and the log must stay empty.
		TestScene.PlayToEnd(Cam + "camera: position(name=c2, x=9)\ncamera: switch(name=c2)\ncamera: delete(name=c1)\n");
		TestScene.Run(0.1f);
		Assert.Equal("", TestScene.Log);
		Assert.Null(TestScene.Find("c1"));
		Assert.True(CamOf("c2").enabled);
		Assert.Equal(9f, CamOf("c2").transform.position.x, 2);
	}

	// stop ends a revolve where it is; a tracking catch applies its adjustment once and ends
	[Fact]
	public void CameraStopEndsARevolveAndACatchAdjustsOnce()
	{
		TestScene.PlayToEnd(Cam + Box + "camera: revolve(name=c1, target=box, ry=360, speed=1, wait=no)\nwait(time=0.3)\ncamera: stop(name=c1)\n");
		Vector3 p = CamOf("c1").transform.position;
		TestScene.Run(0.5f);
		// stop comes after 0.3 s of a full turn; half a second more must leave c1 where it was.
		Assert.Equal(p, CamOf("c1").transform.position);
		Assert.True(TestScene.PlayToEnd(Cam + Box + "camera: catch(name=c1, target=box, adjy=0.5, wait=yes)\n", 10) >= 0);
		// The >= 0 shows the tracking catch ended by itself.
		Assert.Equal(1.5f, CamOf("c1").transform.position.y, 2);
	}

	const string Boxes = "camera: position(name=c1, x=2, y=3, z=6, ry=180)\ncamera: switch(name=c1)\n" +
		"prop: openmodel(name=b1, filename=Setprops/newnormal/newnormal)\nprop: position(name=b1, x=1, y=1, z=0)\n" +
		"prop: openmodel(name=b2, filename=Setprops/newnormal/newnormal)\nprop: position(name=b2, x=-1, y=1, z=0)\n";

	// a tracking closeup or twoshot holds the shot with its pan adjustment; adjvangle widens a twoshot
	[Fact]
	public void CameraTrackingHoldsTheShotAndTwoshotTakesAdjvangle()
	{
		foreach (string shot in new[] { "closeup(name=c1, target=b1", "twoshot(name=c1, target1=b1, target2=b2" }) {
			// transition=immediate gives the still shot to compare the tracking one against.
			TestScene.PlayToEnd(Boxes + "camera: " + shot + ", dolly=off, adjpan=0.2, transition=immediate)\n");
			Quaternion still = CamOf("c1").transform.rotation;
			TestScene.PlayToEnd(Boxes + "camera: " + shot + ", dolly=off, adjpan=0.2, track=on, wait=no)\n");
			TestScene.Run(3);
			// After 3 s of tracking, the shot stays within 0.1 degree of the still one.
			Assert.True(Quaternion.Angle(still, CamOf("c1").transform.rotation) < 0.1f, shot);
		}
		TestScene.PlayToEnd(Boxes + "camera: twoshot(name=c1, target1=b1, target2=b2, transition=immediate)\n");
		float fov = CamOf("c1").fieldOfView;
		TestScene.PlayToEnd(Boxes + "camera: twoshot(name=c1, target1=b1, target2=b2, adjvangle=10, transition=immediate)\n");
		// adjvangle=10 widens the field of view by 10 degrees.
		Assert.Equal(fov + 10, CamOf("c1").fieldOfView, 1);
	}

	// stop ends a tracking closeup or twoshot; a move takes the camera from a tracking twoshot to its place
	[Fact]
	public void CameraStopAndMoveEndTracking()
	{
		foreach (string shot in new[] { "closeup(name=c1, target=b1", "twoshot(name=c1, target1=b1, target2=b2" }) {
			tvmlengine e = TestScene.Play(Boxes + "camera: " + shot + ", track=on, wait=no)\nwait(time=1)\ncamera: stop(name=c1)\n" +
				"prop: position(name=b1, x=3, y=1, z=0)\nwait(time=1)\n");
			// b1 is moved after the stop; the camera must not turn after it.
			Assert.True(TestScene.RunUntil(() => TestScene.Find("b1") != null && TestScene.Find("b1").position.x == 3, 5) >= 0);
			Quaternion r = CamOf("c1").transform.rotation;
			Assert.True(TestScene.RunUntil(() => !e.getStatusPlay(), 3) >= 0);
			Assert.Equal(r, CamOf("c1").transform.rotation);
		}
		TestScene.PlayToEnd(Boxes + "camera: twoshot(name=c1, target1=b1, target2=b2, track=on, wait=no)\nwait(time=1)\n" +
			"camera: move(name=c1, x=0, y=1, z=8, rx=0, ry=180, type=uniform, speed=1s, wait=yes)\n");
		TestScene.Run(0.5f);
		// The move ends tracking, so c1 lands on exactly 0,1,8.
		Assert.Equal(new Vector3(0, 1, 8), CamOf("c1").transform.position);
		Assert.Equal(180f, CamOf("c1").transform.rotation.eulerAngles.y, 1);
	}

	// each light command sets the Light it names, made on first use; switch does not make one
	[Fact]
	public void Lights()
	{
		TestScene.PlayToEnd("light: flat(name=f, r=1, g=0, b=0, vx=0, vy=-1, vz=0, intensity=0.5)\n" +
			"light: point(name=p, r=0, g=1, b=0, x=1, y=2, z=3, intensity=2, range=7)\n" +
			"light: spot(name=s, r=0, g=0, b=1, x=0, y=3, z=0, vx=0, vy=-1, vz=0, spotangle=20)\n" +
			"light: ambient(name=a, r=0.3, g=0.3, b=0.3)\nlight: switch(name=f, switch=off)\nlight: delete(name=p)\n" +
			"light: switch(name=nolamp, switch=on)\n");
		// switch on an unknown light logs an error and makes none.
		Assert.Contains("light \"nolamp\" is not found", TestScene.Log);
		Assert.Null(TestScene.Find("nolamp"));
		Light f = TestScene.Find("f").GetComponent<Light>();
		Assert.Equal(LightType.Directional, f.type);
		Assert.Equal(new Color(1, 0, 0, 1), f.color);
		// switch off disables the Light but keeps it.
		Assert.False(f.enabled);
		// delete removes p's object.
		Assert.Null(TestScene.Find("p"));
		Light s = TestScene.Find("s").GetComponent<Light>();
		Assert.Equal(LightType.Spot, s.type);
		Assert.Equal(20f, s.spotAngle);
		Assert.Equal(3f, s.transform.position.y, 2);
		// ambient goes to RenderSettings, not to a Light.
		Assert.Equal(0.3f, RenderSettings.ambientLight.r, 2);
	}

	// sets: openmodel blocks until loaded, position places it, change shows only the named set
	[Fact]
	public void SetOpenPositionChange()
	{
		TestScene.PlayToEnd("set: openmodel(name=s1, filename=Setprops/newnormal/newnormal)\n" +
			"set: openmodel(name=s2, filename=Setprops/newnormal/newnormal)\nset: position(name=s2, x=0, y=0, z=-4)\n" +
			"set: change(name=s2)\nset: action(name=s2, action=none, speed=1, wait=yes)\n");
		TestScene.Run(0.1f);
		Assert.Equal("", TestScene.Log);
		// change hides every set but s2.
		Assert.False(TestScene.Find("s1").GetComponent<TSet>().m_setData.isVisible);
		Assert.True(TestScene.Find("s2").GetComponent<TSet>().m_setData.isVisible);
		Assert.Equal(-4f, TestScene.Find("s2").position.z, 2);
	}

	// props: openmodel, position, move with wait, action and delete
	[Fact]
	public void PropOpenPositionMoveDelete()
	{
		tvmlengine e = TestScene.Play(Box + "prop: position(name=box, x=1, y=0, z=2, ry=90, scale=2)\n" +
			"prop: move(name=box, x=3, tspeed=1s, wait=yes)\nprop: action(name=box, action=none, wait=yes)\nprop: delete(name=box)\n");
		TestScene.Run(0.2f);
		Transform b = TestScene.Find("box");
		Assert.Equal(2f, b.position.z, 2);
		Assert.Equal(90f, b.rotation.eulerAngles.y, 1);
		// scale=2 goes on the prop's root.
		Assert.Equal(2f, b.localScale.x, 2);
		Assert.Equal(1f, b.GetComponentInChildren<Renderer>().transform.parent.localScale.x, 2);	// the model's copy, not shrunk to 1/2
		// At 0.2 s into a 1 s move, x is between 1 and 3.
		Assert.True(b.position.x > 1f && b.position.x < 3f);
		// The rest, the action and then the delete, ends 0.4 to 1.5 s later.
		Assert.InRange(TestScene.RunUntil(() => !e.getStatusPlay(), 3), 0.4f, 1.5f);
		TestScene.Run(0.1f);
		Assert.Null(TestScene.Find("box"));
		Assert.Equal("", TestScene.Log);
	}

	// image plate from a PNG (and hidden by visible=off) and animation plate from a JSON list of PNGs
	[Fact]
	public void PropPlates()
	{
		string png = Png();
		string json = Path.Combine(Data, "anim.json");
		File.WriteAllText(json, "{\"Images\": [\"" + png + "\", \"" + png + "\"]}");
		TestScene.PlayToEnd(Cam + "prop: openimageplate(name=img, filename=" + png + ", hsize=2, vsize=1)\n" +
			"prop: position(name=img, x=-1, y=1)\n" +
			"prop: openimageplate(name=off, filename=" + png + ", hsize=1, vsize=1)\nprop: visible(name=off, switch=off)\n" +
			"prop: openanimationplate(name=anim, jsonfile=" + json + ", hsize=1, vsize=1, fps=10)\n" +
			"prop: animationplay(name=anim, switch=on)\n");
		TestScene.Run(0.1f);
		Assert.Equal("", TestScene.Log);
		Renderer r = TestScene.Find("img").GetComponentInChildren<Renderer>();
		Assert.True(r.enabled);
		// 4 and 2 are the sides of the PNG from Png.
		Assert.Equal(4, r.material.mainTexture.width);
		Assert.Equal(-1f, r.transform.position.x, 2);
		Assert.False(TestScene.Find("off").GetComponentInChildren<Renderer>().enabled);
		Renderer a = TestScene.Find("anim").GetComponentInChildren<Renderer>();
		Assert.True(a.enabled);
		Assert.Equal(2, a.material.mainTexture.height);
	}

	// a set model found only in StreamingAssets, its root without an Animation, stands at the set's place; an action with
	// wait on it and on an image plate ends without an error
	[Fact]
	public void ModelWithoutAnimationFromStreamingAssetsAndPlateActions()
	{
		string root = Path.Combine(Application.dataPath, "StreamingAssets"), flat = Path.Combine(root, "t2flat");
		Directory.CreateDirectory(root);
		// The model's own pos=0,5,0 must not carry over; the set stands at y 0.
		File.WriteAllText(flat, "flat pos=0,5,0\n  Base Renderer\n");
		try {
			TestScene.PlayToEnd("set: openmodel(name=s, filename=t2flat, assetname=flat)\nset: action(name=s, action=none, wait=yes)\n" +
				"prop: openimageplate(name=img, filename=" + Png() + ", hsize=1, vsize=1)\nprop: action(name=img, action=none, wait=yes)\n");
		} finally {
			File.Delete(flat);
			// StreamingAssets is removed only when empty, so a folder that holds other files
			// stays.
			if (Directory.GetFileSystemEntries(root).Length == 0) Directory.Delete(root);
		}
		Assert.Equal("", TestScene.Log);
		Assert.Equal(0f, TestScene.Find("s").GetComponentInChildren<Renderer>().transform.position.y, 2);
	}

	// an animation plate opened again plays only its new frames, and passes over a frame that did not load
	[Fact]
	public void AnimationPlateReopenedPlaysItsLoadedFrames()
	{
		string png = Png(), dot = Path.Combine(Data, "dot.png"), a = Path.Combine(Data, "a.json"), b = Path.Combine(Data, "b.json");
		File.WriteAllBytes(dot, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8BQDwAEhQGAhKmMIQAAAABJRU5ErkJggg=="));
		File.WriteAllText(a, "{\"Images\": [\"" + png + "\", \"" + png + "\"]}");
		// b lists one loadable frame and a file that does not exist.
		File.WriteAllText(b, "{\"Images\": [\"" + dot + "\", \"" + Path.Combine(Data, "none.png") + "\"]}");
		Assert.True(TestScene.PlayToEnd(Cam + "prop: openanimationplate(name=anim, jsonfile=" + a + ", hsize=1, vsize=1, fps=10)\n" +
			"prop: openanimationplate(name=anim, jsonfile=" + b + ", hsize=1, vsize=1, fps=10, aspect=fit)\nprop: animationplay(name=anim, switch=on)\n", 15) >= 0);
		Material m = TestScene.Find("anim").GetComponentInChildren<Renderer>().material;
		// -1: for a whole second no frame of a width other than 1, and no empty texture, shows, so
		// neither a's frames nor the missing file is played.
		Assert.Equal(-1, TestScene.RunUntil(() => m.mainTexture == null || m.mainTexture.width != 1, 1));
	}

	// a character looks at the middle of a tall, narrow prop of several parts, its lowest part left out
	[Fact]
	public void LookAtATallPropOfSeveralParts()
	{
		string tall = Path.Combine(Data, "tall.prefab");
		// P0 is the part left out. P1 at 0.5 up to P3 at 8 gives the middle: (0.5 + 8) / 2 = 4.25.
		File.WriteAllText(tall, "tall\n  P0 pos=0,0,0 Renderer\n  P1 pos=0,0.5,0 Renderer\n  P2 pos=0,6,0 Renderer\n  P3 pos=0,8,0 Renderer\n");
		TestScene.PlayToEnd("prop: openmodel(name=tall, filename=" + tall + ", assetname=tall)\nprop: position(name=tall, z=2)\n" +
			"character: openmodel(model=bob, filename=Characters/Bob/Bob)\ncharacter: casting(name=A, model=bob)\n" +
			"character: look(name=A, target=tall)\n");
		Transform head = null;
		foreach (Transform t in TestScene.Find("A").GetComponentsInChildren<Transform>()) if (t.name == "Head") head = t;
		double up = Math.Atan2(4.25 - head.position.y, 2 - head.position.z) * 180 / Math.PI;	// from the second part up to the top one
		// Looking up gives a negative pitch, which eulerAngles reads as 360 less the angle.
		Assert.InRange(360 - head.rotation.eulerAngles.x, up - 3, up + 3);
	}

	// attach to a prop and to a character's joint, then detach
	[Fact]
	public void PropAttachDetach()
	{
		TestScene.PlayToEnd(Box + "prop: openmodel(name=cup, filename=Setprops/newnormal/newnormal)\n" +
			"prop: openmodel(name=hat, filename=Setprops/newnormal/newnormal)\n" +
			"character: openmodel(model=bob, filename=Characters/Bob/Bob)\ncharacter: casting(name=A, model=bob)\n" +
			"prop: position(name=box, x=2)\nprop: attach(name=cup, target=box, switch=on, y=0.5)\n" +
			"prop: attach(name=hat, target=A, joint=Head, switch=on)\n" +
			"prop: openmodel(name=belt, filename=Setprops/newnormal/newnormal)\nprop: attach(name=belt, target=A, joint=Hip, switch=on)\n");
		TestScene.Run(0.1f);
		Transform cup = TestScene.Find("cup");
		Assert.Equal("box", cup.parent.name);
		// 0.5 above box, which stands at x=2.
		Assert.Equal(new Vector3(2, 0.5f, 0), cup.position);
		Assert.Equal("Head", TestScene.Find("hat").parent.name);
		// joint=Hip attaches to the bone named Hips.
		Assert.Equal("Hips", TestScene.Find("belt").parent.name);
		TestScene.PlayToEnd(Box + "prop: openmodel(name=cup, filename=Setprops/newnormal/newnormal)\n" +
			"prop: attach(name=cup, target=box, switch=on)\nprop: attach(name=cup, target=box, switch=off)\n");
		// switch off leaves cup at the scene root.
		Assert.Null(TestScene.Find("cup").parent);
	}

	// throw follows TMove's trajectory down to ylevel; wait=yes and wait_throw hold the script meanwhile
	[Theory]
	[InlineData("wait=yes)\n")]
	[InlineData("wait=no)\nprop: wait_throw(name=box)\n")]
	public void PropThrow(string wait)
	{
		tvmlengine e = TestScene.Play(Box + "prop: position(name=box, x=0, y=2, z=0)\n" +
			"prop: throw(name=box, vx=1, vy=0, vz=0, v0=2, ylevel=0, bounce=0, gravity=1, " + wait + "prop: position(name=nosuch)\n");
		TestScene.Run(0.2f);
		Transform b = TestScene.Find("box");
		// 0.2 s into the flight the box has moved along x and dropped, and the marker has not yet
		// run.
		Assert.True(b.position.x > 0.1f && b.position.y < 2f);
		Assert.DoesNotContain("nosuch", TestScene.Log);
		// The play ends more than 0.2 s later, with the box on ylevel 0.
		Assert.True(TestScene.RunUntil(() => !e.getStatusPlay(), 3) > 0.2f);
		Assert.Equal(0f, b.position.y, 2);
		Assert.True(b.position.x > 0.8f);
	}

	// a wait=no move lets the next line run at once
	[Fact]
	public void WaitNoDoesNotBlock()
	{
		TestScene.Play(Cam + "camera: move(name=c1, x=2, speed=2s, type=uniform, wait=no)\nprop: position(name=nosuch)\n");
		TestScene.Run(0.1f);
		// The marker logged within 0.1 s while c1 is still short of x=1.
		Assert.Contains("nosuch", TestScene.Log);
		Assert.True(CamOf("c1").transform.position.x < 1f);
	}

	// skipscript on finishes moves at once and only records a switch; off enables the camera again
	[Fact]
	public void SkipscriptOnOff()
	{
		tvmlengine e = TestScene.Play("skipscript(switch=on)\n" + Cam + "camera: move(name=c1, x=2, speed=5s, type=uniform, wait=yes)\n" +
			"skipscript(switch=off)\ncamera: move(name=c1, x=4, speed=5s, type=uniform, wait=yes)\n");
		TestScene.Run(0.2f);
		Camera c = CamOf("c1");
		// The script switched skip off again.
		Assert.False(e.getSkipScript());
		Assert.True(c.enabled);
		// The first move finished at once under skip; the second has only begun, so x is just past
		// 2.
		Assert.InRange(c.transform.position.x, 2f, 2.2f);
		// The 5 s second move is still going.
		Assert.True(e.getStatusPlay());
	}

	// lines before playfromhere play as if skipped; the lines after it wait
	[Fact]
	public void PlayFromHere()
	{
		tvmlengine e = TestScene.Play(Cam + "camera: move(name=c1, x=2, speed=5s, type=uniform, wait=yes)\nplayfromhere()\n" +
			"camera: move(name=c1, x=4, speed=5s, type=uniform, wait=yes)\n");
		TestScene.Run(0.2f);
		Assert.True(CamOf("c1").enabled);
		// The move before playfromhere finished at once; x is compared in whole units.
		Assert.Equal(2f, CamOf("c1").transform.position.x, 0);
		Assert.False(e.getSkipScript());
		Assert.True(e.getStatusPlay());
	}

	// end stops the script; reset clears the scene
	[Theory]
	[InlineData("end()\n")]
	[InlineData("reset()\n")]
	public void EndAndReset(string line)
	{
		TestScene.PlayToEnd(Box + line + "prop: position(name=nosuch)\n");
		TestScene.Run(0.1f);
		// end keeps the box and stops before the marker; reset clears the box and the marker line
		// still runs.
		Assert.Equal(line == "end()\n", TestScene.Find("box") != null);
		Assert.Equal(line == "reset()\n", TestScene.Log.Contains("nosuch"));
	}

	// pop goes back to the line after push once; a push without pop does not replay its lines at the end
	[Theory]
	[InlineData("pop()\n", 2)]
	[InlineData("", 1)]
	public void PushPop(string pop, int runs)
	{
		TestScene.PlayToEnd("push()\nprop: position(name=nosuch)\n" + pop);
		// Split gives one piece more than there are matches: with pop the marker runs twice.
		Assert.Equal(runs + 1, TestScene.Log.Split(new[] { "name=nosuch" }, StringSplitOptions.None).Length);
	}

	// FF gives up the current wait and the next line runs
	[Fact]
	public void StepForwardLineSkipsWait()
	{
		tvmlengine e = TestScene.Play(Cam + "camera: move(name=c1, x=2, speed=10s, type=uniform, wait=yes)\nprop: position(name=nosuch)\n");
		TestScene.Run(0.1f);
		// The move takes 10 s; stepping forward drops its wait so the marker runs within 0.05 s.
		e.stepForwardLine();
		TestScene.Run(0.05f);
		Assert.Contains("nosuch", TestScene.Log);
	}

	// an interrupt runs to its end while the main script waits, then the main script goes on
	[Fact]
	public void InterruptThenReturnToMain()
	{
		tvmlengine e = TestScene.Play(Cam + "camera: move(name=c1, x=2, speed=1s, type=uniform, wait=yes)\nprop: position(name=main)\n");
		TestScene.Run(0.1f);
		e.interruptScriptThenReturnToMain("prop: position(name=irq)\ndirect: wait(time=0.3)\nprop: position(name=irq2)\n");
		TestScene.Run(0.1f);
		// irq runs at once, while irq2 waits behind the interrupt's 0.3 s wait.
		Assert.Contains("irq", TestScene.Log);
		Assert.DoesNotContain("irq2", TestScene.Log);
		Assert.True(TestScene.RunUntil(() => !e.getStatusPlay(), 3) > 0);
		string log = TestScene.Log;
		// main's line runs only after the whole interrupt.
		Assert.True(log.IndexOf("irq2") < log.IndexOf("\"main\""));
	}

	// a wrong line is logged with its line and row, and the rest of the script plays;
	// a mismatched event/command pair does not re-run the previous line; a one-line comment ends
	[Theory]
	[InlineData("prop: position(name=nosuch, x=1)", "prop \"nosuch\" is not found")]
	[InlineData("camera: openmodel(name=c1)", "is not a command")]
	[InlineData("/* one line */", null)]
	public void ErrorLineIsLoggedAndScriptGoesOn(string line, string error)
	{
		TestScene.PlayToEnd("prop: position(name=first)\n" + line + "\nlight: point(name=q, x=2)\n");
		TestScene.Run(0.1f);
		string log = TestScene.Log;
		// first's line is logged once; running it again would raise the split to 3.
		Assert.Equal(2, log.Split(new[] { "name=first" }, StringSplitOptions.None).Length);
		// The bad line is echoed with its row.
		if (error != null) Assert.Contains("tvml: " + line + "\r\n row : 1", log);
		if (error != null) Assert.Contains(error, log);
		// The light after the bad line is made, so the script went on.
		Assert.Equal(2f, TestScene.Find("q").position.x, 2);
	}
}
