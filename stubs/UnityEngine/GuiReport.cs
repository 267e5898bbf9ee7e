// Part of the Unity stand-in (UnityEngine), no Unity type: what the GUI would show, for the `screen` report.
// Plain, not the real engine.
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace UnityEngine {
	internal static class GuiReport {
		static readonly List<string> s_drawn = new List<string>();	// GUI texts of the last OnGUI pass
		static int s_passFrame = -1;

		// GUI.Label/Box/Button/slider record here; a new frame starts a new pass (OnGUI may run several
		// times a frame: repeats are kept once).
		internal static void Drawn(string kind, string text) {
			if (Time.frameCount != s_passFrame) { s_drawn.Clear(); s_passFrame = Time.frameCount; }
			string line = kind + " " + Quote(text);
			if (!s_drawn.Contains(line)) s_drawn.Add(line);
		}

		internal static void Clear() {
			s_drawn.Clear();
			s_passFrame = -1;
		}

		internal static void Append(StringBuilder sb) {
			foreach (GUIText t in Host.All<GUIText>()) {
				if (!Shown(t)) continue;
				Vector2 p = t.AnchorPoint();
				sb.Append("guitext ").Append(t.gameObject.name).Append(" text=").Append(Quote(t.text))
					.Append(" pos=(").Append(Host.F(p.x)).Append(',').Append(Host.F(p.y)).Append(") fontSize=")
					.Append(t.fontSize.ToString(CultureInfo.InvariantCulture)).Append(" color=").Append(Host.F(t.color)).Append('\n');
			}
			foreach (GUITexture t in Host.All<GUITexture>()) {
				if (!Shown(t)) continue;
				sb.Append("guitexture ").Append(t.gameObject.name).Append(" pixelInset=").Append(Host.F(t.pixelInset))
					.Append(" color=").Append(Host.F(t.color))
					.Append(" texture=").Append(ReferenceEquals(t.texture, null) || t.texture == null ? "none" : t.texture.name + "(" + t.texture.width + "x" + t.texture.height + ")").Append('\n');
			}
			foreach (string l in s_drawn) sb.Append(l).Append('\n');
		}

		static bool Shown(Behaviour b) {
			return b != null && b.enabled && b.gameObject != null && b.gameObject.activeInHierarchy;
		}

		static string Quote(string s) {
			return "\"" + (s ?? "").Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\r", "").Replace("\n", "\\n") + "\"";
		}
	}
}
