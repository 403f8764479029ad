// Part of the stand-in for the Unity engine: what a raycast hit.
namespace UnityEngine {
	public struct RaycastHit {
		internal Vector3 m_point;
		internal Vector3 m_normal;
		internal float m_distance;
		internal Vector2 m_textureCoord;
		internal Collider m_collider;

		public Vector3 point { get { return m_point; } set { m_point = value; } }
		public Vector3 normal { get { return m_normal; } set { m_normal = value; } }
		public float distance { get { return m_distance; } set { m_distance = value; } }
		// For a box the position on the face that was hit, each axis 0..1 (a quad's UV).
		public Vector2 textureCoord { get { return m_textureCoord; } }
		public Collider collider { get { return m_collider; } }
		public Transform transform { get { return m_collider != null ? m_collider.transform : null; } }
		public Rigidbody rigidbody { get { return m_collider != null ? m_collider.GetComponent<Rigidbody>() : null; } }
	}
}
