// Stand-in for Unity's Font (UnityEngine): plain, not the real engine; only a name (Resources makes them from .ttf).
namespace UnityEngine {
	public sealed class Font : Object {
		internal Font() {}
	}
}
