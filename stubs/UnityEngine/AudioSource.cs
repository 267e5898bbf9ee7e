// Stand-in for Unity's AudioSource (UnityEngine): plain, not the real engine; no sound device, but the
// play position advances with Time.time while a clip plays, as if it were heard.
namespace UnityEngine {
	public class AudioSource : Behaviour {
		AudioClip m_clip;
		bool m_playing;
		float m_pos;		// play position (seconds) at m_stamp
		float m_stamp;		// Time.time when m_pos was taken
		float m_volume = 1f;

		public AudioClip clip {
			get { return m_clip; }
			set { Stop(); m_clip = value; }
		}

		public float volume {
			get { return m_volume; }
			set { m_volume = value < 0f ? 0f : (value > 1f ? 1f : value); }
		}

		public float spatialBlend { get; set; }

		public bool loop { get; set; }

		public bool isPlaying {
			get { Advance(); return m_playing; }
		}

		public float time {
			get { Advance(); return m_pos; }
			set {
				float len = m_clip != null ? m_clip.length : 0f;
				m_pos = value < 0f ? 0f : (value > len ? len : value);
				m_stamp = Time.time;
				Advance();
			}
		}

		// Plays from the current position (0 after Stop or the clip's end, where Pause left off otherwise).
		public void Play() {
			if (m_clip == null) { m_playing = false; return; }
			m_playing = true;
			m_stamp = Time.time;
			Advance();
		}

		public void Pause() {
			Advance();
			m_playing = false;
		}

		public void Stop() {
			m_playing = false;
			m_pos = 0f;
		}

		// Lazily bring the position up to Time.time; the clip ends when it reaches its length, or starts over when it loops.
		void Advance() {
			if (!m_playing) return;
			if (m_clip == null) { m_playing = false; m_pos = 0f; return; }
			float now = Time.time;
			m_pos += now - m_stamp;
			m_stamp = now;
			if (m_pos >= m_clip.length) {
				if (loop && m_clip.length > 0f) m_pos %= m_clip.length;
				else { m_playing = false; m_pos = 0f; }
			}
		}
	}
}
