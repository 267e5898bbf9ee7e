// Stand-in for Unity's legacy Animation (UnityEngine): plain, not the real engine; holds the states a
// placeholder model declares and times them with Time.time (nothing moves). No states: nothing plays.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public sealed class Animation : Behaviour, IEnumerable {
		readonly List<AnimationState> m_states = new List<AnimationState>();
		readonly List<AnimationState> m_queue = new List<AnimationState>();	// CompleteOthers: played after the current ones

		// A state the model declares (prefab loader).
		internal void AddState(string name, float length) {
			AnimationState s = Find(name);
			if (s != null) s.length = length;
			else m_states.Add(new AnimationState(name, length));
		}

		AnimationState Find(string name) {
			foreach (AnimationState s in m_states)
				if (s.name == name) return s;
			return null;
		}

		public AnimationState this[string name] {
			get { return Find(name); }
		}

		public bool isPlaying {
			get { Advance(); foreach (AnimationState s in m_states) if (s.playing) return true; return false; }
		}

		public bool IsPlaying(string name) {
			Advance();
			AnimationState s = Find(name);
			return s != null && s.playing;
		}

		// Plays the state, stopping the others of its layer; an already playing state is not rewound.
		public bool Play(string name) {
			AnimationState s = Find(name);
			if (s == null) return false;
			Advance();
			StopLayer(s);
			if (!s.playing) s.Start(Time.time);
			return true;
		}

		public void Stop() {
			m_queue.Clear();
			foreach (AnimationState s in m_states) { s.playing = false; s.time = 0f; }
		}

		// No blending here: PlayNow starts the state at once from the beginning, CompleteOthers when the others end.
		public AnimationState CrossFadeQueued(string name, float fadeLength, QueueMode queue) {
			AnimationState s = Find(name);
			if (s == null) return null;
			Advance();
			if (queue == QueueMode.PlayNow) {
				StopLayer(s);
				s.Start(Time.time);
			} else {
				m_queue.Add(s);
				Advance();
			}
			return s;
		}

		public IEnumerator GetEnumerator() {
			return new List<AnimationState>(m_states).GetEnumerator();
		}

		void StopLayer(AnimationState keep) {
			foreach (AnimationState o in m_states)
				if (o != keep && o.layer == keep.layer) { o.playing = false; o.time = 0f; }
		}

		// Advance all states to Time.time; start queued states when nothing else is playing.
		void Advance() {
			float now = Time.time;
			while (true) {
				float lastEnd = float.MinValue;
				bool any = false;
				foreach (AnimationState s in m_states) {
					if (!s.playing) continue;
					float end = s.Advance(now);
					if (s.playing) any = true;
					else if (end > lastEnd) lastEnd = end;
				}
				if (any || m_queue.Count == 0) return;
				AnimationState next = m_queue[0];
				m_queue.RemoveAt(0);
				next.Start(lastEnd > float.MinValue && lastEnd <= now ? lastEnd : now);
				StopLayer(next);
			}
		}
	}
}
