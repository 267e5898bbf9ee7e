// Stand-in for Unity's GUITexture (UnityEngine): plain, not the real engine; holds what is set.
namespace UnityEngine {
	public class GUITexture : Behaviour {
		Color m_color = new Color(0.5f, 0.5f, 0.5f, 0.5f);

		public Color color {
			get { return m_color; }
			set { m_color = value; }
		}

		public Rect pixelInset { get; set; }
		public Texture texture { get; set; }
	}
}
