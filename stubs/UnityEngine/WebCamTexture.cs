// Stand-in for Unity's WebCamTexture and WebCamDevice (UnityEngine): plain, not the real engine; one stand-in
// device whose texture only keeps its play state.
namespace UnityEngine {
	public struct WebCamDevice {
		internal string m_name;
		public string name { get { return m_name; } }
	}

	public sealed class WebCamTexture : Texture {
		bool m_playing;
		internal string deviceName;

		public WebCamTexture() : this(null) {}

		public WebCamTexture(string deviceName) {
			this.deviceName = string.IsNullOrEmpty(deviceName) ? "StandInCam" : deviceName;
			this.name = this.deviceName;
			SetSize(640, 480);
		}

		public static WebCamDevice[] devices {
			get { WebCamDevice d = new WebCamDevice(); d.m_name = "StandInCam"; return new WebCamDevice[] { d }; }
		}

		public bool isPlaying { get { return m_playing; } }
		public void Play() { m_playing = true; }
		public void Pause() { m_playing = false; }
		public void Stop() { m_playing = false; }
	}
}
