using System;
using UnityEngine;

// TvmlPlayer.exe <tvmlplayer|autonews|interative> [file]: what the Unity player does for this project.
public static class Program
{
	[STAThread]
	public static int Main(string[] args)
	{
		if (args.Length < 1 || Array.IndexOf(Scenes.Names, args[0]) < 0) {
			Console.Error.WriteLine("usage: TvmlPlayer.exe <tvmlplayer|autonews|interative> [file]");
			return 2;
		}
		Scenes.Build(args[0], args.Length > 1 ? args[1] : null);
		Host.Run();
		return 0;
	}
}
