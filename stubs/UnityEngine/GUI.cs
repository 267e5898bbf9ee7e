// Stand-in for Unity's immediate-mode GUI (UnityEngine): plain, not the real engine; nothing is drawn. A button
// is clicked by a console action equal to its text or tooltip, `slider V` moves a slider, and the texts drawn
// in the last OnGUI pass are kept for the screen report.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine {
	public static class GUI {
		static Color s_contentColor = new Color(1f, 1f, 1f, 1f);
		static Rect? s_hover;			// the mouse rests where the last button was clicked
		static string s_tooltip = "";
		static int s_tipFrame = -1;

		public static Color contentColor {
			get { return s_contentColor; }
			set { s_contentColor = value; }
		}

		// The tooltip of the button under the mouse (where the last click was), once drawn in this frame.
		public static string tooltip {
			get { return s_tipFrame == Time.frameCount ? s_tooltip : ""; }
		}

		public static bool Button(Rect position, string text) {
			return Click(text, null);
		}

		public static bool Button(Rect position, GUIContent content) {
			if (content == null) return false;
			bool hit = Click(content.text, content.tooltip);
			if (hit) s_hover = position;
			if (s_hover.HasValue && Same(s_hover.Value, position)) { s_tooltip = content.tooltip; s_tipFrame = Time.frameCount; }
			return hit;
		}

		public static void Label(Rect position, string text) {
			GuiReport.Drawn("label", text);
		}

		public static void Box(Rect position, string text) {
			GuiReport.Drawn("box", text);
		}

		public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue) {
			string a = Host.CurrentAction;
			float v;
			if (a != null && a.Trim().StartsWith("slider ", StringComparison.OrdinalIgnoreCase)
				&& float.TryParse(a.Trim().Substring(7).Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out v)) {
				float lo = Math.Min(leftValue, rightValue), hi = Math.Max(leftValue, rightValue);
				value = v < lo ? lo : (v > hi ? hi : v);
				Host.CurrentAction = null;
			}
			GuiReport.Drawn("slider", value.ToString("0.###", CultureInfo.InvariantCulture));
			return value;
		}

		// True (and the action consumed) when this frame's action names the button: its text, its tooltip,
		// or the tooltip before a parenthesis ("FF" for "FF (right arrow key)").
		static bool Click(string text, string tip) {
			string name = !string.IsNullOrEmpty(text) ? text : (tip ?? "");
			GuiReport.Drawn("button", name);
			string a = Host.CurrentAction;
			if (a == null) return false;
			a = a.Trim();
			if (a.Length == 0) return false;
			bool hit = Same(a, text) || Same(a, tip);
			if (!hit && tip != null && tip.IndexOf(" (", StringComparison.Ordinal) > 0)
				hit = Same(a, tip.Substring(0, tip.IndexOf(" (", StringComparison.Ordinal)));
			if (hit) Host.CurrentAction = null;
			return hit;
		}

		static bool Same(Rect a, Rect b) {
			return a.x == b.x && a.y == b.y && a.width == b.width && a.height == b.height;
		}

		static bool Same(string a, string b) {
			return !string.IsNullOrEmpty(b) && string.Equals(a, b.Trim(), StringComparison.OrdinalIgnoreCase);
		}
	}
}
