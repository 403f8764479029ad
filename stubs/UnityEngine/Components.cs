// Part of the stand-in for the Unity engine: component lookups shared by GameObject and Component.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	internal static class Components {
		/// <summary>Components of the type on the object (and its children when recurse, depth first), skipping
		/// objects not active in hierarchy unless includeInactive.</summary>
		public static Component[] Collect(GameObject go, Type type, bool recurse, bool includeInactive, bool firstOnly) {
			List<Component> result = new List<Component>();
			Walk(go, type, recurse, includeInactive, firstOnly, result);
			return result.ToArray();
		}
		public static T[] Collect<T>(GameObject go, bool recurse, bool includeInactive, bool firstOnly) where T : Component {
			List<Component> found = new List<Component>();
			Walk(go, typeof(T), recurse, includeInactive, firstOnly, found);
			T[] result = new T[found.Count];
			for (int i = 0; i < result.Length; i++) result[i] = (T)found[i];
			return result;
		}
		static bool Walk(GameObject go, Type type, bool recurse, bool includeInactive, bool firstOnly, List<Component> result) {
			if (includeInactive || go.activeInHierarchy) {
				foreach (Component c in go.m_components) {
					if (!type.IsInstanceOfType(c)) continue;
					result.Add(c);
					if (firstOnly) return true;
				}
			}
			if (recurse) {
				List<Transform> children = go.m_transform.m_children;
				for (int i = 0; i < children.Count; i++) {
					if (Walk(children[i].m_gameObject, type, true, includeInactive, firstOnly, result)) return true;
				}
			}
			return false;
		}
	}
}
