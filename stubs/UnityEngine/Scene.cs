// Part of the stand-in for the Unity engine: the loaded scene, i.e. every GameObject that is not a prefab.
using System.Collections.Generic;

namespace UnityEngine {
	internal static class Scene {
		static readonly List<GameObject> s_objects = new List<GameObject>();
		static bool s_dirty;

		/// <summary>The list itself (creation order), for lookups that change nothing while they run.</summary>
		public static List<GameObject> Live { get { Compact(); return s_objects; } }
		/// <summary>A snapshot of the scene's GameObjects.</summary>
		public static GameObject[] Objects { get { Compact(); return s_objects.ToArray(); } }

		public static void Add(GameObject go) {
			go.m_inScene = true;
			if (!go.m_sceneListed) { go.m_sceneListed = true; s_objects.Add(go); }
		}
		/// <summary>Takes the object out (dropped from the list at the next lookup).</summary>
		public static void Remove(GameObject go) {
			if (go.m_inScene) { go.m_inScene = false; s_dirty = true; }
		}
		static void Compact() {
			if (!s_dirty) return;
			s_dirty = false;
			s_objects.RemoveAll(g => { if (g.m_inScene) return false; g.m_sceneListed = false; return true; });
		}

		public static List<GameObject> Roots() {
			List<GameObject> roots = new List<GameObject>();
			foreach (GameObject go in Live) if (go.m_transform.m_parent == null) roots.Add(go);
			return roots;
		}
	}
}
