// Part of the stand-in for the Unity engine: the application: paths under GAME_HOME, level loads handed
// to EngineHost, and browser/URL calls written to standard output.
using System;
using System.IO;

namespace UnityEngine {
	public sealed class Application {
		// the game's data folder (Unity's <project>/Assets in the editor)
		public static string dataPath {
			get { return Path.Combine(EngineSettings.Home, "Data").Replace('\\', '/'); }
		}

		public static string temporaryCachePath {
			get {
				string path = Path.Combine(EngineSettings.Home, "cache");
				Directory.CreateDirectory(path);
				return path.Replace('\\', '/');
			}
		}

		public static int targetFrameRate { get; set; } = -1;

		public static SystemLanguage systemLanguage { get { return EngineSettings.Language; } }

		public static void LoadLevel(int index) {
			EngineHost.RequestLoadLevel(index, false);
		}

		// a level asked for is still loading (it loads at the end of the frame)
		public static bool isLoadingLevel { get { return EngineHost.IsLoadingLevel; } }

		public static AsyncOperation LoadLevelAdditiveAsync(string levelName) {
			return EngineHost.RequestLoadLevel(levelName, true);
		}

		public static void OpenURL(string url) {
			Console.WriteLine("[Application.OpenURL] " + url);
		}

		public static void ExternalCall(string functionName, params object[] args) {
			Console.WriteLine("[Application.ExternalCall] " + functionName + "(" + string.Join(", ", Array.ConvertAll(args ?? new object[0], a => a == null ? "null" : a.ToString())) + ")");
		}

		public static void ExternalEval(string script) {
			Console.WriteLine("[Application.ExternalEval] " + script);
		}
	}
}
