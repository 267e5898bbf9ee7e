// Stand-in for Unity's Input (UnityEngine): plain, not the real engine; a key is "pressed" for the frame whose
// console action is its KeyCode name (Space, RightArrow, A).
namespace UnityEngine {
	public static class Input {
		public static bool GetKeyDown(KeyCode key) { return Pressed(key); }
		public static bool GetKey(KeyCode key) { return Pressed(key); }

		static bool Pressed(KeyCode key) {
			string a = Host.CurrentAction;
			return a != null && string.Equals(a.Trim(), key.ToString(), System.StringComparison.OrdinalIgnoreCase);
		}
	}
}
