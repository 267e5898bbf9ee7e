// Stand-in for Unity's Debug (UnityEngine): plain, not the real engine; one line on standard output each.
using System;

namespace UnityEngine {
	public static class Debug {
		public static void Log(object message) { Write("log ", message); }
		internal static void LogWarning(object message) { Write("warning ", message); }
		public static void LogError(object message) { Write("error ", message); }

		static void Write(string kind, object message) {
			string s = message == null ? "Null" : message.ToString();
			Console.Out.WriteLine(kind + s.Replace("\r\n", " ").Replace('\n', ' ').Replace('\r', ' '));
		}
	}
}
