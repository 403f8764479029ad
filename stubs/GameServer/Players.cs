// Part of the stand-in for the game's server (see Server.cs): what it keeps while it runs. A player is an
// account (mobile uuid, Facebook id or GAS player URI) and its game state as the server created it; the
// friends named by FB_FRIENDS are players too. Action batches are recorded as the game sent them.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer {
	/// <summary>A player kept by the server. Read it from the server's accessors; the server changes it.</summary>
	public sealed class ServerPlayer {
		/// <summary>PMState bit INITIALIZED: the character exists (the game skips the first run).</summary>
		public const int STATE_INITIALIZED = 1 << 12;

		internal readonly object m_sync;
		internal readonly List<PendingItem> m_pendingItems = new List<PendingItem>();
		internal readonly List<long> m_friendIds = new List<long>();
		internal readonly HashSet<string> m_usedCodes = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
		internal readonly HashSet<string> m_takenBonuses = new HashSet<string>();
		/// <summary>Cashed out by the men in grey (actionType 1001): no character until the next first run names one.</summary>
		internal bool m_cashedOut;
		/// <summary>The appearance the game sent (actions initPhysicalAttr / setPhysicAttr): WSConst.AppearanceChange to value.</summary>
		internal readonly Dictionary<int, int> m_appearance = new Dictionary<int, int>();
		/// <summary>The rooms the game bought (actionType 300), beside the first one, each with its construction.</summary>
		internal readonly List<KeptRoom> m_rooms = new List<KeptRoom>();

		internal ServerPlayer(object sync, long id, bool isFriend) {
			m_sync = sync;
			Id = id;
			IsFriend = isFriend;
		}

		public long Id { get; private set; }
		/// <summary>One of the friends that the server knows (FB_FRIENDS), not a signed-in account.</summary>
		public bool IsFriend { get; private set; }
		public string Uuid { get; internal set; }
		public string FacebookId { get; internal set; }
		public string GasPlayerUri { get; internal set; }
		/// <summary>The character's name; empty for a new player (the game's first run creates the character).</summary>
		public string Name { get; set; }
		public int Level { get; internal set; }
		/// <summary>PMState bits of the character (4096 = INITIALIZED; 0 for a new player).</summary>
		public int StateBits { get; set; }
		public int Money { get; set; }
		public int Love { get; set; }
		/// <summary>"general" privilege bits (WSRequestDataPlayer): 1 GD force, 2 QA (debug tools); 0 for a player.</summary>
		public int Privileges { get; set; }
		/// <summary>
		/// Test-only: items sent in the player's home with no place (clothes land in the wardrobe, any other item
		/// waits for the player to place it); set before the player's data is sent.
		/// </summary>
		public List<int> UnplacedItems { get; } = new List<int>();
		/// <summary>
		/// Test-only: items (by item id) of the home's start furniture sent as still in their cardboard box
		/// ("box_list": the player unpacks them with a tap); set before the player's data is sent.
		/// </summary>
		public List<int> BoxedItems { get; } = new List<int>();
		/// <summary>The last daily reward taken (actionType 216): when (unix seconds, 0 for never) and its day in the cycle
		/// (a test sets the time of a player who took today's reward already: the start then offers none).</summary>
		public long DailyRewardTime { get; set; }
		public int DailyRewardDays { get; internal set; }
		/// <summary>A disaster running (actionType 1200 received, 1201 not yet): its type and source element id.</summary>
		public bool DisasterInMotion { get; internal set; }
		public int DisasterType { get; internal set; }
		public int DisasterSourceId { get; internal set; }
		/// <summary>Id of the last action batch received (the game goes on at the next one).</summary>
		public int LastBatchId { get; internal set; }
		/// <summary>Unix time of the player's creation or of the last action batch received (a test may set it
		/// in the past: the next launch catches up the time away).</summary>
		public long LastActionTime { get; set; }
		/// <summary>Test-only: the character's gauges as sent, in the record's order (HAPPINESS, SICKNESS, CLEANNESS,
		/// ENERGY, HUNGER); null for the defaults (gdModel's maxima, sickness 0).</summary>
		public int[] Gauges { get; set; }

		public IReadOnlyList<PendingItem> PendingItems {
			get { lock (m_sync) { return m_pendingItems.ToArray(); } }
		}

		/// <summary>Friends added by a code or a link (a Facebook account also has every known friend).</summary>
		public IReadOnlyList<long> FriendIds {
			get { lock (m_sync) { return m_friendIds.ToArray(); } }
		}

		public override string ToString() {
			return "player " + Id + (IsFriend ? " (friend " + Name + ")" : string.Empty);
		}
	}

	/// <summary>A room bought (actionBuyRoom): where, its item and size (in quarters), and its construction, from the
	/// room item of Items (buildduration in minutes, priceToFinish, buildmaxfriends), started when the purchase came.</summary>
	internal sealed class KeptRoom {
		public int Id;
		public int ItemId;
		public int X, Y, SizeX, SizeY;
		public long BuildStart;
		public int BuildMinutes, PriceToFinish, MaxHelpers;
		/// <summary>The construction is over (actionFinishRoom received).</summary>
		public bool Built;
	}

	/// <summary>An item waiting in a player's mailbox (gift, promo code, Open Graph bonus).</summary>
	public sealed class PendingItem {
		/// <summary>sPendingItemData.OriginType: 1 promo code, 2 invitation, 3 gift, 4 back office.</summary>
		public const int ORIGIN_PROMOCODE = 1;
		public const int ORIGIN_BACKOFFICE = 4;

		internal PendingItem(int itemId, int originType, string originData) {
			ItemId = itemId;
			Uuid = Guid.NewGuid().ToString();
			OriginType = originType;
			OriginData = originData ?? string.Empty;
		}

		public int ItemId { get; private set; }
		public string Uuid { get; private set; }
		public int OriginType { get; private set; }
		public string OriginData { get; private set; }
	}

	/// <summary>One POST to game/player/actions/: {"batchId":n,"actions":[...]} as the game sent it.</summary>
	public sealed class ActionBatch {
		internal ActionBatch(long playerId, int batchId, string json, JsonNode body) {
			PlayerId = playerId;
			BatchId = batchId;
			Json = json;
			Received = DateTime.UtcNow;
			List<JsonObject> actions = new List<JsonObject>();
			JsonArray array = body != null ? body["actions"] as JsonArray : null;
			if (array != null) {
				foreach (JsonNode action in array) {
					if (action is JsonObject) {
						actions.Add((JsonObject)action);
					}
				}
			}
			Actions = actions;
		}

		public long PlayerId { get; private set; }
		public int BatchId { get; private set; }
		/// <summary>The batch (the unityData JSON) as text.</summary>
		public string Json { get; private set; }
		public DateTime Received { get; private set; }
		public IReadOnlyList<JsonObject> Actions { get; private set; }
	}

	/// <summary>A credit pack of the store catalogue.</summary>
	internal sealed class Pack {
		public int Id;
		public string Code;
		public string Name;
		public string Description;
		public string ProductId;
		public int Money;
		public int Love;
		public double Price;
		public string Currency = "EUR";
	}

	/// <summary>A purchase the server validated.</summary>
	internal sealed class Transaction {
		public string Code;
		public long PlayerId;
		public Pack Pack;
		public string Store;
		public string OrderId;
		public DateTime Created;
	}
}
