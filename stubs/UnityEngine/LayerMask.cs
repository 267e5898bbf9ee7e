// Stand-in for Unity's LayerMask (UnityEngine): plain, not the real engine. Unity's built-in layers; a new name
// gets the next free user layer (8..31), so NameToLayer and LayerToName agree.
using System.Collections.Generic;

namespace UnityEngine {
	public struct LayerMask {
		static readonly List<string> s_names = new List<string> {
			"Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", ""
		};

		public static int NameToLayer(string layerName) {
			if (string.IsNullOrEmpty(layerName)) return -1;
			int i = s_names.IndexOf(layerName);
			if (i >= 0) return i;
			if (s_names.Count >= 32) return -1;
			s_names.Add(layerName);
			return s_names.Count - 1;
		}

		public static string LayerToName(int layer) {
			return layer >= 0 && layer < s_names.Count ? s_names[layer] : "";
		}
	}
}
