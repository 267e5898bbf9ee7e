using System;
using System.IO;
using UnityEngine;

// Builds a scene through the start's own code (Scenes.Build) and steps its frames with a fixed delta.
static class TestScene
{
	public const float Dt = 0.02f;

	public static string LogFile { get { return Path.GetTempPath() + "\\tvmlplayerLog.txt"; } }

	public static string Log { get { return File.ReadAllText(LogFile); } }

	public static tvmlengine Engine { get { return GameObject.Find("tvml").GetComponent<tvmlengine>(); } }

	// The interative scene with the given script as its text, started and PLAY pressed.
	public static tvmlengine Play(string script)
	{
		Host.Reset();
		// Empties the log so Log holds only this run's output.
		File.WriteAllText(LogFile, "");
		string file = Path.Combine(Path.GetTempPath(), "tvml-test-script.tvml");
		File.WriteAllText(file, script);
		Scenes.Build("interative", file);
		Host.Frame(Dt);
		Press("PLAY");
		return Engine;
	}

	public static void Press(string action)
	{
		Host.Input(action);
		Host.Frame(Dt);
	}

	public static void Run(float seconds)
	{
		// Time advances in Dt steps, so Run(1) steps about 50 frames.
		for (float t = 0; t < seconds; t += Dt)
			Host.Frame(Dt);
	}

	// Steps frames until done() holds or the time runs out; returns the seconds it took, or -1.
	public static float RunUntil(Func<bool> done, float seconds)
	{
		// done() is checked before each frame, so this returns 0 when it already holds, and the <=
		// gives one last check at the limit.
		for (float t = 0; t <= seconds; t += Dt) {
			if (done())
				return t;
			Host.Frame(Dt);
		}
		return -1;
	}

	// Plays the script to its end (getStatusPlay false), with a time limit.
	public static float PlayToEnd(string script, float seconds = 30)
	{
		tvmlengine e = Play(script);
		return RunUntil(() => !e.getStatusPlay(), seconds);
	}

	public static Transform Find(string name)
	{
		GameObject o = GameObject.Find(name);
		// Null when no object has that name.
		return o == null ? null : o.transform;
	}
}
