/*
 * Main is a MonoBehaviour that runs the game's startup and keeps the shared state the rest of the
 * game reads. Awake calls InitAll to set up the screen, the managers and the scene references, and
 * Start subscribes to resynch events. Each Update calls UpdateStarting first, which acts only when
 * the starting state has changed and then hands off to UpdateStarting_Mobile. That path goes
 * through logo, server config, Facebook init and authentication, and ends in StartAllLoading,
 * which deserializes every model in turn and then calls LoadPlayer. While m_isGameLoading is true,
 * Update stops after the startup step, and a loading error goes through launchCriticalError, which
 * offers a resynch that reloads level 0.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MelviFen.InApp;
using MelviFen.Unity;
using UnityEngine;

public partial class Main : MonoBehaviour {
	/// <summary>
	/// Public string constants. No method in this file reads them.
	/// </summary>
	public const string INVALIDATE_ROOM = "InvalidateRoom";
	public const string REMOVE_ELEMENT = "RemoveElement";
	public const string ADD_ELEMENT = "AddElement";
	public const string ADD_OUTSIDE = "AddOutside";
	public const string REMOVE_OUTSIDE = "RemoveOutside";
	public const string ADD_ROOM = "AddRoom";
	private const float INITIAL_INTRO_FOCUS_SIZE = 95;
	/// <summary>
	/// Startup steps that UpdateStarting_Mobile acts on. None and Completed do nothing, and the
	/// Loading handler starts StartAllLoading.
	/// </summary>
	public enum StartingState {
		None,
		Begin,
		LogoMelvifen,
		LogoFenvidor,
		ServerConfig,
		MenuConnect,
		AuthenticateFacebook,
		AuthenticateUUID,
		AuthenticateRestart,
		AuthenticateFake,
		Connecting,
		Loading,
		Completed
	}
	public bool IsOnReconnexion {
		get {
			return this.m_isOnReconnexion;
		}
	}
	public string LoadingStatus {
		get {
			return this.m_loadingStatus;
		}
	}
	/// <summary>
	/// Passes straight through to the GameObject name from base.name. It is read-only.
	/// </summary>
	public string name {
		get {
			return base.name;
		}
	}
	/// <summary>
	/// True only when the list exists and has at least one entry. InitAll creates it empty, so this
	/// is false until something is queued.
	/// </summary>
	public bool IsElemWaitingToBePutOnScene() {
		return this.ListToPutOnScene != null && this.ListToPutOnScene.Count > 0;
	}
	public CharacterMixImage MixImage {
		get {
			return this.m_mixImage;
		}
	}
	public bool IsSaving {
		get {
			return this.m_isSaving;
		}
	}
	/// <summary>
	/// Reads from m_outside, which InitAll creates. Any use before Awake has run would dereference
	/// null.
	/// </summary>
	private BackgroundTile[] BackgroundTiles {
		get {
			return this.m_outside.BackgroundTiles;
		}
	}
	public string BackgroundLoadingString {
		get {
			return this._backgroundLoadingString;
		}
	}
	public string popupToReopen {
		get {
			return this.m_popupToReopen;
		}
	}
	public int[] popupPath {
		get {
			return this.m_popupPath;
		}
		set {
			this.m_popupPath = value;
		}
	}
	/// <summary>
	/// Lazy lookup. While the cached field is null, it finds the object tagged "GameScene" and
	/// takes its Main component. If no such object or component exists it returns null and tries
	/// again on the next access. Unity's overloaded null check treats a destroyed Main as null, so
	/// after the level reload in ResynchGame the next access finds the new instance.
	/// </summary>
	public static Main Instance {
		get {
			if (m_instance == null) {
				GameObject gameScene = GameObject.FindGameObjectWithTag("GameScene");
				if (gameScene != null) {
					m_instance = gameScene.GetComponent<Main>();
				}
			}
			return m_instance;
		}
	}
	public bool HasFocus {
		get {
			return this.m_hasFocus;
		}
	}
	/// <summary>
	/// Needs m_player, which StartAllLoading creates. A player without the INITIALIZED state counts
	/// as a first run. The startup entry is then derived from the current Facebook referral value.
	/// </summary>
	public void SetStartupEnv() {
		this.m_isFirstRun = !this.m_player.GetState(PMState.TYPE.INITIALIZED);
		Log.Print("First Run ? " + this.m_isFirstRun.ToString(), Log.LogType.W_GENERAL_OPERATIONS);
		this.m_isMenInGrey = this.m_player.GetState(PMState.TYPE.MEN_IN_GREY);
		Log.Print("Men in Grey ? " + this.m_isMenInGrey.ToString(), Log.LogType.W_GENERAL_OPERATIONS);
		this.SetStartupEntryFromFacebookReferralTracking( Const.CURRENT_FB_REFERRAL_TRACKING );
	}
	/// <summary>
	/// "notification" maps to FACEBOOK_NOTIF_GIFT and "appcenter_request" maps to
	/// FACEBOOK_SHARED_POST. Any other value, including null (which fails both comparisons), gives
	/// STANDART_RUN.
	/// </summary>
	public void SetStartupEntryFromFacebookReferralTracking(string _referral) {
		Log.Print("ActionLoggerManager.instance.GetIdAct() = " + ActionLoggerManager.instance.GetIdAct(), Log.LogType.DBG);
		Log.Print("Facebook Referral Tracking = '" + _referral + "'", Log.LogType.W_GENERAL_OPERATIONS);
		if (_referral == "notification") {
			this.SetStartupEntry(Main.STARTUP_ENTRY.FACEBOOK_NOTIF_GIFT);
		} else if (_referral == "appcenter_request") {
			this.SetStartupEntry(Main.STARTUP_ENTRY.FACEBOOK_SHARED_POST);
		} else {
			this.SetStartupEntry(Main.STARTUP_ENTRY.STANDART_RUN);
		}
	}
	public void SetStartupEntry(Main.STARTUP_ENTRY _entry) {
		this.m_startupEntry = _entry;
	}
	public bool IsGameLoading() {
		return this.m_isGameLoading;
	}
	public bool IsFirstRun() {
		return this.m_isFirstRun && true;
	}
    public bool IsTutorial()
    {
        return m_isTutorial && true;
    }
	public bool IsMenInGrey() {
		return this.m_isMenInGrey;
	}
	public bool IsGameHasBeenLiked() {
		return this.m_playerAlreadyLiked;
	}
    /// <summary>
    /// Guards the window before StartAllLoading has created the player, when this answers false
    /// instead of throwing.
    /// </summary>
    public bool IsPlayerInTutorialMode()
    {
        if (m_player == null)
            return false;
        
        return m_player.IsTutorial();
    }
	public string AuthenticatedUserId {
		get {
			return this.m_uniqueId;
		}
	}
	/// <summary>
	/// Polled handshake with the browser: 0 means not asked yet, 1 means a request is pending, 2
	/// means the value is ready. The first call sends the request and returns false. Later calls
	/// keep returning false until OnRetrieveWebCurLanguage sets the status to 2.
	/// </summary>
	protected bool RetrieveWebCurLanguage() {
		if (m_isWebCurLanguageStatus == 0) { // Language not already retrieved from web browser
			m_isWebCurLanguageStatus = 1; // Sent
			JSCommunication.Instance.JSAskLanguage();
		} else if (m_isWebCurLanguageStatus == 2) { // Language value available
			return true;
		}
		return false;
	}
	/// <summary>
	/// Callback for the browser reply. A known and supported code becomes CURRENT_LANG. A known but
	/// unsupported code falls back to EN. An unknown code leaves CURRENT_LANG unchanged. In every
	/// case the resulting language is applied and the status becomes 2, so RetrieveWebCurLanguage
	/// then returns true.
	/// </summary>
	public void OnRetrieveWebCurLanguage(string language) {
		Log.Print("OnRetrieveWebCurLanguage: " + language, Log.LogType.W_GENERAL_OPERATIONS);
		if (Array.IndexOf(Const.languagesDiminutif, language) != -1) // Is in languagesDiminitif list
		{
			int index = Array.IndexOf(Const.languagesDiminutif, language);
			// index is already known to be non-negative here. The real test is the supported flag
			// at the same position.
			if (index >= 0 && Const.languagesSupported[index]) {
				Const.CURRENT_LANG = (Const.LANGUAGE)index;
			} else {
				Const.CURRENT_LANG = Const.LANGUAGE.EN;
			}
		}
		UTextManager.SetLanguage(Const.languagesDiminutif[(int)Const.CURRENT_LANG]);
		m_isWebCurLanguageStatus = 2;
	}
	
	private bool m_isWaitingResynch = false;

	/// <summary>
	/// Flow state starts at Intro, and InitAll sets it to Intro again.
	/// </summary>
	private string m_gameCurState = FLOW_STATE_INTRO;
	private string m_gameOldState = string.Empty;
	public const string FLOW_STATE_TEST = "Test";
	public const string FLOW_STATE_INTRO = "Intro";
	public const string FLOW_STATE_APPEARANCE = "Appearance";
	public const string FLOW_STATE_NAME = "Name";
	public const string FLOW_STATE_TUTORIAL = "Tutorial";
	public const string FLOW_STATE_DAILYREWARD = "DailyReward";
	public const string FLOW_STATE_PROMOTION = "Promotion";
	public const string FLOW_STATE_GAME = "Game";
	public const string FLOW_STATE_LIKE = "Like";
	public const string FLOW_STATE_INFORM_MAIL = "InformMail";
	public const string FLOW_STATE_CHECKPURCHASES = "CheckPurchases";
	private GUIElemConfig m_introGuiConfigHUDHeader = null;
	private GUIElemConfig m_introGuiConfigHUDFooter = null;
	public static bool m_menInGreyCalled = false;
	public static bool m_isPopupMailOpened = false;
	/// <summary>
	/// Static with default 0, so a level reload does not reset it. Once the language has been
	/// retrieved, it is not asked for again after a resynch.
	/// </summary>
	public static int m_isWebCurLanguageStatus;
	public static bool m_isMouseOverGUI = false;
	public static int debugP = 0;
	public static bool isApplicationClosing = false;
	private static Main m_instance = null;
	private bool m_hasFocus = true;
	// récupère le focus navigateur. tant que le navigateur ne récupère pas le focus on "pause".
	private bool m_pauseFocus = false;
	private double m_timeChangeFocus = 0.0;
	private bool m_pauseInactiveUser = false;
	private double m_timeInactiveUser = 0.0;
	private Vector3 m_mouseLastPosInactiveUser = Vector3.zero;
	private bool m_isPopupMailFullWarningMustBeDisplayed = false;
	private bool m_isPopupMailFullWarningHasBeenDisplayed = false;
	private Main.STARTUP_ENTRY m_startupEntry;
	/// <summary>
	/// Derived from m_startupEntry rather than stored.
	/// </summary>
	private bool m_isFromInvitation { get { return m_startupEntry == Main.STARTUP_ENTRY.FACEBOOK_NOTIF_INVITATION; } }
	private bool m_isGameLoading = true;
	private bool m_isFirstRun = false;
	private bool m_isMenInGrey = false;
	private bool m_isGameInitialized = false;
	private bool m_isGameInitializedButFailed = false;
	private bool m_isOnReconnexion = false;
	/// <summary>
	/// Static, so it survives the level reload in ResynchGame. The Begin step then skips straight
	/// to ServerConfig without showing a logo again.
	/// </summary>
	protected static bool m_bLogoDisplayed = false; // flag used to know if we already see Melvifen Logo
	private bool m_pmAnimLoaded = false; // to load PM anims only one time
	private bool m_isTutorial = false; // to emulate a player in tutorial if he lost its datas and accepted to reconnect
	private string m_loadingStatus;
	private bool m_isSaving = false;
	private PopupBase m_popupLoading = null;
	private bool m_isReplaceItemBuy = false;
	private ItemModel m_lastItemBuy;
    private ShopModel.TYPE_SHOP2 m_lastItemShopType;
	private Main.FOLLOW_TRANSACTION m_transactionState = Main.FOLLOW_TRANSACTION.NONE;
	/// <summary>
	/// Begin differs from the initial previous state None, so the first UpdateStarting call from
	/// Update runs the Begin handler.
	/// </summary>
	private Main.StartingState m_startingState = Main.StartingState.Begin;
	private Main.StartingState m_previousStartingState = Main.StartingState.None;
	private float m_pauseDeltaTime = 0f;
	private bool m_wasGamePaused = false;
	private bool m_isGameResume = false;
	private bool m_isGamePaused = false;
	private bool m_externalPause = false;
	private double m_serverTime = 0.0;
	/// <summary>
	/// Grows by the fixed timestep in FixedUpdate.
	/// </summary>
	private double m_timeSinceServerReceive = 0.0;
	private List<ElementModel> m_elemModelToLocateList;
	private Grid m_gridGame; //reference to grid object (debug data)
	private bool m_isDebugGridEnable; //to know if we want to display the debug grif or not
	private Outside m_outside;
	// Outside object to management
	private bool m_input; //input activated
	private Cursor m_cursor;
	private Transform m_parentGameScene; //the parent of all the 3D element
	private Transform m_parentGUI; //the parent of all the 2D element
	private RendererBehaviour m_rendererBehaviour; //the singleton that manages all 3D clone in scene
	private ObjectParameters m_objectParams;
	private HUD m_hud = null;
	private string m_uniqueId;
	//linked to the cilent app
	private PlayerModel m_player;
	/// <summary>
	/// Added for Cooperation
	/// </summary>
	private PlayerModel m_scenePlayer; // Current player playing the game
	private bool m_CheckCleanButton = false; // flag to know if we have to check clean button displaying
	private int m_wasteCount = 0;
	private int m_dirtCount = 0;
	private XMLSceneSaver m_xmlSceneSaver;
	/// <summary>
	/// Public list that IsElemWaitingToBePutOnScene checks. InitAll replaces it with an empty list.
	/// </summary>
	public List<Main.ElemOnScene> ListToPutOnScene;
	private CharacterMixImage m_mixImage;
	// object that will make the picking stuff (in camera)
	private PickingContext m_picking;
	// miscelaneous
	private PopupManager m_popupManager;
	/// <summary>
	/// SCENE CONFIGURATION DATAS FROM THE WEB SERVICE
	/// </summary>
	private WSRequestDataPlayer m_requestData;
	private MelviFen.Unity.UMovieClip m_arrowTuto;
	private Room m_roomOnCursor = null;
	private ElementModel m_elemModelCurrentlyBuying = null;
	private RoomInformation m_roomCurrentlyBuying = null;
	private bool m_isGiftElemCurrentlyBuying = false;
	private MonoBehaviour m_grahicViewElemCurrentlyBuying = null;
	private EditableObject m_toPutOnWhenBuyed = null;
	private Const.SEASON m_season;
	private string _backgroundLoadingString; // for loading, background loading description
	private int m_oldWidth;
	private int m_oldHeight;
	public GDModel gdModel;
	private bool m_bDecorMode = false;
	private bool m_bCameraInputLocked = false;
	private bool m_isAddRoomMod = false;
	public bool m_authentification = false;
	private int _globalDirt;
	private bool m_justBought = false;
	private bool m_readyToReopenPopup = false;
	private string m_popupToReopen = string.Empty;
	private int[] m_popupPath;
	private int m_soundsToLoad;
	private int m_animsToLoad;
	private Element m_elemToStore;
	private PlayerModel.CONTAINER_TYPE containerForStorage;
	public bool m_playerAlreadyLiked;
	private Main.STORAGE_TYPE storageType;
	/// <summary>
	/// Logging is configured before InitAll so the managers it starts can log.
	/// </summary>
	private void Awake() {
		Log.startConfiguration();
		this.InitAll();
	}
	/// <summary>
	/// Needs objects tagged "GameScene" and "GUI" and a main camera in the scene, because the
	/// lookups below dereference their results directly. Each call adds another CharacterMixImage
	/// component to this GameObject.
	/// </summary>
	public void InitAll() {
		// -1 is SleepTimeout.NeverSleep, and only the two landscape orientations may auto-rotate.
		Screen.sleepTimeout = -1;
		Screen.autorotateToPortrait = false;
		Screen.autorotateToPortraitUpsideDown = false;
		Screen.autorotateToLandscapeLeft = true;
		Screen.autorotateToLandscapeRight = true;
		Screen.orientation = ScreenOrientation.AutoRotation;
		m_gameCurState = FLOW_STATE_INTRO;
		m_gameOldState = string.Empty;
		m_startupEntry = Main.STARTUP_ENTRY.UNKNOWN;
		// Starts true. Nothing in this file sets it back to false.
		IsGameInitializedButFailed = true;
		MobileLanguage.Init();
		Utils.initialize();
		MobileTransaction.Init();
		MobilePushNotification.Init();
		GUIManager.InitGUIManager();
		ScenarioManager.InitScenarioManager();
        // Disabled right after creation so its Unity update callbacks do not run during startup.
        ScenarioManager.instance.enabled = false;
		TriggerManager.InitTriggerManager();
		MissionsManager.InitMissionsManager();
		m_cursor = Cursor.Instance;
		// find the parent of all processed renderer
		m_parentGameScene = GameObject.FindWithTag("GameScene").transform;
		// find the parent of GUI renderer (User interface)
		m_parentGUI = GameObject.FindWithTag("GUI").transform;
		// scene saver
		m_xmlSceneSaver = new XMLSceneSaver();
		m_outside = new Outside();
		m_picking = Camera.main.GetComponent<PickingContext>();
		m_popupManager = PopupManager.instance;
		m_mixImage = base.gameObject.AddComponent<CharacterMixImage>();
		m_input = true;
		m_isGamePaused = false;
		m_externalPause = false;
		m_pauseFocus = false;
		m_pauseInactiveUser = false;
		m_authentification = false;
		// The tutorial and first-run flags start true. SetStartupEnv later overwrites m_isFirstRun
		// from the player's stored state.
		m_isTutorial = true;
		m_isGameLoading = true;
		m_isFirstRun = true;
		m_oldWidth = 0;
		m_oldHeight = 0;
		ListToPutOnScene = new List<ElemOnScene>();
		m_elemModelCurrentlyBuying = null;
		m_isGiftElemCurrentlyBuying = false;
		m_roomCurrentlyBuying = null;
		m_grahicViewElemCurrentlyBuying = null;
		m_playerAlreadyLiked = false;
		Application.targetFrameRate = 60;
	}
	/// <summary>
	/// Acts only when the requested mode differs from the current one. Fullscreen uses the
	/// display's current resolution, and windowed mode is a fixed 960x640.
	/// </summary>
	public void SetFullScreen(bool _screen) {
		if (_screen != Screen.fullScreen) {
			if (_screen) {
				Screen.SetResolution(Screen.currentResolution.width, Screen.currentResolution.height, true);
			} else {
				Screen.SetResolution(960, 640, false);
			}
		}
	}
	/// <summary>
	/// Subscribing here is paired with the removal in OnDestroy, so the delegate does not stay
	/// registered after this Main is destroyed.
	/// </summary>
	private void Start() {
		this.InitRenderer();
		EventManager.Instance.AddListener<EventResynchNeeded>(new EventManager.EventDelegate<EventResynchNeeded>(this.OnResynchNeeded));
		Log.Print("=== LOADING ===", Log.LogType.W_GENERAL_OPERATIONS);
		this.m_isGameLoading = true;
	}
	private void OnDestroy()
	{
		EventManager.Instance.RemoveListener<EventResynchNeeded>(OnResynchNeeded);
		Log.end();
	}
	private void OnApplicationQuit() {
		Main.isApplicationClosing = true;
	}
	/// <summary>
	/// On success with no active session, the saved session type picks the next step: None opens
	/// the connect menu, FacebookConnect authenticates through Facebook and MobileUUID
	/// authenticates by device id. If a session is already active, it restarts that session. On
	/// failure, the error text is read as an HTTP code with 0 as the default. For example, 503 or
	/// 404 show the maintenance message and 403 shows the connection error.
	/// </summary>
	protected void FacebookInitComplete(bool bSuccess, string strError) {
		if (bSuccess) {
			if (MobileSession.ActiveSessionType == MobileSessionType.None) {
				MobileSessionType sesType = MobileSession.SavedSessionType;
				switch (sesType) {
					case MobileSessionType.None:
						this.SetStartingState(Main.StartingState.MenuConnect, false);
						break;
					case MobileSessionType.FacebookConnect:
						this.SetStartingState(Main.StartingState.AuthenticateFacebook, false);
						break;
					case MobileSessionType.MobileUUID:
						this.SetStartingState(Main.StartingState.AuthenticateUUID, false);
						break;
				}
				return;
			}
			this.SetStartingState(Main.StartingState.AuthenticateRestart, false);
			return;
		}
		int iErrorHTTP = Utils.GetInt32(strError, 0);
		string strMsgError = ((iErrorHTTP != 404 && iErrorHTTP < 500) ? "txt_txt_error_connection" : "txt_txt_maintenance");
		// The state is still ServerConfig at this point. Retry must pass force=true, or
		// UpdateStarting would see no change and do nothing.
		CallBackBtnMethod pb = delegate(object o) {
			Debug.Log("Retry Init");
			this.SetStartingState(Main.StartingState.ServerConfig, true);
			return true;
		};
		PopupManager.instance.OpenPopup("popup_service_error", new object[]
		{
			UTextManager.GetText(strMsgError),
			pb
		});
	}
	/// <summary>
	/// Sets META_DATA_VERSION before moving to Loading, because LoadResRevisions builds its file
	/// names from it. Entering Loading starts StartAllLoading straight away through
	/// SetStartingState.
	/// </summary>
	public void AuthentificationComplete(string _idPlayer, string _metaDataVersion, PlayerModel.FenvidorType _fenvidorType) {
		Log.Print("AuthentificationComplete " + _idPlayer, Log.LogType.F_CRITICAL_ERROR | Log.LogType.W_AB_TEST | Log.LogType.W_STARTING_STATE);
		this.m_uniqueId = _idPlayer;
		_fenvidorType = PlayerModel.ComputeFenvidorType( _fenvidorType );
		EventManager.Instance.Raise<EventFenvidorType>(new EventFenvidorType(PlayerModel.IsFenvidor(_fenvidorType)));
		ActionLoggerManager.instance.PlayerId = _idPlayer;
		Const.META_DATA_VERSION = _metaDataVersion;
		this.m_authentification = true;
		this.SetStartingState(Main.StartingState.Loading, false);
	}
	/// <summary>
	/// Started from the Begin step so resource setup overlaps the logo and authentication steps.
	/// StartAllLoading waits on FinalizeInitCoroutine again before it builds the HUD.
	/// </summary>
	private void StartBackgroundLoading() {
		SceneResources.Init();
		StartCoroutine(
			SceneResources.FinalizeInitCoroutine()
		);
	}
	/// <summary>
	/// Each stage sets m_loadingStatus to a text key and then yields on that stage's coroutine, so
	/// the stages run strictly one after another. If a stage calls launchCriticalError,
	/// StopAllCoroutines on Main halts this coroutine too, and LoadPlayer is never reached.
	/// </summary>
	private IEnumerator StartAllLoading() {
		// Waits one frame at a time until Unity's cache system is ready.
		while (!Caching.ready) {
			yield return null;
		}
		HoneyTracksUtil.Init();
		HoneyTracksUtil.Funnel(HoneyTracksUtil.FUNNEL_BEGIN_LOADING);
		InAppPurchaseAndroid.Init();
		UTextManager.SetLanguage(Const.languagesDiminutif[(int)Const.CURRENT_LANG]);

		this.gdModel = GDModel.instance;
		this.m_loadingStatus = "txt_loading_0_resources";
		yield return StartCoroutine(LoadResRevisions());
		SoundManager.Instance.PlayMusic("mpm");
		this.m_loadingStatus = "txt_loading_2_disasters";
		yield return StartCoroutine(DisasterModel.Deserialize());
		this.m_loadingStatus = "txt_loading_1_parameters";
		yield return StartCoroutine(gdModel.Deserialize());
		this.m_loadingStatus = "txt_loading_3_scenarios";
		yield return StartCoroutine(ScenarioModel.Deserialize());
		this.m_loadingStatus = "txt_loading_4_items";
		yield return StartCoroutine(ItemModel.Deserialize());
		this.m_loadingStatus = "txt_loading_5_animations";
		yield return StartCoroutine(AnimTagModel.Deserialize());
		this.m_loadingStatus = "txt_loading_6_activities";
		yield return StartCoroutine(ActivityModel.Deserialize());
		this.m_loadingStatus = "txt_loading_7_shops";
		yield return StartCoroutine(ShopModel.Deserialize());
		this.m_loadingStatus = "txt_loading_8_missions";
		yield return StartCoroutine(MissionModel.Deserialize());
        this.m_loadingStatus = "txt_loading_9_hud";
		yield return StartCoroutine(OGStoryModel.Deserialize());
		// Room ids restart at 1 for each load, before the player is created.
		RoomInformation.UniqueRoomId = 1u;
		this.m_player = new PlayerModel();
		this.m_player.isMainPlayer = true;
        this.m_loadingStatus = "txt_loading_9_hud";
		yield return StartCoroutine(SceneResources.FinalizeInitCoroutine()); // to be sure all necessary resources are loaded
        yield return StartCoroutine(CreateHUD()); // Preload necessary resources
		this.m_loadingStatus = "txt_loading_10_player";
		yield return StartCoroutine(LoadAnimations());
		yield return StartCoroutine(LoadSounds());
		// Runs only after the animations and sounds have finished preloading.
		LoadPlayer();
	}
	/// <summary>
	/// Requests nine named sounds, so m_soundsToLoad is 9, then checks PreloadOver at the end of
	/// each frame until the preload reports done.
	/// </summary>
	private IEnumerator LoadSounds() {
		Log.Print("LoadSounds...", Log.LogType.W_STARTING_STATE);
		List<string> firstSounds = new List<string>();
		firstSounds.Add("click");
		firstSounds.Add("clic_validation");
		firstSounds.Add("clic_validation2");
		firstSounds.Add("clic_validation3");
		firstSounds.Add("new_mission");
		firstSounds.Add("option_buttons");
		firstSounds.Add("pop_blue_star");
		firstSounds.Add("get_blue_star");
		firstSounds.Add("pixie_pop-up");
		this.m_soundsToLoad = firstSounds.Count;
		SoundManager.Instance.PreloadSound(firstSounds);
		while (!SoundManager.Instance.PreloadOver) {
			yield return new WaitForEndOfFrame();
		}
		yield break;
	}
	/// <summary>
	/// Returns a new empty list, so PreloadPMAnims gets no tags.
	/// </summary>
	private List<int> GetPreloadAnimList() {
		return new List<int>();
	}
	private IEnumerator LoadAnimations() {
		Log.Print("LoadAnimations...", Log.LogType.W_STARTING_STATE);
		List<int> firstAnimsTags = this.GetPreloadAnimList();
		yield return this.StartCoroutine(this.PreloadPMAnims(firstAnimsTags));
		yield return null;
	}
	/// <summary>
	/// Relies on m_player from StartAllLoading and m_uniqueId from AuthentificationComplete. The
	/// main player also becomes the scene player. The load request is built with OnPlayerLoaded as
	/// its completion callback.
	/// </summary>
	private void LoadPlayer() {
		Log.Print("LoadPlayer...", Log.LogType.W_STARTING_STATE);
		this.m_player.uniqueIdPlayer = this.m_uniqueId;
		Log.Print(string.Concat(new object[]
		{
			"1- Main.LoadPlayer...: Player(",
			this.m_player.id,
			"-",
			this.m_player.instanceId,
			") GameTime: ",
			this.m_player.GameTime
		}), Log.LogType.W_CLOUD_SAVE);
		this.SetScenePlayer(this.m_player);
		this.m_requestData = new WSRequestDataPlayer(this.m_player, "game/player", WSRequestDataPlayer.DataType.LOAD_MAIN_PLAYER, new Main.CallBackSceneLoadingEnd(this.OnPlayerLoaded), null);
		// demarre la seance d'association d'un uniqueid et de l'object c# qui va avec
		JSCommunication.Instance.onAuthenticationReady(this.m_player.uniqueIdPlayer, LocaleHelper.GetLocale());
		MobilePushNotification.ScheduleLocalPlayerReturn();
	}
	/// <summary>
	/// Stops this Main's coroutines and clears logged actions, then reloads level 0. The reload
	/// destroys this object, which runs OnDestroy, and a fresh Main goes through Awake again.
	/// Static fields such as m_bLogoDisplayed keep their values.
	/// </summary>
	public void ResynchGame() {
		m_isWaitingResynch = false;
		StopAllCoroutines();
		ActionLoggerManager.instance.ClearAll();
		Application.LoadLevel(0);
	}

	/// <summary>
	/// Popup button callback. It returns true and resynchs through the singleton.
	/// </summary>
	private bool OnCallResynch(System.Object param) {
		Instance.ResynchGame();
		return true;
	}

	public void AskPlayerAgain() {
	}
	/// <summary>
	/// Static so it can be called from static deserializers. It depends on Main.Instance being
	/// found. It stops Main's coroutines, which halts any loading in progress, raises
	/// EventResynchNeeded (which Main also listens for) and opens an error popup whose button runs
	/// ResynchGame.
	/// </summary>
	public static void launchCriticalError(string _errorMessage) { // public static => callable from static method
		Debug.LogError(_errorMessage);
		Main.Instance.StopAllCoroutines();
		EventManager.Instance.Raise(new EventResynchNeeded());
		PopupManager.instance.OpenPopup("popup_error", new object[] { UTextManager.GetText("txt_txt_btn_resynch"), _errorMessage, new System.Action(Main.Instance.ResynchGame) });
	}
	/// <summary>
	/// Loads two revision lists in turn: first the shared one, then the Android one. When
	/// META_DATA_VERSION is "12", the names are "resrevisions.12" and "android/resrevisions.12".
	/// With an empty version the suffix is left off.
	/// </summary>
	private IEnumerator LoadResRevisions() {
		Log.Print("LoadResRevisions...", Log.LogType.W_STARTING_STATE);
		string nameToLoad = "resrevisions";
		// Load metadata version
		if (Const.META_DATA_VERSION != string.Empty) {
			nameToLoad = nameToLoad + "." + Const.META_DATA_VERSION;
		}
		WwwRes wwwloader = ObjectFactory.instance.GetXmlLoader(nameToLoad, false);
		// Polls once per frame until the download completes.
		while (!wwwloader.isDone) {
			yield return false;
		}
		Log.Print("Load meta ResRevisions  " + nameToLoad, Log.LogType.W_STARTING_STATE);
		if (wwwloader.error == null) {
			XMLParser parser = new XMLParser();
			string fullText = wwwloader.text;
			// The payload is compressed, so the raw bytes are unzipped before the XML is parsed.
			fullText = ZipUtils.UnzipFileFromByteArray(wwwloader.bytes);
			XMLNode xmlDoc = parser.Parse(fullText);
			ObjectFactory.instance.InitRevisionList(xmlDoc);
		} else {
			// On failure the loader is disposed and the coroutine ends, so the platform file is
			// never requested.
			Main.launchCriticalError("Error loading " + nameToLoad + " revision file : " + wwwloader.url + " " + wwwloader.error);
			wwwloader.Dispose();
			yield break;
		}
		wwwloader.Dispose();
		// Load platform specific resource revisions
		nameToLoad = "android/resrevisions";
		if (Const.META_DATA_VERSION != string.Empty) {
			nameToLoad = nameToLoad + "." + Const.META_DATA_VERSION;
		}
		wwwloader = ObjectFactory.instance.GetXmlLoader(nameToLoad, false);
		while (!wwwloader.isDone) {
			yield return false;
		}
		Log.Print("Load specific ResRevisions  " + nameToLoad, Log.LogType.W_STARTING_STATE);
		if (wwwloader.error == null) {
			XMLParser parser = new XMLParser();
			string fullText = wwwloader.text;
			fullText = ZipUtils.UnzipFileFromByteArray(wwwloader.bytes);
			XMLNode xmlDoc = parser.Parse(fullText);
			ObjectFactory.instance.InitRevisionList(xmlDoc);
		} else {
			Main.launchCriticalError("Error loading " + nameToLoad + " revision file : " + wwwloader.url + " " + wwwloader.error);
			wwwloader.Dispose();
			yield break;
		}
		wwwloader.Dispose();
		yield break;
	}
	/// <summary>
	/// The startup step runs every frame even during loading. m_isMouseOverGUI is cleared at the
	/// end of each frame, so GUI code has to set it again every frame.
	/// </summary>
	private void Update() {
		this.UpdateStarting();
		if (this.IsGameLoading()) {
			return;
		}
		this.UpdatePause();
		this.ManageGameFlow();
		this.ManageDebugPanel();
		Main.m_isMouseOverGUI = false;
	}
	private void LateUpdate() {
		// The stored size starts at 0x0, so the first LateUpdate always runs this block and sets
		// up the screen ratio.
		if (this.m_oldWidth != Screen.width || this.m_oldHeight != Screen.height) {
			this.UpdateScreenRatio();
			if (this.m_hud != null) {
				this.m_hud.UpdateFullScreen();
			}
			if (this.m_popupManager != null) {
				this.m_popupManager.OnScreenChange();
			}
			this.m_oldWidth = Screen.width;
			this.m_oldHeight = Screen.height;
		}
	}
	private void FixedUpdate() {
		this.m_timeSinceServerReceive += (double)Time.fixedDeltaTime;
	}
	/// <summary>
	/// Edge-triggered: the handler runs once per change of state. SetStartingState calls this
	/// immediately, so chained steps run in nested calls. For example, Begin leads to LogoMelvifen,
	/// then ServerConfig, then Facebook init, all within one call. The call from Update only picks
	/// up the initial Begin.
	/// </summary>
	protected void UpdateStarting() {
		if (this.m_previousStartingState == this.m_startingState) {
			return;
		}
		this.m_previousStartingState = this.m_startingState;
		Log.Print(":: STARTING MOBILE :: " + this.m_startingState + " ::", Log.LogType.W_CONSOLE);
		this.UpdateStarting_Mobile();
	}
	/// <summary>
	/// Browser variant with no server-config step. Begin goes, optionally through the Fenvidor
	/// logo, to the loading popup and then to AuthenticateFacebook, which asks the page to
	/// authenticate.
	/// </summary>
	protected void UpdateStarting_Web() {
		switch (this.m_startingState) {
			case Main.StartingState.Begin: {
				this.StartBackgroundLoading();
				if (!Main.m_bLogoDisplayed && LocaleHelper.IsFenvidor()) {
					this.SetStartingState(Main.StartingState.LogoFenvidor, false);
					return;
				}
				this.m_popupLoading = PopupManager.instance.OpenPopup("popup_loading", new object[0]);
				this.SetStartingState(Main.StartingState.AuthenticateFacebook, false);
				return;
			}
			case Main.StartingState.LogoFenvidor: {
				Main.m_bLogoDisplayed = true;
				PopupLogo.LogoFinishDelegate callback = delegate {
					this.m_popupLoading = PopupManager.instance.OpenPopup("popup_loading", new object[0]);
					this.SetStartingState(Main.StartingState.AuthenticateFacebook, false);
				};
				PopupManager.instance.OpenPopup("popup_logo_fenvidor", new object[]
				{
					callback
				});
				return;
			}
			case Main.StartingState.AuthenticateFacebook:
				JSCommunication.Instance.AskAuthenticate();
				return;
			case Main.StartingState.AuthenticateFake:
				this.AuthentificationComplete(AccountConfig.ACCOUNT_ID.ToString(), string.Empty, PlayerModel.FenvidorType.FENVIDOR);
				return;
			case Main.StartingState.Loading:
				base.StartCoroutine(this.StartAllLoading());
				break;
			case Main.StartingState.Completed:
				break;
			default:
				return;
		}
	}
	/// <summary>
	/// Begin starts background loading. If a logo was already shown it goes straight to
	/// ServerConfig, otherwise to the Fenvidor or the Melvifen logo. Only the Fenvidor logo waits
	/// for its popup callback before it moves on.
	/// </summary>
	protected void UpdateStarting_Mobile() {
		switch (this.m_startingState) {
			case Main.StartingState.None:
				break;
			case Main.StartingState.Begin: {
				this.StartBackgroundLoading();
				if (Main.m_bLogoDisplayed) {
					this.SetStartingState(Main.StartingState.ServerConfig, false);
					return;
				}
				bool bFenvidor = LocaleHelper.IsFenvidor();
				if (bFenvidor) {
					this.SetStartingState(Main.StartingState.LogoFenvidor, false);
					return;
				}
				this.SetStartingState(Main.StartingState.LogoMelvifen, false);
				return;
			}
			case Main.StartingState.LogoMelvifen:
				Main.m_bLogoDisplayed = true;
				this.SetStartingState(Main.StartingState.ServerConfig, false);
				return;
			case Main.StartingState.LogoFenvidor: {
				Main.m_bLogoDisplayed = true;
				PopupLogo.LogoFinishDelegate callback = delegate {
					this.SetStartingState(Main.StartingState.ServerConfig, false);
				};
				PopupManager.instance.OpenPopup("popup_logo_fenvidor", new object[]
				{
					callback
				});
				return;
			}
			case Main.StartingState.ServerConfig:
				// The loading popup opens before Facebook init. FacebookInitComplete then picks
				// the authentication step.
				this.m_popupLoading = PopupManager.instance.OpenPopup("popup_loading", new object[0]);
				FacebookUtilSDK.Init(new FacebookUtilBase.InitDelegate(this.FacebookInitComplete), null);
				return;
			case Main.StartingState.MenuConnect:
				PopupManager.instance.OpenPopup("popup_playconnect", new object[0]);
				return;
			case Main.StartingState.AuthenticateUUID:
				MobileSession.Start(MobileSessionType.MobileUUID);
				return;
			case Main.StartingState.AuthenticateFacebook:
				MobileSession.Start(MobileSessionType.FacebookConnect);
				return;
			case Main.StartingState.AuthenticateRestart:
				MobileSession.Restart();
				return;
			case Main.StartingState.AuthenticateFake:
				this.AuthentificationComplete(AccountConfig.ACCOUNT_ID.ToString(), string.Empty, PlayerModel.FenvidorType.FENVIDOR);
				return;
			case Main.StartingState.Loading:
				base.StartCoroutine(this.StartAllLoading());
				break;
			case Main.StartingState.Completed:
				break;
			default:
				return;
		}
	}
	/// <summary>
	/// Forcing resets the previous state to None, so setting the same state again still runs its
	/// handler. The Retry button in FacebookInitComplete relies on this.
	/// </summary>
	public void SetStartingState(Main.StartingState _nStartingState, bool _bForce = false) {
		if (_bForce) {
			this.m_previousStartingState = Main.StartingState.None;
		}
		this.m_startingState = _nStartingState;
		this.UpdateStarting();
	}
	public bool IsGameInitialized {
		get {
			return this.m_isGameInitialized;
		}
		set {
			bool previous = this.m_isGameInitialized;
			this.m_isGameInitialized = value;
		}
	}
	public bool IsGameInitializedButFailed {
		get {
			return this.m_isGameInitializedButFailed;
		}
		set {
			this.m_isGameInitializedButFailed = value;
		}
	}
}
