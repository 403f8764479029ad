// Part of the stand-in for the Unity engine: an asset bundle. Bytes holding text are read as one or more
// views (see ViewReader), each started by `=== <assetName>`, the first being the main asset; each asset
// is built once, when first asked for. Any other bytes (none, an image, a sound...) make a blank bundle:
// its assets are blank placeholders of the asked type; its main asset is a blank GameObject, or a blank
// AnimationClip when the bundle comes from a perso_anim/ folder (the character's animations).
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine {
	public sealed class AssetBundle : Object {
		// the length of a blank animation, in seconds
		private const float BlankClipLength = 1f;

		private List<KeyValuePair<string, string>> m_sections;
		private Type m_blankMainType;
		private readonly Dictionary<string, Object> m_loaded = new Dictionary<string, Object>();

		private AssetBundle() {
		}

		internal static AssetBundle FromBytes(byte[] bytes, string name, string url) {
			AssetBundle bundle = new AssetBundle();
			bundle.name = name ?? string.Empty;
			string text = ViewText(bytes);
			if (text != null) bundle.m_sections = ViewReader.SplitBundle(text, bundle.name);
			if (bundle.m_sections == null || bundle.m_sections.Count == 0) {
				bundle.m_sections = null;
				bundle.m_blankMainType = url != null && url.Contains("/perso_anim/") ? typeof(AnimationClip) : typeof(GameObject);
			}
			return bundle;
		}

		// The bytes as text when they can hold views (not binary, XML, JSON); else null.
		private static string ViewText(byte[] bytes) {
			if (bytes == null || bytes.Length == 0) return null;
			int probe = Math.Min(bytes.Length, 4096);
			for (int i = 0; i < probe; i++) if (bytes[i] == 0) return null;
			string text;
			try {
				text = new UTF8Encoding(false, true).GetString(bytes);
			} catch (ArgumentException) {
				return null;
			}
			if (text.Length > 0 && text[0] == '\uFEFF') text = text.Substring(1);
			foreach (string line in text.Split('\n')) {
				string t = line.Trim();
				if (t.Length == 0 || t.StartsWith("#")) continue;
				if (t.StartsWith("<") || t.StartsWith("{") || t.StartsWith("[")) return null;
				break;
			}
			return text;
		}

		private Object Blank(string assetName, Type type) {
			string key = type.FullName + ":" + assetName;
			Object asset;
			if (m_loaded.TryGetValue(key, out asset) && asset != null) return asset;
			if (type == typeof(GameObject) || type == typeof(Object)) {
				asset = GameObject.CreateDetached(assetName);
			} else {
				asset = ViewReader.NewAsset(type);
				if (asset == null) return null;
				asset.name = assetName;
				AnimationClip clip = asset as AnimationClip;
				if (clip != null) clip.length = BlankClipLength;
			}
			m_loaded[key] = asset;
			return asset;
		}

		public Object mainAsset {
			get {
				if (m_sections == null) return Blank(name, m_blankMainType);
				return m_sections.Count > 0 ? Load(m_sections[0].Key) : null;
			}
		}

		public bool Contains(string name) {
			if (m_sections == null) return false;
			foreach (KeyValuePair<string, string> s in m_sections) if (s.Key == name) return true;
			return false;
		}

		public Object Load(string name) {
			if (m_sections == null) return Blank(name, typeof(GameObject));
			Object asset;
			if (m_loaded.TryGetValue(name, out asset) && asset != null) return asset;
			foreach (KeyValuePair<string, string> s in m_sections) {
				if (s.Key != name) continue;
				asset = ViewReader.Build(s.Value, s.Key);
				m_loaded[name] = asset;
				return asset;
			}
			return null;
		}

		// The asset, when it is of the type.
		public Object Load(string name, Type type) {
			if (m_sections == null) return Blank(name, type);
			Object asset = Load(name);
			return asset != null && type.IsInstanceOfType(asset) ? asset : null;
		}

		// Frees the bundle; with true, the assets built from it are destroyed too.
		public void Unload(bool unloadAllLoadedObjects) {
			if (unloadAllLoadedObjects) {
				foreach (Object asset in m_loaded.Values) if (asset != null) Object.DestroyImmediate(asset);
			}
			m_loaded.Clear();
		}
	}
}
