/*
 * Each test plays a script that starts with the Bob model and a casting, lets it run in scene
 * time, then reads the cast's root object and named bones to see what the command did. End plays a
 * script to its finish, failing if it does not end in time. Tests whose motion returns to rest
 * sample the bones on every step inside RunUntil and keep a running maximum or minimum. Characters
 * are found through the TCharacterDB on the "tvml" object, and bones by searching every transform
 * under the character.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

// character: commands through the interative scene (TestScene), on the placeholder Bob.
public class CharacterTests
{
	const string Bob = "character: openmodel(model=bob, filename=Characters/Bob/Bob)\n";
	const string CastA = Bob + "character: casting(name=A, model=bob)\n";
	// B first: A's casting gives B a frame to stand where it was put before A looks at it
	const string CastAB = Bob + "character: casting(name=B, model=bob)\ncharacter: position(name=B, x=2, z=2)\ncharacter: casting(name=A, model=bob)\n";

	/// <summary>
	/// Gives null until the casting has run, so the sampling lambdas check Chara("A") != null
	/// before they read a bone.
	/// </summary>
	static TCharacter Chara(string n)
	{
		return GameObject.Find("tvml").GetComponent<TCharacterDB>().getCharacterByname(n);
	}

	/// <summary>
	/// Returns the first transform with exactly this name, or null. Order matters where a name
	/// repeats, such as a cloned part.
	/// </summary>
	static Transform Bone(string n, string bone)
	{
		foreach (Transform t in Chara(n).GetComponentsInChildren<Transform>())
			if (t.name == bone) return t;
		return null;
	}

	/// <summary>
	/// World position of the object the casting made under the cast name.
	/// </summary>
	static Vector3 Root(string n) { return TestScene.Find(n).position; }

	/// <summary>
	/// World yaw of the hips, read through eulerAngles, so it lies in 0..360: a quarter turn reads
	/// 90, a half turn 180.
	/// </summary>
	static float Heading(string n) { return Bone(n, "Hips").rotation.eulerAngles.y; }

	/// <summary>
	/// 20 seconds of scene time is the default limit for the script to finish.
	/// </summary>
	static void End(string script, float seconds = 20)
	{
		Assert.True(TestScene.PlayToEnd(script, seconds) >= 0, "the script did not end");
	}

	[Fact]
	public void WalkReachesTheTarget()
	{
		End(CastA + "character: walk(name=A, x=1, z=2)\n");
		Assert.Equal(1f, Root("A").x, 1);
		Assert.Equal(2f, Root("A").z, 1);
	}

	[Theory]
	[InlineData(2, 0.5f)]
	[InlineData(1, 0.2f)]
	public void WalkByStepsGoesForward(int steps, float z)
	{
		End(CastA + "character: walk(name=A, step=" + steps + ", wait=yes)\n");
		// Walking by steps goes along +z from the origin. Two steps must pass 0.5 and one step
		// 0.2, while x stays at 0.
		Assert.True(Root("A").z > z, "z=" + Root("A").z);
		Assert.Equal(0f, Root("A").x, 2);
	}

	[Fact]
	public void StepReachesTheTarget()
	{
		End(CastA + "character: step(name=A, x=0.3, z=0.2)\n");
		Assert.Equal(0.3f, Root("A").x, 1);
		Assert.Equal(0.2f, Root("A").z, 1);
	}

	[Fact]
	public void TurnChangesHeading()
	{
		End(CastA + "character: turn(name=A, d=90)\n");
		Assert.Equal(90f, Heading("A"), 0);
		// A turn happens in place, so z stays at 0.
		Assert.Equal(0f, Root("A").z, 2);
	}

	[Fact]
	public void JumpChangesPlaceAndHeading()
	{
		End(CastA + "character: jump(name=A, x=1, z=1, d=180)\n");
		Assert.Equal(1f, Root("A").x, 1);
		Assert.Equal(1f, Root("A").z, 1);
		Assert.Equal(180f, Heading("A"), 0);
	}

	[Fact]
	public void TalkWaitsForItsSpeechAndEnds()
	{
		tvmlengine e = TestScene.Play(CastA + "character: setvoice(name=A, voicetype=FLite:kal)\n" +
			"character: talk(name=A, text=\"Good evening, here is the news.\", wait=yes)\n");
		TCharacter a = null;
		// a is captured here for the later checks. Timing starts only once the talk has begun.
		Assert.True(TestScene.RunUntil(() => (a = Chara("A")) != null && a.getStatusTalk(), 2) >= 0);
		float t = TestScene.RunUntil(() => !e.getStatusPlay(), 10);
		float len = a.GetComponent<AudioSource>().clip.length;
		Assert.True(len > 1f, "speech of " + len + " s");
		// Time from the start of the talk to the end of the script must match the speech clip to
		// within 0.1 s. That holds only if wait=yes holds the script for the whole speech.
		Assert.InRange(t, len - 0.1f, len + 0.1f);
		Assert.False(a.getStatusTalk());
	}

	[Fact]
	public void TalkfilePlaysTheFileWithLipsyncAndEnds()
	{
		// The WAV file sits two folders above Application.dataPath, under tests/data.
		string wav = Path.GetFullPath(Path.Combine(Application.dataPath, "../../tests/data/hello.wav"));
		tvmlengine e = TestScene.Play(CastA + "character: talkfile(name=A, filename=\"" + wav + "\", wait=yes)\n");
		TCharacter a = null;
		Assert.True(TestScene.RunUntil(() => (a = Chara("A")) != null && a.getStatusTalk(), 2) >= 0);
		// Lip sync must rise above 0.1 within 0.3 s of the talk starting.
		Assert.True(TestScene.RunUntil(() => a.GetComponent<TTS>().lipsync > 0.1f, 0.3f) >= 0, "no lip sync");
		// The file's clip is 0.6 s long. The end is measured after the talk was already seen, so
		// the window is 0.4 to 0.7 s.
		Assert.InRange(TestScene.RunUntil(() => !e.getStatusPlay(), 5), 0.4f, 0.7f);
		Assert.Equal(0.6f, a.GetComponent<AudioSource>().clip.length, 2);
	}

	[Fact]
	public void LookTurnsTheHeadToTheTarget()
	{
		End(CastAB + "character: look(name=A, target=B)\n");
		Vector3 a = Bone("A", "Head").position, b = Bone("B", "Head").position;
		// Bearing from A's head to B's head in degrees, with 0 along +z as in Unity's yaw. With A
		// at the origin and B at x=2, z=2, this is atan2(2, 2), about 45°.
		float to = (float)(Math.Atan2(b.x - a.x, b.z - a.z) * 180 / Math.PI);
		Assert.InRange(Bone("A", "Head").rotation.eulerAngles.y, to - 10, to + 10);
		// The look must be finished once the script has ended.
		Assert.False(Chara("A").getStatusLook());
	}

	[Fact]
	public void GazeTurnsTheHead()
	{
		End(CastA + "character: gaze(name=A, ry=40)\n");
		Assert.InRange(Bone("A", "Head").rotation.eulerAngles.y, 20f, 60f);
	}

	[Fact]
	public void PoseTakesTheDefinedPose()
	{
		End(CastA + "character: definepose(name=A, pose=up, joint=RightUpperArm, rz=80)\ncharacter: pose(name=A, pose=up)\n");
		// With the upper arm turned rz=80, the elbow must be no lower than 0.1 below the shoulder.
		Assert.True(Bone("A", "RightElbow").position.y > Bone("A", "RightShoulder").position.y - 0.1f);
	}

	[Fact]
	public void SequenceposeRunsItsPosesInTurn()
	{
		tvmlengine e = TestScene.Play(CastA + "character: definepose(name=A, pose=up, joint=RightUpperArm, rz=80)\n" +
			"character: definepose(name=A, pose=down, joint=RightUpperArm, rz=0)\n" +
			"character: definesequencepose(name=A, sequencepose=s, pose=up)\ncharacter: definesequencepose(name=A, sequencepose=s, pose=down)\n" +
			"character: sequencepose(name=A, sequencepose=s)\n");
		// top keeps the highest elbow-over-shoulder height seen, because the sequence ends on the
		// down pose.
		float top = -1;
		Assert.True(TestScene.RunUntil(() => {
			if (Chara("A") != null) top = Math.Max(top, Bone("A", "RightElbow").position.y - Bone("A", "RightShoulder").position.y);
			return !e.getStatusPlay();
		}, 10) >= 0);
		Assert.True(top > -0.1f, "the arm was not raised");
		// The final pose is the down pose, with the elbow more than 0.2 below the shoulder.
		Assert.True(Bone("A", "RightElbow").position.y < Bone("A", "RightShoulder").position.y - 0.2f);
	}

	[Fact]
	public void MocapPlaysTheMotionAndEnds()
	{
		tvmlengine e = TestScene.Play(CastA + "character: openmocap(motion=m, filename=BVHs/I17)\ncharacter: mocap(name=A, motion=m)\n");
		TCharacter a = null;
		Assert.True(TestScene.RunUntil(() => (a = Chara("A")) != null && a.getStatusMocap(), 2) >= 0);
		// y0 is taken once the mocap has started. The wrist must rise more than 0.2 above it, and
		// the script must end within 0.9 to 2.5 s.
		float y0 = Bone("A", "RightWrist").position.y, top = y0;
		float t = TestScene.RunUntil(() => { top = Math.Max(top, Bone("A", "RightWrist").position.y); return !e.getStatusPlay(); }, 5);
		Assert.InRange(t, 0.9f, 2.5f);
		Assert.True(top > y0 + 0.2f, "the arm did not rise");
	}

	[Fact]
	public void ExpressionMovesTheFaceAndEnds()
	{
		Assert.InRange(TestScene.PlayToEnd(CastA + "character: expression(name=A, type=happy)\n", 10), 0f, 3f);
		// The happy expression must leave the left lip corner within this narrow height band, so
		// the morph reached its target.
		Assert.InRange(Bone("A", "LeftLipCorner").localPosition.y, -0.042f, -0.039f);
	}

	// a second expression while the first still morphs moves the bones the first left where they were
	[Fact]
	public void ASecondExpressionMovesTheBonesTheFirstLeft()
	{
		End(CastA + "character: expression(name=A, type=happy, wait=no)\nwait(time=0.1)\ncharacter: expression(name=A, type=surprise)\n");
		Assert.InRange(Bone("A", "LeftInnerBrow").localPosition.y, 0.108f, 0.111f);	// surprise's 0.11, from 0.1
	}

	[Fact]
	public void BlinkClosesTheEyes()
	{
		End(CastA + "character: blink(name=A, frequency=0.3)\n");
		// The eyelid only has to dip below 0.07 at some point within 3 s after the script ends.
		Assert.True(TestScene.RunUntil(() => Bone("A", "LeftEyelidUpper").localPosition.y < 0.07f, 3) >= 0);
	}

	[Fact]
	public void OpenmouthOpensTheJawAndEnds()
	{
		End(CastA + "character: openmouth(name=A, degree=1)\n");
		// Precision 0 rounds both angles to whole degrees, so the jaw must be turned at least
		// about half a degree.
		Assert.NotEqual(0f, Bone("A", "Jaw").localRotation.eulerAngles.x, 0);
		Assert.False(Chara("A").getStatusOpenMouth());
	}

	[Theory]
	[InlineData("gesture(name=A, type=arm)\ncharacter: setvoice(name=A, voicetype=FLite:kal)\ncharacter: talk(name=A, text=\"Hello everybody, good evening.\", wait=no)", "RightElbow")]
	[InlineData("shake(name=A)", "Head")]
	[InlineData("swing(name=A)", "Chest")]
	public void GestureShakeSwingMoveTheBody(string cmd, string bone)
	{
		UnityEngine.Random.seed = 7;	// the noise table that swing reads is random
		End(CastA + "character: " + cmd + "\n");
		// The script has already ended, so this passes only if the bone keeps turning afterwards.
		// w is left out of the sum.
		Quaternion q = Bone("A", bone).rotation;
		Assert.True(TestScene.RunUntil(() => {
			Quaternion r = Bone("A", bone).rotation;
			return Math.Abs(q.x - r.x) + Math.Abs(q.y - r.y) + Math.Abs(q.z - r.z) > 0.001f;
		}, 1) >= 0, bone + " did not move");
	}

	[Fact]
	public void VisibleHidesAndDeleteRemoves()
	{
		End(CastAB + "character: visible(name=A, switch=off)\ncharacter: delete(name=B)\n");
		TestScene.Run(0.1f);
		Assert.False(Chara("A").GetComponentInChildren<Renderer>().enabled);
		// ScreenReport lists what is drawn, and the hidden body must not be in it.
		Assert.DoesNotContain("A/Bob(Clone)/Body", Host.ScreenReport());
		Assert.Null(Chara("B"));
		Assert.Null(TestScene.Find("B"));
	}

	[Fact]
	public void MoveReachesThePlace()
	{
		End(CastA + "character: move(name=A, x=1, y=0.5, z=-1, speed=0.5)\n");
		Assert.Equal(1f, Root("A").x, 2);
		Assert.Equal(0.5f, Root("A").y, 2);
		Assert.Equal(-1f, Root("A").z, 2);
	}

	[Fact]
	public void ThrowFliesAndLands()
	{
		tvmlengine e = TestScene.Play(CastA + "character: move(name=A, type=throw, vx=1, vy=1, vz=0, v0=3, ylevel=0, bounce=0)\n");
		float top = 0;
		// top keeps the highest point of the flight, since the cast lands back at ylevel 0 with no
		// bounce.
		Assert.True(TestScene.RunUntil(() => { if (Chara("A") != null) top = Math.Max(top, Root("A").y); return !e.getStatusPlay(); }, 5) >= 0);
		Assert.True(top > 0.1f, "top " + top);
		// vx=1 throws along +x.
		Assert.True(Root("A").x > 0.5f, "x " + Root("A").x);
	}

	[Fact]
	public void SitAndStand()
	{
		End(CastA + "character: sit(name=A)\n");
		float sitting = Bone("A", "Hips").position.y;
		Assert.True(sitting < 0.8f, "hips at " + sitting);
		// The second End plays the script again from the casting. The stand is compared against
		// the sitting height taken from the first run.
		End(CastA + "character: sit(name=A)\ncharacter: stand(name=A)\n");
		Assert.True(Bone("A", "Hips").position.y > sitting + 0.2f);
	}

	[Fact]
	public void ActionPlaysTheModelsClip()
	{
		// The model's wave clip should take 2 to 2.4 s of scene time.
		Assert.InRange(TestScene.PlayToEnd(CastA + "character: action(name=A, action=wave)\n"), 2f, 2.4f);
	}

	[Fact]
	public void WaitWalkHoldsUntilTheWalkEnds()
	{
		// The lines after wait_walk run only once the walk has ended, so A must have reached z=2.
		End(CastA + "character: walk(name=A, z=2, wait=no)\ncharacter: wait_walk(name=A)\ncharacter: position(name=B)\n" +
			"character: casting(name=B, model=bob)\n");
		Assert.Equal(2f, Root("A").z, 1);
	}

	[Fact]
	public void ByebyeWavesTheRaisedHandThenLowersIt()
	{
		tvmlengine e = TestScene.Play(CastA + "character: byebye(name=A, hand=right)\n");
		float top = -1, side = 1;
		float t = TestScene.RunUntil(() => {
			if (Chara("A") != null) {
				// top is the wrist's height over the head, and side the least x the right wrist
				// reached.
				top = Math.Max(top, Bone("A", "RightWrist").position.y - Bone("A", "Head").position.y);
				side = Math.Min(side, Bone("A", "RightWrist").position.x);
			}
			return !e.getStatusPlay();
		}, 20);
		Assert.True(t > 1f, "ended after " + t);
		Assert.True(top > 0f, "the hand was not raised above the head");
		Assert.True(side > 0f, "the right hand crossed to the left, x=" + side);
		// Half a second after the end, the hand must be back down, more than 0.3 below the
		// shoulder.
		TestScene.Run(0.5f);
		Assert.True(Bone("A", "RightWrist").position.y < Bone("A", "RightShoulder").position.y - 0.3f);
	}

	[Fact]
	public void ChangepartsAttachesAPartToAJointAndResetpartsRemovesIt()
	{
		End(CastA + "character: openparts(part=hat, filename=Setprops/newnormal/newnormal)\n" +
			"character: changeparts(name=A, joint=Head, part=hat)\ncharacter: changeparts(name=A, joint=RightHand, part=hat)\n" +
			"character: resetparts(name=A, joint=RightHand)\n");
		TestScene.Run(0.1f);
		// The part is found by the name of its instance, and Bone returns the first such
		// transform.
		Transform hat = Bone("A", "newnormal(Clone)");
		Assert.Equal("Head", hat.parent.name);
		Assert.Equal(Bone("A", "Head").position.y, hat.position.y, 3);
		// resetparts on RightHand must leave only one instance, the one on Head.
		Assert.Single(Array.FindAll(Chara("A").GetComponentsInChildren<Transform>(), t => t.name == hat.name));
	}

	[Fact]
	public void AVoiceSetAfterAquesTalk2Speaks()
	{
		End(CastAB + "character: setvoice(name=A, voicetype=AquesTalk2:aq_f1c)\ncharacter: talk(name=A, text=\"こんにちは\")\n" +
			"character: setvoice(name=A, voicetype=FLite:kal)\ncharacter: setvoice(name=B, voicetype=FLite:kal)\n" +
			"character: talk(name=A, text=Hello, wait=no)\ncharacter: talk(name=B, text=Hello)\n");
		// After switching from AquesTalk2 to FLite, A's clip for the same text must last as long
		// as B's, to within 0.001 s.
		Assert.Equal(Chara("B").GetComponent<AudioSource>().clip.length, Chara("A").GetComponent<AudioSource>().clip.length, 3);
	}

	// a model whose property file has a word for a number and for a flag, a comment and an unknown bone in a blink and an unknown bone
	// in an expression is cast and blinks, and the model loaded after it still gets its own properties
	[Fact]
	public void ModelsLoadPastFaultsInAPropertyFile()
	{
		// A copy of Bob is written to a temp folder. File.Copy overwrites, so reruns reuse the
		// folder.
		string dir = Path.Combine(Path.GetTempPath(), "oddbob.bundle"), bob = Path.Combine(Application.dataPath, "Resources/Characters/Bob/Bob");
		Directory.CreateDirectory(dir);
		File.Copy(bob + ".prefab", Path.Combine(dir, "Bob.prefab"), true);
		// string.Replace leaves the text unchanged when a tag is not found, so a fault goes in
		// only if these exact tags are in Bob.xml.
		File.WriteAllText(Path.Combine(dir, "Bob.xml"), File.ReadAllText(bob + ".xml")
			.Replace("</Bobmary>", "<item name=\"walk_updown\">none</item></Bobmary>").Replace("</Bones>", "<item name=\"t_pose\">no</item></Bones>")
			.Replace("<Blink name=\"close\">", "<Blink name=\"close\"><!-- shut --><Bone name=\"Nose\"/>")
			.Replace("<Expression name=\"kiai\">", "<Expression name=\"kiai\"><Bone name=\"Nose\"><P name=\"y\">1</P></Bone>"));
		// assetname=Bob picks the copied files. Bob is opened after odd, and A's expression checks
		// that it kept its own properties.
		End("character: openmodel(model=odd, filename=" + dir + ", assetname=Bob)\n" + CastA +
			"character: casting(name=O, model=odd)\ncharacter: blink(name=O, frequency=0.3)\ncharacter: expression(name=A, type=happy)\n");
		Assert.True(TestScene.RunUntil(() => Bone("O", "LeftEyelidUpper").localPosition.y < 0.07f, 3) >= 0);
		Assert.InRange(Bone("A", "LeftLipCorner").localPosition.y, -0.042f, -0.039f);
	}

	[Theory]
	[InlineData("character: casting(name=C, model=nobody)", "model \"nobody\" is not loaded")]
	[InlineData("character: setvoice(name=A, voicetype=Nobody:x)\ncharacter: talk(name=A, text=Hello)", "TTSの展開に失敗しました")]
	[InlineData("character: setvoice(name=A, voicetype=AquesTalk2:aq_nobody)\ncharacter: talk(name=A, text=\"こんにちは\", wait=yes)", "AquesTalk2テキスト生成処理に失敗しました")]
	[InlineData("character: openmocap(motion=m, filename=BVHs/none)\ncharacter: mocap(name=A, motion=m)", "motion \"BVHs/none\" could not load")]
	[InlineData("character: pose(name=A, pose=nopose)", null)]
	[InlineData("character: mocap(name=A, motion=nomotion)", null)]
	public void ErrorsAreLoggedAndTheScriptGoesOn(string lines, string error)
	{
		// The whole script must end within half a second, and position(x=3) after the failing
		// lines shows it went on.
		Assert.InRange(TestScene.PlayToEnd(CastA + lines + "\ncharacter: position(name=A, x=3)\n", 5), 0f, 0.5f);
		TestScene.Run(0.1f);
		Assert.Equal(3f, Root("A").x, 2);
		// No row ever casts C, so C is always null. The rows with a null error check only that the
		// script went on.
		Assert.Null(Chara("C"));
		if (error != null) Assert.Contains(error, TestScene.Log);
	}
}
