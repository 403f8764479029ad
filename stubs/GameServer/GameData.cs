// Part of the stand-in for the game's server (see Server.cs): the game's data folder. It serves the static
// files (data/meta/<path>.xml zipped as one entry, data/views/<path>.view as asset bundles) and reads the
// few values the server needs from the data: gdModel's start money and love and gauge maxima, and from Items
// the first face items of a character (eyes, face, nose, ears, mouth),
// the floor and room items of a new home and some furniture for the friends' homes and the gift code.
// The folder is GAME_DATA, else found by walking up from the current folder / the program's folder to a
// folder holding data/ (data/meta or data/views preferred). It is looked up again at each use, as the data
// may be written while the server runs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace GameServer {
	internal static class GameData {
		public const int DEFAULT_START_MONEY = 1000;
		public const int DEFAULT_START_LOVE = 10;
		public const int DEFAULT_GAUGE_MAX = 100;
		public const int DEFAULT_FLOOR_ITEM = 1;
		public const int DEFAULT_ROOM_ITEM = 2;

		private static readonly Regex s_revision = new Regex(@"_r\d+$");

		// ItemModel capabilities and types
		private const int CAP_FLOOR = 2;
		private const int CAP_BUYABLE = 64;
		private const int CAP_CONTAINER = 16384;
		private const int TYPE_FLOOR = 1;
		private const int TYPE_ROOM = 101;
		// not furniture: 2 wallpaper, 5 door, 50-68 body and clothes, 100 kit and above (rooms, outdoor decor)

		public static string Folder {
			get {
				string env = Environment.GetEnvironmentVariable("GAME_DATA");
				if (!string.IsNullOrEmpty(env)) {
					return Path.GetFullPath(env);
				}
				string[] starts = { Directory.GetCurrentDirectory(), AppContext.BaseDirectory };
				foreach (bool strict in new bool[] { true, false }) {
					foreach (string start in starts) {
						for (DirectoryInfo dir = new DirectoryInfo(start); dir != null; dir = dir.Parent) {
							string data = Path.Combine(dir.FullName, "data");
							if (strict ? (Directory.Exists(Path.Combine(data, "meta")) || Directory.Exists(Path.Combine(data, "views"))) : Directory.Exists(data)) {
								return data;
							}
						}
					}
				}
				return null;
			}
		}

		/// <summary>
		/// "meta/<path>[_r<N>].zip": a one-entry zip of data/meta/<path>.xml; null when there is no such file.
		/// </summary>
		public static byte[] ZippedMeta(string path) {
			string file = Find("meta", path, ".zip", ".xml");
			if (file == null) {
				return null;
			}
			using (MemoryStream zip = new MemoryStream()) {
				using (ZipArchive archive = new ZipArchive(zip, ZipArchiveMode.Create, true)) {
					ZipArchiveEntry entry = archive.CreateEntry(Path.GetFileName(file));
					using (Stream output = entry.Open()) {
						byte[] xml = File.ReadAllBytes(file);
						output.Write(xml, 0, xml.Length);
					}
				}
				return zip.ToArray();
			}
		}

		/// <summary>"<path>[_r<N>].unity3d": the text of data/views/<path>.view, or 0 bytes (a blank bundle).</summary>
		public static byte[] Bundle(string path) {
			string file = Find("views", path, ".unity3d", ".view");
			return file != null ? File.ReadAllBytes(file) : new byte[0];
		}

		/// <summary>The data file for a requested name: as asked, else without its revision suffix "_r<N>".</summary>
		private static string Find(string folder, string path, string requestedExt, string fileExt) {
			string data = Folder;
			if (data == null || !path.EndsWith(requestedExt, StringComparison.Ordinal) || path.Contains("..") || path.Contains("\\")) {
				return null;
			}
			string name = path.Substring(0, path.Length - requestedExt.Length);
			foreach (string candidate in new string[] { name, s_revision.Replace(name, string.Empty) }) {
				string file = Path.Combine(data, folder, candidate + fileExt);
				if (candidate.Length > 0 && File.Exists(file)) {
					return file;
				}
			}
			return null;
		}

		private static XElement Load(string name) {
			string data = Folder;
			string file = data != null ? Path.Combine(data, "meta", name) : null;
			if (file == null || !File.Exists(file)) {
				return null;
			}
			try {
				return XDocument.Load(file).Root;
			}
			catch (Exception) {
				return null;
			}
		}

		private static int Int(XElement e, string attribute, int defaultValue) {
			string text = e != null ? (string)e.Attribute(attribute) : null;
			double value;
			return text != null && double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? (int)Math.Round(value) : defaultValue;
		}

		/// <summary>gdModel's gdParam "startMoney" and "startLove" (1000 and 10 when absent).</summary>
		public static void StartCurrencies(out int money, out int love) {
			XElement gd = Load("gdModel.xml");
			money = DEFAULT_START_MONEY;
			love = DEFAULT_START_LOVE;
			if (gd == null) {
				return;
			}
			foreach (XElement param in gd.Elements("gdParam")) {
				if ((string)param.Attribute("name") == "startMoney") {
					money = Int(param, "val", money);
				}
				else if ((string)param.Attribute("name") == "startLove") {
					love = Int(param, "val", love);
				}
			}
		}

		/// <summary>
		/// Gauge maxima in the character record's order (happiness, sickness, cleanliness, energy, hunger) from
		/// gdModel's gdList "gaugesMax" (indexed 0 happiness, 1 energy, 2 hunger, 3 sickness, 4 cleanness).
		/// </summary>
		public static int[] GaugeMax() {
			int[] byIndex = { DEFAULT_GAUGE_MAX, DEFAULT_GAUGE_MAX, DEFAULT_GAUGE_MAX, DEFAULT_GAUGE_MAX, DEFAULT_GAUGE_MAX };
			XElement gd = Load("gdModel.xml");
			if (gd != null) {
				XElement list = gd.Elements("gdList").FirstOrDefault(e => (string)e.Attribute("name") == "gaugesMax");
				if (list != null) {
					foreach (XElement entry in list.Elements()) {
						int index = Int(entry, "name", -1);
						if (index >= 0 && index < 5) {
							byIndex[index] = Math.Max(1, Math.Min(255, Int(entry, "val", DEFAULT_GAUGE_MAX)));
						}
					}
				}
			}
			return new int[] { byIndex[0], byIndex[3], byIndex[4], byIndex[1], byIndex[2] };
		}

		/// <summary>
		/// From Items: the first floor (type 1) and room (type 101) items, and the buyable items placed on the
		/// floor that are no container and fit in 4x4 (candidates for a friend's home or a gift).
		/// </summary>
		public static void Items(out int floorItem, out int roomItem, out List<int> furniture) {
			floorItem = DEFAULT_FLOOR_ITEM;
			roomItem = DEFAULT_ROOM_ITEM;
			furniture = new List<int>();
			XElement items = Load("Items.xml");
			if (items == null) {
				return;
			}
			bool floorFound = false;
			bool roomFound = false;
			foreach (XElement item in items.Elements()) {
				int id = Int(item, "id", -1);
				int type = Int(item, "type", -1);
				int capabilities = Int(item, "capabilities", 0);
				if (id <= 0) {
					continue;
				}
				if (type == TYPE_FLOOR && !floorFound) {
					floorItem = id;
					floorFound = true;
				}
				else if (type == TYPE_ROOM && !roomFound) {
					roomItem = id;
					roomFound = true;
				}
				else if ((capabilities & CAP_FLOOR) != 0 && (capabilities & CAP_BUYABLE) != 0 && (capabilities & CAP_CONTAINER) == 0
					&& type != 2 && type != 5 && (type < 50 || type > 68) && type < 100 && FitsIn(item, 4)) {
					furniture.Add(id);
				}
			}
		}

		/// <summary>From Items: a room item's construction (its room element's buildduration in minutes, priceToFinish,
		/// buildmaxfriends; 0 when absent).</summary>
		public static void RoomBuild(int itemId, out int minutes, out int priceToFinish, out int maxHelpers) {
			XElement items = Load("Items.xml");
			XElement item = items != null ? items.Elements().FirstOrDefault(e => Int(e, "id", -1) == itemId) : null;
			XElement room = item != null ? item.Element("room") : null;
			minutes = Int(room, "buildduration", 0);
			priceToFinish = Int(room, "priceToFinish", 0);
			maxHelpers = Int(room, "buildmaxfriends", 0);
		}

		/// <summary>
		/// gdModel's gdList "startItems": a new home's furniture, each entry's val an item id at cell (x, y) of
		/// room 1 (none when absent).
		/// </summary>
		public static List<PlacedItem> StartItems() {
			List<PlacedItem> placed = new List<PlacedItem>();
			XElement gd = Load("gdModel.xml");
			XElement list = gd != null ? gd.Elements("gdList").FirstOrDefault(e => (string)e.Attribute("name") == "startItems") : null;
			if (list != null) {
				foreach (XElement entry in list.Elements()) {
					int id = Int(entry, "val", -1);
					if (id > 0) {
						placed.Add(new PlacedItem(id, Int(entry, "x", 0), Int(entry, "y", 0)));
					}
				}
			}
			return placed;
		}

		/// <summary>From Items: the first eyes (type 51), face (52), nose (53), ears (54) and mouth (55) items, in
		/// that order, 0 when none.</summary>
		public static int[] FaceItems() {
			int[] first = new int[5];
			XElement items = Load("Items.xml");
			foreach (XElement item in items != null ? items.Elements() : Enumerable.Empty<XElement>()) {
				int id = Int(item, "id", -1);
				int slot = Int(item, "type", -1) - 51;
				if (id > 0 && slot >= 0 && slot < 5 && first[slot] == 0) {
					first[slot] = id;
				}
			}
			return first;
		}

		private static bool FitsIn(XElement item, int size) {
			string zone = (string)item.Attribute("zone");
			if (string.IsNullOrEmpty(zone)) {
				return true;
			}
			foreach (string part in zone.Split(',')) {
				int value;
				if (int.TryParse(part.Trim(), out value) && value > size) {
					return false;
				}
			}
			return true;
		}
	}
}
