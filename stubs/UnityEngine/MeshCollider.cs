// Part of the stand-in for the Unity engine: a mesh collider, hit as the bounds of its mesh (or, when
// it has none, of the mesh of the object's MeshFilter, as Unity gives a new mesh collider).
namespace UnityEngine {
	public class MeshCollider : Collider {
		public Mesh sharedMesh { get; set; }

		internal override bool LocalBox(out Vector3 center, out Vector3 size) {
			Mesh mesh = sharedMesh;
			if (mesh == null) {
				MeshFilter filter = gameObject != null ? gameObject.GetComponent<MeshFilter>() : null;
				if (filter != null) mesh = filter.sharedMesh;
			}
			if (mesh == null) {
				center = Vector3.zero;
				size = Vector3.zero;
				return false;
			}
			Bounds b = mesh.bounds;
			center = b.center;
			size = b.size;
			return true;
		}
	}
}
