/*
 * Tracks one player's running copy of a mission model: progress and try counters for each
 * objective, the status, the timing, an optional mission element, and the triggers tied to the
 * intro and to the objectives. Game events come in through ManageObjectiveEvent, which scores each
 * matching objective with the private CheckObjectif helpers and writes progress through
 * SetObjectifValue. UpdateStatus then recomputes SUCCESS or FAIL and ends by calling
 * CheckTriggers, which adds or removes triggers to suit the new status. NextState moves WAIT to
 * IN_MOTION, and SUCCESS, FAIL or REFUSE to FINISH, applying the matching consequence list and
 * logging actions on the way. When a mission is restored with a nonzero consequence bitset,
 * consequences already recorded are skipped.
 */
using UnityEngine;
using System.Xml;
using System;
using System.Collections.Specialized;
using System.Collections.Generic;

/// <summary>
/// Most read-only properties forward to m_baseModel, so they throw until SetParams has stored a
/// model; both constructors call it.
/// </summary>
public class MissionPlayerInfo
{
	/// <summary>
	/// Holds the ids returned by TriggerManager.AddTrigger for intro triggers. CheckTriggers fills
	/// it while the status is WAIT and empties it once the status leaves WAIT.
	/// </summary>
	private List<int> m_introTriggerIDList = new List<int>();
	/// <summary>
	/// Maps an objective index to the trigger ids registered for that objective. An entry is
	/// removed when the objective completes (UpdateStatus) or when its click trigger fires
	/// (OnTrigger), and CheckObjectifTrigger treats a missing or empty entry as done.
	/// </summary>
	private Dictionary<int,List<int>> m_objectivesTriggerIDList = new Dictionary<int, List<int>>();
	
	/// <summary>
	/// Shared by all instances. Each constructor takes the current value and then increments it, so
	/// the first id is 1 and constructors never hand out 0.
	/// </summary>
	private static ulong UniqueId = 1;
	/// <summary>
	/// When true, NextState skips the INMOTION, SUCCEED and FAIL action logs. The SUCCESS and FAIL
	/// branches reset it to false before the FINISH handling, so the end-of-mission check later in
	/// that same call sees false.
	/// </summary>
	public bool NoLog = false;

	/// <summary>
	/// Builds a fresh mission that is flagged new and not visible. The consequence bitset keeps its
	/// zero default, so recovery mode stays off and every consequence will be applied.
	/// </summary>
	public MissionPlayerInfo(MissionModel model, double timeStart, MissionsConstants.MissionStatus currentStatus, PlayerModel currentPlayer, uint[] objectifValue, uint[] objectifTry, uint elemMissionId=0)
	{
		m_id = UniqueId++;
		m_new = true;
		SetParams(model, timeStart, currentStatus, currentPlayer, objectifValue, objectifTry, elemMissionId, false);
	}

	/// <summary>
	/// Restores a mission from saved state. SetConsequencesBitSet must run before SetParams:
	/// SetParams calls GetConsequenceDisaster, which fetches the consequence lists, and each fetch
	/// builds masks only when recovery mode is already on.
	/// </summary>
	public MissionPlayerInfo(MissionModel model, double timeStart, MissionsConstants.MissionStatus currentStatus, PlayerModel currentPlayer, uint[] objectifValue, uint[] objectifTry, bool newobj, uint elemMissionId, int consequencesBitSet, bool isVisible)
	{
		m_id = UniqueId++;
		m_new = newobj;
		SetConsequencesBitSet(consequencesBitSet);
		SetParams(model, timeStart, currentStatus, currentPlayer, objectifValue, objectifTry, elemMissionId, isVisible);
	}

	public override string ToString()
	{
		return "MissionPlayerInfo status="+m_status.ToString()+" ModelId="+(m_baseModel!=null?m_baseModel.id.ToString():"?")+ " isVisible="+m_isVisible.ToString();
	}

	public bool IsVisible { get { return m_isVisible; } }
	/// <summary>
	/// SetObjectifValue sets this to true whenever a stored objective value actually changes.
	/// Nothing in this class clears it, so whoever reads it must reset it.
	/// </summary>
	public bool m_hasIterrationChanged = false;

	/// <summary>
	/// True after a restore with a positive bitset, until the end of the next NextState call.
	/// </summary>
	public bool IsRecoNextStateNeeded { get { return m_isRecoSetNextState; } }

	public bool playIntro
	{
		get
		{
			return m_playIntro;
		}
		set
		{
			m_playIntro = value;
		}
	}

	public bool animIntroPlayed
	{
		get { return m_animIntroPlayed; }
		set { m_animIntroPlayed = value; }
	}

	public bool popupIntroOpened
	{
		get { return m_popupIntroOpened; }
		set { m_popupIntroOpened = value; }
	}

	public bool isUpdateOnPMBusyEnabled { get { return m_baseModel.isUpdateOnPMBusyEnabled; } }
	public bool isActivitySkillEnabled { get { return m_baseModel.isActivitySkillEnabled; } }
	public bool isActivityResultForced { get { return m_baseModel.isActivityResultForced; } }
	public ActivityModel.RESULT_TYPE activityResultForcedType { get { return m_baseModel.activityResultForcedType; } }

	public bool IsSoundEnabled()
	{
		return m_baseModel.IsSoundEnabled();
	}

	public int animTagIntro { get { return m_baseModel.animTagIntro; } }

	public int animTagSuccess { get { return m_baseModel.animTagSuccess; } }

	public int animTagFail { get { return m_baseModel.animTagFail; } }

	/// <summary>
	/// Setting the player to null forces FINISH and runs CheckTriggers. With the status no longer
	/// WAIT, that removes the intro triggers and all objective triggers.
	/// </summary>
	public PlayerModel player
	{
		get { return m_player; }
		set
		{
			m_player = value;

			if (m_player == null)
			{
				SetMissionStatus(MissionsConstants.MissionStatus.FINISH);
				CheckTriggers ();
			}
		}
	}

	public string VignettePortrait
	{
		get { return m_baseModel.vignettePortrait; }
	}

    public MissionModel.PopupMissionConfig IntroPopup { get { return m_baseModel.introPopup; } }
	public MissionModel.PopupMissionConfig BasePopup { get { return m_baseModel.BasePopup; } }
    public MissionModel.PopupMissionConfig EndPopupSuccess{ get { return m_baseModel.EndPopupSuccess; } }
	public double EndPopupSuccessTempo { get { return m_baseModel.EndPopupSuccessTempo; } }

    public MissionModel.PopupMissionConfig EndPopupFailure{ get { return m_baseModel.EndPopupFailure; } }
	public double EndPopupFailureTempo { get { return m_baseModel.EndPopupFailureTempo; } }

    public MissionsConstants.MissionType Type { get { return m_baseModel.mission_type; } }
	public List<int> DayList { get { return m_baseModel.dayList; } }

    public bool isDayOk(int day)
    {
        return m_baseModel.isDayOk(day);
    }

    /// <summary>
    /// IsTimedMission looks only at the model's duration. IsTimedMissionRunning looks at
    /// m_time_limit, which InitTimeLimit also sets for DAILY missions and missions with an end
    /// date, even when their duration is zero.
    /// </summary>
    public bool IsTimedMission() { return (m_baseModel.missionDuration != 0.0); }
    public bool IsTimedMissionRunning() { return (m_time_limit != 0.0f); }
	/// <summary>
	/// Requires both a nonzero limit and IN_MOTION, so a WAIT mission that already has a DAILY
	/// limit does not count as started.
	/// </summary>
	public bool IsTimedMissionStarted() { return IsTimedMissionRunning() && this.Status == MissionsConstants.MissionStatus.IN_MOTION ; }
	public double GetTimeLimit(){ return m_time_limit; }

	public bool New { get { return m_new; } set { m_new = value; } }
	public ulong id { get { return m_id; } }

	public MissionModel model { get { return m_baseModel; } }
	public uint modelId { get { return m_baseModel.id; } }

	/// <summary>
	/// The setter only records the new value (logging on change). It does not run UpdateStatus,
	/// CheckTriggers or any consequences.
	/// </summary>
	public MissionsConstants.MissionStatus Status { get { return m_status; } set { SetMissionStatus(value); } }
	public MissionsConstants.IntroType IntroType { get { return m_baseModel.intro_type; } }
	public uint MissionElemId { get { return m_elemMissionID; } }

	public bool ShowPopupStart { get { return m_baseModel.showPopupStart; } }
	public bool ShowMedaillon { get { return m_baseModel.showVignette; } }
	public bool disableIntroTriggers { get { return m_baseModel.disableIntroTriggers; } }
	public bool ShowPopupEnd { get { return m_baseModel.showPopupEnd; } }

	public List<uint> ListIdItemLock { get { return m_baseModel.ListIdItemUnLock; }}
	public bool EmptyStore { get { return m_baseModel.EmptyStore; } }

	/// <summary>
	/// Enables or disables the registered intro triggers without removing them, so their ids stay
	/// in the list for the later removal in CheckTriggers.
	/// </summary>
	public void EnableIntroTrigger( bool enable )
	{
		if( m_introTriggerIDList != null )
		{	
			foreach(int introTriggerID in m_introTriggerIDList)
			{
				TriggerManager.instance.EnableTrigger(introTriggerID, enable);
			}
		}
	}

	public List <GUIElemConfig> ListGUIConfig {get { return m_baseModel.listGUIConfig; }}

	public List<uint> ItemsToShow { get { return m_baseModel.itemsToShow; } }
	public bool IsAchievement { get { return m_baseModel.achievement; } }
	public bool IsSoapMission { get { return m_baseModel.soapMission; } }

	public string[] ObjectifParam {get{return m_objectifParam;}}

	private MissionModel m_baseModel = null;

	// Informations actuelles
	private uint[] m_objectifCurrentValue = null;
	/// <summary>
	/// Caller-supplied array kept in step with ObjectifList by index. Several writers index it
	/// without bounds checks, so its length must be at least the number of objectives.
	/// </summary>
	private uint[] m_objectifCurrentTry = null;

	/// <summary>
	/// Start and limit are compared with Main.Instance.ActualTime, and InitTimeLimit builds the
	/// limit in seconds (hours times 3600, or milliseconds divided by 1000).
	/// </summary>
	private double m_time_start = 0.0f;
	/// <summary>
	/// Zero means no limit is running; see IsTimedMissionRunning.
	/// </summary>
	private double m_time_limit = 0.0f;

	private PlayerModel m_player = null;

	private ulong m_id = 0;

	/// <summary>
	/// Only CreateMissionElem sets this. A restored mission can have m_elemMissionID from its
	/// constructor while this stays null.
	/// </summary>
	private ElementModel m_elemMission = null;
	private uint m_elemMissionID = 0;
	/// <summary>
	/// Chosen by CreateMissionElem from the mission object. InitMissionElem uses it to send the
	/// element to the mailbox instead of placing it.
	/// </summary>
	private bool m_elemMissionOnMailBox = false;

	private bool m_isVisible = false;

	private string[] m_objectifParam;

	// flag to prevent next state if recovery don't need to update state
	private bool m_isRecoSetNextState = false;

	// action already done
	private BitVector32 m_consequencesBitSet;
	// mask for each consequence
	private int[] m_consequencesBitSetMask = null;

	private bool m_new = false;
	/// <summary>
	/// WAIT is the default before SetParams replaces it with the status passed in.
	/// </summary>
	private MissionsConstants.MissionStatus m_status = MissionsConstants.MissionStatus.WAIT;
	private bool m_playIntro = false;
	/// <summary>
	/// Makes the intro setup in CheckTriggers run at most once per instance.
	/// </summary>
	private bool m_introInit = false;
	private bool m_animIntroPlayed = false;
	private bool m_popupIntroOpened = false;

	/// <summary>
	/// Makes objective trigger registration in CheckTriggers run at most once per instance.
	/// </summary>
	private bool m_inMotionInit = false;

	#region Disaster specific data
	private DisasterConsequenceModel m_disasterConsequence = null;
	/// <summary>
	/// Caches the result of GetConsequenceDisaster's scan, including the case where no disaster
	/// consequence was found.
	/// </summary>
	private bool m_isDisasterConsequenceInit = false;
	private bool m_isNeedToRemoveByRequirement = false;
	#endregion

	/// <summary>
	/// Sets the flag only; nothing in this class reads it other than IsNeedToRemoveByRequirement,
	/// and nothing clears it.
	/// </summary>
	public void NeedToRemoveByRequirement()
	{
		m_isNeedToRemoveByRequirement = true;
	}

	public bool IsNeedToRemoveByRequirement()
	{
		return m_isNeedToRemoveByRequirement;
	}

	/// <summary>
	/// Writes the status only when it differs, and the log call is its only side effect. Callers
	/// decide whether to follow up with UpdateStatus or CheckTriggers.
	/// </summary>
	private void SetMissionStatus(MissionsConstants.MissionStatus _status)
	{
		if (m_status != _status)
		{
			Log.Print("SetMissionStatus mission="+model.id+" status="+m_status.ToString(), Log.Type.MISSIONS);
			m_status = _status;
		}
	}

	/// <summary>
	/// Recomputes the limit for DAILY missions or any mission with a duration. InitTimeLimit gives
	/// DAILY rules priority, then an end date, then the duration.
	/// </summary>
	public void SetTimeStart(double start)
	{
		m_time_start = start;

		if (m_baseModel.mission_type == MissionsConstants.MissionType.DAILY || m_baseModel.missionDuration != 0.0f)
		{
			InitTimeLimit();
		}
	}

	public double GetTimeStart()
	{
		return m_time_start;
	}

	public double GetMissionElapsedTime ()
	{
		// Clamped at zero, so a start time later than the current time yields 0.
		return Math.Max(0.0, Main.Instance.ActualTime - m_time_start);
	}

	/// <summary>
	/// Allocates the array on first use, sized to the objective count. An index at or beyond the
	/// end is ignored; only the upper bound is checked, so pos must not be negative.
	/// </summary>
	public void AddParametrObjective(int pos, string param)
	{
		if (m_objectifParam == null)
		{
			m_objectifParam = new string[GetNbObjectif()];
		}

		if (pos < m_objectifParam.Length)
		{
			m_objectifParam[pos] = param;
		}
	}

	public int GetNbObjectif()
	{
		return m_baseModel.ObjectifList.Count;
	}

	/// <summary>
	/// Returns null and logs an error when the model, its list or the index is invalid, instead of
	/// throwing.
	/// </summary>
	public ObjectifModel GetObjectif(int _idxObjective)
	{
		ObjectifModel objectif = null;
		if ( (m_baseModel != null) && (m_baseModel.ObjectifList != null) && (m_baseModel.ObjectifList.Count > _idxObjective) && (_idxObjective >= 0) )
		{
			objectif = m_baseModel.ObjectifList[_idxObjective];
		}
		else
		{
			Log.Error("MissionPlayerInfo.GetObjectif(id): Objectif id "+_idxObjective+" doesn't exist for mission "+ToString() );
		}
		return objectif;
	}

	public bool IsObjectiveCompleted( int _idxObjective )
	{
		ObjectifModel objective = GetObjectif(_idxObjective);
		return IsObjectiveCompleted(objective, _idxObjective);
	}

	/// <summary>
	/// Complete only on exact equality with nb_iterations. SetObjectifValue clamps with Math.Min,
	/// so stored values cannot go past the target. Example: target 3, value 3 gives true; value 2
	/// gives false.
	/// </summary>
	public bool IsObjectiveCompleted(ObjectifModel _objectiveModel, int _idxObjective )
	{
		bool isCompleted = false;
		if (_objectiveModel != null)
		{
			// Update objective if completed!
			if (_objectiveModel.nb_iterations == GetObjectifCurrentValue(_idxObjective))
			{
				isCompleted = true;
			}
		}
		return isCompleted;
	}

	/// <summary>
	/// Walks ObjectifList with a running index so each model is paired with its own value slot.
	/// </summary>
	public int GetObjectiveCompletedCount()
	{
		int count = 0;
		int currentObjIndex = 0;
		foreach (ObjectifModel objective in m_baseModel.ObjectifList)
		{
			if (IsObjectiveCompleted(objective, currentObjIndex))
				count++;
			currentObjIndex++;
		}

		return count;
	}

	/// <summary>
	/// Returns 0 after logging for a missing array or a bad index. For an objective whose target is
	/// 0, IsObjectiveCompleted then still reports true.
	/// </summary>
	public uint GetObjectifCurrentValue (int _idxObjective)
	{
		uint value = 0;
		if ((m_objectifCurrentValue != null) && (m_objectifCurrentValue.Length > _idxObjective) && (_idxObjective >= 0))
		{
			value = m_objectifCurrentValue[_idxObjective];
		}
		else
		{
			Log.Error("MissionPlayerInfo.GetObjectifCurrentValue(id): Objectif id "+_idxObjective+" doesn't exist for mission "+ToString() );
		}
		return value;
	}

	public uint GetObjectifCurrentTry(int _idxObjective)
	{
		uint value = 0;
		if ((m_objectifCurrentTry != null) && (m_objectifCurrentTry.Length > _idxObjective) && (_idxObjective >= 0))
		{
			value = m_objectifCurrentTry[_idxObjective];
		}
		else
		{
			Log.Error("MissionPlayerInfo.GetObjectifCurrentTry(id): Objectif id "+_idxObjective+" doesn't exist for mission "+ToString() );
		}
		return value;
	}

    /// <summary>
    /// Pays to finish one objective. It needs a positive price, an unfinished objective, and enough
    /// funds for the (0, price) pair, which is then checked and consumed.
    /// </summary>
    public void BuyObjectif(int _idxObjective)
    {
        ObjectifModel objectif = GetObjectif(_idxObjective);
        if (objectif != null)
        {
            if( ( objectif.price > 0 ) && !IsObjectiveCompleted(objectif, _idxObjective) && Main.Instance.CheckEnoughMoney(m_player, 0, objectif.price))
            {
                // mission in_motion if not
                if( this.Status == MissionsConstants.MissionStatus.WAIT)
                {
                    // Accepting first applies the accept consequences, sets the start time and
                    // registers objective triggers before any progress is forced.
                    MissionsManager.Instance.NextState(this);
                }

                Main.Instance.ConsumMoneyAndLovePoint(m_player, 0, objectif.price);

                // Log buy action to the player
                ActionLoggerManager.instance.AddAction( new BuyObjectifMissionLog(m_baseModel.id, _idxObjective, m_player.Money, m_player.LovePoints) );

                // force complete the objective
                SetObjectifValue(_idxObjective, objectif.nb_iterations);

                HoneyTracksUtil.MissionBuyObjective(modelId.ToString(), _idxObjective.ToString() );
                HoneyTracksUtil.CurrencySpent_SkipMissionObjective( CharacterConstants.TYPE_GAINS.LOVE_POINTS, modelId.ToString(), objectif.price );

                // If the forced value made the mission SUCCESS, this call applies the success
                // consequences and finishes the mission. Otherwise no branch matches and it only
                // refreshes missions.
                MissionsManager.Instance.NextState(this);
            }
        }
    }

    /// <summary>
    /// Clamps the new value to the objective's target. Example: target 5 and valueToBe 7 store 5.
    /// Reaching the target marks the mission new even if the value did not change, and UpdateStatus
    /// then re-evaluates the status and triggers. i is not bounds-checked.
    /// </summary>
    public void SetObjectifValue(int i, uint valueToBe)
    {
        Log.Print("SetObjectifValue("+i+") = " + valueToBe, Log.Type.MISSIONS);
        uint value = Math.Min(valueToBe, m_baseModel.ObjectifList[i].nb_iterations);
        
		if (value != m_objectifCurrentValue[i])
		{
			m_hasIterrationChanged = true;
			m_objectifCurrentValue[i] = value;
		}

        if (m_objectifCurrentValue[i] == m_baseModel.ObjectifList[i].nb_iterations)
        {
            m_new = true;
        }

        UpdateStatus();

    }

	/// <summary>
	/// A nonzero time_out_result makes a timeout count as SUCCESS, otherwise FAIL. Only the status
	/// changes; NextState must run to apply consequences.
	/// </summary>
	public void onTimeLimitReached()
	{
		if (m_baseModel.time_out_result != 0)
		{
			SetMissionStatus(MissionsConstants.MissionStatus.SUCCESS);
		}
		else
		{
			SetMissionStatus(MissionsConstants.MissionStatus.FAIL);
		}
	}

    /// <summary>
    /// Acts only while IN_MOTION. For each unfinished objective of the event's type it computes an
    /// increment, adds it through SetObjectifValue, and records an ObjectiveInfo for each objective
    /// that advanced. Returns null when nothing advanced. Try counters and a final UpdateStatus
    /// follow the loop.
    /// </summary>
    public List<MissionsManager.ObjectiveInfo> ManageObjectiveEvent(MissionsConstants.Objectif type, params object[] args)
    {
        List<MissionsManager.ObjectiveInfo> completedObjectivesInfo = null;
        int objindex = 0;

        if (this.Status == MissionsConstants.MissionStatus.IN_MOTION)
        {
            foreach (ObjectifModel objectif in m_baseModel.ObjectifList)
            {
                uint value = 0;
                ElementModel elem = null;
                ItemModel item = null;

                // An objective already at its target is skipped, so its value stays 0 and it is
                // not reported.
                if ((type == objectif.type) && (m_objectifCurrentValue[objindex] < objectif.nb_iterations))
                {
                    bool testObjectif = false;
                    if( (type == MissionsConstants.Objectif.CLEAN_TRASH) ||
						(type == MissionsConstants.Objectif.OBJECT_CLEAN) ||
						(type == MissionsConstants.Objectif.OBJECT_REPAIR) ||
						(type == MissionsConstants.Objectif.STORE_ITEM) )
					{
                        // For these four types, the whole-grid check is used when the objective
                        // has an ALL parameter or the event passes ALL among its args.
                        testObjectif = objectif.paramType.Contains(MissionsConstants.Type_Param.ALL) ||
                            ( Array.IndexOf(args, MissionsConstants.Type_Param.ALL) != -1);
                    }

                    if(testObjectif)
                    {
                        value = CheckObjectifAll(objectif);
                    }
					else if (type == MissionsConstants.Objectif.ACTIVITY)
					{
						value = CheckObjectifActivity(objectif, args);
					}
					else if (type == MissionsConstants.Objectif.CORPULENCE)
					{
						value = CheckObjectifCorpulence(objectif);
					}
					else if (type == MissionsConstants.Objectif.FINISH_OTHER_MISSION)
					{
						value = CheckObjectifId(objectif, args);
					}
					else if (type == MissionsConstants.Objectif.CLICK_TRIGGER)
					{
						value = CheckObjectifTrigger(objindex);
					}
					else if (type == MissionsConstants.Objectif.GET_NEW_FRIENDS)
					{
						value = CheckObjectifAddFriend(objindex, args);
					}
					else if (type == MissionsConstants.Objectif.VISIT_FRIEND)
					{
						value = CheckObjectifVisitFriend(objectif, args);
					}
					else if (type == MissionsConstants.Objectif.CLEAN_FRIEND_TRASH)
					{
						value = CheckObjectifCleanFriendTrash(objectif, args);
					}
					else if (type == MissionsConstants.Objectif.END_DISASTER)
					{
						value = CheckObjectifEndDisaster(objectif, args);
					}
					else if (type == MissionsConstants.Objectif.CLOSE_OPENED_POPUP)
					{
						value = CheckObjectifCloseOpenedPopup(objectif, args);
					}
					else if (type == MissionsConstants.Objectif.PLAY_ANIM_END)
					{
						value = CheckObjectifAnimEnd(objectif, args);
					}
					else if (type == MissionsConstants.Objectif.FB_CONNECT)
					{
						value = CheckObjectifFBConnect(objectif, args);
					}
                    else
                    {
                        // Generic path. An Element argument always replaces elem with its model,
                        // while an ElementModel or ItemModel is taken only while none has been
                        // found yet.
                        if( args != null )
                        {
                            foreach (object arg in args)
                            {
                                Element pickedElement = arg as Element;
                                if (pickedElement != null)
                                    elem = pickedElement.ElemModel;

                                if (elem == null)
                                    elem = arg as ElementModel;
                                if (item == null)
                                    item = arg as ItemModel;
                            }
                        }

						if (elem != null)
						{
							value = CheckObjectifElement(objectif,elem);
						}
						else if (item != null)
						{
							value = CheckObjectifItem(objectif, item);
						}
						else
						{
							// With no element or item supplied, the event counts as 1 unless the
							// objective filters on an item model id, element id, item type or food
							// type; those filters need an object to match, so the event scores 0.
							value = 1;
							for (int i = 0; i < objectif.paramType.Count; i++)
							{
								switch (objectif.paramType[i])
								{
									case MissionsConstants.Type_Param.ID_ITEM_MODEL:
									case MissionsConstants.Type_Param.ID_ELEMENT:
									case MissionsConstants.Type_Param.TYPE_ITEM:
									case MissionsConstants.Type_Param.TYPE_FOOD:
										value = 0;
										break;
								}
								if (value == 0)
								{
									break;
								}
							}
						}
                    }
                    // SetObjectifValue clamps the sum to the target, and its UpdateStatus may
                    // change the status mid-loop while later objectives are still processed.
                    SetObjectifValue(objindex, m_objectifCurrentValue[objindex] + value);
				}

                // value is reset for each objective, so only objectives scored in this event
                // produce an ObjectiveInfo.
                if(value > 0)
                {
	                if (completedObjectivesInfo == null)
	                {
						completedObjectivesInfo = new List<MissionsManager.ObjectiveInfo>();
	                }

                    MissionsManager.ObjectiveInfo newObjectiveInfo = new MissionsManager.ObjectiveInfo();
                    newObjectiveInfo.cat = MissionsManager.OBJECTIVE_CATEGORY.MISSION;
                    newObjectiveInfo.type = objectif.type;
                    newObjectiveInfo.ID = modelId;
                    newObjectiveInfo.objectiveIndex = objindex;
                    if (elem != null)
                    {
                        newObjectiveInfo.instanceIDList = new List<uint>();
                        newObjectiveInfo.instanceIDList.Add(elem.id);
                    }
                    completedObjectivesInfo.Add(newObjectiveInfo);

                    // Plays the validation sound only when the objective has just reached its
                    // target, and never for CLOSE_OPENED_POPUP objectives.
                    if (newObjectiveInfo.type != MissionsConstants.Objectif.CLOSE_OPENED_POPUP && m_objectifCurrentValue[objindex] == m_baseModel.ObjectifList[objindex].nb_iterations)
                        PlaySound ("objective_validate");
                }

                objindex++;
            }

            // Tries are counted after progress, so the UpdateStatus that follows can apply a
            // try-limit FAIL in the same event.
            IncrementTryValueType(type, args);

            UpdateStatus();
        }

        return completedObjectivesInfo;
    }

    /// <summary>
    /// Overwrites the try count without bounds checks and re-evaluates the status, so reaching
    /// nb_try here can fail the mission.
    /// </summary>
    public void SetObjectifTry(int i, uint valueToBe)
    {
        m_objectifCurrentTry[i] = valueToBe;
        m_new = true;
        UpdateStatus();
    }

    /// <summary>
    /// Each list getter rebuilds the mask array to the size of the list it returns, so the masks
    /// match whichever list was fetched last. NextState fetches each list right before iterating
    /// it, which keeps consequence indexes and masks aligned.
    /// </summary>
    public List<ConsequenceModel> GetSuccessList()
    {
        if (m_baseModel.ConsequenceSuccess != null)
            ComputeConsequencesBitSetMask(m_baseModel.ConsequenceSuccess.Count);
        return m_baseModel.ConsequenceSuccess;
    }

    public List<ConsequenceModel> GetAccpetList()
    {
        if (m_baseModel.ConsequenceAccept != null)
            ComputeConsequencesBitSetMask(m_baseModel.ConsequenceAccept.Count);
        return m_baseModel.ConsequenceAccept;
    }

    public List<ConsequenceModel> GetRefuseList()
    {
        if (m_baseModel.ConsequenceRefuse != null)
            ComputeConsequencesBitSetMask(m_baseModel.ConsequenceRefuse.Count);
        return m_baseModel.ConsequenceRefuse;
    }
	
	public bool IsRefuseList()
	{
		return m_baseModel.ConsequenceRefuse != null && m_baseModel.ConsequenceRefuse.Count != 0;
	}
	
	public bool IsFailList()
	{
		return m_baseModel.ConsequenceFailure != null && m_baseModel.ConsequenceFailure.Count != 0;
	}

    public List<ConsequenceModel> GetFailList()
    {
        if (m_baseModel.ConsequenceFailure != null)
			ComputeConsequencesBitSetMask(m_baseModel.ConsequenceFailure.Count);
        return m_baseModel.ConsequenceFailure;
    }

	/// <summary>
	/// The only requirement checked is the disaster one; the reason is logged when it fails.
	/// </summary>
	public bool CheckSpecificsRequirement()
	{
		string info = string.Empty;
		bool result = true;

		result = CheckDisasterRequirement(ref info);

		if (!result)
		{
			Log.Print("Mission " + modelId + " cannot not be launched : " + info, Log.Type.MISSIONS);
		}

		return result;
	}

	public bool CheckSpecificsRequirement(ref string _info)
	{
		bool result = true;

		result = CheckDisasterRequirement(ref _info);

		return result;
	}


	/// <summary>
	/// With no disaster consequence this returns true and leaves _info unchanged. When a disaster
	/// can start, it also sets DisasterManager's lockDisaster as a side effect.
	/// </summary>
	public bool CheckDisasterRequirement(ref string _info)
	{
		bool checkDisaster = true;

		DisasterConsequenceModel disasterConsequenceModel = GetConsequenceDisaster();
		if (disasterConsequenceModel != null)
		{
			if( !DisasterManager.instance.CanBeStarted( disasterConsequenceModel.m_disasterType ) )
			{
				checkDisaster = false;
				_info = "Requirement failed: can't start disaster\n";
			}
			else
			{
				DisasterManager.instance.lockDisaster = true;
			}
		}

		return checkDisaster;
	}

	/// <summary>
	/// Scans the accept, refuse, success and fail lists once and keeps the first DISASTER
	/// consequence. AddRange throws on a null list, so all four lists must exist on the model. As a
	/// side effect, the mask ends up sized for the fail list.
	/// </summary>
	public DisasterConsequenceModel GetConsequenceDisaster()
	{
		if( !m_isDisasterConsequenceInit )
		{
			List<ConsequenceModel> consequenceModelList = new List<ConsequenceModel>();
			consequenceModelList.AddRange( GetAccpetList() );
			consequenceModelList.AddRange( GetRefuseList() );
			consequenceModelList.AddRange( GetSuccessList() );
			consequenceModelList.AddRange( GetFailList() );

			foreach(ConsequenceModel consequenceModel in consequenceModelList)
			{
				if(consequenceModel.consequenceType == ConsequenceModel.CONSEQUENCE_TYPE.DISASTER)
				{
					if (m_disasterConsequence == null)
					{
						m_disasterConsequence = consequenceModel as DisasterConsequenceModel;
						// Writes to the shared MissionModel, not to this instance, so every holder
						// of the same model sees the start popup on and the vignette off.
						m_baseModel.showPopupStart = true;
						m_baseModel.showVignette = false;
					}
					else
					{
						Debug.LogError("Invalid Mission " + m_baseModel.id + " : the mission has more than 1 disaster consequences");
					}
				}
			}

			m_isDisasterConsequenceInit = true;
		}

		return m_disasterConsequence;
	}

	/// <summary>
	/// Returns null when i is past the end of the model's mission object list.
	/// </summary>
	public MissionModel.MissionsObj GetMissionObj(int i)
	{
		if (m_baseModel.missionObjectList.Count > i)
		{
			return m_baseModel.missionObjectList[i];
		}
		else
		{
			return null;
		}
	}

	public bool IsMissionItem(uint _itemInstId)
	{
		return m_baseModel.isMissionItem(_itemInstId);
	}

	/// <summary>
	/// Advances the state machine by one step. WAIT becomes IN_MOTION after the accept
	/// consequences. SUCCESS, FAIL and REFUSE each apply their own consequence list and become
	/// FINISH. Other statuses fall through to the shared cleanup. sendWS false suppresses only the
	/// SUCCEED and FAIL logs.
	/// </summary>
	public void NextState(bool sendWS = true)
    {
        bool doItAgain = false;

		if (this.Status == MissionsConstants.MissionStatus.WAIT)
		{
			// SetTimeStart already computes the limit for DAILY missions, which is why the later
			// InitTimeLimit call skips them.
			SetTimeStart( Main.Instance.ActualTime );

			// The accept log is skipped for achievements and during recovery, because a restored
			// mission was already accepted.
			if (!m_baseModel.achievement && !m_isRecoSetNextState)
			{
				ActionLoggerManager.instance.AddAction( new SetMissionStatusLog((int)m_baseModel.id, SetMissionStatusLog.MISSION_STATE.ACCEPT, 0, false, GetMissionElapsedTime() ) );
			}

			// application of the consequences of Accept
			HoneyTracksUtil.SetContextInfo(HoneyTracksUtil.CTXINFO.FROM_MISSION, m_baseModel.id.ToString());
			int consequenceNumberApply = 0;
			// IsConsequencesApplied is consulted only in recovery mode; otherwise every accept
			// consequence runs with a factor of 1.
			foreach (ConsequenceModel consequence in GetAccpetList())
			{
				if (!IsConsequencesApplied(consequenceNumberApply))
				{
					consequence.ApplyResultConsequence(m_player.perfectMan, m_baseModel.id, consequenceNumberApply, 1.0f, true);
				}
				consequenceNumberApply++;
			}
			
			SetMissionStatus(MissionsConstants.MissionStatus.IN_MOTION);
			
			if (m_baseModel.mission_type != MissionsConstants.MissionType.DAILY)
			{
				InitTimeLimit();
			}
			
			//Test si on a un objet de mission
			CreateMissionElem();
			// The INMOTION log is written after CreateMissionElem so it can carry the new
			// element's id and mailbox flag.
			if (!m_baseModel.achievement && !NoLog)
			{
				ActionLoggerManager.instance.AddAction(new SetMissionStatusLog((int)m_baseModel.id, SetMissionStatusLog.MISSION_STATE.INMOTION, m_elemMissionID, m_elemMissionOnMailBox, GetMissionElapsedTime()));
			}
			// Places the element only after logging; see InitMissionElem for where it goes.
			InitMissionElem();
			
			// An immediate check can already yield SUCCESS, for example when all objectives are
			// pre-filled or the model has no objectives (0 >= 0).
			UpdateStatus();
			
			if (m_status == MissionsConstants.MissionStatus.SUCCESS)
				doItAgain = true;
        }
        else if (this.Status == MissionsConstants.MissionStatus.SUCCESS)
        {
            if (!m_baseModel.achievement && sendWS && !m_isRecoSetNextState && !NoLog)
            {
                ActionLoggerManager.instance.AddAction(new SetMissionStatusLog((int)m_baseModel.id, SetMissionStatusLog.MISSION_STATE.SUCCEED, 0, false, GetMissionElapsedTime()));
            }
            NoLog = false;

			// application of the consequences of Success
			HoneyTracksUtil.SetContextInfo(HoneyTracksUtil.CTXINFO.FROM_MISSION, m_baseModel.id.ToString());
			int consequenceNumberApply = 0;
			List<ConsequenceModel> consequenceList = GetSuccessList();
			foreach (ConsequenceModel consequence in consequenceList)
			{
				if (!IsConsequencesApplied(consequenceNumberApply))
				{
					// Success consequences are scaled by PercentSuccess, while the accept, fail
					// and refuse lists use 1.0.
					consequence.ApplyResultConsequence(m_player.perfectMan, m_baseModel.id, consequenceNumberApply, PercentSuccess(), true);
				}
				consequenceNumberApply++;
			}

            SetMissionStatus(MissionsConstants.MissionStatus.FINISH);
            PlaySound ("mission_success");
        }
        else if (this.Status == MissionsConstants.MissionStatus.FAIL)
        {
            if (!m_baseModel.achievement && sendWS && !m_isRecoSetNextState && !NoLog)
            {
                ActionLoggerManager.instance.AddAction(new SetMissionStatusLog((int)m_baseModel.id, SetMissionStatusLog.MISSION_STATE.FAIL, 0, false, GetMissionElapsedTime()));
            }
            NoLog = false;

			HoneyTracksUtil.SetContextInfo(HoneyTracksUtil.CTXINFO.FROM_MISSION, m_baseModel.id.ToString());
			int consequenceNumberApply = 0;
			foreach (ConsequenceModel consequence in GetFailList())
			{
				if (!IsConsequencesApplied(consequenceNumberApply))
				{
					consequence.ApplyResultConsequence(m_player.perfectMan, m_baseModel.id, consequenceNumberApply, 1.0f, true);
				}
				consequenceNumberApply++;
			}

            PlaySound ("mission_fail");

            SetMissionStatus(MissionsConstants.MissionStatus.FINISH);
        }
		else if (this.Status == MissionsConstants.MissionStatus.REFUSE)
		{
			if (!m_baseModel.achievement && !m_isRecoSetNextState)
			{
				ActionLoggerManager.instance.AddAction( new SetMissionStatusLog((int)m_baseModel.id, SetMissionStatusLog.MISSION_STATE.DECLINE, 0, false, GetMissionElapsedTime()) );
			}

			HoneyTracksUtil.SetContextInfo(HoneyTracksUtil.CTXINFO.FROM_MISSION, m_baseModel.id.ToString());
			int consequenceNumberApply = 0;
			foreach (ConsequenceModel consequence in GetRefuseList())
			{
				if (!IsConsequencesApplied(consequenceNumberApply))
				{
					consequence.ApplyResultConsequence(m_player.perfectMan, m_baseModel.id, consequenceNumberApply, 1.0f, true);
				}
				consequenceNumberApply++;
			}
			SetMissionStatus(MissionsConstants.MissionStatus.FINISH);
		}

        // Shared cleanup for any branch that reached FINISH. Achievements get an
        // AchievementEndLog; other missions remove their element with an effect and log the end
        // unless NoLog is set.
        if (m_status == MissionsConstants.MissionStatus.FINISH)
        {
            if(m_baseModel.achievement)
            {
                ActionLoggerManager.instance.AddAction(new AchievementEndLog(m_baseModel.id));
            }
            else
			{
                DestroyMissionElem(true);

                if (!NoLog)
                    ActionLoggerManager.instance.AddAction(new EndMissionLog((int)m_baseModel.id));
            }

			HoneyTracksUtil.ClearContextInfo( HoneyTracksUtil.CTXINFO.FROM_MISSION );
        }

        // Leaves recovery mode, so later calls apply every consequence regardless of the restored
        // bitset.
        m_isRecoSetNextState = false;

        if(!m_baseModel.achievement)
            MissionsManager.Instance.RefreshMissions();

        // Handles a WAIT mission that succeeded on acceptance: the second call runs the SUCCESS
        // branch with sendWS true.
        if(doItAgain)
            NextState();
    }

    /// <summary>
    /// Works from the id alone, so it also removes the element of a restored mission whose
    /// ElementModel was never built here.
    /// </summary>
    public void DestroyMissionElem(bool _playFX = true)
    {
        if (m_elemMissionID != 0)
        {
            if (_playFX)
                Main.Instance.PlayFxOnElem("FX/FX_FX_GEN_mc_burst_sparkle", Main.Instance.FindElementInGridByElemModelId(m_elemMissionID), 0, 0, 0, 1, 1, false);
            Main.Instance.TrashSellObject(m_elemMissionID, false, false, false, true);
        }
    }

	/// <summary>
	/// Uses only the first entry of missionObjectList. The new ElementModel starts at the default
	/// position with the configured quality, dirt and usury, and it needs m_player for the dirt and
	/// usury timers.
	/// </summary>
	public void CreateMissionElem()
	{
		if (m_baseModel.missionObjectList != null && m_baseModel.missionObjectList.Count > 0)
		{
			MissionModel.MissionsObj missionObj = m_baseModel.missionObjectList[0];
			ElementModel elemModel = new ElementModel( ItemModel.GetItemModel(missionObj.id), Element.DEFAULT_POS, "front1", 0, ElementModel.ElemState.NORMAL );
            elemModel.SetQualityMax(missionObj.quality);
            elemModel.SetDirt(missionObj.dirt, m_player.DirtTime);
            elemModel.SetUsury(missionObj.usury, m_player.UsuryTime, false, false);
			m_elemMission = elemModel;
			m_elemMissionID = elemModel.id;
			m_elemMissionOnMailBox = missionObj.isOnMailBox;
		}
	}

	/// <summary>
	/// Does nothing unless CreateMissionElem built an element in this instance. Mailbox elements go
	/// to the player; clothing-type items go to clothes storage; food is stored only if stockable;
	/// anything else is placed on the scene.
	/// </summary>
	public void InitMissionElem()
	{
		if( m_elemMission != null)
		{
			if (m_elemMissionOnMailBox)
			{
				player.AddElemMissionInMailBox( m_elemMission );
			}
			else
			{
                switch (m_elemMission.itemModel.itemTypeId)
                {
					case (uint)ItemModel.ItemType.CLOTH_OBJECT_TOP:
					case (uint)ItemModel.ItemType.CLOTH_OBJECT_PANTS:
					case (uint)ItemModel.ItemType.CLOTH_OBJECT_SHOES:
					case (uint)ItemModel.ItemType.ACCESSORY_HEAD:
					case (uint)ItemModel.ItemType.HAT_TYPE:
						Main.Instance.StoreCloth(m_elemMission);
						break;
					case (uint)ItemModel.ItemType.FOOD:
						if (m_elemMission.itemModel.stockable)
							Main.Instance.StoreFood(m_elemMission, true);
						else
							Main.Instance.CreateOnScene(m_elemMission, true);
						break;
					default:
						Main.Instance.CreateOnScene(m_elemMission, true);
						break;
                }
			}
		}
	}

    /// <summary>
    /// Sums current values and targets over all objectives. Example: targets 3 and 2 with values 3
    /// and 1 give 4/5 = 0.8. With a total target of 0 the result stays 1. Assumes the value array
    /// has no more entries than ObjectifList.
    /// </summary>
    public float PercentSuccess()
    {
        uint valueCurrent = 0;
        uint valueNeed = 0;
        float percent = 1;

        for (int i = 0; i < m_objectifCurrentValue.Length; i++)
        {
            valueCurrent += m_objectifCurrentValue[i];
            valueNeed += m_baseModel.ObjectifList[i].nb_iterations;
        }

        if (valueNeed != 0)
        {
            percent = (float)valueCurrent / valueNeed;
            percent = Mathf.Clamp01(percent);
        }

        return percent;
    }

    /// <summary>
    /// Changes only the status; the following NextState applies the refuse consequences and
    /// finishes.
    /// </summary>
    public void RefuseMission()
    {
		SetMissionStatus(MissionsConstants.MissionStatus.REFUSE);
    }

    public List<RequirementModel> GetRequirement()
    {
        return m_baseModel.reqList;
    }

    /// <summary>
    /// Keeps the registered triggers in line with the status. Leaving WAIT removes the intro
    /// triggers; the first WAIT pass registers them; the first IN_MOTION pass registers objective
    /// triggers; FINISH removes the objective triggers.
    /// </summary>
    public void CheckTriggers ()
	{
		if( m_status != MissionsConstants.MissionStatus.WAIT && m_introTriggerIDList != null )
		{
			foreach( int introTriggerID in m_introTriggerIDList )
			{
				TriggerManager.instance.RemoveTrigger(introTriggerID); 
			}
			m_introTriggerIDList.Clear();
		}

		// A mailbox-intro mission has playIntro set by SetParams, so this setup is skipped and no
		// intro triggers are registered for it.
		if(m_status == MissionsConstants.MissionStatus.WAIT && !playIntro)
		{
			if (!m_introInit)
			{
				m_introInit = true;
				m_playIntro = true;
				
				// playIntro ends up true only when the start popup is shown and the model has no
				// intro triggers.
				if( !ShowPopupStart )
				{
					m_playIntro = false;
				}
							
				if(m_baseModel.triggerIntroList != null && m_baseModel.triggerIntroList.Count >0)
				{
					m_playIntro = false;
					foreach (TriggerModel triggerModel in m_baseModel.triggerIntroList)
					{
						// The mission id is stored on the model's TriggerModel so
						// MissionsManager.OnTrigger can route the press. This changes the shared
						// trigger model.
						triggerModel.associatedID = id;
						triggerModel.OnPressedCallBack = MissionsManager.OnTrigger; 
						triggerModel.onPressedAction = TriggerModel.ON_PRESSED.DoNothing;
						int introTriggerID = TriggerManager.instance.AddTrigger(triggerModel);
					// A negative id from AddTrigger means nothing was registered, so nothing is
					// recorded for later removal.
					if( introTriggerID >= 0 )
					{
						m_introTriggerIDList.Add(introTriggerID); 
					}
					}
				}
			}
		}
		else if (m_status == MissionsConstants.MissionStatus.IN_MOTION)
		{
			if(!m_inMotionInit)
			{
				m_inMotionInit = true;
				int objectiveIndex = 0;
				foreach (ObjectifModel objtiveModel in m_baseModel.ObjectifList)
				{
					foreach (TriggerModel triggerModel in objtiveModel.triggerModelList)
					{
						if(objtiveModel.type == MissionsConstants.Objectif.CLICK_TRIGGER)
						{
							// Click-trigger objectives route presses to this instance's OnTrigger,
							// with the objective index stored in associatedID.
							triggerModel.OnPressedCallBack = OnTrigger; 
							triggerModel.associatedID = (ulong)objectiveIndex;
						}

						if(objtiveModel.type == MissionsConstants.Objectif.CLEAN_FRIEND_TRASH)
						{
							triggerModel.isFriendTrigger = true; 
						}

						int objectivTriggerID = TriggerManager.instance.AddTrigger(triggerModel);
						if( objectivTriggerID >= 0 )
						{
							if( !m_objectivesTriggerIDList.ContainsKey(objectiveIndex) )
							{
								m_objectivesTriggerIDList.Add(objectiveIndex, new List<int>());
							}

							m_objectivesTriggerIDList[objectiveIndex].Add(objectivTriggerID);
						}
					}

					objectiveIndex++;
				}
			}
		}
		else if (m_status == MissionsConstants.MissionStatus.FINISH)
		{
			// The dictionary is not cleared here, so a later call in FINISH asks TriggerManager to
			// remove the same ids again.
			foreach (KeyValuePair<int,List<int>> objectivTrigger in m_objectivesTriggerIDList)
			{
				foreach (int triggerID in objectivTrigger.Value)
				{	
					TriggerManager.instance.RemoveTrigger(triggerID);   
				}
			}
		}
	}

	/// <summary>
	/// Removes every trigger of the pressed objective and drops its entry. The CLICK_TRIGGER event
	/// through MissionsManager then finds no entry, so CheckObjectifTrigger scores 1. Resulting
	/// objective info is logged, and the method returns false.
	/// </summary>
	public bool OnTrigger(TriggerModel triggerModel)
	{
		int objIndex = (int)triggerModel.associatedID;

		if( m_objectivesTriggerIDList.ContainsKey(objIndex) && (m_objectivesTriggerIDList[objIndex].Count >0))
		{
			foreach (int objeTriggerID in m_objectivesTriggerIDList[objIndex])
			{
				TriggerManager.instance.RemoveTrigger(objeTriggerID);
			}

			m_objectivesTriggerIDList.Remove(objIndex);

			// manage objective
			List<MissionsManager.ObjectiveInfo> completedObjectivesInfo = MissionsManager.Instance.ManageObjectiveEvent(MissionsConstants.Objectif.CLICK_TRIGGER);
			if (completedObjectivesInfo != null && completedObjectivesInfo.Count > 0)
			{
				SimpleLog log = new SimpleLog();
				log.AddObjectivesInfoList(completedObjectivesInfo);
				ActionLoggerManager.instance.AddAction(log);
			}
		}

		return false;
	}

	public bool isIntegratedInGame()
	{
		if (m_baseModel != null)
			return m_baseModel.IsMissionCanBeIntegratedInGame();

		return false;
	}

	/// <summary>
	/// Only in recovery mode, builds one BitVector32 mask per consequence in order: 1, 2, 4 and so
	/// on. Example: a count of 3 gives {1, 2, 4}. Outside recovery, or with no consequences, the
	/// masks are cleared so no consequence counts as applied. CreateMask throws past 32 bits, which
	/// limits a list to 32 entries.
	/// </summary>
	public void ComputeConsequencesBitSetMask(int consequenceCount)
	{
		if (m_isRecoSetNextState && (consequenceCount > 0))
		{
			m_consequencesBitSetMask = new int[consequenceCount];
			m_consequencesBitSetMask[0] = BitVector32.CreateMask();
			for (int index = 1; index < consequenceCount; index++)
			{
				m_consequencesBitSetMask[index] = BitVector32.CreateMask(m_consequencesBitSetMask[index - 1]);
			}
		}
		else
		{
			m_consequencesBitSetMask = null;
		}
	}

	/// <summary>
	/// Reports applied when the consequence's bit is clear. Example: bitset 5 (binary 101) with
	/// masks {1, 2, 4} gives index 0 not applied, index 1 applied, index 2 not applied. Outside
	/// recovery or out of range it returns false, so the consequence runs.
	/// </summary>
	public bool IsConsequencesApplied(int indexConsequence)
	{
		bool isApplied = false;
		if (m_isRecoSetNextState && (m_consequencesBitSetMask != null) && (m_consequencesBitSetMask.Length > indexConsequence) && (indexConsequence >= 0))
		{
			int mask = m_consequencesBitSetMask[indexConsequence];
			isApplied = !m_consequencesBitSet[mask];
			return isApplied;
		}
		return isApplied;
	}

	/// <summary>
	/// Any positive bitset turns recovery mode on; zero or a negative value (bit 31 set) turns it
	/// off.
	/// </summary>
	public void SetConsequencesBitSet(int bitSet)
	{
		m_consequencesBitSet = new BitVector32(bitSet);
		if (bitSet > 0)
		{
			m_isRecoSetNextState = true;
		}
		else
		{
			m_isRecoSetNextState = false;
		}
	}

	public int OnPlayAnimEnd(bool isEnding, bool preload)
	{
		// permit to display tutorial/alert/pointer on mission and mission object
		animIntroPlayed = true;
		
		// Returns -1 after marking the intro animation played and refreshing the missions.
		MissionsManager.Instance.RefreshMissions();

		return -1;
	}

    // --------------------------------------------------------------
    // Private
    // --------------------------------------------------------------
    #region private
    private void IncrementTryValueType(MissionsConstants.Objectif type, params object[] args)
	{
		// For each objective with a try limit, a matching type and tries left: with args, only the
		// first one counts, and it must be an ItemModel or ElementModel that passes
		// CheckObjectifItem (any other type is logged and scores 0). Without args the try counts
		// 1.
		int i = 0;
		uint value = 0;
		ItemModel item = null;
		ElementModel elemModel = null;
		foreach (ObjectifModel objModel in m_baseModel.ObjectifList)
		{
			value = 0;
			if ((objModel.nb_try != 0) && (objModel.type == type) && (m_objectifCurrentTry[i] < objModel.nb_try))
			{
				if (args.Length > 0)
				{
					item = args[0] as ItemModel;
					elemModel = args[0] as ElementModel;
					if (elemModel != null)
					{
						item = elemModel.itemModel;
					}

					if (item != null)
					{
						value = CheckObjectifItem(objModel, item);
					}
					else
					{
						Debug.LogError("Error increment try mission player id " + m_baseModel.id + " named : " + m_baseModel.name + "\nFirst paramter is : " + args[0].GetType());
					}
				}
				else
				{
					value = 1;
				}
			}

			// Adds to every slot, with 0 for objectives that did not qualify, so the try array
			// must cover all objectives.
			m_objectifCurrentTry[i] += value;
			i++;
		}
	}

	/// <summary>
	/// ID_ITEM_MODEL and TYPE_ITEM entries form one either-or group: once any appears, at least one
	/// must match. Example: params [TYPE_ITEM=7, ID_ITEM_MODEL=12] with an item of type 9 and id 12
	/// gives 1. A failing TYPE_FOOD or PREMIUM entry returns 0.
	/// </summary>
	private uint CheckObjectifItem(ObjectifModel objectifModel, ItemModel itemUsed)
	{
		uint value = 0;
		bool isOk = true;
		bool found = false;
		for (int i = 0; i < objectifModel.paramType.Count; i++)
		{
			if (objectifModel.paramType[i] == MissionsConstants.Type_Param.ID_ITEM_MODEL)
			{
				if (!found)
				{
					found = true;
					isOk = false;
				}
				if (objectifModel.paramValue[i] == itemUsed.id)
				{
					isOk = true;
				}
			}
			else if (objectifModel.paramType[i] == MissionsConstants.Type_Param.TYPE_ITEM)
			{
				if (!found)
				{
					found = true;
					isOk = false;
				}
				if (objectifModel.paramValue[i] == itemUsed.itemTypeId)
				{
					isOk = true;
				}
			}
			else if (objectifModel.paramType[i] == MissionsConstants.Type_Param.TYPE_FOOD)
			{
				if (!itemUsed.IsFoodType((PopupConstants.TypeFood)objectifModel.paramValue[i]))
				{
					return 0;
				}
				// A passing TYPE_FOOD or PREMIUM entry ends the scan, so entries listed after it
				// are never checked.
				break;
			}
			else if (objectifModel.paramType[i] == MissionsConstants.Type_Param.PREMIUM)
			{
				if (itemUsed.isPremium == false)
				{
					return 0;
				}
				break;
			}
		}
		
		if (isOk)
		{
			value = 1;
		}
		
		return value;
	}

	/// <summary>
	/// Returns 1 only when nothing on the player's own grid still needs the action, optionally
	/// limited by the element filters. It returns 0 at a friend's place, for other objective types,
	/// or when the objective lacks the ALL parameter even though the event carried ALL.
	/// </summary>
	private uint CheckObjectifAll(ObjectifModel objectifModel)
	{		
		bool hasObjectiveBeenRealised = true;		
		if(!Main.Instance.IsFriendPlace && objectifModel.paramType.Contains(MissionsConstants.Type_Param.ALL))
		{							
			bool checkParamElem = objectifModel.HasElemParam();
			
			if(objectifModel.type == MissionsConstants.Objectif.CLEAN_TRASH)
			{		
				// Any waste blocks completion, unless element filters exist; then only a waste
				// that passes them blocks it.
				List<Element> wasteElementList = Main.Instance.grid.GetElementTypeList<ItemModel.ItemTypeWastes>();
				if(wasteElementList != null && wasteElementList.Count > 0)
				{
					if(checkParamElem)
					{					
						foreach(Element e in wasteElementList)
						{						
							if(CheckObjectifElement(objectifModel, e.ElemModel) > 0)
							{
								hasObjectiveBeenRealised = false;
								break;
							}
						}
					}
					else
					{
						hasObjectiveBeenRealised = false;
					}
				}
				Log.Print(">>>> NO WASTE(S) TO CLEAN : "+ hasObjectiveBeenRealised.ToString(), Log.Type.MISSIONS);
			}
			else if ((objectifModel.type == MissionsConstants.Objectif.OBJECT_REPAIR))
			{
				List<Element> eList = Main.Instance.grid.elementList;
				if(eList != null)
				{
					foreach(Element e in eList)
					{					
						// The first repairable element (filtered when filters exist) blocks
						// completion, and the loop stops there.
						if(e != null && e.isRepairable && (!checkParamElem || CheckObjectifElement(objectifModel, e.ElemModel) > 0))
						{
							if(checkParamElem && CheckObjectifElement(objectifModel, e.ElemModel) > 0)
							{								
								hasObjectiveBeenRealised = false;
								break;
							}
							else
							{
								hasObjectiveBeenRealised = false;
								break;
							}
						}
					}
				}
				Log.Print(">>>> NO OBJECT(S) TO REPAIR : "+ hasObjectiveBeenRealised.ToString(), Log.Type.MISSIONS);
			}
			else if ((objectifModel.type == MissionsConstants.Objectif.OBJECT_CLEAN))
			{
				List<Element> eList = Main.Instance.grid.elementList;
				if(eList != null)
				{
					foreach(Element e in eList)
					{
						// Same rule as the repair check, applied to cleanable elements.
						if(e != null && e.isCleanable && (!checkParamElem || CheckObjectifElement(objectifModel, e.ElemModel) > 0))
						{
							if(checkParamElem && CheckObjectifElement(objectifModel, e.ElemModel) > 0)
							{								
								hasObjectiveBeenRealised = false;
								break;	
							}
							else
							{						
								hasObjectiveBeenRealised = false;
								break;
							}
						}
					}
				}
				Log.Print(">>>> NO OBJECT(S) TO CLEAN : "+ hasObjectiveBeenRealised.ToString(), Log.Type.MISSIONS);
			}
			else if (objectifModel.type == MissionsConstants.Objectif.STORE_ITEM)
			{
				List<Element> eList = Main.Instance.grid.elementList;
				if(eList != null)
				{
					foreach(Element e in eList)
					{					
						// Only stockable elements not yet stocked block completion.
						if(e != null && e.itemModel.stockable && !e.ElemModel.isStocked && (!checkParamElem || CheckObjectifElement(objectifModel, e.ElemModel) > 0))
						{
							if(checkParamElem && CheckObjectifElement(objectifModel, e.ElemModel) > 0)
							{								
								hasObjectiveBeenRealised = false;
								break;		
							}
							else
							{						
								hasObjectiveBeenRealised = false;							
								break;		
							}
						}
					}
				}
				Log.Print(">>>> NO OBJECT(S) TO STOCK : "+ hasObjectiveBeenRealised.ToString(), Log.Type.MISSIONS);
			}
			else
			{
				hasObjectiveBeenRealised = false;
			}
		}
		else
		{
			hasObjectiveBeenRealised = false;
		}		

		if (hasObjectiveBeenRealised)
			return 1;

		return 0;
	}

	/// <summary>
	/// Each parameter is read at its first occurrence only. Quality is a minimum; dirt and usury
	/// ranges are inclusive; rooms require a match or a mismatch. Example: DIRT_MIN=10, DIRT_MAX=50
	/// and dirt 60 give 0. ID_ELEMENT compares against this mission's own element id, not the
	/// parameter value. The item filter is applied last.
	/// </summary>
	private uint CheckObjectifElement(ObjectifModel objectifModel, ElementModel elemUsed)
	{
		//Param Quality == element.quality
		int iParamQuality = objectifModel.paramType.IndexOf(MissionsConstants.Type_Param.QUALITY);
		int iParamDirtMin = objectifModel.paramType.IndexOf(MissionsConstants.Type_Param.DIRT_MIN);
		int iParamDirtMax = objectifModel.paramType.IndexOf(MissionsConstants.Type_Param.DIRT_MAX);
		int iParamUsuryMin = objectifModel.paramType.IndexOf(MissionsConstants.Type_Param.USURY_MIN);
		int iParamUsuryMax = objectifModel.paramType.IndexOf(MissionsConstants.Type_Param.USURY_MAX);
		int iParamElementId = objectifModel.paramType.IndexOf(MissionsConstants.Type_Param.ID_ELEMENT);
		int iParamRoomToBeIn = objectifModel.paramType.IndexOf(MissionsConstants.Type_Param.ROOM_TO_BE_IN);
		int iParamRoomToBeOut = objectifModel.paramType.IndexOf(MissionsConstants.Type_Param.ROOM_TO_BE_OUT);

		if ((iParamQuality != -1) && (elemUsed.GetCurrentQuality() < objectifModel.paramValue[iParamQuality]))
		{
			return 0;
		}

		if ((iParamDirtMax != -1) && (elemUsed.GetCurrentDirt() > objectifModel.paramValue[iParamDirtMax]))
		{
			return 0;
		}

		if ((iParamDirtMin != -1) && (elemUsed.GetCurrentDirt() < objectifModel.paramValue[iParamDirtMin]))
		{
			return 0;
		}

		if ((iParamUsuryMax != -1) && (elemUsed.GetCurrentUsury() > objectifModel.paramValue[iParamUsuryMax]))
		{
			return 0;
		}

		if ((iParamUsuryMin != -1) && (elemUsed.GetCurrentUsury() < objectifModel.paramValue[iParamUsuryMin]))
		{
			return 0;
		}

		if ((iParamRoomToBeIn != -1) && (elemUsed.roomId != objectifModel.paramValue[iParamRoomToBeIn]))
		{
			return 0;
		}

		if ((iParamRoomToBeOut != -1) && (elemUsed.roomId == objectifModel.paramValue[iParamRoomToBeOut]))
		{
			return 0;
		}

		if ((iParamElementId != -1) && (elemUsed.id != m_elemMissionID))
		{
			return 0;
		}
		
		uint value = CheckObjectifItem(objectifModel, elemUsed.itemModel);
		
		return value;
	}

	/// <summary>
	/// Defaults are the player's current shape, a value of 0 and a direction of +1. A non-negative
	/// value passes when the shapes match and ShapeValue is at least the value. A negative value
	/// passes when the shapes differ and ShapeValue is at most its magnitude. Example: same shape,
	/// value 40, ShapeValue 55 passes; with a direction of -1 it fails.
	/// </summary>
	private uint CheckObjectifCorpulence(ObjectifModel objectifModel)
	{
		int itemValue = 0;
		int direction = 0;
		CharacterConstants.SHAPE_TYPE shapeType = player.shapeType;
		bool testOk = false;

		for (int i = 0; i < objectifModel.paramType.Count; i++)
		{
			switch (objectifModel.paramType[i])
			{
				case MissionsConstants.Type_Param.CORPULENCE_TYPE:
					shapeType = (CharacterConstants.SHAPE_TYPE)objectifModel.paramValue[i];
					break;
				case MissionsConstants.Type_Param.CORPULENCE_VALUE:
					itemValue = objectifModel.paramValue[i];
					break;
				case MissionsConstants.Type_Param.CORPULENCE_DIR:
					direction = objectifModel.paramValue[i]; // 1 => +  ,  -1 => -
					break;
			}
		}

		if (direction == 0)
		{
			direction = 1;
		}

		if (itemValue >= 0)
		{
			if ((shapeType == player.shapeType) && (itemValue <= (int)player.ShapeValue))
			{
				testOk = true;
			}
		}
		else
		{
			if ((shapeType != player.shapeType) && (-itemValue >= (int)player.ShapeValue))
			{
				testOk = true;
			}
		}

		if (direction < 0)
		{
			testOk = !testOk;
		}

		uint value = 0;
		if (testOk)
		{
			value = 1;
		}

		return value;
	}

	/// <summary>
	/// Scores 1 only after the objective's triggers are gone, which OnTrigger or completion brings
	/// about.
	/// </summary>
	private uint CheckObjectifTrigger(int objIndex)
	{
        uint value = 0;

        if( !m_objectivesTriggerIDList.ContainsKey(objIndex) )
        {
            value = 1;
        }
        else if ( m_objectivesTriggerIDList[objIndex].Count == 0)
        {
           value =1;
        }

		return value;
	}

	/// <summary>
	/// Each argument must convert to an unsigned int. The event scores 1 when any argument equals
	/// any ID_ACTIVITY parameter; with no args it scores 0.
	/// </summary>
	private uint CheckObjectifActivity(ObjectifModel model, params object[] args)
	{
		uint realValue;
		uint value = 0;
		foreach (object arg in args)
		{
			realValue = System.Convert.ToUInt32(arg);
			for (int i = 0; i < model.paramType.Count; i++)
			{
				if (model.paramType[i] == MissionsConstants.Type_Param.ID_ACTIVITY)
				{
					if (model.paramValue[i] == realValue)
					{
						value = 1;
						break;
					}
				}
			}
			if (value != 0)
			{
				break;
			}
		}
		return value;
	}
	
	/// <summary>
	/// Same matching as the activity check, against ID_MISSION parameters.
	/// </summary>
	private uint CheckObjectifId(ObjectifModel model, params object[] args)
	{
		uint realValue;
		uint value = 0;
		foreach (object arg in args)
		{
			realValue = System.Convert.ToUInt32(arg);
			for (int i = 0; i < model.paramType.Count; i++)
			{
				if (model.paramType[i] == MissionsConstants.Type_Param.ID_MISSION)
				{
					if (model.paramValue[i] == realValue)
					{
						value = 1;
						break;
					}
				}
			}
			if (value != 0)
			{
				break;
			}
		}
		return value;
	}

	/// <summary>
	/// Needs at least one argument and the player's hasInviteFriend flag; the argument's content is
	/// not examined.
	/// </summary>
	private uint CheckObjectifAddFriend(int index, params object[] args)
	{
		uint value = 0;
		if((args != null) && (args.Length>0) && (Main.Instance.Player.hasInviteFriend))
		{
			value = 1;
		}
		return value;
	}

	/// <summary>
	/// With no ID_FRIEND parameter any visit scores 1. Otherwise only the first ID_FRIEND is
	/// compared with the first argument.
	/// </summary>
	private uint CheckObjectifVisitFriend(ObjectifModel objectifModel, params object[] args)
	{
		uint value = 1;
		for (int i = 0; i < objectifModel.paramType.Count; i++)
		{
			if (objectifModel.paramType[i] == MissionsConstants.Type_Param.ID_FRIEND)
			{
				value = 0;
				if( (args.Length>0) && (System.Convert.ToUInt32(args[0]) == objectifModel.paramValue[i]))
				{
					value = 1;
				}
				break;
			}
		}
		return value;
	}

	/// <summary>
	/// Same friend-id rule as VisitFriend: unfiltered by default, otherwise the first argument must
	/// match the first ID_FRIEND.
	/// </summary>
	private uint CheckObjectifCleanFriendTrash(ObjectifModel objectifModel, params object[] args)
	{
		uint value = 1;
		for (int i = 0; i < objectifModel.paramType.Count; i++)
		{
			if (objectifModel.paramType[i] == MissionsConstants.Type_Param.ID_FRIEND)
			{
				value = 0;
				if( (args.Length>0) && (System.Convert.ToUInt32(args[0]) == objectifModel.paramValue[i]))
				{
					value = 1;
				}
				break;
			}
		}
		return value;
	}
	
	/// <summary>
	/// Scores only when no popup is currently shown.
	/// </summary>
	private uint CheckObjectifCloseOpenedPopup(ObjectifModel objective, params object[] args)
	{
		uint value = 0;
		if (!PopupManager.instance.IsPopupShown)
		{
			value = 1;
		}

		return value;
	}

	private uint CheckObjectifAnimEnd(ObjectifModel objective, params object[] args)
	{
		//always true, just need that the animation has finished
		return 1;
	}

	private uint CheckObjectifFBConnect(ObjectifModel objective, params object[] args)
	{
		uint value = 0;
		if (player.IsFacebookConnected())
		{
			value = 1;
		}

		return value;
	}

	/// <summary>
	/// Unfiltered by default; with ID_DISASTER, the first argument, converted to a signed int, must
	/// equal it.
	/// </summary>
	private uint CheckObjectifEndDisaster(ObjectifModel objective, params object[] args)
	{
		uint value = 1;

		for (int i = 0; i < objective.paramType.Count; i++)
		{
			if (objective.paramType[i] == MissionsConstants.Type_Param.ID_DISASTER)
			{
				value = 0;

				if ((args.Length > 0) && (System.Convert.ToInt32(args[0]) == objective.paramValue[i]))
				{
					value = 1;
				}

				break;
			}
		}

		return value;
	}

	/// <summary>
	/// DAILY missions end at the next day change when today is allowed. Example: lastDayChange 1000
	/// and timeDayChange 24 give 1000 + 86400 = 87400; a disallowed day sets the limit to the
	/// start, so it ends at once. Next comes an end date, as seconds since Const.EPOCH, then start
	/// plus duration. With none of these the limit is left unchanged.
	/// </summary>
	private void InitTimeLimit()
	{
		if (m_baseModel.mission_type == MissionsConstants.MissionType.DAILY)
		{
			if (isDayOk(m_player.dayPlay))
			{
				m_time_limit = m_player.lastDayChange + Main.Instance.gdModel.timeDayChange*3600.0;
			}
			else
			{
				m_time_limit = m_time_start;
			}
		}
		else if (m_baseModel.dateEnd != Const.DEFAULT_DATE)
		{
            m_time_limit = (m_baseModel.dateEnd- Const.EPOCH).TotalMilliseconds/1000.0;
		}
		else if (m_baseModel.missionDuration > 0.0f)
		{
			m_time_limit = m_time_start + m_baseModel.missionDuration*1.0f;
		}
	}

    /// <summary>
    /// With init true it marks the mission visible, and while WAIT it skips evaluation. Otherwise,
    /// unless FINISH, each objective is checked for a spent try limit (FAIL, stop) and then for a
    /// reached target, which removes its triggers. When every objective is reached, the status
    /// becomes SUCCESS. CheckTriggers always runs at the end.
    /// </summary>
    public void UpdateStatus(bool init=false)
    {
        int nbObjSuccess=0;
        
        if (init)
        {
            m_isVisible = true;
        }

        if (!init || this.Status != MissionsConstants.MissionStatus.WAIT)
        {
            if (this.Status != MissionsConstants.MissionStatus.FINISH)
            {
                uint i = 0;
                foreach (ObjectifModel item in m_baseModel.ObjectifList)
                {
                    // Check nb_try fail
                    if ((item.nb_try != 0) && (m_objectifCurrentTry[i] >= item.nb_try))
                    {
                        // The break leaves later objectives uncounted, and the FAIL status then
                        // blocks SUCCESS below.
                        SetMissionStatus(MissionsConstants.MissionStatus.FAIL);
                        break;
                    }

                    // Check nb_iterrations success
                    if (m_objectifCurrentValue[i] >= item.nb_iterations)
                    {
                        nbObjSuccess++;
                        if (m_objectivesTriggerIDList.ContainsKey((int)i))
                        {
                            foreach (int objeTriggerID in m_objectivesTriggerIDList[(int)i])
                            {
                                TriggerManager.instance.RemoveTrigger(objeTriggerID);
                            }

                            m_objectivesTriggerIDList.Remove((int)i);
                        }
                    }

                    i++;
                }

                if (m_status != MissionsConstants.MissionStatus.FAIL && (nbObjSuccess >= m_baseModel.ObjectifList.Count))
                {
                    SetMissionStatus(MissionsConstants.MissionStatus.SUCCESS);
                }
            }
        }

        CheckTriggers();
    }

    /// <summary>
    /// Shared by both constructors. The value and try arrays are stored by reference, so the
    /// caller's arrays receive all later progress.
    /// </summary>
    private void SetParams(MissionModel model, double timeStart, MissionsConstants.MissionStatus currentStatus, PlayerModel currentPlayer, uint[] objectifValue, uint[] objectifTry, uint elemMissionId, bool isVisible)
    {
        m_baseModel = model;
        m_objectifCurrentValue = objectifValue;
        m_objectifCurrentTry = objectifTry;
        m_time_start = timeStart;
        m_time_limit = 0;
        m_isVisible = isVisible;
        m_elemMissionID = elemMissionId;
        SetMissionStatus(currentStatus);
        m_player = currentPlayer;

		// Marking the mailbox intro as playing stops CheckTriggers from registering intro triggers
		// for this mission.
		if (m_baseModel.intro_type == MissionsConstants.IntroType.MAIL_BOX)
		{
			m_playIntro = true;
		}

        m_objectifParam = null;

        // The limit is computed here for DAILY missions and for restored IN_MOTION missions with a
        // duration. WAIT missions get theirs when NextState sets the start time.
        if (m_baseModel.mission_type == MissionsConstants.MissionType.DAILY || 
            (m_status == MissionsConstants.MissionStatus.IN_MOTION && m_baseModel.missionDuration != 0.0f))
        {
            InitTimeLimit();
        }

        // Primes the disaster cache, which fixes the model's popup flags. It relies on the
        // recovery flag already being set by the caller.
        GetConsequenceDisaster();
    }

	/// <summary>
	/// FINISH yields null. WAIT maps to MISSION_ADDED, and every other status, including SUCCESS,
	/// FAIL and REFUSE, maps to MISSION_ACCEPTED.
	/// </summary>
	public GUIConfig GetGUIConfig()
	{
		GUIConfig guiConfig = null;
		if (model != null && this.Status != MissionsConstants.MissionStatus.FINISH)
		{
			MissionModel.CONFIG_STATE cstate = MissionModel.CONFIG_STATE.MISSION_ADDED;
			if (this.Status != MissionsConstants.MissionStatus.WAIT)
			{
				cstate = MissionModel.CONFIG_STATE.MISSION_ACCEPTED;
			}
			guiConfig = model.GetGUIConfig(cstate);
		}
		return guiConfig;
	}

	/// <summary>
	/// Uses the same status-to-config-state mapping as GetGUIConfig.
	/// </summary>
	public GameInteractionsModel GetInteractionConfig()
	{
		GameInteractionsModel gameInteractions = null;
		if (model != null && Status != MissionsConstants.MissionStatus.FINISH)
		{
			MissionModel.CONFIG_STATE cstate = MissionModel.CONFIG_STATE.MISSION_ADDED;
			if (Status != MissionsConstants.MissionStatus.WAIT)
			{
				cstate = MissionModel.CONFIG_STATE.MISSION_ACCEPTED;
			}
			gameInteractions = model.GetGameInteractionsModel(cstate);
		}

		return gameInteractions;
	}

    /// <summary>
    /// Sound is gated by the model's setting.
    /// </summary>
    public void PlaySound(string _soundKey)
    {
        if (IsSoundEnabled())
            SoundManager.Instance.PlaySFX(_soundKey);
    }
    #endregion

    #region gd debug
    /// <summary>
    /// Sets SUCCESS without running UpdateStatus or NextState, writes the status onto the shared
    /// model, and fills values directly, so m_new and m_hasIterrationChanged stay untouched. NoLog
    /// makes the next NextState skip the SUCCEED log.
    /// </summary>
    public void GDForceSuccessMission()
    {
        Status = MissionsConstants.MissionStatus.SUCCESS;
        model.missionStatus = (int)MissionsConstants.MissionStatus.SUCCESS;

        NoLog = true;

        for (int t = 0; t < m_objectifCurrentValue.Length; t++)
        {
            m_objectifCurrentValue[t] = m_baseModel.ObjectifList[t].nb_iterations;
        }
        ActionLoggerManager.instance.AddAction(new GDForceMissionResultLog((int)model.id, (int)MissionsConstants.MissionStatus.SUCCESS));

        CheckTriggers();
        MissionsManager.Instance.RefreshMissions();
    }
    #endregion
}
