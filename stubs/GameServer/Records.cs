// Part of the stand-in for the game's server (see Server.cs): the encoder of the game's binary records
// (WSBinaryString), written from the record layouts that the client decodes (WSRequestDataPlayer,
// PlayerModel.DecodePendingItem, WSRequestPurchaseBase, WSRequestLinkFriend). Little-endian, packed:
// C = 1 byte, I = 2 bytes, L = 4 bytes, S<n> = n bytes of UTF-8 padded with spaces. Lists start with the
// 12-byte header [count, 0 or record size, count]; the item array with [record size, positions, used,
// allocated]. Records travel in the JSON answers as base64 strings.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace GameServer {
	internal sealed class RecordWriter {
		private readonly MemoryStream m_stream = new MemoryStream();

		public int Length { get { return (int)m_stream.Length; } }

		public RecordWriter C(int value) {
			m_stream.WriteByte((byte)value);
			return this;
		}

		public RecordWriter I(int value) {
			return Raw(BitConverter.GetBytes((short)value));
		}

		public RecordWriter L(long value) {
			return Raw(BitConverter.GetBytes((int)value));
		}

		/// <summary>Fixed-size text, padded with spaces (the client trims spaces, not NULs); cut when too long.</summary>
		public RecordWriter S(string value, int size) {
			byte[] text = Encoding.UTF8.GetBytes(value ?? string.Empty);
			byte[] field = new byte[size];
			for (int i = 0; i < size; i++) {
				field[i] = i < text.Length ? text[i] : (byte)' ';
			}
			return Raw(field);
		}

		/// <summary>LIST element: its byte length as L, then the bytes.</summary>
		public RecordWriter Element(byte[] bytes) {
			L(bytes.Length);
			return Raw(bytes);
		}

		public RecordWriter Raw(byte[] bytes) {
			m_stream.Write(bytes, 0, bytes.Length);
			return this;
		}

		public byte[] ToArray() {
			return m_stream.ToArray();
		}

		public string ToBase64() {
			return Convert.ToBase64String(m_stream.ToArray());
		}

		public static RecordWriter List(int count, int recordSize = 0) {
			return new RecordWriter().L(count).L(recordSize).L(count);
		}
	}

	internal static class Records {
		public const int STATE_INITIALIZED = 1 << 12;
		public const int CHARACTER_SIZE = 285;
		public const int GENERAL_SIZE = 126;
		public const int FRIEND_SIZE = 247;
		public const int ITEM_SIZE = 43;
		public const int TRANSACTION_SIZE = 62;

		/// <summary>
		/// "character" (285 bytes). gauges and gaugeMax in record order: happiness, sickness, cleanliness, energy,
		/// hunger. look: the appearance by WSConst.AppearanceChange (0 skin, 1 eye, 2 hair colours, 3 eyes, 4 hair,
		/// 5 face, 6 beard, 7 nose, 8 mouth, 9 ears, 10 skin head); a new character has the first eyes, face,
		/// nose, ears and mouth items (the head morph needs a face, nose and ears: the client has no default for
		/// face and ears) and 0 elsewhere. No clothes ids.
		/// </summary>
		public static string Character(string name, int level, int xp, int stateBits, int[] gauges, int[] gaugeMax, long dayStart, int[] look) {
			RecordWriter w = new RecordWriter();
			w.S(name, 64);
			w.C(50).C(0).L(0);                   // shape percent (average), shape type, shape time
			w.C(0);                              // favourite skill
			w.C(look[0]).C(look[2]).C(look[1]);  // skin, hair, eye colours
			w.L(look[5]).L(look[6]).L(look[4]);  // face (currentHead 52), beard, hair
			w.L(look[7]).L(look[8]);             // nose (53), mouth
			w.L(look[9]).L(look[3]).L(look[10]); // ears (currentHead 54), eyes, skin head texture
			w.L(xp).I(level);
			for (int i = 0; i < 8; i++) {
				w.L(0);                          // skills
			}
			for (int i = 0; i < 5; i++) {
				w.L(0).C(gauges[i]);             // gauge time, gauge
			}
			w.L(0).L(0).L(0);                    // last shower, meal, dressing
			for (int i = 0; i < 5; i++) {
				w.I(0);                          // clothes: hat, glasses, top, pants, shoes
			}
			w.L(stateBits).I(1).L(dayStart);     // state bits, day, day start
			for (int i = 0; i < 6; i++) {
				w.L(0);                          // bored, dirty body, dirty cloth, hungry, strong, sick game times
			}
			w.C(0).C(0).L(0);                    // glasses init, physical attributes init, love game time
			for (int i = 0; i < 8; i++) {
				w.C(0);                          // skill stages
			}
			for (int i = 0; i < 8; i++) {
				w.L(0);                          // level stages
			}
			w.L(0);                              // boost id
			for (int i = 0; i < 5; i++) {
				w.I(gaugeMax[i]);
			}
			Check(w, CHARACTER_SIZE, "character");
			return w.ToBase64();
		}

		/// <summary>"general" (126 bytes), main player only.</summary>
		public static string General(int love, int money, int lastBatchId, long lastActionTime, int privileges) {
			RecordWriter w = new RecordWriter();
			w.I(love).L(money).L(lastBatchId).L(lastActionTime);
			w.L(0).L(0).L(0);                    // game, wear, clean times
			w.L(0).L(0).L(0);                    // reset timestamp, wear, clean
			w.L(0).L(0).L(0).L(0);               // logout timestamp, game, wear, clean
			w.C(privileges);                     // privileges: 1 GD force, 2 QA
			w.S("Europe/Paris", 64);
			w.I(0).L(0);                         // friends' clean-waste love and its timestamp
			w.C(2);                              // fenvidor type: world
			Check(w, GENERAL_SIZE, "general");
			return w.ToBase64();
		}

		/// <summary>
		/// "mapinfo_0_mlist": the map record and one room, id 1, at (2,2), 12x12 (positions and sizes sent
		/// halved), default walls, the given room and floor items.
		/// </summary>
		public static string Map(int roomItemId, int floorItemId, IList<KeptRoom> bought = null) {
			bought = bought ?? new List<KeptRoom>();
			byte[] map = new RecordWriter().C(0).C(0).C(0).C(0).I(bought.Select(b => b.Id).DefaultIfEmpty(1).Max() + 1).ToArray();
			RecordWriter list = RecordWriter.List(2 + bought.Count).Element(map).Element(Room(1, roomItemId, 2, 2, 12, 12, floorItemId));
			foreach (KeptRoom kept in bought) {
				list.Element(Room(kept.Id, kept.ItemId, kept.X, kept.Y, kept.SizeX, kept.SizeY, floorItemId));
			}
			return list.ToBase64();
		}

		// One room of the map record (positions and sizes in quarters).
		private static byte[] Room(int id, int itemId, int x, int y, int sizeX, int sizeY, int floorItemId) {
			RecordWriter room = new RecordWriter();
			room.I(id).L(itemId);
			room.C(x / 2).C(y / 2).C(sizeX / 2).C(sizeY / 2).C(0);   // posX/2, posY/2, sizeX/2, sizeY/2, state
			room.L(0).L(0).L(0).L(0);            // walls: default wallpaper
			room.L(floorItemId).I(0);            // floor, one quarter wall
			return room.ToArray();
		}

		/// <summary>"map_pendingrooms_mlist": the rooms under construction: id, start, duration (minutes), price to
		/// finish, helpers (none), most helpers, one helper slot.</summary>
		public static string Constructions(IList<KeptRoom> building) {
			RecordWriter list = RecordWriter.List(building.Count);
			foreach (KeptRoom kept in building) {
				list.Element(new RecordWriter().I(kept.Id).L(kept.BuildStart).I(kept.BuildMinutes).L(kept.PriceToFinish).C(0).C(kept.MaxHelpers).I(0).ToArray());
			}
			return list.ToBase64();
		}

		/// <summary>
		/// "items_arr" and "items_arr_fid_list" for items placed on the floor of room 1. Position 0 is the
		/// unused dummy; the last position is free and listed as such, so the client numbers new elements
		/// after it.
		/// </summary>
		public static void Items(IList<PlacedItem> items, out string itemsArr, out string freeIds) {
			int positions = items.Count + 2;
			RecordWriter w = new RecordWriter().L(ITEM_SIZE).L(positions).L(items.Count + 1).L(positions);
			w.Raw(new byte[ITEM_SIZE]);
			foreach (PlacedItem item in items) {
				w.L(item.ItemId).C(item.Location).C(0).I(item.X).I(item.Y).C(0).I(1);   // id, location, layer, x, y, orientation, room
				w.L(0).C(100);                                               // kit, quality
				w.L(0).I(0).L(0).I(0);                                       // wear time, gauge, clean time, gauge
				w.C(0).C(0).C(0).C(0).C(0).C(0);                             // mods, shape direction
				w.I(0).I(0).C(0).C(0).C(0);                                  // bearer, stocker, quarter sizes, use count
			}
			w.Raw(new byte[ITEM_SIZE]);
			Check(w, 16 + positions * ITEM_SIZE, "items_arr");
			itemsArr = w.ToBase64();
			freeIds = RecordWriter.List(1).L(positions - 1).ToBase64();
		}

		/// <summary>One friend record (247 bytes), as in "friendlist_list" and alone in linkfriend / consume code.</summary>
		public static byte[] Friend(ServerPlayer friend, long now) {
			RecordWriter w = new RecordWriter();
			w.L(friend.Id).C(1).L(now).S(friend.Name, 64).I(friend.Level);
			w.C(0).C(0).C(0);                    // skin, hair, eye colours
			int[] face = GameData.FaceItems();
			w.L(face[1]).L(0).L(0);              // face (currentHead 52), beard, hair
			w.L(face[2]).L(face[4]);             // nose (53), mouth
			w.L(face[3]).L(face[0]).L(0);        // ears (currentHead 54), eyes, custom face
			w.L(0).C(0).L(0);                    // last waste added (0: the client adds some on the first visit), remaining, last gift
			w.S(string.Empty, 64).S(string.Empty, 64);
			Check(w, FRIEND_SIZE, "friend");
			return w.ToArray();
		}

		public static string FriendList(IList<ServerPlayer> friends, long now) {
			RecordWriter w = RecordWriter.List(friends.Count, FRIEND_SIZE);
			foreach (ServerPlayer friend in friends) {
				w.Raw(Friend(friend, now));
			}
			return w.ToBase64();
		}

		/// <summary>"fidtoplatformid_list": (I friend id, C platform 1 = Facebook, S20 Facebook id).</summary>
		public static string FacebookIds(IList<ServerPlayer> friends) {
			RecordWriter w = RecordWriter.List(friends.Count);
			foreach (ServerPlayer friend in friends) {
				w.I((int)friend.Id).C(1).S(friend.FacebookId, 20);
			}
			return w.ToBase64();
		}

		/// <summary>"disaster": (C in motion, L time, C type, I source element id, I disaster id = its type).</summary>
		public static string Disaster(int type, int sourceId, long time) {
			return new RecordWriter().C(1).L(time).C(type).I(sourceId).I(type).ToBase64();
		}

		/// <summary>Pending items list: (I item id, S36 uuid, C origin type, S64 origin data).</summary>
		public static string PendingItems(IList<PendingItem> items) {
			RecordWriter w = RecordWriter.List(items.Count);
			foreach (PendingItem item in items) {
				w.I(item.ItemId).S(item.Uuid, 36).C(item.OriginType).S(item.OriginData, 64);
			}
			return w.ToBase64();
		}

		/// <summary>"transactionData": (S36 code, L index, C type 1 coins / 2 love, S21 value as decimal text).</summary>
		public static string Transactions(IList<KeyValuePair<string, int[]>> entries) {
			RecordWriter w = RecordWriter.List(entries.Count, TRANSACTION_SIZE);
			int index = 0;
			foreach (KeyValuePair<string, int[]> entry in entries) {
				w.S(entry.Key, 36).L(index++).C(entry.Value[0]).S(entry.Value[1].ToString(System.Globalization.CultureInfo.InvariantCulture), 21);
			}
			return w.ToBase64();
		}

		private static void Check(RecordWriter w, int size, string what) {
			if (w.Length != size) {
				throw new InvalidOperationException(what + " record is " + w.Length + " bytes, " + size + " expected");
			}
		}
	}

	/// <summary>An item placed on the floor of a player's room.</summary>
	internal struct PlacedItem {
		/// <summary>Location (WSRequestDataPlayer.LocalizationObject): 0 none (the game places it), 1 floor.</summary>
		public const int NO_PLACE = 0;
		public const int FLOOR = 1;

		public int ItemId;
		public int X;
		public int Y;
		public int Location;

		public PlacedItem(int itemId, int x, int y, int location = FLOOR) {
			ItemId = itemId;
			X = x;
			Y = y;
			Location = location;
		}
	}
}
