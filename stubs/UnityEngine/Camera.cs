// Stand-in for Unity's Camera (UnityEngine): plain, not the real engine; holds its settings, renders nothing.
namespace UnityEngine {
	/// <summary>
	/// Holds settings only and renders nothing; pixelWidth and pixelHeight scale Screen by rect,
	/// rounded.
	/// </summary>
	public sealed class Camera : Behaviour {
		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
		public int cullingMask { get; set; } = -1;
		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

		public int pixelWidth { get { return Px(rect.width, Screen.width); } }
		public int pixelHeight { get { return Px(rect.height, Screen.height); } }

		static int Px(float f, int screen) {
			int p = (int)(System.Math.Min(System.Math.Max(f, 0f), 1f) * screen + 0.5f);
			return p;
		}
	}
}
