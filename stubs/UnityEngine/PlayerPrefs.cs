// Part of the stand-in for the Unity engine: saved preferences, kept in GAME_HOME/PlayerPrefs.json and
// written on every change and on Save().
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine {
	public sealed class PlayerPrefs {
		private static Dictionary<string, string> s_values;
		private static string s_file;

		private static Dictionary<string, string> Values {
			get {
				// Prefs live in a JSON file under EngineSettings.Home and are reloaded whenever
				// that folder changes; Unity keeps them in a per-platform store such as the
				// registry.
				string file = Path.Combine(EngineSettings.Home, "PlayerPrefs.json");
				if (s_values == null || s_file != file) {
					s_file = file;
					s_values = new Dictionary<string, string>();
					if (File.Exists(file)) {
						try {
							s_values = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) ?? new Dictionary<string, string>();
						} catch (JsonException e) {
							Debug.LogWarning("PlayerPrefs: " + file + " is unreadable (" + e.Message + "), starting empty");
						}
					}
				}
				return s_values;
			}
		}

		public static string GetString(string key) {
			return GetString(key, string.Empty);
		}

		public static string GetString(string key, string defaultValue) {
			string v;
			return Values.TryGetValue(key, out v) ? v : defaultValue;
		}

		public static void SetString(string key, string value) {
			Values[key] = value ?? string.Empty;
			Save();
		}

		public static void DeleteKey(string key) {
			if (Values.Remove(key)) Save();
		}

		public static void Save() {
			Dictionary<string, string> values = Values;
			File.WriteAllText(s_file, JsonSerializer.Serialize(values, new JsonSerializerOptions { WriteIndented = true }));
		}
	}
}
