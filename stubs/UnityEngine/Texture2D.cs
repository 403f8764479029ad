// Part of the stand-in for the Unity engine: a texture with real pixels in memory (white until set).
// Nothing reads the screen: ReadPixels leaves the pixels as they are.
namespace UnityEngine {
	public class Texture2D : Texture {
		private Color[] m_pixels;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true) {
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap) {
			m_width = width;
			m_height = height;
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear) : this(width, height, format, mipmap) {
		}

		private Color[] Pixels {
			get {
				int n = m_width * m_height;
				if (m_pixels == null || m_pixels.Length != n) {
					m_pixels = new Color[n];
					for (int i = 0; i < n; i++) m_pixels[i] = Color.white;
				}
				return m_pixels;
			}
		}

		internal override void AfterClone(Object original, System.Func<Object, Object> remap) {
			base.AfterClone(original, remap);
			if (m_pixels != null) m_pixels = (Color[])m_pixels.Clone();
		}

		// Takes the size of downloaded image bytes; the pixels become white.
		internal void LoadSize(int width, int height) {
			m_width = width;
			m_height = height;
			m_pixels = null;
		}

		public Color GetPixel(int x, int y) {
			if (m_width <= 0 || m_height <= 0) return Color.white;
			// Out-of-range coordinates are always clamped here, whatever wrapMode says; Unity
			// repeats them when the wrap mode is Repeat.
			x = Mathf.Clamp(x, 0, m_width - 1);
			y = Mathf.Clamp(y, 0, m_height - 1);
			return Pixels[y * m_width + x];
		}

		public void SetPixel(int x, int y, Color color) {
			if (x < 0 || y < 0 || x >= m_width || y >= m_height) return;
			Pixels[y * m_width + x] = color;
		}

		public Color[] GetPixels() {
			return (Color[])Pixels.Clone();
		}

		public void SetPixels(Color[] colors) {
			SetPixels(0, 0, m_width, m_height, colors);
		}

		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors) {
			Color[] p = Pixels;
			for (int j = 0; j < blockHeight; j++) {
				for (int i = 0; i < blockWidth; i++) {
					int k = j * blockWidth + i;
					if (k >= colors.Length) return;
					int px = x + i, py = y + j;
					if (px < 0 || py < 0 || px >= m_width || py >= m_height) continue;
					p[py * m_width + px] = colors[k];
				}
			}
		}

		public Color32[] GetPixels32() {
			Color[] p = Pixels;
			Color32[] r = new Color32[p.Length];
			for (int i = 0; i < p.Length; i++) r[i] = p[i];
			return r;
		}

		public void SetPixels32(Color32[] colors) {
			Color[] p = Pixels;
			for (int i = 0; i < p.Length && i < colors.Length; i++) p[i] = colors[i];
		}

		/// <summary>
		/// This does nothing here, and makeNoLongerReadable is ignored; in Unity, Apply uploads the
		/// changed pixels to the GPU.
		/// </summary>
		public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) {
		}

		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true) {
		}

		public byte[] EncodeToPNG() {
			return ImageBytes.EncodePng(m_width, m_height, GetPixels32());
		}
	}
}
