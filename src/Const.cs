using System;
using UnityEngine;

/// <summary>
/// Game-wide settings and constants: server addresses of the resources, languages, currencies, gain
/// sources, gift origins, Facebook request kinds, log ids, colours, zoom steps and orientations.
/// </summary>
public static class Const
{
	#region server
	// Base URL of the resource files (asset bundles under <folder>/android/...). Set again from the
	// server's configuration answer (WSRequestConfiguration) once it is known.
	public static string WEB_ADRESS = WSConst.BASE_STATIC_URL;
	// Base URL of the zipped game-data XML files: the "meta/" folder of WEB_ADRESS. Set together
	// with WEB_ADRESS.
	public static string XML_WEB_PATH = WEB_ADRESS + "meta/";
	// Given by the authentication answer; when not empty the revision lists are read from
	// resrevisions.<version>.zip.
	public static string META_DATA_VERSION = string.Empty;
	// Referral tracking parameter handed over by the Facebook page.
	public static string CURRENT_FB_REFERRAL_TRACKING = string.Empty;

	// Back-office pages opened from the error popup on DEV and PP servers: {0} is the player id,
	// {1} the batch id.
	public const string URL_DEV_BACKOFFICE_ERROR = "http://dev.mpm.studio.example/backoffice/player/{0}/error/{1}";
	public const string URL_DEV_BACKOFFICE_SNAPSHOT = "http://dev.mpm.studio.example/backoffice/player/{0}/snapshot/{1}";
	public const string URL_PP_BACKOFFICE_ERROR = "https://pp.mpm.studio.example/backoffice/player/{0}/error/{1}";
	public const string URL_PP_BACKOFFICE_SNAPSHOT = "https://pp.mpm.studio.example/backoffice/player/{0}/snapshot/{1}";
	#endregion

	#region languages
	// Indexes the per-language tables below and the localised texts of the data files.
	public enum LANGUAGE
	{
		EN,
		FR,
		IT
	}

	public const LANGUAGE LANG_EN = LANGUAGE.EN;
	public static LANGUAGE CURRENT_LANG = LANGUAGE.EN;

	public static readonly LANGUAGE[] languagesArr = new LANGUAGE[] { LANGUAGE.EN, LANGUAGE.FR, LANGUAGE.IT };
	// Language codes: the "lang" attribute of localised texts in the data files and the code given
	// to UTextManager.SetLanguage.
	public static readonly string[] languagesDiminutif = new string[] { "en", "fr", "it" };
	// Device languages matching each LANGUAGE.
	public static readonly SystemLanguage[] languagesSystem = new SystemLanguage[] { SystemLanguage.English, SystemLanguage.French, SystemLanguage.Italian };
	public static readonly bool[] languagesSupported = new bool[] { true, true, true };
	#endregion

	#region gains, currencies, gifts
	// Where a gain shown by Character.PopGains comes from (also picks the HoneyTracks event).
	public enum GAINFROM
	{
		POP_QUEUE,
		PLAYER_NEW_LEVEL,
		IMPROVE_SKILL_NORMAL,
		IMPROVE_SKILL_BOOST,
		ADD_XP_CONSEQUENCE,
		MONEY_CONSEQUENCE,
		LOVE_POINT_CONSEQUENCE,
		REMOVE_DISASTER_ALONE,
		DISASTER_RESCUE,
		AMBULANCE,
		DOCTOR,
		POPUP_ENERGY,
		POPUP_EARN_CURRENCY,
		EAT,
		SELLING,
		BUY_PRODUCT,
		CONSUME_MONEY,
		CLEAN_FRIEND_PLACE,
		FINISH_BUILD_ROOM,
		GAIN_BACKOFFICE_GIFT,
		NATURE_BONUS,
		NATURE_BONUS_EXTRA
	}

	/// <summary>
	/// Origin of a gain with up to three text details (item, skill or disaster name, "GIFT",
	/// "DAILYREWARD", "ACTIVITY"...).
	/// </summary>
	public struct SGainInfo
	{
		public GAINFROM from;
		public string param1;
		public string param2;
		public string param3;

		public SGainInfo(GAINFROM _from, string _param1 = "", string _param2 = "", string _param3 = "")
		{
			from = _from;
			param1 = _param1;
			param2 = _param2;
			param3 = _param3;
		}
	}

	public enum TYPE_CURRENCY
	{
		UNKNOWN,
		COINS,
		SO_IN_LOVE,
		ENERGY
	}

	// Where a Facebook gift is sent from.
	public enum TYPE_GIFT
	{
		FROM_SHOP,
		FROM_CONTAINER,
		ELEMENT_ON_SCENE,
		FROM_HUD,
		FROM_HUD_FRIEND,
		FROM_POPUP_GIFT,
		FROM_POPUP_NEED_ENERGY,
		FROM_POPUP_DAILY_REWARD,
		FROM_FACEBOOK_OPENGRAPH,
		FROM_GIFT_BACK,
		FROM_INVITE,
		FROM_JAVASCRIPT
	}

	// Notification kinds put in front of a gift sent to the web page.
	public enum TYPE_GSA_NOTIF
	{
		CANCEL_LOVEBOX
	}

	// Separates the chunks of an encoded gift or invitation (sPendingItemData, CGiftParam).
	public const char CHUNK_SEP = ';';

	// Items hidden from the game even when the data marks them integrated.
	public static readonly uint[] InvalidItemIdList = new uint[0];
	#endregion

	#region Facebook
	// First field of the extra data of a Graph API call: says which answer handler reads the result.
	public enum AnswerFacebookApiType
	{
		IdFacebookAsk,
		GetLikeStatus,
		FriendInfoHud,
		FriendPictureHud,
		AppRequests,
		AppRequests_lovebox,
		DeleteAppRequest,
		GetFriendList,
		GetFriendListv2
	}

	// First field of the extra data of an app request.
	public enum FacebookSendRequestType
	{
		InviteFriend,
		InviteFriend_lovebox,
		SendGift
	}

	// Open Graph stories of the data file OGStories (read as numbers).
	public enum OGStoriesActionType
	{
		LEARN
	}

	public enum OGStoriesObjectType
	{
		ITEM
	}

	public const int LogFacebookReturn = Log.LOGTYPE_FACEBOOK;
	#endregion

	#region logs
	// Log categories (Log.Print's type argument).
	public enum LOGIDS
	{
		INIT = Log.LOGTYPE_STARTING_GAME,
		PLAYER_STUFF = Log.LOGTYPE_LOAD_PLAYER,
		SOCIAL = Log.LOGTYPE_FRIENDS
	}
	#endregion

	#region scene and display
	public enum SEASON
	{
		SPRING,
		SUMMER,
		AUTUMN,
		WINTER
	}

	public enum WEIGHT_UNIT
	{
		KG,
		LBS
	}

	// Orientation states of the objects; the index is the orientation number the server stores.
	public static readonly string[] ORIENTATION_STATES = new string[] { "back1", "back2", "front2", "front1" };

	// Wear layers of an object's clip; exactly one is shown at a time.
	public static readonly string[] LAYER_OBJECT = new string[] { "layer_a", "layer_b", "layer_c" };

	// Asset names of the cardboard box shown for an item not yet unpacked (objects/android/).
	public static readonly string[] ASSET_CARDBOARD_BOX = new string[] { "item_cardboard_box_001" };

	// Image names that are item previews (preview/android/); other images are portraits
	// (pnj/android/).
	public static readonly string[] ITEM_PREVIEW_PREFIX_LIST = new string[] { "item_" };
	public static readonly string[] ITEM_PREVIEW_UNIQUE_LIST = new string[0];

	// Orthographic sizes of the camera zoom steps, from the widest view; the game starts on step 1.
	public static readonly float[] ZOOM_TAB = new float[] { 480f, 320f, 200f };

	public static readonly Color DEFAULT_TEXT_OUTLINE_COLOR = new Color(0f, 0f, 0f, 1f);
	// Colours of the cells under an object being placed.
	public static readonly Color GOOD_ZONE_COLOR = new Color(0f, 1f, 0f, 0.5f);
	public static readonly Color WRONG_ZONE_COLOR = new Color(1f, 0f, 0f, 0.5f);
	public static readonly Color STORE_ZONE_COLOR = new Color(0f, 0.5f, 1f, 0.5f);
	public static readonly Color SUPERPOSITION_ZONE_COLOR = new Color(1f, 0.5f, 0f, 0.5f);

	// Size of the box used to test whether an object is in the camera's view.
	public static readonly Vector3 DEFAULT_BOUNDING_BOX = new Vector3(256f, 256f, 256f);
	public static readonly Vector3 DECORS_UP_CORNER = Vector3.zero;
	// Where the build label is drawn.
	public static readonly Rect EDITION_RECT = new Rect(10f, 10f, 300f, 20f);
	#endregion

	#region time
	public const int SECONDS_PER_DAY = 86400;
	public static readonly DateTime EPOCH = new DateTime(1970, 1, 1, 0, 0, 0);
	public static readonly DateTime DATETIME_EPOCH0 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
	// A mission end date equal to this one means the mission has no end date.
	public static readonly DateTime DEFAULT_DATE = new DateTime(1, 1, 1);
	#endregion

	/// <summary>
	/// Whether a state of the character is in use in this build; states that are off are never
	/// created nor stored. Every state of PMState.TYPE is on.
	/// </summary>
	public static bool IsPMStateEnabled(PMState.TYPE _state)
	{
		return Enum.IsDefined(typeof(PMState.TYPE), _state);
	}
}
