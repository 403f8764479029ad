// Part of the stand-in for the Unity engine: texture filtering.
namespace UnityEngine {
	public enum FilterMode {
		Point = 0,
		Bilinear = 1,
		Trilinear = 2
	}
}
