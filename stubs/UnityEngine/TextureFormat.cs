// Part of the stand-in for the Unity engine: pixel formats of Texture2D (Unity's values).
namespace UnityEngine {
	public enum TextureFormat {
		RGB24 = 3,
		ARGB32 = 5
	}
}
