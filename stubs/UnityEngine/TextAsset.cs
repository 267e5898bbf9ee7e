// Stand-in for Unity's TextAsset (UnityEngine): plain, not the real engine; ToString gives the text, as in Unity.
namespace UnityEngine {
	public class TextAsset : Object {
		readonly string m_text;

		public TextAsset(string text) { m_text = text ?? ""; }

		public string text { get { return m_text; } }
		public override string ToString() { return m_text; }
	}
}
