// Stand-in for Unity's Texture and Texture2D (UnityEngine): plain, not the real engine. Image files give their
// size from the PNG/JPEG header; pixels are kept only when set.
using System;

namespace UnityEngine {
	public class Texture : Object {
		int m_width = 8, m_height = 8;		// never 0

		public virtual int width { get { return m_width; } }
		public virtual int height { get { return m_height; } }
		public float mipMapBias { get; set; }

		internal void SetSize(int w, int h) { m_width = w > 0 ? w : 1; m_height = h > 0 ? h : 1; }
	}

	public class Texture2D : Texture {
		Color[] m_pixels;

		public Texture2D(int width, int height) { SetSize(width, height); }

		public Color[] GetPixels() {
			if (m_pixels == null || m_pixels.Length != width * height) m_pixels = new Color[width * height];
			return (Color[])m_pixels.Clone();
		}

		public void SetPixels(Color[] colors) {
			if (colors == null || colors.Length != width * height) throw new ArgumentException("Array size must be at least width*height");
			m_pixels = (Color[])colors.Clone();
		}

		public void Apply(bool updateMipmaps) {}

		// A texture of the image's size (PNG or JPEG header); 8x8 when the bytes are no image we can read.
		internal static Texture2D FromImage(byte[] d, string name) {
			int w = 0, h = 0;
			try {
				if (d != null && d.Length > 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G') {
					w = Be(d, 16, 4); h = Be(d, 20, 4);
				} else if (d != null && d.Length > 4 && d[0] == 0xFF && d[1] == 0xD8) {
					int p = 2;
					while (p + 9 < d.Length && d[p] == 0xFF) {
						int m = d[p + 1];
						if (m == 0xFF) { p++; continue; }
						if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC) { h = Be(d, p + 5, 2); w = Be(d, p + 7, 2); break; }
						p += 2 + Be(d, p + 2, 2);
					}
				}
			} catch (Exception) {}
			Texture2D t = new Texture2D(w > 0 ? w : 8, h > 0 ? h : 8);
			t.name = name ?? "";
			return t;
		}

		static int Be(byte[] d, int p, int n) { int v = 0; for (int i = 0; i < n; i++) v = (v << 8) | d[p + i]; return v; }
	}
}
