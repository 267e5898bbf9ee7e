// Stand-in for Unity's Time (UnityEngine): plain, not the real engine; advanced by Host.Frame.
namespace UnityEngine {
	public static class Time {
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; } = 1f / 60f;	// never 0 (TMove uses it as a running flag)
		public static float fixedTime { get; internal set; }
		/// <summary>
		/// Internal field here; in Unity frameCount is a public read-only property.
		/// </summary>
		internal static int frameCount;

		internal static void Reset() { time = 0f; deltaTime = 1f / 60f; fixedTime = 0f; frameCount = 0; }
	}
}
