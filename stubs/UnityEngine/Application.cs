// Stand-in for Unity's Application and RuntimePlatform (UnityEngine): plain, not the real engine. dataPath is
// env TVML_DATAPATH, else the src/Assets folder found upward from the program's folder (it holds Resources/).
using System;
using System.IO;

namespace UnityEngine {
	public enum RuntimePlatform {
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
		LinuxPlayer = 13, LinuxEditor = 16
	}

	public static class Application {
		static string s_dataPath;

		public static string dataPath {
			get {
				if (s_dataPath == null) s_dataPath = FindDataPath();
				return s_dataPath;
			}
		}

		public static RuntimePlatform platform {
			get {
				switch (Environment.OSVersion.Platform) {
				case PlatformID.Win32NT: return RuntimePlatform.WindowsPlayer;
				case PlatformID.MacOSX: return RuntimePlatform.OSXPlayer;
				default: return RuntimePlatform.LinuxPlayer;
				}
			}
		}

		static string FindDataPath() {
			string env = Environment.GetEnvironmentVariable("TVML_DATAPATH");
			if (!string.IsNullOrEmpty(env)) return env.TrimEnd('/', '\\');
			foreach (string start in new string[] { AppDomain.CurrentDomain.BaseDirectory, Directory.GetCurrentDirectory() })
				for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
					if (Directory.Exists(Path.Combine(d.FullName, "src/Assets/Resources")))
						return Path.Combine(d.FullName, "src/Assets").Replace('\\', '/');
			return AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\');
		}
	}
}
