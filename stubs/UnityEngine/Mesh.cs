// Part of the stand-in for the Unity engine: a mesh: vertices, normals, uvs, sub-mesh triangles and
// bounds, kept in memory (nothing is drawn). Setting the vertices recalculates the bounds, as in Unity.
using System.Collections.Generic;

namespace UnityEngine {
	public sealed class Mesh : Object {
		private Vector3[] m_vertices = new Vector3[0];
		private Vector3[] m_normals = new Vector3[0];
		private Vector2[] m_uv = new Vector2[0];
		private Vector2[] m_uv2 = new Vector2[0];
		private List<int[]> m_subMeshes = new List<int[]> { new int[0] };
		private Bounds m_bounds;
		// the filter for which this is the copy made by MeshFilter.mesh
		internal Component m_instanceOwner;

		internal override void AfterClone(Object original, System.Func<Object, Object> remap) {
			base.AfterClone(original, remap);
			m_vertices = (Vector3[])m_vertices.Clone();
			m_normals = (Vector3[])m_normals.Clone();
			m_uv = (Vector2[])m_uv.Clone();
			m_uv2 = (Vector2[])m_uv2.Clone();
			List<int[]> subs = new List<int[]>();
			foreach (int[] s in m_subMeshes) subs.Add((int[])s.Clone());
			m_subMeshes = subs;
			m_instanceOwner = null;
		}

		public Vector3[] vertices {
			get { return (Vector3[])m_vertices.Clone(); }
			set {
				m_vertices = value != null ? (Vector3[])value.Clone() : new Vector3[0];
				RecalculateBounds();
			}
		}

		public int vertexCount { get { return m_vertices.Length; } }

		public Vector3[] normals {
			get { return (Vector3[])m_normals.Clone(); }
			set { m_normals = value != null ? (Vector3[])value.Clone() : new Vector3[0]; }
		}

		public Vector2[] uv {
			get { return (Vector2[])m_uv.Clone(); }
			set { m_uv = value != null ? (Vector2[])value.Clone() : new Vector2[0]; }
		}

		// Unity 4 names the second uv set both uv1 and uv2.
		public Vector2[] uv1 {
			get { return uv2; }
			set { uv2 = value; }
		}

		public Vector2[] uv2 {
			get { return (Vector2[])m_uv2.Clone(); }
			set { m_uv2 = value != null ? (Vector2[])value.Clone() : new Vector2[0]; }
		}

		// All sub-meshes' triangles; setting them makes a single sub-mesh.
		public int[] triangles {
			get {
				List<int> all = new List<int>();
				foreach (int[] s in m_subMeshes) all.AddRange(s);
				return all.ToArray();
			}
			set {
				// Indices are stored without checking them against the vertex count, unlike Unity,
				// which logs an error and rejects triangles that reference vertices out of range.
				m_subMeshes = new List<int[]> { value != null ? (int[])value.Clone() : new int[0] };
			}
		}

		public int subMeshCount {
			get { return m_subMeshes.Count; }
			set {
				while (m_subMeshes.Count < value) m_subMeshes.Add(new int[0]);
				if (value >= 0 && m_subMeshes.Count > value) m_subMeshes.RemoveRange(value, m_subMeshes.Count - value);
			}
		}

		public void SetTriangles(int[] triangles, int submesh) {
			if (submesh < 0 || submesh >= m_subMeshes.Count) {
				Debug.LogError("Failed setting triangles. Submesh index is out of bounds.");
				return;
			}
			m_subMeshes[submesh] = triangles != null ? (int[])triangles.Clone() : new int[0];
		}

		public Bounds bounds {
			get { return m_bounds; }
			set { m_bounds = value; }
		}

		public void RecalculateBounds() {
			if (m_vertices.Length == 0) {
				m_bounds = new Bounds(Vector3.zero, Vector3.zero);
				return;
			}
			Vector3 min = m_vertices[0], max = m_vertices[0];
			foreach (Vector3 v in m_vertices) {
				min = Vector3.Min(min, v);
				max = Vector3.Max(max, v);
			}
			Bounds b = new Bounds();
			b.SetMinMax(min, max);
			m_bounds = b;
		}

		// Each vertex gets the normalised sum of the normals of the triangles around it.
		public void RecalculateNormals() {
			Vector3[] n = new Vector3[m_vertices.Length];
			foreach (int[] tris in m_subMeshes) {
				for (int i = 0; i + 2 < tris.Length; i += 3) {
					int a = tris[i], b = tris[i + 1], c = tris[i + 2];
					if (a >= n.Length || b >= n.Length || c >= n.Length) continue;
					Vector3 f = Vector3.Cross(m_vertices[b] - m_vertices[a], m_vertices[c] - m_vertices[a]);
					n[a] += f;
					n[b] += f;
					n[c] += f;
				}
			}
			for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
			m_normals = n;
		}

		/// <summary>
		/// This stub does nothing here, whereas Unity's Optimize reorders the mesh's triangles and
		/// vertices for the GPU.
		/// </summary>
		public void Optimize() {
		}

		public void Clear() {
			m_vertices = new Vector3[0];
			m_normals = new Vector3[0];
			m_uv = new Vector2[0];
			m_uv2 = new Vector2[0];
			m_subMeshes = new List<int[]> { new int[0] };
			m_bounds = new Bounds(Vector3.zero, Vector3.zero);
		}

		// Joins the meshes, each placed by its matrix, into one sub-mesh.
		public void CombineMeshes(CombineInstance[] combine) {
			List<Vector3> verts = new List<Vector3>();
			List<Vector3> norms = new List<Vector3>();
			List<Vector2> uvs = new List<Vector2>();
			List<Vector2> uvs2 = new List<Vector2>();
			List<int> tris = new List<int>();
			foreach (CombineInstance ci in combine) {
				Mesh m = ci.mesh;
				if (m == null) continue;
				int offset = verts.Count;
				Matrix4x4 mat = ci.transform;
				foreach (Vector3 v in m.m_vertices) verts.Add(mat.MultiplyPoint(v));
				for (int i = 0; i < m.m_vertices.Length; i++) {
					norms.Add(i < m.m_normals.Length ? mat.MultiplyVector(m.m_normals[i]).normalized : Vector3.zero);
					uvs.Add(i < m.m_uv.Length ? m.m_uv[i] : Vector2.zero);
					uvs2.Add(i < m.m_uv2.Length ? m.m_uv2[i] : Vector2.zero);
				}
				// Each source always gives sub-mesh 0 in this stub, unlike Unity, which takes the
				// sub-mesh named by each CombineInstance's subMeshIndex.
				foreach (int t in m.m_subMeshes[0]) tris.Add(t + offset);
			}
			m_vertices = verts.ToArray();
			m_normals = norms.ToArray();
			m_uv = uvs.ToArray();
			m_uv2 = uvs2.ToArray();
			m_subMeshes = new List<int[]> { tris.ToArray() };
			RecalculateBounds();
		}
	}
}
