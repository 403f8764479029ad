// Part of the stand-in for the Unity engine: a renderer: its materials and switches (nothing is drawn).
// As in Unity, material/materials make per-renderer copies of the shared materials on first use; a
// renderer without any material gets a plain one ("Diffuse").
namespace UnityEngine {
	public class Renderer : Component {
		private Material[] m_sharedMaterials = new Material[0];

		public bool enabled { get; set; } = true;
		public bool castShadows { get; set; } = true;
		public bool receiveShadows { get; set; } = true;

		public bool isVisible {
			get { return enabled && gameObject != null && gameObject.activeInHierarchy; }
		}

		internal override void AfterClone(Object original, System.Func<Object, Object> remap) {
			base.AfterClone(original, remap);
			m_sharedMaterials = (Material[])m_sharedMaterials.Clone();
		}

		private void EnsureOne() {
			if (m_sharedMaterials.Length == 0) m_sharedMaterials = new Material[] { new Material(Shader.Find("Diffuse")) };
		}

		private Material Instance(int index) {
			Material m = m_sharedMaterials[index];
			if (m == null) return null;
			if (m.m_instanceOwner != this) {
				m = new Material(m);
				m.name = m_sharedMaterials[index].name + " (Instance)";
				m.m_instanceOwner = this;
				m_sharedMaterials[index] = m;
			}
			return m;
		}

		public Material sharedMaterial {
			get { return m_sharedMaterials.Length > 0 ? m_sharedMaterials[0] : null; }
			set {
				if (m_sharedMaterials.Length == 0) m_sharedMaterials = new Material[1];
				m_sharedMaterials[0] = value;
			}
		}

		public Material material {
			get {
				EnsureOne();
				return Instance(0);
			}
			set { sharedMaterial = value; }
		}

		public Material[] materials {
			get {
				EnsureOne();
				Material[] r = new Material[m_sharedMaterials.Length];
				for (int i = 0; i < r.Length; i++) r[i] = Instance(i);
				return r;
			}
			set { m_sharedMaterials = value != null ? (Material[])value.Clone() : new Material[0]; }
		}

		// The mesh whose bounds the renderer covers.
		internal virtual Mesh BoundsMesh {
			get {
				MeshFilter f = gameObject != null ? gameObject.GetComponent<MeshFilter>() : null;
				return f != null ? f.sharedMesh : null;
			}
		}

		// The axis-aligned world box around the mesh (a point at the object when there is no mesh).
		public Bounds bounds {
			get {
				Transform t = transform;
				Mesh mesh = BoundsMesh;
				if (t == null) return new Bounds(Vector3.zero, Vector3.zero);
				if (mesh == null) return new Bounds(t.position, Vector3.zero);
				Bounds local = mesh.bounds;
				Vector3 c = local.center, e = local.extents;
				Vector3 min = Vector3.zero, max = Vector3.zero;
				for (int i = 0; i < 8; i++) {
					Vector3 corner = new Vector3(c.x + ((i & 1) != 0 ? e.x : -e.x), c.y + ((i & 2) != 0 ? e.y : -e.y), c.z + ((i & 4) != 0 ? e.z : -e.z));
					Vector3 w = t.TransformPoint(corner);
					min = i == 0 ? w : Vector3.Min(min, w);
					max = i == 0 ? w : Vector3.Max(max, w);
				}
				Bounds b = new Bounds();
				b.SetMinMax(min, max);
				return b;
			}
		}
	}
}
