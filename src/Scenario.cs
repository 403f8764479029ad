/*
 * Runs one scenario through a fixed sequence of states: INACTIVE, INTRO, VALIDATION, RESULT, END,
 * then back to INACTIVE. SetState only moves one step forward or straight to INACTIVE, and
 * entering a state runs its Apply method, which itself requests the next state, so one Start call
 * can cascade through several states. ApplyValidation and ApplyResult may return early while the
 * player is not ready, and Update calls them again each frame until they go through. After a
 * reconnection, a consequence bit set decides which consequences are applied in full and which are
 * only reapplied.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;

public class Scenario
{
	public enum SCENARIO_STATE {
		INACTIVE,
		INTRO,
		VALIDATION,
		RESULT,
		END
	}
	public enum RESULT_TYPE {
		ACCEPT,
		REFUSE,
		DO_NOTHING
	}

	// scenario dynamique data
    SCENARIO_STATE m_state;
    /// <summary>
    /// Guards that keep validation and result work from running twice while Update keeps calling
    /// the Apply methods; ApplyIntro resets both.
    /// </summary>
    bool m_validationApplied;
    bool m_resultApplied;
    /// <summary>
    /// Set on reconnection when the given element id is no longer in the list of elements to
    /// locate; it stops the scenario object from being created or handed over again.
    /// </summary>
    bool m_reco_objectAlreadyGained;
    /// <summary>
    /// True only while a positive consequence bit set is pending; the intro and result loops clear
    /// it once they have walked their list.
    /// </summary>
    bool m_recoSetNextState;
    BitVector32 m_recoConsequencesBitSet;
    /// <summary>
    /// One mask per consequence, bit 0 for the first, bit 1 for the second and so on.
    /// </summary>
    int[] m_recoConsequencesBitSetMask;
	RESULT_TYPE m_resultType;
	// commun avec ScenarioModel
	ScenarioModel m_baseModel;

    public Scenario (ScenarioModel modelScenario)
	{
		m_baseModel = modelScenario;
	}

	public SCENARIO_STATE state
	{
		get { return m_state;}
	}
    public bool IsRecoNextStateNeeded
    {
        get { return m_recoSetNextState; }
    }

	public RESULT_TYPE resultType
	{
		get { return m_resultType;}
	}

	public ScenarioModel model
	{
		get { return m_baseModel;}
	}
	public uint modelId
	{
		get { return m_baseModel.id;}
	}
	ElementModel _objectElemModel;
	public ElementModel objectElemModel
	{
		get { return _objectElemModel;}
	}
	/// <summary>
	/// Set by GainScenarioElem; ApplyResultForScenarioElem hands the object over only when it is
	/// true.
	/// </summary>
	bool _gainElem;

	PlayerModel m_player;
	public PlayerModel player
	{
		get {return m_player;}
		set {m_player = value;}
	}


	//
	// Reco / synchro
	//
    // called by ScenarioSetStatusLog.OnFinish
    public void OnReconnexion(ScenarioSetStatusLog.SCENARIO_LOG_STATUS state, int consequenceBitSet, int elemID)
	{
		//
		// element obj
		//
		if (elemID > 0) { // with element
			// find if we already have the element
			_objectElemModel = Main.Instance.GetElemToLocate(elemID);
			if (_objectElemModel != null) {
				Main.Instance.RemoveElemModelToLocate(_objectElemModel);
			}
			else {
				m_reco_objectAlreadyGained = true;
			}
		}

		//
		// scenario state
		//
        SCENARIO_STATE scenarioState = SCENARIO_STATE.INACTIVE;
        // Statuses other than the four handled leave the target at INACTIVE. Accept and decline
        // both map to RESULT and differ only in the stored result type.
        if (state == ScenarioSetStatusLog.SCENARIO_LOG_STATUS.NONE)
		{
			scenarioState = SCENARIO_STATE.INACTIVE;
		}
        else if (state == ScenarioSetStatusLog.SCENARIO_LOG_STATUS.INTRO)
		{
			scenarioState = SCENARIO_STATE.INTRO;
		}
        else if (state == ScenarioSetStatusLog.SCENARIO_LOG_STATUS.ACCEPT)
		{
			scenarioState = SCENARIO_STATE.RESULT;
			m_resultType = RESULT_TYPE.ACCEPT;
		}
        else if (state == ScenarioSetStatusLog.SCENARIO_LOG_STATUS.DECLINE)
		{
			scenarioState = SCENARIO_STATE.RESULT;
			m_resultType = RESULT_TYPE.REFUSE;
		}

        // The bit set is stored before SetState because entering a state runs its Apply method,
        // which reads it. SetState still applies its step rule, so the move is accepted only if
        // the target is the next state or INACTIVE.
        SetConsequencesBitSet(consequenceBitSet);
        SetState(scenarioState);
	}

    public void ComputeConsequencesBitSetMask(int consequenceCount)
    {
        // CreateMask() gives 1 and each later call doubles the previous mask, so for 3
        // consequences the masks are 1, 2 and 4. Outside reconnection, or with no consequences,
        // the array is dropped and IsConsequencesApplied returns false for every index.
        if(m_recoSetNextState && consequenceCount>0)
        {
            m_recoConsequencesBitSetMask = new int[consequenceCount];
            m_recoConsequencesBitSetMask[0] = BitVector32.CreateMask();
            for (int i = 1; i < consequenceCount; ++i)
            {
                m_recoConsequencesBitSetMask[i] = BitVector32.CreateMask(m_recoConsequencesBitSetMask[i - 1]);
            }
        }
        else
        {
            m_recoConsequencesBitSetMask = null;
        }
    }

    /// <summary>
    /// A set bit means the consequence still needs a full application, and a clear bit means it was
    /// already applied. With bit set 5 (binary 101) and masks 1, 2, 4, indexes 0 and 2 return false
    /// and index 1 returns true. An out-of-range index, or no pending reconnection data, returns
    /// false.
    /// </summary>
    public bool IsConsequencesApplied(int indexConsequence)
    {
        if (m_recoSetNextState && m_recoConsequencesBitSetMask != null && m_recoConsequencesBitSetMask.Length > indexConsequence && indexConsequence >= 0)
        {
            int mask = m_recoConsequencesBitSetMask[indexConsequence];
            return !m_recoConsequencesBitSet[mask];
        }
        return false;
    }

    public void SetConsequencesBitSet(int bitSet)
    {
        m_recoConsequencesBitSet = new BitVector32(bitSet);
        // Only a value above zero marks reconnection data as pending; zero or a negative value
        // clears the flag.
        if (bitSet > 0)
        {
            m_recoSetNextState = true;
        }
        else
        {
            m_recoSetNextState = false;
        }
    }

	// return false if scenario is over
	public bool Update()
	{
		// VALIDATION and RESULT are polled every frame because their Apply methods can return
		// early and wait. The caller stops the scenario once this returns false, that is once the
		// state is back to INACTIVE.
		if (state == SCENARIO_STATE.VALIDATION) {
			ApplyValidation();
		}
		// result
		else if (state == SCENARIO_STATE.RESULT) {
			ApplyResult();
		}

		return IsRunning;
	}

	//
	// Actions
	//
	public bool Start()
	{
		// Succeeds only from INACTIVE, since INTRO is the step after it.
		return SetState(SCENARIO_STATE.INTRO);
	}
	public bool Accept()
	{
		// Accept, Refuse and DoNothing store the choice first, because ApplyResult reads it when
		// RESULT is entered; the move only succeeds from VALIDATION.
		m_resultType = RESULT_TYPE.ACCEPT;
		return SetState(SCENARIO_STATE.RESULT);
	}
	public bool Refuse()
	{
		m_resultType = RESULT_TYPE.REFUSE;
		return SetState(SCENARIO_STATE.RESULT);
	}
	public bool DoNothing()
	{
		m_resultType = RESULT_TYPE.DO_NOTHING;
		return SetState(SCENARIO_STATE.RESULT);
	}

	public bool IsRunning
	{
		get {return m_state != SCENARIO_STATE.INACTIVE;}
	}
	public bool Stop()
	{
		return SetState(SCENARIO_STATE.INACTIVE);
	}

	//
	// State
	//
	public bool SetState(SCENARIO_STATE nextState)
	{
		// The allowed next state is the current one plus one, e.g. from INTRO (1) only VALIDATION
		// (2) is accepted. INACTIVE is accepted from any other state, and re-entering the current
		// state is refused.
		int stateIdx = (int)m_state;
		++stateIdx;
		if(nextState==m_state || ((int)nextState != stateIdx && nextState != SCENARIO_STATE.INACTIVE)) {
			return false;
		}

		// Leaving VALIDATION closes the purchase or post-it popup it may have opened, so the popup
		// does not outlive its step.
		if(m_state == SCENARIO_STATE.VALIDATION)
		{
			if(PopupManager.instance.CurrentPopupType == "popup_pm_purchase" || PopupManager.instance.CurrentPopupType == "popup_postit")
			{
				PopupManager.instance.CloseCurrentPopup();
			}
		}

		m_state = nextState;
		Debug.Log("Scenario ID: " + modelId + " State: " + m_state);

		// Each Apply call below can call SetState again, so the state may already have moved on by
		// the time this call returns.
		switch (m_state) {
		case SCENARIO_STATE.INACTIVE:
			break;
		case SCENARIO_STATE.INTRO:
			ApplyIntro();
			break;
		case SCENARIO_STATE.VALIDATION:
			ApplyValidation();
			break;
		case SCENARIO_STATE.RESULT:
			ApplyResult();
			break;
		case SCENARIO_STATE.END:
            // The end log is skipped while reconnection data is pending. END is never kept: it
            // drops straight to INACTIVE, which makes IsRunning false.
            if (!IsRecoNextStateNeeded)
            {
                ActionLoggerManager.instance.AddAction(new ScenarioEndLog());
            }
			SetState(SCENARIO_STATE.INACTIVE);
			HoneyTracksUtil.ClearContextInfo(HoneyTracksUtil.CTXINFO.FROM_SCENARIO);
			break;
		default:
			return false;
		}
		return true;
	}

	public void ApplyIntro()
	{
		if (model != null && state == SCENARIO_STATE.INTRO) {
			m_validationApplied = false;
			m_resultApplied = false;

			// apply consequences for intro
			List<ConsequenceModel> consequenceList = model.consequenceIntroList;
            // The mask is built from Count once the list is known to be non-null.
			if (consequenceList != null) {
                ComputeConsequencesBitSetMask(consequenceList.Count);
                HoneyTracksUtil.SetContextInfo(HoneyTracksUtil.CTXINFO.FROM_SCENARIO, model.id.ToString ());
                int idx = 0;
                foreach (ConsequenceModel consequenceModel in consequenceList)
                {
                    // idx advances for every consequence, so it matches the bit index.
                    if (!IsConsequencesApplied(idx))
                    {
                        // A consequence not flagged as applied is applied in full with its index,
                        // while one applied before the reconnection only goes through
                        // ReApplyResultConsequence.
                        consequenceModel.ApplyResultConsequence(Main.Instance.myPerfectMan, model.id, idx, 1, true);
                    }
                    else
                    {
                        consequenceModel.ReApplyResultConsequence(Main.Instance.myPerfectMan);
                    }
                    idx++;
                }
                // Clearing the flag here means the result step applies all of its consequences in
                // full unless SetConsequencesBitSet runs again.
                m_recoSetNextState = false; // force to false
            }
			//
			SetState(SCENARIO_STATE.VALIDATION);
		}
	}

	public void ApplyValidation()
	{
		if (model != null && state == SCENARIO_STATE.VALIDATION && !m_validationApplied) {

			// While the player, its perfect man or its AI controller is missing, busy or about to
			// change behaviour, this returns without setting m_validationApplied, so Update
			// retries on the next frame.
			if (Main.Instance.Player == null || Main.Instance.Player.perfectMan == null || Main.Instance.Player.perfectMan.aiController == null
			    || Main.Instance.Player.perfectMan.aiController.isBusy || Main.Instance.Player.perfectMan.aiController.isNexBehavior) {
				return;
			}

			// Marked before the popup opens so later frames do not create the object or open the
			// popup again.
			m_validationApplied = true;
			// create object
			CreateScenarioObject();

			// The popup type picks which popup to open, and the scenario then waits in VALIDATION
			// for Accept or Refuse. With no popup model it goes straight to RESULT with
			// DO_NOTHING.
			if (model.scenarioPopup != null) {
				if (model.scenarioPopup.popupType == ScenarioPopupModel.POPUP_TYPE.OBJECT) {
					PopupManager.instance.OpenPopup("popup_pm_purchase");
				}
				else if (model.scenarioPopup.popupType == ScenarioPopupModel.POPUP_TYPE.POSTIT) {
					PopupManager.instance.OpenPopup("popup_postit");
				}
			}
			else {
				DoNothing();
			}
		}
	}

	public void ApplyResult()
	{
		if (model != null && state == SCENARIO_STATE.RESULT && !m_resultApplied) {

			// si il revient et prenez compte du retour
			if (Main.Instance.Player.GetState(PMState.TYPE.OUT)) {
				List<ConsequenceModel> comebackConsequenceList = null;
				if (m_resultType == RESULT_TYPE.ACCEPT) {
					comebackConsequenceList = model.consequenceAcceptList;
				}
				else if (m_resultType == RESULT_TYPE.REFUSE) {
					comebackConsequenceList = model.consequenceRefuseList;
				}
				if (comebackConsequenceList != null) {
					bool hasComeback = false;
					foreach(ConsequenceModel conseq in comebackConsequenceList) {
						if (conseq.consequenceType == ConsequenceModel.CONSEQUENCE_TYPE.COMEBACK) {
							hasComeback = true;
							break;
						}
					}
					// not comeback consequence
					if (!hasComeback)
						return;
				}
			}

			Debug.Log("Scenario ID: " + modelId + " Result: " + m_resultType);

            // The status is logged only for a live choice: it is skipped while reconnection data
            // is pending and never sent for DO_NOTHING.
            if(m_resultType == RESULT_TYPE.ACCEPT && !IsRecoNextStateNeeded)
            {
                ActionLoggerManager.instance.AddAction(new ScenarioSetStatusLog(ScenarioSetStatusLog.SCENARIO_LOG_STATUS.ACCEPT));
            }
            else if (m_resultType == RESULT_TYPE.REFUSE && !IsRecoNextStateNeeded)
            {
                ActionLoggerManager.instance.AddAction(new ScenarioSetStatusLog(ScenarioSetStatusLog.SCENARIO_LOG_STATUS.DECLINE));
            }

            // Set before the consequences run so later Update calls in RESULT cannot apply them
            // twice.
            m_resultApplied = true;

			// apply consequences for result
			List<ConsequenceModel> consequenceList = null;
			if (m_resultType == RESULT_TYPE.ACCEPT) {
				consequenceList = model.consequenceAcceptList;
			}
			else if (m_resultType == RESULT_TYPE.REFUSE) {
				consequenceList = model.consequenceRefuseList;
			}

			if (consequenceList != null) {
                ComputeConsequencesBitSetMask(consequenceList.Count);
                HoneyTracksUtil.SetContextInfo(HoneyTracksUtil.CTXINFO.FROM_SCENARIO, model.id.ToString());
                int idx = 0;
				foreach (ConsequenceModel consequenceModel in consequenceList)
				{
                    if (!IsConsequencesApplied(idx))
                    {
                        consequenceModel.ApplyResultConsequence(Main.Instance.myPerfectMan, model.id, idx, 1, true);
                    }
                    else
                    {
                        consequenceModel.ReApplyResultConsequence(Main.Instance.myPerfectMan);
                    }
                    idx++;
                }
				// The scenario object is handed over only here, after the accept or refuse
				// consequences; DO_NOTHING has no list and skips this step.
				ApplyResultForScenarioElem();
                m_recoSetNextState = false; // force to false
			}
			//
			SetState(SCENARIO_STATE.END);
		}
	}

	public bool CheckRequirements()
	{
		// Every requirement must pass for the current player; a missing model or list counts as
		// met.
		if (model != null && model.requirementList != null) {
			foreach (RequirementModel requirement in model.requirementList) {
				if (!requirement.CheckRequirement(Main.Instance.Player, false)) {
					return false;
				}
			}
		}
		return true;
	}

	void CreateScenarioObject()
	{
		// Creates the object at most once, at the default position, with the model's item,
		// quality, usury and dirt. Nothing is created when the model has no scenario object or the
		// object was gained before a reconnection.
		if (_objectElemModel == null && model != null && model.scenarioObject != null && !m_reco_objectAlreadyGained) {
			_objectElemModel = new ElementModel(0, ItemModel.GetItemModel(model.scenarioObject.id), Element.DEFAULT_POS, "front1", 0 , ElementModel.ElemState.NORMAL);
			_objectElemModel.SetQualityMax(model.scenarioObject.quality);
            _objectElemModel.lastValueUsury = model.scenarioObject.usury;
            _objectElemModel.lastValueDirt = model.scenarioObject.dirt;
        }
	}

	public ElementModel GainScenarioElem(bool gain)
	{
		CreateScenarioObject();
		// An id is assigned only when the object has none yet (0 from creation), so repeated calls
		// keep the same id.
		if (_objectElemModel != null && _objectElemModel.id <= 0) {
			_objectElemModel.InitId();
		}
		// Read later by ApplyResultForScenarioElem during the result step.
		_gainElem = gain;
		return _objectElemModel;
	}

	public ElementModel ApplyResultForScenarioElem()
	{
		// Hands the object to Main's list of elements to locate only when it exists, was marked as
		// gained and was not gained before a reconnection; the object is returned either way.
		if (_objectElemModel != null && _gainElem && !m_reco_objectAlreadyGained)
		{// seulement en cas d'accepation
			Main.Instance.AddElemModelToLocate(_objectElemModel);
		}
		return _objectElemModel;
	}

}
