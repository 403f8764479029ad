// Part of the stand-in for the Unity engine: how a texture repeats.
namespace UnityEngine {
	public enum TextureWrapMode {
		Repeat = 0,
		Clamp = 1
	}
}
