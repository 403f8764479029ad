using System;
using UnityEngine;

public class HoneyTracksUtil
{
    private const string SUBSPACE_DEFAULT = "Facebook";
    private const string SUBSPACE_FACEBOOK = "Facebook";
    private const string SUBSPACE_MOBILE_IPHONE = "iPhone";
    private const string SUBSPACE_MOBILE_IPAD = "iPad";
    private const string SUBSPACE_MOBILE_ANDROID_PHONE = "AndroidPhone";
    private const string SUBSPACE_MOBILE_ANDROID_TABLET = "AndroidTablet";

    private const long AUTOCOMMIT_PERIOD = 3;

    // constantes for honeytracks
    private static string DEFAULT_MARKETING_CAMPAIGN = "live";
    private static string DEFAULT_LANDING_PAGE = "home";

    public static string category_Energy = "Energy Boost";
    public static string category_LovePotion = "Love Potion";
    public static string category_SkillBoosts = "Skill Boosts";

    public static string PARAM_PLAYER_LEVEL = "{PLAYER_LEVEL}";
    public static string PARAM_PLAYER_FACEBBOKID = "{PLAYER_FACEBOOK_ID}";

    private const string TAG_ENERGY_BAR_RECEIVED = "EnergyReceived";
    private const string TAG_ENERGY_BAR_SPENT = "EnergySpent";
    private const string TAG_XP_RECEIVED = "XPReceived";
    private const float percentRevenueMinusFee = 0.70f;

    private static string[] m_SpecialCategories = { category_Energy, category_LovePotion, category_SkillBoosts };

    private static string[] m_CtxInfoList = new string[3];

    protected static HoneyTracks.Tracking m_ht = null;
    protected static HoneyTracks.Config m_htConfig = new HoneyTracks.Config();

    public enum ACTION_TYPE
    {
        RECEIVED,
        SPENT,
    };

    public enum CTXINFO
    {
        FROM_MISSION,
        FROM_ACTIVITY,
        FROM_SCENARIO,
        NB_MAX
    };

    public enum MISSION
    {
        STARTED,
        DECLINED,
        FAILED,
        FINISHED,
    };


    private static string[] MissionStatesString =
    {
        "Started",
        "Declined",
        "Failed",
        "Finished"
    };

    private static string[] InappPosString =
    {
        "",
        "First",
        "Second",
        "Third",
        "Other"
    };

    public static string FUNNEL_BEGIN_LOADING = "Loading Screen Start";
    public static string FUNNEL_END_LOADING = "Loading Screen Finish";
    public static string FUNNEL_CHARACTER_CREATION = "Character Creation";
    public static string FUNNEL_CHARACTER_NAME = "Character Name";

    public static void Init()
    {
        if (m_ht != null)
        {
            return;
        }
        m_htConfig.ApiKey = WSConst.HONEYTRACKS_API_KEY;
        m_htConfig.Language = LocaleHelper.GetLocale();
        m_htConfig.UniqueCustomerIdentifier = Main.Instance.AuthenticatedUserId;
        m_htConfig.Space = MobileSubSpace();
        m_htConfig.AutoCommitCycle = AUTOCOMMIT_PERIOD;

        Log.Print(string.Format("HoneyTracksTracker Config: language={0} uniqueCustomerIdentifier={1} space={2}", m_htConfig.Language, m_htConfig.UniqueCustomerIdentifier, m_htConfig.Space), Log.Channel.HONEY_TRACKS);
        m_ht = HoneyTracks.Tracking.Create(m_htConfig);
    }

    public static void ClearContextInfo(CTXINFO ctx)
    {
        m_CtxInfoList[(int)ctx] = null;
    }

    public static void SetContextInfo(CTXINFO ctx, string data)
    {
        ClearContextInfo();
        m_CtxInfoList[(int)ctx] = data;
    }

    public static void ClearContextInfo()
    {
        for (int i = 0; i < (int)CTXINFO.NB_MAX; ++i)
        {
            m_CtxInfoList[i] = null;
        }
    }

    public static string GetCurrentMission()
    {
        int missionid = -1;
        if (!string.IsNullOrEmpty(m_CtxInfoList[(int)CTXINFO.FROM_MISSION]))
        {
            Int32.TryParse(m_CtxInfoList[(int)CTXINFO.FROM_MISSION], out missionid);
            if (missionid >= 0)
            {
                return missionid.ToString();
            }
        }

        return missionid.ToString();
    }

    public static int GetCurrentMissionId()
    {
        int missionid = -1;
        if (!string.IsNullOrEmpty(m_CtxInfoList[(int)CTXINFO.FROM_MISSION]))
        {
            Int32.TryParse(m_CtxInfoList[(int)CTXINFO.FROM_MISSION], out missionid);
            if (missionid >= 0)
            {
                return missionid;
            }
        }

        return missionid;
    }

    public static string GetCurrentActivity()
    {
        int activityid = -1;
        if (!string.IsNullOrEmpty(m_CtxInfoList[(int)CTXINFO.FROM_ACTIVITY]))
        {
            Int32.TryParse(m_CtxInfoList[(int)CTXINFO.FROM_ACTIVITY], out activityid);
            if (activityid >= 0)
            {
                return activityid.ToString() + "_" + ActivityModel.GetActivityModel((uint)activityid).getDebugName();
            }
        }

        return activityid.ToString();
    }

    public static int GetCurrentActivityId()
    {
        int activityid = -1;
        if (!string.IsNullOrEmpty(m_CtxInfoList[(int)CTXINFO.FROM_ACTIVITY]))
        {
            Int32.TryParse(m_CtxInfoList[(int)CTXINFO.FROM_ACTIVITY], out activityid);
            if (activityid >= 0)
            {
                return activityid;
            }
        }

        return activityid;
    }

    public static bool IsTrue(string booleanString)
    {
        if (string.IsNullOrEmpty(booleanString))
        {
            return false;
        }
        return booleanString == "1" || booleanString.ToLower() == "true";
    }

    public static string GetHoneyTrackItemName(uint _itemModelId)
    {
        ItemModel itemmodel = ItemModel.GetItemModel(_itemModelId);

        if (itemmodel == null)
        {
            return _itemModelId.ToString() + "_unknown";
        }

        return _itemModelId.ToString() + "_" + itemmodel.getDebugName();
    }

    public static bool IsHoneyTrackSpecialCategoryName(string _categoryName)
    {
        foreach (string sp in m_SpecialCategories)
        {
            if (sp == _categoryName)
            {
                return true;
            }
        }
        return false;
    }

    public static string GetHoneyTrackItemCategoryName(uint _itemModelId)
    {
        ItemModel itemmodel = ItemModel.GetItemModel(_itemModelId);

        if (itemmodel != null)
        {
            if (itemmodel.energyPercent != 0)
                return category_Energy;

            if (itemmodel.boost_inlove)
                return category_LovePotion;

            if (itemmodel.boost_factor > 1)
                return category_SkillBoosts;

            return "Category " + ((ItemModel.ItemType)itemmodel.itemTypeId).ToString();
        }
        else
        {
            return "Category unknown for itemid " + _itemModelId.ToString();
        }
    }

    public static string GetHoneyTrackSkillName(GDConst.SKILLS skill)
    {
        return GDConst.skillsDescriptionHoneyTracks[(int)skill];
    }

    private static string ConvertParam(string param)
    {
        if (string.IsNullOrEmpty(param))
        {
            return string.Empty;
        }

        if (param == PARAM_PLAYER_LEVEL)
        {
            return Main.Instance.Player.level.ToString();
        }

        if (param == PARAM_PLAYER_FACEBBOKID)
        {
            return Main.Instance.Player.GetPlayerFacebookID();
        }

        return param;
    }

    private static int SafeParseInt(string str)
    {
        int val = -1;
        if (!Int32.TryParse(str, out val))
        {
            return -1;
        }

        return val;
    }


    // ---------------------------------------------------------------------
    public static void SetGauge(GDConst.GAUGES gaugeIndex, int oldValue, int gaugeValue, float gameTime)
    {
        if (oldValue == gaugeValue) { return; }

        int diff = gaugeValue - oldValue;

        switch (gaugeIndex)
        {
            case GDConst.GAUGES.HAPPINESS:
                {
                    if (diff < 0)
                    {
                        return;
                    }
                    else if (GetCurrentActivityId() > 0)
                    {
                        HappynessBarReceived_Actions(GetCurrentActivity(), diff);
                    }
                }
                break;
            case GDConst.GAUGES.ENERGY:
                {
                    HoneyTracksUtil.WalletBalance(Const.TYPE_CURRENCY.ENERGY, gaugeValue);

                    if (diff < 0)
                    {
                        if (GetCurrentActivityId() > 0)
                        {
                            HoneyTracksUtil.EnergyBarSpent_Action(GetCurrentActivity(), diff);
                        }
                        else if (GetCurrentMissionId() > 0)
                        {
                            HoneyTracksUtil.EnergyBarSpent_Mission(GetCurrentMission(), diff);
                        }
                        else
                        {
                            HoneyTracksUtil.EnergyBarSpent_Other("?", diff);
                        }

                    }
                    else if (gameTime > 0.0f)
                    {
                        HoneyTracksUtil.EnergyBarReceived_Offline(PARAM_PLAYER_LEVEL, diff);
                    }
                    else if (GetCurrentActivityId() == (int)WSConst.ACTIVITY_TYPE.SLEEP)
                    {
                        HoneyTracksUtil.EnergyBarReceived_Sleeping(PARAM_PLAYER_LEVEL, diff);
                    }
                    else if (GetCurrentMissionId() > 0)
                    {
                        HoneyTracksUtil.EnergyBarReceived_Mission(diff);
                    }
                    else
                    {
                        HoneyTracksUtil.EnergyBarReceived_Others("?", diff);
                    }
                }
                break;
            case GDConst.GAUGES.HUNGER:
                {
                }
                break;
            case GDConst.GAUGES.SICKNESS:
                {
                }
                break;
            case GDConst.GAUGES.CLEANNESS:
                {
                }
                break;
        }
    }


    // ---------------------------------------------------------------------
    // ---------------------------------------------------------------------
    // ---------------------------------------------------------------------
    public static void PopGains(Const.SGainInfo gainInfo, CharacterConstants.TYPE_GAINS gainType, int toAdd, bool isBoost)
    {
        switch (gainInfo.from)
        {
            case Const.GAINFROM.POP_QUEUE:
                {
                    // do nothing because we don't know the root
                }
                break;

            case Const.GAINFROM.PLAYER_NEW_LEVEL:
                {
                    Skill_LevelUp(gainType, gainInfo.param1, HoneyTracksUtil.PARAM_PLAYER_LEVEL, toAdd);

                    HoneyTracksUtil.CurrencyReceived_LevelUp(gainType, PARAM_PLAYER_LEVEL, toAdd);
                    if (gainType == CharacterConstants.TYPE_GAINS.MOOD_MORE)
                        HoneyTracksUtil.HappynessBarReceived_LevelUp(toAdd);
                }
                break;

            case Const.GAINFROM.IMPROVE_SKILL_NORMAL:
            case Const.GAINFROM.IMPROVE_SKILL_BOOST:
                {
                    HoneyTracksUtil.Skill_Points(gainInfo.param1, HoneyTracksUtil.PARAM_PLAYER_LEVEL, toAdd);

                    if (HoneyTracksUtil.IsTrue(gainInfo.param2) == true)
                    {
                        HoneyTracksUtil.Skill_Mission(gainInfo.param1, HoneyTracksUtil.PARAM_PLAYER_LEVEL, toAdd);
                    }
                    else
                    {
                        HoneyTracksUtil.Skill_Action(gainInfo.param1, HoneyTracksUtil.PARAM_PLAYER_LEVEL, toAdd);
                    }
                }
                break;

            case Const.GAINFROM.ADD_XP_CONSEQUENCE:
                {
                    if (gainInfo.param1 == "ACTIVITY")
                    {
                        HoneyTracksUtil.XPReceived_Action(HoneyTracksUtil.GetCurrentActivity(), toAdd);
                    }
                    else
                    {
                        HoneyTracksUtil.XPReceived_Mission(HoneyTracksUtil.GetCurrentMission(), HoneyTracksUtil.PARAM_PLAYER_LEVEL, toAdd);
                    }
                }
                break;

            case Const.GAINFROM.REMOVE_DISASTER_ALONE:
                {
                    HoneyTracksUtil.XPReceived_HandleCatastrophe(gainInfo.param1, toAdd);
                }
                break;

            case Const.GAINFROM.POPUP_ENERGY:
                {
                    HoneyTracksUtil.CurrencySpent_EnergyDrinks(gainType, gainInfo.param1, toAdd);
                }
                break;

            case Const.GAINFROM.EAT:
                {
                    HoneyTracksUtil.EnergyBarReceived_Food(gainInfo.param1, toAdd);
                }
                break;

            case Const.GAINFROM.POPUP_EARN_CURRENCY:
                {
                    if (gainInfo.param1 == "DAILYREWARD")
                    {
                    }
                    else if (gainInfo.param1 == "GIFT")
                    {
                        if (gainType == CharacterConstants.TYPE_GAINS.ENERGY)
                            HoneyTracksUtil.EnergyBarReceived_FriendGift(toAdd);
                        else if (isVirtualCurrency(gainType))
                            HoneyTracksUtil.CurrencyReceived_FriendGift(gainType, toAdd);
                        else if (isSkill(gainType))
                        {
                            GDConst.SKILLS s = PlayerModel.getSkillFromGain(gainType);

                            HoneyTracksUtil.Skill_Points(GetHoneyTrackSkillName(s), HoneyTracksUtil.PARAM_PLAYER_LEVEL, toAdd);
                        }
                    }
                }
                break;

            case Const.GAINFROM.AMBULANCE:
                {
                }
                break;
            case Const.GAINFROM.DOCTOR:
                {
                    HoneyTracksUtil.CurrencySpent_OtherFeatures(gainType, "call doctor", toAdd);
                }
                break;

            case Const.GAINFROM.BUY_PRODUCT:
                {

                }
                break;

            case Const.GAINFROM.SELLING:
                {
                    HoneyTracksUtil.CurrencyReceived_SellingItem(gainType, gainInfo.param1, gainInfo.param2, toAdd);
                }
                break;

            case Const.GAINFROM.GAIN_BACKOFFICE_GIFT:
                {
                    HoneyTracksUtil.CurrencyReceived_VisitFriend(gainType, toAdd);
                    if (gainType == CharacterConstants.TYPE_GAINS.MOOD_MORE)
                        HoneyTracksUtil.HappynessBarReceived_FriendGift(toAdd);
                }
                break;

            case Const.GAINFROM.CONSUME_MONEY:
                {
                }
                break;

            case Const.GAINFROM.CLEAN_FRIEND_PLACE:
                {
                    CurrencyReceived_VisitFriend(gainType, toAdd);
                }
                break;

            case Const.GAINFROM.MONEY_CONSEQUENCE:
                {
                    if (gainInfo.param1 == "MISSION") // param1, [MISSION]
                    {
                        CurrencyReceived_Mission(gainType, GetCurrentMission(), toAdd);
                    }
                }
                break;

            case Const.GAINFROM.LOVE_POINT_CONSEQUENCE:
                {
                    if (gainInfo.param1 == "MISSION") // param1, [MISSION]
                    {
                        CurrencyReceived_Mission(gainType, GetCurrentMission(), toAdd);
                    }
                }
                break;

            case Const.GAINFROM.NATURE_BONUS:
                {
                    CurrencyReceived_OtherFeatures(gainType, "bonus nature", toAdd);
                    if (gainType == CharacterConstants.TYPE_GAINS.ENERGY)
                        EnergyBarReceived_Others("bonus nature", toAdd);
                }
                break;

            case Const.GAINFROM.NATURE_BONUS_EXTRA:
                {
                    CurrencyReceived_OtherFeatures(gainType, "bonus nature extra", toAdd);
                    if (gainType == CharacterConstants.TYPE_GAINS.ENERGY)
                        EnergyBarReceived_Others("bonus nature extra", toAdd);
                }
                break;

            case Const.GAINFROM.DISASTER_RESCUE:
                {
                    CurrencySpent_SolveCatastrophe(gainType, gainInfo.param1, toAdd);
                }
                break;

            case Const.GAINFROM.FINISH_BUILD_ROOM:
                {
                    CurrencySpent_SpeedUpAction(gainType, "house expansion", toAdd);
                }
                break;
        }
    }


	public static void OpenPopup(string typePopup, params object[] parameters)
	{
        if (typePopup == "popup_buy_wardrobe")
        {
            UIShop("Fashion");
        }
        else if (typePopup == "popup_feeding")
        {
            UIShop("Market");
        }
        else if (typePopup == "popup_build_shop")
        {
            UIShop("Building");
        }
        else if (typePopup == "popup_furnitures_shop")
        {
            UIShop("Furniture");
        }
        else if (typePopup == "popup_buy_hair")
        {
            UIShop("Hair Stylist");
        }
        else if (typePopup == "popup_buy_surgery")
        {
            UIShop("Plastic surgery");
        }
    }
	

    public static void ClosePopup(string typePopup)
    {

    }

    // ---------------------------------------------------------------------
    // Triggered when a player purchases a virtual currency.
    //
    // _VirtualCurrencyAmount Amount of virtual currency in the transaction.
    // _VirtualCurrencyName Name of virtual currency type.
    // _PaymentType Describes whether the transaction was made via Facebook credits, real cash, or other payment
    // _Revenue Real money revenue derived from this transaction, in _RevenueCurrency units.
    // _Payout Publisher share of the revenue. If _PayoutCurrency is not specified, the _Payout is assumed to be in _RevenueCurrency units.
    // _IsFreeAction Indicates that the transaction does not incur actual / vitual monetary exchange, and is thus effectively a free gift.
    //
    private static void TrackVirtualCurrencyPurchase(string _VirtualCurrencyName, float _VirtualCurrencyAmount, string _PaymentType, float _Revenue, string _RevenueCurrency, float _Payout, string _PayoutCurrency = null, bool _IsFreeAction = false)
    {
        _PaymentType = ConvertParam(_PaymentType);
        _RevenueCurrency = ConvertParam(_RevenueCurrency);
        _PayoutCurrency = ConvertParam(_PayoutCurrency);

        string msg = _VirtualCurrencyAmount + "|" + _VirtualCurrencyName + "|" + _PaymentType + "|" + _Revenue + "|" + _RevenueCurrency + "|" + _Payout + "|" + _PayoutCurrency + "|" + (_IsFreeAction ? "true" : "false");

        if (m_ht != null)
        {
            Log.Print(string.Format("HoneyTracksTracker TrackVirtualCurrencyPurchase: virtualCurrencyName={0} virtualCurrencyAmount={1} " + "paymentType={2} revenue={3} revenueCurrency={4} payout={5} payoutCurrency={6} "
                              + "isFreeAction={7} ", _VirtualCurrencyName, _VirtualCurrencyAmount, _PaymentType, _Revenue, _RevenueCurrency, _Payout, _PayoutCurrency, _IsFreeAction), Log.Channel.HONEY_TRACKS);
            m_ht.TrackVirtualCurrencyPurchase((double)(_VirtualCurrencyAmount), _VirtualCurrencyName, _PaymentType, (double)(_Revenue), _RevenueCurrency, (double)(_Payout), _PayoutCurrency);
        }
        else
        {
            Log.Error("HoneyTracksTracker TrackVirtualCurrencyPurchase FAILED", Log.Channel.HONEY_TRACKS);
        }
    }

    private static void TrackVirtualCurrencyChargeback(string _VirtualCurrencyName, float _VirtualCurrencyAmount, string _PaymentType, float _Revenue, string _RevenueCurrency, float _Payout, string _PayoutCurrency)
    {
        _PaymentType = ConvertParam(_PaymentType);
        _RevenueCurrency = ConvertParam(_RevenueCurrency);
        _PayoutCurrency = ConvertParam(_PayoutCurrency);

        if (_VirtualCurrencyAmount < 0)
            _VirtualCurrencyAmount = Math.Abs(_VirtualCurrencyAmount);

        if (_Revenue < 0)
            _Revenue = Math.Abs(_Revenue);

        if (_Payout < 0)
            _Payout = Math.Abs(_Payout);

        string msg = _VirtualCurrencyAmount + "|" + _VirtualCurrencyName + "|" + _PaymentType + "|" + _Revenue + "|" + _RevenueCurrency + "|" + _Payout + "|" + _PayoutCurrency;

        if (m_ht != null)
        {
            Log.Print(string.Format("HoneyTracksTracker TrackVirtualCurrencyChargeback: virtualCurrencyName={0} virtualCurrencyAmount={1} " + "paymentType={2} revenue={3} revenueCurrency={4} payout={5} payoutCurrency={6} "
                            , _VirtualCurrencyName, _VirtualCurrencyAmount, _PaymentType, _Revenue, _RevenueCurrency, _Payout, _PayoutCurrency), Log.Channel.HONEY_TRACKS);
            m_ht.TrackVirtualCurrencyChargeback((double)(_VirtualCurrencyAmount), _VirtualCurrencyName, _PaymentType, (double)(_Revenue), _RevenueCurrency, (double)(_Payout), _PayoutCurrency);
        }
        else
        {
            Log.Error("HoneyTracksTracker TrackVirtualCurrencyChargeback FAILED", Log.Channel.HONEY_TRACKS);
        }
    }


    // ---------------------------------------------------------------------
    // Triggers a login event
    //
    private static void TrackLogin()
    {
        string msg = string.Empty;

        if (m_ht != null)
        {
            Log.Print(string.Format("HoneyTracksTracker TrackLogin"), Log.Channel.HONEY_TRACKS);
            m_ht.TrackLogin();
        }
        else
        {
            Log.Error("HoneyTracksTracker TrackLogin FAILED", Log.Channel.HONEY_TRACKS);
        }
    }

    // ---------------------------------------------------------------------
    // Triggers a logout event
    //
    private static void TrackLogout()
    {
        string msg = string.Empty;

        if (m_ht != null)
        {
            Log.Print(string.Format("HoneyTracksTracker TrackLogout"), Log.Channel.HONEY_TRACKS);
            m_ht.TrackLogout();
        }
        else
        {
            Log.Error("HoneyTracksTracker TrackLogout FAILED", Log.Channel.HONEY_TRACKS);
        }
    }

    // ---------------------------------------------------------------------
    // Tracks user registration events such as signup and other types of
    // registration. Useful for both in-product as well as social signups for
    // linkage of marketing registration campaigns and in-product behavior.
    //
    // _MarketingIdentifier Marketing data associated with this registration event
    // _LandingPage Referring landing page, useful for in-product and social network registrations
    //
    private static void TrackSignup(string _MarketingIdentifier, string _LandingPage)
    {
        string msg = _MarketingIdentifier + "|" + _LandingPage;

        if (m_ht != null)
        {
            Log.Print(string.Format("HoneyTracksTracker TrackSignup: marketingIdentifier={0} landingPage={1}", _MarketingIdentifier, _LandingPage), Log.Channel.HONEY_TRACKS);
            m_ht.TrackSignup(_MarketingIdentifier, _LandingPage);
        }
        else
        {
            Log.Error("HoneyTracksTracker TrackSignup FAILED", Log.Channel.HONEY_TRACKS);
        }
    }

    // _gender Gender string, "male" or "female"
    //
    private static void TrackUserGender(string _gender)
    {
        if (_gender != "male" && _gender != "female")
        {
            Log.Error("TrackUserGender param should be male or female", Log.Channel.HONEY_TRACKS);
            return;
        }

        string msg = _gender;

        if (m_ht != null)
        {
            Log.Print("HoneyTracksTracker TrackUserGender: " + _gender, Log.Channel.HONEY_TRACKS);
            m_ht.TrackUserGender(_gender);
        }
        else
        {
            Log.Error("HoneyTracksTracker TrackUserGender FAILED", Log.Channel.HONEY_TRACKS);
        }
    }

    // _birthYear Year of birth, e.g. "1970"
    //
    private static void TrackUserBirthyear(int _birthYear)
    {
        string msg = _birthYear.ToString();

        if (m_ht != null)
        {
            Log.Print("HoneyTracksTracker TrackUserBirthyear: " + _birthYear, Log.Channel.HONEY_TRACKS);
            m_ht.TrackUserBirthyear(_birthYear);
        }
        else
        {
            Log.Error("HoneyTracksTracker TrackUserBirthyear FAILED", Log.Channel.HONEY_TRACKS);
        }
    }


    // ---------------------------------------------------------------------
    // Tracks the level up event.
    //
    // _Level The character in-game level.
    //
    private static void TrackLevelUp(string _Level)
    {
        string msg = _Level;

        if (m_ht != null)
        {
            int lvl = Utils.GetInt32(_Level, 0);
            Log.Print("HoneyTracksTracker TrackLevelUp: " + lvl, Log.Channel.HONEY_TRACKS);
            m_ht.TrackLevelup(lvl);
        }
        else
        {
            Log.Error("HoneyTracksTracker TrackLevelup FAILED", Log.Channel.HONEY_TRACKS);
        }
    }


    // ---------------------------------------------------------------------
    // Triggered when a player spends a conventional or virtual currency in
    // the game, e.g. to start a quest.
    //
    // _FeatureType The type of feature the player used.
    // _FeatureSubType The type of feature subtype the player used.
    // _FeatureSubSubType The type of feature subtype level 3 the player used.
    // _GameCurrency Game currency amount, only logged.
    // _Quantity The increase / decrease in the count or quantity of this feature since the last snapshot post.
    //
    private static void TrackFeatureUsage(string _FeatureType, string _FeatureSubType, string _FeatureSubSubType, int _GameCurrency = 0, int _Quantity = 1)
    {
        _FeatureType = ConvertParam(_FeatureType);
        _FeatureSubType = ConvertParam(_FeatureSubType);
        _FeatureSubSubType = ConvertParam(_FeatureSubSubType);
        if (_Quantity <= 0)
            _Quantity = 1;

        string msg = _FeatureType + "|" + _FeatureSubType + "|" + _FeatureSubSubType + "|[" + _GameCurrency + "]|" + _Quantity;

        if (m_ht != null)
        {
            Log.Print(string.Format("HoneyTracksTracker TrackFeatureUsage: type={0} subType={1} subSubType={2} currency={3} quantity={4}", _FeatureType, _FeatureSubType, _FeatureSubSubType, _GameCurrency, _Quantity), Log.Channel.HONEY_TRACKS);
            m_ht.TrackFeatureUsage(_FeatureType, _FeatureSubType, _FeatureSubSubType, new HoneyTracks.GameCurrency(), _Quantity);
        }
        else
        {
            Log.Error("HoneyTracksTracker TrackFeatureUsage FAILED", Log.Channel.HONEY_TRACKS);
        }
    }

    // ---------------------------------------------------------------------
    // Triggered when a player invites a friend to play the game
    //
    // _InviteType Invite type, e.g. FACEBOOK_INVITE
    // _InviteMessageToken Name of the invite message featured to the user
    //
    private static void TrackViralityInvitation(string _InviteType, string _InviteMessageToken, int _Quantity = 1)
    {
        _InviteType = ConvertParam(_InviteType);
        _InviteMessageToken = ConvertParam(_InviteMessageToken);

        string msg = _InviteType + "|" + _InviteMessageToken + "|" + _Quantity;

        if (m_ht != null)
        {
            Log.Print(string.Format("HoneyTracksTracker TrackViralityInvitation: inviteType={0} inviteMessageToken={1} quantity={2}", _InviteType, _InviteMessageToken, _Quantity), Log.Channel.HONEY_TRACKS);
            m_ht.TrackViralityInvitation(_InviteType, _InviteMessageToken, _Quantity);
        }
        else
        {
            Log.Error("HoneyTracksTracker TrackViralityInvitation FAILED", Log.Channel.HONEY_TRACKS);
        }

    }

    // ---------------------------------------------------------------------
    // Called when a player accepts an invitation to play the game.
    //
    // _InviteType Invite type, e.g. FACEBOOK_INVITE
    // _InviteMessageToken Name of the invite message featured to the user
    // _SourceUniqueCustomerIdentifier Customer identifier of the inviting user
    //
    private static void TrackViralityInviteAcceptance(string _InviteType, string _InviteMessageToken, string _SourceUniqueCustomerIdentifier)
    {
        _InviteType = ConvertParam(_InviteType);
        _InviteMessageToken = ConvertParam(_InviteMessageToken);
        _SourceUniqueCustomerIdentifier = ConvertParam(_SourceUniqueCustomerIdentifier);

        string msg = _InviteType + "|" + _InviteMessageToken + "|" + _SourceUniqueCustomerIdentifier;

        if (m_ht != null)
        {
            Log.Print(string.Format("HoneyTracksTracker TrackViralityInviteAcceptance: inviteType={0} inviteMessageToken={1} sourceUniqueCustomerIdentifier={2}", _InviteType, _InviteMessageToken, _SourceUniqueCustomerIdentifier), Log.Channel.HONEY_TRACKS);
            m_ht.TrackViralityInviteAcceptance(_InviteType, _InviteMessageToken, _SourceUniqueCustomerIdentifier);
        }
        else
        {
            Log.Error("HoneyTracksTracker TrackViralityInviteAcceptance FAILED", Log.Channel.HONEY_TRACKS);
        }
    }

    // ---------------------------------------------------------------------
    // Wrapper functions
    //
    //


    private static string GetCurrencyPrefix(CharacterConstants.TYPE_GAINS gainType)
    {
        return CharacterConstants.TYPE_GAINS.MONEY == gainType ? "SC" : "HC";
    }

    private static string GetMainType(CharacterConstants.TYPE_GAINS gainType, ACTION_TYPE type)
    {
        string actionType = GetCurrencyPrefix(gainType);

        if (ACTION_TYPE.RECEIVED == type)
        {
            actionType += "Received";
        }
        else
        {
            actionType += "Spent";
        }

        return actionType;
    }

    public static string getCurrencySuffix(CharacterConstants.TYPE_GAINS type)
    {
        string dest = string.Empty;

        switch (type)
        {
            case CharacterConstants.TYPE_GAINS.MONEY:
                dest = "COINS";
                break;

            case CharacterConstants.TYPE_GAINS.LOVE_POINTS:
                dest = "SIL";
                break;

            case CharacterConstants.TYPE_GAINS.ENERGY:
                dest = "ENERGY";
                break;

            default:
                dest = type.ToString();
                break;
        }

        return " " + dest;
    }

    private static bool isVirtualCurrency(CharacterConstants.TYPE_GAINS gainType)
    {
        return CharacterConstants.TYPE_GAINS.MONEY == gainType || CharacterConstants.TYPE_GAINS.LOVE_POINTS == gainType;
    }

    private static bool isSkill(CharacterConstants.TYPE_GAINS gainType)
    {
        return (CharacterConstants.TYPE_GAINS.SKILL_ART == gainType) ||
               (CharacterConstants.TYPE_GAINS.SKILL_CLEAN == gainType) ||
               (CharacterConstants.TYPE_GAINS.SKILL_COOK == gainType) ||
               (CharacterConstants.TYPE_GAINS.SKILL_FASHION == gainType) ||
               (CharacterConstants.TYPE_GAINS.SKILL_INGENOUS == gainType) ||
               (CharacterConstants.TYPE_GAINS.SKILL_NATURE == gainType) ||
               (CharacterConstants.TYPE_GAINS.SKILL_REPAIR == gainType) ||
               (CharacterConstants.TYPE_GAINS.SKILL_SPORT == gainType);
    }

    public static void CurrencyReceived_DailyReward(CharacterConstants.TYPE_GAINS type, int currencyCount)
    {
        if (!isVirtualCurrency(type))
        {
            return;
        }

        TrackFeatureUsage(GetMainType(type, ACTION_TYPE.RECEIVED), "Daily reward", currencyCount.ToString() + getCurrencySuffix(type), 0, currencyCount);
    }

    public static void CurrencyReceived_Mission(CharacterConstants.TYPE_GAINS type, string missionType, int currencyCount)
    {
        if (!isVirtualCurrency(type))
        {
            return;
        }

        TrackFeatureUsage(GetMainType(type, ACTION_TYPE.RECEIVED), "Mission", missionType, 0, currencyCount);
    }

    public static void CurrencyReceived_SellingItem(CharacterConstants.TYPE_GAINS type, string category, string itemID, int currencyCount)
    {
        if (!isVirtualCurrency(type))
        {
            return;
        }

        if (IsHoneyTrackSpecialCategoryName(category))
        {
            TrackFeatureUsage(GetMainType(type, ACTION_TYPE.RECEIVED), category, itemID, 0, currencyCount);
        }
        else
        {
            TrackFeatureUsage(GetMainType(type, ACTION_TYPE.RECEIVED), "Selling Item - " + category, itemID, 0, currencyCount);
        }
    }

    public static void CurrencyReceived_VisitFriend(CharacterConstants.TYPE_GAINS type, int currencyCount)
    {
        if (!isVirtualCurrency(type))
        {
            return;
        }

        TrackFeatureUsage(GetMainType(type, ACTION_TYPE.RECEIVED), "Visiting a friend", string.Empty, 0, currencyCount);
    }

    public static void CurrencyReceived_LevelUp(CharacterConstants.TYPE_GAINS type, string playerLevel, int currencyCount)
    {
        if (!isVirtualCurrency(type))
        {
            return;
        }

        TrackFeatureUsage(GetMainType(type, ACTION_TYPE.RECEIVED), "Level up", playerLevel, 0, currencyCount);
    }

    public static void CurrencyReceived_Packs(CharacterConstants.TYPE_GAINS type, string coinPackID, int currencyCount)
    {
        if (!isVirtualCurrency(type))
        {
            return;
        }

        TrackFeatureUsage(GetMainType(type, ACTION_TYPE.RECEIVED), GetCurrencyPrefix(type) + " Packs", coinPackID, 0, currencyCount);
    }

    public static void CurrencyReceived_OtherFeatures(CharacterConstants.TYPE_GAINS type, string featureType, int currencyCount)
    {
        if (!isVirtualCurrency(type))
        {
            return;
        }

        if (currencyCount == 0)
        {
            return;
        }

        TrackFeatureUsage(GetMainType(type, ACTION_TYPE.RECEIVED), "Other Features", featureType, 0, currencyCount);
    }

    public static void CurrencyReceived_FriendGift(CharacterConstants.TYPE_GAINS type, int currencyCount)
    {
        if (!isVirtualCurrency(type))
        {
            return;
        }

        TrackFeatureUsage(GetMainType(type, ACTION_TYPE.RECEIVED), "Friend gift", currencyCount.ToString() + getCurrencySuffix(type), 0, currencyCount);
    }

    public static void CurrencySpent_BuyingItem(CharacterConstants.TYPE_GAINS type, string category, string itemID, int currencyCount)
    {
        if (!isVirtualCurrency(type))
        {
            return;
        }

        currencyCount = Math.Abs(currencyCount);

        if (IsHoneyTrackSpecialCategoryName(category))
        {
            TrackFeatureUsage(GetMainType(type, ACTION_TYPE.SPENT), category, itemID, 0, currencyCount);
        }
        else
        {
            TrackFeatureUsage(GetMainType(type, ACTION_TYPE.SPENT), "Buying Item - " + category, itemID, 0, currencyCount);
        }
    }

    public static void CurrencySpent_SolveCatastrophe(CharacterConstants.TYPE_GAINS type, string catastropheType, int currencyCount)
    {
        if (!isVirtualCurrency(type))
        {
            return;
        }

        currencyCount = Math.Abs(currencyCount);

        TrackFeatureUsage(GetMainType(type, ACTION_TYPE.SPENT), "Solve catastrophe", catastropheType, 0, currencyCount);
        SolveCatastrophe(catastropheType, HoneyTracksUtil.PARAM_PLAYER_LEVEL, 1);
    }

    public static void CurrencySpent_OtherFeatures(CharacterConstants.TYPE_GAINS type, string featureType, int currencyCount)
    {
        OtherFeature(featureType, HoneyTracksUtil.PARAM_PLAYER_LEVEL);

        if (!isVirtualCurrency(type))
        {
            return;
        }

        currencyCount = Math.Abs(currencyCount);
        TrackFeatureUsage(GetMainType(type, ACTION_TYPE.SPENT), "Other Features", featureType, 0, currencyCount);
    }

    public static void CurrencySpent_SpeedUpAction(CharacterConstants.TYPE_GAINS type, string actionType, int currencyCount)
    {
        if (type == CharacterConstants.TYPE_GAINS.LOVE_POINTS)
        {
            SpeedUpActionWithHC(actionType, HoneyTracksUtil.PARAM_PLAYER_LEVEL, 1);
        }
        else
        {
            SpeedUpActionWithSC(actionType, HoneyTracksUtil.PARAM_PLAYER_LEVEL, 1);
        }


        if (!isVirtualCurrency(type))
        {
            return;
        }

        currencyCount = Math.Abs(currencyCount);


        TrackFeatureUsage(GetMainType(type, ACTION_TYPE.SPENT), "Speed up action", actionType, 0, currencyCount);
    }

    public static void CurrencySpent_LovePotion(CharacterConstants.TYPE_GAINS type, string potionType, int currencyCount)
    {
        if (!isVirtualCurrency(type))
        {
            return;
        }

        currencyCount = Math.Abs(currencyCount
        );

        TrackFeatureUsage(GetMainType(type, ACTION_TYPE.SPENT), "Love Potion", potionType, 0, currencyCount);
    }

    public static void CurrencySpent_SkillBoosts(CharacterConstants.TYPE_GAINS type, string typeBoost, int currencyCount)
    {
        if (!isVirtualCurrency(type))
        {
            return;
        }

        currencyCount = Math.Abs(currencyCount);

        TrackFeatureUsage(GetMainType(type, ACTION_TYPE.SPENT), "Skill Boosts", typeBoost, 0, currencyCount);
    }

    public static void CurrencySpent_EnergyDrinks(CharacterConstants.TYPE_GAINS type, string itemID, int currencyCount)
    {
        if (!isVirtualCurrency(type))
        {
            return;
        }

        currencyCount = Math.Abs(currencyCount);

        TrackFeatureUsage(GetMainType(type, ACTION_TYPE.SPENT), "Energy Drinks", itemID, 0, currencyCount);
    }

    public static void CurrencySpent_SkipMissionObjective(CharacterConstants.TYPE_GAINS type, string missionID, int currencyCount)
    {
        if (!isVirtualCurrency(type))
        {
            return;
        }

        currencyCount = Math.Abs(currencyCount);

        TrackFeatureUsage(GetMainType(type, ACTION_TYPE.SPENT), "Skip Mission objective", missionID, 0, currencyCount);
    }

    public static void EnergyBarReceived_LevelUp(string playerLevel, int energyPoint)
    {
        if (energyPoint == 0)
        {
            return;
        }

        energyPoint = Math.Abs(energyPoint);

        TrackFeatureUsage(TAG_ENERGY_BAR_RECEIVED, "Level Up", playerLevel, 0, energyPoint);
    }

    public static void EnergyBarReceived_FriendGift(int energyPoint)
    {
        if (energyPoint == 0)
        {
            return;
        }

        energyPoint = Math.Abs(energyPoint);
        TrackFeatureUsage(TAG_ENERGY_BAR_RECEIVED, "Friend Gift", energyPoint + " ENERGY", 0, energyPoint);
    }

    public static void EnergyBarReceived_Sleeping(string playerLevel, int energyPoint)
    {
        if (energyPoint == 0)
        {
            return;
        }

        energyPoint = Math.Abs(energyPoint);
        TrackFeatureUsage(TAG_ENERGY_BAR_RECEIVED, "Sleeping", playerLevel, 0, energyPoint);
    }

    public static void EnergyBarReceived_Mission(int energyPoint)
    {
        if (energyPoint == 0)
        {
            return;
        }

        energyPoint = Math.Abs(energyPoint);
        TrackFeatureUsage(TAG_ENERGY_BAR_RECEIVED, "Mission", GetCurrentMission(), 0, energyPoint);
    }

    public static void EnergyBarReceived_Tutorial(string playerLevel, int energyPoint)
    {
        if (energyPoint == 0)
        {
            return;
        }

        energyPoint = Math.Abs(energyPoint);
        TrackFeatureUsage(TAG_ENERGY_BAR_RECEIVED, "Tutorial", playerLevel, 0, energyPoint);
    }

    public static void EnergyBarReceived_Offline(string playerLevel, int energyPoint)
    {
        if (energyPoint == 0)
        {
            return;
        }

        energyPoint = Math.Abs(energyPoint);
        TrackFeatureUsage(TAG_ENERGY_BAR_RECEIVED, "Offline", playerLevel, 0, energyPoint);
    }

    public static void EnergyBarReceived_Food(string itemid, int energyPoint)
    {
        if (energyPoint == 0)
        {
            return;
        }

        energyPoint = Math.Abs(energyPoint);
        TrackFeatureUsage(TAG_ENERGY_BAR_RECEIVED, "Energy Boost", itemid, 0, energyPoint);
    }

    public static void EnergyBarReceived_Others(string feature, int energyPoint)
    {
        if (energyPoint == 0)
        {
            return;
        }

        energyPoint = Math.Abs(energyPoint);
        TrackFeatureUsage(TAG_ENERGY_BAR_RECEIVED, "Other Features", feature, 0, energyPoint);
    }

    public static void EnergyBarSpent_Action(string actionType, int energyPoint)
    {
        if (energyPoint == 0)
        {
            return;
        }

        energyPoint = Math.Abs(energyPoint);

        if (Main.Instance.Player != null && Main.Instance.Player.GetState(PMState.TYPE.SICK))
        {
            TrackFeatureUsage(TAG_ENERGY_BAR_SPENT, "Action while sick", actionType, 0, energyPoint);
        }
        else
        {
            TrackFeatureUsage(TAG_ENERGY_BAR_SPENT, "Action", actionType, 0, energyPoint);
        }
    }

    public static void EnergyBarSpent_Mission(string mission, int energyPoint)
    {
        if (energyPoint == 0)
        {
            return;
        }

        energyPoint = Math.Abs(energyPoint);
        TrackFeatureUsage(TAG_ENERGY_BAR_SPENT, "Mission", mission, 0, energyPoint);
    }

    public static void EnergyBarSpent_Other(string actionType, int energyPoint)
    {
        TrackFeatureUsage(TAG_ENERGY_BAR_SPENT, "Other Features", actionType, 0, energyPoint);
    }

    public static void HappynessBarReceived_Actions(string activity, int happynessPoint)
    {
        if (happynessPoint == 0)
        {
            return;
        }
        happynessPoint = Math.Abs(happynessPoint);
        TrackFeatureUsage("HappinessReceived", "Actions", activity, 0, happynessPoint);
    }

    public static void HappynessBarReceived_LevelUp(int happynessPoint)
    {
        if (happynessPoint == 0)
        {
            return;
        }

        happynessPoint = Math.Abs(happynessPoint);
        TrackFeatureUsage("HappinessReceived", "Level Up", HoneyTracksUtil.PARAM_PLAYER_LEVEL, 0, happynessPoint);
    }

    public static void HappynessBarReceived_FriendGift(int happynessPoint)
    {
        if (happynessPoint == 0)
        {
            return;
        }

        happynessPoint = Math.Abs(happynessPoint);
        TrackFeatureUsage("HappinessReceived", "Friend gift", string.Empty, 0, happynessPoint);
    }

    public static void XPReceived_Mission(string mission, string playerLevel, int xpPoint)
    {
        TrackFeatureUsage(TAG_XP_RECEIVED, mission, playerLevel, 0, xpPoint);
    }

    public static void XPReceived_Action(string actionType, int xpPoint)
    {
        TrackFeatureUsage(TAG_XP_RECEIVED, "Action", actionType, 0, xpPoint);
    }

    public static void XPReceived_HandleCatastrophe(string disasterType, int xpPoint)
    {
        TrackFeatureUsage(TAG_XP_RECEIVED, "Handle Catastrophe", disasterType, 0, xpPoint);
    }

    public static void SellingItem(string itemType, string playerLevel, int unitSold)
    {
        TrackFeatureUsage("LB_SellingItem", itemType, playerLevel, 0, unitSold);
    }

    public static void Buying_SCPack(string coinPackID, string playerLevel, int nbCoins)
    {
        TrackFeatureUsage("LB_BuyingSCPack", coinPackID, playerLevel, 0, nbCoins);
    }

    public static void Buying_SILPack(string silPackID, string playerLevel, int inLove)
    {
        TrackFeatureUsage("LB_BuyingSILPack", silPackID, playerLevel, 0, inLove);
    }

    private static void SolveCatastrophe(string catastropheType, string playerLevel, int nbCatastropheSolved = 1)
    {
        TrackFeatureUsage("LB_SolveCatastrophe", catastropheType, playerLevel, 0, nbCatastropheSolved);
    }

    public static void OtherFeature(string featureType, string playerLevel)
    {
        TrackFeatureUsage("LB_OtherFeature", featureType, playerLevel, 0, 1);
    }

    public static void RepairObject(string objectName, string playerLevel, int nbObjectRepaired)
    {
        TrackFeatureUsage("LB_RepairObject", objectName, playerLevel, 0, nbObjectRepaired);
    }

    public static void CleanObject(string objectName, string playerLevel, int nbObjectRepaired)
    {
        TrackFeatureUsage("LB_CleanObject", objectName, playerLevel, 0, nbObjectRepaired);
    }

    public static void BuyingItemWithSC(string itemCategory, string itemId, string playerLevel, int nbCoins)
    {
        nbCoins = Math.Abs(nbCoins);
        TrackFeatureUsage("LBSC_Buying Item " + itemCategory, itemId, playerLevel, 0, nbCoins);
    }

    public static void BuyingItemWithHC(string itemCategory, string itemId, string playerLevel, int inLove)
    {
        inLove = Math.Abs(inLove);
        TrackFeatureUsage("LBHC_Buying Item " + itemCategory, itemId, playerLevel, 0, inLove);
    }

    public static void SpeedUpActionWithSC(string actionType, string playerLevel, int nbActions)
    {
        TrackFeatureUsage("LBSC_SpeedUp_Action", actionType, playerLevel, 0, nbActions);
    }

    public static void SpeedUpActionWithHC(string actionType, string playerLevel, int nbActions)
    {
        TrackFeatureUsage("LBHC_SpeedUp_Action", actionType, playerLevel, 0, nbActions);
    }

    public static void Mission(MISSION _missionState, string missionId, double elapsedTime)
    {
        switch (_missionState)
        {
            case MISSION.STARTED:
                {
                    TrackFeatureUsage("MissionStarted", HoneyTracksUtil.PARAM_PLAYER_LEVEL, missionId, 0, 1);
                }
                break;
            case MISSION.DECLINED:
                {
                }
                break;

            case MISSION.FAILED:
                {
                }
                break;

            case MISSION.FINISHED:
                {
                    TrackFeatureUsage("MissionFinished", HoneyTracksUtil.PARAM_PLAYER_LEVEL, missionId, 0, 1);
                    TrackFeatureUsage("MissionFinished", "Time", missionId, 0, (int)Math.Floor(elapsedTime));
                }
                break;
        }

        TrackFeatureUsage("Mission", MissionStatesString[(int)_missionState], missionId, 0, 1);
    }

    public static void SkipMission(string missionType, string playerLevel, int nbSkipMissions)
    {
        TrackFeatureUsage("LB_SkipMission", missionType, playerLevel, 0, nbSkipMissions);
    }

    public static void MissionChoice(string missionid, bool accept)
    {
        TrackFeatureUsage("MissionChoice", missionid, accept ? "Accept" : "Refuse", 0, 1);
    }

    public static void MissionBuyObjective(string _missionId, string _objectiveIdx)
    {
        TrackFeatureUsage("MissionBuyObjective", _missionId, _objectiveIdx, 0, 1);
    }

    public static void BuyPotion(string CategoryType, string itemType, string playerLevel, int nbPotions)
    {
        TrackFeatureUsage("LB_Buying" + CategoryType.Replace(" ", string.Empty), itemType, playerLevel, 0, nbPotions);
    }

    public static void UsePotion(string CategoryType, string itemType, string playerLevel, int nbPotions)
    {
        TrackFeatureUsage("LB_Using" + CategoryType.Replace(" ", string.Empty), itemType, playerLevel, 0, nbPotions);
    }

    public static void BuyBoost(uint _itemModelId)
    {
        TrackFeatureUsage("LB_Buying_Boosts", GetHoneyTrackItemName(_itemModelId), string.Empty, 0, 1);
    }

    public static void CleanFriendHouse(string playerLevel, int nbFriendHouseCleaned)
    {
        TrackFeatureUsage("LB_CleaningHouse", playerLevel, string.Empty, 0, nbFriendHouseCleaned);
    }

    public static void Skill_Points(string skillType, string playerLevel, int skillPoint)
    {
        TrackFeatureUsage("Skills_Points", skillType, playerLevel, 0, skillPoint);
    }

    public static void Skill_LevelUp(CharacterConstants.TYPE_GAINS gainType, string skillType, string playerLevel, int skillPoint)
    {
        if (!isSkill(gainType))
        {
            return;
        }

        TrackFeatureUsage("Skills_" + skillType + "_Points", "Level Up", playerLevel, 0, skillPoint);
    }

    public static void Skill_Action(string skillType, string playerLevel, int skillPoint)
    {
        TrackFeatureUsage("Skills_" + skillType + "_Points", "Action", playerLevel, 0, skillPoint);
    }

    public static void Skill_Mission(string skillType, string playerLevel, int skillPoint)
    {
        TrackFeatureUsage("Skills_" + skillType + "_Points", "Mission", playerLevel, 0, skillPoint);
    }

    public static void Skill_Segment(string skillType, int segment0, string playerLevel, int nb)
    {
        TrackFeatureUsage("Skills_Segment - " + skillType, "Segment " + ((int)(segment0 + 1)), playerLevel, 0, nb);
    }

    public static void Unique_Skills(string skillType, int segment0)
    {
        TrackFeatureUsage("Unique_Skills_" + skillType + "_Segment" + ((int)(segment0 + 1)), string.Empty, string.Empty, 0, 1);
    }

    public static void Login()
    {
        TrackLogin();
    }

    public static void Logout()
    {
        TrackLogout();
    }

    public static void TimeBetweenLogins(int elapsedTimeInMinutes)
    {
        if (elapsedTimeInMinutes > 0)
        {
            TrackFeatureUsage("TimeBetweenSessions", string.Empty, string.Empty, 0, elapsedTimeInMinutes);
        }
    }

    // SIGNUP
    public static void Signup()
    {
        string marketingIdentifier = DEFAULT_MARKETING_CAMPAIGN;
        string landingPage = "OTHERS";

        landingPage = "ANDROID";

        TrackSignup(marketingIdentifier, landingPage);
    }

    public static void Gender( bool isFemale)
    {
        HoneyTracksUtil.TrackUserGender( isFemale ? "female" : "male");
    }

    public static void Birthyear(int _birthYear)
    {
        TrackUserBirthyear(_birthYear);
    }

    // LEVEL UP
    public static void LevelUp(string playerLevel)
    {
        TrackLevelUp(playerLevel);

        TrackFeatureUsage("Level Up", playerLevel, string.Empty, 0, 1);
    }

    // VIRTUAL CURRENCY ACTION
    public static void VirtualCurrencyPurchase(CharacterConstants.TYPE_GAINS type, int currencyCount, string paymentType, float userPaymentValue, string userPaymentCurrency = "EUR")
    {
        if (!isVirtualCurrency(type))
        {
            return;
        }

        bool isFreeAction = userPaymentValue == 0f;
        float userRevenue = userPaymentValue * percentRevenueMinusFee;
        string virtualCurrencyName = getCurrencySuffix(type).Trim();

        TrackVirtualCurrencyPurchase(virtualCurrencyName, currencyCount, paymentType, userPaymentValue, userPaymentCurrency, userRevenue, userPaymentCurrency, isFreeAction);
    }

    public static void VirtualCurrencyChargeback(CharacterConstants.TYPE_GAINS type, int currenctyCount, string paymentType, float userPaymentValue, string userPaymentCurrency = "EUR")
    {
        if (!isVirtualCurrency(type))
        {
            return;
        }

        float userRevenue = userPaymentValue * percentRevenueMinusFee;

        string virtualCurrencyName = getCurrencySuffix(type).Trim();

        TrackVirtualCurrencyChargeback(virtualCurrencyName, currenctyCount, paymentType, userPaymentValue, userPaymentCurrency, userRevenue, userPaymentCurrency);
    }

    public static void Inapp_Purchase(int inappCounter, string inappName)
    {
        if (inappCounter == 0)
        {
            return;
        }

        string counterStr = InappPosString[Math.Min(inappCounter, InappPosString.Length - 1)];

        TrackFeatureUsage("IAP purchase", counterStr + " IAP purchase", HoneyTracksUtil.PARAM_PLAYER_LEVEL, 0, 1);
        TrackFeatureUsage("IAP purchase", counterStr + " IAP purchase", inappName, 0, 1);
    }

    public static void Inapp_PurchaseFailed(string playerId, string errorCode)
    {
        TrackFeatureUsage("Purchase Failed", playerId, errorCode, 0, 1);
    }

    public static void Inapp_PurchaseHacked(string playerId)
    {
        TrackFeatureUsage("Purchase Hack", playerId, "", 0, 1);
    }


    public static void ViralityGiftSend(sPendingItemData.OriginType origin, string _giftSenderFBId, Boolean _isLoveBox, uint _giftItemModelId)
    {
        string receiverFacebookId = string.Empty;

        if (origin == sPendingItemData.OriginType.GIFT)
        {
            if (_isLoveBox)
            {
                TrackFeatureUsage("Gifts_Sent", "LoveBox", GetHoneyTrackItemName(_giftItemModelId), 0, 1);
            }
            else
            {
                TrackFeatureUsage("Gifts_Sent", "Item", GetHoneyTrackItemName(_giftItemModelId), 0, 1);
            }
        }
    }

    public static void ViralityGiftReceive(sPendingItemData.OriginType origin, string _giftSenderFBId, Boolean _isLoveBox, uint _giftItemModelId)
    {
        string sourceCustomerIdentifyer = string.Empty;

        string uniqueCustomerIdentifier = _giftSenderFBId;

        if (origin == sPendingItemData.OriginType.GIFT)
        {
            if (_isLoveBox)
            {
                TrackFeatureUsage("Gifts_Accepted", "LoveBox", GetHoneyTrackItemName(_giftItemModelId), 0, 1);
            }
            else
            {
                TrackFeatureUsage("Gifts_Accepted", "Item", GetHoneyTrackItemName(_giftItemModelId), 0, 1);
            }
        }
    }

    public static void ViralityGiftDestroy(sPendingItemData.OriginType origin, string _giftSenderFBId, Boolean _isLoveBox, uint _giftItemModelId)
    {
        string sourceCustomerIdentifyer = string.Empty;

        string uniqueCustomerIdentifier = _giftSenderFBId;

        if (origin == sPendingItemData.OriginType.GIFT)
        {
            if (_isLoveBox)
            {
                TrackFeatureUsage("Gifts_Destroyed", "LoveBox", GetHoneyTrackItemName(_giftItemModelId), 0, 1);
            }
            else
            {
                TrackFeatureUsage("Gifts_Destroyed", "Item", GetHoneyTrackItemName(_giftItemModelId), 0, 1);
            }
        }

    }

    public static void ViralityInviteSendUnique(string facebookRequestId, string fbIdSender)
    {
        TrackViralityInvitation("invitations sent", "FB_INVITE", 1);
    }

    public static void ViralityInviteSend(string source, int numberFriendInvited)
    {
        TrackViralityInvitation("InviteFriend", source, numberFriendInvited);
    }

    public static void ViralityInviteAccept(string facebookRequestId, string fbIdSender)
    {
        string inviteType = "FB_INVITE";

        string sourceCustomerIdentifier = fbIdSender;

        TrackViralityInviteAcceptance("invitations received", inviteType, sourceCustomerIdentifier);
    }

    // UI
    public static void UIShop(string data)
    {
        TrackFeatureUsage("UI_Shop", data, string.Empty, 0, 1);
    }

    public static void UIInviteFriend(string action)
    {
        TrackFeatureUsage("UI_Invite friend", action, string.Empty, 0, 1);
    }

    public static void UIPlusEnergy(string action)
    {
        TrackFeatureUsage("UI_+_Energy", action, string.Empty, 0, 1);
    }

    public static void UIPlusCoins(string action)
    {
        TrackFeatureUsage("UI_+_Coins", action, string.Empty, 0, 1);
    }

    public static void UIPlusLovePoints(string action)
    {
        TrackFeatureUsage("UI_+_Love points", action, string.Empty, 0, 1);
    }

    public static void UIBoost(string action)
    {
        TrackFeatureUsage("UI_Boost", action, string.Empty, 0, 1);
    }

    public static void FBSharing(string type)
    {
        TrackFeatureUsage("FB sharing", type, string.Empty, 0, 1);
    }

    public static void StarterPack_OpenPopup()
    {
        TrackFeatureUsage("Starter Pack", "Starter Pack POP-UP Appearance", HoneyTracksUtil.PARAM_PLAYER_LEVEL, 0, 1);
    }

    public static void StarterPack_Purchase()
    {
        TrackFeatureUsage("Starter Pack", "Starter Pack Purchased", HoneyTracksUtil.PARAM_PLAYER_LEVEL, 0, 1);
    }

    public static void WishItemPurchase(uint _itemModelId)
    {
        TrackFeatureUsage("Wish Item Purchase", GetHoneyTrackItemName(_itemModelId), string.Empty, 0, 1);
    }

    public static void RequestedItemBuy(uint _itemModelId, bool _isBuyed)
    {
        string message = _isBuyed ? "The player buys the requested item" : "The player does not buy the requested item";

        TrackFeatureUsage("RequestedItem", message, GetHoneyTrackItemName(_itemModelId), 0, 1);
    }

	// GAME STATUS
	public static void WalletBalance(Const.TYPE_CURRENCY currencyType, int value)
	{
        if (value < 0) {
            return;
        }

        switch (currencyType)
        {
            case Const.TYPE_CURRENCY.COINS:
                TrackFeatureUsage("WB_Coins", HoneyTracksUtil.PARAM_PLAYER_LEVEL, string.Empty, 0, value);
                break;

            case Const.TYPE_CURRENCY.SO_IN_LOVE:
                TrackFeatureUsage("WB_Love Points", HoneyTracksUtil.PARAM_PLAYER_LEVEL, string.Empty, 0, value);
                break;

            case Const.TYPE_CURRENCY.ENERGY:
                TrackFeatureUsage("WB_Energy", HoneyTracksUtil.PARAM_PLAYER_LEVEL, string.Empty, 0, value);
                break;
        }
	}

	// USER FUNNEL avec Funnel( HoneyTracksUtil.FUNNEL_BEGIN_LOADING )
	public static void Funnel(string type)
	{
        TrackFeatureUsage("User Funnel", type, string.Empty, 0, 1);
	}

    // Utils
    private static string MobileSubSpace()
    {
#if UNITY_IOS
		return MobileCapabilities.HasTelephony ? SUBSPACE_MOBILE_IPHONE : SUBSPACE_MOBILE_IPAD;
#else
        return MobileCapabilities.HasTelephony ? SUBSPACE_MOBILE_ANDROID_PHONE : SUBSPACE_MOBILE_ANDROID_TABLET;
#endif
    }
}
