/*
 * Sends the game's web-service requests through Unity's WWW class and interprets each reply, then
 * coordinates sending gifts to social friends. PostRequest builds the URL and starts the
 * WaitForRequest coroutine. That coroutine reads the reply's JSON exit type and routes it to the
 * request's ReceiveResult, to a delayed repost, or to an error popup. Transport failures and
 * time-outs go to ErrorGestion, which reposts the request until its retry counter reaches the
 * limit. The gift flow starts when SendGift stores a result context keyed by the gift's unique ID;
 * OnGiftResult then links and gifts each friend through manageGifts, and EndSendGift applies the
 * outcome and removes that context. OnGUI draws a small status icon from the shared _stateRequest
 * field, which every request path writes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MelviFen.Unity;
using UnityEngine;

public class WSManager : MonoBehaviour
{
    /// <summary>
    /// Compared directly with request.RetryCount in ErrorGestion and cast to int when a 401 forces
    /// the counter to the limit.
    /// </summary>
    private const float maxRetryCount = 5f;
    private const float timeBeforeRetry = 5f;
    /// <summary>
    /// Seconds a request may stay unfinished before the wait loops stop polling and treat it as
    /// failed.
    /// </summary>
    private const float TimeOut = 60f;
    /// <summary>
    /// Returned by CatchErrorNumber for Java FileNotFoundException messages, so they count as error
    /// 404.
    /// </summary>
    private const int NETWORK_ERROR_HTTP_NOT_FOUND = 404;
    private const string EXIT_TYPE_KEY = "type";
    /// <summary>
    /// The reply gives this delay in milliseconds; it is divided by 1000 before it is passed to
    /// WaitForSeconds.
    /// </summary>
    private const string RETRY_TIME_KEY = "retry_time";
    public const string ERROR_KEY = "error_code";
    public const string ERROR_MESSAGE = "error_message";
    public const string ERROR_BATCH = "invalidBatchId";
    public const string ERROR_ACTION = "invalidAction";
    /// <summary>
    /// Marks where HideSessionId starts masking, so it must match the text PostRequest appends.
    /// </summary>
    private const string SESSION_ID_PARAM = "&sessionId=";
    private static WSManager instance;
    private static readonly Vector2 TextureWSPos = new Vector2(5f, 5f);
    /// <summary>
    /// Current indicator state drawn by OnGUI. PostRequest sets it to WAITING, replies set SUCCESS
    /// or FAIL, and OnGUI resets it to NONE after the hide delay.
    /// </summary>
    private WSManager.StateRequest _stateRequest;
    /// <summary>
    /// The state OnGUI last saw; a difference from _stateRequest restarts the hide countdown.
    /// </summary>
    private WSManager.StateRequest _saveState;
    private float _timerBeforeHide;
    private float _initTimerHide = 5f;
    private Texture2D _textureWaiting;
    private Texture2D _textureSuccess;
    private Texture2D _textureFail;
    private Texture2D _textureNone;
    /// <summary>
    /// Appended to game/ URLs as the sessionId parameter when it is not empty.
    /// </summary>
    public string AUTH_SESSION_ID = string.Empty;
    /// <summary>
    /// Stops a second resync popup from opening while one is already marked active.
    /// </summary>
    private bool m_bPopupResyncActive;
    /// <summary>
    /// Makes the authentication error popup open only once for all NOT_AUTHENTICATED replies.
    /// </summary>
    private bool m_bPopupAuthError;
    protected List<cFACEBOOKFriendRequest> m_delayGiftRequestList = new List<cFACEBOOKFriendRequest>();
    /// <summary>
    /// Pending gift contexts, one per SendGift call, found again by their unique ID in EndSendGift
    /// and removed there.
    /// </summary>
    protected List<SGiftResultData> m_delayGiftResultDataList = new List<SGiftResultData>();

    /// <summary>
    /// Keeps only the first constructed instance as the singleton; later instances leave the static
    /// field unchanged.
    /// </summary>
    public WSManager() {
        if (instance != null) {
            return;
        }
        instance = this;
    }

    /// <summary>
    /// Returns the stored instance, or else any WSManager in the scene, or else a new GameObject
    /// carrying one, so callers never receive null.
    /// </summary>
    public static WSManager Instance {
        get {
            if (instance == null) {
                instance = (WSManager)UnityEngine.Object.FindObjectOfType(typeof(WSManager));
                if (instance == null) {
                    instance = new GameObject("WSManager").AddComponent<WSManager>();
                }
            }
            return instance;
        }
    }

    public bool IsPopupResyncActive {
        get {
            return m_bPopupResyncActive;
        }
    }

    /// <summary>
    /// Loads the four status icons. OnGUI reads _textureNone's height for the icon size, so these
    /// must be loaded before drawing.
    /// </summary>
    private void Start() {
        _textureWaiting = Resources.Load("TexturesWS/requestWait") as Texture2D;
        _textureSuccess = Resources.Load("TexturesWS/requestSuccess") as Texture2D;
        _textureFail = Resources.Load("TexturesWS/requestFail") as Texture2D;
        _textureNone = Resources.Load("TexturesWS/requestNone") as Texture2D;
    }

    /// <summary>
    /// Sends a GET with no extra headers to the full URL in complementUrl, with no base URL or
    /// session parameters added.
    /// </summary>
    public void PostOutsideRequest(WSRequestModel request) {
        string url = request.complementUrl;
        Hashtable headers = new Hashtable();
        WWW www = new WWW(url, null, headers);
        Debug.Log("URL outside call : " + url);
        StartCoroutine(WaitForOutsideRequest(www, request));
    }

    /// <summary>
    /// Picks the final URL, then sends either a POST with the JSON payload or a bare GET. Either
    /// way it marks the indicator as WAITING.
    /// </summary>
    public void PostRequest(WSRequestModel request) {
        string url;
        // A URL that already contains a scheme is used as given; anything else is treated as a
        // path below WSConst.BASE_URL.
        if (request.complementUrl.Contains("http") || request.complementUrl.Contains("https")) {
            url = request.complementUrl;
        } else {
            url = WSConst.BASE_URL + request.complementUrl;
        }
        // Only game/ endpoints receive the fixed client query parameters. Because these start the
        // query string, the session parameter can follow with '&'.
        if (url.Contains("game/")) {
            url += "?MPM_Client-Version=C1.1.4&MPM_Client-Platform=android&MPM_Client-Checksum=CRC1&MPM_Client-PlayerUUID=0";
            if (!string.IsNullOrEmpty(Instance.AUTH_SESSION_ID)) {
                url = url + SESSION_ID_PARAM + Instance.AUTH_SESSION_ID;
            }
        }
        // A non-empty JSON payload is posted as the form field unityData, with request.hash passed
        // as the request headers.
        if (request.json != string.Empty) {
            WWWForm form = new WWWForm();
            form.AddField("unityData", request.json);
            Log.Print(string.Format("POST \"{0}\" : {1}", HideSessionId(url), request.json), 32);
            WWW www = new WWW(url, form.data, request.hash);
            StartCoroutine(WaitForRequest(www, request));
        } else {
            Hashtable headers = new Hashtable();
            Log.Print(string.Format("GET \"{0}\"", HideSessionId(url)), 32);
            WWW www = new WWW(url, null, headers);
            StartCoroutine(WaitForRequest(www, request));
        }
        _stateRequest = WSManager.StateRequest.WAITING;
    }

    /// <summary>
    /// Cuts the URL at the session parameter so logs never show its value. Example:
    /// "a/game/x?p=1&amp;sessionId=abc&amp;q=2" becomes "a/game/x?p=1&amp;sessionId=***", so any
    /// parameters after it are dropped as well.
    /// </summary>
    private static string HideSessionId(string url) {
        if (string.IsNullOrEmpty(url)) {
            return url;
        }
        int index = url.IndexOf(SESSION_ID_PARAM);
        return index < 0 ? url : url.Substring(0, index) + SESSION_ID_PARAM + "***";
    }

    /// <summary>
    /// Polls until the download finishes or TimeOut passes. A time-out leaves isDone false, so it
    /// goes to ErrorGestion just as a transport error does.
    /// </summary>
    private IEnumerator WaitForOutsideRequest(WWW www, WSRequestModel request) {
        double startTime = Time.time;
        while (!www.isDone && Time.time - startTime < TimeOut) {
            yield return www;
        }
        if (www.error == null && www.isDone) {
            request.ReceiveResult(www.text);
            _stateRequest = WSManager.StateRequest.SUCCESS;
        } else {
            ErrorGestion(request, www);
        }
    }

    /// <summary>
    /// Waits for the reply like WaitForOutsideRequest, then reads the JSON exit type and dispatches
    /// on it. Only transport failures and time-outs reach ErrorGestion; server-side errors arrive
    /// as a successful download carrying an exit type.
    /// </summary>
    private IEnumerator WaitForRequest(WWW www, WSRequestModel request) {
        double startTime = Time.time;
        while (!www.isDone && Time.time - startTime < TimeOut) {
            yield return www;
        }
        string logError = string.Empty;
        if (www.error == null && www.isDone) {
            Log.Print(string.Format("Receive from \"{0}\" : {1}", HideSessionId(www.url), www.text), 32);
            // Only a non-empty body is interpreted, and exitType defaults to success when the JSON
            // has no type field.
            if (www.text != null && www.text != string.Empty) {
                int exitType = (int)TypeRequest.EXIT_DATA_SUCCESS;
                int errorCode = -1;
                float retryTime = 0f;
                int batchId = -1;
                JSONInStream json = null;
                // A parse exception and a parse with no root node both leave json null, which is
                // handled as EXIT_DATA_ERROR below.
                try {
                    json = new JSONInStream(www.text);
                } catch {
                    json = null;
                }
                if (json == null || json.node == null) {
                    json = null;
                    logError = "Error parsing json answer :\n" + www.text;
                    exitType = (int)TypeRequest.EXIT_DATA_ERROR;
                }
                if (json != null) {
                    // When error_code is present, the log text is built from error_message, the
                    // code, and the optional batch and action fields. The batch ID is kept for the
                    // resync popup and defaults to -1.
                    if (json.Has(ERROR_KEY)) {
                        logError = json.node.GetField(ERROR_MESSAGE).Serialize();
                        json.ContentOptional(ERROR_KEY, ref errorCode);
                        logError = logError + "\nError Code : " + errorCode;
                        if (json.Has(ERROR_BATCH)) {
                            batchId = Utils.GetInt32(json.node.GetField(ERROR_BATCH).Serialize(), -1);
                            logError = logError + "\nErrorBatch : " + json.node.GetField(ERROR_BATCH).Serialize();
                        }
                        if (json.Has(ERROR_ACTION)) {
                            logError = logError + "\nError action : " + json.node.GetField(ERROR_ACTION).Serialize();
                        }
                    }
                    // Replies from GAS_BASE_URL are always treated as success, so their type and
                    // retry_time fields are never read, even if an error was logged above.
                    if (!www.url.Contains(WSConst.GAS_BASE_URL)) {
                        json.ContentOptional(EXIT_TYPE_KEY, ref exitType);
                        json.ContentOptional(RETRY_TIME_KEY, ref retryTime);
                    } else {
                        exitType = (int)TypeRequest.EXIT_DATA_SUCCESS;
                    }
                }
                if (logError != string.Empty) {
                    Debug.LogError(logError);
                }
                // The indicator shows SUCCESS for every received body, because the download itself
                // worked, even when the exit type below reports an error.
                _stateRequest = WSManager.StateRequest.SUCCESS;
                // The JSON type number maps to the TypeRequest order. For example, type 6 is
                // QUEUE_SOFTFULL. A number outside the enum matches no case, so nothing further
                // happens.
                switch ((TypeRequest)exitType) {
                    case TypeRequest.EXIT_DATA_SUCCESS:
                        request.ReceiveResult(www.text);
                        break;
                    case TypeRequest.EXIT_DATA_RETRY:
                        Log.Warn("Retry : " + request.complementUrl, 32);
                        // Example: retry_time 2500 reposts the same request after 2.5 seconds.
                        StartCoroutine(WaitForRepost(request, retryTime / 1000f));
                        break;
                    case TypeRequest.EXIT_DATA_ERROR:
                        Log.Error("Data error", 32);
                        // Requests that ask for resync on error open the resync popup before
                        // ReceiveError runs; OpenPopupResync opens it at most once.
                        if (request.ResyncOnError) {
                            OpenPopupResync(logError, batchId);
                        }
                        request.ReceiveError(exitType, errorCode, www.text);
                        break;
                    case TypeRequest.EXIT_DATA_DISABLED:
                        Log.Error("Data disabled", 32);
                        request.ReceiveError(exitType, errorCode, www.text);
                        PopupManager.instance.OpenPopup("popup_error", new object[] { string.Empty, UTextManager.GetText("txt_txt_maintenance"), null });
                        break;
                    case TypeRequest.EXIT_DATA_NOT_AUTHENTICATED:
                        Log.Error("Problem authenticate", 32);
                        request.ReceiveError(exitType, errorCode, www.text);
                        if (!m_bPopupAuthError) {
                            m_bPopupAuthError = true;
                            Main.Instance.openPopupOK(UTextManager.GetText("txt_popup_authentification_error"), new CallBackBtnMethod(OnCallResynch), null);
                        }
                        break;
                    case TypeRequest.EXIT_DATA_QUEUE_SOFTFULL:
                        Log.Error("Data queue soft full", 32);
                        // Link-friend requests show their own wait text. Either way the popup
                        // shows the same delay that is used for the repost.
                        string waitTextKey = "txt_txt_wait_full";
                        if (request is WSRequestLinkFriend) {
                            waitTextKey = "txt_popup_connectFriend_wait";
                        }
                        PopupManager.instance.OpenPopup("popup_wait", new object[] { retryTime / 1000f, UTextManager.GetText(waitTextKey) });
                        StartCoroutine(WaitForRepost(request, retryTime / 1000f));
                        break;
                    case TypeRequest.EXIT_DATA_QUEUE_HARDFULL:
                        Log.Error("Data queue hard full", 32);
                        // Hard-full and maintenance only open a popup; the request gets no
                        // ReceiveError and no repost.
                        PopupManager.instance.OpenPopup("popup_full_authentification", new object[0]);
                        break;
                    case TypeRequest.EXIT_DATA_MAINTENANCE:
                        Log.Error("Data maintenance", 32);
                        PopupManager.instance.OpenPopup("popup_service_error", new object[0]);
                        break;
                    case TypeRequest.EXIT_DATA_VERSION_ERROR:
                        Log.Error("Version error", 32);
                        GestionVersionError(www.text);
                        break;
                    case TypeRequest.EXIT_DATA_IP_LIMIT:
                        Log.Error("Problem IP Limit", 32);
                        Main.Instance.ResynchGame();
                        break;
                }
            }
        } else {
            ErrorGestion(request, www);
        }
    }

    /// <summary>
    /// Button callback that starts a game resync; returning true is the value the popup callback
    /// type expects.
    /// </summary>
    private bool OnCallResynch(object param) {
        Main.Instance.ResynchGame();
        return true;
    }

    /// <summary>
    /// Debug builds and players with GD force enabled see the raw error log with a resync button.
    /// Other players see a restart popup with a short error ID instead.
    /// </summary>
    private void OpenPopupResync(string _logError, int _batchId) {
        if (m_bPopupResyncActive) {
            return;
        }
        m_bPopupResyncActive = true;
        PlayerModel player = Main.Instance.Player;
        if (Debug.isDebugBuild || player != null && player.IsGDForceEnabled()) {
            PopupManager.instance.OpenPopup("popup_error", new object[] { UTextManager.GetText("txt_txt_btn_resynch"), _logError, new Action(Main.Instance.ResynchGame), _batchId });
        } else {
            // The error ID is "userId.batchId"; for example, user 1234 and batch 17 give
            // "1234.17", or "1234.-1" when no batch was reported.
            string errorId = string.Format("{0}.{1}", Main.Instance.AuthenticatedUserId, _batchId);
            PopupManager.instance.OpenPopup("popup_restart", new object[] { UTextManager.GetText("txt_error_need_resync"), errorId, null, new CallBackBtnMethod(OnCallResynch) });
        }
    }

    /// <summary>
    /// Reads version_error_code and version_error_message from the reply. RES_UPGRADE, value 3
    /// because the enum starts at 1, offers the game update. Every other code raises
    /// EventResynchNeeded and shows a resync popup.
    /// </summary>
    private void GestionVersionError(string versionError) {
        JSONInStream json = new JSONInStream(versionError);
        string message;
        json.Content("version_error_message", out message);
        int errorCode;
        json.Content("version_error_code", out errorCode);
        if ((VersionError)errorCode == VersionError.RES_UPGRADE) {
            PopupManager.instance.OpenPopup("popup_ok", new object[] { UTextManager.GetText("txt_popup_error_need_update"), null, new CallBackBtnMethod(Main.Instance.updateGameVersion) });
        } else {
            // Prefixes the message with the enum name; a code outside VersionError prints as its
            // number.
            message = ((VersionError)errorCode).ToString() + ": " + message;
            EventManager.Instance.Raise<EventResynchNeeded>(new EventResynchNeeded());
            PopupManager.instance.OpenPopup("popup_error", new object[] { UTextManager.GetText("txt_txt_btn_resynch"), message, new Action(Main.Instance.ResynchGame) });
        }
    }

    /// <summary>
    /// Handles transport failures and time-outs. It shows FAIL, reads the HTTP-like code from the
    /// error text, and either reposts the request after a delay or reports EXIT_DATA_ERROR once the
    /// retry limit is reached.
    /// </summary>
    private void ErrorGestion(WSRequestModel request, WWW www) {
        float retryDelay = timeBeforeRetry;
        string error = www.error;
        Log.Error("WWW Error: '" + error + "' for request " + request.ToString() + " url=" + HideSessionId(www.url), -1);
        _stateRequest = WSManager.StateRequest.FAIL;
        int errorNumber = -1;
        // A time-out has no error text, so it is logged as "Unknown" with code -1 and retried
        // after the normal 5-second delay.
        if (string.IsNullOrEmpty(error)) {
            error = "Unknown";
        } else {
            errorNumber = CatchErrorNumber(error);
            // HTTP 417 Expectation Failed concerns the Expect header, so the request's headers get
            // an empty Expect entry and the retry runs at once.
            if (errorNumber == 417) {
                if (request.hash.Contains("Expect")) {
                    request.hash["Expect"] = string.Empty;
                } else {
                    request.hash.Add("Expect", string.Empty);
                }
                retryDelay = 0f;
            } else if (errorNumber == 401) {
                // A 401 sets the counter to the limit, so the check below reports the error at
                // once with no repost.
                request.RetryCount = (int)maxRetryCount;
            }
        }
        // RetryCount is compared with 5, so reposts continue only while fewer than five retries
        // have been counted.
        if (request.RetryCount >= maxRetryCount) {
            request.ReceiveError((int)TypeRequest.EXIT_DATA_ERROR, errorNumber, error);
        } else {
            request.IncRetryCount();
            StartCoroutine(WaitForRepost(request, retryDelay));
        }
    }

    /// <summary>
    /// Waits the given number of seconds, then lets the request post itself again; a delay of 0
    /// still waits one frame.
    /// </summary>
    private IEnumerator WaitForRepost(WSRequestModel request, float time) {
        yield return new WaitForSeconds(time);
        request.PostRequest();
    }

    /// <summary>
    /// The countdown restarts on every state change; after _initTimerHide seconds with no change,
    /// SUCCESS or FAIL fall back to NONE, while WAITING stays until a reply changes it.
    /// </summary>
    private void OnGUI() {
        if (_saveState != _stateRequest) {
            _timerBeforeHide = _initTimerHide;
            _saveState = _stateRequest;
        }
        _timerBeforeHide -= Time.deltaTime;
        if (_timerBeforeHide < 0f) {
            if (_stateRequest == WSManager.StateRequest.SUCCESS || _stateRequest == WSManager.StateRequest.FAIL) {
                _stateRequest = WSManager.StateRequest.NONE;
            }
        }
        // Scales the icon to the GUI camera's orthographic units. Example: a 1536-pixel screen and
        // orthographic size 384 give scale 2, so a 32-pixel texture draws as 64×64 at (5, 5).
        // Without that camera the scale stays 1.
        float scale = 1f;
        GameObject guiCamera = GameObject.FindGameObjectWithTag("GuiCamera");
        if (guiCamera != null && guiCamera.camera != null) {
            scale = Screen.height / (guiCamera.camera.orthographicSize * 2f);
        }
        float size = scale * _textureNone.height;
        Rect rect = new Rect(TextureWSPos.x, TextureWSPos.y, size, size);
        if (_stateRequest == WSManager.StateRequest.FAIL) {
            GUI.DrawTexture(rect, _textureFail);
        } else if (_stateRequest == WSManager.StateRequest.SUCCESS) {
            GUI.DrawTexture(rect, _textureSuccess);
        } else if (_stateRequest == WSManager.StateRequest.WAITING) {
            GUI.DrawTexture(rect, _textureWaiting);
        } else {
            GUI.DrawTexture(rect, _textureNone);
        }
    }

    /// <summary>
    /// Returns the first run of digits in the text, read as a decimal number. Example: "417
    /// Expectation Failed" gives 417. Text with no digits gives 0.
    /// </summary>
    private int CatchErrorNumber(string s) {
        if (s.Contains("java.io.FileNotFoundException")) {
            return NETWORK_ERROR_HTTP_NOT_FOUND;
        }
        int number = 0;
        bool inNumber = false;
        for (int i = 0; i < s.Length; i++) {
            if (s[i] < '0' || s[i] > '9') {
                if (inNumber) {
                    break;
                }
            } else {
                inNumber = true;
                number = number * 10 + (s[i] - '0');
            }
        }
        return number;
    }

    /// <summary>
    /// Removes backslashes, which turns JSON-escaped "\/" back into "/", then decodes Base64.
    /// Convert.FromBase64String throws FormatException on invalid input.
    /// </summary>
    public static byte[] DecodeByte(string s) {
        s = s.Replace("\\", string.Empty);
        return Convert.FromBase64String(s);
    }

    /// <summary>
    /// Reads a header of four 4-byte LONG values, in order: element size, max ID, element count and
    /// allocated element count. The layout list is returned so the caller can see the header size.
    /// </summary>
    public static void GetHeaderArrayInfos(byte[] bytes, out List<DataSize> dataSize, out int elemSize, out int idMax, out int nbElems, out int nbElemMaxAllocated) {
        dataSize = new List<DataSize>();
        for (int i = 0; i < 4; i++) {
            dataSize.Add(new DataSize(WSConst.DataType.LONG, 0));
        }
        object[] values = WSBinaryString.ConvertByte(dataSize, bytes);
        elemSize = (int)values[0];
        idMax = (int)values[1];
        nbElems = (int)values[2];
        nbElemMaxAllocated = (int)values[3];
    }

    /// <summary>
    /// List header: three LONG values, in the order max size, element size, element count.
    /// </summary>
    public static void GetHeaderListInfos(byte[] bytes, out List<DataSize> dataSize, out int sizeMax, out int elemSize, out int nbElem) {
        dataSize = new List<DataSize>();
        for (int i = 0; i < 3; i++) {
            dataSize.Add(new DataSize(WSConst.DataType.LONG, 0));
        }
        object[] values = WSBinaryString.ConvertByte(dataSize, bytes);
        sizeMax = (int)values[0];
        elemSize = (int)values[1];
        nbElem = (int)values[2];
    }

    /// <summary>
    /// Matrix header: three LONG values, like the list header, but with element size first and max
    /// size second, so the two must not be swapped.
    /// </summary>
    public static void GetHeaderMatrixInfos(byte[] bytes, out List<DataSize> dataSize, out int elemSize, out int sizeMax, out int nbElem) {
        dataSize = new List<DataSize>();
        for (int i = 0; i < 3; i++) {
            dataSize.Add(new DataSize(WSConst.DataType.LONG, 0));
        }
        object[] values = WSBinaryString.ConvertByte(dataSize, bytes);
        elemSize = (int)values[0];
        sizeMax = (int)values[1];
        nbElem = (int)values[2];
    }

    /// <summary>
    /// Sends a random free love-box gift through the shop-based SendGift overload, with SHOP_NONE
    /// as the shop.
    /// </summary>
    public void SendFreeGiftLoveBox(Const.TYPE_GIFT _type, bool _isGiftBack = false, PlayerModel _playerToSend = null, CallBackFacebookGiftResult _callBackResult = null) {
        SendGift(_type, true, _isGiftBack, GDModel.instance.GetRandomFreeGiftLoveBox(), ShopModel.TYPE_SHOP2.SHOP_NONE, _callBackResult, _playerToSend);
    }

    /// <summary>
    /// Players on a MobileUUID session are asked to migrate and no gift is sent. Otherwise the
    /// result context is stored under the gift's unique ID before the send starts, so EndSendGift
    /// can find it later.
    /// </summary>
    public void SendGift(Const.TYPE_GIFT _type, bool _isLoveBox, bool _isGiftBack, ElementModel _elementModel, CallBackFacebookGiftResult _callBackResult, PlayerModel _playerToSend = null) {
        if (MobileSession.ActiveSessionType == MobileSessionType.MobileUUID) {
            MobileSession.AskMigrate();
            return;
        }
        CGiftParam giftParam = new CGiftParam(Main.Instance.Player.GetPlayerFacebookID(), _isLoveBox, _isGiftBack, _elementModel);
        m_delayGiftResultDataList.Add(new SGiftResultData(giftParam.GetUniqueID(), _isLoveBox, _isGiftBack, _elementModel, _callBackResult));
        BeginSendGift(_type, giftParam, _playerToSend);
    }

    /// <summary>
    /// Uses only the item's ID and forwards to the ID-based overload.
    /// </summary>
    public void SendGift(Const.TYPE_GIFT _type, bool _isLoveBox, bool _isGiftBack, ItemModel _itemModel, ShopModel.TYPE_SHOP2 _fromShop, CallBackFacebookGiftResult _callBackResult, PlayerModel _playerToSend = null) {
        SendGift(_type, _isLoveBox, _isGiftBack, _itemModel.id, _fromShop, _callBackResult, _playerToSend);
    }

    public void SendGift(Const.TYPE_GIFT _type, bool _isLoveBox, bool _isGiftBack, uint _itemModelId, ShopModel.TYPE_SHOP2 _fromShop, CallBackFacebookGiftResult _callBackResult, PlayerModel _playerToSend = null) {
        if (MobileSession.ActiveSessionType == MobileSessionType.MobileUUID) {
            MobileSession.AskMigrate();
            return;
        }
        // Unlike the element overload, this builds the gift parameters from an item ID and records
        // the source shop, so EndSendGift can buy the item after a successful gift.
        CGiftParam giftParam = new CGiftParam(Main.Instance.Player.GetPlayerFacebookID(), _isLoveBox, _isGiftBack, _itemModelId, 0, 100, 0);
        m_delayGiftResultDataList.Add(new SGiftResultData(giftParam.GetUniqueID(), _isLoveBox, _isGiftBack, (int)_itemModelId, _fromShop, _callBackResult));
        BeginSendGift(_type, giftParam, _playerToSend);
    }

    /// <summary>
    /// Linear search by unique ID; returns -1 and logs a warning when no context matches.
    /// </summary>
    protected int RetrieveGiftContextIndex(string giftParamUniqueID) {
        if (m_delayGiftResultDataList != null) {
            for (int i = 0; i < m_delayGiftResultDataList.Count; i++) {
                if (m_delayGiftResultDataList[i].giftParamUniqueId == giftParamUniqueID) {
                    return i;
                }
            }
        }
        Log.Warn("RetrieveGiftContext: gift context not found ! giftParamUniqueID=" + giftParamUniqueID, 2);
        return -1;
    }

    /// <summary>
    /// Hands the gift to the SDK layer; its result comes back through OnGiftResult with the encoded
    /// gift parameters as originData.
    /// </summary>
    public void BeginSendGift(Const.TYPE_GIFT _type, CGiftParam _giftParam, PlayerModel _playerToSend = null) {
        FacebookUtilSDK.SendGiftInternal(_type, _giftParam, _playerToSend);
    }

    public void OnGiftResult(string originData, List<cFACEBOOKFriendRequest> fbGiftRequestList, string errStr = "") {
        StartCoroutine(OnGiftResultAsync(originData, fbGiftRequestList, errStr));
    }

    /// <summary>
    /// Decodes the gift parameters, then picks the outcome. A failed decode or a null list gives
    /// ERROR, an empty list means the player aborted, and anything else runs manageGifts behind a
    /// wait popup.
    /// </summary>
    private IEnumerator OnGiftResultAsync(string originData, List<cFACEBOOKFriendRequest> fbGiftRequestList, string errStr = "") {
        CGiftParam giftParam = new CGiftParam();
        if (!giftParam.Decode(originData)) {
            EndSendGift(originData, SGiftResultData.GIFT_RESULT.ERROR, "invalid originData");
            yield break;
        }
        if (fbGiftRequestList == null) {
            EndSendGift(originData, SGiftResultData.GIFT_RESULT.ERROR, errStr);
            yield break;
        }
        if (fbGiftRequestList.Count == 0) {
            Log.Print("player abort to give a gift to friend(s)", 2);
            EndSendGift(originData, SGiftResultData.GIFT_RESULT.ABORT, string.Empty);
            yield break;
        }
        PopupWait popupWait = (PopupWait)PopupManager.instance.OpenPopup("popup_wait", new object[] { -1f, UTextManager.GetText("txt_fb_gift_sending") });
        // Love-box recipients are flagged as receiving a default gift only while manageGifts runs,
        // and unflagged right after it returns.
        if (giftParam.m_isLoveBox) {
            for (int i = 0; i < fbGiftRequestList.Count; i++) {
                PlayerModel friendModel = Main.Instance.Player.GetAnyFacebookFriend(fbGiftRequestList[i].m_to);
                if (friendModel != null) {
                    friendModel.isDefaultGiftSending = true;
                }
            }
        }
        yield return StartCoroutine(manageGifts(originData, fbGiftRequestList, popupWait));
        if (giftParam.m_isLoveBox) {
            for (int i = 0; i < fbGiftRequestList.Count; i++) {
                PlayerModel friendModel = Main.Instance.Player.GetAnyFacebookFriend(fbGiftRequestList[i].m_to);
                if (friendModel != null) {
                    friendModel.isDefaultGiftSending = false;
                }
            }
        }
        // For each friend reached, the gift is tracked. Love-box recipients also get lastTimeGift
        // set to the current game time.
        for (int i = 0; i < fbGiftRequestList.Count; i++) {
            PlayerModel receiverFriend = Main.Instance.Player.GetAnyFacebookFriend(fbGiftRequestList[i].m_to);
            if (fbGiftRequestList[i].m_state == cFACEBOOKFriendRequest.STATE.SUCCESS) {
                HoneyTracksUtil.ViralityGiftSend(sPendingItemData.OriginType.GIFT, giftParam.m_giftSenderFBId, giftParam.m_isLoveBox, giftParam.m_giftItemModelId);
                if (receiverFriend != null && giftParam.m_isLoveBox) {
                    receiverFriend.lastTimeGift = Main.Instance.ActualTime;
                }
            }
        }
        // The overall result is SUCCESS only if every friend reached SUCCESS; any other final
        // state makes the whole gift an ERROR.
        SGiftResultData.GIFT_RESULT giftResult = SGiftResultData.GIFT_RESULT.SUCCESS;
        for (int i = 0; i < fbGiftRequestList.Count; i++) {
            if (fbGiftRequestList[i].m_state != cFACEBOOKFriendRequest.STATE.SUCCESS) {
                giftResult = SGiftResultData.GIFT_RESULT.ERROR;
                break;
            }
        }
        PopupManager.instance.ClosePopup(popupWait);
        if (giftResult == SGiftResultData.GIFT_RESULT.ERROR) {
            string errorMessage = UTextManager.GetText("txt_fb_gift_error");
            if (!string.IsNullOrEmpty(errStr)) {
                errorMessage += "\n";
                errorMessage += errStr;
            }
            PopupManager.instance.OpenPopup("popup_ok", new object[] { errorMessage, null, null });
        }
        EndSendGift(originData, giftResult, errStr);
    }

    /// <summary>
    /// Runs two polling phases on the shared request list. First it links friends who are not yet
    /// full friends to the server, then it posts the gift for every friend in SENDING_GIFT. Friends
    /// reported as locked are sent again in later rounds.
    /// </summary>
    private IEnumerator manageGifts(string originData, List<cFACEBOOKFriendRequest> fbGiftRequestList, PopupWait popupWait) {
        // Animated suffix for the wait text: it cycles ".", "..", "" because it resets once it
        // reaches three characters.
        string cycleWaitStr = ".";
        for (int i = 0; i < fbGiftRequestList.Count; i++) {
            PlayerModel friend = Main.Instance.Player.GetFacebookFriend(fbGiftRequestList[i].m_to);
            // Unknown friends are marked as an error at once and never sent; full friends go
            // straight to sending.
            if (friend == null) {
                Log.Error("manageGifts: Remove unknown friend fbid=" + fbGiftRequestList[i].m_to, 2);
                fbGiftRequestList[i].m_state = cFACEBOOKFriendRequest.STATE.ERROR_UNKNOWN_FRIEND;
            } else if (friend.isFullFriend) {
                fbGiftRequestList[i].m_state = cFACEBOOKFriendRequest.STATE.SENDING_GIFT;
            } else {
                fbGiftRequestList[i].m_state = cFACEBOOKFriendRequest.STATE.LINKING_FRIEND;
                // The link callbacks find their entry by request ID, passed back as userparam,
                // because the list index is not captured.
                Main.CallBackFriend OnLinkFriendSuccess = (List<PlayerModel> modelList, object userparam) => {
                    PlayerModel linkedFriend = modelList[0];
                    Log.Print("manageGifts: link success for friend fbId=" + linkedFriend.idPlateform, 256);
                    int index = RetrieveGiftContextByRequestId(fbGiftRequestList, (string)userparam);
                    if (index >= 0) {
                        Log.Print("manageGifts: link friend fbid=" + fbGiftRequestList[index].m_to + " successful", 2);
                        fbGiftRequestList[index].m_state = cFACEBOOKFriendRequest.STATE.SENDING_GIFT;
                    } else {
                        Log.Critical("manageGifts: request context lost !", 2);
                    }
                };
                Main.CallBackFriendError OnLinkFriendError = (int errorType, int errorCode, object userparam) => {
                    Log.Warn("manageGifts: link friend failed errorType=" + errorType + " errorCode=" + errorCode, 256);
                    int index = RetrieveGiftContextByRequestId(fbGiftRequestList, (string)userparam);
                    if (index >= 0) {
                        Log.Warn("manageGifts: link friend fbid=" + fbGiftRequestList[index].m_to + " failed", 2);
                        fbGiftRequestList[index].m_state = cFACEBOOKFriendRequest.STATE.ERROR_UNABLE_TO_LINK;
                    } else {
                        Log.Critical("manageGifts: request context lost !", 2);
                    }
                };
                m_delayGiftRequestList.Add(fbGiftRequestList[i]);
                Log.Print("manageGifts: linking friend fbid=" + friend.idPlateform + " to MPM server...", 2);
                WSRequestLinkFriend linkRequest = new WSRequestLinkFriend(friend, fbGiftRequestList[i].m_requestID, OnLinkFriendSuccess, OnLinkFriendError);
                linkRequest.PostRequest();
            }
        }
        // Polls every 0.1 seconds until no entry is still LINKING_FRIEND; only the link callbacks
        // change that state, so the loop ends once all of them have run.
        bool isRequestLinkFinished;
        do {
            int countReq = 0;
            isRequestLinkFinished = true;
            for (int i = 0; i < fbGiftRequestList.Count; i++) {
                if (fbGiftRequestList[i].m_state == cFACEBOOKFriendRequest.STATE.LINKING_FRIEND) {
                    isRequestLinkFinished = false;
                } else {
                    countReq++;
                }
            }
            string message = UTextManager.GetText("txt_fb_gift_sending") + "\n";
            message = message + "Linking friend(s) " + countReq + "/" + fbGiftRequestList.Count + cycleWaitStr;
            popupWait.UpdateText(message);
            if (!isRequestLinkFinished) {
                yield return new WaitForSeconds(0.1f);
                cycleWaitStr += ".";
                if (cycleWaitStr.Length >= 3) {
                    cycleWaitStr = string.Empty;
                }
            }
        } while (!isRequestLinkFinished);
        // Each round sends every SENDING_GIFT entry in one request, waits for all of them to leave
        // that state, then turns RESENDING_GIFT entries back into SENDING_GIFT for another round.
        bool hasResend;
        do {
            List<cFACEBOOKFriendRequest> sendList = new List<cFACEBOOKFriendRequest>();
            for (int i = 0; i < fbGiftRequestList.Count; i++) {
                if (fbGiftRequestList[i].m_state == cFACEBOOKFriendRequest.STATE.SENDING_GIFT) {
                    sendList.Add(fbGiftRequestList[i]);
                }
            }
            if (sendList.Count > 0) {
                // Before parsing the reply, every entry still SENDING_GIFT is marked
                // ERROR_DATA_LOST, so any friend the reply does not mention ends as lost and the
                // wait loop can finish.
                WSRequestFBFriendRequest.WSRequestFBFriendRequestCallBack OnValidateRequest = (string result, object param) => {
                    Log.Print("manageGifts: send gift request success result=" + result, 256);
                    for (int i = 0; i < fbGiftRequestList.Count; i++) {
                        if (fbGiftRequestList[i].m_state == cFACEBOOKFriendRequest.STATE.SENDING_GIFT) {
                            fbGiftRequestList[i].m_state = cFACEBOOKFriendRequest.STATE.ERROR_DATA_LOST;
                        }
                    }
                    CallBackJsonGiftResult onGiftResult = (string _friendfbId, WSConst.GIFT_REQUESTCODE _codeResult) => {
                        int index = RetrieveGiftContextByFBId(fbGiftRequestList, _friendfbId);
                        if (index >= 0) {
                            cFACEBOOKFriendRequest giftRequest = fbGiftRequestList[index];
                            if (_codeResult == WSConst.GIFT_REQUESTCODE.SUCCESS) {
                                giftRequest.m_state = cFACEBOOKFriendRequest.STATE.SUCCESS;
                                Log.Print("manageGifts: gift success for friend fbid=" + giftRequest.m_to, 2);
                            } else if (_codeResult == WSConst.GIFT_REQUESTCODE.ERROR_PLAYER_LOCKED) {
                                giftRequest.m_resentCount--;
                                if (giftRequest.m_resentCount <= 0) {
                                    giftRequest.m_state = cFACEBOOKFriendRequest.STATE.ERROR_LOCK;
                                    Log.Warn("manageGifts: gift error for friend fbid=" + giftRequest.m_to + " error=" + giftRequest.m_state.ToString(), 2);
                                } else {
                                    giftRequest.m_state = cFACEBOOKFriendRequest.STATE.RESENDING_GIFT;
                                    Log.Warn("manageGifts: the friend fbid=" + giftRequest.m_to + " is lock ! resend try count " + giftRequest.m_resentCount, 2);
                                }
                            } else {
                                giftRequest.m_state = cFACEBOOKFriendRequest.STATE.ERROR_UNABLE_TO_GIFT;
                                Log.Warn("manageGifts: gift error for friend fbid=" + giftRequest.m_to + " error=" + giftRequest.m_state.ToString(), 2);
                            }
                        }
                    };
                    ParseGiftResultJson(result, onGiftResult);
                };
                // A failed gift request marks every entry still sending as ERROR_SEND_GIFT. That
                // ends the wait loop, and those entries are not resent.
                WSRequestFBFriendRequest.WSRequestFBFriendRequestErrorCallBack OnErrorRequest = (int errorType, int errorCode, object param) => {
                    Log.Warn("manageGifts: send gift request error errorType=" + errorType + " errorCode=" + errorCode, 256);
                    for (int i = 0; i < fbGiftRequestList.Count; i++) {
                        if (fbGiftRequestList[i].m_state == cFACEBOOKFriendRequest.STATE.SENDING_GIFT) {
                            fbGiftRequestList[i].m_state = cFACEBOOKFriendRequest.STATE.ERROR_SEND_GIFT;
                            Log.Warn("manageGifts: gift error for friend fbid=" + fbGiftRequestList[i].m_to + " error=" + fbGiftRequestList[i].m_state.ToString(), 2);
                        }
                    }
                };
                Log.Print("manageGifts: sending gift for " + sendList.Count + " friend(s) to MPM server...", 2);
                WSRequestFBFriendRequest giftRequestSend = new WSRequestFBFriendRequest(sendList, null, OnValidateRequest, OnErrorRequest);
                giftRequestSend.PostRequest();
            }
            bool isRequestGiftFinished;
            do {
                int countReqSend = 0;
                isRequestGiftFinished = true;
                for (int i = 0; i < fbGiftRequestList.Count; i++) {
                    if (fbGiftRequestList[i].m_state == cFACEBOOKFriendRequest.STATE.SENDING_GIFT) {
                        isRequestGiftFinished = false;
                    } else {
                        countReqSend++;
                    }
                }
                string message = UTextManager.GetText("txt_fb_gift_sending") + "\n";
                message = message + "Sending to friend(s) " + countReqSend + "/" + fbGiftRequestList.Count + cycleWaitStr;
                popupWait.UpdateText(message);
                if (!isRequestGiftFinished) {
                    yield return new WaitForSeconds(0.1f);
                    cycleWaitStr += ".";
                    if (cycleWaitStr.Length >= 3) {
                        cycleWaitStr = string.Empty;
                    }
                }
            } while (!isRequestGiftFinished);
            hasResend = false;
            for (int i = 0; i < fbGiftRequestList.Count; i++) {
                if (fbGiftRequestList[i].m_state == cFACEBOOKFriendRequest.STATE.RESENDING_GIFT) {
                    fbGiftRequestList[i].m_state = cFACEBOOKFriendRequest.STATE.SENDING_GIFT;
                    hasResend = true;
                }
            }
            // Waits one second before a resend round, giving locked friends time before the next
            // attempt.
            if (hasResend) {
                yield return new WaitForSeconds(1f);
            }
        } while (hasResend);
    }

    /// <summary>
    /// Applies the final gift result to its stored context, found by decoding originData again. On
    /// success, a non-love-box element is removed with an effect and an item is bought. The
    /// callback then runs and the context is removed.
    /// </summary>
    protected void EndSendGift(string originData, SGiftResultData.GIFT_RESULT giftResult, string additionalErrorMessage = "") {
        Log.Print("EndSendGift result=" + giftResult.ToString() + " " + additionalErrorMessage, 2);
        CGiftParam giftParam = new CGiftParam();
        if (giftParam.Decode(originData)) {
            int index = RetrieveGiftContextIndex(giftParam.GetUniqueID());
            if (index >= 0) {
                // The entry is read, given its result, and stored back before the callback
                // receives it.
                SGiftResultData resultData = m_delayGiftResultDataList[index];
                resultData.giftResult = giftResult;
                m_delayGiftResultDataList[index] = resultData;
                if (giftResult == SGiftResultData.GIFT_RESULT.SUCCESS) {
                    if (!resultData.isLoveBox) {
                        if (resultData.elementModel != null) {
                            Main.Instance.PlayFxOnElem("FX/FX_FX_GEN_mc_burst_sparkle", resultData.elementModel.element, 0f, 0f, 0f, 1f, 1f, false);
                            // Tries to remove the element by ID first, and by the element model
                            // only if that fails.
                            if (!Main.Instance.TrashSellObject(resultData.elementModel.id, true, false, true, false)) {
                                Main.Instance.TrashSellObject(resultData.elementModel, true, false, true, false);
                            }
                        } else if (resultData.itemID >= 0) {
                            Main.Instance.BuyItem(ItemModel.GetItemModel(resultData.itemID), resultData.fromShop, true);
                        }
                    }
                }
                if (resultData.callBack != null) {
                    resultData.callBack(resultData);
                }
                m_delayGiftResultDataList.RemoveAt(index);
            } else {
                Log.Error("FinishGift: Failed to retrieve gift context ctxid=" + giftParam.GetUniqueID(), 2);
            }
        } else {
            Log.Error("FinishGift: Failed to decode originData = '" + originData + "'", 2);
        }
    }

    /// <summary>
    /// Returns the index of the first entry sent to that friend ID, or -1.
    /// </summary>
    private int RetrieveGiftContextByFBId(List<cFACEBOOKFriendRequest> _sendList, string _fbid) {
        if (_sendList != null) {
            for (int i = 0; i < _sendList.Count; i++) {
                if (_sendList[i].m_to == _fbid) {
                    return i;
                }
            }
        }
        return -1;
    }

    /// <summary>
    /// Returns the index of the first entry with that request ID, or -1.
    /// </summary>
    private int RetrieveGiftContextByRequestId(List<cFACEBOOKFriendRequest> _sendList, string _requestID) {
        if (_sendList != null) {
            for (int i = 0; i < _sendList.Count; i++) {
                if (_sendList[i].m_requestID == _requestID) {
                    return i;
                }
            }
        }
        return -1;
    }

    /// <summary>
    /// Expects a facebookIds object that maps each friend ID to a numeric result code. Entries with
    /// an empty name, a non-numeric value or a negative code are skipped. It returns true only if
    /// at least one entry reached the callback.
    /// </summary>
    private bool ParseGiftResultJson(string json, CallBackJsonGiftResult _callback) {
        if (_callback != null && !string.IsNullOrEmpty(json)) {
            JSONInStream stream = new JSONInStream(json);
            if (stream.Has("facebookIds")) {
                bool hasResult = false;
                stream.Start("facebookIds");
                foreach (JSONField field in stream.node.fields_) {
                    string fbId = field.name;
                    int code = -1;
                    if (field.value is JSONNumberFieldValue) {
                        code = (int)((JSONNumberFieldValue)field.value).value;
                    }
                    if (!string.IsNullOrEmpty(fbId) && code >= 0) {
                        hasResult = true;
                        _callback(fbId, (WSConst.GIFT_REQUESTCODE)code);
                    }
                }
                stream.End();
                return hasResult;
            }
        }
        return false;
    }

    public void SendGiftAndInvite(Const.TYPE_GIFT _type, CGiftParam _giftParam, List<string> _fbIdListToGift, List<string> _fbIdListToInvite) {
        StartCoroutine(SendGiftAndInviteAsync(_type, _giftParam, _fbIdListToGift, _fbIdListToInvite));
    }

    /// <summary>
    /// When there are invites, it sends them first and waits frame by frame for the shared finished
    /// flag. The flag is cleared beforehand, and the wait only runs if the invite send started. The
    /// gift is sent afterwards in every case.
    /// </summary>
    private IEnumerator SendGiftAndInviteAsync(Const.TYPE_GIFT _type, CGiftParam _giftParam, List<string> _fbIdListToGift, List<string> _fbIdListToInvite) {
        if (_fbIdListToInvite != null && _fbIdListToInvite.Count > 0) {
            string message = UTextManager.GetText("txt_fb_gift_sending");
            message += "\nInvite friend...";
            PopupWait popupWait = (PopupWait)PopupManager.instance.OpenPopup("popup_wait", new object[] { -1f, message });
            FacebookUtilBase.g_InviteRequestFinished = false;
            if (FacebookUtilSDK.SendInviteLoveBoxAsync(_fbIdListToInvite)) {
                do {
                    yield return null;
                } while (!FacebookUtilBase.g_InviteRequestFinished);
            }
            PopupManager.instance.ClosePopup(popupWait);
        }
        FacebookUtilSDK.SendGiftAsync(_type, _giftParam, _fbIdListToGift);
    }

    public enum StateRequest {
        NONE,
        WAITING,
        SUCCESS,
        FAIL
    }

    /// <summary>
    /// Server exit types in reply order: the JSON type number is cast straight to this enum, so the
    /// order must match the server's numbering.
    /// </summary>
    public enum TypeRequest {
        EXIT_DATA_SUCCESS,
        EXIT_DATA_RETRY,
        EXIT_DATA_ERROR,
        EXIT_DATA_DISABLED,
        EXIT_DATA_NOT_AUTHENTICATED,
        EXIT_DATA_MAINTENANCE,
        EXIT_DATA_QUEUE_SOFTFULL,
        EXIT_DATA_QUEUE_HARDFULL,
        EXIT_DATA_VERSION_ERROR,
        EXIT_DATA_IP_LIMIT
    }

    /// <summary>
    /// Numbered from 1, so RES_UPGRADE is 3, the code that GestionVersionError treats as a required
    /// update.
    /// </summary>
    public enum VersionError {
        RES_NOVERSION = 1,
        RES_DISABLED,
        RES_UPGRADE,
        RES_ABTESTING_UUIDMISSING,
        RES_ABTESTING_NOTALLOWED,
        RES_CLIENTCHECKSUM
    }

    /// <summary>
    /// One field of a binary layout: its type and its byte width.
    /// </summary>
    public struct DataSize {
        public WSConst.DataType dataType;
        public int size;

        /// <summary>
        /// LONG takes 4 bytes and INT 2. STRING takes length bytes, so 0 when no length is given.
        /// Any other type takes 1 byte.
        /// </summary>
        public DataSize(WSConst.DataType type, int length=0) {
            
            dataType = type;
            switch (type)
            {
                case WSConst.DataType.LONG:
                {
                    size = 4;
                    break;
                }
                case WSConst.DataType.STRING:
                {
                    size = 1 * length;
                    break;
                }
                case WSConst.DataType.INT:
                {
                    size = 2;
                    break;
                }
                default:
                {
                    size = 1;
                    break;
                }
            }
        }
    }
}
