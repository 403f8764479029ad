// Stand-in for the garbetix framework's intro effect (garbetixframework.FocusTunnel): a camera component that
// masks the view outside a round "keyhole" centred on an object. Nothing is drawn: the keyhole is kept as its
// outline (keyHole, precision points from startingAngle, radius focusSize around focusObject + offset) and
// follows the object every frame. Sizes are in world units; a percentage is of the size that uncovers the
// whole view (the half diagonal of the camera's view, at the screen's aspect).
using UnityEngine;

namespace garbetixframework {
	public class FocusTunnel : MonoBehaviour {
		public GameObject focusObject;
		public float focusSize;
		public Vector3 offset;
		public int precision;
		public float startingAngle;
		/// <summary>The keyhole outline in world space (empty until CreateKeyHole).</summary>
		public Vector3[] keyHole = new Vector3[0];

		private Camera m_camera;

		public float focusSizeByPercent {
			get { return GetPercentageFromSize(focusSize); }
			set { focusSize = value * FullViewSize() / 100f; }
		}

		public void InitTunnel() {
			m_camera = GetComponent<Camera>();
			focusObject = null;
			focusSize = FullViewSize();
			offset = Vector3.zero;
			precision = 32;
			startingAngle = 0f;
			keyHole = new Vector3[0];
		}

		public void CreateKeyHole() {
			keyHole = new Vector3[Mathf.Max(3, precision)];
			UpdateKeyHole();
		}

		public float GetPercentageFromSize(float size) {
			float full = FullViewSize();
			return (full > 0f) ? size * 100f / full : 100f;
		}

		void LateUpdate() {
			UpdateKeyHole();
		}

		private void UpdateKeyHole() {
			Vector3 centre = ((focusObject != null) ? focusObject.transform.position : transform.position) + offset;
			for (int i = 0; i < keyHole.Length; i++) {
				float angle = startingAngle + i * 2f * Mathf.PI / keyHole.Length;
				keyHole[i] = centre + new Vector3(Mathf.Cos(angle), Mathf.Sin(angle), 0f) * focusSize;
			}
		}

		private float FullViewSize() {
			if (m_camera == null) {
				m_camera = GetComponent<Camera>();
			}
			float halfHeight = (m_camera != null) ? m_camera.orthographicSize : Screen.height / 2f;
			float aspect = (Screen.height > 0) ? (float)Screen.width / Screen.height : 1f;
			return halfHeight * Mathf.Sqrt(1f + aspect * aspect);
		}
	}
}
