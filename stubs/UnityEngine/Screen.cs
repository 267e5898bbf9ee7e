// Stand-in for Unity's Screen (UnityEngine): plain, not the real engine; a 1280x720 screen unless set.
namespace UnityEngine {
	public static class Screen {
		static int s_width = 1280, s_height = 720;

		public static int width { get { return s_width; } }
		public static int height { get { return s_height; } }

		public static void SetResolution(int width, int height, bool fullscreen) {
			s_width = width > 0 ? width : 1;
			s_height = height > 0 ? height : 1;
		}
	}
}
