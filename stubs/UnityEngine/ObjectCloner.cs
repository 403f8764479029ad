// Part of the stand-in for the Unity engine: Object.Instantiate. A GameObject (or a component's GameObject) is
// cloned with its children and components into the scene; each component's fields that Unity would keep
// (value types, strings, object references, arrays and List<T> of those, [Serializable] classes) are copied,
// and references to objects inside the cloned tree point to their clones. Of a script's classes (and of its
// [Serializable] classes) only the serialized fields are kept: public ones and [SerializeField] ones; the
// engine's own components keep all theirs. Other fields (private or protected without [SerializeField],
// dictionaries, delegates, plain classes, [NonSerialized]) keep what the clone's constructor gave them.
// Awake/OnEnable of the clones run once the whole tree is built.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine {
	internal static class ObjectCloner {
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		const int MaxDepth = 7;
		static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();

		public static Object Clone(Object original, Vector3? position, Quaternion? rotation) {
			GameObject srcGo = original as GameObject;
			Component srcComp = original as Component;
			if ((object)srcGo == null && (object)srcComp == null) {
				Object copy = original.CloneShallow();
				copy.name = original.name + "(Clone)";
				copy.AfterClone(original, o => o);
				return copy;
			}
			if ((object)srcGo == null) srcGo = srcComp.m_gameObject;

			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceComparer.Instance);
			GameObject root = CloneTree(srcGo, null, map);
			Func<Object, Object> remap = o => { Object c; return (object)o != null && map.TryGetValue(o, out c) ? c : o; };
			foreach (KeyValuePair<Object, Object> pair in map) {
				Component src = pair.Key as Component;
				if ((object)src == null || src is Transform) continue;
				CopyFields(src, pair.Value, remap);
			}
			foreach (KeyValuePair<Object, Object> pair in map) {
				if (pair.Key is Component) pair.Value.AfterClone(pair.Key, remap);
			}
			root.name = srcGo.name + "(Clone)";
			root.m_transform.position = position ?? srcGo.m_transform.position;
			root.m_transform.rotation = rotation ?? srcGo.m_transform.rotation;
			if (position == null && srcGo.m_transform.m_parent != null) root.m_transform.localScale = srcGo.m_transform.lossyScale;
			Lifecycle.SetInScene(root, true);
			Lifecycle.RefreshLive(root);
			return (object)srcComp != null ? map[srcComp] : root;
		}

		/// <summary>Clones of the objects and components, not yet in the scene (so nothing is awoken while building).</summary>
		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map) {
			GameObject go = GameObject.CreateDetached(src.name);
			go.tag = src.tag;
			go.layer = src.layer;
			go.isStatic = src.isStatic;
			go.hideFlags = src.hideFlags;
			go.m_activeSelf = src.m_activeSelf;
			go.m_live = false;
			map[src] = go;
			go.m_transform.CopyLocalFrom(src.m_transform);
			map[src.m_transform] = go.m_transform;
			if (parent != null) { go.m_transform.m_parent = parent; parent.m_children.Add(go.m_transform); }
			foreach (Component c in src.m_components) {
				if (c is Transform) continue;
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.m_gameObject = go;
				copy.hideFlags = c.hideFlags;
				Behaviour b = copy as Behaviour;
				if (b != null) b.m_enabled = ((Behaviour)c).m_enabled;
				go.m_components.Add(copy);
				map[c] = copy;
			}
			foreach (Transform child in src.m_transform.m_children) CloneTree(child.m_gameObject, go.m_transform, map);
			return go;
		}

		/// <summary>Fields declared by the script classes and the engine's component classes, not by the base classes.</summary>
		static FieldInfo[] Fields(Type type) {
			FieldInfo[] result;
			lock (s_fields) {
				if (s_fields.TryGetValue(type, out result)) return result;
				List<FieldInfo> list = new List<FieldInfo>();
				for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType) {
					foreach (FieldInfo f in t.GetFields(Flags)) {
						if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized || !Serialized(f)) continue;
						if (Copyable(f.FieldType, 0)) list.Add(f);
					}
				}
				result = list.ToArray();
				s_fields[type] = result;
			}
			return result;
		}

		// A script's field is serialized when public or [SerializeField]; the engine's own classes keep every field.
		static bool Serialized(FieldInfo f) {
			return f.DeclaringType.Assembly == typeof(Object).Assembly || f.IsPublic || f.IsDefined(typeof(SerializeField), false);
		}

		static void CopyFields(object src, object dst, Func<Object, Object> remap) {
			foreach (FieldInfo f in Fields(src.GetType())) f.SetValue(dst, CopyValue(f.GetValue(src), f.FieldType, remap, 0));
		}

		static bool Copyable(Type t, int depth) {
			if (depth > MaxDepth) return false;
			if (t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && Copyable(t.GetElementType(), depth + 1);
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Copyable(t.GetGenericArguments()[0], depth + 1);
			return SerializableClass(t);
		}
		static bool SerializableClass(Type t) {
			return t.IsClass && !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false)
				&& t.Assembly != typeof(object).Assembly && (t.Namespace == null || !t.Namespace.StartsWith("System"));
		}

		static object CopyValue(object value, Type declared, Func<Object, Object> remap, int depth) {
			if (value == null) return null;
			Object uo = value as Object;
			if ((object)uo != null) return remap(uo);
			Type t = value.GetType();
			if (t.IsValueType || value is string) return value;
			if (depth > MaxDepth) return null;
			if (t.IsArray) {
				Array src = (Array)value;
				Type et = t.GetElementType();
				Array dst = Array.CreateInstance(et, src.Length);
				for (int i = 0; i < src.Length; i++) dst.SetValue(CopyValue(src.GetValue(i), et, remap, depth + 1), i);
				return dst;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
				IList src = (IList)value;
				IList dst = (IList)Activator.CreateInstance(t, src.Count);
				Type et = t.GetGenericArguments()[0];
				foreach (object item in src) dst.Add(CopyValue(item, et, remap, depth + 1));
				return dst;
			}
			if (SerializableClass(t)) {
				object copy;
				try { copy = Activator.CreateInstance(t, true); } catch (MissingMethodException) { copy = RuntimeHelpers.GetUninitializedObject(t); }
				foreach (FieldInfo f in SerializableFields(t)) f.SetValue(copy, CopyValue(f.GetValue(value), f.FieldType, remap, depth + 1));
				return copy;
			}
			return value;
		}

		static IEnumerable<FieldInfo> SerializableFields(Type type) {
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType) {
				foreach (FieldInfo f in t.GetFields(Flags)) {
					if (!f.IsInitOnly && !f.IsLiteral && !f.IsNotSerialized && Serialized(f) && Copyable(f.FieldType, 1)) yield return f;
				}
			}
		}

		sealed class ReferenceComparer : IEqualityComparer<Object> {
			public static readonly ReferenceComparer Instance = new ReferenceComparer();
			public bool Equals(Object x, Object y) { return ReferenceEquals(x, y); }
			public int GetHashCode(Object o) { return RuntimeHelpers.GetHashCode(o); }
		}
	}
}
