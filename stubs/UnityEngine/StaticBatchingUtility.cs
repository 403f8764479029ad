// Part of the stand-in for the Unity engine: static batching (a draw-call optimisation: nothing to do).
namespace UnityEngine {
	public sealed class StaticBatchingUtility {
		public static void Combine(GameObject staticBatchRoot) {
		}
	}
}
