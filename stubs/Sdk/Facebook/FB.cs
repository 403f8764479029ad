// Stand-in for the Facebook Unity SDK (global FB, SDK 5.x shape): a plain local sign-in. Nothing goes to
// Facebook. Init calls back at once; Login signs in a local user; API answers the Graph calls the game makes
// (me, <id>, <id>/picture, me/apprequests, the FQL friend list and page-like queries, deleting a request,
// posting a photo or an Open Graph action) for that user and a fixed list of friends; AppRequest keeps every
// request sent so me/apprequests reads back the ones addressed to the signed-in user. Callbacks run
// synchronously, inside the call. Every call is logged.
// Settings (environment variables, read at Init and at each Login):
//   FB_USER_ID    id of the local user (default 100001)
//   FB_USER_NAME  name of the local user (default "Local Player")
//   FB_FRIENDS    the user's friends, "id:name,id:name" (default "100002:Friend One,100003:Friend Two");
//                 they all count as app users (the server stand-in knows the same ids)
//   FB_FRIENDS_WITHOUT_APP  more friends, "id:name,..." (default none), who have not installed the game
//                 (is_app_user false; the server stand-in has no player for them)
//   FB_APP_ID     the app id (default "YOUR_FACEBOOK_APP_ID_DEV", the game's own placeholder)
// The access token is "local-token-<user id>".
using System;
using System.Collections.Generic;
using Facebook;
using UnityEngine;

public static class FB {
	/// <summary>Base of the SDK's per-platform loaders, which hand their implementation over through fb.</summary>
	public abstract class CompiledFacebookLoader : MonoBehaviour {
		protected abstract IFacebook fb { get; }
	}

	private static bool isLoggedIn;
	private static string userId = string.Empty;
	private static string accessToken = string.Empty;
	private static DateTime accessTokenExpiresAt = DateTime.MinValue;

	public static bool IsLoggedIn { get { return isLoggedIn; } }
	public static string UserId { get { return userId; } }
	public static string AccessToken { get { return accessToken; } }
	public static DateTime AccessTokenExpiresAt { get { return accessTokenExpiresAt; } }
	public static string AppId { get { return FacebookLocalGraph.AppId; } }

	public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null) {
		FacebookLocalGraph.ReadSettings();
		Debug.Log("FB (stand-in): Init appId=" + AppId);
		if (onInitComplete != null) {
			onInitComplete();
		}
	}

	public static void Login(string scope = "", FacebookDelegate callback = null) {
		FacebookLocalGraph.ReadSettings();
		isLoggedIn = true;
		userId = FacebookLocalGraph.UserId;
		accessToken = "local-token-" + userId;
		accessTokenExpiresAt = DateTime.Now.AddDays(60);
		Debug.Log("FB (stand-in): Login scope=\"" + scope + "\" as " + userId + " (" + FacebookLocalGraph.NameOf(userId) + ")");
		if (callback != null) {
			callback(new FBResult("{\"is_logged_in\":true,\"user_id\":" + FacebookLocalGraph.Quote(userId)
				+ ",\"access_token\":" + FacebookLocalGraph.Quote(accessToken) + "}"));
		}
	}

	public static void Logout() {
		Debug.Log("FB (stand-in): Logout " + userId);
		isLoggedIn = false;
		userId = string.Empty;
		accessToken = string.Empty;
		accessTokenExpiresAt = DateTime.MinValue;
	}

	public static void API(string query, HttpMethod method, FacebookDelegate callback = null, Dictionary<string, string> formData = null) {
		Answer(query, method, callback);
	}

	public static void API(string query, HttpMethod method, FacebookDelegate callback, WWWForm formData) {
		Answer(query, method, callback);
	}

	public static void AppRequest(string message, string[] to = null, string filters = "", string[] excludeIds = null, int? maxRecipients = null, string data = "", string title = "", FacebookDelegate callback = null) {
		FBResult result;
		if (!isLoggedIn) {
			result = FacebookLocalGraph.Error("not logged in");
		}
		else {
			result = new FBResult(FacebookLocalGraph.SendRequest(userId, message, to, excludeIds, data, title));
		}
		Debug.Log("FB (stand-in): AppRequest title=\"" + title + "\" to=" + (to != null ? string.Join(",", to) : "") + " data=\"" + data + "\" -> " + result.Text);
		if (callback != null) {
			callback(result);
		}
	}

	private static void Answer(string query, HttpMethod method, FacebookDelegate callback) {
		FBResult result = isLoggedIn ? FacebookLocalGraph.Answer(userId, query, method) : FacebookLocalGraph.Error("not logged in");
		Debug.Log("FB (stand-in): API " + method + " " + query + " -> " + result.Text);
		if (callback != null) {
			callback(result);
		}
	}
}
