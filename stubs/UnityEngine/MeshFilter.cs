// Part of the stand-in for the Unity engine: holds the mesh of an object. As in Unity, mesh makes the
// filter's own copy of the shared mesh on first use (a new empty mesh when there is none).
namespace UnityEngine {
	public class MeshFilter : Component {
		public Mesh sharedMesh { get; set; }

		public Mesh mesh {
			get {
				Mesh m = sharedMesh;
				if (m == null) {
					m = new Mesh();
					m.m_instanceOwner = this;
					sharedMesh = m;
				} else if (m.m_instanceOwner != this) {
					m = (Mesh)Object.Instantiate(m);
					m.name = sharedMesh.name + " Instance";
					m.m_instanceOwner = this;
					sharedMesh = m;
				}
				return m;
			}
			set {
				sharedMesh = value;
			}
		}
	}
}
