// Part of the stand-in for the Unity engine: a box collider (center and size in local space).
namespace UnityEngine {
	public class BoxCollider : Collider {
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;

		internal override bool LocalBox(out Vector3 center, out Vector3 size) {
			center = this.center;
			size = this.size;
			return true;
		}
	}
}
