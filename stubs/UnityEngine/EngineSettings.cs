// Part of the stand-in for the Unity engine: the settings it reads from the environment:
// GAME_HOME (PlayerPrefs, Application paths; default ./run/home), GAME_DATA (the data/ folder; default:
// found upwards from the current or the program's folder as the folder holding views/), GAME_SERVER (the
// base URL that WWW sends http(s) requests to), GAME_LANGUAGE (the device's language: a SystemLanguage name
// such as French; default English) and the device's locale that follows from it.
using System;
using System.Globalization;
using System.IO;

namespace UnityEngine {
	internal static class EngineSettings {
		internal static string Home {
			get {
				string home = Environment.GetEnvironmentVariable("GAME_HOME");
				if (string.IsNullOrEmpty(home)) home = Path.Combine(Directory.GetCurrentDirectory(), "run", "home");
				home = Path.GetFullPath(home);
				Directory.CreateDirectory(home);
				return home;
			}
		}

		internal static string Data {
			get {
				string data = Environment.GetEnvironmentVariable("GAME_DATA");
				if (!string.IsNullOrEmpty(data)) return Path.GetFullPath(data);
				foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory }) {
					for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent) {
						string candidate = Path.Combine(d.FullName, "data");
						if (Directory.Exists(Path.Combine(candidate, "views"))) return candidate;
					}
				}
				return Path.Combine(Directory.GetCurrentDirectory(), "data");
			}
		}

		internal static string Server {
			get { return Environment.GetEnvironmentVariable("GAME_SERVER"); }
		}

		internal static SystemLanguage Language {
			get {
				SystemLanguage language;
				string setting = Environment.GetEnvironmentVariable("GAME_LANGUAGE");
				return !string.IsNullOrEmpty(setting) && Enum.TryParse(setting, true, out language) ? language : SystemLanguage.English;
			}
		}

		// The locale of a device in that language: its language's usual country (French: fr-FR, English:
		// en-US); en-US for a name that is no language's.
		internal static CultureInfo Locale {
			get {
				foreach (CultureInfo culture in CultureInfo.GetCultures(CultureTypes.NeutralCultures)) {
					if (culture.EnglishName == Language.ToString()) return CultureInfo.CreateSpecificCulture(culture.Name);
				}
				return CultureInfo.CreateSpecificCulture("en-US");
			}
		}
	}
}
