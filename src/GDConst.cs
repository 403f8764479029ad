/*
 * Gathers the game-design constants used across the program: folder and asset names for design
 * data, log messages, the gauge, skill, evaluation and happiness enums, energy-pack prices and
 * product-estimation bounds. The description arrays and the nested counts are tied to the enums by
 * position, so an enum and its array must change together.
 */
using UnityEngine;

public static class GDConst
{
	#region "Key tags in data files"

	public const string ASSET_PATH = "Assets";
	public const string UNITY_RESOURCES_PATH = "Resources";
	public const string GD_FOLDER_NAME = "GameDesign";
	public const string BEHAVIORS_SETTINGS_FOLDER_NAME = "BehaviorsSettings";
	public const string BEHAVIORS_RULES_FOLDER_NAME = "rules";
	public const string BEHAVIORS_PARAMS_FOLDER_NAME = "params";
	public const string RULE_ASSET_NAME = "rule";
	public const string PARAMS_ASSET_NAME = "params";
	public const string GDDATA_ASSET_NAME = "GDData";
	public const string SKILLCURVE_ASSET_NAME = "GDSkillCurve";
	
	#endregion

	#region "Error messages"
	
	public const string MESSAGE_GD_DATA_FOUND = "GD data found and loaded.";
	public const string MESSAGE_NO_GD_DATA_FOUND = "No GD data found. Creating a new one.";
	public const string MESSAGE_GD_DATA_SAVED = "GD data saved.";

	#endregion
	#region "Bonhomme's gauges"

	/// <summary>
	/// NB_GAUGE stays last because its value, 5, is the number of real gauges and feeds
	/// GD.GAUGE_COUNT, so new gauges go before it.
	/// </summary>
	public enum GAUGES	{ HAPPINESS, ENERGY, HUNGER, SICKNESS, CLEANNESS, NB_GAUGE };

	#endregion


	public const int VALUE_MIN_SOUND_ALERT_HUNGER_HAPPINESS = 10;
	
	// number of seconds per day required
	public const double DAY_CHANGE_TIME_FACTOR				= 3600.0;
	public const double TIMER_MISSION_TIME_FACTOR			= 1.0;

	/// <summary>
	/// Each price pairs with the COUNT constant of the same number; per unit, pack 1 costs 100 and
	/// pack 4 costs 80.
	/// </summary>
	public const int PRICE_ENERGY_PACK_1_PRICE				= 100;
	public const int PRICE_ENERGY_PACK_2_PRICE				= 200;
	public const int PRICE_ENERGY_PACK_3_PRICE				= 450;
	public const int PRICE_ENERGY_PACK_4_PRICE				= 800;

	public const int PRICE_ENERGY_PACK_1_COUNT				= 1;
	public const int PRICE_ENERGY_PACK_2_COUNT				= 2;
	public const int PRICE_ENERGY_PACK_3_COUNT				= 5;
	public const int PRICE_ENERGY_PACK_4_COUNT				= 10;

	public const int MAX_MAIL = 100;
	public const int CLOSE_OUTSIDE = 0;
	/// <summary>
	/// Indexed by GAUGES value: five entries, one per gauge before NB_GAUGE, in the same order.
	/// </summary>
	public static string[] gaugesDescription =
	{
		"Bonheur", "Energie", "Faim", "Maladie", "Propreté"
	};
	/// <summary>
	/// Indexed by SKILLS value; its eight entries match SKILLS_COUNT, and
	/// skillsDescriptionHoneyTracks keeps the same order.
	/// </summary>
	public static string[] skillsDescription =
	{
		"Sport", "Bricolage", "Art", "Nature", "Proprete", "Cuisine", "Fashion", "Ingenieurie"
	};

	public static string[] skillsDescriptionHoneyTracks =
	{
		"Sport", "DIY", "Art", "Nature", "Cleanliness", "Cooking", "Fashion", "Intelligence"
	};

	public enum EVALUATION {
		DISLIKE,
		LIKE,
		WONDERFULL
	};
	public static int PRODUCT_ESTIMATION_MIN = -3; // must be the same as in perl script Craft. 
	public static int PRODUCT_ESTIMATION_MAX = 3; // must be the same as in perl script Craft.
	/// <summary>
	/// Count of values from MIN to MAX inclusive, 3 - (-3) + 1 = 7, computed once when the class
	/// initializes.
	/// </summary>
	public static int PRODUCT_ESTIMATION_RANGE = PRODUCT_ESTIMATION_MAX - PRODUCT_ESTIMATION_MIN + 1;
	public static int ESTIMATION_COUNT_MAX = 170; // must be the same as in perl script Craft. 


	#region "Happiness states definitions"

	public enum HAPPINESS_STATE	{ GREEN, ORANGE, RED };
	
	#endregion

	#region "Get dressed action"
	public enum GET_DRESSED_RESULT { FAIL, SUCCESS };	
	#endregion

	#region "Skills definitions"
	
	public enum SKILLS	{ SPORT, BRICOLAGE, ART, NATURE, CLEANNESS, COOK, FASHION, INGENOUS, NB_SKILLS };
	
	#endregion

	#region "Counts"
	/// <summary>Array sizes of the player's gauges and skills.</summary>
	public static class GD
	{
		public const int GAUGE_COUNT = (int)GAUGES.NB_GAUGE;
		public const int SKILLS_COUNT = (int)SKILLS.NB_SKILLS;
	}
	#endregion
}
