// Part of the stand-in for the Unity engine: the message methods (Awake, Update...) of a script class, found
// by name at any visibility, the most derived declaration first, as Unity does.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	internal sealed class MessageTable {
		static readonly Dictionary<Type, MessageTable> s_tables = new Dictionary<Type, MessageTable>();
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		public MethodInfo Awake, Start, Update, LateUpdate, FixedUpdate, OnGUI, OnEnable, OnDisable, OnDestroy;
		public MethodInfo OnApplicationQuit, OnApplicationFocus, OnApplicationPause, OnLevelWasLoaded;

		public static MessageTable For(Type type) {
			MessageTable t;
			lock (s_tables) {
				if (s_tables.TryGetValue(type, out t)) return t;
				t = new MessageTable();
				t.Awake = NoArgs(type, "Awake");
				t.Start = NoArgs(type, "Start");
				t.Update = NoArgs(type, "Update");
				t.LateUpdate = NoArgs(type, "LateUpdate");
				t.FixedUpdate = NoArgs(type, "FixedUpdate");
				t.OnGUI = NoArgs(type, "OnGUI");
				t.OnEnable = NoArgs(type, "OnEnable");
				t.OnDisable = NoArgs(type, "OnDisable");
				t.OnDestroy = NoArgs(type, "OnDestroy");
				t.OnApplicationQuit = NoArgs(type, "OnApplicationQuit");
				t.OnApplicationFocus = OneArg(type, "OnApplicationFocus", typeof(bool));
				t.OnApplicationPause = OneArg(type, "OnApplicationPause", typeof(bool));
				t.OnLevelWasLoaded = OneArg(type, "OnLevelWasLoaded", typeof(int));
				s_tables[type] = t;
			}
			return t;
		}
		static MethodInfo NoArgs(Type type, string name) { return FindMethod(type, name, m => m.GetParameters().Length == 0); }
		static MethodInfo OneArg(Type type, string name, Type arg) {
			return FindMethod(type, name, m => { ParameterInfo[] p = m.GetParameters(); return p.Length == 1 && p[0].ParameterType == arg; });
		}

		/// <summary>The instance method of this name accepted by the filter, searched from the class up to MonoBehaviour.</summary>
		public static MethodInfo FindMethod(Type type, string name, Func<MethodInfo, bool> accept) {
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType) {
				foreach (MethodInfo m in t.GetMethods(Flags)) {
					if (m.Name == name && !m.IsGenericMethodDefinition && accept(m)) return m;
				}
			}
			return null;
		}
	}
}
