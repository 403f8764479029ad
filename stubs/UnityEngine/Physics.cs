// Part of the stand-in for the Unity engine: raycasts against the colliders of the active scene objects
// (each a box in its object's local space, see Collider), filtered by layer.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public class Physics {
		// every layer but "Ignore Raycast" (2)
		private const int DefaultRaycastLayers = ~(1 << 2);

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) {
			return Raycast(new Ray(origin, direction), out hitInfo, distance, layerMask);
		}

		// The nearest hit.
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) {
			hitInfo = new RaycastHit();
			bool found = false;
			foreach (RaycastHit h in Hits(ray, distance, layerMask)) {
				if (!found || h.m_distance < hitInfo.m_distance) {
					hitInfo = h;
					found = true;
				}
			}
			return found;
		}

		// Every hit, in no particular order (as Unity).
		public static RaycastHit[] RaycastAll(Ray ray, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) {
			return Hits(ray, distance, layerMask).ToArray();
		}

		private static List<RaycastHit> Hits(Ray ray, float distance, int layerMask) {
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (Object o in Object.FindObjectsOfType(typeof(Collider))) {
				Collider c = o as Collider;
				if (c == null || !c.enabled || c.gameObject == null || !c.gameObject.activeInHierarchy) continue;
				if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
				RaycastHit h;
				if (RaycastCollider(c, ray, out h, distance)) hits.Add(h);
			}
			return hits;
		}

		// The ray against one collider's box: it enters through a face at most distance away (a ray that
		// starts inside the box does not hit it).
		internal static bool RaycastCollider(Collider collider, Ray ray, out RaycastHit hitInfo, float distance) {
			hitInfo = new RaycastHit();
			Vector3 center, size;
			Transform t = collider.transform;
			if (t == null || !collider.LocalBox(out center, out size)) return false;
			Vector3 dir = ray.direction.normalized;
			Vector3 o = t.InverseTransformPoint(ray.origin);
			Vector3 d = t.InverseTransformPoint(ray.origin + dir) - o;
			float[] oa = { o.x, o.y, o.z }, da = { d.x, d.y, d.z };
			float[] min = { center.x - Mathf.Abs(size.x) * 0.5f, center.y - Mathf.Abs(size.y) * 0.5f, center.z - Mathf.Abs(size.z) * 0.5f };
			float[] max = { center.x + Mathf.Abs(size.x) * 0.5f, center.y + Mathf.Abs(size.y) * 0.5f, center.z + Mathf.Abs(size.z) * 0.5f };
			float tEnter = float.NegativeInfinity, tExit = float.PositiveInfinity;
			int axis = -1;
			bool fromMin = true;
			for (int i = 0; i < 3; i++) {
				if (Math.Abs(da[i]) < 1e-12f) {
					if (oa[i] < min[i] || oa[i] > max[i]) return false;
					continue;
				}
				float t1 = (min[i] - oa[i]) / da[i];
				float t2 = (max[i] - oa[i]) / da[i];
				bool minFirst = t1 <= t2;
				if (!minFirst) { float tmp = t1; t1 = t2; t2 = tmp; }
				if (t1 > tEnter) { tEnter = t1; axis = i; fromMin = minFirst; }
				if (t2 < tExit) tExit = t2;
				if (tEnter > tExit) return false;
			}
			if (axis < 0 || tEnter < 0f || tEnter > distance) return false;
			Vector3 local = o + d * tEnter;
			float[] la = { local.x, local.y, local.z };
			// the face's two other axes give the coordinate on it (x,y on a z face; x,z on a y face; z,y on an x face)
			int u = axis == 0 ? 2 : 0, v = axis == 1 ? 2 : 1;
			float su = max[u] - min[u], sv = max[v] - min[v];
			hitInfo.m_textureCoord = new Vector2(su > 0f ? (la[u] - min[u]) / su : 0.5f, sv > 0f ? (la[v] - min[v]) / sv : 0.5f);
			Vector3 normalLocal = new Vector3(axis == 0 ? (fromMin ? -1f : 1f) : 0f, axis == 1 ? (fromMin ? -1f : 1f) : 0f, axis == 2 ? (fromMin ? -1f : 1f) : 0f);
			hitInfo.m_point = ray.origin + dir * tEnter;
			hitInfo.m_normal = (t.TransformPoint(local + normalLocal) - t.TransformPoint(local)).normalized;
			hitInfo.m_distance = tEnter;
			hitInfo.m_collider = collider;
			return true;
		}
	}
}
