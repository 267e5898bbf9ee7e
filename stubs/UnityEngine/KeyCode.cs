// Stand-in for Unity's KeyCode (UnityEngine): plain, not the real engine; the keys the code uses, Unity's values.
namespace UnityEngine {
	public enum KeyCode {
		Space = 32,
		A = 97,
		RightArrow = 275
	}
}
