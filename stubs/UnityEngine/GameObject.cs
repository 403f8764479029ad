// Part of the stand-in for the Unity engine (UnityEngine.GameObject): components, tag, layer, the Unity 4
// active flags, and scene lookups. A GameObject made with `new` is in the scene; prefabs made with
// CreateDetached (asset bundles, resources) are not: they are not ticked and Find does not see them.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public sealed class GameObject : Object {
		internal readonly List<Component> m_components = new List<Component>();
		internal Transform m_transform;
		internal bool m_activeSelf = true;
		/// <summary>Whether the behaviours were last told the object is live (in the scene and active in hierarchy).</summary>
		internal bool m_live;
		internal bool m_inScene;
		internal bool m_sceneListed;
		internal bool m_dontDestroyOnLoad;
		/// <summary>Asked to be destroyed (Destroy): kept until the end of the phase, as Unity does.</summary>
		internal bool m_destroying;
		string m_tag = "Untagged";
		int m_layer;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, true) { }
		public GameObject(string name, params Type[] components) : this(name, true) {
			foreach (Type t in components) AddComponent(t);
		}
		GameObject(string name, bool inScene) {
			this.name = name;
			m_transform = new Transform();
			m_transform.m_gameObject = this;
			m_components.Add(m_transform);
			if (inScene) { Scene.Add(this); m_live = true; }
		}
		/// <summary>A prefab GameObject, outside the scene (for the asset readers). Instantiate puts clones in the scene.</summary>
		internal static GameObject CreateDetached(string name) { return new GameObject(name, false); }

		public Transform transform { get { return m_transform; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any tag is kept here, and null or empty becomes Untagged; Unity throws for a tag not
		/// defined in its tag manager.
		/// </summary>
		public string tag { get { return m_tag; } set { m_tag = string.IsNullOrEmpty(value) ? "Untagged" : value; } }
		/// <summary>
		/// Any number is kept here; Unity accepts only layers 0 to 31 and logs an error otherwise.
		/// </summary>
		public int layer { get { return m_layer; } set { m_layer = value; } }
		public bool isStatic { get; set; }
		/// <summary>
		/// Compares any string; Unity logs an error when the tag is not defined.
		/// </summary>
		public bool CompareTag(string tag) { return m_tag == tag; }

		public bool activeSelf { get { return m_activeSelf; } }
		public bool activeInHierarchy {
			get {
				for (Transform t = m_transform; t != null; t = t.m_parent) if (!t.m_gameObject.m_activeSelf) return false;
				return true;
			}
		}
		/// <summary>Unity 4's obsolete flag: reads activeInHierarchy, writes SetActive.</summary>
		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
		public void SetActive(bool value) {
			if (m_activeSelf == value) return;
			m_activeSelf = value;
			Lifecycle.RefreshLive(this);
		}
		/// <summary>Sets the object and all its children active or inactive.</summary>
		public void SetActiveRecursively(bool state) {
			foreach (Transform t in m_transform.Subtree()) t.m_gameObject.m_activeSelf = state;
			Lifecycle.RefreshLive(this);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type componentType) {
			if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract) {
				Debug.LogError("AddComponent asking for invalid type " + (componentType != null ? componentType.Name : "null"));
				return null;
			}
			if (componentType == typeof(Transform)) return m_transform;
			Component c = (Component)Activator.CreateInstance(componentType, true);
			c.m_gameObject = this;
			m_components.Add(c);
			Lifecycle.ComponentAdded(c);
			return c;
		}
		public Component AddComponent(string className) {
			Type t = TypeByName.Find(className, typeof(Component));
			if (t == null) { Debug.LogError("AddComponent asking for invalid type \"" + className + "\""); return null; }
			return AddComponent(t);
		}

		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }
		public Component GetComponent(Type type) {
			foreach (Component c in m_components) if (type.IsInstanceOfType(c)) return c;
			return null;
		}
		public Component GetComponent(string type) {
			foreach (Component c in m_components) if (c.GetType().Name == type || c.GetType().FullName == type) return c;
			return null;
		}
		public T[] GetComponents<T>() where T : Component { return Components.Collect<T>(this, false, true, false); }
		public Component[] GetComponents(Type type) { return Components.Collect(this, type, false, true, false); }
		public T GetComponentInChildren<T>() where T : Component { return (T)GetComponentInChildren(typeof(T)); }
		public Component GetComponentInChildren(Type type) {
			Component[] all = Components.Collect(this, type, true, false, true);
			return all.Length > 0 ? all[0] : null;
		}
		public T[] GetComponentsInChildren<T>() where T : Component { return Components.Collect<T>(this, true, false, false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component { return Components.Collect<T>(this, true, includeInactive, false); }
		public Component[] GetComponentsInChildren(Type type) { return Components.Collect(this, type, true, false, false); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive) { return Components.Collect(this, type, true, includeInactive, false); }
		public T GetComponentInParent<T>() where T : Component { return (T)GetComponentInParent(typeof(T)); }
		public Component GetComponentInParent(Type type) {
			for (Transform t = m_transform; t != null; t = t.m_parent) {
				if (!t.m_gameObject.activeInHierarchy) continue;
				Component c = t.m_gameObject.GetComponent(type);
				if (c != null) return c;
			}
			return null;
		}

		public void SendMessage(string methodName) { Messages.Send(this, methodName, null, false, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { Messages.Send(this, methodName, value, true, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { Messages.Send(this, methodName, value, true, options); }
		public void SendMessage(string methodName, SendMessageOptions options) { Messages.Send(this, methodName, null, false, options); }
		public void SendMessageUpwards(string methodName) { Messages.Upwards(this, methodName, null, false, SendMessageOptions.RequireReceiver); }
		public void SendMessageUpwards(string methodName, object value) { Messages.Upwards(this, methodName, value, true, SendMessageOptions.RequireReceiver); }
		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options) { Messages.Upwards(this, methodName, value, true, options); }
		public void SendMessageUpwards(string methodName, SendMessageOptions options) { Messages.Upwards(this, methodName, null, false, options); }
		public void BroadcastMessage(string methodName) { Messages.Broadcast(this, methodName, null, false, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, object parameter) { Messages.Broadcast(this, methodName, parameter, true, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { Messages.Broadcast(this, methodName, parameter, true, options); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { Messages.Broadcast(this, methodName, null, false, options); }

		// Unity 4 shortcuts
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }

		/// <summary>The first active scene GameObject with this name, or the one at this path ("a/b/c"; "/a/b" from a root).</summary>
		public static GameObject Find(string name) {
			if (name == null) return null;
			if (name.IndexOf('/') < 0) {
				foreach (GameObject go in Scene.Live) if (go.name == name && !go.m_destroyed && go.activeInHierarchy) return go;
				return null;
			}
			bool fromRoot = name.StartsWith("/");
			if (fromRoot) name = name.Substring(1);
			int slash = name.IndexOf('/');
			string first = slash < 0 ? name : name.Substring(0, slash);
			string rest = slash < 0 ? null : name.Substring(slash + 1);
			foreach (GameObject go in Scene.Live) {
				if (go.m_destroyed || go.name != first || (fromRoot && go.transform.parent != null)) continue;
				Transform t = rest == null ? go.transform : go.transform.Find(rest);
				if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
			}
			return null;
		}
		public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
		/// <summary>
		/// No check that the tag is defined, unlike Unity, which throws for an unknown tag.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag) {
			foreach (GameObject go in Scene.Live) if (go.m_tag == tag && !go.m_destroyed && go.activeInHierarchy) return go;
			return null;
		}
		public static GameObject[] FindGameObjectsWithTag(string tag) {
			List<GameObject> result = new List<GameObject>();
			foreach (GameObject go in Scene.Live) if (go.m_tag == tag && !go.m_destroyed && go.activeInHierarchy) result.Add(go);
			return result.ToArray();
		}
	}
}
