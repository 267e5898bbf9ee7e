// Stand-in for Unity's AudioClip (UnityEngine): plain, not the real engine; holds samples, nothing is heard.
using System;
using System.Text;

namespace UnityEngine {
	public sealed class AudioClip : Object {
		int m_frequency;
		int m_channels;
		int m_samples;		// per channel
		float[] m_data;		// interleaved

		internal AudioClip() {}

		internal AudioClip(string name, int samples, int channels, int frequency) {
			this.name = name;
			m_samples = Math.Max(0, samples);
			m_channels = Math.Max(1, channels);
			m_frequency = Math.Max(1, frequency);
			m_data = new float[(long)m_samples * m_channels];
		}

		public int frequency { get { return m_frequency; } }
		public float length { get { return (float)m_samples / m_frequency; } }
		internal int channels { get { return m_channels; } }
		internal int samples { get { return m_samples; } }
		internal float[] data { get { return m_data; } }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream) {
			return new AudioClip(name, lengthSamples, channels, frequency);
		}

		public bool SetData(float[] data, int offsetSamples) {
			if (data == null || offsetSamples < 0) return false;
			long start = (long)offsetSamples * m_channels;
			for (long i = 0; i < data.Length && start + i < m_data.Length; i++)
				m_data[start + i] = data[i];
			return true;
		}

		public bool GetData(float[] data, int offsetSamples) {
			if (data == null || offsetSamples < 0) return false;
			long start = (long)offsetSamples * m_channels;
			for (long i = 0; i < data.Length && start + i < m_data.Length; i++)
				data[i] = m_data[start + i];
			return true;
		}

		// A silent clip of the given length (a movie's sound track).
		internal static AudioClip Silent(string name, float seconds) {
			int rate = 44100;
			return new AudioClip(name, (int)Math.Ceiling(Math.Max(0f, seconds) * rate), 1, rate);
		}

		// Decode a RIFF WAV (PCM 8/16/24/32-bit, IEEE float 32/64); null when unreadable.
		internal static AudioClip FromWav(byte[] d, string name) {
			try {
				if (d == null || d.Length < 12 || Encoding.ASCII.GetString(d, 0, 4) != "RIFF" || Encoding.ASCII.GetString(d, 8, 4) != "WAVE")
					return null;
				int fmt = 0, ch = 0, rate = 0, bits = 0, dataPos = -1, dataLen = 0;
				int p = 12;
				while (p + 8 <= d.Length) {
					string id = Encoding.ASCII.GetString(d, p, 4);
					int len = BitConverter.ToInt32(d, p + 4);
					int body = p + 8;
					if (id == "fmt " && len >= 16) {
						fmt = BitConverter.ToUInt16(d, body);
						ch = BitConverter.ToUInt16(d, body + 2);
						rate = BitConverter.ToInt32(d, body + 4);
						bits = BitConverter.ToUInt16(d, body + 14);
						if (fmt == 0xFFFE && len >= 26) fmt = BitConverter.ToUInt16(d, body + 24);	// extensible: sub-format
					} else if (id == "data") {
						dataPos = body;
						// streamed WAVs may say 0 or -1: take the rest of the file
						dataLen = (len <= 0 || body + (long)len > d.Length) ? d.Length - body : len;
						break;
					}
					if (len < 0) return null;
					p = body + len + (len & 1);
				}
				if (dataPos < 0 || ch <= 0 || rate <= 0 || bits <= 0) return null;
				if (!(fmt == 1 && (bits == 8 || bits == 16 || bits == 24 || bits == 32)) && !(fmt == 3 && (bits == 32 || bits == 64)))
					return null;
				int bps = bits / 8;
				int frames = dataLen / (bps * ch);
				AudioClip clip = new AudioClip(name, frames, ch, rate);
				float[] s = clip.m_data;
				for (int i = 0; i < frames * ch; i++) {
					int q = dataPos + i * bps;
					float v;
					if (fmt == 3) v = bits == 32 ? BitConverter.ToSingle(d, q) : (float)BitConverter.ToDouble(d, q);
					else if (bits == 8) v = (d[q] - 128) / 128f;
					else if (bits == 16) v = BitConverter.ToInt16(d, q) / 32768f;
					else if (bits == 24) v = ((d[q] << 8 | d[q + 1] << 16 | d[q + 2] << 24) >> 8) / 8388608f;
					else v = BitConverter.ToInt32(d, q) / 2147483648f;
					s[i] = v;
				}
				return clip;
			} catch (Exception) {
				return null;
			}
		}
	}
}
