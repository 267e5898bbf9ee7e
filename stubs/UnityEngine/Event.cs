// Stand-in for Unity's Event and EventType (UnityEngine): plain, not the real engine; the stand-in runs OnGUI once
// a frame, and that pass is the frame's repaint.
namespace UnityEngine {
	public enum EventType {
		Repaint
	}

	public class Event {
		static readonly Event s_current = new Event();

		public static Event current { get { return s_current; } }

		/// <summary>
		/// Always Repaint here; in Unity the type changes with each GUI event, such as Layout or
		/// input.
		/// </summary>
		public EventType type { get { return EventType.Repaint; } }
	}
}
