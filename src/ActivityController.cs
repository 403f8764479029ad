/*
 * Runs one character's current activity as a state machine that moves from NULL through
 * WAIT_ITEM_LOADING, MOVING, BEGIN, LOOP, LOOP_ENDING, END_ACTIVITY and RESULT, then back to NULL.
 * StartActivity checks a request, picks the element to use and decides the result up front, then
 * applies init consequences. Each frame, Update advances loading, sleep timers and loop
 * consequences. GetSequenceAnimTag hands out the next animation tag and ActivityAnimEnd reacts to
 * animation ends, and both also step the state. While consequences are applied,
 * m_isStopActivityLocked is held, so stop and abort requests made meanwhile are stored as flags
 * and carried out by Update or Pause. StopActivity does the teardown: it logs, grants learning and
 * skill, releases elements and resets the state to NULL.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// MonoBehaviour that needs a Character on the same GameObject (checked in Start) and uses an
/// AIController there. Awake wires the Character and its timer FX component before Start runs.
/// </summary>
public class ActivityController : MonoBehaviour
{   // GameObject Script
    /// <summary>
    /// Created once on the character's GameObject by the PerfectMan setter and linked back to this
    /// controller. StopActivity, AbortActivity and the LOOP transition call it without a null
    /// check.
    /// </summary>
    private ActivityTimerFx m_FxTimer;

    // Perfect Man
    Character m_perfectMan;
    /// <summary>
    /// Fetched in Start. StartActivity, StopActivity, checkWillForActivity and Pause-related
    /// teardown use it directly.
    /// </summary>
    AIController m_pmAIController;

    // Current Action
    public Activity currentActivity;

    /// <summary>
    /// Set by Pause and cleared by Resume. While it is set, Update only banks time into
    /// m_pauseDeltaTime, and RemoveElemUsed no longer aborts the activity.
    /// </summary>
    private bool m_isActivityPaused = false;
    /// <summary>
    /// Seconds gathered while paused, adding pause delta plus game delta each frame. The next LOOP
    /// step adds this to the frame delta so the loop can catch up. Every unpaused Update sets it
    /// back to zero at the end.
    /// </summary>
    float m_pauseDeltaTime = 0f;

    // Current Action STATE
    bool m_waitAnimEnd = false;
    /// <summary>
    /// Backing field of isWalkingArround. A walking activity loops while the character moves
    /// between random quarters, instead of going to an element.
    /// </summary>
    bool m_isMovingActivity = false;
    /// <summary>
    /// Set by MoveEnd when a walk leg finishes. The next LOOP Update then calls ComputeMove, which
    /// clears it again.
    /// </summary>
    bool m_bComputeMove = false;
    /// <summary>
    /// Held true around each consequence call. While it is set, StartActivity refuses new
    /// activities, and StopActivity and AbortActivity only record a deferred request.
    /// </summary>
    bool m_isStopActivityLocked = false;

    /// <summary>
    /// Maps an activity id to its remaining sleep seconds. An id counts as sleeping while its value
    /// is above zero. Update counts a value down only while that id is not the current activity.
    /// </summary>
    Dictionary<uint, float> m_sleepIdTimerList = new Dictionary<uint, float>();
    /// <summary>
    /// Set by FinishActivity. The next LOOP Update then moves to LOOP_ENDING even with time left,
    /// and ManageLoopActivity will not start another cycle while it is set.
    /// </summary>
    bool m_finishActivity = false;

    /// <summary>
    /// Holds at most the first break type given to FinishActivity, because SetFinishBreakType only
    /// adds to an empty list. StopActivity uses it in place of a CLASSIC break when logging, then
    /// clears it.
    /// </summary>
    List<WSConst.ActivityBreakType> m_finishBreakType = new List<WSConst.ActivityBreakType>(1);

    /// <summary>
    /// Deferred StopActivity request recorded while stops are locked. Update or Pause carries it
    /// out later with m_stopBreakType.
    /// </summary>
    bool m_stopActivity = false;

    WSConst.ActivityBreakType m_stopBreakType = WSConst.ActivityBreakType.ACTIVITY_BREAK_UNKNOWN;

    /// <summary>
    /// Deferred AbortActivity request. Wherever both flags are checked, it is handled before a
    /// deferred stop.
    /// </summary>
    bool m_abortActivity = false;

    WSConst.ActivityBreakType m_abortBreakType = WSConst.ActivityBreakType.ACTIVITY_BREAK_UNKNOWN;

    /// <summary>
    /// Magic disappearance mode. When set, start and end animations are replaced by the pouf tag,
    /// and the character is not held inside the object for the start and result steps.
    /// </summary>
    bool m_pouf = false;

    /// <summary>
    /// Exposed through MustBeInObject. GetSequenceAnimTag sets it per state to say whether the
    /// character belongs inside the used object.
    /// </summary>
    bool m_mustBeInObject = false;

    /// <summary>
    /// Set when the activity enters BEGIN or starts a walking loop; StopActivity resets it.
    /// </summary>
    bool m_hasActivityBegun = false;
    /// <summary>
    /// Element models flagged isUsedByActivity by AddElemUsed. ClearElemUsed unflags and empties
    /// the list on stop and pause. Nothing prevents the same model from being added twice.
    /// </summary>
    List<ElementModel> m_elemUsedList = new List<ElementModel>();
    /// <summary>
    /// Backing field of moveToInteractionElement, set true by InitializeActivity. When false,
    /// entering MOVING skips pathfinding and queues the activity animation where the character
    /// stands.
    /// </summary>
    bool m_moveToUsedElement = true;
    /// <summary>
    /// Makes ApplyResultConsequences run once per chosen result. StopActivity reads it to decide on
    /// learning, skill gain, objectives and the item popup. ManageLoopActivity clears it before
    /// rolling the next cycle's result.
    /// </summary>
    bool m_isResultApplied = false;
    /// <summary>
    /// Public. StopActivity reads it to show the item-created popup when a result was applied, then
    /// clears it.
    /// </summary>
    public ElementModel m_productElemModel;

    /// <summary>
    /// Update clears it each frame after the timers, and every GetSequenceAnimTag call sets it. A
    /// second call in the same frame therefore sees it true, and the LOOP state falls back to the
    /// stand animation.
    /// </summary>
    private bool m_animSequenceDone = false;

    /// <summary>
    /// Loader for the animation XML of an animated used element, created in the WAIT_ITEM_LOADING
    /// transition. Its completion callback nulls this field, and Update polls for that null before
    /// leaving WAIT_ITEM_LOADING.
    /// </summary>
    private ObjectLoader m_usedItemAnimsXMLLoader;
    /// <summary>
    /// Same as m_usedItemAnimsXMLLoader, but for the interaction element's animation XML.
    /// </summary>
    private ObjectLoader m_interactionItemAnimsXMLLoader;



    void Awake()
    {
        // Assigning through the PerfectMan setter rather than the field also creates and links the
        // ActivityTimerFx component.
        PerfectMan = GetComponent<Character>();
    }

    // Use this for initialization
    void Start()
    {
        // Without a Character the controller cannot work, so the component removes itself. A
        // missing AIController is only logged.
        if (m_perfectMan == null)
        {
            Debug.LogError(" GameObject with ActivityController class must contain Character class");
            Destroy(this);
            return;
        }

        m_pmAIController = GetComponent<AIController>();
        if (m_pmAIController == null)
        {
            Debug.LogError(" GameObject with ActivityController class must contain AIController class");
        }

        // Starts from a clean NULL state. StopActivity with no current activity still resets the
        // flags, quarter occupancy and timer FX.
        MustBeInObject = false;
        StopActivity(WSConst.ActivityBreakType.ACTIVITY_BREAK_CLASSIC);
    }

    // Update is called once per frame
    void Update()
    {
        // While paused the state machine does not advance. The frame's pause and game deltas are
        // banked so the next LOOP step can apply them in one go.
        if (m_isActivityPaused)
        {
            m_pauseDeltaTime += (Main.Instance.pauseDeltaTime + Main.Instance.gameDeltaTime);
            return;
        }

        // Deferred requests from a locked consequence pass are handled both before and after the
        // state machine. A request raised during this frame's consequences is therefore carried
        // out within the same Update.
        if (m_abortActivity)
        {
            AbortActivity(m_abortBreakType);
        }
        else if (m_stopActivity)
        {
            StopActivity(m_stopBreakType);
        }

        // Timers and states only advance while the character exists and is not being destroyed,
        // and while the game itself is not paused.
        if (m_perfectMan == null ||
            m_perfectMan.isBeingDestroyed ||
            Main.Instance.isGamePaused)
        {
            return;
        }

        float deltaTime = Main.Instance.gameDeltaTime;

        // timers
        List<uint> activityIdList = new List<uint>(m_sleepIdTimerList.Keys);
        // The keys are copied first because the loop writes to the dictionary. Example: with 0.05
        // s left and a 0.1 s frame, the timer ends at -0.05. It then stops counting down, and
        // IsActivitySleeping returns false for that id.
        foreach (uint activityID in activityIdList)
        {
            if ((currentActivity == null) ||
                (currentActivityId != activityID))
            {
                if (IsActivitySleeping(activityID))
                {
                    m_sleepIdTimerList[activityID] -= deltaTime;
                }
            }
        }

        // Reset before animations request their next tag this frame; see m_animSequenceDone.
        m_animSequenceDone = false;

        if (currentActivity != null)
        {
            switch (currentActivityState)
            {
                case Activity.ACTIVITY_STATES.NULL:
                    // Do nothing
                    break;

                // Leaves loading only once each element that needs it has a graphic object and no
                // pending animation loader. The used-element check is skipped when that element is
                // absent or is the interaction element itself.
                case Activity.ACTIVITY_STATES.WAIT_ITEM_LOADING:
                    if ((currentActivity.elemForInteraction == null) ||
                        ((m_interactionItemAnimsXMLLoader == null)
                        && (currentActivity.elemForInteraction.graphicObject != null)))
                    {
                        if ((currentActivity.elemForInteraction == currentActivity.elemUsed) ||
                            (currentActivity.elemUsed == null) ||
                            ((m_usedItemAnimsXMLLoader == null) &&
                            (currentActivity.elemUsed.graphicObject != null)))
                        {
                            ChangeActivityState(Activity.ACTIVITY_STATES.MOVING);

                        }
                    }
                    break;

                case Activity.ACTIVITY_STATES.MOVING:
                    if (m_perfectMan.currentState == (uint)CharacterConstants.ANIMATION_STATES.STAND)
                    {
                        EnableActivityFx(true);
                    }
                    break;

                case Activity.ACTIVITY_STATES.BEGIN:
                    // Refreshes quarter occupancy on every frame spent in BEGIN, during the start
                    // animation.
                    m_perfectMan.RefreshQuarterOccupancy();
                    break;

                case Activity.ACTIVITY_STATES.LOOP:

                    // The step is normally the frame's game delta; banked pause time is folded in
                    // below.
                    float currentActivityDt = Main.Instance.gameDeltaTime;

                    float pauseDeltaT = Main.Instance.pauseDeltaTime + m_pauseDeltaTime;
                    // Catch-up after a pause: the step becomes game delta plus banked pause time.
                    // When activityEstimatedMaxDuration is not -1, the step is capped at the time
                    // left until it. Example: loop 10 s, 4 s remaining, max 15 s, 25 s paused
                    // gives left = 15 - 6 = 9. The step is then 9 and the loop ends this frame.
                    if (pauseDeltaT > 0)
                    {
                        float dt = currentActivityDt + pauseDeltaT;

                        float left = 0;
                        if (currentActivity.activityEstimatedMaxDuration >= 0)
                        {
                            left = (currentActivity.activityEstimatedMaxDuration - (currentActivity.loopDuration - currentActivity.loopTimeRemaining));
                            dt = Mathf.Min(dt, left);
                        }

                        if (dt > currentActivityDt)
                        {
                            currentActivityDt = dt;
                        }

                        // Whole loops are folded only when the activity may outlast one loop,
                        // meaning a max above loopDuration or -1 for no limit. Example with no
                        // limit: 4 s remaining, a step of 25.02 and a 10 s loop. Two folded loops
                        // go to deltaTimeLoopCount, the step shrinks to 5.02, and -1.02 s is left.
                        bool isPossibleToUpDeltaTimeLoopFromPause = (currentActivity.activityEstimatedMaxDuration > currentActivity.loopDuration) || (currentActivity.activityEstimatedMaxDuration == -1f);
                        if ((isPossibleToUpDeltaTimeLoopFromPause && (currentActivityDt > currentActivity.loopTimeRemaining)) && (currentActivity.loopDuration > 0))
                        {
                            int foldedLoopCount = Mathf.FloorToInt(currentActivityDt / currentActivity.loopDuration);
                            currentActivity.deltaTimeLoopCount = currentActivity.deltaTimeLoopCount + foldedLoopCount;
                            // Only the loops folded this frame are removed from the step.
                            currentActivityDt -= foldedLoopCount * currentActivity.loopDuration;
                        }
                    }

                    // Loop consequences run on every LOOP frame. When the time runs out, they run
                    // once more with the final elapsed time before the state moves to LOOP_ENDING.
                    currentActivity.loopTimeRemaining -= currentActivityDt;
                    if (currentActivity.loopTimeRemaining > 0)
                    {
                        ApplyLoopConsequences();

                        // A walking activity picks a new destination only after MoveEnd has
                        // reported that the previous walk leg finished.
                        if (isWalkingArround && m_bComputeMove)
                        {
                            ComputeMove();
                        }
                        // A FinishActivity request ends the loop early, even with loop time left.
                        if (m_finishActivity)
                        {
                            ChangeActivityState(Activity.ACTIVITY_STATES.LOOP_ENDING);
                        }
                    }
                    else
                    {
                        ApplyLoopConsequences();
                        ChangeActivityState(Activity.ACTIVITY_STATES.LOOP_ENDING);
                    }
                    break;

                case Activity.ACTIVITY_STATES.LOOP_ENDING:
                    // Counts down the tail animation time estimated by OnAnimSequencelaunch.
                    // GetEstimatedTimeBeforeLoopAnimEnd reads this timer.
                    float currentActivityEndingDt = Main.Instance.gameDeltaTime;
                    currentActivity.loopAnimEndTimer -= currentActivityEndingDt;
                    break;

                case Activity.ACTIVITY_STATES.END_ACTIVITY:
                    break;

                case Activity.ACTIVITY_STATES.RESULT:
                    break;
            }
        }

        // Banked pause time is consumed once, so it is not applied again on the next frame.
        m_pauseDeltaTime = 0f;

        if (m_abortActivity)
        {
            AbortActivity(m_abortBreakType);
        }
        else if (m_stopActivity)
        {
            StopActivity(m_stopBreakType);
        }

    }

    /// <summary>
    /// Returns true when the activity was accepted and initialized. Failures routed through
    /// RefuseActivity also give a PM action its sleepDurationFail timer. The lock, sleeping, skill
    /// and product failures return false without a timer. The previous activity is aborted only
    /// after every check has passed.
    /// </summary>
    public bool StartActivity(Activity _newActivity)
    {
        if (_newActivity == null)
        {
            return RefuseActivity(null, false);
        }
        _newActivity.player = PerfectMan.PlayerInfo;
        ActivityModel activityModel = _newActivity.model;
        if (activityModel == null)
        {
            return RefuseActivity(activityModel, _newActivity.isPMAction);
        }

        // Requests made while consequences are being applied are refused, not queued.
        if (m_isStopActivityLocked)
        {
            Log.Warn("Activity: " + activityModel.id + "-" + activityModel.name + " refused because consequences are applied");
            return false;
        }

        // Clears the runtime state of the model's requirements before they are evaluated for this
        // request.
        ResetRequirements(_newActivity);

        // check player
        if (!m_perfectMan.PlayerInfo.isMainPlayer &&
            !activityModel.IsFriendActivity())
        {
            // Non-main players may only run activities that the model marks as friend activities.
            return RefuseActivity(activityModel, _newActivity.isPMAction);
        }

        // Only PM actions respect sleep timers. Other requests start even while their activity id
        // is sleeping.
        if (_newActivity.isPMAction && IsActivitySleeping(_newActivity.Id))
        {
            Log.Warn("Activity: " + activityModel.id + "-" + activityModel.name + " refused because activity is sleeping");
            return false;
        }

        {
            // check skill player
            if (!m_perfectMan.PlayerInfo.IsActivitySkillSliceValid(activityModel))
            {
                Log.Warn("Activity: " + activityModel.id + "-" + activityModel.name + " refused because skill slice too low");
                return false;
            }
        }

        // usePM is dropped when the model has no canUsePerfectMan. Otherwise usePM takes
        // precedence, and any elemUsed passed in is discarded.
        if (_newActivity.usePM)
        {
            if (!activityModel.canUsePerfectMan)
            {
                _newActivity.usePM = false;
            }
            else
            {
                _newActivity.elemUsed = null;
            }
        }

        // find element
        if (activityModel.canUseItem && _newActivity.elemUsed == null && !_newActivity.usePM)
        {
            // Picks the best reachable grid element among the model's usable item ids.
            _newActivity.elemUsed = FindElemForActivity(activityModel, true);
        }
        // With no element, a model that can use the character runs without one (useChar true), and
        // an item-only model is refused. A model allowing neither continues with no element and
        // useChar false.
        bool useChar = false;
        if (_newActivity.elemUsed == null)
        {
            if (activityModel.canUsePerfectMan)
            {
                useChar = true;
            }
            else if (activityModel.canUseItem)
            {
                Debug.LogError("Activity: " + activityModel.id + "-" + activityModel.name + " refused because there is nothing to use");
                return RefuseActivity(activityModel, _newActivity.isPMAction);
            }
        }
        else if (!m_perfectMan.CanUseElem(_newActivity.Id, _newActivity.elemUsed))
        {
            Debug.LogError("Activity: " + activityModel.id + "-" + activityModel.name + " refused because can't use item " + _newActivity.elemUsed.itemId);
            // Logs the first specific reason the element was rejected; its return value is not
            // used here.
            RefusalLog(activityModel, _newActivity.elemUsed);
            return RefuseActivity(activityModel, _newActivity.isPMAction);
        }


        // Product needed
        if (activityModel.isProductNeeded)
        {
            // An explicit productID must be producible with the element, otherwise the request
            // fails. Without one, the favorite product is chosen. If that choice yields 0, the
            // request fails without a sleep timer.
            if (_newActivity.productID != 0)
            {
                if (!activityModel.CanBeProductByUsedElem(_newActivity.elemUsed, _newActivity.productID))
                {
                    Debug.LogError("Can't product item " + _newActivity.productID + " with elem " + _newActivity.elemUsed.itemId + " with activity " + activityModel.name);
                    return false;
                }
            }
            else
            {
                _newActivity.productID = activityModel.ChooseFavoriteProductID(_newActivity.elemUsed);
            }


            if (_newActivity.productID == 0)
            {
                Debug.LogWarning("Activity: " + activityModel.id + " can't create any item available");
                return false;
            }
        }

        // check requirements
        if (!_newActivity.disableRequirement && !CheckRequirements(_newActivity))
        {
            // disableRequirement skips both this requirement pass and the choose pass below.
            Debug.LogError("Activity: " + activityModel.id + "-" + activityModel.name + " refused because of invalid requirements");
            return RefuseActivity(activityModel, _newActivity.isPMAction);
        }

        // Choose requirements are checked only for PM actions.
        if (_newActivity.isPMAction && !_newActivity.disableRequirement && !CheckChooseRequirements(_newActivity))
        {
            Debug.LogError("Activity: " + activityModel.id + "-" + activityModel.name + " refused because of invalid choose requirements");
            return RefuseActivity(activityModel, _newActivity.isPMAction);
        }

        // Recheck elem
        if ((_newActivity.elemUsed != null) && !m_perfectMan.CanUseElem(_newActivity.Id, _newActivity.elemUsed))
        {
            // The element's usability is checked a second time after the requirement passes, just
            // before the switch.
            Debug.LogError("Activity: " + _newActivity.Id + "-" + _newActivity.model.name + " refused because can't use item " + _newActivity.elemUsed.itemId);
            RefusalLog(activityModel, _newActivity.elemUsed);
            return RefuseActivity(activityModel, _newActivity.isPMAction);
        }

        // Unlocks, then aborts the running activity with the new request's break type. This must
        // happen before currentActivity is replaced, so that the old activity is the one logged
        // and torn down.
        m_isStopActivityLocked = false;
        AbortActivity(_newActivity.breakType);

        currentActivity = _newActivity;

        // Cleared so the WAIT_ITEM_LOADING poll in Update only waits on loaders created for this
        // activity.
        Destroy(m_usedItemAnimsXMLLoader);
        m_usedItemAnimsXMLLoader = null;

        Destroy(m_interactionItemAnimsXMLLoader);
        m_interactionItemAnimsXMLLoader = null;

        currentActivity.useCharacter = useChar;

        // InitializeActivity can end in StopActivity (no result, no product item, no success list)
        // or clear currentActivity itself. Either case is reported to the caller as false.
        InitializeActivity(currentActivity.isPMAction, currentActivity.forceResult);
        if (currentActivity == null)
        {
            return false;
        }

        currentActivity.FindBestTool();

        // Marks the chosen element as in use so RemoveElemUsed and OnElemBroke can react while the
        // activity runs.
        AddElemUsed(currentActivity.elemUsed);

        // Behavior
        if (currentActivity.isPMAction)
        {
            // Set Sleep Timer for Activity
            SetActivitySleepTimer(currentActivityId, currentActivity.model.sleepDurationSuccess);
        }

        // The success sleep timer set just above does not tick while this activity runs, because
        // Update skips the current id. The main player also registers an ACTIVITY modifier with
        // the AI controller, which StopActivity undoes.
        if (m_perfectMan.PlayerInfo.isMainPlayer)
        {
            m_pmAIController.StartedModifier(GDModel.INTERFACE_ANIMS_MODIFIER_TYPE.ACTIVITY, currentActivityId.ToString());
        }

        // Any current behavior other than 0 or WALK_AROUND clears the bored flag.
        if ((m_pmAIController.currentBehavior != null) &&
            (m_pmAIController.currentBehavior.behaviorID != 0) &&
            (m_pmAIController.currentBehavior.behaviorID != BehaviorModel.BEHAVIORS.WALK_AROUND))
        {
            m_perfectMan.aiController.bored = false;
        }

        if ((currentActivity.elemForInteraction != null) && Main.Instance.IsDebugGridEnable())
        {
            currentActivity.elemForInteraction.DebugEnable(true);
        }

        return true;
    }

    /// <summary>
    /// Elements are tracked by their model; the Element overloads only unwrap ElemModel.
    /// </summary>
    public void AddElemUsed(Element elem)
    {
        if (elem != null)
        {
            AddElemUsed(elem.ElemModel);
        }
    }

    /// <summary>
    /// Models with an id of 0 or below are ignored. The model is flagged and appended even when it
    /// is already listed.
    /// </summary>
    public void AddElemUsed(ElementModel elemModel)
    {
        if ((elemModel != null) &&
            (elemModel.id > 0))
        {
            elemModel.isUsedByActivity = true;
            m_elemUsedList.Add(elemModel);
        }
    }

    public void ReleaseElemUsed(Element _elem)
    {
        if (_elem != null)
        {
            ReleaseElemUsed(_elem.ElemModel);
        }
    }

    /// <summary>
    /// Only a model still flagged in use is unflagged and removed; List.Remove drops a single
    /// occurrence.
    /// </summary>
    public void ReleaseElemUsed(ElementModel _elemModel)
    {
        if ((_elemModel != null) &&
            (_elemModel.id > 0) &&
            (_elemModel.isUsedByActivity) &&
            (m_elemUsedList != null))
        {
            _elemModel.isUsedByActivity = false;
            m_elemUsedList.Remove(_elemModel);
        }
    }

    public void RemoveElemUsed(Element elem)
    {
        if (elem != null)
        {
            RemoveElemUsed(elem.ElemModel);
        }
    }

    /// <summary>
    /// Does not change the list. If the model is flagged in use and the controller is not paused,
    /// the whole activity is aborted, and StopActivity then clears every flag.
    /// </summary>
    public void RemoveElemUsed(ElementModel _elemModel)
    {
        if ((_elemModel != null) &&
            (_elemModel.isUsedByActivity) &&
            (!m_isActivityPaused))
        {
            AbortActivity();
        }
    }

    /// <summary>
    /// A broken element aborts the activity only if the activity has not started running and is not
    /// activity 2. Activity 2 is also the id that FindElemForActivity and RefusalLog allow on
    /// broken elements.
    /// </summary>
    public void OnElemBroke(ElementModel _elemModel)
    {
        if ((_elemModel != null) &&
            (_elemModel.isUsedByActivity) &&
            (currentActivity != null) &&
            (currentActivityId != 2) &&
            (!isActivityRunning))
        {
            RemoveElemUsed(_elemModel);
        }
    }

    /// <summary>
    /// Called on stop and pause. Every tracked model loses its isUsedByActivity flag.
    /// </summary>
    public void ClearElemUsed()
    {
        foreach (ElementModel emeModel in m_elemUsedList)
        {
            emeModel.isUsedByActivity = false;
        }
        m_elemUsedList.Clear();
    }


    /// <summary>
    /// Called when an element changes. During MOVING, re-entering MOVING recomputes the path and
    /// interaction point. Returns whether that happened.
    /// </summary>
    public bool OnChangeElem()
    {
        if ((currentActivity != null) && (currentActivityState == Activity.ACTIVITY_STATES.MOVING))
        {
            ChangeActivityState(Activity.ACTIVITY_STATES.MOVING);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Abort differs from stop in two ways. It resolves an UNKNOWN break type for logging, and it
    /// applies the abort malus when a running PM action is cut short. Example: a logged activity
    /// that is running and not walking resolves to PLAYER, which also stops the timer FX with true.
    /// One still moving resolves to CANCEL.
    /// </summary>
    public void AbortActivity(WSConst.ActivityBreakType _breakType = WSConst.ActivityBreakType.ACTIVITY_BREAK_UNKNOWN)
    {
        // Deferred while consequences are applied; Update or Pause performs it later with the
        // stored break type.
        if (m_isStopActivityLocked)
        {
            m_abortActivity = true;
            m_abortBreakType = _breakType;
            return;
        }

        // stop activity when player control perfectman
        if (!m_perfectMan.PlayerInfo.isMainPlayer)
        {
            // For non-main players the activity is stopped at once. With currentActivity now null,
            // an UNKNOWN break resolves to CLASSIC, and the final stop finds nothing left to log.
            StopActivity(_breakType);
        }

        if (_breakType == WSConst.ActivityBreakType.ACTIVITY_BREAK_UNKNOWN)
        {
            _breakType = WSConst.ActivityBreakType.ACTIVITY_BREAK_CLASSIC;

            if ((currentActivity != null) &&
                (currentActivity.model.IsActivityNeedLog()))
            {
                if (isActivityRunning && !isWalkingArround)
                {
                    _breakType = WSConst.ActivityBreakType.ACTIVITY_BREAK_PLAYER;
                }
                else
                {
                    _breakType = WSConst.ActivityBreakType.ACTIVITY_BREAK_CANCEL;
                }
            }
        }

        if (_breakType == WSConst.ActivityBreakType.ACTIVITY_BREAK_PLAYER)
        {
            FxTimer.Stop(true);
        }

        // Abort consequences apply only to PM actions caught while running and not walking around.
        if ((currentActivity != null) && isActivityRunning && !isWalkingArround && currentActivity.isPMAction)
        {
            ApplyAbortConsequences();
        }

        StopActivity(_breakType);
    }

    /// <summary>
    /// Always returns false so callers can return it directly. PM actions with a model get
    /// sleepDurationFail on their sleep timer.
    /// </summary>
    bool RefuseActivity(ActivityModel _activityModel, bool _isPMAction)
    {
        if ((_activityModel != null) && _isPMAction)
        {
            // Set Sleep Timer for Activity failure
            SetActivitySleepTimer(_activityModel.id, _activityModel.sleepDurationFail);
        }
        return false;
    }

    /// <summary>
    /// Resets the runtime state of every requirement that can be evaluated for the activity. This
    /// covers the model's requirements and choose requirements, those on any-result consequences,
    /// and, once a result is chosen, those on its consequences. Returns false only for a null
    /// activity.
    /// </summary>
    bool ResetRequirements(Activity _Activity)
    {
        if (_Activity == null)
        {
            return false;
        }

        foreach (RequirementModel reqModel in _Activity.model.requirementList)
        {
            reqModel.ResetRuntime();
        }

        foreach (RequirementModel reqModel in _Activity.model.pmChooseRequirement)
        {
            reqModel.ResetRuntime();
        }

        foreach (ConsequenceModel consModel in _Activity.model.anyResultConsequenceList)
        {
            foreach (RequirementModel reqModel in consModel.requirementList)
            {
                reqModel.ResetRuntime();
            }
        }

        if (_Activity.activityResult != null)
        {
            foreach (ConsequenceModel consModel in _Activity.activityResult.consequenceList)
            {
                foreach (RequirementModel reqModel in consModel.requirementList)
                {
                    reqModel.ResetRuntime();
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Each requirement is given the activity before CheckRequirement runs; the first failure
    /// returns false.
    /// </summary>
    bool CheckRequirements(Activity _activity)
    {
        if (_activity == null)
        {
            return false;
        }

        // check all requirements
        foreach (RequirementModel requirement in _activity.model.requirementList)
        {
            requirement.activity = _activity;
            if (!requirement.CheckRequirement(m_perfectMan.PlayerInfo))
                return false;
        }

        // exceptions "portes"
        if (_activity.Id == 58)
        {
            // Activity 58 without a CLOTHSET_INFO parameter also needs GetClothesSetsCount to be
            // at least 4; with 3 it is refused.
            ClothSetInfosActivityParam clothinfos = null;
            clothinfos = (ClothSetInfosActivityParam)_activity.GetParamType(ActivityConsequenceParam.TYPE.CLOTHSET_INFO);
            if (clothinfos == null)
            {
                if ((m_perfectMan.PlayerInfo.GetClothesSetsCount() < 4))
                {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Same pattern over pmChooseRequirement. Unlike CheckRequirements, there is no null guard, so
    /// the activity must not be null.
    /// </summary>
    bool CheckChooseRequirements(Activity _activity)
    {
        // check all requirements
        foreach (RequirementModel requirement in _activity.model.pmChooseRequirement)
        {
            requirement.activity = _activity;
            if (!requirement.CheckRequirement(m_perfectMan.PlayerInfo))
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Picks the ResultInfo in priority order. First comes a forced result: mission test mode for
    /// non-PM actions, overridden by a FORCE_RESULT_INFO parameter. Then comes a premium roll, then
    /// a success roll that chooses from successList or failureList. A forced PREMIUM with no
    /// premiumResult falls back to a success pick. A forced type whose list is null falls through
    /// to the normal rolls.
    /// </summary>
    ActivityModel.ResultInfo ComputeResult(Activity _activity)
    {
        // Element and product are read from currentActivity, which is the activity passed in on
        // every call in this class.
        Element element = currentActivity.elemUsed;
        uint outItemId = currentActivity.productID;


        bool forceResult = false;
        ActivityModel.RESULT_TYPE forceResultType = ActivityModel.RESULT_TYPE.ALL;

        // mission test mode
        if (!_activity.isPMAction)
        {
            forceResult = MissionsManager.Instance.IsActivityResultForced(ref forceResultType);
        }

        ForceResultInfosActivityParam forceResultInfos = null;
        if (_activity != null)
        {
            forceResultInfos = (ForceResultInfosActivityParam)_activity.GetParamType(ActivityConsequenceParam.TYPE.FORCE_RESULT_INFO);
        }

        // A parameter type of ALL means no override.
        if ((forceResultInfos != null) && (forceResultInfos.m_resultType != ActivityModel.RESULT_TYPE.ALL))
        {
            forceResult = true;
            forceResultType = forceResultInfos.m_resultType;
        }

        if (forceResult)
        {
            if ((forceResultType == ActivityModel.RESULT_TYPE.PREMIUM) && (_activity.model.premiumResult != null))
            {
                return _activity.model.premiumResult;
            }
            else if ((forceResultType == ActivityModel.RESULT_TYPE.SUCCESS) ||
                (forceResultType == ActivityModel.RESULT_TYPE.PREMIUM))
            {
                if (_activity.model.successList != null)
                {
                    return ChoseResult(_activity.model.successList);
                }
            }
            else if ((forceResultType == ActivityModel.RESULT_TYPE.FAILURE) && (_activity.model.failureList != null))
            {
                return ChoseResult(_activity.model.failureList);
            }
        }


        // Premium
        if (IsPremiumSuccess(_activity.model))
        {
            // The premium roll comes before the success roll. With a 10% premium chance and 60%
            // success, about 10% of runs are premium, and 60% of the remaining 90% succeed.
            return _activity.model.premiumResult;
        }

        List<ActivityModel.ResultInfo> resultList = null;
        if (IsSuccess(currentActivity.model, element, outItemId))
        {
            resultList = _activity.model.successList;
        }
        else
        {
            resultList = _activity.model.failureList;
        }
        return ChoseResult(resultList);
    }

    /// <summary>
    /// Increments loopCount, then applies the init consequences of the chosen result followed by
    /// the model's any-result consequences. Both lists share one running index, so after three
    /// result consequences the first any-result one gets index 3. The lock is raised around each
    /// call and dropped at the end, even when nothing ran.
    /// </summary>
    void ApplyInitConsequences()
    {   // Apply Init
        if (currentActivity != null && currentActivity.activityResult != null)
        {
            currentActivity.loopCount++;


            int consequenceIndex = 0;
            HoneyTracksUtil.SetContextInfo(HoneyTracksUtil.CTXINFO.FROM_ACTIVITY, currentActivityId.ToString());
            foreach (ConsequenceModel activityConsequence in currentActivity.activityResult.consequenceList)
            {
                if (currentActivity != null)
                {
                    m_isStopActivityLocked = true;
                    activityConsequence.ApplyActivityInitConsequence(m_perfectMan, currentActivity, consequenceIndex++);
                }
                else
                {
                    break;
                }
            }

            if (currentActivity != null &&
                currentActivity.model.anyResultConsequenceList != null)
            {
                // apply any consequences
                foreach (ConsequenceModel activityConsequence in currentActivity.model.anyResultConsequenceList)
                {
                    if (currentActivity != null)
                    {
                        m_isStopActivityLocked = true;
                        activityConsequence.ApplyActivityInitConsequence(m_perfectMan, currentActivity, consequenceIndex++);
                    }
                    else
                    {
                        break;
                    }
                }
            }
        }
        m_isStopActivityLocked = false;
    }

    /// <summary>
    /// Same two-list pass using ApplyResultConsequence. The LOOP_ENDING, END_ACTIVITY and RESULT
    /// transitions and ManageLoopActivity all call it, but m_isResultApplied limits it to one run
    /// per chosen result. The timer FX is told first.
    /// </summary>
    void ApplyResultConsequences()
    {
        if (currentActivity != null && currentActivity.activityResult != null && !m_isResultApplied)
        {

            FxTimer.OnResult();

            m_isResultApplied = true;
            HoneyTracksUtil.SetContextInfo(HoneyTracksUtil.CTXINFO.FROM_ACTIVITY, currentActivityId.ToString());
            int consequenceIndex = 0;
            foreach (ConsequenceModel activityConsequence in currentActivity.activityResult.consequenceList)
            {
                if (currentActivity != null)
                {
                    m_isStopActivityLocked = true;
                    activityConsequence.ApplyResultConsequence(m_perfectMan, currentActivityId, consequenceIndex++);
                }
                else
                {
                    break;
                }
            }

            if (currentActivity != null &&
                currentActivity.model.anyResultConsequenceList != null)
            {
                HoneyTracksUtil.SetContextInfo(HoneyTracksUtil.CTXINFO.FROM_ACTIVITY, currentActivityId.ToString());
                // apply any consequences
                foreach (ConsequenceModel activityConsequence in currentActivity.model.anyResultConsequenceList)
                {
                    if (currentActivity != null)
                    {
                        m_isStopActivityLocked = true;
                        activityConsequence.ApplyResultConsequence(m_perfectMan, currentActivityId, consequenceIndex++);
                    }
                    else
                    {
                        break;
                    }
                }
            }
        }
        m_isStopActivityLocked = false;
    }

    /// <summary>
    /// Same two-list pass, given the total time spent looping. It stops as soon as the activity
    /// ends or leaves LOOP.
    /// </summary>
    void ApplyLoopConsequences()
    {
        if (currentActivity != null && currentActivity.activityResult != null)
        {
            // Elapsed time is loopDuration minus remaining, floored at zero, plus the whole loops
            // folded during pause catch-up. Example: a 10 s loop, -1.02 s remaining and two folded
            // loops give 11.02 + 20 = 31.02. While remaining is not below loopDuration, the full
            // loopDuration is used.
            float loopElapsedTime = currentActivity.loopDuration;
            if (currentActivity.loopTimeRemaining < currentActivity.loopDuration)
            {
                loopElapsedTime = currentActivity.loopDuration - currentActivity.loopTimeRemaining;
            }
            if (loopElapsedTime < 0)
            {
                loopElapsedTime = 0;
            }

            loopElapsedTime += currentActivity.deltaTimeLoopCount * currentActivity.loopDuration;

            int consequenceIndex = 0;
            HoneyTracksUtil.SetContextInfo(HoneyTracksUtil.CTXINFO.FROM_ACTIVITY, currentActivityId.ToString());
            foreach (ConsequenceModel activityConsequence in currentActivity.activityResult.consequenceList)
            {
                if (currentActivity != null && currentActivityState == Activity.ACTIVITY_STATES.LOOP)
                {
                    m_isStopActivityLocked = true;
                    activityConsequence.ApplyLoopConsequence(loopElapsedTime, m_perfectMan, currentActivityId, consequenceIndex++);
                }
                else
                {
                    break;
                }
            }

            if (currentActivity != null &&
                currentActivity.model.anyResultConsequenceList != null)
            {
                List<ConsequenceModel> cList = currentActivity.model.anyResultConsequenceList;
                foreach (ConsequenceModel activityConsequence in cList)
                {
                    if (currentActivity != null && currentActivityState == Activity.ACTIVITY_STATES.LOOP)
                    {
                        m_isStopActivityLocked = true;
                        activityConsequence.ApplyLoopConsequence(loopElapsedTime, m_perfectMan, currentActivityId, consequenceIndex++);
                    }
                    else
                    {
                        break;
                    }
                }
            }
        }
        m_isStopActivityLocked = false;
    }

    /// <summary>
    /// Lowers happiness by the configured abort malus. This is skipped when the character has the
    /// IN_LOVE state or its AI is disabled.
    /// </summary>
    void ApplyAbortConsequences()
    {
        if (!m_perfectMan.PlayerInfo.GetState(PMState.TYPE.IN_LOVE) &&
            m_perfectMan.aiController.isAIEnabled)
        {
            m_perfectMan.evolveGaugeWithNotification(GDConst.GAUGES.HAPPINESS, -m_perfectMan.gdModel.abortHappinnesMalus, false, false);
        }
    }

    /// <summary>
    /// Returns FAILURE when there is no activity or no result yet.
    /// </summary>
    public ActivityModel.RESULT_TYPE GetResultType()
    {
        if (currentActivity == null ||
            currentActivity.activityResult == null)
        {
            return ActivityModel.RESULT_TYPE.FAILURE;
        }
        return currentActivity.activityResult.resultType;
    }

    /// <summary>
    /// Returns 0 when idle. Otherwise returns the model's success chance for this player, element
    /// and product.
    /// </summary>
    public float GetSuccessChance()
    {
        if (currentActivity == null || m_perfectMan == null)
            return 0;

        return currentActivity.model.GetSuccessChance(m_perfectMan.PlayerInfo, currentActivity.elemUsed, currentActivity.productID);
    }

    /// <summary>
    /// Returns 0 when idle. Otherwise returns the model's premium chance for this player.
    /// </summary>
    public float GetPremiumChance()
    {
        if (currentActivity == null || m_perfectMan == null)
            return 0;
        return currentActivity.model.GetPremiumChance(m_perfectMan.PlayerInfo);
    }

    /// <summary>
    /// Both the chance and the roll are scaled to 0–100 as floats. A chance of 0.1 gives premium
    /// when the roll is at or below 10.
    /// </summary>
    bool IsPremiumSuccess(ActivityModel _activityModel)
    {
        if (_activityModel != null)
        {
            float premiumChance = _activityModel.GetPremiumChance(m_perfectMan.PlayerInfo) * 100;
            float randDecider = UnityEngine.Random.value * 100;
            if (randDecider <= premiumChance)
            {
                return true;
            }
        }
        return false;
    }


    /// <summary>
    /// The chance is truncated to a whole percent and compared with an integer roll from 0 to 99.
    /// Example: 0.755 becomes 75, so 75 of the 100 possible rolls succeed. A chance of 1 always
    /// succeeds and a chance of 0 never does.
    /// </summary>
    bool IsSuccess(ActivityModel _activityModel, Element _elemToUse, uint _itemIdToCreate)
    {
        if (_activityModel != null)
        {
            int successChance = (int)(100 * _activityModel.GetSuccessChance(m_perfectMan.PlayerInfo, _elemToUse, _itemIdToCreate));

            int finalValue = UnityEngine.Random.Range(0, 100);

            // Result
            if (finalValue < successChance)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Every entry gets weight 1, so the pick is uniform. Three results give cumulative weights 1,
    /// 2, 3, and a roll of 1.4 in [0, 3] selects index 1. A single entry is returned without a
    /// roll; null or empty lists give null.
    /// </summary>
    ActivityModel.ResultInfo ChoseResult(List<ActivityModel.ResultInfo> _resultList)
    {
        if (_resultList != null &&
            _resultList.Count != 0)
        {
            if (_resultList.Count == 1)
            {
                return _resultList[0];
            }

            List<int> resultIndex = new List<int>();
            List<float> finalWeights = new List<float>();

            float totalWeight = 0.0f;
            int i = 0;
            foreach (ActivityModel.ResultInfo result in _resultList)
            {
                float weight = 1.0f;

                if (weight > 0.0f)
                {
                    resultIndex.Add(i);
                    finalWeights.Add(totalWeight + weight);
                    totalWeight += weight;
                }
                ++i;
            }
            int numWeights = resultIndex.Count;
            if (numWeights == 0)
            {
                return null;
            }

            // Random value for decider
            float randDecider = UnityEngine.Random.Range(0f, finalWeights[numWeights - 1]);

            int choise = finalWeights.FindIndex(delegate (float weightChoice) { return randDecider <= weightChoice; });

            int resultIndexFromResult = resultIndex[choise];

            // initialize current ResultModel with result chosen
            ActivityModel.ResultInfo res = _resultList[resultIndexFromResult];

            return res;
        }
        return null;
    }

    /// <summary>
    /// Public wrapper that looks up the model by id.
    /// </summary>
    public Element FindElemForActivity(uint _activityID, bool _checkRecheable = true)
    {
        ActivityModel activityModel = ActivityModel.GetActivityModel(_activityID);
        return FindElemForActivity(activityModel, _checkRecheable);
    }


    /// <summary>
    /// Gathers every grid element for the model's item ids that the character may use. Cardboard
    /// boxes are skipped, and broken elements too except for activity 2. The rest are sorted by the
    /// model's sort type. With reachability checking, candidates are tried in order and the first
    /// with a path of at least one node wins; null when none qualify.
    /// </summary>
    private Element FindElemForActivity(ActivityModel _activityModel, bool _checkRecheable = true)
    {
        if (_activityModel == null)
        {
            return null;
        }

        // list tag
        List<Element> listElemWithTag = new List<Element>();
        List<uint> itemTypeIDList = _activityModel.GetUsedItemIDList();
        if (itemTypeIDList != null)
        {
            foreach (uint itemTypeID in itemTypeIDList)
            {
                if (m_perfectMan.CanUseItemId(_activityModel.id, itemTypeID))
                {
                    List<Element> listIT = Main.Instance.FindElementListOnGridByItemId(itemTypeID);
                    if (listIT != null)
                    {
                        foreach (Element elem in listIT)
                        {
                            if ((elem != null) && (elem.StateElem != ElementModel.ElemState.CARDBOARD_BOX) &&
                                ((!elem.isBroken) || (_activityModel.id == 2)))
                            {

                                // The activity's skill type is set on each candidate's item model
                                // before SortBestElem runs.
                                elem.itemModel.SetCurrentActivitySkillType(_activityModel.skill);
                                listElemWithTag.Add(elem);

                            }
                        }
                    }
                }
            }
        }

        // Sort by appealFactor
        Element.ELEM_SORT_TYPE elemSortType = _activityModel.GetElemSortType();
        Element.SortBestElem(ref listElemWithTag, elemSortType);

        // check existence
        if (_checkRecheable)
        {
            while (listElemWithTag.Count > 0)
            {
                Element elem = listElemWithTag[0];
                listElemWithTag.RemoveAt(0);

                if (_checkRecheable)
                {
                    List<GroundElement> path = PathFinder.GetPath(m_perfectMan.position, elem, _activityModel.CanUseMagicPouf);
                    if ((path != null) && (path.Count >= 1))
                    {
                        return elem;
                    }
                }
            }
        }
        else
        if (listElemWithTag.Count > 0)
        {
            return listElemWithTag[0];
        }

        return null;
    }

    /// <summary>
    /// Rolls against the weight the AI controller gives the model's first behavior. A weight of 30
    /// passes when a roll in [0, 100] is 30 or less, about 30% of the time. Models without
    /// behaviors always pass, and a null model fails.
    /// </summary>
    public bool checkWillForActivity(ActivityModel _activityModel)
    {
        if (_activityModel == null)
        {
            return false;
        }


        if (_activityModel.behaviorIdList.Count > 0)
        {
            float willd = m_pmAIController.computeBehaviorWeight((BehaviorModel.BEHAVIORS)_activityModel.behaviorIdList[0]);
            float randHappinessDecider = UnityEngine.Random.value * 100;
            if (randHappinessDecider > willd)
            {
                return false;
            }
        }

        return true;
    }


    /*Activity*/
    void InitializeActivity(bool _isPMAction, ActivityModel.ResultInfo _forceResult = null)
    {
        // Resets per-activity timing and flags. For an activity still in NULL, it then picks the
        // interaction element, decides the result, sets the loop timing, logs the start, applies
        // init consequences and enters WAIT_ITEM_LOADING. Failures either go through StopActivity
        // or clear currentActivity, which StartActivity detects.
        m_pauseDeltaTime = 0f;

        currentActivity.loopTimeRemaining = 0f;
        currentActivity.deltaTimeLoopCount = 0;
        isWalkingArround = false;
        m_waitAnimEnd = false;
        moveToInteractionElement = true;
        m_isResultApplied = false;

        if (currentActivity != null && currentActivityState == Activity.ACTIVITY_STATES.NULL)
        {

            currentActivity.loopTimeRemaining = 0;
            currentActivity.deltaTimeLoopCount = 0;

            ComputeElemForInteraction(currentActivity);

            m_perfectMan.aiController.LinkBehaviorActivity((int)currentActivityId);

            // Non-main players never fail: they take a random entry from successList, and without
            // one the activity stops.
            if (!m_perfectMan.PlayerInfo.isMainPlayer)
            {

                if (currentActivity.model.successList != null)
                {
                    currentActivity.activityResult = ChoseResult(currentActivity.model.successList);
                }
                else
                {
                    StopActivity(WSConst.ActivityBreakType.ACTIVITY_BREAK_CLASSIC);
                    return;
                }
            }
            else
            {
                // A forced result supplied with the request skips the roll.
                if (_forceResult == null)
                {
                    currentActivity.activityResult = ComputeResult(currentActivity);
                }
                else
                {
                    currentActivity.activityResult = _forceResult;
                }
            }

            if (currentActivity.activityResult == null)
            {
                Debug.LogError("Activity " + currentActivityId + " crash: No result found");
                StopActivity(WSConst.ActivityBreakType.ACTIVITY_BREAK_CLASSIC);
                return;
            }


            // set the result parameters
            if (currentActivity.productID > 0)
            {
                // For crafting, the product item chosen for this result type sets the loop length:
                // its timeCraft, or the result duration when that is 0. loopTimerInit counts as
                // time already spent. Example: timeCraft 20 and loopTimerInit 5 leave 15 s of a 20
                // s loop.
                currentActivity.productModelToCreateForResult = GetItemToCreateForResultType(currentActivity.activityResult.resultType, currentActivity.productID);

                if (currentActivity.productModelToCreateForResult == null)
                {
                    Debug.LogError("Activity crash: No item match for product ID: " + currentActivity.productID);
                    StopActivity(WSConst.ActivityBreakType.ACTIVITY_BREAK_CLASSIC);
                    return;
                }

                currentActivity.loopTimeRemaining = currentActivity.productModelToCreateForResult.timeCraft;
                if (currentActivity.loopTimeRemaining == 0)
                {
                    currentActivity.loopTimeRemaining = currentActivity.activityResult.duration;
                }
                currentActivity.loopDuration = currentActivity.loopTimeRemaining;
                currentActivity.loopEstimatedDuration = currentActivity.loopDuration;

                if (currentActivity.loopTimerInit >= 0)
                {
                    currentActivity.loopTimeRemaining -= currentActivity.loopTimerInit;
                }
            }
            else
            {
                currentActivity.loopTimeRemaining = currentActivity.activityResult.duration;
                currentActivity.loopDuration = currentActivity.loopTimeRemaining;
                currentActivity.loopEstimatedDuration = currentActivity.loopDuration;
            }

            currentActivity.isPMAction = _isPMAction;

            if (ActivityModel.IsActivityNeedLog(currentActivityId))
            {
                uint usedElementItemID = (currentActivity.elemUsed == null) ? 0 : (uint)currentActivity.elemUsed.id;
                ActionLoggerManager.instance.AddAction(new ActivityStartLog(currentActivityId, usedElementItemID, (int)currentActivity.productID, currentActivity.activityResult.resultType, currentActivity.activityResult.indexResult, currentActivity.isPMAction));
            }

            // Init consequences run before the state leaves NULL and can end the activity, hence
            // the null check.
            ApplyInitConsequences();


            if (currentActivity != null)
            {   // Wait the element load
                ChangeActivityState(Activity.ACTIVITY_STATES.WAIT_ITEM_LOADING);
            }
        }
        else
        {
            Debug.LogError("Can't initialize activity");
            currentActivity = null;
        }
    }

    /// <summary>
    /// Returns the next animation tag, or -1 for none. Each call advances the state machine by one
    /// step. When a state has no animation, the method recurses, so one call can pass through
    /// several states. When the controller is paused or this is a second call in the same frame,
    /// the LOOP state plays the stand animation.
    /// </summary>
    public int GetSequenceAnimTag(float _timeSinceStart)
    {
        if (m_isActivityPaused)
        {
            m_animSequenceDone = true;
        }

        bool lastAnimSeqDone = m_animSequenceDone;
        m_animSequenceDone = true;

        int needtag = -1;

        if (currentActivity != null)
        {
            switch (currentActivityState)
            {
                // An activity still in NULL here was never initialized, so it is dropped.
                case Activity.ACTIVITY_STATES.NULL:
                    MustBeInObject = false;
                    StopActivity(WSConst.ActivityBreakType.ACTIVITY_BREAK_CLASSIC);
                    break;

                case Activity.ACTIVITY_STATES.WAIT_ITEM_LOADING:
                case Activity.ACTIVITY_STATES.MOVING:
                    // BEGIN is refused when the used element no longer interests the activity.
                    // That aborts the activity, and -1 is returned.
                    if ((this.ChangeActivityState(Activity.ACTIVITY_STATES.BEGIN)) == true)
                    {
                        // With loopTimerInit set, the start animation is skipped. The recursive
                        // call lands in BEGIN and goes straight to LOOP.
                        if (currentActivity.loopTimerInit >= 0)
                        {
                            return GetSequenceAnimTag(_timeSinceStart);
                        }
                        // The character is held in the object for the start animation unless it
                        // disappears with a pouf.
                        MustBeInObject = !m_pouf; 
                        // play Start anim
                        if (!m_pouf)
                        {
                            needtag = currentActivity.GetAnim(ActivityModel.ACTIVITY_ANIM.START);
                        }
                        else
                        {
                            Log.Print("Pouf magic override start animation !", Log.FILTER.POUF);
                            needtag = GDModel.instance.animPouf_Disapear_Tag;
                        }

                        // Without a start animation the method recurses into the BEGIN step at
                        // once.
                        if (needtag < 0)
                        {
                            needtag = GetSequenceAnimTag(_timeSinceStart);
                        }
                    }
                    else
                    {
                        needtag = -1;
                    }
                    break;

                case Activity.ACTIVITY_STATES.BEGIN:
                    ChangeActivityState(Activity.ACTIVITY_STATES.LOOP);
                    MustBeInObject = true;
                    // play Loop anim
                    needtag = currentActivity.GetAnim(ActivityModel.ACTIVITY_ANIM.LOOP);
                    // A timed loop without its own animation plays the stand animation instead.
                    if (needtag < 0 && currentActivity.loopDuration > 0)
                    {
                        needtag = GDModel.instance.animStand_Tag;
                    }

                    // Any loop tag sets m_waitAnimEnd; ActivityAnimEnd clears it again.
                    if (needtag >= 0)
                    {
                        m_waitAnimEnd = true;
                    }

                    // used item
                    if (currentActivity.elemForInteraction != null && currentActivity.elemUsed != null && currentActivity.elemForInteraction != currentActivity.elemUsed)
                    {
                        // A separate used element plays its own start animation, and
                        // OnPlayAnimUsedItem then supplies its loop tag.
                        currentActivity.elemUsed.PlayAnimTag(currentActivity.GetAnim(ActivityModel.ACTIVITY_ANIM.START, currentActivity.elemUsed, 0), OnPlayAnimUsedItem);
                    }

                    break;

                case Activity.ACTIVITY_STATES.LOOP:
                    MustBeInObject = true;

                    // play Loop anim
                    needtag = currentActivity.GetAnim(ActivityModel.ACTIVITY_ANIM.LOOP);
                    // The stand animation is also used when this is a repeated call within one
                    // frame.
                    if ((needtag < 0 && currentActivity.loopDuration > 0) ||
                        (lastAnimSeqDone))
                    {
                        needtag = GDModel.instance.animStand_Tag;
                    }

                    // used item
                    if (currentActivity.elemForInteraction != null && currentActivity.elemUsed != null && currentActivity.elemForInteraction != currentActivity.elemUsed && currentActivity.elemUsed.currentAnimState == null)
                    {
                        // The used element's loop is restarted only when no animation is running
                        // on it.
                        currentActivity.elemUsed.PlayAnimTag(currentActivity.GetAnim(ActivityModel.ACTIVITY_ANIM.LOOP, currentActivity.elemUsed, 0), OnPlayAnimUsedItem);
                    }


                    break;

                case Activity.ACTIVITY_STATES.LOOP_ENDING:
                    // Requests END_ACTIVITY, which ManageLoopActivity may turn into another loop
                    // cycle. It then plays the end animation, or the pouf one, and recurses when
                    // there is none.
                    ChangeActivityState(Activity.ACTIVITY_STATES.END_ACTIVITY);
                    MustBeInObject = true;
                    // play End anim
                    if (!m_pouf)
                    {
                        needtag = currentActivity.GetAnim(ActivityModel.ACTIVITY_ANIM.END);
                    }
                    else
                    {
                        needtag = GDModel.instance.animPouf_Disapear_Tag;
                    }
                    if (needtag < 0)
                    {
                        needtag = GetSequenceAnimTag(_timeSinceStart);
                    }


                    // used item
                    if (currentActivity.elemForInteraction != null && currentActivity.elemUsed != null && currentActivity.elemForInteraction != currentActivity.elemUsed)
                    {
                        currentActivity.elemUsed.PlayAnimTag(currentActivity.GetAnim(ActivityModel.ACTIVITY_ANIM.END, currentActivity.elemUsed, 0), null);
                    }
                    break;

                case Activity.ACTIVITY_STATES.END_ACTIVITY:
                    // The result animation follows the result type: PREMIUM, SUCCESS and FAILURE
                    // each select their own animation, and anything else uses the success one.
                    MustBeInObject = !m_pouf;
                    if (currentActivity.activityResult != null)
                    {
                        ActivityModel.ACTIVITY_ANIM animType = ActivityModel.ACTIVITY_ANIM.SUCCESS_1;
                        if (currentActivity.activityResult.resultType == ActivityModel.RESULT_TYPE.PREMIUM)
                        {
                            animType = ActivityModel.ACTIVITY_ANIM.SUCCESS_PREMIUM;
                        }
                        else if (currentActivity.activityResult.resultType == ActivityModel.RESULT_TYPE.SUCCESS)
                        {
                            animType = ActivityModel.ACTIVITY_ANIM.SUCCESS_1;
                        }
                        else if (currentActivity.activityResult.resultType == ActivityModel.RESULT_TYPE.FAILURE)
                        {
                            animType = ActivityModel.ACTIVITY_ANIM.FAIL_1;
                        }
                        needtag = currentActivity.GetAnim(animType);
                    }

                    if (needtag >= 0)
                    {
                        m_waitAnimEnd = true;
                    }

                    // Entering RESULT applies the result consequences. If there is no result
                    // animation to wait for, the activity stops right away.
                    ChangeActivityState(Activity.ACTIVITY_STATES.RESULT);
                    break;

                case Activity.ACTIVITY_STATES.RESULT:
                    // Reached on the call after the result animation: the activity ends and no tag
                    // is returned.
                    MustBeInObject = false;
                    needtag = -1;
                    StopActivity(WSConst.ActivityBreakType.ACTIVITY_BREAK_CLASSIC);
                    break;
            }
        }

        return needtag;
    }

    /// <summary>
    /// Sends a walking activity to a random reachable quarter near the character, and stops the
    /// activity when none is found. The flag is cleared either way, so the next leg waits for
    /// MoveEnd.
    /// </summary>
    void ComputeMove()
    {
        if (isWalkingArround && m_perfectMan != null)
        {
            Quarter newRandQuarter = Main.Instance.grid.GetRandReachableQuarter(Main.Instance.getQuarterAt(m_perfectMan.position), 3, 15, true);

            if (newRandQuarter == null)
            {
                StopActivity(WSConst.ActivityBreakType.ACTIVITY_BREAK_CLASSIC);
            }
            else
            {
                m_perfectMan.GotoGround(newRandQuarter, false);
            }
        }

        m_bComputeMove = false;
    }

    /// <summary>
    /// Signals that the current walk leg has ended; the next LOOP Update picks a new destination.
    /// </summary>
    public void MoveEnd()
    {
        m_bComputeMove = true;
    }

    /// <summary>
    /// Called when an activity animation ends. If an end was awaited, RESULT stops the activity and
    /// END_ACTIVITY moves to RESULT. Otherwise, an animation ending in MOVING or BEGIN moves the
    /// state to LOOP.
    /// </summary>
    public void ActivityAnimEnd()
    {
        if (m_waitAnimEnd)
        {   // Stop the activity
            m_waitAnimEnd = false;
            if (currentActivityState == Activity.ACTIVITY_STATES.RESULT)
            {
                StopActivity(WSConst.ActivityBreakType.ACTIVITY_BREAK_CLASSIC);
            }
            else if (currentActivityState == Activity.ACTIVITY_STATES.END_ACTIVITY)
            {
                ChangeActivityState(Activity.ACTIVITY_STATES.RESULT);
            }
        }
        else if (currentActivityState == Activity.ACTIVITY_STATES.MOVING || currentActivityState == Activity.ACTIVITY_STATES.BEGIN)
        {   // just loop
            ChangeActivityState(Activity.ACTIVITY_STATES.LOOP);
        }
    }

    /// <summary>
    /// Runs the side effects of entering a state and then stores it; returns false when the
    /// transition stopped or aborted the activity. Some transitions redirect. MOVING while walking
    /// becomes LOOP, and MOVING with missing graphics becomes WAIT_ITEM_LOADING. WAIT_ITEM_LOADING
    /// with nothing to load becomes MOVING. LOOP_ENDING and END_ACTIVITY may restart the loop
    /// through ManageLoopActivity. With no activity, the state reads as NULL.
    /// </summary>
    public bool ChangeActivityState(Activity.ACTIVITY_STATES _activityState)
    {
        bool changeAnim = false;

        if (currentActivity != null)
        {   // Changement d'animation
            switch (_activityState)
            {
                case Activity.ACTIVITY_STATES.NULL:
                    break;

                case Activity.ACTIVITY_STATES.WAIT_ITEM_LOADING:
                    if (FxTimer != null)
                    {
                        FxTimer.Stop(true);
                    }
                    // requestLoad stays true only when neither element needs its graphics loaded
                    // or its animation XML fetched.
                    bool requestLoad = true;

                    Destroy(m_interactionItemAnimsXMLLoader);
                    m_interactionItemAnimsXMLLoader = null;
                    currentActivity.interactionItemAnimsInfos = null;
                    if (currentActivity.elemForInteraction != null)
                    {
                        // Missing graphics are loaded. Animated items also need their animation
                        // XML, fetched through an ObjectLoader whose callback stores the
                        // AnimationModel.
                        if ((currentActivity.elemForInteraction.graphicObject == null) || (currentActivity.elemForInteraction.itemModel.animated))
                        {
                            requestLoad = false;

                            currentActivity.elemForInteraction.LoadGraph(false);

                            // Attente chargement de l'anim pour un element ANIMATED
                            if (currentActivity.elemForInteraction.itemModel.animated)
                            {
                                WwwRes newXmlPack = ObjectFactory.instance.GetXmlLoader(AnimationModel.getAnimationFilename(currentActivity.elemForInteraction.itemModel.id, true));
                                m_interactionItemAnimsXMLLoader = gameObject.AddComponent<ObjectLoader>();
                                m_interactionItemAnimsXMLLoader.SetParams(newXmlPack, string.Empty, typeof(string), OnInteractionItemAnimsXmlLoaded);
                            }
                        }
                    }

                    // Attente chargement
                    Destroy(m_usedItemAnimsXMLLoader);
                    m_usedItemAnimsXMLLoader = null;
                    currentActivity.usedItemAnimsInfos = null;
                    // The used element is only handled here when it differs from the interaction
                    // element.
                    if ((currentActivity.elemForInteraction != null) && (currentActivity.elemUsed != null) && (currentActivity.elemUsed != currentActivity.elemForInteraction))
                    {
                        if ((currentActivity.elemUsed.graphicObject == null) || (currentActivity.elemUsed.itemModel.animated))
                        {
                            requestLoad = false;

                            currentActivity.elemUsed.LoadGraph(false);

                            // Attente chargement de l'anim pour un element ANIMATED
                            if (currentActivity.elemUsed.itemModel.animated)
                            {
                                WwwRes newXmlPack = ObjectFactory.instance.GetXmlLoader(AnimationModel.getAnimationFilename(currentActivity.elemUsed.itemModel.id, true));
                                m_usedItemAnimsXMLLoader = gameObject.AddComponent<ObjectLoader>();
                                m_usedItemAnimsXMLLoader.SetParams(newXmlPack, string.Empty, typeof(string), OnUsedItemAnimsXmlLoaded);
                            }

                        }
                    }


                    if (requestLoad)
                    {
                        return ChangeActivityState(Activity.ACTIVITY_STATES.MOVING);
                    }

                    break;

                case Activity.ACTIVITY_STATES.MOVING:
                    if (FxTimer != null)
                    {
                        FxTimer.Stop(true);
                    }

                    // Walking activities skip the move and begin looping immediately.
                    if (isWalkingArround)
                    {
                        m_hasActivityBegun = true;
                        _activityState = Activity.ACTIVITY_STATES.LOOP;
                        ComputeMove();
                    }
                    else if (!isWalkingArround && (currentActivity.elemForInteraction != null) && moveToInteractionElement)
                    {   // Go to Interaction Point

                        // If either element's graphics are still missing, they are loaded and the
                        // state becomes WAIT_ITEM_LOADING instead.
                        if (((currentActivity.elemForInteraction.graphicObject == null) || (currentActivity.elemUsed != null && currentActivity.elemUsed != currentActivity.elemForInteraction && currentActivity.elemUsed.graphicObject == null)))
                        {
                            currentActivity.elemForInteraction.LoadGraph(false);

                            if (currentActivity.elemForInteraction != currentActivity.elemUsed && currentActivity.elemUsed != null)
                            {
                                currentActivity.elemUsed.LoadGraph(false);
                            }

                            _activityState = Activity.ACTIVITY_STATES.WAIT_ITEM_LOADING;
                        }
                        else
                        {
                            // The activity is cancelled with a refusal animation when no path
                            // exists. The same happens when the element has no interaction points
                            // and is not alwaysAccessible.
                            List<GroundElement> path = PathFinder.GetPath(m_perfectMan.position, currentActivity.elemForInteraction, currentActivity.model.CanUseMagicPouf);
                            if (path == null || path.Count < 1 || (currentActivity.elemForInteraction.InteractionPointTab == null && currentActivity.elemForInteraction.itemModel.alwaysAccessible == false))
                            {
                                Log.Warn("Activity " + currentActivityId + " stopped because no path found in element : " + currentActivity.elemForInteraction.itemId, 4);
                                m_perfectMan.aiController.PlayNo(true, true);
                                StopActivity(WSConst.ActivityBreakType.ACTIVITY_BREAK_CANCEL);
                                return false;
                            }

                            Vector3 interactionWorldTarget = Vector3.zero;
                            // When an interaction point applies, the last path node is swapped for
                            // a GroundTarget at that point. The character then walks to the point
                            // rather than to the cell.
                            if (GetInteractionWorldPos(currentActivity.elemForInteraction, path[path.Count - 1], currentActivity.model.CanUseMagicPouf, ref interactionWorldTarget))
                            {
                                GroundTarget worldTarget = gameObject.GetComponent<GroundTarget>();
                                if (worldTarget == null)
                                {
                                    worldTarget = gameObject.AddComponent<GroundTarget>();
                                }
                                worldTarget.worldPosition = interactionWorldTarget;
                                worldTarget.groundElementRef = path[path.Count - 1];

                                path.RemoveAt(path.Count - 1);
                                path.Add(worldTarget);
                            }



                            // The animation queue is rebuilt: a MOVE along the path (or a teleport
                            // to its end), followed by the ACTIVITY state on the interaction
                            // element.
                            m_perfectMan.ClearAnimStateQueue();
                            if (currentActivity.teleportPM == false)
                            {
                                object[] parameters = new object[] { false, path, true, currentActivity.run };
                                m_perfectMan.EnqueueAnimState(CharacterConstants.ANIMATION_STATES.MOVE, parameters);
                            }
                            else
                            {
                                GroundElement final = path[path.Count - 1];
                                m_perfectMan.SetWorldPositionOnQuarter(final.worldPosition);
                            }
                            m_perfectMan.EnqueueAnimState(CharacterConstants.ANIMATION_STATES.ACTIVITY, currentActivity.elemForInteraction);
                            m_perfectMan.FinishCurrentAnimState();
                        }
                    }
                    else if ((currentActivity.elemForInteraction != null))
                    {
                        // With moveToInteractionElement off, or with no interaction element, the
                        // activity animation starts where the character stands.
                        m_perfectMan.EnqueueAnimState(CharacterConstants.ANIMATION_STATES.ACTIVITY);
                        m_perfectMan.FinishCurrentAnimState();
                    }
                    else
                    {
                        m_perfectMan.EnqueueAnimState(CharacterConstants.ANIMATION_STATES.ACTIVITY);
                        m_perfectMan.FinishCurrentAnimState();
                    }
                    break;

                case Activity.ACTIVITY_STATES.BEGIN:
                    EnableActivityFx(false);
                    if (FxTimer != null)
                    {
                        FxTimer.Stop(true);
                    }
                    changeAnim = true;
                    // Interest is checked on arrival, not when the activity was chosen. A failing
                    // check aborts the activity and plays the refusal animation.
                    if (currentActivity.elemUsed != null && currentActivity.elemUsed.ElemModel != null)
                    {
                        if (!currentActivity.elemUsed.ElemModel.IsInterestingForActivity(currentActivity.model))
                        {
                            AbortActivity();
                            m_perfectMan.aiController.PlayNo(true);
                            return false;
                        }
                        else
                        {
                            currentActivity.elemUsed.ElemModel.LosesInterestForActivity(currentActivity.model);
                        }
                    }

                    if (ActivityModel.IsActivityNeedLog(currentActivityId))
                    {
                        ActionLoggerManager.instance.AddAction(new ActivityBeginLog(currentActivityId));
                    }

                    m_hasActivityBegun = true;

                    // The used element, interaction element, tool and character are selected, and
                    // the tool is hidden, for the activity's duration; StopActivity reverses all
                    // of these.
                    if (currentActivity.elemUsed != null)
                    {
                        currentActivity.elemUsed.SetSelected(true);
                    }
                    if (currentActivity.elemForInteraction != null)
                    {
                        currentActivity.elemForInteraction.SetSelected(true);
                    }
                    if (currentActivity.usedToolElem != null)
                    {
                        currentActivity.usedToolElem.SetSelected(true);
                        currentActivity.usedToolElem.Hide();
                    }
                    m_perfectMan.SetSelected(true);

                    break;

                case Activity.ACTIVITY_STATES.LOOP:
                    changeAnim = true;

                    // The loop tail timers restart at zero; OnAnimSequencelaunch fills them once
                    // the loop sequence starts.
                    currentActivity.loopAnimEndTimer = 0;
                    currentActivity.loopAnimEndDuration = 0;

                    ComputeEstimatedLoopDuration();

                    // A zero-length loop has no timer to show.
                    if (currentActivity.loopDuration > 0)
                    {
                        FxTimer.OnLoop();
                    }
                    else
                    {
                        FxTimer.Stop(true);
                    }

                    break;

                case Activity.ACTIVITY_STATES.LOOP_ENDING:
                    // Returns true after restarting the loop for another cycle, and leaves the
                    // stored state unchanged.
                    if (ManageLoopActivity())
                    {
                        return true;
                    }

                    changeAnim = true;
                    // With no animation to wait for, the end step happens now.
                    if (!m_waitAnimEnd)
                    {
                        ChangeActivityState(Activity.ACTIVITY_STATES.END_ACTIVITY);
                        return true;
                    }
                    break;

                case Activity.ACTIVITY_STATES.END_ACTIVITY:
                    if (ManageLoopActivity())
                    {
                        return true;
                    }

                    changeAnim = true;
                    // With no end animation pending, the result is applied and the activity stops,
                    // so the method returns false.
                    if (!m_waitAnimEnd)
                    {
                        ApplyResultConsequences();

                        StopActivity(WSConst.ActivityBreakType.ACTIVITY_BREAK_CLASSIC);
                        return false;
                    }
                    break;

                case Activity.ACTIVITY_STATES.RESULT:
                    changeAnim = true;
                    // Result consequences are applied on the first entry into RESULT;
                    // ApplyResultConsequences also refuses to run twice.
                    if (currentActivityState != Activity.ACTIVITY_STATES.RESULT)
                    {
                        ApplyResultConsequences();
                    }

                    if (!m_waitAnimEnd)
                    {
                        StopActivity(WSConst.ActivityBreakType.ACTIVITY_BREAK_CLASSIC);
                        return false;
                    }
                    break;

            }

            currentActivityState = _activityState;

            // The ACTIVITY animation state is queued again only when the character is not already
            // in it, so state changes within one activity animation keep it running.
            if (changeAnim)
            {
                if (m_perfectMan.currentAnimState == null || m_perfectMan.currentAnimState.GetStateType() != (int)CharacterConstants.ANIMATION_STATES.ACTIVITY)
                {
                    m_perfectMan.ClearAnimStateQueue();
                    m_perfectMan.EnqueueAnimState(CharacterConstants.ANIMATION_STATES.ACTIVITY);
                    m_perfectMan.FinishCurrentAnimState();
                }
            }
        }
        else
        {
            currentActivityState = Activity.ACTIVITY_STATES.NULL;
        }

        return true;
    }

    /*
     * StopActivity
    */

    public void StopActivity(WSConst.ActivityBreakType _breakType = WSConst.ActivityBreakType.ACTIVITY_BREAK_CLASSIC)
    {
        // While consequences hold the lock, only the request is recorded. Otherwise the order of
        // teardown matters. Requirements and elements are released and the flags reset first.
        // Logging and learning then read the activity before currentActivity is cleared.
        // Occupancy, notifications, AI states, FX and missions are refreshed last.
        if (m_isStopActivityLocked)
        {
            m_stopActivity = true;
            m_stopBreakType = _breakType;
            return;
        }

        EnableActivityFx(false);

        FxTimer.Stop(false);

        // Requirement runtime state is reset so the next evaluation starts clean; with no activity
        // this returns false and does nothing.
        ResetRequirements(currentActivity);

        if ((currentActivity != null) && (m_perfectMan.PlayerInfo.isMainPlayer))
        {
            m_pmAIController.StoppedModifier(GDModel.INTERFACE_ANIMS_MODIFIER_TYPE.ACTIVITY, currentActivityId.ToString());
        }

        Destroy(m_usedItemAnimsXMLLoader);
        m_usedItemAnimsXMLLoader = null;


        // Every element flagged by this activity is freed before the activity itself is cleared.
        ClearElemUsed();

        m_pauseDeltaTime = 0f;

        isWalkingArround = false;
        m_waitAnimEnd = false;
        m_bComputeMove = false;
        m_finishActivity = false;
        m_stopActivity = false;
        m_abortActivity = false;
        m_isStopActivityLocked = false;

        if (currentActivity != null)
        {
            // Stop used item animation
            if (currentActivity.elemUsed != null)
            {
                currentActivity.elemUsed.StopAnim();
                currentActivity.elemUsed.SetSelected(false);
            }
            if (currentActivity.elemForInteraction != null)
            {
                currentActivity.elemForInteraction.SetSelected(false);
            }

            if (currentActivity.usedToolElem != null)
            {
                currentActivity.usedToolElem.SetSelected(false);
                currentActivity.usedToolElem.Show();
            }
            m_perfectMan.SetSelected(false);

            if (ActivityModel.IsActivityNeedLog(currentActivityId))
            {
                // A break type stored by FinishActivity replaces a plain CLASSIC stop. A CLASSIC
                // stop of an activity that was not running is logged as CANCEL.
                if ((m_finishBreakType.Count != 0) && (_breakType == WSConst.ActivityBreakType.ACTIVITY_BREAK_CLASSIC))
                {
                    _breakType = m_finishBreakType[0];
                }

                if (_breakType == WSConst.ActivityBreakType.ACTIVITY_BREAK_CLASSIC)
                {
                    if (!isActivityRunning || isWalkingArround)
                    {
                        _breakType = WSConst.ActivityBreakType.ACTIVITY_BREAK_CANCEL;
                    }
                }

                // The stop log records the happiness gauge at the moment of stopping.
                ActivityStopLog activityStopLog = new ActivityStopLog(currentActivity.model, _breakType, m_perfectMan.PlayerInfo.GetGauge(GDConst.GAUGES.HAPPINESS));

                // Learning happens only for applied, non-failure results of activities with a
                // positive skill; any crafted product is learned too.
                if ((m_isResultApplied) && (currentActivity.activityResult.resultType != ActivityModel.RESULT_TYPE.FAILURE) && (currentActivity.model.skill > 0))
                {
                    // Learn activity
                    m_perfectMan.PlayerInfo.LearnActivity(currentActivityId);

                    // Learn the item crafted if any
                    if (currentActivity.productModelToCreateForResult != null)
                    {
                        m_perfectMan.PlayerInfo.LearnItem(currentActivity.productModelToCreateForResult.id);
                    }
                }

                if (m_isResultApplied)
                {
                    // Improve player skill
                    if ((currentActivity.model.skill != 0) &&
                        !currentActivity.isPMAction &&
                        MissionsManager.Instance.IsActivitySkillEnabled())
                    {
                        // Skill ids are one-based in the model and zero-based in the enum, so
                        // skill 3 maps to enum value 2. The gain comes from the used item when
                        // there is one, else from the global default. Only non-PM actions gain
                        // skill, and only when missions allow it.
                        GDConst.SKILLS skill = (GDConst.SKILLS)(currentActivity.model.skill - 1);

                        int skillGain = GDModel.instance.activitySkillGain;

                        if (currentActivity.elemUsed != null)
                        {
                            skillGain = currentActivity.elemUsed.itemModel.GetActivitySkillGainCount(currentActivity.model);
                        }

                        m_perfectMan.ImproveSkillPlayer(currentActivity.isMission, skill, skillGain);
                    }


                    // Mission objectives receive the activity and the used element for the use,
                    // clean (activity 25) and repair (activity 2) objectives. Their results are
                    // attached to the stop log.
                    activityStopLog.AddObjectivesInfoList(MissionsManager.Instance.ManageObjectiveEvent(MissionsConstants.Objectif.ACTIVITY, currentActivityId));

                    // obj used
                    if ((currentActivity.elemUsed != null) && (!currentActivity.elemUsed.itemModel.IsWaste()) && (!currentActivity.elemUsed.itemModel.IsFood()))
                    {
                        activityStopLog.AddObjectivesInfoList(MissionsManager.Instance.ManageObjectiveEvent(MissionsConstants.Objectif.OBJECT_USE, currentActivity.elemUsed.ElemModel));
                    }
                    // obj clean
                    if ((currentActivityId == 25) && (!currentActivity.elemUsed.itemModel.IsWaste()))
                    {
                        activityStopLog.AddObjectivesInfoList(MissionsManager.Instance.ManageObjectiveEvent(MissionsConstants.Objectif.OBJECT_CLEAN, currentActivity.elemUsed.ElemModel));
                    }
                    // obj reparer
                    if (currentActivityId == 2)
                    {
                        activityStopLog.AddObjectivesInfoList(MissionsManager.Instance.ManageObjectiveEvent(MissionsConstants.Objectif.OBJECT_REPAIR, currentActivity.elemUsed.ElemModel));
                    }
                }

                ActionLoggerManager.instance.AddAction(activityStopLog);
            }

            if (m_isResultApplied)
            {
                // The item-created popup needs m_productElemModel and is queued for new clothes
                // sets or crafted products.
                if (currentActivity.isNewClothesSets || (currentActivity.productModelToCreateForResult != null))
                {
                    if (m_productElemModel != null)
                    {
                        PopupManager.instance.AddPopupLater("popup_item_created", 0, m_productElemModel);
                    }
                }
            }

            m_productElemModel = null;
            // The AI is told which activity ended before currentActivity is cleared.
            m_perfectMan.aiController.ActivityEnd(currentActivityId);

            currentActivity = null;
            m_hasActivityBegun = false;
            m_finishBreakType.Clear();
        }
        m_isResultApplied = false;

        // The animation queue is cleared only if an activity state was active, so stopping while
        // idle leaves the character's animations alone.
        if (currentActivityState != Activity.ACTIVITY_STATES.NULL)
        {
            m_perfectMan.ClearAnimStateQueue();
            m_perfectMan.FinishCurrentAnimState();
        }

        currentActivityState = Activity.ACTIVITY_STATES.NULL;

        // Occupancy, notifications, AI state activation, the timer FX and missions are refreshed
        // even when nothing was running.
        m_perfectMan.RefreshQuarterOccupancy();

        m_perfectMan.ShowStandByNotificationAndPop();
        m_pmAIController.ApplyPMStatesActivationChange();

        FxTimer.Stop(false);

        MissionsManager.Instance.RefreshMissions();
    }

    /// <summary>
    /// Ends the activity at the next LOOP frame instead of at loop end. Only the first break type
    /// given before the stop is kept.
    /// </summary>
    public void FinishActivity(WSConst.ActivityBreakType _breakType)
    {
        m_finishActivity = true;
        SetFinishBreakType(_breakType);
    }

    public bool Pouf
    {
        get { return m_pouf; }
        set { m_pouf = value; }
    }

    public bool MustBeInObject
    {
        get { return m_mustBeInObject; }
        set { m_mustBeInObject = value; }
    }

    /// <summary>
    /// Asks the player for the favorite among the model's product ids. Favorites without an item
    /// model are dropped until one has a model; returns 0 when none remains.
    /// </summary>
    private uint GetFavoriteProductForActivity(ActivityModel _activityModel)
    {
        if (_activityModel != null)
        {
            List<uint> productIdList = _activityModel.GetAllProductIdList(true, true);
            if (productIdList != null)
            {
                while (productIdList.Count != 0)
                {
                    uint favoriteProductId = m_perfectMan.PlayerInfo.GetFavoriteItem(productIdList);
                    ItemModel itemModel = ItemModel.GetItemModel(favoriteProductId);
                    if (itemModel != null)
                    {
                        return favoriteProductId;
                    }
                    productIdList.Remove(favoriteProductId);
                }
            }
        }

        return 0;
    }

    /// <summary>
    /// Maps the requested product to the item actually created for the result type, and returns
    /// null for id 0. Success keeps the product, and premium uses idPremium when set. Failure uses
    /// idObjectFail when set. Otherwise clothes get a default missed item by pants type or item
    /// type (hat, 59, 57), and drawings or paintings get the default missed painting. Cloth and
    /// painting fallbacks without an item model keep the original.
    /// </summary>
    private ItemModel GetItemToCreateForResultType(ActivityModel.RESULT_TYPE _resultType, uint _itemIDToCreate)
    {
        if (_itemIDToCreate == 0)
        {
            return null;
        }

        // Get default item
        ItemModel itemModel = ItemModel.GetItemModel(_itemIDToCreate);

        if (itemModel != null)
        {
            switch (_resultType)
            {
                case ActivityModel.RESULT_TYPE.FAILURE:
                    if (itemModel.idObjectFail > 0)
                    {
                        itemModel = ItemModel.GetItemModel(itemModel.idObjectFail);
                    }
                    else if (itemModel.IsCloth())
                    {
                        ItemModel.PantsType pantsType = itemModel.getPantsType();
                        // The slip default is used when no branch below matches.
                        int itemFailId = GDModel.instance.missedDefaultSlip;

                        switch (pantsType)
                        {
                            case ItemModel.PantsType.PANTSTYPE_CALECON:
                            case ItemModel.PantsType.PANTSTYPE_SLIP:

                                itemFailId = GDModel.instance.missedDefaultSlip;
                                break;

                            case ItemModel.PantsType.PANTSTYPE_PANTALON:
                                itemFailId = GDModel.instance.missedDefaultPant;
                                break;

                            case ItemModel.PantsType.PANTSTYPE_SHORTCOURT:
                                itemFailId = GDModel.instance.missedDefaultShort;
                                break;

                            default:

                                if (itemModel.itemTypeId == (uint)ItemModel.ItemType.HAT_TYPE) // is Hat type Id
                                {
                                    itemFailId = GDModel.instance.missedDefaultHat;
                                }
                                else if (itemModel.itemTypeId == 59) // is Shoes type Id
                                {
                                    itemFailId = GDModel.instance.missedDefaultShoes;
                                }
                                else if (itemModel.itemTypeId == 57)// is TOPType
                                {
                                    itemFailId = GDModel.instance.missedDefaultTop;
                                }

                                break;
                        }

                        ItemModel cloth = ItemModel.GetItemModel(itemFailId);
                        if (cloth != null)
                        {
                            itemModel = cloth;
                        }
                    }
                    else if (itemModel.isDrawingOrPainting())
                    {
                        ItemModel drawing = ItemModel.GetItemModel(GDModel.instance.missedDefaultPainting);

                        if (drawing != null)
                        {
                            itemModel = drawing;
                        }
                    }
                    break;

                case ActivityModel.RESULT_TYPE.PREMIUM:
                    if (itemModel.idPremium > 0)
                    {
                        itemModel = ItemModel.GetItemModel(itemModel.idPremium);
                    }
                    break;
            }
        }

        return itemModel;
    }

    /// <summary>
    /// Completion callback for the used element's animation XML; nulling the field lets Update's
    /// loading poll proceed. A load error, a stopped activity or a root tag other than animations
    /// stops the activity. Otherwise the parsed AnimationModel is stored on the activity.
    /// </summary>
    void OnUsedItemAnimsXmlLoaded(ObjectLoader _obj)
    {
        m_usedItemAnimsXMLLoader = null;
        if (_obj.error != null || currentActivity == null)
        {
            StopActivity(WSConst.ActivityBreakType.ACTIVITY_BREAK_CLASSIC);
        }
        else
        {
            XMLParser xmlParser = new XMLParser();
            XMLNode rootNode = xmlParser.Parse(_obj.Text);
            if (rootNode == null || rootNode.tag != "animations")
            {
                StopActivity(WSConst.ActivityBreakType.ACTIVITY_BREAK_CLASSIC);
                return;
            }
            currentActivity.usedItemAnimsInfos = new AnimationModel(rootNode);
        }
    }

    /// <summary>
    /// Same as OnUsedItemAnimsXmlLoaded, but for the interaction element's animation XML.
    /// </summary>
    void OnInteractionItemAnimsXmlLoaded(ObjectLoader _obj)
    {
        m_interactionItemAnimsXMLLoader = null;
        if (_obj.error != null || currentActivity == null)
        {
            StopActivity(WSConst.ActivityBreakType.ACTIVITY_BREAK_CLASSIC);
        }
        else
        {
            XMLParser xmlParser = new XMLParser();
            XMLNode rootNode = xmlParser.Parse(_obj.Text);
            if (rootNode == null || rootNode.tag != "animations")
            {
                StopActivity(WSConst.ActivityBreakType.ACTIVITY_BREAK_CLASSIC);
                return;
            }
            currentActivity.interactionItemAnimsInfos = new AnimationModel(rootNode);
        }
    }

    /// <summary>
    /// Keeps only the first break type; later ones are ignored until StopActivity clears the list.
    /// </summary>
    void SetFinishBreakType(WSConst.ActivityBreakType _activityBreakType)
    {
        if (m_finishBreakType.Count == 0)
        {
            m_finishBreakType.Add(_activityBreakType);
        }
    }

    void ResetFinishBreakType()
    {
        m_finishBreakType.Clear();
    }

    /// <summary>
    /// Diagnoses a refused element by checking, in order, that it exists and has an item model. It
    /// must not be broken (activity 2 exempt) and must be integrated in game (2 and 25 exempt). Its
    /// item id must be supported, its level must not exceed the player's (2 and 25 exempt), and it
    /// must not be in a cardboard box. Only the first failure is logged; true means no reason was
    /// found.
    /// </summary>
    bool RefusalLog(ActivityModel _activityModel, Element _element)
    {
        // get elemWithTag
        if (_element == null)
        {
            Debug.LogError("Activity: " + _activityModel.id + "-" + _activityModel.name + " refused because no element available found");
            return false;
        }


        // check item
        if (_element.itemModel == null)
        {
            Debug.LogError("Activity: " + _activityModel.id + "-" + _activityModel.name + " refused because no item defined in element to use");
            return false;
        }

        // check state
        if (_element.isBroken && (_activityModel.id != 2))
        {
            Debug.LogError("Activity: " + _activityModel.id + "-" + _activityModel.name + " refused because item " + _element.name + " is broken.");
            return false;
        }

        if ((!_element.itemModel.integratedingame) && (_activityModel.id != 2) && (_activityModel.id != 25))
        {
            Debug.LogError("Activity: " + _activityModel.id + "-" + _activityModel.name + " refused because item " + _element.name + " is not integrated in game.");
            return false;
        }

        // check state
        if (!_activityModel.CanUseItemId(_element.itemId))
        {
            Debug.LogError("Element Item " + _element.itemId + " not supported by Activity " + _activityModel.id);
            return false;
        }

        // check level
        int itemLevel = _element.itemModel.level;
        if ((itemLevel > m_perfectMan.PlayerInfo.level) && (_activityModel.id != 2) && (_activityModel.id != 25))
        {
            Debug.LogError("Activity: " + _activityModel.id + "-" + _activityModel.name + " refused because of element level (min=" + _element.itemModel.level + ")");
            return false;
        }

        if (_element.StateElem == ElementModel.ElemState.CARDBOARD_BOX)
        {
            Debug.LogError("Activity: " + _activityModel.id + "-" + _activityModel.name + " refused because elem in box");
            return false;
        }

        return true;
    }

    /// <summary>
    /// True for a non-walking activity other than id 53.
    /// </summary>
    public bool IsActivity()
    {
        if (currentActivity != null && !isWalkingArround)
        {
            if (currentActivity.Id == 53)
                return false;
            return true;
        }
        return false;
    }

    /// <summary>
    /// With no activity the current id is 0, so IsActivity(0) is true while idle.
    /// </summary>
    public bool IsActivity(uint _activityID)
    {
        if ((currentActivityId == _activityID))
        {
            return true;
        }

        return false;
    }


    /*
     * SetActivitySleepTimer
    */
    public void SetActivitySleepTimer(uint _activityID, float _sleepDuration)
    {
        // Starts or restarts the timer. A duration of 0 or less leaves the activity awake.
        if (!m_sleepIdTimerList.ContainsKey(_activityID))
        {
            m_sleepIdTimerList.Add(_activityID, _sleepDuration);
        }
        else
        {
            m_sleepIdTimerList[_activityID] = _sleepDuration;
        }
    }

    /*
     * IsActivitySleeping
    */
    public bool IsActivitySleeping(uint _activityID)
    {

        // Unknown ids and timers at or below zero count as awake.
        if (m_sleepIdTimerList.ContainsKey(_activityID) == true)
        {

            if (m_sleepIdTimerList[_activityID] > 0)
            {
                return true;
            }
        }

        return false;

    }


    /*
     * AwakeActivity
    */
    public void AwakeActivity(uint _activityID)
    {
        // Ends a running sleep timer at once; ids without a timer stay absent.
        if (m_sleepIdTimerList.ContainsKey(_activityID) == true)
        {
            m_sleepIdTimerList[_activityID] = 0;
        }
    }


    /// <summary>
    /// Chooses where to stand at an element; false means keep the path's own last node. That
    /// happens for alwaysAccessible elements, and, with magic pouf, when a pouf point sits exactly
    /// on that node. Otherwise the interaction point nearest the node, compared in x and y, is
    /// written to the ref and true is returned.
    /// </summary>
    protected bool GetInteractionWorldPos(Element _elem, GroundElement _groundElem, bool _canUseMagicPouf, ref Vector3 _interactionWorldTarget)
    {   // Gests the closest Interaction Point available
        Vector3[] interactionPointList = _elem.InteractionPointTab;
        Vector2[] pouffPointList = _elem.InteractionPoufQuarterTab;
        float closestDistance = float.MaxValue;

        if (_elem.itemModel.alwaysAccessible)
        {
            // no interaction point for those kind of element
            return false;
        }

        if (_canUseMagicPouf)
        {
            if (pouffPointList != null)
            {
                foreach (Vector2 pouff in pouffPointList)
                {
                    float sqrDist = Vector2.Distance(pouff, _groundElem.position);
                    if (sqrDist == 0)
                    {   // Pouf classique
                        return false;
                    }
                }
            }
        }

        foreach (Vector3 interaction in interactionPointList)
        {
            Vector3 interaction3 = new Vector3(interaction.x, interaction.y, 0);
            Vector3 distance = interaction3 - _groundElem.worldPosition;
            if (distance.magnitude < closestDistance)
            {
                _interactionWorldTarget = interaction;
                closestDistance = distance.magnitude;
            }
        }



        return true;
    }

    /// <summary>
    /// Chooses a separate element to interact with when the model names interaction item ids or
    /// types. Candidates must be unbroken and usable, facing the used element when required, within
    /// interractionDistance of it, and reachable. The best after a CLASSIC sort wins and is marked
    /// in use. Without a valid candidate, the used element itself becomes the interaction element.
    /// </summary>
    void ComputeElemForInteraction(Activity _activity)
    {
        if (_activity == null)
        {
            return;
        }

        Element bestInteractionElem = null;
        List<Element> candidateElemList = new List<Element>();
        List<Element> validElemList = new List<Element>();

        // interaction items by id
        if (_activity.model.interractionItemAnimList != null && _activity.model.interractionItemAnimList.Keys.Count > 0)
        {
            foreach (uint interactionItemId in _activity.model.interractionItemAnimList.Keys)
            {
                candidateElemList.AddRange(Main.Instance.FindElementListOnGridByItemId(interactionItemId));
            }
        }

        // interaction items by type
        if (_activity.model.lInterractionItemAllofTypes != null)
        {
            foreach (uint interactionItemType in _activity.model.lInterractionItemAllofTypes)
            {
                candidateElemList.AddRange(Main.Instance.FindElementListByItemType(interactionItemType, null));
            }
        }

        if (candidateElemList != null && candidateElemList.Count > 0)
        {
            foreach (Element candidateElem in candidateElemList)
            {
                bool isValid = false;
                if (!candidateElem.isBroken && candidateElem.itemModel.usable)
                {
                    isValid = true;
                    if (_activity.model.interractionItemsAreFacing && _activity.elemUsed != null)
                    {
                        isValid = _activity.elemUsed.IsFacing(candidateElem);
                    }
                    if (isValid && _activity.elemUsed != null)
                    {
                        isValid = _activity.elemUsed.GetMinDistanceToElem(candidateElem) <= _activity.model.interractionDistance;
                    }
                    if (isValid)
                    {
                        // Reachability uses currentActivity's model, which is the activity passed
                        // in from InitializeActivity.
                        isValid = candidateElem.IsReachableByPM(m_perfectMan, currentActivity.model.CanUseMagicPouf);
                    }
                }

                if (isValid)
                {
                    validElemList.Add(candidateElem);
                }
            }

            if (validElemList != null && validElemList.Count > 0)
            {
                Element.SortBestElem(ref validElemList, Element.ELEM_SORT_TYPE.CLASSIC);
                bestInteractionElem = validElemList[0];
            }
        }

        if (bestInteractionElem == null)
        {
            currentActivity.elemForInteraction = currentActivity.elemUsed;
        }
        else
        {
            currentActivity.elemForInteraction = bestInteractionElem;
            AddElemUsed(bestInteractionElem);
        }
    }

    /// <summary>
    /// Callback for the used element's animations: the START tag while preloading, the LOOP tag
    /// otherwise.
    /// </summary>
    public int OnPlayAnimUsedItem(int _lastAnimTagPlayed, bool _preload)
    {
        if (_preload)
        {
            return currentActivity.GetAnim(ActivityModel.ACTIVITY_ANIM.START, currentActivity.elemUsed, 0);
        }
        return currentActivity.GetAnim(ActivityModel.ACTIVITY_ANIM.LOOP, currentActivity.elemUsed, 0);
    }

    /// <summary>
    /// Returns 0 when idle; IsActivity(uint) and the sleep timer loop rely on that value.
    /// </summary>
    public uint currentActivityId
    {
        get
        {
            if (currentActivity == null)
                return 0;

            return currentActivity.Id;
        }
    }

    public int GetEnergyCost()
    {
        if (this.currentActivity == null)
        {
            return 0;
        }

        return this.currentActivity.GetEnergyCost();
    }

    public void AddEnergyCost(int _energyCost = 1)
    {
        if (this.currentActivity != null)
        {
            this.currentActivity.AddEnergyCost(_energyCost);
        }
    }

    public ActivityModel currentActivityModel
    {
        get
        {
            if (currentActivity == null)
                return null;
            return currentActivity.model;
        }
    }

    /// <summary>
    /// Reads NULL and ignores writes when there is no activity. The state itself is stored on the
    /// Activity object.
    /// </summary>
    public Activity.ACTIVITY_STATES currentActivityState
    {
        get
        {
            if (currentActivity == null)
                return Activity.ACTIVITY_STATES.NULL;

            return currentActivity.state;
        }
        set
        {
            if (currentActivity != null)
                currentActivity.state = value;
        }
    }

    /// <summary>
    /// InitializeActivity sets this true; when false, MOVING queues the activity animation in
    /// place.
    /// </summary>
    public bool moveToInteractionElement
    {
        get { return m_moveToUsedElement; }
        set { m_moveToUsedElement = value; }
    }

    /// <summary>
    /// InitializeActivity and StopActivity reset this. While it is true, MOVING goes straight to
    /// LOOP and ComputeMove drives the character between quarters.
    /// </summary>
    public bool isWalkingArround
    {
        get { return m_isMovingActivity; }
        set { m_isMovingActivity = value; }
    }

    public bool isActivityRunning
    {
        get
        {
            if (currentActivity == null)
                return false;

            return currentActivity.isActivityRunning;
        }
    }

    public bool isActivityEnding
    {
        get
        {
            if (currentActivity == null)
                return false;
            return currentActivity.isActivityEnding;
        }
    }

    public bool isActivityOnLoop
    {
        get
        {
            if (currentActivity == null)
                return false;

            return currentActivity.isActivityOnLoop;
        }
    }

    public Activity.ACTIVITY_STATES activityState
    {
        get
        {
            if (currentActivity == null)
                return Activity.ACTIVITY_STATES.NULL;

            return currentActivityState;
        }
    }

    public ActivityTimerFx FxTimer
    {
        get
        {
            return m_FxTimer;
        }
    }

    /// <summary>
    /// On first assignment, setting the character also adds an ActivityTimerFx to its GameObject
    /// and links it back; later assignments keep that component.
    /// </summary>
    public Character PerfectMan
    {
        get { return m_perfectMan; }
        set
        {
            this.m_perfectMan = value;
            if (this.FxTimer == null)
            {
                m_FxTimer = this.PerfectMan.gameObject.AddComponent<ActivityTimerFx>();
                this.FxTimer.activityController = this;
            }
        }
    }

    public void SetVisible(bool bVisible)
    {
        if (FxTimer != null)
        {
            FxTimer.SetVisible(bVisible);
        }
    }

    /// <summary>
    /// Remaining estimated loop time plus the tail animation timer, never below zero. Example: an
    /// estimate of 12, a 10 s loop and 4 s remaining give 6, plus a 1.5 s tail for 7.5.
    /// </summary>
    public float GetEstimatedTimeBeforeLoopAnimEnd()
    {
        float t = 0;
        if (currentActivity != null)
        {
            float loopTimeRemaining = (currentActivity.loopEstimatedDuration - (currentActivity.loopDuration - currentActivity.loopTimeRemaining));
            t = loopTimeRemaining + currentActivity.loopAnimEndTimer;
        }
        t = Mathf.Max(0, t);
        return t;
    }

    /// <summary>
    /// Estimated loop length plus the tail animation duration, never below zero.
    /// </summary>
    public float GetActivityEstimatedDuration()
    {
        float t = 0;
        if (currentActivity != null)
        {
            t = currentActivity.loopEstimatedDuration + currentActivity.loopAnimEndDuration;
        }
        t = Mathf.Max(0, t);
        return t;
    }

    /// <summary>
    /// Progress from 0 to 1: 0 before LOOP (this relies on the enum order) and 1 after LOOP_ENDING.
    /// Example: 7.5 s left of an estimated 13.5 s gives 1 - 7.5/13.5 ≈ 0.44.
    /// </summary>
    public float GetActivityEstimatedTimerRatio()
    {
        float ratio = 0;
        if (currentActivity != null)
        {
            if (currentActivityState < Activity.ACTIVITY_STATES.LOOP)
            {
                ratio = 0;
            }
            else if (currentActivityState == Activity.ACTIVITY_STATES.LOOP || currentActivityState == Activity.ACTIVITY_STATES.LOOP_ENDING)
            {
                ratio = 0;
                if (GetActivityEstimatedDuration() > 0)
                {
                    ratio = 1f - GetEstimatedTimeBeforeLoopAnimEnd() / GetActivityEstimatedDuration();
                }
            }
            else
            {
                ratio = 1f;
            }
        }
        return ratio;
    }

    /// <summary>
    /// Estimates the extra time needed to finish the animation sequence still playing when the
    /// estimated loop ends. Example: a 10 s estimate and a 3 s sequence give 10/3 ≈ 3.33, so 0.67
    /// of a sequence, 2 s, remains. A 0 s sequence, or one equal to the estimate, needs no tail.
    /// </summary>
    public void OnAnimSequencelaunch(ActivityAnimState _activityAnimState)
    {
        if (_activityAnimState == null)
            return;

        if (isActivityOnLoop)
        {
            float animSequenceTime = _activityAnimState.GetCurrentSequenceDuration();
            if (animSequenceTime == 0 || (animSequenceTime == currentActivity.loopEstimatedDuration))
            {
                currentActivity.loopAnimEndDuration = 0;
            }
            else
            {
                float countFloat = currentActivity.loopEstimatedDuration / animSequenceTime;
                float diffTime = 1f - (countFloat - Mathf.FloorToInt(countFloat));
                currentActivity.loopAnimEndDuration = diffTime * animSequenceTime;
            }
            currentActivity.loopAnimEndTimer = currentActivity.loopAnimEndDuration;
        }
    }

    /// <summary>
    /// Decides whether the activity repeats instead of ending. That requires no finish request and
    /// an activity consequence pointing back to this same id. The character must also have energy,
    /// and requirements must still hold. A repeat applies the current result and logs a stop with
    /// learning, objectives and skill gain. It then rolls and logs a new result, reapplies init
    /// consequences and restarts the loop timer. Returns true when the caller must not continue its
    /// transition.
    /// </summary>
    private bool ManageLoopActivity()
    {
        if (!m_finishActivity)
        {
            bool continueActivity = false;
            // Only the first active activity consequence, across result then any-result
            // consequences, decides.
            if (currentActivity.activityResult != null && currentActivity != null)
            {
                List<ConsequenceModel> consequenceList = new List<ConsequenceModel>();
                consequenceList.AddRange(currentActivity.activityResult.consequenceList);
                consequenceList.AddRange(currentActivity.model.anyResultConsequenceList);

                foreach (ConsequenceModel consequenceModel in consequenceList)
                {
                    ActivityConsequenceModel consequenceActivity = consequenceModel as ActivityConsequenceModel;
                    if (consequenceActivity != null && consequenceActivity.IsActive)
                    {
                        if (consequenceActivity.GetActivityID() == currentActivityId)
                        {
                            continueActivity = true;
                        }
                        break;
                    }
                }
            }

            if (continueActivity && (PerfectMan.aiController.CheckEnergy()) && CheckRequirements(currentActivity))
            {
                // Apply Loop infinite loop
                ApplyResultConsequences();

                if (ActivityModel.IsActivityNeedLog(currentActivityId))
                {
                    WSConst.ActivityBreakType persoCauseBreak = WSConst.ActivityBreakType.ACTIVITY_BREAK_CLASSIC;
                    ActivityStopLog activityStopLog = new ActivityStopLog(currentActivity.model, persoCauseBreak, m_perfectMan.PlayerInfo.GetGauge(GDConst.GAUGES.HAPPINESS));

                    if ((m_isResultApplied) && (currentActivity.activityResult.resultType != ActivityModel.RESULT_TYPE.FAILURE) && (currentActivity.model.skill > 0))
                    {
                        // Learn activity
                        m_perfectMan.PlayerInfo.LearnActivity(currentActivityId);

                        // Learn the item crafted if any
                        if (currentActivity.productModelToCreateForResult != null)
                        {
                            m_perfectMan.PlayerInfo.LearnItem(currentActivity.productModelToCreateForResult.id);
                        }
                    }

                    if (m_isResultApplied)
                    {
                        activityStopLog.AddObjectivesInfoList(MissionsManager.Instance.ManageObjectiveEvent(MissionsConstants.Objectif.ACTIVITY, currentActivityId));

                        // obj used
                        if ((currentActivity.elemUsed != null) && (!currentActivity.elemUsed.itemModel.IsWaste()) && (!currentActivity.elemUsed.itemModel.IsFood()))
                        {
                            activityStopLog.AddObjectivesInfoList(MissionsManager.Instance.ManageObjectiveEvent(MissionsConstants.Objectif.OBJECT_USE, currentActivity.elemUsed.ElemModel));
                        }
                        // obj clean
                        if ((currentActivityId == 25) && (!currentActivity.elemUsed.itemModel.IsWaste()))
                        {
                            activityStopLog.AddObjectivesInfoList(MissionsManager.Instance.ManageObjectiveEvent(MissionsConstants.Objectif.OBJECT_CLEAN, currentActivity.elemUsed.ElemModel));
                        }
                        // obj reparer
                        if (currentActivityId == 2)
                        {
                            activityStopLog.AddObjectivesInfoList(MissionsManager.Instance.ManageObjectiveEvent(MissionsConstants.Objectif.OBJECT_REPAIR, currentActivity.elemUsed.ElemModel));
                        }

                        // Improve player skill
                        if ((currentActivity.model.skill != 0) &&
                        !currentActivity.isPMAction &&
                            MissionsManager.Instance.IsActivitySkillEnabled())
                        {
                            GDConst.SKILLS skill = (GDConst.SKILLS)(currentActivity.model.skill - 1);

                            // Unlike StopActivity, the gain here is always the global
                            // activitySkillGain, not the used item's count.
                            m_perfectMan.ImproveSkillPlayer(
                                currentActivity.isMission,
                                skill,
                                GDModel.instance.activitySkillGain);
                        }
                    }

                    ActionLoggerManager.instance.AddAction(activityStopLog);
                }

                // Cleared so that ApplyResultConsequences runs again for the next cycle's result.
                m_isResultApplied = false;

                currentActivity.loopTimeRemaining = currentActivity.loopDuration;
                ComputeEstimatedLoopDuration();

                FxTimer.OnLoop();

                if (!m_perfectMan.PlayerInfo.isMainPlayer)
                {
                    if (currentActivity.model.successList != null)
                    {
                        currentActivity.activityResult = ChoseResult(currentActivity.model.successList);
                    }
                    else
                    {
                        // A non-main player without a success list keeps its previous result for
                        // the new cycle.
                        return true;
                    }
                }
                else
                {
                    currentActivity.activityResult = ComputeResult(currentActivity);
                }

                if (currentActivity.activityResult == null)
                {
                    Debug.LogError("Activity " + currentActivityId + " crash: No result found");
                    StopActivity(WSConst.ActivityBreakType.ACTIVITY_BREAK_CLASSIC);
                    return true;
                }

                if (ActivityModel.IsActivityNeedLog(currentActivityId))
                {
                    uint usedElementItemID = (currentActivity.elemUsed == null) ? 0 : (uint)currentActivity.elemUsed.id;
                    ActionLoggerManager.instance.AddAction(new ActivityStartLog(currentActivityId, usedElementItemID, (int)currentActivity.productID, currentActivity.activityResult.resultType, currentActivity.activityResult.indexResult, currentActivity.isPMAction));
                }

                ApplyInitConsequences();
                if (ActivityModel.IsActivityNeedLog(currentActivityId))
                {
                    ActionLoggerManager.instance.AddAction(new ActivityBeginLog(currentActivityId));
                }

                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Derives loopEstimatedDuration and activityEstimatedMaxDuration (-1 for no limit) from active
    /// consequences that report a finite time to finish. Example: a 10 s loop with nothing elapsed
    /// and a consequence finishing in 6 s sets both to 6. Fun activities are also capped by the
    /// smallest remaining ApplicableXTimesOnly count on self-repeating consequences. Two repeats of
    /// a 10 s loop cap the maximum at 10 + 2 × 10 = 30 s, and a count of 0 caps it at the loop
    /// estimate.
    /// </summary>
    private void ComputeEstimatedLoopDuration()
    {
        currentActivity.loopEstimatedDuration = currentActivity.loopDuration;
        currentActivity.activityEstimatedMaxDuration = -1;

        if (currentActivity.activityResult != null && currentActivity != null)
        {
            List<ConsequenceModel> consequenceList = new List<ConsequenceModel>();
            consequenceList.AddRange(currentActivity.activityResult.consequenceList);
            consequenceList.AddRange(currentActivity.model.anyResultConsequenceList);

            float loopElapsedTime = currentActivity.loopDuration - currentActivity.loopTimeRemaining;
            List<ActivityConsequenceModel> activityConsequenceModels = new List<ActivityConsequenceModel>();
            foreach (ConsequenceModel consequenceModel in consequenceList)
            {
                if (consequenceModel != null && consequenceModel.IsActive)
                {
                    float testedTime = consequenceModel.GetTimeToFinish(PerfectMan.PlayerInfo, currentActivity.isPMAction);
                    if (testedTime >= 0)
                    {
                        if (currentActivity.activityEstimatedMaxDuration < 0)
                        {
                            currentActivity.activityEstimatedMaxDuration = testedTime;
                        }
                        else
                        {
                            currentActivity.activityEstimatedMaxDuration = Mathf.Min(currentActivity.activityEstimatedMaxDuration, testedTime);
                        }
                        currentActivity.loopEstimatedDuration = Mathf.Min(currentActivity.loopEstimatedDuration, testedTime);
                        currentActivity.loopEstimatedDuration += loopElapsedTime;
                        currentActivity.loopEstimatedDuration = Mathf.Max(0, currentActivity.loopEstimatedDuration);
                    }
                }

                if (currentActivity.model.IsFunActivity())
                {
                    ActivityConsequenceModel consequenceActivity = consequenceModel as ActivityConsequenceModel;
                    if (consequenceActivity != null && consequenceActivity.IsActive && consequenceActivity.GetActivityID() == currentActivityId)
                    {
                        activityConsequenceModels.Add(consequenceActivity);
                    }
                }
            }

            int activityCountRemain = 0;
            if (activityConsequenceModels.Count > 0)
            {
                activityCountRemain = -1;
                foreach (ActivityConsequenceModel activityConsequenceModel in activityConsequenceModels)
                {
                    List<RequirementModel> requirementList = activityConsequenceModel.requirementList;
                    foreach (RequirementModel requirementModel in requirementList)
                    {
                        requirementModel.activity = currentActivity;
                        ApplicableXTimesOnlyRequirementModel xTimesRequirement = requirementModel as ApplicableXTimesOnlyRequirementModel;
                        if (xTimesRequirement != null)
                        {
                            int xRestant = xTimesRequirement.GetRemainingCount();
                            if (activityCountRemain < 0)
                            {
                                activityCountRemain = xRestant;
                            }
                            else
                            {
                                activityCountRemain = Mathf.Min(activityCountRemain, xRestant);
                            }
                        }
                    }
                }
            }

            if (activityCountRemain > 0)
            {
                float maxDurationFromCountRemain = currentActivity.loopDuration + activityCountRemain * currentActivity.loopDuration;
                if (currentActivity.activityEstimatedMaxDuration == -1)
                {
                    currentActivity.activityEstimatedMaxDuration = maxDurationFromCountRemain;
                }
                currentActivity.activityEstimatedMaxDuration = Mathf.Min(maxDurationFromCountRemain, currentActivity.activityEstimatedMaxDuration);
            }
            else if (activityCountRemain == 0)
            {
                currentActivity.activityEstimatedMaxDuration = currentActivity.loopEstimatedDuration;
            }
        }
    }


    void EnableActivityFx(bool _enable)
    {
    }

    /// <summary>
    /// Resuming runs one Update so the banked pause time catches up on loop consequences, possibly
    /// to the end; the activity is then aborted.
    /// </summary>
    public void Resume()
    {
        Debug.Log("ActivityController: Resume");
        if (m_isActivityPaused)
        {
            m_isActivityPaused = false;

            Debug.Log("ResumePreviousActivity: Apply consequences");
            if (currentActivity != null)
            {
                Update();
                AbortActivity();
            }

        }
    }

    /// <summary>
    /// Pending deferred requests are carried out first. Otherwise, on the first pause, elements are
    /// released, an activity that has not reached BEGIN is aborted, and one in BEGIN is moved to
    /// LOOP. The controller is marked paused in every case.
    /// </summary>
    public void Pause()
    {
        Debug.Log("ActivityController: Pause");
        if (m_abortActivity)
        {
            AbortActivity(m_abortBreakType);
        }
        else if (m_stopActivity)
        {
            StopActivity(m_stopBreakType);
        }
        else if (!m_isActivityPaused)
        {
            ClearElemUsed();

            if (currentActivity != null)
            {
                if ((currentActivity.state == Activity.ACTIVITY_STATES.MOVING) ||
                    (currentActivity.state == Activity.ACTIVITY_STATES.WAIT_ITEM_LOADING) ||
                    (currentActivity.state == Activity.ACTIVITY_STATES.NULL))
                {
                    AbortActivity();
                }
                else if (currentActivity.state == Activity.ACTIVITY_STATES.BEGIN)
                {
                    ChangeActivityState(Activity.ACTIVITY_STATES.LOOP);
                }
            }

            m_pauseDeltaTime = 0;
        }
        m_isActivityPaused = true;
    }
}
