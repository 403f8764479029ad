/*
 * Holds the game-design tuning values in one lazily created ScriptableObject and fills them from
 * an XML sheet. The coroutine Deserialize() fetches the sheet through the object factory's XML
 * loader, unzips and parses it, and hands the root node to Deserialize(XMLNode). That method
 * routes each child by tag: scalar values go to ReadParam, lists and arrays to ReadParamList, and
 * interface animations, learning pools, nature bonuses and love boxes to their own readers. Each
 * reader matches the child's "name" attribute against the TAG_ constants and writes the matching
 * public field, so an unmatched name is ignored and a field absent from the sheet keeps its
 * initializer. After loading, the skill curve comes from a resource or is rebuilt linearly from
 * StageSkill and skillsMax. The other methods derive values from the loaded tables: love box
 * draws, estimation weights, skill stages, item slices, gauge maxima, fun limits and the pnj list.
 */
using UnityEngine;
using System;
using MelviFen.Unity;
using System.Collections;
using System.IO;
using ICSharpCode.SharpZipLib.GZip;
using System.Collections.Generic;
using System.Globalization;

using FileAccess = System.IO.FileAccess;
using IEnumerator = System.Collections.IEnumerator;


/// <summary>
/// Reached through the static instance property; its public fields are what game code reads, and
/// its private TAG_ constants are the "name" attribute values that the readers compare against in
/// their switch statements.
/// </summary>
[System.Serializable]
public class GDModel : UnityEngine.ScriptableObject
{
	protected const float DEFAULT_CURVE_TIME = 60.0f;

	//-----------------------------------------------------------------
	// gd tags (xml files)

	// pnj
	[UnityEngine.SerializeField]
	private const string TAG_PNJ_INFO_LIST = "PnjInfoList";

	// priceSell
	private const string TAG_PRICESELL_USURYFACTOR            = "priceSell_UsuryFactor";
	/// <summary>
	/// Every TAG_ string must stay equal to the "name" attribute used in the sheet; if one is
	/// renamed on either side, its field silently keeps its default because the readers skip names
	/// they do not match.
	/// </summary>
	private const string TAG_PRICESELL_DIRTFACTOR             = "priceSell_DirtFactor";
	private const string TAG_PRICESELL_BADCONDITION_LIMIT     = "priceSell_BadCondition_limit";
	private const string TAG_PRICESELL_BADCONDITION_MAXPRICE  = "priceSell_BadCondition_MaxPrice";

	private const string TAG_PRICECOINLEVELFACTOR             = "priceCoinLevelFactor";
	private const string TAG_PRICELOVELEVELFACTOR             = "priceLoveLevelFactor";
	private const string TAG_PRICEPREMIUMFACTOR               = "pricePremiumFactor";
	private const string TAG_PRICESKILLBONUSFACTOR            = "priceSkillBonusFactor";
	private const string TAG_GAMETIMEFACTOR                   = "gameTimeFactor";
	private const string TAG_TOOLTIP_DESEAPEAR                = "tooltipDeseapear";
    private const string TAG_TOOLTIP_APPEAR                   = "tooltipAppear";
    private const string TAG_PAUSE_OUT_FOCUS				  = "timePauseOutFocus";
	private const string TAG_PAUSE_INACTIVE_USER              = "timePauseInactiveUser";
	private const string TAG_GAMETIMEFACTOR_LOGOUT            = "gameTimeFactorLogOut";
	private const string TAG_DIRTFACTOR_LOGOUT                = "dirtFactorLogOut";
	private const string TAG_USURYFACTOR_LOGOUT               = "usuryFactorLogOut";
	private const string TAG_USURY_STOCKFACTOR                = "usuryStockFactor";
	private const string TAG_DIRT_STOCKFACTOR                 = "dirtStockFactor";
	private const string TAG_DIRT_TIME_FACTOR                 = "dirtTimeFactor";
	private const string TAG_USURY_TIME_FACTOR                = "usuryTimeFactor";
	private const string TAG_XP_TABLE                         = "xpTable";
	private const string TAG_ITEMS_SLICES					  = "itemsSlices";
	private const string TAG_TIMEDAYCHANGETAG                 = "timeDayChange";
	private const string TAG_MISSIONCOUNTMAX                  = "missionCountMax";
	private const string TAG_MISSIONTYPEMAXCOUNTLIST          = "missionTypeMaxCountList";
	private const string TAG_MISSION_IS_PAY_OBJECTVE_ENABLED   = "missionIsPayObjectiveEnabled";
	private const string TAG_RNDMISSION_TIMEBEFORENEW         = "rndMission_timeBeforeNew";
	private const string TAG_RNDMISSION_VIGNETTECOUNTMINFORNEW = "rndMission_vignetteCountMinForNew";
	private const string TAG_MISSION_START_TUTO               = "startTuto";
    private const string TAG_ITEM_CARDBOX					  = "cardbox_item";
	private const string TAG_DECISIONDURATIONTAG              = "decisionDuration";

	/// <summary>
	/// These three gauge tags, and the three evolution tags below, are list entries read by index
	/// into the fixed five-slot gauge arrays, not scalar params.
	/// </summary>
	private const string TAG_GAUGESMAX                  = "gaugesMax";
	private const string TAG_GAUGESMAXFINAL             = "gaugesMaxFinal";
	private const string TAG_GAUGESLEVELUPMAXUPGRADE    = "gaugesLevelUpMaxUpgrade";

	private const string TAG_GAUGESEVOFREQUENCY         = "gaugesEvoFrequency";
	private const string TAG_GAUGESEVOVALUE				= "gaugesEvoValue";
	private const string TAG_GAUGESSPARK				= "gaugesSpark";
	
	/// <summary>
	/// GetGaugeMax applies this cap after the per-gauge final cap, so no computed gauge maximum
	/// exceeds it even if gaugesMaxFinal holds a larger number.
	/// </summary>
	public const uint	gaugesMaxFinalMax				= 255;
	// instead of uint.MaxValue since it is represented by the byte type in DB

	private const string TAG_MOOD_RED_MAX               = "gaugeMoodRedMax";
	private const string TAG_MOOD_ORANGE_MAX            = "gaugeMoodOrangeMax";
	private const string TAG_ITEM_WANTED_FOOD_CHANCE    = "itemWantedFoodChance";

	private const string TAG_INLOVEPOINTSMAX            = "inLovePointsMax";
	private const string TAG_INLOVEDURATION             = "inLoveDuration";
	private const string TAG_SKILLSMAX                  = "skillsMax";
	private const string TAG_SKILLSSTAGE			    = "stageskills";
	private const string TAG_ENERGIE_PER_STAGE			= "energyperstage";
	public const int    NB_POINT_PER_LEVEL              = 3;

	private const string TAG_QUALITY_MIN_STAGE			= "qualitymin";
	private const string TAG_STAGE_QUALITY_MIN			= "qualityminstage";
	private const string TAG_PREMIUM_INGENIOUS			= "premiumingenous";
	private const string TAG_BORED_GETBOREDDURATION     = "boredDuration";
	private const string TAG_BORED_HAPPINNESSLOSSFREQUENCY = "boredHappinnessLossFrequency";
    private const string TAG_BORED_CLICK                    = "bored_click";	


	private const string TAG_HURT_SKILLPENALTYRATIO     = "hurt_skillPenaltyRatio";
	private const string TAG_HURT_DURATION              = "hurt_duration";
	private const string TAG_HURT_AMBULANCEPRICE        = "hurt_ambulancePrice";	
	private const string TAG_SICK_CLEANLIMITTIME        = "sick_cleanLimitTime";
	private const string TAG_SICK_DIRTYSICKNESSGAINFREQUENCY = "sick_dirtySicknessGainFrequency";
	private const string TAG_SICK_UNCHANGELIMITTIME     = "sick_unChangeLimitTime";
	private const string TAG_SICK_UNCHANGESICKNESSGAINFREQUENCY = "sick_unChangeSicknessGainFrequency";
	private const string TAG_SICK_SLEEPINGDRESSEDSICKNESSGAINFREQUENCY = "sick_sleepingDressedSicknessGainFrequency";
	private const string TAG_SICK_HUNGRYSICKNESSGAINFREQUENCY = "sick_hungrySicknessGainFrequency";
	private const string TAG_HUNGRY_SKINFREQUENCY		= "hungry_skinFrequency";
	
	private const string TAG_DIRTYCLOTH_CLEANGAUGEVALUE = "dirtyClothValue_cleanGaugeValue";
	private const string TAG_DIRTYHAIRBEARD_CLEANGAUGEVALUE = "dirtyHairBeard_cleanGaugeValue";

	private const string TAG_MAX_DIRTYHAIRBEARD_CLEANGAUGEVALUE = "maxDirtyHairBeard_cleanGaugeValue";
	private const string TAG_FLIE_CLEANGAUGEVALUE 		= "flies_cleanGaugeValue";
	private const string TAG_SICK_DOCTORPRICE           = "sick_doctorPrice";	
	private const string TAG_SICK_DURATION              = "sick_duration";
	private const string TAG_SICK_ENERGY_LOSS_FACTOR   = "sick_energyLossFactor";
	private const string TAG_REFUSEHAPPINNESMALUS       = "refuseHappinnesMalus";
	private const string TAG_ABORTHAPPINNESMALUS        = "abortHappinnesMalus";
	private const string TAG_BONUSKITFACTOR             = "bonusKitFactor";
	private const string TAG_BONUSPMRENTEDFACTOR            = "bonusPMRentedFactor";
	private const string TAG_BONUSPMFRIENDFACTOR            = "bonusPMFriendFactor";
	private const string TAG_MALUSDIRTFACTOR            = "malusDirtFactor";
	private const string TAG_MALUSUSURYFACTOR           = "malusUsuryFactor";
	private const string TAG_ACTIVITYSKILLGAIN          = "activitySkillGain";
	private const string TAG_FUN_ITEM_USE_LIMIT_BASE	= "fun_item_use_limit_base";
	private const string TAG_FUN_ITEM_USE_LIMIT_MAX		= "fun_item_use_limit_max";
	private const string TAG_FUN_ITEM_USE_LIMIT_LEVEL_GAIN= "fun_item_use_limit_level_Gain";
	private const string TAG_FUN_HAPPINESS_GAIN_FREQUENCY= "fun_happiness_gain_frequency";
	private const string TAG_FUN_HAPPINESS_GAIN_BASE	= "fun_happiness_gain_base";
	private const string TAG_FUN_HAPPINESS_GAIN_MAX		= "fun_happiness_gain_max";
	private const string TAG_FUN_HAPPINESS_GAIN_LEVEL_GAIN= "fun_happiness_gain_level_Gain";
	private const string TAG_SLEEPLEVEL_MALUS_ITEMTYPE  = "sleepLevel_Malus_ItemType";
	private const string TAG_SLEEPLEVEL_BONUS_PREMIUM_BASE  = "sleepLevel_Bonus_Premium_Base";
	private const string TAG_SLEEPLEVEL_BONUS_PREMIUM_LEVELFACTOR  = "sleepLevel_Bonus_Premium_LevelFactor";
	private const string TAG_SLEEPLEVEL_MALUS_USURY     = "sleepLevel_Malus_Usury";
	private const string TAG_SLEEPLEVEL_MALUS_DIRT      = "sleepLevel_Malus_Dirt";
	private const string TAG_SLEEP_DURATION_MAX      = "sleep_Duration_Max";
	private const string TAG_SLEEP_DURATION_MIN      = "sleep_Duration_Min";
	private const string TAG_SLEEP_CURVE_FACTOR      = "sleep_Curve_Factor";
	private const string TAG_SLEEP_FREQUENCY_MIN      = "sleep_Frequency_Min";

	private const string TAG_PRODUCTESTIMATIONWEIGHTLIST= "productEstimationWeightList";
	private const string TAG_PRODUCTESTIMATIONMAXLIST   = "productEstimationMaxList";
	private const string TAG_ESTIMATIONDISLIKEGAIN      = "estimationDislikeGain";
	private const string TAG_ESTIMATIONLIKEGAIN         = "estimationLikeGain";
	private const string TAG_ESTIMATIONWONDERFULLGAIN   = "estimationWonderfullGain";
	private const string TAG_ESTIMATIONCHANCE           = "estimationChance";

	private const string TAG_ACTIVITY_LEARNING_POOL     = "activity_learning";
	private const string TAG_ITEM_LEARNING_POOL         = "item_learning";
	private const string TAG_CLOTH_LEARNING_POOL        = "cloth_learning";

	private const string TAG_VIEWDISTANCE               = "viewDistance";
	private const string TAG_USURYMINTOREPAIR           = "usuryMinToRepair";
	private const string TAG_DIRTMINTOCLEAN             = "dirtMinToClean";
	private const string TAG_PRICE_COLOR_EYES           = "colorEyePrice";
	private const string TAG_PRICE_COLOR_HAIR           = "colorHairPrice";
	private const string TAG_PRICE_COLOR_SKIN           = "colorSkinPrice";
	
	private const string TAG_WEIGHTBASE                 = "weightBase";
	private const string TAG_WEIGTHMAX                  = "weigthMax";
	private const string TAG_VWEIGTHMIN                 = "weigthMin";

	private const string TAG_WEIGTHMAXONCREATEE         = "weigthMaxOnCreate";
	private const string TAG_WEIGTHMINONCREATE          = "weigthMinOnCreate";
	
	private const string TAG_HUNGRYSHAPERATIO           = "HungryShapeRatio";
	private const string TAG_STRENGTHLOSSFREQUENCY      = "strengthLossFrequency";
	
	private const string TAG_FATHEAD_RATIO              = "fatHeadRatio";

	private const string TAG_MISSEDDEFAULTPAINTING      = "missedDefaultPainting";
	private const string TAG_HATHURTITEMID      = "hatHurtItemId";
	private const string TAG_DEFAULTTOP                 = "defaultTop";
	private const string TAG_DEFAULTPANTS               = "defaultPants";
	private const string TAG_DEFAULTSHOES               = "defaultShoes";

    private const string TAG_STARTTOP                   = "startTop";
    private const string TAG_STARTPANTS                 = "startPants";
    private const string TAG_STARTSHOES                 = "startShoes";

    private const string TAG_MISSEDDEFAULTSLIP          = "missedDefaultSlip";
	private const string TAG_MISSEDDEFAULTSHORT         = "missedDefaultShort";
	private const string TAG_MISSEDDEFAULTPANT          = "missedDefaultPant";
	private const string TAG_MISSEDDEFAULTTOP           = "missedDefaultTop";
	private const string TAG_MISSEDDEFAULTHAT           = "missedDefaultHat";
	private const string TAG_MISSEDDEFAULTSHOES         = "missedDefaultShoes";
	
	private const string TAG_DIRTYTOP                   = "dirtyTop";
	private const string TAG_DIRTY_SHOES                 = "dirtyShoes";
	private const string TAG_DIRTY_LEGS                 = "dirtyLegs";	
	private const string TAG_DIRTY_SLIP                 = "dirtySlip";	
	private const string TAG_BRONZE_KIT                 = "kitBronze";
	private const string TAG_SILVER_KIT                 = "kitSilver";
	private const string TAG_GOLD_KIT                   = "kitGold";
	
	private const string TAG_WASTE_SPAWNFREQUENCY       = "waste_SpawnFrequency";
	private const string TAG_WASTE_CHANCETOSPAWN        = "waste_ChanceToSpawn";
	private const string TAG_WASTE_DISTANCEMAXTOSPAWN   = "waste_DistanceMaxToSpawn";

	// special anims
	private const string TAG_ANIMHURT_TAGLIST				= "animHurt_TagList";
	private const string TAG_ANIMEAT_TAG					= "animEat_Tag";
	private const string TAG_ANIMINTRO_TAG					= "animIntro_Tag";
	
	private const string TAG_ANIMSTAND_TAG					= "animStand_Tag";
	private const string TAG_ANIMSTAND_DURATIONMIN			= "animStand_durationMin";
	private const string TAG_ANIMSTAND_DURATIONMAX			= "animStand_durationMax";
	private const string TAG_ANIMSTAND_SPECIALTAGLIST		= "animStand_SpecialTagList";
	private const string TAG_ANIMSTAND_SPECIALWEIGHTLIST	= "animStand_SpecialWeightList";
	
	private const string TAG_ANIMLOAD_TAG					= "animLoad_Tag";
	private const string TAG_ANIMINLOVE_TAG					= "animInLove_Tag";
	
    private const string TAG_ANIMDISASTER_TAG				= "animDisaster_Tag";
    private const string TAG_ANIMBORED_TAG					= "animBored_Tag";
    private const string TAG_ANIMSICK_TAG					= "animSick_Tag";
	private const string TAG_ANIMANGRY_TAG					= "animAngry_Tag";

    private const string TAG_ANIMGRABLOOP_TAG				= "animGrabLoop_Tag";
	private const string TAG_ANIMGRABLOOPSICK_TAG	        = "animGrabLoopSick_Tag";
    private const string TAG_ANIMGRABEND_TAG				= "animGrabEnd_Tag";
	private const string TAG_ANIMGRABENDSICK_TAG	        = "animGrabEndSick_Tag";
	
	private const string TAG_ANIMPOUF_TAG					= "animPouf_Tag";
	private const string TAG_ANIMPOUF_REAPPEAR_TAG			= "animPouf_reappear_Tag";

	private const string TAG_ANIMNO_TAG						= "animNo_Tag";
	private const string TAG_ANIMHAPPY_TAG					= "animHappy_Tag";

	private const string TAG_MOVE_ANIMTAGLIST				= "move_animTagList";
	private const string TAG_MOVE_SPEEDLIST					= "move_SpeedList";
	
	private const string TAG_FRIEND_WASTEMIN                = "friend_wasteMin";
	private const string TAG_FRIEND_WASTEMAX                = "friend_wasteMax";
	private const string TAG_FRIEND_CLEAN_TYPE_GAIN		    = "friend_cleanTypeGain";
	private const string TAG_FRIEND_CLEAN_GAIN              = "friend_cleanGain";
	private const string TAG_FRIEND_CLEAN_TYPE_GAIN_FINAL   = "friend_cleanTypeGainFinal";
	private const string TAG_FRIEND_CLEAN_GAIN_FINAL        = "friend_cleanGainFinal";
	private const string TAG_FRIEND_CLEAN_GAIN_FINAL_MAX    = "friend_CleanGainFinalMax";
	private const string TAG_FRIEND_TIME_BETWEEN_GIFT       = "timeBetweenGift";
	
	private const string TAG_ROOM_BONUS_DURATION_FRIEND_GAIN	= "room_bonusDurationFriend";

	private const string TAG_MAIL_BOX_COUNT_MAX             = "mailBoxCountMax";
	private const string TAG_MAIL_EXPIRE_DURATION           = "mailExpireDuration";
	
	private const string TAG_RECO_RESET_MAX_DAYS            = "reco_reset_max_days";
	private const string TAG_RECO_WASTEFREQUENCY            = "reco_wasteFrequency";
	private const string TAG_RECO_RECO_DISASTERDISTANCE     = "reco_disasterDistance";

	private const string TAG_PRICE_MEN_IN_GREY              = "menInGrey";
	private const string TAG_MISSION_AFTER_MEN_IN_GREY      = "missionAfterMenInGrey";
	private const string TAG_GAIN_PER_MINUTES_ROOM          = "gainPerMinutesRoom";
	
	//7 : interaction with character in grab sick state
	private const string TAG_GRABSICKDURATION               = "grabSickDuration";
	private const string TAG_GRABSICKTIME                   = "grabSickTime";
	
	//7 : interaction cleanButton_DirtPrice count minimum and price for clean up button
	private const string TAG_CLEANBUTTON_WASTECOUNTMIN      = "cleanButton_WasteCountMin";
	private const string TAG_CLEANBUTTON_DIRTCOUNTMIN       = "cleanButton_DirtCountMin";
	private const string TAG_CLEANBUTTON_MIN_PRICE          = "cleanButton_MinPrice";
	private const string TAG_CLEANBUTTON_MAX_PRICE          = "cleanButton_MaxPrice";
	private const string TAG_CLEANBUTTON_WASTE_PRICE        = "cleanButton_WastePrice";
	private const string TAG_CLEANBUTTON_DIRT_PRICE         = "cleanButton_DirtPrice";
	
	//N° GD Values tag
	private const string TAG_NATURE_BONUS                   = "natureBonus";
	private const string TAG_LOVE_BOX                       = "loveBox";
	private const string TAG_LOVEBOX_DATA                   = "loveBoxData";
	private const string TAG_LOVEBOX_PERCENT                = "percent";	// dynamically computed form weights (see updateLoveBoxPercentFromWeight function)
	private const string TAG_LOVEBOX_WEIGHT                 = "weight";
	private const string TAG_LOVEBOX_ITEMMODELID            = "itemModelId";
	
	//graph parameter
	private const string TAG_ITEM_USURY_GOOD_LIMIT 			= "item_graph_usury_good_limit";
	private const string TAG_ITEM_USURY_BROKEN_LIMIT 		= "item_graph_usury_broken_limit";
	private const string TAG_ITEM_DIRT_LIMIT 				= "item_graph_dirt_limit";
	
	//-----------------------------------------------------------------
	// gd values
	
	// prices
	public float  priceSell_UsuryFactor;
	public float  priceSell_DirtFactor;
	public float  priceSell_BadCondition_limit;
	/// <summary>
	/// Stays -1 when the sheet has no priceSell_BadCondition_MaxPrice entry; the sheet value is
	/// read as a whole number.
	/// </summary>
	public int    priceSell_BadCondition_MaxPrice = -1;

	/// <summary>
	/// The setter clamps negatives to 0, so assigning -3 stores 0; ReadParam writes the backing
	/// field directly, so a negative value from the sheet is kept as it is.
	/// </summary>
	public float priceCoinLevelFactor
	{
		get { return m_priceCoinLevelFactor;}
		set	{ m_priceCoinLevelFactor = Mathf.Max(0f, value);}
	}
	private float m_priceCoinLevelFactor               = 10f;

	public float priceLoveLevelFactor
	{
		get { return m_priceLoveLevelFactor;}
		set	{ m_priceLoveLevelFactor = Mathf.Max(0f, value);}
	}
	private float m_priceLoveLevelFactor               = 0.5f;

	public float  pricePremiumFactor
	{
		get { return m_pricePremiumFactor;}
		set	{ m_pricePremiumFactor = Mathf.Max(0f, value);}
	}
	private float m_pricePremiumFactor                 = 0f;

	public float  priceSkillBonusFactor
	{
		get { return m_priceSkillBonusFactor;}
		set	{ m_priceSkillBonusFactor = Mathf.Max(0f, value);}
	}
	private float m_priceSkillBonusFactor              = 0f;

	// mission
	public int  missionVignettesCountMax               = 5;
	public bool missionIsPayObjectiveEnabled            = true;
	
	public float  timePauseOutFocus					    = 10f;
	public float  timePauseInactiveUser				    = 30f;
	public float  gameTimeFactor;
	public float  gameTimeFactorLogOut					= 1f;

	public float  usuryTimeFactorLogOut				    = 0.5f;
	public float  dirtTimeFactorLogOut					= 0.5f;
	
	public float  usuryStockFactor                      = 0.5f;
	public float  dirtStockFactor                       = 0.5f;
	
	public float  usuryTimeFactor					    = 1f;
	public float  dirtTimeFactor						= 1f;
	public float  timerToolTipDiseapear;
	public float  timerTooltipAppear;
	
	/// <summary>
	/// One entry per level; GetLevelMax returns its count, so each entry added to the sheet raises
	/// the level cap by one. ReadParamListValues clears the list before refilling it.
	/// </summary>
	public List<int>       XPTable                     = new List<int>();
	/// <summary>
	/// Ascending upper bounds of item slices: slice i covers GetMinSkillSlice(i) to ItemsSlices[i].
	/// updateItemSlice and addItemSlice are written to keep the bounds increasing.
	/// </summary>
	public List<int>       ItemsSlices                 = new List<int>();
	
	public double timeDayChange;
	
	/// <summary>
	/// The constructor seeds one -1 per MissionsConstants.MissionType value; a sheet list clears
	/// and replaces it, so after loading its length follows the sheet rather than the enum.
	/// </summary>
	public List<int> missionTypeMaxCountList           = new List<int>();
	public int       rndMission_timeBeforeNew           = 0;
	public int       rndMission_vignetteCountMinForNew  = 0;
	
	/// <summary>
	/// Read as an unsigned whole number and stored as float, so the sheet must hold a non-negative
	/// integer here.
	/// </summary>
	public float     decisionDuration;

	/// <summary>
	/// Both lists are cleared and refilled in child order by ReadParamListValues when their tags
	/// appear.
	/// </summary>
	public List<int>    listMissionsStartTuto           = new List<int>();
    public List<int>	listItemCardbox					= new List<int>();

	// gauges
	public uint[]   gaugesMaxInit						= new uint[5];
	/// <summary>
	/// Five slots each, indexed by (int)GDConst.GAUGES in GetGaugeMax; slots the sheet does not
	/// name stay 0, and sheet entries with an index of five or more are dropped.
	/// </summary>
	public uint[]   gaugesMaxFinal						= new uint[5];
	public uint[]   gaugesLevelUpMaxUpgrade				= new uint[5];
	
	public uint[]   gaugesEvoFrequency					= new uint[5];
	public int[]    gaugesEvoValue						= new int[5];
	public int[]    gaugesSparkThreshold				= new int[5];

	public float gaugeMoodRedMax           = 0.2f;
	public float gaugeMoodOrangeMax        = 0.4f;
	
	public float itemWantedFoodChance      = 0.5f;
	
	
	// skills
	public uint   inLovePointsMax;
	public uint   inLoveDuration;
	public uint   skillsMax;
	/// <summary>
	/// Rows are indexed by (int)GDConst.SKILLS and each column holds one stage's upper skill value,
	/// read from key_i_j entries by ReadDoubleList. The default has eight rows and no columns, so
	/// before loading getStageSkill puts every value in stage 0 and the fallback curve runs from 0
	/// to 1.
	/// </summary>
	public int[,] StageSkill                           = new int[8, 0];
	/// <summary>
	/// Replaced by a new array sized to the sheet's child count in ReadInitArrayInt; empty until
	/// then.
	/// </summary>
	public int[]  EnergyGainPerStage				   = new int[0];
	public int[]  AdditionnalSkillPointToWinWithLevelUp= new int[]{ 0, 1, 3, 0};
	
	public uint QualityMinAfterStage;
	/// <summary>
	/// Eight fixed slots, filled by index from the qualityminstage list; unnamed slots keep 0.
	/// </summary>
	public int[]  StageForQualityMin				   = new int[8];
	public int[]  PercentEvolutionPremiumIngenious	   = new int[0];
	
	//curve
	public GDRuleSkillCurve curveSkillsSegment;
	
	public int    bored_getBoredDuration;
	public int    bored_happinnessLossFrequency;
    public int    bored_click;
	
	// health
	public int  hurt_skillPenaltyRatio;
	public int  hurt_duration;
	public int  hurt_ambulancePrice;
	
	public int  sick_cleanLimitTime;
	public int  sick_dirtySicknessGainFrequency;
	public int  sick_unChangeLimitTime;
	public int  sick_unChangeSicknessGainFrequency;
	public int  sick_sleepingDressedSicknessGainFrequency;
	public int  sick_hungrySicknessGainFrequency;
	public int  shape_hungrySkinFrequency;
	
	public int  dirtyClothValue_cleanGaugeValue;
	public int  dirtyHairBeard_cleanGaugeValue;
	public int  maxDirtyHairBeard_cleanGaugeValue;
	public int  flies_cleanGaugeValue;

	public int sick_doctorPrice;
	
	public int sick_duration;
	public float sick_energyLossFactor                   = 1f;

	// 25 event/activity
	public int animTagOut                                = -1;
	public int animTagBack                               = -1;
	
	public int outDuration;
	
	public int refuseHappinnesMalus;
	public int abortHappinnesMalus;
	
	public float bonusPMRentedFactor;
	public float bonusPMFriendFactor;
	public float malusDirtFactor;
	public float malusUsuryFactor;	
	public int activitySkillGain;

	// 27 fun item use limit
	public int    m_fun_item_use_limit_base;
	/// <summary>
	/// -1 means no cap in GetFunItemUseLimit; any value of 0 or more is raised there to at least
	/// m_fun_item_use_limit_base and written back.
	/// </summary>
	public int    m_fun_item_use_limit_max               = -1;
	public float  m_fun_item_use_limit_level_Gain;
	
	public int    m_fun_happiness_gain_frequency;
	public int    m_fun_happiness_gain_base;
	/// <summary>
	/// Same convention for GetFunHappinessGainRatio: -1 leaves the percentage uncapped, otherwise
	/// it is raised to at least m_fun_happiness_gain_base.
	/// </summary>
	public int    m_fun_happiness_gain_max              = -1;
	public float  m_fun_happiness_gain_level_Gain;

	public int    sleepLevel_Malus_ItemType;
	public int    sleepLevel_Bonus_Premium_Base;
	public float  sleepLevel_Bonus_Premium_LevelFactor;
	public int    sleepLevel_Malus_Usury;
	public int    sleepLevel_Malus_Dirt;
	public float  sleep_Duration_Max;
	public float  sleep_Duration_Min;
	public float  sleep_Curve_Factor;
	public float  sleep_Frequency_Min;

	/// <summary>
	/// Sized by GDConst.PRODUCT_ESTIMATION_RANGE; slot 0 corresponds to
	/// GDConst.PRODUCT_ESTIMATION_MIN, as the Get and Set helpers below compute when they offset
	/// the clamped estimation.
	/// </summary>
	public int[]  productEstimationWeightList          = new int[GDConst.PRODUCT_ESTIMATION_RANGE];
	public int[]  productEstimationCountMaxList        = new int[GDConst.PRODUCT_ESTIMATION_RANGE];
	public int    estimationDislikeGain;
	public int    estimationLikeGain;
	public int    estimationWonderfullGain;
	public int    estimationChance;

	// learning related values
	public LearningPool<int>.LearningPoolSettings activityLearningPoolSettings = new LearningPool<int>.LearningPoolSettings();
	/// <summary>
	/// Each settings object deserializes itself from a gdLearningPool node chosen by name in
	/// ReadLearningPool.
	/// </summary>
	public LearningPool<uint>.LearningPoolSettings itemLearningPoolSettings    = new LearningPool<uint>.LearningPoolSettings();
	public LearningPool<string>.LearningPoolSettings clothLearningPoolSettings  = new LearningPool<string>.LearningPoolSettings();
	
	public int viewDistance;
	
	public int usuryMinToRepair;
	public int dirtMinToClean;
	public int priceColorEyes;
	public int priceColorHair;
	public int priceColorSkin;
	
	// weight
	public int weightBase;
	public int weigthMax;
	public int weigthMin;

	// on creat.
	public int weigthMaxOnCreate;
	public int weigthMinOnCreate;
	
	public float HungryShapeRatio;
	public int   strengthLossFrequency;

	public float fatHeadRatio;
	public int   missedDefaultPainting;
	public int   hatHurtItemId;
	public int   defaultTop;
	public int   defaultPants;
	public int   defaultShoes;

	/// <summary>
	/// These initializers hold unless the sheet supplies startTop, startPants or startShoes, which
	/// are parsed as unsigned and so reject negative numbers.
	/// </summary>
	public uint startTop                               = 226;
	public uint startPants                             = 26;
	public uint startShoes                             = 784;

    public int   missedDefaultSlip;
	public int   missedDefaultShort;
	public int   missedDefaultPant;
	public int   missedDefaultTop;
	public int   missedDefaultHat;
	public int   missedDefaultShoes;
	
	public string dirtyTop;
	public string dirtyShoes;
	public string dirtyLegs;
	public string dirtySlip;
	
	public int   kitLevelBronze;
	public int   kitLevelSilver;
	public int   kitLevelGold;

	/// <summary>
	/// Replaced by arrays sized to the sheet's children; until then both are empty.
	/// </summary>
	public int[] waste_SpawnFrequency                  = new int[0];
	public int[] waste_ChanceToSpawn                   = new int[0];
	
	public int   waste_DistanceMaxToSpawn;
	/// <summary>
	/// GetRndHurtAnimTag picks one entry uniformly; an empty list makes it return -1.
	/// </summary>
	public List<int> animHurt_TagList					= new List<int>();
	public int   animEat_Tag                           = 48;
	public int   animIntro_Tag                         = 148;
	
	public int   animStand_Tag                         = -1;
	public int   animStand_durationMin;
	public int   animStand_durationMax;
	/// <summary>
	/// The tag list and animStand_SpecialRequiremetList are filled together: requirement list i
	/// belongs to the child named i, while tags are appended in child order. The weight list is
	/// separate and GetSpecialAnimChanceRatio turns its entries into percentages.
	/// </summary>
	public List<int> animStand_SpecialTagList			= new List<int>();
	public List<int> animStand_SpecialWeightList		= new List<int>();
	public List<System.Collections.Generic.List<RequirementModel>> animStand_SpecialRequiremetList= new List<System.Collections.Generic.List<RequirementModel>>();
	
	public int animLoad_Tag                            = -1;
	public int animInLove_Tag                          = -1;
	public int animDisaster_Tag                        = -1;
	public int animBored_Tag                           = -1;
	public int animSick_Tag                            = -1;
	public int animAngry_Tag                           = -1;

	public int animGrabLoop_Tag                        = -1;
	public int animGrabLoopSick_Tag                    = -1;
	public int animGrabEnd_Tag                         = -1;
	public int animGrabEndSick_Tag                     = 7;
	
	public int animPouf_Disapear_Tag                   = -1;
	public int animPouf_Reappear_Tag                   = -1;
	
	public int animNo_Tag                              = -1;
	public int animHappy_Tag                           = 4;
	
	/// <summary>
	/// One slot per MOVE_TYPE value, four in all, sized from the enum when the object is created;
	/// sheet entries at index four or more are dropped.
	/// </summary>
	public int[] move_animTagList                      = new int[System.Enum.GetValues(typeof(MOVE_TYPE)).GetLength(0)];
	public int[] move_SpeedList						   = new int[System.Enum.GetValues(typeof(MOVE_TYPE)).GetLength(0)];
	
	
	public int  friend_wasteMin;
	public int  friend_wasteMax;
	public CharacterConstants.TYPE_GAINS friend_cleanTypeGain;
	public int  friend_cleanGain;
	public CharacterConstants.TYPE_GAINS friend_cleanTypeGainFinal;
	public int  friend_cleanGainFinal;
	/// <summary>
	/// Filled from the friend_CleanGainFinalMax tag; stays 1 if the sheet lacks it.
	/// </summary>
	public int friend_CleanGainLoveMax                 = 1;
	public float timeBetweenGift;
	public int room_bonusDurationFriend;
	public int mailBoxCountMax                         = 100;
	public int mailExpireDuration                      = 15;

	public int  reco_resetMaxDays;
	public int  reco_wasteFrequencyMin;
	public int  reco_disasterDistance;

	public int priceMenInGrey;
	public int missionAfterMenInGrey;

	public int gainPerMinutesRoom;
	
	public float grabSickDuration                      = 3;
	public float grabSickTime                          = 5;
	
	/// <summary>
	/// All clean button values stay -1 until the sheet supplies them.
	/// </summary>
	public int cleanButton_WasteCountMin               = -1;
	public int cleanButton_DirtCountMin                = -1;
	public int cleanButton_MinPrice                    = -1;
	public int cleanButton_MaxPrice                    = -1;
	public int cleanButton_WastePrice                  = -1;
	public int cleanButton_DirtPrice                   = -1;

	public List<CNatureBonus> m_natureBonusList         = new List<CNatureBonus>();

	/// <summary>
	/// Filled by LoveBoxLoadXML; updateLoveBoxPercentFromWeight rewrites each percent and reorders
	/// the list, and GetRandomFreeGiftLoveBox reads the percents in list order as consecutive
	/// ranges.
	/// </summary>
	public List<sLoveBoxDesc> m_loveBoxList             = new List<sLoveBoxDesc>();
	/// <summary>
	/// A value type: the methods copy an entry out, change the copy and store it back by index,
	/// since changing the copy alone would leave the list untouched.
	/// </summary>
	public struct sLoveBoxDesc
	{
		public int percent;
		public int weight;
		public uint itemModelId;
	}

	/// <summary>
	/// Graph limits keep 30, 75 and 75 unless the sheet provides their tags.
	/// </summary>
	public int m_item_graph_usury_good_limit            = 30;
	public int m_item_graph_usury_broken_limit          = 75;
	public int m_item_graph_dirt_limit                  = 75;

	//
	public void updateLoveBoxPercentFromWeight()
	{
		//-----------
		// 1) compute total weights
		int totalWeights = 0;
		// Turns weights into integer percentages that add up to 100. With three entries each
		// weighted 1, the total is 3, each raw percent is 33, the raw sum is 99, and the missing 1
		// goes to the first entry after sorting, giving 34, 33, 33. The list order changes as a
		// side effect.
		foreach(sLoveBoxDesc lbd in m_loveBoxList)
		{
			totalWeights += lbd.weight;
		}
		
		// 2) compute raw percentages (may depend on rounding method)
		for(int i=0; i<m_loveBoxList.Count; i++)
		{
			sLoveBoxDesc desc = m_loveBoxList[i];
			
			float percentFloat = (desc.weight*100) / totalWeights;
			desc.percent = (int)Math.Round(percentFloat, MidpointRounding.AwayFromZero);
			// Raising a zero to 1 can push the raw sum past 100; that excess is taken back in step
			// 4 along with the rounding loss.
			if(desc.percent==0)
			{
				// this hack ensures that each item can be obtained!
				desc.percent = 1;
			}
			m_loveBoxList[i] = desc;
		}
		
		// 3) compute remaining percent modulo 1%
		int totalPercentRaw = 0;
		for(int i=0; i<m_loveBoxList.Count; i++)
		{
			totalPercentRaw += m_loveBoxList[i].percent;
		}
		// reste is positive when rounding lost percents and negative when the forced 1s added too
		// many: a raw sum of 99 gives 1, a raw sum of 102 gives -2.
		int reste = 100 - totalPercentRaw;
		
		// 4) reste
		// - sort by largest % descending order
		IComparer<sLoveBoxDesc> c = new sLoveBoxDesc_SortByPercentDescendingOrder();
		// List.Sort is not stable, so among entries with equal percents the one that receives a
		// correction is not fixed.
		m_loveBoxList.Sort(c);
		// - dispatch error correction to largest elements first
		for(int i=0; i<Math.Abs(reste); i++)
		{
			// Each of the first |reste| entries after sorting moves by exactly one percent, so the
			// largest entries absorb the correction and small entries keep their share.
			sLoveBoxDesc desc = m_loveBoxList[i];
			if(reste > 0)
				desc.percent++;
			else
				desc.percent--;
			m_loveBoxList[i] = desc;
		}
	}

	/// <summary>
	/// Orders love box entries by descending percent: the larger percent sorts first and equal
	/// percents compare as 0.
	/// </summary>
	public class sLoveBoxDesc_SortByPercentDescendingOrder : IComparer<sLoveBoxDesc>
	{
		public int Compare(sLoveBoxDesc one, sLoveBoxDesc other)
		{
			if(one.percent > other.percent)
			{
				return -1;
			}
			
			if(one.percent < other.percent)
			{
				return +1;
			}
			return 0;
		}
	}

	//
	public Dictionary<string,int> []idToPriority;
	/// <summary>
	/// priorityToModifier, priorityToModifierId and priorityToAnimsList are parallel lists whose
	/// position is the priority: entry i holds a modifier type as an int, its id and its animation
	/// tags. idToPriority holds one dictionary per modifier type that maps an id back to that
	/// position.
	/// </summary>
	public List<int> priorityToModifier                = new List<int>();
	public List<string> priorityToModifierId           = new List<string>();
	public List<List<int>> priorityToAnimsList         = new List<List<int>>();

	/// <summary>
	/// The integer value of each member indexes idToPriority, so the sheet's "modifier" attribute
	/// must use these positions, 0 to 4.
	/// </summary>
	public enum INTERFACE_ANIMS_MODIFIER_TYPE
	{
		ACTIVITY,
		STATE,
		DISASTER,
		ANIMATION,
		POPUP
	}

	/// <summary>
	/// Its member count sizes move_animTagList and move_SpeedList, so adding a member enlarges both
	/// arrays.
	/// </summary>
	public enum MOVE_TYPE
	{
		NORMAL,
		BORED,
		SICK,
		RUN
	};
	
	
	/// <summary>
	/// Private; instances come from ScriptableObject.CreateInstance in the instance property.
	/// </summary>
	GDModel()
	{
		m_natureBonusList = new List<CNatureBonus>();
		m_loveBoxList     = new List<sLoveBoxDesc>();

		// One -1 per mission type is the default max count until a missionTypeMaxCountList entry
		// in the sheet replaces the whole list.
		int length = System.Enum.GetValues(typeof(MissionsConstants.MissionType)).Length;
		for(int i=0; i<length; ++i)
		{
			missionTypeMaxCountList.Add(-1);
		}
	}

	/// <summary>
	/// Passes the elapsed time to every loaded nature bonus in list order; with none loaded it does
	/// nothing.
	/// </summary>
	public void NatureBonusUpdate(float dt)
	{
		for (int i = 0; i < m_natureBonusList.Count; i++)
		{
			m_natureBonusList[i].Update(dt);
		}
	}

    
	/// <summary>
	/// Draws an item model id, using each entry's percent as the width of a cumulative range. With
	/// percents 34, 33, 33 the bounds are 34, 67 and 100: a roll of 0 to 34 picks entry 0, 35 to 67
	/// entry 1, and 68 to 99 entry 2. The draw follows the list's current order and percents.
	/// </summary>
	public uint GetRandomFreeGiftLoveBox()
    {
		Log.Print("GetRandomFreeGiftLoveBox:", 1024);
		if (m_loveBoxList == null || m_loveBoxList.Count == 0)
		{
			// A missing or empty list returns a fixed default item id instead of drawing.
			int defaultValue = 1250;
			Log.Warn("\tempty list. Use default love box itemID=" + defaultValue, 1024);
			return (uint)defaultValue;
		}

		// Display ranges
		List<int> ranges = new List<int>();
		// start accumulates the percents, so ranges[i] is the upper bound of entry i; the test
		// below treats that bound as inclusive.
		int start = 0;
		for (int i=0;i<m_loveBoxList.Count;i++)
		{
			Log.Print("\t[" + i + "] range=" + start + "-" + (start + m_loveBoxList[i].percent) + " itemID=" + m_loveBoxList[i].itemModelId, 1024);
			start += m_loveBoxList[i].percent;
			ranges.Add(start);
		}

		// We choose a item model id to use
		int rndPercent = UnityEngine.Random.Range(0, 100);
		// If the percents add up to less than the roll, no bound matches and the index stays at 0.
		int chosenRange = 0;
		for(int i=0;i<ranges.Count;i++)
        {
			if(rndPercent <= ranges[i])
            {
				chosenRange = i;
				break;
            }
        }

		// Fallback
		if (chosenRange >= m_loveBoxList.Count)
		{
			chosenRange = m_loveBoxList.Count - 1;
		}

		Log.Print("\n\trndPercent=" + rndPercent + " #" + chosenRange + " itemId=" + m_loveBoxList[chosenRange].itemModelId, 1024);
		return m_loveBoxList[chosenRange].itemModelId;
    }



	/// <summary>
	/// Clamps the estimation into MIN..MAX and offsets it by MIN, so PRODUCT_ESTIMATION_MIN reads
	/// slot 0 and any value beyond either end reads that end's slot.
	/// </summary>
	public int GetProductEstimationWeight(int estimation)
	{
		estimation = Mathf.Clamp((int)estimation, GDConst.PRODUCT_ESTIMATION_MIN, GDConst.PRODUCT_ESTIMATION_MAX);
		int indexInList = estimation - GDConst.PRODUCT_ESTIMATION_MIN;
		
		return productEstimationWeightList[indexInList];
	}

	public float GetProductEstimationChanceRatio(int estimation)
	{
		// Returns one estimation's share of the total weight as a percentage: with two weights 1
		// and 3 the results are 25 and 75. A total of zero is divided as 1, so every estimation
		// then gets 0.
		int weightSum = 0;
		for (int i = 0; i < GDConst.PRODUCT_ESTIMATION_RANGE; i++)
		{
			weightSum += productEstimationWeightList[i];

		}
		if (weightSum == 0)
		{
			weightSum = 1;
		}

		estimation = Mathf.Clamp((int)estimation, GDConst.PRODUCT_ESTIMATION_MIN, GDConst.PRODUCT_ESTIMATION_MAX);
		int indexInList = estimation - GDConst.PRODUCT_ESTIMATION_MIN;

		float chance = (100 * productEstimationWeightList[indexInList]) / (float)weightSum;
		chance = Mathf.Clamp(chance, 0f, 100f);

		return chance;
	}

	public void SetProductEstimationWeight(int estimation, int estimationWeight)
	{
		// Uses the same clamp and offset, so an out-of-range estimation overwrites the nearest end
		// slot instead of failing.
		estimation  = Mathf.Clamp((int)estimation, GDConst.PRODUCT_ESTIMATION_MIN, GDConst.PRODUCT_ESTIMATION_MAX);
		int indexInList = estimation - GDConst.PRODUCT_ESTIMATION_MIN;
		
		productEstimationWeightList[indexInList] = estimationWeight; 
	}
	
	public int GetProductEstimationCountMax(int estimation)
	{
		// Same mapping as GetProductEstimationWeight, applied to the per-estimation count maxima.
		estimation = Mathf.Clamp((int)estimation, GDConst.PRODUCT_ESTIMATION_MIN, GDConst.PRODUCT_ESTIMATION_MAX);
		int indexInList = estimation - GDConst.PRODUCT_ESTIMATION_MIN;
		
		return productEstimationCountMaxList[indexInList];
	}
	
	public void SetProductEstimationMax(int estimation, int max)
	{
		estimation  = Mathf.Clamp((int)estimation, GDConst.PRODUCT_ESTIMATION_MIN, GDConst.PRODUCT_ESTIMATION_MAX);
		int indexInList = estimation - GDConst.PRODUCT_ESTIMATION_MIN;
		
		// The stored maximum is at least 1: 0 or any negative input becomes 1.
		max = Mathf.Max(1, max);
		productEstimationCountMaxList[indexInList] = max; 
	}
	
    // --------------------------------------------------
    
    public override string ToString()
    {
        // Returns the fixed text "[GDData]" whatever the loaded values.
        return string.Format("[GDData]");
    }
	
	// -----------
	
	private static GDModel _instance;
	/// <summary>
	/// Becomes true only after the coroutine Deserialize has parsed the sheet; creating a new
	/// instance resets it to false.
	/// </summary>
	private static bool _isLoaded;

	public static GDModel instance
	{
		get
		{
			// Unity's overloaded equality also treats a destroyed object as null, so a destroyed
			// instance is replaced by a fresh, unloaded one on the next access.
			if (_instance == null)
			{
				_instance = ScriptableObject.CreateInstance<GDModel>();
				_isLoaded = false;
			}
			return _instance;
		}
	}

	public static bool isLoaded {get { return _isLoaded;}}

	public static string GetFilePath()
	{
		// Points one folder above the application data path, into the server resources meta
		// folder.
		return Application.dataPath + "/../05_ResourcesServer/meta/gdModel.xml";
	}
	
	// -----------
	
	

	public void LoadXMLEditor(bool bForce = false)
	{
	}

	public void SaveXMLEditor()
	{
	}

	// -----------
	// special for new 'gdNatureBonus' tabs
	private void	NatureBonusLoadXML(XMLNode xmlNode)
	{
		
		// A null node leaves the current nature bonus list untouched; otherwise the list is
		// cleared and refilled, so loading twice does not duplicate bonuses.
		if (xmlNode == null)
		{
			return;
		}
		
		m_natureBonusList.Clear();
		
		foreach(XMLNode child in xmlNode.children)
		{
			if (child.tag == "gdNatureBonusData")
			{
				// Each "gdNatureBonusData" child deserializes into its own instance; children with
				// any other tag are skipped.
				CNatureBonus pNatureBonus = new CNatureBonus();
				pNatureBonus.Deserialize(child);
				m_natureBonusList.Add(pNatureBonus);
			}			
		}		
	}

	// -----------
	// special for new 'loveBox' tabs
	private void	LoveBoxLoadXML(XMLNode xmlNode)
	{	
		if (xmlNode == null)
		{
			return;
		}

		// Cleared first so a reload replaces the entries rather than appending to them.
		m_loveBoxList.Clear();
		
		foreach(XMLNode child in xmlNode.children)
		{
			if (child.tag == TAG_LOVEBOX_DATA)
			{
				sLoveBoxDesc desc;
				desc = new sLoveBoxDesc();
				// percent and itemModelId are read without checks, while weight is optional and
				// stays 0 when absent; a zero weight adds nothing to the total in
				// updateLoveBoxPercentFromWeight.
				desc.percent     = int.Parse(child.attributes[TAG_LOVEBOX_PERCENT]);
				if(child.attributes.ContainsKey(TAG_LOVEBOX_WEIGHT))
				{
					desc.weight      = int.Parse(child.attributes[TAG_LOVEBOX_WEIGHT]);
				}
				// Parsed as a signed int before the cast to uint, so the sheet value must fit the
				// int range.
				desc.itemModelId = (uint)int.Parse(child.attributes[TAG_LOVEBOX_ITEMMODELID]);
                m_loveBoxList.Add(desc);
			}			
		}		
	}

	// -----------

	public void Deserialize(XMLNode xmlNode)
	{
		if (xmlNode != null)
		{
			foreach(XMLNode child in xmlNode.children)
			{
				// Children are routed by tag; both "gdList" and "gdListRequirements" go to
				// ReadParamList, which then dispatches on the name attribute, and unknown tags are
				// skipped.
				if (child.tag == "gdParam")						ReadParam(child);
				else if (child.tag == "gdList")					ReadParamList(child);
				else if (child.tag == "gdListRequirements")		ReadParamList(child);
				else if (child.tag == "gdInterfaceAnims")		ReadInterfaceAnimData(child);
				else if (child.tag == "gdLearningPool")			ReadLearningPool(child);
				else if (child.tag == "gdNatureBonus")			NatureBonusLoadXML(child);
				else if (child.tag == TAG_LOVE_BOX)				LoveBoxLoadXML(child);
			}
		}

		// This step runs even for a null node, so curveSkillsSegment is always assigned when the
		// method returns.
		string curvepath = "GameDesign/GDSkillCurve";
		UnityEngine.Object objCurve = Resources.Load(curvepath);
		if (objCurve != null)
		{
			// A resource at that path of another type makes the as cast yield null.
			curveSkillsSegment = objCurve as GDRuleSkillCurve;
		}
		else
		{
			curveSkillsSegment = new GDRuleSkillCurve();
			// The fallback is a straight line from (0, 0) to (stage count + 1, skillsMax); with
			// three stage columns and skillsMax 40 it ends at (4, 40). It reads StageSkill and
			// skillsMax, so it has to run after the sheet values are in place.
			int nbPalier = StageSkill.GetLength(1);
			curveSkillsSegment.skillCurve = AnimationCurve.Linear(0f, 0f, nbPalier + 1, skillsMax);
		}
	}

	// -----------
	
	public IEnumerator Deserialize()
	{
		// Runs only once per load. _isLoaded is set to true once the sheet has been read.
		if (isLoaded)
			yield break;
		
		// Loads the sheet only once: it waits for the loader, builds the text from the loader's
		// bytes, fills the fields, marks the model loaded and hands the loader back to the
		// factory. On a load error it raises a critical error and leaves _isLoaded false, so a
		// later run tries again.
		WwwRes loader = ObjectFactory.instance.GetXmlLoader("gdModel", false);

		yield return loader.Wait();

		if (loader.error == null)
		{
			XMLParser xmlParser = new XMLParser();

			string filecontent = loader.text;
			// The sheet is stored compressed; the text given to the parser comes from unzipping
			// the loader's bytes.
			filecontent = ZipUtils.UnzipFileFromByteArray(loader.bytes);
			XMLNode xmlDoc = xmlParser.Parse(filecontent);
			Deserialize(xmlDoc);
			// Set only after Deserialize(xmlDoc) returns, so an exception while parsing leaves the
			// model marked as not loaded.
			_isLoaded = true;

			ObjectFactory.instance.SaveBundle(loader);
		}
		else
		{
			Main.launchCriticalError("Error loading GD file : gdModel " + loader.error);
		}
		
		// Repeats the curve step so curveSkillsSegment is set even after a load error; on success
		// the curve is assigned a second time from the same inputs.
		string curvepath = "GameDesign/GDSkillCurve";
		UnityEngine.Object objCurve = Resources.Load(curvepath);
		if (objCurve != null)
		{
			curveSkillsSegment = objCurve as GDRuleSkillCurve;
		}
		else
		{
			curveSkillsSegment = new GDRuleSkillCurve();
			int nbPalier = StageSkill.GetLength(1);
			curveSkillsSegment.skillCurve = AnimationCurve.Linear(0f, 0f, nbPalier + 1, skillsMax);
		}
	}

	// -----------
	
	public static void LoadFromRessources()
	{
	}

	// -----------
	
	public void ReadParam(XMLNode xmlNode)
	{
		// Matches the node's "name" attribute against the TAG_ constants and parses its "val"
		// attribute into one field; an unmatched name changes nothing. Float fields use the
		// invariant culture, so "0.5" reads the same under any device locale, and uint fields
		// reject negative numbers.
		if (xmlNode != null)
		{
			string val = xmlNode.attributes["name"];

			switch (val)
			{
			case TAG_GAMETIMEFACTOR:
				gameTimeFactor = float.Parse(xmlNode.attributes["val"], CultureInfo.InvariantCulture);
				break;
			case TAG_TOOLTIP_APPEAR:
				timerTooltipAppear = float.Parse(xmlNode.attributes["val"], CultureInfo.InvariantCulture);
				break;
			case TAG_TOOLTIP_DESEAPEAR:
				timerToolTipDiseapear = float.Parse(xmlNode.attributes["val"], CultureInfo.InvariantCulture);
				break;
			case TAG_PAUSE_OUT_FOCUS:
				timePauseOutFocus = float.Parse(xmlNode.attributes["val"], CultureInfo.InvariantCulture);
				break;
			case TAG_PAUSE_INACTIVE_USER:
				timePauseInactiveUser = float.Parse(xmlNode.attributes["val"], CultureInfo.InvariantCulture);
				break;
			case TAG_GAMETIMEFACTOR_LOGOUT:
				gameTimeFactorLogOut = float.Parse(xmlNode.attributes["val"], CultureInfo.InvariantCulture);
				break;
			case TAG_USURYFACTOR_LOGOUT:
				usuryTimeFactorLogOut = float.Parse(xmlNode.attributes["val"], CultureInfo.InvariantCulture);
				break;
			case TAG_DIRTFACTOR_LOGOUT:
				dirtTimeFactorLogOut = float.Parse(xmlNode.attributes["val"], CultureInfo.InvariantCulture);
				break;
			case TAG_USURY_STOCKFACTOR:
				usuryStockFactor = float.Parse(xmlNode.attributes["val"], CultureInfo.InvariantCulture);
				break;
			case TAG_DIRT_STOCKFACTOR:
				dirtStockFactor = float.Parse(xmlNode.attributes["val"], CultureInfo.InvariantCulture);	
				break;
			case TAG_USURY_TIME_FACTOR:
				usuryTimeFactor = float.Parse(xmlNode.attributes["val"], CultureInfo.InvariantCulture);
				break;
			case TAG_DIRT_TIME_FACTOR:
				dirtTimeFactor = float.Parse(xmlNode.attributes["val"], CultureInfo.InvariantCulture);
				break;
			case TAG_TIMEDAYCHANGETAG:
				// Parsed as double, unlike the other time values, which are float.
				timeDayChange = double.Parse(xmlNode.attributes["val"], CultureInfo.InvariantCulture);
				break;
			// These four cases write the backing fields, bypassing the non-negative clamp of the
			// public setters.
			case TAG_PRICECOINLEVELFACTOR:
				m_priceCoinLevelFactor = float.Parse(xmlNode.attributes["val"], CultureInfo.InvariantCulture);
				break;
			case TAG_PRICELOVELEVELFACTOR:
				m_priceLoveLevelFactor = float.Parse(xmlNode.attributes["val"], CultureInfo.InvariantCulture);
				break;
			case TAG_PRICEPREMIUMFACTOR:
				m_pricePremiumFactor = float.Parse(xmlNode.attributes["val"], CultureInfo.InvariantCulture);
				break;
			case TAG_PRICESKILLBONUSFACTOR:
				m_priceSkillBonusFactor = float.Parse(xmlNode.attributes["val"], CultureInfo.InvariantCulture);
				break;

			case TAG_PRICESELL_USURYFACTOR:
				priceSell_UsuryFactor = float.Parse(xmlNode.attributes["val"], CultureInfo.InvariantCulture);
				break;
			case TAG_PRICESELL_DIRTFACTOR:
				priceSell_DirtFactor = float.Parse(xmlNode.attributes["val"], CultureInfo.InvariantCulture);
				break;
			case TAG_PRICESELL_BADCONDITION_LIMIT:
				priceSell_BadCondition_limit = float.Parse(xmlNode.attributes["val"], CultureInfo.InvariantCulture);
				break;
			case TAG_PRICESELL_BADCONDITION_MAXPRICE:
				priceSell_BadCondition_MaxPrice = int.Parse(xmlNode.attributes["val"]);
				break;

			case TAG_MISSION_IS_PAY_OBJECTVE_ENABLED:
				missionIsPayObjectiveEnabled = Utils.GetXMLNodeAttributeBool(xmlNode, "TAG_MISSION_IS_PAY_OBJECTVE_ENABLED", true);
				break;		
			
			case TAG_MISSIONCOUNTMAX:
				missionVignettesCountMax = int.Parse(xmlNode.attributes["val"]);
				break;

			case TAG_RNDMISSION_TIMEBEFORENEW: 
				rndMission_timeBeforeNew = int.Parse(xmlNode.attributes["val"]);
				break;
			
			case TAG_RNDMISSION_VIGNETTECOUNTMINFORNEW:
				rndMission_vignetteCountMinForNew = int.Parse(xmlNode.attributes["val"]);
				break;
				
			case TAG_DECISIONDURATIONTAG:
				decisionDuration = (float) uint.Parse(xmlNode.attributes["val"]);
				break;

			case TAG_INLOVEPOINTSMAX:
				inLovePointsMax = uint.Parse(xmlNode.attributes["val"]);
				break;
			
			case TAG_INLOVEDURATION: 
				inLoveDuration = uint.Parse(xmlNode.attributes["val"]);
				break;
			
			case TAG_SKILLSMAX: 
				skillsMax = uint.Parse(xmlNode.attributes["val"]);
				break;

			case TAG_QUALITY_MIN_STAGE :
				QualityMinAfterStage = uint.Parse(xmlNode.attributes["val"]);
				break;		
			
			case TAG_BORED_GETBOREDDURATION: 
				bored_getBoredDuration = int.Parse(xmlNode.attributes["val"]);
				break;
			
			case TAG_BORED_HAPPINNESSLOSSFREQUENCY: 
				bored_happinnessLossFrequency = int.Parse(xmlNode.attributes["val"]);
				break;
            
            case TAG_BORED_CLICK: 
				bored_click = int.Parse(xmlNode.attributes["val"]);
				break;

			case TAG_HURT_SKILLPENALTYRATIO: 
				hurt_skillPenaltyRatio = int.Parse(xmlNode.attributes["val"]);
				break;

			case TAG_HURT_DURATION: 
				hurt_duration = int.Parse(xmlNode.attributes["val"]);
				break;

			case TAG_HURT_AMBULANCEPRICE:  
				hurt_ambulancePrice = int.Parse(xmlNode.attributes["val"]);
				break;


			case TAG_SICK_CLEANLIMITTIME: 
				sick_cleanLimitTime = int.Parse(xmlNode.attributes["val"]);
				break;

			case TAG_SICK_DIRTYSICKNESSGAINFREQUENCY: 
				sick_dirtySicknessGainFrequency = int.Parse(xmlNode.attributes["val"]);
				break;

			case TAG_SICK_UNCHANGELIMITTIME: 
				sick_unChangeLimitTime = int.Parse(xmlNode.attributes["val"]);
				break;

			case TAG_SICK_UNCHANGESICKNESSGAINFREQUENCY: 
				sick_unChangeSicknessGainFrequency = int.Parse(xmlNode.attributes["val"]);
				break;

			case TAG_SICK_SLEEPINGDRESSEDSICKNESSGAINFREQUENCY: 
				sick_sleepingDressedSicknessGainFrequency = int.Parse(xmlNode.attributes["val"]);
				break;

			case TAG_SICK_HUNGRYSICKNESSGAINFREQUENCY: 
				sick_hungrySicknessGainFrequency = int.Parse(xmlNode.attributes["val"]);
				break;
				
			case TAG_HUNGRY_SKINFREQUENCY: 
				shape_hungrySkinFrequency = int.Parse(xmlNode.attributes["val"]);
				break;
				
			case TAG_SICK_DOCTORPRICE:   
				sick_doctorPrice = int.Parse(xmlNode.attributes["val"]);
				break;

			case TAG_SICK_DURATION:  
				sick_duration = int.Parse(xmlNode.attributes["val"]);
				break;
				
			case TAG_SICK_ENERGY_LOSS_FACTOR:  
				sick_energyLossFactor= int.Parse(xmlNode.attributes["val"]);
				break;
			
			case TAG_DIRTYCLOTH_CLEANGAUGEVALUE:
				dirtyClothValue_cleanGaugeValue = int.Parse(xmlNode.attributes["val"]);
				break;
			
			case TAG_FLIE_CLEANGAUGEVALUE:
				flies_cleanGaugeValue = int.Parse(xmlNode.attributes["val"]);
				break;
			
			case TAG_DIRTYHAIRBEARD_CLEANGAUGEVALUE:
				dirtyHairBeard_cleanGaugeValue = int.Parse(xmlNode.attributes["val"]);
				break;
			
			case TAG_MAX_DIRTYHAIRBEARD_CLEANGAUGEVALUE:
				maxDirtyHairBeard_cleanGaugeValue = int.Parse(xmlNode.attributes["val"]);
				break;
			
			case TAG_MOOD_RED_MAX:
				gaugeMoodRedMax = float.Parse(xmlNode.attributes["val"], CultureInfo.InvariantCulture);
				break;
				
			case TAG_MOOD_ORANGE_MAX:
				gaugeMoodOrangeMax = float.Parse(xmlNode.attributes["val"], CultureInfo.InvariantCulture);
				break;
			
			case TAG_ITEM_WANTED_FOOD_CHANCE:
				itemWantedFoodChance = float.Parse(xmlNode.attributes["val"], CultureInfo.InvariantCulture);
				break;
			
			case TAG_FUN_ITEM_USE_LIMIT_BASE:
				m_fun_item_use_limit_base = int.Parse(xmlNode.attributes["val"]);
				break;

			case TAG_FUN_ITEM_USE_LIMIT_MAX:
				m_fun_item_use_limit_max = int.Parse(xmlNode.attributes["val"]);
				break;
			
			case TAG_FUN_ITEM_USE_LIMIT_LEVEL_GAIN:
				m_fun_item_use_limit_level_Gain = float.Parse(xmlNode.attributes["val"], CultureInfo.InvariantCulture);
				break;

			case TAG_FUN_HAPPINESS_GAIN_FREQUENCY:
				m_fun_happiness_gain_frequency = int.Parse(xmlNode.attributes["val"]);
				break;

			case TAG_FUN_HAPPINESS_GAIN_BASE:
				m_fun_happiness_gain_base = int.Parse(xmlNode.attributes["val"]);
				break;

			case TAG_FUN_HAPPINESS_GAIN_MAX:
				m_fun_happiness_gain_max = int.Parse(xmlNode.attributes["val"]);
				break;
			
			case TAG_FUN_HAPPINESS_GAIN_LEVEL_GAIN:
				m_fun_happiness_gain_level_Gain = float.Parse(xmlNode.attributes["val"], CultureInfo.InvariantCulture);
				break;
			
			case TAG_SLEEPLEVEL_MALUS_ITEMTYPE:
				sleepLevel_Malus_ItemType = int.Parse(xmlNode.attributes["val"]);
				break;
			
			case TAG_SLEEPLEVEL_BONUS_PREMIUM_BASE:
				sleepLevel_Bonus_Premium_Base = int.Parse(xmlNode.attributes["val"]);
				break;
			
			case TAG_SLEEPLEVEL_BONUS_PREMIUM_LEVELFACTOR:
				sleepLevel_Bonus_Premium_LevelFactor = float.Parse(xmlNode.attributes["val"], CultureInfo.InvariantCulture);
				break;
			
			case TAG_SLEEPLEVEL_MALUS_USURY:
				sleepLevel_Malus_Usury = int.Parse(xmlNode.attributes["val"]);
				break;
			
			case TAG_SLEEPLEVEL_MALUS_DIRT:
				sleepLevel_Malus_Dirt = int.Parse(xmlNode.attributes["val"]);
				break;
			
			case TAG_SLEEP_DURATION_MAX:
				sleep_Duration_Max = float.Parse(xmlNode.attributes["val"], CultureInfo.InvariantCulture);
				break;
			
			case TAG_SLEEP_DURATION_MIN:
				sleep_Duration_Min = float.Parse(xmlNode.attributes["val"], CultureInfo.InvariantCulture);
				break;
			
			case TAG_SLEEP_CURVE_FACTOR:
				sleep_Curve_Factor = float.Parse(xmlNode.attributes["val"], CultureInfo.InvariantCulture);
				break;
			
			case TAG_SLEEP_FREQUENCY_MIN:
				sleep_Frequency_Min = float.Parse(xmlNode.attributes["val"], CultureInfo.InvariantCulture);
				break;
			
			
			case TAG_REFUSEHAPPINNESMALUS: 
				refuseHappinnesMalus = int.Parse(xmlNode.attributes["val"]);
				break;
			
			case TAG_ABORTHAPPINNESMALUS: 
				abortHappinnesMalus = int.Parse(xmlNode.attributes["val"]);
				break;
			
			case TAG_BONUSPMRENTEDFACTOR: 
				bonusPMRentedFactor = float.Parse(xmlNode.attributes["val"], CultureInfo.InvariantCulture);
				break;

			case TAG_BONUSPMFRIENDFACTOR: 
				bonusPMFriendFactor = float.Parse(xmlNode.attributes["val"], CultureInfo.InvariantCulture);
				break;
			
			case TAG_MALUSDIRTFACTOR: 
				malusDirtFactor = float.Parse(xmlNode.attributes["val"], CultureInfo.InvariantCulture);
				break;
			
			case TAG_MALUSUSURYFACTOR: 
				malusUsuryFactor = float.Parse(xmlNode.attributes["val"], CultureInfo.InvariantCulture);
				break;
			
			case TAG_ACTIVITYSKILLGAIN: 
				activitySkillGain = int.Parse(xmlNode.attributes["val"]);
				break;
			
			case TAG_ESTIMATIONDISLIKEGAIN: 
				estimationDislikeGain = int.Parse(xmlNode.attributes["val"]);
				break;
			
			case TAG_ESTIMATIONLIKEGAIN: 
				estimationLikeGain = int.Parse(xmlNode.attributes["val"]);
				break;
			
			case TAG_ESTIMATIONWONDERFULLGAIN: 
				estimationWonderfullGain = int.Parse(xmlNode.attributes["val"]);
				break;
			
			case TAG_ESTIMATIONCHANCE: 
				estimationChance = int.Parse(xmlNode.attributes["val"]);
				break;
			
			case TAG_VIEWDISTANCE:
				viewDistance = int.Parse(xmlNode.attributes["val"]);
				break;
				
			case TAG_USURYMINTOREPAIR:
				usuryMinToRepair = int.Parse(xmlNode.attributes["val"]);
				break;
				
			case TAG_DIRTMINTOCLEAN:
				dirtMinToClean = int.Parse(xmlNode.attributes["val"]);
				break;
		
			case TAG_PRICE_COLOR_HAIR :
				priceColorHair = int.Parse(xmlNode.attributes["val"]);
				break;
				
			case TAG_PRICE_COLOR_SKIN :
				priceColorSkin = int.Parse(xmlNode.attributes["val"]);
				break;
				
			case TAG_PRICE_COLOR_EYES :
				priceColorEyes = int.Parse(xmlNode.attributes["val"]);
				break;
		
			case TAG_WEIGHTBASE:  
				weightBase = int.Parse(xmlNode.attributes["val"]);
				break;
			
			case TAG_WEIGTHMAX:  
				weigthMax = int.Parse(xmlNode.attributes["val"]);
				break;
			
			case TAG_VWEIGTHMIN:  
				weigthMin = int.Parse(xmlNode.attributes["val"]);
				break;
			
			
			//on create
			case TAG_WEIGTHMAXONCREATEE:  
				weigthMaxOnCreate = int.Parse(xmlNode.attributes["val"]);
				break;
			
			case TAG_WEIGTHMINONCREATE:  
				weigthMinOnCreate = int.Parse(xmlNode.attributes["val"]);
				break;
			
			case TAG_HUNGRYSHAPERATIO:  
				HungryShapeRatio = float.Parse(xmlNode.attributes["val"], CultureInfo.InvariantCulture);
				break;
				
			case TAG_STRENGTHLOSSFREQUENCY:  
				strengthLossFrequency = int.Parse(xmlNode.attributes["val"]);
				break;
				
			case TAG_FATHEAD_RATIO:  
				fatHeadRatio = float.Parse(xmlNode.attributes["val"], CultureInfo.InvariantCulture);
				break;
				
			case TAG_HATHURTITEMID:  
				hatHurtItemId = int.Parse(xmlNode.attributes["val"]);
				break;

			case TAG_DEFAULTTOP:  
				defaultTop = int.Parse(xmlNode.attributes["val"]);
				break;
				
				
			case TAG_DEFAULTPANTS:  
				defaultPants = int.Parse(xmlNode.attributes["val"]);
				break;
				
			case TAG_DEFAULTSHOES:  
				defaultShoes = int.Parse(xmlNode.attributes["val"]);
				break;
				
			case TAG_DIRTYTOP:  
				dirtyTop  = xmlNode.attributes["val"];
				break;
				
			case TAG_DIRTY_LEGS:  
				dirtyLegs  = xmlNode.attributes["val"];
				break;
				
			case TAG_DIRTY_SLIP:  
				dirtySlip  = xmlNode.attributes["val"];
				break;
				
			case TAG_DIRTY_SHOES:  
				dirtyShoes = xmlNode.attributes["val"];
				break;
				
			case TAG_STARTTOP :
				// UInt32.Parse rejects negative values, so a sheet entry below zero stops the load
				// with an exception.
				startTop = System.UInt32.Parse(xmlNode.attributes["val"]);
				break;
			case TAG_STARTPANTS :
				startPants = System.UInt32.Parse(xmlNode.attributes["val"]);
				break;
			case TAG_STARTSHOES :
				startShoes = System.UInt32.Parse(xmlNode.attributes["val"]);
				break;

			case TAG_MISSEDDEFAULTPAINTING:  
				missedDefaultPainting  = int.Parse(xmlNode.attributes["val"]);
				break;
			
			case TAG_MISSEDDEFAULTSLIP:  
				missedDefaultSlip  = int.Parse(xmlNode.attributes["val"]);
				break;
				
			case TAG_MISSEDDEFAULTSHORT:  
				missedDefaultShort  = int.Parse(xmlNode.attributes["val"]);
				break;
				
			case TAG_MISSEDDEFAULTPANT:  
				missedDefaultPant  = int.Parse(xmlNode.attributes["val"]);
				break;
				
			case TAG_MISSEDDEFAULTTOP:  
				missedDefaultTop  = int.Parse(xmlNode.attributes["val"]);
				break;
				
			case TAG_MISSEDDEFAULTHAT:  
				missedDefaultHat  = int.Parse(xmlNode.attributes["val"]);
				break;
            
			case TAG_MISSEDDEFAULTSHOES:  
				missedDefaultShoes  = int.Parse(xmlNode.attributes["val"]);
				break;

			case TAG_GOLD_KIT :  
				kitLevelGold = int.Parse(xmlNode.attributes["val"]);
				break;
				
			case TAG_SILVER_KIT :  
				kitLevelSilver = int.Parse(xmlNode.attributes["val"]);
				break;

			case TAG_BRONZE_KIT :  
				kitLevelBronze = int.Parse(xmlNode.attributes["val"]);
				break;

			case TAG_WASTE_DISTANCEMAXTOSPAWN :  
				waste_DistanceMaxToSpawn = int.Parse(xmlNode.attributes["val"]);
				break;

			case TAG_ANIMBORED_TAG :  
				animBored_Tag = int.Parse(xmlNode.attributes["val"]);
				break;
				
			case TAG_ANIMDISASTER_TAG :  
				animDisaster_Tag = int.Parse(xmlNode.attributes["val"]);
				break;
				
			case TAG_ANIMSTAND_TAG :  
				animStand_Tag = int.Parse(xmlNode.attributes["val"]);
				break;
				
				
			case TAG_ANIMINTRO_TAG :  
				animIntro_Tag = int.Parse(xmlNode.attributes["val"]);
				break;
			
			
			case TAG_ANIMEAT_TAG :  
				animEat_Tag = int.Parse(xmlNode.attributes["val"]);
				break;
				
			case TAG_ANIMSTAND_DURATIONMIN :  
				animStand_durationMin = int.Parse(xmlNode.attributes["val"]);
				break;
				
			case TAG_ANIMSTAND_DURATIONMAX :  
				animStand_durationMax = int.Parse(xmlNode.attributes["val"]);
				break;
				
				
			case TAG_ANIMINLOVE_TAG :  
				animInLove_Tag = int.Parse(xmlNode.attributes["val"]);
				break;
			
			
			case TAG_ANIMSICK_TAG :  
				animSick_Tag = int.Parse(xmlNode.attributes["val"]);
				break;
				
			
			
			case TAG_ANIMGRABLOOP_TAG :  
				animGrabLoop_Tag  = int.Parse(xmlNode.attributes["val"]);
				break;
				
			case TAG_ANIMGRABEND_TAG :  
				animGrabEnd_Tag  = int.Parse(xmlNode.attributes["val"]);
				break;
			
			case TAG_ANIMGRABLOOPSICK_TAG :  
				animGrabLoopSick_Tag  = int.Parse(xmlNode.attributes["val"]);
				break;
				
			case TAG_ANIMGRABENDSICK_TAG :  
				animGrabEndSick_Tag  = int.Parse(xmlNode.attributes["val"]);
				break;
				
			case TAG_ANIMPOUF_TAG :  
				animPouf_Disapear_Tag  = int.Parse(xmlNode.attributes["val"]);
				break;
				
			case TAG_ANIMPOUF_REAPPEAR_TAG :  
				animPouf_Reappear_Tag  = int.Parse(xmlNode.attributes["val"]);
				break;
					
			case TAG_ANIMNO_TAG :  
				animNo_Tag = int.Parse(xmlNode.attributes["val"]);
				break;
			
			case TAG_ANIMANGRY_TAG :  
				animAngry_Tag = int.Parse(xmlNode.attributes["val"]);
				break;
			
			case TAG_ANIMLOAD_TAG :  
				animLoad_Tag = int.Parse(xmlNode.attributes["val"]);
				break;
				
			case TAG_ANIMHAPPY_TAG :  
				animHappy_Tag = int.Parse(xmlNode.attributes["val"]);
				break;
			
			case TAG_FRIEND_WASTEMIN: 
				friend_wasteMin = int.Parse(xmlNode.attributes["val"]);
				break;
				
			case TAG_FRIEND_WASTEMAX: 
				friend_wasteMax = int.Parse(xmlNode.attributes["val"]);
				break;
				
			case TAG_FRIEND_CLEAN_TYPE_GAIN: 
				// The parsed integer is cast to the enum without a range check, so a number
				// outside TYPE_GAINS is stored as it is.
				friend_cleanTypeGain = (CharacterConstants.TYPE_GAINS)int.Parse(xmlNode.attributes["val"]);
				break;
				
			case TAG_FRIEND_CLEAN_GAIN: 
				friend_cleanGain = int.Parse(xmlNode.attributes["val"]);
				break;
				
			case TAG_FRIEND_CLEAN_TYPE_GAIN_FINAL: 
				friend_cleanTypeGainFinal = (CharacterConstants.TYPE_GAINS)int.Parse(xmlNode.attributes["val"]);
				break;
				
			case TAG_FRIEND_CLEAN_GAIN_FINAL: 
				friend_cleanGainFinal = int.Parse(xmlNode.attributes["val"]);
				break;
			
			case TAG_FRIEND_CLEAN_GAIN_FINAL_MAX: 
				friend_CleanGainLoveMax = int.Parse(xmlNode.attributes["val"]);
				break;
			
			case TAG_ROOM_BONUS_DURATION_FRIEND_GAIN:
				room_bonusDurationFriend = int.Parse(xmlNode.attributes["val"]);
				break;
			
			case TAG_MAIL_BOX_COUNT_MAX :
				mailBoxCountMax = int.Parse(xmlNode.attributes["val"]);
				break;
			
			case TAG_MAIL_EXPIRE_DURATION :
				mailExpireDuration = int.Parse(xmlNode.attributes["val"]);
				break;
				
			case TAG_FRIEND_TIME_BETWEEN_GIFT: 
				timeBetweenGift = float.Parse(xmlNode.attributes["val"], CultureInfo.InvariantCulture);
				break;
				
			
			case TAG_RECO_RESET_MAX_DAYS: 
				reco_resetMaxDays = int.Parse(xmlNode.attributes["val"]);
				break;
				
			case TAG_RECO_WASTEFREQUENCY: 
				reco_wasteFrequencyMin = int.Parse(xmlNode.attributes["val"]);
				break;
				
			case TAG_RECO_RECO_DISASTERDISTANCE: 
				reco_disasterDistance = int.Parse(xmlNode.attributes["val"]);
				break;
				
			case TAG_PRICE_MEN_IN_GREY: 
				priceMenInGrey = int.Parse(xmlNode.attributes["val"]);
				break;

			case TAG_MISSION_AFTER_MEN_IN_GREY: 
				missionAfterMenInGrey = int.Parse(xmlNode.attributes["val"]);
				break;
				
			case TAG_GAIN_PER_MINUTES_ROOM: 
				gainPerMinutesRoom = int.Parse(xmlNode.attributes["val"]);
				break;
				
			case TAG_GRABSICKDURATION: 
				// These float fields take whole numbers only, because the value is parsed as an
				// int before being stored.
				grabSickDuration = int.Parse(xmlNode.attributes["val"]);
				break;
				
			case TAG_GRABSICKTIME: 
				grabSickTime = int.Parse(xmlNode.attributes["val"]);
				break;
			
			case TAG_CLEANBUTTON_WASTECOUNTMIN: 
				cleanButton_WasteCountMin= int.Parse(xmlNode.attributes["val"]);
				break;
				
			case TAG_CLEANBUTTON_DIRTCOUNTMIN: 
				cleanButton_DirtCountMin= int.Parse(xmlNode.attributes["val"]);
				break;
				
			case TAG_CLEANBUTTON_MIN_PRICE: 
				cleanButton_MinPrice= int.Parse(xmlNode.attributes["val"]);
				break;
			
			case TAG_CLEANBUTTON_MAX_PRICE: 
				cleanButton_MaxPrice= int.Parse(xmlNode.attributes["val"]);
				break;
			
			case TAG_CLEANBUTTON_WASTE_PRICE: 
				cleanButton_WastePrice= int.Parse(xmlNode.attributes["val"]);
				break;
			
			case TAG_CLEANBUTTON_DIRT_PRICE: 
				cleanButton_DirtPrice= int.Parse(xmlNode.attributes["val"]);
				break;

			case TAG_ITEM_USURY_GOOD_LIMIT :
				m_item_graph_usury_good_limit= int.Parse(xmlNode.attributes["val"]);
				break;
			
			case TAG_ITEM_USURY_BROKEN_LIMIT :
				m_item_graph_usury_broken_limit= int.Parse(xmlNode.attributes["val"]);
				break;

			case TAG_ITEM_DIRT_LIMIT:
				m_item_graph_dirt_limit = int.Parse(xmlNode.attributes["val"]);
				break;
	
			}
		}
	}

	//-----------------------------------------
	// -----------

	public void ReadParamList(XMLNode xmlNode)
	{
		// Dispatches list entries by name to readers that size their target differently: List
		// fields are cleared and refilled in child order, fixed arrays are filled by index and
		// keep their length, and out arrays are replaced by new arrays sized to the sheet.
		if (xmlNode != null)
		{
			string val = xmlNode.attributes["name"];

			switch (val)
			{
				case TAG_XP_TABLE :
					ReadParamListValues(xmlNode, XPTable);
					break;

				// The pnj list is rebuilt from the strings: the string at position i becomes the
				// vignette of entry i.
				case TAG_PNJ_INFO_LIST :
					List<string> _PnjNameList = new List<string>();
					ReadParamListValues(xmlNode, _PnjNameList);
					int i = 0;
					m_pnjInfoList.Clear();	// on commence par tout vider

					foreach(string _PnjVignettesInfo in _PnjNameList)
					{
						// SetPnjVignette grows the list as needed, so entry i ends up with id i
						// after a fresh load.
						SetPnjVignette(i, _PnjVignettesInfo);
						i++;
					}
					break;

				case TAG_ITEMS_SLICES : 
					ReadParamListValues(xmlNode, ItemsSlices);
					break;

				case TAG_MISSIONTYPEMAXCOUNTLIST :
					ReadParamListValues(xmlNode, missionTypeMaxCountList);
					break;

                case TAG_ITEM_CARDBOX :
 					ReadParamListValues(xmlNode, listItemCardbox);
                    break;

				case TAG_MISSION_START_TUTO :
					ReadParamListValues(xmlNode, listMissionsStartTuto);
					break;

				// The gauge arrays keep their five slots; only the slots named in the sheet are
				// overwritten.
				case TAG_GAUGESMAX:
					ReadParamArrayIntValues(xmlNode, gaugesMaxInit);
					break;

				case TAG_GAUGESMAXFINAL:
					ReadParamArrayIntValues(xmlNode, gaugesMaxFinal);
					break;

				case TAG_GAUGESLEVELUPMAXUPGRADE:
					ReadParamArrayIntValues(xmlNode, gaugesLevelUpMaxUpgrade);
					break;

				case TAG_GAUGESEVOFREQUENCY:
					ReadParamArrayIntValues(xmlNode, gaugesEvoFrequency);
					break;

				case TAG_GAUGESEVOVALUE:
					ReadParamArrayIntValues(xmlNode, gaugesEvoValue);
					break;

				case TAG_GAUGESSPARK:
					ReadParamArrayIntValues(xmlNode, gaugesSparkThreshold);
					break;

				
				case TAG_WASTE_SPAWNFREQUENCY:
					// out assigns a new array, so the field's previous contents and length are
					// discarded.
					ReadInitArrayInt(xmlNode, out waste_SpawnFrequency);
					break;
				
				
				case TAG_WASTE_CHANCETOSPAWN:
					ReadInitArrayInt(xmlNode, out waste_ChanceToSpawn);
					break;

				
				case TAG_SKILLSSTAGE:
					// StageSkill is replaced entirely, including its row count, by the sizes given
					// in the sheet.
					ReadDoubleList(xmlNode, out StageSkill);
					break;
					
				case TAG_ENERGIE_PER_STAGE:
					ReadInitArrayInt(xmlNode, out EnergyGainPerStage);
					break;
				
				case TAG_STAGE_QUALITY_MIN:
					ReadParamArrayIntValues(xmlNode, StageForQualityMin);
					break;
				
				case TAG_PREMIUM_INGENIOUS:
					ReadInitArrayInt(xmlNode, out PercentEvolutionPremiumIngenious);
					break;

				case TAG_PRODUCTESTIMATIONWEIGHTLIST :
					ReadParamArrayIntValues(xmlNode, productEstimationWeightList);
					break;
					
				case TAG_PRODUCTESTIMATIONMAXLIST :
					ReadParamArrayIntValues(xmlNode, productEstimationCountMaxList);
					break;
					
				
				case TAG_ANIMSTAND_SPECIALTAGLIST :
					// Tags and their requirement lists are filled in one pass; see
					// ReadParamListRequirementsValues for how indexes pair them.
					ReadParamListRequirementsValues(xmlNode, animStand_SpecialTagList, animStand_SpecialRequiremetList);
					break;
				
				case TAG_ANIMSTAND_SPECIALWEIGHTLIST :
					ReadParamListValues(xmlNode, animStand_SpecialWeightList);
					break;
					
				case TAG_ANIMHURT_TAGLIST :
					ReadParamListValues(xmlNode, animHurt_TagList);
					break;
				
				case TAG_MOVE_ANIMTAGLIST :
					ReadParamArrayIntValues(xmlNode, move_animTagList);
					break;

				case TAG_MOVE_SPEEDLIST :
					ReadParamArrayIntValues(xmlNode, move_SpeedList);
					break;
			}
		}
	}

	// -----------
	
	public void ReadParamArrayIntValues(XMLNode xmlNode, int[] paramTab)
	{
		// Writes each child's "val" into the slot named by its "name"; the array keeps its length,
		// slots not named keep their values, and an index at or past the length is skipped. If two
		// children name the same slot the later one wins.
		if (xmlNode != null) 
		{
			int max = paramTab.Length;
		
			foreach(XMLNode child in xmlNode.children)
			{
				int index = int.Parse(child.attributes["name"]);
				
				if (index < max)
				{
					paramTab[index] = int.Parse(child.attributes["val"]);
				}
			}
		}
	}
	
	// -----------

	public void ReadParamArrayIntValues(XMLNode xmlNode, uint[] paramTab)
	{
		if (xmlNode != null) 
		{
			int max = paramTab.Length;
		
			foreach(XMLNode child in xmlNode.children)
			{
				int index = int.Parse(child.attributes["name"]);
				
				if (index < max)
				{
					// Same index rule as the int overload, with values parsed as unsigned, so a
					// negative "val" throws.
					paramTab[index] = uint.Parse(child.attributes["val"]);
				}
			}
		}
	}
	
	// -----------

	public void ReadInitArrayInt(XMLNode xmlNode, out int[] tab)
	{
		// Builds a new array with one slot per child, in child order; slots follow that order
		// rather than the "name" attribute. A null node yields an empty array.
		List<int> tmp = new List<int>();
		
		if (xmlNode != null) 
		{
			foreach(XMLNode child in xmlNode.children)
			{
				int index = int.Parse(child.attributes["name"]);
				tmp.Add(int.Parse(child.attributes["val"]));
			}
		}
		
		tab = tmp.ToArray();
	}
	
	// -----------
	
	void ReadParamListRequirementsValues(XMLNode xmlNode, List<int> paramList, List<System.Collections.Generic.List<RequirementModel>> reqListList)
	{
		// Clears both lists, then creates one empty requirement list per child so each child's
		// requirements can be stored at the index given by its "name", which must lie between 0
		// and the child count minus one. Tags are appended in child order, so tag i and
		// requirement list i line up when names run 0, 1, 2 in document order.
		if (xmlNode != null && paramList != null)
		{
			paramList.Clear();
			reqListList.Clear();
			
			for (int i = 0; i < xmlNode.children.Count; i++)
			{
				reqListList.Add(new System.Collections.Generic.List<RequirementModel>());
			}
			
			foreach(XMLNode child in xmlNode.children)
			{
				paramList.Add(int.Parse(child.attributes["val"]));
				
				foreach (XMLNode node in child.children)
				{
					if (node.tag == "requirement_list")
					{
						// Each "requirement_list" child adds its entries to the list chosen by the
						// parent child's name.
						InitRequirement(node, reqListList[int.Parse(child.attributes["name"])]);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Appends one parsed RequirementModel per child node, in order, without clearing the target
	/// first.
	/// </summary>
	void InitRequirement(XMLNode node, System.Collections.Generic.List<RequirementModel> reqList)
	{
		foreach (XMLNode child in node.children)
		{
			reqList.Add(RequirementModel.ParseRequirementModel(child));
		}
	}
	
	/// <summary>
	/// Clears the target and appends each child's "val" as an int in child order; a null node or
	/// list leaves the target as it was.
	/// </summary>
	void ReadParamListValues(XMLNode xmlNode, List<int> paramList)
	{
		if (xmlNode != null && paramList != null)
		{
			paramList.Clear();
			
			foreach(XMLNode child in xmlNode.children)
			{
				paramList.Add(int.Parse(child.attributes["val"]));
			}
		}
	}
	
	/// <summary>
	/// String counterpart of the int reader: values are kept as raw strings, unparsed.
	/// </summary>
	void ReadParamListValues(XMLNode xmlNode, List<string> paramList)
	{
		if (xmlNode != null && paramList != null)
		{
			paramList.Clear();
			
			foreach(XMLNode child in xmlNode.children)
			{
				paramList.Add(child.attributes["val"]);
			}
		}
	}
	
	// -----------
	
	void ReadDoubleList(XMLNode xmlNode, out int[,] tabToFill)
	{
		// Reads the dimensions from the "size0" and "size1" entries, then looks up each cell by
		// the name key_i_j; a cell the sheet lacks stays 0. With size0 2 and size1 3 it searches
		// six names, key_0_0 to key_1_2. Missing size entries or a null node give an empty 0 by 0
		// array.
		if (xmlNode != null)
		{		
			string nameKey;
			
			// Find returns the first child whose name matches, so a duplicated size entry is read
			// from its first occurrence.
			XMLNode size0Node = xmlNode.children.Find(delegate(XMLNode obj) { return obj.attributes["name"] == "size0";});
			XMLNode size1Node = xmlNode.children.Find(delegate(XMLNode obj) { return obj.attributes["name"] == "size1";});
			
			if (size0Node == null || size1Node == null)
			{
				tabToFill = new int[0, 0];
				return;
			}
			
			int size0 = int.Parse(size0Node.attributes["val"]);
			int size1 = int.Parse(size1Node.attributes["val"]);

			tabToFill = new int[size0, size1];
			
			XMLNode tmpNode;
			
			for (int i = 0; i < size0; i++)
			{
				for (int j = 0; j < size1; j++)
				{
					// The delegate reads nameKey when Find runs, so reassigning it before each
					// search selects the current cell.
					nameKey = "key_"+i+"_"+j;
					tmpNode = xmlNode.children.Find(delegate(XMLNode obj) { return obj.attributes["name"] == nameKey;});
					
					if (tmpNode != null)
					{
						tabToFill[i,j] = int.Parse(tmpNode.attributes["val"]);
					}
				}
			}
		}
		else
		{
			tabToFill = new int[0, 0];
		}
	}

	/// <summary>
	/// Returns one special stand animation's share of the total weight as a percentage: weights 2
	/// and 6 give 25 and 75. A zero total is divided as 1, so every result is then 0; indexAnim
	/// must be a valid index into the weight list.
	/// </summary>
	public float GetSpecialAnimChanceRatio(int indexAnim)
	{
		uint sum = 0;
		
		int c = animStand_SpecialWeightList.Count;
		for (int i = 0; i < c; i++)
		{
			sum += (uint)animStand_SpecialWeightList[i];
		}
		
		if (sum == 0)
		{
			sum = 1;
		}
		
		float chance = 100 * animStand_SpecialWeightList[indexAnim] / (float)sum;
		chance = Mathf.Clamp(chance, 0f, 100f);
		
		return chance;
	}

	
	/// <summary>
	/// Dispatches by name to one of three settings objects, each of which reads its own node; any
	/// other name is ignored.
	/// </summary>
	public void ReadLearningPool(XMLNode xmlNode)
	{
		if(xmlNode != null)
		{
			string val = xmlNode.attributes["name"];
			
			switch (val)
			{
				case TAG_ACTIVITY_LEARNING_POOL :
					activityLearningPoolSettings.Deserialize(xmlNode);
					break;
				
				case TAG_ITEM_LEARNING_POOL :
					itemLearningPoolSettings.Deserialize(xmlNode);
					break;
				
				case TAG_CLOTH_LEARNING_POOL :
					clothLearningPoolSettings.Deserialize(xmlNode);
					break;
			}
		}
	}
	
	// -----------
	
	public void ReadInterfaceAnimData(XMLNode xmlNode)
	{
		// The three lists are replaced before the null check, so a null node leaves them empty
		// while idToPriority keeps its previous contents.
		priorityToModifier = new List<int>();
		priorityToModifierId = new List<string>();
		priorityToAnimsList = new List<List<int>>();
		
		if (xmlNode != null)
		{
			int temp = 0;
			
			foreach (XMLNode child in xmlNode.children)
			{
				// Entries without child nodes are skipped and take no priority slot, so positions
				// count only the entries that carry animations.
				if (child.children.Count != 0)
				{
					List<int> tempList = new List<int>();
					
					priorityToModifier.Add(int.Parse(child.attributes["modifier"]));
					priorityToModifierId.Add(child.attributes["modifierId"]);
					
					foreach (XMLNode node in child.children)
					{
						// Each grandchild contributes one animation tag from its "tag" attribute,
						// kept in document order.
						tempList.Add(int.Parse(node.attributes["tag"]));
					}
					
					priorityToAnimsList.Add(tempList);
					
					temp++;
				}
			}
			
			// Rebuilt here because the lookup stores list positions, which have just changed.
			BuildInterfaceAnimDictionary();
		}
	}
	
	// -----------

	void BuildInterfaceAnimDictionary()
	{
		// One dictionary per INTERFACE_ANIMS_MODIFIER_TYPE value, rebuilt from scratch on every
		// call so removed or moved entries leave no stale keys.
		idToPriority = new Dictionary<string, int>[System.Enum.GetValues(typeof(INTERFACE_ANIMS_MODIFIER_TYPE)).Length];
		
		for (int i = 0; i < idToPriority.Length; i++)
		{
			idToPriority[i] = new Dictionary<string, int>();
		}
		
		for (int i = 0; i < priorityToModifier.Count; i++)
		{
			// The stored modifier integer indexes the dictionary array directly, so it must be 0
			// to 4. When an id repeats within one modifier type, the earlier position keeps the
			// mapping and the later one is only logged.
			if (!idToPriority[priorityToModifier[i]].ContainsKey(priorityToModifierId[i]))
			{
				idToPriority[priorityToModifier[i]].Add(priorityToModifierId[i],i);
			}
			else
			{
				Debug.LogError("Several definitions of the same status, priority : "+i);
			}
		}
	}

	// -----------
	
	public void InterfaceAnimsSwitchPriorities(int id1, int id2)
	{
		// Swaps the entries at two positions in all three parallel lists so they stay aligned,
		// then rebuilds the lookup since both positions changed.
		int p1 = priorityToModifier[id1];
		priorityToModifier[id1] = priorityToModifier[id2];
		priorityToModifier[id2] = p1;
		
		string p2 = priorityToModifierId[id1];
		priorityToModifierId[id1] = priorityToModifierId[id2];
		priorityToModifierId[id2] = p2;
		
		List<int> p3 = priorityToAnimsList[id1];
		priorityToAnimsList[id1] = priorityToAnimsList[id2];
		priorityToAnimsList[id2] = p3;
		
		BuildInterfaceAnimDictionary();
	}
	
	// -----------

	public void InterfaceAnimsRemovePriority(int id)
	{
		// Removal shifts every later entry down one position, so their priorities change; the
		// rebuild refreshes idToPriority accordingly.
		priorityToModifier.RemoveAt(id);
		priorityToModifierId.RemoveAt(id);
		priorityToAnimsList.RemoveAt(id);
		BuildInterfaceAnimDictionary();
	}

	public int getMinValueForStageSkill(GDConst.SKILLS skill, int segmentStartsZero)
	{
		// A stage's lower bound is the previous stage's upper bound plus one; for stage 0 the
		// previous index is -1, which yields 0, so stage 0 starts at 1.
		return getMaxValueForStageSkill(skill, segmentStartsZero -1) + 1;
	}

	public int getMaxValueForStageSkill(GDConst.SKILLS skill, int segmentStartsZero)
	{
		// A negative stage gives 0, a stage at or past the column count gives skillsMax, and
		// otherwise the stored upper bound is returned. With a row of 10, 20, 30 and skillsMax 40,
		// stage 1 gives 20 and stage 3 gives 40.
		int nbPalier = StageSkill.GetLength(1);
		if (segmentStartsZero < 0)
			return 0;
		
		if (segmentStartsZero >= nbPalier)
			return (int)skillsMax;

		return StageSkill[(int)skill, segmentStartsZero];
	}

	public int getStageSkill(GDConst.SKILLS skill, int skillValue)
	{
		// Returns the first stage whose upper bound is at least skillValue: with a row of 10, 20,
		// 30, a value of 10 gives 0, 15 gives 1, and 35 gives 3, the column count, which stands
		// for the open last stage.
		for (int i = 0; i < StageSkill.GetLength(1); i++)
		{
			if (skillValue <= StageSkill[(int)skill, i])
			{
				return i;
			}
		}
	
		return StageSkill.GetLength(1);
	}

	public float getStageSkillRatio(GDConst.SKILLS skill, int skillValue)
	{
		float ratio = 0f;
		
		// Locates skillValue within its stage as a 0 to 1 ratio. With a row of 10, 20, 30 and
		// skillsMax 40, a value of 15 is in stage 1 with bounds 11 to 20, so interval 9, inner 4
		// and ratio about 0.44. A value of 0 is in stage 0 with bounds 1 to 10; its inner offset
		// of -1 is clamped to 0.
		int stage = getStageSkill(skill, skillValue);
		int stageMin = getMinValueForStageSkill(skill, stage);
		int stageMax = getMaxValueForStageSkill(skill, stage);
		
		int interval = stageMax - stageMin;
		int innerValue = skillValue - stageMin;
		innerValue = Mathf.Clamp(innerValue, 0, interval);
		
		// A stage that spans a single value has an interval of 0 and yields ratio 0 rather than
		// dividing by zero.
		if(interval!=0)
		{
			ratio = (float)innerValue / (float)interval;
		}
		return Mathf.Clamp01(ratio);
	}


	/// <summary>
	/// Sets one slice's upper bound and pushes neighbours so the bounds stay increasing, each push
	/// leaving a gap of 2. With bounds 10, 20, 30, updateItemSlice(1, 35) stores 35, sees 30 at or
	/// below it and sets slice 2 to 37, giving 10, 35, 37; updateItemSlice(1, 5) instead sets slice
	/// 0 to 3, giving 3, 5, 30.
	/// </summary>
	public void updateItemSlice(int sliceNo, int max)
	{
		// Returning when the bound is already equal also ends the recursion once a pushed
		// neighbour already holds the required value.
		if(ItemsSlices[sliceNo] == max) 
			return;
		
		// A negative bound is stored as 0.
		if(max < 0)
		{
			max = 0;
		}

		if(sliceNo < 0) 
		{
			sliceNo = 0;
		}
		
		ItemsSlices[sliceNo] = max;
		
		if(sliceNo > 0)
		{
			int maxInf = ItemsSlices[sliceNo-1];

			if(maxInf >= max)
			{
				// A lower neighbour at or above the new bound moves to two below it, and the
				// recursive call pushes further slices down if needed.
				updateItemSlice(sliceNo-1, max - 2);
			}
		}
		
		if(sliceNo + 1 <= ItemsSlices.Count - 1)
		{
			int maxSup = ItemsSlices[sliceNo + 1];
			
			if(maxSup <= max)
			{
				// An upper neighbour at or below the new bound moves to two above it, recursing
				// upward the same way.
				updateItemSlice(sliceNo + 1, max + 2);
			}
		}
	}

	/// <summary>
	/// Returns the first slice whose upper bound is at least val; values above the last bound fall
	/// into the last slice. With bounds 10, 20, 30, a value of 15 gives 1 and 50 gives 2; an empty
	/// list gives -1.
	/// </summary>
	public int getSliceForValue(int val)
	{
		for(int i = 0; i < ItemsSlices.Count; i++)
		{
			if(val <= ItemsSlices[i])
			{
				return i;
			}
		}
		
		return ItemsSlices.Count - 1;
	}

	public int GetMaxSkillSlice(int sliceVal)
	{
		// The upper bound is the stored value itself; with bounds 10, 20, 30 slice 1 ends at 20.
		return ItemsSlices[sliceVal];
	}

	public int GetMinSkillSlice(int sliceVal)
	{
		// Slice 0 starts at 0; any other slice starts one above the previous bound, so with bounds
		// 10, 20, 30 slice 1 spans 11 to 20.
		if(sliceVal == 0)
		{
			return 0;
		}
		return ItemsSlices[sliceVal - 1] + 1;
	}

	public int getMaxSkillSlice()
	{
		// An empty list gives 0 rather than reading past its end.
		if(ItemsSlices.Count == 0)
		{
			return 0;
		}
		
		return ItemsSlices[ItemsSlices.Count - 1];
	}

	public void removeItemSlice(int sliceNo)
	{
		// Slice minimums come from the previous bound, so removing a slice makes the next one
		// start where the removed slice started.
		ItemsSlices.RemoveAt(sliceNo);		
	}

	public void addItemSlice(int max)
	{
		// The first bound is accepted as given, with nothing to compare it to.
		if(ItemsSlices.Count == 0)
		{
			ItemsSlices.Add(max);
			return;
		}

		int maxInf = ItemsSlices[ItemsSlices.Count-1];
		
		// A new bound that is not above the last one becomes last + 1, so with a last bound of 20,
		// adding 5 appends 21 and the list stays increasing.
		if(maxInf < max)
		{
			ItemsSlices.Add(max);
		}
		else
		{
			ItemsSlices.Add(maxInf+1);
		}
	}

	// -----------

	public class CPnjInfo
	{
		//--------------------
		public		int			id	= 0;
		//--------------------
		public		string		pnjVignette					= string.Empty;
		//--------------------
		public	Texture2D	pnjVignetteTexture;
		//--------------------

		public CPnjInfo()
		{
			//--------------------
		}
		
		public string	GetPnjNameTxtKey()
		{
			// The key is built from id, not from the entry's current list position, so after
			// removals the key follows the id an entry was created with.
			string		txtKey	= "txt_pnj_name_" + id.ToString();
			//--------------------
			return txtKey;
		}
		//--------------------
		public	bool	GetPnjName(ref string _pnjName)
		{
			// The name comes from the text manager; an empty result is replaced by a placeholder
			// that embeds the key, and the method returns false. The ref string is always
			// assigned.
			bool	isOk	= false;
			//--------------------
			_pnjName = MelviFen.Unity.UTextManager.GetText(GetPnjNameTxtKey());
			
			if (string.IsNullOrEmpty(_pnjName))
				_pnjName = "Pnj name " + GetPnjNameTxtKey() + " TBD";
			else
				isOk	= true;
			//--------------------
			return isOk;
		}
	}
	// -----------
	public	List<CPnjInfo>				m_pnjInfoList	= new List<CPnjInfo>();
	// -----------
	// -----------

	public	int	GetPnjInfoCount()
	{
		// Counts every entry, including those created blank by SetPnjVignette.
		return m_pnjInfoList.Count;
	}
	// -----------
	
	public	string	GetPnjName(int _idx)
	{
		// An index outside the list returns an error text instead of throwing; & evaluates both
		// comparisons, but the list is indexed only when both pass.
		string	pnjName		= "GetPnjName-> Index de pnj inexistant : "+_idx;
		if ( (_idx >= 0) &
			 (_idx < m_pnjInfoList.Count) )
		{
			m_pnjInfoList[_idx].GetPnjName(ref pnjName);
		}
		//--------------------
		return pnjName;
	}
	// -----------
	public	string	GetPnjNameTxtKey(int _idx)
	{
		// Same index rule as GetPnjName, returning the entry's key or an error text.
		string	pnjNameTxtKey	= "GetPnjNameTxtKey-> Index de pnj inexistant : "+_idx;
		if ( (_idx >= 0) &
			 (_idx < m_pnjInfoList.Count) )
		{
			pnjNameTxtKey = m_pnjInfoList[_idx].GetPnjNameTxtKey();
		}
		//--------------------
		return pnjNameTxtKey;
	}
	// -----------
	
	public	bool	GetPnjName(string _pnjVignetteName, ref string _pnjName)
	{
		// Searches entries by vignette name and uses the first match; with no match it returns
		// false and leaves the name empty.
		bool	isFound			= false;
		//--------------------
		_pnjName				= string.Empty;
		//--------------------
		foreach(CPnjInfo pnjInfo in m_pnjInfoList)
		{
			if (pnjInfo.pnjVignette == _pnjVignetteName)
			{
				pnjInfo.GetPnjName(ref _pnjName);
				isFound	= pnjInfo.GetPnjName(ref _pnjName);
				break;
			}
		}
		//--------------------
		return isFound;
	}
	// -----------
	public void		AddPnjInfo()
	{
		CPnjInfo	pnjInfo			= new CPnjInfo();
		//--------------------
		pnjInfo.pnjVignette			= string.Empty;
		
		// The id is the list count at creation; RemovePnjInfo does not renumber, so later entries
		// keep their ids and an id can differ from its index.
		pnjInfo.id					= m_pnjInfoList.Count;
		//--------------------
		m_pnjInfoList.Add(pnjInfo);
	}
	// -----------
	public void		RemovePnjInfo(int _idx)
	{
		// An index outside the list is ignored.
		if ( (_idx >= 0) &
			 (_idx < m_pnjInfoList.Count) )
		{
			m_pnjInfoList.RemoveAt(_idx);
		}
	}
	// -----------

	public	string	GetPnjVignette(int _idx)
	{
		// Returns the stored vignette name, or an error text for an index outside the list.
		string	pnjVignette		= "GetPnjVignette-> Index de pnj inexistant : "+_idx;
		if ( (_idx >= 0) &
			 (_idx < m_pnjInfoList.Count) )
		{
			pnjVignette			= m_pnjInfoList[_idx].pnjVignette;
		}
		//--------------------
		return pnjVignette;
	}
	// --------------------

	public void		SetPnjVignette(int _idx, string _pnjVignette)
	{
		// Negative indexes are ignored; an index past the end adds blank entries until it exists,
		// so SetPnjVignette(3, name) on an empty list creates four entries with ids 0 to 3 and
		// sets only the last.
		if (_idx >= 0)
		{
			while (m_pnjInfoList.Count <= _idx)
			{
				AddPnjInfo();
			}
			
			if ( (_idx < m_pnjInfoList.Count) & 
				 (_idx >= 0 ) &
				 (_idx < m_pnjInfoList.Count) )
			{
				m_pnjInfoList[_idx].pnjVignette	= _pnjVignette;
			}
		}
	}
	// -----------

	public Texture2D	GetPnjVignetteTexture(int _idx)
	{
		// Returns null for an index outside the list, and also when the entry has no texture
		// assigned.
		Texture2D	texture				= null;
		//--------------------
		if ( (_idx >= 0) &
			 (_idx < m_pnjInfoList.Count) )
		{
			texture	= m_pnjInfoList[_idx].pnjVignetteTexture;
		}
		//--------------------
		return texture;
	}
	// -----------

	public void		SetPnjVignetteTexture(int _idx, Texture2D _pnjVignetteTexture2D)
	{
		// An index outside the list is ignored.
		if ( (_idx >= 0) &
			 (_idx < m_pnjInfoList.Count) )
		{
			m_pnjInfoList[_idx].pnjVignetteTexture	= _pnjVignetteTexture2D;
		}
	}
	
	// ---------------------------
	public int GetRndHurtAnimTag()
	{
		// Picks one hurt tag uniformly; the integer Range excludes count, so every index in the
		// list can be drawn. An empty list returns -1.
		int		indexTag		= -1;
		
		int		count			= animHurt_TagList.Count;
		if (count > 0)
		{
			int	indexRnd			= UnityEngine.Random.Range(0, count);
			indexTag				= animHurt_TagList[indexRnd];
		}
		//--------------------
		return indexTag;
	}
	
	// ---------------------------
	public int	GetFunItemUseLimit(int _level)
	{
		// The limit is base plus the floor of gain times level, clamped to 0..max. With base 2,
		// gain 0.5 and level 5 it is 2 + 2 = 4; a max of 3 makes it 3, while a negative max leaves
		// it uncapped.
		int	itemUseLimit		= m_fun_item_use_limit_base + 	Mathf.FloorToInt((float)(m_fun_item_use_limit_level_Gain * _level));
		int	itemUseLimitMax		= itemUseLimit;
		if (m_fun_item_use_limit_max >= 0)
		{
			// The raised maximum is written back into the field, so a max below base, such as base
			// 5 and max 3, becomes 5 for this and every later call.
			m_fun_item_use_limit_max	= Mathf.Max(m_fun_item_use_limit_base, m_fun_item_use_limit_max);
			itemUseLimitMax				= m_fun_item_use_limit_max;
		}
		itemUseLimit			= Mathf.Clamp(itemUseLimit, 0, itemUseLimitMax);
		//--------------------
		return itemUseLimit;
	}
	// ---------------------------
	public float	GetFunHappinessGainRatio(int _level)
	{
		// The percentage is base plus gain times level, clamped to 0..max and returned as a
		// fraction. With base 10, gain 2 and level 5 it is 20; a max of 15 makes the result 0.15.
		float	happinessGainRatio		= (float)m_fun_happiness_gain_base + ((float)m_fun_happiness_gain_level_Gain * (float)_level);
		float	happinessGainRatioMax	= happinessGainRatio;
		if (m_fun_happiness_gain_max >= 0)
		{
			// Written back the same way as the item use maximum, so a max below base is raised to
			// base permanently.
			m_fun_happiness_gain_max		= Mathf.Max(m_fun_happiness_gain_max, m_fun_happiness_gain_base);
			happinessGainRatioMax			= m_fun_happiness_gain_max;
		}
		happinessGainRatio		= Mathf.Clamp((float)happinessGainRatio, 0f, happinessGainRatioMax);
		//--------------------
		return happinessGainRatio / 100;
	}

	// ---------------------------
	public int	GetFunHappinessGain(int _level)
	{
		// The gain is the happiness gauge maximum at this level times the ratio, floored and never
		// below 1. A gauge maximum of 80 and ratio 0.15 give 12; a ratio of 0 still gives 1.
		int		happinessGain		= Mathf.Max(
            1,
			Mathf.FloorToInt(GetGaugeMax(GDConst.GAUGES.HAPPINESS, _level) *  GetFunHappinessGainRatio(_level))
			);
		
		//--------------------
		return happinessGain;
	}

	// ---------------------------
	public int	GetFunHappinessFrequency()
	{
		// Raises the stored frequency to at least 1 before returning it, so a caller dividing by
		// it never sees 0.
		m_fun_happiness_gain_frequency		= Mathf.Max(m_fun_happiness_gain_frequency, 1);
		//--------------------
		return (int)m_fun_happiness_gain_frequency;
	}

	// ---------------------------
	// ---------------------------
	public int	GetGaugeMax(GDConst.GAUGES _gaugeId, int _level)
	{
		// A gauge's maximum at a level is its initial value plus (level - 1) upgrades, capped by
		// its final value and then by gaugesMaxFinalMax. With initial 50, upgrade 10 and final
		// 100, level 1 gives 50, level 4 gives 80, and level 8 gives 120 capped to 100. Levels of
		// 0 or below count as level 1.
		int		levelTmp	= _level - 1;
		levelTmp			= System.Math.Max(levelTmp, 0);
		int		gaugeMax	= (int)gaugesMaxInit[(int)_gaugeId];
		// The uint table values are cast to int before the multiplication and the comparisons.
		gaugeMax			+= levelTmp * (int)gaugesLevelUpMaxUpgrade[(int)_gaugeId];
		gaugeMax			= System.Math.Min(gaugeMax, (int)gaugesMaxFinal[(int)_gaugeId]);
		gaugeMax			= System.Math.Min(gaugeMax, (int)gaugesMaxFinalMax);
		//--------------------
		return gaugeMax;
	}
	// ---------------------------
	public int	GetLevelMax()
	{
		// The level cap is the number of XPTable entries, so an empty table gives 0; a null table
		// logs an error and keeps the default of 1.
		int		levelMax	= 1;
		//--------------------
		if (XPTable != null)
		{
			levelMax		= XPTable.Count;
		}
		else
		{
			Debug.LogError("GDModel.GetLevelMax() XPTable == null");
		}
		//--------------------
		return levelMax;
	}
	// ---------------------------

}
