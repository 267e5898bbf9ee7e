// Stand-in for Unity's Random (UnityEngine): plain, written from the members this project uses.
namespace UnityEngine {
	public static class Random {
		static System.Random rng = new System.Random();

		public static int seed {
			set { rng = new System.Random(value); }
		}

		// 0..1 inclusive
		public static float value {
			get { return (float)(rng.Next(0, 16777217) / 16777216.0); }
		}
	}
}
