// Stand-in for Unity's WrapMode and QueueMode (UnityEngine): plain, not the real engine; Unity's values.
namespace UnityEngine {
	public enum WrapMode {
		Default = 0,
		Once = 1,
		Loop = 2,
		ClampForever = 8
	}

	public enum QueueMode {
		CompleteOthers = 0,
		PlayNow = 5
	}
}
