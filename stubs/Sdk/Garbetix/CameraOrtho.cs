// Stand-in for the garbetix framework's camera helper (garbetixframework.CameraOrtho): sets the vertical size
// (in world units, the full height of the view) of a named orthographic camera.
using UnityEngine;

namespace garbetixframework {
	public class CameraOrtho {
		/// <summary>Finds the camera by GameObject name (or else by tag) and shows vSize units from top to bottom.</summary>
		public static void SetVSize(string cameraName, float vSize) {
			GameObject go = GameObject.Find(cameraName);
			if (go == null) {
				go = GameObject.FindWithTag(cameraName);
			}
			Camera cam = (go != null) ? go.GetComponent<Camera>() : null;
			if (cam == null) {
				Debug.LogWarning("CameraOrtho.SetVSize: no camera named " + cameraName);
				return;
			}
			cam.orthographicSize = vSize / 2f;
		}
	}
}
