// Part of the stand-in for the Unity engine (UnityEngine.Object): identity, names, Instantiate/Destroy,
// and the "destroyed object equals null" comparison of Unity.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public class Object {
		static int s_nextId;
		string m_name = "";
		int m_instanceId = ++s_nextId;
		public HideFlags hideFlags;
		/// <summary>Set once the object is really destroyed (not when Destroy is only asked).</summary>
		internal bool m_destroyed;

		public virtual string name { get { return m_name; } set { m_name = value ?? ""; } }
		public int GetInstanceID() { return m_instanceId; }

		public static bool operator ==(Object x, Object y) {
			bool xn = (object)x == null || x.m_destroyed;
			bool yn = (object)y == null || y.m_destroyed;
			if (xn || yn) return xn && yn;
			return ReferenceEquals(x, y);
		}
		public static bool operator !=(Object x, Object y) { return !(x == y); }
		public static implicit operator bool(Object o) { return (object)o != null && !o.m_destroyed; }
		public override bool Equals(object o) {
			if (o == null) return m_destroyed;
			Object other = o as Object;
			return (object)other != null && this == other;
		}
		public override int GetHashCode() { return m_instanceId; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		/// <summary>A copy of the object. A GameObject (or a component of one) is cloned with its whole tree into the scene.</summary>
		public static Object Instantiate(Object original) {
			CheckOriginal(original);
			return ObjectCloner.Clone(original, null, null);
		}
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			CheckOriginal(original);
			return ObjectCloner.Clone(original, position, rotation);
		}
		static void CheckOriginal(Object original) {
			if (original == null) throw new ArgumentException("The thing you want to instantiate is null.");
		}
		/// <summary>Hook for engine types whose clone needs more than the field copy (runs before Awake).</summary>
		internal virtual void AfterClone(Object original, Func<Object, Object> remap) { }
		internal Object CloneShallow() { Object o = (Object)MemberwiseClone(); o.m_destroyed = false; o.m_instanceId = ++s_nextId; return o; }

		/// <summary>Destroys the object at the end of the current frame's phase (a GameObject with its children and components).</summary>
		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void DestroyObject(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t) {
			if (obj == null) return;
			Lifecycle.ScheduleDestroy(obj, t);
		}
		public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) {
			if (obj == null) return;
			Lifecycle.DestroyNow(obj);
		}
		/// <summary>The object's root GameObject survives scene reloads (EngineHost.ResetScene and level loads).</summary>
		public static void DontDestroyOnLoad(Object target) {
			GameObject go = target as GameObject;
			if ((object)go == null && target is Component) go = ((Component)target).gameObject;
			if (go == null) return;
			go.transform.root.gameObject.m_dontDestroyOnLoad = true;
		}

		/// <summary>The first active loaded object of the type (scene components and GameObjects).</summary>
		public static Object FindObjectOfType(Type type) {
			Object[] all = FindObjectsOfType(type);
			return all.Length > 0 ? all[0] : null;
		}
		public static Object[] FindObjectsOfType(Type type) {
			List<Object> result = new List<Object>();
			foreach (GameObject go in Scene.Objects) {
				if (go.m_destroyed || !go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) { result.Add(go); continue; }
				foreach (Component c in go.m_components) {
					if (type.IsInstanceOfType(c)) result.Add(c);
				}
			}
			return result.ToArray();
		}
	}
}
