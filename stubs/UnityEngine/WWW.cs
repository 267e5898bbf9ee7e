// Stand-in for Unity's WWW (UnityEngine): plain, not the real engine. file:// and http(s):// are fetched for real,
// at once in the constructor (the code busy-waits on isDone), through the proxy of http_proxy/https_proxy
// unless no_proxy names the host.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace UnityEngine {
	/// <summary>
	/// Turns a file or HTTP(S) URL into bytes inside the constructor and serves them as text,
	/// texture, bundle, audio or movie. error stays null on success and holds the message of any
	/// failure thrown while fetching. Audio and movies need a real file, so a download is written
	/// once to the temp folder by LocalFile.
	/// </summary>
	public class WWW : IDisposable {
		readonly string m_url;
		byte[] m_bytes = new byte[0];
		string m_error, m_local, m_charset, m_text;

		public WWW(string url) {
			m_url = url ?? "";
			try {
				if (m_url.StartsWith("file:", StringComparison.OrdinalIgnoreCase)) ReadFile();
				else if (m_url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || m_url.StartsWith("https://", StringComparison.OrdinalIgnoreCase)) Download();
				else m_error = "<url> malformed";
			} catch (Exception e) {
				m_error = e.Message;
			}
		}

		/// <summary>
		/// version is ignored and nothing is cached, unlike Unity, which keeps asset bundles in its
		/// cache by version.
		/// </summary>
		public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }

		public bool isDone { get { return true; } }
		public string error { get { return m_error; } }

		public string text {
			get {
				if (m_text == null) {
					Encoding enc = null;
					try { if (m_charset != null) enc = Encoding.GetEncoding(m_charset); } catch (ArgumentException) {}
					m_text = enc == null || enc is UTF8Encoding ? Resources.ReadText(m_bytes) : enc.GetString(m_bytes);
				}
				return m_text;
			}
		}

		public Texture2D texture { get { return Texture2D.FromImage(m_bytes, Name()); } }

		public AssetBundle assetBundle { get { return m_error == null ? AssetBundle.From(m_local, m_bytes) : null; } }

		public AudioClip GetAudioClip() { return GetAudioClip(true); }

		// WAV is decoded; other formats give a silent clip of the file's length (read like a movie's).
		public AudioClip GetAudioClip(bool threeD) {
			// threeD is not used here, unlike Unity, where it decides whether the clip plays as 3D
			// sound.
			if (m_error != null) return null;
			AudioClip c = AudioClip.FromWav(m_bytes, Name());
			if (c == null) {
				MovieTexture m = MovieTexture.FromFile(LocalFile());
				c = m.audioClip;
			}
			return c;
		}

		public MovieTexture GetMovieTexture() {
			return m_error != null ? null : MovieTexture.FromFile(LocalFile());
		}

		public void Dispose() {}

		string Name() {
			string p = m_local ?? m_url;
			int q = p.IndexOf('?');
			if (q >= 0 && m_local == null) p = p.Substring(0, q);
			return Path.GetFileNameWithoutExtension(p.Replace('\\', '/'));
		}

		// The fetched data as a local file (downloads are written to the temp folder).
		string LocalFile() {
			if (m_local != null) return m_local;
			string ext = Path.GetExtension(new Uri(m_url).AbsolutePath);
			m_local = Path.Combine(Path.GetTempPath(), "tvml-www-" + ((uint)m_url.GetHashCode()).ToString("x8") + ext);
			File.WriteAllBytes(m_local, m_bytes);
			return m_local;
		}

		// file:///C:/a, file:///home/a, file://C:\a, file:////home/a and relative paths are all taken.
		void ReadFile() {
			string p = m_url.Substring(5).Replace('\\', '/');
			if (p.StartsWith("//")) p = p.Substring(2);
			while (p.StartsWith("//")) p = p.Substring(1);
			if (Regex.IsMatch(p, "^/[A-Za-z]:/")) p = p.Substring(1);
			foreach (string c in new string[] { p, Uri.UnescapeDataString(p), p.TrimStart('/') }) {
				if (Directory.Exists(c)) { m_local = c; return; }
				if (File.Exists(c)) { m_local = c; m_bytes = File.ReadAllBytes(c); return; }
			}
			m_error = "Couldn't open file " + p;
		}

		void Download() {
			HttpWebRequest req = (HttpWebRequest)WebRequest.Create(m_url);
			req.Proxy = Proxy.For(req.RequestUri);
			req.Timeout = 30000;
			req.UserAgent = "UnityPlayer (TVML stand-in)";
			HttpWebResponse res;
			try {
				res = (HttpWebResponse)req.GetResponse();
			} catch (WebException e) {
				res = e.Response as HttpWebResponse;
				if (res == null) { m_error = e.Message; return; }
				m_error = (int)res.StatusCode + " " + res.StatusDescription;
			}
			using (res) {
				m_charset = string.IsNullOrEmpty(res.CharacterSet) || res.ContentType.IndexOf("charset", StringComparison.OrdinalIgnoreCase) < 0 ? null : res.CharacterSet;
				using (Stream s = res.GetResponseStream())
				using (MemoryStream ms = new MemoryStream()) {
					s.CopyTo(ms);
					m_bytes = ms.ToArray();
				}
			}
		}
	}

	// The standard proxy settings of the environment.
	internal static class Proxy {
		static string Env(string name) {
			string v = Environment.GetEnvironmentVariable(name.ToLowerInvariant());
			if (string.IsNullOrEmpty(v)) v = Environment.GetEnvironmentVariable(name.ToUpperInvariant());
			return string.IsNullOrEmpty(v) ? null : v.Trim();
		}

		internal static IWebProxy For(Uri u) {
			string np = Env("no_proxy");
			if (np != null)
				foreach (string raw in np.Split(',')) {
					string e = raw.Trim().TrimStart('*').TrimStart('.').ToLowerInvariant();
					if (raw.Trim() == "*") return null;
					string h = u.Host.ToLowerInvariant();
					if (e.Length > 0 && (h == e || h.EndsWith("." + e))) return null;
				}
			string p = u.Scheme == "https" ? (Env("https_proxy") ?? Env("http_proxy")) : Env("http_proxy");
			if (p == null) return null;
			if (p.IndexOf("://", StringComparison.Ordinal) < 0) p = "http://" + p;
			Uri pu = new Uri(p);
			WebProxy wp = new WebProxy(new Uri(pu.Scheme + "://" + pu.Host + ":" + pu.Port));
			return wp;
		}
	}
}
