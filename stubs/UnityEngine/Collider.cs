// Part of the stand-in for the Unity engine: a collider. Every kind is hit as a box in its object's
// local space (its own box, or the bounds of its sphere, capsule or mesh), turned with the transform.
namespace UnityEngine {
	public class Collider : Component {
		public bool enabled { get; set; } = true;

		// The box in local space; false when there is none (a mesh collider without a mesh).
		internal virtual bool LocalBox(out Vector3 center, out Vector3 size) {
			center = Vector3.zero;
			size = Vector3.zero;
			return false;
		}

		// The axis-aligned world box around the collider.
		public Bounds bounds {
			get {
				Vector3 c, s;
				if (!LocalBox(out c, out s) || transform == null) return new Bounds(transform != null ? transform.position : Vector3.zero, Vector3.zero);
				Vector3 min = Vector3.zero, max = Vector3.zero;
				for (int i = 0; i < 8; i++) {
					Vector3 corner = new Vector3(c.x + ((i & 1) != 0 ? s.x : -s.x) * 0.5f, c.y + ((i & 2) != 0 ? s.y : -s.y) * 0.5f, c.z + ((i & 4) != 0 ? s.z : -s.z) * 0.5f);
					Vector3 w = transform.TransformPoint(corner);
					min = i == 0 ? w : Vector3.Min(min, w);
					max = i == 0 ? w : Vector3.Max(max, w);
				}
				return new Bounds((min + max) * 0.5f, max - min);
			}
		}

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float distance) {
			return Physics.RaycastCollider(this, ray, out hitInfo, distance);
		}
	}
}
