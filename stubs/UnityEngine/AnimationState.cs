// Stand-in for Unity's AnimationState (UnityEngine): plain, not the real engine; a named clip's play state,
// its time advanced lazily from Time.time by its Animation.
namespace UnityEngine {
	public sealed class AnimationState {
		string m_name;
		float m_length;
		float m_speed = 1f;
		internal bool playing;
		internal float time;	// clip time at stamp
		internal float stamp;	// Time.time when time was taken

		internal AnimationState(string name, float length) {
			m_name = name;
			m_length = length;
		}

		public string name { get { return m_name; } }
		public float length { get { return m_length; } internal set { m_length = value; } }
		public int layer { get; set; }
		public WrapMode wrapMode { get; set; }

		public float speed {
			get { return m_speed; }
			set { Advance(Time.time); m_speed = value; }
		}

		// Bring time up to now; returns the moment it ended (or now if still playing).
		internal float Advance(float now) {
			if (!playing) return now;
			float t = time + (now - stamp) * m_speed;
			stamp = now;
			bool keeps = wrapMode == WrapMode.Loop || wrapMode == WrapMode.ClampForever;
			if (!keeps && (m_speed > 0f ? t >= m_length : m_speed < 0f && t <= 0f)) {
				float end = now - (m_speed > 0f ? t - m_length : t) / m_speed;
				playing = false;
				time = 0f;
				return end;
			}
			if (wrapMode == WrapMode.Loop && m_length > 0f) {
				t %= m_length;
				if (t < 0f) t += m_length;
			}
			time = t;
			return now;
		}

		internal void Start(float now) {
			playing = true;
			time = m_speed < 0f ? m_length : 0f;
			stamp = now;
		}
	}
}
