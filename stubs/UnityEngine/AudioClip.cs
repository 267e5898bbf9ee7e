// Stand-in for Unity's AudioClip (UnityEngine): plain, not the real engine; holds samples, nothing is heard.
using System;
using System.IO;
using NAudio.Wave;

namespace UnityEngine {
	/// <summary>
	/// Holds interleaved float samples in memory, and nothing is ever heard; a length of zero or
	/// less gives an empty clip, and a channel count or frequency below one becomes one.
	/// </summary>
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
			// The _3D and stream arguments are ignored, so every clip keeps all its samples in
			// memory.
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

		// A RIFF WAV decoded by NAudio (as the WWUtils stand-in does); null when unreadable.
		internal static AudioClip FromWav(byte[] d, string name) {
			try {
				using (WaveFileReader r = new WaveFileReader(new MemoryStream(d))) {
					int ch = r.WaveFormat.Channels;
					AudioClip clip = new AudioClip(name, (int)(r.Length / r.WaveFormat.BlockAlign), ch, r.WaveFormat.SampleRate);
					ISampleProvider sp = r.ToSampleProvider();
					int at = 0, read;
					while (at < clip.m_data.Length && (read = sp.Read(clip.m_data, at, clip.m_data.Length - at)) > 0) at += read;
					return clip;
				}
			} catch (Exception) {
				return null;
			}
		}
	}
}
