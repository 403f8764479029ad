// Part of the stand-in for the Unity engine (UnityEngine.Random): a seedable generator.
namespace UnityEngine {
	public static class Random {
		static int s_seed = System.Environment.TickCount;
		static System.Random s_rng = new System.Random(s_seed);

		public static int seed { get { return s_seed; } set { s_seed = value; s_rng = new System.Random(value); } }
		/// <summary>A float in [0, 1] (both ends inclusive, as Unity).</summary>
		public static float value { get { return (float)(s_rng.Next(0, 16777217) / 16777216.0); } }
		/// <summary>A float in [min, max], both inclusive.</summary>
		public static float Range(float min, float max) { return min + (max - min) * value; }
		/// <summary>An int in [min, max) (max exclusive; min when max &lt;= min).</summary>
		public static int Range(int min, int max) { return max <= min ? min : s_rng.Next(min, max); }
		public static Vector2 insideUnitCircle { get { while (true) { Vector2 v = new Vector2(Range(-1f, 1f), Range(-1f, 1f)); if (v.sqrMagnitude <= 1f) return v; } } }
	}
}
