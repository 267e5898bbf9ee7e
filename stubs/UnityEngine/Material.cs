// Stand-in for Unity's Material and Shader (UnityEngine): plain, not the real engine; they hold what is set.
namespace UnityEngine {
	public class Material : Object {
		public Material(Shader shader) { name = shader != null ? shader.name : ""; }
		internal Material() { name = "Default-Material"; }

		public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);
		public Texture mainTexture { get; set; }
	}

	public sealed class Shader : Object {
		Shader() {}

		public static Shader Find(string name) { Shader s = new Shader(); s.name = name; return s; }
	}
}
