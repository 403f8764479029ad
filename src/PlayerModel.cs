/*
 * Holds the game state of one player, either the main player or a friend, and keeps derived values
 * in step when something changes. XP drives the level, level-ups grant skill points and raise
 * gauge maxima, and skill points drive the skill stages, which feed back into the energy maximum.
 * Money, love, XP and gauges each pair a stored value with an "on scene" amount that is already
 * counted but hidden until released, so the visual getters subtract it. Gauges are not ticked:
 * they are projected forward from a per-gauge timer and the bit-packed character states, so a
 * state switch first brings the gauges it affects up to date. Pending gifts arrive through
 * DecodePendingItem, which filters, caps and expires them before rebuilding the gift mail list.
 * Many writes raise EventManager events, most action logs go out only for the main player, and the
 * constructor needs Main.Instance.gdModel to exist.
 */
using System.Collections.Generic;
using System;
using System.Collections.Specialized;
using UnityEngine;
using MelviFen.Unity;

public class PlayerModel
{
    /// <summary>
    /// The two OnFacebookUpdate handlers OR these bits into isFacebookDataUpdated.
    /// IsFacebookFriendUpdated needs both bits, so the combined mask is 1 | 2 = 3.
    /// </summary>
    public const uint BITSET_FACEBOOK_FRIEND_PLAYER_INFO = 1;
    public const uint BITSET_FACEBOOK_FRIEND_PICTURE_URL = 2;

    /// <summary>
    /// UNKNOWN is a placeholder. SetFenvidorType and the static ComputeFenvidorType overload
    /// replace it with a value derived from the device locale.
    /// </summary>
    public enum FenvidorType
    {
        UNKNOWN,
        FENVIDOR,
        WORLD
    }

    //-------------------------------------------------------------------------
    // Vars
    private FenvidorType m_fenvidorType = FenvidorType.UNKNOWN;

    /// <summary>
    /// Raised only when SetFenvidorType had to compute the type itself. LogFenvidorType consumes
    /// it, so a computed type is logged once.
    /// </summary>
    private bool m_isNewVeldavoType = false;
    /// <summary>
    /// Gates most action logs, the mailbox, pending-item operations and the daily reward. A player
    /// with id 0 that is not the main player counts as IsCapucine.
    /// </summary>
    public bool isMainPlayer = false;

    /// <summary>
    /// The QA and GD-force flags are only stored and read back by their getters; no other method
    /// here consults them.
    /// </summary>
    private bool m_isGDForceEnable = false;
    private bool m_isQAEnable = false;

    /// <summary>
    /// The scene character bound to this model. Many setters push visual effects to it and, when it
    /// is null, update only the model.
    /// </summary>
    public Character perfectMan;

    /// <summary>
    /// Absolute XP thresholds of the current and the next level, not distances. GetlevelXPRatio
    /// places VisualXP between them.
    /// </summary>
    private int _previousLevelXPGap;
    private int _nextLevelXPGap;
    /// <summary>
    /// _xpOnScene is XP already added to _xp but still hidden. VisualXP subtracts it, and level
    /// checks use VisualXP, so hidden XP cannot level the player up until RecupXPFromScene releases
    /// it.
    /// </summary>
    private int _xp = 0;
    private int _xpOnScene = 0;
    private int _level;

    /// <summary>
    /// Filled by the uniqueIdPlayer setter; a failed parse leaves 0.
    /// </summary>
    public uint id;
    private string m_uniqueIdPlayer;
    public bool firstGame;
    public int lastConnectionDate;

    public double lastActionTime;

    /// <summary>
    /// Copied from the static counter at construction. Clone builds through the constructor, so a
    /// clone gets a new value.
    /// </summary>
    public int instanceId = -1;
    public int dayPlay;
    public double lastDayChange;

    private string m_perfectManName;

    public GDConst.SKILLS favoriteSkill; //le skill que l'habitant met en avant en devenir

    public int lastCleanTime;       //le moment où il s'est lavé la dernière fois
    public int lastEatTime;         //le moment où il a mangé la derniere fois
    public int lastChangeClothTime; //le moment où il s'est changé la derniere fois
    public string decorName;

    /// <summary>
    /// Set to 10 by the constructor and copied by Clone; nothing else in this class reads it.
    /// </summary>
    public float GrabBonus;

    public int status;              //sert a gérer si il est en désépoir, en train de vomir etc... avec tous les bitmasks nécessaires

    /// <summary>
    /// Current game time of this player. It is the default time source for SetGauge,
    /// SetGaugeValueUpToDate, InitAllTimeGaugesToCurrentTime, EvolveShape and the updates run on
    /// state switches.
    /// </summary>
    public float GameTime = 0;

    //*********Feedbacks met à jour quand il arrive à jouer dans la limite journaliere
    public float UsuryTime;
    public float DirtTime;

    //*********Unique Element Id for Model
    public uint UniqueElemId;
    public List<uint> FreeElemId;

    //*********Fridge and Cave plus furnitures
    public List<ElementModel> FurnituresCave
    {
        get { return _furnituresCave; }
        set { _furnituresCave = value; }
    }

    //*********Unique Id for Room
    public uint UniqueRoomId;

    // current value of the gauges
    private int _money = 0;
    /// <summary>
    /// Same hidden-amount scheme as the XP pair: VisualMoney is _money minus this value, floored at
    /// zero.
    /// </summary>
    private int _moneyOnScene = 0;
    /// <summary>
    /// Set when the no-money popup opens and never cleared in this class, so one instance opens
    /// that popup at most once.
    /// </summary>
    private bool _showNoMoneyPopup = false;


    // Gauges
    private int[] m_gauges = new int[GDConst.GD.GAUGE_COUNT];
    /// <summary>
    /// Game time, floored, of the last write to each gauge. Projections count evolution steps from
    /// here, so moving a timer without writing the projected value discards the elapsed change.
    /// </summary>
    private float[] m_gaugesTimer = new float[GDConst.GD.GAUGE_COUNT];
    /// <summary>
    /// Hidden part of each gauge, clamped by SetGauge between 0 and the gauge maximum.
    /// </summary>
    private int[] m_gaugeOnScene = new int[GDConst.GD.GAUGE_COUNT];
    /// <summary>
    /// Raw stored maxima. Every read goes through ClampGaugeMax, so a value outside the configured
    /// range never leaks out.
    /// </summary>
    private uint[] m_gaugesMax = new uint[GDConst.GD.GAUGE_COUNT];
    public float resetTime = 0;
    public float resetDirtTime = 0;
    public float resetUsuryTime = 0;

    // Activity recommendation
    public ActivityModel.ActivityInfos recoActivityInfos;

    /// <summary>
    /// Cached from Main.Instance in the constructor. Most gauge, skill and XP rules read their
    /// configuration from it, while a few read GDModel.instance directly.
    /// </summary>
    private GDModel gdModel;


    // current value of the skills
    private int[] _skillsPlayerOld = new int[GDConst.GD.SKILLS_COUNT];
    private int[] _skillsPlayer = new int[GDConst.GD.SKILLS_COUNT];
    /// <summary>
    /// Current stage per skill. CalculateSkillStage keeps it in step with the points, one stage at
    /// a time.
    /// </summary>
    private int[] _skillStagePlayer = new int[GDConst.GD.SKILLS_COUNT];

    // Skills item
    private int[] _skillsBonusItemsOld = new int[GDConst.GD.SKILLS_COUNT];
    /// <summary>
    /// Skill points granted by worn items, clamped to 0..skillsMax. getSkillTotal adds them to the
    /// player's own points.
    /// </summary>
    private int[] _skillsBonusItems = new int[GDConst.GD.SKILLS_COUNT];

    // States
    public List<PMState> PMStates;

    // Love
    public int _lovePoints = 0;
    /// <summary>
    /// Hidden love, using the same scheme as money. loveStart is only stored here.
    /// </summary>
    public int _loveOnScene = 0;
    public float loveStart;

    //Boost skill in money
    public int m_boostValue;
    /// <summary>
    /// While BOOST is set, getBoost returns m_boostValue. Nothing in this class reads the start
    /// time or duration, or expires the boost.
    /// </summary>
    public float m_boostStartTime;
    public int m_boostDuration;

    // DailyReward
    private int m_dailyReward_LastTimeStamp = 0;
    /// <summary>
    /// Set only through SetDailyRewardData. ReceiveDailyRewardGift moves the consecutive-day
    /// counter through 0..4.
    /// </summary>
    private int m_dailyReward_ConsecutiveDays = 0;

    // Clean friend place
    private double m_cleanFriendPlace_FinalGain_TimeStamp = 0.0;
    /// <summary>
    /// Daily cap on love won by cleaning a friend's place. These hold the time of the last gain and
    /// the count gained that day; IsCleanFriendLoveGainPossible resets the count on a new calendar
    /// day.
    /// </summary>
    private int m_cleanFriendPlace_LoveGain_Count = 0;
    
    // skin
    public int currentSkinColor;
    public uint currentSkinHeadTexture;


    /// <summary>
    /// Maps an item type id to the element worn for that type. Values are looked up with
    /// GetWardrobeElemId, so they are unique element ids, not item model ids.
    /// </summary>
    public Dictionary<uint, uint> currentClothesSets;

    public Dictionary<uint, uint> tryClothesItem;

    /// <summary>
    /// Uses the same type-to-element mapping as currentClothesSets. Its entries also fill slots of
    /// the outfit hash.
    /// </summary>
    public Dictionary<uint, uint> currentHead;
    public uint currentHairs;
    public int currentHairsColors;
    public uint currentBeard;
    public uint currentEyes;
    public int currentEyesColors;
    public uint currentMouth;


    // Estimation player for item list
    private Dictionary<uint, int> m_itemIDEstimationList;
    /// <summary>
    /// Two views of one ranking. m_itemIDEstimationList maps an item id to its estimation.
    /// m_estimationitemIDList holds one bucket per estimation value, at index estimation -
    /// PRODUCT_ESTIMATION_MIN, oldest item first. SetItemEstimation and AddItemEstimation update
    /// both together, and each bucket holds at most ESTIMATION_COUNT_MAX ids.
    /// </summary>
    private List<List<uint>> m_estimationitemIDList;

    // skin, clothes intensities
    private CharacterConstants.SHAPE_TYPE m_shapeType;
    /// <summary>
    /// Body shape is a type plus a value in 0..100, measured away from zero within that type.
    /// m_lastTimeRatio is the game time from which strength loss is counted next.
    /// </summary>
    private float m_shapeValue;
    public float m_lastTimeRatio = 0.0f;

    public Color _color;

    // booleans
    private BitVector32 m_bitStates;
    /// <summary>
    /// m_bitStates holds one bit per PMState.TYPE. m_statesMask[i] is the BitVector32 mask of state
    /// i, built in the constructor.
    /// </summary>
    private int[] m_statesMask;

    // elements
    public float[] lastStateTime;
        
    private List<ElementModel> _furnituresCave; // and in hand

    // Player's MISSION
    public List<MissionPlayerInfo> listCurrentMissions;

    // Player's ACHIEVEMENT
    public List<MissionPlayerInfo> listAchievement;

    // ScenarioIDType
    public ScenarioModel.SCENARIO_TYPE scenarioTypeToLaunch;
    public int scenariosCountToLaunch = 0;
    /// <summary>
    /// One list per SCENARIO_TYPE value, built in enum order by the constructor.
    /// </summary>
    public List<List<uint>> lastScenarioIDTypeList;

    // ---------------------------------------------------------

    private LearningPool<int> m_activityLearningPool = null;
    /// <summary>
    /// Preference pools for activities, items and outfits, created from gdModel settings. The
    /// outfit pool is keyed by the strings that GetClothesSetsHashCode builds.
    /// </summary>
    private LearningPool<uint> m_itemLearningPool = null;
    private LearningPool<string> m_clothLearningPool = null;

    private CurrencyData m_currencyData = null;

    //---------------------------------------------------------

    // ---- FACEBOOK and FRIENDS
    public string idPlateform = string.Empty;
    /// <summary>
    /// Whether this friend owns the game. HavePerfectManGame returns it, and most friend filters
    /// below depend on it.
    /// </summary>
    public bool possessApp = true;
    public List<MailModel> listMailBox = new List<MailModel>();
    public double lastTimeGift = -1; //Last time we send gift to this friend
    /// <summary>
    /// -1 means never invited; IsFriendCanBeInvited then allows an invitation at once.
    /// </summary>
    public double lastInvitationTimestamp = -1;

    public bool hasInviteFriend = false;
    public string facebookName = string.Empty;
    public string urlImage = string.Empty;
    public string extraData1 = string.Empty;
    public string extraData2 = string.Empty;

    public PlateformFromType plateformType = PlateformFromType.MPM;

    public bool isFullFriend = false; // true : link is done, false : waiting for Http response
    /// <summary>
    /// Friends of this player. The lookups below match them by idPlateform; some also require app
    /// ownership, a non-zero id or a platform type.
    /// </summary>
    public List<PlayerModel> listFriend = new List<PlayerModel>();
    public bool isDefaultGiftSending = false;

    public Texture2D headtextureImage = null;
    public Texture2D completeTextureImage = null;


    // Basis friend waste
    public double lastAddFriendWasteTime = 0.0;
    /// <summary>
    /// Each CleanFriendWaste call lowers the remaining count and raises the cleaned count by one,
    /// with no floor. IsVisitWaste reads the remaining count and the time of the last refill.
    /// </summary>
    public int remainingFriendWaste = 0;
    public int cleanedFriendWaste = 0;


    /// <summary>
    /// Bitset of the BITSET_FACEBOOK_FRIEND_* flags gathered for a friend.
    /// </summary>
    public uint isFacebookDataUpdated = 0;
    public uint isFacebookDataUpdating = 0;

    // ---- INVENTORY

    public GridModel SavedGrid;

    public Dictionary<uint, uint> kitIdCountList = new Dictionary<uint, uint>();

    // Pending item list
    private List<sPendingItemData> m_pendingItemList = new List<sPendingItemData>();

    // Dict of IDs of already treated pending items => to avoid duplicates
    private List<string> m_pendingItemTreatedList = new List<string>();

    private List<ElementModel> m_ElemMissionInMailBoxlist = new List<ElementModel>();

    // Mail information built from pending item + element
    private List<MailInfo> m_MissionMailInfoList = new List<MailInfo>();
    /// <summary>
    /// Rebuilt from scratch by ComputeMissionMailInfoList and ComputeGiftMailInfoList. The getters
    /// return these cached lists, so they stay stale until one of those methods runs.
    /// </summary>
    private List<MailInfo> m_GiftMailInfoList = new List<MailInfo>();


    private List<ElementModel> _elemsWardrobe = new List<ElementModel>();
    private List<ElementModel> _fridgeElemModelList = new List<ElementModel>(); // Food smth like it

    //--------------------------------------------------------
    char charClothTypeSeparator = '/';
    /// <summary>
    /// Outfit hashes are written as "/", the type, "=" and the item id for each slot, and split
    /// back on the same two characters.
    /// </summary>
    char charClothValueSeparator = '=';

    //---------------------------------------------------------
    // Feature: send gender and birth year once at first game
    private static bool _sendGenderOnce = false;

    //---------------------------------------------------------
    public PlayerModel()
    {
        // Each instance takes the next value of the static counter, so ids are unique only within
        // one run.
        instanceId = _instanceId;
        _instanceId++;

        m_currencyData = new CurrencyData();

        // Builds one mask per state type. CreateMask() gives 1, CreateMask(1) gives 2, then 4, 8
        // and so on, so state i owns bit 1 << i. BitVector32 has 32 bits, so CreateMask throws if
        // more than 32 states exist.
        int sizeStates = System.Enum.GetValues(typeof(PMState.TYPE)).GetLength(0);
        m_statesMask = new int[sizeStates];
        m_statesMask[0] = BitVector32.CreateMask();
        for (int i = 1; i < sizeStates; i++)
        {
            m_statesMask[i] = BitVector32.CreateMask(m_statesMask[i - 1]);
        }
        // Every state starts off.
        InitBitStateData(0);

        // init of clothes
        GrabBonus = 1 * 10;

        currentClothesSets = new Dictionary<uint, uint>();
        currentHead = new Dictionary<uint, uint>();
        tryClothesItem = new Dictionary<uint, uint>();


        m_itemIDEstimationList = new Dictionary<uint, int>();
        // Preallocates every estimation bucket so AddItemEstimation can index them directly.
        // ResetItemsEstimation clears the buckets but never removes them.
        m_estimationitemIDList = new List<List<uint>>(GDConst.PRODUCT_ESTIMATION_RANGE);
        for (int i = 0; i<GDConst.PRODUCT_ESTIMATION_RANGE; i++)
        {
            m_estimationitemIDList.Add(new List<uint>(GDConst.ESTIMATION_COUNT_MAX));
        }
        _furnituresCave = new List<ElementModel>();
        listCurrentMissions = new List<MissionPlayerInfo>();
        listAchievement = new List<MissionPlayerInfo>();

        lastScenarioIDTypeList = new List<List<uint>>();
        foreach (ScenarioModel.SCENARIO_TYPE type in System.Enum.GetValues(typeof(ScenarioModel.SCENARIO_TYPE)))
        {
            lastScenarioIDTypeList.Add(new List<uint>());
        }

        // A GDModel must exist before any player is built; the learning pools below read their
        // settings from it.
        gdModel = Main.Instance.gdModel;
        if (gdModel == null)
        {
            Debug.LogError("You can't create a player without GDModel");
        }

        m_activityLearningPool = new LearningPool<int>(gdModel.activityLearningPoolSettings);
        m_itemLearningPool = new LearningPool<uint>(gdModel.itemLearningPoolSettings);
        m_clothLearningPool = new LearningPool<string>(gdModel.clothLearningPoolSettings);
    }

    /// <summary>
    /// Shared by all instances and incremented by each constructor run.
    /// </summary>
    private static int _instanceId = 0;

    //###########################################################################
    // OTHER

    public static string GetCapucineName()
    {
        // Returns the localized neighbour name, falling back to a fixed literal when the text is
        // missing or empty.
        string name = UTextManager.GetText("txt_neighbour_name");
        if (string.IsNullOrEmpty(name))
        {
            name = "Capucine";
        }
        return name;
    }

    //###########################################################################
    // VELDAVO: type

    public FenvidorType GetFenvidorType()
    {
        return m_fenvidorType;
    }

    /// <summary>
    /// Logs the type only for the main player, and only after SetFenvidorType computed it. Clearing
    /// the flag before logging keeps repeated calls from logging again.
    /// </summary>
    public void LogFenvidorType()
    {
        if( isMainPlayer && m_isNewVeldavoType )
        {
            m_isNewVeldavoType = false;
            ActionLoggerManager.instance.AddAction(new VeldavoTypeLog(m_fenvidorType));
        }
    }

    /// <summary>
    /// An UNKNOWN argument is replaced with the locale-derived type and flagged for
    /// LogFenvidorType. For the main player, an event also reports whether the final type is
    /// FENVIDOR.
    /// </summary>
    public void SetFenvidorType( FenvidorType _fenvidorType )
    {
        m_fenvidorType = _fenvidorType;
        if( m_fenvidorType == FenvidorType.UNKNOWN )
        {
            m_fenvidorType = ComputeFenvidorType();
            m_isNewVeldavoType = true;
        }
        if( isMainPlayer )
        {
            EventManager.Instance.Raise(new EventFenvidorType(IsFenvidor()));
        }
    }

    public bool IsFenvidor()
    {
        return IsFenvidor(GetFenvidorType());
    }

    public static bool IsFenvidor(FenvidorType _fenvidorType)
    {
        return (_fenvidorType == FenvidorType.FENVIDOR);
    }

    /// <summary>
    /// Defaults to WORLD; only a locale that LocaleHelper recognises gives FENVIDOR.
    /// </summary>
    public static FenvidorType ComputeFenvidorType()
    {
        FenvidorType computedType = FenvidorType.WORLD;
        if( LocaleHelper.IsFenvidor() )
        {
            computedType = FenvidorType.FENVIDOR;
        }
        return computedType;
    }

    /// <summary>
    /// Passes FENVIDOR and WORLD through unchanged and computes a type only for UNKNOWN.
    /// </summary>
    public static FenvidorType ComputeFenvidorType( FenvidorType _fenvidorType )
    {
        if( _fenvidorType == FenvidorType.UNKNOWN )
        {
            _fenvidorType = ComputeFenvidorType();
        }
        return _fenvidorType;
    }

    //###########################################################################
    // GD - QA

    public bool IsGDForceEnabled()
    {
        return m_isGDForceEnable;
    }

    public void EnableGDForce(bool _enableGDForce)
    {
        m_isGDForceEnable = _enableGDForce;
    }

    //-------------------------------------------------------------------------
    // Is QA enabled

    public bool IsQAEnabled()
    {
        return m_isQAEnable;
    }

    public void EnableQA(bool _enableQA)
    {
        m_isQAEnable = _enableQA;
    }

    //###########################################################################
    // UNIQUE ID

    public string uniqueIdPlayer
    {
        // The setter also parses the string into id. uint.TryParse leaves 0 on failure, so a
        // non-numeric id on a non-main player makes IsCapucine true.
        get { return m_uniqueIdPlayer; }
        set
        {
            m_uniqueIdPlayer = value;
            uint.TryParse(m_uniqueIdPlayer, out this.id);
        }
    }
    //###########################################################################
    // NAME

    public string perfectManName
    {
        // For IsCapucine the stored name is ignored and the localized neighbour name is returned.
        get
        {
            if (IsCapucine)
            {
                return GetCapucineName();
            }
            else
            {
                return m_perfectManName;
            }
        }
        set { m_perfectManName = value; }
    }

    //###########################################################################
    // UNIQUE ITEM

    public List<ElementModel> ElemsWardrobe
    {
        get { return _elemsWardrobe; }
        set { _elemsWardrobe = value; }
    }

    public List<ElementModel> FridgeElemModelList
    {
        get { return _fridgeElemModelList; }
        set { _fridgeElemModelList = value; }
    }

    //###########################################################################
    // CURRENCY DATA

    public override string ToString()
    {
        return "PlayerModel idPlateform=" + this.idPlateform + " facebookName='" + this.facebookName + "'";
    }

    // Retreive CurrencyData from backoffice
    // The Callback _OnCurrencyData is called after the operation
    public bool UpdateCurrencyData(CurrencyDataBase.OnCurrencyData _OnCurrencyData)
    {
        // Returns true as soon as the request is handed to CurrencyData; the result arrives later
        // through the callback.
        if (m_currencyData != null)
        {
            m_currencyData.GetInfos(this, _OnCurrencyData);
            return true;
        }
        return false;
    }

    public CurrencyData GetCurrencyData()
    {
        return m_currencyData;
    }

    //---------------------------------------------------------
    // GET/SET XP

    public void InitXP(int XPValue)
    {
        // Sets raw XP without recomputing the level or thresholds. Pair it with InitLevel when
        // loading saved data.
        _xp = XPValue;
        _xpOnScene = 0;
    }
    
    /// <summary>
    /// Assigning xp rebuilds the level from scratch. It resets to level 1 and replays the whole
    /// value through AddXpAndNegate, so every level crossed runs the full level-up path (skill
    /// points, gauge maxima, events). Example with XPTable [0,10,25] and 30 XP: the level becomes
    /// 3, the previous threshold 25 and the next one (3 - 2) * 15 + 25 = 40.
    /// </summary>
    public int xp
    {
        get { return _xp; }
        set
        {
            // A table with one entry or none falls back to 2 as the next threshold.
            _nextLevelXPGap = GDModel.instance.XPTable.Count > 1 ? GDModel.instance.XPTable[1] : 2;
            _previousLevelXPGap = 0;
            _level = 1;
            _xp = 0;
            _xpOnScene = 0; 
            AddXpAndNegate(value, 0);
        }
    }

    public int VisualXP
    {
        get { return _xp - _xpOnScene; }
    }

    //---------------------------------------------------------
    // GET/SET Level

    public void InitLevel(int lvlValue)
    {
        // Restores a level and its two thresholds directly, without level-up effects. XPTable[i]
        // is the XP needed to reach level i + 1, so level 2 on [0,10,25] gives a previous
        // threshold of 10 and a next one of 25. Past the end of the table, the next threshold
        // keeps its old value.
        _level = lvlValue;
        if (gdModel.XPTable.Count > _level)
        {
            _nextLevelXPGap = gdModel.XPTable[_level];
        }
        if (_level > 1 && _level - 1 < gdModel.XPTable.Count)
        {
            _previousLevelXPGap = gdModel.XPTable[_level - 1];
        }
        else
        {
            _previousLevelXPGap = 0;
        }
    }

    /// <summary>
    /// IsCapucine reports the table length, the highest tabulated level, as its level.
    /// </summary>
    public int level
    {
        get
        {
            if (IsCapucine && GDModel.instance.XPTable != null)
            {
                return GDModel.instance.XPTable.Count;
            }
            return _level;
        }
    }

    public bool IsCapucine
    {
        get { return ((id == 0) && (isMainPlayer == false)); }
    }

    //---------------------------------------------------------
    // GET/SET LOVEPOINTS

    public int LovePoints
    {
        // Assigning love drops any hidden amount and notifies listeners.
        get { return _lovePoints; }
        set
        {
            _lovePoints = value;
            _loveOnScene = 0;
            EventManager.Instance.Raise(new EventUpdateLoveAndCredit(this));
        }
    }
    //CAN'T BE NEGATIVE
    public int VisualLove
    {
        // The clamp applies to the display only; the stored value can fall below zero through
        // AddLoveAndNegate.
        get { int val = _lovePoints - _loveOnScene; return val >= 0 ? val : 0; }
    }

    //---------------------------------------------------------
    // GET/SET COINS

    public int Money //In player Cookies
    {
        // Assigning money drops the hidden amount and notifies listeners.
        get { return _money; }
        set
        {
            _money = value;
            _moneyOnScene = 0;
            EventManager.Instance.Raise(new EventUpdateLoveAndCredit(this));
        }
    }
    //CAN'T BE NEGATIVE
    public int VisualMoney
    {
        get { int val = _money - _moneyOnScene; return val >= 0 ? val : 0; }
    }

    /// <summary>
    /// Runs after every money change made through AddMoneyAndNegate and RecupMoneyFromScene. It
    /// forces the stored balance to zero or above, so a spend larger than the balance leaves 0
    /// rather than a debt.
    /// </summary>
    public void CheckMoney()
    {
        //Money and love HAS TO be positive
        _money = Math.Max(0, _money);

        if (perfectMan != null && perfectMan.modelInterface != null && !firstGame && Main.Instance.IsGameInitialized)
        {
            if (VisualMoney < 0)
            {
                if (!_showNoMoneyPopup)
                {
                    _showNoMoneyPopup = true;
                    PopupManager.instance.OpenPopup("popup_no_money", new object[] { PopupNoMoney.MODE.ADD, true, true });
                }
            }
        }
    }

    //---------------------------------------------------------
    // COIN FUNCTION

    public bool AddXpAndNegate(int toAdd, int xpNegate)
    {
        // toAdd changes real XP at once, while xpNegate hides that much until RecupXPFromScene
        // releases it. AddXpAndNegate(5, 5) therefore stores the XP without changing VisualXP or
        // the level.
        _xp = _xp + toAdd;
        _xpOnScene = _xpOnScene + xpNegate;
        return CheckLevel();
    }

    /// <summary>
    /// Releases hidden XP and rechecks the level; the hidden amount never drops below 0.
    /// </summary>
    public bool RecupXPFromScene(int xpToAdd)
    {
        // A negative amount is only logged; it still goes through the subtraction below.
        if (xpToAdd < 0)
        {
            Debug.LogError("must add a positve XP");
        }
        _xpOnScene = Mathf.Max(0, _xpOnScene - xpToAdd);
        return CheckLevel();
    }

    /// <summary>
    /// Scans the table from the top: the first threshold not above currentXP gives level i + 1, and
    /// XP below every entry gives 0. Past the last entry, levels continue in steps equal to the
    /// last table step. Example on [0,10,25] with 58 XP: level 3 with a step of 15; reaching 40
    /// gives 4 and 55 gives 5, while 70 is out of reach, so the result is 5.
    /// </summary>
    private int GetLevelForXP(int currentXP)
    {
        int _Level = 0;

        // Test levels
        for (int i = gdModel.XPTable.Count - 1; i >= 0; --i)
        {
            if (currentXP >= gdModel.XPTable[i])
            {
                _Level = i + 1;
                break;
            }
        }
        // more advanced that what we have
        if (_Level == gdModel.XPTable.Count && gdModel.XPTable.Count > 1)
        {
            int progressGap = gdModel.XPTable[gdModel.XPTable.Count - 1] - gdModel.XPTable[gdModel.XPTable.Count - 2];
            int maxXPXValue = gdModel.XPTable[gdModel.XPTable.Count - 1];
            while (currentXP >= maxXPXValue + progressGap)
            {
                _Level++;
                maxXPXValue += progressGap;

            }
        }

        return _Level;
    }

    /// <summary>
    /// Only ever raises the level; lower XP never demotes the player. On a rise it recomputes both
    /// thresholds with the same extrapolation as GetLevelForXP, grants random skill points, lifts
    /// gauge maxima by the number of levels gained and refills energy and happiness. Returns
    /// whether a new level was reached.
    /// </summary>
    public bool CheckLevel()
    {
        bool newLevel = false;

        int currentLevel = GetLevelForXP(VisualXP);
        int oldLevel = _level;

        if (currentLevel > _level)
        {
            newLevel = true;

            _level = currentLevel;
            // recalcul of next level
            //if high than table
            if (gdModel.XPTable.Count > _level)
            {
                _nextLevelXPGap = gdModel.XPTable[_level];
            }
            else if (gdModel.XPTable.Count > 1)
            {
                int progressGap = gdModel.XPTable[gdModel.XPTable.Count-1] - gdModel.XPTable[gdModel.XPTable.Count - 2];
                int maxXPXValue = gdModel.XPTable[gdModel.XPTable.Count - 1];
                // Extrapolated next threshold. Level 5 on [0,10,25] gives (5 - 2) * 15 + 25 = 70,
                // the XP at which GetLevelForXP returns 6.
                _nextLevelXPGap = (_level - (gdModel.XPTable.Count - 1)) * progressGap + maxXPXValue;
            }
            else
            {
                // With no usable table, the next threshold is twice the visible XP, or 2 when no
                // XP is visible.
                _nextLevelXPGap = (VisualXP>0 ? VisualXP : 1) * 2;
            }

            // recalcul of prev level
            if (_level > 1)
            {
                if (gdModel.XPTable.Count > _level - 1)
                {
                    _previousLevelXPGap = gdModel.XPTable[_level - 1];

                }
                else if (gdModel.XPTable.Count > 1)
                {
                    int progressGap = gdModel.XPTable[gdModel.XPTable.Count - 1] - gdModel.XPTable[gdModel.XPTable.Count - 2];
                    int maxXPXValue = gdModel.XPTable[gdModel.XPTable.Count - 1];
                    // Same formula one level down: level 5 gives 55, the XP where level 5 starts.
                    _previousLevelXPGap = (_level - 1 - (gdModel.XPTable.Count - 1)) * progressGap + maxXPXValue;
                }
                else
                {
                    _previousLevelXPGap = 0;
                }
            }
            else
            {
                _previousLevelXPGap = 0;
            }
        }

        // SKILLS UP UPON NEW LEVEL
        if (newLevel)
        {
            // HONEYTRACK NEW LEVEL
            HoneyTracksUtil.LevelUp(_level.ToString());

            // Points are rolled on a copy, so each roll sees the points given earlier in the same
            // level-up. The real skills change only through PopGains or the copy-back below.
            int[] baseSkills = new int[_skillsPlayer.Length];
            System.Array.Copy(_skillsPlayer, baseSkills, _skillsPlayer.Length);

            // récupération des infos
            Dictionary<CharacterConstants.TYPE_GAINS, int> skillUp = new Dictionary<CharacterConstants.TYPE_GAINS, int>();
            // A base of three points plus the table bonus for the current INGENOUS stage; at stage
            // 3 the total is replaced by 8.
            uint pointCount = 3;

            //gérer ici le bonus éventuel
            int ingenuousStage = getSkillStage(GDConst.SKILLS.INGENOUS);
            pointCount += (uint)GDModel.instance.AdditionnalSkillPointToWinWithLevelUp[ingenuousStage];
            if (ingenuousStage == 3)
            {
                pointCount = 8;
            }

            //tirage aléatoire
            bool allNull = true;
            for (int i = 0; i < GDConst.GD.SKILLS_COUNT; ++i)
            {
                if (baseSkills[i] != 0)
                    allNull = false;
            }
            for (int i = 0; i < pointCount; i++)
            {
                GDConst.SKILLS add;
                do
                {
                    add = (GDConst.SKILLS)UnityEngine.Random.Range(0, GDConst.GD.SKILLS_COUNT);
                }
                while (baseSkills[(int)add] == 0 && !allNull);

                // At INGENOUS stage 3, point i targets the skill with index i; if that skill has
                // no points, a normal roll replaces it.
                if (ingenuousStage == 3)
                {
                    add = (GDConst.SKILLS)i;
                    if (baseSkills[(int)add] == 0)
                    {
                        do
                        {
                            add = (GDConst.SKILLS)UnityEngine.Random.Range(0, GDConst.GD.SKILLS_COUNT);
                        }
                        while (baseSkills[(int)add] == 0 && !allNull);
                    }
                }

                baseSkills[(int)add]++;

                    // Counts points per gain type; this mapping is the inverse of
                    // getSkillFromGain.
                    switch (add)
                    {
                        case GDConst.SKILLS.ART:
                            if (skillUp.ContainsKey(CharacterConstants.TYPE_GAINS.SKILL_ART))
                            {
                                skillUp[CharacterConstants.TYPE_GAINS.SKILL_ART] = skillUp[CharacterConstants.TYPE_GAINS.SKILL_ART] + 1;
                            }
                            else
                            {
                                skillUp.Add(CharacterConstants.TYPE_GAINS.SKILL_ART, 1);
                            }
                            break;
                        case GDConst.SKILLS.BRICOLAGE:
                            if (skillUp.ContainsKey(CharacterConstants.TYPE_GAINS.SKILL_REPAIR))
                            {
                                skillUp[CharacterConstants.TYPE_GAINS.SKILL_REPAIR] = skillUp[CharacterConstants.TYPE_GAINS.SKILL_REPAIR] + 1;
                            }
                            else
                            {
                                skillUp.Add(CharacterConstants.TYPE_GAINS.SKILL_REPAIR, 1);
                            }
                            break;
                        case GDConst.SKILLS.CLEANNESS:
                            if (skillUp.ContainsKey(CharacterConstants.TYPE_GAINS.SKILL_CLEAN))
                            {
                                skillUp[CharacterConstants.TYPE_GAINS.SKILL_CLEAN] = skillUp[CharacterConstants.TYPE_GAINS.SKILL_CLEAN] + 1;
                            }
                            else
                            {
                                skillUp.Add(CharacterConstants.TYPE_GAINS.SKILL_CLEAN, 1);
                            }
                            break;
                        case GDConst.SKILLS.COOK:
                            if (skillUp.ContainsKey(CharacterConstants.TYPE_GAINS.SKILL_COOK))
                            {
                                skillUp[CharacterConstants.TYPE_GAINS.SKILL_COOK] = skillUp[CharacterConstants.TYPE_GAINS.SKILL_COOK] + 1;
                            }
                            else
                            {
                                skillUp.Add(CharacterConstants.TYPE_GAINS.SKILL_COOK, 1);
                            }
                            break;
                        case GDConst.SKILLS.FASHION:
                            if (skillUp.ContainsKey(CharacterConstants.TYPE_GAINS.SKILL_FASHION))
                            {
                                skillUp[CharacterConstants.TYPE_GAINS.SKILL_FASHION] = skillUp[CharacterConstants.TYPE_GAINS.SKILL_FASHION] + 1;
                            }
                            else
                            {
                                skillUp.Add(CharacterConstants.TYPE_GAINS.SKILL_FASHION, 1);
                            }
                            break;
                        case GDConst.SKILLS.INGENOUS:
                            if (skillUp.ContainsKey(CharacterConstants.TYPE_GAINS.SKILL_INGENOUS))
                            {
                                skillUp[CharacterConstants.TYPE_GAINS.SKILL_INGENOUS] = skillUp[CharacterConstants.TYPE_GAINS.SKILL_INGENOUS] + 1;
                            }
                            else
                            {
                                skillUp.Add(CharacterConstants.TYPE_GAINS.SKILL_INGENOUS, 1);
                            }
                            break;
                        case GDConst.SKILLS.NATURE:
                            if (skillUp.ContainsKey(CharacterConstants.TYPE_GAINS.SKILL_NATURE))
                            {
                                skillUp[CharacterConstants.TYPE_GAINS.SKILL_NATURE] = skillUp[CharacterConstants.TYPE_GAINS.SKILL_NATURE] + 1;
                            }
                            else
                            {
                                skillUp.Add(CharacterConstants.TYPE_GAINS.SKILL_NATURE, 1);
                            }
                            break;
                        case GDConst.SKILLS.SPORT:
                            if (skillUp.ContainsKey(CharacterConstants.TYPE_GAINS.SKILL_SPORT))
                            {
                                skillUp[CharacterConstants.TYPE_GAINS.SKILL_SPORT] = skillUp[CharacterConstants.TYPE_GAINS.SKILL_SPORT] + 1;
                            }
                            else
                            {
                                skillUp.Add(CharacterConstants.TYPE_GAINS.SKILL_SPORT, 1);
                            }
                            break;
                    }
            }

            if (isMainPlayer)
            {
                // Logs the new level together with the skill copy after the roll.
                ActionLoggerManager.instance.AddAction(new LevelUpLog(_level, baseSkills));
            }

            // A jump of several levels multiplies every gauge-max upgrade by the number of levels
            // gained.
            int deltaLvl = _level - oldLevel;

            for (int i = 0; i < GDConst.GD.GAUGE_COUNT; i++)
            {
                LevelUpGaugeMax((GDConst.GAUGES)i, deltaLvl);
            }

            // With a character, the gauges are refilled and skill points granted through notified
            // gains. Without one, energy, happiness and skills are written straight into the
            // model.
            if (perfectMan != null)
            {
                int energyToGain = (int)GetGaugeMax(GDConst.GAUGES.ENERGY) - GetGauge(GDConst.GAUGES.ENERGY);
                perfectMan.evolveGaugeWithNotification(GDConst.GAUGES.ENERGY, energyToGain, true);
                HoneyTracksUtil.EnergyBarReceived_LevelUp(HoneyTracksUtil.PARAM_PLAYER_LEVEL, energyToGain);

                perfectMan.evolveGaugeWithNotification(GDConst.GAUGES.HAPPINESS, (int)GetGaugeMax(GDConst.GAUGES.HAPPINESS) - GetGauge(GDConst.GAUGES.HAPPINESS), true);

                foreach (KeyValuePair<CharacterConstants.TYPE_GAINS, int> val in skillUp)
                {
                    GDConst.SKILLS skillEnum = getSkillFromGain(val.Key);
                    perfectMan.PopGains(new Const.SGainInfo(Const.GAINFROM.PLAYER_NEW_LEVEL, HoneyTracksUtil.GetHoneyTrackSkillName(skillEnum)), val.Key, val.Value, false, false, false, Vector3.zero);
                }
            }
            else
            {
                SetGauge(GDConst.GAUGES.ENERGY, (int)GetGaugeMax(GDConst.GAUGES.ENERGY), 0);
                SetGauge(GDConst.GAUGES.HAPPINESS, (int)GetGaugeMax(GDConst.GAUGES.HAPPINESS), 0);
                System.Array.Copy(baseSkills, _skillsPlayer, _skillsPlayer.Length);
            }
        }

        // The level only rises, so this fires exactly when newLevel is true.
        if (oldLevel != _level)
        {
            EventManager.Instance.Raise(new EventLevelUp(this));
        }

        return newLevel;
    }

    /// <summary>
    /// Any gain type that is not a skill falls through to SPORT, so callers should pass only skill
    /// gains.
    /// </summary>
    public static GDConst.SKILLS getSkillFromGain(CharacterConstants.TYPE_GAINS gain)
    {
        switch (gain)
        {
            case CharacterConstants.TYPE_GAINS.SKILL_ART:
                return GDConst.SKILLS.ART;

            case CharacterConstants.TYPE_GAINS.SKILL_REPAIR:
                return GDConst.SKILLS.BRICOLAGE;

            case CharacterConstants.TYPE_GAINS.SKILL_CLEAN:
                return GDConst.SKILLS.CLEANNESS;

            case CharacterConstants.TYPE_GAINS.SKILL_COOK:
                return GDConst.SKILLS.COOK;

            case CharacterConstants.TYPE_GAINS.SKILL_FASHION:
                return GDConst.SKILLS.FASHION;

            case CharacterConstants.TYPE_GAINS.SKILL_INGENOUS:
                return GDConst.SKILLS.INGENOUS;

            case CharacterConstants.TYPE_GAINS.SKILL_NATURE:
                return GDConst.SKILLS.NATURE;

            case CharacterConstants.TYPE_GAINS.SKILL_SPORT:
            default:
                return GDConst.SKILLS.SPORT;
        }
    }

    /// <summary>
    /// Skill gains report the capped total including item bonuses, both mood types read happiness,
    /// and other types give 0. The values are the stored ones, not the visual ones.
    /// </summary>
    public int GetCurrentValue(CharacterConstants.TYPE_GAINS _type)
    {
        switch (_type)
        {
            case CharacterConstants.TYPE_GAINS.SKILL_INGENOUS:
            case CharacterConstants.TYPE_GAINS.SKILL_FASHION:
            case CharacterConstants.TYPE_GAINS.SKILL_COOK:
            case CharacterConstants.TYPE_GAINS.SKILL_CLEAN:
            case CharacterConstants.TYPE_GAINS.SKILL_NATURE:
            case CharacterConstants.TYPE_GAINS.SKILL_ART:
            case CharacterConstants.TYPE_GAINS.SKILL_SPORT:
            case CharacterConstants.TYPE_GAINS.SKILL_REPAIR:
                return getSkillTotal(getSkillFromGain(_type));

            case CharacterConstants.TYPE_GAINS.MONEY:
                return Money;

            case CharacterConstants.TYPE_GAINS.LOVE_POINTS:
                return LovePoints;

            case CharacterConstants.TYPE_GAINS.XP:
                return xp;

            case CharacterConstants.TYPE_GAINS.ENERGY:
                return GetGauge(GDConst.GAUGES.ENERGY);

            case CharacterConstants.TYPE_GAINS.MOOD_MORE:
            case CharacterConstants.TYPE_GAINS.MOOD_LESS:
                return GetGauge(GDConst.GAUGES.HAPPINESS);

            default:
                return 0;
        }
    }

    //-------------------------------------------------------------------------
    // Cookies

    public void AddMoneyAndNegate(int coinsToAdd, int coinsNegate)
    {
        // Follows the same hidden-amount pattern as XP. The balance is reported to tracking,
        // clamped by CheckMoney and announced to listeners.
        _money = _money + coinsToAdd;
        _moneyOnScene = _moneyOnScene + coinsNegate;
        HoneyTracksUtil.WalletBalance(Const.TYPE_CURRENCY.COINS, _money);//LastBalance.COOKIE
        CheckMoney();
        EventManager.Instance.Raise(new EventUpdateLoveAndCredit(this));
    }

    /// <summary>
    /// Releases hidden money, never going below 0. Unlike AddMoneyAndNegate, it raises no update
    /// event.
    /// </summary>
    public void RecupMoneyFromScene(int moneyToAdd)
    {
        if (_moneyOnScene >= moneyToAdd)
        {
            _moneyOnScene = _moneyOnScene - moneyToAdd;
        }
        else
        {
            _moneyOnScene = 0;
        }

        CheckMoney();
    }

    /// <summary>
    /// Adds love and hidden love without any clamp; VisualLove keeps the displayed value at zero or
    /// above.
    /// </summary>
    public void AddLoveAndNegate(int loveToAdd, int loveNegate)
    {
        _lovePoints = _lovePoints + loveToAdd;
        _loveOnScene = _loveOnScene + loveNegate;
        HoneyTracksUtil.WalletBalance(Const.TYPE_CURRENCY.SO_IN_LOVE, _lovePoints);//LastBalance.LOVE
        EventManager.Instance.Raise(new EventUpdateLoveAndCredit(this));
    }

    /// <summary>
    /// Releases hidden love with no floor and no event.
    /// </summary>
    public void RecupLoveFromScene(int toAdd)
    {
        _loveOnScene = _loveOnScene - toAdd;
    }

    /// <summary>
    /// Ignores null and elements already present (matched by reference) and marks the element
    /// stocked. The log records a slot index equal to the count before the add, which is why
    /// logging comes before Add.
    /// </summary>
    public void AddElemToCave(ElementModel elem, bool addActionLog = true)
    {
        if (elem != null && _furnituresCave.Contains(elem) == false)
        {
            elem.SetStocked(true);
            if (addActionLog && isMainPlayer)
            {
                ActionLoggerManager.instance.AddAction(new MoveObjectToContainerLog(elem, Main.Instance.grid.Cave.id, _furnituresCave.Count));
            }
            _furnituresCave.Add(elem);
        }
    }

    /// <summary>
    /// Same checks and log as AddElemToCave, except that the element is not marked stocked.
    /// </summary>
    public void AddElemToWardRobe(ElementModel elem, bool addActionLog = true)
    {
        if (elem != null && _elemsWardrobe.Contains(elem) == false)
        {
            if (addActionLog && isMainPlayer)
            {
                ActionLoggerManager.instance.AddAction(new MoveObjectToContainerLog(elem, Main.Instance.grid.WardRobe.id, _elemsWardrobe.Count));
            }
            _elemsWardrobe.Add(elem);
        }
    }

    /// <summary>
    /// First takes the element off the character if it is worn, according to this model's outfit or
    /// the outfit of the character's temporary player info. It then removes the element here and
    /// from that temporary model, so both wardrobes stay in step. The result reflects only this
    /// model's list.
    /// </summary>
    public bool RemoveElemFromWardRobe(ElementModel elem)
    {
        bool check = false;

        if (perfectMan != null)
        {
            Dictionary<uint, uint> currentPerfectManClothesSets = null, owningPerfectManClothesSets = null;
            PlayerModel playerModel = perfectMan.TempPlayerInfo;
            owningPerfectManClothesSets = currentClothesSets;
            if (playerModel != null)
            {
                currentPerfectManClothesSets = playerModel.currentClothesSets;
            }
            if (owningPerfectManClothesSets != null
                && owningPerfectManClothesSets.ContainsKey(elem.itemModel.itemTypeId)
                && elem.id == owningPerfectManClothesSets[elem.itemModel.itemTypeId])
            {
                perfectMan.RemoveClothSetType(elem.itemModel.itemTypeId, true, true);
            }
            if (currentPerfectManClothesSets != null
                && currentPerfectManClothesSets.ContainsKey(elem.itemModel.itemTypeId)
                && elem.id == currentPerfectManClothesSets[elem.itemModel.itemTypeId])
            {
                perfectMan.RemoveClothSetType(elem.itemModel.itemTypeId, true, true);
            }
        }

        if (elem != null && _elemsWardrobe.Contains(elem))
        {
            check = _elemsWardrobe.Remove(elem);
        }

        if (perfectMan != null && ( perfectMan.TempPlayerInfo != null))
        {
            perfectMan.TempPlayerInfo.RemoveElemFromWardRobe(elem);
        }

        return check;
    }

    /// <summary>
    /// FindAll returns an empty list when nothing matches, never null.
    /// </summary>
    public List<ElementModel> GetWardrobeType(uint type)
    {
        List<ElementModel> newList = null;
        newList = _elemsWardrobe.FindAll(delegate(ElementModel obj)
        {
            return (obj.itemModel.itemTypeId == type);
        }
        );
        return newList;
    }

    /// <summary>
    /// Picks one matching copy at random (Random.Range with int bounds excludes the upper one), so
    /// callers that trash by item id remove a random copy.
    /// </summary>
    public ElementModel GetWardrobeClothbyItemId(uint itemID)
    {
        List<ElementModel> newList = null;
        newList = _elemsWardrobe.FindAll(delegate(ElementModel obj)
        {
            return (obj.itemModel.id == itemID);
        }
        );
        ElementModel elemc = null;
        if (newList != null && newList.Count > 0)
        {
            int ranId = UnityEngine.Random.Range(0, newList.Count);
            elemc =  newList[ranId];
        }
        return elemc;
    }
    /// <summary>
    /// Counts every wardrobe copy of the item model; FindAll never returns null, so the check
    /// always passes.
    /// </summary>
    public int GetWardrobeClothCountbyItemId (uint itemID)
    {
        int nb = 0;
        List<ElementModel> newList = null;
        newList = _elemsWardrobe.FindAll(delegate(ElementModel obj)
        {
            return (obj.itemModel.id == itemID);
        }
        );

        if(newList != null)
        {
            nb = newList.Count;
        }
        return nb;
    }

    // Unique element id
    public ElementModel GetWardrobeElemId(uint id)
    {
        // Returns the first element with that unique element id, or null.
        ElementModel newItem = _elemsWardrobe.Find(delegate(ElementModel obj)
        {
            return (obj.id == id);
        }
        );

        return newItem;
    }

    /// <summary>
    /// Wraps the item model in a new element at the default position and stores it in the fridge
    /// with logging.
    /// </summary>
    public void AddItemToFridge(ItemModel item)
    {
        ElementModel fridgeElem = new ElementModel(item, Element.DEFAULT_POS, string.Empty, 0, ElementModel.ElemState.NORMAL);
        AddElemToFridge(fridgeElem, true);
    }

    public void AddElemToFridge(ElementModel elem, bool addActionLog = true)
    {
        if (elem != null && _fridgeElemModelList.Contains(elem) == false)
        {
            elem.SetStocked(true);
            if (addActionLog && isMainPlayer)
            {
                ActionLoggerManager.instance.AddAction(new MoveObjectToContainerLog(elem, Main.Instance.grid.Fridge.id, _fridgeElemModelList.Count));
            }
            _fridgeElemModelList.Add(elem);
        }
    }

    /// <summary>
    /// Clears the stocked flag only when the element was in the fridge.
    /// </summary>
    public bool RemoveItemFromFridge(ElementModel elem)
    {
        bool check = false;

        if (elem != null && _fridgeElemModelList.Contains(elem))
        {
            check = _fridgeElemModelList.Remove(elem);
            elem.SetStocked(false);
        }

        return check;
    }

    //---------------------------------------------------------

    public float GetlevelXPRatio()
    {
        // Position of VisualXP between the two level thresholds, clamped to 0..1. Example: 30 XP
        // between 25 and 40 gives 5 / 15 = 0.33. Equal thresholds give 0.
        float XPRatio = 0;
        if (_nextLevelXPGap - _previousLevelXPGap != 0)
        {
            XPRatio = (VisualXP - _previousLevelXPGap) / (float)(_nextLevelXPGap - _previousLevelXPGap);
            XPRatio = Mathf.Clamp(XPRatio, 0, 1);
        }

        return XPRatio;
    }

    //-------------------------------------------------------------------------
    // Gauges

    /*
     * gaugeType (cleanness, hunger, bored, happiness, health)
     * time / frequency and times evoValue
     * for (3) gameTime - times evoTime = (actualTime - x) / frequency
     * for (-4) (gameTime - times evoTime) / frequency * evo.valueUpgrade
     */

    private int GetGaugeForGameTime(GDConst.GAUGES gaugeType, float gameTime)
    {
        // Projects a gauge forward without writing it: each full interval since the gauge timer
        // adds evoValue. Example: value 50, evoValue -4, interval 60, timer 100 and gameTime 250
        // give two steps, so 42. The result is not clamped here. IADISABLE or OUT, a zero
        // configuration, or a time not past the timer all return the stored value.
        int gaugeValue = GetGauge(gaugeType);

        if (GetState(PMState.TYPE.IADISABLE) || GetState(PMState.TYPE.OUT))
        {
            return gaugeValue;
        }

        int evoValue = (int)gdModel.gaugesEvoValue[(int)gaugeType];
        if (evoValue == 0)
        {
            return gaugeValue;
        }

        uint gaugeTimeInterval = gdModel.gaugesEvoFrequency[(int)gaugeType];
        if (gaugeTimeInterval == 0)
        {
            return gaugeValue;
        }

        float deltaTime = gameTime - GetGaugeTimer(gaugeType);
        if (deltaTime <= 0)
        {
            return gaugeValue;
        }

        int timesEvolved = Mathf.FloorToInt(deltaTime / gaugeTimeInterval);
        gaugeValue += timesEvolved * evoValue;
        return gaugeValue;
    }

    /// <summary>
    /// Adds an offline-sleep bonus on top of the projection. It comes from the first success of the
    /// activity model with id 3, using that success's ADD_GAUGE consequence on ENERGY. Example:
    /// 3600 s asleep with frequency 600 and evolution 5 gives six steps, so +30. The total is not
    /// clamped.
    /// </summary>
    public int GetEnergyForGameTime(float gameTime, float gameTimeUnconnectSleep = 0.0f)
    {
        int energy = GetGaugeForGameTime(GDConst.GAUGES.ENERGY, gameTime);

        // bonus if player is sleeping unconnected
        if (gameTimeUnconnectSleep > 0.0f)
        {
            ActivityModel activity = ActivityModel.GetActivityModel(3);
            if (activity != null && activity.successList != null && activity.successList.Count > 0)
            {
                // Find yields null when nothing matches; the cast keeps null, which the check
                // below handles.
                AddGaugeConsequenceModel addEnergyConsequence = (AddGaugeConsequenceModel)activity.successList[0].consequenceList.Find(delegate(ConsequenceModel consequence)
                {
                    if (consequence.consequenceType == ConsequenceModel.CONSEQUENCE_TYPE.ADD_GAUGE)
                    {
                        AddGaugeConsequenceModel addGaugeConsequence = (AddGaugeConsequenceModel)consequence;
                        if (addGaugeConsequence.gaugeID == GDConst.GAUGES.ENERGY)
                        {
                            return true;
                        }
                    }
                    return false;
                }
                );

                if (addEnergyConsequence != null)
                {
                    if (addEnergyConsequence.frequency > 0.0)
                    {
                        int timesEvolved = Mathf.FloorToInt((float)(gameTimeUnconnectSleep / addEnergyConsequence.frequency));
                        energy += timesEvolved * addEnergyConsequence.gaugeEvolution;
                    }
                }
            }
        }

        return energy;
    }

    /// <summary>
    /// Boredom removes one point per bored-interval boundary crossed after the gauge timer, counted
    /// from the bored start time in lastStateTime[5]. Example: start 0, interval 100, timer 150 and
    /// gameTime 420 give 4 - 1 = 3 points. lastStateTime must hold its entries before this runs.
    /// </summary>
    public int GetHappinessForGameTime(float gameTime)
    {
        // Perfect man is disabled, display real value
        if (GetState(PMState.TYPE.IADISABLE) || GetState(PMState.TYPE.OUT))
        {
            return GetGauge(GDConst.GAUGES.HAPPINESS);
        }

        int happiness = GetGaugeForGameTime(GDConst.GAUGES.HAPPINESS, gameTime);

        // bored
        float lastGaugeTimer = GetGaugeTimer(GDConst.GAUGES.HAPPINESS);
        if (GetState(PMState.TYPE.BORED))
        {
            int timeInterval = gdModel.bored_happinnessLossFrequency;
            if (timeInterval != 0)
            {
                float lastBoredTimer = lastStateTime[5];
                int timesEvolved = Mathf.FloorToInt((gameTime - lastBoredTimer) / timeInterval) - Mathf.FloorToInt((lastGaugeTimer - lastBoredTimer) / timeInterval);
                happiness -= timesEvolved;
            }
        }

        happiness = Mathf.Clamp(happiness, 0, (int)GetGaugeMax(GDConst.GAUGES.HAPPINESS));
        return happiness;
    }

    /// <summary>
    /// Dirty, dirty clothes and hunger each add one point per boundary of their own interval
    /// crossed after the gauge timer. Their start times come from lastStateTime entries 3, 4 and 6,
    /// using the same differencing as happiness. An interval of 0 or less turns that source off.
    /// </summary>
    public int GetSicknessForGameTime(float gameTime)
    {
        // Perfect man is disabled, display real value
        if (GetState(PMState.TYPE.IADISABLE) || GetState(PMState.TYPE.OUT))
        {
            return GetGauge(GDConst.GAUGES.SICKNESS);
        }

        int sickness = GetGaugeForGameTime(GDConst.GAUGES.SICKNESS, gameTime);

        // dirty
        float lastGaugeTimer = GetGaugeTimer(GDConst.GAUGES.SICKNESS);
        if (GetState(PMState.TYPE.DIRTY))
        {
            int timeInterval = gdModel.sick_dirtySicknessGainFrequency;
            if (timeInterval > 0)
            {
                float lastDirtyTimer = lastStateTime[3];
                int timesEvolved = Mathf.FloorToInt((gameTime - lastDirtyTimer) / timeInterval) - Mathf.FloorToInt((lastGaugeTimer - lastDirtyTimer) / timeInterval);
                sickness += timesEvolved;
            }
        }

        if (GetState(PMState.TYPE.CLOTHES_DIRTY))
        {
            int timeInterval = gdModel.sick_unChangeSicknessGainFrequency;
            if (timeInterval > 0)
            {
                float lastClothesDirtyTimer = lastStateTime[4];
                int timesEvolved = Mathf.FloorToInt((gameTime - lastClothesDirtyTimer) / timeInterval) - Mathf.FloorToInt((lastGaugeTimer - lastClothesDirtyTimer) / timeInterval);
                sickness += timesEvolved;
            }
        }

        if (GetState(PMState.TYPE.HUNGRY))
        {
            int timeInterval = gdModel.sick_hungrySicknessGainFrequency;
            if (timeInterval > 0)
            {
                float lastHungryTimer = lastStateTime[6];
                int timesEvolved = Mathf.FloorToInt((gameTime - lastHungryTimer) / timeInterval) - Mathf.FloorToInt((lastGaugeTimer - lastHungryTimer) / timeInterval);
                sickness += timesEvolved;
            }
        }

        sickness = Mathf.Clamp(sickness, 0, (int)GetGaugeMax(GDConst.GAUGES.SICKNESS));
        return sickness;
    }

    /// <summary>
    /// While the character is disabled or out, only the reference time moves, so that period never
    /// counts later. Otherwise strength loss is counted from m_lastTimeRatio with the same boundary
    /// differencing and applied toward SKINNY.
    /// </summary>
    public void SetShapeForGameTime(float gameTime)
    {
        // Perfect man is disabled, don't modify time
        if (GetState(PMState.TYPE.IADISABLE) || GetState(PMState.TYPE.OUT))
        {
            m_lastTimeRatio = gameTime;
            return;
        }

        int ratioEvolve;

        int timesEvolved = 0;

        bool active = GetState(PMState.TYPE.STRONG);
        //#######################################
        if (active)
        {
            // We need some muscles
            int timeInterval = gdModel.strengthLossFrequency;
            if (timeInterval > 0)
            {
                float lastStengthTimer = lastStateTime[7];
                ratioEvolve = Mathf.FloorToInt((gameTime - lastStengthTimer) / timeInterval) - Mathf.FloorToInt((m_lastTimeRatio - lastStengthTimer) / timeInterval);
                timesEvolved += ratioEvolve;
            }
        }

        // Runs even with zero steps, which refreshes m_lastTimeRatio and pushes the shape to the
        // character.
        EvolveShape(CharacterConstants.SHAPE_TYPE.SKINNY, timesEvolved, false, gameTime);

        // Corpulence objectives are checked only when the shape moved, and only for the main
        // player.
        if (timesEvolved != 0 && isMainPlayer)
        {
            // Corpulence objectif
            List<MissionsManager.ObjectiveInfo> listObjectif = MissionsManager.Instance.ManageObjectiveEvent(MissionsConstants.Objectif.CORPULENCE);
            if (listObjectif != null && listObjectif.Count > 0)
            {
                SimpleLog logDDS = new SimpleLog();
                logDDS.AddObjectivesInfoList(listObjectif);
                ActionLoggerManager.instance.AddAction(logDDS);
            }
        }
    }

    /// <summary>
    /// The shape works as one signed axis: evolving toward the current type adds, evolving toward
    /// another type subtracts, and crossing zero switches the type and keeps the remainder.
    /// Example: another type at 3 evolved toward SKINNY by 5 gives 3 - 5 = -2, so SKINNY at 2.
    /// Negative steps count as 0, the value is clamped to 0..100, and gameTime -1 means the current
    /// GameTime.
    /// </summary>
    public void EvolveShape(CharacterConstants.SHAPE_TYPE evolveType, int ratioEvolve, bool sendWS = true, float gameTime = -1)
    {
        int changeValue = Mathf.Max(0, ratioEvolve); //New type START to 0
        if (m_shapeType != evolveType)
        {
            changeValue = -changeValue;
        }
        m_shapeValue = m_shapeValue + changeValue;
        // At exactly zero the type becomes evolveType, even with a zero step.
        if (m_shapeValue <= 0)
        {
            m_shapeType = evolveType;
            m_shapeValue = -m_shapeValue;
        }

        m_shapeValue = Mathf.Clamp(m_shapeValue, 0, 100);

        m_lastTimeRatio = gameTime == -1 ? this.GameTime : gameTime;

        if (sendWS && isMainPlayer)
        {
            ActionLoggerManager.instance.AddAction(new GaugeLog(this));
        }

        if (perfectMan != null)
        {
            perfectMan.ModelCharac.SetShape(m_shapeType, m_shapeValue / 100);
        }
    }

    //-------------------------------------------------------------------------
    // Get Gauges and Timers

    public int GetGauge(GDConst.GAUGES gaugeIndex)
    {
        // Raw stored value. Use the ...ForGameTime methods for time-projected values and
        // GetVisualGauge for the displayed one.
        return m_gauges[(int)gaugeIndex];
    }

    public float GetGaugeTimer(GDConst.GAUGES gaugeIndex)
    {
        return m_gaugesTimer[(int)gaugeIndex];
    }

    /// <summary>
    /// Adds the per-level upgrade of this gauge, multiplied by the number of levels gained.
    /// </summary>
    public void LevelUpGaugeMax(GDConst.GAUGES gaugeIndex, int _lvlUpCount)
    {
        int _upgrade = ((int)gdModel.gaugesLevelUpMaxUpgrade[(int)gaugeIndex] * _lvlUpCount);
        UpgradeGaugeMax(gaugeIndex, _upgrade);
    }

    /// <summary>
    /// Only SPORT changes the ENERGY maximum. Each stage crossed upward adds its EnergyGainPerStage
    /// entry, and going down subtracts the same entries. Example: moving from stage 1 to 3 adds
    /// entries 2 and 3; moving from 3 to 1 starts at 1 and subtracts entries 2 and 3. Indices
    /// outside the table are skipped.
    /// </summary>
    public void SkillUpGaugeMax(GDConst.SKILLS _skillIndex, int _prevStage, int _nextStage)
    {
        int _gaugeEnergyIndex = (int)GDConst.GAUGES.ENERGY;
        int _skillSportIndex = (int)GDConst.SKILLS.SPORT;
        int _upgrade = 0;
        int _stageUpCount = _nextStage - _prevStage;
        // Sign and magnitude are split so both directions share the same loop.
        int _stageUpTrend = Math.Sign(_stageUpCount);
        _stageUpCount = _stageUpCount * _stageUpTrend;
        if (_stageUpTrend != 0 && _stageUpCount != 0 && (int)_skillIndex == _skillSportIndex)
        {
            int _preStageIndex = _prevStage;
            if (_nextStage < _prevStage)
            {
                _preStageIndex = _nextStage;
            }
            for (int i = 1; i <= _stageUpCount; i++)
            {
                int _stageGainIndex = _preStageIndex + i;
                if (_stageGainIndex >= 0 && _stageGainIndex < gdModel.EnergyGainPerStage.Length)
                {
                    _upgrade += gdModel.EnergyGainPerStage[_stageGainIndex];
                }
            }
            _upgrade = _upgrade * _stageUpTrend;
            UpgradeGaugeMax((GDConst.GAUGES)_gaugeEnergyIndex, _upgrade);
        }
    }

    /// <summary>
    /// The sum is computed as an int first, so a large negative upgrade stops at 0 instead of
    /// wrapping the uint.
    /// </summary>
    public void UpgradeGaugeMax(GDConst.GAUGES _gaugeIndex, int _upgrade)
    {
        uint _prevMax = GetGaugeMax(_gaugeIndex);
        uint _max = (uint)Math.Max(0, (int)_prevMax + _upgrade);
        SetGaugeMax(_gaugeIndex, _max);
    }

    /// <summary>
    /// Clamps the new maximum and lowers the current value if it no longer fits. Logs for the main
    /// player unless told not to, and reports the previous and new effective maxima.
    /// </summary>
    public void SetGaugeMax(GDConst.GAUGES _gaugeIndex, uint _max, bool _sendWS = true)
    {
        uint _prevMax = GetGaugeMax(_gaugeIndex);

        uint _clampMax = ClampGaugeMax(_gaugeIndex, _max);

        m_gaugesMax[(int)_gaugeIndex] = _clampMax;
        if (GetGauge(_gaugeIndex) > _clampMax)
        {
            SetGauge(_gaugeIndex, (int)_clampMax, 0, false);
        }
        if (_sendWS && isMainPlayer)
        {
            ActionLoggerManager.instance.AddAction(new GaugeMaxLog(this));
        }

        EventManager.Instance.Raise(new EventSetGaugeMax(this, _gaugeIndex, _prevMax, GetGaugeMax(_gaugeIndex)));
    }

    /// <summary>
    /// Order matters: the configured floor applies first, then the configured ceiling and the 255
    /// cap, so a ceiling below the floor wins.
    /// </summary>
    private uint ClampGaugeMax(GDConst.GAUGES _gaugeIndex, uint _max)
    {
        _max = Math.Max(_max, gdModel.gaugesMaxInit[(int)_gaugeIndex]);
        _max = Math.Min(_max, gdModel.gaugesMaxFinal[(int)_gaugeIndex]);
        _max = Math.Min(_max, (uint)byte.MaxValue); // cause GetGauge return int
        return _max;
    }

    /// <summary>
    /// Always clamped, so a configuration change alters the effective maximum without rewriting
    /// stored data.
    /// </summary>
    public uint GetGaugeMax(GDConst.GAUGES _gaugeIndex)
    {
        uint _max = m_gaugesMax[(int)_gaugeIndex];
        return ClampGaugeMax(_gaugeIndex, _max);
    }

    // Time evolution set to the current time
    public void InitAllTimeGaugesToCurrentTime()
    {
        // Moves every gauge timer and the shape reference to now, discarding any evolution that
        // would otherwise be projected from older times.
        for (int i = 0; i < GDConst.GD.GAUGE_COUNT; i++)
        {
            m_gaugesTimer[i] = GameTime;
        }

        m_lastTimeRatio = GameTime;
    }

    /// <summary>
    /// Gauges that do not rise over time start full, except SICKNESS; every other gauge starts at
    /// 0. All writes use a hidden part of 0 and log.
    /// </summary>
    public void ResetGauges()
    {
        for (int i = 0; i < GDConst.GD.GAUGE_COUNT; i++)
        {
            uint maxValue = 0;

            if (gdModel.gaugesEvoValue[i] <= 0 && i != (int)GDConst.GAUGES.SICKNESS)
            {
                maxValue = GetGaugeMax((GDConst.GAUGES)i);
            }

            SetGauge((GDConst.GAUGES)i, (int)maxValue, 0);
        }
    }

    // Set Value of Gauges
    public void SetGauge(GDConst.GAUGES _gaugeIndex, int gaugeValue, int negate = 0, bool sendWS = true, float gameTime = -1)
    {
        // The single write path for gauges. It floors the value at 0, caps it at the maximum when
        // one exists, pins happiness at the maximum while IN_LOVE, stamps the timer, stores the
        // hidden part and refreshes missions. Character effects and logs follow only when a
        // character exists.
        gaugeValue = Mathf.Max(0, gaugeValue);

        // An effective maximum of 0 leaves the value uncapped.
        uint gaugeMax = GetGaugeMax(_gaugeIndex);

        //calcul de ressources restantes pour GAINLIMITE
        int rest = 0;

        if (gaugeMax > 0)
        {
            rest = gaugeValue - (int)gaugeMax;
            gaugeValue = Mathf.Min((int)gaugeMax, gaugeValue);
        } 

        // IN_LOVE overrides the value and drops any hidden part, so happiness stays full whatever
        // is written.
        if (GetState(PMState.TYPE.IN_LOVE) && (int)_gaugeIndex == (int)GDConst.GAUGES.HAPPINESS)
        {
            negate = 0;
            gaugeValue = (int)GetGaugeMax(_gaugeIndex);
        }

        var prevGaugeValue = m_gauges[(int)_gaugeIndex];
        // The ratio is captured before the write so threshold crossings can be detected below.
        float gaugeRatio = getGaugeRatio(_gaugeIndex);
        m_gauges[(int)_gaugeIndex] = gaugeValue;

        // gameTime -1 means the current GameTime; the timer is floored to whole units.
        m_gaugesTimer[(int)_gaugeIndex] = Mathf.Floor(gameTime != -1 ? gameTime : GameTime);
        m_gaugeOnScene[(int)_gaugeIndex] = Mathf.Clamp(negate, 0, (int)GetGaugeMax(_gaugeIndex));

        // Missions are refreshed on every gauge write, for any player.
        MissionsManager.Instance.RefreshMissions();

        if (perfectMan != null)
        {
            HoneyTracksUtil.SetGauge(_gaugeIndex, prevGaugeValue, gaugeValue, gameTime);

            if (sendWS && isMainPlayer)
            {
                ActionLoggerManager.instance.AddAction(new GaugeLog(this));
            }

            if ((int)_gaugeIndex == (int)GDConst.GAUGES.HAPPINESS)
            {
                if (perfectMan != null && perfectMan.aiController != null)
                {
                    float newGRatio = getGaugeRatio(_gaugeIndex);
                    float moodOrangeMax = GetHappinessStateGaugeRatioMax(GDConst.HAPPINESS_STATE.ORANGE);
                    float moodRedMax = GetHappinessStateGaugeRatioMax(GDConst.HAPPINESS_STATE.RED);
                    // The AI is notified only when the ratio crosses the orange or red limit, in
                    // either direction.
                    if (gaugeRatio > moodOrangeMax && newGRatio <= moodOrangeMax
                        || gaugeRatio > moodRedMax && newGRatio <= moodRedMax
                        || gaugeRatio <= moodOrangeMax && newGRatio > moodOrangeMax
                        || gaugeRatio <= moodRedMax && newGRatio > moodRedMax)
                    {
                        perfectMan.aiController.NewHappinessState(newGRatio);
                    }
                }
            }

            // Energy dropping to 0 from a non-zero value asks the character for energy, unless AI
            // is disabled or the game is showing a friend's place.
            if ((int)_gaugeIndex == (int)GDConst.GAUGES.ENERGY && gaugeValue == 0 && prevGaugeValue != 0
                && !GetState(PMState.TYPE.IADISABLE) && !Main.Instance.IsFriendPlace)
            {
                NeedEnergy();
            }

            // Reaching maximum sickness turns SICK on if it is not already on.
            if ((int)_gaugeIndex == (int)GDConst.GAUGES.SICKNESS && gaugeValue >= (int)gaugeMax && !GetState(PMState.TYPE.SICK))
            {
                SetState(PMState.TYPE.SICK, true);
            }

            // Flies start when cleanness falls to or below its threshold and stop when it rises
            // above it. The clothes and hair looks follow the new value on every write.
            if ((int)_gaugeIndex == (int)GDConst.GAUGES.CLEANNESS)
            {
                if (gaugeValue > (int)gdModel.flies_cleanGaugeValue)
                {
                    if (prevGaugeValue <= (int)gdModel.flies_cleanGaugeValue)
                    {
                        if (perfectMan.fx != null)
                        {
                            perfectMan.fx.StopFlies();
                        }
                    }
                }
                else
                {
                    if (prevGaugeValue > (int)gdModel.flies_cleanGaugeValue)
                    {
                        if (perfectMan.fx != null)
                        {
                            perfectMan.fx.PlayFlies();
                        }
                    }
                }

                perfectMan.SetDirtyCloth(gaugeValue <= gdModel.dirtyClothValue_cleanGaugeValue);

                perfectMan.SetDirtyHairBeard( gaugeValue, gdModel.gaugesMaxInit[(int)GDConst.GAUGES.CLEANNESS]);
            }
        }
        EventManager.Instance.Raise(new EventSetGaugeValue(this, _gaugeIndex));
    }

    /// <summary>
    /// Starts the flies when stored cleanness already sits at or below the threshold; SetGauge only
    /// does this on a crossing. Needs a character with its effects set.
    /// </summary>
    void InitViewPerfectMan()
    {
        if (m_gauges[(int)GDConst.GAUGES.CLEANNESS] <= (int)gdModel.flies_cleanGaugeValue)
        {
            perfectMan.fx.PlayFlies();
        }
    }

    /// <summary>
    /// Ratio of the stored value to the effective maximum, clamped to 0..1; a maximum of 0 gives 1.
    /// </summary>
    public float getGaugeRatio(GDConst.GAUGES gaugeIndex)
    {
        float maxGauge = (float)GetGaugeMax(gaugeIndex);
        if (maxGauge > 0)
        {
            return Mathf.Clamp01((float)m_gauges[(int)gaugeIndex] / (float)maxGauge);
        }
        return 1.0f;
    }

    /// <summary>
    /// Adds a delta while keeping the hidden part. The sound check must run first because it
    /// compares against the old value.
    /// </summary>
    public void evolveGauge(GDConst.GAUGES gaugeIndex, int gaugeValue, bool sendWS = true)
    {
        CheckSoundAlertGauge(gaugeIndex, gaugeValue);
        int newGaugeValue = m_gauges[(int)gaugeIndex] + gaugeValue;
        SetGauge(gaugeIndex, newGaugeValue, m_gaugeOnScene[(int)gaugeIndex], sendWS);
    }

    /// <summary>
    /// Sets the maximum first so the loaded value is clamped against it. The timer comes from the
    /// saved player time, and nothing is logged.
    /// </summary>
    public void InitGauge(GDConst.GAUGES gauge, int value, int playerTimeValue, uint gaugeMax)
    {
        SetGaugeMax(gauge, gaugeMax, false);
        SetGauge(gauge, value, 0, false, playerTimeValue);
    }
    /// <summary>
    /// Plays the alert when hunger or happiness goes from above 10 to 10 or below.
    /// </summary>
    private void CheckSoundAlertGauge(GDConst.GAUGES gaugeIndex, int gaugeValue)
    {
        if (gaugeIndex == GDConst.GAUGES.HUNGER || gaugeIndex == GDConst.GAUGES.HAPPINESS)
        {
            int prevAmountGauge = m_gauges[(int)gaugeIndex];
            int newValueGauge = prevAmountGauge + gaugeValue;
            if (prevAmountGauge > 10 && newValueGauge <= 10)
            {
                SoundManager.Instance.PlaySFX("clong");
            }
        }
    }

    /// <summary>
    /// Adds to both the value and its hidden part, without logging.
    /// </summary>
    public void addGaugeAndNegate(GDConst.GAUGES gaugeIndex, int gaugeValue, int negate)
    {
        int newGaugeValue = m_gauges[(int)gaugeIndex] + gaugeValue;
        int newGaugeOnScene = m_gaugeOnScene[(int)gaugeIndex] + negate;
        SetGauge(gaugeIndex, newGaugeValue, newGaugeOnScene, false);
    }

    /// <summary>
    /// Releases hidden gauge without touching the stored value or the timer, floors it at 0 and
    /// then notifies.
    /// </summary>
    public void RecupGaugeFromScene(GDConst.GAUGES gaugeIndex, int gaugeValue)
    {
        int newGaugeOnScene = m_gaugeOnScene[(int)gaugeIndex] - gaugeValue;
        newGaugeOnScene = Mathf.Max(0, newGaugeOnScene);
        m_gaugeOnScene[(int)gaugeIndex] = newGaugeOnScene;
        EventManager.Instance.Raise(new EventSetGaugeValue(this, gaugeIndex));
    }

    /// <summary>
    /// Adds a delta while keeping the hidden part, with no logging or sound.
    /// </summary>
    public void addGauge(GDConst.GAUGES gaugeIndex, int gaugeValue)
    {
        int newGaugeValue = m_gauges[(int)gaugeIndex] + gaugeValue;
        SetGauge(gaugeIndex, newGaugeValue, m_gaugeOnScene[(int)gaugeIndex], false);
    }

    //-------------------------------------------------------------------------

    public int GetVisualGauge(GDConst.GAUGES gaugeIndex)
    {
        // Stored value minus the hidden part, clamped between 0 and the effective maximum.
        int gaugeValue = Mathf.Clamp(m_gauges[(int)gaugeIndex] - m_gaugeOnScene[(int)gaugeIndex], 0, (int)GetGaugeMax(gaugeIndex));
        return gaugeValue;
    }

    //###########################################################################
    // GET/SET SKILLS

    public float GetAverageSkillPlayer()
    {
        // Average of the capped totals, item bonuses included.
        float averageSkill = 0;
        for (int i = 0; i < GDConst.GD.SKILLS_COUNT; i++)
        {
            averageSkill = averageSkill + getSkillTotal((GDConst.SKILLS)i);
        }
        averageSkill = averageSkill / GDConst.GD.SKILLS_COUNT;
        return averageSkill;
    }

    public int GetOldSkillPlayer(GDConst.SKILLS skillIndex)
    {
        return _skillsPlayerOld[(int)skillIndex];
    }

    public int GetOldSkillBonusItem(GDConst.SKILLS skillIndex)
    {
        return _skillsBonusItemsOld[(int)skillIndex];
    }

    /// <summary>
    /// Snapshots the player points as GetSkillPlayer reports them, hurt penalty included, along
    /// with the raw item bonuses.
    /// </summary>
    public void SynchronizeOldSkills()
    {
        for(int i=0;i < GDConst.GD.SKILLS_COUNT; ++i)
        {
            _skillsPlayerOld[i] = GetSkillPlayer((GDConst.SKILLS)i);
            _skillsBonusItemsOld[i] = _skillsBonusItems[i];
        }
    }

    /// <summary>
    /// HURT reduces points by hurt_skillPenaltyRatio percent, rounded down: 40 points with a 25
    /// percent penalty give 30. enableOverride false returns the raw stored value.
    /// </summary>
    public int GetSkillPlayer(GDConst.SKILLS skillIndex, bool enableOverride = true)
    {
        int skillValue = _skillsPlayer[(int)skillIndex];
        if (enableOverride && GetState(PMState.TYPE.HURT) && GDModel.instance.hurt_skillPenaltyRatio > 0)
        {
            float skillPenaltyRatio = 1.0f - Mathf.Clamp01(GDModel.instance.hurt_skillPenaltyRatio / 100.0f);
            skillValue = Mathf.FloorToInt(skillValue * skillPenaltyRatio);
            skillValue = (int)Mathf.Max(0, skillValue);
            float _maxSkill = (float)gdModel.skillsMax;
            if (_maxSkill > 0)
            {
                skillValue = (int)Mathf.Min(_maxSkill, skillValue);
            }
        }
        return skillValue;
    }

    public uint GetSkillsPlayerMax()
    {
        return gdModel.skillsMax;
    }

    /// <summary>
    /// Loads a value clamped to 0..skillsMax without recomputing stages or logging, then refreshes
    /// the old-skill snapshot.
    /// </summary>
    public void InitSkillPlayer(GDConst.SKILLS skillIndex, int skillValue)
    {
        skillValue = (int)Mathf.Max(0, skillValue);

        float _maxSkill = (float)gdModel.skillsMax;

        if (_maxSkill > 0)
        {
            skillValue = (int)Mathf.Min(_maxSkill, skillValue);
        }

        _skillsPlayer[(int)skillIndex] = skillValue;

        // duplicate a save of actual skills at init
        SynchronizeOldSkills();
    }

    /// <summary>
    /// Clamps and stores the value, logs it for the main player, then recomputes the stage of every
    /// skill. Returns whether any stage changed.
    /// </summary>
    public bool SetSkillPlayer(GDConst.SKILLS skillIndex, int skillValue,bool sendWS = true)
    {
        skillValue = (int)Mathf.Max(0, skillValue);

        float _maxSkill = (float)gdModel.skillsMax;

        if (_maxSkill > 0)
        {
            skillValue = (int)Mathf.Min(_maxSkill, skillValue);
        }

        _skillsPlayer[(int)skillIndex] = skillValue;

        if (sendWS && isMainPlayer)
        {
            Dictionary<GDConst.SKILLS, int> dic = new Dictionary<GDConst.SKILLS, int>();
            dic.Add(skillIndex, _skillsPlayer[(int)skillIndex]);
            ActionLoggerManager.instance.AddAction(new SkillLog(dic));
        }
        return CalculateSkillStage(sendWS);
    }

    /// <summary>
    /// Goes through SetSkillPlayer, so it logs and recomputes stages.
    /// </summary>
    public void AddSkill(GDConst.SKILLS skillIndex, int skillValue)
    {
        int newSkillValue = _skillsPlayer[(int)skillIndex] + skillValue;
        SetSkillPlayer(skillIndex, newSkillValue);
    }

    /// <summary>
    /// Uses only the penalized player points, without the item bonus.
    /// </summary>
    public float getSkillPlayerRatio(GDConst.SKILLS skillIndex)
    {
        float _maxSkill = (float)gdModel.skillsMax;
        if (_maxSkill > 0)
        {
            return ((float)GetSkillPlayer(skillIndex) / _maxSkill);
        }
        else
        {
            return 1.0f;
        }
    }


    //---- Skills Bonus from clothes
    public void AddItemSkillBonus(ItemModel itemModel)
    {
        // Bonus categories are offset by one from GDConst.SKILLS, with NONE skipped, so category -
        // 1 is the skill index.
        if (itemModel != null && itemModel.listCategoryBonus != null && itemModel.listCategoryBonus.Count != 0)
        {
            foreach (ItemModel.CategoryBonus catInfo in itemModel.listCategoryBonus)
            {
                if (catInfo.category != ItemModel.BonusCategory.NONE)
                {
                    AddSkillBonus((GDConst.SKILLS)(catInfo.category - 1), catInfo.bonus);
                }
            }
        }
    }

    public void AddSkillBonus(GDConst.SKILLS skillIndex, int skillValue)
    {
        int newSkillValueItems = _skillsBonusItems[(int)skillIndex] + skillValue;
        setSkillBonusItem(skillIndex, newSkillValueItems);
    }

    public void RemoveItemSkillBonus(ItemModel itemModel)
    {
        if (itemModel != null && itemModel.listCategoryBonus != null && itemModel.listCategoryBonus.Count != 0)
        {
            foreach (ItemModel.CategoryBonus catInfo in itemModel.listCategoryBonus)
            {
                if (catInfo.category != ItemModel.BonusCategory.NONE)
                {
                    RemoveSkillBonus((GDConst.SKILLS)(catInfo.category - 1), catInfo.bonus);
                }
            }
        }
    }

    /// <summary>
    /// The setter clamps to 0..skillsMax, so subtracting never leaves a negative bonus.
    /// </summary>
    public void RemoveSkillBonus(GDConst.SKILLS skillIndex, int skillValue)
    {
        int newSkillValueItems = _skillsBonusItems[(int)skillIndex] - skillValue;
        setSkillBonusItem(skillIndex, newSkillValueItems);
    }

    public int GetSkillBonusItem(GDConst.SKILLS skillIndex)
    {
        return _skillsBonusItems[(int)skillIndex];
    }

    /// <summary>
    /// Caps at skillsMax only; the stored bonus is already non-negative.
    /// </summary>
    public int GetSkillBonusItemClamp(GDConst.SKILLS skillIndex)
    {
        int clampSkillValueItems = Mathf.Min((int)gdModel.skillsMax, _skillsBonusItems[(int)skillIndex]);
        return clampSkillValueItems;
    }

    public void setSkillBonusItem(GDConst.SKILLS skillIndex, int skillValue, bool init = false)
    {
        skillValue = (int)Mathf.Max(0, skillValue);

        float _maxSkill = (float)gdModel.skillsMax;

        if (_maxSkill > 0)
        {
            skillValue = (int)Mathf.Min(_maxSkill, skillValue);
        }

        _skillsBonusItems[(int)skillIndex] = skillValue;
    }

    /// <summary>
    /// Penalized player points plus item bonus, capped at skillsMax.
    /// </summary>
    public int getSkillTotal(GDConst.SKILLS skillIndex)
    {
        int total = (int)Mathf.Min(gdModel.skillsMax, GetSkillPlayer(skillIndex) + GetSkillBonusItem(skillIndex));
        return total;
    }

    /// <summary>
    /// Percentage of the current slice already filled, rounded up. A slice from 20 to 40 with a
    /// total of 25 gives ceil(100 * 5 / 20) = 25, and a total of 21 gives 5. The slice itself comes
    /// from the character, so perfectMan must be set.
    /// </summary>
    public int getCurrentSkillSliceRatio(GDConst.SKILLS _skillIndex)
    {
        int semiRatio = 0;
        int skillSlice = getSkillSlice(_skillIndex);
        int absoluteMin = 0;
        absoluteMin = gdModel.GetMinSkillSlice(skillSlice);
        int absoluteMax = gdModel.GetMaxSkillSlice(skillSlice);
        int sizeAmmount = absoluteMax - absoluteMin;
        int currentAmmount = getSkillTotal(_skillIndex) - absoluteMin;
        currentAmmount = Mathf.Clamp(currentAmmount, 0, sizeAmmount);
        if (sizeAmmount != 0)
        {
            semiRatio = Mathf.CeilToInt(100 * ((float)currentAmmount / (float)sizeAmmount));    //To display dot under
        }
        return Mathf.Clamp(semiRatio, 0, 100);
    }

    /// <summary>
    /// Reads the skill from the character, not from this model.
    /// </summary>
    public int getSkillSlice(GDConst.SKILLS skillIndex)
    {
        return GDModel.instance.getSliceForValue(this.perfectMan.getSkill(skillIndex));
    }

    public int getSkillStage(GDConst.SKILLS skillIndex)
    {
        return _skillStagePlayer[(int)skillIndex];
    }

    /// <summary>
    /// Fraction of the current stage's range reached by the capped total; an empty range gives 0.
    /// </summary>
    public float getCurrentSkillStageRatio(GDConst.SKILLS skillIndex)
    {
        int _stage = getSkillStage(skillIndex);
        int _absMin = gdModel.getMinValueForStageSkill(skillIndex, _stage);
        int _absMax = gdModel.getMaxValueForStageSkill(skillIndex, _stage);
        int _sizeAmount = _absMax - _absMin;
        int _currentAmount = getSkillTotal(skillIndex) - _absMin;
        _currentAmount = Mathf.Clamp(_currentAmount, 0, _sizeAmount);

        float _result = 0;
        if (_sizeAmount != 0)
        {
            _result = (float)_currentAmount / _sizeAmount;
        }

        return Mathf.Clamp01(_result);
    }

    /// <summary>
    /// Logs every call for the main player, but changes the energy maximum only when the stage
    /// actually changes.
    /// </summary>
    public void SetSkillStage(GDConst.SKILLS skillIndex, int currentStage, bool sendWS = true)
    {
        int prevStage = getSkillStage(skillIndex);

        _skillStagePlayer[(int)skillIndex] = currentStage;

        if (sendWS && this.isMainPlayer)
        {
            ActionLoggerManager.instance.AddAction(new SkillStageLog(skillIndex, currentStage, GetSkillPlayer(skillIndex)));
        }

        if (prevStage != currentStage)
        {
            this.SkillUpGaugeMax(skillIndex, prevStage, currentStage);
        }
    }

    /// <summary>
    /// The new stage is one above the highest stage whose non-zero maximum the points exceed, or 0.
    /// A change is applied one stage at a time so each SetSkillStage call sees a one-step move: 0
    /// to 2 calls stage 1 then 2, and 3 to 1 calls stage 2 then 1.
    /// </summary>
    public bool CalculateSkillStage(bool sendWS = true)
    {
        bool stageUp = false;

        for (GDConst.SKILLS i = GDConst.SKILLS.SPORT; (int)i < GDConst.GD.SKILLS_COUNT; ++i)
        {
            int skillPoint = GetSkillPlayer(i);
            int prevStage = getSkillStage(i);

            int nextStage = 0;

            for (int j = gdModel.StageSkill.GetLength(1) - 1; j >= 0; --j)
            {
                // A stage maximum of 0 marks an unused stage and is skipped.
                if (gdModel.getMaxValueForStageSkill(i, j) != 0 &&
                    skillPoint > gdModel.getMaxValueForStageSkill(i, j))
                {
                    nextStage = j + 1;
                    break;
                }
            }

            if (prevStage != nextStage)
            {
                int stepCount = nextStage - prevStage;
                int stage_trend = Math.Sign(stepCount);

                if (stage_trend != 0 && stepCount != 0)
                {
                    stageUp = true;
                    // étape par étape
                    for (int j = stage_trend; j * stage_trend <= stepCount * stage_trend; j += stage_trend)
                    {
                        SetSkillStage(i, prevStage + j, sendWS);
                    }                    
                }
            }
        }
        return stageUp;
    }

    /// <summary>
    /// An uncapped sum divided by skillsMax, so unlike getSkillTotal this ratio can exceed 1.
    /// </summary>
    public float getSkillTotalRatio(GDConst.SKILLS skillIndex)
    {
        float maxSkill = (float)gdModel.skillsMax;
        if (maxSkill > 0)
        {
            return (float)(GetSkillPlayer(skillIndex, true) + GetSkillBonusItem(skillIndex)) / maxSkill;
        }
        return 1.0f;
    }

    /// <summary>
    /// Builds a fresh instance through the constructor, with a new instance id, new pools and new
    /// currency data. It copies appearance, shape, states, skill points, item bonuses and a few
    /// friend fields, and the containers become new lists holding the same element objects. Gauges,
    /// XP, money, love, stages, ids, names and friend lists are not copied.
    /// </summary>
    public PlayerModel Clone()
    {
        PlayerModel clone = new PlayerModel();

        clone.currentClothesSets = new Dictionary<uint, uint>();
        foreach (KeyValuePair<uint, uint> kvp in currentClothesSets)
        {
            clone.currentClothesSets.Add(kvp.Key, kvp.Value);
        }

        clone.tryClothesItem = new Dictionary<uint, uint>();
        foreach (KeyValuePair<uint, uint> kvp in tryClothesItem)
        {
            clone.tryClothesItem.Add(kvp.Key, kvp.Value);
        }

        clone.currentEyes = currentEyes;
        clone.currentEyesColors = currentEyesColors;
        clone.currentMouth = currentMouth;

        clone.currentHead = new Dictionary<uint, uint>();
        foreach (KeyValuePair<uint, uint> kvp in currentHead)
        {
            clone.currentHead.Add(kvp.Key, kvp.Value);
        }

        clone.m_shapeValue = ShapeValue;
        clone.m_shapeType = shapeType;
        clone.m_lastTimeRatio = m_lastTimeRatio;

        clone.currentHairs = currentHairs;
        clone.currentHairsColors = currentHairsColors;
        clone.currentBeard = currentBeard;
        clone.currentSkinColor = currentSkinColor;
        clone.currentSkinHeadTexture = currentSkinHeadTexture;

        // Reinitialising through InitBitStateData also forces disabled state types off in the
        // clone.
        clone.InitBitStateData(m_bitStates);

        clone.GrabBonus = GrabBonus;

        clone._elemsWardrobe = new List<ElementModel>();
        foreach (ElementModel elem in _elemsWardrobe)
        {
            clone._elemsWardrobe.Add(elem);
        }

        clone._fridgeElemModelList = new List<ElementModel>();
        foreach (ElementModel elem in _fridgeElemModelList)
        {
            clone._fridgeElemModelList.Add(elem);
        }

        clone._furnituresCave = new List<ElementModel>();
        foreach (ElementModel elem in _furnituresCave)
        {
            clone._furnituresCave.Add(elem);
        }

        clone._skillsPlayer = new int[_skillsPlayer.Length];
        int skillsGender = _skillsPlayer.Length;
        for (int i = 0; i < skillsGender; ++i)
        {
            clone._skillsPlayer[i] = _skillsPlayer[i];
        }
        clone._skillsBonusItems = new int[_skillsBonusItems.Length];
        for (int i = 0; i < skillsGender; ++i)
        {
            clone._skillsBonusItems[i] = _skillsBonusItems[i];
        }

        ////////////

        clone.possessApp = possessApp;
        clone.lastTimeGift = lastTimeGift;

        clone.headtextureImage = headtextureImage;
        clone.completeTextureImage = completeTextureImage;
        clone.isFullFriend = isFullFriend;

        clone.lastAddFriendWasteTime = lastAddFriendWasteTime;
        clone.remainingFriendWaste = remainingFriendWaste;

        return clone;
    }


    /// <summary>
    /// Diagnostic string for logs.
    /// </summary>
    public string GetFacebookDesc()
    {
        string str = "id=" + id + " name='" + perfectManName + " Plateform=" + plateformType.ToString() + " fbid=" + idPlateform + " fbName='" + facebookName + "'";
        return str;
    }

    /// <summary>
    /// Re-applies each state's current value through SetState, only when a character exists, so the
    /// state objects can re-run their effects.
    /// </summary>
    public void RefreshStates()
    {
        if (perfectMan != null)
        {
            foreach (PMState.TYPE type in System.Enum.GetValues(typeof(PMState.TYPE)))
            {
                SetState(type, GetState(type));
            }
        }
    }

    //--------------Copie from state

    public void SetState(PMState.TYPE _stateType, bool _stateActivation, bool _sendWS = true, bool _applyLater = false)
    {
        // When InitPMState has built the state objects, the change goes through them, and
        // _applyLater leaves ApplyActivationChange to the caller. Without them, only the bit
        // changes.
        if (PMStates != null && PMStates[(int)_stateType] != null)
        {
            PMStates[(int)_stateType].Activate(_stateActivation, _sendWS);
            if (!_applyLater)
            {
                PMStates[(int)_stateType].ApplyActivationChange(_sendWS);
            }
        }
        else
        {
            SetBitState(_stateType, _stateActivation, _sendWS);
        }
    }
    /// <summary>
    /// Same as the int overload, using the vector's raw data.
    /// </summary>
    public void InitBitStateData(BitVector32 _bitVector32)
    {
        InitBitStateData(_bitVector32.Data);
    }
    /// <summary>
    /// Replaces all bits at once, then forces off every state type that Const reports as disabled.
    /// </summary>
    public void InitBitStateData(int _data)
    {
        m_bitStates = new BitVector32(_data);
        foreach(PMState.TYPE iState in System.Enum.GetValues(typeof(PMState.TYPE)))
        {
            if(!Const.IsPMStateEnabled(iState))
            {
                _SetBitState(iState, false);
            }
        }
    }

    /// <summary>
    /// Raw bits for saving; InitBitStateData restores them.
    /// </summary>
    public int GetBitStatesData()
    {
        return m_bitStates.Data;
    }

    /// <summary>
    /// Raw bit write with no side effects; disabled types always store false.
    /// </summary>
    private void _SetBitState(PMState.TYPE state, bool stateValue)
    {
        if (!Const.IsPMStateEnabled(state))
        {
            stateValue = false;
        }

        int mask = m_statesMask[(int)state];
        m_bitStates[mask] = stateValue;
    }

    /// <summary>
    /// Ignores disabled types and unchanged values. Before a bit flips, the gauges and shape that
    /// depend on this state are brought up to date, so the time before the switch is counted under
    /// the old state. For DIRTY, sickness is projected to now and its timer moved to now, so dirty
    /// gain counts only from that point.
    /// </summary>
    public void SetBitState(PMState.TYPE state, bool stateValue, bool sendWS = true)
    {
        if (!Const.IsPMStateEnabled(state))
        {
            return;
        }

        bool previousValue = GetState(state);

        if (previousValue != stateValue)
        {
            // Check that lastgaugetime is up to date before changing state
            if (state == PMState.TYPE.SICK)
            {
                SetGaugeValueUpToDate(GDConst.GAUGES.ENERGY);
            }

            if (state == PMState.TYPE.DIRTY)
            {
                SetGaugeValueUpToDate(GDConst.GAUGES.SICKNESS);
            }

            if (state == PMState.TYPE.CLOTHES_DIRTY)
            {
                SetGaugeValueUpToDate(GDConst.GAUGES.SICKNESS);
            }

            if (state == PMState.TYPE.STRONG)
            {
                SetShapeForGameTime(GameTime);
            }

            if (state == PMState.TYPE.HUNGRY)
            {
                SetGaugeValueUpToDate(GDConst.GAUGES.SICKNESS);
                SetShapeForGameTime(GameTime);
            }

            if (state == PMState.TYPE.BORED)
            {
                SetGaugeValueUpToDate(GDConst.GAUGES.HAPPINESS);
            }

            if (state == PMState.TYPE.IADISABLE || state == PMState.TYPE.OUT)
            {
                SetShapeForGameTime(GameTime);
                SetGaugeValueUpToDate(GDConst.GAUGES.HAPPINESS);
                SetGaugeValueUpToDate(GDConst.GAUGES.CLEANNESS);
                SetGaugeValueUpToDate(GDConst.GAUGES.ENERGY);
                SetGaugeValueUpToDate(GDConst.GAUGES.SICKNESS);
            }

            _SetBitState(state, stateValue);

            if (sendWS && isMainPlayer)
            {
                // The log carries the whole bit vector, not just the changed state.
                PMStateLog log = new PMStateLog(m_bitStates);

                if (state == PMState.TYPE.IN_LOVE && stateValue)
                {
                    log.AddObjectivesInfoList(MissionsManager.Instance.ManageObjectiveEvent(MissionsConstants.Objectif.IMSOINLOVE));
                }

                ActionLoggerManager.instance.AddAction(log);
            }
        }
    }

    /// <summary>
    /// Writes the projected value at the floored current time, keeping the hidden part and without
    /// logging.
    /// </summary>
    private void SetGaugeValueUpToDate(GDConst.GAUGES gaugeToModify)
    {
        int actualTime = Mathf.FloorToInt(GameTime);
        SetGauge(gaugeToModify, GetGaugeForGameTime(gaugeToModify, actualTime), m_gaugeOnScene[(int)gaugeToModify], false, actualTime);
    }

    /// <summary>
    /// False when there is no character.
    /// </summary>
    public bool IsPMGrabbed()
    {
        bool _isGrabbed = false;
        if (perfectMan != null)
        {
            _isGrabbed = perfectMan.IsGrabbed();
        }
        return _isGrabbed;
    }

    /// <summary>
    /// Disabled types always read false.
    /// </summary>
    public bool GetState(PMState.TYPE state)
    {
        if (!Const.IsPMStateEnabled(state))
        {
            return false;
        }

        int mask = m_statesMask[(int)state];
        return m_bitStates[mask];
    }

    /// <summary>
    /// Reports the pending activation of the state object when state objects exist, otherwise the
    /// current bit.
    /// </summary>
    public bool GetStateNextActivation(PMState.TYPE _state)
    {
        bool _active = false;

        if (PMStates != null)
        {
            _active = PMStates[(int)_state].GetNextActivation();
        }
        else
        {
            _active = GetState(_state);
        }

        return _active;
    }

    public CharacterConstants.SHAPE_TYPE shapeType
    {
        get { return m_shapeType; }
    }

    /// <summary>
    /// Sets the type without logging or updating the character.
    /// </summary>
    public void InitShapeType(CharacterConstants.SHAPE_TYPE shapeValue)
    {
        m_shapeType = shapeValue;
    }

    /// <summary>
    /// Logs for the main player; the type is not validated here.
    /// </summary>
    public void SetShapeType(CharacterConstants.SHAPE_TYPE shapeValue, bool sendWs)
    {
        m_shapeType = shapeValue;
        if (sendWs && isMainPlayer)
        {
            ActionLoggerManager.instance.AddAction(new GaugeLog(this));
        }
        //validity check will be done in BuildCharacteristic
    }

    public float ShapeValue
    {
        get { return m_shapeValue; }
    }

    /// <summary>
    /// Sets the value and the reference time directly, without logging or pushing to the character.
    /// </summary>
    public void InitShapeValue(float ratioValue, float timeModif) //For init
    {
        m_lastTimeRatio = timeModif;
        m_shapeValue = ratioValue;
        m_shapeValue = Mathf.Clamp(ratioValue,0,100); //On init value is 0<>100
    }

    /// <summary>
    /// Resets the shape reference time to now and logs for the main player, with no character
    /// update.
    /// </summary>
    public void SetShapeValue(float ratioValue, bool sendWs)
    {
        m_lastTimeRatio = GameTime;
        m_shapeValue = Mathf.Clamp(ratioValue, 0, 100); //On init value is 0<>100
        if (sendWs && isMainPlayer)
        {
            ActionLoggerManager.instance.AddAction(new GaugeLog(this));
        }
    }

    //###########################################################################
    // ESTIMATION

    public void SetEvaluationForItem(uint ItemID, GDConst.EVALUATION evaluation)
    {
        // DISLIKE lowers the estimation by one and leaves the range check to SetItemEstimation.
        // LIKE first lifts a negative value to 0, then adds one, stopping at
        // PRODUCT_ESTIMATION_MAX - 1 so only WONDERFULL reaches the top. WONDERFULL lifts the
        // value to at least 1, then adds one. Example: -3 with LIKE gives 1; 0 with WONDERFULL
        // gives 2.
        int estimation = GetItemEstimation(ItemID);
        if (evaluation == GDConst.EVALUATION.DISLIKE)
        {
            estimation--;
        }
        else if (evaluation == GDConst.EVALUATION.LIKE)
        {
            if (estimation < 0)
            {
                estimation = 0;
            }
            estimation++;
            if (estimation >= GDConst.PRODUCT_ESTIMATION_MAX)
            {
                estimation = GDConst.PRODUCT_ESTIMATION_MAX - 1;
            }
        }
        else if (evaluation == GDConst.EVALUATION.WONDERFULL)
        {
            if (estimation < 1)
            {
                estimation = 1;
            }
            estimation++;
        }

        SetItemEstimation(ItemID, estimation, true, evaluation);
    }

    /// <summary>
    /// Clamps the value and does nothing when it is unchanged. Otherwise it removes the item from
    /// its old bucket, remembering its rank, and appends it to the new bucket, so its new rank is
    /// the last index there. The log records the old and new ranks and estimations plus happiness.
    /// </summary>
    public void SetItemEstimation(uint itemID, int estimation, bool log = false, GDConst.EVALUATION evaluation = GDConst.EVALUATION.LIKE)
    {
        estimation = Mathf.Clamp(estimation, GDConst.PRODUCT_ESTIMATION_MIN, GDConst.PRODUCT_ESTIMATION_MAX);

        int oldRank = -1;
        int oldEstimation = 0;

        // item already exists in estimation dico
        if (m_itemIDEstimationList != null && m_itemIDEstimationList.ContainsKey(itemID))
        {
            // we dont change anything cause no changes for estimation.
            if (m_itemIDEstimationList[itemID] == estimation)
            {
                return;
            }

            // retreive old estimation
            oldEstimation = m_itemIDEstimationList[itemID];

            // remove old estimation
            int oldEstimationIdx = oldEstimation - GDConst.PRODUCT_ESTIMATION_MIN;
            List<uint> listIDs = m_estimationitemIDList[oldEstimationIdx];
            int idsCount = listIDs.Count;
            for (int i = 0; i < idsCount; ++i)
            {
                if (itemID == listIDs[i])
                {
                    m_estimationitemIDList[oldEstimationIdx].RemoveAt(i);
                    oldRank = i;
                    break;
                }
            }
        }

        // add new estimation
        AddItemEstimation(itemID, estimation);

        int newEstimationIdx = estimation - GDConst.PRODUCT_ESTIMATION_MIN;
        int itemRank = m_estimationitemIDList[newEstimationIdx].Count - 1;

        if (log && isMainPlayer)
        {
            ActionLoggerManager.instance.AddAction(new EvaluateItemLog(itemID, evaluation, oldRank, oldEstimation, itemRank, estimation, GetGauge(GDConst.GAUGES.HAPPINESS)));
        }
    }

    /// <summary>
    /// When the target bucket is full, its oldest entry makes room. At estimation 0 that entry is
    /// dropped; otherwise it moves one step toward 0 through SetItemEstimation, which can cascade.
    /// Example: with bucket 3 full, its oldest entry moves to 2; if 2 is full, its oldest moves to
    /// 1, and so on until an entry leaves bucket 0.
    /// </summary>
    private void AddItemEstimation(uint itemID, int estimation)
    {
        estimation = Mathf.Clamp(estimation, GDConst.PRODUCT_ESTIMATION_MIN, GDConst.PRODUCT_ESTIMATION_MAX);

        int estimationIdx = estimation - GDConst.PRODUCT_ESTIMATION_MIN;
        if (m_estimationitemIDList[estimationIdx].Count >= GDConst.ESTIMATION_COUNT_MAX)
        {
            while (m_estimationitemIDList[estimationIdx].Count >= GDConst.ESTIMATION_COUNT_MAX)
            {
                if (estimation == 0)
                {
                    m_estimationitemIDList[estimationIdx].RemoveAt(0);
                    if (m_itemIDEstimationList.ContainsKey(itemID))
                    {
                        // the final value of estimast is 0
                        // need to remove it form dico coz GetItemEstimation need to return 0
                        m_itemIDEstimationList.Remove(itemID);
                    }
                }
                else
                {
                    // Set estimation value of item at first index to found new estimation
                    int estimationOfItem = estimation;

                    // estimation order positif values => 1 / 2 / 3 / etc...
                    if (estimationOfItem < 0)
                    {
                        estimationOfItem++;
                    }
                    // estimation order negatif values => -1 / -2 / -3 / etc...
                    else
                    {
                        estimationOfItem--;
                    }

                    // redirect results
                    SetItemEstimation(m_estimationitemIDList[estimationIdx][0], estimationOfItem);
                }
            }
        }

        m_estimationitemIDList[estimationIdx].Add(itemID);

        if (m_itemIDEstimationList.ContainsKey(itemID))
        {
            m_itemIDEstimationList[itemID] = estimation;
        }
        else
        {
            m_itemIDEstimationList.Add(itemID, estimation);
        }
    }

    /// <summary>
    /// Items never rated, or dropped from bucket 0, read 0.
    /// </summary>
    public int GetItemEstimation(uint itemID)
    {
        if (m_itemIDEstimationList != null && m_itemIDEstimationList.ContainsKey(itemID))
        {
            return m_itemIDEstimationList[itemID];
        }
        return 0;
    }

    /// <summary>
    /// Keeps the choices with exactly this estimation; a null input gives null.
    /// </summary>
    public List<uint> GetItemListForEstimation(int estimation, List<uint> itemChoices)
    {
        List<uint> listItemIdForEstimation = null;

        if (itemChoices != null)
        {
            listItemIdForEstimation = new List<uint>(itemChoices.Count);

            foreach (uint itemId in itemChoices)
            {
                if (GetItemEstimation(itemId) == estimation)
                {
                    listItemIdForEstimation.Add(itemId);
                }
            }
        }

        return listItemIdForEstimation;
    }

    /// <summary>
    /// Empties both views while the bucket lists stay allocated.
    /// </summary>
    public void ResetItemsEstimation()
    {
        m_itemIDEstimationList.Clear();
        for (int estimation = 0; estimation < GDConst.PRODUCT_ESTIMATION_RANGE; ++estimation)
        {
            m_estimationitemIDList[estimation].Clear();
        }
    }

    /// <summary>
    /// Main player only, and only for a positive day: logs, stamps the change time and lets
    /// missions react.
    /// </summary>
    public void ForceDayPlayed(int Day)
    {
        if (Day > 0 && isMainPlayer)
        {
            ActionLoggerManager.instance.AddAction(new GDForceDay(Day));
            lastDayChange = Main.Instance.ActualTime;
            dayPlay = Day;
            MissionsManager.Instance.OnChangeDay();
        }
    }

    /// <summary>
    /// Advances the day counter without logging or notifying missions.
    /// </summary>
    public void IncrementDayPlay()
    {
        lastDayChange = Main.Instance.ActualTime;
        dayPlay = dayPlay + 1;
    }

    //###########################################################================
    //LEARNING POOL

    public void LearnCurrentClothesSets()
    {
        // Only outfits with at least one non-default piece are learned.
        if (!IsDressed()) return;
        string stringCurrentClothesSetsHashCode = GetCurrentClothesSetsHashCode();
        this.LearnClothesSets(stringCurrentClothesSetsHashCode);
    }

    public int GetClothesSetsCount()
    {
        return m_clothLearningPool.GetIDCount();
    }

    /// <summary>
    /// The empty hash is rejected; any other string is counted once more in the pool.
    /// </summary>
    public bool LearnClothesSets(string currentClothesSetsHashCode, bool wsLog = true)
    {
        if (currentClothesSetsHashCode == string.Empty) return false;

        m_clothLearningPool.Learn(currentClothesSetsHashCode);

        return true;
    }

    /// <summary>
    /// Starts from the empty string, which is what comes back when the pool is absent or picks
    /// nothing. The excluded outfit is passed only when it is not empty.
    /// </summary>
    public string GetFavoriteClothesSets(string _excudeClothesSets)
    {
        string clothesSetsHashCode = String.Empty;

        if (m_clothLearningPool != null)
        {
            List<string> listsExludes = null;
            if (_excudeClothesSets != String.Empty)
            {
                listsExludes = new List<string>(1);
                listsExludes.Add(_excudeClothesSets);
            }

            m_clothLearningPool.GetRndFavoriteChoice(ref clothesSetsHashCode, null, listsExludes);
        }

        return clothesSetsHashCode;
    }

    public void RemoveClothesSets(string _exlcudeClothesSets)
    {
        if (m_clothLearningPool != null)
        {
            m_clothLearningPool.RemoveID(_exlcudeClothesSets);
        }
    }

    // -------- For learning pool, based on simple ClothItem
    public string GetCurrentClothesSetsHashCode()
    {
        // Five fixed slots start at 0, so every hash lists the same types. Slots hold item model
        // ids looked up from the worn element ids, so two copies of the same item hash alike. Head
        // entries fill the same slots when their type is one of the five.
        Dictionary<uint, uint> ClothesSetsById = new Dictionary<uint, uint>
        {
            { (uint)ItemModel.ItemType.CLOTH_OBJECT_TOP, 0 },
            { (uint)ItemModel.ItemType.CLOTH_OBJECT_PANTS, 0 },
            { (uint)ItemModel.ItemType.CLOTH_OBJECT_SHOES, 0 },
            { (uint)ItemModel.ItemType.ACCESSORY_HEAD, 0 },
            { (uint)ItemModel.ItemType.HAT_TYPE, 0 }
        };

        // clothes
        foreach( KeyValuePair<uint, uint> kvp  in currentClothesSets)
        {
            ElementModel el = GetWardrobeElemId(kvp.Value);
            if (el != null && el.itemModel != null && ClothesSetsById.ContainsKey(kvp.Key))
            {
                ClothesSetsById[kvp.Key] = el.itemModel.id;
            }
        }

        // heads
        foreach (KeyValuePair<uint, uint> kvp in currentHead)
        {
            ElementModel el = GetWardrobeElemId(kvp.Value);
            if (el != null && el.itemModel != null && ClothesSetsById.ContainsKey(kvp.Key))
            {
                ClothesSetsById[kvp.Key] = el.itemModel.id;
            }
        }

        return GetClothesSetsHashCode(ClothesSetsById);
    }

    /// <summary>
    /// Appends "/type=value" per entry: type 5 mapped to item 12 followed by type 6 at 0 gives
    /// "/5=12/6=0".
    /// </summary>
    public string GetClothesSetsHashCode(Dictionary<uint, uint> ClothesSets)
    {
        string hashCode = String.Empty;

        foreach( KeyValuePair<uint, uint> kvp in ClothesSets)
        {
            hashCode += charClothTypeSeparator;
            hashCode += kvp.Key.ToString();
            hashCode += charClothValueSeparator;
            hashCode += kvp.Value.ToString();
        }

        return hashCode;
    }

    /// <summary>
    /// Splitting on "/" leaves an empty first piece, which the two-part check skips. Unknown types
    /// are ignored and missing ones stay 0. Convert.ToUInt32 throws on a non-numeric part.
    /// </summary>
    public Dictionary<uint, uint> GetClothesSets(string strClothesSetsHashCode)
    {
        if (strClothesSetsHashCode == null) return null;
        
        Dictionary<uint, uint> ClothesSetsById = new Dictionary<uint, uint>
        {
            { (uint)ItemModel.ItemType.CLOTH_OBJECT_TOP, 0 },
            { (uint)ItemModel.ItemType.CLOTH_OBJECT_PANTS, 0 },
            { (uint)ItemModel.ItemType.CLOTH_OBJECT_SHOES, 0 },
            { (uint)ItemModel.ItemType.ACCESSORY_HEAD, 0 },
            { (uint)ItemModel.ItemType.HAT_TYPE, 0 }
        };

        string[] tabClothTag = strClothesSetsHashCode.Split(charClothTypeSeparator);

        foreach( string clothTag in tabClothTag)
        {
            string[] tabClothTypeAndValue = clothTag.Split(charClothValueSeparator);
            if (tabClothTypeAndValue.Length == 2)
            {
                uint clothType =  System.Convert.ToUInt32(tabClothTypeAndValue[0]);
                uint clothValue = System.Convert.ToUInt32(tabClothTypeAndValue[1]);
                if (ClothesSetsById.ContainsKey(clothType))
                {
                    ClothesSetsById[clothType] = clothValue;
                }
            }
        }

        return ClothesSetsById;
    }

    /// <summary>
    /// Dressed means at least one of the five hashed slots counts as worn according to
    /// IsDressedWithClothType.
    /// </summary>
    public bool IsDressed()
    {
        if (IsDressedWithClothType(ItemModel.ItemType.CLOTH_OBJECT_TOP) ||
            IsDressedWithClothType(ItemModel.ItemType.CLOTH_OBJECT_PANTS) ||
            IsDressedWithClothType(ItemModel.ItemType.CLOTH_OBJECT_SHOES) ||
            IsDressedWithClothType(ItemModel.ItemType.ACCESSORY_HEAD) ||
            IsDressedWithClothType(ItemModel.ItemType.HAT_TYPE))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Top, pants and shoes count only when the worn element is found in the wardrobe and is not
    /// the configured default item. Accessory and hat count whenever their stored value is
    /// non-zero, without a wardrobe lookup.
    /// </summary>
    public bool IsDressedWithClothType(ItemModel.ItemType typeCloth)
    {
        bool check = false;

        switch (typeCloth)
        {
            case ItemModel.ItemType.CLOTH_OBJECT_TOP:
                if (currentClothesSets.ContainsKey((uint)ItemModel.ItemType.CLOTH_OBJECT_TOP))
                {
                    ElementModel elem = GetWardrobeElemId(currentClothesSets[(uint)ItemModel.ItemType.CLOTH_OBJECT_TOP]);
                    if (elem != null && elem.itemModel.id != GDModel.instance.defaultTop)
                    {
                        check = true;
                    }
                }
                break;

            case ItemModel.ItemType.CLOTH_OBJECT_PANTS:
                if (currentClothesSets.ContainsKey((uint)ItemModel.ItemType.CLOTH_OBJECT_PANTS))
                {
                    ElementModel elem = GetWardrobeElemId(currentClothesSets[(uint)ItemModel.ItemType.CLOTH_OBJECT_PANTS]);
                    if (elem != null && elem.itemModel.id != GDModel.instance.defaultPants)
                    {
                        check = true;
                    }
                }
                break;

            case ItemModel.ItemType.CLOTH_OBJECT_SHOES:
                if (currentClothesSets.ContainsKey((uint)ItemModel.ItemType.CLOTH_OBJECT_SHOES))
                {
                    ElementModel elem = GetWardrobeElemId(currentClothesSets[(uint)ItemModel.ItemType.CLOTH_OBJECT_SHOES]);
                    if (elem != null && elem.itemModel.id != GDModel.instance.defaultShoes)
                    {
                        check = true;
                    }
                }
                break;

            case ItemModel.ItemType.ACCESSORY_HEAD:
                if (currentClothesSets.ContainsKey((uint)ItemModel.ItemType.ACCESSORY_HEAD) && currentClothesSets[(uint)ItemModel.ItemType.ACCESSORY_HEAD] != 0)
                {
                    check = true;
                }
                break;

            case ItemModel.ItemType.HAT_TYPE:
                if (currentClothesSets.ContainsKey((uint)ItemModel.ItemType.HAT_TYPE) && currentClothesSets[(uint)ItemModel.ItemType.HAT_TYPE] != 0)
                {
                    check = true;
                }
                break;
        }

        return check;
    }

    //###########################################################=====
    // MISSION

    public bool AddMissionPlayer(MissionPlayerInfo newMission)
    {
        // Null gives false, and the same object already held gives true. A mission owned by
        // another player is detached from it first. The mission is added only when no held mission
        // shares its modelId; it then takes this player as owner and updates its status.
        bool result = false;

        if (newMission == null) return false;

        if (listCurrentMissions.Contains(newMission)) return true;

        if (newMission.player != null && newMission.player != this)
        {
            // Remove mission from current player mission...
            newMission.player.RemoveMission(newMission);
        }
        if (listCurrentMissions.TrueForAll(delegate(MissionPlayerInfo obj) { return obj.modelId != newMission.modelId; }))
        {
            listCurrentMissions.Add(newMission);
            result = true;
        }

        if (result)
        {
            newMission.player = this;
            newMission.UpdateStatus(true);
        }

        return result;
    }

    /// <summary>
    /// Clears the owner only when that owner is this player.
    /// </summary>
    public void RemoveMission(MissionPlayerInfo missionToRemove)
    {
        if(missionToRemove != null)
        {
            if(listCurrentMissions != null)
            {
                listCurrentMissions.Remove(missionToRemove);
            }
            if(missionToRemove.player == this)
            {
                missionToRemove.player = null;
            }
        }
    }

    //###########################################################======
    // MAIL

    public bool AddMailMission(MissionPlayerInfo missionInfo)
    {
        // Main player only. At most one mail exists per mission model id, and only missions with
        // an intro popup get one.
        if (!isMainPlayer)
            return false;

        bool doesntContainMission = true;
        bool result = false;

        doesntContainMission = listMailBox.TrueForAll(delegate(MailModel obj) { return obj.MissionLink != missionInfo.modelId; });

        if (doesntContainMission && missionInfo.IntroPopup != null)
        {
            result = true;
            MailModel mail = new MailModel(missionInfo.modelId, missionInfo.IntroPopup, missionInfo.GetMissionObj(0));
            listMailBox.Add(mail);
            ActionLoggerManager.instance.AddAction(new MailMissionAdd(mail.MissionLink));
        }

        return result;
    }

    //###########################################################===========
    // ELEMENT

    public List<ElementModel> PossessItemModel(uint idItemModel)
    {
        // Searches all three containers and, when this is the player whose scene is loaded, the
        // elements placed on the grid.
        List<ElementModel> listPossess = new List<ElementModel>();

        listPossess.AddRange(ElemsWardrobe.FindAll(delegate(ElementModel obj) { return obj.itemModel.id == idItemModel; }));
        listPossess.AddRange(FridgeElemModelList.FindAll(delegate(ElementModel obj) { return obj.itemModel.id == idItemModel; }));
        listPossess.AddRange(FurnituresCave.FindAll(delegate(ElementModel obj) { return obj.itemModel.id == idItemModel; }));

        if (Main.Instance.GetScenePlayer() != null && Main.Instance.GetScenePlayer() == this)
        {
            List<Element> listElement = new List<Element>();
            listElement.AddRange(Main.Instance.grid.elementList.FindAll(delegate(Element obj) { return obj.itemModel.id == idItemModel; }));
            foreach (Element element in listElement)
            {
                if (element.ElemModel != null)
                {
                    listPossess.Add(element.ElemModel);
                }
            }
        }

        return listPossess;
    }

    public enum CONTAINER_TYPE
    {
        CAVE,
        FRIDGE,
        WARDROBE
    }

    /// <summary>
    /// Returns no container when there is no grid or the game is showing a friend's place.
    /// </summary>
    public Element GetCurrentContainer(CONTAINER_TYPE type)
    {
        Element currentContainer = null;

        Grid grid = Main.Instance.grid;
        if (grid != null && !Main.Instance.IsFriendPlace)
        {
            if (type == CONTAINER_TYPE.CAVE)
            {
                currentContainer = grid.Cave;
            }
            else if (type == CONTAINER_TYPE.FRIDGE)
            {
                currentContainer = grid.Fridge;
            }
            else if (type == CONTAINER_TYPE.WARDROBE)
            {
                currentContainer = grid.WardRobe;
            }
        }

        return currentContainer;
    }

    /// <summary>
    /// Capacity is the container item's nbContainer; 0 when GetCurrentContainer finds no container.
    /// </summary>
    public int GetContainerSlots(CONTAINER_TYPE type)
    {
        int slots = 0;

        Element container = GetCurrentContainer(type);
        if (container != null)
        {
            // We get the container, check the nbContainer slots
            slots = container.itemModel.nbContainer;
        }

        return slots;
    }

    /// <summary>
    /// Capacity minus stored count. The result can go negative; in a friend's place, where capacity
    /// reads 0, it is minus the count.
    /// </summary>
    public int GetContainerEmptySlots(CONTAINER_TYPE type)
    {
        List<ElementModel> containerElementModels = null;

        if (type == CONTAINER_TYPE.CAVE)
        {
            containerElementModels = _furnituresCave;
        }
        else if (type == CONTAINER_TYPE.FRIDGE)
        {
            containerElementModels = _fridgeElemModelList;
        }
        else if (type == CONTAINER_TYPE.WARDROBE)
        {
            containerElementModels = _elemsWardrobe;
        }

        if (containerElementModels != null)
        {
            return this.GetContainerSlots(type) - containerElementModels.Count;
        }

        return 0;
    }

    public bool isContainerEmptySlots(CONTAINER_TYPE type)
    {
        return GetContainerEmptySlots(type) > 0;
    }

    /// <summary>
    /// Creates one state object per type in enum order, which SetState relies on when it indexes by
    /// (int)type. With update set, each current bit is pushed into its object with logging enabled.
    /// </summary>
    public void InitPMState(bool update = false)
    {
        if (PMStates == null)
        {
            int sizeStates = System.Enum.GetValues(typeof(PMState.TYPE)).GetLength(0);
            PMStates = new List<PMState>(sizeStates);
            for (int i = 0; i < sizeStates; i++)
            {
                PMStates.Add(PMState.CreatePMState((PMState.TYPE)i, this));
            }
        }

        if (update)
        {
            for (int i = 0, iEnd = System.Enum.GetValues(typeof(PMState.TYPE)).GetLength(0); i < iEnd; i++)
            {
                if (PMStates[i] != null)
                {
                    PMStates[i].Activate(GetState((PMState.TYPE)i), true);
                }
            }
        }
    }

    /// <summary>
    /// Tries the grid, wardrobe, fridge, cave and then the to-locate list, stopping at the first
    /// non-zero element id; 0 means nothing was trashed.
    /// </summary>
    public uint TrashObjectByItemId(uint idToTrash, bool canSell = true)
    {
        uint itemId = 0;
        itemId = TrashObjectGridByItemId(idToTrash, canSell);

        if (itemId == 0)
        {
            itemId = TrashObjectWardrobeByItemId(idToTrash, canSell);
        }

        if (itemId == 0)
        {
            itemId = TrashObjectFridgeByItemId(idToTrash, canSell);
        }

        if (itemId == 0)
        {
            itemId = TrashObjectCaveByItemId(idToTrash, canSell);
        }

        if (itemId == 0)
        {
            itemId = TrashObjectToLocateByItemId(idToTrash, canSell);
        }
        return itemId;
    }

    /// <summary>
    /// Skips grid elements with id 0 and elements carrying another object.
    /// </summary>
    public uint TrashObjectGridByItemId(uint idToTrash, bool canSell = true)
    {
        uint trashId = 0;

        if (Main.Instance.grid != null)
        {
            Element elem = Main.Instance.FindElementOnGridByItemId(idToTrash);
            if (elem != null && elem.ElemModel.id > 0 && !elem.hasObjectOn())
            {
                trashId = elem.ElemModel.id;
                Main.Instance.TrashSellObject(elem, false, canSell);
            }
        }

        return trashId;
    }

    public uint TrashObjectToLocateByItemId(uint itemId, bool canSell = true)
    {
        return Main.Instance.TrashObjectToLocateByItemId(itemId, canSell);
    }

    /// <summary>
    /// Trashes the first match and leaves the loop immediately, so the list is not enumerated after
    /// the call.
    /// </summary>
    public uint TrashObjectCaveByItemId(uint itemId, bool canSell = true)
    {
        uint actId = 0;

        if (FurnituresCave != null)
        {
            int eleIndex = 0;
            foreach (ElementModel elem in FurnituresCave)
            {
                if (elem != null && elem.itemModel.id == itemId)
                {
                    actId = elem.id;
                    Main.Instance.TrashSellObject(elem, false, canSell);
                    break;
                }

                eleIndex++;
            }
        }

        return actId;
    }

    public uint TrashObjectFridgeByItemId(uint itemId, bool canSell = true)
    {
        uint actId = 0;
        if (FridgeElemModelList != null)
        {
            int eleIndex = 0;
            foreach (ElementModel elem in FridgeElemModelList)
            {
                if (elem != null && elem.itemModel.id == itemId)
                {
                    actId = elem.id;
                    Main.Instance.TrashSellObject(elem, false, canSell);
                    break;
                }

                eleIndex++;
            }
        }

        return actId;
    }

    /// <summary>
    /// Trashes a random copy, since GetWardrobeClothbyItemId picks one at random.
    /// </summary>
    public uint TrashObjectWardrobeByItemId(uint itemId, bool canSell = true)
    {
        uint actId = 0;
        ElementModel elem = GetWardrobeClothbyItemId(itemId);
        if (elem != null)
        {
            actId = elem.id;
            Main.Instance.TrashSellObject(elem, false, canSell);
        }

        return actId;
    }

    //########

    public ElementModel FindElemModelByItemId(uint itemId)
    {
        // Searches the grid, cave, fridge and wardrobe in that order, which differs from
        // TrashObjectByItemId; the wardrobe step returns a random copy.
        ElementModel _elemModel = null;
        _elemModel = FindElemModelInGridByItemId(itemId);
        if (_elemModel == null)
        {
            _elemModel = FindElemModelInCaveByItemId(itemId);
        }
        if (_elemModel == null)
        {
            _elemModel = FindElemModelInFridgeByItemId(itemId);
        }
        if (_elemModel == null)
        {
            _elemModel = GetWardrobeClothbyItemId(itemId);
        }

        return _elemModel;
    }

    /// <summary>
    /// Only grid elements with a non-zero id count as found.
    /// </summary>
    public ElementModel FindElemModelInGridByItemId(uint itemId)
    {
        if (Main.Instance.grid != null)
        {
            Element _element = Main.Instance.FindElementOnGridByItemId(itemId);
            if (_element != null && _element.ElemModel.id > 0)
            {
                return _element.ElemModel;
            }
        }

        return null;
    }

    /// <summary>
    /// Returns the first cave element with this item model id, or null.
    /// </summary>
    public ElementModel FindElemModelInCaveByItemId(uint itemId)
    {
        if (FurnituresCave != null)
        {
            foreach (ElementModel elem in FurnituresCave)
            {
                if (elem != null && elem.itemModel.id == itemId)
                {
                    return elem;
                }
            }
        }

        return null;
    }

    public ElementModel FindElemModelInFridgeByItemId(uint itemId)
    {
        if (FridgeElemModelList != null)
        {
            foreach (ElementModel elem in FridgeElemModelList)
            {
                if (elem != null && elem.itemModel.id == itemId)
                {
                    return elem;
                }
            }
        }

        return null;
    }

    public bool IsElemModelInFridge(ElementModel _elemModel)
    {
        if (_elemModel != null)
        {
            return IsElemModelInFridge(_elemModel.id);
        }
        return false;
    }

    /// <summary>
    /// Matches the unique element id, not the item model id.
    /// </summary>
    public bool IsElemModelInFridge(uint _elemModelId)
    {
        if (FridgeElemModelList != null)
        {
            foreach (ElementModel elem in FridgeElemModelList)
            {
                if (elem.id == _elemModelId)
                {
                    return true;
                }
            }
        }
        return false;
    }

    //#########

    public bool CanUseElem(Element elem)
    {
        // Rejects only null; there is no level or activity check.
        if (elem == null)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Null items fail. For IsCapucine, level is the table length, so this compares against that.
    /// </summary>
    public bool CheckLevel(ItemModel itemModel)
    {
        if (itemModel != null && itemModel.level <= level)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Always true, whatever the id.
    /// </summary>
    public bool CanUseItemId(uint _itemId)
    {
        return true;
    }

    public bool CanUseElem(uint activityId, Element elem)
    {
        if (elem == null)
        {
            return false;
        }

        return ActivityModel.CanUseElem(activityId, elem);
    }

    public bool CanUseItem(uint activityId, ItemModel itemModel)
    {
        return ActivityModel.CanUseItem(activityId, itemModel);
    }

    public bool CanUseItemId(uint activityId, uint _itemId)
    {
        return CanUseItem(activityId, ItemModel.GetItemModel(_itemId));
    }

    /// <summary>
    /// True for the first friend that owns the game and has a non-zero id.
    /// </summary>
    public bool HavePerfectManFriend()
    {
        if (listFriend != null && listFriend.Count > 0)
        {
            foreach (PlayerModel pm in listFriend)
            {
                if (pm.HavePerfectManGame() && pm.id != 0)
                {
                    return true;
                }
            }
        }
        return false;
    }

    public bool HavePerfectManGame()
    {
        return possessApp;
    }

    /// <summary>
    /// Stricter than GetAnyFacebookFriend: the friend must also own the game, have a non-zero id
    /// and come from FACEBOOK.
    /// </summary>
    public PlayerModel GetFacebookFriend(string facebookID)
    {
        if (listFriend != null && listFriend.Count > 0)
        {
            foreach (PlayerModel pm in listFriend)
            {
                if (pm.HavePerfectManGame() && pm.id != 0 && pm.plateformType == PlateformFromType.FACEBOOK && pm.idPlateform == facebookID)
                {
                    return pm;
                }
            }
        }
        return null;
    }

    public int GetNbFriendWithApp()
    {
        int nbFriendWithApp = 0;
        if (listFriend != null)
        {
            foreach (PlayerModel pm in listFriend)
            {
                if (pm.possessApp)
                {
                    nbFriendWithApp++;
                }
            }
        }
        return nbFriendWithApp;
    }

    /// <summary>
    /// ORANGE uses the configured ratio as is. RED is divided by max / 100, so a red limit of 0.2
    /// becomes 0.1 with a maximum of 200 and stays 0.2 with 100. A maximum of 0 is treated as 100.
    /// </summary>
    public float GetHappinessStateGaugeRatioMax(GDConst.HAPPINESS_STATE _happinessState)
    {
        if (_happinessState == GDConst.HAPPINESS_STATE.ORANGE)
        {
            return gdModel.gaugeMoodOrangeMax;
        }
        else if (_happinessState == GDConst.HAPPINESS_STATE.RED)
        {
            float _maxGauge = (float)GetGaugeMax(GDConst.GAUGES.HAPPINESS) / 100.0f;
            if (_maxGauge <= 0)
            {
                _maxGauge = 1.0f;
            }
            return gdModel.gaugeMoodRedMax / _maxGauge;
        }
        return 1.0f;
    }

    /// <summary>
    /// Above the orange limit is GREEN, above the red limit is ORANGE, anything else is RED.
    /// </summary>
    public GDConst.HAPPINESS_STATE GetHappinessState()
    {
        float hapiness = getGaugeRatio(GDConst.GAUGES.HAPPINESS);

        int gaugeMoodRedPVMax = Mathf.FloorToInt(gdModel.gaugeMoodRedMax * 100.0f);

        if (hapiness > GetHappinessStateGaugeRatioMax(GDConst.HAPPINESS_STATE.ORANGE))
        {
            return GDConst.HAPPINESS_STATE.GREEN;
        }
        else if (hapiness > GetHappinessStateGaugeRatioMax(GDConst.HAPPINESS_STATE.RED))
        {
            return GDConst.HAPPINESS_STATE.ORANGE;
        }
        else
        {
            return GDConst.HAPPINESS_STATE.RED;
        }
    }

    public void LearnActivity(uint _activityID)
    {
        if (m_activityLearningPool != null)
        {
            m_activityLearningPool.Learn((int)_activityID);
        }
    }

    // Return favorite choice
    public int GetFavoriteActivity(List<int> _possibleChoice)
    {
        // 0 when the pool is missing or picks nothing.
        int iActivityId = 0;

        if (m_activityLearningPool != null)
        {
            m_activityLearningPool.GetRndFavoriteChoice(ref iActivityId, _possibleChoice, null);
        }

        return iActivityId;
    }

    public void LearnItem(uint _itemID)
    {
        if (m_itemLearningPool != null)
        {
            m_itemLearningPool.Learn(_itemID);
        }
    }

    // Return favorite choice
    public uint GetFavoriteItem(List<uint> _possibleChoice)
    {
        uint uiItemId = 0;

        if (m_itemLearningPool != null)
        {
            m_itemLearningPool.GetRndFavoriteChoice(ref uiItemId, _possibleChoice, null);
        }

        return uiItemId;
    }

    //-------------------------------------------------------------------------
    public void setBoostSkill(ItemModel foodModel, int currentShopType, bool isLoveUse)
    {
        // Stores the factor and duration and, for the main player, logs the use with the balances
        // before activation. Then it turns BOOST on.
        m_boostValue = foodModel.boost_factor;
        m_boostDuration = foodModel.boost_durationInSec;

        if (isMainPlayer)
        {
            ActionLoggerManager.instance.AddAction(new UseBoostLog(foodModel.id, currentShopType, isLoveUse, Money, LovePoints));
        }
        SetState(PMState.TYPE.BOOST, true, true);
    }

    /// <summary>
    /// 1 is the neutral factor when no boost is active.
    /// </summary>
    public int getBoost()
    {
        if (GetState(PMState.TYPE.BOOST))
        {
            return m_boostValue;
        }
        return 1;
    }

    public bool isBoost()
    {
        return GetState(PMState.TYPE.BOOST);
    }

    /// <summary>
    /// IN_LOVE also pins happiness at its maximum through SetGauge.
    /// </summary>
    public void setBoostInLove()
    {
        SetState(PMState.TYPE.IN_LOVE, true, true);
    }

    //###########################################################================
    // PENDING ITEM

    public void ResetPendingItemList()
    {
        // Empties the list without recording the uuids as treated, so a later decode brings the
        // same items back.
        m_pendingItemList.Clear();
    }

    public int GetPendingItemCount()
    {
        int nbPending = 0;
        if (m_pendingItemList != null)
        {
            nbPending = m_pendingItemList.Count;
        }
        return nbPending;
    }

    /// <summary>
    /// Out-of-range indices return a default-constructed entry.
    /// </summary>
    public sPendingItemData GetPendingItem(int _idx)
    {
        sPendingItemData _pendingItem = new sPendingItemData();
        if (_idx >= 0 && _idx < GetPendingItemCount())
        {
            _pendingItem = m_pendingItemList[_idx];
        }
        return _pendingItem;
    }

    /// <summary>
    /// Replaces the pending list from an encoded server string. Each item is read as four fields:
    /// an int item id, a fixed-length uuid string, a char origin type and a fixed-length data
    /// string. The header gives the item count, and the size list is extended with those four sizes
    /// once per item. Items whose uuid is in the treated list are skipped; the list is then capped
    /// and expired, and the gift mails are rebuilt.
    /// </summary>
    public void DecodePendingItem(string strPendingItemList, bool verbose = true)
    {
        this.m_pendingItemList.Clear();

        // Field of enveloppe

        List<KeyValuePair<WSConst.PendingItemInfo, WSManager.DataSize>> listInfo =
            new List<KeyValuePair<WSConst.PendingItemInfo, WSManager.DataSize>>();
        listInfo.Add(new KeyValuePair<WSConst.PendingItemInfo, WSManager.DataSize>(WSConst.PendingItemInfo.DATA_PENDINGITEM_METAITEMID, new WSManager.DataSize(WSConst.DataType.INT)));
        listInfo.Add(new KeyValuePair<WSConst.PendingItemInfo, WSManager.DataSize>(WSConst.PendingItemInfo.DATA_PENDINGITEM_UUID, new WSManager.DataSize(WSConst.DataType.STRING, 36)));
        listInfo.Add(new KeyValuePair<WSConst.PendingItemInfo, WSManager.DataSize>(WSConst.PendingItemInfo.DATA_PENDINGITEM_ORIGINTYPE, new WSManager.DataSize(WSConst.DataType.CHAR)));
        listInfo.Add(new KeyValuePair<WSConst.PendingItemInfo, WSManager.DataSize>(WSConst.PendingItemInfo.DATA_PENDINGITEM_ORIGINDATA, new WSManager.DataSize(WSConst.DataType.STRING, 64)));

        byte[] byteTablePendingItem = WSManager.DecodeByte(strPendingItemList);

        int offset = 0;
        int versionHeader = 0;
        int sizeData = 0;
        List<WSManager.DataSize> listSizeInfo = new List<WSManager.DataSize>();
        // offset comes back as the number of items; the loops below use it as an item count.
        WSManager.GetHeaderListInfos(byteTablePendingItem, out listSizeInfo, out versionHeader, out sizeData, out offset);

        // add size of pending items
        for (int i = 0; i < offset; ++i)
        {
            foreach (KeyValuePair<WSConst.PendingItemInfo, WSManager.DataSize> info in listInfo)
            {
                listSizeInfo.Add(info.Value);
            }
        }

        object[] listPendingItemDecoded = new object[0];
        listPendingItemDecoded = WSBinaryString.ConvertByte(listSizeInfo, byteTablePendingItem);

        if (verbose && offset > 0)
        {
            Log.Print("************* get pending items ******************", (int)Const.LOGIDS.PLAYER_STUFF);
        }

        if (offset > 0)
        {
            for (int i = 0; i < offset; ++i)
            {
                // Item fields start after the first three decoded values, and each item takes one
                // slot per PendingItemInfo member.
                int ofsetInfo = 3 + i * System.Enum.GetValues(typeof(WSConst.PendingItemInfo)).Length;

                uint itemId = (uint)((int)listPendingItemDecoded[ofsetInfo]);
                String uuid = ((string)listPendingItemDecoded[ofsetInfo + 1]);
                sPendingItemData.OriginType originType = (sPendingItemData.OriginType)((char)listPendingItemDecoded[ofsetInfo + 2]);
                String originData = ((string)listPendingItemDecoded[ofsetInfo + 3]);

                if (verbose)
                {
                    Log.Print("Receive Pending item [" + i + "] itemId=" + itemId + " uuid=" + uuid + " origin type=" + originType.ToString() + " data=" + originData, (int)Const.LOGIDS.PLAYER_STUFF);
                }
                if (m_pendingItemTreatedList.Contains(uuid) == false)
                {
                    m_pendingItemList.Add(new sPendingItemData(itemId, uuid, originType, originData));
                }
            }
        }
        else if (verbose)
        {
            Log.Print("No pending item", (int)Const.LOGIDS.PLAYER_STUFF);
        }

        if (verbose && offset > 0)
        {
            Log.Print("***************************************", (int)Const.LOGIDS.PLAYER_STUFF);
        }

        ReducePendingItemSize();

        ComputeGiftMailInfoList();
    }

    /// <summary>
    /// Main player only. The gift cap is the mailbox maximum minus the mission mails just rebuilt,
    /// never below 0: 20 slots with 5 mission mails leave 15. Entries are sorted newest first by
    /// their yyMMdd date strings. The oldest excess entries are dropped, recorded as treated and
    /// logged, and gifts older than mailExpireDuration days are then removed the same way.
    /// </summary>
    public void ReducePendingItemSize()
    {
        if (!isMainPlayer) return;

        int missionMailCount = ComputeMissionMailInfoList();
        int maxCountGift = GDModel.instance.mailBoxCountMax - missionMailCount;

        if (maxCountGift < 0)
        {
            maxCountGift = 0;
        }

        //Sort by more recent date
        m_pendingItemList.Sort(delegate(sPendingItemData a, sPendingItemData b)
        {
            CGiftParam param = a.GetGiftParam();
            if (param == null)
                return 0;

            CGiftParam param2 = b.GetGiftParam();
            if (param2 == null)
                return 0;

            // Comparing b to a sorts in descending order; entries without gift parameters compare
            // as equal.
            return string.Compare(param2.m_date, param.m_date);
        });

        //Delete gift in excess
        if (m_pendingItemList.Count > maxCountGift)
        {
            Main.Instance.PreventPlayerMailboxIsFull();
        }

        while (m_pendingItemList.Count > maxCountGift)
        {
            int removeIndex = m_pendingItemList.Count - 1;
            sPendingItemData oldItem = m_pendingItemList[removeIndex];
            SavePendingItemTreated(oldItem, false);
            m_pendingItemList.RemoveAt(removeIndex);
            DeletePendingItemLog log = new DeletePendingItemLog(oldItem.uuid);
            ActionLoggerManager.instance.AddAction(log);
        }

        //Delete gift too old.
        DateTime todayDate = System.DateTime.Now;

        for (int i = 0; i < m_pendingItemList.Count; ++i)
        {
            sPendingItemData pendingItem = m_pendingItemList[i];
            CGiftParam param = pendingItem.GetGiftParam();
            if (param == null)
                continue;

            DateTime giftDate;
            // Entries whose date does not parse are kept.
            if (DateTime.TryParseExact(param.m_date, "yyMMdd", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AllowWhiteSpaces, out giftDate) == false)
                continue;

            TimeSpan ts = todayDate.Subtract(giftDate);
            
            if (ts.Days <= GDModel.instance.mailExpireDuration)
                continue;

            SavePendingItemTreated(pendingItem, false);
            m_pendingItemList.RemoveAt(i);
            // Steps back so the entry that moved into slot i is not skipped.
            i--;
            DeletePendingItemLog log = new DeletePendingItemLog(pendingItem.uuid);
            ActionLoggerManager.instance.AddAction(log);
        }
    }

    /// <summary>
    /// Appends one hard-coded GIFT entry directly, bypassing decoding, the treated filter and the
    /// cap.
    /// </summary>
    public void HackFillPendingItem()
    {
        m_pendingItemList.Add(new sPendingItemData(1234, "0123456789", sPendingItemData.OriginType.GIFT, "100000000000001"));
    }

    /// <summary>
    /// Remembers only the ten most recent uuids, dropping the oldest first.
    /// </summary>
    public void SavePendingItemTreated(sPendingItemData pendingItem, bool _autoReduce = true)
    {
        if (m_pendingItemTreatedList.Count >= 10)
        {
            m_pendingItemTreatedList.RemoveAt(0);
        }
        m_pendingItemTreatedList.Add(pendingItem.uuid);
    }

    public bool HasPendingItems()
    {
        return (m_pendingItemList.Count > 0);
    }

    /// <summary>
    /// Linear search by uuid. -1 means absent, which the use, destroy and update methods treat as
    /// failure.
    /// </summary>
    public int RetrievePendingItemIndexByUUID(string _uuid)
    {
        int iIndex = -1;
        for (int i = 0; i < m_pendingItemList.Count; ++i)
        {
            if (m_pendingItemList[i].uuid == _uuid)
            {
                return i;
            }
        }
        return iIndex;
    }

    /// <summary>
    /// Main player only. Mails without a uuid are mission mails and succeed at once; an unknown
    /// uuid fails. The uuid is recorded as treated before removal, so a later decode of the same
    /// server data skips it. Item type 400, which ComputeGiftMailInfoList also handles separately,
    /// is logged with element id -1 and zero usury, quality and dirt. GIFT mails also report the
    /// receive-item objective.
    /// </summary>
    public bool UsePendingItem(MailInfo _mailInfo)
    {
        if (!isMainPlayer) return false;

        if (string.IsNullOrEmpty(_mailInfo.pendingItem_uuid))
        {
            // no pending item (mission)
            return true;
        }

        int iPendingSelected = RetrievePendingItemIndexByUUID(_mailInfo.pendingItem_uuid);
        if (iPendingSelected < 0)
        {
            return false;
        }

        sPendingItemData item = m_pendingItemList[iPendingSelected];

        if (_mailInfo.senderPlayerModel != null)
        {
            // HoneyTracks
            if (item.originType == sPendingItemData.OriginType.INVITE)
            {
                HoneyTracksUtil.ViralityInviteAccept(item.uuid, _mailInfo.senderPlayerModel.idPlateform);
            }
            else if (item.originType == sPendingItemData.OriginType.GIFT)
            {
                HoneyTracksUtil.ViralityGiftReceive(item.originType, _mailInfo.senderPlayerModel.idPlateform, _mailInfo.isLoveBox, _mailInfo.elemModel.itemModel.id);
            }
            else if (item.originType == sPendingItemData.OriginType.BACKOFFICEGIFT)
            {
            }
            else if (item.originType == sPendingItemData.OriginType.PROMOCODE)
            {
            }
        }

        // Immediately reset this pending item to avoid duplicate.
        SavePendingItemTreated(item);

        // remove item from list
        m_pendingItemList.RemoveAt(iPendingSelected);

        UsePendingItemLog log;
        if (_mailInfo.elemModel.itemModel.itemTypeId == 400)
        {
            log = new UsePendingItemLog(_mailInfo.pendingItem_uuid, _mailInfo.elemModel.itemModel.id, -1, 0, 0, 0);
        }
        else
        {
            log = new UsePendingItemLog(_mailInfo.pendingItem_uuid, _mailInfo.elemModel.itemModel.id, (int)_mailInfo.elemModel.id,
                _mailInfo.elemModel.GetCurrentUsury(), _mailInfo.elemModel.GetQualityMax(), _mailInfo.elemModel.GetCurrentDirt());
        }

        if (log != null && _mailInfo.type == MailInfo.TYPE.GIFT)
        {
            log.AddObjectivesInfoList(MissionsManager.Instance.ManageObjectiveEvent(MissionsConstants.Objectif.RECEIVE_ITEM_FROM_FRIEND, _mailInfo.elemModel.itemModel));
        }
        ActionLoggerManager.instance.AddAction(log);

        return true;
    }

    /// <summary>
    /// Same lookup and treated bookkeeping as UsePendingItem, but it logs a deletion instead of a
    /// use.
    /// </summary>
    public bool DestroyPendingItem(MailInfo _mailInfo)
    {
        if (!isMainPlayer) return false;

        if (string.IsNullOrEmpty(_mailInfo.pendingItem_uuid))
        {
            // no pending item (mission)
            return true;
        }

        int iPendingSelected = RetrievePendingItemIndexByUUID(_mailInfo.pendingItem_uuid);
        if (iPendingSelected < 0)
        {
            return false;
        }

        sPendingItemData item = m_pendingItemList[iPendingSelected];

        if (_mailInfo.senderPlayerModel != null)
        {
            HoneyTracksUtil.ViralityGiftDestroy(item.originType, _mailInfo.senderPlayerModel.idPlateform, _mailInfo.isLoveBox, item.itemID);
        }

        // Immediately reset this pending item to avoid duplicate.
        SavePendingItemTreated(item);

        // remove item from list
        m_pendingItemList.RemoveAt(iPendingSelected);

        DeletePendingItemLog log = new DeletePendingItemLog(item.uuid);
        ActionLoggerManager.instance.AddAction(log);

        return true;
    }

    /// <summary>
    /// Decodes the stored gift parameters, marks the box opened in both the parameters and the mail
    /// info, re-encodes and stores the result through UpdatePendingItem. A decode failure returns
    /// false. This method is not gated to the main player, but UpdatePendingItem is.
    /// </summary>
    public bool OpenLoveBox(MailInfo _mailInfo)
    {
        if (string.IsNullOrEmpty(_mailInfo.pendingItem_uuid))
        {
            // no pending item (mission)
            return true;
        }

        int iPendingSelected = RetrievePendingItemIndexByUUID(_mailInfo.pendingItem_uuid);
        if (iPendingSelected < 0)
        {
            return false;
        }

        sPendingItemData item = m_pendingItemList[iPendingSelected];

        CGiftParam gip = new CGiftParam();
        if (!gip.Decode(item.originData))
        {
            return false;
        }

        // update opened
        gip.m_isLoveBoxOpened = true;
        _mailInfo.isLoveBoxOpened = true;

        // Update filter mask since love box has been opened and text updated.
        _mailInfo.UpdateFilterMask();

        // Encode
        string strEncode = string.Empty;
        gip.Encode(out strEncode);

        return UpdatePendingItem(_mailInfo, strEncode);
    }

    /// <summary>
    /// Writes the new origin data on the entry found by uuid and logs the update.
    /// </summary>
    public bool UpdatePendingItem(MailInfo _mailInfo, string _newOriginData)
    {
        if (!isMainPlayer) return false;

        if (string.IsNullOrEmpty(_mailInfo.pendingItem_uuid))
        {
            // no pending item (mission)
            return true;
        }
        int iPendingSelected = RetrievePendingItemIndexByUUID(_mailInfo.pendingItem_uuid);
        if (iPendingSelected < 0)
        {
            return false;
        }

        sPendingItemData item = m_pendingItemList[iPendingSelected];
        item.originData = _newOriginData;

        UpdatePendingItemLog log = new UpdatePendingItemLog(item.uuid, item.originData);
        ActionLoggerManager.instance.AddAction(log);

        return true;
    }

    // DAILY REWARD
    public void SetDailyRewardData(int lastTimeStamp, int consecutiveDays)
    {
        // Only setter of the daily-reward fields; it loads saved values.
        m_dailyReward_LastTimeStamp = lastTimeStamp;
        m_dailyReward_ConsecutiveDays = consecutiveDays;
    }

    /// <summary>
    /// Schedules the next reminder on every call, then compares calendar dates as short date
    /// strings. The stored timestamp changes only through SetDailyRewardData, so the caller must
    /// refresh it after a reward.
    /// </summary>
    public bool CheckDailyReward(CallBackBtnMethod _OnResult = null, object _cbParam = null)
    {
        MobilePushNotification.ScheduleLocalNextDailyReward();

        System.DateTime lastDailyReward = Utils.UnixTimeStampToDateTime(m_dailyReward_LastTimeStamp);
        TimeSpan tsLastDailyReward = System.DateTime.Today.Subtract(lastDailyReward);

        Log.Print("DailyReward now=" + System.DateTime.Today.ToShortDateString() + " last=" + lastDailyReward.ToShortDateString() + " diff=" + tsLastDailyReward.Days, (int)Const.LOGIDS.PLAYER_STUFF);

        // Comparaison only between date
        if (System.DateTime.Today.ToShortDateString() != lastDailyReward.ToShortDateString())
        {
            return ReceiveDailyRewardGift(_OnResult, _cbParam);
        }

        return false;
    }

    /// <summary>
    /// The day shown is the counter plus one, and the counter wraps after five: a counter of 4
    /// shows day 5 and becomes 0, so days cycle from 1 to 5. Item type 400 pops its gain on the
    /// main character when the gain type is known and the amount positive. Other items become a new
    /// element shown in a popup queued half a second later. The reward popup opens in both cases.
    /// </summary>
    public bool ReceiveDailyRewardGift(CallBackBtnMethod _OnResult = null, object _cbParam = null)
    {
        if (!isMainPlayer) return false;

        PopupDailyReward.sDailyRewardConfig _conf;
        _conf.dayCount = m_dailyReward_ConsecutiveDays + 1;
        Log.Print("ReceiveDailyRewardGift day=" + _conf.dayCount, (int)Const.LOGIDS.PLAYER_STUFF);

        // update today
        m_dailyReward_ConsecutiveDays++;
        if (m_dailyReward_ConsecutiveDays >= 5)
        {
            m_dailyReward_ConsecutiveDays = 0;
        }

        // ProductId & ElementModel
        uint itemId = PopupDailyReward.GetGiftPerDay(_conf.dayCount);
        int iGainGift = 0;
        PopupDailyReward.GetGainPerDay(_conf.dayCount, out iGainGift);

        ItemModel itemModel = ItemModel.GetItemModel(itemId);
        int elemId = -1;
        CharacterConstants.TYPE_GAINS gainTo = CharacterConstants.TYPE_GAINS.UNKNOWN;

        if (itemModel.itemTypeId == 400)
        {
            // money or love
            gainTo = itemModel.TypeGift;
            if (gainTo != CharacterConstants.TYPE_GAINS.UNKNOWN && iGainGift > 0)
            {
                Main.Instance.myPerfectMan.PopGains(new Const.SGainInfo(Const.GAINFROM.POPUP_EARN_CURRENCY, "DAILYREWARD"), gainTo, iGainGift);
            }

            ActionLoggerManager.instance.AddAction(new UseDailyRewardLog(itemId, elemId, m_dailyReward_ConsecutiveDays));
        }
        else
        {
            // Create unique Elem
            ElementModel elemGift = new ElementModel(ItemModel.GetItemModel(itemId), Element.DEFAULT_POS, "front1", 0, ElementModel.ElemState.NORMAL);
            if (elemGift != null)
            {
                elemId = (int)elemGift.id;
                ActionLoggerManager.instance.AddAction(new UseDailyRewardLog(itemId, elemId, m_dailyReward_ConsecutiveDays));

                // wait popup response before display popup reward!
                PopupManager.instance.AddPopupLater("popup_item_created", 0.5, elemGift);
            }
        }

        // direct to the reception
        PopupManager.instance.OpenPopup("popup_daily_reward", _conf, _OnResult, _cbParam);
        return true;
    }

    //-------------------------------------------------------------------------

    private void NeedEnergy()
    {
        // Called from SetGauge when energy reaches 0; does nothing without a character.
        if (this.perfectMan != null)
        {
            this.perfectMan.AskForEnergy();
        }
    }

    //-------------------------------------------------------------------------

    public bool IsActivitySkillSliceValid(ActivityModel _activityModel)
    {
        // Valid when the activity needs a product, has no skill (0), or requires a stage no higher
        // than the character's slice for skill index skill - 1.
        bool bSkillSliceValid = false;

        if (_activityModel != null)
        {
            if (_activityModel.isProductNeeded || _activityModel.skill == 0 ||
                _activityModel.skillStage <= getSkillSlice((GDConst.SKILLS)(_activityModel.skill - 1)))
            {
                bSkillSliceValid = true;
            }
        }

        return bSkillSliceValid;
    }

    //-------------------------------------------------------------------------

    public string GetFriendName(string facebookID)
    {
        // Matches any friend by platform id and returns a fixed fallback name when none matches.
        for (int i = 0; i < listFriend.Count; ++i)
        {
            if (listFriend[i].idPlateform == facebookID)
            {
                return listFriend[i].facebookName;
            }
        }
        return "Unknown";
    }

    /// <summary>
    /// Matches on platform id only; an empty id gives null.
    /// </summary>
    public PlayerModel GetAnyFacebookFriend(string facebookID)
    {
        if (!string.IsNullOrEmpty(facebookID))
        {
            for (int i = 0; i < listFriend.Count; ++i)
            {
                if (listFriend[i].idPlateform == facebookID)
                {
                    return listFriend[i];
                }
            }
        }
        return null;
    }

    /// <summary>
    /// A friend missing from the list can always be invited.
    /// </summary>
    public bool IsFriendCanBeInvited(string facebookID)
    {
        PlayerModel obj = GetAnyFacebookFriend(facebookID);
        if (obj != null)
        {
            return obj.IsFriendCanBeInvited();
        }
        return true;
    }

    /// <summary>
    /// Game owners and friends never invited can always be invited. Otherwise Today (midnight)
    /// minus the last invite must reach a full day: an invite yesterday at 23:00 gives about one
    /// hour, so false, while two days ago at 23:00 gives one day, so true.
    /// </summary>
    public bool IsFriendCanBeInvited()
    {
        if (HavePerfectManGame())
        {
            return true;
        }

        if (lastInvitationTimestamp < 0)
        {
            return true;
        }

        System.DateTime lastInvite = Utils.UnixTimeStampToDateTime(lastInvitationTimestamp);
        TimeSpan ts = System.DateTime.Today.Subtract(lastInvite);
        Debug.Log("last invite for friend fbid=" + idPlateform + " day diff=" + ts.Days + " (" + System.DateTime.Today.ToShortDateString() + " - " + lastInvite.ToShortDateString() + ")");
        if (ts.Days > 0)//Days is the full number of day between the two dates.
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Switches this player to FACEBOOK and reports the connect objective for the main player.
    /// Gender and birth year are sent at most once per run, through a static flag, and only on a
    /// first game. Finally it requests the picture if none is known, then the app requests and the
    /// like status.
    /// </summary>
    public void SetPlayerFacebookID(string fbId, string gender, int birthYear)
    {
        Log.Print("SetPlayerFacebookID=" + fbId + " gender=" + gender + " birthYear=" + birthYear, (int)Const.LOGIDS.SOCIAL);

        plateformType = PlateformFromType.FACEBOOK;
        idPlateform = fbId;

        // mission fbConnect
        if (isMainPlayer)
        {
            // Facebook connect objective
            List<MissionsManager.ObjectiveInfo> listObjectif = MissionsManager.Instance.ManageObjectiveEvent(MissionsConstants.Objectif.FB_CONNECT);
            if (listObjectif != null && listObjectif.Count > 0)
            {
                SimpleLog logDDS = new SimpleLog();
                logDDS.AddObjectivesInfoList(listObjectif);
                ActionLoggerManager.instance.AddAction(logDDS);
            }
        }

        // Send gender and birth once
        if (firstGame && _sendGenderOnce == false)
        {
            _sendGenderOnce = true;
            if (!string.IsNullOrEmpty(gender))
            {
                HoneyTracksUtil.Gender(gender != "male");
            }
            if (birthYear > 0)
            {
                HoneyTracksUtil.Birthyear(birthYear);
            }
        }

        // Download Profile pic for other player
        if (string.IsNullOrEmpty(urlImage))
        {
            FacebookUtilSDK.GetFriendPicture(idPlateform);
        }

        FacebookUtilSDK.GetAppRequests();
        FacebookUtilSDK.GetLikeStatus();
    }

    /// <summary>
    /// With no cooldown configured, or no gift sent yet, a gift is allowed. Otherwise the time must
    /// pass lastTimeGift + timeBetweenGift: a cooldown of 86400 with a last gift at 1000 allows the
    /// next one after 87400.
    /// </summary>
    public bool IsCanSendFreeGift()
    {
        if (GDModel.instance.timeBetweenGift <= 0)
            return true;

        if (lastTimeGift == -1)
            return true;

        return (Main.Instance.ActualTime > (lastTimeGift + GDModel.instance.timeBetweenGift));
    }

    public string GetPlayerFacebookID()
    {
        return idPlateform;
    }

    /// <summary>
    /// Needs a non-empty platform id and the FACEBOOK platform type.
    /// </summary>
    public bool IsFacebookConnected()
    {
        return (!string.IsNullOrEmpty(GetPlayerFacebookID()) && plateformType == PlateformFromType.FACEBOOK);
    }

    //###########################################################================
    // SPECIAL METHODS

    public void OnFacebookUpdatePlayerInfo(string facebookID, string name)
    {
        // Sets the player-info bit and the name on the matching friend; unknown ids are ignored.
        PlayerModel obj = GetAnyFacebookFriend(facebookID);
        if (obj != null)
        {
            obj.isFacebookDataUpdated |= PlayerModel.BITSET_FACEBOOK_FRIEND_PLAYER_INFO;
            obj.facebookName = name;
        }
    }

    /// <summary>
    /// Updates the matching friend and, when the id is this player's own, this player's image url
    /// as well.
    /// </summary>
    public void OnFacebookUpdatePictureUrl(string facebookID, string urlPicture)
    {
        PlayerModel obj = GetAnyFacebookFriend(facebookID);
        if (obj != null)
        {
            Log.Print("Player.OnFacebookUpdatePictureUrl() if(facebookID == friend) urlPicture " + urlPicture, (int)Const.LOGIDS.SOCIAL);

            obj.isFacebookDataUpdated |= PlayerModel.BITSET_FACEBOOK_FRIEND_PICTURE_URL;
            obj.urlImage = urlPicture;
        }

        if (facebookID == GetPlayerFacebookID())
        {
            Log.Print("Player.OnFacebookUpdatePictureUrl() if(facebookID == MainPlayer) urlPicture " + urlPicture, (int)Const.LOGIDS.SOCIAL);

            urlImage = urlPicture;
        }
    }

    /// <summary>
    /// An unknown friend counts as updated; a known one needs both the info bit and the picture
    /// bit.
    /// </summary>
    public bool IsFacebookFriendUpdated(string facebookID)
    {
        PlayerModel obj = GetAnyFacebookFriend(facebookID);
        if (obj == null)
        {
            return true;
        }
        return (obj.isFacebookDataUpdated & ((uint)BITSET_FACEBOOK_FRIEND_PICTURE_URL | BITSET_FACEBOOK_FRIEND_PLAYER_INFO)) == ((uint)BITSET_FACEBOOK_FRIEND_PICTURE_URL | BITSET_FACEBOOK_FRIEND_PLAYER_INFO);
    }

    /// <summary>
    /// Returns the first friend for which IsCapucine holds, or null.
    /// </summary>
    public PlayerModel GetCaroPlayerModel()
    {
        PlayerModel _friend = null;
        if (this.listFriend != null)
        {
            foreach (PlayerModel fr in this.listFriend)
            {
                if (fr.IsCapucine)
                {
                    _friend = fr;
                    break;
                }
            }
        }
        return _friend;
    }

    /// <summary>
    /// Game owners with a positive id, excluding IsCapucine. GetNoGameFriendList below takes the
    /// positive-id friends without the game.
    /// </summary>
    public List<PlayerModel> GetInGameFriendList()
    {
        List<PlayerModel> listInGameFriend = new List<PlayerModel>();
        if (listFriend != null)
        {
            foreach (PlayerModel player in listFriend)
            {
                if (player.HavePerfectManGame() && player.id > 0 && !player.IsCapucine)
                {
                    listInGameFriend.Add(player);
                }
            }
        }
        return listInGameFriend;
    }

    public List<PlayerModel> GetNoGameFriendList()
    {
        List<PlayerModel> listInGameFriend = new List<PlayerModel>();
        if (listFriend != null)
        {
            foreach (PlayerModel player in listFriend)
            {
                if (!player.HavePerfectManGame() && player.id > 0)
                {
                    listInGameFriend.Add(player);
                }
            }
        }
        return listInGameFriend;
    }

    /// <summary>
    /// Numbers both lists with one running index.
    /// </summary>
    public void DumpFriends()
    {
        List<PlayerModel> listInGameFriend = GetInGameFriendList();
        List<PlayerModel> listNoGameFriend = GetNoGameFriendList();

        Log.Print("============= FACEBOOK FRIEND LIST ===========", (int)Const.LOGIDS.SOCIAL);
        int idx = 0;
        for (int i = 0; i < listInGameFriend.Count; ++i)
        {
            Log.Print("\t[" + idx + "] fbid=" + listInGameFriend[i].idPlateform + " name='" + listInGameFriend[i].facebookName + "' (app) Linked=" + listInGameFriend[i].isFullFriend, (int)Const.LOGIDS.SOCIAL);
            ++idx;
        }
        for (int i = 0; i < listNoGameFriend.Count; ++i)
        {
            Log.Print("\t[" + idx + "] fbid=" + listNoGameFriend[i].idPlateform + " name='" + listNoGameFriend[i].facebookName + "' Linked=" + listNoGameFriend[i].isFullFriend, (int)Const.LOGIDS.SOCIAL);
            ++idx;
        }
    }

    /// <summary>
    /// Counts mission elements and pending items rather than built mail infos, so it can include
    /// gifts whose parameters failed to decode.
    /// </summary>
    public int GetTotalMailCount()
    {
        return GetMissionMailCount() + GetGiftMailCount();
    }

    /// <summary>
    /// Reads the cached mail lists and compares each date with today in DATE_FORMAT.
    /// </summary>
    public bool HasNewMails()
    {
        string todaydate = System.DateTime.Today.ToString(sPendingItemData.DATE_FORMAT);
        List<MailInfo> _mailList = GetAllMailInfos();
        for (int i = 0; i < _mailList.Count; ++i)
        {
            if (!string.IsNullOrEmpty(_mailList[i].date) && _mailList[i].date == todaydate)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Rebuilds the gift list first, then the mission list.
    /// </summary>
    public void ComputeMailInfos()
    {
        ComputeGiftMailInfoList();
        ComputeMissionMailInfoList();
    }

    /// <summary>
    /// Mission mails first, then gifts, taken from the cached lists.
    /// </summary>
    public List<MailInfo> GetAllMailInfos()
    {
        List<MailInfo> allList = new List<MailInfo>();
        allList.AddRange(GetMissionMailList());
        allList.AddRange(GetGiftMailInfoList());
        return allList;
    }

    public ElementModel FindElemMissionInMailBox(uint _id)
    {
        ElementModel elem = null;
        elem = m_ElemMissionInMailBoxlist.Find(delegate(ElementModel obj)
        {
            return (obj.id == _id);
        }
        );

        return elem;
    }

    /// <summary>
    /// No duplicate check and no mail rebuild.
    /// </summary>
    public void AddElemMissionInMailBox(ElementModel _elemMission)
    {
        if (_elemMission != null)
        {
            m_ElemMissionInMailBoxlist.Add(_elemMission);
        }
    }

    /// <summary>
    /// Removes the first element with this id and rebuilds both mail lists; the overload taking an
    /// element does not rebuild.
    /// </summary>
    public ElementModel RemoveElemMissionInMailBox(uint _id)
    {
        ElementModel elem = null;
        int index = -1;
        foreach (ElementModel _elemMission in m_ElemMissionInMailBoxlist)
        {
            index++;
            if (_elemMission.id == _id)
            {
                elem = _elemMission;
                break;
            }
        }

        if (elem != null && index >= 0)
        {
            m_ElemMissionInMailBoxlist.RemoveAt(index);
            ComputeMailInfos();
        }

        return elem;
    }

    /// <summary>
    /// Compares element ids, so a different object with the same id is also removed. The mail lists
    /// are not rebuilt.
    /// </summary>
    public void RemoveElemMissionInMailBox(ElementModel _elemMission)
    {
        if (_elemMission != null)
        {
            int index = -1;
            bool isFindElem = false;
            foreach (ElementModel _elemToDelete in m_ElemMissionInMailBoxlist)
            {
                index++;
                if (_elemToDelete.id == _elemMission.id)
                {
                    isFindElem = true;
                    break;
                }
            }

            if (isFindElem && index >= 0)
            {
                m_ElemMissionInMailBoxlist.RemoveAt(index);
            }
        }
    }

    //-------------------------------------------------------------------------
    // MISSION MAIL
    //-------------------------------------------------------------------------

    public int GetMissionMailCount()
    {
        // Counts every stored mission element, including those ComputeMissionMailInfoList skips.
        return m_ElemMissionInMailBoxlist.Count;
    }

    /// <summary>
    /// Rebuilds mission mails from the stored elements, logging and skipping elements that have no
    /// mission. The returned count sets the gift cap in ReducePendingItemSize.
    /// </summary>
    public int ComputeMissionMailInfoList()
    {
        m_MissionMailInfoList.Clear();

        foreach (ElementModel elem in m_ElemMissionInMailBoxlist)
        {
            MissionPlayerInfo _playerMission = MissionsManager.Instance.GetElemMission(elem.id);
            if (_playerMission != null)
            {
                MailInfo _mailInfo = MailInfo.CreateMailInfo(MailInfo.TYPE.MISSION, UTextManager.GetText("txt_mail_msg_elem_mission"), elem);
                _mailInfo.senderPnjVignette = _playerMission.VignettePortrait;
                GDModel.instance.GetPnjName(_playerMission.VignettePortrait, ref _mailInfo.senderPnjName);
                m_MissionMailInfoList.Add(_mailInfo);
            }
            else
            {
                Log.Error("ComputeMissionMailInfoList() Elem mission id: " + elem.id + " in mail box has no mission", (int)Const.LOGIDS.INIT);
            }
        }
        return m_MissionMailInfoList.Count;
    }

    public List<MailInfo> GetMissionMailList()
    {
        return m_MissionMailInfoList;
    }

    //-------------------------------------------------------------------------
    // GIFT MAIL
    //-------------------------------------------------------------------------

    public int GetGiftMailCount()
    {
        // Counts pending items, not built gift mails.
        return GetPendingItemCount();
    }

    public List<MailInfo> GetGiftMailInfoList()
    {
        return m_GiftMailInfoList;
    }

    /// <summary>
    /// Builds one gift mail per pending item whose parameters decode and whose item model exists;
    /// the sender is looked up among friends by the sender id in the parameters. Back-office and
    /// promo-code gifts become BACKOFFICE_GIFT sent by the main player. Item type 400 becomes
    /// ENERGY or INVITE_ENERGY with the override quantity. Other items become GIFT or INVITE_GIFT
    /// with usury, quality and dirt from the parameters.
    /// </summary>
    public void ComputeGiftMailInfoList()
    {
        m_GiftMailInfoList.Clear();

        int pendingItemCount = GetPendingItemCount();

        for (int i = 0; i < pendingItemCount; ++i)
        {
            sPendingItemData data = GetPendingItem(i);
            if (string.Empty != data.uuid)  // could be deleted !
            {
                CGiftParam param = data.GetGiftParam();

                if (param != null)
                {
                    PlayerModel senderPlayer = GetAnyFacebookFriend(param.m_giftSenderFBId);

                    ItemModel itemModel = ItemModel.GetItemModel(param.m_giftItemModelId);

                    if (itemModel != null)
                    {
                        MailInfo.TYPE mailInfoType;
                        string giftText;

                        ElementModel elemModel = new ElementModel(0, itemModel, Element.DEFAULT_POS, "front1", 0, ElementModel.ElemState.NORMAL);

                        if (data.originType == sPendingItemData.OriginType.BACKOFFICEGIFT)
                        {
                            // Back office
                            mailInfoType = MailInfo.TYPE.BACKOFFICE_GIFT;
                            senderPlayer = Main.Instance.Player; // Overwrite sender join to the mail box
                        }
                        else if (data.originType == sPendingItemData.OriginType.PROMOCODE)
                        {
                            // Back office
                            mailInfoType = MailInfo.TYPE.BACKOFFICE_GIFT;
                            senderPlayer = Main.Instance.Player; // Overwrite sender join to the mail box
                        }
                        else if (itemModel.itemTypeId == 400)
                        {
                            // love or money
                            mailInfoType = (data.originType == sPendingItemData.OriginType.INVITE) ? MailInfo.TYPE.INVITE_ENERGY : MailInfo.TYPE.ENERGY;
                        }
                        else
                        {
                            // Normal
                            mailInfoType = (data.originType == sPendingItemData.OriginType.INVITE) ? MailInfo.TYPE.INVITE_GIFT : MailInfo.TYPE.GIFT;
                            elemModel.SetUsury((uint)param.m_giftUsury, Main.Instance.UsuryTime, false);
                            elemModel.SetQualityMax((uint)param.m_giftQuality);
                            elemModel.SetDirt(param.m_giftDirt, Main.Instance.DirtTime);
                        }

                        if (itemModel.itemTypeId == 400)
                        {
                            if (param.m_overrideQuantity > 0)
                            {
                                elemModel.itemModel.GainValue = param.m_overrideQuantity;
                            }
                        }

                        if (data.originType == sPendingItemData.OriginType.INVITE)
                        {
                            giftText = UTextManager.GetText("txt_item_invite_gift");
                        }
                        else
                        {
                            giftText = UTextManager.GetText("txt_item_gift");
                        }

                        MailInfo _mailInfo = MailInfo.CreateMailInfo(mailInfoType, giftText, elemModel, param.m_isLoveBox, param.m_isLoveBoxOpened, data.uuid);

                        _mailInfo.senderPlayerModel = senderPlayer;
                        _mailInfo.date = param.m_date;
                        _mailInfo.isGiftBack = param.m_isGiftBack;
                        _mailInfo.overrideQuantity = param.m_overrideQuantity;
                        m_GiftMailInfoList.Add(_mailInfo);
                    }
                    else
                    {
                        Log.Error("ComputeGiftMailInfoList(): Failed to create gift item : " + data.ToString(), (int)Const.LOGIDS.SOCIAL);
                    }
                }
                else
                {
                    Log.Error("ComputeGiftMailInfoList(): failed to decode gift parameters : " + data.ToString(), (int)Const.LOGIDS.SOCIAL);
                }
            }
        }
    }

    /// <summary>
    /// Waste is available when some remains or when a refill is allowed, meaning no refill yet or
    /// more than a day since the last one. For IsCapucine during the tutorial, a refill is blocked
    /// unless nothing remains and a refill already happened; with nothing remaining and no refill
    /// yet, waste is enabled directly.
    /// </summary>
    public bool IsVisitWaste()
    {
        bool enableRemainingFriendWaste = remainingFriendWaste > 0;
        bool isRefreshWastePossible = true;

        //The last time I came, the waste were restarted.
        if (IsCapucine && Main.Instance.Player.IsTutorial())   //You can't refresh before you finish tuto
        {
            isRefreshWastePossible = false;
            if (remainingFriendWaste == 0)
            {
                if (lastAddFriendWasteTime == 0)    //After tutorial.
                {
                    enableRemainingFriendWaste = true;
                }
                else
                {
                    isRefreshWastePossible = true;
                }
            }
        }
        if (isRefreshWastePossible && (lastAddFriendWasteTime == 0 || lastAddFriendWasteTime + Const.SECONDS_PER_DAY < Main.Instance.ActualTime))
        {
            enableRemainingFriendWaste = true;
        }

        return enableRemainingFriendWaste;
    }

    /// <summary>
    /// Adds or replaces the entry for this type; a null dictionary is left alone.
    /// </summary>
    public void SetCurrentClothesSets(ItemModel.ItemType _type, uint _itemId)
    {
        if (currentClothesSets != null)
        {
            uint _uItemType = (uint)_type;
            if (!currentClothesSets.ContainsKey(_uItemType))
            {
                currentClothesSets.Add(_uItemType, _itemId);
            }
            else
            {
                currentClothesSets[_uItemType] = _itemId;
            }
        }
    }

    //-------------------------------------------------------------------------

    public void SetCleanFriendLoveGain( int _cleanFriendPlace_LoveGain_Count )
    {
        m_cleanFriendPlace_LoveGain_Count = _cleanFriendPlace_LoveGain_Count;
    }

    public void SetCleanFriendLoveGainTimeStamp( double _cleanFriendPlace_FinalGain_TimeStamp )
    {
        m_cleanFriendPlace_FinalGain_TimeStamp = _cleanFriendPlace_FinalGain_TimeStamp;
    }

    /// <summary>
    /// Stamps now, raises the daily count by one up to friend_CleanGainLoveMax and grants the
    /// difference, so once the cap is reached the gain is 0. Example: with a cap of 5 and a count
    /// of 5, the gain is 0. Without a character, the LovePoints setter applies the gain and drops
    /// hidden love.
    /// </summary>
    public int AddCleanFriendLoveGain(Element _waste)
    {
        m_cleanFriendPlace_FinalGain_TimeStamp = Main.Instance.ActualTime;

        //add love point
        int oldGainCount = m_cleanFriendPlace_LoveGain_Count;
        m_cleanFriendPlace_LoveGain_Count++;
        m_cleanFriendPlace_LoveGain_Count = Math.Min(m_cleanFriendPlace_LoveGain_Count, gdModel.friend_CleanGainLoveMax);
        int loveGain = m_cleanFriendPlace_LoveGain_Count - oldGainCount;

        if (perfectMan != null)
        {
            perfectMan.PopGains(new Const.SGainInfo(Const.GAINFROM.CLEAN_FRIEND_PLACE), CharacterConstants.TYPE_GAINS.LOVE_POINTS, loveGain, false, false, true, _waste.worldPosition);
        }
        else
        {
            LovePoints += loveGain;
        }

        return loveGain;
    }

    /// <summary>
    /// Resets the count when the last gain fell on another calendar day, comparing year and day of
    /// year, so this query also changes state.
    /// </summary>
    public bool IsCleanFriendLoveGainPossible()
    {
        DateTime lastCleanDate = Utils.UnixTimeStampToDateTime(m_cleanFriendPlace_FinalGain_TimeStamp);
        DateTime todayDate = Utils.UnixTimeStampToDateTime(Main.Instance.ActualTime);

        if (lastCleanDate.Year != todayDate.Year || lastCleanDate.DayOfYear != todayDate.DayOfYear)
        {
            m_cleanFriendPlace_LoveGain_Count = 0;
        }

        return m_cleanFriendPlace_LoveGain_Count < gdModel.friend_CleanGainLoveMax;
    }

    public int GetCleanFriendLoveGainCount()
    {
        return m_cleanFriendPlace_LoveGain_Count;
    }
    /// <summary>
    /// Clears the daily cap and logs it for any player, not only the main one.
    /// </summary>
    public void GDResetCleanFriendLoveGain()
    {
        m_cleanFriendPlace_LoveGain_Count = 0;
        m_cleanFriendPlace_FinalGain_TimeStamp = 0.0;

        ActionLoggerManager.instance.AddAction(new GDForceWasteLoveLog());
    }

    //-------------------------------------------------------------------------
    // Get Infos

    public delegate void CallBackGetFriendInfos(PlayerModel _friend, bool _success, string _errStr);
    /// <summary>
    /// Needs a callback; players with id 0 or without the game fail at once through it. An unlinked
    /// friend is linked first, while a linked one goes straight to the data request with itself as
    /// the only result. The friend data request reports success only when a grid comes back.
    /// </summary>
    public bool GetFriendInfos(CallBackGetFriendInfos _onResult)
    {
        if (_onResult == null)
        {
            return false;
        }

        if (this.id == 0)
        {
            _onResult(this, false, "Can't get info for player id 0");
            return false;
        }

        if (!this.possessApp)
        {
            _onResult(this, false, "Not a MPM player");
            return false;
        }

        Log.Print("GetFriendInfos for " + this.facebookName + " fbid=" + this.idPlateform, -1);

        Main.CallBackFriendError OnError = delegate(int _errorType, int _errorCode, object _param)
        {
            string _errStr = Utils.GetErrorString(_errorType, _errorCode, _param);

            Log.Error("\tFailed to link friend " + this.facebookName + " fbid=" + this.idPlateform + " error=" + _errStr, -1);

            _onResult(this, false, _errStr);
        };
        Main.CallBackFriend OnResult = delegate(List<PlayerModel> _friendList, object _param)
        {
            // Only the first returned player is used.
            PlayerModel friendLinked = _friendList[0];

            // find grid
            Main.CallBackSceneLoadingEnd OnGridResult = delegate(GridModel _grid)
            {
                if (_grid == null)
                {
                    Log.Error("\tFailed to get infos for friend " + friendLinked.facebookName + " fbid=" + friendLinked.idPlateform, -1);
                    _onResult(friendLinked, false, "Failed to get player infos");
                }
                else
                {
                    Log.Print("\tSuccess to get infos for friend " + friendLinked.facebookName + " fbid=" + friendLinked.idPlateform, -1);
                    _onResult(friendLinked, true, string.Empty);
                }
            };
            Log.Print("\tRequesting data for friend " + friendLinked.facebookName + " fbid=" + friendLinked.idPlateform + " ... ", -1);
            WSRequestDataPlayer rdp = new WSRequestDataPlayer(friendLinked, "game/player/friend/" + friendLinked.id, WSRequestDataPlayer.DataType.GET_FRIEND_INFO, OnGridResult, OnError);
        };

        if (!this.isFullFriend)
        {
            Log.Print("\tlinking friend " + this.facebookName + " fbid=" + this.idPlateform + " ... ", -1);
            WSRequestLinkFriend wsrLink = new WSRequestLinkFriend(this, null, OnResult, OnError);
            wsrLink.PostRequest();
        }
        else
        {
            List<PlayerModel> _dummyList = new List<PlayerModel>();
            _dummyList.Add(this);
            OnResult(_dummyList, null);
        }

        return true;
    }

    public void DumpInfos()
    {
        Log.Print("Get friend info for name=" + this.facebookName, -1);
        Log.Print("\tMPM id=" + this.id, -1);
        Log.Print("\tname=" + this.perfectManName, -1);
        Log.Print("\tFacebook id=" + this.idPlateform, -1);
        Log.Print("\tLevel=" + this.level, -1);
        Log.Print("\tLast connextion date=" + this.lastConnectionDate, -1);
        Log.Print("\tlast Time Gift=" + Utils.UnixTimeStampToDateTime(this.lastTimeGift).ToShortDateString(), -1);
    }

    /// <summary>
    /// Counts one cleaned piece; the remaining count has no floor.
    /// </summary>
    public void CleanFriendWaste()
    {
        --remainingFriendWaste;
        ++cleanedFriendWaste;
    }

    /// <summary>
    /// Reads the TUTORIAL bit, so a disabled TUTORIAL type reads as not in tutorial.
    /// </summary>
    public bool IsTutorial()
    {
        return GetState(PMState.TYPE.TUTORIAL);
    }

    /// <summary>
    /// MPM is the default for new players; SetPlayerFacebookID switches to FACEBOOK.
    /// </summary>
    public enum PlateformFromType
    {
        MPM,
        FACEBOOK
    }
}
