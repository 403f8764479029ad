/*
 * Holds the fixed lookup keys the game uses to fetch display text: public string constants for
 * categories, popups, buttons, cursors, tooltips, mail, loading steps and social messages, plus
 * two shared arrays that turn a numeric position into a key. The constants are compile-time
 * values, so C# copies each one into every caller's compiled code; editing a value takes effect in
 * a calling assembly only after that assembly is rebuilt. The arrays are static readonly, which
 * fixes the array reference but not its elements, so every reader sees the same instance and any
 * element write is visible program-wide. Most keys share one naming pattern: a prefix, then an
 * area, then a subject.
 */
using System.Runtime.CompilerServices;

public class TextKey
{
    /// <summary>
    /// The character-customisation category keys run from beards to corpulence; each one is
    /// compared against a text table as an exact string, so the value has to match that table
    /// character for character, whatever the constant name suggests.
    /// </summary>
    public const string CATEGORY_BEARD_KEY = "txt_beards_category";
    public const string CATEGORY_HAIRS_KEY = "txt_hairs_category";
    public const string CATEGORY_FACES_KEY = "txt_faces_category";
    public const string CATEGORY_EYES_KEY = "txt_eyes_category";
    public const string CATEGORY_NOSES_KEY = "txt_noses_category";
    public const string CATEGORY_MOUTHS_KEY = "txt_mouths_category";
    public const string CATEGORY_EARS_KEY = "txt_ears_category";
    public const string CATEGORY_CORPULENCE_KEY = "txt_corpulence_category";
    /// <summary>
    /// These two keys are titles rather than categories, and their values use a doubled prefix; the
    /// lookup needs the exact value, not the one the name implies.
    /// </summary>
    public const string SURGERY = "txt_txt_title_surgery";
    public const string HAIR = "txt_txt_title_hairstyle";
    public const string CATEGORY_TOP_KEY = "txt_top_category";
    public const string CATEGORY_PANTS_KEY = "txt_pants_category";
    public const string CATEGORY_SHOES_KEY = "txt_shoes_category";
    public const string CATEGORY_HATS_KEY = "txt_hats_category";
    public const string CATEGORY_GLASSES_KEY = "txt_glasses_category";
    /// <summary>
    /// The furniture and shop category keys put "category" before the subject, while the
    /// customisation keys above put it after; a search by one pattern will not find the other
    /// group.
    /// </summary>
    public const string CATEGORY_BED = "txt_category_bed";
    public const string CATEGORY_SOFA = "txt_category_sofa";
    public const string CATEGORY_KITCHEN = "txt_category_kitchen";
    public const string CATEGORY_DINING = "txt_category_dinning";
    public const string CATEGORY_SANITARY = "txt_category_sanitary";
    public const string CATEGORY_OFFICE = "txt_category_office";
    public const string CATEGORY_DECORATION = "txt_category_decoration";
    public const string CATEGORY_HIGHTECH = "txt_category_hightech";
    public const string CATEGORY_ALL = "txt_category_all";
    public const string CATEGORY_FASTFOOD = "txt_category_fastfood";
    public const string CATEGORY_LIGHT = "txt_category_light";
    public const string CATEGORY_ENERGY = "txt_category_energy";
    /// <summary>
    /// The skill description keys are the "descript" group; the constant TEXT_INGENOUS maps to a
    /// value spelled differently from its name, and the value is what any lookup matches.
    /// </summary>
    public const string TEXT_REPAIR = "txt_descript_repair";
    public const string TEXT_SPORT = "txt_descript_sport";
    public const string TEXT_ART = "txt_descript_art";
    public const string TEXT_NATURE = "txt_descript_nature";
    public const string TEXT_CLEAN = "txt_descript_clean";
    public const string TEXT_COOK = "txt_descript_cook";
    public const string TEXT_FASHION = "txt_descript_fashion";
    public const string TEXT_INGENOUS = "txt_descript_ingenious";
    /// <summary>
    /// The level-up keys cover one title and two gauge labels, one for happiness and one for
    /// energy.
    /// </summary>
    public const string TITLE_LEVEL_UP_KEY = "txt_mc_txt_title_levelup";
    public const string LVLUP_GAUGE_HAPPINESS_KEY = "txt_levelup_gauge_happiness";
    public const string LVLUP_GAUGE_ENERGY_KEY = "txt_levelup_gauge_energy";
    /// <summary>
    /// The confirmation and popup prompt keys for buying, trashing, selling, cleaning and loving
    /// items or containers; the value strings are the lookup identity, so their spelling must stay
    /// as written even where it differs from the constant name.
    /// </summary>
    public const string BUY_ITEM_CONFIRMATION_KEY = "txt_popup_buy_item_confirm";
    public const string BUY_SMALLER_CONTAINER_KEY = "txt_popup_small_container";
    public const string TRASH_ITEM_CONFIRMATION_KEY = "txt_popup_trah_item_confirm";
    public const string CLEAN_ALL_CONFIRMATION_KEY = "txt_popup_clean_all_confirm";
    public const string SELL_ITEM_CONFIRMATION_KEY = "txt_popup_sell_item_confirm";
    public const string CLEAN_CONTAINER_KEY = "txt_popup_clean_confirm";
    public const string LOVE_CONTAINER_KEY = "txt_popup_love_confirm";
    /// <summary>
    /// The generic button keys come first, then the shop and home buttons, whose values use the
    /// doubled prefix.
    /// </summary>
    public const string BTN_ACCEPT_KEY = "txt_btn_accept";
    public const string BTN_OK_KEY = "txt_btn_ok";
    public const string BTN_SHOP = "txt_txt_btn_shop";
    public const string BTN_HOME = "txt_txt_btn_home";
    public const string NO_MORE_FUN = "txt_no_more_fun";
    public const string POPUP_AUTHENTIFICATION_ERROR = "txt_popup_authentification_error";
    /// <summary>
    /// The disaster keys form three parallel families, fire, flood and roaches, each with a title,
    /// a rescue text, a rescue button and a manage text, for twelve keys in total. The family
    /// suffixes in the values (fire, flood, roachs) match across all four kinds.
    /// </summary>
    public const string POPUP_DISASTER_TITLE_FIRE = "txt_popup_disaster_fire";
    public const string POPUP_DISASTER_TITLE_FLOOD = "txt_popup_disaster_flood";
    public const string POPUP_DISASTER_TITLE_ROACHS = "txt_popup_disaster_roachs";
    public const string POPUP_DISASTER_RESCUE_FIRE = "txt_popup_disaster_rescue_fire";
    public const string POPUP_DISASTER_RESCUE_FLOOD = "txt_popup_disaster_rescue_flood";
    public const string POPUP_DISASTER_RESCUE_ROACHS = "txt_popup_disaster_rescue_roachs";
    public const string BTN_DISASTER_RESCUE_FIRE = "txt_btn_disaster_rescue_fire";
    public const string BTN_DISASTER_RESCUE_FLOOD = "txt_btn_disaster_rescue_flood";
    public const string BTN_DISASTER_RESCUE_ROACHS = "txt_btn_disaster_rescue_roachs";
    /// <summary>
    /// The manage texts close each disaster family; together with the title, rescue popup and
    /// rescue button keys above, each disaster has exactly four keys.
    /// </summary>
    public const string POPUP_DISASTER_MANAGE_FIRE = "txt_popup_disaster_manage_fire";
    public const string POPUP_DISASTER_MANAGE_FLOOD = "txt_popup_disaster_manage_flood";
    public const string POPUP_DISASTER_MANAGE_ROACHS = "txt_popup_disaster_manage_roachs";
    /// <summary>
    /// The intro and promo-code popup keys come next; only the promo-code title carries a non-empty
    /// key here.
    /// </summary>
    public const string POPUP_TITLE_START_INTRO = "txt_popup_start_intro_title";
    public const string POPUP_TEXT_START_INTRO = "txt_popup_start_intro_text";
    public const string POPUP_PROMOCODE_TITLE = "txt_title_promocode_popup";
    public const string POPUP_PROMOCODE_TXT = "";
    public const string POPUP_PROMOCODE_ERROR = "";
    /// <summary>
    /// The two bulk-purchase popup keys cover the two currencies, coins and loves, which match the
    /// coin and love purchase confirmations further down.
    /// </summary>
    public const string POPUP_BUY_CREDITS_COINS = "txt_txt_bulkycoins";
    public const string POPUP_BUY_CREDITS_LOVE = "txt_txt_bulkyloves";
    /// <summary>
    /// This value and the one below lack the "txt_" prefix carried by most keys in this class, so
    /// any code that builds, filters or checks keys by that prefix will not cover them.
    /// </summary>
    public const string POPUP_INAPP_UNAVAILABLE = "inapp_unavailable";
    public const string POPUP_EMPTY_NAME = "popup_empty_name";
    /// <summary>
    /// The migration keys cover confirm, wait, success and failure, plus an account-exists case
    /// whose value also lacks the shared prefix.
    /// </summary>
    public const string POPUP_MIGRATION_CONFIRM = "txt_popup_migration_confirm";
    public const string POPUP_MIGRATION_WAIT = "txt_popup_migration_wait";
    public const string POPUP_MIGRATION_SUCCESS = "txt_popup_migration_success";
    public const string POPUP_MIGRATION_FAILED = "txt_popup_migration_failed";
    public const string POPUP_MIGRATION_FB_EXISTS = "popup_migration_facebook_account_exists";
    /// <summary>
    /// The wait keys cover a social connection and a pending transaction.
    /// </summary>
    public const string POPUP_WAIT_FACEBOOK_KEY = "txt_popup_connectFriend_wait";
    public const string POPUP_WAIT_TRANSACTION = "txt_popup_wait_transaction";
    /// <summary>
    /// The server and connection status keys: resync button, two "full" states, maintenance,
    /// connection error, forced resync, action-log timeout and the update-required popup.
    /// </summary>
    public const string BTN_RESYNCH_KEY = "txt_txt_btn_resynch";
    public const string WAIT_FULL_KEY = "txt_txt_wait_full";
    public const string HARD_FULL_KEY = "txt_txt_hard_full";
    public const string MAINTENANCE_KEY = "txt_txt_maintenance";
    public const string ERROR_CONNECTION_KEY = "txt_txt_error_connection";
    public const string ERROR_NEED_RESYNC = "txt_error_need_resync";
    public const string ERROR_ACTION_LOG_TIMEOUT = "txt_error_action_log_timeout";
    public const string NEED_UGRPADE_KEY = "txt_popup_error_need_update";
    /// <summary>
    /// Each cursor action key has a tooltip counterpart below with "tooltip_" inserted into the
    /// value, for example "txt_cursor_sleep" and "txt_tooltip_cursor_sleep". The cursor set has one
    /// extra entry, the fridge store variant, which has no tooltip key of its own.
    /// </summary>
    public const string CURSOR_TXT_CRAFT = "txt_cursor_craft";
    public const string CURSOR_TXT_DRINK = "txt_cursor_drink";
    public const string CURSOR_TXT_EAT = "txt_cursor_eat";
    public const string CURSOR_TXT_PLAY = "txt_cursor_play";
    public const string CURSOR_TXT_WASH = "txt_cursor_wash";
    /// <summary>
    /// The constant is named GEN but its value ends in "use"; its tooltip twin follows the same
    /// pairing.
    /// </summary>
    public const string CURSOR_TXT_GEN = "txt_cursor_use";
    public const string CURSOR_TXT_SPORT = "txt_cursor_sport";
    public const string CURSOR_TXT_PAINT = "txt_cursor_paint";
    public const string CURSOR_TXT_COOK = "txt_cursor_cook";
    public const string CURSOR_TXT_MUSIC = "txt_cursor_music";
    public const string CURSOR_TXT_PET = "txt_cursor_pet";
    public const string CURSOR_TXT_WATER = "txt_cursor_water";
    public const string CURSOR_TXT_SEW = "txt_cursor_sew";
    public const string CURSOR_TXT_SELL = "txt_cursor_sell";
    public const string CURSOR_TXT_TRASH = "txt_cursor_trash";
    public const string CURSOR_TXT_CLEAN = "txt_cursor_clean";
    public const string CURSOR_TXT_MOVE = "txt_cursor_move";
    public const string CURSOR_TXT_REPAIR = "txt_cursor_repair";
    public const string CURSOR_TXT_OPEN = "txt_cursor_open";
    public const string CURSOR_TXT_STORE = "txt_cursor_store";
    public const string CURSOR_TXT_STORE_FRIDGE = "txt_cursor_store_fridge";
    public const string CURSOR_TXT_ROTATE = "txt_cursor_rotate";
    public const string CURSOR_TXT_SLEEP = "txt_cursor_sleep";
    public const string CURSOR_TXT_GIFT = "txt_cursor_gift";
    public const string CURSOR_TXT_ACCEPT = "txt_cursor_accept";
    public const string CURSOR_TXT_REFUSE = "txt_cursor_refuse";
    /// <summary>
    /// The tooltip list runs in the same order as the cursor list above it, which makes a missing
    /// or extra pair easy to spot when adding an action.
    /// </summary>
    public const string TOOLTIP_CURSOR_CRAFT = "txt_tooltip_cursor_craft";
    public const string TOOLTIP_CURSOR_DRINK = "txt_tooltip_cursor_drink";
    public const string TOOLTIP_CURSOR_EAT = "txt_tooltip_cursor_eat";
    public const string TOOLTIP_CURSOR_PLAY = "txt_tooltip_cursor_play";
    public const string TOOLTIP_CURSOR_WASH = "txt_tooltip_cursor_wash";
    public const string TOOLTIP_CURSOR_GEN = "txt_tooltip_cursor_use";
    public const string TOOLTIP_CURSOR_SPORT = "txt_tooltip_cursor_sport";
    public const string TOOLTIP_CURSOR_PAINT = "txt_tooltip_cursor_paint";
    public const string TOOLTIP_CURSOR_COOK = "txt_tooltip_cursor_cook";
    public const string TOOLTIP_CURSOR_MUSIC = "txt_tooltip_cursor_music";
    public const string TOOLTIP_CURSOR_PET = "txt_tooltip_cursor_pet";
    public const string TOOLTIP_CURSOR_WATER = "txt_tooltip_cursor_water";
    public const string TOOLTIP_CURSOR_SEW = "txt_tooltip_cursor_sew";
    public const string TOOLTIP_CURSOR_SELL = "txt_tooltip_cursor_sell";
    public const string TOOLTIP_CURSOR_TRASH = "txt_tooltip_cursor_trash";
    public const string TOOLTIP_CURSOR_CLEAN = "txt_tooltip_cursor_clean";
    public const string TOOLTIP_CURSOR_MOVE = "txt_tooltip_cursor_move";
    public const string TOOLTIP_CURSOR_REPAIR = "txt_tooltip_cursor_repair";
    public const string TOOLTIP_CURSOR_OPEN = "txt_tooltip_cursor_open";
    public const string TOOLTIP_CURSOR_STORE = "txt_tooltip_cursor_store";
    public const string TOOLTIP_CURSOR_ROTATE = "txt_tooltip_cursor_rotate";
    public const string TOOLTIP_CURSOR_SLEEP = "txt_tooltip_cursor_sleep";
    public const string TOOLTIP_CURSOR_GIFT = "txt_tooltip_cursor_gift";
    public const string TOOLTIP_CURSOR_ACCEPT = "txt_tooltip_cursor_accept";
    public const string TOOLTIP_CURSOR_REFUSE = "txt_tooltip_cursor_refuse";
    /// <summary>
    /// The shop button tooltips name each shop section; their suffixes mostly match the section
    /// names, though the furniture key drops the trailing "s".
    /// </summary>
    public const string TOOLTIP_BTN_SHOP_FEEDING = "txt_tooltip_btn_shop_feeding";
    public const string TOOLTIP_BTN_SHOP_CLOTHES = "txt_tooltip_btn_shop_clothes";
    public const string TOOLTIP_BTN_SHOP_HAIRSTYLE = "txt_tooltip_btn_shop_hairstyle";
    public const string TOOLTIP_BTN_SHOP_SURGERY = "txt_tooltip_btn_shop_surgery";
    public const string TOOLTIP_BTN_SHOP_FURNITURES = "txt_tooltip_btn_shop_furniture";
    public const string TOOLTIP_BTN_SHOP_KIT = "txt_tooltip_btn_shop_kit";
    public const string TOOLTIP_BTN_SHOP_SKILLS = "txt_tooltip_btn_shop_skills";
    public const string TOOLTIP_BTN_SHOP_WORKS = "txt_tooltip_btn_shop_works";
    public const string TOOLTIP_BTN_SHOP_MENINGREY = "txt_tooltip_btn_shop_meningrey";
    public const string TOOLTIP_BTN_SHOP_NEW = "txt_tooltip_btn_shop_new";
    public const string TOOLTIP_BTN_MAILBOX = "txt_tooltip_btn_mailbox";
    public const string TOOLTIP_BTN_MALL = "txt_tooltip_btn_mall";
    public const string TOOLTIP_BTN_LOVE = "txt_tooltip_btn_love";
    /// <summary>
    /// These tooltips cover the mood and hunger gauges and the invite action.
    /// </summary>
    public const string TOOLTIP_GAUGE_MOOD = "txt_tooltip_gauge_mood";
    public const string TOOLTIP_GAUGE_HUNGER = "txt_tooltip_gauge_hunger";
    public const string TOOLTIP_INVITE_BUDDY = "txt_tooltip_invite_buddy";
    public const string NEW_BUDDY_NAME = "txt_txt_new_buddy_name";
    /// <summary>
    /// This value is bracketed and has no prefix, so unlike its neighbours it does not have the
    /// shape of a text key; it is a literal token kept next to the keys.
    /// </summary>
    public const string PLAYER_REPLACE = "[player]";
    /// <summary>
    /// This key covers the friend-visit header; the tooltips after it cover the money, energy,
    /// experience and options header elements and the mission vignette.
    /// </summary>
    public const string HEADER_VISIT_FRIEND = "txt_visit_friend";
    public const string TOOLTIP_HEADER_MONEY = "txt_tooltip_header_money";
    public const string TOOLTIP_HEADER_ENERGY = "txt_tooltip_header_energy";
    public const string TOOLTIP_HEADER_XP = "txt_tooltip_header_xp";
    public const string TOOLTIP_HEADER_OPTION = "txt_tooltip_header_option";
    public const string TOOLTIP_VIGNETTE_MISSION = "txt_tooltip_vignette_mission";
    /// <summary>
    /// The options panel tooltips use the "option" segment in the value even though the constants
    /// say BTN.
    /// </summary>
    public const string TOOLTIP_BTN_RESOLUTION = "txt_tooltip_option_resolution";
    public const string TOOLTIP_BTN_FULLSCREEN = "txt_tooltip_option_fullscreen";
    public const string TOOLTIP_BTN_ZOOM_IN = "txt_tooltip_option_zoom_in";
    public const string TOOLTIP_BTN_ZOOM_OUT = "txt_tooltip_option_zoom_out";
    public const string TOOLTIP_BTN_SOUND = "txt_tooltip_option_sound";
    public const string TOOLTIP_BTN_MUSIC = "txt_tooltip_option_music";
    /// <summary>
    /// This key and the one after it are mail texts; a second mailbox warning key with a doubled
    /// prefix appears further down, and the two values are distinct keys.
    /// </summary>
    public const string MAIL_REQUEST_HELP = "txt_mail_request_help";
    public const string MAIL_WARNING_FULL = "txt_warning_mailbox";
    public const string MEN_IN_GREY_CONFIRM = "txt_men_in_grey_confirm";
    /// <summary>
    /// The loading step keys number their steps 0 to 12 inside the value itself, in the same order
    /// they are declared, from resources to complete; a new step placed between two others would
    /// need the following numbers shifted to keep that sequence.
    /// </summary>
    public const string LOADING_RESOURCES = "txt_loading_0_resources";
    public const string LOADING_PARAMETERS = "txt_loading_1_parameters";
    public const string LOADING_DISASTERS = "txt_loading_2_disasters";
    public const string LOADING_SCENARIOS = "txt_loading_3_scenarios";
    public const string LOADING_ITEMS = "txt_loading_4_items";
    public const string LOADING_ANIMATIONS = "txt_loading_5_animations";
    public const string LOADING_ACTIVITIES = "txt_loading_6_activities";
    public const string LOADING_SHOPS = "txt_loading_7_shops";
    public const string LOADING_MISSIONS = "txt_loading_8_missions";
    public const string LOADING_HUD = "txt_loading_9_hud";
    public const string LOADING_PLAYER = "txt_loading_10_player";
    public const string LOADING_BACKGROUND = "txt_loading_11_background";
    public const string LOADING_COMPLETE = "txt_loading_12_complete";
    /// <summary>
    /// Like the player token above, this is a bracketed token rather than a prefixed key.
    /// </summary>
    public const string VALUE_REPLACE = "[value]";
    /// <summary>
    /// The purchase outcome keys cover coin and love confirmations, delayed, failed and success;
    /// the success key's value names a finish title rather than "success".
    /// </summary>
    public const string PURCHASE_CONFIRM_COINS = "txt_confirm_purchase_coins";
    public const string PURCHASE_CONFIRM_LOVES = "txt_confirm_purchase_loves";
    public const string PURCHASE_DELAYED = "txt_purchase_delayed";
    public const string PURCHASE_FAILED = "txt_purchase_failed";
    public const string PURCHASE_SUCCESS = "txt_buy_finish_title";
    public const string NEED_ENERGY = "txt_txt_title_energy";
    /// <summary>
    /// The default social-post texts are prefixed DEFAULT in their constant names; invite and gift
    /// each have a title and a message key, while level-up has only a description.
    /// </summary>
    public const string DEFAULT_FACEBOOK_INVITE_TITLE = "txt_fb_invitefriend_title";
    public const string DEFAULT_FACEBOOK_INVITE_MESSAGE = "txt_fb_invitefriend_message";
    public const string DEFAULT_FACEBOOK_LEVEL_UP_DESC = "txt_default_level_up";
    public const string DEFAULT_FACEBOOK_GIFT_TITLE = "txt_fb_gift_title";
    public const string DEFAULT_FACEBOOK_GIFT_MESSAGE = "txt_fb_gift_message";
    /// <summary>
    /// Gift confirmations come in two forms: buy then gift, and gift an owned item.
    /// </summary>
    public const string CONFIRM_BUY_AND_GIFT = "txt_popup_buy_and_gift_item_confirm";
    public const string CONFIRM_GIFT = "txt_popup_gift_item_confirm";
    public const string DAILY_REWARD_TEXT = "txt_popup_daily_reward";
    /// <summary>
    /// These two item description keys differ only by the "premium" segment in the value.
    /// </summary>
    public const string OG_ITEM_DESCRIPTION_TEXT = "txt_og_item_description";
    public const string OG_ITEMPREMIUM_DESCRIPTION_TEXT = "txt_og_itempremium_description";
    /// <summary>
    /// The constant name is spelled POUP while the value reads "popup"; the value is what gets
    /// matched.
    /// </summary>
    public const string POUP_SHARE_VISIT_TITLE = "txt_popup_share_visit_title";
    public const string SPECIAL_OFFER = "txt_buy_promo_txt";
    public const string PNJ_CAPUCINE_NAME_KEY = "txt_neighbour_name";
    /// <summary>
    /// This value ends with an underscore, so it reads as a prefix rather than a full key:
    /// appending a suffix such as "3" gives "txt_pnj_name_3". The named key on the line above has
    /// no such suffix form.
    /// </summary>
    public const string PNJ_NAME_TXT_KEY = "txt_pnj_name_";
    public const string MAIL_MSG_ELEM_MISSION = "txt_mail_msg_elem_mission";
    public const string MAIL_WARNING = "txt_txt_warning_mailbox";
    public const string MAIL_NEW = "txt_txt_new_mailbox";
    /// <summary>
    /// This key covers the resync prompt for an inactive user, separate from the resync button and
    /// forced-resync error keys above.
    /// </summary>
    public const string INACTIVE_USER_RESYNCH = "txt_inactive_user_resynch";
    /// <summary>
    /// This array maps an item type position to its key. It holds 64 entries, so valid indexes run
    /// from 0 to 63: index 0 is the unknown type, 5 is door, 35 is hair and 63 is sport. Any index
    /// outside that range throws IndexOutOfRangeException. The position is the whole mapping, so
    /// inserting an entry shifts every key after it by one; new types belong at the end.
    /// </summary>
    public static readonly string[] ItemTypeTextIdType = new string[] { "txt_item_type_unknown", "txt_item_type_ground", "txt_item_type_wallpaper", "txt_item_type_wallObject", "txt_item_type_roomConstructionObj", "txt_item_type_door", "txt_item_type_bed", "txt_item_type_wardrobe", "txt_item_type_light", "txt_item_type_chair", "txt_item_type_sofa", "txt_item_type_table", "txt_item_type_desk", "txt_item_type_electro_hifi", "txt_item_type_fridge", "txt_item_type_sink", "txt_item_type_electromenager", "txt_item_type_divers_kitchen", "txt_item_type_shower", "txt_item_type_bathtub", "txt_item_type_toilets", "txt_item_type_divers_bathroom", "txt_item_type_wall_decorations", "txt_item_type_carpet", "txt_item_type_outside", "txt_item_type_plants", "txt_item_type_animals", "txt_item_type_divers_decorations", "txt_item_type_high_tech", "txt_item_type_games", "txt_item_type_balls", "txt_item_type_food", "txt_item_type_cave", "txt_item_type_other", "txt_item_type_disaster", "txt_item_type_hair", "txt_item_type_eye", "txt_item_type_face", "txt_item_type_nose", "txt_item_type_ear", "txt_item_type_mouth", "txt_item_type_beard", "txt_item_type_cloth_top", "txt_item_type_cloth_pants", "txt_item_type_shoes", "txt_item_type_accessory_head", "txt_item_type_hat", "txt_item_type_accessory_right_hand", "txt_item_type_accessory_left_hand", "txt_item_type_accessory_bust", "txt_item_type_accessory_back", "txt_item_type_accessory_right_foot", "txt_item_type_accessory_left_foot", "txt_item_type_tatoo", "txt_item_type_kit", "txt_item_type_room", "txt_item_type_waste_cloth", "txt_item_type_waste_food", "txt_item_type_waste_other", "txt_item_type_exterior", "txt_item_type_destroy", "txt_item_type_danse", "txt_item_type_music", "txt_item_type_sport" };
    /// <summary>
    /// This array maps a kit subcategory position to its key. It has 8 entries, indexes 0 to 7,
    /// from running at 0 to various at 7; index 8 or a negative index throws. As with the item type
    /// array, order is the mapping, and any code may overwrite an element, affecting every reader.
    /// </summary>
    public static readonly string[] KitSubcatTextId = new string[] { "txt_kit_sub_running", "txt_kit_sub_martial", "txt_kit_sub_lifting", "txt_kit_sub_writing", "txt_kit_sub_music", "txt_kit_sub_dance", "txt_kit_sub_fastfood", "txt_kit_sub_various" };
}
