// Part of the stand-in for the Unity engine: finds a class by simple or full name in the loaded assemblies
// (UnityEngine first), for AddComponent(string) and StartCoroutine/Invoke lookups.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	internal static class TypeByName {
		static readonly Dictionary<string, Type> s_cache = new Dictionary<string, Type>();

		public static Type Find(string name, Type baseType) {
			if (string.IsNullOrEmpty(name)) return null;
			string key = baseType.FullName + ":" + name;
			Type found;
			lock (s_cache) if (s_cache.TryGetValue(key, out found)) return found;
			List<Assembly> assemblies = new List<Assembly> { typeof(Object).Assembly };
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies()) if (a != typeof(Object).Assembly) assemblies.Add(a);
			foreach (Assembly a in assemblies) {
				Type[] types;
				try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types; }
				foreach (Type t in types) {
					if (t == null || !baseType.IsAssignableFrom(t)) continue;
					if (t.FullName == name || t.Name == name) { found = t; break; }
				}
				if (found != null) break;
			}
			if (found != null) lock (s_cache) s_cache[key] = found;
			return found;
		}
	}
}
