// Stand-in for Unity's TextAnchor, TextAlignment and FontStyle (UnityEngine): plain, not the real engine.
namespace UnityEngine {
	public enum TextAnchor {
		UpperLeft = 0, UpperCenter = 1, UpperRight = 2,
		MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5,
		LowerLeft = 6, LowerCenter = 7, LowerRight = 8
	}

	public enum TextAlignment {
		Left = 0, Center = 1, Right = 2
	}

	public enum FontStyle {
		/// <summary>
		/// Only Normal here; Unity's FontStyle also has Bold, Italic and BoldAndItalic.
		/// </summary>
		Normal = 0
	}
}
