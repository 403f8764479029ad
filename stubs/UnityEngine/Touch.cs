// Part of the stand-in for the Unity engine: one finger on the screen, as Input.GetTouch returns it.
namespace UnityEngine {
	public struct Touch {
		internal int m_fingerId;
		internal Vector2 m_position;
		internal Vector2 m_deltaPosition;
		internal float m_deltaTime;
		internal int m_tapCount;
		internal TouchPhase m_phase;

		public Vector2 position { get { return m_position; } }
		public Vector2 deltaPosition { get { return m_deltaPosition; } }
		public float deltaTime { get { return m_deltaTime; } }
		public TouchPhase phase { get { return m_phase; } }
	}
}
