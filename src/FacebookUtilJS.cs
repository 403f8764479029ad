/*
 * Two interchangeable Facebook back ends sit behind FacebookUtilBase's static API, followed by
 * three Open Graph object types. FacebookUtilJS builds each request with the base-class
 * BuildRequest helpers and hands it to the JSCommunication singleton. FacebookUtilSDK sends the
 * same requests through the Unity Facebook SDK's FB class. It routes replies into the base
 * handlers OnGraphApiReturn and OnAppRequestReturn, passing the request's ExtraData split on '|'
 * as context. Both classes share the base field m_instance, which Init sets, so Init must run
 * before any other call. The SDK methods cast m_instance and log an error and stop when it is not
 * a FacebookUtilSDK. The methods are declared "new static", so a call reaches the variant named by
 * the class used at the call site.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Back end that does no SDK work of its own: every request is forwarded to JSCommunication, and
/// replies arrive through whatever that bridge calls later, not through return values here.
/// </summary>
public class FacebookUtilJS : FacebookUtilBase
{


	public FacebookUtilJS()
	{
	}
	


	/// <summary>
	/// Replaces m_instance with a fresh FacebookUtilJS on every call and reports success
	/// synchronously with a null error string, before returning.
	/// </summary>
	public new static void Init(InitDelegate dlgtInit = null, HideUnityDelegate dlgtHideUnity = null)
	{
        // Do nothing and call the init delegate

        m_instance = new FacebookUtilJS();

        if(dlgtInit != null)
			dlgtInit(true, null);
	}

    /// <summary>
    /// Reports success to the delegate at once, without any login step; a null delegate makes this
    /// a no-op.
    /// </summary>
    public new static void Login(LoginDelegate dlgtLogin)
    {
        if (dlgtLogin != null)
            dlgtLogin(true, null);
    }

    public new static void Logout()
    {
    }




	// POST OPENGRAPH

    public new static void PostOpenGraphOnWall(OpenGraphObject obj)
    {
		JSCommunication.Instance.JSFacebookOpenGraph(obj);
    }

	/// <summary>
	/// The wall flag is set on the object before it is handed over, so the bridge receives it
	/// already updated; obj must not be null.
	/// </summary>
	public new static void PostOpenGraphOnWall(OpenGraphObject obj, bool bPostOnWall)
	{
        obj.setOnWall(bPostOnWall);
        JSCommunication.Instance.JSFacebookOpenGraph(obj);
	}




	// USER


    public new static void RetrieveFacebookID()
    {
        // The request comes from the shared base builder, so both back ends ask for the same data;
        // the answer is delivered later through the bridge.
        FacebookGraphAPIRequest reqFBId = BuildRequestRetrieveFacebookID();

        JSCommunication.Instance.FacebookGraphAPI(reqFBId);
    }



	// FRIENDS


    public new static void GetFriendInfo(string _facebookID)
    {
        Log.Print("GetFriendInfo id:" + _facebookID, Log.LOG_FLAG.LOG_FLAG_FACEBOOK);

        FacebookGraphAPIRequest reqFriendInfo = BuildRequestGetFriendInfo(_facebookID);

        JSCommunication.Instance.FacebookGraphAPI(reqFriendInfo);
    }



    public new static void GetFriendPicture(string _facebookID)
    {
        Log.Print("GetFriendPicture id:" + _facebookID, Log.LOG_FLAG.LOG_FLAG_FACEBOOK);

        FacebookGraphAPIRequest reqPicture = BuildRequestGetFriendPicture(_facebookID);

        JSCommunication.Instance.FacebookGraphAPI(reqPicture);
    }



    /// <summary>
    /// Passes a caller-built request through unchanged.
    /// </summary>
    public new static void CallGraphAPI(FacebookGraphAPIRequest _request)
    {
        JSCommunication.Instance.FacebookGraphAPI(_request);
    }



	// DIALOGS


    public new static void InviteAllFriends()
    {
        Log.Print("InviteAllFriends", Log.LOG_FLAG.LOG_FLAG_FACEBOOK);

        // Show Friend Selector
        PopupSelectFriend.OnSelectFriendResult cbSelect = delegate(List<sFBFriendData> friendList, object cbparam)
        {

            // A cancelled or empty selection only logs and sends no invitation at all.
            if(friendList == null || friendList.Count == 0)
            {
                Log.Print("PopupSelectFriend (invite) abort", Log.LOG_FLAG.LOG_FLAG_ERROR);
                return;
            }
            
            // Build recipient list to send a single request
            string strRecipientList = string.Empty;
            // Joins the ids with commas and no trailing separator, e.g. ids "11", "22", "33" give
            // "11,22,33", so one request covers every selected friend.
            for(int i=0; i<friendList.Count; i++)
            {
                if(i!=0)
                    strRecipientList += ",";
                strRecipientList += friendList[i].fbID;
            }

            // Plain invitation, so the love-box flag is false.
            InviteFriends(strRecipientList, false);

        };

		// Popup callback should be called when LoadScreen
		Main.Instance.openPopup_FriendSelector(PopupSelectFriend.MODE.INVITATION, cbSelect, null, null, null, true);
    }




    /// <summary>
    /// Takes ids already joined with commas; InviteAllFriends and SendInviteLoveBoxAsync both build
    /// that string before calling here.
    /// </summary>
    public new static void InviteFriends(string _facebookIDList, bool _lovebox)
    {
        Log.Print("InviteFriend " + _facebookIDList, Log.LOG_FLAG.LOG_FLAG_FACEBOOK);

        FacebookRequest reqInvite = BuildRequestInviteFriend(_facebookIDList, _lovebox);

        JSCommunication.Instance.SendFacebookRequestTo(reqInvite);
    }



    /// <summary>
    /// Same builder as InviteFriends with a single id; the love-box flag defaults to false.
    /// </summary>
    public new static void InviteFriend(string _facebookID, bool _lovebox = false)
    {
        Log.Print("InviteFriend fbid=" + _facebookID, Log.LOG_FLAG.LOG_FLAG_FACEBOOK);

        FacebookRequest reqInvite = BuildRequestInviteFriend(_facebookID, _lovebox);

        JSCommunication.Instance.SendFacebookRequestTo(reqInvite);
    }



    /// <summary>
    /// The context holding the callback and user parameter is added to the shared
    /// m_friendListContextList before the request leaves. The same ctx is given to the builder, so
    /// whatever handles the reply has both available.
    /// </summary>
    public new static void GetFriendList(CallBackGetFriends _callback, object _userParam = null, bool _allFriends = false, bool _onlyAppUser = false)
    {
        Log.Print("GetFriendList", Log.LOG_FLAG.LOG_FLAG_FACEBOOK);

        sGetFriendListContext ctx = new sGetFriendListContext(_callback, _userParam);

        m_friendListContextList.Add(ctx);

        FacebookGraphAPIRequest req = BuildRequestGetFriendList(ctx, _allFriends, _onlyAppUser);

        JSCommunication.Instance.FacebookGraphAPI(req);
    }



	public new static void GetLikeStatus()
	{
        Log.Print("GetLikeStatus", Log.LOG_FLAG.LOG_FLAG_FACEBOOK);

		FacebookGraphAPIRequest req = BuildRequestHasLikedPage();
        
		JSCommunication.Instance.FacebookGraphAPI(req);
	}


	public new static void GetAppRequests()
	{
		Log.Print("GetAppRequests", Log.LOG_FLAG.LOG_FLAG_FACEBOOK);

		FacebookGraphAPIRequest req = BuildRequestGetAppRequests();

		JSCommunication.Instance.FacebookGraphAPI(req);
	}


    /// <summary>
    /// Gifts either go to one known player as an app request, or through a friend-selector popup
    /// whose callback hands the choice to the game server.
    /// </summary>
    public new static void SendGiftInternal(Const.TYPE_GIFT _type, CGiftParam _giftParam, PlayerModel _playerToSend = null)
	{
        if(_playerToSend != null)
        {
            // Send gift to a specific friend
            FacebookRequest appRequest;
            string strReceptFriend;

            // The single player is wrapped in a one-element array; the builder also outputs the
            // recipient string, which is used here only for the log line.
            BuildRequestSendGiftInternal(_type, _giftParam, new PlayerModel[] { _playerToSend }, out appRequest, out strReceptFriend);

            Log.Print("SendGiftInternal specific friend:" + strReceptFriend, Log.LOG_FLAG.LOG_FLAG_FACEBOOK);
            
            // Send App Request
            JSCommunication.Instance.SendFacebookRequestTo(appRequest);
        }
        else
        {
		    Log.Print("SendGiftAppRequest custom friend selector", Log.LOG_FLAG.LOG_FLAG_FACEBOOK);

		    // Show Friend Selector
		    PopupSelectFriend.OnSelectFriendResult cbSelect = delegate(List<sFBFriendData> friendList, object cbparam)
		    {

			    // On cancel the gift is still reported to OnSendGiftResult with an empty first
			    // argument, marked as cancelled by a leading notification code.
			    if(friendList == null || friendList.Count == 0)
			    {
				    Log.Print("PopupSelectFriend (gift) abort", Log.LOG_FLAG.LOG_FLAG_ERROR);
				    // Return nothing

                    string strGift;
                    _giftParam.Encode(out strGift);

                    // The integer value of CANCEL_LOVEBOX is prefixed as an extra '|' field; if
                    // Encode produced "a|b", giftData becomes [code, "a", "b"].
                    strGift = ((int)Const.TYPE_GSA_NOTIF.CANCEL_LOVEBOX).ToString() + "|" + strGift;

                    string[] giftData = strGift.Split('|');

                    FacebookUtilBase.OnSendGiftResult(string.Empty, giftData);

				    return;
			    }

			    // Build recipient list to send a single request
			    List<string> aListIdFriend = new List<string>();
			    List<string> aListIdNonFriend = new List<string>();
			    for(int i=0; i<friendList.Count; i++)
			    {
				    // The selection is split by isAppUser: app users go to the first list,
				    // everyone else to the second, and both lists travel in one server call.
				    if(friendList[i].isAppUser)
					    aListIdFriend.Add( friendList[i].fbID );
				    else
					    aListIdNonFriend.Add( friendList[i].fbID );
			    }

                // Send WS (client -> server) for App Request
                // Cf. Main.WSCallbackSendGiftAppRequest
                WSManager.Instance.SendGiftAndInvite(_type, _giftParam, aListIdFriend, aListIdNonFriend);

		    };


            // Love-box gifts open a love-box selector, in ask mode when the gift type is
            // FROM_POPUP_NEED_ENERGY; ordinary gifts open the gift selector, with false as the
            // last argument instead of true.
            if (_giftParam.m_isLoveBox)
            {
                // Show Love box invitation Selector
                Main.Instance.openPopup_FriendSelector(_type == Const.TYPE_GIFT.FROM_POPUP_NEED_ENERGY ? PopupSelectFriend.MODE.LOVE_BOX_ASK : PopupSelectFriend.MODE.LOVE_BOX, cbSelect, null, null, null, true);
            }
            else
            {
		        // Show Friend Selector
                Main.Instance.openPopup_FriendSelector(PopupSelectFriend.MODE.GIFT, cbSelect, null, null, null, false);
            }
            
        }
            

	}





    /// <summary>
    /// Returns false for a null or empty id list, or when none of the ids resolves to a known
    /// Facebook friend; true only means a request was handed to the bridge.
    /// </summary>
    public new static bool SendGiftAsync(Const.TYPE_GIFT _type, CGiftParam _giftParam, List<string> _fbIdListToGift)
    {
        if (_fbIdListToGift == null || _fbIdListToGift.Count == 0)
        {
            // Hack: abort without BILog
            return false;
        }

        Log.Print("SendGiftInternal(gift) to friend(s)", Log.LOG_FLAG.LOG_FLAG_FACEBOOK);

        // Using this api implies that receipient are all part of the gametanks player
        List<PlayerModel> receipientList = new List<PlayerModel>();
        // Ids that GetAnyFacebookFriend does not resolve are dropped silently; e.g. ["1","2","3"]
        // with only "2" known builds a request for one player and still returns true.
        for (int i = 0; i < _fbIdListToGift.Count; i++)
        {
            PlayerModel receptFriend = Main.Instance.Player.GetAnyFacebookFriend(_fbIdListToGift[i]);
            if (receptFriend != null)
            {
                receipientList.Add(receptFriend);
            }
        }
        if (receipientList.Count == 0)
        {
            return false;
        }

        FacebookRequest req;
        string hack;
        BuildRequestSendGiftInternal(_type, _giftParam, receipientList.ToArray(), out req, out hack);

        JSCommunication.Instance.SendFacebookRequestTo(req);

        return true;
    }





    /// <summary>
    /// Returns false for a null or empty list. Otherwise the ids are joined with commas, e.g.
    /// ["7","8"] gives "7,8", and reused through InviteFriends with the love-box flag set.
    /// </summary>
    public new static bool SendInviteLoveBoxAsync(List<string> _fbIdListToInvite)
    {
        if (_fbIdListToInvite == null || _fbIdListToInvite.Count == 0)
        {
            // Hack: abort without BILog
            return false;
        }


        Log.Print("SendGiftInternal(invite) to friend(s)", Log.LOG_FLAG.LOG_FLAG_FACEBOOK);

        InviteFriends(string.Join(",", _fbIdListToInvite.ToArray()) , true);

        return true;
    }





    /// <summary>
    /// The texture is Base64-encoded by the base helper before crossing the bridge; the result is
    /// always true because nothing is awaited.
    /// </summary>
    public new static bool SendScreenshot(Texture2D _tex, string _strText)
    {
        JSCommunication.Instance.SendScreenShot(EncodeBase64Texture2D(_tex), _strText);

        return true;
    }




	protected void ExecGraphAPIRequest(FacebookGraphAPIRequest r)
	{
		// not used
	}
}




/// <summary>
/// Back end built on the Unity Facebook SDK. Its one instance, held in m_instance, keeps the
/// caller's delegates between the SDK's asynchronous callbacks.
/// </summary>
public class FacebookUtilSDK : FacebookUtilBase
{

	/// <summary>
	/// Called from the server-configuration reply, not from SDK init; each Init call replaces it.
	/// </summary>
	protected InitDelegate m_dlgtInit;
    /// <summary>
    /// Kept until FBLoginResult fires; each Login call overwrites it, so only the latest caller is
    /// told.
    /// </summary>
    protected LoginDelegate m_dlgtLogin;
    protected HideUnityDelegate m_dlgtHideUnity;

	/// <summary>
	/// Set by the first FBInitDone so later SDK init callbacks do not repeat the configuration
	/// request.
	/// </summary>
	protected bool m_bInitDone;


	public FacebookUtilSDK()
	{
	}


	public static string AccessToken { get { return FB.AccessToken; } }
	/// <summary>
	/// When logged in but the SDK reports DateTime.MinValue, returns local time now plus one hour;
	/// otherwise returns the SDK value unchanged, which can still be MinValue when logged out.
	/// </summary>
	public static System.DateTime AccessTokenExpiresAt { get { return FB.IsLoggedIn && FB.AccessTokenExpiresAt == System.DateTime.MinValue? System.DateTime.Now.AddHours(1) : FB.AccessTokenExpiresAt; } }
	public static string AppId { get { return FB.AppId; } }


	/// <summary>
	/// The first call creates the instance and runs FB.Init. Later calls replace the delegates and
	/// go straight to FBServerConfig without re-initialising the SDK. The direct cast there throws
	/// InvalidCastException if m_instance was set by FacebookUtilJS.
	/// </summary>
	public new static void Init(InitDelegate dlgtInit = null, HideUnityDelegate dlgtHideUnity = null)
	{
        if(m_instance != null)
        {
            FacebookUtilSDK fbuSdk = (FacebookUtilSDK)m_instance;

            fbuSdk.m_dlgtInit = dlgtInit;
            fbuSdk.m_dlgtHideUnity = dlgtHideUnity;

            fbuSdk.FBServerConfig();
        }
        else
        {
            FacebookUtilSDK fbuSdk = new FacebookUtilSDK();
            m_instance = fbuSdk;

            fbuSdk.Init_(dlgtInit, dlgtHideUnity);
        }
	}



	protected void Init_(InitDelegate dlgtInit, HideUnityDelegate dlgtHideUnity)
	{
        m_dlgtInit = dlgtInit;
        m_dlgtHideUnity = dlgtHideUnity;

		// The SDK callbacks are bound to this instance, so they reach the delegates stored just
		// above.
		FB.Init(new Facebook.InitDelegate(FBInitDone), new Facebook.HideUnityDelegate(FBHideUnity));
	}



	/// <summary>
	/// Only the first completion triggers server configuration; a repeated SDK callback returns
	/// early.
	/// </summary>
	protected void FBInitDone()
	{
		if(m_bInitDone)
			return;

		m_bInitDone = true;

		FBServerConfig();
	}

	

	/// <summary>
	/// Picks the game API base by FB.AppId; any id not listed keeps the default base. It then posts
	/// to its configuration endpoint, and that reply, not the SDK init, is what reaches the init
	/// delegate.
	/// </summary>
	protected void FBServerConfig()
	{
		string strApiBaseUrl = "https://api.example/";

		switch (FB.AppId)
		{
		case "FACEBOOK_APP_ID_DEV":
			// MPM Dev Facebook Canvas
			strApiBaseUrl = "http://dev.api.example/";
			break;
			
		case "FACEBOOK_APP_ID_BETA":
			// Community Beta Facebook Canvas
			strApiBaseUrl = "https://pp.api.example/";
			break;
			
		case "FACEBOOK_APP_ID_PREMIUM":
			// MPM Premium Facebook Canvas
			strApiBaseUrl = "https://api.example/";
			break;
		}

		// The error code is always turned into text, e.g. 0 becomes "0", so this back end never
		// passes a null error string, unlike the JS Init.
		WSRequestConfiguration config = new WSRequestConfiguration(strApiBaseUrl + "facebook/rest/configuration",
			delegate(bool bSuccess, int errorCode, string strResult)
		{
            if (m_dlgtInit != null)
                m_dlgtInit(bSuccess, errorCode.ToString());
		});

		config.PostRequest();
	}



	/// <summary>
	/// Logs the visibility change and forwards it to the caller's delegate, if any.
	/// </summary>
	protected void FBHideUnity(bool bUnityShown)
	{
		Debug.Log(string.Format("FBHideUnity({0})", bUnityShown));

        if (m_dlgtHideUnity != null)
            m_dlgtHideUnity(bUnityShown);
	}





	/// <summary>
	/// Uses an "as" cast, so with the JS back end installed it logs an error and returns without
	/// ever calling the delegate.
	/// </summary>
	public new static void Login(LoginDelegate dlgtLogin = null)
	{
        FacebookUtilSDK fbuSdk = m_instance as FacebookUtilSDK;

        if (fbuSdk == null)
        {
            Log.Error("Login: FacebookUtilSDK not implemented", Log.LOG_FLAG.LOG_FLAG_FACEBOOK);
            return;
        }

        fbuSdk.Login_(dlgtLogin);
	}



    protected void Login_(LoginDelegate dlgtLogin)
    {
        // Stored before branching so FBLoginResult can reach the caller after the asynchronous SDK
        // login.
        m_dlgtLogin = dlgtLogin;

        // An existing session succeeds immediately without showing a login dialog.
        if (FB.IsLoggedIn)
        {
            FBDumpLoginInfo();

            if (m_dlgtLogin != null)
                m_dlgtLogin(true, null);
        }
        else
        {
            if (m_instance == null)
            {
                Log.Error("Login: FacebookUtilSDK not initialized", Log.LOG_FLAG.LOG_FLAG_FACEBOOK);
                return;
            }

            // Requests the listed permissions; the reply arrives in FBLoginResult.
            FB.Login("basic_info,email,publish_actions", new Facebook.FacebookDelegate(FBLoginResult));
        }
    }



    /// <summary>
    /// Success is judged by FB.IsLoggedIn after the dialog, not by result.Error. On success the
    /// first connection is tracked; on failure result.Error goes to the delegate.
    /// </summary>
    protected void FBLoginResult(FBResult result)
    {
        bool bSuccess = true;
        string strError = null;

        if (FB.IsLoggedIn)
        {
            FBDumpLoginInfo();
            AppsFlyerUtil.trackFirstFacebookConnection();
        }
        else
        {
            Log.Print("FB.Error: " + result.Error);
            bSuccess = false;
            strError = result.Error;
        }

        if (m_dlgtLogin != null)
            m_dlgtLogin(bSuccess, strError);
    }



    protected void FBDumpLoginInfo()
    {
        Log.Print("FB.AppId: " + FB.AppId, Log.LOG_FLAG.LOG_FLAG_FACEBOOK);
        Log.Print("FB.UserId: " + FB.UserId, Log.LOG_FLAG.LOG_FLAG_FACEBOOK);
        // Only whether a token exists is printed, never the token itself.
        Log.Print("FB.AccessToken: " + (string.IsNullOrEmpty(FB.AccessToken) ? "<none>" : "<hidden>"), Log.LOG_FLAG.LOG_FLAG_FACEBOOK);
        Log.Print("FB.AccessTokenExpiresAt: " + FB.AccessTokenExpiresAt, Log.LOG_FLAG.LOG_FLAG_FACEBOOK);
    }



	/// <summary>
	/// FB.Logout is called only when a session exists; otherwise the method just logs.
	/// </summary>
	public new static void Logout()
	{
		Log.Print(string.Format("Facebook logout (FB.IsLoggedIn={0})", FB.IsLoggedIn)
            , Log.LOG_FLAG.LOG_FLAG_FACEBOOK);

		if (FB.IsLoggedIn)
			FB.Logout();
	}




	// POST OPENGRAPH


	public new static void PostOpenGraphOnWall(OpenGraphObject obj)
    {
        // Same guard as the other SDK entry points: without an SDK instance the post is dropped
        // after an error log.
        FacebookUtilSDK fbuSdk = m_instance as FacebookUtilSDK;

        if(fbuSdk == null)
        {
            Log.Error("PostOpenGraphOnWall: FacebookUtilSDK not initialized", Log.LOG_FLAG.LOG_FLAG_FACEBOOK);
            return;
        }

        fbuSdk.ExecOpenGraph(obj);
    }


    public new static void PostOpenGraphOnWall(OpenGraphObject obj, bool bPostOnWall)
    {
		FacebookUtilSDK fbuSdk = m_instance as FacebookUtilSDK;

        if (fbuSdk == null)
        {
            Log.Error("PostOpenGraphOnWall: FacebookUtilSDK not initialized", Log.LOG_FLAG.LOG_FLAG_FACEBOOK);
            return;
        }

        // The flag is set on the object before ExecOpenGraph reads it.
        obj.setOnWall(bPostOnWall);
        fbuSdk.ExecOpenGraph(obj);
    }




	// USER


	public new static void RetrieveFacebookID()
    {
        FacebookUtilSDK fbuSdk = m_instance as FacebookUtilSDK;

        if (fbuSdk == null)
        {
            Log.Error("RetrieveFacebookID: FacebookUtilSDK not initialized", Log.LOG_FLAG.LOG_FLAG_FACEBOOK);
            return;
        }

        FacebookGraphAPIRequest reqFBId = BuildRequestRetrieveFacebookID();

        fbuSdk.ExecGraphAPIRequest(reqFBId);
    }



	// FRIENDS


    public new static void GetFriendInfo(string _facebookID)
    {
        Log.Print("GetFriendInfo id:" + _facebookID, Log.LOG_FLAG.LOG_FLAG_FACEBOOK);

        FacebookUtilSDK fbuSdk = m_instance as FacebookUtilSDK;

        if (fbuSdk == null)
        {
            Log.Error("GetFriendInfo: FacebookUtilSDK not initialized", Log.LOG_FLAG.LOG_FLAG_FACEBOOK);
            return;
        }

        FacebookGraphAPIRequest reqFriendInfo = BuildRequestGetFriendInfo(_facebookID);

        fbuSdk.ExecGraphAPIRequest(reqFriendInfo);
    }



    /// <summary>
    /// Makes no Graph call. It builds the picture URL without an access token, wraps it as a JSON
    /// "data" section holding "url", and feeds it synchronously to OnGraphApiReturn. Context is
    /// split from ExtraData the same way as real replies.
    /// </summary>
    public new static void GetFriendPicture(string _facebookID)
    {
        Log.Print("GetFriendPicture id:" + _facebookID, Log.LOG_FLAG.LOG_FLAG_FACEBOOK);

        FacebookUtilSDK fbuSdk = m_instance as FacebookUtilSDK;

        if (fbuSdk == null)
        {
            Log.Error("GetFriendPicture: FacebookUtilSDK not initialized", Log.LOG_FLAG.LOG_FLAG_FACEBOOK);
            return;
        }

        FacebookGraphAPIRequest reqPicture = BuildRequestGetFriendPicture(_facebookID);


        string strFBUrl = GetFBAPIUrl(reqPicture.Path, false);

        JSONOutStream json = new JSONOutStream();

        json.Start("data").Content("url", strFBUrl).End();

        // ExtraData "a|b" yields ["a","b"]; null or empty ExtraData yields a null context.
        string[] context = string.IsNullOrEmpty(reqPicture.ExtraData) ? null : reqPicture.ExtraData.Split('|');

        FacebookUtilBase.OnGraphApiReturn(json.Serialize(), context);
    }



    public new static void CallGraphAPI(FacebookGraphAPIRequest _request)
    {
        FacebookUtilSDK fbuSdk = m_instance as FacebookUtilSDK;

        if (fbuSdk == null)
        {
            Log.Error("CallGraphAPI: FacebookUtilSDK not initialized", Log.LOG_FLAG.LOG_FLAG_FACEBOOK);
            return;
        }

        fbuSdk.ExecGraphAPIRequest(_request);
    }




	// DIALOGS


    public new static void InviteAllFriends()
    {
        Log.Print("InviteAllFriends", Log.LOG_FLAG.LOG_FLAG_FACEBOOK);

        // fbuSdk is captured by the popup callback below, so the selection is sent through the
        // same instance checked here.
        FacebookUtilSDK fbuSdk = m_instance as FacebookUtilSDK;

        if(fbuSdk == null)
        {
            Log.Error("InviteAllFriends: FacebookUtilSDK not initialized", Log.LOG_FLAG.LOG_FLAG_FACEBOOK);
            return;
        }

        // Show Friend Selector
        PopupSelectFriend.OnSelectFriendResult cbSelect = delegate(List<sFBFriendData> friendList, object cbparam)
        {
            if (friendList == null || friendList.Count == 0)
            {
                Debug.Log("PopupSelectFriend (invite) abort");
                return;
            }

            // Build recipient list to send a single request
            string[] recipientList = new string[friendList.Count];
            for(int i=0; i<friendList.Count; i++)
            {
                recipientList[i] = friendList[i].fbID;
            }

            // The request is built with no target id; ExecAppRequest receives the recipients
            // separately.
            FacebookRequest appRequest = BuildRequestInviteFriend(string.Empty, false);
            fbuSdk.ExecAppRequest(appRequest, recipientList);

        };


		// Popup callback should be called when LoadScreen
		Main.Instance.openPopup_FriendSelector(PopupSelectFriend.MODE.INVITATION, cbSelect, null, null, null, true);
    }




    /// <summary>
    /// The built request's To field is reused as the only recipient.
    /// </summary>
    public new static void InviteFriend(string _facebookID)
    {
        Log.Print("InviteFriend id:" + _facebookID, Log.LOG_FLAG.LOG_FLAG_FACEBOOK);

        FacebookUtilSDK fbuSdk = m_instance as FacebookUtilSDK;

        if (fbuSdk == null)
        {
            Log.Error("InviteFriend: FacebookUtilSDK not initialized", Log.LOG_FLAG.LOG_FLAG_FACEBOOK);
            return;
        }


        FacebookRequest reqInvite = BuildRequestInviteFriend(_facebookID, false);
        fbuSdk.ExecAppRequest(reqInvite, new string[]{ reqInvite.To });
    }



    /// <summary>
    /// Same flow as the JS variant, except that without an SDK instance it returns before the
    /// context is registered.
    /// </summary>
    public new static void GetFriendList(CallBackGetFriends _callback, object _userParam = null, bool _allFriends = false, bool _onlyAppUser = false)
    {
        Log.Print("GetFriendList", Log.LOG_FLAG.LOG_FLAG_FACEBOOK);

        FacebookUtilSDK fbuSdk = m_instance as FacebookUtilSDK;

        if (fbuSdk == null)
        {
            Log.Error("GetFriendList: FacebookUtilSDK not initialized", Log.LOG_FLAG.LOG_FLAG_FACEBOOK);
            return;
        }


        sGetFriendListContext ctx = new sGetFriendListContext(_callback, _userParam);
        m_friendListContextList.Add(ctx);

        FacebookGraphAPIRequest req = BuildRequestGetFriendList(ctx, _allFriends, _onlyAppUser);
        fbuSdk.ExecGraphAPIRequest(req);
    }



	public new static void GetAppRequests()
	{
		Log.Print("GetAppRequests", Log.LOG_FLAG.LOG_FLAG_FACEBOOK);
		
		FacebookUtilSDK fbuSdk = m_instance as FacebookUtilSDK;
        
		if (fbuSdk == null)
		{
			Log.Error("InviteFriend: FacebookUtilSDK not initialized", Log.LOG_FLAG.LOG_FLAG_FACEBOOK);
			return;
		}
		
		// Same guard and dispatch pattern as the other Graph requests.
		FacebookGraphAPIRequest req = BuildRequestGetAppRequests();
		fbuSdk.ExecGraphAPIRequest(req);
	}




	public new static void GetLikeStatus()
	{
		Log.Print("GetLikeStatus", Log.LOG_FLAG.LOG_FLAG_FACEBOOK);

		FacebookUtilSDK fbuSdk = m_instance as FacebookUtilSDK;

		if (fbuSdk == null)
		{
			Log.Error("GetLikeStatus: FacebookUtilSDK not initialized", Log.LOG_FLAG.LOG_FLAG_FACEBOOK);
			return;
		}

		FacebookGraphAPIRequest req = BuildRequestHasLikedPage();
		fbuSdk.ExecGraphAPIRequest(req);
	}



    /// <summary>
    /// Same two paths as the JS variant. Here the single-friend case goes through an SDK app
    /// request, with the builder's recipient string as the only target.
    /// </summary>
    public new static void SendGiftInternal(Const.TYPE_GIFT _type, CGiftParam _giftParam, PlayerModel _playerToSend = null)
	{
        FacebookUtilSDK fbuSdk = m_instance as FacebookUtilSDK;

        if(fbuSdk == null)
        {
            Log.Error("SendGiftInternal: FacebookUtilSDK not initialized", Log.LOG_FLAG.LOG_FLAG_FACEBOOK);
            return;
        }

        if(_playerToSend != null)
        {
            // Send gift to a specific friend
            FacebookRequest appRequest;
            string strReceptFriend;

            BuildRequestSendGiftInternal(_type, _giftParam, new PlayerModel[] { _playerToSend }, out appRequest, out strReceptFriend);
            Log.Print("SendGiftInternal specific friend:" + strReceptFriend, Log.LOG_FLAG.LOG_FLAG_FACEBOOK);
            
            // Send App Request
            fbuSdk.ExecAppRequest(appRequest, new string[] { strReceptFriend });
        }
        else
        {
            // Send gift to friend(s) selected by user
		    Log.Print("SendGiftInternal: custom friend selector", Log.LOG_FLAG.LOG_FLAG_FACEBOOK);

		    // Show Friend Selector
		    PopupSelectFriend.OnSelectFriendResult cbSelect = delegate(List<sFBFriendData> friendList, object cbparam)
		    {

			    if(friendList == null || friendList.Count == 0)
			    {
				    Log.Print("SendGiftInternal: PopupSelectFriend (gift) abort", Log.LOG_FLAG.LOG_FLAG_FACEBOOK);
				    // Return nothing


                    string strGift;
                    _giftParam.Encode(out strGift);

                    strGift = ((int)Const.TYPE_GSA_NOTIF.CANCEL_LOVEBOX).ToString() + "|" + strGift;

                    string[] giftData = strGift.Split('|');

                    FacebookUtilBase.OnSendGiftResult(string.Empty, giftData);

				    return;
			    }

			    // Build recipient list to send a single request
			    List<string> aListIdFriend = new List<string>();
			    List<string> aListIdNonFriend = new List<string>();
			    for(int i=0; i<friendList.Count; i++)
			    {
				    if(friendList[i].isAppUser)
					    aListIdFriend.Add( friendList[i].fbID );
				    else
					    aListIdNonFriend.Add( friendList[i].fbID );
			    }

                // Send WS (client -> server) for App Request
                // Cf. Main.WSCallbackSendGiftAppRequest
                WSManager.Instance.SendGiftAndInvite(_type, _giftParam, aListIdFriend, aListIdNonFriend);

		    };


            if (_giftParam.m_isLoveBox)
            {
                // Show Love box invitation Selector
                Main.Instance.openPopup_FriendSelector(_type == Const.TYPE_GIFT.FROM_POPUP_NEED_ENERGY ? PopupSelectFriend.MODE.LOVE_BOX_ASK : PopupSelectFriend.MODE.LOVE_BOX, cbSelect, null, null, null, true);
            }
            else
            {
		        // Show Friend Selector
                Main.Instance.openPopup_FriendSelector(PopupSelectFriend.MODE.GIFT, cbSelect, null, null, null, false);
            }
        }
            

	}





    /// <summary>
    /// Unlike the JS variant, ids are not resolved to players: the builder gets null players, and
    /// the raw ids become recipients directly.
    /// </summary>
    public new static bool SendGiftAsync(Const.TYPE_GIFT _type, CGiftParam _giftParam, List<string> _fbIdListToGift)
    {
        if(_fbIdListToGift == null || _fbIdListToGift.Count == 0)
        {
            // Hack: abort without BILog
            return false;
        }

        FacebookUtilSDK fbuSdk = m_instance as FacebookUtilSDK;

        if(fbuSdk == null)
        {
            Log.Error("SendGiftAsync: FacebookUtilSDK not initialized", Log.LOG_FLAG.LOG_FLAG_FACEBOOK);
            return false;
        }

        Log.Print("SendGiftAsync(gift) to friend(s)", Log.LOG_FLAG.LOG_FLAG_FACEBOOK);

        FacebookRequest appRequest;
        string hack;
        BuildRequestSendGiftInternal(_type, _giftParam, null, out appRequest, out hack);
        fbuSdk.ExecAppRequest(appRequest, _fbIdListToGift.ToArray());

        return true;
    }





    /// <summary>
    /// Returns false for an empty list or without an SDK instance; otherwise it sends one love-box
    /// invitation request with the ids as recipients.
    /// </summary>
    public new static bool SendInviteLoveBoxAsync(List<string> _fbIdListToInvite)
    {
        if (_fbIdListToInvite == null || _fbIdListToInvite.Count == 0)
        {
            // Hack: abort without BILog
            return false;
        }


        FacebookUtilSDK fbuSdk = m_instance as FacebookUtilSDK;

        if(fbuSdk == null)
        {
            Log.Error("SendInviteLoveBoxAsync: FacebookUtilSDK not initialized", Log.LOG_FLAG.LOG_FLAG_FACEBOOK);
            return false;
        }

        Log.Print("SendInviteLoveBoxAsync(invite) to friend(s)", Log.LOG_FLAG.LOG_FLAG_FACEBOOK);

        FacebookRequest req = BuildRequestInviteFriend(string.Empty, true);
        fbuSdk.ExecAppRequest(req, _fbIdListToInvite.ToArray());


        return true;
    }





    /// <summary>
    /// Encodes the texture as PNG and posts it with the message as a multipart form to the user's
    /// photos. A null message is sent as empty. The reply is only logged, and the method returns
    /// true before it arrives.
    /// </summary>
    public new static bool SendScreenshot(Texture2D _tex, string _strMessage)
    {
        WWWForm wwwForm = new WWWForm();

        if (string.IsNullOrEmpty(_strMessage))
            _strMessage = string.Empty;


        byte[] encoded = _tex.EncodeToPNG();

        wwwForm.AddBinaryData("image", encoded, "image.png", "image/png");
        wwwForm.AddField("message", _strMessage);


        Log.Print(string.Format("Send photo: size={0} message=\"{1}\"", encoded.Length, _strMessage)
            , Log.LOG_FLAG.LOG_FLAG_FACEBOOK);


        FB.API("me/photos", Facebook.HttpMethod.POST, delegate(FBResult result)
        {
            Log.Print("Send photo result: " + (string.IsNullOrEmpty(result.Error) ? result.Text : result.Error)
                , Log.LOG_FLAG.LOG_FLAG_FACEBOOK);

        }, wwwForm);

        return true;
    }


    
    


	/// <summary>
	/// Does nothing, and calls back nobody, when no session exists. The method name is matched
	/// case-insensitively, e.g. "post" becomes "POST"; any value not listed, such as "PUT", stays
	/// GET.
	/// </summary>
	protected void ExecGraphAPIRequest(FacebookGraphAPIRequest r)
	{
        if (!FB.IsLoggedIn)
            return;

        Facebook.HttpMethod httpMethod = Facebook.HttpMethod.GET;
        switch (r.TypeRequest.ToUpper())
        {
            case "GET":
                httpMethod = Facebook.HttpMethod.GET;
                break;

            case "POST":
                httpMethod = Facebook.HttpMethod.POST;
                break;

            case "DELETE":
                httpMethod = Facebook.HttpMethod.DELETE;
                break;
        }

		Log.Print("ExecGraphAPIRequest: " + r.Path, Log.LOG_FLAG.LOG_FLAG_DEBUG_MODE);

        // The closure captures r so the reply handler can recover its ExtraData.
        FB.API(r.Path, httpMethod, delegate(FBResult result) {

            Log.Print("FBResult: " + result.Text, Log.LOG_FLAG.LOG_FLAG_FACEBOOK);
            FBAPIResult(result, r);

        });
	}



    /// <summary>
    /// Passes result.Text whether or not the call failed; the context comes from ExtraData split on
    /// '|', or is null when ExtraData is empty.
    /// </summary>
    protected void FBAPIResult(FBResult result, FacebookGraphAPIRequest request)
    {
		// json param(s)
		string[] context = string.IsNullOrEmpty(request.ExtraData) ? null : request.ExtraData.Split('|');

		FacebookUtilBase.OnGraphApiReturn(result.Text, context);
    }



	/// <summary>
	/// By default adds the current SDK access token as a query parameter; with false the path is
	/// simply appended to the Graph API host.
	/// </summary>
	protected static string GetFBAPIUrl(string strQuery, bool bNeedAccessToken = true)
	{
		if (bNeedAccessToken)
		{
			return string.Format("{0}{1}?access_token={2}", "https://graph.facebook.com/", strQuery, FB.AccessToken);
		}
		else
		{
			return "https://graph.facebook.com/" + strQuery;
		}
	}




    protected void ExecAppRequest(FacebookRequest r, string[] strTo)
    {
        if (!FB.IsLoggedIn)
            return;

        
        // Defaults to 1 when SelectMax is null, non-numeric or out of int range, since every parse
        // exception is swallowed; "5" gives 5, "" gives 1.
        int nSelectMax = 1;
        try
        {
            nSelectMax = int.Parse(r.SelectMax);
        }
        catch (System.Exception)
        {
        }
        
        // Wraps the filter as a one-element JSON string array, e.g. x becomes ["x"].
        string strFilter = string.Format("[\"{0}\"]", r.Filter);

        Log.Print("FB.ExecAppRequest to=" + string.Join(",", strTo) + " filter=" + strFilter + " extraData=" + r.ExtraData, Log.LOG_FLAG.LOG_FLAG_FACEBOOK);

        // Arguments in order are message, recipients, filter, no excluded ids, the selection
        // limit, ExtraData and title; the callback passes the raw reply on.
        FB.AppRequest(
            r.Message,
            strTo,
            strFilter,
            null,
            nSelectMax,
            r.ExtraData,
            r.Title,

            delegate(FBResult result)
            {
                Log.Print("FBResult: " + result.Text, Log.LOG_FLAG.LOG_FLAG_FACEBOOK);
                FBAppRequestResult(result, r);

            });
    }



    /// <summary>
    /// Same context splitting as FBAPIResult, but routed to the app-request handler.
    /// </summary>
    protected void FBAppRequestResult(FBResult result, FacebookRequest request)
    {
		// json param(s)
		string[] context = string.IsNullOrEmpty(request.ExtraData) ? null : request.ExtraData.Split('|');

		FacebookUtilBase.OnAppRequestReturn(result.Text, context);
    }


    /// <summary>
    /// Skipped without a session. Otherwise it posts to the object's Open Graph URL with a single
    /// field, keyed by the object type, whose value is the template URL.
    /// </summary>
    public void ExecOpenGraph(OpenGraphObject og)
    {
        if (!FB.IsLoggedIn)
            return;


        Log.Print("ExecOpenGraph : ogobject:" + og.getOGObject() + " urltemplate:" + og.getUrlTemplate() + " urlopengraph:" + og.getUrlOpenGraph() + " OGBonusId:" + og.getOGBonusId()+" OGBonusCount:"+og.getOGBonusCount(), Log.LOG_FLAG.LOG_FLAG_FACEBOOK);

        Dictionary<string, string> dict = new Dictionary<string, string>();
        dict.Add(og.getOGObject(), og.getUrlTemplate());
        FB.API(og.getUrlOpenGraph(), Facebook.HttpMethod.POST
            , delegate(FBResult result)
            {
                Log.Print("FBResult: " + result.Text, Log.LOG_FLAG.LOG_FLAG_FACEBOOK);
                FBOpenGraphResult(result, og);
            }
            , dict
        );

    }


    /// <summary>
    /// Success is silent. An empty reply or a reply without an "id" field is logged as an error;
    /// nothing is reported back to the caller.
    /// </summary>
    protected void FBOpenGraphResult(FBResult result, OpenGraphObject og)
    {
        //{"id":"523954814345351"}
        if (string.IsNullOrEmpty(result.Text))
        {
            Log.Error("Failed to post opengraph: " + result.Error, Log.LOG_FLAG.LOG_FLAG_FACEBOOK);
        }
        else
        {
            JSONInStream json = new JSONInStream(result.Text);

            string id = null;
            json.ContentOptional("id", out id);

            if (string.IsNullOrEmpty(id))
            {
                Log.Error("Failed to post opengraph: " + result.Text, Log.LOG_FLAG.LOG_FLAG_FACEBOOK);
            }
        }

    }

}





//
// SPECIALIZED CLASSES
//

public class OpenGraphBuyObject : OpenGraphObject
{
    /// <summary>
    /// Uses the item id as the base identifier. Title and description are taken at index
    /// Const.CURRENT_LANG of the item's arrays. Unlike the two types below, no bonus item is set.
    /// </summary>
    public OpenGraphBuyObject(ItemModel item, bool postOnWall = false)
        : base(item.id.ToString(), postOnWall)
    {
        _OGAction = "buy";
        _OGObject = "object";
        _OGTemplate = "template.php";

        _title = item.names[(int)Const.CURRENT_LANG];
        _description = item.descriptions[(int)Const.CURRENT_LANG];
        _image = ObjectFactory.instance.getObjectPreviewFullPath(item,false);
    }
}

public class OpenGraphCookDish : OpenGraphObject
{
    /// <summary>
    /// The identifier combines the item id with the element's preview suffix; the description text
    /// depends only on whether the item is premium.
    /// </summary>
    public OpenGraphCookDish(ElementModel elem, bool postOnWall = false)
        : base(elem.itemModel.id + elem.SuffixPreviewUsury(), postOnWall)
    {
        _OGAction = "cook";
        _OGObject = "dish";
        _OGTemplate = "template.php";

        _title = elem.itemModel.names[(int)Const.CURRENT_LANG];
        _description = elem.itemModel.isPremium ? MelviFen.Unity.UTextManager.GetText("txt_og_itempremium_description") : MelviFen.Unity.UTextManager.GetText("txt_og_item_description");
        _image = ObjectFactory.instance.getObjectPreviewFullPath(elem, true, false);

        // Premium items give the fixed bonus id 1236 instead of their own id; the bonus count is
        // always one.
        _bonusItemId = (uint)(elem.itemModel.isPremium ? 1236 : elem.itemModel.id);
        _bonusItemCount = 1u;
    }
}


public class OpenGraphCraftObject : OpenGraphObject
{
    /// <summary>
    /// Same construction as OpenGraphCookDish, differing only in the action and object names.
    /// </summary>
    public OpenGraphCraftObject(ElementModel elem, bool postOnWall = false)
        : base(elem.itemModel.id + elem.SuffixPreviewUsury(), postOnWall)
    {
        _OGAction = "craft";
        _OGObject = "object";
        _OGTemplate = "template.php";

        _title = elem.itemModel.names[(int)Const.CURRENT_LANG];
        _description = elem.itemModel.isPremium ? MelviFen.Unity.UTextManager.GetText("txt_og_itempremium_description") : MelviFen.Unity.UTextManager.GetText("txt_og_item_description");
        _image = ObjectFactory.instance.getObjectPreviewFullPath(elem, true, false);

		_bonusItemId = (uint)(elem.itemModel.isPremium ? 1236 : elem.itemModel.id);
		_bonusItemCount = 1u;
    }
}
