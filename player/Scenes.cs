using System;
using System.IO;
using UnityEngine;

// The three scenes of the Unity project, built as the scene files held them: a GameObject "tvml" with tvmlengine
// (which gets or adds its databases itself) and the front end of the scene.
public static class Scenes
{
	public static readonly string[] Names = { "tvmlplayer", "autonews", "interative" };

	public static GameObject Build(string scene, string file)
	{
		GameObject tvml = new GameObject("tvml");
		tvml.AddComponent<tvmlengine>();
		switch (scene) {
		case "tvmlplayer":
			tvml.AddComponent<tvmlplayer>();
			break;
		case "autonews":
			tvml.AddComponent<autonews>();
			break;
		case "interative":
			GameObject front = new GameObject("interative");
			front.AddComponent<interative>().textData = new TextAsset(file == null ? "" : File.ReadAllText(file));
			break;
		default:
			throw new ArgumentException("unknown scene: " + scene);
		}
		return tvml;
	}
}
