// Part of the stand-in for the Unity engine: SendMessage, SendMessageUpwards and BroadcastMessage. Every script of
// an active object with a method of that name (any visibility; no parameter, or one that takes the value) is called.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	internal static class Messages {
		static readonly Dictionary<string, MethodInfo[]> s_methods = new Dictionary<string, MethodInfo[]>();

		public static void Send(GameObject go, string name, object value, bool hasValue, SendMessageOptions options) {
			bool received = SendTo(go, name, value, hasValue);
			if (!received && options == SendMessageOptions.RequireReceiver) NoReceiver(name, go);
		}
		public static void Upwards(GameObject go, string name, object value, bool hasValue, SendMessageOptions options) {
			bool received = false;
			for (Transform t = go.m_transform; t != null; t = t.m_parent) received |= SendTo(t.m_gameObject, name, value, hasValue);
			if (!received && options == SendMessageOptions.RequireReceiver) NoReceiver(name, go);
		}
		public static void Broadcast(GameObject go, string name, object value, bool hasValue, SendMessageOptions options) {
			bool received = false;
			foreach (Transform t in go.m_transform.Subtree()) received |= SendTo(t.m_gameObject, name, value, hasValue);
			if (!received && options == SendMessageOptions.RequireReceiver) NoReceiver(name, go);
		}
		static void NoReceiver(string name, GameObject go) { Debug.LogError("SendMessage " + name + " has no receiver! (" + go.name + ")"); }

		static bool SendTo(GameObject go, string name, object value, bool hasValue) {
			if (go.m_destroyed || !go.activeInHierarchy) return false;
			bool received = false;
			foreach (Component c in go.m_components.ToArray()) {
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.m_destroyed) continue;
				MethodInfo m = Pick(mb.GetType(), name, value, hasValue);
				if (m == null) continue;
				received = true;
				Lifecycle.Call(mb, m, m.GetParameters().Length == 1 ? new object[] { value } : null);
			}
			return received;
		}

		static MethodInfo Pick(Type type, string name, object value, bool hasValue) {
			MethodInfo[] candidates;
			string key = type.AssemblyQualifiedName + ":" + name;
			lock (s_methods) {
				if (!s_methods.TryGetValue(key, out candidates)) {
					MethodInfo none = MessageTable.FindMethod(type, name, mi => mi.GetParameters().Length == 0);
					MethodInfo one = MessageTable.FindMethod(type, name, mi => mi.GetParameters().Length == 1);
					candidates = new[] { none, one };
					s_methods[key] = candidates;
				}
			}
			MethodInfo noArg = candidates[0], oneArg = candidates[1];
			if (oneArg != null) {
				Type p = oneArg.GetParameters()[0].ParameterType;
				bool fits = value == null ? (!p.IsValueType || Nullable.GetUnderlyingType(p) != null) : p.IsInstanceOfType(value);
				if (fits && (hasValue || noArg == null)) return oneArg;
			}
			return noArg;
		}
	}
}
