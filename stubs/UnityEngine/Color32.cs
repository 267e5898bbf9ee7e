// Stand-in for Unity's Color32 (UnityEngine): plain, written from the members this project uses.
namespace UnityEngine {
	public struct Color32 {
		internal byte r, g, b, a;

		public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }

		public static implicit operator Color(Color32 c) {
			return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
		}
	}
}
