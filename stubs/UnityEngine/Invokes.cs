// Part of the stand-in for the Unity engine: MonoBehaviour.Invoke/InvokeRepeating, run after Update when due
// (scaled time), also on disabled scripts, until cancelled or the script is destroyed.
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	internal static class Invokes {
		sealed class Entry {
			public MonoBehaviour owner;
			public string name;
			public float at;
			public float repeat;
			public bool cancelled;
		}
		static readonly List<Entry> s_entries = new List<Entry>();

		public static void Add(MonoBehaviour owner, string name, float time, float repeatRate) {
			s_entries.Add(new Entry { owner = owner, name = name, at = Time.time + time, repeat = repeatRate });
		}
		public static void Cancel(MonoBehaviour owner, string name) {
			foreach (Entry e in s_entries) if (e.owner == (object)owner && (name == null || e.name == name)) e.cancelled = true;
		}
		public static bool IsInvoking(MonoBehaviour owner, string name) {
			foreach (Entry e in s_entries) if (!e.cancelled && e.owner == (object)owner && (name == null || e.name == name)) return true;
			return false;
		}
		public static void Clear() { s_entries.Clear(); }

		public static void Run() {
			s_entries.RemoveAll(e => e.cancelled || e.owner.m_destroyed);
			foreach (Entry e in s_entries.ToArray()) {
				if (e.cancelled || e.owner.m_destroyed || Time.time < e.at) continue;
				if (e.repeat >= 0f) e.at += e.repeat > 0f ? e.repeat : Time.deltaTime;
				else e.cancelled = true;
				MethodInfo m = MessageTable.FindMethod(e.owner.GetType(), e.name, mi => mi.GetParameters().Length == 0);
				if (m == null) { Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.name + " couldn't be called."); e.cancelled = true; continue; }
				Lifecycle.Call(e.owner, m, null);
			}
		}
	}
}
