// Part of the stand-in for the Unity engine: the game's built-in resources. Load("a/b") reads the view
// GAME_DATA/views/a/b.view (built once); without one, a load that names a type gets a blank asset of that
// type and an untyped load gets null, as Unity answers for a missing resource.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine {
	public sealed class Resources {
		private static readonly Dictionary<string, Object> s_loaded = new Dictionary<string, Object>();

		private static string Key(string path) {
			return path.Replace('\\', '/').Trim('/');
		}

		private static string LastName(string path) {
			string p = Key(path);
			int slash = p.LastIndexOf('/');
			return slash >= 0 ? p.Substring(slash + 1) : p;
		}

		private static Object LoadView(string path) {
			string key = Key(path);
			Object asset;
			if (s_loaded.TryGetValue(key, out asset) && asset != null) return asset;
			string file = ViewReader.ViewFile(key);
			if (file == null) return null;
			asset = ViewReader.Build(File.ReadAllText(file), LastName(key));
			s_loaded[key] = asset;
			return asset;
		}

		public static Object Load(string path) {
			return LoadView(path);
		}

		public static Object Load(string path, Type systemTypeInstance) {
			Object asset = LoadView(path);
			if (asset != null) return systemTypeInstance.IsInstanceOfType(asset) ? asset : null;
			string key = "placeholder:" + systemTypeInstance.FullName + ":" + Key(path);
			if (s_loaded.TryGetValue(key, out asset) && asset != null) return asset;
			asset = systemTypeInstance == typeof(GameObject) ? GameObject.CreateDetached(LastName(path)) : ViewReader.NewAsset(systemTypeInstance);
			if (asset == null) return null;
			asset.name = LastName(path);
			s_loaded[key] = asset;
			return asset;
		}

		// Every view in the folder GAME_DATA/views/<path>/.
		public static Object[] LoadAll(string path) {
			List<Object> assets = new List<Object>();
			string dir = Path.Combine(EngineSettings.Data, "views", Key(path));
			if (Directory.Exists(dir)) {
				string[] files = Directory.GetFiles(dir, "*.view");
				Array.Sort(files, StringComparer.Ordinal);
				foreach (string file in files) {
					Object asset = LoadView(Key(path) + "/" + Path.GetFileNameWithoutExtension(file));
					if (asset != null) assets.Add(asset);
				}
			}
			return assets.ToArray();
		}

		public static AsyncOperation UnloadUnusedAssets() {
			AsyncOperation op = new AsyncOperation();
			op.m_isDone = true;
			return op;
		}
	}
}
