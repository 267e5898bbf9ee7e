// Stand-in for Unity's Rect (UnityEngine): plain, written from the members this project uses.
namespace UnityEngine {
	public struct Rect {
		float m_x, m_y, m_w, m_h;

		public Rect(float x, float y, float width, float height) { m_x = x; m_y = y; m_w = width; m_h = height; }

		public float x { get { return m_x; } }
		public float y { get { return m_y; } }
		public float width { get { return m_w; } }
		public float height { get { return m_h; } }
	}
}
