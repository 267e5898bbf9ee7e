using System;
using System.IO;
using UnityEngine;
using Xunit;

// character: commands through the interative scene (TestScene), on the placeholder Bob.
public class T3Tests
{
	const string Bob = "character: openmodel(model=bob, filename=Characters/Bob/Bob)\n";
	const string CastA = Bob + "character: casting(name=A, model=bob)\n";
	// B first: A's casting gives B a frame to stand where it was put before A looks at it
	const string CastAB = Bob + "character: casting(name=B, model=bob)\ncharacter: position(name=B, x=2, z=2)\ncharacter: casting(name=A, model=bob)\n";

	static TCharacter Chara(string n)
	{
		return GameObject.Find("tvml").GetComponent<TCharacterDB>().getCharacterByname(n);
	}

	static Transform Bone(string n, string bone)
	{
		foreach (Transform t in Chara(n).GetComponentsInChildren<Transform>())
			if (t.name == bone) return t;
		return null;
	}

	static Vector3 Root(string n) { return TestScene.Find(n).position; }

	static float Heading(string n) { return Bone(n, "Hips").rotation.eulerAngles.y; }

	static string Log() { return File.ReadAllText(TestScene.LogFile); }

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

	[Fact]
	public void WalkByStepsGoesForward()
	{
		End(CastA + "character: walk(name=A, step=2)\n");
		Assert.True(Root("A").z > 0.5f, "z=" + Root("A").z);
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
		Assert.True(TestScene.RunUntil(() => (a = Chara("A")) != null && a.getStatusTalk(), 2) >= 0);
		float t = TestScene.RunUntil(() => !e.getStatusPlay(), 10);
		float len = a.GetComponent<AudioSource>().clip.length;
		Assert.True(len > 1f, "speech of " + len + " s");
		Assert.InRange(t, len - 0.1f, len + 0.1f);
		Assert.False(a.getStatusTalk());
	}

	[Fact]
	public void TalkfilePlaysTheFileWithLipsyncAndEnds()
	{
		string wav = Path.GetFullPath(Path.Combine(Application.dataPath, "../../tests/data/t3/hello.wav"));
		tvmlengine e = TestScene.Play(CastA + "character: talkfile(name=A, filename=\"" + wav + "\", wait=yes)\n");
		TCharacter a = null;
		Assert.True(TestScene.RunUntil(() => (a = Chara("A")) != null && a.getStatusTalk(), 2) >= 0);
		Assert.True(TestScene.RunUntil(() => a.GetComponent<TTS>().lipsync > 0.1f, 0.3f) >= 0, "no lip sync");
		Assert.InRange(TestScene.RunUntil(() => !e.getStatusPlay(), 5), 0.4f, 0.7f);
		Assert.Equal(0.6f, a.GetComponent<AudioSource>().clip.length, 2);
	}

	[Fact]
	public void LookTurnsTheHeadToTheTarget()
	{
		End(CastAB + "character: look(name=A, target=B)\n");
		Vector3 a = Bone("A", "Head").position, b = Bone("B", "Head").position;
		float to = (float)(Math.Atan2(b.x - a.x, b.z - a.z) * 180 / Math.PI);
		Assert.InRange(Bone("A", "Head").rotation.eulerAngles.y, to - 10, to + 10);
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
		Assert.True(Bone("A", "RightElbow").position.y > Bone("A", "RightShoulder").position.y - 0.1f);
	}

	[Fact]
	public void SequenceposeEndsInItsLastPose()
	{
		End(CastA + "character: definepose(name=A, pose=up, joint=RightUpperArm, rz=80)\n" +
			"character: definepose(name=A, pose=down, joint=RightUpperArm, rz=0)\n" +
			"character: definesequencepose(name=A, sequencepose=s, pose=up)\ncharacter: definesequencepose(name=A, sequencepose=s, pose=down)\n" +
			"character: sequencepose(name=A, sequencepose=s)\n");
		Assert.True(Bone("A", "RightElbow").position.y < Bone("A", "RightShoulder").position.y - 0.2f);
	}
}
public class T3Debug
{
	[Fact]
	public void Dbg()
	{
		var e = TestScene.Play("character: openmodel(model=bob, filename=Characters/Bob/Bob)\ncharacter: casting(name=A, model=bob)\ncharacter: casting(name=B, model=bob)\ncharacter: position(name=B, x=2, z=2)\ncharacter: look(name=A, target=B)\n");
		TCharacter a = null;
		for (int i = 0; i < 40; i++) { TestScene.Run(0.02f); a = GameObject.Find("tvml").GetComponent<TCharacterDB>().getCharacterByname("A");
			string s = i + " play=" + e.getStatusPlay() + " line=" + e.getLineNumber() + " look=" + (a==null?"-":a.getStatusLook()+"");
			if (a != null) foreach (Transform t in a.GetComponentsInChildren<Transform>()) if (t.name == "Hips" || t.name == "Chest" || t.name == "Neck" || t.name == "Head" || t.name=="LeftEye") s += " " + t.name + "=" + t.rotation.eulerAngles.y + "/" + t.localRotation.eulerAngles.y;
			Console.WriteLine(s); }
	}
}
