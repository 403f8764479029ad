// Part of the stand-in for the Unity engine: a rigid body. No physics runs: settings are kept and the
// forces applied are not simulated.
namespace UnityEngine {
	public class Rigidbody : Component {
		public float mass { get; set; } = 1f;
		public float drag { get; set; }
		public float angularDrag { get; set; } = 0.05f;
		public bool useGravity { get; set; } = true;

		public Quaternion rotation {
			get { return transform != null ? transform.rotation : Quaternion.identity; }
			set { if (transform != null) transform.rotation = value; }
		}

		public void AddTorque(Vector3 torque) {
		}

		public void AddForceAtPosition(Vector3 force, Vector3 position) {
		}
	}
}
