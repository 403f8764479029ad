// Décrit l'ensemble des "paramètres" utilisés par les WS : nom de méthods, nb et type des pararmètres
// en entrée et en sortie.
public class WSConst
{
    // Types et tailles des paramètres de représentation des paramètres en entrée et sortie des WS
    public const int SIZE_CHAR = 1;				// Taille d'un byte en .NET
    /// <summary>
    /// These are byte widths on the wire: 1 for a char, 2 for an int and 4 for a long. They are
    /// smaller than the C# types of the same names.
    /// </summary>
    public const int SIZE_INT = 2;				// Taille d'un short en .NET
    public const int SIZE_LONG = 4;			// Taille d'un int en .NET

    // Types des headers des parametres en entree et sortie des WS  (sinon on doit gerer le valid'indice)
    public const int NB_HEADER_ARRAY_INFOS = 4;
    public const int NB_HEADER_LIST_INFOS = 3;
    public const int NB_HEADER_MATRIX_INFOS = 3;

    public const bool NO_GAS_AUTH = false;

    // Methodes
    public const string URL_AUTH_FACEBOOK = "game/account/authenticate/fbcanvas";
    public const string URL_AUTH_FBMOBILE = "game/account/authenticate/fbmobile";
    public const string URL_AUTH_MOBILE = "game/account/authenticate/mobile";
    /// <summary>
    /// Unlike the other authentication paths, this one ends with "/", so a further segment can be
    /// appended to it.
    /// </summary>
    public const string URL_AUTH_DEBUG = "game/account/authenticate/debug/";
    
    /// <summary>
    /// Each environment host ends with "/", so a relative path such as URL_CONFIG_PATH can be
    /// appended directly.
    /// </summary>
    public const string URL_CONFIG_DEV = "http://dev.mpm.studio.example/";
    public const string URL_CONFIG_PP = "https://pp.mpm.studio.example/";
    public const string URL_CONFIG_PROD = "https://mpm.platform.example/";
    public const string URL_CONFIG_PATH = "facebook/rest/configuration";

    /// <summary>
    /// There is one app ID per environment, matching the DEV, PP and PROD hosts above.
    /// FACEBOOK_APP_ID below defaults to the DEV value.
    /// </summary>
    public const string FACEBOOK_APP_ID_DEV = "YOUR_FACEBOOK_APP_ID_DEV";
    public const string FACEBOOK_APP_ID_PP = "YOUR_FACEBOOK_APP_ID_PP";
    public const string FACEBOOK_APP_ID_PROD = "YOUR_FACEBOOK_APP_ID_PROD";

    public const string URL_FACEBOOK_PAGE = "https://www.facebook.com/pages/Example-Page/000000000000000";

    public const string FACEBOOK_APP_PERMISSIONS = "basic_info,email,publish_actions"; // permissions d'accès aux données Facebook

    public const string URL_ACTION = "game/player/actions/";
    public const string URL_PLAYER = "game/player";
    public const string URL_FRIEND = "game/player/friend/";
    public const string URL_CONSUME = "game/consumecode/";
    public const string URL_ADDFRIEND_MAIL = "game/mail/friendrequest/";
    public const string URL_FB_VALIDATE_REQUEST = "game/facebook/validaterequests";
    public const string URL_FB_OG_BONUS = "game/facebook/ogbonus/";
    public const string URL_DROP_PLAYER = "game/resetgdplayer/";
    public const string URL_ADD_FACEBOOK_FRIEND = "game/linkfriend/";

    public const string URL_PACK_CREDITS = "game/transaction/products/";
    public const string URL_TRANSACTION_PURCHASE_GAS = "game/transaction/purchase/gas/";
    public const string URL_TRANSACTION_PURCHASE_IOS = "game/transaction/purchase/ios/";
    public const string URL_TRANSACTION_PURCHASE_ANDROID = "game/transaction/purchase/gplay/";
    public const string URL_ACCOUNT_MOBILE_UUID = "game/account/mobile/uuid/";
    public const string URL_MIGRATE_ACCOUNT_MOBILE_UUID = "game/account/mobile/facebook/migrate/";
    public const string URL_TRANSACTION_LIST = "facebook/rest/transaction/transactionList/";
    public const string URL_TRANSACTION_PURCHASE_RETRY = "game/transaction/purchaseretry/";
    public const string URL_TRANSACTION_DETAILS = "game/transaction/transactiondetails/";

    public const string URL_FACEBOOK_GRAPH_API = "https://graph.facebook.com/"; // url graph utilisée pour récupérer les données facebook lié au profil

    public const string URL_PACK_CREDIT_OFFLINE = "meta/product.txt";
    public const string URL_INFO_CATALOG_OFFLINE = "meta/catalog.txt";
    /// <summary>
    /// These strings are kept verbatim. Changing their text changes anything compared against them.
    /// </summary>
    public const string ERROR_NOT_CONNECT = "couldn't connect to host";
    public const string BAD_REQUEST_400 = "400 Bad Request";

    public const string URL_CONTACT = "https://support.publisher.example/hc/en-us/categories/000000000-EXAMPLE";	// Contact URL
	public const string URL_LEGALS = "http://www.game.example/terms-of-service/";										// Legals URL
	public const string URL_USERS = "http://www.game.example/privacy-policy/";											// Users URL

	public const string HONEYTRACKS_SPACE = "MPM";

    public enum ActionType
    {
        // character action type (do skill, choose cosmetic)
        TYPE_SETSKILL = 100, //actionSetSkill
        TYPE_APPLYACTIVITY = 101,//actionApplyActivity
        TYPE_SETCLOTHES = 102,// actionSetClothes
        TYPE_SETGAUGES = 103,//actionSetGauges
        TYPE_SETPHYSICATTR = 104,//actionSetPhysicAttr
        TYPE_SETSTATES = 105,// actionSetStates
        TYPE_SETFAVORITSKILL = 106,// actionSetFavoritSkill
        TYPE_SETNAME = 107,//actionSetName
        TYPE_START_DAY = 108,//actionStartDay
        TYPE_INITGLASSES = 109,//actionInitGlasses
        TYPE_INITSHAPE = 110,//actionInitShape
        TYPE_INITPHYSICALATTR = 111,//actionInitPhysicalAttr
        TYPE_USELOVEPOINT = 112,//actionUseLovePoint
        TYPE_STOPLOVESTATUS = 113,
        TYPE_CALLDOCTOR = 114,
        TYPE_CALLAMBULANCE = 115,
        TYPE_STAGESKILL = 116,
        TYPE_LEVELUP = 117,
        TYPE_SETGAUGEMAX = 118,
        TYPE_FENVIDOR = 119,
        TYPE_NATURE_BONUS = 120,//actionAddNatureBonus

        //Room customization action type (buy, put cosmetic)
        TYPE_BUYITEM = 200,// actionBuyItem
        TYPE_PUTONSUPPORT = 201,//actionPutOnSupport
        TYPE_PUTINSTOCKER = 202,//actionPutInStocker
        TYPE_ADDITEM = 203,//actionAddItem
        TYPE_SELLITEM = 204,//actionSellItem
        TYPE_TRASHITEM = 205,//action Trash Item
        TYPE_BUYKIT = 206,//action Buy Kit
        TYPE_TRASHKIT = 207,//action Trash Kit
        TYPE_SETITEMBOXSTATE = 208,
        TYPE_ADDWASTE = 209,
        TYPE_CLEANWASTE = 210,
        TYPE_EATFOOD = 211,

        TYPE_UPGRADEITEM = 212,
        TYPE_USEGIFTITEM = 213,
        TYPE_CHANGEELEMSIZE = 214,

        TYPE_USEPENDINGITEM = 215,
        
        TYPE_ADD_DAILY_REWARD = 216,

        TYPE_BUY_BOOST = 217,
        TYPE_STOP_BOOST = 218,
        TYPE_DELETEPENDINGITEM = 219,
        TYPE_UPDATEPENDINGITEM = 220,

        TYPE_UPDATEITEMNBUSES = 221,

        //Room management action type (buy, put Decoration)
        TYPE_BUYROOM = 300,//actionBuyRoom
        TYPE_PUTONFLOOR = 301,//actionPutonFloor
        TYPE_PUTONWALL = 302,//actionPutonWall
        TYPE_BUYWALLCUSTOM = 303,//action buy wall custom
        TYPE_BUYFLOORCUSTOM = 304,//action buy floor custom
        
        //Mail management action type
        TYPE_MAILADD = 400,//actionMailAdd
        TYPE_MAILTAKEITEM = 401,//actionMailTakeItem
        TYPE_MAILSENDMESSAGE = 402,//actionMailSendMessage
        TYPE_MAILSENDREQUEST = 403,//actionMailSendRequest
        TYPE_MAILREMOVE = 404,//actionMailRemove
        TYPE_MAILMARKASREAD = 405,//actionMailMarkAsRead
        TYPE_MAILTRANSFEREXTERNAL = 406,//actionMailTransferExternal
        TYPE_MAILADD_MISSION = 407,//actionMailAddMission

        //Activity management action type
        TYPE_STARTACTIVITY  = 500,//actionStartActivity
        TYPE_STOPACTIVITY   = 501,//actionStopActivity
        TYPE_SETACTIVITYBEGINTIME   = 502,//actionSetActivityBeginTime
        /// <summary>
        /// The consequence codes start at 551, inside the 500 block, leaving 503 to 550 unassigned.
        /// </summary>
        TYPE_ACTIVITY_CONSEQUENCE_CREATEITEM = 551,
        TYPE_ACTIVITY_CONSEQUENCE_ADDGAUGE = 552,
        TYPE_ACTIVITY_CONSEQUENCE_ADDXP = 553,
        TYPE_ACTIVITY_CONSEQUENCE_ADDSKILL = 554,
        TYPE_ACTIVITY_CONSEQUENCE_SETPMSTATE = 555,
        TYPE_ACTIVITY_CONSEQUENCE_CREATEWASTE = 556,
        TYPE_ACTIVITY_CONSEQUENCE_CREATEDISASTER = 557,
        TYPE_ACTIVITY_CONSEQUENCE_SET_ITEM_USURY = 558,
        TYPE_ACTIVITY_CONSEQUENCE_WALK = 559,
        TYPE_ACTIVITY_CONSEQUENCE_SETITEMDIRT = 560,
        TYPE_ACTIVITY_CONSEQUENCE_ACTIVITY = 561,
        TYPE_ACTIVITY_CONSEQUENCE_SHAPE = 562,
        TYPE_ACTIVITY_CONSEQUENCE_EATFOOD = 563,

        TYPE_ACTIVITY_CONSEQUENCE_DRESS = 564,
        TYPE_ACTIVITY_CONSEQUENCE_DRESS_ACTIVITY = 565,
        TYPE_ACTIVITY_CONSEQUENCE_SLEEP_DRESSED = 566,
        TYPE_ACTIVITY_CONSEQUENCE_OUT_FOOD = 567,
        TYPE_ACTIVITY_CONSEQUENCE_EAT_WAY = 568,
        TYPE_ACTIVITY_CONSEQUENCE_CLEAN_WASTE = 569,
        TYPE_ACTIVITY_CONSEQUENCE_NEW_MISSION = 570,
        TYPE_ACTIVITY_CONSEQUENCE_STOP_ACTIVITY = 571,
        TYPE_ACTIVITY_CONSEQUENCE_GAINITEM = 572,
        TYPE_ACTIVITY_CONSEQUENCE_GAINTITLE = 573,
        TYPE_ACTIVITY_CONSEQUENCE_STOPTUTO = 574,
        TYPE_ACTIVITY_CONSEQUENCE_ENABLEIA = 575,
        TYPE_ACTIVITY_CONSEQUENCE_ENABLEGRAB = 576,
        TYPE_ACTIVITY_CONSEQUENCE_ENABLEACTIVITYINTERUPT = 577,
        TYPE_ACTIVITY_CONSEQUENCE_FORCEBEHAVIOR = 578,
        TYPE_ACTIVITY_CONSEQUENCE_PLAYANIM = 579,
        TYPE_ACTIVITY_CONSEQUENCE_ADD_MONEY = 580,
        TYPE_ACTIVITY_CONSEQUENCE_ADD_LOVE_POINTS = 581,
        TYPE_ACTIVITY_CONSEQUENCE_GET_SCENARIO_ITEM = 582,
        TYPE_ACTIVITY_CONSEQUENCE_TRASHITEM = 583,
        TYPE_ACTIVITY_CONSEQUENCE_SETPHYSICATTRIBUTE = 584,
        TYPE_ACTIVITY_CONSEQUENCE_CHANGEITEMDIRT = 585,
        TYPE_ACTIVITY_CONSEQUENCE_CHANGEITEMWEAR = 586,

        TYPE_ACTIVITY_CONSEQUENCE_GO_OUT = 587,
        TYPE_ACTIVITY_CONSEQUENCE_COME_BACK = 588,
        TYPE_ACTIVITY_CONSEQUENCE_PLAYSOUND = 589,
        TYPE_ACTIVITY_CONSEQUENCE_ITEMWANTED = 590,
        TYPE_ACTIVITY_CONSEQUENCE_KILL_MISSION = 591,

        TYPE_ACTIVITY_CONSEQUENCE_FUN = 592,
        TYPE_ACTIVITY_CONSEQUENCE_OPEN_POPUP = 593,
        TYPE_ACTIVITY_CONSEQUENCE_SLEEP = 594,

        TYPE_ACTIVITY_CONSEQUENCE_SETXP = 595,
        TYPE_ACTIVITY_CONSEQUENCE_SETGAUGE = 596,

        //Mission management
        TYPE_ADDMISSION = 600,//actionAddMission
        TYPE_ENDMISSION = 601,//actionEndMission
        TYPE_SETMISSIONSTATUS = 602,//actionSetMissionStatus
        TYPE_BUYMISSIONOBJECTIVE = 603,//actionBuyMissionObjective
        TYPE_SETMISSIONVISIBLE = 604,//actionSetMissionVisible
        TYPE_REMOVE_MISSION = 605, // actionRemoveMission

        //Clothes set management
        TYPE_ADDCLOTHESSET = 700,//actionAddClothesSet
        TYPE_ESTIMATECLOTHESSET = 701,//actionEstimateClothesSet
        TYPE_ESTIMATEITEM = 702,//actionEstimateItem

        //Achievement management
        TYPE_SUCCESSDACHIEVEMENT = 800,//actionSuccessAchievement
        TYPE_ENDACHIEVEMENT = 801,//actionEndAchievement

        //friendcleanwaste management;
        TYPE_ENTERFRIENDAPARTMENT = 902,
        TYPE_CLEANFRIENDWASTE = 903,
        TYPE_LEAVEFRIENDAPARTMENT = 904,

        TYPE_RESET = 1000,//Reset player mission/achievement

        TYPE_CALLMENINGREY = 1001,
        TYPE_CLEANALL = 1002,
        
        TYPE_SIMPLE_LOG = 1100,

        TYPE_DISASTER_START = 1200,
        TYPE_DISASTER_STOP = 1201,

        TYPE_SCENARIO_ADD = 1300,
        TYPE_SCENARIO_START = 1301,
        TYPE_SCENARIO_SETSTATE = 1302,
        TYPE_SCENARIO_END = 1303,
        TYPE_SCENARIO_POPUP_START = 1304,

        //GD Actions
        TYPE_GD_FORCE_CREDITS = 1400,
        TYPE_GD_FORCE_GAUGES = 1401,
        TYPE_GD_FORCE_LOVE = 1402,
        TYPE_GD_FORCE_MISSION_RESULT = 1403,
        TYPE_GD_FORCE_SKILL = 1404,
        TYPE_GD_FORCE_STATE = 1405,
        TYPE_GD_FORCE_XP = 1406,
        TYPE_GD_FORCE_DAY = 1407,
        TYPE_GD_FORCE_MISSION_ERASE = 1408,
        TYPE_GD_FORCE_RESET_FRIEND_WASTES_LOVE = 1409,
        
        TYPE_FINISH_ROOM = 1500,
        TYPE_HELP_ROOM_FRIEND = 1501,

        TYPE_LOGIN_FIRST_ACTION = 1600,
        TYPE_LOGIN_RESET_TEMP = 1601,
        TYPE_DECONNECTION = 1602,

        TYPE_TRANSACTION_CONSUME = 1700,
        TYPE_TRANSACTION_REMOVESTATUS = 1701,

        //Gift system
        TYPE_INVITATION_SET = 1900,
        TYPE_INVITATION_DELETE = 1901,

    }
    // A CONSERVER EN SYNCHRO AVEC LE SERVEUR (types des parametres des messages)
    // Gestion du nbre de params
    // ajout d'une infos pour indiquer les types de parametres supportés en entree ou en retour (array, matrice, ...)
    public enum DataType { CHAR, INT, LONG, STRING, LIST_STRING, LIST }; // ATTENTION LIST_STRING (LIST 0) doit etre placé après les affectations de type direct

    /// <summary>
    /// Numbering starts at 1, so FAILURE is 2 and PREMIUM is 3. Zero is not a valid result.
    /// </summary>
    public enum ActivityResult : int
    {
        ACTIVITY_RESULT_SUCCESS = 1,
        ACTIVITY_RESULT_FAILURE,
        ACTIVITY_RESULT_PREMIUM
    }

    public enum ActivityBreakType : int
    {
        ACTIVITY_BREAK_CLASSIC = 0,	//< Stop activity because activity finished normally
        ACTIVITY_BREAK_PLAYER,		//< Player asked to stop the activity
        ACTIVITY_BREAK_LIMIT_MAX,		//< Stop activity because gauge reached max limit
        ACTIVITY_BREAK_LIMIT_MIN,		//< Stop activity because gauge reached min limit
        ACTIVITY_BREAK_CONSEQUENCE_STOP,//< Activity stopped by a consequence
        ACTIVITY_BREAK_CANCEL,			//< stop activity
        ACTIVITY_BREAK_BUYITEM,		//< stop activity BECAUSE ITEM BOUGHT
        ACTIVITY_BREAK_UNKNOWN
    };

    public enum PosCloth
    {
        CLOTH_HEAD = 0,
        CLOTH_EYES,
        CLOTH_BODY,
        CLOTH_LEGS,
        CLOTH_FEET
    };

    /// <summary>
    /// Negative values are error codes and zero or above are code types. Callers can tell the two
    /// apart by sign. The errors skip from -5 to -20.
    /// </summary>
    public enum CodeType
    {
        /// <summary>
        /// USERCODE_ERROR_CODE_NOT_FOUND
        /// </summary>
        USERCODE_ERROR_CODE_NOT_FOUND = -1,

        /// <summary>
        /// USERCODE_ERROR_CODE_DEPLETED
        /// </summary>
        USERCODE_ERROR_CODE_DEPLETED = -2,

        /// <summary>
        /// USERCODE_ERROR_CODE_ALREADY_USED_BY_PLAYER
        /// </summary>
        USERCODE_ERROR_CODE_ALREADY_USED_BY_PLAYER = -3,
        
        /// <summary>
        /// USERCODE_ERROR_CODE_WITH_INVALID_NUMBER_OF_PARAMS
        /// </summary>
        USERCODE_ERROR_CODE_WITH_INVALID_NUMBER_OF_PARAMS = -4,

        /// <summary>
        /// USERCODE_ERROR_CANT_ADD_SELF_AS_FRIEND
        /// </summary>
        USERCODE_ERROR_CANT_ADD_SELF_AS_FRIEND = -5,

        /// <summary>
        /// USERCODE_ERROR_REQUEST_FAILED
        /// </summary>
        USERCODE_ERROR_REQUEST_FAILED = -20,

        USERCODE_TYPE_FRIEND = 0,//< code is in queerios, it is a friend, params: friend metadata id
        USERCODE_TYPE_GIFT = 1,//< code is in queerios, it is a gift
        USERCODE_TYPE_FBBONUS = 2//< code is in queerios, it is comming from a Facebook OG event and gives a bonus is the item table, params: none (taken from DB)
    }

    public enum GIFT_REQUESTCODE
    {
        SUCCESS = 0,
        ERROR_UNKNOWN = 1,
        ERROR_PLAYER_NOTFOUND = 2,
        ERROR_PLAYER_LOCKED = 3,
        ERROR_FACEBOOK_REQUESTNOTFOUND = 4,
        ERROR_FRIENDNOTFOUND = 5
    }

    // Characteristic data
    public enum DataCharac
    {
        DATA_CHARAC_NAME = 0,
        DATA_CHARAC_SHAPE_PERCENT,
        DATA_CHARAC_SHAPE_TYPE,
        DATA_CHARAC_SHAPE_TIME,
        DATA_CHARAC_FAVORIT_SKILL,
        /// <summary>
        /// The color order here is skin, hair, eyes. AppearanceChange uses skin, eyes, hair, so
        /// values from one enum cannot be used as indexes in the other.
        /// </summary>
        DATA_CHARAC_COLOR_SKIN,
        DATA_CHARAC_COLOR_HAIR,
        DATA_CHARAC_COLOR_EYES,
        DATA_CHARAC_SHAPE_FACE,
        DATA_CHARAC_SHAPE_FACE_HAIR,
        DATA_CHARAC_SHAPE_HAIR,
        DATA_CHARAC_SHAPE_NOSE,
        DATA_CHARAC_SHAPE_MOUTH,
        DATA_CHARAC_SHAPE_EARS,
        DATA_CHARAC_SHAPE_EYES,
        DATA_CHARAC_CUSTOM_FACE,
        DATA_CHARAC_XP,
        DATA_CHARAC_LEVEL,
        DATA_CHARAC_SKILL_DO_IT_YOURSELF,
        DATA_CHARAC_SKILL_FASHION,
        DATA_CHARAC_SKILL_COOKING,
        DATA_CHARAC_SKILL_ART,
        DATA_CHARAC_SKILL_SPORT,
        DATA_CHARAC_SKILL_NATURE,
        DATA_CHARAC_SKILL_CLEANLINESS,
        DATA_CHARAC_SKILL_ENGINEER,
        DATA_CHARAC_HAPPINESS_TIME,
        DATA_CHARAC_HAPPINESS_GAUGE,
        DATA_CHARAC_SICKNESS_TIME,
        DATA_CHARAC_SICKNESS_GAUGE,
        DATA_CHARAC_CLEANLINESS_TIME,
        DATA_CHARAC_CLEANLINESS_GAUGE,
        DATA_CHARAC_ENERGY_TIME,
        DATA_CHARAC_ENERGY_GAUGE,
        DATA_CHARAC_HUNGER_TIME,
        DATA_CHARAC_HUNGER_GAUGE,
        DATA_CHARAC_LAST_SHOWER_TIME,
        DATA_CHARAC_LAST_MEAL_TIME,
        DATA_CHARAC_LAST_DRESSING_TIME,
        /// <summary>
        /// These five follow the same order as PosCloth: head, eyes, body, legs, feet. Adding a
        /// PosCloth value to DATA_CHARAC_CLOTH_HEAD therefore lands on the matching slot.
        /// </summary>
        DATA_CHARAC_CLOTH_HEAD,
        DATA_CHARAC_CLOTH_EYES,
        DATA_CHARAC_CLOTH_BODY,
        DATA_CHARAC_CLOTH_LEGS,
        DATA_CHARAC_CLOTH_FEET,
        DATA_CHARAC_STATE_BITSET,
        DATA_CHARAC_DAY,
        DATA_CHARAC_DAY_START_SERVERTIME,
        DATA_CHARAC_MOD_BORED_GAMETIME,
        DATA_CHARAC_MOD_DIRTY_BODY_GAMETIME,
        DATA_CHARAC_MOD_DIRTY_CLOTH_GAMETIME,
        DATA_CHARAC_MOD_HUNGRY_GAMETIME,
        DATA_CHARAC_MOD_STRONG_GAMETIME,
        DATA_CHARAC_STATE_SICK_GAMETIME,
        DATA_CHARAC_ARE_GLASSES_INIT,
        DATA_CHARAC_ARE_PHYSICAL_ATTR_INIT,
        DATA_CHARAC_STATE_LOVE_GAMETIME,
        DATA_CHARAC_STAGE_DO_IT_YOURSELF,
        DATA_CHARAC_STAGE_FASHION,
        DATA_CHARAC_STAGE_COOKING,
        DATA_CHARAC_STAGE_ART,
        DATA_CHARAC_STAGE_SPORT,
        DATA_CHARAC_STAGE_NATURE,
        DATA_CHARAC_STAGE_CLEANLINESS,
        DATA_CHARAC_STAGE_ENGINEER,
        DATA_CHARAC_LVL_STAGE_DO_IT_YOURSELF,
        DATA_CHARAC_LVL_STAGE_FASHION,
        DATA_CHARAC_LVL_STAGE_COOKING,
        DATA_CHARAC_LVL_STAGE_ART,
        DATA_CHARAC_LVL_STAGE_SPORT,
        DATA_CHARAC_LVL_STAGE_NATURE,
        DATA_CHARAC_LVL_STAGE_CLEANLINESS,
        DATA_CHARAC_LVL_STAGE_ENGINEER,
        DATA_CHARAC_BOOST_ID,
		DATA_CHARAC_HAPPINESS_GAUGEMAX,
		DATA_CHARAC_SICKNESS_GAUGEMAX,
		DATA_CHARAC_CLEANLINESS_GAUGEMAX,
		DATA_CHARAC_ENERGY_GAUGEMAX,
		DATA_CHARAC_HUNGER_GAUGEMAX
    };

    public enum AppearanceChange
    {
        PHYSIC_COLOR_SKIN = 0,
        PHYSIC_COLOR_EYES,
        PHYSIC_COLOR_HAIR,
        PHYSIC_SHAPE_EYES,
        PHYSIC_SHAPE_HAIR,
        PHYSIC_SHAPE_FACE,
        PHYSIC_SHAPE_FACEHAIR,
        PHYSIC_SHAPE_NOSE,
        PHYSIC_SHAPE_MOUTH,
        PHYSIC_SHAPE_EARS,
        PHYSIC_SKIN_HEAD
    }

    // Construction room Data
    public enum DataConstructionRoom
    {
        /// <summary>
        /// Fixed header fields occupy indexes 0 to 5, and the first friend ID sits at FRIEND0 = 6.
        /// </summary>
        ROOM_ID = 0,  // Room ID
        START_TIME,   // Time at which the construction started
        DURATION,     // Duration of the construction
        PRICETOFINISH,// Price to finish the construction
        NB_FRIEND,     // Number of friends to notify
        MAX_FRIEND,    // Max number of friend to notify
        FRIEND0        // first Friend ID
    };

    // User info data
    public enum DataGeneralInfo
    {
        /// <summary>
        /// Positional indexes from 0 to 18 (FENVIDORTYPE). Inserting a member shifts every later
        /// index.
        /// </summary>
        IMSOINLOVE = 0,
        MONEY,
        ACTION_BATCH_ID,
        LAST_ACTION_TIMESTAMP,
        LAST_ACTION_GAME_TIME,
        LAST_ACTION_WEAR_TIME,
        LAST_ACTION_CLEAN_TIME,

		LAST_RESET_TIMESTAMP,
		LAST_RESET_WEARTIME,
		LAST_RESET_CLEANTIME,

        LOGOUT_TIMESTAMP,
        LOGOUT_GAMETIME,
		LOGOUT_WEARTIME,
		LOGOUT_CLEANTIME,

        PRIVILEGE_BITSET,
        TIME_ZONE,
        FRIENDS_CLEANWASTE_IMSOINLOVE,
        FRIENDS_CLEANWASTE_LAST_IMSOINLOVE_TIMESTAMP,
        FENVIDORTYPE
    };

    // Item location data
    public enum DataItem
    {
        /// <summary>
        /// These are positional indexes with implicit values. ROOM_ID is 6 and USE_COUNT is 23.
        /// Append only, in step with the server.
        /// </summary>
        ID_ITEM = 0,
        LOCATION,
        LAYER,
        POS_X,
        POS_Y,
        ORIENT,
        ROOM_ID,
        CURRENT_KIT,
        QUALITY,
        WEAR_TIME,
        WEAR_GAUGE,
        CLEANINESS_TIME,
        CLEANLINESS_GAUGE,

		MOD_FOOD,
		MOD_ENERGY,
		MOD_SICKNESS,
		MOD_HAPPINESS,
		MOD_SHAPE,
		DIRECTION_SHAPE,

		BEARER_ID,

		STOCKER_ID,

		QUARTER_WIDTH,
		QUARTER_HEIGHT,

		USE_COUNT
    };

    // Box data
    public enum DataBox
    {
        /// <summary>
        /// Only index 0 is named. The per-item X, Y and Layer values come after it.
        /// </summary>
        ID = 0
        // items in the box are followed by the X,Y,Layer of each item
    };

    // Map description data
    public enum DataMapDescription
    {
        POS_X = 0,
        POS_Y,
        SIZE_X,		//< Size x of map
        SIZE_Y,		//< Size y of map
        ID_NEXT_ROOM,
    }

    // Mail data
    public enum DataMail
    {
        /// <summary>
        /// DATA_MSG_PLAYERMAIL_MESSAGE at index 8 follows its length at index 7. The promo fields
        /// start at 9.
        /// </summary>
        DATA_MSG_TYPE = 0,
        DATA_MSG_TIMESTAMP,			// MESSAGE RECEPTION DATE in seconds
        DATA_MSG_PLAYERMAIL_STATUS,	// Message state, correspond to enum e_MsgStatusType in MobileAppGS open jar
        DATA_MSG_PLAYERMAIL_SENDER_ID,	// Sender of the message (can be a sysmsg sender id)
        DATA_MSG_PLAYERMAIL_ATTACHED_STATUS,
        DATA_MSG_PLAYERMAIL_ATTACHED_ID,
        DATA_MSG_PLAYERMAIL_ATTACHED_QUALITY,
        DATA_MSG_PLAYERMAIL_MESSAGE_LENGTH,//< message text length
        DATA_MSG_PLAYERMAIL_MESSAGE, //< message text
        DATA_MSG_PROMO_SHOP_ID,
        DATA_MSG_PROMO_IMAGE,
        DATA_MSG_PROMO_PERCENT_OFF,
        DATA_MSG_PROMO_TEXT_ID
        // message type systemmail (3 = Item are in locker)
        //           params => ID_METAITEM, AMOUNT, ?text
        // message type playermail
        // message type sysmsg (3 = accept new slot locker)
    }

    public enum DataScenario
    {
        /// <summary>
        /// DATA_SCENARIO_ITEMID holds zero when no item was spawned, so zero must not be treated as
        /// a real item ID.
        /// </summary>
        DATA_SCENARIO_REMAINING = 0,	// Time remaining of the scenario
        DATA_SCENARIO_METAID,			// scenario Id from the meta
        DATA_SCENARIO_STATE,			// current scenario state (see E_SCENARIO_STATE)
        DATA_SCENARIO_ITEMID,			// Id of the spawned item, or zero
        DATA_SCENARIO_CONSEQUENCE_BITSET// current consequences passed
    };

    public enum DataDisaster
    {
        DATA_DISASTER_INMOTION = 0,
        DATA_DISASTER_GAMETIME,			// play time of the disaster
        DATA_DISASTER_TYPE,				// type of the disaster
        DATA_DISASTER_SOURCE_ID,		// source of the disaster (ex: id of sneezed item)
        DATA_DISASTER_ID				// id of the disaster for stopping it
    };

    public enum DataActivity
    {
        /// <summary>
        /// DATA_ACTIVITY_NB_CONSEQUENCES is the last named index, at 10.
        /// </summary>
        DATA_ACTIVITY_ID = 0,
        DATA_ACTIVITY_LAUNCHED_BY,
        DATA_ACTIVITY_NEXT_ID,
        DATA_ACTIVITY_ITEM_USED_ID,
        DATA_ACTIVITY_ITEM_CREATED_TYPE,
        DATA_ACTIVITY_RESULT_TYPE,
        DATA_ACTIVITY_RESULT_INDEX,
        DATA_ACTIVITY_GAMETIME_CREATED,	
        DATA_ACTIVITY_GAMETIME_BEGIN,
        DATA_ACTIVITY_KIT_USED,
        DATA_ACTIVITY_NB_CONSEQUENCES
    };

    public enum DataTransactionInfo
    {
        DATA_TRANSACTION_CODE = 0,
        DATA_TRANSACTION_INDEX,
        DATA_TRANSACTION_TYPE,
        DATA_TRANSACTION_VALUE
    }

    public enum DataTransactionStatus
    {
        DATA_TRANSACTION_CODE = 0,
        DATA_TRANSACTION_STATUS
    }

    public enum DataTransactionType
    {
        /// <summary>
        /// Numbering starts at 1: COINS = 1, SIL = 2, ITEM = 3. Zero matches no transaction type.
        /// </summary>
        DATA_TRANSACTION_COINS = 1, DATA_TRANSACTION_SIL, DATA_TRANSACTION_ITEM
    }

    // Mission Data
    public enum DataMission
    {
        /// <summary>
        /// NB_OBJECTIVE is the last named index, at 8.
        /// </summary>
        META_ID=0,
        START_TIME,
        NEW_OBJECTIVE_UPDATE,
        STATUS,
        CONSEQUENCE_BITSET,
        END_RESULT_LEVEL,
        ITEM_ID,
        VISIBLE,
        NB_OBJECTIVE
    };

    // Mission objective Data
    public enum DataMissionObjective
    {
        PROGRESS=0,
        TRY
    };

    // Mission status Data
    public enum DataMissionStatus
    {
        DATA_MISSIONSTATUS_ID=0,
        DATA_MISSIONSTATUS_STATE
    };

    // Scenario history Data
    public enum DataScenariohistorySimple
    {
        DATA_SCENARIOHISTORY_ID = 0,
    };

    // Scenario history Data
    public enum DataScenariohistoryUnique
    {
        DATA_SCENARIOHISTORY_ID = 0,
    };

    public enum DataFriendInfo
    {
        /// <summary>
        /// Indexes from 0 to 20 (DATA_FRIEND_EXTRADATA2). The appearance fields start at 5.
        /// </summary>
        DATA_FRIEND_ID=0,			// User Id
        DATA_FRIEND_STATUS,			// STATUS => defined in entity namespace enum  SERVER_CLIENT_FRIENDSHIP_STATUS
        DATA_FRIEND_TIMESTAMP,		// last time user was modify, status change, wall action, room visit, ...
        DATA_FRIEND_NAME,			// character name
        DATA_FRIEND_LEVEL,			// current level of advancement
        DATA_FRIEND_COLOR_SKIN,
        DATA_FRIEND_COLOR_HAIR,
        DATA_FRIEND_COLOR_EYES,
        DATA_FRIEND_SHAPE_FACE,
        DATA_FRIEND_SHAPE_FACE_HAIR,
        DATA_FRIEND_SHAPE_HAIR,
        DATA_FRIEND_SHAPE_NOSE,
        DATA_FRIEND_SHAPE_MOUTH,
        DATA_FRIEND_SHAPE_EARS,
        DATA_FRIEND_SHAPE_EYES,
        DATA_FRIEND_CUSTOM_FACE,
        DATA_FRIEND_LAST_ADD_WASTE,
        DATA_FRIEND_REMAINING_WASTE,
        DATA_FRIEND_LAST_GIFT_TIMESTAMP,
        DATA_FRIEND_EXTRADATA1,
        DATA_FRIEND_EXTRADATA2
    };

    // Room data
    public enum DataRoom
    {
        /// <summary>
        /// STATE is index 6 and the four wall customs are 7 to 10. CUSTOM_FLOOR is 11 and
        /// QUARTER_WALL is 12.
        /// </summary>
        ID = 0,			//< ID of room item
        META,			//< meta id of room item
        POS_X,			//< Position X of room (at the south corner of the room)
        POS_Y,			//< Position Y of room (at the south corner of the room)
        SIZE_X,			//< Size room on Axis X
        SIZE_Y,			//< Size room on Axis Y
        STATE,			//< State of the room. Can be STATE_BUILT, IN_BUILDING, IN_BUILDING_ADDITIONAL_ITEM,...
        CUSTOM_WALL1,	//< Id of the wall custom on pos (0, 1) (wall on direction town east)
        CUSTOM_WALL2,	//< Id of the wall custom on pos (1, SIZE_Y)  (wall on direction town dorth)
        CUSTOM_WALL3,	//< Id of the wall custom on pos (SIZE_X, 1) (wall on direction town south)
        CUSTOM_WALL4,	//< Id of the wall custom on pos (1,-1)  (wall on direction town west)
        CUSTOM_FLOOR,	//< Id of the floor custom
        QUARTER_WALL
    };

    // Daily Reward data
	public enum DataDailyReward
	{		
        DATA_LAST_TIMESTAMP = 0,
        DATA_CONSECUTIVE_DAYS
    };

    // Invitation data
	public enum DataInvitations
	{		
        DATA_INVITATIONS_DATA = 0,
        DATA_INVITATIONS_TIMESTAMP
    };
    
    public enum PendingItemInfo
    {
        DATA_PENDINGITEM_METAITEMID = 0,
        DATA_PENDINGITEM_UUID,
        DATA_PENDINGITEM_ORIGINTYPE,
        DATA_PENDINGITEM_ORIGINDATA
    }
    // cloth set weight data
    public enum DataClothSetWeight
    {
        /// <summary>
        /// The order here is head, body, legs, feet, eyes, which differs from PosCloth, where eyes
        /// comes second. Do not index this layout with PosCloth values.
        /// </summary>
        HEAD_CLOTH_ID = 0,
        BODY_CLOTH_ID,
        LEGS_CLOTH_ID,
        FEET_CLOTH_ID,
        EYES_CLOTH_ID,
        WEIGHT
    };

    // Objective info data
    public enum DataObjectiveInfo
    {
        MISSION_ID = 0,
        OBJECTIVE_POS,
        PARAM
    }

    // Achievement data
    public enum DataAchievements
    {
        /// <summary>
        /// The four objectives are stored as interleaved progress/state pairs. For example,
        /// OBJECTIVE_PROGRESS2 is at index 7 and OBJECTIVE_STATE2 at index 8. A fifth objective
        /// would take indexes 13 and 14.
        /// </summary>
        ID = 0,
        META_ID,
        STATUS,
        CONSEQUENCE_BITSET,
        END_RESULT_LEVEL,
        OBJECTIVE_PROGRESS1,
        OBJECTIVE_STATE1,
        OBJECTIVE_PROGRESS2,
        OBJECTIVE_STATE2,
        OBJECTIVE_PROGRESS3,
        OBJECTIVE_STATE3,
        OBJECTIVE_PROGRESS4,
        OBJECTIVE_STATE4
    };

    // stocker location data
    public enum DataStocker
    {
        /// <summary>
        /// The fixed fields are indexes 0 to 2. SLOT = 3 is where the listed per-slot elements
        /// begin.
        /// </summary>
        ID = 0,
        NB_SLOTS,
        NB_OCCUPIED,
        SLOT // followed by elements :
        // meta id de l'objet,
        // quality,
        // date de depot,
        // proprietaire,
        // origin,
        // jar upgrade level,
    }
    // POP-IN DATA
    public static string[] descriptionAppearance = new string[] { "Couleur Peau", "Couleur Yeux", "Couleur Cheveux", "Model Yeux", "Model Cheveux", "Model Visage", "Model Barbe", "Model Nez", "Model Bouche", "Model Oreilles", "Tatouage Tete" };

    // Timezone, pour Android. IOS le récupère directement depys le natif
    public static string TIMEZONE = "Europe/Paris";
    /// <summary>
    /// These fields are static and not const, so they can be reassigned at run time, for instance
    /// to switch environment. Const fields above, by contrast, are baked into every call site at
    /// compile time.
    /// </summary>
    public static string GAS_BASE_URL = "https://test.platform.example/";
    public static string BASE_STATIC_URL = "http://dev.mpm.studio.example/";
    public static string BASE_URL = "http://dev.mpm.studio.example/";

    public static string URL_OPENGRAPH_BASE = "http://dev.mpm.studio.example";

    public static string FACEBOOK_APP_NAME = "YOUR_FACEBOOK_APP_NAME";
    public static string FACEBOOK_APP_ID = "YOUR_FACEBOOK_APP_ID_DEV";

    public static string FACEBOOK_APP_URL = "https://apps.facebook.com/YOUR_FACEBOOK_APP_NAME/";

    /// <summary>
    /// Static initializers run in textual order, so BASE_URL must be declared above this line. The
    /// concatenation happens once, when the type is initialized. A later change to BASE_URL does
    /// not update these image URLs; they keep the development host unless they are reassigned too.
    /// </summary>
    public static string URL_OPENGRAPH_IMAGE_ROOM = BASE_URL + "facebook/opengraph/item_aquarium_001_r4.png";
    public static string URL_OPENGRAPH_IMAGE_MISSION = BASE_URL + "facebook/opengraph/item_aquarium_001_r4.png";
    public static string URL_OPENGRAPH_IMAGE_ACHIEVEMENT = BASE_URL + "facebook/opengraph/item_aquarium_001_r4.png";
    public static string URL_OPENGRAPH_IMAGE_CHANGE_APPEARANCE = BASE_URL + "facebook/opengraph/item_aquarium_001_r4.png";
    public static string URL_OPENGRAPH_IMAGE_STOP_DISASTER = BASE_URL + "facebook/opengraph/item_aquarium_001_r4.png";
    public static string URL_OPENGRAPH_IMAGE_SKILL_STEP = BASE_URL + "facebook/opengraph/item_aquarium_001_r4.png";

    /// <summary>
    /// Built once from URL_OPENGRAPH_BASE when the type initializes. Reassigning URL_OPENGRAPH_BASE
    /// later leaves this value unchanged.
    /// </summary>
    public static string URL_BASE_URL_OG_IMG = URL_OPENGRAPH_BASE + "/resources/opengraph/img/";
    public static string URL_BASE_URL_OG_VIDEO = URL_OPENGRAPH_BASE + "/resources/opengraph/video/";

    public static string HONEYTRACKS_API_KEY = "YOUR_HONEYTRACKS_API_KEY";

    /// <summary>
    /// Ids of the activities (activity data) that the code starts by itself.
    /// </summary>
    public enum ACTIVITY : uint
    {
        ACTIVITY_EAT = ActivityModel.LOOK_FOR_EAT_ACTIVITY_ID,
        ACTIVITY_PAINT = 27,
        ACTIVITY_ROAM = ActivityModel.HAPPY_NEW_OBJECT_ACTIVITY_ID,
        ACTIVITY_GET_DRESSED = ActivityModel.GET_DRESSED_ACTIVITY_ID
    }

    /// <summary>
    /// Activity ids reported to the analytics.
    /// </summary>
    public enum ACTIVITY_TYPE
    {
        SLEEP = (int)ActivityModel.SLEEP_ACTIVITY_ID
    }

    /// <summary>
    /// Ids of animation tags (AnimTags data) played on the PM's interface model.
    /// </summary>
    public enum AnimTagID
    {
        ANIM_TAG_EAT = 10,
        ANIM_TAG_BOREDOM = 11,
        ANIM_TAG_SLEEP_START = 12,
        ANIM_TAG_SLEEP_PROCESS = 13
    }

    /// <summary>
    /// Unity layers of the game scene (the character renders are picked on this layer).
    /// </summary>
    public enum LAYER
    {
        LAYER_CHARACTERS = 13
    }
}
