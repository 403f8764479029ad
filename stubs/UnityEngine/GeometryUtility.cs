// Part of the stand-in for the Unity engine: frustum planes of a camera and the box-in-frustum test.
using System;

namespace UnityEngine {
	public sealed class GeometryUtility {
		// Left, right, bottom, top, near, far; normals point into the frustum.
		public static Plane[] CalculateFrustumPlanes(Camera camera) {
			double[,] m = camera.WorldToClip();
			Plane[] planes = new Plane[6];
			for (int i = 0; i < 6; i++) {
				int row = i / 2;
				double sign = i % 2 == 0 ? 1.0 : -1.0;
				double a = m[3, 0] + sign * m[row, 0];
				double b = m[3, 1] + sign * m[row, 1];
				double c = m[3, 2] + sign * m[row, 2];
				double d = m[3, 3] + sign * m[row, 3];
				double len = Math.Sqrt(a * a + b * b + c * c);
				if (len == 0.0) len = 1.0;
				planes[i] = new Plane(new Vector3((float)(a / len), (float)(b / len), (float)(c / len)), (float)(d / len));
			}
			return planes;
		}

		// False when the box lies wholly behind one of the planes.
		public static bool TestPlanesAABB(Plane[] planes, Bounds bounds) {
			Vector3 c = bounds.center, e = bounds.extents;
			foreach (Plane p in planes) {
				Vector3 n = p.normal;
				float r = e.x * Mathf.Abs(n.x) + e.y * Mathf.Abs(n.y) + e.z * Mathf.Abs(n.z);
				float s = n.x * c.x + n.y * c.y + n.z * c.z + p.distance;
				if (s + r < 0f) return false;
			}
			return true;
		}
	}
}
