// Stand-in for Unity's GUIText (UnityEngine): plain, not the real engine; holds what is set, and measures its
// text as if drawn: about 0.5*fontSize wide per character of the longest line, fontSize high per line.
using System.Text.RegularExpressions;

namespace UnityEngine {
	public class GUIText : Behaviour {
		string m_text = "";
		Material m_material;

		public GUIText() {}

		public string text {
			get { return m_text; }
			set { m_text = value ?? ""; }
		}

		public int fontSize { get; set; }
		public Font font { get; set; }
		public FontStyle fontStyle { get; set; }
		public bool richText { get; set; }
		public TextAnchor anchor { get; set; }
		public TextAlignment alignment { get; set; }
		public Vector2 pixelOffset { get; set; }

		// Never null: setting null gives back a fresh default (white) material, as the font's own would be.
		public Material material {
			get { if (ReferenceEquals(m_material, null)) { m_material = new Material((Shader)null); m_material.color = new Color(1f, 1f, 1f, 1f); } return m_material; }
			set { m_material = value; }
		}

		public Color color {
			get { return material.color; }
			set { material.color = value; }
		}

		// Screen pixels (origin lower left) of the text box, placed by the anchor at the viewport position
		// (transform.position x,y in 0..1) plus pixelOffset. Never narrower than one character.
		public Rect GetScreenRect() {
			string[] lines = VisibleText().Split('\n');
			int longest = 1;
			foreach (string l in lines) if (l.TrimEnd('\r').Length > longest) longest = l.TrimEnd('\r').Length;
			float w = 0.5f * fontSize * longest;
			float h = (float)fontSize * lines.Length;
			Vector2 p = AnchorPoint();
			int a = (int)anchor;
			float x = p.x - w * (a % 3) * 0.5f;
			float y = p.y - h * (1f - (a / 3) * 0.5f);
			return new Rect(x, y, w, h);
		}

		// The anchor point in screen pixels.
		internal Vector2 AnchorPoint() {
			float vx = 0f, vy = 0f;
			if (!ReferenceEquals(go, null)) { Vector3 pos = transform.position; vx = pos.x; vy = pos.y; }
			Vector2 o = pixelOffset;
			return new Vector2(vx * Screen.width + o.x, vy * Screen.height + o.y);
		}

		// The text without rich-text tags when richText is on.
		internal string VisibleText() {
			if (!richText) return m_text;
			return Regex.Replace(m_text, @"</?(b|i|size|color|material|quad)(=[^>]*)?>", "");
		}
	}
}
