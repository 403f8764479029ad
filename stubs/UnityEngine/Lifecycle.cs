// Part of the stand-in for the Unity engine: the script lifecycle (Awake, OnEnable, Start, OnDisable, OnDestroy),
// the per-frame calls and the destruction queue.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	internal static class Lifecycle {
		/// <summary>Awoken scripts of the scene (destroyed ones are dropped lazily).</summary>
		static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		static readonly List<MonoBehaviour> s_pendingStart = new List<MonoBehaviour>();
		static readonly List<Object> s_pendingDestroy = new List<Object>();
		static readonly List<KeyValuePair<float, Object>> s_timedDestroy = new List<KeyValuePair<float, Object>>();

		/// <summary>Calls a message method; an exception is logged and the frame goes on, as in Unity.</summary>
		public static object Call(MonoBehaviour mb, MethodInfo m, object[] args) {
			if (m == null) return null;
			try { return m.Invoke(mb, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e, mb); }
			catch (Exception e) { Debug.LogException(e, mb); }
			return null;
		}

		public static MonoBehaviour[] Behaviours() {
			s_behaviours.RemoveAll(b => b.m_destroyed);
			return s_behaviours.ToArray();
		}

		// ---- activation ----

		public static void ComponentAdded(Component c) {
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && c.m_gameObject.m_live) Activate(mb);
		}

		/// <summary>Brings the scripts of the object and its children in line with whether each object is live now
		/// (in the scene and active in hierarchy): Awake and OnEnable when it becomes live, OnDisable when it stops.</summary>
		public static void RefreshLive(GameObject root) {
			foreach (Transform t in root.m_transform.Subtree()) {
				GameObject go = t.m_gameObject;
				if (go.m_destroyed) continue;
				bool live = go.m_inScene && go.activeInHierarchy;
				if (live == go.m_live) continue;
				go.m_live = live;
				foreach (Component c in go.m_components.ToArray()) {
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb == null || mb.m_destroyed) continue;
					if (!go.m_live) { Deactivate(mb); Coroutines.StopAll(mb); }
					else if (go.m_live) Activate(mb);
				}
			}
		}

		static void Activate(MonoBehaviour mb) {
			if (!mb.m_awoken) {
				mb.m_awoken = true;
				s_behaviours.Add(mb);
				Call(mb, mb.Table.Awake, null);
				if (mb.m_destroyed || !mb.m_gameObject.m_live) return;
			}
			if (mb.m_enabled && !mb.m_live) {
				mb.m_live = true;
				Call(mb, mb.Table.OnEnable, null);
				if (!mb.m_started) s_pendingStart.Add(mb);
			}
		}

		static void Deactivate(MonoBehaviour mb) {
			if (!mb.m_live) return;
			mb.m_live = false;
			Call(mb, mb.Table.OnDisable, null);
		}

		public static void EnabledChanged(Behaviour b) {
			MonoBehaviour mb = b as MonoBehaviour;
			if (mb == null || !mb.m_awoken || mb.m_destroyed || !mb.m_gameObject.m_live) return;
			if (mb.m_enabled) Activate(mb); else Deactivate(mb);
		}

		/// <summary>Moves a tree into the scene or out of it (a prefab parented under a scene object or back).</summary>
		public static void SetInScene(GameObject root, bool inScene) {
			foreach (Transform t in root.m_transform.Subtree()) {
				if (inScene) Scene.Add(t.m_gameObject); else Scene.Remove(t.m_gameObject);
			}
		}

		// ---- per-frame calls ----

		/// <summary>Start for every live script that has not started yet (also for those created by a Start).</summary>
		public static void RunStarts() {
			for (int pass = 0; pass < 100 && s_pendingStart.Count > 0; pass++) {
				MonoBehaviour[] batch = s_pendingStart.ToArray();
				s_pendingStart.Clear();
				foreach (MonoBehaviour mb in batch) {
					if (mb.m_destroyed || mb.m_started || !mb.m_live) continue;
					mb.m_started = true;
					MethodInfo start = mb.Table.Start;
					object result = Call(mb, start, null);
					IEnumerator routine = result as IEnumerator;
					if (routine != null && !mb.m_destroyed) Coroutines.Start(mb, routine, null);
				}
			}
		}

		/// <summary>Calls the message (Update, LateUpdate, FixedUpdate, OnGUI) on every started, enabled script of an active object.</summary>
		public static void RunPhase(Func<MessageTable, MethodInfo> pick) {
			foreach (MonoBehaviour mb in Behaviours()) {
				if (!mb.m_started || !mb.m_live || mb.m_destroyed) continue;
				MethodInfo m = pick(mb.Table);
				if (m != null) Call(mb, m, null);
			}
		}

		/// <summary>Sends an application or level message (OnApplicationQuit, OnLevelWasLoaded...) to every enabled script of an active object.</summary>
		public static void Broadcast(Func<MessageTable, MethodInfo> pick, object[] args) {
			foreach (MonoBehaviour mb in Behaviours()) {
				if (!mb.m_live || mb.m_destroyed) continue;
				MethodInfo m = pick(mb.Table);
				if (m != null) Call(mb, m, args);
			}
		}

		// ---- destruction ----

		public static void ScheduleDestroy(Object obj, float delay) {
			if (delay > 0f) { s_timedDestroy.Add(new KeyValuePair<float, Object>(Time.time + delay, obj)); return; }
			if (!s_pendingDestroy.Contains(obj)) s_pendingDestroy.Add(obj);
		}

		/// <summary>Destroys what was asked (and what has come due), including what OnDestroy asks in turn.</summary>
		public static void ProcessDestroys() {
			for (int i = s_timedDestroy.Count - 1; i >= 0; i--) {
				if (s_timedDestroy[i].Key <= Time.time) { ScheduleDestroy(s_timedDestroy[i].Value, 0f); s_timedDestroy.RemoveAt(i); }
			}
			for (int pass = 0; pass < 100 && s_pendingDestroy.Count > 0; pass++) {
				Object[] batch = s_pendingDestroy.ToArray();
				s_pendingDestroy.Clear();
				foreach (Object o in batch) DestroyNow(o);
			}
		}

		public static void DestroyNow(Object obj) {
			if ((object)obj == null || obj.m_destroyed) return;
			GameObject go = obj as GameObject;
			if ((object)go != null) { DestroyGameObject(go); return; }
			Component c = obj as Component;
			if ((object)c != null) {
				if (c is Transform) { Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead."); return; }
				DestroyComponent(c);
				return;
			}
			obj.m_destroyed = true;
		}

		static void DestroyGameObject(GameObject go) {
			if (go.m_destroying) return;
			List<Transform> tree = go.m_transform.Subtree();
			foreach (Transform t in tree) t.m_gameObject.m_destroying = true;
			foreach (Transform t in tree) {
				foreach (Component c in t.m_gameObject.m_components.ToArray()) {
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null && !mb.m_destroyed) Deactivate(mb);
				}
			}
			foreach (Transform t in tree) {
				foreach (Component c in t.m_gameObject.m_components.ToArray()) {
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null && mb.m_awoken && !mb.m_destroyed) Call(mb, mb.Table.OnDestroy, null);
				}
			}
			Transform parent = go.m_transform.m_parent;
			if (parent != null) parent.m_children.Remove(go.m_transform);
			foreach (Transform t in tree) {
				GameObject g = t.m_gameObject;
				foreach (Component c in g.m_components) ForgetComponent(c);
				g.m_live = false;
				g.m_destroyed = true;
				Scene.Remove(g);
			}
		}

		static void DestroyComponent(Component c) {
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null) {
				Deactivate(mb);
				if (mb.m_awoken) Call(mb, mb.Table.OnDestroy, null);
			}
			if (c.m_destroyed) return;
			c.m_gameObject.m_components.Remove(c);
			ForgetComponent(c);
		}

		static void ForgetComponent(Component c) {
			c.m_destroyed = true;
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null) return;
			mb.m_live = false;
			Coroutines.StopAll(mb);
			Invokes.Cancel(mb, null);
		}

		/// <summary>Destroys every root of the scene, except those kept by DontDestroyOnLoad unless all is set.</summary>
		public static void DestroyScene(bool all) {
			foreach (GameObject root in Scene.Roots()) {
				if (all || !root.m_dontDestroyOnLoad) DestroyNow(root);
			}
			if (all) { s_pendingDestroy.Clear(); s_timedDestroy.Clear(); s_pendingStart.Clear(); }
		}
	}
}
