// Stand-in for Unity's GUIContent (UnityEngine): plain, not the real engine; a button's image and tooltip.
namespace UnityEngine {
	public class GUIContent {
		internal string text = "";
		internal Texture image;
		internal string tooltip = "";

		public GUIContent(Texture image, string tooltip) {
			this.image = image;
			this.tooltip = tooltip ?? "";
		}
	}
}
