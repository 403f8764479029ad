// Part of the stand-in for the Unity engine: a texture (size and sampling settings; nothing is drawn).
namespace UnityEngine {
	public class Texture : Object {
		internal int m_width;
		internal int m_height;

		public int width { get { return m_width; } internal set { m_width = value; } }
		public int height { get { return m_height; } internal set { m_height = value; } }
		public TextureWrapMode wrapMode { get; set; }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
		public int anisoLevel { get; set; } = 1;
	}
}
