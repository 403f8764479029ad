// Part of the stand-in for the Unity engine: how IMGUI text that is too long is treated.
namespace UnityEngine {
	public enum TextClipping {
		Overflow = 0,
		Clip = 1
	}
}
