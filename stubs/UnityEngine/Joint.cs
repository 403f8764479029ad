// Part of the stand-in for the Unity engine: a joint to another rigid body (kept, not simulated).
namespace UnityEngine {
	public class Joint : Component {
		public Rigidbody connectedBody { get; set; }
		public Vector3 axis { get; set; } = Vector3.right;
	}
}
