/*
 * Bridges the game and its hosting web page: it answers Facebook Graph API and Open Graph calls,
 * forwards page callbacks to FacebookUtilBase, and runs the pause handshake around fullscreen. A
 * pause request that arrives in fullscreen first switches fullscreen off and sets m_mustRender or
 * m_mustAskPause. Update then re-runs the matching method on a later frame, once Screen.fullScreen
 * reads false. JSEndGamePause copies m_oldFullscreenState into m_isRestoreFullScreen, and Update
 * restores fullscreen only when the static m_isWindowGainFocus flag is also set, clearing both
 * flags.
 */
using System;
using UnityEngine;
using System.Collections;

public partial class JSCommunication : MonoBehaviour
{
    // singleton du JSCommunication dans GameScene
    private static JSCommunication m_instance = null;
    /// <summary>
    /// Finds the component on the object tagged GameScene and caches it; while no such object or
    /// component exists it returns null and searches again on the next access.
    /// </summary>
    public static JSCommunication Instance
    {
        get
        {
            if (m_instance == null)
            {
                GameObject go = GameObject.FindGameObjectWithTag("GameScene");
                if (go != null)
                {
                    m_instance = go.GetComponent<JSCommunication>();
                }
            }

            return m_instance;
        }
    }

    /// <summary>
    /// Polls every frame because leaving fullscreen does not take effect at once; each deferred
    /// action clears its flag before running so it fires only once.
    /// </summary>
    void Update()
    {
        if (m_mustRender && !Screen.fullScreen)
        {
            m_mustRender = false;
            OnRenderPause();
        }

        if (m_mustAskPause && !Screen.fullScreen)
        {
            m_mustAskPause = false;
            AskJSPause();
        }


        // Both conditions must hold in the same frame: an external pause that began in fullscreen
        // has ended, and the window has regained focus.
        if (m_isRestoreFullScreen && m_isWindowGainFocus)
        {
            m_isRestoreFullScreen = false;
            m_isWindowGainFocus = false;
            Debug.Log("restore fullscreen");
            Main.Instance.SetFullScreen(true);
        }

    }

    /// <summary>
    /// Static, so switching tracking off applies to every JSCommunication instance.
    /// </summary>
    public static void disableHoneyTracks()
    {
        m_disableHoneyTrack = true;
    }

    public void FacebookGraphAPI(FacebookGraphAPIRequest request)
    {
        Log.Print("FacebookGraphAPI : " + request.RequestParam, Log.Layer.Web);

        // ExtraData is pipe-separated: field 0 is the numeric answer type and field 1 an optional
        // payload, so "7|123456789" gives type 7 and result "123456789"; a non-numeric first field
        // makes the method return without doing anything.
        string[] results = request.ExtraData.Split('|');

        if (results.Length == 0)
        {
            return;
        }
        int type = 0;
        if (!int.TryParse(results[0], out type))
        {
            return;
        }
        Const.AnswerFacebookApiType t = (Const.AnswerFacebookApiType)int.Parse(results[0]);
        string result = string.Empty;
        if (results.Length > 1)
        {
            result = results[1];
        }

        switch (t)
        {
            case Const.AnswerFacebookApiType.FriendPictureHud:
                {
                    string pictureUrl = string.Empty;
                    Main.Instance.OnFacebookUpdatePictureUrl(result, pictureUrl);
                    break;
                }
            case Const.AnswerFacebookApiType.FriendInfoHud:
                {
                    // on fake l'id facebook en FB + les 5 premiers chiffres du facebook id
                    string fakeIdFb = "FB" + result.Substring(0, 5);
                    Main.Instance.OnFacebookUpdatePlayerInfo(result, fakeIdFb);
                    break;
                }
            case Const.AnswerFacebookApiType.IdFacebookAsk:
                {
                    // The Facebook id comes from AccountConfig rather than from result, and the
                    // gender and birth year passed on are fixed values.
                    string result_id = AccountConfig.FB_ID;
                    if (Main.Instance.Player != null)
                    {
                        Main.Instance.Player.SetPlayerFacebookID(result_id, "male", 1982);
                    }

                    // gestion de connexion avec facebook, on relance l'autentification au server pour connecter mon compte a  facebook si besoin
                    if (PopupManager.instance.CurrentPopupType == "popup_credits")
                    {
                        (PopupManager.instance.currentPopup as PopupBuyCredits).OnBuyCreditsFacebookApiReturn(result_id);
                    }
                    break;
                }
            case Const.AnswerFacebookApiType.AppRequests:
                {
                    string appRequestResult = string.Empty;

                    // Both app-request cases pass an empty string; only the boolean differs, true
                    // for the lovebox variant.
                    FacebookUtilBase.OnGetAppRequestsResult(appRequestResult, false);
                    break;
                }
            case Const.AnswerFacebookApiType.AppRequests_lovebox:
                {
                    string appRequestResult = string.Empty;

                    FacebookUtilBase.OnGetAppRequestsResult(appRequestResult, true);
                    break;
                }
            case Const.AnswerFacebookApiType.DeleteAppRequest:
                {
                    break;
                }
            case Const.AnswerFacebookApiType.GetFriendList:
                {
                    // results[1] peut être vide, donc on ignore le test
                    // on ne test que les 2 param suivant
                    bool allFriends = uint.Parse(results[2]) != 0;
                    // As with allFriends, any non-zero value counts as true; this case needs at
                    // least four fields, or the index or parse throws.
                    bool isTestFriend = uint.Parse(results[3]) != 0;

                    // construction m-ano à la main
                    string toreturn = "{" + "  \"data\": [ ";
                    // parcourt la list d'amis
                    int countFriend = 0;
                    // Builds the friend list as a JSON string by hand, skipping the main player
                    // and any entry flagged IsCapucine.
                    for (int i = 0; i < Main.Instance.Player.listFriend.Count; i++)
                    {
                        PlayerModel plyFriend = Main.Instance.Player.listFriend[i];

                        if (plyFriend.isMainPlayer || plyFriend.IsCapucine)
                        {
                            continue;
                        }

                        // si on veux tout les amis , on ne fait pas le filtre
                        // si on est admin et que l'ami getiens pas l'application, on ignore
                        if (!allFriends && isTestFriend && !plyFriend.possessApp)
                        {
                            continue;
                        }

                        // countFriend counts written entries, not loop positions, so the comma
                        // goes before every entry after the first even when skipped friends come
                        // earlier; two kept friends give "[ {...},{...}]".
                        if (countFriend != 0)
                        {
                            toreturn += ",";
                        }

                        // uid is written unquoted, so an empty platform id becomes 0 to keep a
                        // value in place.
                        string facebookId = (string.IsNullOrEmpty(plyFriend.idPlateform) ? "0" : plyFriend.idPlateform);

                        toreturn += "{ " + "\"uid\": " + facebookId + ", ";
                        toreturn += "\"name\": \"" + plyFriend.facebookName + "\", ";
                        toreturn += "\"pic_square\": \"" + plyFriend.urlImage + "\",  ";
                        toreturn += "\"is_app_user\": " + (plyFriend.possessApp == true ? "true" : "false") + " }";
                        countFriend++;
                    }

                    // The original ExtraData is echoed into the JSON, and the split fields are
                    // passed too, so the receiver can match the answer to its request.
                    toreturn += "]," +
                        "\"extraData\":\"" + request.ExtraData + "\"}";

                    FacebookUtilBase.OnFriendListResult(toreturn, results);
                    break;
                }

            default:
                Log.Error("Error unknown type facebook api return : " + t);
                break;
        }
    }

    /// <summary>
    /// Its name matches the constant JS_FACEBOOKAPI_RETURN; only text that starts with '{', parses,
    /// and carries an extraData field reaches FacebookUtilBase.OnGraphApiReturn, and every other
    /// case returns.
    /// </summary>
    public void JSFacebookFacebookApiReturn(string response){

        if (string.IsNullOrEmpty(response))
        {
            return;
        }

        Log.Print("JSFacebookFacebookApiReturn : '" + response + "'", Log.Layer.Web);

        if (response[0] != '{')
        {
            // ce n'est pas un json donc on ignore simplement
            // message toujours present avec ce callback js
            return;
        }

        JSONInStream json = null;
        try
        {
            // A parse failure throws from the constructor and is swallowed here, so malformed JSON
            // is dropped without a log.
            json = new JSONInStream(response);
        }
        catch (Exception)
        {
            return;
        }

        if (json == null)
        {
            return;
        }

        string extraData;
        json.Content("extraData", out extraData);
        if (extraData == null)
        {
            Log.Warn("no 'extraData' field in json:" + response);
            return;
        }

        // extraData contient en premiere position l'id unique grâce au premier param %event_id
        string[] extraDatas = extraData.Split('|');

        if (extraDatas.Length == 0)
        {
            Log.Warn("JSFacebookSendRequestCallback: invalid 'extraData' type in json:" + response);
            return;
        }

        // Passes on both the raw response and the split fields, the first of which is the event
        // id.
        FacebookUtilBase.OnGraphApiReturn(response, extraDatas);
    }

    public void JSFacebookOpenGraph(OpenGraphObject og){
        Log.Print("JSFacebookOpenGraph : ogobject:" + og.getOGObject() + " urltemplate:" +og.getUrlTemplate() + " urlopengraph:" + og.getUrlOpenGraph() + " OGBonusId:" + og.getOGBonusId() + " OGBonusCount:" + og.getOGBonusCount(), Log.Layer.Facebook);
    }

    public void PublishFacebookWall(FacebookWall wall) {
        Log.Print("PublishFacebookWall : " + wall.WallParam, Log.Layer.Facebook);
    }

    /// <summary>
    /// Each argument is handled on its own: each one that is non-empty and parses as an integer
    /// posts its own server request, so one call can post both, either or neither.
    /// </summary>
    public void JSOnFacebookOGActionId(string strActionId, string strPromoCodeId = "")
    {
        if (strActionId != string.Empty)
        {
            int actionId = 0;
            if (int.TryParse(strActionId, out actionId))
            {
                Log.Print("JSOnFacebookOGActionId  actionId=" + strActionId, Log.Layer.Facebook);
                WSRequestFBOpenGraphBonus req = new WSRequestFBOpenGraphBonus(Main.Instance.Player, actionId);
                req.PostRequest();
            }
        }

        if (strPromoCodeId != string.Empty)
        {
            int promoCodeId = 0;
            if (int.TryParse(strPromoCodeId, out promoCodeId))
            {
                Log.Print("JSOnFacebookOGActionId  promoCodeId=" + strPromoCodeId, Log.Layer.Facebook);
                WSRequestConsumeCode req = new WSRequestConsumeCode(promoCodeId.ToString(), null);
                req.PostRequest();
            }
        }
    }

    void JSEarnCredit()
    {
        Log.Print("JSEarnCredit", Log.Layer.Web);

        PopupManager.instance.OpenPopup("popup_credits", Main.Instance.Player, PopupBuyCredits.FILTER.FILTER_ALL);
    }

    /// <summary>
    /// Only logs the event; the disabled flag changes just the log text, and separators are padded,
    /// so "a|b" prints as "a | b".
    /// </summary>
    public void HoneyTracksTracker(string actionType, string parameters) {
        if (m_disableHoneyTrack)
        {
            Log.Print("HoneyTracksTracker (disabled) " + actionType + ":" + parameters.Replace("|", " | "), Log.Layer.Main);
            return;
        }

        Log.Print("HoneyTracksTracker " + actionType + ":" + parameters.Replace("|", " | "), Log.Layer.Main);
    }



    #region jscommunication

    /// <summary>
    /// In fullscreen, switches to windowed, flags m_mustAskPause so Update calls this again, and
    /// records that fullscreen should come back when the pause ends; during an external pause or
    /// when windowed, only the log runs.
    /// </summary>
    public void AskJSPause()
    {
        Debug.Log("AskJSPause");
        if (!Main.Instance.isExternalPause && Screen.fullScreen)
        {
            m_mustAskPause = true;
            m_oldFullscreenState = true;
            Main.Instance.SetFullScreen(false);

        }

    }

    public void AskEndPauseJS()
    {
        Debug.Log("AskEndPauseJS");
    }

    // ask web page to make a screenshot
    public void SendScreenShot(string toSend, string textToShare)
    {
        Log.Print("SendScreenShot", Log.Layer.Web);

    }
        
	/// <summary>
	/// In fullscreen the first call only switches to windowed and sets m_mustRender; Update calls
	/// back after the switch, and the windowed branch then takes the screenshot.
	/// </summary>
	void OnRenderPause() {

		// mettre en 800x600 si on est full screen
		if (Screen.fullScreen) {

            // on ajoute une fonction pour attendre une frame pour le rendering
			m_mustRender = true;
			Main.Instance.SetFullScreen(false);	
		}
		else {
            StartCoroutine(OnRenderPauseAsync());
        }
	}

	IEnumerator OnRenderPauseAsync()
	{
		// Waiting for the end of the frame lets rendering finish before ScreenShotGame reads the
		// screen.
		yield return new WaitForEndOfFrame();
        
		Debug.Log("OnRenderPauseAsync()");

		string toSend = Main.Instance.ScreenShotGame();
		Application.ExternalCall("MPM.GameBridge.onRenderPause", toSend);
	}


    public void RefreshWebPage()
    {
        Debug.Log("RefreshWebPage");
        Application.ExternalEval("document.location.reload(true)");
    }
  

	/// <summary>
	/// JS game pause.
	/// functions actually use SendMessage than extrenal calls
	/// it will be done on next frame (not sure when)
	/// </summary>
	void JSGamePause() {
        Debug.Log("JSGamePause");
        // The isExternalPause check turns a repeated pause request from the page into a no-op.
        if (!Main.Instance.isExternalPause)
        {
            Main.Instance.ExternalPause(true);
            OnRenderPause();
        }
	}

    
    void JSEndGamePause() {
        Debug.Log("JSEndGamePause");
        if (Main.Instance.isExternalPause)
        {
            Main.Instance.ExternalPause(false);
            // Fullscreen is restored only if AskJSPause recorded it; the recorded state is cleared
            // so a later pause starts fresh.
            m_isRestoreFullScreen = m_oldFullscreenState;
            m_oldFullscreenState = false;
            Debug.Log("try to restore fullscreen " + m_isRestoreFullScreen);
        }
    }

    #endregion
}
