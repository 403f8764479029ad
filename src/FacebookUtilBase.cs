/*
 * Builds Facebook Graph API queries and app-request payloads, then parses their replies into
 * player, friend, gift and invite updates for the game. Each builder tags its request with an
 * extraData string whose first pipe-separated field is a numeric answer or send-request type. When
 * the reply returns, OnGraphApiReturn or OnAppRequestReturn parse that field and route the
 * response to the matching handler. Later fields carry a Facebook ID, a friend-list context ID or
 * encoded gift data. Friend-list calls pair a request with an sGetFriendListContext that waits in
 * a shared static list until OnFriendListResult finds it by ID, removes it and fires its callback.
 */
using System.Collections.Generic;
using MelviFen.Unity;
using System;
using UnityEngine;

/// <summary>
/// Base of FacebookUtils
/// Contains functions and stuff that don't change between SDK version
/// </summary>
public abstract class FacebookUtilBase
{
    public delegate void InitDelegate(bool bSuccess, string strError);
    public delegate void LoginDelegate(bool bSuccess, string strError);
    public delegate void HideUnityDelegate(bool bUnityShown);

    public const int NB_MAX_RECIPIENTS = 50;

    /// <summary>
    /// Set by BuildRequestSendGiftInternal to the first recipient's platform ID, or to
    /// AccountConfig.FB_ID_RECEIVER when the recipient list is null or empty. It is public and
    /// static, so it holds the latest gift target across calls.
    /// </summary>
    public static string m_fakeGiftReceiverFriendfbId = string.Empty;
    /// <summary>
    /// Shared counter for friend-list context IDs. Each sGetFriendListContext constructor takes the
    /// current value and then increments it, so the first context gets 1234, the next 1235, and so
    /// on.
    /// </summary>
    protected static uint m_GetFriendListUniqueID = 1234;

    /// <summary>
    /// Links one friend-list request to its caller. The unique ID travels in the request's
    /// extraData and comes back with the reply, where OnFriendListResult uses it to find this
    /// context and call callback with userParam.
    /// </summary>
    protected class sGetFriendListContext
    {
        public CallBackGetFriends callback;
        public System.Object userParam;
        
        private uint uniqueID;

        public sGetFriendListContext(CallBackGetFriends _callback, System.Object _userParam)
        {
            this.uniqueID = m_GetFriendListUniqueID++;
            this.callback = _callback;
            this.userParam = _userParam;
        }

        public uint GetUniqueID()
        {
            return this.uniqueID;
        }
    };

    /// <summary>
    /// Pending friend-list contexts. An entry must be added here before its reply arrives.
    /// OnFriendListResult removes the matching entry when the reply comes in, so each context is
    /// answered at most once, and a reply whose ID is not found is dropped with a warning.
    /// </summary>
    protected static List<sGetFriendListContext> m_friendListContextList = new List<sGetFriendListContext>();

    protected static FacebookUtilBase m_instance = null;
    /// <summary>
    /// Initialize FacebookSDK
    /// </summary>
    /// <param name="dlgtInit">Callback to execute when init is finished</param>
    public static void Init(InitDelegate dlgtInit = null, HideUnityDelegate dlgtHideUnity = null)
    {
        Log.Error("FaceBookUtil::Init() - no implementation");
    }

    /// <summary>
    /// Login to FacebookSDK
    /// </summary>
    /// <param name="dlgtLogin">Callback to execute when login if finished</param>
    public static void Login(LoginDelegate dlgtLogin)
    {
        Log.Error("FaceBookUtil::Login() - no implementation");
    }

    /// <summary>
    /// Get FB access token.
    /// </summary>
    /// <value>The access token.</value>
    public static string AccessToken
    {
        get { return string.Empty; }
    }

    public static System.DateTime AccessTokenExpiresAt
    {
        get { return System.DateTime.MinValue; }
    }

    public static string AppId
    {
        get { return string.Empty; }
    }

    protected static FacebookGraphAPIRequest BuildRequestRetrieveFacebookID()
    {
        // extraData is only the answer type here, so OnGraphApiReturn gets an infoSplit with one
        // element. The IdFacebookAsk branch reads id, gender and birthday from the reply.
        return (new FacebookGraphAPIRequest("me/", "JSFacebookFacebookApiReturn", ((int)(Const.AnswerFacebookApiType.IdFacebookAsk)).ToString(), string.Empty, "GET", false, true));
    }

    protected static FacebookGraphAPIRequest BuildRequestHasLikedPage()
    {
        string query = "SELECT uid FROM page_fan WHERE uid=me() AND page_id=FACEBOOK_PAGE_ID_PLACEHOLDER";
        // EscapeURL encodes spaces as '+', and the Replace turns them into %20 so the query string
        // carries percent-encoded spaces. A literal plus in the query is already escaped as %2B,
        // so only spaces are affected.
        query = WWW.EscapeURL(query);
        query = query.Replace("+", "%20");
        // The GetLikeStatus type routes the reply to OnLikeStatusResult, which treats any row in
        // data as the player having liked the page.
        return (new FacebookGraphAPIRequest("/fql?q=" + query, "JSFacebookFacebookApiReturn", ((int)(Const.AnswerFacebookApiType.GetLikeStatus)).ToString(), string.Empty, "get", false, true));
    }
    
    protected static FacebookGraphAPIRequest BuildRequestGetFriendInfo(string _facebookID)
    {
        // Marks the friend's info as in flight before sending: bit 0x01 of the updating mask is
        // set and the same bit of the updated mask is cleared. The picture request uses bit 0x02,
        // so both can be pending at once. An unknown ID skips the marking but still builds the
        // request.
        PlayerModel _friend = Main.Instance.Player.GetAnyFacebookFriend(_facebookID);

        if (_friend != null)
        {
            _friend.isFacebookDataUpdating |= 0x01;
            _friend.isFacebookDataUpdated  &= ~0x01u;
        }

        // extraData is "type|facebookID"; for example, ID 42 gives the FriendInfoHud number, a
        // pipe and 42. OnGraphApiReturn reads infoSplit[1] back as the ID to update.
        string extraData = ((int)(Const.AnswerFacebookApiType.FriendInfoHud)) + "|" + _facebookID;
        return (new FacebookGraphAPIRequest(_facebookID, "JSFacebookFacebookApiReturn", extraData, string.Empty, "GET", false, true));
    }
    

    protected static FacebookGraphAPIRequest BuildRequestGetFriendPicture(string _facebookID)
    {
        PlayerModel _friend = Main.Instance.Player.GetAnyFacebookFriend(_facebookID);

        if (_friend != null)
        {
            _friend.isFacebookDataUpdating |= 0x02;
            _friend.isFacebookDataUpdated  &= ~0x02u;
        }

        string extraData = ((int)(Const.AnswerFacebookApiType.FriendPictureHud)) + "|" + _facebookID;
        // The ID/picture path asks for the picture. The FriendPictureHud branch reads data.url
        // from the reply and passes it on with the ID taken from extraData.
        return (new FacebookGraphAPIRequest(_facebookID + "/picture", "JSFacebookFacebookApiReturn", extraData, string.Empty, "GET", false, true));
    }

    protected static FacebookGraphAPIRequest BuildRequestGetAppRequests()
    {
        // The AppRequests type routes the reply to OnGetAppRequestsResult with isLoveBox false.
        return (new FacebookGraphAPIRequest("me/apprequests", "JSFacebookFacebookApiReturn", ((int)(Const.AnswerFacebookApiType.AppRequests)).ToString(), string.Empty, "get", false, true));
    }

    protected static FacebookGraphAPIRequest BuildRequestGetFriendList(sGetFriendListContext context, bool _allFriends = false, bool _onlyAppUser = false)
    {
        string query = "SELECT uid, name, is_app_user, pic_square ";
		query       += "FROM user ";
		query       += "WHERE uid IN (SELECT uid2 FROM friend WHERE uid1 = me()) ";

		// Filters on app install: _allFriends adds no clause; otherwise _onlyAppUser picks friends
		// who installed the game (1) or who did not (0).
		if(!_allFriends)
		{
			if(_onlyAppUser)
			{
				query   += "AND is_app_user = 1";		// users who have installed our game
			}
			else
			{
				query   += "AND is_app_user = 0";		// users who have not installed our game
			}
		}

        query = WWW.EscapeURL(query);
        query = query.Replace("+", "%20");

        // extraData fields are type, context ID, all-friends flag and app-only flag. For example,
        // context 1235 with _onlyAppUser true gives "<type>|1235|0|1". OnFriendListResult reads
        // back only field 1.
        string extraData = ((int)(Const.AnswerFacebookApiType.GetFriendListv2)).ToString() + "|" + context.GetUniqueID().ToString() + "|" + ((_allFriends) ? "1" : "0") + "|" + ((_onlyAppUser) ? "1" : "0");
        return (new FacebookGraphAPIRequest("/fql?q=" + query, "JSFacebookFacebookApiReturn", extraData, string.Empty, "get", false, true));
    }
    
    /// <summary>
    /// Builds an app-install request to the comma-separated ID list. _loveBox picks the
    /// send-request type written as extraData, which OnAppRequestReturn later uses to choose the
    /// love-box flag for OnInviteFriendResult.
    /// </summary>
    protected static FacebookRequest BuildRequestInviteFriend(string _facebookIDList, bool _loveBox) 
    {
        string extraData =  string.Empty; 
        if (_loveBox)
        {
            extraData = ((int)(Const.FacebookSendRequestType.InviteFriend_lovebox)).ToString();
       }
        else
        {
			extraData = ((int)(Const.FacebookSendRequestType.InviteFriend)).ToString();
		}
		return new FacebookRequest(UTextManager.GetText("txt_fb_invitefriend_title"), UTextManager.GetText("txt_fb_invitefriend_message"), extraData, FacebookRequest.FacebookTypeRequest.app_install, _facebookIDList, string.Empty, FacebookRequest.FilterValues.all);
    }

    public static void OnAppRequestReturn(string response, string[] infoSplit) 
    {
        // infoSplit[0] must be a decimal integer, because int.Parse throws otherwise. Types not
        // listed fall to default and do nothing.
        Const.FacebookSendRequestType _type = (Const.FacebookSendRequestType)(int.Parse(infoSplit[0]));
        switch (_type)
        {
            case Const.FacebookSendRequestType.InviteFriend:
                OnInviteFriendResult(response, infoSplit, false);
                // Only the two invite types set g_InviteRequestFinished, and they set it even when
                // the reply was empty and no friend was recorded. The gift path leaves it
                // unchanged.
                g_InviteRequestFinished = true;
                break;
            case Const.FacebookSendRequestType.InviteFriend_lovebox:
                OnInviteFriendResult(response, infoSplit, true);
                g_InviteRequestFinished = true;
                break;
            case Const.FacebookSendRequestType.SendGift:
                OnSendGiftResult(response, infoSplit);
                break;


            default:
                break;
        }    
    }

    public static void OnInviteFriendResult(string response, string[] infoSplit, bool fromLoveBox) 
    {
        Log.Print("OnInviteFriendResult " + response);

        // An empty response is ignored: nothing is tracked and no mission check runs.
        if (string.IsNullOrEmpty(response))
        {
            return;
        }
        bool bInviteDone = false;
        JSONInStream jsonDataMain = new JSONInStream(response);
               
        // Browser selection, with multiple friends
        if (jsonDataMain.Has("requests"))
        {
         
            int friendCount = 0;
            // Each entry of requests holds its own request id and a single to ID. Each entry is
            // recorded through InvitedFriend and counted for the batch tracking call below.
            jsonDataMain.List("requests", (int index, JSONInStream jsonData) =>
            {
                string friendFacebookID = string.Empty;
                string fbRequestId = string.Empty;

                jsonData.Start(0);
                jsonData.Content("id", out fbRequestId);
                jsonData.Content("to", out friendFacebookID);
                jsonData.End();

                InvitedFriend(fbRequestId, friendFacebookID);
                bInviteDone = true;
                friendCount ++;
            });
               

            if(friendCount > 0)
            {
                HoneyTracksUtil.ViralityInviteSend("Footer one", friendCount);
            }
                
        }

        // App selection, no multiple friends possible
        if (jsonDataMain.Has("request") && jsonDataMain.Has("to"))
        {
            string fbRequestId;
            int friendCount = 0;
            // In this shape one request id covers all recipients, so each recipient gets the id
            // "request_friendID" to keep it unique; for example, request 777 and friend 42 give
            // 777_42. Only string-valued fields of each to entry are taken as friend IDs.
            jsonDataMain.Content("request", out fbRequestId);

            jsonDataMain.List("to", (int nIdx, JSONInStream jsData) =>
            { 
                foreach (JSONField field in jsData.node.fields_)
                {
                    if (field.value is JSONStringFieldValue)
                    {
                        string friendFacebookID = ((JSONStringFieldValue)field.value).value;
                        string uniqueRequestid = fbRequestId + "_" + friendFacebookID;
                        InvitedFriend(uniqueRequestid, friendFacebookID);
                        bInviteDone = true;
                        friendCount ++;
                    }
                }
            });
            
            if(friendCount > 0)
            {
                HoneyTracksUtil.ViralityInviteSend("Footer one", friendCount);
            }
        }

        // Both shapes can match the same response. bInviteDone is true if either shape produced at
        // least one invited friend.
        if(bInviteDone)
        {
            // The flag is raised only around CheckMissionsObjectives, so that check sees an
            // invitation for this one call. It is then cleared so later checks do not count it
            // again.
            Main.Instance.Player.hasInviteFriend = true;
            MissionsManager.Instance.CheckMissionsObjectives();
            Main.Instance.Player.hasInviteFriend = false;
        }
        else
        {
            Log.Print("player abort to invite a friend" + response);
        }

    }

    /// <summary>
    /// Side effects for each invited friend: a unique tracking event keyed by request id, and
    /// Main.Instance.OnInviteFriend with the friend's ID.
    /// </summary>
    protected static void InvitedFriend(string fbRequestId, string fbId)
    {
        Log.Print("player had invited a friend fbID=" + fbId + " requestId=" + fbRequestId);

        HoneyTracksUtil.ViralityInviteSendUnique(fbRequestId, fbId);

        Main.Instance.OnInviteFriend(fbId);

    }

    public static void OnGetAppRequestsResult(string response, bool isLoveBox)
    {
        Log.Print("OnGetAppRequestsResult " + response, Const.LogFacebookReturn);
        if (string.IsNullOrEmpty(response))
        {
            return;
        }

        JSONInStream jsonDataMain = new JSONInStream(response);

        List<cFACEBOOKFriendRequest> fbFriendRequestList = new List<cFACEBOOKFriendRequest>();
        List<string> appRequestUniqueList = new List<string>();
        List<string> appRequestToRemoveList = new List<string>();
        // A reply with an error key leaves all lists empty, so no web-service call and no deletion
        // follow.
        if (!jsonDataMain.Has("error"))
        {
            jsonDataMain.List("data", (int index, JSONInStream jsonData) =>
            {
                string fbRequestId = string.Empty;
                string fbSenderID = string.Empty;

                jsonData.Start(0);

                jsonData.Content("id", out fbRequestId);

                jsonData.Start("from");
                jsonData.Content("id", out fbSenderID);
                jsonData.End();

                jsonData.End();

                Log.Print("player has been invited sucessfully by a friend fbID=" + fbSenderID + " requestId=" + fbRequestId);
                // The player's ID falls back to an empty string when no player is loaded. It is
                // encoded into each request's origin data.
                string fbPlayerID = (Main.Instance.Player != null) ? Main.Instance.Player.GetPlayerFacebookID() : string.Empty;
                // a friend can only offer once..
                if (appRequestUniqueList.Contains(fbSenderID))
                {
                    // we DO delete the request
                    appRequestToRemoveList.Add(fbRequestId);
                    
                }
                else
                {


                    // The first request from each sender is kept and later ones from the same
                    // sender are queued for deletion. For example, requests A from X, B from Y and
                    // C from X keep A and B and delete C.
                    appRequestUniqueList.Add(fbSenderID);

                    cFACEBOOKFriendRequest cFBFriendRequest;
                    if (isLoveBox)
                    {
                        // Love-box requests get a random free love-box gift model; the other
                        // branch uses a fixed model id.
                        uint lovebox = GDModel.instance.GetRandomFreeGiftLoveBox();
                        string originData = sPendingItemData.EncodeInviteOriginData(fbPlayerID, true, false);

                        cFBFriendRequest = new cFACEBOOKFriendRequest(fbRequestId, fbSenderID, lovebox,
                                                                                       sPendingItemData.OriginType.INVITE, originData);
                    }
                    else
                    {

                        string originData = sPendingItemData.EncodeInviteOriginData(fbPlayerID, false, false);
                        cFBFriendRequest = new cFACEBOOKFriendRequest(fbRequestId, fbSenderID, 1234u,
                                                                                       sPendingItemData.OriginType.INVITE, originData);
                    }
                    
                    fbFriendRequestList.Add(cFBFriendRequest);
                }
               

            });



        }


        if (fbFriendRequestList.Count > 0)
        {

            // All kept requests go to the server in one WSRequestFBFriendRequest, whose callback
            // only logs the result.
            WSRequestFBFriendRequest.WSRequestFBFriendRequestCallBack callBack = (string result, System.Object param) =>
            {
                Log.Print("WSRequestFBFriendRequest result=" + result, Const.LogFacebookReturn);
            };

            WSRequestFBFriendRequest _requestFBFriendRequest = new WSRequestFBFriendRequest(fbFriendRequestList, null, callBack, null);
            _requestFBFriendRequest.PostRequest();

        }

        if (appRequestToRemoveList.Count > 0)
        {

            foreach (string appRequestToRemove in appRequestToRemoveList)
            {
                // Each duplicate is removed with a Graph API delete on its request id. The
                // DeleteAppRequest type makes OnGraphApiReturn ignore the reply.
                FacebookGraphAPIRequest fbGraphAPIRequest = new FacebookGraphAPIRequest("/" + appRequestToRemove, "JSFacebookFacebookApiReturn", ((int)(Const.AnswerFacebookApiType.DeleteAppRequest)).ToString(), string.Empty, "delete", false, true);
                FacebookUtilSDK.CallGraphAPI(fbGraphAPIRequest);
            }
        }
    }

    public static void OnGraphApiReturn(string response, string[] infoSplit)
    {
        if (string.IsNullOrEmpty(response)) { return; }

        // Only replies whose first character is '{' are handled. Arrays, plain text or a reply
        // with leading whitespace are dropped silently.
        if (response[0] != '{') { return; }

        JSONInStream jsonDataMain = null;

        if (infoSplit == null || infoSplit.Length == 0)
        {
            Log.Warn("invalid 'extraData' type in json:" + response);
            return;
        }
        // int.Parse throws if the type field is not numeric.
        Const.AnswerFacebookApiType answerFacebookApiType = (Const.AnswerFacebookApiType)(int.Parse(infoSplit[0]));

        // Only these three types are parsed here. The others pass the raw response to handlers
        // that parse it themselves, so jsonDataMain stays null for them and must not be used
        // outside these three cases.
        if (
                answerFacebookApiType == Const.AnswerFacebookApiType.FriendPictureHud ||
                answerFacebookApiType == Const.AnswerFacebookApiType.FriendInfoHud ||
                answerFacebookApiType == Const.AnswerFacebookApiType.IdFacebookAsk
            )
        {
            // A parse failure drops the reply without calling any update.
            try
            {
                jsonDataMain = new JSONInStream(response);
            }
            catch (Exception)
            {
                return;
            }

            if (jsonDataMain == null)
            {
                return;
            }

        }

        switch (answerFacebookApiType)
        {
            case Const.AnswerFacebookApiType.FriendPictureHud:

                string url;
                jsonDataMain.Start("data");
                jsonDataMain.Content("url", out url);
                jsonDataMain.End();

                string facebookId = string.Empty;
                // The ID comes from extraData, not from the reply. A missing second field passes
                // an empty ID.
                if (infoSplit.Length >= 2)
                {
                    facebookId = infoSplit[1];
                }

                Main.Instance.OnFacebookUpdatePictureUrl(facebookId, url);

                break;
            case Const.AnswerFacebookApiType.FriendInfoHud:
                string name;
                jsonDataMain.Content("name", out name);

                string facebookId2 = string.Empty;
                if (infoSplit.Length >= 2)
                {
                    facebookId2 = infoSplit[1];
                }

                Main.Instance.OnFacebookUpdatePlayerInfo(facebookId2, name);

                break;
            case Const.AnswerFacebookApiType.IdFacebookAsk:
                string idFacebook;
                jsonDataMain.Content("id", out idFacebook);

                string genderFacebook;
                jsonDataMain.Content("gender", out genderFacebook);

                string birthdayFacebook;
                jsonDataMain.Content("birthday", out birthdayFacebook);
                // The birthday is read as MM/dd/yyyy, and only the year is passed to
                // SetPlayerFacebookID.
                int year = Utils.GetYearFromDate(birthdayFacebook, "MM/dd/yyyy");

                if (Main.Instance.Player != null)
                {
                    Main.Instance.Player.SetPlayerFacebookID(idFacebook, genderFacebook, year);
                }

                // When the credits popup is open, it also receives the ID.
                if (PopupManager.instance.CurrentPopupType == "popup_credits")
                {
                    (PopupManager.instance.currentPopup as PopupBuyCredits).OnBuyCreditsFacebookApiReturn(idFacebook);
                }

                break;

            case Const.AnswerFacebookApiType.AppRequests:
                OnGetAppRequestsResult(response, false);
                break;
            case Const.AnswerFacebookApiType.AppRequests_lovebox:
                OnGetAppRequestsResult(response, true);
                break;
            case Const.AnswerFacebookApiType.DeleteAppRequest:
                // Replies to duplicate-request deletions need no handling.
                break;

            // Both friend-list types share one handler, which reads the context ID from
            // infoSplit[1].
            case Const.AnswerFacebookApiType.GetFriendList: 
				OnFriendListResult(response, infoSplit); 
				break;
			case Const.AnswerFacebookApiType.GetFriendListv2: 
				OnFriendListResult(response, infoSplit); 
				break;
            case Const.AnswerFacebookApiType.GetLikeStatus: 
                OnLikeStatusResult(response); 
                break;
            default: Log.Warn("Error unknown callback type facebook api return : " + answerFacebookApiType); break;
        }
    }

    public static void OnFriendListResult(string response, string[] infoSplit)
    {
        if (string.IsNullOrEmpty(response))
        {
            Log.Warn("OnFriendListResult failed : empty result");
            return;
        }

        // A reply needs at least the type and the context ID in extraData.
        if (infoSplit.Length <= 1)
        {
            Log.Warn("OnFriendListResult failed : bad result");
            return;
        }

        uint id = uint.Parse(infoSplit[1]);

        sGetFriendListContext getFriendListContext = null;

        // The found context is removed before use, so a repeated reply with the same ID finds
        // nothing and is dropped.
        for(int i = 0 ; i < m_friendListContextList.Count; ++i)
        {
            if(m_friendListContextList[i].GetUniqueID() == id)
            {
                getFriendListContext = m_friendListContextList[i];
                m_friendListContextList.RemoveAt(i);
                break;
            }
        }

        if(getFriendListContext == null)
        {
            Log.Warn("OnFriendListResult failed : context not found");
            return;
        }

        List<sFBFriendData> friendList = new List<sFBFriendData>{};

        JSONInStream jsonDataMain = new JSONInStream(response);

        // Without data the callback still runs, with an empty list.
        if (jsonDataMain.Has("data"))
        {
            jsonDataMain.List("data", (int index, JSONInStream jsonData) => 
            {
                string uid      = string.Empty;
                string name     = string.Empty;
                string pic      = string.Empty;
                bool   appUser	= false;
                double dUID     = 0d;

                jsonData.Start(0);
                // uid is read as a double and turned back into a string through an integer, so the
                // ID's text is plain digits.
                jsonData.Content("uid", ref dUID);
                jsonData.Content("name", out name);
                jsonData.Content("pic_square", out pic);
                jsonData.Content("is_app_user", ref appUser);
                jsonData.End();

                uid  = ((ulong)dUID).ToString();
                // The pic_square value read above is replaced by the ID-based picture URL, which
                // is also the URL new models store.
                pic  = getFBImageURL(uid);

				friendList.Add(new sFBFriendData(uid, name, pic, appUser));
            });
        }

		// Update our (non facebook-friend) database with new stuff from fb friend list
        bool anyChange = false;

        // Merges the list into the friend models. An unknown ID creates a partial friend flagged
        // as Facebook, with id uint.MaxValue and not marked as a full friend. A known friend
        // without the app is refreshed from the list. A known friend who already has the app is
        // left unchanged.
        for (int i = 0; i < friendList.Count; ++i)
		{
			PlayerModel model = Main.Instance.Player.GetAnyFacebookFriend(friendList[i].fbID);

			if(model == null)
			{
				PlayerModel newPlayer = new PlayerModel();
				
				newPlayer.id				= uint.MaxValue;
				newPlayer.facebookName		= friendList[i].name;
				newPlayer.idPlateform		= friendList[i].fbID;
				newPlayer.urlImage			= getFBImageURL(friendList[i].fbID);
				newPlayer.possessApp		= friendList[i].isAppUser;
				newPlayer.isFullFriend		= false;
				newPlayer.plateformType		= PlayerModel.PlateformFromType.FACEBOOK;

				Main.Instance.AddFriendPlayer(newPlayer, false);

                anyChange = true;
			}
            else if(!model.possessApp)
			{
                model.facebookName          = friendList[i].name;
                model.idPlateform           = friendList[i].fbID;
                model.urlImage              = getFBImageURL(friendList[i].fbID);
                model.possessApp            = friendList[i].isAppUser;
                model.isFullFriend          = false;
                model.plateformType         = PlayerModel.PlateformFromType.FACEBOOK;

                anyChange = true;
            }
		}

        // The friend display is refreshed once after the loop, and only if a model was added or
        // changed.
        if(anyChange)
        {
            Main.Instance.RefreshFriendPlayer();
        }

		// The callback gets the full list, including friends whose models were not touched.
		getFriendListContext.callback(friendList, getFriendListContext.userParam);
	}

    public static void OnLikeStatusResult(string response)
    {
        // Reset first, so an empty reply or an empty data list leaves the flag false. Any single
        // row sets it true.
        Main.Instance.m_playerAlreadyLiked = false;
        if(string.IsNullOrEmpty(response))
        {
            Log.Warn("OnLikeStatusResult : empty result");
            return;
        }

        JSONInStream jsonDataMain = new JSONInStream(response);


        if (jsonDataMain.Has("data"))
        {
            jsonDataMain.List("data", (int index, JSONInStream jsonData) =>
                {
                    Main.Instance.m_playerAlreadyLiked = true;
            });
        }
    }

    /// <summary>
    /// Produces the gift app request and the comma-joined recipient list, and returns both through
    /// out parameters.
    /// </summary>
    public static void BuildRequestSendGiftInternal(Const.TYPE_GIFT _type, CGiftParam _giftParam, PlayerModel[] _playerToSendList, out FacebookRequest _request, out string _toParam)
    {
        _toParam = string.Empty;
        string friendsInfo = string.Empty;
        if ((_playerToSendList != null) && (_playerToSendList.Length > 0))
        {
            // IDs are joined with commas; for example, three players with IDs 1, 2 and 3 give
            // "1,2,3".
            for (int i = 0; i < _playerToSendList.Length; i++)
            {
                if (i != 0)
                {
                    _toParam += ",";
                }
                _toParam += _playerToSendList[i].idPlateform;
            }
            friendsInfo = " friend " + _toParam;
            m_fakeGiftReceiverFriendfbId = _playerToSendList[0].idPlateform;
        }
        else
        {
            m_fakeGiftReceiverFriendfbId = AccountConfig.FB_ID_RECEIVER;
        }

        // Logging only: the chain picks a source label by gift type, and types not listed log
        // nothing.
        if (_type == Const.TYPE_GIFT.FROM_INVITE)
        {
            Log.Print("Gift (" + _giftParam.m_giftItemModelId + ") to invite" + friendsInfo);
        }
        else if (_type == Const.TYPE_GIFT.FROM_HUD)
        {
            Log.Print("Free Gift (" + _giftParam.m_giftItemModelId + ") from HUD" + friendsInfo);
        }
        else if (_type == Const.TYPE_GIFT.FROM_HUD_FRIEND)
        {
            Log.Print("Free Gift (" + _giftParam.m_giftItemModelId + ") from friendHUD " + friendsInfo);
        }
        else if (_type == Const.TYPE_GIFT.FROM_JAVASCRIPT)
        {
            Log.Print("Gift (" + _giftParam.m_giftItemModelId + ") from Javascript" + friendsInfo);
        }
        else if (_type == Const.TYPE_GIFT.FROM_FACEBOOK_OPENGRAPH)
        {
            Log.Print("Gift (" + _giftParam.m_giftItemModelId + ") from Facebook OpenGraph" + friendsInfo);
        }
        else if (_type == Const.TYPE_GIFT.ELEMENT_ON_SCENE)
        {
            Log.Print("Gift (" + _giftParam.m_giftItemModelId + ") from scene" + friendsInfo);
        }
        else if (_type == Const.TYPE_GIFT.FROM_SHOP)
        {
            Log.Print("Gift (" + _giftParam.m_giftItemModelId + ") from SHOP" + friendsInfo);
        }
        else if (_type == Const.TYPE_GIFT.FROM_CONTAINER)
        {
            Log.Print("Gift (" + _giftParam.m_giftItemModelId + ") from CONTAINER" + friendsInfo);
        }
        else if (_type == Const.TYPE_GIFT.FROM_POPUP_GIFT)
        {
            Log.Print("Gift (" + _giftParam.m_giftItemModelId + ") from popup gift " + friendsInfo);
        }
        else if (_type == Const.TYPE_GIFT.FROM_POPUP_DAILY_REWARD)
        {
            Log.Print("Gift (" + _giftParam.m_giftItemModelId + ") from popup Daily Reward " + friendsInfo);
        }
        else if (_type == Const.TYPE_GIFT.FROM_POPUP_NEED_ENERGY)
        {
            Log.Print("Gift (" + _giftParam.m_giftItemModelId + ") from popup Ask Energy " + friendsInfo);
        }
        else if (_type == Const.TYPE_GIFT.FROM_GIFT_BACK)
        {
            Log.Print("Gift (" + _giftParam.m_giftItemModelId + ") from popup gift back " + friendsInfo);
        }

        string giftData = string.Empty;
        _giftParam.Encode(out giftData);
        // The data field is "SendGift type|encoded gift". OnAppRequestReturn splits it on '|' and
        // OnSendGiftResult reassembles it. The request is filtered to app users.
        _request = new FacebookRequest(UTextManager.GetText("txt_fb_gift_message"), UTextManager.GetText("txt_fb_gift_title"), ((int)Const.FacebookSendRequestType.SendGift).ToString() + "|" + giftData, FacebookRequest.FacebookTypeRequest.apprequests, _toParam, "1", FacebookRequest.FilterValues.app_users);
    }

    protected static void OnSendGiftResult(string response, string[] infoSplit)
    {
        if (infoSplit == null || infoSplit.Length <= 1)
        {
            // Missing gift data is reported with an empty origin, a null list and "json empty".
            WSManager.Instance.OnGiftResult(string.Empty, null, "json empty");
            return;
        }
        string originData = string.Empty;
        // Fields after the type are rejoined with '|' to rebuild the encoded gift, since its own
        // text may contain pipes. For example, infoSplit ["<type>", "a", "b"] gives "a|b".
        for (int i = 1; i < infoSplit.Length; ++i)
        {
            if (i != 1)
            {
                originData += "|";
            }
            originData += infoSplit[i];
        }
        string errorStr = string.Empty;
        // A null list means failure, with the reason in errorStr; an empty list means there was no
        // recipient.
        List<cFACEBOOKFriendRequest> fbGiftRequestList = GetFriendReceiverFromJSON(response, originData, out errorStr);
        WSManager.Instance.OnGiftResult(originData, fbGiftRequestList, errorStr);
    }

    /// <summary>
    /// Returns null on failure and a possibly empty list otherwise. The literal reply "error",
    /// origin data that fails to decode, or a reply with an error key give null; an empty reply
    /// gives an empty list.
    /// </summary>
    private static List<cFACEBOOKFriendRequest> GetFriendReceiverFromJSON(string response, string originData, out string errorStr)
    {
        errorStr = string.Empty;
        if (!string.IsNullOrEmpty(response) && response == "error")
        {
            errorStr = "json error";
            // Error.
            return null;
        }

        CGiftParam giftParam = new CGiftParam();
        if (!giftParam.Decode(originData))
        {
            errorStr = "invalid originData";
            return null;
        }

        uint giftModelID = giftParam.m_giftItemModelId;
        
        List<cFACEBOOKFriendRequest> fbGiftRequestList = new List<cFACEBOOKFriendRequest>();

        if (string.IsNullOrEmpty(response))
        {
            return fbGiftRequestList;
        }

        JSONInStream jsonDataMain = new JSONInStream(response);

        if (jsonDataMain.Has("error"))
        {
            // The message text, when present, becomes errorStr.
            jsonDataMain.ContentOptional("message", ref errorStr);
            return null;
        }

        // Browser selection, with multiple friends
        if (jsonDataMain.Has("requests"))
        {
            jsonDataMain.List("requests", (int index, JSONInStream jsonData) =>
            { 
                string fbRequestId = string.Empty;
                string friendFacebookID = string.Empty;

                jsonData.Start(0);
                jsonData.Content("id", out fbRequestId);
                jsonData.Content("to", out friendFacebookID);
                jsonData.End();

                // Every entry gets the same gift model and origin data, since one gift may go to
                // several friends.
                fbGiftRequestList.Add(new cFACEBOOKFriendRequest(fbRequestId, friendFacebookID, giftModelID, sPendingItemData.OriginType.GIFT, originData));
            });
        }

        // App selection, no multiple friends possible
        if (jsonDataMain.Has("request") && jsonDataMain.Has("to"))
        {
            string fbRequestId;
            jsonDataMain.Content("request", out fbRequestId);
            jsonDataMain.List("to", (int nIdx, JSONInStream jsData) =>
            { 
                foreach (JSONField field in jsData.node.fields_)
                {
                    if (field.value is JSONStringFieldValue)
                    {
                        string friendFacebookID = ((JSONStringFieldValue)field.value).value;
                        // Uses the same request-id uniqueness scheme as the invite handler,
                        // request id plus "_" plus friend ID.
                        string uniqueRequestid  = fbRequestId + "_" + friendFacebookID;
                        fbGiftRequestList.Add(new cFACEBOOKFriendRequest(uniqueRequestid, friendFacebookID, giftModelID, sPendingItemData.OriginType.GIFT, originData));
                    }
                }});
        }

        return fbGiftRequestList;
    }

    public static string getFBImageURL(string facebookId)
    {
        // The picture URL is built from the ID alone, without any request.
        return "https://graph.facebook.com/" + facebookId + "/picture";
    }

    public static string EncodeBase64Texture2D(Texture2D _tex)
    {
        // Texture2D.EncodeToPNG needs a readable texture. The PNG bytes become a base64 string.
        byte[] pngData = _tex.EncodeToPNG();
        return System.Convert.ToBase64String(pngData);
    }

    /// <summary>
    /// Set true by OnAppRequestReturn after either invite result. Nothing in this class resets it.
    /// </summary>
    public static bool g_InviteRequestFinished = false;
}
