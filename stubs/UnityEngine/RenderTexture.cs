// Part of the stand-in for the Unity engine: a render target (its size; nothing is rendered into it).
namespace UnityEngine {
	public class RenderTexture : Texture {
		public static RenderTexture active { get; set; }

		public bool useMipMap { get; set; }

		public RenderTexture(int width, int height, int depth, RenderTextureFormat format) {
			m_width = width;
			m_height = height;
		}
	}
}
