// Part of the stand-in for the Unity engine: a material: a shader and named properties (textures,
// colours, floats), "_MainTex" and "_Color" being the main texture and colour.
using System.Collections.Generic;

namespace UnityEngine {
	public class Material : Object {
		private Dictionary<string, Texture> m_textures = new Dictionary<string, Texture>();
		private Dictionary<string, Color> m_colors = new Dictionary<string, Color>();
		private Dictionary<string, float> m_floats = new Dictionary<string, float>();
		private Dictionary<string, Vector2> m_scales = new Dictionary<string, Vector2>();
		private Dictionary<string, Vector2> m_offsets = new Dictionary<string, Vector2>();
		// the renderer for which this is the instance made by Renderer.material
		internal Renderer m_instanceOwner;

		public Shader shader { get; set; }
		/// <summary>
		/// The render queue starts at a fixed 2000 in this stub and changes only when set, unlike
		/// Unity, where an unset queue follows the shader's own queue.
		/// </summary>
		public int renderQueue { get; set; } = 2000;

		public Material(Shader shader) {
			this.shader = shader;
			if (shader != null) name = shader.name;
		}

		public Material(Material source) {
			CopyFrom(source);
			name = source.name;
		}

		private void CopyFrom(Material source) {
			shader = source.shader;
			renderQueue = source.renderQueue;
			m_textures = new Dictionary<string, Texture>(source.m_textures);
			m_colors = new Dictionary<string, Color>(source.m_colors);
			m_floats = new Dictionary<string, float>(source.m_floats);
			m_scales = new Dictionary<string, Vector2>(source.m_scales);
			m_offsets = new Dictionary<string, Vector2>(source.m_offsets);
		}

		internal override void AfterClone(Object original, System.Func<Object, Object> remap) {
			base.AfterClone(original, remap);
			CopyFrom((Material)original);
			m_instanceOwner = null;
		}

		public Texture mainTexture {
			get { return GetTexture("_MainTex"); }
			set { SetTexture("_MainTex", value); }
		}

		public Color color {
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public Vector2 mainTextureScale {
			get { Vector2 v; return m_scales.TryGetValue("_MainTex", out v) ? v : Vector2.one; }
			set { m_scales["_MainTex"] = value; }
		}

		public Vector2 mainTextureOffset {
			get { Vector2 v; return m_offsets.TryGetValue("_MainTex", out v) ? v : Vector2.zero; }
			set { m_offsets["_MainTex"] = value; }
		}

		public void SetTexture(string propertyName, Texture texture) {
			m_textures[propertyName] = texture;
		}

		public Texture GetTexture(string propertyName) {
			Texture t;
			return m_textures.TryGetValue(propertyName, out t) ? t : null;
		}

		public void SetColor(string propertyName, Color color) {
			m_colors[propertyName] = color;
		}

		/// <summary>
		/// GetColor is private in this stub, unlike Unity, where Material.GetColor is public. A
		/// colour that was never set reads as white here.
		/// </summary>
		private Color GetColor(string propertyName) {
			Color c;
			return m_colors.TryGetValue(propertyName, out c) ? c : Color.white;
		}

		public void SetFloat(string propertyName, float value) {
			m_floats[propertyName] = value;
		}
	}
}
