// Stand-in for Unity's Coroutine, YieldInstruction, WaitForSeconds and WaitForEndOfFrame (UnityEngine): plain,
// not the real engine. Host steps the coroutines once a frame.
using System.Collections;

namespace UnityEngine {
	public class YieldInstruction {}

	public sealed class WaitForSeconds : YieldInstruction {
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction {}

	public sealed class Coroutine : YieldInstruction {
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal bool done;
		internal object wait;			// what the last step yielded
		internal int frame;				// frame of the last step
		internal float time;			// Time.time of the last step
		internal bool atEnd;			// last step ran in the end-of-frame pass

		internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; this.routine = routine; }

		internal void Stop() { done = true; Host.coroutines.Remove(this); }
	}
}
