/*
 * Runs one character's autonomous behavior. Each frame Update counts down per-behavior cooldowns.
 * For the main player it also evolves gauges, states and waste spawning. ManageBehavior then
 * keeps, ends or replaces the current behavior. Behaviors are drawn by weighted random choice from
 * weights built on gauge and skill curves, started through the character's activity controller,
 * and recorded by SetBehavior, which also sets cooldowns. Other code ends a behavior by raising an
 * end flag and queues the next one with SetNextBehavior or PlayAnimTag; the queued behavior only
 * starts on a later ManageBehavior pass. Player commands enter through SetPlayerCommand and are
 * applied at once or refused with a "no" emoticon.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
[AddComponentMenu("Scripts/Character/AIController")]
public class AIController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake before BoredClickCount is first assigned, because that setter reads bored_click
    /// from it.
    /// </summary>
    private GDModel m_gdModel;
    private int m_boredClickCount;
    public int BoredClickCount
    {
        get { return m_boredClickCount; }
        // Once the count reaches the bored_click threshold, it wraps to 0 and the bored flag
        // clears. With bored_click 3, setting 3 stores 0 and sets bored to false, while 2 is
        // stored unchanged.
        set
        {
            m_boredClickCount = value;
            if (BoredClickCount >= m_gdModel.bored_click)
            {
                BoredClickCount = 0;
                bored = false;
            }
        }
    }
    /// <summary>
    /// Chooses which of a behavior's two cooldown durations SetBehaviorSleepTimer applies.
    /// </summary>
    public enum LAUNCH_TYPE
    {
        FAIL,
        SUCCESS
    }
    private Character m_perfectMan;
    private CharacInterfaceAnimController m_readOnlyInterfaceAnimController;
    /// <summary>
    /// Fetched lazily from the character's model interface. It stays null, and is looked up again
    /// on every access, until both the character and its modelInterface exist.
    /// </summary>
    private CharacInterfaceAnimController InterfaceAnimController
    {
        get
        {
            if (m_readOnlyInterfaceAnimController == null
                && m_perfectMan != null
                && m_perfectMan.modelInterface != null)
            {
                m_readOnlyInterfaceAnimController = m_perfectMan.modelInterface.GetComponent<CharacInterfaceAnimController>();
            }
            return m_readOnlyInterfaceAnimController;
        }
    }
    private float m_gameDeltaTime;
    /// <summary>
    /// Raised by NewHappinessState and consumed once by ManageBehavior. This makes the orange and
    /// red mood reactions run a single time per mood change.
    /// </summary>
    private bool m_isNewHappinessState;
    /// <summary>
    /// Set when the main player's bored timer runs out while idle. Cleared by the BoredClickCount
    /// setter or when StartBehavior launches a real activity.
    /// </summary>
    public bool bored;
    /// <summary>
    /// Countdown used only in green mood: an idle character starts the MAIN behavior when it
    /// reaches zero. SetBehavior reloads it.
    /// </summary>
    public float decisionTimer;
    /// <summary>
    /// Counts down while the character idles. SetBehavior restarts it from bored_getBoredDuration
    /// whenever a non-idle behavior begins.
    /// </summary>
    public float getBoredTimer;
    public bool hasTriedBored;
    /// <summary>
    /// Time accumulated towards the next waste spawn roll. It is reset to 0 whenever waste spawning
    /// is not allowed.
    /// </summary>
    public float m_wastes_Timer;
    /// <summary>
    /// End request raised by EndBehavior. Nothing stops at that moment; the next ManageBehavior
    /// pass acts on it, and SetBehavior clears it.
    /// </summary>
    private bool m_bEndBehavior;
    /// <summary>
    /// Activity id tied to the current behavior through LinkBehaviorActivity. ActivityEnd only ends
    /// the behavior when the finished activity matches this id.
    /// </summary>
    private int m_behaviorActivity;
    private bool m_isMoveBehaviorActivity;
    private float[] m_gaugesEvoTimer = new float[5];

    /// <summary>
    /// Raised after the requested-item purchase has been reported and lowered at the end of
    /// ManageItemWanted. A nested call made inside that window skips the report. Because the field
    /// is static, the flag is shared by every instance.
    /// </summary>
    private static bool m_DisableReentrantCodeForHoneyTracks = false;
    private ItemModel m_itemWanted;
    public ItemModel ItemWanted
    {
        get { return m_itemWanted; }
    }
    private BehaviorModel m_currentBehavior;
    public BehaviorModel currentBehavior
    {
        get { return m_currentBehavior; }
    }
    /// <summary>
    /// m_playerCommand is the command currently being applied. m_nextPlayerCommand only holds an
    /// incoming command while SetPlayerCommand runs, and is cleared before that method returns.
    /// </summary>
    private PlayerCommand m_playerCommand;
    private PlayerCommand m_nextPlayerCommand;
    /// <summary>
    /// The queued-behavior fields from here down are filled by SetNextBehavior or PlayAnimTag. They
    /// are read when ManageBehavior handles an ended or missing behavior.
    /// </summary>
    private bool m_isNextBehavior;
    public bool isNexBehavior
    {
        get { return m_isNextBehavior; }
    }
    private BehaviorModel.BEHAVIORS m_nextBehaviorID;
    private Activity m_nextActivity;
    private int m_animTag;
    /// <summary>
    /// When set, the queued behavior is locked as soon as it starts, and SetNextBehavior will not
    /// overwrite it. PlayAnimTag sets it for animations that cannot be stopped.
    /// </summary>
    private bool m_isNextBehaviorLocked;
    private bool m_isBehaviorLocked;
    private Element m_playAnimElem;
    private DelegateStartSequence m_callBacklOnPlayAnimStart;
    private DelegateAnimStateEnd m_callBacklOnPlayAnimEnd;
    /// <summary>
    /// Copy of m_animTag taken when PLAY_ANIM starts, so the end-of-animation mission event still
    /// reports that tag after a later SetNextBehavior has reset m_animTag to -1.
    /// </summary>
    private int m_playedAnimTag = -1;
    /// <summary>
    /// Per-behavior cooldowns in game seconds. A positive value means the behavior is sleeping and
    /// cannot be chosen. Update decrements the entries, and SetBehaviorSleepTimer or
    /// AwakeBehaviorID write them.
    /// </summary>
    public Dictionary<BehaviorModel.BEHAVIORS, float> m_sleepIdTimerList = new Dictionary<BehaviorModel.BEHAVIORS, float>();

    public bool IsBehavior(BehaviorModel.BEHAVIORS _type)
    {
        return (currentBehavior != null && currentBehavior.behaviorID == _type);
    }

    public bool IsMoveBehaviorActivity
    {
        get { return m_isMoveBehaviorActivity; }
        set { m_isMoveBehaviorActivity = value; }
    }

    private bool _isAbortEnabled = true;
    /// <summary>
    /// Reads false while the behavior is locked, or while an activity exists and the AbortActivity
    /// interaction is disabled. Otherwise it returns the stored flag, which the setter writes.
    /// </summary>
    public bool isAbortEnabled
    {
        get
        {
            if (isBehaviorLocked
                || (m_perfectMan.activityController.IsActivity() && !InteractionManager.Instance.IsEnabled(InteractionsModel.Type.AbortActivity)))
            {
                return false;
            }
            return _isAbortEnabled;
        }
        set
        {
            _isAbortEnabled = value;
        }
    }

    public bool isGrabbable
    {
        get
        {
            // Any of these general conditions blocks a grab before the behavior-specific checks
            // run.
            if (isBehaviorLocked
                || Main.Instance.isGamePaused
                || !m_perfectMan.isVisible()
                || DisasterManager.instance.isDisaster)
            {
                return false;
            }

            // A busy character can still be grabbed, as long as its current work may be aborted.
            if (isBusy && !isAbortEnabled)
            {
                return false;
            }

            // A character sleeping because energy reached zero cannot be picked up while its sleep
            // activity runs.
            if (m_currentBehavior != null
                && m_currentBehavior.behaviorID == BehaviorModel.BEHAVIORS.SLEEP
                && (m_perfectMan.PlayerInfo.GetGauge(GDConst.GAUGES.ENERGY) == 0 && m_perfectMan.activityController.isActivityRunning))
            {
                return false;
            }

            // During the tutorial, red mood makes the character ungrabbable.
            if (m_perfectMan.PlayerInfo.GetHappinessState() == GDConst.HAPPINESS_STATE.RED
                && m_perfectMan.PlayerInfo.IsTutorial())
            {
                return false;
            }
            
            // After all the checks pass, the PMGrab interaction switch decides.
            return InteractionManager.Instance.IsEnabled(InteractionsModel.Type.PMGrab);
        }
    }

    public bool isBehaviorLocked
    {
        get { return m_isBehaviorLocked; }
        set
        {
            m_isBehaviorLocked = value;
        }
    }
    public bool isAIEnabled
    {
        get
        {
            // With no character or player info yet, the AI counts as disabled.
            if (m_perfectMan == null || m_perfectMan.PlayerInfo == null)
            {
                return false;
            }
            return !m_perfectMan.PlayerInfo.GetState(PMState.TYPE.IADISABLE) && !m_perfectMan.PlayerInfo.GetState(PMState.TYPE.OUT);
        }
        set
        {
            if (m_perfectMan == null || m_perfectMan.PlayerInfo == null)
            {
                return;
            }
            // Only an actual change is applied. The comparison looks at the IADISABLE bit alone,
            // ignoring OUT. The behavior is then reset, so the character drops what it was doing
            // under the previous setting.
            if (value != !m_perfectMan.PlayerInfo.GetState(PMState.TYPE.IADISABLE))
            {
                m_perfectMan.PlayerInfo.SetBitState(PMState.TYPE.IADISABLE, !value, false);
                ResetBehavior();
            }
        }
    }

    /// <summary>
    /// Also counts a GRAB that is queued but not yet started, so callers see the grab before
    /// ManageBehavior applies it.
    /// </summary>
    public bool IsGrabbed()
    {
        return currentBehavior.behaviorID == BehaviorModel.BEHAVIORS.GRAB || (isNexBehavior && m_nextBehaviorID == BehaviorModel.BEHAVIORS.GRAB);
    }
    public bool isBusy
    {
        get
        {
            // Busy means one of two things. Either a behavior other than DO_NOTHING or WALK_AROUND
            // is running an activity or is GRAB. Or an activity exists that may not be aborted, or
            // the behavior is locked. Idle behaviors with a running activity do not count as busy.
            if ((currentBehavior != null && currentBehavior.behaviorID != BehaviorModel.BEHAVIORS.DO_NOTHING && currentBehavior.behaviorID != BehaviorModel.BEHAVIORS.WALK_AROUND && (m_perfectMan.activityController.isActivityRunning || currentBehavior.behaviorID == BehaviorModel.BEHAVIORS.GRAB))
                || ((m_perfectMan.activityController.IsActivity() && !InteractionManager.Instance.IsEnabled(InteractionsModel.Type.AbortActivity)) || m_isBehaviorLocked))
            {
                return true;
            }
            return false;
        }
    }
    
    void Awake()
    {
        m_perfectMan = gameObject.GetComponent<Character>();
        // Without a Character on the same GameObject, the component removes itself; Update then
        // never runs for it.
        if (m_perfectMan == null)
        {
            Destroy(this);
            return;
        }

        m_gdModel = GDModel.instance;

        hasTriedBored = false;
        getBoredTimer = m_gdModel.bored_getBoredDuration;
        BoredClickCount = 0;
        decisionTimer = 0.0f;

        // Behavior settings are loaded here, so the BehaviorModel lookups used by weights and
        // starts have data.
        BehaviorModel.LoadBehaviorsSettings(false);
    }
    void Update()
    {
        if (m_perfectMan == null || m_perfectMan.isBeingDestroyed || m_perfectMan.PlayerInfo == null)
        {
            return;
        }
        m_gameDeltaTime = Main.Instance.gameDeltaTime;

        // A zero game delta, such as while paused, skips the whole frame, so cooldowns and timers
        // freeze as well.
        if (m_gameDeltaTime == 0f)
        {
            return;
        }

        // The keys are copied first, so writing values does not disturb an enumeration over the
        // dictionary itself.
        List<BehaviorModel.BEHAVIORS> sleepIdTimerListKeys = new List<BehaviorModel.BEHAVIORS>(m_sleepIdTimerList.Keys);
        foreach (BehaviorModel.BEHAVIORS key in sleepIdTimerListKeys)
        {
            // Only sleeping entries are decremented. The current behavior never counts as
            // sleeping, so its cooldown is frozen while it runs. An entry of 0.5 with a 0.7 delta
            // becomes -0.2 and then stops moving.
            if (IsBehaviorSleeping(key))
            {
                m_sleepIdTimerList[key] -= m_gameDeltaTime;
            }
        }

        // Gauge, state and waste simulation runs only for the main player. Other characters still
        // go through behavior management below.
        if (m_perfectMan.PlayerInfo.isMainPlayer)
        {
            UpdateGauges();
            UpdatePMStates();
            UpdateWastes();
        }

        ManageBehavior();

        // Energy and emoticons are checked after ManageBehavior, so they see the behavior chosen
        // this frame.
        if (m_perfectMan.PlayerInfo.isMainPlayer)
        {
            CheckEnergy();
            UpdateEmoticon();
        }
    }

    public void UpdateGauges()
    {
        if (m_perfectMan != null && m_perfectMan.PlayerInfo != null)
        {
            // Gauges stop evolving while the AI is disabled.
            if (m_perfectMan.aiController != null && !m_perfectMan.aiController.isAIEnabled)
            {
                return;
            }

            int gaugesCount = 5;
            int nbGaugeEvo = 0;
            float gTime = 0.0f;

            // Gauge evolution is skipped when its frequency is not positive or its step is zero.
            for (int i = 0; i < gaugesCount; i++)
            {
                if (m_gdModel.gaugesEvoFrequency[i] > 0
                    && m_gdModel.gaugesEvoValue[i] != 0)
                {
                    nbGaugeEvo = 0;
                    float currentTime = Main.Instance.gameTime;
                    gTime = currentTime - m_perfectMan.PlayerInfo.GetGaugeTimer((GDConst.GAUGES)i);
                    // Whole elapsed periods times the step give the change. With frequency 10,
                    // step -2 and 25 seconds since the gauge timer, floor(2.5) = 2 periods give
                    // -4; under 10 seconds gives 0 and no call.
                    nbGaugeEvo = Mathf.FloorToInt(gTime / m_gdModel.gaugesEvoFrequency[i]) * m_gdModel.gaugesEvoValue[i];
                    if (nbGaugeEvo != 0) //regen(setGauge) periodically
                    {
                        m_perfectMan.PlayerInfo.evolveGauge((GDConst.GAUGES)i, nbGaugeEvo, true);
                    }
                }
            }
        }
    }
    public void SetItemWanted(ItemModel _item, bool _fromMission = false)
    {
        // Only the main player records and displays a wish. For other characters the call does
        // nothing. Null clears the wish.
        if (m_perfectMan.PlayerInfo.isMainPlayer)
        {
            m_itemWanted = _item;
            Main.Instance.ShowPerfectManWish(m_itemWanted, _fromMission);
        }
    }

    public ItemModel ComputeItemWanted()
    {
        ItemModel itemWanted = null;
        // The roll fails with chance itemWantedFoodChance. With 0.3, about 70% of calls first try
        // a non-food item from the listed shops.
        if (UnityEngine.Random.value > m_gdModel.itemWantedFoodChance)
        {
            // no plans here, just choose something from available decoration
            List<ItemModel> listItemWanted = new List<ItemModel>();
            List<ShopModel.TYPE_SHOP2> listShop = new List<ShopModel.TYPE_SHOP2> ();
            listShop.Add(ShopModel.TYPE_SHOP2.SHOP_BATHROOM);
            listShop.Add(ShopModel.TYPE_SHOP2.SHOP_BEDROOM);
            listShop.Add(ShopModel.TYPE_SHOP2.SHOP_DECORATION);
            listShop.Add(ShopModel.TYPE_SHOP2.SHOP_HOBBY);
            listShop.Add(ShopModel.TYPE_SHOP2.SHOP_KITCHEN);
            listShop.Add(ShopModel.TYPE_SHOP2.SHOP_LIVINGROOM);
            listShop.Add(ShopModel.TYPE_SHOP2.SHOP_CLOTHES);
            
            foreach (ShopModel.TYPE_SHOP2 shopType in listShop)
            {
                ShopModel shop = ShopModel.GetShop(shopType);

                if (shop != null)
                {
                    listItemWanted.AddRange(shop.GetItemsSort());
                }
            }

            List<ItemModel> lParsableItems = new List<ItemModel>();

            foreach (ItemModel item in listItemWanted)
            {
                // Keeps items the player's level allows that are not love-priced or premium. It
                // also keeps only items the player does not already own, since
                // FindElemModelByItemId returns null for those.
                if (item != null
                && m_perfectMan.PlayerInfo.CheckLevel(item)
                && !item.isLovePrice
                && !item.isPremium
                && m_perfectMan.PlayerInfo.FindElemModelByItemId(item.id) == null)
                {
                    lParsableItems.Add(item);
                }
            }

            if (lParsableItems != null && lParsableItems.Count > 0)
            {
                // The int overload of Random.Range excludes its upper bound, so the index is
                // always valid.
                int indexChosen = UnityEngine.Random.Range(0, lParsableItems.Count);
                itemWanted = lParsableItems[indexChosen];
            }
        }
        //Food part
        if (itemWanted == null)
        {

            List<ItemModel> listItemWanted = new List<ItemModel>();
            List<ShopModel.TYPE_SHOP2> listShop = new List<ShopModel.TYPE_SHOP2>();
            listShop.Add(ShopModel.TYPE_SHOP2.SHOP_MARKET);

            foreach (ShopModel.TYPE_SHOP2 shopType in listShop)
            {
                ShopModel shop = ShopModel.GetShop(shopType);

                if (shop != null)
                {
                    listItemWanted.AddRange(shop.GetItemsSort());
                }
            }

            // Food candidates must be edible, give no energy, have a boost factor of at most 1 and
            // no love boost. Player info then picks its favorite among their ids.
            List<uint> lParsableItemsId = new List<uint>();

            foreach (ItemModel item in listItemWanted)
            {
                if (item != null
                && m_perfectMan.PlayerInfo.CheckLevel(item)
                && !item.isLovePrice
                && !item.isPremium
                && item.isEdible
                && item.energyPercent == 0
                && item.boost_factor <= 1
                && !item.boost_inlove)
                {
                    lParsableItemsId.Add(item.id);
                }
            }

            itemWanted = ItemModel.GetItemModel(m_perfectMan.PlayerInfo.GetFavoriteItem(lParsableItemsId));
        }

        return itemWanted;
    }

    public void NewHappinessState(float hapinessRatio)
    {
        // The GDModel thresholds apply only when the character or its player info is missing;
        // otherwise the per-player ratios replace them.
        float gaugeMoodOrangeMax = GDModel.instance.gaugeMoodOrangeMax; //default value : fallback
        float gaugeMoodRedMax = GDModel.instance.gaugeMoodRedMax; //default value : fallback

        if (m_perfectMan != null && m_perfectMan.PlayerInfo != null)
        {
            gaugeMoodOrangeMax = m_perfectMan.PlayerInfo.GetHappinessStateGaugeRatioMax(GDConst.HAPPINESS_STATE.ORANGE);
            gaugeMoodRedMax = m_perfectMan.PlayerInfo.GetHappinessStateGaugeRatioMax(GDConst.HAPPINESS_STATE.RED);
        }

        m_isNewHappinessState = true;
        // Three bands by ratio. With orange max 0.6 and red max 0.3: 0.8 clears the wish, 0.45
        // resets behavior and picks a wish, and 0.2 clears the wish and resets behavior. The last
        // two act only outside the tutorial.
        if (hapinessRatio > gaugeMoodOrangeMax)
        {
            SetItemWanted(null);   
        }
        else if (hapinessRatio > gaugeMoodRedMax)
        {
            //reset behavior to ask to play (look for the player). Be carefull if non bored player start pm activity without asking it's the same issue :(
            if (!m_perfectMan.PlayerInfo.IsTutorial())
            {
                // The behavior is reset only when the character is not busy, so a running activity
                // is not cut off by a mood change.
                if (!isBusy)
                {
                    ResetBehavior();
                }
                // An existing wish is kept, so a wish is not re-rolled each time the mood
                // re-enters this band.
                if (m_itemWanted == null)
                {
                    SetItemWanted(ComputeItemWanted());
                }
            }
        }
        else
        {   //RESET FOOD WANTED
            SetItemWanted(null);
            if (!m_perfectMan.PlayerInfo.IsTutorial())
            {
                if (!isBusy )
                {
                    ResetBehavior();
                }
            }
        }
    }

    /// <summary>
    /// The element is passed by ref so the caller's reference can be set to null once the wished
    /// food has been eaten. Returns true whenever the element matches the wish, even if eating
    /// failed.
    /// </summary>
    public bool ManageItemWanted(ref ElementModel _elemModel, bool _onBuy = false)
    {
        bool boughtWantedItem = false;
        ItemModel _itemModel = null;

        if (_elemModel != null)
        {
            _itemModel = _elemModel.itemModel;
        }
        
        // Only an element whose item id equals the wished item counts. A null element or no wish
        // gives false.
        if (ItemWanted != null
            && _itemModel != null
            && ItemWanted.id == _itemModel.id)
        {
            if (!m_DisableReentrantCodeForHoneyTracks)
            {
                HoneyTracksUtil.RequestedItemBuy(_itemModel.id, _onBuy);
                m_DisableReentrantCodeForHoneyTracks = true;
            }

            // Wished food bought from the shop is eaten on the spot, and the wish clears only if
            // the main character actually ate it.
            if (ItemWanted.IsFood() && _onBuy)
            {
                if (Main.Instance.myPerfectMan.Eat(_elemModel,  true, true))
                {
                    SetItemWanted(null);
                    _elemModel = null;
                }
            }
            else
            {
                // Any other match, whether a non-food item or food obtained without buying, raises
                // happiness by the gauge's maximum amount and clears the wish.
                m_perfectMan.PlayerInfo.evolveGauge(GDConst.GAUGES.HAPPINESS, (int) m_perfectMan.PlayerInfo.GetGaugeMax(GDConst.GAUGES.HAPPINESS), true);
                SetItemWanted(null);
            }
            boughtWantedItem = true;
        }
        // The flag is lowered on every path, so the next top-level call reports again.
        m_DisableReentrantCodeForHoneyTracks = false;
        return boughtWantedItem;
    }
    /// <summary>
    /// Keeps the emoticon in line with the state, in priority order: exhausted sleep, looping
    /// activity model 3 or 8, then the naughty behavior. After that, love state and a random pick.
    /// Returns true when an emoticon is kept or chosen, false when nothing is set.
    /// </summary>
    private bool UpdateEmoticon()
    {
        if (m_currentBehavior != null
            && m_currentBehavior.behaviorID == BehaviorModel.BEHAVIORS.SLEEP
            && m_perfectMan.PlayerInfo.GetGauge(GDConst.GAUGES.ENERGY) == 0)
        {
            // ForceEmoticon interrupts a different emoticon that is playing. SetEmoticon is used
            // when TIRED or NO is already playing, so a refusal is not cut off.
            if (m_perfectMan.fx.GetEmoticonPlaying() != CharacterFX.EMOTICON.TIRED
                && m_perfectMan.fx.GetEmoticonPlaying() != CharacterFX.EMOTICON.NO)
            {
                m_perfectMan.fx.ForceEmoticon(CharacterFX.EMOTICON.TIRED);
            }
            else
            {
                m_perfectMan.fx.SetEmoticon(CharacterFX.EMOTICON.TIRED);
            }
            return true;
        }
        else if (m_perfectMan.activityController.isActivityOnLoop
            && m_perfectMan.activityController.currentActivity != null
            && (m_perfectMan.activityController.currentActivityModel.id == 3u || m_perfectMan.activityController.currentActivityModel.id == 8u))
        {
            if (m_perfectMan.fx.GetEmoticonPlaying() != CharacterFX.EMOTICON.TIRED
                && m_perfectMan.fx.GetEmoticonPlaying() != CharacterFX.EMOTICON.NO)
            {
                m_perfectMan.fx.ForceEmoticon(CharacterFX.EMOTICON.TIRED);
            }
            else
            {
                m_perfectMan.fx.SetEmoticon(CharacterFX.EMOTICON.TIRED);
            }
            return true;
        }
        else if (m_currentBehavior != null
            && m_currentBehavior.behaviorID == BehaviorModel.BEHAVIORS.FUN_BETISE)
        {
            // NO_WAY is also left to finish here, alongside NO.
            if (m_perfectMan.fx.GetEmoticonPlaying() != CharacterFX.EMOTICON.NAUGHTY
                && m_perfectMan.fx.GetEmoticonPlaying() != CharacterFX.EMOTICON.NO
                && m_perfectMan.fx.GetEmoticonPlaying() != CharacterFX.EMOTICON.NO_WAY)
            {
                m_perfectMan.fx.ForceEmoticon(CharacterFX.EMOTICON.NAUGHTY);
            }
            else
            {
                m_perfectMan.fx.SetEmoticon(CharacterFX.EMOTICON.NAUGHTY);
            }
            return true;
        }
        else
        {
            // Outside the naughty behavior, a leftover NAUGHTY is stopped. COUNT serves as the
            // no-emoticon value.
            if (m_perfectMan.fx.GetEmoticonPlaying() == CharacterFX.EMOTICON.NAUGHTY)//POKE THE NAUGHTY EMO!!!
            {
                m_perfectMan.fx.ForceEmoticon(CharacterFX.EMOTICON.COUNT);
            }
        }

        // While in love, nothing else is chosen. When love ends, a lingering IN_LOVE emoticon is
        // stopped.
        if (m_perfectMan.PlayerInfo.GetState(PMState.TYPE.IN_LOVE))
        {
            return true;
        }
        else
        {
            if (m_perfectMan.fx.GetEmoticonPlaying() == CharacterFX.EMOTICON.IN_LOVE)//POKE THE IN_LOVE EMO!!!
            {
                m_perfectMan.fx.ForceEmoticon(CharacterFX.EMOTICON.COUNT);
            }
        }

        // A random emoticon is only chosen when nothing is playing and nothing is pending.
        if (m_perfectMan.fx.IsEmoticonPlaying() == true)
        {
            return false;
        }

        if (m_perfectMan.fx.GetEmoticon() != CharacterFX.EMOTICON.COUNT)
        {
            return false;
        }

        // SICK is currently the only candidate. When it does not apply, the method returns false.
        List<CharacterFX.EMOTICON> choices = new List<CharacterFX.EMOTICON>();

        if (m_perfectMan.PlayerInfo.GetState(PMState.TYPE.SICK))
        {
            choices.Add(CharacterFX.EMOTICON.SICK);
        }

        if (choices.Count == 0)
        {
            //default
            return false;
        }

        int wheel = UnityEngine.Random.Range(0, choices.Count);
        m_perfectMan.fx.SetEmoticon(choices[wheel]);
        return true;
    }

    /// <summary>
    /// Sorts elements by descending skill bonus, then descending item level. Bonuses 5 and 3 put
    /// the 5 first; with equal bonuses, level 4 precedes level 2. The bonus depends on
    /// SetCurrentActivitySkillType, which is called before the sort.
    /// </summary>
    Comparison<Element> rn = delegate(Element elem1, Element elem2)
    {
        if (elem2.itemModel.GetSkillBonus() != elem1.itemModel.GetSkillBonus())
        {
            return elem2.itemModel.GetSkillBonus() - elem1.itemModel.GetSkillBonus();
        }
        else
        {
            return elem2.itemModel.level - elem1.itemModel.level;
        }
    };

    /// <summary>
    /// Weighted roulette over the candidates with positive weight that are not sleeping. The winner
    /// must also pass IsBehaviorAccepted, and failing that roll ends the search with false. With
    /// bStart, a winner that fails to start is removed and the draw repeats; without it, the winner
    /// is only returned.
    /// </summary>
    private bool ChooseBehavior(List<BehaviorModel.BEHAVIORS> BehaviorIDList, ref BehaviorModel.BEHAVIORS BehaviorIDChoice, bool bStart)
    {
        List<BehaviorModel.BEHAVIORS> listBehaviors = new List<BehaviorModel.BEHAVIORS>();
        List<float> listWeights = new List<float>();

        foreach (BehaviorModel.BEHAVIORS behaviorID in BehaviorIDList)
        {
            float weight = computeBehaviorWeight(behaviorID);

            if (weight > 0f && !IsBehaviorSleeping(behaviorID))
            {
                listBehaviors.Add(behaviorID);
                listWeights.Add(weight);
            }
        }

        if (listBehaviors.Count != 0)
        {
            while (listBehaviors.Count != 0)
            {
                int nbBehavior = listBehaviors.Count;
                List<float> behaviorsPartsSum = new List<float>();

                float currentPartsSum = 0f;
                for (int i = 0; i < nbBehavior; i++)
                {
                    // Builds cumulative sums. Weights 20, 50 and 30 give 20, 70 and 100.
                    behaviorsPartsSum.Add(currentPartsSum + listWeights[i]);
                    currentPartsSum = behaviorsPartsSum[i];
                }

                // The float Range includes both ends, and the last sum is the maximum, so
                // FindIndex always finds an entry. A roll of 65 picks index 1.
                float randDecider = UnityEngine.Random.Range(0f, behaviorsPartsSum[nbBehavior - 1]);
                int indexChoice = behaviorsPartsSum.FindIndex(delegate(float weightChoice)
                {
                    return (randDecider <= weightChoice);
                });

                BehaviorIDChoice = listBehaviors[indexChoice];

                // A second roll against the same weight. High-weight behaviors nearly always pass,
                // and low-weight winners often abort the whole choice.
                if (!IsBehaviorAccepted(BehaviorIDChoice))
                {
                    break;
                }

                if (bStart)
                {
                    if (StartBehavior(BehaviorIDChoice))
                    {
                        return true;
                    }
                    else
                    {
                        listWeights.RemoveAt(indexChoice);
                        listBehaviors.RemoveAt(indexChoice);
                    }
                }
                else
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Treats the weight as a percent chance. The integer roll lies in 0..99, so weight 35 passes
    /// for 36 of the 100 rolls. Sleeping behaviors always fail.
    /// </summary>
    public bool IsBehaviorAccepted(BehaviorModel.BEHAVIORS BehaviorID)
    {
        bool bAccepted = false;
        float weight = computeBehaviorWeight(BehaviorID);
        float wheel = UnityEngine.Random.Range(0, 100);

        if (wheel <= weight && !IsBehaviorSleeping(BehaviorID))
        {
            bAccepted = true;
        }

        return bAccepted;
    }

    private bool StartBehaviorActivity(BehaviorModel.BEHAVIORS behaviorID)
    {
        // These behaviors need no activity of their own. Starting them stops the current activity
        // normally and always succeeds.
        if (behaviorID == BehaviorModel.BEHAVIORS.PLAYER_COMMAND
                || behaviorID == BehaviorModel.BEHAVIORS.DO_NOTHING
                || behaviorID == BehaviorModel.BEHAVIORS.PLAY_ANIM)
        {
            m_perfectMan.activityController.StopActivity(WSConst.ActivityBreakType.ACTIVITY_BREAK_CLASSIC);
            return true;
        }
        else if (behaviorID == BehaviorModel.BEHAVIORS.GRAB)
        {
            // A grab aborts the current activity instead of stopping it normally.
            m_perfectMan.activityController.AbortActivity(WSConst.ActivityBreakType.ACTIVITY_BREAK_UNKNOWN);
            return true;
        }

        // Every other behavior needs at least one linked activity model. Without one, it cannot
        // start.
        List<ActivityModel> behaviorsActivity = ActivityModel.GetListActivitiesByBehavior((int)behaviorID);
        List<int> listActivityIds = null;

        if (behaviorsActivity != null && behaviorsActivity.Count != 0)
        {
            listActivityIds = new List<int>(behaviorsActivity.Count);
            for (int i = 0; i < behaviorsActivity.Count; i++)
            {
                listActivityIds.Add((int)behaviorsActivity[i].id);
            }
        }

        if (listActivityIds == null || listActivityIds.Count == 0)
        {
            return false;
        }

        // Checking if the behavior is sleeping
        // Do not care if the character is busy because his asking to play (Behavior = PLAYER_COMMAND)
        bool bCheckBehavior = true;

        if (behaviorID == BehaviorModel.BEHAVIORS.PLAYER_COMMAND)
        {
            bCheckBehavior = false;
        }

        if (bCheckBehavior && IsBehaviorSleeping(behaviorID))
        {
            return false;
        }

        // Player info picks its favorite among the remaining ids. Each failed start removes that
        // id and asks again, until one starts or the list is empty.
        while (listActivityIds.Count != 0)
        {
            int activityID = m_perfectMan.PlayerInfo.GetFavoriteActivity(listActivityIds);
            Activity newActivity = new Activity((uint)activityID);
            // Marks the activity as started by the character itself, as opposed to a player
            // request.
            newActivity.isPMAction = bCheckBehavior;
            
            if (activityID > 0 && m_perfectMan.activityController.StartActivity(newActivity))
            {
                return true;
            }
            else
            {
                listActivityIds.Remove(activityID);
            }
        }

        return false;
    }

    /// <summary>
    /// The weight is the factor-weighted average of clamped curve outputs, 0 to 100, over the
    /// behavior's gauge and skill rules. With energy output 80 and factor 2, plus fun output 20 and
    /// factor 1, the weight is (160+20)/3 = 60. A required rule whose output is 0 makes the weight
    /// 0; with no rules the weight is 100.
    /// </summary>
    public float computeBehaviorWeight(BehaviorModel.BEHAVIORS BehaviorID)
    {
        float WeightSum = 0f;
        float TotalFactors = 0f;

        // This local hides the currentBehavior property. Inside this method it refers to the model
        // being weighed.
        BehaviorModel currentBehavior = BehaviorModel.GetBehaviorModel(BehaviorID);

        if (currentBehavior == null)
        {
            return 0f;
        }

        float modifiers = currentBehavior.gaugesRules.Count;
        foreach (KeyValuePair<GDConst.GAUGES, BehaviorRule> gaugeRulePair in currentBehavior.gaugesRules)
        {
            // Gauge rules evaluate their curve at the gauge fill ratio.
            float outputY = gaugeRulePair.Value.ruleCurve.Evaluate(m_perfectMan.PlayerInfo.getGaugeRatio(gaugeRulePair.Key));
            outputY = Mathf.Clamp(outputY, 0f, 100f);

            if (outputY == 0 && gaugeRulePair.Value.isRequired)
            {
                return 0f;
            }

            WeightSum += outputY * gaugeRulePair.Value.factor;
            TotalFactors += gaugeRulePair.Value.factor;
        }

        modifiers += currentBehavior.skillsRules.Count;
        foreach (KeyValuePair<GDConst.SKILLS, BehaviorRule> skillRulePair in currentBehavior.skillsRules)
        {
            AnimationCurve ruleCurve = null;
            // Skill rules select a curve by skill stage 0 to 3 and evaluate it at the progress
            // within that stage. Any other stage leaves the output at 0.
            int currentStage = m_perfectMan.PlayerInfo.getSkillStage(skillRulePair.Key);
            if (currentStage == 0)
            {
                ruleCurve = skillRulePair.Value.ruleCurve1;
            }
            else if (currentStage == 1)
            {
                ruleCurve = skillRulePair.Value.ruleCurve2;
            }
            else if (currentStage == 2)
            {
                ruleCurve = skillRulePair.Value.ruleCurve3;
            }
            else if (currentStage == 3)
            {
                ruleCurve = skillRulePair.Value.ruleCurve4;
            }
            float outputY = 0f;
            if (ruleCurve != null)
            {
                outputY = ruleCurve.Evaluate(m_perfectMan.PlayerInfo.getCurrentSkillStageRatio(skillRulePair.Key));
            }
            outputY = Mathf.Clamp(outputY, 0f, 100f);

            if (outputY == 0 && skillRulePair.Value.isRequired)
            {
                return 0f;
            }

            WeightSum += outputY * skillRulePair.Value.factor;
            TotalFactors += skillRulePair.Value.factor;
        }

        // modifiers counts the gauge and skill rules, so only a behavior without any rules gets
        // the fixed 100.
        if (modifiers > 0)
        {
            WeightSum /= TotalFactors;
        }
        else
        {
            WeightSum = 100f;
        }

        return WeightSum;
    }

    /// <summary>
    /// Records a behavior as current once it has started. It clears the queued and end flags,
    /// restarts timers, performs the entry effects of the special behaviors, and applies the
    /// success cooldown. Leaving PLAY_ANIM also reports the mission objective.
    /// </summary>
    public void SetBehavior(BehaviorModel.BEHAVIORS BehaviorId)
    {
        if (m_currentBehavior != null 
            && m_currentBehavior.behaviorID == BehaviorModel.BEHAVIORS.GRAB)
        {
            Log.Print(BehaviorId);
        }

        //activate decision delay only in "big mood"
        if (m_perfectMan != null && m_perfectMan.PlayerInfo.GetHappinessState() == GDConst.HAPPINESS_STATE.GREEN
            && currentBehavior != null
            && (currentBehavior.behaviorID == BehaviorModel.BEHAVIORS.PLAYER_COMMAND || currentBehavior.behaviorID == BehaviorModel.BEHAVIORS.GRAB))
        {
            // Green mood right after a player command or a grab waits decisionDuration before the
            // character decides on its own. In every other case the timer is 0, so an idle green
            // character picks MAIN on its next idle frame.
            if (m_gdModel != null)
            {
                decisionTimer = m_gdModel.decisionDuration;
            }
            else
            {
                decisionTimer = 0f;
            }
        }
        else
        {
            decisionTimer = 0f;
        }

        // The queued behavior counts as consumed, and any pending end request is dropped.
        m_isNextBehavior = false;
        m_bEndBehavior = false;
        m_isMoveBehaviorActivity = false;
        BehaviorModel prevBehavior = m_currentBehavior;
        m_currentBehavior = BehaviorModel.GetBehaviorModel(BehaviorId);
        hasTriedBored = false;

        // Idle-type behaviors keep the running bored countdown; anything else, or any behavior
        // during a disaster, restarts it.
        if ((BehaviorId != BehaviorModel.BEHAVIORS.DO_NOTHING
            && BehaviorId != BehaviorModel.BEHAVIORS.WALK_AROUND
            && BehaviorId != BehaviorModel.BEHAVIORS.PLAY_ANIM)
            || DisasterManager.instance.isDisaster)
        {
            getBoredTimer = m_gdModel.bored_getBoredDuration;
        }

        if (BehaviorId == BehaviorModel.BEHAVIORS.DO_NOTHING)
        {
            // The animation queue is cleared only on entering DO_NOTHING from something else, so
            // repeated idle resets do not cut off idle animations.
            if (prevBehavior == null
                || prevBehavior.behaviorID != BehaviorModel.BEHAVIORS.DO_NOTHING)
            {
                m_perfectMan.ClearAnimStateQueue();
                m_perfectMan.FinishCurrentAnimState();
            }
        }
        else if (BehaviorId == BehaviorModel.BEHAVIORS.GRAB)
        {
            // The queue is replaced by the grab animation and completed at once.
            m_perfectMan.ClearAnimStateQueue();
            m_perfectMan.EnqueueAnimState(CharacterConstants.ANIMATION_STATES.GRAB, new System.Object[] { });
            m_perfectMan.CompleteAnimState();
        }
        else if (BehaviorId == BehaviorModel.BEHAVIORS.PLAY_ANIM)
        {
            // EndPlayAnimBehavior is the end callback, so the behavior ends when the animation
            // does. If the tag cannot play, the current behavior becomes null and the next
            // ManageBehavior pass replaces it.
            m_playedAnimTag = m_animTag; // Hack to prevent issues related to Anim Tags
            if (!(m_perfectMan.PlayAnimTag(m_animTag, m_playAnimElem, m_callBacklOnPlayAnimStart, EndPlayAnimBehavior)))
            {
                m_currentBehavior = null;
            }

        }
        else if (BehaviorId == BehaviorModel.BEHAVIORS.FUN_BETISE)
        {
            m_perfectMan.fx.SetEmoticon(CharacterFX.EMOTICON.NAUGHTY);
        }

        // The lock is cleared here. ManageBehavior sets it again after StartBehavior returns when
        // the queued behavior was locked.
        isBehaviorLocked = false;

        // The success cooldown starts right away. It only blocks the behavior once another
        // behavior replaces it, because the current behavior never counts as sleeping.
        SetBehaviorSleepTimer(BehaviorId, LAUNCH_TYPE.SUCCESS);

        // To force the right quarter on characters and props
        m_perfectMan.RefreshQuarterOccupancy();

        // Leaving an animation behavior reports PLAY_ANIM_END with the tag recorded at its start,
        // and logs any objectives that it touched.
        if (prevBehavior != null
            && prevBehavior.behaviorID == BehaviorModel.BEHAVIORS.PLAY_ANIM)
        {
            List<MissionsManager.ObjectiveInfo> l_objectiveInfos = MissionsManager.Instance.ManageObjectiveEvent(MissionsConstants.Objectif.PLAY_ANIM_END, new object[] { m_playedAnimTag });
            if (l_objectiveInfos != null
                && l_objectiveInfos.Count > 0)
            {
                SimpleLog log = new SimpleLog();
                log.AddObjectivesInfoList(l_objectiveInfos);
                ActionLoggerManager.instance.AddAction(log);
            }
        }
    }

    /// <summary>
    /// Set one of the BehaviorIdList left false (from random), fail if no behavior is available.
    /// </summary>
    /// <param name="BehaviorID"></param>
    /// <returns></returns>
    private bool StartBehavior(List<BehaviorModel.BEHAVIORS> BehaviorIDList)
    {
        BehaviorModel.BEHAVIORS BehaviorIDChoice = BehaviorModel.BEHAVIORS.DO_NOTHING;
        // If no listed behavior is both chosen and started, the character falls back to
        // ResetBehavior.
        if (!ChooseBehavior(BehaviorIDList, ref BehaviorIDChoice, true))
        {
            ResetBehavior();
            return false;
        }

        return true;
    }

    /// <summary>
    /// Select a behavior based on its chances (from DB)
    /// </summary>
    /// <param name="BehaviorID">Our behavior</param>
    /// <returns></returns>
    public bool SetNextBehaviorIfWanted(BehaviorModel.BEHAVIORS BehaviorId)
    {
        // The same percent roll as IsBehaviorAccepted. On success the current behavior is ended
        // and this one queued, to start on the next ManageBehavior pass.
        float weight = computeBehaviorWeight(BehaviorId);
        float wheel = UnityEngine.Random.Range(0, 100);

        if (wheel <= weight && !IsBehaviorSleeping(BehaviorId))
        {
            EndBehavior();
            SetNextBehavior(BehaviorId, null);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Start a Behavior, behaviors defined in BEHAVIORS are either directly from the DB or composed of others defined in an xml file.
    /// </summary>
    /// <param name="BehaviorID">The behavior</param>
    /// <returns></returns>
    public bool StartBehavior(BehaviorModel.BEHAVIORS BehaviorId)
    {
        // A locked behavior cannot be replaced through this path.
        if (isBehaviorLocked)
        {
            return false;
        }

        bool bStart = false;

        BehaviorModel behaviorModel = BehaviorModel.GetBehaviorModel(BehaviorId);

        // A behavior with a parameter list is composite: one of its sub-behaviors is chosen and
        // started, and that sub-behavior, not this id, becomes current.
        if (behaviorModel.parameters != null && behaviorModel.parameters.behaviorList.Count > 0)
        {
            bStart = StartBehavior(behaviorModel.parameters.behaviorList);
        }
        else
        {
            if (StartBehaviorActivity(BehaviorId))
            {
                SetBehavior(BehaviorId);

                bStart = true;
            }
        }

        // After a start while bored, boredom clears once the character is doing real work. A
        // PLAYER_COMMAND without an activity yet, under the click threshold, keeps the bored
        // state.
        if (bStart)
        {
            if (m_perfectMan.PlayerInfo != null
                && bored
                && currentBehavior != null
                && (currentBehavior.behaviorID != BehaviorModel.BEHAVIORS.DO_NOTHING && currentBehavior.behaviorID != BehaviorModel.BEHAVIORS.WALK_AROUND
                    && currentBehavior.behaviorID != BehaviorModel.BEHAVIORS.REST)
                && !m_isMoveBehaviorActivity)
            {
                if (!(currentBehavior.behaviorID == BehaviorModel.BEHAVIORS.PLAYER_COMMAND && m_perfectMan.activityController.currentActivity == null
                    && BoredClickCount < m_gdModel.bored_click))
                {
                    BoredClickCount = 0;
                    bored = false; //solve pm interface issue on asking to play (bored) but we already in an activity          
                }
            }
        }
        else
        {
            // A failed start puts the requested behavior on its fail cooldown.
            SetBehaviorSleepTimer(BehaviorId, LAUNCH_TYPE.FAIL);
        }

        // The lock is cleared on both success and failure.
        isBehaviorLocked = false;

        return bStart;
    }
	
	/// <summary>
    /// Start a Behavior, behaviors defined in BEHAVIORS and wiht given activity.
    /// </summary>
    /// <param name="BehaviorID">The behavior</param>
    /// <returns></returns>
    public bool StartBehavior(BehaviorModel.BEHAVIORS BehaviorId, Activity _activity)
    {
        // Without a usable activity, the plain start path picks one.
        if (_activity == null || _activity.Id == 0)
        {
            return StartBehavior(BehaviorId);
        }

        // Player commands are marked as not self-initiated. Only self-initiated failures get a
        // cooldown below.
        _activity.isPMAction = !(BehaviorId == BehaviorModel.BEHAVIORS.PLAYER_COMMAND);

        if (m_perfectMan.activityController.StartActivity(_activity))
        {
            SetBehavior(BehaviorId);
            return true;
        }

        if (_activity.isPMAction)
        {
            SetBehaviorSleepTimer(BehaviorId, LAUNCH_TYPE.FAIL);
        }

        return false;
    }

    public void LinkBehaviorActivity(int behaviorActivity_)
    {
        m_behaviorActivity = behaviorActivity_;
    }

    public bool ResetBehavior()
    {
        // Fallback order: zero energy is handled by CheckEnergy, then any pending player command,
        // then DO_NOTHING. The first two return true whether or not a behavior actually started.
        if (!CheckEnergy())
            return true;
        if (ManagePlayerCommand())
            return true;
        return StartBehavior(BehaviorModel.BEHAVIORS.DO_NOTHING);
    }

    public void ActivityEnd(uint activityID)
    {
        // Only the activity linked through LinkBehaviorActivity ends the behavior. Other
        // activities finishing leave it running.
        if (m_behaviorActivity == (int)activityID)
        {
            EndBehavior();
        }
    }

    public void MoveEnd()
    {
        // Ends the behavior only when the current behavior was defined by the move itself, then
        // forwards the move end to the activity controller in either case.
        if (m_isMoveBehaviorActivity)
        {
            EndBehavior();
        }
        m_perfectMan.activityController.MoveEnd();
    }

    public int EndBehavior(bool force = true)
    {
        // No request is raised while the character is forcing its own end. Passing force as false
        // respects a locked behavior.
        if (!m_perfectMan.isForcingEnd)
        {
            if (force || !m_isBehaviorLocked)
            {
                m_bEndBehavior = true;
            }
        }
        
        return (-1);
    }
    public int EndBehavior(BehaviorModel.BEHAVIORS _behavior, bool force = true)
    {
        if (currentBehavior != null
            && currentBehavior.behaviorID == _behavior)
        {
            EndBehavior(force);
        }

        return (-1);
    }
    
    public int EndPlayAnimBehavior(bool isEnding=false, bool isPreloading = false)
    {
        // Preloading notifications are ignored. Otherwise the caller's callback runs first, and
        // then the behavior ends only if PLAY_ANIM is still current.
        if(isPreloading) return (-1);
        if (m_callBacklOnPlayAnimEnd != null)
        {
            m_callBacklOnPlayAnimEnd(isEnding, isPreloading);
        }
    
        EndBehavior(BehaviorModel.BEHAVIORS.PLAY_ANIM);
        return (-1);
    }
    
    private void ManageBehavior()
    {
        // The refusal flag from PlayNo is consumed once here, so it plays at most one "no"
        // animation.
        bool bPlayNo = m_playNo;
        m_playNo = false;
        
        // BEHAVIOR END
        if (currentBehavior == null || m_bEndBehavior)
        {
            // Ending or missing behavior: the queued behavior is tried first, and otherwise the
            // character resets.
            isBehaviorLocked = false;

            if (m_isNextBehavior)
            {
                if (m_nextActivity != null)
                {
                    // This code can populate the OfferList before Activity starts.
                    m_perfectMan.activityController.AwakeActivity(m_nextActivity.Id);
                }

                // A queued locked behavior, such as an unstoppable animation, becomes locked once
                // it starts. A failed queued start falls through to ResetBehavior.
                if(StartBehavior(m_nextBehaviorID, m_nextActivity))
                {
                    if (m_isNextBehaviorLocked)
                    {
                        isBehaviorLocked = true;
                    }

                    m_isNextBehaviorLocked = false;
                    return;
                }
            }
            else
            {
                m_isNextBehaviorLocked = false;
            }

            ResetBehavior();
            // After a reset into an idle behavior, a pending refusal is queued as a stoppable "no"
            // animation, except during a disaster.
            if (currentBehavior.behaviorID == BehaviorModel.BEHAVIORS.DO_NOTHING
                || currentBehavior.behaviorID == BehaviorModel.BEHAVIORS.WALK_AROUND
                || currentBehavior.behaviorID == BehaviorModel.BEHAVIORS.PLAY_ANIM)
            {
                if (!DisasterManager.instance.isDisaster && bPlayNo)
                {
                    PlayAnimTag(GDModel.instance.animNo_Tag, true, null, null, null);
                    return;
                }
            }
        }
        else
        {
            // A pending refusal on an idle behavior already in progress is handled the same way.
            if (currentBehavior.behaviorID == BehaviorModel.BEHAVIORS.DO_NOTHING
                || currentBehavior.behaviorID == BehaviorModel.BEHAVIORS.WALK_AROUND
                || currentBehavior.behaviorID == BehaviorModel.BEHAVIORS.PLAY_ANIM)
            {
                if (!DisasterManager.instance.isDisaster && bPlayNo)
                {
                    PlayAnimTag(GDModel.instance.animNo_Tag, true, null, null, null);
                    return;
                }
            }
            // Non-main characters simulate themselves while idle. A 5% roll drains energy and
            // tries to sleep. A roll under 0.2 randomizes happiness, and otherwise happiness is
            // full.
            if (!m_perfectMan.PlayerInfo.isMainPlayer)
            {
                if (currentBehavior.behaviorID == BehaviorModel.BEHAVIORS.DO_NOTHING)
                {
                    float randomValue = UnityEngine.Random.value;

                    if (randomValue < 0.05f)
                    {
                        m_perfectMan.PlayerInfo.SetGauge(GDConst.GAUGES.ENERGY, 0);

                        if (StartBehavior(BehaviorModel.BEHAVIORS.SLEEP))
                        {
                            return;
                        }
                    }

                    float wheel = UnityEngine.Random.value;
                    // The happiness roll reuses randomValue, so every roll that tried SLEEP also
                    // gets random happiness.
                    if (randomValue < 0.2f)
                    {
                        int hapinessRandomValue = (int)UnityEngine.Random.Range(0, m_perfectMan.PlayerInfo.GetGaugeMax(GDConst.GAUGES.HAPPINESS));
                        m_perfectMan.PlayerInfo.SetGauge(GDConst.GAUGES.HAPPINESS, hapinessRandomValue);
                    }
                    else
                    {
                        m_perfectMan.PlayerInfo.SetGauge(GDConst.GAUGES.HAPPINESS, (int)m_perfectMan.PlayerInfo.GetGaugeMax(GDConst.GAUGES.HAPPINESS));
                    }

                    bool doBored = false;
                    // The countdown runs while it is non-negative and, after the first idle pass,
                    // keeps running below zero. Once it reaches zero, WALK_AROUND is tried on
                    // every frame. A negative bored_getBoredDuration disables boredom.
                    if (getBoredTimer >= 0 || hasTriedBored)
                    {
                        doBored = true;
                        getBoredTimer -= Main.Instance.gameDeltaTime;
                    }

                    if (doBored && getBoredTimer <= 0.0f && m_gdModel.bored_getBoredDuration >= 0)
                    {
                        if (StartBehavior(BehaviorModel.BEHAVIORS.WALK_AROUND))
                        {
                            return;
                        }
                    }
                    hasTriedBored = true;
                }
            }
            else if (currentBehavior.behaviorID == BehaviorModel.BEHAVIORS.DO_NOTHING
                || currentBehavior.behaviorID == BehaviorModel.BEHAVIORS.WALK_AROUND
                || currentBehavior.behaviorID == BehaviorModel.BEHAVIORS.PLAY_ANIM)
            {
                //asking to play during some activity is weird but sended from server..
                if (isAIEnabled && !m_perfectMan.PlayerInfo.GetState(PMState.TYPE.BORED) && !m_perfectMan.PlayerInfo.GetState(PMState.TYPE.IN_LOVE)
                    && !DisasterManager.instance.isDisaster && !bored)
                {
                    // The main player gets bored only while the AI is on, outside the BORED and
                    // IN_LOVE states, outside a disaster, and when not already bored.
                    bool doBored = false;
                    if (getBoredTimer >= 0 || hasTriedBored)
                    {
                        doBored = true;
                        getBoredTimer -= Main.Instance.gameDeltaTime;
                    }

                    if (doBored && getBoredTimer <= 0.0f && m_gdModel.bored_getBoredDuration >= 0)
                    {
                        // When the timer expires, the main player becomes bored with a fresh click
                        // count before wandering.
                        if (m_perfectMan.PlayerInfo.isMainPlayer)
                        {
                            BoredClickCount = 0;
                            bored = true;
                        }
                        
                        if (StartBehavior(BehaviorModel.BEHAVIORS.WALK_AROUND))
                        {
                            return;
                        }
                    }
                    hasTriedBored = true;
                }
            }

            // An idle character with no activity, not in love and outside a disaster, decides by
            // mood.
            if (!DisasterManager.instance.isDisaster
                && currentBehavior.behaviorID == BehaviorModel.BEHAVIORS.DO_NOTHING
                && isAIEnabled && !m_perfectMan.PlayerInfo.GetState(PMState.TYPE.IN_LOVE)
                && !m_perfectMan.activityController.IsActivity())
            {
                // Green waits out decisionTimer and then tries MAIN on every frame until something
                // starts.
                if (m_perfectMan.PlayerInfo.GetHappinessState() == GDConst.HAPPINESS_STATE.GREEN)
                {
                    decisionTimer -= Main.Instance.gameDeltaTime;
                    if (decisionTimer <= 0.0f)
                    {
                        StartBehavior(BehaviorModel.BEHAVIORS.MAIN);
                    }
                }
                else if (m_perfectMan.PlayerInfo.GetHappinessState() == GDConst.HAPPINESS_STATE.ORANGE)
                {
                    // Orange looks for food once per mood change, outside the tutorial, using the
                    // current wish.
                    if (m_isNewHappinessState && !m_perfectMan.PlayerInfo.IsTutorial())
                    {
                        m_isNewHappinessState = false;
                        m_perfectMan.LookForEatFood(m_itemWanted);
                    }
                }
                else if (m_perfectMan.PlayerInfo.GetHappinessState() == GDConst.HAPPINESS_STATE.RED)
                {
                    // The first frame of red plays the angry animation as unstoppable. Later idle
                    // frames, outside the tutorial, try the naughty behavior, which its cooldowns
                    // limit.
                    if (m_isNewHappinessState)
                    {
                        m_isNewHappinessState = false;
                        PlayAnimTag(GDModel.instance.animAngry_Tag, false, null, null, null);
                    }
                    else if (!m_perfectMan.PlayerInfo.IsTutorial())
                    {
                        StartBehavior(BehaviorModel.BEHAVIORS.FUN_BETISE);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Returns false when energy is exactly zero and the character is not grabbed; a sleep start
    /// may happen in that case. Returns true otherwise, including when there is no current
    /// behavior.
    /// </summary>
    public bool CheckEnergy()
    {
        if (m_perfectMan != null && m_perfectMan.PlayerInfo != null
            && m_perfectMan.PlayerInfo.getGaugeRatio(GDConst.GAUGES.ENERGY) == 0f
            && currentBehavior != null
            && m_currentBehavior.behaviorID != BehaviorModel.BEHAVIORS.GRAB)
        {
            // Sleep is started when no activity is running, when the character wanders, or when it
            // is in SLEEP without an activity.
            if ((currentBehavior != null
                && (currentBehavior.behaviorID != BehaviorModel.BEHAVIORS.SLEEP && !m_perfectMan.activityController.isActivityRunning) || currentBehavior.behaviorID == BehaviorModel.BEHAVIORS.WALK_AROUND)
            || (currentBehavior == null || (currentBehavior.behaviorID == BehaviorModel.BEHAVIORS.SLEEP && m_perfectMan.activityController.currentActivity == null)))
                StartBehavior(BehaviorModel.BEHAVIORS.SLEEP);
            return false;
        }
        
        return true;
    }

    public void SetPlayerCommand(PlayerCommand playerCommand_)
    {
        m_nextPlayerCommand = playerCommand_;

        if (m_nextPlayerCommand != null)
        {
            bool takeCommandNow = false;
            // A command is taken now unless the character is busy and aborting is off. Otherwise
            // it is taken if no activity runs, the character only wanders, there is no current
            // activity, or it is a DO_SOMETHING command while the current activity is free and
            // abortable.
            if (m_perfectMan.aiController.isBusy
                && !InteractionManager.Instance.IsEnabled(InteractionsModel.Type.AbortActivity))
            {
                takeCommandNow = false;
            }
            else
            {
                if(!m_perfectMan.activityController.isActivityRunning || m_perfectMan.activityController.isWalkingArround || m_perfectMan.activityController.currentActivity == null
                || (m_perfectMan.activityController.GetEnergyCost() == 0 && m_perfectMan.aiController.isAbortEnabled && m_nextPlayerCommand.commandType == PlayerCommand.PLAYER_COMMANDS.DO_SOMETHING))
                    takeCommandNow = true;
            }
            
            if (takeCommandNow)
            {
                ManagePlayerCommand();
            }
            else if (!m_perfectMan.aiController.isAbortEnabled)
            {
                m_nextPlayerCommand = null; //target is busy or can't be abort, make anyway a nice feedback otherwise no signal that the target is unreachable (don't open interactions menu)
                PlayNo(true);
            }
        }
        // Every path clears the pending command, so a command not taken now is dropped rather than
        // retried later.
        m_nextPlayerCommand = null;
    }

    private bool IsPlayerCommandAccepted(PlayerCommand command)
    {
        if (command == null)
        {
            return false;
        }
        
        return (command.IsAccepted(m_perfectMan));
    }

    private bool ManagePlayerCommand()
    {
        if (m_nextPlayerCommand != null)
        {
            m_playerCommand = m_nextPlayerCommand;
            m_nextPlayerCommand = null;
        }
        else
        {
            m_playerCommand = null;
        }
 
        // A locked behavior ignores the command without feedback. A refused or failed command
        // plays "no" and is discarded.
        if (m_playerCommand != null && !m_isBehaviorLocked)
        {
            //not ignoble & activityID is valid (so we know we are busy) && (not busy | just walkingAround | requested activity is dressing & wearable | we chosed to follow playcommand ) 
            if (IsPlayerCommandAccepted(m_playerCommand)
                && ApplyPlayerCommand(m_playerCommand))
            {
                return true;
            }
            else
            {
                PlayNo(true);
                m_playerCommand = null;
            }
        }
        return false;
    }

    private bool ApplyPlayerCommand(PlayerCommand playerCommand_)
    {
        if (playerCommand_ != null)
        {
            // While locked, the command counts as applied without being executed.
            if (!m_isBehaviorLocked)
            {
                if (!playerCommand_.ExecuteCommand(m_perfectMan))
                {
                    return false;
                }
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Offers the character an activity based on its room. It indexes the usable elements within
    /// view, grouped by behavior and then by activity. A weighted behavior choice follows, with the
    /// current behavior competing. The chosen behavior's activity is then tried on its best
    /// elements. Returns true only when a new behavior started.
    /// </summary>
    public bool CheckEnvirronementForActivities()
    {
        Dictionary<BehaviorModel.BEHAVIORS, Dictionary<uint, List<Element>>> elementsIndexed = new Dictionary<BehaviorModel.BEHAVIORS, Dictionary<uint, List<Element>>>();
        // Viewing is a square: each axis must be within viewDistance of the character.
        List<Element> listElements = Main.Instance.GetRoom(m_perfectMan.roomId).listElements;

        foreach (Element element in listElements)
        {
            {
                if (element.itemModel == null || !element.itemModel.integratedingame
                    || element.StateElem == ElementModel.ElemState.CARDBOARD_BOX
                    || element.itemModel.level > m_perfectMan.PlayerInfo.level
                    || Mathf.Abs(element.position[0] - m_perfectMan.position[0]) > m_gdModel.viewDistance
                    || Mathf.Abs(element.position[1] - m_perfectMan.position[1]) > m_gdModel.viewDistance)
                {
                    continue;
                }
                List<uint> activityIDsList = new List<uint>();
                // A broken element offers only activity 2 instead of its item's list.
                if (element.isBroken)
                {
                    activityIDsList.Add(2u);
                }
                else
                {
                    activityIDsList.AddRange(element.itemModel.listActivityId);
                }

                if (activityIDsList != null)
                {
                    foreach (uint activityId in activityIDsList)
                    {
                        ActivityModel activityModel = ActivityModel.GetActivityModel(activityId);

                        // One unknown activity id stops the whole scan with false.
                        if (activityModel == null)
                        {
                            UnityEngine.Debug.LogError("Activity " + activityId + " not found!! ");
                            return false;
                        }

                        // Check main player
                        if (!m_perfectMan.PlayerInfo.isMainPlayer && !activityModel.IsFriendActivity())
                        {
                            continue;
                        }

                        // Check activity sleeping 
                        if (m_perfectMan.activityController.IsActivitySleeping(activityId))
                        {
                            continue;
                        }

                        // Check can use
                        if (!m_perfectMan.PlayerInfo.CanUseElem(activityId, element))
                        {
                            continue;
                        }

                        if (element.graphicObject == null)
                        {
                                continue;
                        }

                        List<int> listBehaviorsID = activityModel.behaviorIdList;

                        foreach (int behaviorID in listBehaviorsID)
                        {
                            BehaviorModel.BEHAVIORS behavior = (BehaviorModel.BEHAVIORS)behaviorID;

                            // Check behavior sleeping
                            if (IsBehaviorSleeping(behavior))
                            {
                                continue;
                            }

                            if (!elementsIndexed.ContainsKey(behavior))
                            {
                                elementsIndexed.Add(behavior, new Dictionary<uint, List<Element>>());
                            }

                            if (!elementsIndexed[behavior].ContainsKey(activityId))
                            {
                                elementsIndexed[behavior].Add(activityId, new List<Element>());
                            }

                            elementsIndexed[behavior][activityId].Add(element);
                        }
                    }
                }
            }
        }

        // Only behaviors with at least one usable element are candidates, plus the current
        // behavior. If the current one wins, nothing changes, which also avoids indexing a
        // behavior that may have no entry.
        List<BehaviorModel.BEHAVIORS> listBehaviorsWhichActivity = new List<BehaviorModel.BEHAVIORS>(elementsIndexed.Keys);

        if (currentBehavior != null)
        {
            listBehaviorsWhichActivity.Add(currentBehavior.behaviorID);
        }

        BehaviorModel.BEHAVIORS behaviorsChoice = BehaviorModel.BEHAVIORS.DO_NOTHING;

        if (ChooseBehavior(listBehaviorsWhichActivity, ref behaviorsChoice, false))
        {
            // If the new activity connected to the behavior chosen is the same we do nothing
            if (currentBehavior != null && currentBehavior.behaviorID == behaviorsChoice)
            {
                return false;
            }

            Dictionary<uint, List<Element>> activitiesForCurrentBehavior = elementsIndexed[behaviorsChoice];
            List<uint> activitiesID = new List<uint>(activitiesForCurrentBehavior.Keys);

            // Among the chosen behavior's activities, one is picked uniformly. Its elements are
            // then tried best-first by the rn order.
            int wheel = UnityEngine.Random.Range(0, activitiesID.Count);
            uint activityID = activitiesID[wheel];

            List<Element> elementChoice = activitiesForCurrentBehavior[activityID];
            ActivityModel activityModel = ActivityModel.GetActivityModel(activityID);
            uint mainSkill = 0;
            if (activityModel != null)
            {
                mainSkill = activityModel.skill;
            }

            // Each element is given the activity's main skill so GetSkillBonus, used by the sort,
            // rates it for this activity.
            foreach (Element elem_ in elementChoice)
            {
                elem_.itemModel.SetCurrentActivitySkillType(mainSkill);
            }

            elementChoice.Sort(rn);
            if (elementChoice.Count > 0)
            {
                while (elementChoice.Count > 0)
                {
                    Element elem = elementChoice[0];
                    elementChoice.RemoveAt(0);
                    // The behavior's cooldown is cleared before each attempt. Elements are tried
                    // in order until one starts.
                    AwakeBehaviorID(behaviorsChoice);
                    Activity newActivity = new Activity(activityID);
                    newActivity.elemUsed = elem;
                    if (StartBehavior(behaviorsChoice, newActivity))
                    {
                        return true;
                    }
                }
            }
        }

        return false;
    }

    public void SetNextBehavior(BehaviorModel.BEHAVIORS nextBehaviorID, Activity _activity = null)
    {
        // When a queued behavior is still waiting on an end request, ManageBehavior runs now, so
        // it starts instead of being overwritten.
        if (m_isNextBehavior && m_bEndBehavior)
        {
            ManageBehavior();
        }

        // A locked queued behavior is never replaced here. Otherwise the new one is queued with
        // its cooldown cleared and no animation tag.
        if (!m_isNextBehaviorLocked)
        {
            AwakeBehaviorID(nextBehaviorID);
            m_isNextBehavior = true;
            m_nextBehaviorID = nextBehaviorID;
            m_nextActivity = _activity;
            m_animTag = -1;
            m_isNextBehaviorLocked = false;
        }
    }
    /// <summary>
    /// Queues PLAY_ANIM with the given tag, element and callbacks, overwriting any queued behavior.
    /// </summary>
    public void PlayAnimTag(int animTag, bool stoppable, Element elem = null, DelegateStartSequence OnAnimStart = null, DelegateAnimStateEnd OnAnimEnd = null)
    {
        m_isNextBehavior = true;
        m_nextBehaviorID = BehaviorModel.BEHAVIORS.PLAY_ANIM;
        m_nextActivity = null;
        m_animTag = animTag;
        // stoppable false locks the animation behavior once it starts.
        m_isNextBehaviorLocked = !stoppable;
        m_playAnimElem = elem;
        m_callBacklOnPlayAnimStart = OnAnimStart;
        m_callBacklOnPlayAnimEnd = OnAnimEnd;
        
        // The current behavior is ended at once only when idle. A busy character plays the
        // animation after its current behavior ends.
        if (!isBusy)
        {
            EndBehavior();
        }
    }

    public void SetPMState(PMState.TYPE _stateType, bool _stateActivation, bool _sendWS = true)
    {
       if (m_perfectMan != null && m_perfectMan.PlayerInfo != null)
       {
          m_perfectMan.PlayerInfo.SetState(_stateType, _stateActivation, _sendWS);
       }
    }

    public void GDForcePMState(PMState.TYPE stateType, bool stateActivation)
    {
        if (m_perfectMan != null && m_perfectMan.PlayerInfo != null)
        {
            // The state is set without the web-service send, and the state actually read back
            // afterwards is logged.
            m_perfectMan.PlayerInfo.SetState(stateType, stateActivation, false);
            ActionLoggerManager.instance.AddAction(new GDForceStateLog((int)stateType, m_perfectMan.PlayerInfo.GetState(stateType)));
        }
    }

    public bool GetPMStateNextActivation(PMState.TYPE _stateType)
    {
        if (m_perfectMan != null && m_perfectMan.PlayerInfo != null)
        {
            return m_perfectMan.PlayerInfo.GetStateNextActivation(_stateType);
        }
        return false;
    }

    public void UpdatePMStates()
    {
        if (m_perfectMan != null && m_perfectMan.PlayerInfo != null
            && m_perfectMan.PlayerInfo.PMStates != null)
        {
            foreach (PMState state in m_perfectMan.PlayerInfo.PMStates)
            {
                if (state != null)
                {
                    state.Update();
                }
            }
        }
    }

    /// <summary>
    /// Waste spawns only while no activity runs, the AI is enabled and the character is not
    /// grabbed. A grab pauses the timer, and the other two conditions reset it.
    /// </summary>
    public void UpdateWastes()
    {
        if (m_perfectMan != null
            && m_perfectMan.activityController != null
            && !m_perfectMan.activityController.isActivityRunning
            && isAIEnabled)
        {
            if (m_perfectMan.aiController.currentBehavior != null 
                && m_perfectMan.aiController.currentBehavior.behaviorID == BehaviorModel.BEHAVIORS.GRAB)
            {
                return;
            }

            // Frequency and chance both come from arrays indexed by cleanness skill stage. A
            // frequency of 0 or less disables spawning.
            if (Main.Instance.gdModel.waste_SpawnFrequency[m_perfectMan.PlayerInfo.getSkillStage(GDConst.SKILLS.CLEANNESS)] > 0)
            {
                m_wastes_Timer += Main.Instance.gameDeltaTime;
                // Every full period consumes time and rolls once. Frequency 30 with 65 accumulated
                // gives two rolls and leaves 5.
                while (m_wastes_Timer > Main.Instance.gdModel.waste_SpawnFrequency[m_perfectMan.PlayerInfo.getSkillStage(GDConst.SKILLS.CLEANNESS)])
                {
                    m_wastes_Timer -= Main.Instance.gdModel.waste_SpawnFrequency[m_perfectMan.PlayerInfo.getSkillStage(GDConst.SKILLS.CLEANNESS)];
                    // Integer roll 0..99; chance 25 spawns on 25 of 100 rolls, one waste placed
                    // within waste_DistanceMaxToSpawn of the character.
                    float wheel = UnityEngine.Random.Range(0, 100);
                    if (Main.Instance.gdModel.waste_ChanceToSpawn[m_perfectMan.PlayerInfo.getSkillStage(GDConst.SKILLS.CLEANNESS)] > wheel)
                    {
                        List<ElementModel> wastes = Main.Instance.SpawnItemsType(ItemModel.ItemType.WASTE_OTHER, 1, m_perfectMan.position, (uint)Main.Instance.gdModel.waste_DistanceMaxToSpawn);
                        foreach (ElementModel waste in wastes)
                        {
                            ActionLoggerManager.instance.AddAction(new CreateWasteLog(waste));
                        }
                    }
                }
            }
        }
        else
        {
            m_wastes_Timer = 0;
        }
    }

    public void ApplyPMStatesActivationChange()
    {
        if (m_perfectMan != null && m_perfectMan.PlayerInfo != null
            && m_perfectMan.PlayerInfo.PMStates != null)
        {
            foreach (PMState state in m_perfectMan.PlayerInfo.PMStates)
            {
                if (state != null)
                {
                    state.ApplyActivationChange();
                }
            }
        }
    }

    /// <summary>
    /// One-shot refusal flag. PlayNo sets it, and the next ManageBehavior pass consumes it to queue
    /// a "no" animation.
    /// </summary>
    private bool m_playNo = false;
    public void PlayNo(bool force = false, bool noWay = false)
    {
        // At most one refusal is taken until ManageBehavior consumes the flag.
        if (m_playNo)
        {
            return;
        }

        // A refusal applies when forced or during a player command outside a disaster. noWay
        // selects the stronger emoticon.
        if (force || (currentBehavior != null && currentBehavior.behaviorID == BehaviorModel.BEHAVIORS.PLAYER_COMMAND && !DisasterManager.instance.isDisaster))
        {
            if (noWay)
            {
                m_perfectMan.fx.ForceEmoticon(CharacterFX.EMOTICON.NO_WAY);
            }
            else
            {
                m_perfectMan.fx.ForceEmoticon(CharacterFX.EMOTICON.NO);
            }
            m_playNo = true;
        }
    }

    /// <summary>
    /// Overwrites any earlier cooldown with the fail or success duration. An unknown behavior
    /// leaves the table unchanged.
    /// </summary>
    public void SetBehaviorSleepTimer(BehaviorModel.BEHAVIORS behaviorID, LAUNCH_TYPE launchType)
    {
        BehaviorModel behavior = BehaviorModel.GetBehaviorModel(behaviorID);
        float sleepTimer = 0f;

        if (behavior != null)
        {
            if (launchType == LAUNCH_TYPE.FAIL)
            {
                sleepTimer = behavior.sleepDurationFail;
            }
            else
            {
                sleepTimer = behavior.sleepDurationSuccess;
            }

            if (!m_sleepIdTimerList.ContainsKey(behaviorID))
            {
                m_sleepIdTimerList.Add(behaviorID, sleepTimer);
            }
            else
            {
                m_sleepIdTimerList[behaviorID] = sleepTimer;
            }
        }
    }

    public bool IsBehaviorSleeping(BehaviorModel.BEHAVIORS behaviorID)
    {
        // The current behavior is never sleeping, so it can always be re-chosen and its own
        // cooldown does not block it.
        if (currentBehavior != null && currentBehavior.behaviorID == behaviorID)
        {
            return false;
        }
        if (m_sleepIdTimerList.ContainsKey(behaviorID) && m_sleepIdTimerList[behaviorID] > 0.0f)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Only existing entries are zeroed. A behavior with no entry is already awake.
    /// </summary>
    public void AwakeBehaviorID(BehaviorModel.BEHAVIORS BehaviorID)
    {
        if (m_sleepIdTimerList.ContainsKey(BehaviorID))
        {
            m_sleepIdTimerList[BehaviorID] = 0.0f;
        }
    }

    public void StartedModifier(GDModel.INTERFACE_ANIMS_MODIFIER_TYPE modifier, string modifierId)
    {
        if (GDModel.instance.idToPriority == null)
            return;
        // idToPriority holds one map per modifier type. A known modifier id adds its priority to
        // the interface animation controller's playable set, and StoppedModifier removes it.
        if (GDModel.instance.idToPriority[(int)modifier].ContainsKey(modifierId) && InterfaceAnimController != null)
        {
            InterfaceAnimController.AddPlayableId(GDModel.instance.idToPriority[(int)modifier][modifierId]);
        }
    }

    public void StoppedModifier(GDModel.INTERFACE_ANIMS_MODIFIER_TYPE modifier, string modifierId)
    {
        if (GDModel.instance.idToPriority == null)
            return;
        if (GDModel.instance.idToPriority[(int)modifier].ContainsKey(modifierId) && InterfaceAnimController != null)
        {
            InterfaceAnimController.RemovePlayableId(GDModel.instance.idToPriority[(int)modifier][modifierId]);
        }
    }

    /// <summary>
    /// Pause current auto loop and start the next one, avoid creating a custom auto loop from playIndex function.
    /// </summary>
    public void ForceInterfaceAnim()
    {
        if (InterfaceAnimController != null)
        {
            InterfaceAnimController.ForceNextAnim();
        }
    }
}
