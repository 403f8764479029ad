// Part of the stand-in for the Unity engine (UnityEngine.Behaviour): a component that can be enabled.
namespace UnityEngine {
	public class Behaviour : Component {
		internal bool m_enabled = true;
		/// <summary>Turning a MonoBehaviour on or off on a live object calls its OnEnable/OnDisable.</summary>
		public bool enabled {
			get { return m_enabled; }
			set {
				if (m_enabled == value) return;
				m_enabled = value;
				Lifecycle.EnabledChanged(this);
			}
		}
	}
}
