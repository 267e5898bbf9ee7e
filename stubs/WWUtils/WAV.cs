// Stand-in for the WWUtils WAV helper (WWUtils.Audio.WAV); plain, not the original:
// decodes a RIFF WAV held in memory with NAudio (WaveFileReader, ToSampleProvider).
using System.Collections.Generic;
using System.IO;
using NAudio.Wave;

namespace WWUtils.Audio {
	public class WAV {
		public int Frequency;		// samples per second
		public int SampleCount;		// samples per channel
		public float[] LeftChannel;	// the first channel, -1..1

		public WAV(byte[] wav) {
			using (MemoryStream stream = new MemoryStream(wav))
			using (WaveFileReader reader = new WaveFileReader(stream)) {
				int channels = reader.WaveFormat.Channels;
				Frequency = reader.WaveFormat.SampleRate;
				ISampleProvider provider = reader.ToSampleProvider();
				List<float> left = new List<float>();
				float[] buffer = new float[4096 * channels];
				int read;
				while ((read = provider.Read(buffer, 0, buffer.Length)) > 0) {
					for (int i = 0; i + channels <= read; i += channels) {
						left.Add(buffer[i]);
					}
				}
				LeftChannel = left.ToArray();
				SampleCount = LeftChannel.Length;
			}
		}
	}
}
