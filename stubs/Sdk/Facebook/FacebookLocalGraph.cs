// Part of the Facebook SDK stand-in (see FB.cs): the local user, the friends and the app requests, and the
// Graph API answers built from them, in Graph API JSON.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace Facebook {
	internal static class FacebookLocalGraph {
		private const string DEFAULT_USER_ID = "100001";
		private const string DEFAULT_USER_NAME = "Local Player";
		private const string DEFAULT_FRIENDS = "100002:Friend One,100003:Friend Two";
		private const string DEFAULT_APP_ID = "YOUR_FACEBOOK_APP_ID_DEV";
		private const string GRAPH_URL = "https://graph.facebook.com/";

		private class AppRequestRecord {
			public string id;
			public string fromId;
			public string fromName;
			public string toId;
			public string toName;
			public string message;
			public string data;
			public string title;
			public DateTime createdTime;
		}

		public static string UserId = DEFAULT_USER_ID;
		public static string AppId = DEFAULT_APP_ID;
		private static string userName = DEFAULT_USER_NAME;
		private static readonly List<KeyValuePair<string, string>> friends = new List<KeyValuePair<string, string>>();
		// ids of the friends who have not installed the game (FB_FRIENDS_WITHOUT_APP)
		private static readonly List<string> withoutApp = new List<string>();
		private static readonly List<AppRequestRecord> requests = new List<AppRequestRecord>();
		private static long nextObjectId = 700000000000001L;

		public static void ReadSettings() {
			UserId = Setting("FB_USER_ID", DEFAULT_USER_ID);
			userName = Setting("FB_USER_NAME", DEFAULT_USER_NAME);
			AppId = Setting("FB_APP_ID", DEFAULT_APP_ID);
			friends.Clear();
			withoutApp.Clear();
			ReadFriends(Setting("FB_FRIENDS", DEFAULT_FRIENDS), false);
			ReadFriends(Setting("FB_FRIENDS_WITHOUT_APP", string.Empty), true);
		}

		private static void ReadFriends(string setting, bool noApp) {
			foreach (string entry in setting.Split(',')) {
				string[] idName = entry.Split(new char[] { ':' }, 2);
				string id = idName[0].Trim();
				if (id.Length > 0) {
					friends.Add(new KeyValuePair<string, string>(id, idName.Length > 1 ? idName[1].Trim() : id));
					if (noApp) {
						withoutApp.Add(id);
					}
				}
			}
		}

		private static string Setting(string name, string defaultValue) {
			string value = Environment.GetEnvironmentVariable(name);
			return string.IsNullOrEmpty(value) ? defaultValue : value;
		}

		/// <summary>Name of the local user or of a friend; empty for an id nobody has.</summary>
		public static string NameOf(string id) {
			if (id == UserId) {
				return userName;
			}
			foreach (KeyValuePair<string, string> friend in friends) {
				if (friend.Key == id) {
					return friend.Value;
				}
			}
			return string.Empty;
		}

		private static bool IsKnown(string id) {
			return id == UserId || NameOf(id).Length > 0;
		}

		private static string NewObjectId() {
			return (nextObjectId++).ToString(CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Keeps one request per recipient, with the id "<request>_<recipient>" as the Graph API gives it, and
		/// answers {"request":"<request>","to":["<recipient>",...]}. With no recipient the dialog counts as
		/// cancelled.
		/// </summary>
		public static string SendRequest(string fromId, string message, string[] to, string[] excludeIds, string data, string title) {
			List<string> recipients = new List<string>();
			if (to != null) {
				foreach (string entry in to) {
					if (entry == null) {
						continue;
					}
					foreach (string part in entry.Split(',')) {
						string id = part.Trim();
						if (id.Length > 0 && !recipients.Contains(id) && (excludeIds == null || Array.IndexOf(excludeIds, id) < 0)) {
							recipients.Add(id);
						}
					}
				}
			}
			if (recipients.Count == 0) {
				return "{\"cancelled\":true}";
			}

			string requestId = NewObjectId();
			StringBuilder sb = new StringBuilder("{\"request\":" + Quote(requestId) + ",\"to\":[");
			for (int i = 0; i < recipients.Count; i++) {
				AppRequestRecord record = new AppRequestRecord();
				record.id = requestId + "_" + recipients[i];
				record.fromId = fromId;
				record.fromName = NameOf(fromId);
				record.toId = recipients[i];
				record.toName = NameOf(recipients[i]);
				record.message = message ?? string.Empty;
				record.data = data ?? string.Empty;
				record.title = title ?? string.Empty;
				record.createdTime = DateTime.UtcNow;
				requests.Add(record);
				sb.Append(i > 0 ? "," : string.Empty).Append(Quote(recipients[i]));
			}
			return sb.Append("]}").ToString();
		}

		public static FBResult Answer(string me, string query, HttpMethod method) {
			string path = query ?? string.Empty;
			string fql = null;
			int q = path.IndexOf('?');
			if (q >= 0) {
				foreach (string param in path.Substring(q + 1).Split('&')) {
					if (param.StartsWith("q=", StringComparison.Ordinal)) {
						fql = Uri.UnescapeDataString(param.Substring(2).Replace('+', ' '));
					}
				}
				path = path.Substring(0, q);
			}
			string[] segments = path.Trim('/').Split('/');
			if (segments[0] == "me") {
				segments[0] = me;
			}

			if (method == HttpMethod.GET) {
				if (segments.Length == 1 && segments[0] == "fql" && fql != null) {
					return new FBResult(AnswerFql(fql));
				}
				if (segments.Length == 1 && segments[0] == me) {
					// In this stub the user's own record always carries the same gender and
					// birthday, whatever the settings, unlike the Graph API, which answers with
					// that user's own profile fields.
					return new FBResult("{\"id\":" + Quote(me) + ",\"name\":" + Quote(NameOf(me))
						+ ",\"gender\":\"male\",\"birthday\":\"01/01/1990\"}");
				}
				if (segments.Length == 1 && IsKnown(segments[0])) {
					return new FBResult("{\"id\":" + Quote(segments[0]) + ",\"name\":" + Quote(NameOf(segments[0])) + "}");
				}
				if (segments.Length == 2 && segments[1] == "picture") {
					// Any id gets a silhouette picture at a URL built from the id, even an id that
					// no user or friend has; the Graph API answers with the user's real picture
					// and an error for an unknown id.
					return new FBResult("{\"data\":{\"url\":" + Quote(GRAPH_URL + segments[0] + "/picture") + ",\"is_silhouette\":true}}");
				}
				if (segments.Length == 2 && segments[0] == me && segments[1] == "apprequests") {
					return new FBResult(AnswerAppRequests(me));
				}
			}
			else if (method == HttpMethod.DELETE) {
				if (segments.Length == 1) {
					int removed = requests.RemoveAll(r => r.id == segments[0] && r.toId == me);
					if (removed > 0) {
						return new FBResult("true");
					}
				}
			}
			else if (method == HttpMethod.POST) {
				if (segments.Length == 2 && segments[0] == me) {
					string id = NewObjectId();
					if (segments[1] == "photos") {
						return new FBResult("{\"id\":" + Quote(id) + ",\"post_id\":" + Quote(me + "_" + id) + "}");
					}
					return new FBResult("{\"id\":" + Quote(id) + "}");
				}
			}
			return Error("Unsupported " + method.ToString().ToLowerInvariant() + " request.");
		}

		private static string AnswerAppRequests(string me) {
			StringBuilder sb = new StringBuilder("{\"data\":[");
			bool first = true;
			foreach (AppRequestRecord r in requests) {
				if (r.toId != me) {
					continue;
				}
				sb.Append(first ? string.Empty : ",");
				first = false;
				sb.Append("{\"id\":").Append(Quote(r.id))
					.Append(",\"application\":{\"name\":\"app\",\"id\":").Append(Quote(AppId)).Append("}")
					.Append(",\"to\":{\"name\":").Append(Quote(r.toName)).Append(",\"id\":").Append(Quote(r.toId)).Append("}")
					.Append(",\"from\":{\"name\":").Append(Quote(r.fromName)).Append(",\"id\":").Append(Quote(r.fromId)).Append("}")
					.Append(",\"message\":").Append(Quote(r.message))
					.Append(",\"data\":").Append(Quote(r.data))
					.Append(",\"created_time\":").Append(Quote(r.createdTime.ToString("yyyy-MM-dd'T'HH:mm:ss+0000", CultureInfo.InvariantCulture)))
					.Append("}");
			}
			return sb.Append("]}").ToString();
		}

		/// <summary>
		/// The two FQL queries the game makes: the friends (uid, name, is_app_user, pic_square; the friends of
		/// FB_FRIENDS_WITHOUT_APP are not app users, the others are), all or those with is_app_user = 0 / 1, and
		/// whether the user likes the page (never).
		/// </summary>
		private static string AnswerFql(string fql) {
			StringBuilder sb = new StringBuilder("{\"data\":[");
			// Any other FQL, the page-like query included, gets an empty data list in this stub,
			// so the user never likes the page; real FQL would answer from the user's actual
			// likes.
			if (fql.IndexOf("from user", StringComparison.OrdinalIgnoreCase) >= 0 && fql.IndexOf("friend", StringComparison.OrdinalIgnoreCase) >= 0) {
				Match appUser = Regex.Match(fql, @"is_app_user\s*=\s*([01])");
				bool first = true;
				foreach (KeyValuePair<string, string> friend in friends) {
					bool isAppUser = !withoutApp.Contains(friend.Key);
					if (appUser.Success && (appUser.Groups[1].Value == "1") != isAppUser) {
						continue;
					}
					long numericId;
					string uid = long.TryParse(friend.Key, NumberStyles.None, CultureInfo.InvariantCulture, out numericId) ? friend.Key : Quote(friend.Key);
					sb.Append(first ? string.Empty : ",");
					first = false;
					sb.Append("{\"uid\":").Append(uid)
						.Append(",\"name\":").Append(Quote(friend.Value))
						.Append(",\"is_app_user\":").Append(isAppUser ? "true" : "false")
						.Append(",\"pic_square\":").Append(Quote(GRAPH_URL + friend.Key + "/picture?type=square"))
						.Append("}");
				}
			}
			return sb.Append("]}").ToString();
		}

		public static FBResult Error(string message) {
			return new FBResult("{\"error\":{\"message\":" + Quote(message) + ",\"type\":\"GraphMethodException\",\"code\":100}}", message);
		}

		public static string Quote(string s) {
			StringBuilder sb = new StringBuilder("\"");
			foreach (char c in s ?? string.Empty) {
				switch (c) {
				case '"': sb.Append("\\\""); break;
				case '\\': sb.Append("\\\\"); break;
				case '\n': sb.Append("\\n"); break;
				case '\r': sb.Append("\\r"); break;
				case '\t': sb.Append("\\t"); break;
				default:
					if (c < ' ') {
						sb.Append("\\u").Append(((int)c).ToString("x4"));
					}
					else {
						sb.Append(c);
					}
					break;
				}
			}
			return sb.Append('"').ToString();
		}
	}
}
