// Part of the stand-in for the Unity engine: the asset bundle cache (always ready).
namespace UnityEngine {
	public sealed class Caching {
		public static bool ready { get { return true; } }
	}
}
