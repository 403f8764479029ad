// Part of the stand-in for the Unity engine: a screen resolution.
namespace UnityEngine {
	public struct Resolution {
		public int width { get; set; }
		public int height { get; set; }
	}
}
