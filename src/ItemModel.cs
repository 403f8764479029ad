/*
 * Holds the game's item catalog, loaded from a zipped XML file, and the model built from each item
 * node. Deserialize is a coroutine that fills a static dictionary keyed by item id. Each node goes
 * through the XML constructor, which reads the required attributes, decodes the capability bit
 * field, and then lets child elements such as buy, sell, edible, kit and room fill or override
 * specific fields. Static lookups by id or by type read that dictionary, with a whole-list cache
 * and a per-type cache on top. Instance methods derive prices, sell/trash/gift rules, food
 * classes, skill bonuses and sort orders from the fields, and static helpers build preview file
 * paths and scale preview textures.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Xml;
using System.Collections;

using UnityEngine;

using Object = UnityEngine.Object;





/// <summary>
/// Instances created by Deserialize are shared through the static dictionary. A change made to one
/// object is therefore seen by every later lookup of that id.
/// </summary>
public class ItemModel : IComparable<ItemModel>
{
	public override string ToString()
	{
		return "ItemModel itemId=" + id + " ('" +getDebugName()+ "') " + ((isPremium==true) ? " - Premium - " : string.Empty + GetItemType());
	}
	
    /// <summary>
    /// Index 0 of optionsCategory. A skillCategory of 0 means the item has no skill, and the skill
    /// helpers below return "none" for it.
    /// </summary>
    public const string NoCategory = "None";

    public const string AUNCUN = "Auncun";
    public const string FRIGO = "Frigo";
    public const string PENDERIE = "Penderie";
    public const string CAVE = "Cave";

    /// <summary>
    /// GetCategoryName indexes this array directly by skillCategory, while IsItemSkillCategory
    /// casts skillCategory - 1 to GDConst.SKILLS. The two agree only while the entries after
    /// NoCategory follow the enum's order. With nine entries, skillCategory must be 0 to 8, or
    /// GetCategoryName throws.
    /// </summary>
    public static readonly string[] optionsCategory = { 
        NoCategory, 
        GDConst.SKILLS.SPORT.ToString(), 
        GDConst.SKILLS.BRICOLAGE.ToString(), 
        GDConst.SKILLS.ART.ToString(),  
		GDConst.SKILLS.NATURE.ToString(), 
        GDConst.SKILLS.CLEANNESS.ToString(), 
        GDConst.SKILLS.COOK.ToString(), 
        GDConst.SKILLS.FASHION.ToString(), 
        GDConst.SKILLS.INGENOUS.ToString(),
    };

    public static string[] optionsDirshape = { "Maigrir", "Grossir", "Muscle" };

    public static readonly string[] optionsContainer = { AUNCUN, FRIGO, PENDERIE, CAVE };

    private static string[] itemTypeDescriptions;
    
    public static string[] GetItemTypeDescriptions()
    {
        return itemTypeDescriptions;
    }

    private static Dictionary<uint, Texture2D> listPreview;
    /// <summary>
    /// Starts as the time the class was loaded. Deserialize replaces it when the file's root
    /// carries an xlsTimestamp attribute.
    /// </summary>
    protected static DateTime timestamp = DateTime.Now;

    /// <summary>
    /// Deserialize fills these with the first id of each face-part type it meets in file order
    /// (mouth 55, nose 53, eyes 51, matching the ItemType members). A value of 0 means no such item
    /// was read, and an id is only recorded while the field is still 0.
    /// </summary>
    public static uint firstMouth;
    public static uint firstNose;
    public static uint firstEye;

    /// <summary>
    /// Highest id read by Deserialize. The parameterless constructor gives new items maxId + 1 as a
    /// provisional id.
    /// </summary>
    private static int maxId;
    
    /// <summary>
    /// Key of this item in the static dictionary and of the generated localization keys ITEM_NAME_
    /// and ITEM_DESC_.
    /// </summary>
    public uint id;

    /// <summary>
    /// Each entry pairs a category (GDConst.SKILLS + 1, see BonusCategory) with a bonus value.
    /// InitBonus appends entries without removing duplicates.
    /// </summary>
    public List<CategoryBonus> listCategoryBonus = new List<CategoryBonus>();

	public AnimationModel animModel;

    /// <summary>
    /// Used to identify item type
    /// </summary>
    public uint itemTypeId;
    
    /// <summary>
    /// Sub type of decoration (grass, fence, traffic)
    /// </summary>
    public TYPE_DECOR decorType;


    public int level;

    public int skillStage;

    /// <summary>
    /// Category sport,bricolage,nature,....
    /// </summary>
    public int skillCategory;

    /// <summary>
    /// Starts at 0, but GetActivitySkillGainCount clamps to 1..3. The effective count is therefore
    /// 1 until the XML sets it, and getDisplayDescription's "&gt; 1" test reads this raw field.
    /// </summary>
    private int m_activitySkillGainCount = 0;

    private int m_sleepLevelVariation = 0;

    /// <summary>
    /// Bonus category for current activity, should'nt be serialized
    /// </summary>
    private int m_activitySkillBonus = 0;

    /// <summary>
    /// Capability : canBeDropOnMap
    /// </summary>
    public bool posableOnMap;
    
    /// <summary>
    /// Capability : canBeDropOnFloor
    /// </summary>
    public bool posableOnGround;

    /// <summary>
    /// Capability : canBeDropOnWall
    /// </summary>
    public bool wallObject;

    /// <summary>
    /// Capability : canBeDropOnWall (for decorItems, you can't place a character on top)
    /// </summary>
    public bool wallDecoration;

    /// <summary>
    /// Capability : canBeDropOnSupport
    /// </summary>
    public bool posableOnSupport;

    /// <summary>
    /// Capability : canBeWalkOn
    /// </summary>
    public bool canBeWalkOn;

    /// <summary>
    /// Capability : canBeDropOn drawer
    /// </summary>
    public bool stockable;

    /// <summary>
    /// Capability : isAlwaysAccessible true even if an item can be dropped above it
    /// </summary>
    public bool alwaysAccessible;

    /// <summary>
    /// Capability : canSupport
    /// </summary>
    public bool canSupport;

    /// <summary>
    /// Capability : isUsable
    /// </summary>
    public bool usable;
    public int modificatorAchieve;
    public int modificatorResult;
	public uint mainActivityID ;
    
    private bool _breakable;  
    /// <summary>
    /// Capability : isBreakable
    /// </summary>
    public bool breakable
    {
        get
        {
            return _breakable;
        }
        set
        {
            _breakable = value;
        }
    }

    public int speedBreakable;
    public int repairDifficulty;
    public uint idObjectBreak;

	/// <summary>
	/// Capability : isDirty
	// </summary>
    public bool dirty;	
	public int speedDirty;

	/// <summary>
	/// Capability : isBuyable
	/// </summary>
    public bool isBuyable;
    public bool isLovePrice;
    /// <summary>
    /// These defaults equal m_min_lovePrice and m_min_coinPrice, the floors that the price setters
    /// enforce.
    /// </summary>
    private int m_lovePrice = 1;
    private int m_coinPrice = 10;
    
    /// <summary>
    /// Force item id to have a price different than calculated by the formula (exceptionnal value)
    /// </summary>
	private int m_forcedPrice;
    /// <summary>
    /// Item has a forced price different from formula
    /// </summary>
    private bool m_isForcedPrice;

    /// <summary>
    /// Capability : isTrashable
    /// </summary>
    private bool m_isTrashable;

	/// <summary>
	/// Capability : isSellable
	/// </summary>
	public bool m_isSellable;
    /// <summary>
    /// Floor of 1 matches m_min_priceSell. The priceSell setter never lets it drop below that.
    /// </summary>
    private int m_priceSell = 1;

	/// <summary>
	/// Capability : isCraftable
	/// </summary>
	public bool craftable;	
	public int difficulty;
	public int timeCraft;
	public int gainXp;
	public int gainCategoryPoint;
	/// <summary>
	/// Idobject in case of WOW crate
	/// </summary>
	public int idPremium;
	public int idObjectFail;
    public bool isPremium;

	/// <summary>
	/// Capability : isEdible
	/// </summary>
    public bool isEdible;
    public bool isDrink;
	public int hungryPercent;
	public int energyPercent;
	public int diseasePercent;
	public int happinessPercent;
	public int wasteCreate;
	public int pershapePercent;
	public int dirShape;

	public int boost_durationInSec;
	/// <summary>
	/// A factor of 1 means no boost. IsBoostFood needs a factor above 1 together with a positive
	/// duration.
	/// </summary>
	public int boost_factor = 1;
	public bool boost_inlove;

    // extra
    public bool isWishItem;

    // container
    public bool isContainer;

	/// <summary>
	/// Capability : isContainer
	/// </summary>
    public int indexContainer = -1;
    public int nbContainer;
    



	/// <summary>
	/// tells if a prefab is animated (envelope, has bones: hand, torse, ...)
	/// </summary>
    public bool animated;
    /// <summary>
    /// Does the item should be show in the shop/integration list to the player
    /// </summary>
    private bool _integratedingame;
    public bool integratedIngameBecomeInvalidWarnUser;
    public bool integratedingame
    {
        get
        {
            // A set flag is overridden to false when this id appears in Const.InvalidItemIdList.
            // The list is scanned linearly on every read, and IsItemValid, IsSellable and the type
            // filters all rely on this.
            if (_integratedingame && Const.InvalidItemIdList != null)
            {
                foreach (uint i in Const.InvalidItemIdList)
                {
                    if (i == id)
                    {                        
                        // This item is shop integrated but is added to invalid list
                        return false;
                    }
                }
            }

            return _integratedingame;
        }
        set
        {
            _integratedingame = value;
        }  
        
    }
    /// <summary>
    /// The parent activity
    /// </summary>

    public uint kitActivityId ;   
    /// <summary>
    /// the resulting object describes the final recipe for craft
    /// </summary>
    private uint _kitProductID ;
    public uint kitProductID 
    {
        get { return _kitProductID; }
        set { _kitProductID = value; }    
    }
    
    /// <summary>
	/// the item consumed during the activity
	/// </summary>
    public int kitUsedItemID = -1;
    public int kitSkillMin;
    public int bonusSuccess;
    /// <summary>
    /// This initializer is replaced whenever a kit child is parsed. InitKit's TryParse writes 0
    /// (RUNNING) when the subcategory attribute is missing.
    /// </summary>
    public uint kitSubcategory = (uint)KitSubcategory.VARIOUS ;



    /// <summary>
    /// COUNT follows VARIOUS, so it equals the number of real subcategories (8) and can bound loops
    /// over them.
    /// </summary>
    public enum KitSubcategory
    {
        RUNNING=0,
        MARTIAL=1,
        LIFTING=2,
        WRITING=3,
        MUSIC=4,
        DANCE=5,
        FASTFOOD=6,
        VARIOUS=7,
        COUNT
    };
    
    /// <summary>
    /// the item apparition zone 
    /// </summary>

    public uint zonewidth;
    public uint zoneheight;

	private int _buildDuration = 1;
	public int buildduration 
	{
		get {return _buildDuration;}
		set 
		{
			// Any zero or negative duration becomes 1. For example, buildduration = -5 stores 1
			// and buildduration = 4 stores 4.
			if (value <= 0)
			{
				_buildDuration = 1;
			}
			else
			{
				_buildDuration = value;
			}
		}
	}
	
	private int _buildmaxfriends = 1;
    /// <summary>
	/// number of friends simultaneously allowed to work on the same room
	/// </summary>
	public int buildmaxfriends 
	{
		get {return _buildmaxfriends;}
		set 
		{
			// Same floor as buildduration: a value of 0 or below stores 1, so at least one friend
			// can always work on the room.
			if (value <= 0)
			{
				_buildmaxfriends = 1;
			}
			else
			{
				_buildmaxfriends = value;
			}
		}	
	}
	
	public int priceToFinish;
	
	/// <summary>
	/// Room capabilities
	/// </summary>
	public uint roomWidth;
	public uint roomHeight;

	/// <summary>
	/// In-game item names/descriptions
	/// </summary>
	/// 
	public string[] names;
	public string[] descriptions;
    /// <summary>
    /// InitChildNodes replaces both keys with ITEM_NAME_/ITEM_DESC_ plus the id. A key attribute
    /// from the file never survives the parse.
    /// </summary>
    public string keyName = string.Empty;
    public string keyDescription = string.Empty;
	
	/// <summary>
	/// if item can be found as gift by the users.
	/// </summary>
	/// 
	public CharacterConstants.TYPE_GAINS TypeGift;
	public int GainValue;


    //extra properties
    public string extraProperties = null;

    private bool mustReserialize;

    private uint _idItemReference;
    /// <summary>
    /// Read-only outside this class. It is set only from the optional refid attribute, and is 0
    /// when that attribute is absent.
    /// </summary>
    public uint idItemReference
    {
        get { return _idItemReference; }
    }

    /// <summary>
    /// Pre-fills one empty name and one empty description per known language, so the display
    /// getters can index by language without null checks. The XML constructor then overwrites the
    /// provisional id.
    /// </summary>
    public ItemModel(XMLNode itemNode = null)
    {
        names = new string[Const.languagesDiminutif.Length];
        descriptions = new string[Const.languagesDiminutif.Length];
        for (int i = 0; i < names.Length; i++)
        {
            names[i] = string.Empty;
            descriptions[i] = string.Empty;
        }

        // Provisional id of maxId + 1. It stays in place only when no node is given. Otherwise
        // InitAttributes replaces it with the id attribute.
        id = (uint)(maxId + 1);

        if (itemNode != null)
        {
            InitFromXML(itemNode);
        }

        animModel = null;
    }

    /// <summary>
    /// Sets only id, resource name and type. The language arrays stay as their field defaults here.
    /// </summary>
    public ItemModel(uint id, string resource, string tagElem, uint type)
    {
        this.id = id;
        nameResources = resource;
        itemTypeId = type;
        animModel = null;
    }

    public ItemType GetItemType()
    {
        return (ItemType)itemTypeId;
    }

    public string GetCategoryName()
    {
        // Throws IndexOutOfRangeException when skillCategory is negative or above 8.
        return optionsCategory[skillCategory];
    }

    public bool IsItemSkillCategory(GDConst.SKILLS _skillType)
    {
        bool isSkillCategory = false;
        // skillCategory 0 (NoCategory) never matches a skill. Any other value k maps to
        // GDConst.SKILLS value k - 1.
        if (skillCategory > 0)
        {
            GDConst.SKILLS itemSkill = (GDConst.SKILLS)(skillCategory - 1);
            isSkillCategory = itemSkill == _skillType;
        }
        return isSkillCategory;
    }

    public int GetActivitySkillGainCount(ActivityModel _activityModel)
    {
        // Starts from the global gain in GDModel. The item's own 1..3 count replaces it only when
        // the item's skill category equals the skill the activity teaches.
        int gainCount = GDModel.instance.activitySkillGain;
        if (_activityModel != null && IsItemSkillCategory(_activityModel.GetLearningSkillType()))
        {
            gainCount = GetActivitySkillGainCount();
        }
        return gainCount;
    }

    public int GetActivitySkillGainCount()
    {
        // The clamp here also covers the field's initial 0. A stored 5 reads back as 3 and a
        // stored 0 as 1.
        return Mathf.Clamp(m_activitySkillGainCount, 1, 3);
    }

    public void SetActivitySkillGainCount(int _count)
    {
        m_activitySkillGainCount = Mathf.Clamp(_count, 1, 3);
    }

    public int GetSleepLevelVariation()
    {
        return m_sleepLevelVariation;
    }

    public void SetSleepLevelVariation(int _sleepLevelVariation)
    {
        m_sleepLevelVariation = _sleepLevelVariation;
    }

    public string getDisplayName()
    {
        // Returns an empty string rather than throwing when the current language index lies past
        // the array.
        if (names.Length > (int)Const.CURRENT_LANG)
        {
            return names[(int)Const.CURRENT_LANG];
        }
        return string.Empty;
    }

    public string getDebugName()
    {
        // Uses the entry at index 2 whatever the current language is, and "unknown" when the array
        // has fewer than three entries.
        if (names.Length > 2)
        {
            return names[2];
        }
        return "unknown";
    }

    public string getDisplayDescription()
    {
        // When AIViewer.instance exists, a debug summary replaces the localized description. It
        // lists id, level, premium, skill, gain count, bonuses, sleep data for items accepted by
        // that activity check, and the food class.
        if (AIViewer.instance != null)
        {
            string info = "DebugInfo(P): ";
            info = info + "Id:" + id;
            info += "  ";
            info = info + "level:" + level;
            info += "  ";
            if (isPremium)
            {
                info += "Premium";
                info += "  ";
            }
            info = info + "Skill:" + GetCategoryName();
            if (m_activitySkillGainCount > 1)
            {
                info = info + "ActivitySkillGain:" + GetActivitySkillGainCount();
            }
            if (listCategoryBonus != null)
            {
                foreach (CategoryBonus categoryBonus in listCategoryBonus)
                {
                    if (categoryBonus != null)
                    {
                        int bonus = categoryBonus.bonus;
                        // CategoryBonus.category is stored one above GDConst.SKILLS, so 1 is shown
                        // as skill 0.
                        GDConst.SKILLS skill = (GDConst.SKILLS)(categoryBonus.category - 1);
                        info += "  ";
                        info = info + "Bonus: " + skill + "(" + bonus + ")";
                    }
                }
            }
            if (ActivityModel.CanUseItem(3u, this))
            {
                info += "  ";
                info = info + "Sleep_Level: " + SleepConsequenceModel.GetSleepLevel(this, -1);
                info += "  ";
                info = info + "Sleep: " + Utils.SecondsToDateString((double)SleepConsequenceModel.GetSleepFrequency(this, Main.Instance.Player.level, -1f), false);
            }
            if (isEdible)
            {
                info = info + "Food: " + GetFoodInfo();
            }
            return info;
        }

        if (descriptions.Length > (int)Const.CURRENT_LANG)
        {
            string description = descriptions[(int)Const.CURRENT_LANG];
            // An empty localized description falls back to the display name, so callers always get
            // some text when the language slot exists.
            if (description.Length == 0)
            {
                return getDisplayName();
            }
            return description;
        }
        return string.Empty;
    }

    public int GetTotalSkillBonus()
    {
        // Plain sum of all bonus values. Negative bonuses reduce the total, and SortBest compares
        // on it.
        int total = 0;
        if (listCategoryBonus != null)
        {
            foreach (CategoryBonus categoryBonus in listCategoryBonus)
            {
                total += categoryBonus.bonus;
            }
        }
        return total;
    }

    /// <summary>
    /// Comparison for List.Sort that puts the best item first. It sorts by descending total bonus,
    /// then descending skillStage, then descending level, and puts premium before non-premium. For
    /// example, totals 4 and 7 return 7 - 4 = 3 when _item1 has 4, so the 7-bonus item sorts first.
    /// </summary>
    public static int SortBest(ItemModel _item1, ItemModel _item2)
    {
        if (_item2.GetTotalSkillBonus() != _item1.GetTotalSkillBonus())
        {
            return _item2.GetTotalSkillBonus() - _item1.GetTotalSkillBonus();
        }
        if (_item2.skillStage != _item1.skillStage)
        {
            return _item2.skillStage - _item1.skillStage;
        }
        if (_item2.level != _item1.level)
        {
            return _item2.level - _item1.level;
        }
        if (_item2.isPremium != _item1.isPremium)
        {
            // Only reached when both items tie on everything above. A premium _item2 returns 1, so
            // it comes first.
            return _item2.isPremium ? 1 : -1;
        }
        return 0;
    }

    public bool IsEnergyFood()
    {
        bool result = false;
        if (isEdible && energyPercent > 0)
        {
            result = true;
        }
        return result;
    }

    public bool IsBoostFood()
    {
        bool result = false;
        // Both conditions are needed, because boost_factor defaults to 1 and boost_durationInSec
        // to 0 when the edible node omits them.
        if (isEdible && boost_factor > 1 && boost_durationInSec > 0)
        {
            result = true;
        }
        return result;
    }

    public bool IsLoveFood()
    {
        bool result = false;
        if (isEdible && boost_inlove)
        {
            result = true;
        }
        return result;
    }

    public bool IsDrugFood()
    {
        bool result = false;
        // A negative disease effect is what marks an edible as a drug here.
        if (isEdible && diseasePercent < 0)
        {
            result = true;
        }
        return result;
    }

    public bool IsSpecialFood()
    {
        bool result = false;
        // Any one of the four flags makes the food Special. GetFoodType checks this before the
        // fast-food test, so Special takes priority.
        if (IsDrugFood() || IsLoveFood() || IsBoostFood() || IsEnergyFood())
        {
            result = true;
        }
        return result;
    }

    public string GetFoodInfo()
    {
        // Example: an edible with energyPercent 5, boost_factor 2 and boost_durationInSec 60
        // yields "Special( Energy  Boost )". A non-special food yields just the enum name.
        string info = GetFoodType().ToString();
        if (GetFoodType() == PopupConstants.TypeFood.Special)
        {
            info += "(";
            if (IsEnergyFood())
            {
                info += " Energy ";
            }
            if (IsBoostFood())
            {
                info += " Boost ";
            }
            if (IsLoveFood())
            {
                info += " Love ";
            }
            if (IsDrugFood())
            {
                info += " Drug ";
            }
            info += ")";
        }
        return info;
    }

    public PopupConstants.TypeFood GetFoodType()
    {
        PopupConstants.TypeFood foodType = PopupConstants.TypeFood.None;
        if (isEdible)
        {
            // Order matters. A fast-food item with dirShape 1 that also restores energy is classed
            // Special, not FastFood. Non-edibles stay None, which IsFood relies on.
            if (IsSpecialFood())
            {
                foodType = PopupConstants.TypeFood.Special;
            }
            else if (dirShape == 1)
            {
                foodType = PopupConstants.TypeFood.FastFood;
            }
            else
            {
                foodType = PopupConstants.TypeFood.Light;
            }
        }
        return foodType;
    }

    public bool IsFoodType(PopupConstants.TypeFood _foodType)
    {
        return GetFoodType() == _foodType;
    }

    public GDConst.SKILLS GetMainSkillBonus()
    {
        // NB_SKILLS is the sentinel for "no positive bonus", which is also what HasLearningSkill
        // tests against for its own lookup.
        GDConst.SKILLS mainSkill = GDConst.SKILLS.NB_SKILLS;
        int maxBonus = 0;
        if (listCategoryBonus != null)
        {
            foreach (CategoryBonus categoryBonus in listCategoryBonus)
            {
                // Strict comparison: only positive bonuses count, and on a tie the first entry in
                // the list wins.
                if (categoryBonus != null && categoryBonus.bonus > maxBonus)
                {
                    maxBonus = categoryBonus.bonus;
                    mainSkill = (GDConst.SKILLS)(categoryBonus.category - 1);
                }
            }
        }
        return mainSkill;
    }

    public int GetSkillBonus(GDConst.SKILLS skill)
    {
        if (listCategoryBonus != null)
        {
            foreach (CategoryBonus categoryBonus in listCategoryBonus)
            {
                // Returns the first matching entry's value. Later duplicates for the same skill
                // are ignored, and 0 means no bonus.
                if (categoryBonus != null && categoryBonus.category - 1 == (int)skill)
                {
                    return categoryBonus.bonus;
                }
            }
        }
        return 0;
    }

    public int GetSkillBonus()
    {
        return m_activitySkillBonus;
    }

    public void SetCurrentActivitySkillType(uint iSkill)
    {
        // iSkill uses the same one-above-the-enum encoding as CategoryBonus.category. 0 clears the
        // cached bonus, and 3 caches the bonus for GDConst.SKILLS value 2. GetSkillBonus() with no
        // argument then returns it.
        if (iSkill > 0)
        {
            m_activitySkillBonus = GetSkillBonus((GDConst.SKILLS)(int)(iSkill - 1));
        }
        else
        {
            m_activitySkillBonus = 0;
        }
    }

    public bool HasLearningSkill()
    {
        return GetLearningSkill() != GDConst.SKILLS.NB_SKILLS;
    }

    public GDConst.SKILLS GetLearningSkill()
    {
        GDConst.SKILLS learningSkill = GDConst.SKILLS.NB_SKILLS;
        if (listActivityId != null)
        {
            foreach (uint activityId in listActivityId)
            {
                // Activity ids 2 and 25 are skipped. The first remaining activity that exists,
                // accepts this item and teaches a skill decides the result.
                if (activityId != 2 && activityId != 25)
                {
                    ActivityModel activity = ActivityModel.GetActivityModel(activityId);
                    if (activity != null && activity.CanUseItem(this, true) && activity.IsLearningActivity)
                    {
                        learningSkill = activity.GetLearningSkillType();
                        break;
                    }
                }
            }
        }
        return learningSkill;
    }

    public bool IsFun()
    {
        return GetFunLevel() > 0;
    }

    public int GetFunLevel()
    {
        int funLevel = 0;
        if (listActivityId != null)
        {
            foreach (uint activityId in listActivityId)
            {
                if (activityId != 2 && activityId != 25)
                {
                    ActivityModel activity = ActivityModel.GetActivityModel(activityId);
                    if (activity != null && activity.CanUseItem(this, true) && activity.IsFunActivity())
                    {
                        // Worked tiers: level 0–9 gives 1, 10–19 gives 2, 20 and up gives 3. It
                        // applies only once a fun activity accepting the item is found, and the
                        // other case is 0.
                        if (level < 10)
                        {
                            funLevel = 1;
                        }
                        else if (level < 20)
                        {
                            funLevel = 2;
                        }
                        else
                        {
                            funLevel = 3;
                        }
                        break;
                    }
                }
            }
        }
        return funLevel;
    }

    public static bool IsItemValid(uint _itemID)
    {
        ItemModel itemModel = GetItemModel(_itemID);
        return IsItemValid(itemModel);
    }

    public static bool IsItemValid(ItemModel _itemModel)
    {
        // Valid means the item exists and is integrated, which already excludes ids on
        // Const.InvalidItemIdList.
        if (_itemModel != null && _itemModel.integratedingame)
        {
            return true;
        }
        return false;
    }

    public static bool IsProductValid(uint _itemID, bool _checkIntegration = true)
    {
        ItemModel productModel = GetItemModel(_itemID);
        return IsProductValid(productModel, _checkIntegration);
    }

    public static bool IsProductValid(ItemModel _productModel, bool _checkIntegration = true)
    {
        // A product must exist, be non-premium, craftable and have a skill category. Integration
        // is then required unless _checkIntegration is false.
        if (_productModel != null && !_productModel.isPremium && _productModel.craftable && _productModel.skillCategory > 0)
        {
            if (_productModel.integratedingame || !_checkIntegration)
            {
                return true;
            }
        }
        return false;
    }

    public static bool GetShopType(ItemModel _itemModel, out ShopModel.TYPE_SHOP2 fromShop)
    {
        // Only the five clothing and head types map to the clothes shop. Every other type sets
        // SHOP_NONE and returns false, so callers must test the result before using the out value.
        switch ((ItemType)_itemModel.itemTypeId)
        {
            case ItemType.CLOTH_OBJECT_TOP:
                fromShop = ShopModel.TYPE_SHOP2.SHOP_CLOTHES;
                break;
            case ItemType.CLOTH_OBJECT_PANTS:
                fromShop = ShopModel.TYPE_SHOP2.SHOP_CLOTHES;
                break;
            case ItemType.CLOTH_OBJECT_SHOES:
                fromShop = ShopModel.TYPE_SHOP2.SHOP_CLOTHES;
                break;
            case ItemType.HAT_TYPE:
                fromShop = ShopModel.TYPE_SHOP2.SHOP_CLOTHES;
                break;
            case ItemType.ACCESSORY_HEAD:
                fromShop = ShopModel.TYPE_SHOP2.SHOP_CLOTHES;
                break;
            default:
                fromShop = ShopModel.TYPE_SHOP2.SHOP_NONE;
                return false;
        }
        return true;
    }

    public bool GetShopType(out ShopModel.TYPE_SHOP2 fromShop)
    {
        return GetShopType(this, out fromShop);
    }

    public bool IsProductValid()
    {
        return IsProductValid(this, true);
    }
    
    
    private void InitAttributes(XMLNode item)
    {
        // id, type, lvl, category, color and capabilities are required. A missing one throws from
        // the attribute lookup, and a malformed one throws from Parse, which stops Deserialize for
        // the whole file.
        id = uint.Parse(item.attributes["id"]);
        itemTypeId = uint.Parse(item.attributes["type"]);
        level = int.Parse(item.attributes["lvl"]);
        if (item.attributes.ContainsKey("levelItem"))
        {
            this.skillStage = int.Parse(item.attributes["levelItem"]);
        }
        else
        {
            this.skillStage = 0;
        }
        skillCategory = int.Parse(item.attributes["category"]);
        SetActivitySkillGainCount(Utils.GetXMLNodeAttributeInteger(item, "activitySkillGainCount", 1));
        SetSleepLevelVariation(Utils.GetXMLNodeAttributeInteger(item,"sleepLevelVariation",0));

        // The color attribute must hold at least six hex digits. See HexToColor.
        itemColor = HexToColor(item.attributes["color"]);
        // An absent attribute defaults to integrated. The getter still hides ids listed in
        // Const.InvalidItemIdList.
        this.integratedingame = Utils.GetXMLNodeAttributeBool(item, "integratedingame", true);

        if (item.attributes.ContainsKey("refid"))
        {
            this._idItemReference = uint.Parse(item.attributes["refid"]);
        }
        else
        {
            this._idItemReference = 0;
        }

        int n = int.Parse(item.attributes["capabilities"]);

        // Decodes the flags first. The child elements parsed afterwards by InitChildNodes can set
        // several of these flags to true again.
        InitCapabilities((ItemCapability)n);

		string zone;
        if (item.attributes.TryGetValue("zone", out zone))
        {
			// Expects "width,height". For example, "3,2" gives zonewidth 3 and zoneheight 2, while
			// "3" or "3,2,1" leaves both at 0.
			if (zone.Length > 0)
			{
				string[] zonedims = zone.Split(new char[] { ',' });
				if (zonedims.Length == 2)
				{
					zonewidth = uint.Parse(zonedims[0]);
					zoneheight = uint.Parse(zonedims[1]);
				}
			}
        }
    }

    private void InitCapabilities(ItemCapability n)
    {
        this.posableOnMap = ((n & ItemCapability.PUTTABLE_MAP) != 0);
        this.posableOnGround = ((n & ItemCapability.PUTTABLE_FLOOR) != 0);
        this.wallObject = ((n & ItemCapability.PUTTABLE_WALL) != 0);
        this.usable = ((n & ItemCapability.USABLE) != 0);
        this.breakable = ((n & ItemCapability.BREAKABLE) != 0);
        this.dirty = ((n & ItemCapability.DIRTY) != 0);
        this.isBuyable = ((n & ItemCapability.BUYABLE) != 0);
        this.m_isSellable = ((n & ItemCapability.SELLABLE) != 0);
        this.m_isTrashable = ((n & ItemCapability.TRASHABLE) != 0);
        this.craftable = ((n & ItemCapability.CRAFTABLE) != 0);
        this.isEdible = ((n & ItemCapability.EDIBLE) != 0);
        this.posableOnSupport = ((n & ItemCapability.PUTTABLE_SUPPORT) != 0);
        this.canSupport = ((n & ItemCapability.CONTAINER_SUPPORT) != 0);
        this.stockable = ((n & ItemCapability.PUTTABLE_STOCKER) != 0);
        this.isContainer = ((n & ItemCapability.CONTAINER_STOCKER) != 0);
        this.animated = ((n & ItemCapability.ANIMATED) != 0);
        this.canBeWalkOn = ((n & ItemCapability.WALKABLE) != 0);
        this.wallDecoration = ((n & ItemCapability.WALL_DECORATION) != 0);
        this.isPremium = ((n & ItemCapability.PREMIUM) != 0);
        this.alwaysAccessible = ((n & ItemCapability.ALWAYS_ACCESSIBLE) != 0);
        // Premium items are never breakable from the bit field. A later breakable child element
        // still sets breakable back to true, because it runs after this.
        if (isPremium)
            breakable = false;
    }

    /// <summary>
    /// Makes the item single-currency. A positive coin amount selects coins and zeroes the love
    /// price. Otherwise love is selected and the coin price is zeroed. Example: (5, 0) stores
    /// coinPrice 10 because of the floor, and (0, 0) stores lovePrice 1.
    /// </summary>
    public void SetsSafePrice(int coins, int love)
    {
        if (coins > 0)
        {
            isLovePrice = false;
            coinPrice = coins;
            // Writes the field directly, so the unused currency can be 0, below the setter floor.
            // GetCoinPrice and GetLovePrice return 0 for the currency not selected anyway.
            m_lovePrice = 0;
        }
        else
        {
            isLovePrice = true;
            lovePrice = love;
            m_coinPrice = 0;
        }
    }

    /// <summary>
    /// NOTE: THIS FUNCTION SHOULD ONLY BE CALLED BY MOD TOOLS!! -- USE SetsSafePrice FOR NORMAL PURPOSE
    /// </summary>
    public int lovePrice
    {
        get
        {
            return m_lovePrice;
        }
        set
        {
            // Floor of 1. For example, a loveprice of 0 or -3 becomes 1.
            m_lovePrice = Mathf.Max(1, value);
        }
    }

    /// <summary>
    /// NOTE: THIS FUNCTION SHOULD ONLY BE CALLED BY MOD TOOLS!! -- USE SetsSafePrice FOR NORMAL PURPOSE
    /// </summary>
    public int coinPrice
    {
        get
        {
            return this.m_coinPrice;
        }
        set
        {
            // Floor of m_min_coinPrice (10). Assigning 4 stores 10.
            this.m_coinPrice = Mathf.Max(m_min_coinPrice, value);
        }
    }

    /// <summary>
    /// NOTE: THIS FUNCTION SHOULD ONLY BE CALLED BY MOD TOOLS!! -- USE SetSafeSellPrice FOR NORMAL PURPOSE
    /// </summary>
    public int priceSell
    {
        get
        {
            return this.m_priceSell;
        }
        set
        {
            this.m_priceSell = Mathf.Max(m_min_priceSell, value);
        }
    }

    private const int m_min_lovePrice = 1;
    private const int m_min_coinPrice = 10;
    private const int m_min_priceSell = 1;

    /// <summary>
    /// Because the setter clamps to at least 1, priceSell &gt; 0 holds for any argument. The
    /// sellable flag then depends only on the container and room checks in SetSafeSellable.
    /// </summary>
    public void SetSafeSellPrice(int _sellPrice)
    {   
        priceSell = _sellPrice;
        SetSafeSellable(priceSell > 0);
    }

    public int GetSellPrice()
    {
        return priceSell;
    }

    /// <summary>
    /// NOTE: THIS FUNCTION SHOULD ONLY BE CALLED BY MOD TOOLS!! -- IF SOMETHING IS WRONG, FIX BrowseItem2 or its html equivalent!!
    /// WRITE A COMPLETE PRICE CALCULATION!
    /// </summary>
    public int forcedPrice
    {
        get
        {
            return this.m_forcedPrice;
        }
        set
        {
            // Once any value is assigned, the flag stays set and GetCoinPrice uses forcedPrice
            // from then on. Negative values are stored as 0.
            m_isForcedPrice = true;
            this.m_forcedPrice = value;
            this.m_forcedPrice = Mathf.Max(0, this.m_forcedPrice);
        }
    }

    /// <summary>
    /// Returns price using formula if not specialized
    /// </summary>
    /// <returns></returns>
    public int GetCoinPriceOnFormula()
    {        
        // The coinPrice setter already enforces the floor of 10. This repeats it for values
        // written straight into the field.
        return Mathf.Max(m_min_coinPrice, coinPrice);
    }

    /// <summary>
    /// Returns the price using formul
    /// </summary>
    /// <returns></returns>
    public int GetLovePriceOnFormula()
    {
        return lovePrice;
    }

    public int GetPrice(bool _includePromo = false, ShopModel.TYPE_SHOP2 _shop = ShopModel.TYPE_SHOP2.SHOP_NONE)
    {
        // Only the selected currency is returned. The other getter would give 0 for this item.
        return isLovePrice ? GetLovePrice(_includePromo, _shop) : GetCoinPrice(_includePromo, _shop);
    }
    

	/// <summary>
	///  prix en coins
	/// </summary>
	/// <returns></returns>
    public int GetCoinPrice(bool _includePromo = false, ShopModel.TYPE_SHOP2 _shop = ShopModel.TYPE_SHOP2.SHOP_NONE)
    {
        int forcedPrice = 0;
        // Love-priced items report a coin price of 0. Otherwise a forced price replaces the stored
        // coin price.
        if (!isLovePrice)
        {
            if (m_isForcedPrice)
            {
                forcedPrice = this.forcedPrice;
            }
            else
            {
                forcedPrice = GetCoinPriceOnFormula();
            }
        }


        return forcedPrice;
    }

	/// <summary>
	/// prix en coeurs
	/// </summary>
	/// <returns></returns>
    public int GetLovePrice(bool _includePromo = false, ShopModel.TYPE_SHOP2 _shop = ShopModel.TYPE_SHOP2.SHOP_NONE)
    {
        int basePrice = 0;

        // Coin-priced items report a love price of 0, which CompareByPrice uses to tell the
        // currencies apart.
        if (isLovePrice)
        {
            basePrice = GetLovePriceOnFormula();
        }

        return basePrice;
    }


	/// <summary>
	/// Used for mod tools to init trashable
	/// </summary>
	/// <param name="_Trashable"></param>
    public void SetTrashable(bool _Trashable)
    {
        // Rooms can never be marked trashable, whatever the argument.
        m_isTrashable = _Trashable && GetItemType() != ItemType.ROOM;
    }


    /// <summary>
    /// Is item can be removable in game
    /// </summary>
    /// <param name="_checkInGameRemovable"></param>
    /// <returns></returns>
    public bool IsTrashable(bool _checkInGameRemovable = true)
    {
        // Rooms and containers are excluded here even if the flag was set from the bit field.
        // Passing false skips the in-game removal check done by InteractionManager.
        return m_isTrashable && GetItemType() != ItemType.ROOM && isContainer == false && 
                ((_checkInGameRemovable == false) || IsInGameRemovable());
    }


    /// <summary>
    /// Is item can be move to the item bank
    /// </summary>
    /// <returns></returns>
    public bool IsInGameRemovable()
    {
        if (isContainer)
        {
            return false;
        }

        // Containers are never removable. When no InteractionManager exists, for example outside a
        // running game, removal is allowed.
        return InteractionManager.Instance != null ? 
            InteractionManager.Instance.IsEnabled(this, InteractionsModel.Type.ItemRemove) : 
            true;
    }

    /// <summary>
    /// Item can be sold/give/...
    /// </summary>
    /// <param name="_checkInGameRemovable"></param>
    /// <returns></returns>
    public bool IsSellable(bool _checkInGameRemovable = true)
    {        
        // Needs the sellable flag, a positive sell price, and a type that is neither room nor
        // container. The in-game check also requires integration, which excludes items on the
        // invalid list.
        if (m_isSellable && GetSellPrice() > 0 && GetItemType() != ItemType.ROOM && isContainer == false)
        {
            if ((_checkInGameRemovable == false) || (IsInGameRemovable() && integratedingame))
            {
                return true;
            }
        }
        return false;
    }

	/// <summary>
	/// used by editor tools only, for security purpose.
	/// </summary>
	/// <param name="_sellable"></param>
    public void SetSellable(bool _sellable)
    {
        m_isSellable = _sellable;
    }
    

    /// <summary>
    /// Can item be morph/hard/...
    /// </summary>
    /// <param name="_checkInGameRemovable"></param>
    /// <returns></returns>
    public bool IsGiftable(bool _checkInGameRemovable = true)
    {
        // Item must be sellable or trashable
        if (!IsSellable(_checkInGameRemovable) && !IsTrashable(_checkInGameRemovable))
        {
            return false;
        }
        
        return true;
    }
    
    public void SetSafeSellable(bool _sellable)
    {
        // Same room and container exclusions as SetTrashable. SetSellable writes the flag without
        // them.
        m_isSellable = _sellable && isContainer == false && GetItemType() != ItemType.ROOM;
    }

    
    public int CompareTo(ItemModel other)
    {
        // Reversed order: a lower id returns 1, so List.Sort puts higher ids first. For example,
        // with ids 5 and 9, 5.CompareTo(9) is 1 and 9 sorts ahead.
        if (this.id < other.id)
        {
            return 1;
        }
        else if (this.id > other.id)
        {
            return -1;
        }
        else
        {
            return 0;
        }

    }

    public int CompareByPrice(ItemModel other)
    {
        // Love-only items sort before coin-only items. When both are love-priced, the higher love
        // price comes first. Every other pair is ordered by descending coin price. Example: love
        // prices 3 and 5 put the 5 first, and coin prices 10 and 40 put the 40 first.
        if (GetCoinPrice() == 0 && GetLovePrice() != 0 && other.GetCoinPrice() != 0 && other.GetLovePrice() == 0)
        {
            return -1;
        }
        else if (other.GetCoinPrice() == 0 && other.GetLovePrice() != 0 && GetCoinPrice() != 0 && GetLovePrice() == 0)
        {
            return 1;
        }
        else if (other.GetLovePrice() != 0 && GetLovePrice() != 0)
        {
            if (GetLovePrice()< other.GetLovePrice())
                return 1;
            else if (GetLovePrice() > other.GetLovePrice())
                return -1;
            else
                return 0;
        }
        else
        {
            if (GetCoinPrice() < other.GetCoinPrice())
                return 1;
            else if (GetCoinPrice() > other.GetCoinPrice())
                return -1;
            else
                return 0;
        }
    }

    // new singleton access
    private static Dictionary<uint, ItemModel> m_dicItems = null;


    public static List<ItemModel> GetItemModelType(int type, bool checkIntegrated = false)
    {
        // Negative types give a new empty list instead of wrapping to a large uint.
        if (type < 0)
            return new List<ItemModel>();

        return GetItemModelType((uint)type, checkIntegrated);
    }

    public static List<ItemModel> GetItemModelType(uint type, bool checkIntegrated = false)
    {
        return GetItemModelType((ItemType)type, checkIntegrated);
    }


    /// <summary>
    /// Optimisation of  m_cacheDicTypeItems for request by invalidating a caches for each changes in the infos, for example now when item is buyed/sold
    /// </summary>
    private static List<ItemModel> m_cacheListItems = null;
    private static Dictionary<ItemType, List<ItemModel>> m_cacheDicTypeItems = new Dictionary<ItemType, List<ItemModel>>();

    /// <summary>
    /// Returns null, not an empty list, until the catalog has loaded. The first unfiltered list built
    /// for a type is cached under that type and returned to later callers. InvalidateCache drops it.
    /// </summary>
    public static List<ItemModel> GetItemModelType(ItemType type, bool checkIntegrated = false)
    {
        if (m_dicItems == null)
        {
            return null;
        }

        List<ItemModel> listItemType;
        
        // Filtered requests always rebuild a fresh list. Unfiltered requests reuse the cached list
        // for that type and rebuild only when it is missing.
        if (checkIntegrated || (m_cacheDicTypeItems.TryGetValue(type, out listItemType) == false) || (listItemType == null))
        {        
            listItemType = new List<ItemModel>();
            foreach (ItemModel item in m_dicItems.Values)
            {
                if (item.GetItemType() == type)
                {
                    if (!checkIntegrated || item.integratedingame)
                    {                                
                        listItemType.Add(item);                        
                    }                
                }            
            }            
            // Only unfiltered lists are cached. The cached list object is handed to every caller,
            // so adding to or removing from it changes what later callers see.
            if (!checkIntegrated)
            {
                m_cacheDicTypeItems[type] = listItemType;
            }
        }
            
        return listItemType;
    }

    /// <summary>
    /// Is item is integrated in the game, and is taken into account by shop, ...
    /// </summary>
    /// <param name="_id"> Item id </param>
    /// <returns></returns>
    public static bool IsItemIntegrated(uint _id)
    {
        // Ids above int.MaxValue become negative in the cast, and GetItemModel(int) then returns
        // null, so such ids report false.
        return IsItemIntegrated((int)_id);
    }

    /// <summary>
    /// Item is really integrated in the game, and is taken into account by shop, ...
    /// </summary>
    /// <param name="_id"> Item id </param>
    /// <returns></returns>
    public static bool IsItemIntegrated(int _id)
    {
        ItemModel itemModel = GetItemModel(_id);

        if (itemModel != null)
        {
            return itemModel.integratedingame;
        }

        return false;
    }

    public static ItemModel GetItemModel(int _id)
    {
        // Id 0 and negative ids are treated as "no item" and return null without touching the
        // dictionary.
        if (_id <= 0)
            return null;
        return GetItemModel((uint)_id);
    }

    public static ItemModel GetItemModel(uint id)
    {
        ItemModel item;
        // Requires Deserialize to have assigned m_dicItems. Before that the dictionary is null and
        // this call throws. Unknown ids return null.
        if (m_dicItems.TryGetValue(id, out item))
        {
            return item;
        }        
        return null;
    }

    public static List<uint> GetGiftableItemList(bool _onlyEnergy)
    {
        List<uint> arr = new List<uint>();
        foreach (ItemModel item in m_dicItems.Values)
        {
            if ((item.itemTypeId == 105) || (item.itemTypeId == 101)) //Itemtypeid 105 = decor type / 101 rooms so pass those.
            {
                continue;
            }
            
            // With _onlyEnergy true, only Special foods are kept. With false, every other giftable
            // item, food or not, is kept.
            if ((item.IsGiftable())
                && (_onlyEnergy == (item.GetFoodType() == PopupConstants.TypeFood.Special))
                )
            {
                arr.Add(item.id);
            }
        }
        return arr;
    }


    public bool IsWallObject()
    {
        // The raw values equal ItemType WALL_OBJECT_TYPE, WALL_DECORATION, DOORS and WASTE_WALL.
        // This is a type test, separate from the wallObject capability flag.
        return itemTypeId == 3 || itemTypeId == 22 || itemTypeId == 5 || itemTypeId == 401;
    }

    public static List<ItemModel> GetListItems()
    {
        if (m_cacheListItems == null)
        {        
            // Built once from the dictionary values and then shared. Only the InvalidateCache
            // overloads clear it, so items added to the dictionary later are missing until one of
            // them runs.
            m_cacheListItems = new List<ItemModel>(m_dicItems.Values);
        }
        
        return m_cacheListItems;
    }


    /// <summary>
    /// Clear cache of items when there is some changes in item informations
    /// </summary>
    private static void InvalidateCache()
    {
        // Clears both caches. Deserialize calls this when it creates a new dictionary, so no list
        // from an earlier catalog survives.
        m_cacheListItems = null;
        m_cacheDicTypeItems.Clear();
    }

    /// <summary>
    /// Clear cache of items when there is some changes in item type informations
    /// </summary>
    private static void InvalidateCache(ItemType _type)
    {
        // Drops only one type's cached list, but always the whole-list cache, because that list
        // holds items of every type.
        m_cacheListItems = null;
        m_cacheDicTypeItems.Remove(_type);
    }


	public static void refreshItem(uint id)
	{
	}
	
	public void refreshNameAndDescription()
	{
	}

    public static void clearPreviewEditor(uint idObj)
    { 
       
    }

	public static  Texture2D GetPreviewEditor(uint idObj, bool refresh = false)
	{
		return null;
	
	}

    public static string getPreviewFullPath(ItemModel item)
    {
        string resource = string.Empty;
        if (item != null)
        {
            // The preview name is used when set, and the 3D resource name otherwise. A null item
            // leaves the resource empty, so the method returns before dereferencing it.
            resource = item.namePreview != String.Empty ? item.namePreview : item.nameResources;
        }
        // URL
        if (resource == string.Empty)
            return string.Empty;

        ItemType eType = (ItemType)item.itemTypeId;

        // A preview is counted as defined only when it is set and differs from the resource name.
        // Only then do wall, ground and ground-decor items use the preview folder.
        bool isPreviewDefined = item.namePreview != String.Empty && item.namePreview != item.nameResources;;
        
        if(!isPreviewDefined)
        {
            // Example: a DECOR item of decorType ELEMENT_SOL with resource "rock" and no distinct
            // preview resolves to the textures folder as rock.png. The same item with preview
            // "rock_p" resolves to preview/web_756x752/rock_p.png.
            if (eType == ItemType.DECOR &&
                (item.decorType == TYPE_DECOR.ELEMENT_SOL||item.decorType == TYPE_DECOR.TEXTURE_SOL))
            {
                return Application.dataPath + "/../05_ResourcesServer/3d/web_756x752/textures/" + resource + ".png";
            }
        }

        if(!isPreviewDefined)
        {
            if (eType == ItemType.WALL_TYPE ||
                eType == ItemType.GROUND_TYPE)
            {
                return Application.dataPath + "/../05_ResourcesServer/3d/web_756x752/textures/" + resource + ".png";
            }
        }
        return Application.dataPath + "/../05_ResourcesServer/preview/web_756x752/" + resource + ".png";
    }

    /// <summary>
    /// Scales a texture with bilinear interpolation into a new texture of the given size. Only algo
    /// 1 is implemented. Any other value logs and returns the blank destination.
    /// </summary>
    private static Texture2D resizeTexture(Texture2D bTemp, int width, int height, int algo = 1)
    {
        Texture2D dest = new Texture2D(width, height);
        if (algo == 1)
        {
            Color col;
            Color col1 = new Color();
            Color col2 = new Color();
            Color col3 = new Color();
            float xfrac, yfrac;
            float a, b, c, d, e;
            int x_A, x_B, y_A, y_B;

            // Source pixels per destination pixel. A source 100 wide scaled to 64 gives 1.5625.
            float ratioX = ((float)bTemp.width / (float)width);
            float ratioY= ((float)bTemp.height/ (float)height);
            for (int i = 0; i < width; i++)
            {
                for (int j = 0; j < height; j++)
                {
                    // Example: with ratio 1.5625 and i = 3, the sample point is 4.6875, so x_A =
                    // 4, x_B = 5 and xfrac = 0.6875.
                    x_A = Mathf.FloorToInt(i * ratioX);
                    y_A = Mathf.FloorToInt(j * ratioY);

                    x_B = x_A + 1;
                    // At the right or top edge the second neighbour would fall outside the source.
                    // It is clamped back to the first, so GetPixel is never asked for an
                    // out-of-range column or row.
                    if (x_B >= bTemp.width)
                        x_B = x_A;

                    y_B = y_A + 1;
                    if (y_B >= bTemp.height)
                        y_B = y_A;

                    xfrac = (float)(i * ratioX) - x_A;
                    yfrac = (float)(j * ratioY) - y_A;
                    a = 1 - xfrac;
                    b = 1 - yfrac;

                    col = bTemp.GetPixel(x_A, y_A);
                    col1 = bTemp.GetPixel(x_B, y_A);
                    col2 = bTemp.GetPixel(x_A, y_B);
                    col3 = bTemp.GetPixel(x_B, y_B);

                    // Each channel is interpolated along x on both rows and then along y. In the
                    // example above, a row value is 0.3125·p4 + 0.6875·p5. e holds blue, g green
                    // and f red.
                    c = col.b * a + xfrac * col1.b;
                    d = col2.b * a + xfrac * col3.b;
                    e = b * c + yfrac * d;
                    
                    c = col.g * a + xfrac * col1.g;
                    d = col2.g * a + xfrac * col3.g;
                    float g = b * c + yfrac * d;
                    
                    c = col.r * a + xfrac * col1.r;
                    d = col2.r * a + xfrac * col3.r;
                    float f = b * c + yfrac * d;
                    
                    // The three-component Color constructor sets alpha to 1, so source
                    // transparency is not kept.
                    dest.SetPixel(i, j, new Color(f,g,e) );
                }
            }
            // Apply uploads the SetPixel writes to the GPU. Without it the result would not show
            // when rendered.
            dest.Apply();
        }
        else
            Debug.Log("not implemented");
        
        return dest;
    }

    /// <summary>
    /// Loads the preview from disk through a file URL and reduces it to a 64x64 thumbnail with
    /// resizeTexture.
    /// </summary>
    private static Texture2D LoadTexture(ItemModel item)
    {
        string url = getPreviewFullPath(item);

        WWW www = new WWW("file://" + url);

        Texture2D tex = resizeTexture(www.texture, 64, 64, 1);

        return tex;
    }

    
    public static string getResourcePreviewFullPathForItem(ItemModel item, String resourcenamenoext, bool forcePreviewFolder = false)
    {
        string folder = getResourcePreviewPathForItem(item, forcePreviewFolder);

        return folder + resourcenamenoext + ".png";
    }
    
    
	/// <summary>
	/// Returns a folder only, ending with a slash, for the caller to append a file name to. Wall
	/// and ground types, and DECOR of decorType ELEMENT_SOL, use the textures folder unless
	/// forcePreviewFolder is set. TEXTURE_SOL decor stays in the preview folder here, unlike in
	/// getPreviewFullPath.
	/// </summary>
	public static string getResourcePreviewPathForItem(ItemModel item, bool forcePreviewFolder = false)
    {
		string previewfolder  =  Application.dataPath + "/../05_ResourcesServer/preview/web_756x752/";
		if (forcePreviewFolder) {
			return previewfolder;
		}
		
        uint itemType = item.itemTypeId;
        switch (itemType)
        {
            case (uint)ItemType.GROUND_TYPE:
		    case (uint)ItemType.WALL_TYPE:
		        previewfolder =  Application.dataPath + "/../05_ResourcesServer/3d/web_756x752/textures/";
		        break;
			
			case (uint)ItemType.DECOR:            // Decor we want the texture
				if(item.decorType == TYPE_DECOR.ELEMENT_SOL)
				{
					previewfolder =  Application.dataPath + "/../05_ResourcesServer/3d/web_756x752/textures/";
				}
				break;
				
        }
        
        return previewfolder;
		
    }
	
	public static string getResourcePreviewPathForItemType(uint itemtype)
	{
		string previewfolder  =  Application.dataPath + "/../05_ResourcesServer/preview/web_756x752/";
		
		switch(itemtype)
		{
			case (uint) ItemType.GROUND_TYPE:    // Sol        we want the texture
		    case (uint) ItemType.WALL_TYPE:      // Wall       we want the texture
		        previewfolder =  Application.dataPath + "/../05_ResourcesServer/3d/web_756x752/textures/";
		        break;
			// A type alone does not carry decorType, so DECOR logs an error and falls back to the
			// preview folder.
			case (uint) ItemType.DECOR:
					Debug.LogError("Decor path may be incorrect");
				break;
		}
		
		return previewfolder ;
	}
	
	
    /// <summary>
    /// Coroutine that loads the catalog once. It must finish before id lookups are reliable, and
    /// later calls return at once because the dictionary already exists.
    /// </summary>
    public static System.Collections.IEnumerator Deserialize()
    {
        if (m_dicItems != null)
        {
            yield break;
        }


        // The dictionary is assigned before the file is awaited. Calls made during the load see an
        // empty catalog instead of null, and a second Deserialize started meanwhile exits
        // immediately.
        m_dicItems = new Dictionary<uint, ItemModel>();
        InvalidateCache();

        maxId = 0;

        WwwRes loader = ObjectFactory.instance.GetXmlLoader("Items", false);
        yield return loader.Wait();
        if (loader.error == null)
        {
            XMLParser xmlParser = new XMLParser();
            string fText = loader.text;
            // The downloaded bytes are a zipped document. Its unzipped text is what gets parsed,
            // replacing the text read just before.
            fText = ZipUtils.UnzipFileFromByteArray(loader.bytes); //Unzip
            XMLNode xmlDoc = xmlParser.Parse(fText);
			
			if (xmlDoc.attributes.ContainsKey("xlsTimestamp"))
            {
                timestamp = DateTime.Parse(xmlDoc.attributes["xlsTimestamp"]);
            }

            foreach (XMLNode node in xmlDoc.children)
            {
                ItemModel newItem = new ItemModel(node);
                // Items are keyed by the parsed id. A later node with the same id replaces the
                // earlier one.
                m_dicItems[newItem.id] = newItem;

                // Tracks the largest id so that items created afterwards with the parameterless
                // constructor get maxId + 1.
                int id = int.Parse(node.attributes["id"]);
                if (id > maxId)
                {
                    maxId = id;
                }

                // Keeps only the first item of each face-part type in file order, as the default
                // nose, eyes and mouth.
                if (newItem.itemTypeId == 53 && ItemModel.firstNose == 0) ItemModel.firstNose = newItem.id;
                if (newItem.itemTypeId == 51 && ItemModel.firstEye == 0) ItemModel.firstEye = newItem.id;
                if (newItem.itemTypeId == 55 && ItemModel.firstMouth == 0) ItemModel.firstMouth = newItem.id;
            }

            ObjectFactory.instance.SaveBundle(loader);
        }
        else
        {
            // On a load error the dictionary stays assigned but empty. Later calls to Deserialize
            // therefore do not retry.
            Main.launchCriticalError( "Error loading item file : " + loader.error + " url : " + loader.url);
            loader.Dispose();
        }
    }

    /// <summary>
    /// return true if the activity has been added
    /// return false if the activity is already exist in this item
    /// </summary>
    /// <param name="idActivity"></param>
    public bool AddActivityToItem(uint idActivity)
    {
        // Keeps listActivityId free of duplicates when edited through here. InitActivities, by
        // contrast, appends without checking.
        if (listActivityId.Contains(idActivity) == false)
        {
            listActivityId.Add(idActivity);
            return true;
        }
        return false;
    }
    /// <summary>
    /// return true if the activity has been deleted
    /// return false if the activity don't exist in this item
    /// </summary>
    /// <param name="idActivity"></param>
    public bool DeleteActivityToItem(uint idActivity)
    {
        // List.Remove drops only the first occurrence, so an id read twice from XML would still be
        // present afterwards.
        if (listActivityId.Contains(idActivity))
        {
            listActivityId.Remove(idActivity);
            return true;
        }
        return false;
    }

    public void InitFromXML(XMLNode item)
    {
		// Attributes must be read first. Child elements such as name and desc use the id for their
		// keys, and several children set capability flags that the bit field decoded earlier.
		InitAttributes(item);
		InitChildNodes(item);
    }

    public string nameResources = string.Empty;
    public string namePreview = string.Empty;
    public string nameTex = string.Empty;
    public string urlPub = string.Empty;
    public Color itemColor = Color.white;
    public List<uint> listActivityId = new List<uint>();
    public uint ratio = 100;
    public bool canChangePreviewInEditor;
    public bool canChangeTextureInEditor;
    public bool canChangeResourceInEditor = true;
    public bool canCreateAnimationsInEditor = true;

    private void InitChildNodes(XMLNode item)
    {
        int nbLanguages = Const.languagesDiminutif.Length;

        foreach (XMLNode child in item.children)
        {
            switch (child.tag)
            {
                case "name":
                    // Fills the language slot named by the node's lang attribute. The key it
                    // outputs is overwritten on the next line by a key built from the id.
                    InitLanguages(child,nbLanguages,ref this.names, out this.keyName);
                    
                    keyName = "ITEM_NAME_" + this.id;
                  
                    break;

                case "res":
                    InitResource(child);
                    break;

                case "preview":
                    InitPreview(child);
                    break;
                case "texture":
                    InitTexture(child);
                    break;

                case "desc":
                    InitLanguages(child,nbLanguages,ref this.descriptions, out this.keyDescription);
                   
                    keyDescription = "ITEM_DESC_" + this.id;

                    break;

                case "url":
                    this.urlPub = child.content;
                    break;

                case "usable":
                    InitUsable(child);
                    break;

                case "breakable":
                    InitBreakable(child);
                    break;

                case "dirty":
                    InitDirty(child);
                    break;

                case "sell":
                    InitSell(child);
                    break;

                case "buy":
                    InitBuy(child);
                    break;

                case "craftable":
                    InitCraftable(child);
                    break;

                case "edible":
                    InitEdible(child);
                    break;

                case "container":
                    InitContainer(child);
                    break;

                case "kit":
                    InitKit(child);
                    break;

                case "room":
                    InitRoom(child);
                    break;

                case "morph":
                    InitMorph(child);
                    break;

                case "bonuses":
                    InitBonus(child);
                    break;

                case "activities":
                    InitActivities(child);
                    break;

                case "decor":
                    InitDecor(child);
                    break;

				case "BackOfficeGift":
                    InitBackOfficeGift(child);
                    break;
            }
        }
    }

    private void InitResource(XMLNode item)
    {
        this.nameResources = item.attributes["name"];
    }
    private void InitPreview(XMLNode item)
    {
        this.namePreview = item.attributes["name"];
    }
    private void InitTexture(XMLNode item)
    {
        this.nameTex = item.attributes["name"];
    }

    /// <summary>
    /// Init data from des and name node
    /// </summary>
    /// <param name="item"> XML node</param>    
    /// <param name="nbLanguages"> Number of languages knwon</param>
    /// <param name="arrayString"> Array (to be initialied) of strings text by language</param>
    private void InitLanguages(XMLNode item, int nbLanguages, ref string[] arrayString, out string key)
    {
        // Each name or desc node carries one lang attribute. A value equal to an entry of
        // Const.languagesDiminutif stores the content at that index, and the value "key" sends the
        // content to the key output. Nodes with any other lang are ignored.
        key = string.Empty;
        string lang;
        for (int i = 0; i < nbLanguages + 1; ++i)
        {            
            if (item.attributes.TryGetValue("lang", out lang))
            {
                if (i < Const.languagesDiminutif.Length && Const.languagesDiminutif[i] == lang)
                {
                    arrayString[i] = item.content;                    
                }
                else if (lang == "key")
                {
                    key = item.content;
                }
            }
        }
    }
  
	/// <summary>
	/// Sets usable even when the capability bit was clear. Missing attributes fall back to 0.
	/// </summary>
	private void InitUsable(XMLNode item)
    {
        this.usable = true;
        this.modificatorAchieve = Utils.GetXMLNodeAttributeInteger(item , "mod_reussite", 0);
        this.modificatorResult = Utils.GetXMLNodeAttributeInteger(item, "mod_resultat", 0);
		this.mainActivityID = Utils.GetXMLNodeAttributeUInt(item, "activity", 0);
				                  
    }

    private void InitBreakable(XMLNode item)
    {
        // Runs after InitCapabilities, so this turns breakable on even for premium items.
        this.breakable = true;
        this.speedBreakable = Utils.GetXMLNodeAttributeInteger(item, "speedpoints", 0);
        this.repairDifficulty = Utils.GetXMLNodeAttributeInteger(item, "difficulty", 0);
        this.idObjectBreak = Utils.GetXMLNodeAttributeUInt(item, "id", 0);
    }

    
    private void InitDirty(XMLNode item)
    {
        this.dirty = true;
        // The speed attribute is required here, unlike the optional ones in the neighbouring Init
        // methods, and a missing one throws.
        this.speedDirty = int.Parse(item.attributes["speed"]);
    }

    private void InitSell(XMLNode item)
    {
        this.m_isSellable = true;
        if (item.attributes.ContainsKey("price")) 
        {
            // Without a price attribute the sell price keeps its default of 1. Through the setter,
            // any price below 1 is stored as 1.
            this.priceSell = int.Parse(item.attributes["price"]);
        }
    }
    private void InitBuy(XMLNode item)
    {
        this.isBuyable = true;
        if (item.attributes.ContainsKey("loveprice"))
        {
            this.lovePrice = int.Parse(item.attributes["loveprice"]);
            // Because the setter floors lovePrice at 1, any loveprice attribute makes the item
            // love-priced. A following isloveprice attribute can still switch it back.
            isLovePrice = this.lovePrice>0;
        }
        if (item.attributes.ContainsKey("isloveprice"))
        {
            // Parsed after loveprice, so it has the last word on the currency. For example,
            // isloveprice="0" makes the item coin-priced even with a loveprice.
            this.isLovePrice = int.Parse(item.attributes["isloveprice"])>0;
        }

        if (item.attributes.ContainsKey("coinprice"))
        {
            // Stored through the setter, so values below 10 become 10. The currency choice is not
            // changed here.
            this.coinPrice = int.Parse(item.attributes["coinprice"]);
        }
    }
    private void InitCraftable(XMLNode item)
    {
        this.craftable = true;
        // All six attributes are required. A craftable node missing any of them throws and aborts
        // the catalog load.
        this.difficulty = int.Parse(item.attributes["difficulty"]);
        this.timeCraft = int.Parse(item.attributes["time"]);
        this.gainXp = int.Parse(item.attributes["x"]);
        this.gainCategoryPoint = int.Parse(item.attributes["categorypoints"]);
        this.idPremium = int.Parse(item.attributes["idpremium"]);
        this.idObjectFail = int.Parse(item.attributes["idfail"]);
    }
    private void InitEdible(XMLNode item)
    {
        this.isEdible = true;
        this.isDrink = false;
        // isDrink is optional and defaults to false. The seven effect attributes that follow are
        // all required.
        if (item.attributes.ContainsKey("isDrink"))
            this.isDrink = bool.Parse(item.attributes["isDrink"]);
       
        this.hungryPercent = int.Parse(item.attributes["hungry"]);
        this.energyPercent = int.Parse(item.attributes["energy"]);
        this.diseasePercent = int.Parse(item.attributes["disease"]);
        this.happinessPercent = int.Parse(item.attributes["happiness"]);
        this.wasteCreate = int.Parse(item.attributes["waste"]);
        this.pershapePercent = int.Parse(item.attributes["pershape"]);
        this.dirShape = int.Parse(item.attributes["dirshape"]);


        // Boost attributes are optional. When they are absent, the defaults of 0 seconds and
        // factor 1 make IsBoostFood false.
        if (item.attributes.ContainsKey("timeapplication"))
            this.boost_durationInSec = int.Parse(item.attributes["timeapplication"]);
        if (item.attributes.ContainsKey("boostfactor"))
            this.boost_factor = int.Parse(item.attributes["boostfactor"]);
        if (item.attributes.ContainsKey("boostInLove"))
            this.boost_inlove = bool.Parse(item.attributes["boostInLove"]);
    }

    private void InitContainer(XMLNode item)
    {
        this.isContainer = true;
        this.indexContainer = int.Parse(item.attributes["type"]);
        this.nbContainer = int.Parse(item.attributes["nb"]);
    }

    /// <summary>
    /// Every attribute is optional. When one is missing, TryGetValue leaves attribute null,
    /// TryParse fails and writes 0, so kitUsedItemID becomes 0 instead of -1 and kitSubcategory
    /// becomes RUNNING instead of VARIOUS.
    /// </summary>
    private void InitKit(XMLNode item)
    {
        string attribute;
        item.attributes.TryGetValue("activityid", out attribute);
        uint.TryParse(attribute, out this.kitActivityId);
        item.attributes.TryGetValue("useditemid", out attribute);
        int.TryParse(attribute, out kitUsedItemID);
        item.attributes.TryGetValue("productid", out attribute);
        uint.TryParse(attribute, out _kitProductID);

        item.attributes.TryGetValue("mod_reussite", out attribute);
        int.TryParse(attribute, out bonusSuccess);

        item.attributes.TryGetValue("skillMin", out attribute);
        int.TryParse(attribute, out kitSkillMin);

        item.attributes.TryGetValue("subcategory", out attribute);
        uint.TryParse(attribute, out kitSubcategory);
    }

    private void InitRoom(XMLNode item)
    {
        // Width and height are required. The build settings go through setters that turn values of
        // 0 or below into 1.
        this.roomWidth = uint.Parse(item.attributes["width"]);
        this.roomHeight = uint.Parse(item.attributes["height"]);
        
        if (item.attributes.ContainsKey("buildduration"))
            this.buildduration = int.Parse(item.attributes["buildduration"]);
        if (item.attributes.ContainsKey("buildmaxfriends"))
            this.buildmaxfriends = int.Parse(item.attributes["buildmaxfriends"]);
        
        if (item.attributes.ContainsKey("priceToFinish"))
            this.priceToFinish = int.Parse(item.attributes["priceToFinish"]);
    }

    private void InitMorph(XMLNode item)
    {
        // Replaces the default ratio of 100. The attribute is required when a morph node is
        // present.
        this.ratio = uint.Parse(item.attributes["ratio"]);
    }

    private void InitBonus(XMLNode item)
    {
        // Each child needs category and value attributes. Category follows the one-above-the-enum
        // encoding of BonusCategory.
        foreach (XMLNode child in item.children)
        {
            int category = int.Parse(child.attributes["category"]);
            int bonus = int.Parse(child.attributes["value"]);

            listCategoryBonus.Add(new CategoryBonus(category, bonus));
        }
    }

    private void InitActivities(XMLNode item)
    {
        foreach (XMLNode child in item.children)
        {
            // Parsed as int and cast to uint, so a negative idAct becomes a very large activity
            // id.
            int idActivity = int.Parse(child.attributes["idAct"]);
            listActivityId.Add((uint)idActivity);
        }

    }

    private void InitDecor(XMLNode item)
    {
        // Stored as a raw cast, so a number outside TYPE_DECOR is kept as an unnamed enum value.
        this.decorType = (TYPE_DECOR)(int.Parse(item.attributes["type"]));

    }

    private void InitBackOfficeGift(XMLNode item)
    {
        // Both attributes are required. The type is cast to CharacterConstants.TYPE_GAINS without
        // range checking.
        this.TypeGift = (CharacterConstants.TYPE_GAINS)(int.Parse(item.attributes["type"]));
        this.GainValue = int.Parse(item.attributes["val"]);
    }


	// Serialization
    public static string GetXMLItemsPathname()
    {
        // Path of the uncompressed catalog file beside the project's Assets folder.
        return Application.dataPath + "/../05_ResourcesServer/meta/Items.xml";
    }
	
    public System.Xml.XmlDocument Serialize(bool newItem, System.Xml.XmlDocument xmlDoc = null, bool bSaveFile = true)
    {        
        return xmlDoc;
    }

    public string toString()
    {
        // Short form showing id, prefab resource and numeric type, separate from the override
        // ToString.
        return "id : " + id + " prefab : " + nameResources + " type : " + itemTypeId;
    }


    /// <summary>
    /// Reads the first six hex digits as red, green and blue with full opacity. For example,
    /// "FF8000" gives (255, 128, 0, 255). Fewer than six characters makes Substring throw.
    /// </summary>
    private Color HexToColor(string hex)
    {
        byte r = byte.Parse(hex.Substring(0, 2), NumberStyles.HexNumber);
        byte g = byte.Parse(hex.Substring(2, 2), NumberStyles.HexNumber);
        byte b = byte.Parse(hex.Substring(4, 2), NumberStyles.HexNumber);
        return new Color32(r, g, b, 255);
    }
    /// <summary>
    /// Inverse of HexToColor: two uppercase hex digits per channel, with alpha dropped. For
    /// example, (255, 128, 0) gives "FF8000".
    /// </summary>
    private string ColorToHex(Color32 color)
    {
        string hex = color.r.ToString("X2") + color.g.ToString("X2") + color.b.ToString("X2");
        return hex;
    }

    /// <summary>
    /// return True is this item is a kind of waste item
    /// </summary>
    /// <returns></returns>
    public bool IsWaste()
    {

        // Walks every ItemTypeWastes value. Because those values are defined as the matching
        // ItemType numbers, itemTypeId compares directly. For example, type 107 (WASTE_VOMIT)
        // returns true.
        foreach (ItemTypeWastes typeIt in Enum.GetValues(typeof(ItemTypeWastes)))
        {
            if (((int)typeIt) > 0 && ((int)itemTypeId == ((int)typeIt)))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// return true if the item is an accessory
    /// </summary>
    /// <returns></returns>
    public bool IsAccessory()
    {
        // These values equal the ItemType accessory members 60 and 62–67. HAT_TYPE (61) is not
        // among them.
        return itemTypeId == 60 || itemTypeId == 65 || itemTypeId == 67 || itemTypeId == 63 || itemTypeId == 66 || itemTypeId == 62 || itemTypeId == 64;
    }

    public bool IsCloth()
    {
        // The accessory set plus CLOTH_OBJECT_TOP, CLOTH_OBJECT_PANTS, CLOTH_OBJECT_SHOES and
        // HAT_TYPE (57, 58, 59, 61).
        return itemTypeId == 58 || itemTypeId == 57 || itemTypeId == 59 || itemTypeId == 61 || itemTypeId == 60 || itemTypeId == 65 || itemTypeId == 67 || itemTypeId == 63 || itemTypeId == 66 || itemTypeId == 62 || itemTypeId == 64;
    }

    /// <summary>
    /// return the type of pants
    /// </summary>
    /// <returns></returns>
    public PantsType getPantsType()
    {
        // Only CLOTH_OBJECT_PANTS (58) is classified. Every other type returns 0, which is
        // PANTSTYPE_NONE.
        if (itemTypeId != 58)
        {
            return 0;
        }
        // Checks run in order, resource name before texture name. For example, a resource
        // "boy_short_slip" yields SHORTCOURT, because "_short" is tested before "_slip".
        if (this.nameResources.Contains("_pants"))
        {
            return PantsType.PANTSTYPE_PANTALON;
        }
        if (this.nameResources.Contains("_short"))
        {
            return PantsType.PANTSTYPE_SHORTCOURT;
        }
        if (this.nameResources.Contains("_slip"))
        {
            return PantsType.PANTSTYPE_SLIP;
        }
        if (this.nameTex.Contains("_legs"))
        {
            return PantsType.PANTSTYPE_CALECON;
        }
        if (this.nameTex.Contains("_slip"))
        {
            return PantsType.PANTSTYPE_SLIP;
        }
        return PantsType.PANTSTYPE_NONE;
    }

    public enum PantsType
    {
        PANTSTYPE_NONE = 0,
        PANTSTYPE_PANTALON,
        PANTSTYPE_SHORTCOURT,
        PANTSTYPE_CALECON,
        PANTSTYPE_SLIP
    };
    
    public bool isDrawingOrPainting()
    {
        // The values equal DIVER_DECORATIONS, WALL_DECORATION and WALL_OBJECT_TYPE.
        return (this.itemTypeId == 27 || this.itemTypeId == 22 || this.itemTypeId == 3);
    }
    public bool isPlant()
    { 
        // 25 is ItemType.PLANTS, and isPet's 26 is ItemType.ANIMALS.
        return itemTypeId == 25;
    }
    public bool isPet()
    { 
        return itemTypeId == 26;
    }

    public bool isPhysicAttribute()
    {
        // Covers the avatar face and body types HAIR_TYPE through BEARD_TYPE (50–56) and TATOO
        // (68).
        return (this.itemTypeId == 50 || this.itemTypeId == 51 || this.itemTypeId == 52 || this.itemTypeId == 53 || this.itemTypeId == 54 || this.itemTypeId == 55 ||this.itemTypeId == 56 ||this.itemTypeId == 68);
    }


    public bool IsStockable(bool _meta = false)
    {        
        // InteractionManager.Instance is queried before _meta is looked at, so it must exist
        // whenever stockable is true.
        return stockable && (InteractionManager.Instance.IsEnabled(this, InteractionsModel.Type.ItemStock) || _meta);        
    }

    /// <summary>
    /// Item categorization
    /// (replaces skillCategory but 2 types of category are currently used)
    /// </summary>
    public enum ItemShopType
    {
        UNKNOWN_SOUSTYPE = 0,
        BED,
        SOFA,
        TOILETS,
        GARDEN,
        GAMES,
        FLOWER,
        ART,
		GIFT
    }

    /// <summary>
    /// Sub type of decoration (grass, plants, fence, traffic)
    /// </summary>
    public enum TYPE_DECOR
    {
        NO_TYPE = 0,
        ELEMENT_SOL,

        BARRIERE,

        SIGNALISATION,

        VEGETATION,
		
		TEXTURE_SOL
    }

    /// <summary>
    /// Item type
    /// WARNING : If you change this, fix item XML, PopupConstant, BrowseItem2
    /// </summary>
    public enum ItemType
    {      
       /// <summary>
       /// These numbers are the type codes found in the item XML's type attribute. Methods above
       /// also compare itemTypeId against them as raw integers, so renumbering a member changes
       /// those checks as well.
       /// </summary>
       [Description("* Inconnu")]
        UNKNOWN_TYPE = 0,
		
        /// <summary>
        /// Sol
        /// </summary>
        [Description("Sol (dalles)")]
        GROUND_TYPE = 1,

        /// <summary>
        /// Mur
        /// </summary>
        [Description("Papier peint")]
        WALL_TYPE = 2,

        [Description("Objet de mur (Horloge, mirroir, fenetre..)")]
        WALL_OBJECT_TYPE = 3,

        [Description("Objet chantier room")]
        ROOM_CONSTRUCT = 4,

        [Description("Porte")]
        DOORS = 5,

        [Description("Lit")]
        BED = 6,

        [Description("Armoire")]
        WARDROBE = 7,

        [Description("Lumieres")]
        LIGHT = 8,

        [Description("Chaises")]
        CHAIR = 9,

        [Description("Sofa")]
        SOFA = 10,

        [Description("Table")]
        TABLE = 11,

        [Description("Bureau")]
        DESK = 12,

        [Description("Electro-Hifi")]
        ELECTRO_HIFI = 13,

        [Description("Frigo")]
        FRIDGE = 14,

        [Description("Evier")]
        SINK = 15,

        [Description("Electromenager")]
        ELECTROMENAGER = 16,

        [Description("Divers Cuisine")]
        DIVERS_KITCHEN = 17,

        [Description("Douche")]
        SHOWER = 18,

        [Description("Baignoire")]
        BATHTUB = 19,

        [Description("Toilettes")]
        TOILETS = 20,

        [Description("Divers salle de bains")]
        DIVER_BATHROOM = 21,

        [Description("Decorations Murs")]
        WALL_DECORATION = 22,

        [Description("Tapis")]
        CARPET = 23,

        [Description("Exterieurs")]
        OUTSIDE = 24,

        [Description("Plantes")]
        PLANTS = 25,

        [Description("Animaux")]
        ANIMALS = 26,

        [Description("Divers decorations")]
        DIVER_DECORATIONS = 27,

        /// <summary>
        /// High tech Activity
        /// </summary>
        [Description("High-tech")]
        HIGH_TECH = 28,

        [Description("Jeux")]
        GAMES = 29,

        [Description("Ballons")]
        BALL = 30,

        [Description("Nourritures")]
        FOOD = 31,

        [Description("Caves")]
        CAVE = 32,

        [Description("Autres divers")]
        OTHER = 33,

        /// <summary>
        /// Kisskissbox catastrofes
        /// </summary>
        [Description("Catastrophe")]
        DISASTER = 34,

        [Description("PM Cheveux")]
        HAIR_TYPE = 50,

        [Description("PM Yeux")]
        EYES_TYPE = 51,

        [Description("PM Visage")]
        MORPH_FACE_TYPE = 52,

        [Description("PM Nez")]
        MORPH_NOSE_TYPE = 53,

        [Description("PM Oreilles")]
        MORPH_EARS_TYPE = 54,

        [Description("PM Bouche")]
        MOUTH_TYPE = 55,

        [Description("PM Systeme pileux facial")]
        BEARD_TYPE = 56,

        [Description("PM Vetement haut du corps")]
        CLOTH_OBJECT_TOP = 57,

        [Description("PM Vetement bas du corps")]
        CLOTH_OBJECT_PANTS = 58,

        [Description("PM Chaussures")]
        CLOTH_OBJECT_SHOES = 59,

        [Description("PM Accessoire tete")]
        ACCESSORY_HEAD = 60,

        [Description("PM Accessoire chapeau")]
        HAT_TYPE = 61,

        [Description("PM Accessoire main droite")]
        ACCESSORY_RIGHT_HAND = 62,

        [Description("PM Accessoire main gauche")]
        ACCESSORY_LEFT_HAND = 63,

        [Description("PM Accessoire torse")]
        ACCESSORY_TORSO = 64,

        [Description("PM Accessoire dos")]
        ACCESSORY_BACK = 65,

        [Description("PM Accessoire pied droit")]
        ACCESSORY_RIGHT_FOOT = 66,

        [Description("PM Accessoire pied gauche")]
        ACCESSORY_LEFT_FOOT = 67,

        [Description("PM Peau-tatouage")]
        TATOO = 68,

        [Description("Kit")]
        KIT = 100,

        [Description("Room")]
        ROOM = 101,

        [Description("Dechet vetement")]
        WASTE_CLOTH = 102,

        [Description("Dechet nourriture")]
        WASTE_FOOD = 103,

        [Description("Dechet autre")]
        WASTE_OTHER = 104,

        [Description("Decor exterieur")]
        DECOR = 105,

        [Description("Objet detruit (etat z)")]
        OBJECT_BROKEN = 106,

        [Description("Dechet vomi")]
        WASTE_VOMIT = 107,

        [Description("Dechet peinture")]
        WASTE_SPLATTER = 108,

        /// <summary>
        /// Activities character animation danse/music and skills
        /// </summary>
        [Description("Loisir Danse")]
        DANCE = 200,

        [Description("Loisir Musique")]
        MUSIC = 201,

        [Description("Loisir Sport")]
        SPORT = 202,

        /// <summary>
        /// "Prestige category" for avatar morph
        /// </summary>
        [Description("PM PerfectMan")]
        PERFECT_MAN = 300,

        [Description("Cadeau Backoffice")]
        BACKOFFICE_GIFT = 400,

        [Description("Dechirure mur")]
        WASTE_WALL=401,

        [Description("Ami malade")]
        SICK_FRIEND = 402,

        [Description("Chevalet")]
        EASEL = 403,

        [Description("Fronde salissante")]
        FROND_DIRT = 404,

        [Description("Piece a ramasser")]
        CURRENCY_EARNER = 405,

        [Description("Objet pop")]
        POPOBJECT_TYPE = 406,

   
    }

    public enum ItemTypeWastes
    {
        /// <summary>
        /// Each value is tied to its ItemType number. This lets IsWaste compare itemTypeId with
        /// these members without any mapping.
        /// </summary>
        [Description("Dechet vetement")]
        WASTE_CLOTH = (int)ItemType.WASTE_CLOTH,

        [Description("Dechet nourriture")]
        WASTE_FOOD = (int)ItemType.WASTE_FOOD,

        [Description("Dechet autre")]
        WASTE_OTHER = (int)ItemType.WASTE_OTHER,

        [Description("Dechet vomi")]
        WASTE_VOMIT = (int)ItemType.WASTE_VOMIT,

        [Description("Dechet peinture")]
        WASTE_SPLATTER = (int)ItemType.WASTE_SPLATTER,
        
        [Description("Dechet mur")]
        WASTE_WALL = (int)ItemType.WASTE_WALL,
    }

    public enum ItemTypeFriendWastes
    {
        /// <summary>
        /// A subset of ItemTypeWastes covering only the cloth, food and other waste kinds.
        /// </summary>
        WASTE_CLOTH = (int)ItemType.WASTE_CLOTH,

        WASTE_FOOD = (int)ItemType.WASTE_FOOD,

        WASTE_OTHER = (int)ItemType.WASTE_OTHER,
    }
    public bool IsWasteNeedCorrectZ()
    {
        // Tests the item id, not its type, so only that one catalog entry returns true.
        if (this.id == 320)//Dechet mur
        {
            return true;
        }
        else
        {
            return false;
        }
    }


	/// <summary>
	/// Values of CategoryBonus.category: 0 is no category, 1 and up are the skills
	/// (GDConst.SKILLS + 1).
	/// </summary>
	public static class BonusCategory
	{
		/// <summary>
		/// Category 0 in a CategoryBonus means no skill. GetMainSkillBonus and GetSkillBonus
		/// subtract 1 from every other value to get the GDConst.SKILLS member.
		/// </summary>
		public const int NONE = 0;
	}

	/// <summary>
	/// One skill bonus read from a bonuses child. Both fields default to 0 when the constructor is
	/// called without arguments.
	/// </summary>
	public class CategoryBonus
	{
		public int category;
		public int bonus;

		public CategoryBonus(int cat = 0, int value = 0)
		{
			category = cat;
			bonus = value;
		}
	}


    /// <summary>
    /// n bitfield capabilities :
    /// b0 : puttable map
    /// b1 : puttable ground
    /// b2 : puttable wall
    /// b3 : usable
    /// b4 : breakable
    /// b5 : dirty
    /// b6 : buyable
    /// b7 : sellable
    /// b8 : trashable
    /// b9 : convertible (craft)
    /// b10 : edible
    /// b11 : support
    /// b12 : can container support
    /// b13 : stockable
    /// b14 : container
    /// b15 : animated
    /// b16 : wackable
    /// b17 : wall decoration
    /// b18 : premium
    /// b19 : always_accessible
    /// </summary>
    [System.FlagsAttribute]
    public enum ItemCapability
    {
        /// <summary>
        /// Bit positions must match the capabilities integer in the item XML. InitCapabilities
        /// tests each flag with a bitwise AND, so a value such as 72 (bits 3 and 6) yields usable
        /// and buyable.
        /// </summary>
        PUTTABLE_MAP = 1 << 0,
        PUTTABLE_FLOOR = 1 << 1,
        PUTTABLE_WALL = 1 << 2,
        USABLE = 1 << 3,
        BREAKABLE = 1 << 4,
        DIRTY = 1 << 5,
        BUYABLE = 1 << 6,
        SELLABLE = 1 << 7,
        TRASHABLE = 1 << 8,
        CRAFTABLE = 1 << 9,
        EDIBLE = 1 << 10,
        PUTTABLE_SUPPORT = 1 << 11,
        CONTAINER_SUPPORT = (1 << 12),
        PUTTABLE_STOCKER = (1 << 13),
        CONTAINER_STOCKER = (1 << 14),
        ANIMATED = (1 << 15),
        WALKABLE = (1 << 16),
        WALL_DECORATION = (1 << 17),
        PREMIUM=(1 << 18),
        ALWAYS_ACCESSIBLE = (1<<19),
    }

  
    /// <summary>
    /// True for every edible item, since GetFoodType returns None only when isEdible is false.
    /// </summary>
    public bool IsFood() { return GetFoodType() != PopupConstants.TypeFood.None; }

  
}
