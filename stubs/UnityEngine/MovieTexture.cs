// Stand-in for Unity's MovieTexture (UnityEngine): plain, not the real engine; no picture is decoded, but the
// movie plays for the file's real duration (read with ffprobe) and its state advances with Time.time.
using System;
using System.Diagnostics;
using System.Globalization;

namespace UnityEngine {
	public sealed class MovieTexture : Texture {
		float m_duration = -1f;		// seconds; < 0 when unreadable
		AudioClip m_audio;
		bool m_playing;
		float m_pos, m_stamp;		// position (seconds) at Time.time m_stamp

		internal MovieTexture() {}

		public bool isReadyToPlay { get { return m_duration >= 0f; } }
		public bool loop { get; set; }
		public AudioClip audioClip { get { return m_audio; } }

		public bool isPlaying {
			get { Advance(); return m_playing; }
		}

		public void Play() {
			if (!isReadyToPlay) return;
			Advance();
			if (!m_playing) { m_playing = true; m_stamp = Time.time; }
		}

		public void Pause() {
			Advance();
			m_playing = false;
		}

		public void Stop() {
			m_playing = false;
			m_pos = 0f;
		}

		void Advance() {
			if (!m_playing) return;
			float now = Time.time;
			m_pos += now - m_stamp;
			m_stamp = now;
			if (m_pos >= m_duration) {
				if (loop && m_duration > 0f) m_pos %= m_duration;
				else { m_playing = false; m_pos = 0f; }
			}
		}

		// A movie read from a local file: duration, size and a silent sound track of the same length.
		internal static MovieTexture FromFile(string path) {
			MovieTexture m = new MovieTexture();
			m.name = System.IO.Path.GetFileNameWithoutExtension(path ?? "");
			string dur = Probe(path, "format=duration");
			float d;
			if (dur != null && float.TryParse(dur.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out d) && d >= 0f)
				m.m_duration = d;
			string size = Probe(path, "stream=width,height", "v:0");
			int w = 0, h = 0;
			if (size != null) {
				string[] p = size.Trim().Split(',');
				if (p.Length >= 2) { int.TryParse(p[0], out w); int.TryParse(p[1], out h); }
			}
			m.SetSize(w > 0 ? w : 320, h > 0 ? h : 240);
			if (m.isReadyToPlay) m.m_audio = AudioClip.Silent(m.name, m.m_duration);
			return m;
		}

		// One ffprobe query printed as csv without keys; null when ffprobe fails.
		static string Probe(string path, string entries, string stream = null) {
			if (string.IsNullOrEmpty(path) || !System.IO.File.Exists(path)) return null;
			try {
				ProcessStartInfo si = new ProcessStartInfo("ffprobe");
				si.Arguments = "-v error " + (stream != null ? "-select_streams " + stream + " " : "")
					+ "-show_entries " + entries + " -of csv=p=0 \"" + path.Replace("\"", "\\\"") + "\"";
				si.UseShellExecute = false;
				si.RedirectStandardOutput = true;
				si.RedirectStandardError = true;
				si.CreateNoWindow = true;
				using (Process p = Process.Start(si)) {
					p.ErrorDataReceived += (s, e) => {};
					p.BeginErrorReadLine();
					string outp = p.StandardOutput.ReadToEnd();
					p.WaitForExit();
					if (p.ExitCode != 0) return null;
					string first = outp.Split('\n')[0].Trim();
					return first.Length == 0 || first == "N/A" ? null : first;
				}
			} catch (Exception) {
				return null;
			}
		}
	}
}
