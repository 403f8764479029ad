/*
 * Holds the shared constants for popups and their display. Each popup kind has a lowercase id
 * string and usually a matching *_ASSET name; some ids share one asset string and some have none.
 * The lookup arrays strPopupTypeTab, PNJ_LIST and descriptionTypeFood gather subsets of these
 * values in a fixed order. The Vector3, size and Color32 values give placements, sizes and tints.
 * Every field is const or static readonly, except SHADER_GRAY_PLANE.
 */
using UnityEngine;
public class PopupConstants
{
	/// <summary>
	/// Numbered implicitly from zero: None = 0, FastFood = 1, Light = 2, Special = 3.
	/// </summary>
	public enum TypeFood
	{
		None,
		FastFood,
		Light,
		Special
	}
	
	/// <summary>
	/// Lines up with TypeFood by position, so index (int)TypeFood.FastFood, which is 1, gives "Fast
	/// Food". Adding or reordering an enum member needs the same change here, or labels shift; with
	/// five members and four strings, index 4 would throw. The readonly modifier fixes only the
	/// array reference, so its elements can still be overwritten.
	/// </summary>
	public static readonly string[] descriptionTypeFood = { "None", "Fast Food", "Light", "Special" };
	
	/// <summary>
	/// Values are SICK = 0, FOOD = 1 and HURT = 2. POPUP_SICK_ASSET and POPUP_FOOD_ASSET below pair
	/// with the first two by name, while HURT has no asset constant in this class.
	/// </summary>
	public enum PurchaseType
	{
		SICK,
		FOOD,
		HURT,
	}
	
	// All popup types
	// see also strPopupTypeTab below
	public const string POPUP_UNKNOW = "popup_unknow";
	/// <summary>
	/// Ids sit next to their *_ASSET names. Several ids point at the same asset string, so editing
	/// one asset value can change what more than one popup resolves to.
	/// </summary>
	public const string POPUP_ENERGY = "popup_energy";
	public const string POPUP_ENERGY_ASSET = "INTERFACE_POPUP_EVENT_mc_no_energy_popup";
	public const string POPUP_EAT_ENERGY = "popup_eat_energy";
	public const string POPUP_EAT_ENERGY_ASSET = "INTERFACE_POPUP_EVENT_mc_item_energy";
	public const string POPUP_ABILITIES = "popup_abilities";
	public const string POPUP_ABILITIES_ASSET = "INTERFACE_POPUP_GAME_mc_ability_popup";
	public const string POPUP_PROFILE = "popup_profile";
	public const string POPUP_PROFILE_ASSET = "INTERFACE_POPUP_GAME_mc_profile_popup";
	public const string POPUP_FRIDGE = "popup_fridge";
	public const string POPUP_FRIDGE_ASSET = "INTERFACE_POPUP_GAME_mc_fridge_popup";
	public const string POPUP_WARDROBE = "popup_wardrobe";
	public const string POPUP_WARDROBE_ASSET = "INTERFACE_POPUP_GAME_mc_dressing_popup";
	public const string POPUP_CAVE = "popup_cave";
	public const string POPUP_CAVE_ASSET = "INTERFACE_POPUP_GAME_mc_cave_popup";	
	public const string POPUP_SKILLS = "popup_skills";
	public const string POPUP_SKILLS_ASSET = "INTERFACE_POPUP_START_mc_skills_popup";
	/// <summary>
	/// The stored value is spelled "popup_apearence", unlike the constant's name; anything matching
	/// on the string must use this exact value.
	/// </summary>
	public const string POPUP_APPEARANCE = "popup_apearence";
	public const string POPUP_APPEARANCE_ASSET = "INTERFACE_POPUP_START_mc_skin_popup";	
	public const string POPUP_NAME = "popup_name";
	public const string POPUP_NAME_ASSET = "INTERFACE_POPUP_START_mc_name_popup";	
	public const string POPUP_BUY_WARDROBE = "popup_buy_wardrobe";
	public const string POPUP_BUY_WARDROBE_ASSET = "INTERFACE_POPUP_SHOP_mc_clothes_popup";
	public const string POPUP_BUY_SURGERY = "popup_buy_surgery";
	public const string POPUP_BUY_SURGERY_ASSET = "INTERFACE_POPUP_SHOP_mc_surgery_popup";
	public const string POPUP_BUY_HAIR = "popup_buy_hair";
	public const string POPUP_BUY_HAIR_ASSET = "INTERFACE_POPUP_SHOP_mc_surgery_popup"; // Same Asset than surgery
	public const string POPUP_LEVEL_UP = "popup_level_up";
	public const string POPUP_LEVEL_UP_ASSET = "INTERFACE_POPUP_EVENT_mc_level_up_popup";
	public const string POPUP_SHARE_VISIT = "popup_share_visit";
	public const string POPUP_SHARE_VISIT_ASSET = "INTERFACE_POPUP_EVENT_mc_share_visit_popup";
	public const string POPUP_PURCHASE = "popup_purchase";
	public const string POPUP_PURCHASE_ASSET = "INTERFACE_POPUP_EVENT_mc_pm_purchase_popup";
	/// <summary>
	/// These two asset names have no popup id constant of their own, unlike most assets in this
	/// class.
	/// </summary>
	public const string POPUP_SICK_ASSET = "INTERFACE_POPUP_EVENT_mc_sickness_popup";
	public const string POPUP_FOOD_ASSET = "INTERFACE_POPUP_EVENT_mc_sickness_popup"; // Same Asset than sick
	public const string POPUP_PM_PURCHASE = "popup_pm_purchase";
	public const string POPUP_PM_PURCHASE_ASSET = "INTERFACE_POPUP_EVENT_mc_pm_purchase_popup"; // Same Asset than POPUP_PURCHASE
	public const string POPUP_POSTIT = "popup_postit";
	public const string POPUP_POSTIT_ASSET = "INTERFACE_POPUP_EVENT_mc_note_popup"; 
	public const string POPUP_DISASTER = "popup_disaster";
	public const string POPUP_DISASTER_ASSET = "INTERFACE_POPUP_EVENT_mc_disaster_popup";
	public const string POPUP_FEEDING = "popup_feeding";
	public const string POPUP_FEEDING_ASSET = "INTERFACE_POPUP_SHOP_mc_feeding_popup";	
	public const string POPUP_SHOP_FURNITURES = "popup_furnitures_shop";
	public const string POPUP_SHOP_FURNITURES_ASSET = "INTERFACE_POPUP_SHOP_mc_furniture_shop";	
	public const string POPUP_SHOP_BUILD = "popup_build_shop";
	/// <summary>
	/// Holds the same string as POPUP_SHOP_FURNITURES_ASSET, so the furniture and build shop ids
	/// resolve to one asset name.
	/// </summary>
	public const string POPUP_SHOP_BUILD_ASSET = "INTERFACE_POPUP_SHOP_mc_furniture_shop";	
	public const string POPUP_CIRCLE_SHOP = "popup_circle_shop";
	public const string POPUP_CIRCLE_SHOP_ASSET = "INTERFACE_POPUP_SHOP_mc_circleshop_popup";
	public const string POPUP_KIT_DESCRIPTION = "popup_kit";
	public const string POPUP_KIT_DESCRIPTION_ASSET = "INTERFACE_POPUP_GAME_mc_kit_description";
	public const string POPUP_ESTIMATE_ACTIVITY = "popup_estimate";
	public const string POPUP_ESTIMATE_ACTIVITY_ASSET = "INTERFACE_POPUP_EVENT_mc_pm_resquest_popup";
	/// <summary>
	/// POPUP_MISSION has no single asset. The step and end assets that follow come in image and
	/// no-image forms, followed by tutorial steps and two more variants.
	/// </summary>
	public const string POPUP_MISSION = "popup_mission";
	public const string POPUP_MISSION_STEP0_NOIMG_ASSET = "INTERFACE_POPUP_EVENT_mc_mission_step0_noimage";
	public const string POPUP_MISSION_STEP0_IMG_ASSET = "INTERFACE_POPUP_EVENT_mc_mission_step0_image";
	public const string POPUP_MISSION_STEP1_NOIMG_ASSET = "INTERFACE_POPUP_EVENT_mc_mission_step1_noimage";
	public const string POPUP_MISSION_STEP1_IMG_ASSET = "INTERFACE_POPUP_EVENT_mc_mission_step1_image";
	public const string POPUP_MISSION_STEP2_ASSET = "INTERFACE_POPUP_EVENT_mc_mission_step2";
	public const string POPUP_MISSION_STEP3_ASSET = "INTERFACE_POPUP_EVENT_mc_mission_step3";
	public const string POPUP_MISSION_END_NOIMG_ASSET = "INTERFACE_POPUP_EVENT_mc_mission_end_noimage";
	public const string POPUP_MISSION_END_IMG_ASSET = "INTERFACE_POPUP_EVENT_mc_mission_end_popup";
	public const string POPUP_TUTO_MISSION_STEP1_NOIMG_ASSET = "INTERFACE_POPUP_START_mc_tuto_step1_noimage";
	public const string POPUP_TUTO_MISSION_STEP1_IMG_ASSET = "INTERFACE_POPUP_START_mc_tuto_step1_image";
	public const string POPUP_TUTO_MISSION_STEP2_ASSET = "INTERFACE_POPUP_START_mc_tuto_step2";
	public const string POPUP_MISSION_SEXYGIRL_ASSET = "INTERFACE_POPUP_EVENT_mc_sexygirl_popup";
	public const string POPUP_MISSION_PNJ_ASSET = "INTERFACE_POPUP_EVENT_mc_pnj_popup";
	/// <summary>
	/// Of the five ids from here to POPUP_ITEM_OUTOFROOM, only POPUP_ITEM_CREATED has a matching
	/// asset constant, and it is declared after them.
	/// </summary>
	public const string POPUP_ITEM_GIFT = "popup_item_gift";
	public const string POPUP_ITEM_DAILY_REWARD = "popup_item_daily_reward";
	public const string POPUP_EARN_CURRENCY = "popup_earn_currency";
	public const string POPUP_ITEM_CREATED = "popup_item_created";
	public const string POPUP_ITEM_OUTOFROOM = "popup_item_outofroom";
	public const string POPUP_ITEM_CREATED_ASSET = "INTERFACE_POPUP_EVENT_mc_new_item_popup";
	public const string POPUP_NO_MONEY = "popup_no_money";
	public const string POPUP_NO_MONEY_ASSET = "INTERFACE_POPUP_EVENT_mc_no_money_popup";
	public const string POPUP_NO_ENERGY = "popup_no_energy";
	/// <summary>
	/// Holds the same string as POPUP_NO_MONEY_ASSET.
	/// </summary>
	public const string POPUP_NO_ENERGY_ASSET = "INTERFACE_POPUP_EVENT_mc_no_money_popup";	
	public const string POPUP_SERVICE_ERROR = "popup_service_error";
	public const string POPUP_SERVICE_ERROR_ASSET = "INTERFACE_POPUP_EVENT_mc_error_popup";
	public const string POPUP_MAIL_BOX = "popup_mail_box";
	public const string POPUP_MAIL_BOX_ASSET = "INTERFACE_POPUP_GAME_mc_mailbox_popup";
	public const string POPUP_PROMO_CODE = "popup_promo_code";
	public const string POPUP_PROMO_CODE_ASSET = "INTERFACE_POPUP_GAME_mc_promocode_popup";
	public const string POPUP_GEN = "popup_gen";
	public const string POPUP_GEN_ASSET = "INTERFACE_POPUP_EVENT_mc_gen_popup";
	public const string POPUP_OK = "popup_ok";
	public const string POPUP_OK_ASSET = "INTERFACE_POPUP_EVENT_mc_ok_popup";
	public const string POPUP_RESTART = "popup_restart";
	public const string POPUP_RESTART_ASSET = "INTERFACE_POPUP_EVENT_mc_restart_popup"; // Same Asset than POPUP_INTERNET_ERROR
	public const string POPUP_INTERNET_ERROR = "popup_internet_error";
	public const string POPUP_INTERNET_ERROR_ASSET = "INTERFACE_POPUP_EVENT_mc_restart_popup"; // Same Asset than POPUP_RESTART
	public const string POPUP_ADD_FRIEND = "popup_add_friend";
	public const string POPUP_ADD_FRIEND_ASSET = "INTERFACE_POPUP_EVENT_mc_invite_friends_popup";
	/// <summary>
	/// POPUP_ERROR has no asset constant, and POPUP_WAIT and POPUP_WAIT_TRANSACTION both pair with
	/// the single POPUP_WAIT_ASSET.
	/// </summary>
	public const string POPUP_ERROR = "popup_error";
	public const string POPUP_WAIT = "popup_wait";	
	public const string POPUP_WAIT_TRANSACTION = "popup_wait_transaction";
	public const string POPUP_WAIT_ASSET = "INTERFACE_POPUP_EVENT_mc_connect_friends_popup";
	public const string POPUP_BUY_CREDITS = "popup_credits";
	public const string POPUP_BUY_CREDITS_ASSET = "INTERFACE_POPUP_EVENT_mc_credits_popup";
	public const string POPUP_ASK_FRIEND_HELP = "popup_ask_friend_help";
	public const string POPUP_ASK_FRIEND_HELP_ASSET = "INTERFACE_POPUP_GAME_elements_askfriends_popup_mc_askfriends_popup";
	public const string POPUP_LOADING = "popup_loading";
	public const string POPUP_LOADING_ASSET = "INTERFACE_POPUP_LOADING_mc_popup_loading";
	public const string POPUP_LOGO_FENVIDOR = "popup_logo_fenvidor";
	public const string POPUP_LOGO_FENVIDOR_ASSET = "INTERFACE_POPUP_LOADING_mc_popup_obberex";
	public const string POPUP_CONFIRM_BUY_SELL = "popup_confirm_buy_sell";
	public const string POPUP_CONFIRM_BUY_SELL_ASSET = "INTERFACE_POPUP_EVENT_mc_confirm_sell_purchase";
	public const string POPUP_FULL_AUTHENTIFICATION = "popup_full_authentification";
	/// <summary>
	/// Named POPUP_FULL_ASSET instead of following the id's full name, so a search for
	/// POPUP_FULL_AUTHENTIFICATION_ASSET finds nothing.
	/// </summary>
	public const string POPUP_FULL_ASSET = "INTERFACE_POPUP_EVENT_mc_full_authentification";
	public const string POPUP_INTRO_START = "popup_intro_start";
	public const string POPUP_INTRO_START_ASSET = "INTERFACE_POPUP_START_mc_welcome_popup";	
	public const string POPUP_SHARE_SCREENSHOT = "popup_share_screen_shot";
	public const string POPUP_SHARE_SCREENSHOT_ASSET = "INTERFACE_POPUP_EVENT_mc_before_after";
	public const string POPUP_ACTIONS_LIST = "popup_actions_list";
	public const string POPUP_ACTIONS_LIST_ASSET = "INTERFACE_POPUP_GAME_mc_action_list";
	public const string POPUP_PRODUCT_LIST = "popup_product_list";
	public const string POPUP_PRODUCT_LIST_ASSET = "INTERFACE_POPUP_GAME_mc_action_list"; // Same Asset than POPUP_ACTIONS_LIST
	/// <summary>
	/// The value "popup_info_skill" does not follow the constant's name, in the same way that
	/// POPUP_KIT_DESCRIPTION holds "popup_kit".
	/// </summary>
	public const string POPUP_NEW_SKILL = "popup_info_skill";
	public const string POPUP_NEW_SKILL_ASSET = "INTERFACE_POPUP_EVENT_mc_new_skill";
	public const string POPUP_TEST_VERSION = "popup_test_version";
	public const string POPUP_TEST_VERSION_ASSET = "INTERFACE_POPUP_EVENT_mc_test_version_popup";
	public const string POPUP_WELCOME_BACK = "popup_welcome_back";
	public const string POPUP_WELCOME_BACK_ASSET = "INTERFACE_POPUP_EVENT_mc_welcome_back_popup";	
	public const string POPUP_LIKE = "popup_like";
	public const string POPUP_LIKE_ASSET = "INTERFACE_POPUP_EVENT_mc_like_us_popup";
	public const string POPUP_GET_FRIEND_LIST = "popup_get_friend_list";
	/// <summary>
	/// Named POPUP_GET_FRIEND_ASSET, without the _LIST part of its id's name.
	/// </summary>
	public const string POPUP_GET_FRIEND_ASSET = "INTERFACE_POPUP_GAME_mc_more_friends_popup";
	public const string POPUP_DAILY_REWARD = "popup_daily_reward";
	public const string POPUP_DAILY_REWARD_ASSET = "INTERFACE_POPUP_EVENT_mc_daily_reward";
	public const string POPUP_DIALOG = "popup_dialog";
	/// <summary>
	/// POPUP_DIALOG has two assets, a LEFT and a RIGHT variant, rather than one.
	/// </summary>
	public const string POPUP_DIALOG_ASSET_LEFT = "INTERFACE_POPUP_START_mc_tuto_step0_1";
	public const string POPUP_DIALOG_ASSET_RIGHT = "INTERFACE_POPUP_START_mc_tuto_step0_2";
	public const string POPUP_CHALKBOARD = "popup_chalkboard";
	public const string POPUP_CHALKBOARD_ASSET = "INTERFACE_POPUP_START_mc_popup_blackboard";	
	public const string POPUP_FLYER = "popup_flyer";
	public const string POPUP_FLYER_ASSET = "INTERFACE_POPUP_START_mc_flyer_popup";	
	public const string POPUP_MOBILE_BUDDIES_STATE = "popup_mobile_buddies_state";
	public const string POPUP_MOBILE_BUDDIES_STATE_ASSET = "INTERFACE_POPUP_GAME_mc_friends_popup";
	public const string POPUP_MOBILE_PLAY_CONNECT = "popup_playconnect";
	public const string POPUP_MOBILE_PLAY_CONNECT_ASSET = "INTERFACE_POPUP_START_mc_playconnect_popup";	
	public const string POPUP_MOBILE_APP_INFO = "popup_app_info";
	public const string POPUP_MOBILE_APP_INFO_ASSET = "INTERFACE_POPUP_GAME_mc_info";
	
	/// <summary>
	/// Holds 40 ids in its own order, not in declaration order: POPUP_UNKNOW is at index 0,
	/// POPUP_CAVE at 1 and POPUP_EAT_ENERGY last at 39. Many ids, such as POPUP_OK, POPUP_RESTART
	/// and POPUP_DAILY_REWARD, are not listed, so a search for them here finds nothing. Appending
	/// keeps existing indices, while inserting shifts every later one.
	/// </summary>
	public static readonly string[] strPopupTypeTab =
	{		
		POPUP_UNKNOW,
		POPUP_CAVE,
		POPUP_ENERGY,
		POPUP_ABILITIES,
		POPUP_FRIDGE,
		POPUP_WARDROBE,
		POPUP_SKILLS,
		POPUP_APPEARANCE,
		POPUP_NAME,	
		POPUP_BUY_WARDROBE,
		POPUP_BUY_SURGERY,
		POPUP_BUY_HAIR,
		POPUP_LEVEL_UP,
		POPUP_PURCHASE,
		POPUP_PM_PURCHASE,
		POPUP_POSTIT,
		POPUP_DISASTER,
		POPUP_FEEDING,
		POPUP_SHOP_FURNITURES,
		POPUP_SHOP_BUILD,
		POPUP_CIRCLE_SHOP,
		POPUP_KIT_DESCRIPTION,
		POPUP_ESTIMATE_ACTIVITY,
		POPUP_MISSION,
		POPUP_ITEM_CREATED,
		POPUP_NO_MONEY,
		POPUP_SERVICE_ERROR,
		POPUP_MAIL_BOX,
		POPUP_PROMO_CODE,
		POPUP_GEN,
		POPUP_ADD_FRIEND,
		POPUP_ERROR,
		POPUP_WAIT,
		POPUP_BUY_CREDITS,
		POPUP_ASK_FRIEND_HELP,
		POPUP_LOADING,
		POPUP_CONFIRM_BUY_SELL,
		POPUP_FULL_AUTHENTIFICATION,
		POPUP_INTRO_START,
		POPUP_EAT_ENERGY		
	};
	
	/// <summary>
	/// The loading animation sits at z = -620, which is 600 further along negative z than
	/// POPUP_POSITION at -20.
	/// </summary>
	public static readonly Vector3 REMOTE_ASSET_ANIM_LOADING_POSITION = new Vector3(0f, 0f, -620f);
	public const string REMOTE_ASSET_ANIM_LOADING_NAME = "FX_loading_event_mc_loading_anim_global";
	public const float REMOTE_ASSET_ANIM_LOADING_DELAY = 0.1f;
	public const float REMOTE_ASSET_ANIM_LOADING_DURATION_MIN = 0.5f;

	public const string PLANE_NAME = "plane_apparence";

#region PNJ
	
	/// <summary>
	/// Lists all 21 *_POPUP names from this region once each, and none of the *_CHEST or *_MISSION
	/// names. The constants are declared below this array, which works because const values are
	/// substituted at compile time. If they became static readonly, this initializer would run
	/// before they were assigned and the array would hold nulls.
	/// </summary>
	public static readonly string[] PNJ_LIST =
	{ 
		PNJ_BASE_SHOP_POPUP,
		PNJ_FURNITURE_POPUP,
		PNJ_BUILD_POPUP,
		PNJ_FEEDING_POPUP,
		PNJ_BUY_POPUP,
		PNJ_HAIR_POPUP,
		PNJ_KIT_POPUP,
		PNJ_MENINGREY_POPUP,
		PNJ_NEW_POPUP,
		PNJ_SURGERY_POPUP,
		PNJ_TUTO_POPUP,
		PNJ_SKILLS_POPUP,
		PNJ_FIREMAN_POPUP,
		PNJ_SKILL_COOK_POPUP,
		PNJ_SKILL_FASHION_POPUP,
		PNJ_SKILL_NATURE_POPUP,
		PNJ_SKILL_REPAIR_POPUP,
		PNJ_SKILL_SPORT_POPUP,
		PNJ_SKILL_ART_POPUP,
		PNJ_SKILL_CLEAN_POPUP,
		PNJ_SKILL_INGENIOUS_POPUP
	};
	
	/// <summary>
	/// The CHEST, POPUP and MISSION groups share suffixes. FURNITURE, BUILD, FEEDING, BUY, HAIR,
	/// KIT, MENINGREY, NEW, SURGERY, TUTO and SKILLS appear in all three groups, while BASE_SHOP,
	/// FIREMAN and the eight SKILL_* names exist only as POPUP entries.
	/// </summary>
	public const string PNJ_FURNITURE_CHEST = "pnj_chest_furniture_01";
	public const string PNJ_BUILD_CHEST = "pnj_chest_build_01";
	public const string PNJ_FEEDING_CHEST = "pnj_chest_feeding_01";
	public const string PNJ_BUY_CHEST = "pnj_chest_clothes_01";
	public const string PNJ_HAIR_CHEST = "pnj_chest_hairstyle_01";
	public const string PNJ_KIT_CHEST = "pnj_chest_kit_01";
	public const string PNJ_MENINGREY_CHEST = "pnj_chest_meningrey_01";
	public const string PNJ_NEW_CHEST = "pnj_chest_new_01";
	public const string PNJ_SURGERY_CHEST = "pnj_chest_surgery_01";
	public const string PNJ_TUTO_CHEST = "pnj_chest_tuto_01";
	public const string PNJ_SKILLS_CHEST = "pnj_chest_skills_01";
	
	public const string PNJ_BASE_SHOP_POPUP = "pnj_popup_shop_01";
	public const string PNJ_FURNITURE_POPUP = "pnj_popup_furniture_01";
	public const string PNJ_BUILD_POPUP = "pnj_popup_build_01";
	public const string PNJ_FEEDING_POPUP = "pnj_popup_feeding_01";
	public const string PNJ_BUY_POPUP = "pnj_popup_clothes_01";
	public const string PNJ_HAIR_POPUP = "pnj_popup_hairstyle_01";
	public const string PNJ_KIT_POPUP = "pnj_popup_kit_01";
	public const string PNJ_MENINGREY_POPUP = "pnj_popup_meningrey_01";
	public const string PNJ_NEW_POPUP = "pnj_popup_new_01";
	public const string PNJ_SURGERY_POPUP = "pnj_popup_surgery_01";
	public const string PNJ_TUTO_POPUP = "pnj_popup_tuto_01";
	public const string PNJ_SKILLS_POPUP = "pnj_popup_skills_01";
	public const string PNJ_FIREMAN_POPUP = "pnj_popup_fireman_01";
	public const string PNJ_SKILL_COOK_POPUP = "pnj_popup_cook_01";
	public const string PNJ_SKILL_FASHION_POPUP = "pnj_popup_fashion_01";
	public const string PNJ_SKILL_NATURE_POPUP = "pnj_popup_nature_01";
	public const string PNJ_SKILL_REPAIR_POPUP = "pnj_popup_repair_01";
	public const string PNJ_SKILL_SPORT_POPUP = "pnj_popup_sport_01";
	public const string PNJ_SKILL_ART_POPUP = "pnj_popup_art_01";
	public const string PNJ_SKILL_CLEAN_POPUP = "pnj_popup_clean_01";
	public const string PNJ_SKILL_INGENIOUS_POPUP = "pnj_popup_ingenious_01";
	
	public const string PNJ_FURNITURE_MISSION = "pnj_mission_furniture_01";
	public const string PNJ_BUILD_MISSION = "pnj_mission_build_01";
	public const string PNJ_FEEDING_MISSION = "pnj_mission_feeding_01";
	public const string PNJ_BUY_MISSION = "pnj_mission_clothes_01";
	public const string PNJ_HAIR_MISSION = "pnj_mission_hairstyle_01";
	public const string PNJ_KIT_MISSION = "pnj_mission_kit_01";
	public const string PNJ_MENINGREY_MISSION = "pnj_mission_meningrey_01";
	public const string PNJ_NEW_MISSION = "pnj_mission_new_01";
	public const string PNJ_SURGERY_MISSION = "pnj_mission_surgery_01";
	public const string PNJ_TUTO_MISSION = "pnj_mission_tuto_01";
	public const string PNJ_SKILLS_MISSION = "pnj_mission_skills_01";
	
	public const string PLANE_PNJ_NAME = "pnj";
	public const string PLANE_PICTURE_NAME = "picture";
	
	/// <summary>
	/// Sizes run from 190 for missions down to 30 for the mini mission, and the circle shop value
	/// is 20 smaller than the normal shop's 150.
	/// </summary>
	public const float PNJ_SIZE_CIRCLE_SHOP = 130f;
	public const float PNJ_SIZE_NORMAL_SHOP = 150f;
	public const float PNJ_SIZE_MISSION = 190f;
	public const float PNJ_SIZE_MINI_MISSION = 30f;
		
	public const float MODEL_ROTATION_SPEED = 2f;
	
#endregion
	
	/// <summary>
	/// Only POPUP_POSITION has a nonzero z (-20); every PLANE_POSITION_* vector and
	/// PNJ_POSITION_SHOP have z = 0.
	/// </summary>
	public static readonly Vector3 POPUP_POSITION = new Vector3(0f, 0f, -20f);	
	public static readonly Vector3 PLANE_POSITION_WARDROBE = new Vector3(365.1f,32.49f,0);	
	public static readonly Vector3 PLANE_POSITION_NORMALE = new Vector3(353f,-49f,0);	
	public static readonly Vector3 PLANE_POSITION_NORMALE_NAME = new Vector3(0f,37f,0);	
	/// <summary>
	/// PLANE_POSITION_PM_PURCHASE and PLANE_POSITION_PORTRAIT share x = -190 and differ only in y,
	/// 35 against -45, a gap of 80.
	/// </summary>
	public static readonly Vector3 PLANE_POSITION_PM_PURCHASE = new Vector3(-190f,35,0);		
	public static readonly Vector3 PLANE_POSITION_PORTRAIT = new Vector3(-190f,-45,0);		
	public static readonly Vector3 PNJ_POSITION_SHOP = new Vector3(160f,-33,0);	
	
	/// <summary>
	/// PLANE_PORTRAIT_SIZE (110) is just over half of PLANE_SIZE (200), and PLANE_SIZE_SICK (70) is
	/// the smallest of the three.
	/// </summary>
	public const float PLANE_SIZE = 200f;
	public const float PLANE_PORTRAIT_SIZE = 110f;
	public const float PLANE_SIZE_SICK = 70f;
	
	/// <summary>
	/// Both values are built as Color and stored as Color32 through Unity's implicit conversion,
	/// which maps each 0 to 1 channel to a 0 to 255 byte. COLOR_GRAY_PLANE becomes black with an
	/// alpha of about 178, and COLOR_LOADING_BG becomes opaque white with 255 on every channel.
	/// </summary>
	public static readonly Color32 COLOR_GRAY_PLANE = new Color( 0f, 0f, 0f, 0.7f);
	public static readonly Color32 COLOR_LOADING_BG = new Color( 1f, 1f, 1f, 1f);
		
	/// <summary>
	/// This is a plain static field, not const or readonly, so any code can reassign it at run
	/// time; it is the only such field in this class.
	/// </summary>
	public static string SHADER_GRAY_PLANE = "Unlit/Transparent NoTexture";
}
