// Stand-in for Unity's prefab assets (UnityEngine): plain, not the real engine. Reads the text prefab format of
// PLAN.md into an inactive template (not in the scene) and makes live copies of GameObject hierarchies.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace UnityEngine {
	/// <summary>
	/// Builds GameObject trees from an indented text format, not from Unity's serialized prefab
	/// assets, and copies them for Instantiate. Parse sets building so each object it makes is a
	/// template. Clone sets cloning, copies the tree through Copy, then wakes it with
	/// Host.AwakeTree. Unlike Unity's Instantiate, a copy keeps only transforms, layer, hideFlags,
	/// enabled flags, shared materials and animation clips, so every other component field starts
	/// at its default.
	/// </summary>
	internal static class Prefab {
		internal static bool building;		// new GameObjects are templates while set
		internal static bool cloning;		// Instantiate wakes the copy once it is whole
		static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

		// `Name Component key=value ...` per line, two spaces of indentation per level; the first line is the root.
		internal static GameObject Parse(string text, string fallbackName) {
			GameObject root = null;
			List<KeyValuePair<int, GameObject>> stack = new List<KeyValuePair<int, GameObject>>();
			bool was = building;
			building = true;
			try {
				foreach (string raw in text.Replace("\r", "").Split('\n')) {
					string line = raw.TrimEnd();
					string trimmed = line.TrimStart();
					if (trimmed.Length == 0 || trimmed.StartsWith("#")) continue;
					int indent = 0;
					foreach (char ch in line) { if (ch == ' ') indent++; else if (ch == '\t') indent += 2; else break; }
					indent /= 2;
					string[] tok = trimmed.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
					GameObject g = new GameObject(tok[0]);
					while (stack.Count > 0 && stack[stack.Count - 1].Key >= indent) stack.RemoveAt(stack.Count - 1);
					if (root == null) root = g;
					else g.tr.SetParentLocal(stack.Count > 0 ? stack[stack.Count - 1].Value.tr : root.tr);
					stack.Add(new KeyValuePair<int, GameObject>(indent, g));
					for (int i = 1; i < tok.Length; i++) Token(g, tok[i]);
				}
			} finally {
				building = was;
			}
			if (root == null) {
				building = true;
				try { root = new GameObject(fallbackName); } finally { building = was; }
			}
			return root;
		}

		static void Token(GameObject g, string t) {
			int eq = t.IndexOf('=');
			if (eq < 0) {
				Type type = FindType(t);
				if (type == null) Debug.LogWarning("prefab " + g.name + ": no component type " + t);
				else if (g.GetComponent(type) == null) g.Attach(type);
				return;
			}
			string key = t.Substring(0, eq), val = t.Substring(eq + 1);
			switch (key) {
			case "pos": g.tr.localPosition = Vec(val); break;
			case "rot": g.tr.localRotation = Quaternion.Euler(Vec(val)); break;
			case "scale": g.tr.localScale = Vec(val); break;
			case "clip":
				int c = val.LastIndexOf(':');
				float len = c < 0 ? 1f : Num(val.Substring(c + 1));
				if (g.clips == null) g.clips = new List<KeyValuePair<string, float>>();
				g.clips.Add(new KeyValuePair<string, float>(c < 0 ? val : val.Substring(0, c), len));
				Animation a = g.GetComponent<Animation>() ?? (Animation)g.Attach(typeof(Animation));
				a.AddState(g.clips[g.clips.Count - 1].Key, len);
				break;
			default: Debug.LogWarning("prefab " + g.name + ": unknown key " + key); break;
			}
		}

		static float Num(string s) {
			float f;
			return float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out f) ? f : 0f;
		}

		static Vector3 Vec(string s) {
			string[] p = s.Split(',');
			return new Vector3(p.Length > 0 ? Num(p[0]) : 0f, p.Length > 1 ? Num(p[1]) : 0f, p.Length > 2 ? Num(p[2]) : 0f);
		}

		// A component type by its simple name: UnityEngine first, then every loaded assembly.
		internal static Type FindType(string name) {
			Type found;
			if (types.TryGetValue(name, out found)) return found;
			List<Assembly> asms = new List<Assembly> { typeof(Object).Assembly };
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies()) if (!asms.Contains(a)) asms.Add(a);
			foreach (Assembly a in asms) {
				Type[] ts;
				try { ts = a.GetTypes(); } catch (ReflectionTypeLoadException e) { ts = e.Types; }
				foreach (Type t in ts)
					if (t != null && t.Name == name && typeof(Component).IsAssignableFrom(t) && !t.IsAbstract) { found = t; break; }
				if (found != null) break;
			}
			types[name] = found;
			return found;
		}

		// ---- Instantiate ----

		internal static GameObject Clone(GameObject src) {
			bool was = cloning;
			cloning = true;
			GameObject copy;
			try { copy = Copy(src, null); } finally { cloning = was; }
			copy.name = src.name + "(Clone)";
			Host.AwakeTree(copy);
			return copy;
		}

		static GameObject Copy(GameObject src, Transform parent) {
			bool was = building;
			building = false;
			GameObject g;
			try { g = new GameObject(src.name); } finally { building = was; }
			g.layer = src.layer;
			g.hideFlags = src.hideFlags;
			if (parent != null) g.tr.SetParentLocal(parent);
			g.tr.localPosition = src.tr.localPosition;
			g.tr.localRotation = src.tr.localRotation;
			g.tr.localScale = src.tr.localScale;
			Dictionary<Type, int> seen = new Dictionary<Type, int>();
			foreach (Component c in src.components) {
				if (c is Transform || c.destroyed) continue;
				Type t = c.GetType();
				int n;
				seen.TryGetValue(t, out n);
				seen[t] = n + 1;
				Component d = null;
				foreach (Component e in g.components)	// one already added by a RequireComponent?
					if (e.GetType() == t && n-- == 0) { d = e; break; }
				if (d == null) d = g.Attach(t);
				if (d == null) continue;
				if (c is Behaviour) ((Behaviour)d).enabled = ((Behaviour)c).enabled;
				if (c is Renderer) { ((Renderer)d).enabled = ((Renderer)c).enabled; if (((Renderer)c).sharedMaterialOrNull != null) ((Renderer)d).material = ((Renderer)c).sharedMaterialOrNull; }
			}
			if (src.clips != null) {
				g.clips = src.clips;
				Animation a = g.GetComponent<Animation>() ?? (Animation)g.Attach(typeof(Animation));
				foreach (KeyValuePair<string, float> k in src.clips) a.AddState(k.Key, k.Value);
			}
			foreach (Transform ch in src.tr.children.ToArray()) Copy(ch.go, g.tr);
			return g;
		}
	}
}
