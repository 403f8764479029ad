// Stand-in for the game's server (its game web services and its static resource host), on 127.0.0.1 only.
// It answers every call the game makes, in the game's formats: JSON answers with the envelope "type" (0 ok,
// 2 data error with error_code / error_message, 4 not authenticated) and binary records as base64 strings
// (Records.cs), and it serves data/ under /res/ (GameData.cs; audio/ also at the root, as asked before the
// configuration answer). What it keeps lives while it runs:
// - facebook/rest/configuration (any host: the game's WWW sends every host here) points the game at itself;
// - game/account/mobile/uuid/ gives a new uuid; game/account/authenticate/{mobile,fbmobile,fbcanvas} sign in
//   one account per uuid / Facebook id (from the Facebook stand-in's token "local-token-<id>") / GAS player
//   URI and open a session (the "sessionId" that every later game/ call carries);
// - game/player: the session's player, new (start money and love of gdModel, one room with gdModel's
//   startItems, blank name so the first run creates the character, the privilege bits of GAME_PRIVILEGES) until game/resetgdplayer/ drops it; game/player/friend/<id> and
//   game/linkfriend/<facebook id>: the players of the friends named by FB_FRIENDS (default the Facebook
//   stand-in's "100002:Friend One,100003:Friend Two"), each with a room and some furniture, or any account;
// - game/player/actions/: batches recorded (ActionBatches), the character's name, state bits and appearance
//   kept (so the next launch loads the character made in the first run), the rooms bought and their
//   construction kept (sent back in the map and the pending rooms until actionFinishRoom), a men-in-grey cash-out (wallet,
//   state MEN_IN_GREY only: the next start is a first run), answered {"type":0};
// - store: game/transaction/products/ (2 packs), purchase/{gplay,ios,gas}/ (only a receipt that billing
//   marked paid: a store JSON with "purchaseState":0, its orderId and a catalogue productId; anything else
//   is refused), purchaseretry/ (nothing pending), transactiondetails/<code>;
// - game/consumecode/<code> (GIFT, FRIEND, DEPLETED; each once a player), game/facebook/validaterequests,
//   game/facebook/ogbonus/<id>, game/mail/friendrequest/, game/account/mobile/facebook/migrate/.
// Unknown paths answer 404.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

namespace GameServer {
	public sealed class Server : IDisposable {
		private const int FIRST_FRIEND_ID = 101;
		private const int FIRST_ACCOUNT_ID = 1001;
		// PMState bit MEN_IN_GREY
		private const int STATE_MEN_IN_GREY = 1 << 13;
		private const string DEFAULT_FRIENDS = "100002:Friend One,100003:Friend Two";
		private const string FACEBOOK_TOKEN_PREFIX = "local-token-";
		private const int ERROR_PLAYER_NOT_FOUND = 100001;
		private const int ERROR_FACEBOOK_ALREADY_LINKED = 8;
		private const int GIFT_SUCCESS = 0;
		private const int GIFT_PLAYER_NOT_FOUND = 2;

		private static readonly string[] PLAYER_KEYS = {
			"character", "friendlist_list", "items_arr", "general", "items_arr_fid_list", "mapinfo_0_mlist",
			"map_pendingrooms_mlist", "stoslots_mlist", "supslots_mlist", "mailbox_mlist", "itemsweight_mlist",
			"clothesweight_list", "mission_mlist", "objectiveparams_mlist", "achievement_list", "box_list",
			"fidtoplatformid_list", "scenario", "scenariohs_list", "scenariohu_list", "disaster", "kits_list", "activ",
			"pendingitem_list", "dailyrewards", "invitations_list", "missionstatus_list"
		};

		private static readonly JsonSerializerOptions s_json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		private static readonly Pack[] CATALOGUE = {
			new Pack { Id = 1, Code = "pack_coins", Name = "txt_pack_coins", Description = "txt_pack_coins_desc", ProductId = "credits_pack_1", Money = 1000, Price = 0.99 },
			new Pack { Id = 2, Code = "pack_love", Name = "txt_pack_love", Description = "txt_pack_love_desc", ProductId = "credits_pack_2", Love = 20, Price = 4.99 },
		};

		private readonly object m_lock = new object();
		private int m_serving;
		private readonly TextWriter m_log;
		private readonly Dictionary<long, ServerPlayer> m_players = new Dictionary<long, ServerPlayer>();
		private readonly Dictionary<string, long> m_sessions = new Dictionary<string, long>();
		private readonly List<ActionBatch> m_batches = new List<ActionBatch>();
		private readonly List<Transaction> m_transactions = new List<Transaction>();
		private readonly Dictionary<string, int[]> m_openGraphBonuses = new Dictionary<string, int[]>();
		private long m_nextAccountId = FIRST_ACCOUNT_ID;
		private HttpListener m_listener;
		private Thread m_thread;

		/// <param name="log">Where each request is logged (one line); null for none.</param>
		public Server(TextWriter log = null) {
			m_log = log;
		}

		public int Port { get; private set; }

		/// <summary>"http://127.0.0.1:&lt;port&gt;/" once started.</summary>
		public string BaseUrl { get; private set; }

		public bool IsRunning { get { return m_listener != null && m_listener.IsListening; } }

		/// <summary>Every action batch received, in order.</summary>
		public IReadOnlyList<ActionBatch> ActionBatches {
			get { lock (m_lock) { return m_batches.ToArray(); } }
		}

		/// <summary>Every player kept: the known friends first, then the accounts.</summary>
		public IReadOnlyList<ServerPlayer> Players {
			get { lock (m_lock) { return m_players.Values.OrderBy(p => p.Id).ToArray(); } }
		}

		/// <summary>
		/// Test-only: the next answer to a game/ call whose path (after "game/") starts with this text carries
		/// the envelope type ForcedExitType instead of its own answer (error_code, error_message, retry_time 1000,
		/// version_error_code ForcedVersionErrorCode and version_error_message included); then it is cleared. Null: none.
		/// </summary>
		public string ForcedExitPath { get; set; }

		/// <summary>Test-only: the envelope type of the answer that ForcedExitPath forces.</summary>
		public int ForcedExitType { get; set; }

		/// <summary>Test-only: when above 0, the answer that ForcedExitPath forces is this HTTP status (a transport
		/// error) instead of an envelope.</summary>
		public int ForcedHttpStatus { get; set; }

		/// <summary>Test-only: the version_error_code of the answer that ForcedExitPath forces (1: no version; 3: an
		/// upgrade is needed).</summary>
		public int ForcedVersionErrorCode { get; set; } = 1;

		/// <summary>
		/// Test-only: called with each new account as it is made, before its data is sent (e.g. to give it a name
		/// and STATE_INITIALIZED so the game skips the first run, or other money). Null: none.
		/// </summary>
		public Action<ServerPlayer> NewAccountSetup { get; set; }

		/// <summary>
		/// Test-only: how far the server's clock runs ahead of the real one, as a later launch would find it (hours
		/// on: the game's time, a construction, the time away all go by it). Zero by default.
		/// </summary>
		public TimeSpan ClockAhead { get; set; }

		public ServerPlayer FindPlayer(long id) {
			lock (m_lock) {
				ServerPlayer player;
				return m_players.TryGetValue(id, out player) ? player : null;
			}
		}

		/// <summary>The player of a Facebook id: a known friend or an account signed in with Facebook.</summary>
		public ServerPlayer FindPlayerByFacebookId(string facebookId) {
			lock (m_lock) {
				return ByFacebookId(facebookId, true);
			}
		}

		/// <summary>Test-only: forgets a player, as if its account were deleted; later calls naming it are answered as for an unknown id.</summary>
		public void RemovePlayer(long id) {
			lock (m_lock) {
				m_players.Remove(id);
			}
		}

		/// <summary>
		/// Listens on 127.0.0.1:port (0: a free port). Reads FB_FRIENDS now to make the friends' players.
		/// </summary>
		public void Start(int port = 0) {
			if (m_listener != null) {
				throw new InvalidOperationException("already started");
			}
			lock (m_lock) {
				if (m_players.Count == 0) {
					MakeFriends();
				}
			}
			for (int attempt = 0; ; attempt++) {
				int tryPort = port != 0 ? port : FreePort();
				HttpListener listener = new HttpListener();
				listener.Prefixes.Add("http://127.0.0.1:" + tryPort + "/");
				try {
					listener.Start();
				}
				catch (HttpListenerException) {
					listener.Close();
					if (port != 0 || attempt >= 20) {
						throw;
					}
					continue;
				}
				m_listener = listener;
				Port = tryPort;
				break;
			}
			BaseUrl = "http://127.0.0.1:" + Port + "/";
			m_thread = new Thread(Listen) { IsBackground = true, Name = "GameServer" };
			m_thread.Start();
		}

		public void Stop() {
			HttpListener listener = m_listener;
			if (listener == null) {
				return;
			}
			m_listener = null;
			try {
				listener.Stop();
				listener.Close();
			}
			catch (ObjectDisposedException) {
			}
			if (m_thread != null && m_thread != Thread.CurrentThread) {
				m_thread.Join(5000);
			}
			m_thread = null;
			// the requests taken before the stop are done with (what they sent is kept) before it returns
			SpinWait.SpinUntil(() => Volatile.Read(ref m_serving) == 0, 5000);
		}

		public void Dispose() {
			Stop();
		}

		private static int FreePort() {
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			return port;
		}

		private void Listen() {
			HttpListener listener = m_listener;
			while (listener != null && listener.IsListening) {
				HttpListenerContext context;
				try {
					context = listener.GetContext();
				}
				catch (Exception) {
					break;
				}
				Interlocked.Increment(ref m_serving);
				ThreadPool.QueueUserWorkItem(_ => {
					try { Serve(context); } finally { Interlocked.Decrement(ref m_serving); }
				});
			}
		}

		// ---------------------------------------------------------------------------------------- HTTP

		private struct Answer {
			public int Status;
			public byte[] Body;
			public string ContentType;
		}

		private void Serve(HttpListenerContext context) {
			HttpListenerRequest request = context.Request;
			Answer answer;
			string body = string.Empty;
			try {
				using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8)) {
					body = reader.ReadToEnd();
				}
				answer = Route(request, body);
			}
			catch (Exception e) {
				answer = Text(500, "server error: " + e.Message);
				Log("error on " + request.Url + ": " + e);
			}
			Log(request.HttpMethod + " " + request.Url.PathAndQuery + " -> " + answer.Status + " (" + answer.Body.Length + " bytes)");
			try {
				HttpListenerResponse response = context.Response;
				response.StatusCode = answer.Status;
				response.ContentType = answer.ContentType;
				response.ContentLength64 = answer.Body.Length;
				response.OutputStream.Write(answer.Body, 0, answer.Body.Length);
				response.Close();
			}
			catch (Exception) {
			}
		}

		private void Log(string line) {
			if (m_log != null) {
				lock (m_log) {
					m_log.WriteLine(line);
				}
			}
		}

		private Answer Route(HttpListenerRequest request, string body) {
			string path = Uri.UnescapeDataString(request.Url.AbsolutePath).TrimStart('/');
			if (path.StartsWith("res/", StringComparison.Ordinal)) {
				return Static(path.Substring(4));
			}
			if (path.StartsWith("audio/", StringComparison.Ordinal)) {
				// a sound asked before the configuration answer, from the default resource host (no res/)
				return Static(path);
			}
			string route = path.TrimEnd('/');
			if (route.EndsWith("facebook/rest/configuration", StringComparison.Ordinal)) {
				return Json(Configuration());
			}
			if (route == "facebook/rest/transaction/transactionList") {
				return Json(NoTransactions());
			}
			if (!route.StartsWith("game/", StringComparison.Ordinal)) {
				return Text(404, "not found");
			}
			JsonNode data = Form(body);
			string session = request.QueryString["sessionId"];
			lock (m_lock) {
				string forced = ForcedExitPath;
				if (forced != null && route.Substring(5).StartsWith(forced, StringComparison.Ordinal)) {
					int status = ForcedHttpStatus;
					int versionErrorCode = ForcedVersionErrorCode;
					ForcedExitPath = null;
					if (status > 0) {
						return Text(status, "forced status " + status);
					}
					JsonObject exit = Error(ForcedExitType, ForcedExitType, "forced exit type " + ForcedExitType);
					exit["retry_time"] = 1000;
					exit["version_error_code"] = versionErrorCode;
					exit["version_error_message"] = "forced";
					return Json(exit);
				}
				JsonObject answer = Game(route.Substring(5), data, session);
				return answer != null ? Json(answer) : Text(404, "not found");
			}
		}

		private static Answer Static(string path) {
			if (path.StartsWith("meta/", StringComparison.Ordinal) && path.EndsWith(".zip", StringComparison.Ordinal)) {
				byte[] zip = GameData.ZippedMeta(path.Substring(5));
				return zip != null ? Bytes(zip, "application/zip") : Text(404, "no data file for " + path);
			}
			if (path.EndsWith(".unity3d", StringComparison.Ordinal)) {
				return Bytes(GameData.Bundle(path), "application/octet-stream");
			}
			return Text(404, "not found");
		}

		private static Answer Json(JsonObject json) {
			return new Answer { Status = 200, Body = Encoding.UTF8.GetBytes(json.ToJsonString(s_json)), ContentType = "application/json; charset=utf-8" };
		}

		private static Answer Bytes(byte[] bytes, string contentType) {
			return new Answer { Status = 200, Body = bytes, ContentType = contentType };
		}

		private static Answer Text(int status, string text) {
			return new Answer { Status = status, Body = Encoding.UTF8.GetBytes(text), ContentType = "text/plain; charset=utf-8" };
		}

		/// <summary>The POST body: the form field unityData (or a bare JSON object), parsed; null when none.</summary>
		private static JsonNode Form(string body) {
			string json = null;
			if (body.TrimStart().StartsWith("{", StringComparison.Ordinal)) {
				json = body;
			}
			else {
				foreach (string pair in body.Split('&')) {
					int equal = pair.IndexOf('=');
					if (equal > 0 && WebUtility.UrlDecode(pair.Substring(0, equal)) == "unityData") {
						json = WebUtility.UrlDecode(pair.Substring(equal + 1));
					}
				}
			}
			if (string.IsNullOrEmpty(json)) {
				return null;
			}
			try {
				return JsonNode.Parse(json);
			}
			catch (JsonException) {
				return null;
			}
		}

		// ---------------------------------------------------------------------------------------- JSON

		private long Now() {
			return DateTimeOffset.UtcNow.Add(ClockAhead).ToUnixTimeSeconds();
		}

		private static JsonObject Ok() {
			return new JsonObject { ["type"] = 0 };
		}

		private static JsonObject Error(int type, int code, string message) {
			return new JsonObject { ["type"] = type, ["error_code"] = code, ["error_message"] = message };
		}

		private static JsonObject NotAuthenticated() {
			return Error(4, 4, "not authenticated");
		}

		private static string Field(JsonNode data, string key) {
			JsonNode value = data != null && data is JsonObject ? data[key] : null;
			if (value == null) {
				return string.Empty;
			}
			JsonValue scalar = value as JsonValue;
			string text;
			return scalar != null && scalar.TryGetValue(out text) ? text : value.ToJsonString();
		}

		private static int Number(JsonNode data, string key, int defaultValue) {
			double value;
			return double.TryParse(Field(data, key), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? (int)value : defaultValue;
		}

		// ---------------------------------------------------------------------------------------- players

		private void MakeFriends() {
			string setting = Environment.GetEnvironmentVariable("FB_FRIENDS");
			long id = FIRST_FRIEND_ID;
			foreach (string entry in (string.IsNullOrEmpty(setting) ? DEFAULT_FRIENDS : setting).Split(',')) {
				string[] idName = entry.Split(new char[] { ':' }, 2);
				string facebookId = idName[0].Trim();
				if (facebookId.Length == 0) {
					continue;
				}
				ServerPlayer friend = NewPlayer(id++, true);
				friend.FacebookId = facebookId;
				friend.Name = idName.Length > 1 ? idName[1].Trim() : facebookId;
				friend.Level = 3;
				friend.StateBits = Records.STATE_INITIALIZED;
				m_players[friend.Id] = friend;
			}
		}

		/// <summary>A new player: gdModel's start money and love (its room and furniture come from the data when sent).</summary>
		private ServerPlayer NewPlayer(long id, bool isFriend) {
			ServerPlayer player = new ServerPlayer(m_lock, id, isFriend);
			int money, love;
			GameData.StartCurrencies(out money, out love);
			player.Name = string.Empty;
			player.Level = 1;
			player.Money = money;
			player.Love = love;
			player.LastActionTime = Now();
			return player;
		}

		private ServerPlayer NewAccount() {
			ServerPlayer player = NewPlayer(m_nextAccountId++, false);
			m_players[player.Id] = player;
			// GAME_PRIVILEGES: the "general" privilege bits granted to new accounts (1 GD force, 2 QA), as the
			// real server grants them to its staff's accounts; default 0, a plain player.
			int privileges;
			if (int.TryParse(Environment.GetEnvironmentVariable("GAME_PRIVILEGES"), NumberStyles.Integer, CultureInfo.InvariantCulture, out privileges)) {
				player.Privileges = privileges;
			}
			if (NewAccountSetup != null) {
				NewAccountSetup(player);
			}
			return player;
		}

		private ServerPlayer ByFacebookId(string facebookId, bool withFriends) {
			if (string.IsNullOrEmpty(facebookId)) {
				return null;
			}
			return m_players.Values.Where(p => p.FacebookId == facebookId && (withFriends || !p.IsFriend)).OrderBy(p => p.IsFriend ? 1 : 0).FirstOrDefault();
		}

		private ServerPlayer SessionPlayer(string session) {
			long id;
			ServerPlayer player;
			if (session != null && m_sessions.TryGetValue(session, out id) && m_players.TryGetValue(id, out player)) {
				return player;
			}
			return null;
		}

		/// <summary>The friends listed in a player's data: those it added, and for a Facebook account every known friend.</summary>
		private List<ServerPlayer> FriendsOf(ServerPlayer player) {
			List<ServerPlayer> friends = new List<ServerPlayer>();
			if (player.IsFriend) {
				return friends;
			}
			foreach (ServerPlayer other in m_players.Values.OrderBy(p => p.Id)) {
				bool isFriend = player.m_friendIds.Contains(other.Id) || (other.IsFriend && !string.IsNullOrEmpty(player.FacebookId));
				if (other != player && isFriend) {
					friends.Add(other);
				}
			}
			return friends;
		}

		/// <summary>A character's appearance (Records.Character): a new one's first face items, then what the game sent.</summary>
		private static int[] Look(ServerPlayer player) {
			int[] face = GameData.FaceItems();
			int[] look = new int[11];
			look[3] = face[0];
			look[5] = face[1];
			look[7] = face[2];
			look[9] = face[3];
			look[8] = face[4];
			foreach (KeyValuePair<int, int> change in player.m_appearance) {
				if (change.Key >= 0 && change.Key < look.Length) {
					look[change.Key] = change.Value;
				}
			}
			return look;
		}

		/// <summary>The game/player document (WSRequestDataPlayer): every one of the 27 keys, "" when absent.</summary>
		private JsonObject PlayerDocument(ServerPlayer player, bool main) {
			long now = Now();
			JsonObject records = new JsonObject();
			foreach (string key in PLAYER_KEYS) {
				records[key] = string.Empty;
			}
			int[] gaugeMax = GameData.GaugeMax();
			int[] gauges = player.Gauges ?? new int[] { gaugeMax[0], 0, gaugeMax[2], gaugeMax[3], gaugeMax[4] };
			records["character"] = Records.Character(player.Name, player.Level, 0, player.StateBits, gauges, gaugeMax, player.LastActionTime, Look(player));
			int floorItem, roomItem;
			List<int> furniture;
			GameData.Items(out floorItem, out roomItem, out furniture);
			records["mapinfo_0_mlist"] = Records.Map(roomItem, floorItem, player.IsFriend ? null : player.m_rooms);
			if (!player.IsFriend && player.m_rooms.Any(r => !r.Built)) {
				records["map_pendingrooms_mlist"] = Records.Constructions(player.m_rooms.Where(r => !r.Built).ToList());
			}
			if (player.IsFriend && furniture.Count > 0) {
				// a friend's home: some furniture in room 1 (cells 2..13), away from its middle where the character stands
				int[,] places = { { 3, 3 }, { 9, 3 }, { 3, 9 } };
				List<PlacedItem> placed = new List<PlacedItem>();
				for (int i = 0; i < furniture.Count && i < places.GetLength(0); i++) {
					placed.Add(new PlacedItem(furniture[(int)(player.Id + i) % furniture.Count], places[i, 0], places[i, 1]));
				}
				string items, freeIds;
				Records.Items(placed, out items, out freeIds);
				records["items_arr"] = items;
				records["items_arr_fid_list"] = freeIds;
			}
			else if (!player.IsFriend) {
				// an account's home: gdModel's start furniture, and the items it holds with no place
				List<PlacedItem> placed = GameData.StartItems();
				foreach (int itemId in player.UnplacedItems) {
					placed.Add(new PlacedItem(itemId, 0, 0, PlacedItem.NO_PLACE));
				}
				if (placed.Count > 0) {
					string items, freeIds;
					Records.Items(placed, out items, out freeIds);
					records["items_arr"] = items;
					records["items_arr_fid_list"] = freeIds;
					// no container slots: the client puts the clothes (always stocked) in the wardrobe
					records["stoslots_mlist"] = RecordWriter.List(0).ToBase64();
					// the boxed ones: their instance ids (an item's position in items_arr, the first being 1)
					List<int> boxed = new List<int>();
					for (int i = 0; i < placed.Count; i++) {
						if (placed[i].Location != PlacedItem.NO_PLACE && player.BoxedItems.Contains(placed[i].ItemId)) boxed.Add(i + 1);
					}
					if (boxed.Count > 0) {
						RecordWriter box = RecordWriter.List(boxed.Count);
						foreach (int id in boxed) box.I(id);
						records["box_list"] = box.ToBase64();
					}
				}
			}
			List<ServerPlayer> friends = FriendsOf(player);
			if (friends.Count > 0) {
				records["friendlist_list"] = Records.FriendList(friends, now);
				List<ServerPlayer> onFacebook = friends.Where(f => !string.IsNullOrEmpty(f.FacebookId)).ToList();
				if (!string.IsNullOrEmpty(player.FacebookId) && onFacebook.Count > 0) {
					records["fidtoplatformid_list"] = Records.FacebookIds(onFacebook);
				}
			}
			if (main) {
				records["general"] = Records.General(player.Love, player.Money, player.LastBatchId, player.LastActionTime, player.Privileges);
				if (player.m_pendingItems.Count > 0) {
					records["pendingitem_list"] = Records.PendingItems(player.m_pendingItems);
				}
				if (player.DailyRewardTime > 0) {
					records["dailyrewards"] = new RecordWriter().L(player.DailyRewardTime).C(player.DailyRewardDays).ToBase64();
				}
				if (player.DisasterInMotion) {
					records["disaster"] = Records.Disaster(player.DisasterType, player.DisasterSourceId, player.LastActionTime);
				}
			}
			JsonObject document = Ok();
			document["time"] = now;
			document["player"] = records;
			return document;
		}

		// ---------------------------------------------------------------------------------------- routes

		private JsonObject Configuration() {
			JsonObject answer = Ok();
			answer["baseUrl"] = BaseUrl;
			answer["staticUrl"] = BaseUrl + "res/";
			answer["gasUrl"] = BaseUrl + "gas/";
			answer["openGraphUrl"] = BaseUrl;
			answer["time"] = Now();
			return answer;
		}

		private static JsonObject NoTransactions() {
			JsonObject answer = Ok();
			answer["transactionsStatusData"] = string.Empty;
			answer["nbTransactionsSucceeded"] = 0;
			answer["nbTransactionsFailed"] = 0;
			answer["transactionData"] = RecordWriter.List(0).ToBase64();
			return answer;
		}

		/// <summary>A "game/..." route (without "game/"); null for an unknown one. Sign-in and the catalogue need no session.</summary>
		private JsonObject Game(string route, JsonNode data, string session) {
			string[] parts = route.Split('/');
			switch (route) {
				case "account/mobile/uuid":
					return new JsonObject { ["type"] = 0, ["uuid"] = Guid.NewGuid().ToString() };
				case "account/authenticate/mobile":
					return Authenticate(Field(data, "uuid"), null, null);
				case "account/authenticate/fbmobile":
					return Authenticate(null, FacebookIdOf(Field(data, "fb-accessToken")), null);
				case "account/authenticate/fbcanvas":
					return Authenticate(null, null, Field(data, "gasPlayerURI"));
				case "transaction/products":
					return Products();
			}
			Func<ServerPlayer, JsonObject> handler = Handler(route, parts, data);
			if (handler == null) {
				return null;
			}
			ServerPlayer player = SessionPlayer(session);
			return player != null ? handler(player) : NotAuthenticated();
		}

		/// <summary>The handler of a route that needs the session's player; null for an unknown route.</summary>
		private Func<ServerPlayer, JsonObject> Handler(string route, string[] parts, JsonNode data) {
			string last = parts[parts.Length - 1];
			if (parts.Length == 3 && parts[0] == "player" && parts[1] == "friend") {
				return player => {
					long id;
					ServerPlayer friend = long.TryParse(last, out id) ? FindPlayerLocked(id) : null;
					return friend != null ? PlayerDocument(friend, false) : Error(2, ERROR_PLAYER_NOT_FOUND, "player not found");
				};
			}
			if (parts.Length == 2 && parts[0] == "linkfriend") {
				return player => LinkFriend(player, last);
			}
			if (parts.Length == 2 && parts[0] == "consumecode") {
				return player => ConsumeCode(player, last);
			}
			if (parts.Length == 3 && parts[0] == "facebook" && parts[1] == "ogbonus") {
				return player => OpenGraphBonus(player, last, data);
			}
			if (parts.Length == 3 && parts[0] == "transaction" && parts[1] == "transactiondetails") {
				return player => TransactionDetails(player, last);
			}
			switch (route) {
				case "player":
					return player => PlayerDocument(player, true);
				case "player/actions":
					return player => Actions(player, data);
				case "facebook/validaterequests":
					return player => ValidateRequests(data);
				case "mail/friendrequest":
					return player => Ok();
				case "resetgdplayer":
					return DropPlayer;
				case "account/mobile/facebook/migrate":
					return player => Migrate(player, FacebookIdOf(Field(data, "fb-accessToken")));
				case "transaction/purchase/gplay":
					return player => Purchase(player, "gplay", data, 505);
				case "transaction/purchase/ios":
					return player => Purchase(player, "ios", data, 604);
				case "transaction/purchase/gas":
					return player => Purchase(player, "gas", data, 406);
				case "transaction/purchaseretry":
					return player => NoTransactions();
			}
			return null;
		}

		private ServerPlayer FindPlayerLocked(long id) {
			ServerPlayer player;
			return m_players.TryGetValue(id, out player) ? player : null;
		}

		/// <summary>The Facebook id carried by a token of the Facebook stand-in ("local-token-&lt;id&gt;"); null otherwise.</summary>
		private static string FacebookIdOf(string token) {
			if (token != null && token.StartsWith(FACEBOOK_TOKEN_PREFIX, StringComparison.Ordinal) && token.Length > FACEBOOK_TOKEN_PREFIX.Length) {
				return token.Substring(FACEBOOK_TOKEN_PREFIX.Length);
			}
			return null;
		}

		/// <summary>Signs in the account of a uuid, a Facebook id or a GAS player URI, made at its first sign-in.</summary>
		private JsonObject Authenticate(string uuid, string facebookId, string gasPlayerUri) {
			ServerPlayer player;
			if (!string.IsNullOrEmpty(uuid)) {
				player = m_players.Values.FirstOrDefault(p => p.Uuid == uuid);
				if (player == null) {
					player = NewAccount();
					player.Uuid = uuid;
				}
			}
			else if (!string.IsNullOrEmpty(facebookId)) {
				player = ByFacebookId(facebookId, false);
				if (player == null) {
					player = NewAccount();
					player.FacebookId = facebookId;
				}
			}
			else if (!string.IsNullOrEmpty(gasPlayerUri)) {
				player = m_players.Values.FirstOrDefault(p => p.GasPlayerUri == gasPlayerUri);
				if (player == null) {
					player = NewAccount();
					player.GasPlayerUri = gasPlayerUri;
				}
			}
			else {
				return Error(2, 1, "no credentials");
			}
			string session = Guid.NewGuid().ToString("N");
			m_sessions[session] = player.Id;
			JsonObject answer = Ok();
			answer["playerId"] = player.Id.ToString(CultureInfo.InvariantCulture);
			answer["sessionId"] = session;
			answer["metadataVersion"] = string.Empty;
			answer["fenvidorType"] = 2;
			answer["time"] = Now();
			return answer;
		}

		/// <summary>Links the session's account to a Facebook id that no other account has.</summary>
		private JsonObject Migrate(ServerPlayer player, string facebookId) {
			if (string.IsNullOrEmpty(facebookId)) {
				return Error(2, 1, "facebook token refused");
			}
			ServerPlayer owner = ByFacebookId(facebookId, false);
			if (owner != null && owner != player) {
				return Error(2, ERROR_FACEBOOK_ALREADY_LINKED, "facebook account already linked");
			}
			player.FacebookId = facebookId;
			return Ok();
		}

		/// <summary>Drops the session's player: the next game/player gets a new one (same account).</summary>
		private JsonObject DropPlayer(ServerPlayer player) {
			ServerPlayer fresh = NewPlayer(player.Id, false);
			fresh.Uuid = player.Uuid;
			fresh.FacebookId = player.FacebookId;
			fresh.GasPlayerUri = player.GasPlayerUri;
			fresh.Privileges = player.Privileges;
			m_players[player.Id] = fresh;
			return Ok();
		}

		/// <summary>
		/// Records the batch; the batch id is what general gives back (the game goes on at the next one). A
		/// pending item used or deleted (actionType 215 / 219 with its uuid) leaves the mailbox; a disaster
		/// started (1200) is kept until its end (1201).
		/// </summary>
		private JsonObject Actions(ServerPlayer player, JsonNode data) {
			if (data == null) {
				return Error(2, 1, "no action batch");
			}
			int batchId = Number(data, "batchId", -1);
			ActionBatch batch = new ActionBatch(player.Id, batchId, data.ToJsonString(s_json), data);
			m_batches.Add(batch);
			if (batchId > player.LastBatchId) {
				player.LastBatchId = batchId;
			}
			player.LastActionTime = Now();
			foreach (JsonObject action in batch.Actions) {
				int type = Number(action, "actionType", 0);
				if (type == 215 || type == 219) {
					string uuid = Field(action, "uuid");
					player.m_pendingItems.RemoveAll(item => item.Uuid == uuid);
				}
				else if (type == 107) {
					// actionSetName: the character made in the first run
					string name = Field(action, "name");
					if (name.Length > 0) {
						player.Name = name;
						player.m_cashedOut = false;
					}
				}
				else if (type == 1001) {
					// actionCallMenInGrey: the player cashed out (the wallet the game counted) and starts over: the next
					// start runs the first run again (no name, MEN_IN_GREY only, INITIALIZED cleared) in a default home
					player.Money = Number(action, "money", player.Money);
					player.Love = Number(action, "love", player.Love);
					player.StateBits = STATE_MEN_IN_GREY;
					player.Name = string.Empty;
					player.m_appearance.Clear();
					player.m_rooms.Clear();
					player.m_cashedOut = true;
				}
				else if (type == 300) {
					// actionBuyRoom: the room kept for the next launches, its construction started now
					KeptRoom room = new KeptRoom {
						Id = Number(action, "roomid", 0), ItemId = Number(action, "metaid", 0),
						X = Number(action, "qx", 0), Y = Number(action, "qy", 0),
						SizeX = Number(action, "sizeX", 0), SizeY = Number(action, "sizeY", 0), BuildStart = Now()
					};
					GameData.RoomBuild(room.ItemId, out room.BuildMinutes, out room.PriceToFinish, out room.MaxHelpers);
					player.m_rooms.Add(room);
				}
				else if (type == 1500) {
					// actionFinishRoom: its construction is over
					int roomId = Number(action, "roomid", -1);
					foreach (KeptRoom room in player.m_rooms.Where(r => r.Id == roomId)) {
						room.Built = true;
					}
				}
				else if (type == 1200 || type == 1201) {
					// actionDisasterStart / actionDisasterStop: the disaster running, sent back in "disaster"
					player.DisasterInMotion = type == 1200;
					player.DisasterType = Number(action, "type", 0);
					player.DisasterSourceId = Number(action, "sourceId", 0);
				}
				else if (type == 216) {
					// actionAddDailyReward: the day's reward taken, sent back in "dailyrewards"
					player.DailyRewardTime = Now();
					player.DailyRewardDays = Number(action, "days", 0);
				}
				else if (type == 105) {
					// actionSetStates: the character's state bits (INITIALIZED once it is made)
					int bits = Number(action, "bitset", player.StateBits);
					player.StateBits = player.m_cashedOut ? bits & ~ServerPlayer.STATE_INITIALIZED : bits;
				}
				else if (type == 111 || type == 104) {
					// actionInitPhysicalAttr / actionSetPhysicAttr: the appearance chosen
					JsonArray changes = action["changes"] as JsonArray;
					foreach (JsonNode change in changes ?? new JsonArray()) {
						player.m_appearance[Number(change, "type", -1)] = Number(change, "value", 0);
					}
				}
			}
			return Ok();
		}

		private JsonObject LinkFriend(ServerPlayer player, string facebookId) {
			ServerPlayer friend = ByFacebookId(facebookId, true);
			if (friend == null || friend == player) {
				return Error(2, ERROR_PLAYER_NOT_FOUND, "player not found");
			}
			if (!player.m_friendIds.Contains(friend.Id)) {
				player.m_friendIds.Add(friend.Id);
			}
			JsonObject answer = Ok();
			answer["bin"] = Convert.ToBase64String(Records.Friend(friend, Now()));
			return answer;
		}

		/// <summary>
		/// Codes, each usable once by a player (then -3): GIFT (type 1) puts two furniture items of Items in
		/// the mailbox (dated today in the game's chunk format, as its invites are), FRIEND (type 0) makes the
		/// first known friend a friend, DEPLETED is used up (-2); any other code is unknown (-1). The pending
		/// items sent are the player's whole list (the game replaces its own with it).
		/// </summary>
		private JsonObject ConsumeCode(ServerPlayer player, string code) {
			string key = code.Trim().ToUpperInvariant();
			JsonObject answer = Ok();
			if (key == "DEPLETED") {
				answer["code_type"] = -2;
				return answer;
			}
			if (key != "GIFT" && key != "FRIEND") {
				answer["code_type"] = -1;
				return answer;
			}
			if (player.m_usedCodes.Contains(key)) {
				answer["code_type"] = -3;
				return answer;
			}
			if (key == "GIFT") {
				int floorItem, roomItem;
				List<int> furniture;
				GameData.Items(out floorItem, out roomItem, out furniture);
				foreach (int itemId in furniture.Take(2)) {
					player.m_pendingItems.Add(new PendingItem(itemId, PendingItem.ORIGIN_PROMOCODE, "B" + DateTime.Today.ToString("yyMMdd") + ";C;H0;J0"));
				}
				player.m_usedCodes.Add(key);
				answer["code_type"] = 1;
				answer["pendingItemsData"] = Records.PendingItems(player.m_pendingItems);
				return answer;
			}
			ServerPlayer friend = m_players.Values.Where(p => p.IsFriend).OrderBy(p => p.Id).FirstOrDefault();
			if (friend == null || player.m_friendIds.Contains(friend.Id) || FriendsOf(player).Contains(friend)) {
				answer["code_type"] = -3;
				return answer;
			}
			player.m_friendIds.Add(friend.Id);
			player.m_usedCodes.Add(key);
			answer["code_type"] = 0;
			answer["code_data"] = Convert.ToBase64String(Records.Friend(friend, Now()));
			return answer;
		}

		/// <summary>
		/// Gifts and invitations sent through Facebook requests: each becomes a pending item of the player with
		/// the Facebook id "to"; the answer gives each id its GIFT_REQUESTCODE (0, or 2 for nobody known).
		/// </summary>
		private JsonObject ValidateRequests(JsonNode data) {
			JsonObject results = new JsonObject();
			JsonArray requests = data != null && data is JsonObject ? data["requests"] as JsonArray : null;
			if (requests != null) {
				foreach (JsonNode request in requests) {
					string to = Field(request, "to");
					ServerPlayer recipient = ByFacebookId(to, true);
					if (recipient != null) {
						recipient.m_pendingItems.Add(new PendingItem(Number(request, "metaItemId", 0), Number(request, "originType", 3), Field(request, "originData")));
					}
					if (to.Length > 0) {
						results[to] = recipient != null ? GIFT_SUCCESS : GIFT_PLAYER_NOT_FOUND;
					}
				}
			}
			JsonObject answer = Ok();
			answer["facebookIds"] = results;
			return answer;
		}

		/// <summary>
		/// POST {"itemId","itemCount"}: creates the bonus of an Open Graph action. GET: gives the bonus of the
		/// action once to the player (as pending items) and answers its whole pending list.
		/// </summary>
		private JsonObject OpenGraphBonus(ServerPlayer player, string actionId, JsonNode data) {
			if (data != null) {
				m_openGraphBonuses[actionId] = new int[] { Number(data, "itemId", 0), Math.Max(1, Number(data, "itemCount", 1)) };
				return Ok();
			}
			int[] bonus;
			if (m_openGraphBonuses.TryGetValue(actionId, out bonus) && player.m_takenBonuses.Add(actionId)) {
				for (int i = 0; i < bonus[1]; i++) {
					player.m_pendingItems.Add(new PendingItem(bonus[0], PendingItem.ORIGIN_BACKOFFICE, "og:" + actionId));
				}
			}
			JsonObject answer = Ok();
			answer["pendingItemsData"] = Records.PendingItems(player.m_pendingItems);
			return answer;
		}

		private static JsonObject Products() {
			JsonArray list = new JsonArray();
			foreach (Pack pack in CATALOGUE) {
				JsonObject product = new JsonObject {
					["id"] = pack.Id,
					["code"] = pack.Code,
					["i18nName"] = pack.Name,
					["i18nDescription"] = pack.Description,
					["status"] = 1,
					["data"] = new JsonObject {
						["0"] = new JsonObject {
							["imsoinlove"] = pack.Love.ToString(CultureInfo.InvariantCulture),
							["money"] = pack.Money.ToString(CultureInfo.InvariantCulture),
							["promoPercent"] = "0",
							["bannerType"] = "-1"
						},
						["2"] = new JsonObject { ["packetId"] = pack.Code },
						["3"] = new JsonObject { ["productId"] = pack.ProductId },
						["4"] = new JsonObject { ["productId"] = pack.ProductId }
					}
				};
				// Each entry is the product itself: the game's list reader hands it over as the element's "0".
				list.Add(product);
			}
			JsonObject answer = Ok();
			answer["productList"] = list;
			return answer;
		}

		/// <summary>
		/// The receipt billing marked paid: receiptData is (base64 of) the store's JSON with "purchaseState":0,
		/// an orderId (the request's, when it gives one) and a productId of the catalogue. The GAS store sends
		/// no receipt, so it is always refused.
		/// </summary>
		private static Pack PaidPack(JsonNode data, out string orderId) {
			orderId = null;
			string receipt = Field(data, "receiptData");
			if (receipt.Length == 0) {
				return null;
			}
			JsonNode store = null;
			try {
				store = JsonNode.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(receipt)));
			}
			catch (Exception) {
				try {
					store = JsonNode.Parse(receipt);
				}
				catch (Exception) {
					return null;
				}
			}
			string state = Field(store, "purchaseState");
			orderId = Field(store, "orderId");
			string requested = Field(data, "orderId");
			string productId = Field(store, "productId");
			if (state != "0" || orderId.Length == 0 || (requested.Length > 0 && requested != orderId)) {
				return null;
			}
			return CATALOGUE.FirstOrDefault(p => p.ProductId == productId);
		}

		/// <summary>
		/// A paid purchase is credited to the player and answered with its transaction (consumed); the same
		/// order again gets its transaction back, not consumed; anything else is refused (type 2).
		/// </summary>
		private JsonObject Purchase(ServerPlayer player, string store, JsonNode data, int refusal) {
			string orderId = null;
			Pack pack = store != "gas" ? PaidPack(data, out orderId) : null;
			if (pack == null) {
				JsonObject refused = Error(2, refusal, "purchase not paid");
				refused["transactionCode"] = string.Empty;
				return refused;
			}
			Transaction transaction = m_transactions.FirstOrDefault(t => t.Store == store && t.OrderId == orderId);
			bool isNew = transaction == null;
			if (isNew) {
				transaction = new Transaction { Code = Guid.NewGuid().ToString(), PlayerId = player.Id, Pack = pack, Store = store, OrderId = orderId, Created = DateTime.UtcNow };
				m_transactions.Add(transaction);
				player.Money += pack.Money;
				player.Love += pack.Love;
			}
			List<KeyValuePair<string, int[]>> entries = new List<KeyValuePair<string, int[]>>();
			if (pack.Money > 0) {
				entries.Add(new KeyValuePair<string, int[]>(transaction.Code, new int[] { 1, pack.Money }));
			}
			if (pack.Love > 0) {
				entries.Add(new KeyValuePair<string, int[]>(transaction.Code, new int[] { 2, pack.Love }));
			}
			JsonObject answer = Ok();
			answer["transactionCode"] = transaction.Code;
			answer["transactionConsumed"] = isNew ? 1 : 0;
			answer["nbTransactionsSucceeded"] = isNew ? 1 : 0;
			answer["nbTransactionsFailed"] = 0;
			answer["transactionData"] = Records.Transactions(entries);
			return answer;
		}

		private JsonObject TransactionDetails(ServerPlayer player, string code) {
			Transaction transaction = m_transactions.FirstOrDefault(t => t.Code == code && t.PlayerId == player.Id);
			if (transaction == null) {
				return Error(2, 404, "transaction not found");
			}
			Pack pack = transaction.Pack;
			string date = transaction.Created.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
			JsonObject blocks = new JsonObject {
				["0"] = new JsonObject {
					["imsoinlove"] = pack.Love.ToString(CultureInfo.InvariantCulture),
					["money"] = pack.Money.ToString(CultureInfo.InvariantCulture)
				}
			};
			int platform;
			if (transaction.Store == "gplay") {
				platform = 4;
				blocks["4"] = new JsonObject { ["orderId"] = transaction.OrderId, ["productId"] = pack.ProductId };
			}
			else if (transaction.Store == "ios") {
				platform = 3;
				blocks["3"] = new JsonObject { ["orderId"] = transaction.OrderId, ["productId"] = pack.ProductId };
			}
			else {
				platform = 2;
				blocks["2"] = new JsonObject { ["orderId"] = transaction.OrderId, ["packetId"] = pack.Code };
			}
			JsonObject answer = Ok();
			answer["transaction"] = new JsonObject {
				["code"] = transaction.Code,
				["status"] = 1,
				["creationDate"] = date,
				["modificationDate"] = date,
				["price"] = pack.Price,
				["currency"] = pack.Currency,
				["platform"] = platform,
				["product"] = new JsonObject { ["id"] = pack.Id, ["code"] = pack.Code, ["i18nName"] = pack.Name, ["i18nDescription"] = pack.Description },
				["data"] = blocks
			};
			return answer;
		}
	}
}
