using System;
using System.Collections.Generic;
using System.IO;

namespace MelviFen.Unity
{
	/// <summary>
	/// The game's text table. Each language is one file of the shipped data,
	/// texts/&lt;language code&gt;.txt, one text a line: "id=text" ('#' starts a comment line, "\n"
	/// in a text is a line break). A text missing in the current language is taken from English;
	/// an id with no text in either gives an empty string (callers test for that: PopupGen shows
	/// such a string as it is, ButtonFriendBehaviour falls back to a sentence of its own). The data
	/// folder is the one the GAME_DATA setting names, else the
	/// first "data" folder holding views found going up from the current folder or the program's
	/// folder.
	/// </summary>
	public class UTextManager
	{
		private const string DEFAULT_LANGUAGE = "en";
		private const string TEXTS_FOLDER = "texts";

		private static string s_language = DEFAULT_LANGUAGE;
		private static Dictionary<string, string> s_texts = null;
		private static Dictionary<string, string> s_defaultTexts = null;

		public static void SetLanguage(string language)
		{
			s_language = string.IsNullOrEmpty(language) ? DEFAULT_LANGUAGE : language;
			s_texts = null;
		}

		public static string GetText(string id)
		{
			if (string.IsNullOrEmpty(id))
			{
				return string.Empty;
			}
			if (s_defaultTexts == null)
			{
				s_defaultTexts = LoadTable(DEFAULT_LANGUAGE);
			}
			if (s_texts == null)
			{
				s_texts = (s_language == DEFAULT_LANGUAGE) ? s_defaultTexts : LoadTable(s_language);
			}
			string text;
			if (s_texts.TryGetValue(id, out text) || s_defaultTexts.TryGetValue(id, out text))
			{
				return text;
			}
			return string.Empty;
		}

		private static Dictionary<string, string> LoadTable(string language)
		{
			Dictionary<string, string> table = new Dictionary<string, string>();
			string dataFolder = FindDataFolder();
			if (dataFolder == null)
			{
				return table;
			}
			string path = Path.Combine(Path.Combine(dataFolder, TEXTS_FOLDER), language + ".txt");
			if (!File.Exists(path))
			{
				return table;
			}
			foreach (string line in File.ReadAllLines(path))
			{
				if (line.Length == 0 || line[0] == '#')
				{
					continue;
				}
				int sep = line.IndexOf('=');
				if (sep <= 0)
				{
					continue;
				}
				string id = line.Substring(0, sep).Trim();
				table[id] = line.Substring(sep + 1).Replace("\\n", "\n");
			}
			return table;
		}

		private static string FindDataFolder()
		{
			string setting = Environment.GetEnvironmentVariable("GAME_DATA");
			if (!string.IsNullOrEmpty(setting))
			{
				return setting;
			}
			string found = FindDataFolderAbove(Directory.GetCurrentDirectory());
			if (found == null)
			{
				found = FindDataFolderAbove(AppContext.BaseDirectory);
			}
			return found;
		}

		private static string FindDataFolderAbove(string start)
		{
			for (DirectoryInfo dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
			{
				string candidate = Path.Combine(dir.FullName, "data");
				if (Directory.Exists(Path.Combine(candidate, "views")))
				{
					return candidate;
				}
			}
			return null;
		}
	}
}
