// Part of the stand-in for the Unity engine: pixel formats of RenderTexture.
namespace UnityEngine {
	public enum RenderTextureFormat {
		ARGB32 = 0
	}
}
