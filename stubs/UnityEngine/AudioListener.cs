// Stand-in for Unity's AudioListener (UnityEngine): plain, not the real engine; holds the master volume.
namespace UnityEngine {
	public class AudioListener : Behaviour {
		static float s_volume = 1f;

		public static float volume {
			get { return s_volume; }
			set { s_volume = value; }
		}
	}
}
