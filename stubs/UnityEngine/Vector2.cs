// Stand-in for Unity's Vector2 (UnityEngine): plain, written from the members this project uses.
namespace UnityEngine {
	public struct Vector2 {
		public float x;
		public float y;

		public Vector2(float x, float y) { this.x = x; this.y = y; }
	}
}
