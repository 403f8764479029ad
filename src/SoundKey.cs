/*
 * Holds string keys for music and sound effects, grouped by game area: music, journal, inventory,
 * interface, mailbox and options, shop menus, bonuses, cleaning, disasters and pixies. Every
 * member is a public const string, so each value is copied into calling code at compile time and a
 * change needs those callers rebuilt. The class has no state and no methods. Several keys share
 * one value, so different constant names can resolve to the same sound.
 */
using UnityEngine;

public class SoundKey
{
    // ------------------------------------------------------
    // Musics
    // ------------------------------------------------------

    public const string MUSIC_MAIN_THEME        = "mpm";
    /// <summary>
    /// Callers match on these exact values, so renaming a sound means changing the value here; the
    /// constant names can stay as they are.
    /// </summary>
    public const string MUSIC_CAVE              = "music_cave";
    public const string MUSIC_WARDROBE          = "music_wardrobe";
    public const string MUSIC_FRIDGE            = "music_fridge";

	// ------------------------------------------------------
	// Journal
	// ------------------------------------------------------
	
	public const string NEW_MISSION             = "new_mission";
	/// <summary>
	/// Journal keys for missions, objectives and achievement items; each value in this group is
	/// distinct.
	/// </summary>
	public const string NEW_SOAP                = "new_soap";
	public const string OBJECTIVE_VALIDATE      = "objective_validate";
	public const string MISSION_SUCCESS         = "mission_success";
	public const string MISSION_FAIL            = "mission_fail";
	public const string MISSION_TIME_UP         = "mission_time_up";
	public const string ACHIEVEMENT_ITEM_VALIDATE   = "achievement_item_validate";

	// ------------------------------------------------------
	// Inventory
	// ------------------------------------------------------
	
	public const string TRASH_OBJECT            = "trash_object";
	/// <summary>
	/// Selling and trashing use separate keys, so each can be given its own sound.
	/// </summary>
	public const string SELL_OBJECT             = "sell_object";
	
	/// <summary>
	/// These storage keys are separate from OPEN_FRIDGE and OPEN_CAVE in the interface group below.
	/// </summary>
	public const string PUT_IN_FRIDGE           = "put_in_fridge";
	public const string PUT_IN_CAVE             = "put_in_cave";

    // ------------------------------------------------------
    // UI
    // ------------------------------------------------------

    public const string OPEN_SELECTION_WHEEL    = "open_selection_wheel";
    public const string PM_OPEN_DOOR            = "pm_open_door";
    public const string OPEN_CAVE               = "open_cave";
    public const string OPEN_WARDROBE           = "open_wardrobe";
    public const string OPEN_FRIDGE             = "open_fridge";

    /// <summary>
    /// Three press keys and one release key. The press values use the spelling clic while CLICK_UP
    /// holds click, so callers should use the constants rather than retype the strings.
    /// </summary>
    public const string CLICK_DOWN_1            = "clic_validation";
    public const string CLICK_DOWN_2            = "clic_validation2";
    public const string CLICK_DOWN_3            = "clic_validation3";
    public const string CLICK_UP                = "click";

    // ------------------------------------------------------
    // UI - Mailbox & Options
    // ------------------------------------------------------

    public const string OPEN_MAILBOX            = "open_mailbox";
    public const string SEND_MAIL               = "send_mail";
    /// <summary>
    /// The value ends in buttons although the constant name is singular; only the value reaches
    /// callers.
    /// </summary>
    public const string OPTION_BUTTON           = "option_buttons";

    // ------------------------------------------------------
    // UI - Buy list menu
    // ------------------------------------------------------
    public const string OPEN_SHOP_LIST          = "open_shop_list";
    public const string CLOSE_CIRCLE_SHOP       = "close_circle_shop";

    // ------------------------------------------------------
    // UI - shop menu food
    // ------------------------------------------------------
    public const string MUSIC_SHOP_FOOD     = "music_shop_food";
    /// <summary>
    /// Food menu keys. The cloth, hair and surgery groups below reuse these four values, so editing
    /// one here changes those menus as well.
    /// </summary>
    public const string BUY_FOOD            = "buy_food";
    public const string GIVE_FOOD           = "give_food";
    public const string ONGLETS_FOOD        = "onglets_food";

    // ------------------------------------------------------
    // UI - shop menu cloth
    // ------------------------------------------------------
    public const string MUSIC_SHOP_CLOTH    = "music_shop_food";
    /// <summary>
    /// These values are all copied from the food group, and no cloth key has a value of its own.
    /// </summary>
    public const string BUY_CLOTH           = "buy_food";
    public const string ONGLETS_CLOTH       = "give_food";
    public const string GIVE_CLOTH          = "onglets_food";

	/// <summary>
	/// DOOR_SHOP has its own value, unlike the menu keys around it.
	/// </summary>
	public const string DOOR_SHOP			= "door_shop";

    // ------------------------------------------------------
    // UI - shop menu hair
    // ------------------------------------------------------
    public const string MUSIC_SHOP_HAIR     = "music_shop_food";
    /// <summary>
    /// The hair keys reuse the food values in the same way as the cloth keys.
    /// </summary>
    public const string BUY_HAIRCUT           = "buy_food";
    public const string COLOR_HAIR           = "give_food";
    public const string ONGLETS_HAIR        = "onglets_food";

    // ------------------------------------------------------
    // UI - shop menu surgery
    // ------------------------------------------------------
    public const string MUSIC_SHOP_SURGERY     = "music_shop_food";
    /// <summary>
    /// The surgery keys reuse the food values as well.
    /// </summary>
    public const string BUY_SURGERY           = "buy_food";
    public const string COLOR_SURGERY           = "give_food";
    public const string ONGLETS_SURGERY        = "onglets_food";

    // ------------------------------------------------------
    // UI - shop
    // ------------------------------------------------------
    public const string BUY_FURNITURE          = "buy_furniture";
    /// <summary>
    /// The value is buy_room, not a spelling of the constant name.
    /// </summary>
    public const string BUY_NEW_ROOM           = "buy_room";
    public const string CLONG = "clong";

    public const string USE_IM_SO_IN_LOVE   = "use_im_so_in_love";
    
    public const string MORE_VIRTUAL_MONEY  = "more_virtual_money";

    // ------------------------------------------------------
    // Bonus-Malus
    // ------------------------------------------------------

	public const string POP_ELEMENTS              	= "pop_elements";
	/// <summary>
	/// The appearance values use other words than their constant names: POP_XP holds pop_blue_star
	/// and POP_CREDIT holds coin_pop_up.
	/// </summary>
	public const string POP_XP              		= "pop_blue_star";
	public const string POP_SKILL              		= "competence_pop_up";
	public const string POP_CREDIT              	= "coin_pop_up";

	public const string GET_POP_XP              	= "get_blue_star";
	public const string GET_POP_MONEY              	= "get_coin";
	public const string GET_POP_SKILL              	= "get_competence";
	public const string GET_POP_LOVE              	= "get_love";
	public const string GET_POP_ENERGY              = "get_energy";
	/// <summary>
	/// Shares the value of POP_ELEMENTS, so both keys name one sound.
	/// </summary>
	public const string GET_POP_DEFAULT 			= "pop_elements";

	/// <summary>
	/// This value carries the music_ prefix used by the music keys at the top.
	/// </summary>
	public const string GAIN_LEVEL                  = "music_gain_level";

    // ------------------------------------------------------
    // Cleaning
    // ------------------------------------------------------

    public const string CLEAN_WASTE         = "clean_waste";
    public const string GARBAGE_PICK_UP     = "garbage_pick_up";
    /// <summary>
    /// The value has an underscore between pick and up that the constant name lacks.
    /// </summary>
    public const string CLOTHES_PICKUP      = "clothes_pick_up";

    // ------------------------------------------------------
    // Disaster
    // ------------------------------------------------------
    
    public const string EVENT_BUGS              = "event_bugs";
    /// <summary>
    /// Each disaster has a base event key plus a second key with the same event_ prefix.
    /// </summary>
    public const string EVENT_BUGS_SMASH        = "event_bugs_smash";
    
    public const string EVENT_FIRE              = "event_fire";
    public const string EVENT_FIRE_FIGHT        = "event_fire_fight";
    
    public const string EVENT_FLOOD             = "event_flood";
    public const string EVENT_FLOOD_SPONGE      = "event_flood_sponge";
    
    // ------------------------------------------------------
    // Pixies
    // ------------------------------------------------------
    
    public const string PIXIE_POP_UP            = "pixie_pop-up";
}
